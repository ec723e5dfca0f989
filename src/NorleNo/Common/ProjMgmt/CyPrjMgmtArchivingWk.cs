/*
 * Implements ICyArchivedPrjPath for two kinds of archived project source: a plain project folder
 * and a zip file. Validate checks that the source exists and reports problems as a CyErr rather
 * than throwing. CopyTo places the project under the destination folder and returns the path of
 * its .cyprj file, or the error. CopyTo does not call Validate itself. In both classes CopyTo sets
 * datasheetPath to null and Cleanup does nothing.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Archived project stored as a project folder.
    /// </summary>
    public class CyCydsnFolderArchivedPrjPath : ICyArchivedPrjPath
    {
        private readonly String m_folderPath;

        public CyCydsnFolderArchivedPrjPath(String folderPath)
        {
            m_folderPath = folderPath;
        }

        public CyErr Validate()
        {
            CyErr err = CyErr.Ok;
            try
            {
                if (!System.IO.Directory.Exists(m_folderPath))
                {
                    err = new CyErr("Cannot find project directory to copy. '{0}'", m_folderPath);
                }

                // The expected project file is named after the folder with its extension changed.
                // For example, folder "X\Foo.cydsn" gives "X\Foo.cydsn\Foo.cyprj". The path is
                // built even when the directory check failed, but it is only tested while err is
                // still Ok.
                String cyprjPath = System.IO.Path.Combine(m_folderPath, System.IO.Path.ChangeExtension(System.IO.Path.GetFileName(m_folderPath), ".cyprj"));
                if ( err.IsOk )
                {
                    if (!System.IO.File.Exists(cyprjPath))
                    {
                        err = new CyErr("Cannot find project file to copy. '{0}'", m_folderPath);
                    }
                }
            }
            catch( Exception ex )
            {
                // Any exception from the path or file-system calls, such as one caused by a
                // malformed path, is returned as a CyErr instead of propagating.
                err = new CyErr( ex );
            }
            return err;
        }

        public CyRsltOrErr<String> CopyTo(String dst, out String datasheetPath)
        {
            datasheetPath = null;
            String nam = System.IO.Path.GetFileName(m_folderPath);
            // The copy always lands in a folder with the .cydsn extension. For example, source
            // "C:\a\Foo" with dst "D:\w" copies to "D:\w\Foo.cydsn", and the returned project file
            // is "D:\w\Foo.cydsn\Foo.cyprj".
            String dest = System.IO.Path.Combine(dst, System.IO.Path.ChangeExtension(nam, ".cydsn"));
            CyErr err = CyDirectory.Copy(m_folderPath, dest);
            String newPrjFile = System.IO.Path.Combine(dest, System.IO.Path.ChangeExtension(nam, ".cyprj"));
            if (!err.IsOk)
            {
                return new CyRsltOrErr<String>(err);
            }
            return new CyRsltOrErr<String>(newPrjFile);
        }

        public void Cleanup(CyPrjMgmtProject newProj)
        { 
        }

    }

    public class CyZippedArchivedPrjPath : ICyArchivedPrjPath
    {
        private readonly String m_zipPath;

        public CyZippedArchivedPrjPath(String zipPath)
        {
            m_zipPath = zipPath;
        }

        public CyErr Validate()
        {
            // Path syntax is checked first. A failure inside CyFile.Exists is reported with the
            // same "cannot find" message, replacing the error it returned.
            CyErr err = CyNewPrjCreationData.ValidatePath(m_zipPath);
            if (err.IsNotOk)
            {
                return err;
            }
            else if (!CyFile.Exists(m_zipPath, out err) || err.IsNotOk)
            {
                return new CyErr("Cannot find project to copy. '{0}'", m_zipPath);
            }
            else
            {
                return CyErr.Ok;
            }
        }

        public CyRsltOrErr<String> CopyTo(String dst, out String datasheetPath)
        {
            datasheetPath = null;
            CyRsltOrErr<List<String>> rslt = Common.CyPrjMgmtArchivingCommon.ExtractZipFile(m_zipPath, dst);
            if (rslt.IsNotOk)
            {
                return new CyRsltOrErr<String>(rslt.Error);
            }
            List<String> lst = rslt.Value;
            String newPrjFile = null;
            // The first extracted entry ending in ".cyprj", compared case-insensitively, is taken,
            // so the order of the extraction list decides between several project files. If none
            // is found, the result is an error.
            foreach (String s in lst)
            {
                if (s.EndsWith(".cyprj", StringComparison.OrdinalIgnoreCase))
                {
                    newPrjFile = s;
                    break;
                }
            }
            if (newPrjFile == null)
            {
                return new CyRsltOrErr<String>(new CyErr("Project template did not contain a project. {0}", m_zipPath));
            }
            return new CyRsltOrErr<String>(newPrjFile);
        }

        public void Cleanup(CyPrjMgmtProject newProj)
        {
        }


    }
}
