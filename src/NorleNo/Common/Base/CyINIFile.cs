using System;
using System.Collections.Generic;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The values of an .ini file ([section] lines and key=value lines; ';' starts a comment
    /// line). Section and key names are compared without regard to case.
    /// </summary>
    public class CyINIFile
    {
        private readonly Dictionary<string, Dictionary<string, string>> m_sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the file; a file that cannot be read gives no values.
        /// </summary>
        public CyINIFile(string path)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return;
            }
            Dictionary<string, string> section = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!m_sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        m_sections.Add(name, section);
                    }
                    continue;
                }
                int eq = line.IndexOf('=');
                if (section == null || eq <= 0)
                {
                    continue;
                }
                string key = line.Substring(0, eq).Trim();
                if (!section.ContainsKey(key))
                {
                    section.Add(key, Unquote(line.Substring(eq + 1).Trim()));
                }
            }
        }

        /// <summary>
        /// The value of key in section; an empty string when there is none.
        /// </summary>
        public string GetValue(string section, string key)
        {
            Dictionary<string, string> values;
            string value;
            if (m_sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
            {
                return value;
            }
            return string.Empty;
        }

        private static string Unquote(string value)
        {
            if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
            {
                return value.Substring(1, value.Length - 2);
            }
            return value;
        }
    }
}
