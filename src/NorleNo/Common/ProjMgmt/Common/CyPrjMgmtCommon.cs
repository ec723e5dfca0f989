/*
 * Holds constants shared by project management and helpers that act on project files. The two file
 * helpers, CreateOnDisk and CopyExistingOnDisk, follow the same order: they settle an existing
 * destination through an overwrite prompt, put the file on disk, add it to the container, register
 * it with source control, then open it. If adding to the container fails, each deletes only a file
 * it placed on disk itself. CreateOnDisk also leaves a flag in LastCreateCancelled that callers
 * read right after the call to tell a user cancel from a failure.
 */
using System;
using System.Text;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.Common
{
    public static class CyPrjMgmtCommon
    {
        //********************************************************
        // DESIGN CONSTANTS
        //********************************************************
        public const string DefaultDefineRelease = "NDEBUG";
        public const string DefaultDefineDebug = "DEBUG";

        public const string CodeGenWarpDepsFlag = "-.fdswarpdepfile=";
        public const string CodeGenElabDepsFlag = "-.fdselabdepfile=";
        public const string CodeGenGenFilesFlag = "-.fdsbldfile=";
        public const string CodeGenRefFilesFlag = "-.fdsreffile=";

        public const string CyMetaDataFileWithExt = "cymetadata.c";
        public const string CyBtldrDataFileWithExt = "cybootloader.c";
        public const string CyBtldrIarLinkerScriptWithExt = "cybootloader.icf";
        //Entry in evreren.cydata that indicates if the system reference StaticLibraries exists in the project.
        public const string StaticLibrariesCyFitEntry = "StaticLibraries";
        //Entry in evreren.cydata that indicates if the code component is code sharing export.
        public const string CodeSharingExportCyFitEntry = "CodeSharingExport";
        //Entry in evreren.cydata that indicates if the code component is code sharing import.
        public const string CodeSharingImportCyFitEntry = "CodeSharingImport";

        //********************************************************
        // API CALLBACKS
        //********************************************************
        public const string API_CALLBACKS_FILE = "cyapicallbacks.h";

        /// <summary>
        /// Adds "_1" to the base name when the project's bootloader data reports more than one
        /// application image, so "out/app.hex" becomes "out/app_1.hex". If the bootloadable data
        /// can't be read, the name comes back unchanged.
        /// </summary>
        internal static string UpdateNameForMultiLoadable(CyPrjMgmtProjectPrivoNoExe project, string fileName)
        {
            CyBootloadableBuildData bootloadableData;
            CyErr err = project.GetBootloadableData(out bootloadableData);

            if (err.IsOk)
            {
                CyBootloaderData bootloaderData = bootloadableData.GetBootloaderData(project.VirtualDirectoryName);
                if (bootloaderData.ApplicationImages > 1)
                {
                    string extension = Path.GetExtension(fileName);
                    string rootName = Path.GetFileNameWithoutExtension(fileName);
                    // For a bare name such as "app.hex" the directory is empty, and Combine yields
                    // just "app_1.hex".
                    string directory = Path.GetDirectoryName(fileName);

                    fileName = Path.Combine(directory, rootName + "_1" + extension);
                }
            }
            
            return fileName;
        }

        /// <summary>
        /// The result stays Ok when no schematic file is found, so Ok does not mean a document was
        /// opened.
        /// </summary>
        internal static CyErr OpenTopSchematic(CyPrjMgmtProjectPrivoNoExe proj, WellaTo framework)
        {
            CyErr lastErr = CyErr.Ok;
            DralaZaelector selector = DralaZaelector.EXIST_SELECTOR;
            string fileName = proj.Library.GetFileLocation(proj.TopComponentName, CyComponentRepTypeEnums.SCHEMATIC, selector);
            if (!string.IsNullOrEmpty(fileName))
            {
                framework.DocumentManager.OpenFile(fileName, out lastErr);
            }

            return lastErr;
        }

        internal static CyErr VerifyUniqueBuildOutputFile(CyPrjMgmtProject project, CyPrjMgmtFile newFile)
        {
            // Only buildable files can clash, because non-buildable files return Ok right away.
            if (!newFile.BuildType.IsBuildableFileType)
                return CyErr.Ok;

            // Clashes are found by base name alone, so "main.c" and "main.asm" compete for the
            // same output name.
            string fileBaseName = Path.GetFileNameWithoutExtension(newFile.VirtualName);
            foreach (CyPrjMgmtFile file in project.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, true))
            {
                // Hidden and non-buildable files in any directory of the project are ignored as
                // rivals.
                if (!file.BuildType.IsBuildableFileType || file.Hidden)
                    continue;

                string baseName = Path.GetFileNameWithoutExtension(file.VirtualName);
                if (CyBasic.StringEqual(baseName, fileBaseName))
                {
                    // A generated file only clashes with files in its own virtual directory, while
                    // any other file is checked across the whole project.
                    if (newFile is CyPrjMgmtFileGenerated)
                    {
                        if (newFile.VirtualDirectoryName != file.VirtualDirectoryName)
                            continue;
                    }

                    // The same base name is allowed when the two build types' conditions don't
                    // overlap. The first overlap found ends the search with DuplicateObjFile.
                    if (newFile.BuildType.ConditionsOverlap(file.BuildType))
                    {
                        return new CyErr(CyPrjMgmtResource.DuplicateObjFile, newFile.DisplayName, fileBaseName, project.DisplayName);
                    }
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Set by CreateOnDisk: its null file came from the user's cancel (a wizard closed, an
        /// overwrite declined), which is no failure: the factory gave no document and no error.
        /// </summary>
        internal static bool LastCreateCancelled;

        public static CyPrjMgmtFile CreateOnDisk(string canonicalName, ICyFileContainer container, WellaTo framework, ICyEditorFactory factory = null)
        {
            CyErr lastError = CyErr.Ok;
            // The flag is reset first, so it only reflects this call. It is set true only on the
            // two null returns that carry no error.
            LastCreateCancelled = false;

            // An error from the existence check is handled like an existing file, so the user is
            // still asked before anything is overwritten.
            if (CyFile.Exists(canonicalName, out lastError) || lastError.IsNotOk)
            {
                CyStsMsgDisp.CyDialogResult dr = prj.FileAlreadyExistsOverwrite(CyApp.CurrentMsgMgr, Path.GetFileName(canonicalName), canonicalName);
                if (dr == CyStsMsgDisp.CyDialogResult.OK)
                {
                    // overwrite mode.
                    ICyDocument document;
                    // In overwrite mode an open document for the path is closed first, and the
                    // entry is removed from the container before the file is deleted. This way the
                    // new file can be added without a duplicate.
                    if (framework.DocumentManager.TryGetDocument(canonicalName, out document))
                    {
                        framework.DocumentManager.Close(document);
                    }
                    container.RemoveFile(canonicalName);
                    CyFile.Delete(canonicalName);
                }
                else
                {
                    LastCreateCancelled = true;
                    return null;
                }
            }

            // Create the file.
            if (factory == null)
            {
                factory = framework.DocumentManager.GetEditorFactoryFromExtenstion(Path.GetFileName(canonicalName));
            }

            ICyDocument srDocument = framework.DocumentManager.NewFile(Path.GetFileName(canonicalName), canonicalName, out lastError, factory);
            if (srDocument == null)
            {
                // A null document with an Ok error means the factory was cancelled. A null
                // document with an error is a real failure and leaves the flag false.
                LastCreateCancelled = lastError.IsOk;
                return null;
            }

            // The document is saved before it is added, so the file exists on disk when the
            // container takes it.
            srDocument.Save();
            // Add to the project
            CyAbsPath absPath = CyAbsPath.Convert(canonicalName).Value;
            CyBuildType buildTypes = CyBuildType.GetDefaultBuildTypeForFileExtention(Path.GetExtension(canonicalName));
            CyPrjMgmtFile file = new CyPrjMgmtFile(absPath, buildTypes, false);
            lastError = container.AddFile(file);
            // On a failed add, the new document is closed and its file deleted, so nothing
            // half-created is left. The flag stays false.
            if (lastError.IsNotOk)
            {
                framework.DocumentManager.Close(srDocument);
                CyFile.Delete(canonicalName);
                return null;
            }
            CyPrjMgr.AddItemToSCC(file.Project.VirtualName, file.VirtualName, true);
            srDocument.ShowDoc(true);

            return file;
        }

        public static CyPrjMgmtFile CopyExistingOnDisk(string dstCanonicalName, string srcCanonicalName,  ICyFileContainer container, WellaTo framework)
        {
            CyErr lastError = CyErr.Ok;
            bool created = false;
            // When source and destination are the same path, nothing is copied and the existing
            // file is only added to the project.
            if (!CyBasic.StringEqual(srcCanonicalName, dstCanonicalName))
            {
                if (CyFile.Exists(dstCanonicalName, out lastError) || lastError.IsNotOk)
                {
                    CyStsMsgDisp.CyDialogResult dr = prj.FileAlreadyExistsOverwrite(CyApp.CurrentMsgMgr, Path.GetFileName(dstCanonicalName), dstCanonicalName);
                    if (dr == CyStsMsgDisp.CyDialogResult.OK)
                    {
                        // overwrite mode.
                        ICyDocument document;
                        if (framework.DocumentManager.TryGetDocument(dstCanonicalName, out document))
                        {
                            framework.DocumentManager.Close(document);
                        }
                        container.RemoveFile(dstCanonicalName);
                        CyFile.Delete(dstCanonicalName);
                    }
                    else
                    {
                        // A declined overwrite returns null with no message and leaves
                        // LastCreateCancelled untouched.
                        return null;
                    }
                }
                lastError = CyFile.Copy(srcCanonicalName, dstCanonicalName);
                if (lastError.IsNotOk)
                {
                    prj.CopyFailed(CyApp.CurrentMsgMgr, srcCanonicalName, lastError.Message);
                    return null;
                }
                // The created flag records that this call made the file, so the rollback below
                // never deletes a source file that was only being added in place.
                created = true;
            }

            // Add to the project
            CyBuildType buildType = CyBuildType.GetDefaultBuildTypeForFileExtention(Path.GetExtension(dstCanonicalName));
            CyAbsPath absPath = CyAbsPath.Convert(dstCanonicalName).Value;
            CyPrjMgmtFile file = new CyPrjMgmtFile(absPath, buildType, false);
            lastError = container.AddFile(file);
            if (lastError.IsNotOk)
            {
                if (created)
                {
                    CyFile.Delete(dstCanonicalName);
                    created = false;
                }
                return null;
            }
            CyPrjMgr.AddItemToSCC(file.Project.VirtualName, file.VirtualName, true);
            // An open failure is only reported. The file stays in the project and is still
            // returned.
            framework.DocumentManager.OpenFile(dstCanonicalName, out lastError);
            if (lastError.IsNotOk)
            {
                fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, dstCanonicalName, lastError.Message);
            }

            return file;
        }
    }
}
