/*
 * Answers questions about a selected catalog device: its family and series, silicon revision, JTAG
 * ID, pin and resource counts, and IP block features. It is built either from one concrete device
 * or from family, series, architecture and die objects with no device. Without a device, the
 * revision stays -1, the JTAG ID 0 and the member name empty, and the Available properties report
 * these as missing. Pin and resource counts walk the device's pin package and give -1 when there
 * is no device. Feature queries first settle, once, which devices to consult, then report the
 * largest value among them. A nested info object, built from the same device at construction,
 * precomputes SAR ADC and interrupt facts for the family-specific interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Interface members are implemented explicitly, so most are reachable only through an
    /// ICyDeviceQuery_v1 reference; the feature and resource count methods are public as well.
    /// </summary>
    public class CyDeviceQuery : ICyDeviceQuery_v1
    {
        /// <summary>
        /// Catalog objects from broad to narrow. From a device, all five are filled from it; from
        /// container objects, m_device stays null and the rest may be null as passed.
        /// </summary>
        private ICyDcMarketingFamily m_devFamily;
        private ICyDcMarketingSeries m_devSeries;
        private ICyDcHardwareArchitecture m_devArch;
        private ICyDcHardwareDie m_devDie;
        private ICyDcDevice m_device;

        private string m_archMemberName;

        /// <summary>
        /// -1 means the revision is unknown, which is what SiliconRevisionAvailable tests for.
        /// </summary>
        private int m_siRev;
        /// <summary>
        /// 0 means no JTAG ID, which is what JTagIDAvailable tests for.
        /// </summary>
        private UInt32 m_jTagID;

        /// <summary>
        /// Both initialization paths create it, so it is never null after construction.
        /// </summary>
        private CyDeviceInfoQuery m_deviceInfoQuery;

        /// <summary>
        /// Filled on the first feature query by FindApplicableDevices and then reused for the life
        /// of the object.
        /// </summary>
        private IEnumerable<ICyDcDevice> m_ipBlockDevices;

        #region construction

        /// <summary>
        /// A selector that has a device takes the device path, and every container is then taken
        /// from the device rather than from the selector.
        /// </summary>
        public CyDeviceQuery(DralaZaelector sel)
        {
            if (null == sel.Device)
            {
                InitializeFromContainerObjects(sel.DeviceFamily, sel.DeviceSeries, sel.DeviceArchitecture, sel.DeviceDie);
            }
            else
            {
                InitializeFromDevice(sel.Device);
            }
        }

        internal CyDeviceQuery(ICyDcMarketingFamily family, ICyDcMarketingSeries series, ICyDcHardwareArchitecture arch, ICyDcHardwareDie die)
        {
            InitializeFromContainerObjects(family, series, arch, die);
        }

        public CyDeviceQuery(ICyDcDevice device)
        {
            InitializeFromDevice(device);
        }

        /// <summary>
        /// Leaves each device-specific value at its unavailable sentinel and gives the info query a
        /// null device, so all of its family checks fail.
        /// </summary>
        private void InitializeFromContainerObjects(ICyDcMarketingFamily family, ICyDcMarketingSeries series, ICyDcHardwareArchitecture arch,
            ICyDcHardwareDie die)
        {
            m_devFamily = family;
            m_devSeries = series;
            m_devArch = arch;
            m_devDie = die;
            m_device = null;
            m_siRev = -1;
            m_jTagID = 0;
            m_archMemberName = string.Empty;

            m_deviceInfoQuery = new CyDeviceInfoQuery(null);
        }

        /// <summary>
        /// Every container is reached through the device's series and die, so the device, its
        /// series and its die must be non-null or a NullReferenceException is thrown.
        /// </summary>
        private void InitializeFromDevice(ICyDcDevice device)
        {
            m_device = device;
            m_devSeries = device.MarketingSeries;
            m_devFamily = device.MarketingSeries.MarketingFamily;
            m_devDie = device.HardwareDie;
            m_devArch = device.HardwareDie.HardwareArchitecture;
            m_siRev = device.GetSiliconRevMapping();
            m_jTagID = device.GetSiliconID();
            m_archMemberName = device.HardwareDie.ArchMemberName;
            m_deviceInfoQuery = new CyDeviceInfoQuery(device);
        }

        /// <summary>
        /// Uses an exact, case-sensitive comparison against the family's legacy name; with no
        /// family the result is false.
        /// </summary>
        private bool MatchesDesiredLegacyName(string desired)
        {
            if (null != m_devFamily && m_devFamily.LegacyName == desired)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region ICyDeviceQuery

        bool ICyDeviceQuery_v1.SiliconRevisionAvailable
        {
            // Reads through the interface, so it sees the same value as SiliconRevision.
            get { return (((ICyDeviceQuery_v1)this).SiliconRevision != -1); }
        }

        int ICyDeviceQuery_v1.SiliconRevision
        {
            get { return m_siRev; }
        }

        bool ICyDeviceQuery_v1.DeviceFamilyAvailable
        {
            // False both when no family is set and when the family's legacy name is null or empty.
            get { return (!String.IsNullOrEmpty(((ICyDeviceQuery_v1)this).DeviceFamily)); }
        }

        string ICyDeviceQuery_v1.DeviceFamily
        {
            get { return (m_devFamily == null) ? String.Empty : m_devFamily.LegacyName; }
        }
        
        bool ICyDeviceQuery_v1.IsPrivoNo3
        {
            get { return MatchesDesiredLegacyName("PrivoNo3"); }
        }

        bool ICyDeviceQuery_v1.IsPrivoNo4
        {
            get { return MatchesDesiredLegacyName("PrivoNo4"); }
        }

        bool ICyDeviceQuery_v1.IsPrivoNo5
        {
            get { return MatchesDesiredLegacyName("PrivoNo5"); }
        }

        bool ICyDeviceQuery_v1.IsPrivoNo6
        {
            get { return MatchesDesiredLegacyName("PrivoNo6"); }
        }

        bool ICyDeviceQuery_v1.IsTSG4
        {
            get 
            { 
                // Decided by the series name alone, so this can be true when no family is set.
                return (null != m_devSeries) && (m_devSeries.Name == "CY8CTMA4");
            }
        }

        bool ICyDeviceQuery_v1.PartNumberAvailable
        {
            get { return null != m_device; }
        }

        string ICyDeviceQuery_v1.PartNumber
        {
            get { return (null == m_device) ? String.Empty : m_device.PartNumber; }
        }

        string ICyDeviceQuery_v1.Architecture
        {
            // Returns the same family legacy name as DeviceFamily; m_devArch is not consulted.
            get { return (m_devFamily == null) ? String.Empty : m_devFamily.LegacyName; }
        }

        string ICyDeviceQuery_v1.ArchFamilyMember
        {
            // Empty string rather than null when built without a device.
            get { return m_archMemberName; }
        }

        bool ICyDeviceQuery_v1.JTagIDAvailable
        {
            get { return (((ICyDeviceQuery_v1)this).JTagID != 0); }
        }

        UInt32 ICyDeviceQuery_v1.JTagID
        {
            get { return m_jTagID; }
        }

        /// <summary>
        /// Returns -1 with no device or with an unknown resource or function. An empty resource
        /// counts pins that carry an I/O pin pad. For CSD, sense and shield count pads routed
        /// through HSIOM to the given CSD block. cmod and csh count pads that offer that
        /// fixed-function signal on the block. Example: resource "CSD" with function "cmod" sets
        /// ffbType "CSD" and signalName "cmod", breaks out of the switch and reaches
        /// FindPinsForFixedFunction.
        /// </summary>
        int ICyDeviceQuery_v1.GetResourcePinCount(string resource, int blockIndex, string function)
        {
            string ffbType = null;
            string signalName = null;
            if (null == m_device)
            {
                return -1;
            }
            switch (resource)
            {
                case "":
                    int count = 0;
                    // Counts pins, not pads, so a pin with two I/O pads counts once.
                    foreach (CyPin curPin in m_device.PinPackage.Pins)
                    {
                        // Check if pads functions are in the pin configuration of the device
                        bool hasValidPad = curPin.Pads.Any(pad => pad.IsIoPinPad);
                        if (hasValidPad)
                            count++;
                    }
                    return count;
                case "CSD":
                    string desiredHsiomName = null;
                    // Any other function leaves all three names null, so the break leads to -1.
                    switch (function)
                    {
                        case "sense":
                            desiredHsiomName = "CSD_SENSE";
                            break;
                        case "shield":
                            desiredHsiomName = "CSD_SHIELD";
                            break;
                        case "cmod":
                        case "csh":
                            ffbType = resource;
                            signalName = function;
                            break;
                    }
                    if (desiredHsiomName != null)
                    {
                        return FindCSDPinsFromHSIOM(blockIndex, desiredHsiomName, m_device);
                    }
                    break;
            }
            if (ffbType != null && signalName != null)
            {
                return FindPinsForFixedFunction(ffbType, blockIndex, signalName, m_device);
            }
            return -1;
        }

        /// <summary>
        /// An iterator, so nothing runs until it is enumerated. It yields nothing when there is no
        /// device or no pad at the given port and pin.
        /// </summary>
        IEnumerable<Tuple<string, CyCompDevTermType>> ICyDeviceQuery_v1.GetPinFixedFunctionConnections(int port, int pin)
        {
            // get the database object
            CyDcPlugin dbPlugin = CyDcPlugin.GetAppPlugin();
            var devCatalog = dbPlugin.DeviceCatalog;
            if (m_device != null)
            {
                CyPad pad = m_device.PinPackage.GetPad(port, pin);
                if (pad != null)
                {
                    foreach (CyFixedFunction curFf in pad.FixedFunctions)
                    {
                        // Each fixed function starts as bidirectional. It becomes a capacitive
                        // input only when its HSIOM lookup succeeds and the select is exactly
                        // CSD_SENSE or CSD_SHIELD, or starts with AMUX; a failed lookup keeps
                        // Bidir.
                        CyCompDevTermType ctt = CyCompDevTermType.Bidir;

                        var hsiomQuery = m_device.DeviceParams.TryGetFfbHsiomInfo(pad, curFf);
                        if (hsiomQuery.IsOk && Regex.IsMatch(hsiomQuery.Value, "^(?:CSD_SENSE|CSD_SHIELD|AMUX.*)$"))
                        {
                            ctt = CyCompDevTermType.CapInput;
                        }

                        yield return Tuple.Create(curFf.ToString(), ctt);
                    }
                }
            }
        }

        /// <summary>
        /// Counts pads, not pins, so a pin with several matching pads adds more than one.
        /// </summary>
        private int FindPinsForFixedFunction(string ffbType, int blockIndex, string signalName, ICyDcDevice dev)
        {
            int count = 0;
            foreach (CyPin curPin in dev.PinPackage.Pins)
            {
                foreach (CyPad curPad in curPin.Pads)
                {
                    // Check if pads functions are in the pin configuration of the device
                    if (curPad.HasRequiredFunctions(ffbType, signalName, blockIndex))
                        count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Static and public, so it needs only a device. A pad counts when the CSD number found
        /// through its HSIOM entries equals blockIndex.
        /// </summary>
        public static int FindCSDPinsFromHSIOM(int blockIndex, string hsiomName, ICyDcDevice dev)
        {
            int count = 0;
            foreach (CyPin curPin in dev.PinPackage.Pins)
            {
                foreach (CyPad curPad in curPin.Pads)
                {
                    // search the hsiom for this pad and find the pins that have the right value.
                    int csdInstNum = FindCSDNumFromPad(curPad.Number, hsiomName, dev);
                    if (csdInstNum == blockIndex)
                        count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the CSD instance number from the first HSIOM entry that has either a select
        /// equal to hsiomName with a non-empty signal, or a signal containing csd_tx whatever its
        /// select. Returns -1 when no entry matches, and a match returns at once even if parsing
        /// then yields -1. Example: signal "CSD[1].SENSE" with select CSD_SENSE becomes
        /// "csd[1].sense" and gives 1.
        /// </summary>
        public static int FindCSDNumFromPad(int padNum, string hsiomName, ICyDcDevice dev)
        {
            foreach (var hsiomInfo in dev.DeviceParams.GetHsiomForPad(padNum))
            {
                var hsiomSelect = hsiomInfo.Item1;
                // Lower-cased so the lower-case pattern in ExtractCapSenseNumber matches however
                // the database spells the signal.
                var ffbName = hsiomInfo.Item2.ToLowerInvariant();

                if ((hsiomSelect == hsiomName && !String.IsNullOrEmpty(ffbName)) || ffbName.Contains("csd_tx"))
                {
                    int num = ExtractCapSenseNumber(ffbName);
                    var index = num;
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Group 1 holds the digits between the brackets. The match is unanchored, so text before
        /// csd[ is allowed. A signal without the pattern, or with digits too large for Int32, gives
        /// -1.
        /// </summary>
        private static int ExtractCapSenseNumber(string hsiomSignal)
        {
            Regex exp = new Regex(@"csd\[(\d+)\]\.(sense|shield|csd_tx|csd_tx_n)", RegexOptions.Compiled);
            var matches = exp.Match(hsiomSignal);
            if (matches.Success && matches.Groups.Count > 0)
            {
                string numValue = matches.Groups[1].Value;
                int num;
                if (Int32.TryParse(numValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out num))
                {
                    return num;
                }
            }
            return -1;
        }

        /// <summary>
        /// All four family interfaces hand out the same object, which implements each of them.
        /// </summary>
        ITelteTia3DeviceInfoQuery_v1 ICyDeviceQuery_v1.PrivoNo3DeviceInfoQueryV1
        {
            get { return m_deviceInfoQuery; }
        }

        ITelteTia4DeviceInfoQuery_v1 ICyDeviceQuery_v1.PrivoNo4DeviceInfoQueryV1
        {
            get { return m_deviceInfoQuery; }
        }

        ITelteTia5DeviceInfoQuery_v1 ICyDeviceQuery_v1.PrivoNo5DeviceInfoQueryV1
        {
            get { return m_deviceInfoQuery; }
        }

        ITelteTia6DeviceInfoQuery_v1 ICyDeviceQuery_v1.PrivoNo6DeviceInfoQueryV1
        {
            get { return m_deviceInfoQuery; }
        }

        /// <summary>
        /// FindApplicableDevices runs before the null check, so even a null feature fills the
        /// cache. Example: a family whose two series' default devices report versions 2 and 3 gives
        /// 3; a family with no default devices gives -1.
        /// </summary>
        public int GetFeatureVersion(string feature)
        {
            FindApplicableDevices();
            
            if (feature == null)
            {
                return -1;
            }
            return Max(m_ipBlockDevices, dev => dev.IpBlocks.GetIPBlockInfo(feature).Version, -1);
        }

        public int GetFeatureCount(string feature)
        {
            FindApplicableDevices();
            
            if (feature == null)
            {
                return -1;
            }
            // Same device resolution as GetFeatureVersion, taking the block's DeviceCount.
            return Max(m_ipBlockDevices, dev => dev.IpBlocks.GetIPBlockInfo(feature).DeviceCount, -1);
        }

        public int GetFeatureCountDie(string feature)
        {
            FindApplicableDevices();
            if (null == feature)
            {
                return -1;
            }
            // Same device resolution, taking the block's HwCount instead.
            return Max(m_ipBlockDevices, dev => dev.IpBlocks.GetIPBlockInfo(feature).HwCount, -1);
        }

        /// <summary>
        /// Per device, a parameter that is missing, empty or not an integer, or that sits on a
        /// block with no hardware instances, gives -1. That -1 wins the maximum only when every
        /// device gives it.
        /// </summary>
        public int GetFeatureParameter(string feature, string parameter)
        {
            FindApplicableDevices();
            
            if (feature == null || parameter == null)
            {
                return -1;
            }
            return Max(m_ipBlockDevices, dev => GetIntParameter(dev, feature, parameter), -1);
        }

        public int GetFeatureParameterDie(string feature, string parameter)
        {
            FindApplicableDevices();
            if (null == feature || null == parameter)
            {
                return -1;
            }
            return Max(m_ipBlockDevices, dev => GetIntParameterDie(dev, feature, parameter), -1);
        }

        /// <summary>
        /// Reads the parameter from the block's default instance only and parses it with invariant
        /// culture. Example: "12" gives 12, while "0x0C" or "12.0" give -1.
        /// </summary>
        private static int GetIntParameter(ICyDcDevice device, string feature, string parameter)
        {
            ICyHardwareIPBlock block = device.IpBlocks.GetIPBlockInfo(feature);
            if (block.HwCount != 0)
            {
                string paramVal = block.GetParameterValue(block.DefaultInstance, parameter);
                int val;
                if (!String.IsNullOrEmpty(paramVal) && Int32.TryParse(paramVal, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out val))
                {
                    return val;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same as GetIntParameter, but reads the die-level parameter value.
        /// </summary>
        private static int GetIntParameterDie(ICyDcDevice device, string feature, string parameter)
        {
            ICyHardwareIPBlock block = device.IpBlocks.GetIPBlockInfo(feature);
            if (block.HwCount != 0)
            {
                string paramVal = block.GetParameterValueDie(block.DefaultInstance, parameter);
                int val;
                if (!String.IsNullOrEmpty(paramVal) && Int32.TryParse(paramVal, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out val))
                {
                    return val;
                }
            }
            return -1;
        }

        /// <summary>
        /// Uses the narrowest object available: the device alone, else the series' default device,
        /// else the default device of each series in the family, else nothing.
        /// </summary>
        private void FindApplicableDevices()
        {
            if (null == m_ipBlockDevices)
            {
                if (null != m_device)
                {
                    m_ipBlockDevices = new ICyDcDevice[] {m_device};
                }
                else if (null != m_devSeries)
                {
                    // As in the family branch, a null DefaultDevice is filtered out and gives an
                    // empty set.
                    m_ipBlockDevices = (null == m_devSeries.DefaultDevice) ? new ICyDcDevice[0] : new ICyDcDevice[] {m_devSeries.DefaultDevice};
                }
                else if (null != m_devFamily)
                {
                    List<ICyDcDevice> devs = new List<ICyDcDevice>();
                    // Series without a default device are skipped, so a family whose series all
                    // lack one yields an empty list and the feature queries return -1.
                    foreach (ICyDcMarketingSeries curSeries in m_devFamily.MarketingSeries)
                    {
                        ICyDcDevice curDev = curSeries.DefaultDevice;
                        if (null != curDev)
                        {
                            devs.Add(curSeries.DefaultDevice);
                        }
                    }
                    m_ipBlockDevices = devs;
                }
                else
                {
                    m_ipBlockDevices = new ICyDcDevice[0];
                }
            }
        }

        /// <summary>
        /// Starts at Int32.MinValue and counts the items, so an empty sequence returns defaultValue
        /// instead of MinValue. A non-empty one returns its true maximum, even one below
        /// defaultValue. Example: values -1 and 4 give 4.
        /// </summary>
        private static int Max<T>(IEnumerable<T> collection, Func<T, int> valueSelector, int defaultValue)
        {
            int max = Int32.MinValue;
            int count = 0;
            foreach (T curItem in collection)
            {
                count++;
                int val = valueSelector(curItem);
                if (val > max)
                {
                    max = val;
                }
            }
            if (0 == count)
            {
                return defaultValue;
            }
            return max;
        }
        #endregion
        /// <summary>
        /// Matching ignores case through ToUpperInvariant, so ffbType must be non-null. No device
        /// or an unknown type gives -1.
        /// </summary>
        public int GetResourceCount(string ffbType)
        {
            if (null == m_device)
                return -1;
            var ffbTypeUpper = ffbType.ToUpperInvariant();
            switch (ffbTypeUpper)
            {
                // Both DAC cases compute both counts and return only the one asked for.
                case "CSIDAC7":
                    int csidac7 = 0;
                    int csidac8 = 0;
                    GetMaxP4Dacs(m_device, out csidac7, out csidac8);
                    return csidac7;
                case "CSIDAC8":
                    int csidac7_dummy = 0;
                    int csidac8_dummy = 0;
                    GetMaxP4Dacs(m_device, out csidac7_dummy, out csidac8_dummy);
                    return csidac8_dummy;
                case "P4CSDCOMP":
                    // Returns the CAPSENSE resource's integer value; CAPSENSECSD reads the same
                    // resource as a flag.
                    var p4csdAttrs = m_device.GetResource(CyDevCatRsc.CAPSENSE);
                    if (null == p4csdAttrs)
                    {
                        // Using default values
                        return 0;
                    }
                    else
                    {
                        return p4csdAttrs.IntValue;
                    }
                case "CAPSENSECSD":
                    // Flag resources give 1 when present and true, and 0 when missing or false.
                    var csdAttrs = m_device.GetResource(CyDevCatRsc.CAPSENSE);
                    if (null == csdAttrs || !csdAttrs.BoolValue)
                    {
                        return 0;  // Using default values
                    }
                    return 1;
                case "CAPSENSEGESTURE":
                    var gestureAttrs = m_device.GetResource(CyDevCatRsc.GESTURE);
                    if (null == gestureAttrs || !gestureAttrs.BoolValue)
                    {
                        return 0;  // Using default values
                    }
                    return 1;
                case "CAPSENSEADC":
                    var adcAttrs = m_device.GetResource(CyDevCatRsc.CAPSENSEADC);
                    if (null == adcAttrs || !adcAttrs.BoolValue)
                    {
                        return 0;  // Using default values
                    }
                    return 1;
                case "INDSENSE":
                    var indSenseAttrs = m_device.GetResource(CyDevCatRsc.INDSENSE);
                    if (null == indSenseAttrs || !indSenseAttrs.BoolValue)
                    {
                        return 0;  // Using default values
                    }
                    return 1;
                case "INDSENSE_SENSORS":
                    var indSenseSensorAttrs = m_device.GetResource(CyDevCatRsc.INDSENSE_SENSORS);
                    if (null == indSenseSensorAttrs)
                    {
                        return 0;
                    }
                    return indSenseSensorAttrs.IntValue;
                case "SMARTIO":
                    int count = 0;
                    // Only bonded pads are considered, and each pad that offers the SmartIO io
                    // function counts once.
                    foreach (CyPad curPad in m_device.PinPackage.BondedPads)
                    {
                        if (curPad.HasRequiredFunctions("SmartIO", "io"))
                        {
                            count++;
                        }
                    }
                    return count;
            }
            return -1;
        }

        /// <summary>
        /// The m0s8csd block is preferred and gives one DAC7 and one DAC8 per hardware instance.
        /// Each entry in the CAPSENSE resource's removed list then takes one away: odd values from
        /// DAC7, even values from DAC8. Example: 2 instances with removed list 1, 2, 3 give maxDac7
        /// 0 and maxDac8 1.
        /// </summary>
        static void GetMaxP4Dacs(ICyDcDevice device, out int maxDac7, out int maxDac8)
        {
            var removedList = device.GetResource(CyDevCatRsc.CAPSENSE);
            var csdblock = device.IpBlocks.GetIPBlockInfo("m0s8csd");
            var hw_count = csdblock.HwCount;
            // Without m0s8csd, the m0s8csdv2 block is used: two DAC7 and no DAC8 per instance, and
            // each removed entry takes one from DAC7 whatever its value. Example: 1 instance with
            // one removed entry gives 1 and 0.
            if (hw_count == 0)
            {
                csdblock = device.IpBlocks.GetIPBlockInfo("m0s8csdv2");
                hw_count = csdblock.HwCount;
                maxDac7 = (2 * hw_count);
                maxDac8 = 0;
                if (hw_count != 0 && null != removedList)
                {
                    foreach (int rem in removedList.RemovedListValue)
                    {
                        maxDac7--;
                    }
                }
            }
            else
            {
                maxDac7 = hw_count;
                maxDac8 = hw_count;
                if (hw_count != 0 && null != removedList)
                {
                    foreach (int rem in removedList.RemovedListValue)
                    {
                        if ((rem & 1) == 1)
                        {
                            maxDac7--;
                        }
                        else
                        {
                            maxDac8--;
                        }
                    }
                }
            }
        } 

        #region Nested type: CyDeviceInfoQuery

        /// <summary>
        /// All values are fixed in the constructor. The interface methods only report them,
        /// returning an error object when the device kind does not match.
        /// </summary>
        internal class CyDeviceInfoQuery : ITelteTia3DeviceInfoQuery_v1,
                                           ITelteTia4DeviceInfoQuery_v1,
                                           ITelteTia5DeviceInfoQuery_v1,
                                           ITelteTia6DeviceInfoQuery_v1
        {
            /// <summary>
            /// All stay false, 0 or the enum default when built with no device.
            /// </summary>
            private readonly bool IsPrivoNo4;
            private readonly bool IsHOBTO;
            private readonly double HOBTOSarAdcMaxSampleRate_KSPS;
            private readonly CySarExtVrefType_v1 HOBTOSarExtVrefType;
            private readonly bool P4HasAllPortsInterrupt;

            internal CyDeviceInfoQuery(ICyDcDevice device)
            {
                if (null != device)
                {
                    IsPrivoNo4 = device.IsM0S8();
                    // Both the M0S8 and MxS40 architectures take the SAR path, so PrivoNo 4 and PrivoNo
                    // 6 share the same fields.
                    IsHOBTO = device.IsM0S8() || device.IsMxS40();
                    bool hasPureStandardIO = false;
                    bool hasMixedStandardAmuxIO = false;

                    if (IsHOBTO)
                    {
                        // If the resource is missing, the rate stays 0 while the getter still
                        // reports OK on such a device.
                        CyDcResource maxSarAdcKSPS = device.GetResource(CyDevCatRsc.SAR12SAMPLE_KSPS);
                        if (null != maxSarAdcKSPS)
                        {
                            HOBTOSarAdcMaxSampleRate_KSPS = maxSarAdcKSPS.DoubleValue;
                        }

                        // Identify the type of external Vref pin: shared, dedicated or none
                        foreach (CyPin curPin in device.PinPackage.Pins)
                        {
                            // A pin counts only when one of its pads is analog-capable. It is
                            // mixed when some pad on it, possibly another, is also an I/O pin pad,
                            // and pure otherwise.
                            var hasIoAble = curPin.Pads.Any(pad => pad.HasIoCapability(CyIOCapabilitys.ANALOG));
                            var isGpio = curPin.Pads.Any(pad => pad.IsIoPinPad);
                            if (hasIoAble)
                            {
                                if (isGpio)
                                {
                                    hasMixedStandardAmuxIO = true;
                                }
                                else
                                {
                                    hasPureStandardIO = true;
                                }
                            }
                        }

                        // Mixed wins: any mixed pin gives Shared even if pure pins exist. Only
                        // pure pins give Dedicated, and no analog-capable pin gives None.
                        if (hasMixedStandardAmuxIO)
                        {
                            HOBTOSarExtVrefType = CySarExtVrefType_v1.Shared;
                        }
                        else if (hasPureStandardIO)
                        {
                            HOBTOSarExtVrefType = CySarExtVrefType_v1.Dedicated;
                        }
                        else
                        {
                            HOBTOSarExtVrefType = CySarExtVrefType_v1.None;
                        }
                    }
                    if (IsPrivoNo4)
                    {
                        // True when the GANGED_PICU bit is set in the device's global signals.
                        P4HasAllPortsInterrupt = ((device.DeviceParams.GlobalSignals & CyGlobalSignals.GANGED_PICU) > 0);
                    }
                }
            }

            /// <summary>
            /// Both family interfaces share one implementation and differ only in the family name
            /// written into the error text.
            /// </summary>
            CyCustErr ITelteTia4DeviceInfoQuery_v1.GetSarAdcMaxSampleRateKSPS(out double sampleRate)
            {
                return GetHOBTOSarAdcMaxSampleRateKSPS(out sampleRate, "PrivoNo 4");
            }
            CyCustErr ITelteTia6DeviceInfoQuery_v1.GetSarAdcMaxSampleRateKSPS(out double sampleRate)
            {
                return GetHOBTOSarAdcMaxSampleRateKSPS(out sampleRate, "PrivoNo 6");
            }

            CyCustErr ITelteTia4DeviceInfoQuery_v1.IsSarAdcExtVrefDedicated(out bool isDedicated)
            {
                CyCustErr err = GetHOBTOSarAdcExtVrefType(out CySarExtVrefType_v1 type, "PrivoNo 4");
                // True for both Dedicated and None, since only Shared maps to false.
                isDedicated = type != CySarExtVrefType_v1.Shared;
                return err;
            }

            CyCustErr ITelteTia6DeviceInfoQuery_v1.GetSarAdcExtVrefType(out CySarExtVrefType_v1 pinType)
            {
                return GetHOBTOSarAdcExtVrefType(out pinType, "PrivoNo 6");
            }

            CyCustErr ITelteTia4DeviceInfoQuery_v1.HasAllPortsInterrupt(out bool hasAllPorts)
            {
                // The out value is always set, with false when the device is not PrivoNo 4, before
                // the error is returned.
                hasAllPorts = P4HasAllPortsInterrupt;
                if (IsPrivoNo4)
                {
                    return CyCustErr.OK;
                }
                return new CyCustErr("Device is not a member of the PrivoNo 4 family.");
            }

            /// <summary>
            /// Returns the max samplerate (KSPS) for HOBTO architecture or PrivoNo4. If device arch is not HOBTO, returns error.
            /// </summary>
            private CyCustErr GetHOBTOSarAdcMaxSampleRateKSPS(out double sampleRate, string arch)
            {
                // The out value is set before the family check, so it is 0 on a non-HOBTO device;
                // callers should read the returned error first.
                sampleRate = HOBTOSarAdcMaxSampleRate_KSPS;
                if (IsHOBTO)
                {
                    return CyCustErr.OK;
                }
                return new CyCustErr("Device is not a member of the {0} family.", arch);
            }

            /// <summary>
            /// Returns the ext Vref for HOBTO architecture or PrivoNo4. If device arch is not HOBTO, returns error.
            /// </summary>
            private CyCustErr GetHOBTOSarAdcExtVrefType(out CySarExtVrefType_v1 isDedicated, string arch)
            {
                // Follows the same pattern: the stored type is always handed out, and only the
                // returned error tells whether it applies.
                isDedicated = HOBTOSarExtVrefType;
                if (IsHOBTO)
                {
                    return CyCustErr.OK;
                }
                return new CyCustErr("Device is not a member of the {0} family.", arch);
            }
        }
        #endregion
    }
}
