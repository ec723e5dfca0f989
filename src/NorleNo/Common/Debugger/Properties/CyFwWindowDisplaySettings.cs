/*
 * Holds the user-scoped font and color settings that debugger windows share, with one entry each
 * for plain, changed and changing text. Each property reads and writes the base indexer under a
 * key. GetDefault parses the same default strings that the DefaultSettingValue attributes declare,
 * so a stored default and a reset default come out equal.
 */
namespace NorleNo.Common.Debugger.Properties
{
    using System.ComponentModel;
    using System.Configuration;

    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Preferences;
    using NorleNo.Framework;
    using NorleNo.Framework.FontColor;

    public abstract class CyFwWindowDisplaySettings : CyWindowDisplaySettingsBase
    {
        /// <summary>
        /// Uses the same five newline-separated fields as the two defaults below. Editing any of
        /// these constants changes both the attribute default and the result of GetDefault.
        /// </summary>
        private const string PLAIN_TEXT_DEFAULT = "Courier New\n8.0\nfalse\nWindowText\nWindow";
        // 8.0 Points, Red Text on White Background
        private const string CHANGED_TEXT_DEFAULT = "Courier New\n8.0\nfalse\nRed\nWindow";
        // 8.0 Points, Blue Text on White Background
        private const string CHANGING_TEXT_DEFAULT = "Courier New\n8.0\nfalse\nBlue\nWindow";

        /// <summary>
        /// The preference name goes straight to the base class; each subclass supplies its own
        /// group name.
        /// </summary>
        protected CyFwWindowDisplaySettings(string fcPreferenceName)
            : base(fcPreferenceName)
        {
            // Intentionally Empty
        }

        [UserScopedSetting]
        [DefaultSettingValue(PLAIN_TEXT_DEFAULT)]
        public CyFontColor PlainText
        {
            // The cast assumes the settings provider has already turned the stored string into a
            // CyFontColor.
            get { return (CyFontColor)this[PLAIN_TEXT]; }
            set { this[PLAIN_TEXT] = value; }
        }

        [DefaultSettingValue(CHANGED_TEXT_DEFAULT)]
        [UserScopedSetting]
        public CyFontColor ChangedText
        {
            get { return (CyFontColor)this[CHANGED_TEXT]; }
            set { this[CHANGED_TEXT] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(CHANGING_TEXT_DEFAULT)]
        public CyFontColor ChangingText
        {
            get { return (CyFontColor)this[CHANGING_TEXT]; }
            set { this[CHANGING_TEXT] = value; }
        }

        /// <see cref="NorleNo.Framework.FontColor.ICyWindowDisplaySettings.GetDefault" />
        public override CyFontColor GetDefault(string key)
        {
            // The converter is looked up on every call, and each call builds a new CyFontColor.
            // Callers can therefore change the result without touching the constants.
            TypeConverter fcConverter = TypeDescriptor.GetConverter(typeof(CyFontColor));
            switch (key)
            {
                case PLAIN_TEXT:
                    return (CyFontColor)fcConverter.ConvertFromString(PLAIN_TEXT_DEFAULT);
                case CHANGED_TEXT:
                    return (CyFontColor)fcConverter.ConvertFromString(CHANGED_TEXT_DEFAULT);
                case CHANGING_TEXT:
                    return (CyFontColor)fcConverter.ConvertFromString(CHANGING_TEXT_DEFAULT);
                // Any key other than the three handled above falls through, and the method returns
                // null, so callers must check for it.
                default:
                    break;
            }
            return null;
        }
    }
}
