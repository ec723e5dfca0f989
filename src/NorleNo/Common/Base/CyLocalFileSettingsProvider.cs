/*
 * Stores settings for the .NET settings framework as XML, one file per settings group under the
 * current app data folder. Each file holds one setting element per stored value. Load and Save
 * turn a file into a name-to-text dictionary and back, and ToValues turns that dictionary into the
 * property values the framework asks for. Writes load the existing file first, so stored names
 * outside the written collection are kept. Upgrade and GetPreviousVersion read the file in the
 * sibling folder with the highest version below the current one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Xml;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Keeps the settings of one settings class in an XML file of its own under the user's
    /// application data folder: settings/&lt;settings class&gt;.xml, one element per setting holding
    /// its serialized value. Upgrade copies the values of the newest earlier version's file.
    /// </summary>
    public class CyLocalFileSettingsProvider : SettingsProvider, IApplicationSettingsProvider
    {
        /// <summary>
        /// The file has a settings root element, with one setting element per value; the name
        /// attribute holds the setting's name and the element text holds its serialized value.
        /// </summary>
        private const string ROOT = "settings";
        private const string SETTING = "setting";
        private const string NAME = "name";

        public override string ApplicationName { get; set; }

        public override void Initialize(string name, NameValueCollection config)
        {
            // ProviderBase.Initialize rejects a null or empty name, so the class name stands in.
            base.Initialize(string.IsNullOrEmpty(name) ? GetType().Name : name, config);
        }

        /// <summary>
        /// The file the settings of a settings class live in, for the given version folder.
        /// </summary>
        internal static string GetSettingsFile(string versionFolder, SettingsContext context)
        {
            // Without a group name every class shares settings.xml; for a group "A.B" under folder
            // F, the file is F/settings/A.B.xml.
            string group = (context["GroupName"] as string) ?? "settings";
            return Path.Combine(Path.Combine(versionFolder, "settings"), group + ".xml");
        }

        private static string CurrentFile(SettingsContext context)
        {
            // PreviousFile expects the last part of this folder's path to be a version number.
            return GetSettingsFile(CyApp.AppDataPath, context);
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            // Each requested property gets a value, but one with no stored text is left unset, so
            // reading it falls back to the property's default.
            return ToValues(Load(CurrentFile(context)), collection);
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            CyApp app = CyApp.GetCurrentApp();
            // In a read-only app nothing is written, and changed values last only in memory.
            if (app != null && app.AppSettingsReadOnly)
            {
                return;
            }
            string file = CurrentFile(context);
            Dictionary<string, string> stored = Load(file);
            foreach (SettingsPropertyValue value in collection)
            {
                // A null value is stored as none (Mono would hand null to the type's converter).
                object ser = value.PropertyValue == null ? null : value.SerializedValue;
                // Binary-serialized settings arrive as bytes and are kept as Base64 text; ToValues
                // decodes them again when SerializeAs is Binary.
                byte[] bytes = ser as byte[];
                if (bytes != null)
                {
                    stored[value.Name] = Convert.ToBase64String(bytes);
                }
                else if (ser != null)
                {
                    // String and XML forms are stored as text, converted with the invariant
                    // culture.
                    stored[value.Name] = Convert.ToString(ser, CultureInfo.InvariantCulture);
                }
                else
                {
                    // Removing the entry makes the next read give the default.
                    stored.Remove(value.Name);
                }
            }
            // The whole file is rewritten, including entries this call did not touch.
            Save(file, stored);
        }

        /// <summary>
        /// Drops the stored values of the named settings, so that they read their defaults again.
        /// </summary>
        public void ResetSettings(SettingsContext context, params string[] settings)
        {
            // Names with no stored value are ignored, and the file is saved even when nothing was
            // removed.
            string file = CurrentFile(context);
            Dictionary<string, string> stored = Load(file);
            foreach (string name in settings)
            {
                stored.Remove(name);
            }
            Save(file, stored);
        }

        #region IApplicationSettingsProvider
        public SettingsPropertyValue GetPreviousVersion(SettingsContext context, SettingsProperty property)
        {
            SettingsPropertyCollection one = new SettingsPropertyCollection();
            one.Add(property);
            string previous = PreviousFile(context);
            Dictionary<string, string> old = previous == null ? new Dictionary<string, string>() : Load(previous);
            // None when no earlier version's file holds the setting (not the setting's default).
            return old.ContainsKey(property.Name) ? ToValues(old, one)[property.Name] : null;
        }

        /// <summary>
        /// Unlike ResetSettings, this drops every stored setting of the group at once.
        /// </summary>
        public void Reset(SettingsContext context)
        {
            string file = CurrentFile(context);
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Values already in the current file win, and only properties named in the collection are
        /// copied. Example: old A=1, B=2 and current B=5 give A=1, B=5.
        /// </summary>
        public void Upgrade(SettingsContext context, SettingsPropertyCollection properties)
        {
            string previous = PreviousFile(context);
            if (previous == null)
            {
                return;
            }
            Dictionary<string, string> old = Load(previous);
            string file = CurrentFile(context);
            Dictionary<string, string> stored = Load(file);
            foreach (SettingsProperty p in properties)
            {
                string v;
                if (old.TryGetValue(p.Name, out v) && !stored.ContainsKey(p.Name))
                {
                    stored[p.Name] = v;
                }
            }
            Save(file, stored);
        }

        /// <summary>
        /// The settings file of the newest earlier version that has one, or null.
        /// </summary>
        private static string PreviousFile(SettingsContext context)
        {
            string current = CyApp.AppDataPath;
            string parent = Path.GetDirectoryName(current);
            Version currentVersion;
            // Version.TryParse needs at least a major and a minor part, so a folder named "2" does
            // not count as a version.
            if (!Directory.Exists(parent) || !Version.TryParse(Path.GetFileName(current), out currentVersion))
            {
                return null;
            }
            Version best = null;
            string bestFile = null;
            foreach (string dir in Directory.GetDirectories(parent))
            {
                Version v;
                string file = GetSettingsFile(dir, context);
                // Example: current folder 2.1 with siblings 1.0, 2.0 and 3.0; 3.0 is skipped, and
                // 2.0 wins if it has the file, otherwise 1.0. Non-version folder names are
                // skipped.
                if (Version.TryParse(Path.GetFileName(dir), out v) && v < currentVersion && (best == null || v > best) && File.Exists(file))
                {
                    best = v;
                    bestFile = file;
                }
            }
            return bestFile;
        }
        #endregion

        private static SettingsPropertyValueCollection ToValues(Dictionary<string, string> stored, SettingsPropertyCollection collection)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                string text;
                if (stored.TryGetValue(property.Name, out text))
                {
                    // Malformed Base64 text makes FromBase64String throw.
                    value.SerializedValue = property.SerializeAs == SettingsSerializeAs.Binary
                        ? Convert.FromBase64String(text) : text;
                    // The value matches what is stored, so it is not marked as changed.
                    value.IsDirty = false;
                }
                values.Add(value);
            }
            return values;
        }

        private static Dictionary<string, string> Load(string file)
        {
            // Setting names are matched with case sensitivity.
            Dictionary<string, string> stored = new Dictionary<string, string>(StringComparer.Ordinal);
            if (File.Exists(file))
            {
                XmlDocument doc = new XmlDocument();
                // A file that is not well-formed XML makes XmlDocument.Load throw, and that
                // exception reaches the caller.
                doc.Load(file);
                // Elements are found at any depth, and a later element with the same name
                // overwrites an earlier one.
                foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName(SETTING))
                {
                    stored[e.GetAttribute(NAME)] = e.InnerText;
                }
            }
            return stored;
        }

        private static void Save(string file, Dictionary<string, string> stored)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(ROOT);
            doc.AppendChild(root);
            foreach (KeyValuePair<string, string> kv in stored)
            {
                XmlElement e = doc.CreateElement(SETTING);
                e.SetAttribute(NAME, kv.Key);
                e.InnerText = kv.Value;
                root.AppendChild(e);
            }
            // The old file is deleted only after the new content has been written in full to the
            // temporary file.
            string temp = file + ".tmp";
            doc.Save(temp);
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            File.Move(temp, file);
        }
    }
}
