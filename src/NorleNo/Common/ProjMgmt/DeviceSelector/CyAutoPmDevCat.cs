/*
 * Gives automation callers read access to the device catalog and the toolchain manager, as flat
 * lists of names and as queries that return a CyAutoErr status with results in out parameters.
 * Every public member runs its work inside SafeCall or SafeCallCustom from the base class. A C#
 * lambda cannot capture an out parameter, so each method writes into a captured local and copies
 * that local to the out parameter only after the wrapper returns. Device lookups go through the
 * private GetDevice helper, which turns an unknown part number into an error result. Resource
 * reads go through GetResource, which adds enum name parsing on top of that lookup. Neither the
 * catalog nor the toolchain manager is kept in a field; both are fetched from their plugins on
 * each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Framework;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.DeviceSelector
{
    /// <summary>
    /// Declares no fields of its own, so each call reads the catalog as it is at that moment and
    /// nothing carries over between calls.
    /// </summary>
    public class CyAutoPmDevCat : CyAutoFwkBase, ICyAutoPmDevCat
    {
        /// <summary>
        /// The framework object goes straight to the base class, which supplies the SafeCall and
        /// SafeCallCustom wrappers used by every member below.
        /// </summary>
        public CyAutoPmDevCat(WellaTo fwk)
            : base(fwk)
        {
        }

        #region Properties

        /// <summary>
        /// Fetched from the plugin on every read rather than stored, so a method that touches it
        /// several times asks the plugin several times.
        /// </summary>
        private ICyDcCatalog DeviceCatalog
        {
            get
            {
                return CyDcPlugin.GetAppPlugin().DeviceCatalog;
            }
        }

        /// <summary>
        /// The same on-demand plugin lookup, used only by the two toolchain queries at the end of
        /// the class.
        /// </summary>
        private CyToolchainMgr ToolchainMgr
        {
            get
            {
                return CyToolchainMgr.GetAppPlugin();
            }
        }

        #endregion

        #region ICyAutoPmDevCat Members

        /// <summary>
        /// Each read builds a new list of architecture names in the order the catalog enumerates
        /// them, so changing the returned list never touches the catalog.
        /// </summary>
        public IEnumerable<string> Architectures
        {
            get
            {
                return SafeCallCustom(() => 
                {
                    IList<string> results = new List<string>();
                    
                    foreach (ICyDcHardwareArchitecture arch in DeviceCatalog.HardwareArchitectures)
                    {
                        results.Add(arch.Name);
                    }
                    return results;
                });
            }
        }

        /// <summary>
        /// Flattens the dies of every architecture into one list, architecture by architecture:
        /// architectures A with dies a1, a2 and B with die b1 give a1, a2, b1.
        /// </summary>
        public IEnumerable<string> BaseDies
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    IList<string> results = new List<string>();

                    foreach (ICyDcHardwareArchitecture arch in DeviceCatalog.HardwareArchitectures)
                    {
                        foreach (ICyDcHardwareDie die in arch.HardwareDies)
                        {
                            results.Add(die.Name);
                        }
                    }
                    return results;
                });
            }
        }

        /// <summary>
        /// One name per marketing family, in catalog order, built fresh on each read.
        /// </summary>
        public IEnumerable<string> Families
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    IList<string> results = new List<string>();

                    foreach (ICyDcMarketingFamily family in DeviceCatalog.MarketingFamilies)
                    {
                        results.Add(family.Name);
                    }
                    return results;
                });
            }
        }

        /// <summary>
        /// Flattened the same way as BaseDies, family first and then each series within it.
        /// </summary>
        public IEnumerable<string> Series
        {
            get
            {
                return SafeCallCustom(()=>
                {
                    IList<string> results = new List<string>();

                    foreach (ICyDcMarketingFamily family in DeviceCatalog.MarketingFamilies)
                    {
                        foreach (ICyDcMarketingSeries series in family.MarketingSeries)
                        {
                            results.Add(series.Name);
                        }
                    }
                    return results;
                });
            }
        }

        /// <summary>
        /// Covers every device the catalog returns from GetDevices, not only those reached through
        /// a family or an architecture.
        /// </summary>
        public IEnumerable<string> PartNumbers
        {
            get 
            {
                return SafeCallCustom(() => 
                {
                    IList<string> results = new List<string>();
                    
                    foreach(ICyDcDevice device in DeviceCatalog.GetDevices())
                    {
                        results.Add(device.PartNumber);
                    }
                    return results;
                });
            }
        }

        /// <summary>
        /// The out list is assigned only when the lambda finishes its loop; on any other path dies
        /// comes back null together with whatever status SafeCall produces.
        /// </summary>
        public CyAutoErr GetDiesForArchitecture(string archName, out IEnumerable<string> dies)
        {
            IEnumerable<string> _dies = null;
            CyAutoErr err = SafeCall
                (() =>
                {
                    ICyDcHardwareArchitecture arch = DeviceCatalog.GetHardwareArchitecture(archName);
                    IList<string> results = new List<string>();

                    foreach (ICyDcHardwareDie die in arch.HardwareDies)
                    {
                        results.Add(die.Name);
                    }
                    _dies = results;
                    return CyAutoErr.OK;
                });
            dies = _dies;
            return err;
        }

        /// <summary>
        /// Mirrors GetDiesForArchitecture for the marketing side: series stays null unless the loop
        /// over the family's series completes.
        /// </summary>
        public CyAutoErr GetSeriesForFamily(string familyName, out IEnumerable<string> series)
        {
            IEnumerable<string> _series = null;
            CyAutoErr err = SafeCall
                (() =>
                {
                    ICyDcMarketingFamily family = DeviceCatalog.GetMarketingFamily(familyName);
                    IList<string> results = new List<string>();

                    foreach (ICyDcMarketingSeries cSeries in family.MarketingSeries)
                    {
                        results.Add(cSeries.Name);
                    }
                    _series = results;
                    return CyAutoErr.OK;
                });
            series = _series;
            return err;
        }


        /// <summary>
        /// An unknown architecture leaves partNumbers null with an OK status, while a known
        /// architecture with no devices yields an empty list, so callers must test for null to tell
        /// "unknown" from "empty".
        /// </summary>
        public CyAutoErr GetPartNumbersForArchitecture(string archName, out IEnumerable<string> partNumbers)
        {
            IList<string> _partNumbers = null;
            CyAutoErr err = SafeCall
                (() =>
                    {
                        var arch = DeviceCatalog.GetHardwareArchitecture(archName);
                        if (arch != null)
                        {
                            _partNumbers = new List<string>();
                            foreach (var device in arch.GetDevices())
                            {
                                _partNumbers.Add(device.PartNumber);
                            }
                        }
                        return CyAutoErr.OK;
                    });
            partNumbers = _partNumbers;
            return err;
        }

        /// <summary>
        /// Architectures are searched in order and the first one holding a die with this name wins;
        /// null versus empty has the same meaning as in GetPartNumbersForArchitecture.
        /// </summary>
        public CyAutoErr GetPartNumbersForDie(string dieName, out IEnumerable<string> partNumbers)
        {
            IList<string> _partNumbers = null;
            CyAutoErr err = SafeCall
                (() =>
                {
                    foreach (var arch in DeviceCatalog.HardwareArchitectures)
                    {
                        var die = arch.GetHardwareDie(dieName);
                        if (die != null)
                        {
                            _partNumbers = new List<string>();
                            foreach (var device in die.GetDevices())
                            {
                                _partNumbers.Add(device.PartNumber);
                            }
                            // Stops the search so a die name present under several architectures
                            // only reports the devices of the first match.
                            break;
                        }
                    }
                    return CyAutoErr.OK;
                });
            partNumbers = _partNumbers;
            return err;
        }

        /// <summary>
        /// Same null-versus-empty rule as the architecture query: an unknown family gives null with
        /// an OK status.
        /// </summary>
        public CyAutoErr GetPartNumbersForFamily(string familyName, out IEnumerable<string> partNumbers)
        {
            IList<string> _partNumbers = null;
            CyAutoErr err = SafeCall
                (() =>
                    {
                        var fam = DeviceCatalog.GetMarketingFamily(familyName);
                        if (fam != null)
                        {
                            _partNumbers = new List<string>();
                            foreach (var device in fam.GetDevices())
                            {
                                _partNumbers.Add(device.PartNumber);
                            }
                        }
                        return CyAutoErr.OK;
                    });
            partNumbers = _partNumbers;
            return err;
        }

        /// <summary>
        /// Series are reached only through their families, so every family is asked in turn, and
        /// the first family that knows the name supplies the devices.
        /// </summary>
        public CyAutoErr GetPartNumbersForSeries(string seriesName, out IEnumerable<string> partNumbers)
        {
            IList<string> _partNumbers = null;
            CyAutoErr err = SafeCall
                (() =>
                    {
                        foreach (var fam in DeviceCatalog.MarketingFamilies)
                        {
                            var series = fam.GetMarketingSeries(seriesName);
                            if (series != null)
                            {
                                _partNumbers = new List<string>();
                                foreach (var device in series.GetDevices())
                                {
                                    _partNumbers.Add(device.PartNumber);
                                }
                                break;
                            }
                        }
                        return CyAutoErr.OK;
                    });
            partNumbers = _partNumbers;
            return err;
        }

        /// <summary>
        /// Reads the family's default device directly; partNumber is set only if the lambda reaches
        /// that assignment.
        /// </summary>
        public CyAutoErr GetDefaultPartNumberForFamily(string familyName, out string partNumber)
        {
            string _partNumber = null;
            CyAutoErr err = SafeCall
                (() =>
                {
                    var family = DeviceCatalog.GetMarketingFamily(familyName);
                    _partNumber = family.DefaultDevice.PartNumber;
                    return CyAutoErr.OK;
                });
            partNumber = _partNumber;
            return err;
        }

        /// <summary>
        /// Unlike GetPartNumbersForSeries, failing to find the series is an error here. The loop
        /// returns as soon as a family knows the name, and falling out of it reports the series
        /// name, with partNumber left null.
        /// </summary>
        public CyAutoErr GetDefaultPartNumberForSeries(string seriesName, out string partNumber)
        {
            string _partNumber = null;
            CyAutoErr err = SafeCall
                (() =>
                    {
                        foreach (var fam in DeviceCatalog.MarketingFamilies)
                        {
                            var series = fam.GetMarketingSeries(seriesName);
                            if (series != null)
                            {
                                _partNumber = series.DefaultDevice.PartNumber;
                                return CyAutoErr.Ok;
                            }
                        }
                        return new CyAutoErr("Unable to find series '{0}'.", seriesName);
                    });
            partNumber = _partNumber;
            return err;
        }

        /// <summary>
        /// All four names come from one device: family and series by walking up from its marketing
        /// series, architecture and die by walking up from its hardware die. For an unknown part
        /// all four stay null and the error names the part.
        /// </summary>
        public CyAutoErr GetHierarcyForPart(string partNumber, out string family, out string series, out string arch, out string die)
        {
            string _family = null;
            string _series = null;
            string _arch = null;
            string _die = null;
            CyAutoErr err = SafeCall
                (() =>
                    {
                        var device = DeviceCatalog.GetDevice(partNumber);
                        if (device != null)
                        {
                            _family = device.MarketingSeries.MarketingFamily.Name;
                            _series = device.MarketingSeries.Name;
                            _arch = device.HardwareDie.HardwareArchitecture.Name;
                            _die = device.HardwareDie.Name;
                            return CyAutoErr.Ok;
                        }
                        return new CyAutoErr("Unable to find device '{0}'.", partNumber);
                    });
            family = _family;
            series = _series;
            arch = _arch;
            die = _die;
            return err;
        }
        
        /// <summary>
        /// Each name is an enum value's ToString, so it can be passed back unchanged as rscName to
        /// GetRscValueType or the GetRscValueAs methods, which parse it with Enum.TryParse.
        /// </summary>
        public CyAutoErr GetRscNamesForPartNumber(string partNumber, out IEnumerable<string> rscNames)
        {
            IList<string> _rscNames = null;
            CyAutoErr err = SafeCall
                (() =>
                    {
                        CyRsltOrErr<ICyDcDevice> result = GetDevice(partNumber);
                        if (result.IsNotOk)
                        {
                            return CyAutoHost.CreateAutoErr(result.Error);
                        }
                        // Created only after the device is found, so a failed lookup returns null
                        // rather than an empty list.
                        _rscNames = new List<string>();
                        foreach (CyDevCatRsc rsc in result.Value.GetResources())
                        {
                            _rscNames.Add(rsc.ToString());
                        }
                        return CyAutoErr.OK;
                    }
                );
            rscNames = _rscNames;
            return err;
        }

        /// <summary>
        /// Takes the resource name first and the part number second, the reverse of the
        /// GetRscValueAs methods. The name is parsed before the device is looked up, so a bad name
        /// reports a resource error even when the part is also unknown. A device that lacks the
        /// resource is an error here, unlike in the value getters.
        /// </summary>
        public CyAutoErr GetRscValueType(string rscName, string partNumber, out CyAutoPmRscValueType valueType)
        {
            // This default is what the caller receives on every error path, since the local is
            // only overwritten on success.
            CyAutoPmRscValueType _valueType = CyAutoPmRscValueType.CYRV_STRING;
            CyAutoErr err = SafeCall(
                () => 
                {
                    CyDevCatRsc rscType;
                    // The generic TryParse without an ignoreCase flag is case-sensitive, and it
                    // also accepts a numeric string, which parses to the member with that numeric
                    // value.
                    if (!Enum.TryParse<CyDevCatRsc>(rscName, out rscType))
                    {
                        return new CyAutoErr("Resource '{0}' not found.", rscName);
                    }
                    ICyDcDevice device = DeviceCatalog.GetDevice(partNumber);
                    if (device == null)
                    {
                        return new CyAutoErr("Device '{0}' not found.", partNumber);
                    }
                    CyDcResource rsc = device.GetResource(rscType);
                    if (rsc == null)
                    {
                        return new CyAutoErr("Device '{0}' does not contain resource '{1}'", partNumber, rscName);
                    }
                    // The type flags are tested in a fixed order and the first true one wins, so a
                    // resource reporting both IsBool and IsUint is typed boolean. When no flag is
                    // set the method returns an error and valueType stays CYRV_STRING.
                    if (rsc.IsBool)
                    {
                        _valueType = CyAutoPmRscValueType.CYRV_BOOLEAN;
                    }
                    else if (rsc.IsUint)
                    {
                        _valueType = CyAutoPmRscValueType.CYRV_UINT;
                    }
                    else if (rsc.IsInt)
                    {
                        _valueType = CyAutoPmRscValueType.CYRV_INT;
                    }
                    else if (rsc.IsDouble)
                    {
                        _valueType = CyAutoPmRscValueType.CYRV_DOUBLE;
                    }
                    else if (rsc.IsString)
                    {
                        _valueType = CyAutoPmRscValueType.CYRV_STRING;
                    }
                    else
                    {
                        string errMsg = "Value type of Resource: " + rscName + " is unknown";
                        return new CyAutoErr(errMsg);
                    }
                    return CyAutoErr.OK;
                });
            valueType = _valueType;
            return err;
        }

        /// <summary>
        /// Shares its lookup with the other value getters through GetResource. When the part exists
        /// and the name parses but the device lacks that resource, GetResource returns OK with a
        /// null resource, so value stays false and the status is OK; GetRscValueType can be used to
        /// tell a missing resource from a false one.
        /// </summary>
        public CyAutoErr GetRscValueAsBool(string partNumber, string rscName, out bool value)
        {
            bool _value = false;
            CyAutoErr err = SafeCall(
                () => 
                {
                    CyDcResource rsc;
                    // Errors for an unknown part or an unparsable name come back from the helper
                    // and are returned unchanged.
                    CyAutoErr error = GetResource(partNumber, rscName, out rsc);
                    if (error.IsNotOk)
                    {
                        return error;
                    }
                    if (rsc != null)
                    {
                        _value = rsc.BoolValue;
                    }
                    return CyAutoErr.OK;
                });
            value = _value;
            return err;
        }

        /// <summary>
        /// Same flow as GetRscValueAsBool; a resource the device does not have leaves value at 0
        /// with an OK status.
        /// </summary>
        public CyAutoErr GetRscValueAsInt(string partNumber, string rscName, out int value)
        {
            int _value = 0;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyDcResource rsc;
                    CyAutoErr error = GetResource(partNumber, rscName, out rsc);
                    if (error.IsNotOk)
                    {
                        return error;
                    }
                    if (rsc != null)
                    {
                        _value = rsc.IntValue;
                    }
                    return CyAutoErr.OK;
                });
            value = _value;
            return err;
        }

        /// <summary>
        /// Same flow again, reading UintValue; a missing resource yields 0 and OK.
        /// </summary>
        public CyAutoErr GetRscValueAsUInt(string partNumber, string rscName, out uint value)
        {
            uint _value = 0;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyDcResource rsc;
                    CyAutoErr error = GetResource(partNumber, rscName, out rsc);
                    if (error.IsNotOk)
                    {
                        return error;
                    }
                    if (rsc != null)
                    {
                        _value = rsc.UintValue;
                    }
                    return CyAutoErr.OK;
                });
            value = _value;
            return err;
        }

        /// <summary>
        /// Same flow, reading DoubleValue; a missing resource yields 0.0 and OK.
        /// </summary>
        public CyAutoErr GetRscValueAsDouble(string partNumber, string rscName, out double value)
        {
            double _value = 0;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyDcResource rsc;
                    CyAutoErr error = GetResource(partNumber, rscName, out rsc);
                    if (error.IsNotOk)
                    {
                        return error;
                    }
                    if (rsc != null)
                    {
                        _value = rsc.DoubleValue;
                    }
                    return CyAutoErr.OK;
                });
            value = _value;
            return err;
        }

        /// <summary>
        /// Same flow, but the fallback is null rather than a number, so a missing resource yields a
        /// null string with an OK status.
        /// </summary>
        public CyAutoErr GetRscValueAsString(string partNumber, string rscName, out string value)
        {
            string _value = null;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyDcResource rsc;
                    CyAutoErr error = GetResource(partNumber, rscName, out rsc);
                    if (error.IsNotOk)
                    {
                        return error;
                    }
                    if (rsc != null)
                    {
                        _value = rsc.StringValue;
                    }
                    return CyAutoErr.OK;
                });
            value = _value;
            return err;
        }

        /// <summary>
        /// The filter is called once per device with this object and the part number, so it can
        /// query other members of this class about that part. Devices are copied into a List first
        /// so that FindAll can be used. FindAll returns an empty list when nothing matches, so when
        /// the lambda finishes partNumbers is never null. Results keep catalog order.
        /// </summary>
        public CyAutoErr GetMatchingPartNumbers(CyAutoPmPartFilterDelegate filter, out IEnumerable<string> partNumbers)
        {
            IList<string> _partNumbers = null;
            CyAutoErr err = SafeCall(delegate()
            {
                List<ICyDcDevice> allDevices = new List<ICyDcDevice>(DeviceCatalog.GetDevices());
                List<ICyDcDevice> matches = allDevices.FindAll(item => 
                {
                    return filter(this, item.PartNumber);
                });
                if (matches != null)
                {
                    _partNumbers = new List<string>();
                    foreach (ICyDcDevice device in matches)
                    {
                        _partNumbers.Add(device.PartNumber);
                    }
                }
                return CyAutoErr.OK;
            });
            partNumbers = _partNumbers;
            return err;
        }

        /// <summary>
        /// The part is checked before the target, so when both are unknown only the part's error is
        /// reported. Any match type other than NoMatch counts as compatible, so partial matches
        /// also give true.
        /// </summary>
        public CyAutoErr IsTargetDeviceCompatibleWithPart(string partNumber, string targetPartNumber, out bool compatible)
        {
            bool _compatible = false;
            CyAutoErr err = SafeCall(
                () => 
                {
                    // Resets the flag at the start of the lambda so that every error return leaves
                    // compatible false.
                    _compatible = false;
                    CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
                    if (deviceResult.IsNotOk)
                    {
                        return CyAutoHost.CreateAutoErr(deviceResult.Error);
                    }
                    CyRsltOrErr<ICyDcDevice> targetDeviceResult = GetDevice(targetPartNumber);
                    if (targetDeviceResult.IsNotOk)
                    {
                        return CyAutoHost.CreateAutoErr(targetDeviceResult.Error);
                    }
                    CyIdMatchType matches = deviceResult.Value.CheckResourceCompatability(targetDeviceResult.Value);
                    _compatible = (matches != CyIdMatchType.NoMatch);
                    return CyAutoErr.Ok;
                });
            compatible = _compatible;
            return err;
        }

        /// <summary>
        /// string.Join calls ToString on each usable processor and separates them with commas, with
        /// no spaces: two processors give "X,Y", and none gives an empty string. The status is
        /// built from the lookup's error on both the found and the not-found paths.
        /// </summary>
        public CyAutoErr GetSupportedProcessor(string partNumber, out string processor)
        {
            string _processor = null;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
                    if (deviceResult.IsOk)
                    {
                        _processor = string.Join<CyDcProcessor>(",", deviceResult.Value.UsableProcessors);
                    }
                    return CyAutoHost.CreateAutoErr(deviceResult.Error);
                });
            processor = _processor;
            return err;
        }

        /// <summary>
        /// The revision is copied as is from the device parameters; on an unknown part it stays
        /// null and the lookup error is returned.
        /// </summary>
        public CyAutoErr GetProcessorRevision(string partNumber, out string processorRevision)
        {
            string _processorRevision = null;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
                    if (deviceResult.IsNotOk)
                    {
                        return CyAutoHost.CreateAutoErr(deviceResult.Error);
                    }
                    _processorRevision = deviceResult.Value.DeviceParams.ProcessorVersion;
                    return CyAutoErr.Ok;
                });
            processorRevision = _processorRevision;
            return err;
        }

        /// <summary>
        /// supported ends up true exactly when the device's MemoryProtection flag is true, and
        /// false for an unknown part.
        /// </summary>
        public CyAutoErr GetProcessorMpuSupport(string partNumber, out bool supported)
        {
            bool _supported = false;
            CyAutoErr err = SafeCall(
                () =>
                {
                    const bool enableToCheck = true;
                    CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
                    // The status is computed before the device value is read, so DeviceParams is
                    // touched only when the lookup succeeded.
                    CyAutoErr error = CyAutoHost.CreateAutoErr(deviceResult.Error);
                    if (error.IsOk)
                    {
                        bool mpuSupport = deviceResult.Value.DeviceParams.MemoryProtection;
                        if (!mpuSupport)
                        {
                            _supported = false;
                        }
                        else if (mpuSupport == enableToCheck)
                        {
                            _supported = true;
                        }
                        else
                        {
                            _supported = false;
                            error = new CyAutoErr("Unsupported MPU value: {0}", deviceResult.Value.DeviceParams.MemoryProtection);
                        }
                    }
                    return error;
                });
            supported = _supported;
            return err;
        }

        /// <summary>
        /// The FPU counts as supported unless FloatingPoint equals "none" under an invariant,
        /// case-insensitive comparison: "None" or "NONE" give false, and any other text gives true.
        /// A null FloatingPoint also gives true, because String.Equals returns false when one side
        /// is null.
        /// </summary>
        public CyAutoErr GetProcessorFpuSupport(string partNumber, out bool supported)
        {
            bool _supported = false;
            CyAutoErr err = SafeCall(
                () =>
                {
                    const bool enableToCheck = true;
                    CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
                    CyAutoErr error = CyAutoHost.CreateAutoErr(deviceResult.Error);
                    if (error.IsOk)
                    {
                        bool fpuSupport = !(String.Equals(deviceResult.Value.DeviceParams.FloatingPoint, "none", StringComparison.InvariantCultureIgnoreCase));
                        if (fpuSupport)
                        {
                            _supported = true;
                        }
                        else if (fpuSupport != enableToCheck)
                        {
                            _supported = false;
                        }
                        else
                        {
                            _supported = false;
                            error = new CyAutoErr("Unsupported FPU value: {0}", deviceResult.Value.DeviceParams.FloatingPoint);
                        }
                    }
                    return error;
                });
            supported = _supported;
            return err;
        }

        /// <summary>
        /// Flash start is fixed at 0, and the size comes from the device's FLASH_KB resource
        /// through CyDcUtils.GetMemSizeInBytes; no start address is read from the device.
        /// </summary>
        public CyAutoErr GetFlashSpace(string partNumber, out uint start, out uint size_in_bytes)
        {
            uint _start = 0;
            uint _size_in_bytes = 0;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
                    if (deviceResult.IsNotOk)
                    {
                        return CyAutoHost.CreateAutoErr(deviceResult.Error);
                    }
                    _start = 0;
                    _size_in_bytes = CyDcUtils.GetMemSizeInBytes(deviceResult.Value, CyDevCatRsc.FLASH_KB);
                    return CyAutoErr.Ok;
                });
            start = _start;
            size_in_bytes = _size_in_bytes;
            return err;
        }

        /// <summary>
        /// Both start and size come from CyIdeUtils.GetSram through out parameters, so unlike flash
        /// the start is whatever that helper reports.
        /// </summary>
        public CyAutoErr GetSramSpace(string partNumber, out uint start, out uint size_in_bytes)
        {
            uint _start = 0;
            uint _size_in_bytes = 0;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
                    if (deviceResult.IsNotOk)
                    {
                        return CyAutoHost.CreateAutoErr(deviceResult.Error);
                    }
                    CyIdeUtils.GetSram(deviceResult.Value, out _start, out _size_in_bytes);
                    return CyAutoErr.Ok;
                });
            start = _start;
            size_in_bytes = _size_in_bytes;
            return err;
        }

        /// <summary>
        /// The locals start at 0 because ref arguments must be definitely assigned; if CyHexTool
        /// leaves them untouched, the caller receives a start and a size of 0.
        /// </summary>
        public CyAutoErr GetEccSpace(string partNumber, out uint start, out uint size_in_bytes)
        {
            uint _start = 0;
            uint _size_in_bytes = 0;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
                    if (deviceResult.IsNotOk)
                    {
                        return CyAutoHost.CreateAutoErr(deviceResult.Error);
                    }
                    CyHexTool.GetEccSpace(deviceResult.Value, ref _start, ref _size_in_bytes);
                    return CyAutoErr.Ok;
                });
            start = _start;
            size_in_bytes = _size_in_bytes;
            return err;
        }

        /// <summary>
        /// Same pattern as GetEccSpace, delegating the NVL region to CyHexTool with
        /// zero-initialised ref values.
        /// </summary>
        public CyAutoErr GetNvlSpace(string partNumber, out uint start, out uint size_in_bytes)
        {
            uint _start = 0;
            uint _size_in_bytes = 0;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
                    if (deviceResult.IsNotOk)
                    {
                        return CyAutoHost.CreateAutoErr(deviceResult.Error);
                    }
                    CyHexTool.GetNvlSpace(deviceResult.Value, ref _start, ref _size_in_bytes);
                    return CyAutoErr.Ok;
                });
            start = _start;
            size_in_bytes = _size_in_bytes;
            return err;
        }

        /// <summary>
        /// Like flash, the start is fixed at 0 and the size is derived from the EEPROM_KB resource.
        /// </summary>
        public CyAutoErr GetEepromSpace(string partNumber, out uint start, out uint size_in_bytes)
        {
            uint _start = 0;
            uint _size_in_bytes = 0;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
                    if (deviceResult.IsNotOk)
                    {
                        return CyAutoHost.CreateAutoErr(deviceResult.Error);
                    }
                    _start = 0;
                    _size_in_bytes = CyDcUtils.GetMemSizeInBytes(deviceResult.Value, CyDevCatRsc.EEPROM_KB);
                    return CyAutoErr.Ok;
                });
            start = _start;
            size_in_bytes = _size_in_bytes;
            return err;
        }

        /// <summary>
        /// Flash protection region from CyHexTool; any error from the device lookup leaves both
        /// values at 0.
        /// </summary>
        public CyAutoErr GetFlashProtSpace(string partNumber, out uint start, out uint size_in_bytes)
        {
            uint _start = 0;
            uint _size_in_bytes = 0;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
                    if (deviceResult.IsNotOk)
                    {
                        return CyAutoHost.CreateAutoErr(deviceResult.Error);
                    }
                    CyHexTool.GetFlashProtSpace(deviceResult.Value, ref _start, ref _size_in_bytes);
                    return CyAutoErr.Ok;
                });
            start = _start;
            size_in_bytes = _size_in_bytes;
            return err;
        }
        
        /// <summary>
        /// Same CyHexTool pattern as the other region queries, for the WoNvl region.
        /// </summary>
        public CyAutoErr GetWoNvlSpace(string partNumber, out uint start, out uint size_in_bytes)
        {
            uint _start = 0;
            uint _size_in_bytes = 0;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
                    if (deviceResult.IsNotOk)
                    {
                        return CyAutoHost.CreateAutoErr(deviceResult.Error);
                    }
                    CyHexTool.GetWoNvlSpace(deviceResult.Value, ref _start, ref _size_in_bytes);
                    return CyAutoErr.Ok;
                });
            start = _start;
            size_in_bytes = _size_in_bytes;
            return err;
        }

        /// <summary>
        /// Toolchains are gathered for the type of every usable processor into a CySet and their
        /// names copied in the order the set enumerates them. toolchainNames stays null unless the
        /// lambda completes.
        /// </summary>
        public CyAutoErr GetSupportedToolchainNames(string partNumber, out IEnumerable<string> toolchainNames)
        {
            IList<string> _toolchainNames = null;
            CyAutoErr err = SafeCall(() =>
            {
                var device = DeviceCatalog.GetDevice(partNumber);
                var toolchains = new CySet<ICyToolChain>();
                foreach(var proc in device.UsableProcessors)
                {
                    toolchains.AddRange(ToolchainMgr.GetSupportedToolchains( proc.Type ));
                }
                _toolchainNames = new List<string>();
                foreach (var toolchain in toolchains)
                {
                    _toolchainNames.Add(toolchain.Name);
                }
                return CyAutoErr.OK;
            });
            toolchainNames = _toolchainNames;
            return err;
        }

        /// <summary>
        /// Same gathering as GetSupportedToolchainNames but by GUID. Guid.ToString uses the default
        /// "D" format: 32 hex digits in 8-4-4-4-12 groups separated by hyphens, without braces.
        /// </summary>
        public CyAutoErr GetSupportedToolchainIDs(string partNumber, out IEnumerable<string> toolchainIDs)
        {
            IList<string> _toolchainIDs = null;
            CyAutoErr err = SafeCall(() =>
            {
                var device = DeviceCatalog.GetDevice(partNumber);
                var toolchains = new CySet<Guid>();
                foreach (var proc in device.UsableProcessors)
                {
                    toolchains.AddRange(ToolchainMgr.GetSupportedToolchainGuids(proc.Type));
                }
                _toolchainIDs = new List<string>();
                foreach (var toolchain in toolchains)
                {
                    _toolchainIDs.Add(toolchain.ToString());
                }
                return CyAutoErr.OK;
            });
            toolchainIDs = _toolchainIDs;
            return err;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Central device lookup. It wraps either the device or a CyErr naming the part, and
        /// callers test IsOk or IsNotOk before reading Value, converting Error with
        /// CyAutoHost.CreateAutoErr.
        /// </summary>
        private CyRsltOrErr<ICyDcDevice> GetDevice(string partNumber)
        {
            ICyDcDevice device = DeviceCatalog.GetDevice(partNumber);
            if (device == null)
            {
                return new CyRsltOrErr<ICyDcDevice>(new CyErr("Part number '{0}' does not exist.", partNumber));
            }
            return new CyRsltOrErr<ICyDcDevice>(device);
        }

        /// <summary>
        /// Sets resource to null first so every early return leaves it null. The part is checked
        /// before the name, the reverse of GetRscValueType. Whatever the device returns for the
        /// resource type, null included, is passed on with an OK status, which is how the value
        /// getters end up with defaults for missing resources.
        /// </summary>
        private CyAutoErr GetResource(string partNumber, string rscName, out CyDcResource resource)
        {
            resource = null;
            CyRsltOrErr<ICyDcDevice> deviceResult = GetDevice(partNumber);
            if (deviceResult.IsNotOk)
            {
                return CyAutoHost.CreateAutoErr(deviceResult.Error);
            }
            CyDevCatRsc rscType;
            if (!Enum.TryParse<CyDevCatRsc>(rscName, out rscType))
            {
                return new CyAutoErr("Resource '{0}' does not exist.", rscName);
            }
            resource = deviceResult.Value.GetResource(rscType);
            return CyAutoErr.Ok;
        }

        #endregion
    }
}
