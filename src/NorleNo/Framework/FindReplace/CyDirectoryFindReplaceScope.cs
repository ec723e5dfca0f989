/*
 * Lets find/replace in files search one directory on disk. The scope reports itself usable only
 * for the in-files find and replace states, and only while the directory exists. When documents
 * are requested, it reads the current search options to decide whether to descend into subfolders.
 * It then walks the tree breadth first and lazily wraps each file in a text proxy tied to the
 * document manager it was given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace
{
    [DebuggerDisplay("DisplayName={DisplayName}")]
    internal class CyDirectoryFindReplaceScope : CyFindReplaceScope
    {
		public CyDirectoryFindReplaceScope(CyDocumentManager mgr, string path)
        {
            m_mgr = mgr;
            m_path = path;
        }

		#region CyFindReplaceScope Members

        /// <summary>
        /// The path serves as both key and display name, so two scopes for the same path have equal
        /// keys.
        /// </summary>
        protected override string Key
        {
            get { return m_path; }
        }

        protected override string DisplayName
        {
            get { return m_path; }
        }

        /// <summary>
        /// Existence is checked on each call, so a directory removed after the scope was created
        /// makes the scope invalid from then on.
        /// </summary>
        protected override bool IsValid(CyFindReplaceState state)
        {
            switch (state)
            {
                case CyFindReplaceState.FIND:
                case CyFindReplaceState.REPLACE:
                    return false;

                case CyFindReplaceState.FIND_IN_FILES:
                case CyFindReplaceState.REPLACE_IN_FILES:
                    var dirInfo = new DirectoryInfo(m_path);
                    return dirInfo.Exists;

                default:
                    return false;
            }
        }

        protected override bool SupportsMultiFileSearching
        {
            get { return true; }
        }

        protected override bool SupportsFindInSubFolders
        {
            get { return true; }
        }

        /// <summary>
        /// Settings are read at each call, so a change to the subfolder option applies to the next
        /// search.
        /// </summary>
        protected override IEnumerable<ICyFindReplaceDoc> GetDocuments()
        {
            bool isRecursive = (FindReplaceSettings.SearchOptions & CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS)
                               == CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS;
            return GetFiles(m_path, isRecursive);
        }
		#endregion
		
        /// <summary>
        /// This is an iterator: nothing is listed until the caller enumerates, and directories are
        /// read one at a time as the queue drains. A directory that throws an I/O or access error
        /// contributes no entries, and the walk continues with the rest of the queue.
        /// </summary>
        private IEnumerable<ICyFindReplaceDoc> GetFiles(string directory, bool recursive)
        {
            string[] retVal = new string[0];
            var directories = new Queue<string>();
            directories.Enqueue(directory);

            while (directories.Count > 0)
            {
                string thisDirectory = directories.Dequeue();
                try 
                { 
                    retVal = Directory.GetFileSystemEntries(thisDirectory); 
                }
                catch (IOException) { retVal = new string[0]; }
                catch (UnauthorizedAccessException) { retVal = new string[0]; }

                foreach (var name in retVal)
                {
                    CyErr err;
                    // Entries that are neither a file nor a directory are skipped, and directories
                    // are queued only when the search is recursive.
                    if (CyFile.Exists(name, out err))
                    {
                        yield return new CyFindReplaceTextProxy(name, m_mgr);
                    }
                    else if (recursive && CyDirectory.Exists(name, out err))
                    {
                        directories.Enqueue(name);
                    }
                }
            }
        }

        private CyFindReplaceSettings FindReplaceSettings
        {
            get { return CyApp.AquireSettings<CyFindReplaceSettings>(); }
        }

        private CyDocumentManager m_mgr;
        private string m_path;
    }
}
