using System;
using System.Collections.Generic;
using System.Linq;

using NorleNo.Common.ProjMgmt.Common;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using prj = NorleNo.Common.ProjMgmt.prj;
using Data = NorleNo.Common.ProjMgmt.Model;
using Workspace = NorleNo.Common.ProjMgmt.Model.CyPrjMgmtWrkspc;
using Base = NorleNo.Common.Base;
using common = NorleNo.Common.ProjMgmt.Common.CyPrjMgmtArchivingCommon;
using NorleNo.Common.ProjMgmt.GUI;

namespace NorleNo.Common.ProjMgmt.Common
{
    /// <summary>
    /// These are static entry points for archiving a project container. In every overload, the
    /// returned path is null exactly when creation did not produce an archive.
    /// </summary>
    public static class CyPrjWrkSpcArchiver
    {
        public static void ExtractZipFilesForUnitTest(string source, String destination)
        {
            ExtractZipFiles(source, destination);
        }

        private delegate void CyCreateCopyArchiveNameInvoker(NorleNo.Common.ProjMgmt.Model.CyPrjMgmtBaseContainer container, string archiveLocation, out string dstPath);


        /// <summary>
        /// This is a test method that create a workspace archive from an already available workspace 
        /// Specified by the container
        /// 
        /// loc is the location of the archive after it was created out of the input workspace
        /// </summary>
        /// <param name="testWrkspc">The input workspace container</param>
        /// <param name="outputDir">The location where the archive will be created</param>
        /// <param name="loc">The path of the workspace archive once created</param>
        public static void CreateWrkspcArchiveForUnitTest(Workspace testWrkspc, String outputDir, out String loc)
        {
            // Test archives always use COMPLETE, and no wizard, so nothing is shown on screen.
            // Name conflicts can still raise message dialogs through CyApp.CurrentMsgMgr.
            loc = CreateArchive(testWrkspc, outputDir, CyArchiverLevel.COMPLETE, true);
        }

        /// <summary>
        /// Extracts a set of zip files to a specified directory
        /// </summary>
        /// <param name="zipFileName">the name of the zip file</param>
        /// <param name="destLocation">the destination to which to extract the zip files</param>
        private static void ExtractZipFiles(string zipFileName, string destLocation)
        {
            FastZip zipper = new FastZip();
            // The empty filter string is passed as FastZip's file filter. Existing files at
            // destLocation are handled by FastZip's default overwrite behaviour.
            zipper.ExtractZip(zipFileName, destLocation, "");
        }


        /// <summary>
        /// Creates an archive of the specified container, as a copy at the location specified
        /// Caller is responsible for syncing the project.
        /// </summary>
        /// <param name="container">
        /// Container to create an archive of; typically a workspace<para/>
        /// Note: the container passed in should have been synced before calling this method
        /// </param>
        /// <param name="archiveLocation">
        /// Absolute path where the archive will be created with the prj name appended to it<para/>
        /// e.g. /tmp/MyArchives/ProjA.cywrkspc-Archive
        /// </param>
        /// <param name="lvl">The level of the archive to be created e.g. STANDARD, COMPLETE, HEADER, DESIGN</param>
        /// <param name="createZipFile">
        /// If true, the archiver will create a zip archive of the workspace and its projects <para />
        /// Otherwise, it will create a copy of the workspace and its projects on disk
        /// </param>
        /// <returns>
        /// The absolute path of the created archive, or null if archive creation fails
        /// </returns>
        public static string CreateArchive(Data.CyPrjMgmtBaseContainer container,
                                           string archiveLocation,
                                           CyArchiverLevel lvl,
                                           bool createZipFile)
        {
            Base.CyErr err;
            List<string> missingFiles; Dictionary<string, string> sourceToTarget;

            // This convenience overload discards the error and the missing-file details. Callers
            // learn about failure only through a null result.
            return CreateArchive(container, archiveLocation, lvl, createZipFile, null, out err, out missingFiles, out sourceToTarget);
        }

