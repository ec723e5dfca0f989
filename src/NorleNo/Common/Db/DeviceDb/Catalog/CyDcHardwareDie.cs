/*
 * Models one hardware die of the device catalog and the per-silicon-revision data behind it.
 * Revision facts come from the die's miscellaneous architecture record: hardware version bytes, a
 * JTAG version and a supported flag for each revision. These drive forward and reverse revision
 * mapping and revision comparison. Register maps and IP block lists are loaded from data files on
 * the first request for a revision and kept in caches guarded by one lock. IP block lists are
 * either parsed from schema-validated XML in two layouts, told apart by namespace, or built
 * directly from name/count pairs, and are later bound to a concrete device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    #region C++ to C# Helpers

    /// <summary>
    /// Per-revision record: the hardware version bytes that identify a silicon revision, its JTAG
    /// version and whether it is supported. The first hardware version is the one reported as the
    /// revision's forward mapping.
    /// </summary>
    internal class CyDcRevInfo
    {
        public readonly byte[] HwVersions;
        public readonly byte JtagVersion;
        public readonly bool Supported;

        internal CyDcRevInfo(byte[] hwVersions, byte jtagVersion, bool supported)
        {
            HwVersions = hwVersions;
            JtagVersion = jtagVersion;
            Supported = supported;
        }
    }

    /// <summary>
    /// Immutable set of IP blocks for one die revision, keyed by block type, where each type holds
    /// one entry per instance.
    /// </summary>
    internal class CyDcIpBlockInfoDie
    {
        private const string SCHEMA_V1 = "http://galdenia.com/xsd/cydevipblocks_v1";
        private const string SCHEMA_V2 = "http://galdenia.com/xsd/cydevipblocks_v2";
        #region Die CyDcIpBlockInfoDie Internal Helper

        /// <summary>
        /// One instance of an IP block: its type, version, instance number and name/value
        /// parameters.
        /// </summary>
        internal class CyIPBlockDie
        {
            internal readonly string IPType;
            internal readonly int Version;
            internal readonly int Instance;
            internal readonly IDictionary<string, string> Parameters;

            internal CyIPBlockDie(string ipType, int version, int instance, IDictionary<string, string> parameters)
            {
                IPType = ipType;
                Version = version;
                Instance = instance;
                Parameters = parameters;
            }
        }
        #endregion

        /// <summary>
        /// Shared instance with no blocks, for use where a die has no IP block data.
        /// </summary>
        public static readonly CyDcIpBlockInfoDie EMPTY = new CyDcIpBlockInfoDie(new Dictionary<string, IList<CyIPBlockDie>>());

        private IDictionary<string, IList<CyIPBlockDie>> m_ipBlocks;

        private CyDcIpBlockInfoDie(IDictionary<string, IList<CyIPBlockDie>> ipBlocks)
        {
            m_ipBlocks = ipBlocks;
        }

        /// <summary>
        /// Binds the per-type block lists to a concrete device by handing the dictionary to a new
        /// CyDcIpBlockInfo.
        /// </summary>
        public CyDcIpBlockInfo CopyForDevice(ICyDcDevice device)
        {
            return new CyDcIpBlockInfo(device, m_ipBlocks);
        }

        /// <summary>
        /// Builds the set from name/count pairs. Each key becomes a block type and its value the
        /// number of instances, numbered from 0; all get coreVersion and share one empty parameter
        /// dictionary. For example, the pair ("Timer", 2) with coreVersion 1 yields instances 0 and
        /// 1, both version 1. Dictionary.Add throws on a repeated key, so each name must appear
        /// once.
        /// </summary>
        internal static CyDcIpBlockInfoDie CreateFromResources(IEnumerable<KeyValuePair<string, uint>> blocks, uint coreVersion)
        {
            IDictionary<string, IList<CyIPBlockDie>> ipBlocks = new Dictionary<string, IList<CyIPBlockDie>>();

            foreach (var block in blocks)
            {
                string ipType = block.Key;
                int version = (int)coreVersion;
                int instCount = (int)block.Value;
                var parameters = new Dictionary<string, string>();

                var resourceIpBlocks = new List<CyIPBlockDie>();

                for (int i = 0; i < instCount; ++i)
                {
                    resourceIpBlocks.Add(new CyIPBlockDie(ipType, version, i, parameters));
                }
                ipBlocks.Add(ipType, resourceIpBlocks);
            }

            return new CyDcIpBlockInfoDie(ipBlocks);
        }

        /// <summary>
        /// Both layout schemas are registered with a validating reader, so content that breaks its
        /// schema raises an exception during reading. A read failure from the data file returns
        /// that error before parsing starts. Any exception, whether from I/O, validation or number
        /// parsing, is reported through the application's message manager and returned as a failed
        /// result rather than thrown.
        /// </summary>
        internal static CyRsltOrErr<CyDcIpBlockInfoDie> LoadIpBlockInfo(string path)
        {
            var ipBlocks = new Dictionary<string, IList<CyIPBlockDie>>();

            var schemaSet = new System.Xml.Schema.XmlSchemaSet();
            var installPath = CyApp.Current.InstallLocation;
            schemaSet.Add(SCHEMA_V1, System.IO.Path.Combine(installPath, "dtd/cydevipblocks_v1.xsd"));
            schemaSet.Add(SCHEMA_V2, System.IO.Path.Combine(installPath, "dtd/cydevipblocks_v2.xsd"));
            var xmlReaderSettings = new System.Xml.XmlReaderSettings {
                ValidationType = System.Xml.ValidationType.Schema,
                Schemas = schemaSet,
            };

            CyErr err;
            try
            {
                using (var stream = CyDataFile.ReadFile(path, out err))
                {
                    if (err.IsNotOk)
                    {
                        return new CyRsltOrErr<CyDcIpBlockInfoDie>(err);
                    }

                    using (var xmlReader = System.Xml.XmlReader.Create(stream, xmlReaderSettings))
                    {
                        // Walks every node. Wrappers are entered, IpBlock elements go to the
                        // loader for their namespace, other elements are skipped with their
                        // contents, and non-element nodes are stepped over.
                        while (!xmlReader.EOF)
                        {
                            if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                            {
                                // Read rather than Skip, so the reader descends into the wrapper
                                // and reaches its IpBlock children.
                                if (xmlReader.Name == "IpBlocks")
                                {
                                    // this is a wrapper element with no obvious data
                                    xmlReader.Read();
                                }
                                else if (xmlReader.Name == "IpBlock")
                                {
                                    if (xmlReader.NamespaceURI == SCHEMA_V1)
                                    {
                                        LoadIpBlockV1(xmlReader, ipBlocks);

                                        // we already bumped to the next element in the call above
                                        continue;
                                    }
                                    if (xmlReader.NamespaceURI == SCHEMA_V2)
                                    {
                                        LoadIpBlockV2(xmlReader, ipBlocks);

                                        // we already bumped to the next element in the call above
                                        continue;
                                    }
                                    // An IpBlock in any other namespace stops the load with an
                                    // error, and blocks read so far are discarded.
                                    return new CyRsltOrErr<CyDcIpBlockInfoDie>(new CyErr("Unknown schema: {0}", xmlReader.NamespaceURI));
                                }
                                else
                                {
                                    xmlReader.Skip();
                                }
                            }
                            else
                            {
                                // Non-element nodes, including end tags the loaders stop on, are
                                // stepped over here.
                                xmlReader.Read();
                            }
                        }
                    }
                }
                return new CyRsltOrErr<CyDcIpBlockInfoDie>(new CyDcIpBlockInfoDie(ipBlocks));
            }
            catch (Exception ex)
            {
                CyApp app = CyApp.GetCurrentApp();
                bse.InternalError(app.MessageManager, app.ExecutableName, ex.Message);
                app.MessageManager.WriteLine(ex.ToString());
                return new CyRsltOrErr<CyDcIpBlockInfoDie>(ex);
            }
        }

        /// <summary>
        /// Reads a first-layout IpBlock, whose Count attribute stands for that many identical
        /// instances numbered from 0. Attributes are parsed with invariant culture so digits read
        /// the same in any locale. A missing or non-numeric attribute throws, and LoadIpBlockInfo
        /// catches it. All instances share the one parameter dictionary filled from a Parameters
        /// child.
        /// </summary>
        private static void LoadIpBlockV1(System.Xml.XmlReader rdr, IDictionary<string, IList<CyIPBlockDie>> ipBlocks)
        {
            var numFormat = System.Globalization.NumberFormatInfo.InvariantInfo;

            string type = rdr.GetAttribute("Type");
            int version = int.Parse(rdr.GetAttribute("Version"), numFormat);
            int count = int.Parse(rdr.GetAttribute("Count"), numFormat);

            var parameters = new Dictionary<string, string>();

            // Must be captured before Read, which moves the reader off this element onto the next
            // node.
            bool empty = rdr.IsEmptyElement;
            rdr.Read();

            // it is unclear why empty elements even exist in this file, 
            // but we need to handle both a finished <ipblock ...></ipblock> and one
            // a second form <ipblock ... />
            if (empty)
            {
                // the non-closed form is done
            }
            else
            {
                // read until the end
                while (rdr.NodeType != System.Xml.XmlNodeType.EndElement)
                {
                    if (rdr.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (rdr.Name == "Parameters")
                        {
                            LoadParameters(rdr, parameters);
                        }
                        else
                        {
                            rdr.Skip();
                        }
                    }
                    else
                    {
                        rdr.Read();
                    }
                }
            }

            IList<CyIPBlockDie> blocks;
            // A list is created only when instances will be added, so a type first seen with Count
            // 0 adds no key. Later elements of the same type append to the existing list, and
            // their instance numbers restart at 0.
            if (!ipBlocks.TryGetValue(type, out blocks) && count != 0)
            {
                ipBlocks[type] = blocks = new List<CyIPBlockDie>();
            }

            for (int i = 0; i < count; ++i)
            {
                blocks.Add(new CyIPBlockDie(type, version, i, parameters));
            }
        }

        /// <summary>
        /// Reads a second-layout IpBlock, which describes exactly one instance numbered by its Inst
        /// attribute. Each element therefore adds one entry to its type's list, in file order.
        /// </summary>
        private static void LoadIpBlockV2(System.Xml.XmlReader rdr, IDictionary<string, IList<CyIPBlockDie>> ipBlocks)
        {
            var numFormat = System.Globalization.NumberFormatInfo.InvariantInfo;

            string type = rdr.GetAttribute("Type");
            int version = int.Parse(rdr.GetAttribute("Version"), numFormat);
            int inst = int.Parse(rdr.GetAttribute("Inst"), numFormat);

            var parameters = new Dictionary<string, string>();

            bool empty = rdr.IsEmptyElement;
            rdr.Read();

            // it is unclear why empty elements even exist in this file, 
            // but we need to handle both a finished <ipblock ...></ipblock> and one
            // a second form <ipblock ... />
            if (empty)
            {
                // the non-closed form is done
            }
            else
            {
                // read until the end
                while (rdr.NodeType != System.Xml.XmlNodeType.EndElement)
                {
                    if (rdr.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (rdr.Name == "Parameters")
                        {
                            LoadParameters(rdr, parameters);
                        }
                        else
                        {
                            rdr.Skip();
                        }
                    }
                    else
                    {
                        rdr.Read();
                    }
                }
            }

            // we always need this block, because the data may change where to insert it
            IList<CyIPBlockDie> blocks;
            if (!ipBlocks.TryGetValue(type, out blocks))
            {
                ipBlocks[type] = blocks = new List<CyIPBlockDie>();
            }

            blocks.Add(new CyIPBlockDie(type, version, inst, parameters));
        }

        /// <summary>
        /// Copies each Parameter child's Name and Value attributes into the dictionary, with a
        /// later duplicate name overwriting an earlier one. A Parameter lacking either attribute is
        /// ignored. Each child element is skipped whole after its attributes are read, so nested
        /// content is not visited. An empty Parameters element returns right after stepping past
        /// it.
        /// </summary>
        private static void LoadParameters(System.Xml.XmlReader rdr, IDictionary<string, string> parameters)
        {
            bool empty = rdr.IsEmptyElement;
            rdr.Read();
            if (empty)
            {
                // no more elements
                return;
            }

            while (rdr.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                if (rdr.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (rdr.Name == "Parameter")
                    {
                        string paramName = rdr.GetAttribute("Name");
                        string paramValue = rdr.GetAttribute("Value");
                        if (paramName != null && paramValue != null)
                        {
                            parameters[paramName] = paramValue;
                        }
                    }

                    // skip all inner elements
                    rdr.Skip();
                }
                else
                {
                    rdr.Read();
                }
            }
        }
    }

    /// <summary>
    /// A die under an architecture node. Its processors and revision facts are fixed at
    /// construction, while register maps and IP block sets fill two caches lazily.
    /// </summary>
    internal class CyDcHardwareDie : CyDcElementContainer, ICyDcHardwareDie, ICyDcMarketingArchitecture
    {
        /// <summary>
        /// Guards both m_regMaps and m_ipBlocks, so concurrent requests for the same revision load
        /// its file once.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// map holding information about silicon revision mappings
        /// </summary>		
        private IDictionary<CyDcSiliconRev, CyBlockRegMap> m_regMaps;
        /// <summary>
        /// Cache of IP block sets per revision; a null value records a failed load.
        /// </summary>
        private IDictionary<CyDcSiliconRev, CyDcIpBlockInfoDie> m_ipBlocks;

        private readonly IList<CyDcProcessor> m_processors;
        internal readonly CyDcMiscArch MiscArch;

        internal CyDcHardwareDie(string name, string memberName, string archMemberName, IList<CyDcProcessor> processors, CyDcElementContainer parent, CyDcMiscArch miscArch)
            : base(name, parent, miscArch.AdditionalDevCatResources, null)
        {
            MemberName = memberName;
            ArchMemberName = archMemberName;
            m_processors = processors;
            m_regMaps = new Dictionary<CyDcSiliconRev, CyBlockRegMap>();
            m_ipBlocks = new Dictionary<CyDcSiliconRev, CyDcIpBlockInfoDie>();
            MiscArch = miscArch;
        }

        public string MemberName { get; private set; }
        public string ArchMemberName { get; private set; }
        public IList<CyDcProcessor> AllProcessors { get { return m_processors; } }
        public ICyDcHardwareArchitecture HardwareArchitecture { get { return GetAncestor<CyDcArchitecture>(); } }

        /// <summary>A die is the architecture users choose a device by (the marketing one).</summary>
        public string InternalName { get { return Name; } }

        public IEnumerable<ICyDcContainer> GetHierarchy()
        {
            // Ordered from this die up to its architecture.
            return new ICyDcContainer[] { this, HardwareArchitecture };
        }

        public IEnumerable<CyDcSiliconRev> SiliconRevisions { get { return SiliconRevInfo.Keys; } }
        public CyDcSiliconRev DefaultSiliconRevision { get { return MiscArch.DefaultSilconRev; } }

        /// <summary>
        /// Forward mapping: the first hardware version byte listed for the revision, or -1 when the
        /// die has no record of it.
        /// </summary>
        public int GetSiliconRevMapping(CyDcSiliconRev rev)
        {
            if (!SiliconRevInfo.ContainsKey(rev))
                return -1;

            return SiliconRevInfo[rev].HwVersions[0];
        }

        /// <summary>
        /// Reverse mapping from a hardware revision number. An exact match in any revision's
        /// version list wins. Otherwise, a number above every known version maps to the revision
        /// holding the highest one, and anything else gives UNASSIGNED. Example: with revision A on
        /// {0x11} and B on {0x12}, 0x12 and 0x13 both give B, while 0x10 gives UNASSIGNED. With no
        /// revision records the result is UNASSIGNED.
        /// </summary>
        public CyDcSiliconRev GetReverseSiliconRevMapping(int revision)
        {
            int highestVersion = -1;
            CyDcSiliconRev highestVersionRev = CyDcSiliconRev.UNASSIGNED;
            foreach (KeyValuePair<CyDcSiliconRev, CyDcRevInfo> siliconRevInfo in SiliconRevInfo)
            {
                foreach (int version in siliconRevInfo.Value.HwVersions)
                {
                    if (version == revision)
                    {
                        return siliconRevInfo.Key;
                    }
                    if (version > highestVersion)
                    {
                        highestVersion = version;
                        highestVersionRev = siliconRevInfo.Key;
                    }
                }
            }

            if (revision > highestVersion)
            {
                return highestVersionRev;
            }

            return CyDcSiliconRev.UNASSIGNED;
        }

        internal IDictionary<CyDcSiliconRev, CyDcRevInfo> SiliconRevInfo { get { return MiscArch.SiliconRevisions; } }

        /// <summary>
        /// True only when the revision has a record and that record is flagged supported.
        /// </summary>
        public bool IsRevisionSupported(CyDcSiliconRev rev) { return SiliconRevInfo.ContainsKey(rev) && SiliconRevInfo[rev].Supported; }

        public bool AreRevisionsEquivilant(CyDcSiliconRev rev1, CyDcSiliconRev rev2)
        {
            // Equivalent when the two share at least one hardware version, whatever the NEWER or
            // OLDER bits say.
            return (CompareRevisions(rev1, rev2) & CyDcSiRevRelatives.EQUIVALENT) == CyDcSiRevRelatives.EQUIVALENT;
        }

        /// <summary>
        /// Returns flags: EQUIVALENT if the revisions share any hardware version, plus NEWER or
        /// OLDER from comparing each one's highest version. Example: rev1 on {1,3} and rev2 on
        /// {1,2} share 1, and 3 &gt; 2, giving EQUIVALENT|NEWER. If either revision has no record,
        /// the result is NONE.
        /// </summary>
        public CyDcSiRevRelatives CompareRevisions(CyDcSiliconRev rev1, CyDcSiliconRev rev2)
        {
            var val = CyDcSiRevRelatives.NONE;

            CyDcRevInfo info1, info2;
            if (SiliconRevInfo.TryGetValue(rev1, out info1) && SiliconRevInfo.TryGetValue(rev2, out info2))
            {
                byte max1 = 0;
                byte max2 = 0;
                foreach (byte v1 in info1.HwVersions)
                {
                    foreach (byte v2 in info2.HwVersions)
                    {
                        if (v2 > max2)
                        {
                            max2 = v2;
                        }
                        if (v2 == v1)
                        {
                            val = val | CyDcSiRevRelatives.EQUIVALENT;
                        }
                    }
                    if (v1 > max1)
                    {
                        max1 = v1;
                    }
                }

                if (max1 > max2)
                {
                    val = val | CyDcSiRevRelatives.NEWER;
                }
                else if (max2 > max1)
                {
                    val = val | CyDcSiRevRelatives.OLDER;
                }
            }

            return val;
        }


        /// <summary>
        /// Unknown revisions give 0.
        /// </summary>
        internal byte GetJtagVersionFromRev(CyDcSiliconRev rev)
        {
            if (!SiliconRevInfo.ContainsKey(rev))
                return 0;

            return SiliconRevInfo[rev].JtagVersion;
        }

        /// <summary>
        /// Loads the register map for a revision on first request and caches it. The lookup and
        /// load run under m_lock, so concurrent callers wait rather than parse twice. The stored
        /// value, null included, is reused on later calls. A revision with no listed register map
        /// file is not cached and returns null each time.
        /// </summary>
        internal CyBlockRegMap RegisterMap(CyDcSiliconRev rev)
        {
            CyBlockRegMap regMap = null;
            lock (m_lock)
            {
                if (m_regMaps.ContainsKey(rev))
                {
                    regMap = m_regMaps[rev];
                }
                else
                {
                    string regMapFile;
                    if (MiscArch.RegisterMaps.TryGetValue(rev, out regMapFile))
                    {
                        CyErr err;
                        // A read error leaves regMap null.
                        using (var stream = CyDataFile.ReadFile(regMapFile, out err))
                        {
                            if (err.IsOk)
                            {
                                using (var reader = new System.IO.StreamReader(stream))
                                {
                                    regMap = CyBlockRegMap.Parse(reader, out err);
                                }
                            }
                        }

                        m_regMaps[rev] = regMap;
                    }
                }
            }
            return regMap;
        }

        /// <summary>
        /// Follows the same lazy, locked pattern as RegisterMap, but for IP block sets. The file
        /// name listed for the revision is resolved against the plugin's device data path, and a
        /// failed load stores null so the file is not read again. Revisions with no listed file
        /// return null without caching.
        /// </summary>
        internal CyDcIpBlockInfoDie GetIpBlockInfo(CyDcSiliconRev rev)
        {
            CyDcIpBlockInfoDie info = null;
            lock (m_lock)
            {
                if (m_ipBlocks.ContainsKey(rev))
                {
                    info = m_ipBlocks[rev];
                }
                else
                {
                    string resourceFileName;
                    if (MiscArch.IpBlocks.TryGetValue(rev, out resourceFileName))
                    {
                        string resourcePath = System.IO.Path.Combine(CyDcPlugin.GetAppPlugin().DeviceDataPath.ToString(), resourceFileName);

                        var andIpBlockInfo = CyDcIpBlockInfoDie.LoadIpBlockInfo(resourcePath);
                        if (andIpBlockInfo.IsOk) info = andIpBlockInfo.Value;

                        m_ipBlocks[rev] = info;
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// For the M0S8 architecture, bits 8 to 15 of the silicon ID carry the hardware revision,
        /// which is mapped back to a silicon revision before the device lookup. Example: ID
        /// 0x0E341100 gives (0x0E341100 &gt;&gt; 8) &amp; 0xFF = 0x11. Other architectures use the
        /// base lookup.
        /// </summary>
        public override ICyDcDevice GetDevice(uint siliconId)
        {
            if (HardwareArchitecture.Name == "M0S8")
            {
                uint rev = (siliconId >> 8) & 0xFF; // 8 bits for revision (each die can use them differently)
                return GetDevice(siliconId, GetReverseSiliconRevMapping((int)rev));
            }
            return base.GetDevice(siliconId);
        }
    }
    #endregion
}
