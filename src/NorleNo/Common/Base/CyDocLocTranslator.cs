using System;
using System.Collections.Generic;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Turns locations into ones an editor can open, by the extension of their file: the editor
    /// of a kind of file registers a translator for its extension. Locations of other files pass
    /// through unchanged; the order is kept.
    /// </summary>
    public class CyDocLocTranslator
    {
        public delegate List<CyDocLoc> Translator(List<CyDocLoc> locs);

        private static readonly CyDocLocTranslator s_instance = new CyDocLocTranslator();
        private readonly Dictionary<string, Translator> m_translators =
            new Dictionary<string, Translator>(StringComparer.OrdinalIgnoreCase);

        public static CyDocLocTranslator GetInstance()
        {
            return s_instance;
        }

        /// <summary>
        /// Sets the translator for files with extension (with or without its dot); a later one
        /// replaces an earlier one.
        /// </summary>
        public void RegisterTranslator(string extension, Translator translator)
        {
            lock (m_translators)
            {
                m_translators[Normalize(extension)] = translator;
            }
        }

        public List<CyDocLoc> Translate(List<CyDocLoc> locs)
        {
            List<CyDocLoc> result = new List<CyDocLoc>();
            foreach (CyDocLoc loc in locs)
            {
                Translator translator = null;
                if (!string.IsNullOrEmpty(loc.FileName))
                {
                    lock (m_translators)
                    {
                        m_translators.TryGetValue(Normalize(Path.GetExtension(loc.FileName)), out translator);
                    }
                }
                if (translator == null)
                {
                    result.Add(loc);
                }
                else
                {
                    result.AddRange(translator(new List<CyDocLoc> { loc }));
                }
            }
            return result;
        }

        private static string Normalize(string extension)
        {
            return (extension ?? string.Empty).TrimStart('.');
        }
    }
}