        /// <summary>
        /// Creates an archive of the specified container, as a copy at the location specified.
        /// This method assumes that the archive always goes into a zip.
        /// Caller is responsible for syncing the project.
        /// </summary>
        /// <param name="container">
        /// Container to create an archive of; typically a workspace<para/>
        /// Note: the container passed in should have been synced before calling this method
        /// </param>
        /// <param name="zipFileName">The full path of the zip file to create</param>
        /// <param name="archiveLocation">
        /// Absolute path where the archive will be created with the prj name appended to it<para/>
        /// e.g. /tmp/MyArchives/ProjA.cywrkspc-Archive
        /// </param>
        /// <param name="lvl">The level of the archive to be created e.g. STANDARD, COMPLETE, HEADER, DESIGN</param>
        /// <param name="overwriteExistingFile">Whether an existing zip file may be overwritten</param>
        /// <param name="dest">The absolute path of the created archive, or null if archive creation fails</param>
        /// <returns>
        /// The error status of the archive creation
        /// </returns>
        public static Base.CyErr CreateZippedArchive(Data.CyPrjMgmtBaseContainer container,
                                                     string zipFileName,
                                                     string archiveLocation,
                                                     CyArchiverLevel lvl,
                                                     bool overwriteExistingFile,
                                                     out string dest)
        {
            Base.CyErr err;
            List<string> missingFiles;
            // Here dest is null on failure, and err explains why. The list of missing files is
            // discarded.
            dest = CreateZipArchive(container, zipFileName, archiveLocation, lvl, null, overwriteExistingFile, out err, out missingFiles);

            return err;
        }

        /// <summary>
        /// Creates an archive of the specified container, as a zip or as a copy at the location specified.
        /// Caller is responsible for syncing the project.
        /// </summary>
        /// <param name="container">
        /// Container to create an archive of; typically a workspace<para/>
        /// Note: the container passed in should have been synced before calling this method
        /// </param>
        /// <param name="archiveLocation">
        /// Absolute path where the archive will be created with the prj name appended to it<para/>
        /// e.g. /tmp/MyArchives/ProjA.cywrkspc-Archive
        /// </param>
        /// <param name="lvl">The level of the archive to be created e.g. STANDARD, COMPLETE, HEADER, DESIGN</param>
        /// <param name="createZipFile">
        /// If true, the archiver will create a zip archive of the workspace and its projects <para />
        /// Otherwise, it will create a copy of the workspace and its projects on disk
        /// </param>
        /// <param name="missingFiles">
        /// Passed-in list is populated with each file that was not successfully archived 
        /// because it was not present on disk.
        /// </param>
        /// <param name="sourceToTarget">
        /// If the archive creation is not a zipping, then the caller may optionally pass in
        /// a dictionary to be populated with the source path (dictionary key) <para />
        /// matched against the destination path (dictionary value) on file system.<para/>
        /// No path information remains in the dictionary to determine whether a source
        /// or destination.
        /// </param>
        /// <returns>
        /// The absolute path of the created archive, or null if archive creation fails
        /// </returns>
        public static string CreateArchive(Data.CyPrjMgmtBaseContainer container,
                                           String archiveLocation,
                                           CyArchiverLevel lvl,
                                           bool createZipFile,
                                           GUI.ICyArchiverWizard wizard,
                                           out Base.CyErr err,
                                           out List<string> missingFiles,
                                           out Dictionary<string, string> sourceToTarget)
        {
            String created;
            if (createZipFile)
            {
                // A zip archive has no on-disk source-to-target mapping to report, so
                // sourceToTarget is always null on this branch.
                sourceToTarget = null;
                created = CreateZipArchive(container, archiveLocation, lvl, wizard, out err, out missingFiles);

            }
            else
            {
                created = CreateCopyArchive(container, archiveLocation, lvl, wizard, out err, out missingFiles, out sourceToTarget);
            }
            return created;
        }

        private static string CreateZipArchive(Data.CyPrjMgmtBaseContainer container,
                                       String archiveLocation,
                                       CyArchiverLevel lvl,
                                       GUI.ICyArchiverWizard wizard,
                                       out Base.CyErr err,
                                       out List<String> missingFiles)
        {
            // This builds the base name, for example "ProjA.cywrkspc" becomes
            // "ProjA.cywrkspc.Archive". GetUniqueNumberedZipFileName derives a free name from it
            // inside archiveLocation, and a null result is handled as a failure by the overload
            // below.
            string maybeZipFileName = System.IO.Path.GetFileName(container.VirtualName) +".Archive";
            string zipFileName = common.GetUniqueNumberedZipFileName(archiveLocation, maybeZipFileName);
            // Overwrite is passed as false. The name was just chosen to be unused, so an existing
            // file at that path counts as an error rather than something to replace.
            return CreateZipArchive(container, zipFileName, archiveLocation, lvl, wizard, false, out err, out missingFiles);
        }

