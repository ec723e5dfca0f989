/*
 * Contract for a keyed store of font and color settings, giving per-key values, display names,
 * enablement masks and defaults, plus save and reset.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.FontColor
{
    public interface ICyFontColorSettings
    {
        void Save();

        void Reset();

        IEnumerable<String> SettingKeys { get; }

        CyFontColor this[String key] { get; set; }

        String DisplayName(String key);

        int Enablement(String key);

        CyFontColor GetDefault(string key);
    }
}
