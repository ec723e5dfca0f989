/*
 * Stores settings for the locals window; every setting and behavior comes from
 * CyVariableWindowSettings.
 */
namespace NorleNo.Common.Debugger.Properties
{
    using System.Configuration;

    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Preferences;
    using NorleNo.Framework.FontColor;

    [SettingsProviderAttribute(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyLocalsWindowSettings : CyVariableWindowSettings
    {
        #region - Constructor -
        /// <summary>
        /// Only the locals preference group name differs from the globals settings class.
        /// </summary>
        public CyLocalsWindowSettings()
            : base(cypreferencemsg.preference_group_locals)
        {
        }
        #endregion
    }
}
