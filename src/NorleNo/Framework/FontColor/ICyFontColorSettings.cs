/*
 * Contract for a keyed set of font and color settings, giving each key a value, display name,
 * enablement options and default, with save and reset.
 */
namespace NorleNo.Framework.FontColor
{
    using System.Collections.Generic;

    public interface ICyFontColorSettings
    {
        void Save();
        void Reset();

        string Key { get; }

        IEnumerable<string> SettingKeys { get; }
        CyFontColor this[string key] { get; set; }
        string DisplayName(string key);
        CyFontColorGroup.EnablementOpts Enablement(string key);
        CyFontColor GetDefault(string key);
    }
}
