/*
 * Reads and writes named build settings as strings, one at a time or as a dictionary, at a
 * location given by a params path; leaving the path out passes an empty array.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmBuildSettings
    {
        CyAutoErr GetValueForSetting(string setting, out string value, params string[] settingPath);
        CyAutoErr GetValuesForSettings(bool useLocalizedPropNames, out Dictionary<string, string> settings, params string[] settingPath);
        CyAutoErr SetValueForSetting(string setting, string value, params string[] settingPath);
        CyAutoErr SetValuesForSettings(Dictionary<string, string> settings, params string[] settingPath);
    }
}
