/*
 * Gathers device data for one device family from the file paths and range strings held by a
 * CyDcDeviceParams. The constructor copies those values and then parses three XML files into
 * lookup tables. The resources file gives per-block counts, and the defines file gives named
 * numeric core values. The trigger file gives numbered tables of IRQ names, DRQ names and optional
 * interrupt-select names. After construction the getters only read these tables; an unreadable or
 * malformed file makes the constructor throw, since the loaders catch nothing.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

#endregion

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyFmDeviceParams
    {
        private readonly string m_deviceDefinesFile;
        private readonly string m_resourcesFile;
        private readonly string m_drqIrqTriggerFile;
        private readonly string m_mftFile;
        private readonly string m_defaultPdlUserFile;
        private readonly string m_fmClockRange;
        private readonly string m_fmMainPllInOutRange;

        /// <summary>
        /// These initial empty tables stay in place when the matching file path is null or empty,
        /// so lookups then find nothing instead of hitting null.
        /// </summary>
        private Dictionary<string, uint> m_deviceDefines = new Dictionary<string, uint>();
        private Dictionary<string, uint> m_resources = new Dictionary<string, uint>();
        /// <summary>
        /// Keyed by the table id attribute. Item1 holds IRQ names, Item2 DRQ names and Item3
        /// interrupt-select option names, each array indexed by the id or val given in the file.
        /// </summary>
        private Dictionary<int, Tuple<string[], string[], string[]>> m_irqDrqModeTables =
            new Dictionary<int, Tuple<string[], string[], string[]>>();

        public CyFmDeviceParams(CyDcDeviceParams param)
        {
            m_deviceDefinesFile = param.GetFileDeviceDefines();
            m_resourcesFile = param.GetFileResources();
            m_drqIrqTriggerFile = param.GetFileDrqIrqTriggers();
            m_mftFile = param.GetFileMFT();
            m_defaultPdlUserFile = param.GetFileDefaultPdlUser();
            m_fmClockRange = param.GetDataClockRange();
            m_fmMainPllInOutRange  = param.GetDataPllInOutRange();

            // The three loaders fill separate tables, so their order does not matter; each returns
            // true on every path that does not throw.
            LoadResources();
            LoadDeviceDefines();
            LoadDrqIrqTriggers();
        }

        internal string DeviceDefinesFile
        {
            get { return m_deviceDefinesFile; }
        }

        public string MftFile
        {
            get { return m_mftFile; }
        }

        public string DefaultUserPdlFile
        {
            get { return m_defaultPdlUserFile; }
        }

        public string FmClockRange
        { 
            get { return m_fmClockRange; }
        }

        public string FmMainPllInOutRange
        {
            get { return m_fmMainPllInOutRange; }
        }

        /// <summary>
        /// Builds the define name from the die's architecture name in upper case, so an
        /// architecture named abc looks up PDL_ABC_CORE. A missing define throws
        /// KeyNotFoundException.
        /// </summary>
        public uint GetCurrentMcuCore(ICyDcDevice device)
        {
            string die = device.HardwareDie.HardwareArchitecture.Name.ToUpperInvariant();
            return GetMcuCoreValue(string.Format("PDL_{0}_CORE", die));
        }

        /// <summary>
        /// Uses the die's member name unchanged as the define name and looks it up in the same
        /// table as the core defines.
        /// </summary>
        public uint GetCurrentMcuCoreType(ICyDcDevice device)
        {
            string type = device.HardwareDie.MemberName;
            return GetMcuCoreValue(type);
        }

        public uint GetMcuCoreValue(string defineName)
        {
            return m_deviceDefines[defineName];
        }

        public uint GetMcuCoreTypeValue(string defineName)
        {
            return m_deviceDefines[defineName];
        }

        internal string DrqIrqTriggerFile
        {
            get { return m_drqIrqTriggerFile; }
        }

        /// <summary>
        /// Counts the tables loaded, but modes are looked up by table id. Valid mode values are
        /// therefore the ids from the file and need not run from zero to this count minus one.
        /// </summary>
        public int DrqIrqModeCount
        {
            get { return m_irqDrqModeTables.Count; }
        }

        /// <summary>
        /// An unknown mode throws KeyNotFoundException. The returned array is the stored one, so
        /// any slot the file never named is null.
        /// </summary>
        public IList<string> GetIrqsForMode(int mode)
        {
            return m_irqDrqModeTables[mode].Item1;
        }

        public IList<string> GetDrqsForMode(int mode)
        {
            return m_irqDrqModeTables[mode].Item2;
        }

        public IList<string> GetIntSelOptsForMode(int mode)
        {
            return m_irqDrqModeTables[mode].Item3;
        }

        internal string ResourcesFile
        {
            get { return m_resourcesFile; }
        }

        public IEnumerable<KeyValuePair<string, uint>> ResourceCounts
        {
            get { return m_resources; }
        }

        /// <summary>
        /// A primitive absent from the resources file counts as zero, and so does every primitive
        /// when no file was given.
        /// </summary>
        public uint GetResourceCount(string primitive)
        {
            uint count;
            if (!m_resources.TryGetValue(primitive, out count))
            {
                return 0;
            }
            return count;
        }

        private bool LoadDeviceDefines()
        {
            if (string.IsNullOrEmpty(m_deviceDefinesFile))
                return true;

            using (Stream stream = CyDcDeviceParams.OpenCyDataFileStream(m_deviceDefinesFile))
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(stream);

                // Each Core element adds its own name and value, then one entry per child node,
                // all into one flat table. Names must be unique across all cores and their
                // children or Add throws. Values are parsed as plain decimal unsigned integers.
                m_deviceDefines = new Dictionary<string, uint>();
                foreach (XmlNode core in doc.SelectNodes("/ChipDefines/Core"))
                {
                    string name = core.Attributes["name"].Value;
                    uint value = UInt32.Parse(core.Attributes["value"].Value);
                    m_deviceDefines.Add(name, value);

                    foreach (XmlNode child in core.ChildNodes)
                    {
                        name = child.Attributes["name"].Value;
                        value = UInt32.Parse(child.Attributes["value"].Value);
                        m_deviceDefines.Add(name, value);
                    }
                }
            }

            return true;
        }

        private bool LoadResources()
        {
            if (string.IsNullOrEmpty(m_resourcesFile))
                return true;

            using (Stream stream = CyDcDeviceParams.OpenCyDataFileStream(m_resourcesFile))
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(stream);

                m_resources = new Dictionary<string, uint>();

                // Each Block element contributes its name and its count attribute; a repeated
                // block name makes Add throw.
                foreach (XmlNode block in doc.SelectNodes("/Chip/Block"))
                {
                    string name = block.Attributes["name"].Value;
                    uint value = uint.Parse(block.Attributes["count"].Value);
                    m_resources.Add(name, value);
                }
            }

            return true;
        }

        private bool LoadDrqIrqTriggers()
        {
            if (string.IsNullOrEmpty(m_drqIrqTriggerFile))
                return true;

            using (Stream stream = CyDcDeviceParams.OpenCyDataFileStream(m_drqIrqTriggerFile))
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(stream);

                m_irqDrqModeTables = new Dictionary<int, Tuple<string[], string[], string[]>>();

                // The root's irqCount and drqCount attributes fix the length of every IRQ and DRQ
                // array in its tables. For example, irqCount 4 with IRQ entries of id 0 and 3
                // gives the two names with null at indexes 1 and 2, while an id of 4 or more
                // throws.
                foreach (XmlNode tableCollection in doc.SelectNodes("/TriggerTable"))
                {
                    int irqCount = int.Parse(tableCollection.Attributes["irqCount"].Value);
                    int drqCount = int.Parse(tableCollection.Attributes["drqCount"].Value);

                    foreach (XmlNode table in tableCollection.ChildNodes)
                    {
                        int tableIndex = 0;
                        int id = int.Parse(table.Attributes["id"].Value);
                        var irqs = new string[irqCount];
                        var drqs = new string[drqCount];

                        // Children are read by position: an optional IntSelOpts first, then the
                        // IRQ list, then the DRQ list. tableIndex moves past IntSelOpts only when
                        // it is present, so without it the IRQ list is child zero.
                        XmlNode intSelOptsChild = table.ChildNodes[tableIndex];
                        string[] intSelOpts;
                        if (intSelOptsChild.Name == "IntSelOpts")
                        {
                            ++tableIndex;
                            // The count attribute sizes the option array, and each option's val
                            // attribute picks its slot. When the section is absent the table gets
                            // an empty array, not null.
                            intSelOpts =
                                new string[int.Parse(intSelOptsChild.Attributes["count"].Value)];
                            foreach (XmlNode intSelOpt in intSelOptsChild.ChildNodes)
                            {
                                int intSelOptValue = int.Parse(intSelOpt.Attributes["val"].Value);
                                string intSelOptVal = intSelOpt.Attributes["name"].Value;
                                intSelOpts[intSelOptValue] = intSelOptVal;
                            }
                        }
                        else
                        {
                            intSelOpts = new string[0];
                        }

                        XmlNode irqChild = table.ChildNodes[tableIndex++];
                        foreach (XmlNode irq in irqChild.ChildNodes)
                        {
                            int irqIndex = int.Parse(irq.Attributes["id"].Value);
                            string irqName = irq.Attributes["name"].Value;
                            irqs[irqIndex] = irqName;
                        }

                        XmlNode drqChild = table.ChildNodes[tableIndex++];
                        foreach (XmlNode drq in drqChild.ChildNodes)
                        {
                            int drqIndex = int.Parse(drq.Attributes["id"].Value);
                            string drqName = drq.Attributes["name"].Value;
                            drqs[drqIndex] = drqName;
                        }

                        // A repeated table id makes Add throw and aborts the constructor.
                        m_irqDrqModeTables.Add(id, Tuple.Create(irqs, drqs, intSelOpts));
                    }
                }
            }
            return true;
        }
    }
}
