using System;
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// System settings category; settings are identified only by their display names.
    /// </summary>
    public interface ICyAutoDwrCategorySystem : ICyAutoDwrCategory
    {
        bool SettingVisibleToUser(string settingDisplayName);
        /// <summary>
        /// A setting can be supported by the device and still be hidden from the user; check both
        /// before setting it.
        /// </summary>
        bool SettingSupportedBySelectedDevice(string settingDisplayName);
        CyAutoErr GetValueForSetting(string settingDisplayName, out string value);
        CyAutoErr GetDescriptionForSetting(string settingDisplayName, out string value);
        CyAutoErr GetValuesForSettings(out Dictionary<string, string> values);
        CyAutoErr SetValueForSetting(string settingDisplayName, string value);
        /// <summary>
        /// Applies all entries of the map, keyed by setting display name, in one call.
        /// </summary>
        CyAutoErr SetValuesForSettings(Dictionary<string, string> values);

        // Convience function to convert from strings to other types when only the display name of the setting is known
        // (we don't have access to the actual enumerated value).
        bool   GetValueAsBool(string value);
        /// <summary>
        /// The converters take a value string as returned by GetValueForSetting, not a setting
        /// name.
        /// </summary>
        int    GetValueAsInt(string value);
        UInt32 GetValueAsUint(string value);
        double GetValueAsDouble(string value);
    }
}
