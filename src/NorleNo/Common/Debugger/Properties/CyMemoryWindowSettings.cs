/*
 * Holds user-scoped font and colour settings for the memory window, saved through the local-file
 * settings provider. It adds one entry, the address text, to the base display settings. The
 * constructor registers that key with its preference label and allows editing of font, foreground,
 * style and background. The attribute default and GetDefault use the same string, so a reset gives
 * the same value the settings system loads first.
 */
using System.ComponentModel;
using System.Configuration;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.FontColor;
using NorleNo.Common.Debugger.Preferences;

namespace NorleNo.Common.Debugger.Properties
{
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyMemoryWindowSettings : CyFwWindowDisplaySettings
    {
        private const string ADDRESS_TEXT = "AddressText";
        /// <summary>
        /// Parsed by the CyFontColor type converter both here and in GetDefault, so its
        /// newline-separated fields must stay in a form that converter accepts.
        /// </summary>
        private const string ADDRESS_TEXT_DEFAULT = "Courier New\n8.0\nfalse\nGrayText\nWindow";

        public CyMemoryWindowSettings()
            : base(cypreferencemsg.preference_group_memory)
        {
            m_settings.Add(ADDRESS_TEXT, new CyPair<string, CyFontColorGroup.EnablementOpts>(cypreferencemsg.preference_text_address, CyFontColorGroup.EnablementOpts.FONT | CyFontColorGroup.EnablementOpts.FORE | CyFontColorGroup.EnablementOpts.STYLE | CyFontColorGroup.EnablementOpts.BACK));
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(ADDRESS_TEXT_DEFAULT)]
        public CyFontColor AddressText
        {
            get
            {
                return ((CyFontColor)(this[ADDRESS_TEXT]));
            }
            set
            {
                this[ADDRESS_TEXT] = value;
            }
        }

        public override CyFontColor GetDefault(string key)
        {
            TypeConverter t = TypeDescriptor.GetConverter(typeof(CyFontColor));

            switch (key)
            {
                case ADDRESS_TEXT:
                    return (CyFontColor)t.ConvertFromString(ADDRESS_TEXT_DEFAULT);
                default:
                    return(base.GetDefault(key));
            }
        }
    }
}
