using System;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.Base;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace NorleNo.Common.ProjMgmt.Common
{
    /// <summary>
    /// Entry points for archiving design projects and workspaces. Errors are returned as a CyErr or
    /// stored on the archiving data, never thrown to the caller, except for what escapes
    /// CreateCompressedArchive's and UpdateExistingZipArchive's own catch blocks.
    /// </summary>
    public static class CyPrjMgmtArchivingCommon
    {
        #region Directory Archiving

        /// <summary>
        /// Typical and complete levels go through the project/workspace archiver. Bundle first
        /// makes a copy of the source and bundles that copy. For bundles the returned err stays Ok,
        /// so callers must read archivingData.Err to see a bundling failure.
        /// </summary>
        internal static CyErr CreateArchive(CyArchivingData archivingData, ICyArchiverWizard wizard)
        {
            CyErr err = CyErr.Ok;
            string destPath = null;
            switch (archivingData.ArchiveLevel)
            {
                case CyArchiverLevel.TYPICAL:
                case CyArchiverLevel.COMPLETE:
                    List<string> missingFiles;
                    Dictionary<string, string> mixedNamesToVirtualNames;
                    destPath = CyPrjWrkSpcArchiver.CreateArchive(archivingData.Source, archivingData.ArchiveLocation, archivingData.ArchiveLevel, archivingData.CompressArchive, wizard,
                        out err, out missingFiles, out mixedNamesToVirtualNames);
                    archivingData.DestPath = destPath;
                    archivingData.Err = err;
                    archivingData.MissingFiles = missingFiles;
                    break;
                case CyArchiverLevel.BUNDLE:
                    // The source is copied because bundling rewrites paths to be relative. The
                    // copy is disposed inside BundleWksp.
                    var copyOrErr = _getBundlingSourceCopy(archivingData.Source);
                    if (copyOrErr.IsNotOk)
                    {
                        // add error
                        archivingData.Err = copyOrErr.Error;
                    }
                    else
                    {
                        destPath = BundleWksp(copyOrErr.Value, archivingData, wizard);
                        archivingData.DestPath = destPath;
                    }
                    break;
            }
            return err;
        }

        /// <summary>
        /// Returns the anchor name (the zip file name, or the target path of the workspace for a
        /// folder copy), or null on any failure with the reason in archivingData.Err. Steps run in
        /// order: gather paths, rename, check collisions, fix up references, then write. Nothing is
        /// written to disk before the collision check passes. The source passed in is always
        /// disposed on exit.
        /// </summary>
        private static string BundleWksp(CyPrjMgmtWrkspc source, CyArchivingData archivingData, ICyArchiverWizard wizard)
        {
            List<CyPrjMgmtProject> prjClones = null; // We will need these later, so don't call dispose in try/catch

            try
            {
                var err = CyErr.Ok;
                string srcVirtualName = source.VirtualName;
                var canonicalNameToInMemoryFile = new Dictionary<string, CyPrjMgmtBaseContainer>();
                // The workspace itself is serialized from memory, keyed by its own source name,
                // the same key archivingPaths uses.
                canonicalNameToInMemoryFile.Add(source.VirtualName, source);

                Dictionary<string, string> archivingPaths = new Dictionary<string, string>();

                string newAnchor = CreateBundleAnchorDir(source, archivingData.ArchiveLocation, archivingData.ArchiveName);
                err = source.GetArchivingPaths(source.VirtualDirectoryName, newAnchor, archivingData.IncludeStdGaldeniaLibs, archivingData.ArchiveLevel, ref archivingPaths, archivingData.UnfoundProjects);
                if (err.IsNotOk)
                {
                    archivingData.Err = new CyErr(string.Format(CyPrjMgmtResource.WkspBundler_FailureGatheringFiles, err.Message));
                    return null;
                }
                // Renaming happens before the collision check, so the check sees the final target
                // names.
                source.RenameForBundling(archivingData.ArchiveName, ref archivingPaths);

                if (wizard != null) wizard.DisplayValidatingFiles();
                string collisions = string.Empty;
                Dictionary<string, string> destToSrc = new Dictionary<string, string>(); // key is new path, value is old name
                // The first source seen for a target wins the slot in destToSrc. Each later source
                // mapped to the same target adds one line to the report, so three sources on one
                // target give two lines.
                foreach (KeyValuePair<string, string> kvp in archivingPaths)
                {
                    var key = kvp.Key; // some source file path
                    var val = kvp.Value; // new target path
                    if (destToSrc.ContainsKey(val))
                    {
                        collisions += string.Format("'{0}' and '{1}' both mapped to '{2}'.{3}", destToSrc[val], key, val, Environment.NewLine);
                    }
                    else
                    {
                        destToSrc[val] = key;
                    }
                }

                // if there are any collisions, error out and don't do anything else
                if (!string.IsNullOrEmpty(collisions))
                {
                    // The trailing newline is trimmed and a leading one is added so the list
                    // starts on its own line under the resource message.
                    archivingData.Err = new CyErr(CyPrjMgmtResource.WkspBundler_CollisionsOccurred, new object[] { Environment.NewLine + collisions.TrimEnd() });
                    return null;
                }

                // This is set before the bundle branch so the finally block can dispose whatever
                // clones were made, even when the fixup fails halfway.
                prjClones = new List<CyPrjMgmtProject>();
                if (archivingData.ArchiveLevel == CyArchiverLevel.BUNDLE)
                {
                    err = source.FixupReferencesForBundling(archivingPaths, ref prjClones);
                    if (err.IsNotOk)
                    {
                        archivingData.Err = new CyErr(string.Format(CyPrjMgmtResource.WkspBundler_FailureFixingupReferences, err.Message));
                        return null;
                    }

                    // add the projects we cloned for bundling to the in-memory map
                    foreach (var cloned in prjClones)
                    {
                        // Clones are keyed by their old source path, because the writers look up
                        // in-memory files by source key. A clone whose VirtualName matches no
                        // target is never added to the map and so is written from disk.
                        foreach (KeyValuePair<string, string> kvp in archivingPaths)
                        {
                            var oldSrcPath = kvp.Key; // some source file path
                            var newDestPath = kvp.Value; // new target path
                            // A clone's VirtualName is compared against the new target path, so
                            // this relies on FixupReferencesForBundling giving clones their target
                            // names.
                            if (CyBasic.StringEqual(newDestPath, cloned.VirtualName))
                            {
                                canonicalNameToInMemoryFile.Add(oldSrcPath, cloned);
                                break;
                            }
                        }
                    }
                }

                if (wizard != null) wizard.DisplayCopyingFiles(archivingPaths.Count);

                List<string> missingFiles;
                string anchorName;

                if (archivingData.CompressArchive)
                {
                    err = CreateZipArchive(archivingData.ArchiveName, archivingData.ArchiveLocation, archivingPaths, canonicalNameToInMemoryFile, false, out missingFiles,
                                       out anchorName);
                    if (err.IsNotOk)
                    {
                        archivingData.Err = new CyErr(string.Format(CyPrjMgmtResource.WkspBundler_FailureCreatingCompressedFile, err.Message));
                        // We don't want to clean houses here in case overwrite was off and the file already existed. This was
                        // now extra overhead and has a risk of destroying anything that was in that area before and hasn't
                        // made it into this build.
                        return null;
                    }
                }
                else
                {
                    // Only the containers are passed here, because they save themselves to their
                    // own names rather than being streamed like zip entries.
                    err = CreateCopyArchive(archivingPaths, canonicalNameToInMemoryFile.Values, out missingFiles);
                    if (err.IsNotOk)
                    {
                        archivingData.Err = new CyErr(string.Format(CyPrjMgmtResource.WkspBundler_FailureCopyingFilesOnDisk, err.Message));
                        return null;
                    }
                    // The workspace is always in archivingPaths, since GetArchivingPaths succeeded
                    // and the workspace was keyed under its own name.
                    anchorName = archivingPaths[srcVirtualName];
                }

                archivingData.MissingFiles = missingFiles;
                return anchorName;
            }
            catch (Exception ex)
            {
                archivingData.Err = new CyErr(ex);
                return null;
            }
            finally
            {
                // Clones and the source are disposed only after writing, because the zip and copy
                // writers serialize or save them. This is why prjClones lives outside the try
                // block.
                if (prjClones != null)
                {
                    foreach (var clone in prjClones)
                    {
                        clone.Dispose();
                    }
                    prjClones.Clear();
                }

                if (source != null)
                {
                    source.Dispose();
                }
            }
        }

        /// <summary>
        /// For bundles, we want to make the anchor
        /// </summary>
        public static string CreateBundleAnchorDir(CyPrjMgmtBaseContainer container, string archiveLocation, string archiveName)
        {
            // Example: location "C:\out" with name "Bndl" gives "C:\out\Bndl". If the directory on
            // disk is "Foo" but the display name is "Bar", the anchor becomes "C:\out\Bndl\Foo".
            string newAnchor = Path.Combine(archiveLocation, archiveName);

            var filenameOnDisk = Path.GetFileName(container.VirtualDirectoryName);
            if (filenameOnDisk != container.DisplayName)
            {
                // project/wksp file name and project/wksp name were out of sync
                // if any of the dependents are added/changed, force them to add that dir as an anchor to make them work out of box 
                newAnchor = Path.Combine(newAnchor, filenameOnDisk);
            }
            return newAnchor;
        }

        /// <summary>
        /// Returns a workspace in both cases. A project is wrapped in a new workspace named after
        /// its owning workspace, so the dependencies of that workspace are still archived. Any
        /// other container type yields the "Unhandled" error.
        /// </summary>
        private static CyRsltOrErr<CyPrjMgmtWrkspc> _getBundlingSourceCopy(CyPrjMgmtBaseContainer source)
        {
            // we create a clone or else we'll change all of the paths to be relative and mess up hard drive paths
            if (source is CyPrjMgmtProject)
            {
                var wksp = GetOwningWksp(source); // we always bundle projects either by themselves or the whole wksp that contains it
                if (wksp == null)
                {
                    return new CyRsltOrErr<CyPrjMgmtWrkspc>(new CyErr("Unhandled"));
                }
                var cloneOfProject = CyPrjMgmtProject.LoadWithoutGlobalHookup(source.VirtualName);
                if (cloneOfProject.IsNotOk)
                {
                    // The failure is reported both to the message manager and through the returned
                    // error.
                    prj.ArchiveFailed(CyApp.CurrentMsgMgr, string.Format(CyPrjMgmtResource.Archiver_UnableToCopySource, cloneOfProject.Error.Message));
                    return new CyRsltOrErr<CyPrjMgmtWrkspc>(new CyErr(string.Format(CyPrjMgmtResource.Archiver_UnableToCopySource, cloneOfProject.Error.Message)));
                }

                // archiving only looks at the deps of workspaces, so we have to create a parent wksp that contains the prj
                var cloneWksp = new CyPrjMgmtWrkspc(wksp.CanonicalName);
                cloneWksp.AddProject(cloneOfProject.Value);
                // This takes the owning workspace from GetOwningWksp, checked above to be
                // non-null.
                cloneWksp.SetDependenciesFromWorkspace(wksp);
                return new CyRsltOrErr<CyPrjMgmtWrkspc>(cloneWksp);
            }

            if (source is CyPrjMgmtWrkspc)
            {
                // In the workspace case, we bundle the whole workspace
                var cloneOfWksp = CyPrjMgmtWrkspc.LoadCopy(source.VirtualName);
                if (cloneOfWksp.IsNotOk)
                {
                    prj.ArchiveFailed(CyApp.CurrentMsgMgr, string.Format(CyPrjMgmtResource.Archiver_UnableToCopySource, cloneOfWksp.Error.Message));
                    return new CyRsltOrErr<CyPrjMgmtWrkspc>(new CyErr(string.Format(CyPrjMgmtResource.Archiver_UnableToCopySource, cloneOfWksp.Error.Message)));
                }
                return cloneOfWksp;
            }

            return new CyRsltOrErr<CyPrjMgmtWrkspc>(new CyErr("Unhandled"));
        }

        #endregion

        #region General Utils

        /// <summary>
        /// Walks Parent links to the root. Returns null if that root is not a CyPrjMgmtWrkspc.
        /// </summary>
        internal static CyPrjMgmtWrkspc GetOwningWksp(CyPrjMgmtBaseContainer source)
        {
            ICyBaseContainer wksp = source;
            while (wksp.Parent != null)
            {
                wksp = wksp.Parent;
            }
            var parentWksp = wksp as CyPrjMgmtWrkspc;
            return parentWksp;
        }

        /// <summary>
        /// Returns a new dictionary and leaves the input unchanged. If two keys become equal once
        /// their slashes are made uniform, the later entry overwrites the earlier one.
        /// </summary>
        public static Dictionary<string, string> MakeSlashesUniform(Dictionary<string, string> archivingPaths)
        {
            var copy = new Dictionary<string, string>();
            foreach (var kvp in archivingPaths)
            {
                copy[CyPathUtil.MakeSlashesUniform(kvp.Key)] = CyPathUtil.MakeSlashesUniform(kvp.Value);
            }
            return copy;
        }
        #endregion

        #region Zip Archive 
        public static string GetUniqueNumberedZipFileName(string location, string basename)
        {
            return GetUniqueNumberedName(location, basename, true);
        }

        public static string GetUniqueNumberedDirectoryName(string location, string basename)
        {
            return GetUniqueNumberedName(location, basename, false);
        }

        /// <summary>
        /// Tries basename01, basename02 and so on, adding ".zip" if asked, and stops at the first
        /// name taken by neither a file nor a directory. Example: "Test" with Test01.zip existing
        /// gives "Test02". "d2" pads to two digits, so from 100 upward the number has three or four
        /// digits.
        /// </summary>
        private static string GetUniqueNumberedName(string location, string basename, bool addZipExtension)
        {
            int count = 0;
            string canonicalName = Path.Combine(location, basename);
            do
            {
                count++;
                string test = canonicalName + count.ToString("d2");
                if (addZipExtension)
                {
                    test += ".zip";
                }

                if (!Directory.Exists(test) && !File.Exists(test)) break;
            } while (count <= 2000);
            if (count > 2000)
            {
                return null;
            }
            // We return a proper file name (w/o path or extension) to avoid case where one file is uppercase "TEST"
            // and the unique one we return is "Test01" which doesn't clash in the dictionary above but will clash
            // later when we try to create a directory on disk becuase case is ignored.
            return basename + count.ToString("d2");
        }

        #region Copy from internal to external

        /// <summary>
        /// Refuses to touch an existing zip unless overwriting is requested. The full zip path is
        /// returned even on failure.
        /// </summary>
        public static CyErr CreateZipArchive(string archiveName, string archiveDestination, Dictionary<string, string> sourceToTargetNames,
            Dictionary<string, CyPrjMgmtBaseContainer> inMemoryFiles, bool overwriteExistingFile, out List<string> missingFiles, out string zipFileCanonicalName)
        {
            zipFileCanonicalName = CalcZipName(archiveName, archiveDestination);
            if (!overwriteExistingFile && File.Exists(zipFileCanonicalName))
            {
                missingFiles = new List<string>();
                return new CyErr(string.Format(CyPrjMgmtResource.WkspBundler_FileAlreadyExists, zipFileCanonicalName));
            }
            return CreateCompressedArchive(zipFileCanonicalName, archiveDestination, sourceToTargetNames, inMemoryFiles, overwriteExistingFile, out missingFiles);
        }

        /// <summary>
        /// Entries whose source is neither a file nor a directory are removed from the caller's
        /// dictionary and reported as missing. Directory entries stay in the dictionary but are
        /// skipped without writing anything.
        /// </summary>
        public static CyErr CreateCompressedArchive(string archiveFileCanonicalName, string archiveDestination, Dictionary<string, string> sourceToTargetNames,
            Dictionary<string, CyPrjMgmtBaseContainer> inMemoryFiles, bool overwriteExistingFile, out List<string> missingFiles)
        {
            missingFiles = RemoveMissingFiles(ref sourceToTargetNames);
            ZipOutputStream zipOutFile = null;
            try
            {
                // ensure the zip file's dir exists on disk
                EnsureDirectoryExists(archiveFileCanonicalName);

                if (overwriteExistingFile)
                {
                    var err = CyFile.Delete(archiveFileCanonicalName);
                    if (err.IsNotOk)
                    {
                        return err;
                    }
                }

                // OpenOrCreate does not truncate, so this relies on the file having been deleted
                // above or not existing.
                zipOutFile = new ZipOutputStream(File.Open(archiveFileCanonicalName, FileMode.OpenOrCreate));
                zipOutFile.SetLevel(5); // 0 - store only to 9 - means best compression
                // With Zip64 off, the archive is held to the classic zip size and count limits.
                zipOutFile.UseZip64 = UseZip64.Off; // needed to interop with some other archivers
                if (!Directory.Exists(archiveDestination))
                {
                    var err = CyDirectory.CreateDirectory(archiveDestination);
                    if (err.IsNotOk)
                    {
                        return err;
                    }
                }

                var pathUtil = new CyPathUtil();

                // write out all of the files to the zip file
                foreach (var kvp in sourceToTargetNames)
                {
                    var key = kvp.Key;
                    var val = kvp.Value;

                    if (!File.Exists(key))
                    {
                        // maybe a directory?
                        if (!Directory.Exists(key))
                        {
                            missingFiles.Add(key);
                        }
                        continue;
                    }

                    // for archives, we don't want the zip file to have the path to its own project directory,
                    // i.e. we want to remove all path info up to and including the zip file's root
                    // e.g. "Archive/bin/top.cydwrEx" ... we don't want the "Archive" dir name
                    var targetName = pathUtil.CreateForZipArchive(val, archiveDestination);

                    // Only files read from disk get a timestamp. In-memory entries keep the
                    // entry's default time.
                    var entry = new ZipEntry(targetName);
                    var isMemoryFile = inMemoryFiles.ContainsKey(key);
                    if (!isMemoryFile)
                    {
                        // have faith that the file is there ... if not, we'll just ignore the failure
                        DateTime timeStamp;
                        var dtErr = CyFile.GetLastWriteTimeLocal(key, out timeStamp);
                        if (dtErr.IsOk)
                        {
                            entry.DateTime = timeStamp;
                        }
                    }
                    zipOutFile.PutNextEntry(entry);

                    if (isMemoryFile)
                    {
                        var persister = inMemoryFiles[key] as ICyPrjMgmtPersister;

                        // some memory files may depend on others being found in the anchor hierarchy during serialization,
                        // for example, some older DWRs may have had paths to the project that owns it, so we need this anchor override
                        if (persister != null)
                        {
                            // The anchor is the target directory of this entry. Any canonical path
                            // under it resolves to that anchor, and anything else resolves to the
                            // persister's own directory.
                            var destAnchor = CyAbsPath.Convert(Path.GetDirectoryName(val));
                            CyAbsPath anchor = destAnchor.Value;
                            persister.GetAnchorForOverride = canName =>
                            {
                                return canName is CyAbsPath && anchor.IsDescendant((CyAbsPath)canName) ? anchor : persister.DirectoryName;
                            };
                        }
                    }
                    byte[] buffer = new byte[4096];

                    // In-memory containers are serialized fresh rather than read from disk, so
                    // fixed-up references reach the zip.
                    using (Stream inputStream = !isMemoryFile ? File.OpenRead(key) : CyXmlSerializer.SerializeToMemoryStream(inMemoryFiles[key].CreateSerializationObject()))
                    {
                        if (inputStream != null)
                        {
                            int sourceBytes;
                            do
                            {
                                // The last pass reads 0 bytes and writes 0 bytes, which has no
                                // effect before the loop ends.
                                sourceBytes = inputStream.Read(buffer, 0, buffer.Length);
                                zipOutFile.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }

                    if (isMemoryFile)
                    {
                        var persister = inMemoryFiles[key] as ICyPrjMgmtPersister;
                        if (persister != null)
                        {
                            // The override is cleared after each entry so the closure does not
                            // outlive this write.
                            persister.GetAnchorForOverride = null;
                        }
                    }
                }
                // Finish writes the central directory. Without it the archive cannot be read.
                zipOutFile.Finish();
                zipOutFile.Close();
            }
            catch (Exception ex)
            {
                return new CyErr(ex);
            }
            finally
            {
                if (zipOutFile != null)
                {
                    zipOutFile.Close();
                }
            }
            return CyErr.Ok;
        }
        #endregion


        /// <summary>
        /// If the zip file does not exist, a new one is created instead. Otherwise the whole
        /// archive is loaded into memory, the files are added there, and the result is written to a
        /// temp file and copied over the original. Unlike CreateCompressedArchive, in-memory files
        /// are not serialized here: every entry is read from disk and directories count as missing.
        /// </summary>
        public static CyErr UpdateExistingZipArchive(string archiveFileCanonicalName, string archiveDestination, Dictionary<string, string> sourceToTargetNames,
            Dictionary<string, CyPrjMgmtBaseContainer> inMemoryFiles, out List<string> missingFiles)
        {
            if (!File.Exists(archiveFileCanonicalName))
            {
                return CreateCompressedArchive(archiveFileCanonicalName, archiveDestination, sourceToTargetNames, inMemoryFiles, false, out missingFiles);
            }

            missingFiles = RemoveMissingFiles(ref sourceToTargetNames);

            try
            {
                // read in the existing zip file and make a copy
                MemoryStream memoryCopy = new MemoryStream();
                FileStream diskZipFile = File.OpenRead(archiveFileCanonicalName);
                // WE WRAP THE DISK ZIP FILE SO WE CAN MODIFY IT
                byte[] data = new byte[4096];
                // The disk file is copied to memory and closed so that no lock remains on it while
                // the file is rewritten.
                try
                {
                    StreamUtils.Copy(diskZipFile, memoryCopy, data);
                }
                finally
                {
                    diskZipFile.Close();
                }

                using (ZipFile zipFile = new ZipFile(memoryCopy))
                {
                    zipFile.UseZip64 = UseZip64.Off; // needed to interop with some other archivers

                    // add the files to the new in-memory version of the zip file
                    var pathUtil = new CyPathUtil();
                    foreach (var kvp in sourceToTargetNames)
                    {
                        var key = kvp.Key;
                        var val = kvp.Value;

                        if (!File.Exists(key))
                        {
                            missingFiles.Add(key);
                            continue;
                        }
                        var targetName = pathUtil.CreateForZipArchive(val, archiveDestination);
                        // now, populate temporary memory stream with the file data so we can use the Custom Static DataSource we made
                        using (FileStream ourFileData = File.OpenRead(key))
                        {
                            var byteData = new MemoryStream();
                            StreamUtils.Copy(ourFileData, byteData, data);
                            ourFileData.Close();
                            // make a memory data source bc we can't pass a stream in - stinks!
                            CustomStaticDataSource ds = new CustomStaticDataSource();
                            ds.SetStream(byteData);

                            // Now we add to the zip in memory
                            zipFile.BeginUpdate();
                            zipFile.Add(ds, targetName);
                            zipFile.CommitUpdate();

                            byteData.Close();
                        }
                    }
                    // Without this, Close would dispose memoryCopy, which is read back just below.
                    zipFile.IsStreamOwner = false; // needed because in-memory temp is needed later after we close

                    // write the disk file back out with the new in memory zip file - this is the only way to get this to work properly
                    zipFile.Close(); // important to finish updating the in-memory zip file bytes
                    memoryCopy.Position = 0;

                    var err = CyErr.Ok;
                    string tmpDir = CyDirectory.CreateTempDirectory(out err);
                    string destination = Path.Combine(tmpDir, Path.GetFileName(archiveFileCanonicalName));

                    // modify the "existing" disk file
                    diskZipFile = File.Create(destination);
                    StreamUtils.Copy(memoryCopy, diskZipFile, new byte[4096]);
                    diskZipFile.Close();

                    memoryCopy.Close();

                    // The result of the temp cleanup is not checked; a failed copy is returned.
                    var copyErr = CyFile.Copy(destination, archiveFileCanonicalName, true);

                    err = CyDirectory.Delete(tmpDir, true);
                    if (copyErr.IsNotOk)
                    {
                        return copyErr;
                    }
                }
            }
            catch (Exception ex)
            {
                return new CyErr(ex);
            }
            return CyErr.Ok;
        }

        public static string CalcZipName(string archiveName, string archiveDestination)
        {
            // Example: "Bndl" in "C:\out" gives "C:\out\Bndl.zip".
            string zipFileName = Path.Combine(archiveDestination, archiveName + ".zip");
            return zipFileName;
        }

        /// <summary>
        /// Extracts every file entry under outputPath and returns their full paths with uniform
        /// slashes. Any failure, including an entry that would land outside outputPath, returns
        /// only the error, even if files were already written.
        /// </summary>
        public static CyRsltOrErr<List<string>> ExtractZipFile(string zipFilePath, string outputPath)
        {
            var files = new List<string>();
            CyErr err = CyErr.Ok;

            // NOTE: The outputPath that comes in must be a valid directory.  We don't test this here for speed on possibly long lists and simplicity (it is the caller's job to ensure it is).
            ZipFile zipFile = null; // always close streams to clear locks
            try
            {
                var zff = File.OpenRead(zipFilePath);
                zipFile = new ZipFile(zff);

                foreach (ZipEntry entry in zipFile)
                {
                    // Using Directory entries is of no use to anybody; just ignore them. They will be added when used
                    if (!entry.IsFile)
                        continue;
                    var canonicalName = entry.Name;
                    // 4K is optimum buffer size
                    var buffer = new byte[4096];
                    var inStream = zipFile.GetInputStream(entry);
                    var fullFilename = Path.Combine(outputPath, canonicalName);
                    // Entry names with ".." or rooted paths can resolve outside outputPath. Such
                    // an entry stops the whole extraction.
                    if (!IsInsideDirectory(outputPath, fullFilename))
                    {
                        throw new InvalidDataException(string.Format("Zip entry '{0}' resolves outside of '{1}'.", canonicalName, outputPath));
                    }
                    string directoryName = Path.GetDirectoryName(fullFilename);
                    if (directoryName.Length > 0)
                    {
                        Directory.CreateDirectory(directoryName);
                    }

                    // Unzip file in buffered chunks
                    using (FileStream outputStream = File.Create(fullFilename))
                    {
                        StreamUtils.Copy(inStream, outputStream, buffer);
                    }

                    // on Windows systems, we will need to modify the slashes on the paths to make subsequent 
                    // calls within this session work correctly. These files will not be saved to disk, just serialized
                    files.Add(CyPathUtil.MakeSlashesUniform(fullFilename));
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }
            finally
            {
                if (zipFile != null)
                {
                    // Making the ZipFile own the stream means Close also closes the file stream
                    // opened above, which releases the file lock.
                    zipFile.IsStreamOwner = true; // keep in here to be safe
                    zipFile.Close();
                }
            }

            if (!err.IsOk) return new CyRsltOrErr<List<string>>(err);
            return new CyRsltOrErr<List<string>>(files);
        }

        private static bool IsInsideDirectory(string baseDir, string path)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // The trailing separator keeps "C:\out" from matching "C:\output\x".
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            string pathFull = Path.GetFullPath(path);
            // The comparison ignores case, to match case-insensitive Windows paths.
            return pathFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }


        #endregion

        #region Copy Archive 

        /// <summary>
        /// Copies each source to its target, overwriting, and stops at the first copy error.
        /// In-memory containers are saved afterwards, so their saved content replaces any plain
        /// copy written to the same target.
        /// </summary>
        public static CyErr CreateCopyArchive(Dictionary<string, string> sourceToTargetNames, IEnumerable<CyPrjMgmtBaseContainer> inMemoryFiles, out List<string> missingFiles)
        {
            missingFiles = RemoveMissingFiles(ref sourceToTargetNames);
            foreach (var kvp in sourceToTargetNames)
            {
                var key = kvp.Key;
                var val = kvp.Value;
                key = CyPathUtil.MakeSlashesUniform(key);
                val = CyPathUtil.MakeSlashesUniform(val);

                // create in anticipation
                EnsureDirectoryExists(val);

                if (!File.Exists(key))
                {
                    // maybe a directory?
                    if (!Directory.Exists(key))
                    {
                        missingFiles.Add(key);
                    }
                    continue;
                }

                var err = CyFile.Copy(key, val, true);
                if (err.IsNotOk)
                {
                    return err;
                }
            }

            // write out files in memory with persister files
            foreach (var file in inMemoryFiles)
            {
                file.Save();
            }

            return CyErr.Ok;
        }

        private static CyErr EnsureDirectoryExists(string canonicalName)
        {
            CyErr err = CyErr.Ok;
            string dir = Path.GetDirectoryName(canonicalName);
            if (!Directory.Exists(dir))
            {
                err = CyDirectory.CreateDirectory(dir);
            }
            return err;
        }

        #endregion


        /// <summary>
        /// Reports and removes entries whose source is neither a file nor a directory. Because the
        /// dictionary is changed in place, the caller sees it shrink. Removal is done in a second
        /// pass, since the dictionary cannot change during enumeration.
        /// </summary>
        public static List<string> RemoveMissingFiles(ref Dictionary<string, string> sourceToTargetNames)
        {
            // find all the missing files in the dictionary; we will have to remove them from the source map and return them to the caller
            var missingFiles = new List<string>();
            foreach (var kvp in sourceToTargetNames)
            {
                var key = kvp.Key;
                if (!File.Exists(key) && !Directory.Exists(key))
                {
                    missingFiles.Add(key);
                }
            }
            // remove the missing files from the user's dictionary
            foreach (var missingFile in missingFiles)
            {
                sourceToTargetNames.Remove(missingFile);
            }
            return missingFiles;
        }
    }
}