        /// <summary>
        /// Creates an archive which is a zip file
        /// </summary>
        /// <param name="zipFileName">The name of the location of the zip file - full path</param>
        private static string CreateZipArchive(Data.CyPrjMgmtBaseContainer container,
                                       String zipFileName,
                                       String archiveLocation,
                                       CyArchiverLevel lvl,
                                       GUI.ICyArchiverWizard wizard,
                                       bool overwriteExistingFile,
                                       out Base.CyErr err,
                                       out List<String> missingFiles)
        {
            // missingFiles is assigned first so the out parameter is set on every early return. On
            // those paths it stays an empty list, never null.
            missingFiles = new List<string>();

            if (zipFileName == null)
            {
                err = new Base.CyErr(CyPrjMgmtResource.ArchiverErr_CannotFindValidZipName);
                return null;
            }


            Dictionary<string, string> sourceToTarget = new Dictionary<string, string>();

            string name = System.IO.Path.GetFileName(container.VirtualDirectoryName);
            List<string> ignoredExt = new List<string>();
            // The targets are rooted at archiveLocation joined with the container's directory
            // name, for example /tmp/A plus "ProjA" gives /tmp/A/ProjA. common.CreateZipArchive
            // then receives archiveLocation, presumably so entry names inside the zip are relative
            // to it.
            err = container.GetArchivingPaths(
                                container.VirtualDirectoryName,
                                Path.Combine(archiveLocation, name),
                                false,
                                lvl,
                                ref sourceToTarget,
                                ignoredExt);

            if (err.IsNotOk) return null;

            // The wizard is optional. With no wizard, no progress is shown, and the count given
            // here should equal the number of files that will be processed.
            if (wizard != null)
            {
                wizard.DisplayValidatingFiles();
                wizard.DisplayCopyingFiles(sourceToTarget.Count);
            }

            String created;
            // The empty container dictionary means only the paths in sourceToTarget are zipped.
            // created is returned only when err is Ok; otherwise the caller gets null and reads
            // the reason from err.
            err = common.CreateZipArchive(zipFileName,
                                          archiveLocation,
                                          sourceToTarget,
                                          new Dictionary<string, Data.CyPrjMgmtBaseContainer>(),
                                          overwriteExistingFile,
                                          out missingFiles,
                                          out created);


            if (err.IsOk)
            {
                return created;
            }
            return null;
        }

