/*
 * Holds, for each IP block type, the hardware instances a device's die provides, and lets callers
 * read each instance's parameters either as the die lists them or after they are adjusted
 * ("wound") to the device catalog. CyDcIpBlockInfo wraps each type's instance list in a
 * CyHardwareIPBlock, and asking for a type the device lacks yields a new block with no instances.
 * The first call to DeviceCount or GetParameterValue on a block runs Wound once under the block's
 * lock. Wound works out how many instances the device actually offers and records parameter
 * overrides on the lowest-numbered instance through CyHardwareIPInst. Die-only reads skip this
 * step and never see those overrides.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Keeps one CyHardwareIPBlock per IP type key, and the set of keys is fixed once the
    /// constructor finishes.
    /// </summary>
    internal class CyDcIpBlockInfo : ICyDcIPBlockInfo
    {
        private readonly IDictionary<String, ICyHardwareIPBlock> m_ipBlocks;

        /// <param name="device">The parent device</param>
        /// <param name="ipBlocks">A dictionary of IP block types to the lists of all instances of that IP.</param>
        internal CyDcIpBlockInfo(ICyDcDevice device, IDictionary<String, IList<CyDcIpBlockInfoDie.CyIPBlockDie>> ipBlocks)
        {
            // Each list must hold at least one instance, or the CyHardwareIPBlock constructor
            // throws ArgumentException. The keys come from a dictionary, so Add never meets a
            // duplicate.
            m_ipBlocks = new Dictionary<string, ICyHardwareIPBlock>();
            foreach (var kv in ipBlocks)
            {
                m_ipBlocks.Add(kv.Key, new CyHardwareIPBlock(device, kv.Value));
            }
        }

        /// <summary>
        /// Returns the stored block. For an unknown type it builds a new block on every call, with
        /// HwCount 0 and Version -1 and already marked wound, so callers need no null check.
        /// </summary>
        public ICyHardwareIPBlock GetIPBlockInfo(String ipType)
        {
            ICyHardwareIPBlock block;
            if (!m_ipBlocks.TryGetValue(ipType, out block))
            {
                // if the device doesn't have this resource we return an empty list.
                return new CyHardwareIPBlock(ipType);
            }

            return block;
        }

        public IEnumerable<String> IPBlockTypes { get { return m_ipBlocks.Keys; } }

        /// <summary>
        /// Goes through GetParameterValue, which triggers wounding, so catalog overrides are
        /// visible. Returns null when the type has no instances, the instance or parameter is
        /// absent (TryParse fails on null) or the text is not an Int32. For example "256" gives 256
        /// and "0x10" gives null.
        /// </summary>
        public int? GetIPBlockParamValue(String ipType, int inst, String param)
        {
            ICyHardwareIPBlock block = GetIPBlockInfo(ipType);
            if (block.HwCount > 0)
            {
                int tmp;
                if (!Int32.TryParse(block.GetParameterValue(inst, param), out tmp))
                {
                    return null;
                }
                
                return tmp;
            }
            return null;
        }
        /// <summary>
        /// Reads the unmodified die value instead, so catalog overrides are ignored and no wounding
        /// is triggered. An empty or missing value returns null.
        /// </summary>
        public int? GetIPBlockParamValueDie(String ipType, int inst, String param)
        {
            ICyHardwareIPBlock block = GetIPBlockInfo(ipType);
            if (block.HwCount > 0)
            {
                int tmp;
                string val = block.GetParameterValueDie(inst, param);
                if (String.IsNullOrEmpty(val)) 
                {
                    return null;
                }

                if (!Int32.TryParse(block.GetParameterValueDie(inst, param), out tmp))
                {
                    return null;
                }

                return tmp;
            }
            return null;
        }

        /// <summary>
        /// Wraps one die instance and layers optional override values over the die's own
        /// parameters. The override map stays null until the first override is recorded.
        /// </summary>
        private class CyHardwareIPInst
        {
            public readonly CyDcIpBlockInfoDie.CyIPBlockDie DieIP;
            public IDictionary<String, String> m_woundedParams;

            public IEnumerable<String> Parameters { get { return DieIP.Parameters.Keys; } }
            public String IPType { get { return DieIP.IPType; } }
			[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public int Version { get { return DieIP.Version; } }
			[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public int Instance { get { return DieIP.Instance; } }

            public CyHardwareIPInst(CyDcIpBlockInfoDie.CyIPBlockDie dieIp)
            {
                DieIP = dieIp;
            }

            public void OverrideParameter(String name, String value)
            {
                if (m_woundedParams == null)
                {
                    m_woundedParams = new Dictionary<String, String>();
                }
                // Assigning through the indexer replaces any earlier override for the same name.
                m_woundedParams[name] = value;
            }

            /// <summary>
            /// Returns null when the die does not list the parameter.
            /// </summary>
            public String GetParameterDie(String name)
            {
                String value;
                DieIP.Parameters.TryGetValue(name, out value);
                return value;
            }
            /// <summary>
            /// An override wins when one exists; otherwise the die value is returned.
            /// </summary>
            public String GetParameter(String name)
            {
                String value;
                if (m_woundedParams == null 
                    || !m_woundedParams.TryGetValue(name, out value))
                {
                    value = GetParameterDie(name);
                }
                return value;
            }
        }

        /// <summary>
        /// For one IP type, holds the instances keyed and sorted by instance number, plus the
        /// device count and overrides that are computed lazily.
        /// </summary>
        private class CyHardwareIPBlock : ICyHardwareIPBlock
        {
            private readonly Object m_lock = new Object();
            // maps instance number to data about that instance
            private readonly SortedList<int, CyHardwareIPInst> m_instances = new SortedList<int, CyHardwareIPInst>();
            /// <summary>
            /// Set once wounding has run. The empty-block constructor sets it from the start, so
            /// SetWoundParameters is never handed an empty instance list.
            /// </summary>
            private bool m_wounded;
            /// <summary>
            /// Stays 0 for an empty block, because Wound never computes it there.
            /// </summary>
            private int m_deviceCount;
            private readonly ICyDcDevice m_device;

            internal CyHardwareIPBlock(ICyDcDevice device, IList<CyDcIpBlockInfoDie.CyIPBlockDie> instances)
            {
                if (instances.Count == 0)
                {
                    throw new ArgumentException("List must contain at least one element", "instances");
                }
                m_device = device;
                foreach (var tmp in instances)
                {
                    // SortedList.Add throws ArgumentException when two instances share an instance
                    // number.
                    m_instances.Add(tmp.Instance, new CyHardwareIPInst(tmp));
                }
                // Type and version come from the first element of the list as given, not from the
                // lowest instance number.
                IPType = instances[0].IPType;
                Version = instances[0].Version;
            }

            /// <summary>
            /// Builds a block with no instances for a type the device lacks. Version -1 shows that
            /// no die data exists.
            /// </summary>
            internal CyHardwareIPBlock(String ipType)
            {
                m_wounded = true;
                IPType = ipType;
                Version = -1;
            }

            public String IPType { get; private set; }

            public int Version { get; private set; }

            public int HwCount { get { return m_instances.Count; } }

            /// <summary>
            /// Reading this triggers Wound first. For a block built from a list, the value is the
            /// catalog-derived count, falling back to HwCount.
            /// </summary>
            public int DeviceCount
            {
                get
                {
                    lock (m_lock)
                    {
                        Wound();
                        return m_deviceCount;
                    }
                }
            }

            public IEnumerable<int> InstanceNumbers { get { return m_instances.Keys; } }

            /// <summary>
            /// Prefers instance 0; otherwise takes the lowest key, because SortedList keeps its
            /// keys ascending. For example, keys {2,5} give 2, and no instances give -1.
            /// </summary>
            public int DefaultInstance
            {
                get
                {
                    if (m_instances.Count == 0)
                    {
                        return -1;
                    }
                    if (m_instances.ContainsKey(0))
                    {
                        return 0;
                    }
                    return m_instances.Keys.First();
                }
            }

            public IEnumerable<string> GetParameters(int instance)
            {
                CyHardwareIPInst inst;
                if (m_instances.TryGetValue(instance, out inst))
                {
                    return inst.Parameters;
                }
                return Enumerable.Empty<string>();
            }

            /// <summary>
            /// Wounding before the read puts the catalog overrides in place. The C# lock is
            /// re-entrant, so Wound taking m_lock again on the same thread does not block.
            /// </summary>
            public String GetParameterValue(int instance, String name)
            {
                CyHardwareIPInst inst;
                if (!m_instances.TryGetValue(instance, out inst))
                {
                    return null;
                }
                lock (m_lock)
                {
                    Wound();
                    return inst.GetParameter(name);
                }
            }
            /// <summary>
            /// Reads the die value directly, with no wounding and no overrides.
            /// </summary>
            public String GetParameterValueDie(int instance, String name)
            {
                CyHardwareIPInst inst;
                if (!m_instances.TryGetValue(instance, out inst))
                {
                    return null;
                }
                return inst.GetParameterDie(name);
            }

            /// <summary>
            /// Runs SetWoundParameters at most once per block. The flag check and the flag set both
            /// happen under m_lock, so concurrent first readers cannot apply the overrides twice.
            /// </summary>
            private void Wound()
            {
                lock (m_lock)
                {
                    if (m_wounded)
                    {
                        // prevent multiple threads wounding the same addresses
                        return;
                    }

                    // SetWoundParameters returns the device count, and that value is what
                    // DeviceCount reports afterwards.
                    m_deviceCount = SetWoundParameters(m_device, HwCount, m_instances.Values);

                    m_wounded = true;
                }
            }

            /// <summary>
            /// The starting count is the sum of the mapped catalog resources, or hwCount when the
            /// type is unmapped or none of its resources exist. Only the LPCOMP and SCB cases
            /// replace that count. Types outside the switch get the count and no overrides.
            /// </summary>
            private static int SetWoundParameters(ICyDcDevice device, int hwCount, IList<CyHardwareIPInst> insts)
            {
                // insts is SortedList.Values, so index 0 is the lowest instance number, and every
                // override below lands on that instance.
                var inst = insts[0];
                String ipType = inst.IPType;
                int val = GetResourceCountFromDeviceCatalog(device, ipType);
                if (val < 0)
                {
                    val = hwCount;
                }

                switch (ipType)
                {
                    case "m0s8cpuss":
                    case "m0s8cpussv2":
                    case "m0s8cpussv3":
                        {
                            const int K = 1024;
                            // Catalog values are in KB; -1 (absent) becomes -K after
                            // multiplying, so the checks below compare against -K. Example:
                            // 1024 * -1 = -1024, so an absent resource is skipped and the die
                            // value is kept.
                            var sram = K * GetResourceCountFromDeviceCatalog(device, CyDevCatRsc.SRAM_KB);
                            var flash = K * GetResourceCountFromDeviceCatalog(device, CyDevCatRsc.FLASH_KB);
                            if (sram != -K)
                            {
                                // For example, a catalog value of 16 KB gives sram 16384, so
                                // SRAM_SIZE is set to "16".
                                OverrideIfExists(inst, "SRAM_SIZE", sram / K);
                            }
                            if (flash != -K)
                            {
                                OverrideIfExists(inst, "FLASH_SIZE", flash / K);
                                // Divides the byte count by 256, which gives four times the KB
                                // count: 32 KB gives 32768 / 256 = 128.
                                OverrideIfExists(inst, "SPCIF.FLASH_SIZE", flash / (K / 4));
                            }

                            var dmacCount = GetResourceCountFromDeviceCatalog(device, CyDevCatRsc.DMACHANNELS_COUNT);
                            // -1 means the catalog has no such resource, so the die value is kept.
                            if (dmacCount != -1)
                            {
                                OverrideIfExists(inst, "DMAC.CH_NR", dmacCount);
                            }
                            // A count of zero also clears the DMAC presence flags, on dies that
                            // list them.
                            if (dmacCount == 0)
                            {
                                OverrideIfExists(inst, "CPUSS.DMAC_PRESENT", 0);
                                OverrideIfExists(inst, "CPUMEMSS.DMAC_PRESENT", 0);
                            }
                            break;
                        }
                    case "m4cpuss":
                        {
                            const int K = 1024;
                            var sram = K * GetResourceCountFromDeviceCatalog(device, CyDevCatRsc.SRAM_KB);
                            var flash = K * GetResourceCountFromDeviceCatalog(device, CyDevCatRsc.FLASH_KB);
                            // Unlike the m0s8 cases, only SRAM0_SIZE and FLASH_SIZE are set here,
                            // and DMA channels are not consulted.
                            if (sram != -K)
                            {
                                // not clear from docs or param defaults (sram0:148KB, sram1:16KB, sram2:0KB; flash 256KB + 32KB)
                                OverrideIfExists(inst, "SRAM0_SIZE", sram / K);
                            }
                            if (flash != -K)
                            {
                                OverrideIfExists(inst, "FLASH_SIZE", flash / K);
                            }

                            var crypto = GetResourceCountFromDeviceCatalog(device, CyDevCatRsc.CRYPTO);
                            // A bool CRYPTO resource arrives as 1 or 0, and -1 means it is absent.
                            if (crypto != -1)
                            {
                                OverrideIfExists(inst, "CRYPTO_PRESENT", crypto);
                            }
                            break;
                        }
                    case "m0s8lpcomp":
                    case "mxlpcomp":
                        {
                            // we use the LPCOMP_REMOVED for wound, and fix up here because:
                            // 1) The only value we can write to track ">5 comps" in LPCOMP_REMOVED was '0,>5' (Legacy Cat2 had '0')
                            // 2) PRIVONO5 "COMPARATORCOUNT" won't wound even when "==5"

                            var compRemovedRsc = device.GetResource(CyDevCatRsc.LPCOMP_REMOVED);
                            // Without a removed list, or with no hardware instances, the mapped or
                            // hardware count stays as it is.
                            if (compRemovedRsc == null || hwCount == 0)
                            {
                                break;
                            }

                            // comps counts the removed members of each pair. For example, hwCount
                            // 2 with removed {0,1,2} gives comps {2,1}, so one pair is fully
                            // removed and val becomes 1.
                            var comps = new int[hwCount];
                            foreach (var removed in compRemovedRsc.RemovedListValue)
                            {
                                // recall that comps are paired, which is why we check this way
                                ++comps[removed / 2];
                            }

                            var valid = 0;
                            // A pair counts as usable unless both of its members are removed.
                            for (var i = 0; i < hwCount; ++i)
                            {
                                if (comps[i] < 2)
                                {
                                    ++valid;
                                }
                            }

                            val = valid;
                            break;
                        }
                    case "m0s8pass4a": // pass for 52 devices
                    case "m0s8pass4al": // acropass
                    case "m0s8pass4b": // pass for 57 devices
                    case "mxs40pass": // enresspass
                        {
                            // Only an explicit zero SAR12 count clears SAR.SAR_CHANNELS. An absent
                            // resource (-1) leaves the die value in place.
                            if (GetResourceCountFromDeviceCatalog(device, CyDevCatRsc.SAR12_COUNT) == 0)
                            {
                                OverrideIfExists(inst, "SAR.SAR_CHANNELS", 0);
                            }

                            var uabs = GetResourceCountFromDeviceCatalog(device, CyDevCatRsc.UAB_COUNT);
                            if (uabs != -1)
                            {
                                // we don't know how to get the maximum value from devcat (like we do for TCPWM)
                                OverrideIfExists(inst, "NR_UABS", uabs);
                            }

                            var opamps = GetResourceCountFromDeviceCatalog(device, CyDevCatRsc.OPAMP_COUNT);
                            if (opamps != -1)
                            {
                                // OPAMP_COUNT is total, so subtract one from odd count
                                OverrideIfExists(inst, "NR_CTBS", (opamps + 1) / 2);
                            }
                            break;
                        }
                    case "m0s8scb":
                        {
                            var scbRemovedRsc = device.GetResource(CyDevCatRsc.SCB_REMOVED);
                            if (scbRemovedRsc == null || hwCount == 0)
                            {
                                break;
                            }

                            // For example, hwCount 4 with one removed entry gives 3.
                            val = hwCount - scbRemovedRsc.RemovedListValue.Count; // this is the "valid na"
                            break;
                        }
                    case "m0s8udb":
                    case "m0s8udbif":
                    case "mxudb":
                        {
                            var udbs = GetResourceCountFromDeviceCatalog(device, CyDevCatRsc.UDB_COUNT);
                            // NUMUDBPAIR uses integer division, so 5 UDBs give 2 pairs.
                            if (udbs != -1)
                            {
                                OverrideIfExists(inst, "NUMUDB", udbs);
                                OverrideIfExists(inst, "NUMUDBPAIR", udbs / 2);
                            }
                            break;
                        }
                    case "m0s8lcd":
                        {
                            var dirdriveLcd = GetResourceCountFromDeviceCatalog(device, CyDevCatRsc.DIRDRIVELCD);
                            // A direct-drive LCD resource that is absent (-1), false or zero
                            // leaves PIN_NR unchanged.
                            if (dirdriveLcd <= 0)
                            {
                                break;
                            }
                            var segCount = GetLCDSegCount(device);
                            OverrideIfExists(inst, "PIN_NR", segCount);
                            break;
                        }
                    case "baz":
                        // hax: privono4 PASS doesn't rightctly have this param, but ME can't wound without something.
                        OverrideIfExists(inst, "p1", 13);
                        break;
                        // Not Adding MFT: not a lot of value
                }

                // For types without a special case, this is the catalog sum or hwCount.
                return val;
            }

            /// <summary>
            /// Counts the distinct LCD segment numbers reachable from bonded pads, then caps that
            /// at the package pin count. For example, pads mapping to segments {0,2,2,5} give 3.
            /// </summary>
            private static int GetLCDSegCount(ICyDcDevice device)
            {
                var segs = new HashSet<int>();
                foreach (CyPad p in device.PinPackage.BondedPads)
                {
                    int seg = SegForPad(p, device);
                    if (seg >= 0)
                    {
                        segs.Add(seg);
                    }
                }

                // pin count here is mostly paranoia
                return Math.Min(segs.Count, device.PinPackage.Pins.Count);
            }

            // this helper only exists in this context
            private static int SegForPad(CyPad pad, ICyDcDevice dev)
            {
                // Matches HSIOM function names of the form in the comment below and captures the
                // segment number. The first function that parses wins, and -1 means the pad has no
                // LCD segment.
                var segrx = new System.Text.RegularExpressions.Regex(@"LCD\[\d+\]\.seg\[(?<id>\d+)\]");
                //"LCD[0].seg[2]"
                foreach (var hsiom in dev.DeviceParams.GetHsiomForPad(pad.Number).Select(pair => pair.Item2))
                {
                    var m = segrx.Match(hsiom);
                    if (!m.Success) continue;

                    var g = m.Groups["id"];
                    int id;
                    if (int.TryParse(g.Value, out id))
                    {
                        return id;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Only parameters the die already lists can be overridden, and a value equal to the
            /// die's is not stored. Values are formatted with the invariant culture.
            /// </summary>
            private static void OverrideIfExists(CyHardwareIPInst inst, String name, int value)
            {
                String val;
                if ((val = inst.GetParameterDie(name)) != null)
                {
                    var tmp = value.ToString(CultureInfo.InvariantCulture);
                    if (tmp != val)
                    {
                        inst.OverrideParameter(name, tmp);
                    }
                }
            }

            /// <summary>
            /// A bool resource counts as 1 or 0 and an int as its value. A missing resource or any
            /// other kind gives -1, which callers treat as unknown.
            /// </summary>
            private static int GetResourceCountFromDeviceCatalog(ICyDcDevice device, CyDevCatRsc resourceType)
            {
                var rsc = device.GetResource(resourceType);
                if (rsc != null)
                {
                    if (rsc.IsBool)
                    {
                        return rsc.BoolValue ? 1 : 0;
                    }
                    if (rsc.IsInt)
                    {
                        return rsc.IntValue;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Lists the catalog resources whose values are summed to give an IP type's device
            /// count. Types not listed here fall back to the hardware count.
            /// </summary>
            private static readonly Dictionary<string, IEnumerable<CyDevCatRsc>> IP_DEVCAT_MAP = 
                new Dictionary<string, IEnumerable<CyDevCatRsc>>()
                {
                    // it's surprisingly complicated--2 to many
                    {"P3_CAPSENSE", new CyDevCatRsc[]{CyDevCatRsc.CAPSENSE}},
                    {"P3_CAN", new CyDevCatRsc[]{CyDevCatRsc.CAN20B_COUNT}},
                    {"P3_COMP", new CyDevCatRsc[]{CyDevCatRsc.COMP_COUNT}},
                    {"P3_DECIMATOR", new CyDevCatRsc[]{CyDevCatRsc.DSM12_COUNT, CyDevCatRsc.DSM20_COUNT}},
                    {"P3_DFB", new CyDevCatRsc[]{CyDevCatRsc.DFB_COUNT}},
                    {"P3_DSM", new CyDevCatRsc[]{CyDevCatRsc.DSM12_COUNT, CyDevCatRsc.DSM20_COUNT}},
                    {"P3_I2C", new CyDevCatRsc[]{CyDevCatRsc.I2C_COUNT}},
                    {"P3_LCD", new CyDevCatRsc[]{CyDevCatRsc.DIRDRIVELCD}},
                    {"P3_OPAMP", new CyDevCatRsc[]{CyDevCatRsc.OPAMP_COUNT}},
                    {"P3_USB", new CyDevCatRsc[]{CyDevCatRsc.USB_TYPE}},
                    // there is yet no wound param for P3_SCCT ?
                    {"P3_SCCT", new CyDevCatRsc[]{CyDevCatRsc.ANALOGBLOCKS_COUNT}},

                    {"P3_TIMER", new CyDevCatRsc[]{CyDevCatRsc.TIMERCOUNTERPWM_COUNT}},
                    {"P3_VIDAC", new CyDevCatRsc[]{CyDevCatRsc.DAC8_COUNT}},

                    {"m0s8bless", new CyDevCatRsc[]{CyDevCatRsc.BLUETOOTH}},
                    {"mxbless", new CyDevCatRsc[]{CyDevCatRsc.BLUETOOTH}},

                    {"m0s8can", new CyDevCatRsc[]{CyDevCatRsc.CAN20B_COUNT}},

                    {"m0s8csd", new CyDevCatRsc[]{CyDevCatRsc.CAPSENSE, CyDevCatRsc.INDSENSE, CyDevCatRsc.CAPSENSEADC}},
                    {"m0s8csdv2", new CyDevCatRsc[]{CyDevCatRsc.CAPSENSE, CyDevCatRsc.INDSENSE, CyDevCatRsc.CAPSENSEADC}},

                    {"m0s8lcd", new CyDevCatRsc[]{CyDevCatRsc.DIRDRIVELCD}},

                    {"m0s8scb", new CyDevCatRsc[]{CyDevCatRsc.SCB_COUNT}},

                    {"m0s8sar", new CyDevCatRsc[]{CyDevCatRsc.SAR12_COUNT}},

                    // yet to wind param on PRIVONO_4 legacy DB m0s8usbdss devices like m0s8usbdss_1_i0
                    {"m0s8usbdss", new CyDevCatRsc[]{CyDevCatRsc.USB_TYPE}},

                    {"mxaudioss", new CyDevCatRsc[]{CyDevCatRsc.I2S}},
                    {"mxsmif", new CyDevCatRsc[]{CyDevCatRsc.SMIF}},
                    {"mxcsdv2", new CyDevCatRsc[]{CyDevCatRsc.CAPSENSE, CyDevCatRsc.CAPSENSEADC}},
                    {"mxusbfs", new CyDevCatRsc[]{CyDevCatRsc.USB_TYPE}},
                    {"mxlcd", new CyDevCatRsc[]{CyDevCatRsc.DIRDRIVELCD}},
                    {"mxscb", new CyDevCatRsc[]{CyDevCatRsc.SCB_COUNT}}
                };

            /// <summary>
            /// Gets the required count for the resource type
            /// </summary>
            /// <param name="device">Device.</param>
            /// <param name="ipType"></param>
            /// <returns>The count -1 if count could not be determined.</returns>
            private static int GetResourceCountFromDeviceCatalog(ICyDcDevice device, string ipType)
            {
                int count = 0;
                bool foundResc = false;
                IEnumerable<CyDevCatRsc> mappedResources;
                // Sums every mapped resource that exists: a bool adds 1 or 0, an int adds its
                // value, and any other value adds 1 unless its string is "no" in any case or it is
                // NA. For example, m0s8csd with CAPSENSE true and CAPSENSEADC 1 gives 2.
                if (IP_DEVCAT_MAP.TryGetValue(ipType, out mappedResources))
                {
                    foreach (CyDevCatRsc cyDevCatRsc in mappedResources)
                    {
                        var resource = device.GetResource(cyDevCatRsc);
                        if (resource != null)
                        {
                            foundResc = true;
                            if (resource.IsBool)
                            {
                                // A true boolean adds one, like the int and string branches.
                                count += (resource.BoolValue) ? 1 : 0;
                            }
                            else if (resource.IsInt)
                            {
                                count += resource.IntValue;
                            }
                            else if (resource.StringValue.ToLowerInvariant() != "no" && !resource.IsNA)
                            {
                                ++count;
                            }

                        }
                    }
                }

                // The result is -1 only when the type is unmapped or none of its resources exist.
                // A resource that is found but NA still yields 0.
                if (foundResc == false)
                {
                    count = -1;
                }

                return count;
            }

        }
    }
}
