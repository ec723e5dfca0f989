/*
 * Uses an example project on disk as the source for a new project. Validate checks the example's
 * canonical path and that the file exists. CopyTo copies the example's whole folder into a
 * same-named subfolder of the destination and returns where the project file ends up. Cleanup then
 * optionally removes one file from the created project.
 */
using System;
using System.IO;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyExampleProjectPrjPath : ICyArchivedPrjPath
    {
        private readonly CyExampleProject m_exProj;
        private readonly String m_prjFileToDelete;

        public CyExampleProjectPrjPath(CyExampleProject exProj, String prjFileToDelete)
        {
            m_exProj = exProj;
            m_prjFileToDelete = prjFileToDelete;
        }

        public CyErr Validate()
        {
            String path = m_exProj.ProjectCanonicalName;
            CyErr err = CyNewPrjCreationData.ValidatePath(path);

            if (err.IsNotOk) { return err; }

            // This fails both when the file is absent and when the existence check itself reports
            // an error.
            if (!CyFile.Exists (path, out err) || err.IsNotOk)
            {
                return new CyErr("Cannot find project to copy. '{0}'", path);
            }

            return CyErr.Ok;
        }

        public CyRsltOrErr<String> CopyTo(String dst)
        {
            // For example, with the example project at C:\Ex\Blinky\Blinky.cyprj and dst D:\Work,
            // end is Blinky, dstPath becomes D:\Work\Blinky\Blinky.cyprj and the folder
            // C:\Ex\Blinky is copied to D:\Work\Blinky.
            String dir = Path.GetDirectoryName(m_exProj.ProjectCanonicalName);
            String dotCyProj = Path.GetFileName(m_exProj.ProjectCanonicalName);
            String end = Path.GetFileName(dir);
            String dstPath = CyPathUtil.PathCombine(dst, end, dotCyProj);
            String existingDir = Path.GetDirectoryName(dstPath);

            // Copy all files to a new subdirectory...
            CyErr err = CyDirectory.Copy(dir, existingDir);
            if (err.IsNotOk) { return new CyRsltOrErr<String>(err); }
            return new CyRsltOrErr<String>(dstPath);
        }

        public void Cleanup(CyPrjMgmtProject newProj)
        {
            // A null or empty name means every copied file is kept.
            if (!string.IsNullOrEmpty(m_prjFileToDelete))
            {
                // The name is taken relative to the new project's folder. The file is taken out of
                // the project, deleted from disk, and the project is saved so it no longer lists
                // the file.
                String dir = Path.GetDirectoryName(newProj.CanonicalName);
                String fileName = Path.Combine(dir, m_prjFileToDelete);
                newProj.RemoveFile(fileName);
                CyFile.Delete(fileName);
                newProj.Save();
            }
        }
    }
}