        /// <summary>
        /// This is internal so other archiving code can make a copy directly. With a wizard,
        /// naming, prompting and folder creation are marshalled onto the UI thread.
        /// </summary>
        internal static string CreateCopyArchive(Data.CyPrjMgmtBaseContainer container,
                                        String archiveLocation,
                                        CyArchiverLevel lvl,
                                        GUI.ICyArchiverWizard wizard,
                                        out Base.CyErr err,
                                        out List<String> missingFiles,
                                        out Dictionary<string, string> sourceToTarget)
        {
            missingFiles = new List<string>();

            string dstPath = null;       // destination will be a copy of the source directory
            if (wizard != null)
            {
                // the wizard will always be called from the UI thread.  So need to make
                // sure that this function is being called from the UI thread because
                // check for existing files has to be done on the UI thread.
                Base.CyApp app = Base.CyApp.GetCurrentApp();
                // dstPath sits at index 2 to match the out parameter's position in
                // CyCreateCopyArchiveNameInvoker. Its initial null is only a placeholder that the
                // invoked method overwrites.
                object[] objs = new object[] { container, archiveLocation, dstPath };
                if (app.InvokeRequired)
                {
                    // BeginInvoke packs the arguments into objs, and the delegate's out parameter
                    // is written back into objs[2] once the call completes. EndInvoke blocks this
                    // worker thread until the UI thread has finished, so objs[2] holds the chosen
                    // name only after that call returns.
                    IAsyncResult result = app.BeginInvoke(new CyCreateCopyArchiveNameInvoker(CreateCopyArchiveName), objs);
                    app.EndInvoke(result);
                    // Reading the local dstPath here would still give null, because the out value
                    // lives only in the argument array. It must be read from objs[2].
                    dstPath = (String)objs[2];
                }
                else
                {
                    CreateCopyArchiveName(container, archiveLocation, out dstPath);
                }
            }
            else
            {
                CreateCopyArchiveName(container, archiveLocation, out dstPath);
            }




            if (dstPath == null)
            {
                sourceToTarget = null;
                err = new Base.CyErr(CyPrjMgmtResource.ArchiverErr_CannotFindValidCopyName);
                return null;
            }

            sourceToTarget = new Dictionary<string, string>();

            List<string> ignoredExt = new List<string>();
            err = container.GetArchivingPaths(
                    container.VirtualDirectoryName,
                    dstPath,
                    false,
                    lvl,
                    ref sourceToTarget,
                    ignoredExt);

            if (err.IsNotOk)
            {
                return null;
            }

            if (wizard != null)
            {
                wizard.DisplayValidatingFiles();
                wizard.DisplayCopyingFiles(sourceToTarget.Count);
            }

            // The empty container array means no extra containers take part beyond what
            // sourceToTarget already lists. missingFiles is replaced here by whatever the common
            // copier reports.
            err = common.CreateCopyArchive(sourceToTarget, new Data.CyPrjMgmtBaseContainer[0], out missingFiles);
            if (err.IsNotOk)
            {
                return null;
            }

            // The result is the target mapped to the container's VirtualName. This only works if
            // GetArchivingPaths added an entry for that key; without it the indexer throws
            // KeyNotFoundException.
            String created = sourceToTarget[container.VirtualName];
            return created;
        }

        /// <summary>
        /// On return, dstPath is either an existing directory ready to receive the copy, or null
        /// after the user has been shown why. It is null when the target conflicts with the project
        /// itself, when the user declines to overwrite, when deleting a file fails, or when
        /// creating the directory fails.
        /// </summary>
        public static void CreateCopyArchiveName(Data.CyPrjMgmtBaseContainer container, String archiveLocation, out string dstPath)
        {
            string name = System.IO.Path.GetFileName(container.VirtualDirectoryName);
            dstPath = System.IO.Path.Combine(archiveLocation, name);

            // Copying a directory onto itself would mean archiving into the source being read. The
            // comparison ignores case because Windows paths are case-insensitive, so C:\Ws and
            // c:\ws count as the same place.
            if (String.Compare(dstPath, container.VirtualDirectoryName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                prj.ArchiverConflictWithCurrentPrj(Base.CyApp.CurrentMsgMgr);
                dstPath = null;
                return;
            }

            // The user is asked once, whether the existing entry is a file or a directory.
            // Answering NO leaves dstPath null, which the caller reports as
            // ArchiverErr_CannotFindValidCopyName.
            if (File.Exists(dstPath) || Directory.Exists(dstPath))
            {
                if (Base.CyStsMsgDisp.CyDialogResult.NO == prj.ArchiverOverwrite(Base.CyApp.CurrentMsgMgr))
                {
                    dstPath = null;
                    return;
                }
            }

            // A plain file with the target name would block Directory.CreateDirectory, so it is
            // deleted once the user agrees to overwrite. An existing directory is kept, and the
            // copy is written into it.
            if (File.Exists(dstPath))
            {
                Base.CyErr err = Base.CyFile.Delete(dstPath);
                if (err.IsNotOk)
                {
                    Base.bse.UnathorizedAccess(Base.CyApp.CurrentMsgMgr, dstPath, err.Message);
                    dstPath = null;
                    return;
                }
            }

            // When creation fails, dstPath is set to null and no exception escapes. Callers check
            // only for null.
            if (!Directory.Exists(dstPath))
            {
                try
                {
                    System.IO.DirectoryInfo info = Directory.CreateDirectory(dstPath);
                }
                catch (Exception exc)
                {
                    Base.bse.UnableToCreateDirectory(Base.CyApp.CurrentMsgMgr, dstPath, exc.Message);
                    dstPath = null;
                }
            }
        }



    }
}
