/*
 * Defines the serializable records that describe a generated datasheet: parameter and component
 * entries, device data, system settings with resource usage rows, and bootloader and bootloadable
 * data. Each class is marked for CyArchiver and has a protected constructor taking a CyArchiver
 * that sets no fields. Fixup methods adjust records read from older archive versions, either by
 * filling fields that were added later or by recording the archive version. Most records offer an
 * IsValid check of their required strings and lists. NordaVexSystemInfo's check also calls into
 * its nested ProtectionData rows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    #region Document types

    /// <summary>
    /// Version 2 added the display name. Version 1 archives take it from m_name in the fixup below.
    /// </summary>
    [CySerializable(Version=2)]
    [CyTypeMapper]
    [DebuggerDisplay("Name={m_name} Value={m_value}")]
    [Guid("5DA574F1-E0B7-477c-98F7-AD4A93349D4D")]
    public class NordaVexParamInfo : IComparable
    {
        /// <summary>
        /// The display name goes into m_displayNameV2, which is the only field CompareTo reads, so
        /// sorting follows the display name rather than Name.
        /// </summary>
        public NordaVexParamInfo(string name, string displayName, string value, string desc)
        {
            m_name = name;
            m_value = value;
            m_description = desc;
            m_displayNameV2 = displayName;
        }

        /// <summary>
        /// Sets no fields itself. For version 1 archives, the fixup below later fills
        /// m_displayNameV2 from the stored internal name.
        /// </summary>
        protected NordaVexParamInfo(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public string Name { get { return m_name; } }
        public string Value { get { return m_value; } }
        public string Description { get { return m_description; } }
        public string DisplayName { get { return m_displayNameV2; } }

        /// <summary>
        /// Sorts by display name using culture-sensitive string comparison. Passing an object that
        /// is not a NordaVexParamInfo throws InvalidCastException, and a null display name throws
        /// NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            NordaVexParamInfo that = (NordaVexParamInfo)obj;
            // Only display names are compared, so two entries with the same display name but
            // different Name or Value return 0 and count as equal in a sort.
            return m_displayNameV2.CompareTo(that.m_displayNameV2);
        }

        [CyOnDeserializationFixupV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            // Version 1 had no display name, so the internal name is reused. This keeps CompareTo
            // from hitting a null.
            if (oldCD.Version == 1)
            {
                // If the stored value is not a string, the as cast yields null and the display
                // name stays null, which CompareTo would then dereference.
                string name = inst.GetFieldValue("m_name", oldCD) as string;
                m_displayNameV2 = name;
            }
        }

        string m_name;
        string m_value;
        string m_description;
        string m_displayNameV2;
    }

    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [DebuggerDisplay("Name={m_name} Type/Version={m_typeAndVersion} Parameters={m_parameterSettings.Count}")]
    [Guid("4FDEF638-4652-499b-8E0E-8DF13F3AA147")]
    public class NordaVexComponentInfo 
    {
        /// <summary>
        /// The type argument is stored as m_typeAndVersion. The parameter list is kept by
        /// reference, so later changes the caller makes to it show up in ParameterSettings.
        /// </summary>
        public NordaVexComponentInfo(string name, string type, string desc, string url, CyLinkedList<NordaVexParamInfo> parameters)
        {
            m_name = name;
            m_description = desc;
            m_url = url;
            m_typeAndVersion = type;
            m_parameterSettings = parameters;
        }

        /// <summary>
        /// Sets no fields, so right after this constructor every field, including the parameter
        /// list, is null.
        /// </summary>
        protected NordaVexComponentInfo(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
        public string Name { get { return m_name; } }
        public string Description { get { return m_description; } }
        public string Url { get { return m_url; } }
        public string TypeAndVersion { get { return m_typeAndVersion; } }
        /// <summary>
        /// Returns the stored list itself, typed only as IEnumerable, and gives null if the
        /// constructor was passed null. Replacing the list goes through the internal pvt_SetParams.
        /// </summary>
        public IEnumerable<NordaVexParamInfo> ParameterSettings { get { return m_parameterSettings; } }
        /// <summary>
        /// Replaces the parameter list, for example after filtering, without rebuilding the
        /// component record.
        /// </summary>
        internal void pvt_SetParams(CyLinkedList<NordaVexParamInfo> paramList)
        {
            m_parameterSettings = paramList;
        }

        /// <summary>
        /// Description, URL and parameters are not checked, so a component with a null URL or an
        /// empty parameter list is still valid.
        /// </summary>
        public bool IsValid()
        {
            bool valid = !string.IsNullOrEmpty(m_name);
            valid &= !string.IsNullOrEmpty(m_typeAndVersion);
            return valid;
        }

        string m_name;
        string m_description;
        string m_url;
        string m_typeAndVersion;
        CyLinkedList<NordaVexParamInfo> m_parameterSettings;
    }

	/// <summary>
	/// Every field is set through properties after construction. A new instance therefore starts
	/// with null strings, zero numbers and false, and it fails IsValid until Family, Series and
	/// QualificationGrade are set.
	/// </summary>
	[CySerializable(Version=2)]
    [CyTypeMapper]
    [DebuggerDisplay("Arch={m_architecture} Family={m_family}")]
    [Guid("E1A09C7F-707B-418b-83CD-912EF909C78A")]
	public class NordaVexDeviceInfo
    {
        public NordaVexDeviceInfo() { }
        protected NordaVexDeviceInfo(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// The names are swapped: Family is stored in m_architecture and Series in m_family. Keep
        /// the field names, because they are the serialized names.
        /// </summary>
        public string Family { get { return m_architecture; } set { m_architecture = value; } }
        public string Series { get { return m_family; } set { m_family = value; } }
        public uint CpuFrequencyMhz { get { return m_cpuFrequencyMhz; } set { m_cpuFrequencyMhz = value; } }
        public uint FlashSizeKB { get { return m_flashSizeKB; } set { m_flashSizeKB = value; } }
        public uint SramSizeKB { get { return m_sramSizeKB; } set { m_sramSizeKB = value; } }
        public bool EccEnabled { get { return m_eccEnabled; } set { m_eccEnabled = value; } }
        public uint EepromSizeB { get { return m_eepromSizeB; } set { m_eepromSizeB = value; } }
        public uint TraceBufferSizeKB { get { return m_traceBufferSizeKB; } set { m_traceBufferSizeKB = value; } }
        /// <summary>
        /// Temperatures are signed ints so lows below zero fit. IsValid checks no numeric field, so
        /// zero or reversed limits still pass.
        /// </summary>
        public int MinTempC { get { return m_minTempC; } set { m_minTempC = value; } }
        public int MaxTempC { get { return m_maxTempC; } set { m_maxTempC = value; } }
        public string QualificationGrade { get { return m_qualificationGrade; } set { m_qualificationGrade = value; } }
        public double MinVdddV { get { return m_minVdddV; } set { m_minVdddV = value; } }
        public double MaxVdddV { get { return m_maxVdddV; } set { m_maxVdddV = value; } }
        public double MinVddaV { get { return m_minVddaV; } set { m_minVddaV = value; } }
        public double MaxVddaV { get { return m_maxVddaV; } set { m_maxVddaV = value; } }
        /// <summary>
        /// Like Family and Series, these getters read fields whose names differ from the property
        /// names: DatasheetGoLink reads m_datasheet and PackageName reads m_packageNumber.
        /// </summary>
        public string DatasheetGoLink { get { return m_datasheet; } set { m_datasheet = value; } }
        public string PartNumber { get { return m_partNumber; } set { m_partNumber = value; } }
        public string PackageName { get { return m_packageNumber; } set { m_packageNumber = value; } }

        [CyOnDeserializationFixup]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            // Records the archive version so IsValid can skip the fields that older archives lack.
            m_serialVersion = cd.Version;
        }

        /// <summary>
        /// Does the same as DeserializationFixup, but under the V2 fixup attribute, so the archive
        /// version is recorded whichever of the two hooks runs.
        /// </summary>
        [CyOnDeserializationFixupV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixupV2(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);
            m_serialVersion = cd.Version;
        }

        /// <summary>
        /// A record built in code and never deserialized has m_serialVersion 0. In that case the
        /// part number and package are not required.
        /// </summary>
        public bool IsValid()
        {
            // A record from a version 1 archive gets m_serialVersion 1, so, like a record built in
            // code, it is judged on these three strings alone.
            bool valid = !string.IsNullOrEmpty(m_architecture);
            valid &= !string.IsNullOrEmpty(m_family);
            valid &= !string.IsNullOrEmpty(m_qualificationGrade);
            
            //part & package number added in version 2
            if (m_serialVersion > 1)
            {
                // Example: a record loaded from a version 2 archive with an empty PackageName
                // fails, while the same values set in code pass.
                valid &= !string.IsNullOrEmpty(m_partNumber);
                valid &= !string.IsNullOrEmpty(m_packageNumber);
            }

            return valid;
        }

        string m_architecture;
        string m_family;
        uint m_cpuFrequencyMhz;
        uint m_flashSizeKB;
        uint m_sramSizeKB;
        uint m_eepromSizeB;
        uint m_traceBufferSizeKB;
        int m_minTempC;
        int m_maxTempC;
        string m_qualificationGrade;
        double m_minVdddV;
        double m_maxVdddV;
        double m_minVddaV;
        double m_maxVddaV;
        bool m_eccEnabled;
        string m_datasheet;
        string m_partNumber;
        string m_packageNumber;
        /// <summary>
        /// Not saved. It is set only by the deserialization fixups.
        /// </summary>
        [CyNonSerializable]
        uint m_serialVersion;
    }

    /// <summary>
    /// Version 1 archives kept resource usage as a map stored under m_resourceUsage.
    /// DeserializationFixupV2 turns that map into the CyDatasheetResourceUsage rows held in
    /// m_resourceUsageV2.
    /// </summary>
    [CySerializable(Version=2)]
    [CyTypeMapper]
    [DebuggerDisplay("StartAddress={StartAddress} Size={Size} Level={ProtectionLevel}")]
    [Guid("A08DEE90-73EE-4b0c-89BE-2815372DCF57")]
    public class NordaVexSystemInfo
    {
        /// <summary>
        /// The fields are readonly and set only by the public constructor. IsValid checks only
        /// ProtectionLevel, so any start address and size, including a size of 0, pass.
        /// </summary>
        [CySerializable(Version=1)]
        [Guid("B3FFB07A-F0A6-41e8-A477-A1B4906AFFEA")]
        [CyTypeMapper]
        public class ProtectionData
        {
            public readonly uint StartAddress;
            public readonly uint Size;
            public readonly string ProtectionLevel;

            public ProtectionData( uint start, uint size, string protectionLevel )
            {
                StartAddress = start;
                Size = size;
                ProtectionLevel = protectionLevel;
            }

            protected ProtectionData( CyArchiver ar )
            {
                ZalroVio.SuppressUnused(ar);
            }

            public bool IsValid()
            {
                bool valid = !string.IsNullOrEmpty(ProtectionLevel);
                return valid;
            }
        }

        public NordaVexSystemInfo() { }
        protected NordaVexSystemInfo(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// EEPROM and ProjectVariation are not looked at by IsValid. The byte array is stored and
        /// returned by reference.
        /// </summary>
        public byte[] EEPROM { get { return m_eeprom; } set { m_eeprom = value; } }
        public CyLinkedList<ProtectionData> Protection { get { return m_protection; } set { m_protection = value; } }
        public DralaLixProjectVariation ProjectVariation { get { return m_projectVariation; } set { m_projectVariation = value; } }
        public CyLinkedList<CyPair<string,string>> OperatingConditions { get { return m_operatingConditions; } set { m_operatingConditions = value; } }
        public CyLinkedList<CyPair<string,string>> ConfigurationSettings { get { return m_configurationSettings; } set { m_configurationSettings = value; } }
        public CyLinkedList<CyPair<string,string>> DebugSettings { get { return m_debugSettings; } set { m_debugSettings = value; } }
        public CyVector<CyDatasheetResourceUsage> ResourceUsage { get { return m_resourceUsageV2; } set { m_resourceUsageV2 = value; } }
        
        /// <summary>
        /// Checks each group in order and returns early on the first failure. An entry passes if
        /// either side of its pair is non-empty. The lists must not be null, but protection data
        /// may be.
        /// </summary>
        public bool IsValid()
        {
            // Starting at true means empty lists pass. Each loop uses &= and visits every entry
            // before the group's early return.
            bool valid = true;
            foreach (CyPair<string,string> op in m_operatingConditions)
            {
                // An entry with a name but no value, or a value but no name, passes. Only an entry
                // whose two sides are both null or empty fails.
                valid &= !string.IsNullOrEmpty(op.First) || !string.IsNullOrEmpty(op.Second);
            }
            if (!valid)
            {
                return valid;
            }
            foreach (CyPair<string,string> cf in m_configurationSettings)
            {
                valid &= !string.IsNullOrEmpty(cf.First) || !string.IsNullOrEmpty(cf.Second);
            }
            if (!valid)
            {
                return valid;
            }
            foreach (CyPair<string,string> db in m_debugSettings)
            {
                valid &= !string.IsNullOrEmpty(db.First) || !string.IsNullOrEmpty(db.Second);
            }
            if (!valid)
            {
                return valid;
            }
            if (m_protection != null)
            {
                foreach (ProtectionData pd in m_protection)
                {
                    valid &= pd.IsValid();
                }
                if (!valid)
                {
                    return valid;
                }
            }
            // There must be at least one resource usage row. A null vector throws here.
            valid &= m_resourceUsageV2.Count > 0;
            return valid;
        }

        [CyOnDeserializationFixupV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            // Converts the old map of name to (free, max) into rows. Used is set to free and Free
            // to max minus free, following the constructor's parameter order. The percentage is
            // the fraction times 100, so 25 of 100 gives "25.00%". A max of 0 gives "NaN%" or
            // "Infinity%" rather than throwing.
            if (oldCD.Version == 1)
            {
                // A fresh vector replaces whatever was loaded, so a version 1 record always ends
                // up with a non-null vector. If the old map is missing, the vector stays empty and
                // IsValid then returns false.
                m_resourceUsageV2 = new CyVector<CyDatasheetResourceUsage>();
                // The as cast yields null when the stored value is not this dictionary type, and
                // then no rows are added.
                CyDictionary<string, CyPair<int, int>> resourceUsageOld = inst.GetFieldValue("m_resourceUsage", oldCD) as CyDictionary<string, CyPair<int, int>>;
                if (resourceUsageOld != null)
                {
                    foreach (KeyValuePair<string, CyPair<int, int>> v1Pair in resourceUsageOld)
                    {
                        // Example: an entry with First 30 and Second 120 gives Used "30", Free
                        // "90", Max "120" and PercentUsed "25.00%". The decimal separator follows
                        // the current culture. If First exceeds Second, the Free string is
                        // negative.
                        int freeResources = v1Pair.Value.First;
                        int maxResources = v1Pair.Value.Second;
                        // The depth is always 0 for converted rows.
                        m_resourceUsageV2.Add( new CyDatasheetResourceUsage(v1Pair.Key, freeResources.ToString(), (maxResources - freeResources).ToString(), maxResources.ToString(), string.Format("{0:F2}%", (freeResources / (double)maxResources) * 100.0), 0) );
                    }
                }
            }
        }

        private byte[] m_eeprom;
        private CyLinkedList<ProtectionData> m_protection;
        private DralaLixProjectVariation m_projectVariation;
        private CyLinkedList<CyPair<string,string>> m_operatingConditions;
        private CyLinkedList<CyPair<string,string>> m_configurationSettings;
        private CyLinkedList<CyPair<string,string>> m_debugSettings;
        private CyVector<CyDatasheetResourceUsage> m_resourceUsageV2;
    }

    /// <summary>
    /// An immutable display row. Counts are stored as preformatted strings, so nothing here does
    /// arithmetic on them. Depth is stored as given, and the version 1 conversion passes 0.
    /// </summary>
    [CySerializable(Version=1)]
    [CyTypeMapper]
    [Guid("795CCA1F-6C60-4EE5-9C76-E1D809721B69")]
    public class CyDatasheetResourceUsage
    {
        public readonly string DisplayName;
		public readonly string Used; 
		public readonly string Free; 
		public readonly string Max; 
		public readonly string PercentUsed; 
        public readonly int Depth;

        public CyDatasheetResourceUsage(string displayName, string used, string free, string max, string percentUsed, int depth)
        {
            DisplayName = displayName;
			Used = used;
			Free = free;
			Max = max;
			PercentUsed = percentUsed;
            Depth = depth;
        }

        protected CyDatasheetResourceUsage(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// PercentUsed already ends in "%", as the fitter's rows and the version 1 conversion give
        /// it, so no sign is added here.
        /// </summary>
        public override string ToString()
        {
            // Example: DisplayName "Flash", Used "30", Max "120" and PercentUsed "25.00%" give
            // "Flash 30/120 25.00%". Free and Depth are not shown.
            return string.Format("{0} {1}/{2} {3}", DisplayName, Used, Max, PercentUsed);
        }
    }

    /// <summary>
    /// All fields are readonly and set only in the public constructor. The properties are getters
    /// with no setters, so an instance cannot change after it is built.
    /// </summary>
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [DebuggerDisplay("Version={m_version} MultiApp={m_multiApp}")]
    [Guid("D0202813-D626-4f4b-92FB-34ECDF10A998")]
    public class NordaVexBootloaderInfo
    {
        /// <summary>
        /// The version and MultiApp flag are stored as given. Empty checksum or component strings
        /// are accepted here and only make IsValid return false.
        /// </summary>
        public NordaVexBootloaderInfo(ushort version, string checksumType, string communicationComponent, bool multiApp)
        {
            m_version = version;
            m_checksumType = checksumType;
            m_communicationComponent = communicationComponent;
            m_multiApp = multiApp;
        }

        protected NordaVexBootloaderInfo(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
        
        public ushort Version { get { return m_version; } }
        public string ChecksumType { get { return m_checksumType; } }
        public string CommunicationComponent { get { return m_communicationComponent; } }
        public bool MultiApp { get { return m_multiApp; } }

        /// <summary>
        /// The version and the MultiApp flag are not checked. Only the two strings must be
        /// non-empty.
        /// </summary>
        public bool IsValid()
        {
            bool valid = !string.IsNullOrEmpty(m_checksumType);
            valid &= !string.IsNullOrEmpty(m_communicationComponent);
            return valid;
        }

        readonly ushort m_version;
        readonly string m_checksumType;
        readonly string m_communicationComponent;
        readonly bool m_multiApp;
    }

    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [DebuggerDisplay("StartAddress={m_startAddress} Version={m_version} ID={m_id}")]
    [Guid("987323B6-FC2C-4d16-AAC0-9A62FCE0547F")]
    public class NordaVexBootloadableInfo
    {
        /// <summary>
        /// Stores the start and end arrays by reference without copying them. Nothing checks that
        /// their lengths match.
        /// </summary>
        public NordaVexBootloadableInfo(ushort id, ushort version, uint customId, bool userSpecifiedStartAddress, uint[] starts, uint[] ends, uint btldrSize, ushort btldrVersion, string btldrChecksumType, bool btldrMultiApp)
        {
            m_id = id;
            m_version = version;
            m_customID = customId;
            m_userSpecifiedStartAddress = userSpecifiedStartAddress;
            m_startAddresses = starts;
            m_endAddresses = ends;
            m_btldrSize = btldrSize;
            m_btldrChecksumType = btldrChecksumType;
            m_btldrMultiApp = btldrMultiApp;
            m_btldrVersion = btldrVersion;
        }

        protected NordaVexBootloadableInfo(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
        
        public ushort ID { get { return m_id; } }
        public ushort Version { get { return m_version; } }
        public uint CustomID { get { return m_customID; } }
        public uint BootloaderSize { get { return m_btldrSize; } }
        public bool UserSpecifiedStartAddress { get { return m_userSpecifiedStartAddress; } }
		/// <summary>
		/// These getters return the stored arrays themselves, so a caller that changes an element
		/// changes this record as well.
		/// </summary>
		public uint[] StartAddresses { get { return m_startAddresses; } }
		public uint[] EndAddresses { get { return m_endAddresses; } }
        public ushort BootloaderVersion { get { return m_btldrVersion; } }
        public string BootloaderChecksumType { get { return m_btldrChecksumType; } }
        public bool BootloaderMultiApp { get { return m_btldrMultiApp; } }
        public bool IsValid() { return true; /* NOTE: No invalid values are stored here, so valid by definition */ }

        readonly ushort m_id;
        readonly ushort m_version;
        readonly uint m_customID;
        readonly bool m_userSpecifiedStartAddress;
        uint[] m_startAddresses;
        uint[] m_endAddresses;
        readonly ushort m_btldrVersion;
        readonly string m_btldrChecksumType;
        readonly bool m_btldrMultiApp;
        readonly uint m_btldrSize;
    }

    #endregion
}
