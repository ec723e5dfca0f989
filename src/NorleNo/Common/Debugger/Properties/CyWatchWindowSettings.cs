/*
 * Variable-window display settings grouped under the watch preference label and saved through the
 * local-file settings provider.
 */
using System.Configuration;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Preferences;

namespace NorleNo.Common.Debugger.Properties
{
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyWatchWindowSettings : CyVariableWindowSettings
    {
        public CyWatchWindowSettings() : base(cypreferencemsg.preference_group_watch)
        {
        }
    }
}
