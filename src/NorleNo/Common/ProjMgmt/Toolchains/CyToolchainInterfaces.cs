using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    //! NOTE: the return type is in part of an interface so we get
    //! to pick when we have to do it.
    //! Currently we chose when the child has input/output arguments
    //! they be passed in as their own interface
    //!
    //! The Outputs are those that are per group as opposed to prj.
    //! This is because we can then pass N files along to the 
    //! function and return output of what would have had to
    //! become N toolchain invocations.
    //! CyBuildStatus return is to let caller (only we know) know
    //! weather we have failed or succeeded in this special case.


    public interface ICyClean
    {
        //! Marks build if it does actually a build
        CyBuildStatus Clean(CyPrjMgmtProject proj, CyBuildContext context);
    }

    /// <summary>
    /// Compiles a group of files at once, so one call replaces one toolchain run per file.
    /// </summary>
    public interface ICyCompile
    {
        string GetCompileCmdLine(CyPrjMgmtFile file, CyBuildContext context);

        /// <summary>
        /// deps returns the file dependencies found while compiling.
        /// </summary>
        CyBuildStatus Compile(CyPrjMgmtProject proj, CyBuildContext context, ICyEnumerable<CyPrjMgmtFile> filesToCompile, out CyFileDeps deps);

        /**
         * Given a cyscm file (@see CyPrjMgmtFile) for display in the
         * Output Window, returns the expected output file.
         * The result string is not normalized by the caller, hence it
         * is the responsibility of the caller to normalize this path
         * (e.g. remove "../" and "./" relative path elements, etc).
         * @param file the file to compile
         * @param context: the current build context
         * @return the absolute path of the expected output file assuming
         * the file gets compiled, null if unknown.
         * @see CyPrjMgmtFile
         */
        string GetOutputFile(CyPrjMgmtFile file, CyBuildContext context);
    }

    /// <summary>
    /// Builds a library from a group of files.
    /// </summary>
    public interface ICyLibGen
    {
        CyBuildStatus GenerateLibrary(CyPrjMgmtProject proj, CyBuildContext context,
            IEnumerable<CyPrjMgmtFile> filesToCompile, out CyFileDeps deps);

        string GetLibGenCmdLine(CyPrjMgmtProject proj, CyBuildContext context, IEnumerable<CyPrjMgmtFile> files);
    }

    /// <summary>
    /// Links an executable project.
    /// </summary>
    public interface ICyLinker
    {
        CyBuildStatus Link(CyPrjMgmtProjectExe proj, CyBuildContext context, out CyFileDeps deps);

        string GetLinkCmdLine(CyPrjMgmtProject proj, CyBuildContext context);
    }

    /// <summary>
    /// Reads nonvolatile configuration values for a device; each method returns an error when the
    /// value cannot be read.
    /// </summary>
    public interface ICyP3NVLQuery
    {
        CyErr GetXresmen(out bool xresmen);
        CyErr GetDps(out int dps);
        CyErr GetCfgSpeed(out bool cfgSpeed);
        CyErr GetWoNvl(out uint woNvl);
        CyErr GetCustNvl(out byte[] custNvl);
    }

    /// <summary>
    /// Abstract the access to common debug settings across toolchains
    /// </summary>
    public interface IZalroVioConfigurationQuery
    {
        /// <summary>
        /// settingName returns the setting the value came from.
        /// </summary>
        CyErr GetDebugEnabled(out bool enabled, out string settingName);
        CyErr GetTraceEnabled(out bool enabled);
        CyErr GetSWVEnabled(out bool enabled);
        CyErr GetIsDesignLocked(out bool locked);
    }

    /// <summary>
    /// List Generation is a particular type of post-process phase, in which we invoke a 
    /// utilty, and dependent on whether or not the list generation is enabled, we check for this attribute 
    /// before performing the action or not as the case may be.
    /// </summary>
    public interface ICyListingFileGenerator
    {
        bool IsListFileGenerationEnabled { get; }
    }

    /// <summary>
    /// Boot settings read by the build.
    /// </summary>
    public interface ICyBootConfigurationQuery
    {
        bool CompressionEnabled { get; }
        bool DmaEnabled { get; }
        bool EccSupported { get; }
        /// <summary>
        /// EccEnabled is only meaningful when EccSupported is true.
        /// </summary>
        bool EccEnabled { get; }
        bool StoreConfigInEcc { get; }
        bool UseEeprom { get; }
    }

    /// <summary>
    /// Heap and stack sizes are meaningful only when their Supported flag is true; ushort caps them
    /// at 65535.
    /// </summary>
    public interface ICySRAMConfigurationQuery
    {
        bool HeapSizeSupported { get; }
        ushort HeapSize { get; }
        bool StackSizeSupported { get; }
        ushort StackSize { get; }
    }
}
