using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Device.FitLib.DesignWideResources
{
    /// <summary>Order of priority values: with Descending a lower number is a higher priority.</summary>
    public enum CyPriorityDir
    {
        Ascending,
        Descending,
    }

    /// <summary>
    /// A priority of an interrupt or DMA channel: the number, whether it is the device default,
    /// and whether it is unknown (not assigned until the design is built).
    /// </summary>
    [TypeConverter(typeof(CyPriorityTypeConverter))]
    public class CyPriority
    {
        public const string DefaultText = "Default";

        public readonly int Priority;
        public readonly bool IsDefault;
        public readonly bool IsUnknown;

        public CyPriority(int priority, bool isDefault)
            : this(priority, isDefault, false)
        {
        }

        public CyPriority(int priority, bool isDefault, bool isUnknown)
        {
            Priority = priority;
            IsDefault = isDefault;
            IsUnknown = isUnknown;
        }

        /// <summary>Orders unknown priorities first, then by number.</summary>
        public static int ComparePriorities(CyPriority a, CyPriority b)
        {
            if (a.IsUnknown != b.IsUnknown)
            {
                return a.IsUnknown ? -1 : 1;
            }
            return a.Priority.CompareTo(b.Priority);
        }

        /// <summary>"Default (n)" for the default, else the number.</summary>
        public override string ToString()
        {
            return IsDefault
                ? string.Format(CultureInfo.CurrentCulture, "{0} ({1})", DefaultText, Priority)
                : Priority.ToString(CultureInfo.CurrentCulture);
        }

        public override bool Equals(object obj)
        {
            var other = obj as CyPriority;
            return other != null && other.Priority == Priority && other.IsDefault == IsDefault && other.IsUnknown == IsUnknown;
        }

        public override int GetHashCode()
        {
            return Priority ^ (IsDefault ? 0x100 : 0) ^ (IsUnknown ? 0x200 : 0);
        }
    }

    /// <summary>Converts priorities to and from the text shown in the tables.</summary>
    public class CyPriorityTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // A drop-down's chosen item is a CyPriority, which ConvertFrom takes as it is.
            return sourceType == typeof(string) || sourceType == typeof(CyPriority) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>Reads "Default (n)", "Default" or a number; anything else is an unknown priority.</summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var priority = value as CyPriority;
            if (priority != null)
            {
                return priority;
            }
            var text = (value == null ? string.Empty : value.ToString()).Trim();
            int number;
            if (text.StartsWith(CyPriority.DefaultText, StringComparison.OrdinalIgnoreCase))
            {
                var rest = text.Substring(CyPriority.DefaultText.Length).Trim().Trim('(', ')');
                return new CyPriority(int.TryParse(rest, out number) ? number : 0, true);
            }
            if (int.TryParse(text, NumberStyles.Integer, culture ?? CultureInfo.CurrentCulture, out number))
            {
                return new CyPriority(number, false);
            }
            return new CyPriority(-1, false, true);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is CyPriority)
            {
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>The priority of an instance was changed in a table.</summary>
    public class CyInstPriorityEventArgs : EventArgs
    {
        public readonly string InstanceGuid;
        public readonly CyPriority Priority;

        public CyInstPriorityEventArgs(string instanceGuid, CyPriority priority)
        {
            InstanceGuid = instanceGuid;
            Priority = priority;
        }
    }

    /// <summary>A row of a design-wide resources table was double-clicked.</summary>
    public class CyDWRTVEventArgs : EventArgs
    {
        public readonly string Id;
        /// <summary>True when the click was on a cell the user can edit.</summary>
        public readonly bool EditableCellClicked;

        public CyDWRTVEventArgs(string id, bool editableCellClicked)
        {
            Id = id;
            EditableCellClicked = editableCellClicked;
        }
    }

    /// <summary>The user's settings of the design-wide resources editors.</summary>
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyDWRSettings : CyApplicationSettingsBase
    {
        public CyDWRSettings()
        {
            if (UpgradeRequired)
            {
                Upgrade();
                UpgradeRequired = false;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("true")]
        public bool UpgradeRequired
        {
            get { return ((bool)(this["UpgradeRequired"])); }
            set { this["UpgradeRequired"] = value; }
        }

        /// <summary>Width of an EEPROM table cell.</summary>
        [UserScopedSetting()]
        [DefaultSettingValue("Integer1")]
        public CyAutomation.CyAutoDbgMemoryDataView EEPROMDataEntrySize
        {
            get { return ((CyAutomation.CyAutoDbgMemoryDataView)(this["EEPROMDataEntrySize"])); }
            set { this["EEPROMDataEntrySize"] = value; }
        }

        /// <summary>Number format of the EEPROM table cells.</summary>
        [UserScopedSetting()]
        [DefaultSettingValue("Hex")]
        public CyAutomation.CyAutoDbgMemoryDataStyle EEPROMDataEntryFormat
        {
            get { return ((CyAutomation.CyAutoDbgMemoryDataStyle)(this["EEPROMDataEntryFormat"])); }
            set { this["EEPROMDataEntryFormat"] = value; }
        }

        /// <summary>Share of the pin editor's width given to the chip drawing (0 to 1).</summary>
        [UserScopedSetting()]
        [DefaultSettingValue("0.6")]
        public double PinEditorDrawingAreaPercent
        {
            get { return ((double)(this["PinEditorDrawingAreaPercent"])); }
            set { this["PinEditorDrawingAreaPercent"] = value; }
        }
    }

    /// <summary>
    /// Walks and edits a tree of stored settings (dictionaries of entries). GoTo and GoToOrCreate
    /// move to a child dictionary by a '/'-separated path from the root; the other calls work on
    /// the current dictionary.
    /// </summary>
    public class CyDWRDataEdit
    {
        private readonly CyDictionary<string, CyResourceEntry> m_root;
        private CyDictionary<string, CyResourceEntry> m_current;

        public CyDWRDataEdit()
            : this(new CyDictionary<string, CyResourceEntry>())
        {
        }

        public CyDWRDataEdit(CyDictionary<string, CyResourceEntry> root)
        {
            m_root = root;
            m_current = root;
        }

        /// <summary>The whole tree.</summary>
        public CyDictionary<string, CyResourceEntry> Data
        {
            get { return m_root; }
        }

        public CyErr GoTo(string path)
        {
            return Navigate(path, false);
        }

        public CyErr GoToOrCreate(string path)
        {
            return Navigate(path, true);
        }

        private CyErr Navigate(string path, bool create)
        {
            var node = m_root;
            foreach (var key in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                CyResourceEntry entry;
                if (!node.TryGetValue(key, out entry))
                {
                    if (!create)
                    {
                        return new CyErr("No stored data at '{0}'.", path);
                    }
                    entry = new CyResourceEntry(new CyDictionary<string, CyResourceEntry>());
                    node[key] = entry;
                }
                if (!entry.IsType<CyDictionary<string, CyResourceEntry>>())
                {
                    return new CyErr("Stored data at '{0}' is not a group.", path);
                }
                node = entry.GetValueAs<CyDictionary<string, CyResourceEntry>>();
            }
            m_current = node;
            return CyErr.Ok;
        }

        public bool ContainsKey(string key)
        {
            return m_current.ContainsKey(key);
        }

        public CyErr GetValue(string key, out CyResourceEntry entry)
        {
            if (m_current.TryGetValue(key, out entry))
            {
                return CyErr.Ok;
            }
            return new CyErr("No stored value '{0}'.", key);
        }

        public void SetValue(string key, CyResourceEntry entry)
        {
            m_current[key] = entry;
        }

        public bool RemoveKey(string key)
        {
            return m_current.Remove(key);
        }
    }

    /// <summary>The EEPROM model as the build and the memory window read it.</summary>
    public interface ICyEepromModel : ICyResourceModel
    {
        bool StoreInHexFile { get; }
        byte[] GetStoredData();
        IEnumerable<byte[]> GetHexLinesData();
    }

    /// <summary>The chip model: the use of the device's hardware by the design.</summary>
    public interface ICyChipModel : ICyResourceModel
    {
        List<CyUsedResourceData> CalculateTotalResourceUsage(out bool hasMappedData);
        NorleNo.Device.FitLib.Models.CyHardwareResourceUsage CalculateHardwareResourceUsage();
        void GetPinDetails(CyPin pin, out string portName, out string pinNumber, out string portBit, out string routingSelect, out string adcMask);
    }

    /// <summary>The system settings model as the other models and the debugger read it.</summary>
    public interface ICySystemModel : ICyResourceModel, NorleNo.Common.ProjMgmt.Toolchains.IZalroVioConfigurationQuery
    {
        CyDocLoc CreateDocLoc(string officalName);
        CyDocLoc CreateDocLoc(Systems.CySystemModelDocLocIssue reason);
        bool IsDebugEnabled();
        bool IsReservedForAref(CyPad pad);
        bool IsReservedForSystem(CyPad pad, out string sysUse);
        string PinDisplayVoltage(CyPin pin);
    }

    /// <summary>The DMA model as the build reads it.</summary>
    public interface ICyDMAModel : ICyResourceModel
    {
        CyPriorityInfo PriorityInfo { get; }
        int NumDmaUsed { get; }
        int GetPriorityByHierName(string hierName);
        IEnumerable<string> InstIDs { get; }
        CyInst GetInstance(string instGuidPath);
        string GetChannel(string id);
        int GetChannelValue(string guidPath);
        CyPriority GetPriority(string id);
        void SetPriority(string guidPath, CyPriority priority);
    }

    /// <summary>The flash security model as the build reads it.</summary>
    public interface ICyFlashSecurityModel : ICyResourceModel
    {
        string GetDisplayName(CyFlashProtectionLevel level);
        Dictionary<uint, CyFlashProtectionLevel> GetProtectionLevels();
        uint NumRows { get; }
    }

    /// <summary>A model that writes lines of the fitter's control file.</summary>
    public interface ICyControlFileGenerator
    {
        string EditorName { get; }
        int Priority { get; }
        IEnumerable<CyControlFileAttributeLine> GenerateCtlFileEntries(CyElabInfoDB db);
        IEnumerable<CyDocLoc> GetDocLocsForControlFileAttribute(CyControlFileAttributeLine attribute);
    }
}
