using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using NorleNo.Common.Base;
using NorleNo.Framework.FontColor;

namespace NorleNo.Common.Editors.Properties
{
    /// <summary>
    /// The fonts and colors of the text editor, one group of settings per language key. The
    /// groups are registered by the editor plugin from the styles of the language definitions;
    /// the values the user chose are kept in one list, each line "language TAB style TAB value".
    /// </summary>
    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyFileEditorFontColorSettings : CyApplicationSettingsBase
    {
        private readonly Dictionary<string, CyFileEditorFontSettings> m_editorSettings =
            new Dictionary<string, CyFileEditorFontSettings>();

        [UserScopedSetting]
        public StringCollection FontColors
        {
            get { return (StringCollection)(this["FontColors"]); }
            set { this["FontColors"] = value; }
        }

        public bool TryGetEditorSettings(string languageKey, out CyFileEditorFontSettings settings)
        {
            return m_editorSettings.TryGetValue(languageKey, out settings);
        }

        /// <summary>
        /// Adds a group; values saved earlier for its language replace the registered defaults.
        /// </summary>
        public void Register(CyFileEditorFontSettings settings)
        {
            m_editorSettings[settings.Key] = settings;
            settings.Owner = this;
            if (FontColors == null)
            {
                return;
            }
            foreach (string line in FontColors)
            {
                string[] parts = line.Split(new[] { '\t' }, 3);
                if (parts.Length == 3 && parts[0] == settings.Key && settings.Contains(parts[1]))
                {
                    settings.SetValue(parts[1], CyFontColorTypeConverter.ConvertFrom(parts[2]));
                }
            }
        }

        /// <summary>
        /// The font and color chosen for a style of a language, if that language is registered.
        /// </summary>
        public bool TryGetSetting(string languageKey, string styleKey, out CyFontColor fontColor)
        {
            fontColor = null;
            CyFileEditorFontSettings settings;
            if (languageKey != null && styleKey != null &&
                m_editorSettings.TryGetValue(languageKey, out settings) && settings.Contains(styleKey))
            {
                fontColor = ((ICyFontColorSettings)settings)[styleKey];
            }
            return fontColor != null;
        }

        /// <summary>
        /// Writes the values of every registered group that differ from their defaults.
        /// </summary>
        internal void SaveGroups()
        {
            StringCollection lines = new StringCollection();
            foreach (CyFileEditorFontSettings settings in m_editorSettings.Values)
            {
                foreach (string key in settings.SettingKeys)
                {
                    CyFontColor value = ((ICyFontColorSettings)settings)[key];
                    string text = CyFontColorTypeConverter.ConvertTo(value);
                    if (text != CyFontColorTypeConverter.ConvertTo(settings.GetDefault(key)))
                    {
                        lines.Add(settings.Key + "\t" + key + "\t" + text);
                    }
                }
            }
            FontColors = lines;
            Save();
        }
    }

    /// <summary>
    /// The font and color groups of one language (one per highlighting style), shown as one entry
    /// of the Fonts and Colors options page.
    /// </summary>
    public sealed class CyFileEditorFontSettings : ICyFontColorSettings
    {
        private readonly string m_key;
        private readonly List<string> m_fileTypes = new List<string>();
        private readonly List<string> m_keys = new List<string>();
        private readonly Dictionary<string, CyFontColorGroup> m_groups = new Dictionary<string, CyFontColorGroup>();
        private readonly Dictionary<string, CyFontColor> m_defaults = new Dictionary<string, CyFontColor>();

        internal CyFileEditorFontColorSettings Owner { get; set; }

        public CyFileEditorFontSettings(string key, string fileTypeHandled)
        {
            m_key = key;
            m_fileTypes.Add(fileTypeHandled);
        }

        /// <summary>
        /// Another file type that uses the same language adds its name to the group's title.
        /// </summary>
        public void UpdateNameForAdditionalFileTypeSupport(string fileTypeHandled)
        {
            if (!m_fileTypes.Contains(fileTypeHandled))
            {
                m_fileTypes.Add(fileTypeHandled);
            }
        }

        public void Register(CyFontColorGroup group, CyFontColor defaultValue)
        {
            if (!m_groups.ContainsKey(group.Key))
            {
                m_keys.Add(group.Key);
            }
            m_groups[group.Key] = group;
            m_defaults[group.Key] = defaultValue;
        }

        internal bool Contains(string key)
        {
            return m_groups.ContainsKey(key);
        }

        internal void SetValue(string key, CyFontColor value)
        {
            m_groups[key].Settings = value;
        }

        public override string ToString()
        {
            return string.Join(", ", m_fileTypes.ToArray());
        }

        #region ICyFontColorSettings Members

        public void Save()
        {
            if (Owner != null)
            {
                Owner.SaveGroups();
            }
        }

        public void Reset()
        {
            foreach (string key in m_keys)
            {
                m_groups[key].Settings = GetDefault(key);
            }
        }

        public string Key
        {
            get { return m_key; }
        }

        public IEnumerable<string> SettingKeys
        {
            get { return m_keys; }
        }

        CyFontColor ICyFontColorSettings.this[string key]
        {
            get { return m_groups[key].Settings; }
            set { m_groups[key].Settings = value; }
        }

        public string DisplayName(string key)
        {
            return m_groups[key].DisplayName;
        }

        public CyFontColorGroup.EnablementOpts Enablement(string key)
        {
            return m_groups[key].Enablement;
        }

        public CyFontColor GetDefault(string key)
        {
            CyFontColor value = m_defaults[key];
            return new CyFontColor(value.Foreground, value.Background, (System.Drawing.Font)value.FontType.Clone());
        }

        #endregion
    }
}
