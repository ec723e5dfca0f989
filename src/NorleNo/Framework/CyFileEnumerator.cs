/*
 * Walks a list of file paths and hands out a find/replace document for each path the framework
 * says is searchable. The list is either the single given file, or every file under a directory
 * (with or without subdirectories). MoveNext skips paths the framework rejects, and Current asks
 * the framework's factory for a document on each read. If listing the directory throws, the list
 * stays null and IOError turns true, so enumeration yields nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// This class is used to enumerate whats present on the disk and this in turn gives the document for the files
    /// </summary>
    public class CyFileEnumerator : IEnumerator<ICyFindReplaceDoc>
    {
        string m_path;

        WellaTo m_framework;

        string[] m_fileList = null;

        int m_currentIndex = 0;

        bool m_ioError = false;

        public CyFileEnumerator(string fileName, WellaTo fmk)
        {
            m_path = fileName;

            m_framework = fmk;

            // Starts before the first entry so the first MoveNext lands on index 0.
            m_currentIndex = -1;

            m_ioError = false;

            m_fileList = new string[] { fileName };
        }

        public CyFileEnumerator(string Path, bool SearchSubDirectories, WellaTo fmk)
        {
            m_path = Path;

            m_framework = fmk;

            m_currentIndex = -1;

            m_ioError = false;

            try
            {
                FileInfo info = new FileInfo(m_path);
                DirectoryInfo dirInfo = new DirectoryInfo(m_path);

                if (SearchSubDirectories)
                {
                    m_fileList = Directory.GetFiles(m_path, "*.*", SearchOption.AllDirectories);
                }
                else
                {
                    m_fileList = Directory.GetFiles(m_path, "*.*", SearchOption.TopDirectoryOnly);
                }
            }
            catch (Exception)
            {
                // Any exception is swallowed so construction never fails; callers must check
                // IOError to tell a failed listing from an empty directory.
                m_ioError = true;
            }
        }

        /// <summary>
        /// tells if there was io error
        /// </summary>
        public bool IOError
        {
            get 
            {
                return m_ioError;
            }
        }

        #region IEnumerator<ICyFindReplaceDoc> Members

        public void Dispose()
        {
            // With the list gone, MoveNext returns false from here on.
            m_fileList = null;
        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current
        {
            get 
            { 
                return this.Current;
            }
        }

        public bool MoveNext()
        {
            if (m_fileList != null)
            {
                if (m_currentIndex < m_fileList.Length - 1)
                {
                    // Advances past rejected paths; e.g. with three files where only the third is
                    // searchable, one call moves the index from -1 to 2 and returns true.
                    while (m_currentIndex < (m_fileList.Length - 1))
                    {
                        m_currentIndex += 1;

                        string file = m_fileList[m_currentIndex];

                        if (m_framework.SearchAbleDocument(file))
                        {
                            return true;
                        }   
                    }
                }
            }
            // Reached when the list is null or exhausted; the index then stays on the last entry.
            return false;
        }

        public void Reset()
        {
            // Only the position is rewound; the file list is not read from disk again.
            m_currentIndex = -1;
        }

        #endregion

        #region IEnumerator<ICyFindReplaceDoc> Members

        public ICyFindReplaceDoc Current
        {
            get 
            {
                // Before the first MoveNext the index is -1, so this check returns null rather
                // than reading the array.
                if ((m_currentIndex < m_fileList.Length) && (m_currentIndex >= 0))
                {
                    string file = m_fileList[m_currentIndex];

                    ICyFindReplaceDoc entry = m_framework.GetFRDocFromFactory(file);

                    if (entry != null)
                    {
                        return entry;
                    }

               }

                return null;
            }
        }

        #endregion
    }
}
