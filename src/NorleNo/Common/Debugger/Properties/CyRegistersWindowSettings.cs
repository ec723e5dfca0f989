/*
 * Stores settings for the registers window: the inherited plain, changed and changing text colors,
 * plus a user-scoped default radix saved through the local-file provider.
 */
namespace NorleNo.Common.Debugger.Properties
{
    using NorleNo.Common.Base;
    using NorleNo.JalneMex;
    using NorleNo.Common.Debugger.Preferences;
    using NorleNo.Framework.FontColor;

    using System.Configuration;

    [SettingsProviderAttribute(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyRegistersWindowSettings : CyFwWindowDisplaySettings, ICyRadixPreference
    {
        /// <summary>
        /// The property below reads and writes under this key, and DefaultRadixName exposes it, so
        /// renaming it changes the name under which the setting is stored.
        /// </summary>
        public const string DEFAULT_RADIX_NAME = "DefaultRadix";

        #region - Constructor -
        public CyRegistersWindowSettings()
            : base(cypreferencemsg.preference_group_registers)
        {
        }
        #endregion

        public string DefaultRadixName
        {
            get { return DEFAULT_RADIX_NAME; }
        }

        [DefaultSettingValue("16")]
        [UserScopedSetting]
        public CyAutoDbgRadix DefaultRadix
        {
            // The cast assumes the provider has converted the stored value to CyAutoDbgRadix.
            get { return (CyAutoDbgRadix)this[DEFAULT_RADIX_NAME]; }

            set { this[DEFAULT_RADIX_NAME] = value; }
        }
    }
}
