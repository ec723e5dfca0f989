/*
 * Declares the contract for a build tool chain: it merges the compile, linker, library-generation
 * and clean interfaces, then adds read-only identity and file-naming properties and per-project
 * build hooks. Callers can check which processor types it supports, build settings for a processor
 * and configuration, and resolve tool executables and bin directories. From a project and build
 * context they can also get macros, the output directory and target file paths.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    public interface ICyToolChain : ICyCompile, ICyLinker, ICyLibGen, ICyClean
    {
        #region fields
        Guid Guid
        {
            get;
        }

        String Name //"gcc"
        {
            get;
        }

        String OutputFolderName
        {
            get;
        }

        String GenericName //used for placeholders e.g. <generic tool chain>
        {
            get;
        }

        String Description //string that the user can see
        {
            get;
        }

        Boolean IsGeneric
        {
            get;
        }

        //maps the properties in this ICyToolChain to actual filesystem values for a given processor
        CyToolChainSettings CreateSettings(CyDcProcessor processor, String configuration);

        Boolean SupportsProcessorType(CyDcProcessorType processor);
        Boolean SupportsProcessorTypes(IEnumerable<CyDcProcessorType> processorTypes);
        IEnumerable<CyDcProcessorType> SupportedProcessorTypes
        {
            get;
        }

        Boolean IsBigEndianOutput
        {
            get;
        }

        //base address of flash memory
        UInt32 BaseFlashAddress
        {
            get;
        }

        String DebugFileExtension
        {
            get;
        }

        String ObjectFileExt
        {
            get;
        }
      
        String LibraryExtension
        {
            get;
        }

        String EntryVectorName
        {
            get;
        }

        String DefaultBinLocation
        {
            get;
        }

        Boolean IsUserVisible
        {
            get;
        }
        #endregion

        #region methods
        String GetToolExeName(CyToolChainTool tool);

        /// <summary>
        /// Returns a list, so one tool can have more than one bin directory, while GetToolExeName
        /// gives a single name.
        /// </summary>
        IList<String> GetToolBinDirs(CyToolChainTool tool);

        //translates a key from the tool-chain settings dictionary to a file system directory
        String GetBinDirFromSettings(String settingsKey, Boolean fallbackOnDefaults);

        /// <summary>
        /// Each hook takes an executable-type project and its build context and reports a
        /// CyBuildStatus.
        /// </summary>
        CyBuildStatus PreBuild(CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context);
        CyBuildStatus PostBuild(CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext context);

        IEnumerable<String> GetBuildOutputConfigBasedFiles(CyPrjMgmtProject proj, CyBuildContext context);
        /// <summary>
        /// Builds a name-to-value macro map from the project, context and root directory;
        /// GetExpandedOutputDir takes the same three inputs.
        /// </summary>
        IDictionary<String, String> GetMacros(CyPrjMgmtProject proj, CyBuildContext context, String rootDir);
        String GetExpandedOutputDir(CyPrjMgmtProject proj, CyBuildContext context, String rootDir);

        CyErr VerifyCompatableWithProject(CyPrjMgmtProject proj);

        //used at link
        List<String> GetLinkerLibs(CyPrjMgmtProjectExe proj, CyBuildContext context);

        /// <summary>
        /// Returns file/string pairs and also hands back, through the out map, extra files to add
        /// to the link step.
        /// </summary>
        List<CyPair<CyPrjMgmtFile, String>> GetLibraryFiles(CyPrjMgmtProject proj, CyBuildContext context, String suffix, List<CyPrjMgmtFile> filesCompiled, out Dictionary<CyPrjMgmtFile, String> addFilesToLink);
        
        String GetLibraryTargetFile(CyPrjMgmtProject proj, String suffix, CyBuildContext context);
        String GetHexTargetFile(CyPrjMgmtProject proj, CyBuildContext context);
        String GetDebugTargetFile(CyPrjMgmtProject proj, CyBuildContext context);

        /// <summary>
        /// Answers with a Boolean, while VerifyCompatableWithProject reports through a CyErr.
        /// </summary>
        Boolean ValidatePreBuild(CyPrjMgmtProject prj, CyBuildContext context);

        String GetMakeDepGenArgs(String outDir);
        #endregion
    }
}
