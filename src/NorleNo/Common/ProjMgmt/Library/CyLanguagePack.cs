using System;
using System.Collections.Generic;
using System.IO;

namespace NorleNo.Common.ProjMgmt.Library
{
    /// <summary>
    /// An internal class used to retrieve information about datasheet translations.
    /// </summary>
    internal class CyLanguagePack
    {
        /// <summary>
        /// The private variable backing the DatasheetLanguages property.
        /// </summary>
        private Dictionary<string, string> m_datasheetLanguages;

        /// <summary>
        /// Initializes a new instance of the <see cref="CyLanguagePack"/> class.
        /// </summary>
        /// <param name="path">The path of the datasheet translations.</param>
        public CyLanguagePack(string path)
        {
            InstallPath = path;
        }

        /// <summary>
        /// Gets the path containing the language packs.
        /// </summary>
        public string InstallPath { get; private set; }

        /// <summary>
        /// Gets a collection of all language folders mapped by the name of the folder to
        /// the full path of the folder.
        /// </summary>
        public Dictionary<string, string> DatasheetLanguages
        {
            get
            {
                if (m_datasheetLanguages == null)
                {
                    // The map is built once and cached, so folders added or removed after the
                    // first read are not seen by later calls on this instance.
                    m_datasheetLanguages = new Dictionary<string, string>();

                    try
                    {
                        // Any failure here, such as a missing Datasheets folder or a null install
                        // path, is swallowed, leaving the map empty or holding only the entries
                        // added before the failure.
                        DirectoryInfo folder =
                            new DirectoryInfo(Path.Combine(InstallPath, "Datasheets"));
                        DirectoryInfo[] languageFolders = folder.GetDirectories();
                        foreach (DirectoryInfo languageInfo in languageFolders)
                        {
                            // Directory names in one folder are unique, so Add does not throw for
                            // duplicates here.
                            m_datasheetLanguages.Add(languageInfo.Name, languageInfo.FullName);
                        }
                    }
                    catch (Exception)
                    {
                        // No datasheets installed so nothing more to do.
                    }
                }

                return m_datasheetLanguages;
            }
        }
    }
}
