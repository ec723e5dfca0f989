/*
 * Adds plain, changed and changing text styles to the shared font and color base. Each default
 * appears both in an attribute and in a constant, and GetDefault parses the constant, so the two
 * must match.
 */
using System.ComponentModel;
using NorleNo.Common.Base;
using NorleNo.Framework.FontColor;

namespace NorleNo.Common.Debugger.Properties
{
    public abstract class CyWindowDisplaySettings : CyWindowDisplaySettingsBase
    {
        private const string PLAIN_TEXT_DEFAULT = "Microsoft Sans Serif\n8.25\nfalse\nWindowText\nWindow";
        private const string CHANGED_TEXT_DEFAULT = "Microsoft Sans Serif\n8.25\nfalse\nRed\nWindow";
        private const string CHANGING_TEXT_DEFAULT = "Microsoft Sans Serif\n8.25\nfalse\nBlue\nWindow";

        /// <summary>
        /// The preference name becomes the settings group's Key and ToString.
        /// </summary>
        protected CyWindowDisplaySettings(string fcPreferenceName)
            : base(fcPreferenceName)
        {
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Microsoft Sans Serif\n8.25\nfalse\nWindowText\nWindow")]
        public CyFontColor PlainText
        {
            get { return ((CyFontColor)(this[PLAIN_TEXT])); }
            set { this[PLAIN_TEXT] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Microsoft Sans Serif\n8.25\nfalse\nRed\nWindow")]
        public CyFontColor ChangedText
        {
            get { return ((CyFontColor)(this[CHANGED_TEXT])); }
            set { this[CHANGED_TEXT] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Microsoft Sans Serif\n8.25\nfalse\nBlue\nWindow")]
        public CyFontColor ChangingText
        {
            get { return ((CyFontColor)(this[CHANGING_TEXT])); }
            set { this[CHANGING_TEXT] = value; }
        }

        /// <summary>
        /// Any key other than the three text styles returns null. For example, ChangedText parses
        /// to the default font at 8.25 in red on the window color.
        /// </summary>
        public override CyFontColor GetDefault(string key)
        {
            TypeConverter cvt = TypeDescriptor.GetConverter(typeof(CyFontColor));
            switch (key)
            {
                case PLAIN_TEXT:
                    return cvt.ConvertFromString(PLAIN_TEXT_DEFAULT) as CyFontColor;
                case CHANGED_TEXT:
                    return cvt.ConvertFromString(CHANGED_TEXT_DEFAULT) as CyFontColor;
                case CHANGING_TEXT:
                    return cvt.ConvertFromString(CHANGING_TEXT_DEFAULT) as CyFontColor;
                default:
                    return null;
            }
        }
    }
}
