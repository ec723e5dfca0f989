/*
 * Exposes the system-settings category of design-wide resources to automation callers, with every
 * setting addressed by its display name instead of its model key. Each lookup walks the model's
 * DataPairs and compares the last element of each item's DisplayInfo with the given name; the
 * first match wins. Reads and writes run inside SafeCall or SafeCallCustom, whose result becomes
 * the method's return value. The model is held only weakly, so each call fetches it again through
 * GetModel.
 */
namespace NorleNo.Device.FitLib.DesignWideResources.Systems
{
    using System;
    using System.Collections.Generic;
    using NorleNo.JalneMex;
    using NorleNo.Framework;
    using NorleNo.Device.FitLib.DesignWideResources;

    /// <summary>
    ///  See ICyAutoDwrCategorySystem for description.
    /// </summary>
    class CyAutoDwrCategorySystem : CyAutoFwkBase, ICyAutoDwrCategorySystem
    {
        /// <summary>
        /// Weak so this wrapper does not keep the model alive; read it only through GetModel.
        /// </summary>
        private readonly WeakReference m_model;

        internal CyAutoDwrCategorySystem(WellaTo fwk, CySystemModel model) : base(fwk)
        {
            m_model = new WeakReference(model);
        }

        protected CySystemModel GetModel()
        {
            // Strong resolves the weak reference; the message covers the case where the model no
            // longer exists.
            return Strong<CySystemModel>(m_model, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        /// <summary>
        /// Linear search that returns the key of the first item whose last DisplayInfo element
        /// equals the name, or null if none does. For example, DisplayInfo {"Clocks", "Freq"}
        /// matches "Freq" but not "Clocks".
        /// </summary>
        public string GetSystemSettingOfficialName(string settingDisplayName)
        {
            CySystemModel model = GetModel();
            foreach (var p in model.DataPairs)
            {
                if (p.Value.DisplayInfo[p.Value.DisplayInfo.Length - 1] == settingDisplayName)
                {
                    return p.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Same match as GetSystemSettingOfficialName, but returns the data item itself.
        /// </summary>
        private CySystemDataInfo GetSystemData(string settingDisplayName)
        {
            CySystemModel model = GetModel();
            foreach (var p in model.DataPairs)
            {
                if (p.Value.DisplayInfo[p.Value.DisplayInfo.Length - 1] == settingDisplayName)
                {
                    return p.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// True only when the setting exists and IsValid is set; an unknown name gives false.
        /// </summary>
        bool ICyAutoDwrCategorySystem.SettingVisibleToUser(string settingDisplayName)
        {        
            return SafeCallCustom<bool>(delegate
            {
                CySystemDataInfo systemData = GetSystemData(settingDisplayName);
                return systemData != null && systemData.IsValid;
            });
        }

        /// <summary>
        /// Means only that the current model holds an item with this display name.
        /// </summary>
        bool ICyAutoDwrCategorySystem.SettingSupportedBySelectedDevice(string settingDisplayName)
        {
            return SafeCallCustom<bool>(delegate
            {
                return GetSystemData(settingDisplayName) != null;
            });
        }

        CyAutoErr ICyAutoDwrCategorySystem.GetValueForSetting(string settingDisplayName, out string value)
        {
            string _value = null;
            CyAutoErr err = SafeCall(delegate
            {
                var systemData = GetSystemData(settingDisplayName);
                _value = systemData.Value;
                return CyAutoErr.OK;
            });

            // Copied out after SafeCall returns; if the delegate did not finish, value stays null.
            value = _value;
            return err;
        }

        CyAutoErr ICyAutoDwrCategorySystem.GetValuesForSettings(out Dictionary<string, string> values)
        {
            Dictionary<string, string> _values = null;
            CyAutoErr err = SafeCall(delegate
            {
                CySystemModel model = GetModel();
                _values = new Dictionary<string, string>();
                foreach (var kvp in model.DataPairs)
                {
                    CySystemDataInfo systemData = kvp.Value;
                    // Keys are display names, not model keys, and Dictionary.Add rejects a
                    // repeated name.
                    _values.Add(systemData.DisplayInfo[systemData.DisplayInfo.Length - 1], systemData.Value);
                }
                return CyAutoErr.OK;
            });

            values = _values;
            return err;
        }

        CyAutoErr ICyAutoDwrCategorySystem.SetValueForSetting(string settingDisplayName, string value)
        {
            CyAutoErr err = SafeCall(delegate
            {
                CySystemModel model = GetModel();
                // Converts the display name to the model key before writing; an unknown name gives
                // a null key, which is passed on as is.
                string key = GetSystemSettingOfficialName(settingDisplayName);
                model.SetSystemData(key, value);
                return CyAutoErr.OK;
            });
            return err;
        }

        CyAutoErr ICyAutoDwrCategorySystem.SetValuesForSettings(Dictionary<string, string> values)
        {
            CyAutoErr err = SafeCall(delegate
            {
                CySystemModel model = GetModel();
                // Entries are written one at a time in dictionary order, and writes made before a
                // failing entry are not undone here.
                foreach (var kvp in values)
                {
                    string settignDisplayName = kvp.Key;
                    string value = kvp.Value;
                    string key = GetSystemSettingOfficialName(settignDisplayName);
                    model.SetSystemData(key, value);
                }
                return CyAutoErr.OK;
            });
            return err;
        }

        bool ICyAutoDwrCategorySystem.GetValueAsBool(string value)
        {
            // Parsing runs outside SafeCall, so a format error comes back as an exception from
            // bool.Parse.
            return bool.Parse(value);
        }

        int ICyAutoDwrCategorySystem.GetValueAsInt(string value)
        {
            return int.Parse(value);
        }

        uint ICyAutoDwrCategorySystem.GetValueAsUint(string value)
        {
            return uint.Parse(value);
        }

        double ICyAutoDwrCategorySystem.GetValueAsDouble(string value)
        {
            // double.Parse follows the current culture's number format.
            return double.Parse(value);
        }

        /// <summary>
        /// Works like GetValueForSetting but returns the item's Description.
        /// </summary>
        public CyAutoErr GetDescriptionForSetting(string settingDisplayName, out string value)
        {
            string _value = null;
            CyAutoErr err = SafeCall(delegate
            {
                var systemData = GetSystemData(settingDisplayName);
                _value = systemData.Description;
                return CyAutoErr.OK;
            });

            value = _value;
            return err;
        }
    }
}
