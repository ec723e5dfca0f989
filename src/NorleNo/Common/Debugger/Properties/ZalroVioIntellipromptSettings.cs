/*
 * Reuses the variable-window settings class unchanged, passing the intelliprompt group name to its
 * constructor and storing values through CyLocalFileSettingsProvider.
 */
using System.Configuration;
using NorleNo.Common.Base;
using NorleNo.Framework.FontColor;
using NorleNo.Common.Debugger.Preferences;

namespace NorleNo.Common.Debugger.Properties
{
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class ZalroVioIntellipromptSettings : CyVariableWindowSettings
    {
        public ZalroVioIntellipromptSettings()
            : base(cypreferencemsg.preference_group_intelliprompt)
        { }
    }
}
