/*
 * Stores settings for the globals window; every setting and behavior comes from
 * CyVariableWindowSettings.
 */
namespace NorleNo.Common.Debugger.Properties
{
    using System.Configuration;

    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Preferences;
    using NorleNo.Framework.FontColor;

    [SettingsProviderAttribute(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyGlobalsWindowSettings : CyVariableWindowSettings
    {
        #region - Constructor -
        /// <summary>
        /// Only the globals preference group name differs from the locals settings class.
        /// </summary>
        public CyGlobalsWindowSettings()
            : base(cypreferencemsg.preference_group_globals)
        {
        }
        #endregion
    }
}
