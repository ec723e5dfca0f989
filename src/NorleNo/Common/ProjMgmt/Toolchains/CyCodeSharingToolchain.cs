/*
 * Produces and checks the linker files that let a bootloadable executable share code with its
 * bootloader. On the export side, symbol-name and rename lists are written from the project's
 * exported archives, keeping only entries whose build type fits the current build context. On the
 * import side, the bootloader's include linker file is copied into the project's architecture
 * directory, or an empty placeholder is created when nothing is imported. Linker file paths are
 * resolved next to the bootloader ELF file. Derived toolchains opt in by overriding
 * CodeShareLinkerArgumentFile and CodeShareLinkerIncludeFile, which default to null and so turn
 * the import work and checks off.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    public abstract class CyCodeSharingToolchain : CyToolchainBase, ICyCodeSharingToolchain
    {
        #region Constructors

        #region CyCodeSharingToolchain Constructors
        protected CyCodeSharingToolchain(
              string name,
              string outputName,
              string genericName,
              string desc,
              Guid guid,
              bool isGeneric)
          : base(name, outputName, genericName, desc, guid, isGeneric) { }
        #endregion

        #endregion

        #region Public Methods

        #region ICyCodeSharingToolchain Members

        /// <summary>
        /// Name of the file, inside the directory passed to GenerateCodeSharingExportLinkerFiles,
        /// that lists one exported symbol per line.
        /// </summary>
        public const string LOADER_SYMLIST_NAME = "exported_symbols.txt";
        /// <summary>
        /// Name of the file, in the same directory, that holds one "old new" symbol pair per line.
        /// </summary>
        public const string LOADER_RENAMESYM_NAME = "renamed_symbols.txt";
        public const string SHARING_LINKER_SCRIPT_BASE_NAME = "cycodeshare";

        /// <summary>
        /// Does nothing unless proj is a CyPrjMgmtProjectPrivoNoExe and the toolchain names an
        /// include linker file. Errors are reported through the message manager rather than thrown.
        /// </summary>
        public virtual void GenerateCodeSharingImportLinkerFiles(CyPrjMgmtProject proj, CyBuildContext context, CyAbsPath dir)
        {
            CyPrjMgmtProjectPrivoNoExe exePrj = proj as CyPrjMgmtProjectPrivoNoExe;
            if(exePrj != null &&
               !String.IsNullOrEmpty(CodeShareLinkerIncludeFile))
            {
                // The include file always lands under the project's generated architecture
                // directory, whether it is copied or created empty.
                CySysPath linkerFileDest = exePrj.GenArchitectureDir.Append(CodeShareLinkerIncludeFile).Value;

                if (exePrj.IsImportingCode())
                {
                    CyRsltOrErr<CyAbsPath> importedLinkerFileResult = GetCodeShareLinkerIncludeFilePath(exePrj);
                    // A path-resolution failure is reported as the copy error; otherwise the
                    // result of CyFile.Copy, called with overwrite set to true, is used.
                    CyErr copyError = importedLinkerFileResult.IsNotOk ?
                        importedLinkerFileResult.Error :
                        CyFile.Copy(importedLinkerFileResult.ToString(), linkerFileDest.ToString(), true);
                    if (copyError.IsNotOk)
                    {
                        CyStsMsgMgr mgr = CyApp.Current.MessageManager;
                        bse.UnableToCopyFile(mgr, linkerFileDest.ToString(), importedLinkerFileResult.ToString(), copyError.ToString());
                    }
                }
                else
                {
                    try
                    {
                        // An existing file is left untouched. Otherwise a StreamWriter opened with
                        // append false creates a zero-length file, which is enough for the include
                        // to resolve.
                        if(!File.Exists(linkerFileDest.ToString()))
                        {
                            // Just need to generate a empty file to satisfy include requirements
                            using (StreamWriter writer = new StreamWriter(linkerFileDest.ToString(), false))
                            {

                            }
                        }
                    }
                    catch(Exception e)
                    {
                        // A failure to create the placeholder is reported and swallowed, so the
                        // build continues.
                        CyStsMsgMgr manager = CyApp.Current.MessageManager;
                        bse.UnableToOpenFileForWrite(manager, linkerFileDest.ToString(), e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Both output files are truncated and rewritten on each call. Nothing is written when proj
        /// is not a CyPrjMgmtProjectPrivoNoExe or when it has no exported archive list.
        /// </summary>
        public virtual void GenerateCodeSharingExportLinkerFiles(CyPrjMgmtProject proj, CyBuildContext context, CyAbsPath dir)
        {
            CyAbsPath symListPath = dir.Append(LOADER_SYMLIST_NAME).Value;
            CyAbsPath renameSymPath = dir.Append(LOADER_RENAMESYM_NAME).Value;

            CyPrjMgmtProjectPrivoNoExe exePrj = proj as CyPrjMgmtProjectPrivoNoExe;
            if(exePrj != null)
            {
                List<CyCodeSharingArchive> codeShareArchives = exePrj.GetExportedCodeShareArchives();
                if(codeShareArchives != null)
                {
                    // Write out a symbol lists
                    string currentPath = symListPath.ToString();
                    // currentPath tracks the file being written so the catch block reports the
                    // right one. An exception while writing the symbol list also skips the rename
                    // file.
                    try
                    {
                        using (StreamWriter writer = new StreamWriter(currentPath, false))
                        {
                            foreach (CyCodeSharingArchive codeShareData in codeShareArchives)
                            {
                                foreach (KeyValuePair<CyBuildType,ISet<string>> kvp in codeShareData.Symbols)
                                {
                                    CyBuildType libBuildType = kvp.Key;
                                    // Only symbol sets whose build type StaticLibBuildTypeMatches
                                    // accepts for this context are written; the others are
                                    // skipped.
                                    if(CyPrjMgmtProjectPrivoNoExe.StaticLibBuildTypeMatches(libBuildType, context))
                                    {
                                        ISet<string> syms = kvp.Value;
                                        foreach (string sym in syms)
                                        {
                                            // Each symbol is written under the name returned by
                                            // GetLinkingName for its build type, not necessarily
                                            // as it is stored.
                                            writer.WriteLine(codeShareData.GetLinkingName(libBuildType, sym));
                                        }
                                    }
                                }
                            }
                        }

                        // Write out rename syms symbols
                        currentPath = renameSymPath.ToString();
                        using (StreamWriter writer = new StreamWriter(currentPath, false))
                        {
                            foreach (CyCodeSharingArchive codeShareData in codeShareArchives)
                            {
                                foreach (KeyValuePair<CyBuildType, IDictionary<string, string>> kvp in codeShareData.RenamedSymbols)
                                {
                                    CyBuildType archiveType = kvp.Key;
                                    // Uses the same build-type filter as the symbol list, so both
                                    // files describe the same build variant.
                                    if(CyPrjMgmtProjectPrivoNoExe.StaticLibBuildTypeMatches(archiveType, context))
                                    {
                                        IDictionary<string, string> renamedSymbols = kvp.Value;
                                        foreach (KeyValuePair<string, string> renameSymKvp in renamedSymbols)
                                        {
                                            // Each line is the original name, one space, then the
                                            // new name, for example "foo bar".
                                            writer.WriteLine("{0} {1}", renameSymKvp.Key, renameSymKvp.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        CyStsMsgMgr manager = CyApp.Current.MessageManager;
                        bse.UnableToOpenFileForWrite(manager, currentPath, e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// By default no extra libraries are linked for code sharing; toolchains that need some
        /// override this.
        /// </summary>
        public virtual IEnumerable<string> GetCodeSharingLinkLibs(CyPrjMgmtProject proj, CyBuildContext context)
        {
            yield break;
        }

        /// <summary>
        /// Null or empty means the toolchain uses no shared linker argument file.
        /// </summary>
        public virtual string CodeShareLinkerArgumentFile
        {
            get { return null; }
        }

        /// <summary>
        /// Null or empty means no include file is generated or copied, and none is checked for on
        /// import.
        /// </summary>
        public virtual string CodeShareLinkerIncludeFile
        {
            get { return null; }
        }

        /// <summary>
        /// Yields zero, one or two names: the argument file first, then the include file, skipping
        /// any that are null or empty.
        /// </summary>
        public virtual IEnumerable<string> CodeShareLinkerFiles
        {
            get
            {
                if(!String.IsNullOrEmpty(CodeShareLinkerArgumentFile))
                {
                    yield return CodeShareLinkerArgumentFile;
                }
                if(!String.IsNullOrEmpty(CodeShareLinkerIncludeFile))
                {
                    yield return CodeShareLinkerIncludeFile;
                }
            }
        }

        #endregion

        #endregion

        #region Protected Methods
        /// <summary>
        /// Reports and returns false on the first problem found. The base class checks run only
        /// when every code-sharing check has passed.
        /// </summary>
        protected override bool ValidateSettings(CyPrjMgmtProjectPrivoNoExe exePrj, CyToolChainSettings settings)
        {
            // GCC and others requrie that we don't use and LTO to export any code.
            if (exePrj.IsExportingCode())
            {
                string ltoSetting = settings.LinkSettings.GetValue("Link Time Optimization");
                // Exporting is refused when the setting's string equals
                // CyPrjMgmtResource.BooleanValueTrue exactly; any other value passes.
                if (ltoSetting == CyPrjMgmtResource.BooleanValueTrue)
                {
                    prj.UnsafeCodeSharingToolchainSetting(CyApp.Current.MessageManager, CyApp.Current.ExecutableName, "Link Time Optimization", ltoSetting);
                    return false;
                }
            }
            if(exePrj.IsImportingCode())
            {
                if(!String.IsNullOrEmpty(CodeShareLinkerArgumentFile))
                {
                    CyRsltOrErr<CyAbsPath> argFileResult = GetCodeShareLinkerArgumentFilePath(exePrj);
                    // Only a path that resolves but has no file fails here. If the path cannot be
                    // resolved, this check passes.
                    if (argFileResult.IsOk && !argFileResult.Value.FileExists)
                    {
                        prj.CodeSharingToolchainMismatch(CyApp.Current.MessageManager, CodeShareLinkerArgumentFile);
                        return false;
                    }
                }
                if(!String.IsNullOrEmpty(CodeShareLinkerIncludeFile))
                {
                    CyRsltOrErr<CyAbsPath> includeFileResult = GetCodeShareLinkerIncludeFilePath(exePrj);
                    if(includeFileResult.IsOk)
                    {
                        if(!includeFileResult.Value.FileExists)
                        {
                            prj.CodeSharingToolchainMismatch(CyApp.Current.MessageManager, CodeShareLinkerIncludeFile);
                            return false;
                        }
                    }
                    else
                    {
                        // Unlike the argument file, an unresolvable include path is a failure,
                        // reported to the app plugin's notice set with an empty location list.
                        CyPrjMgr appPlugin = CyPrjMgr.GetAppPlugin();
                        prj.FailedToConstructPath(appPlugin.NoticeSet, exePrj.ProjectID, this,
                                          new List<CyDocLoc>(), includeFileResult.Error.Message);
                        return false;
                    }
                }
            }

            return base.ValidateSettings(exePrj, settings);
        }

        protected CyRsltOrErr<CyAbsPath> GetCodeShareLinkerArgumentFilePath(CyPrjMgmtProjectPrivoNoExe exePrj)
        {
            return GetCodeShareLinkerFilePath(exePrj, CodeShareLinkerArgumentFile);
        }

        protected CyRsltOrErr<CyAbsPath> GetCodeShareLinkerIncludeFilePath(CyPrjMgmtProjectPrivoNoExe exePrj)
        {
            return GetCodeShareLinkerFilePath(exePrj, CodeShareLinkerIncludeFile);
        }

        /// <summary>
        /// Builds the path from the bootloadable data, the bootloader ELF directory and fileName.
        /// For example, VirtualDirectoryName "app" and ELF path "../boot/out/boot.elf" give the
        /// directory "app/../boot/out", which is then combined with fileName and made full. Because
        /// Path.Combine returns its second argument when that argument is rooted, an absolute ELF
        /// path ignores the project directory.
        /// </summary>
        protected CyRsltOrErr<CyAbsPath> GetCodeShareLinkerFilePath(CyPrjMgmtProjectPrivoNoExe exePrj, string fileName)
        {
            CyBootloadableBuildData bootloadableData;
            CyErr err = exePrj.GetBootloadableData(out bootloadableData);
            if (err.IsOk)
            {
                string bootloaderDir;
                err = CyBasicPath.GetDirectoryName(Path.Combine(exePrj.VirtualDirectoryName, bootloadableData.BootloaderElfFilePath), out bootloaderDir);
                if (err.IsOk)
                {
                    string bootloaderLinkerFile;
                    err = CyBasicPath.GetFullPath(Path.Combine(bootloaderDir, fileName), out bootloaderLinkerFile);
                    if (err.IsOk)
                    {
                        try
                        {
                            return CyAbsPath.Convert(bootloaderLinkerFile);
                        }
                        catch (System.Exception e)
                        {
                            // A conversion exception becomes an error result, so callers never see
                            // it thrown.
                            return new CyRsltOrErr<CyAbsPath>(new CyErr(e.Message.ToString()));
                        }
                    }
                }
            }
            // Returns the first failing step's error; every path that reaches here has err set and
            // not ok.
            return new CyRsltOrErr<CyAbsPath>(err);
        }
        #endregion
    }
}
