using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    /// <summary>
    /// Answers what a firmware build platform must supply: its identity, supported processors,
    /// output locations and the tool command lines used to compile, archive and link a project.
    /// </summary>
    public interface ICyPlatformQuery
    {
        // properties of a platform

        Guid Guid { get; }
        /// <summary>
        /// Name of this particular platform; LocalizedName is the form meant for display.
        /// </summary>
        String SpecificName { get; }
        String LocalizedName { get; }
        String GenericName { get; }
        /// <summary>
        /// Tells a generic platform apart from a specific one; GenericName and SpecificName each
        /// give the name for one of these two cases.
        /// </summary>
        bool IsGeneric { get; }
        /// <summary>
        /// Processor types this platform can build for; SupportsProcessorType answers the same
        /// question for one processor type.
        /// </summary>
        IEnumerable<CyDcProcessorType> SupportedProcessorTypes { get; }
        /// <summary>
        /// Extension given to the object files produced by compiling; GetOutputFile gives the
        /// object file for each source file.
        /// </summary>
        String ObjectFileExt { get; }
        /// <summary>
        /// Tells whether the platform's output images use big-endian byte order.
        /// </summary>
        bool IsBigEndianOutput { get; }
        String EntryVectorName { get; }
        String DebugFileExtension { get; }
        /// <summary>
        /// Base address of flash memory on the target, as an unsigned 32-bit value.
        /// </summary>
        uint BaseFlashAddress { get; }
        

        /// <summary>
        /// Gets the expanded output directory using platform specific and chip specific information where available
        /// </summary>
        String GetExpandedOutputDir(CyPrjMgmtProject proj, CyBuildContext context);

        /// <summary>
        /// Uses the central output directory as the base directory to append true output directory to.
        /// This is needed in situations where the central directory is set in the property pages and not
        /// in the solution or project properties or may change (to built from the command line) and does
        /// not want to rely on the project/solution properties.
        /// </summary>
        /// <param name="rootDir">The central output directory</param>
        String GetExpandedOutputDir(CyPrjMgmtProject proj, CyBuildContext context, string rootDir);

        /// <summary>
        /// Gets the Hex target file (usually 'proj.hex')
        /// </summary>
        String GetHexTargetFile(CyPrjMgmtProject proj, CyBuildContext context);
        
        /// <summary>
        /// Gets the command line to generate the lib
        /// </summary>
        String GetLibGenCmdLine(CyPrjMgmtProject proj, CyBuildContext context, IEnumerable<CyPrjMgmtFile> files);
        
        /// <summary>
        /// Gets the output library file to produce (library_context.lib)
        /// </summary>
        String GetLibraryTargetFile(CyPrjMgmtProject proj, CyBuildContext context);
        
        /// <summary>
        /// Gets the output file of the given source file
        /// </summary>
        String GetOutputFile(CyPrjMgmtFile file, CyBuildContext context);
        
        /// <summary>
        /// Gets the linking command line
        /// </summary>
        String GetLinkCmdLine(CyPrjMgmtProject proj, CyBuildContext context);
        
        /// <summary>
        /// Gets the full output path + name of debug file
        /// </summary>
        String GetDebugTargetFile(CyPrjMgmtProject proj, CyBuildContext context);

        /// <summary>
        /// Gets a list of build contexts
        /// </summary>
        IEnumerable<CyBuildContext> GetBuildContexts();
        
        /// <summary>
        /// Gets a list of build types required for the platform to construct its build contexts
        /// </summary>
        IEnumerable<CyBuildType> BuildTypes { get; }
        
        /// <summary>
        /// Gets the build type that corresponds to the assembler.
        /// </summary>
        CyBuildType AssemblerBuildType { get; }

        /// <summary>
        /// Gets the usage statistics information.
        /// </summary>
        CyBuildStatus GetUsageData(CyPrjMgmtProject proj, CyBuildContext context);

        /// <summary>
        /// Gets an enumeration of key value pairs for macros and their values. 
        /// </summary>
        IEnumerable<KeyValuePair<String, String>> GetMacros(CyPrjMgmtProject proj, CyBuildContext context);

        /// <summary>
        /// Builds and outputs configuration based files.
        /// </summary>
        IEnumerable<String> BuildOutputConfigBasedFiles(CyPrjMgmtProject proj, CyBuildContext context);

        /// <summary>
        /// Checks if project is valid.
        /// </summary>
        CyErr CheckProjectValidity(CyPrjMgmtProject proj);

        /// <summary>
        /// Gets the file extension used by the library archiver.
        /// </summary>
        String LibraryExtension { get; }

        /// <summary>
        /// Returns the command line that compiles a single source file for the given build context;
        /// its output lands where GetOutputFile reports for the same file and context.
        /// </summary>
        String GetCompileCmdLine(CyPrjMgmtFile file, CyBuildContext context);

        /// <summary>
        /// Gets the cmd line options for the specified property type.
        /// </summary>
        IEnumerable<String> GetOptionArgs(CyPrjMgmtProject proj, CyBuildContext context, CyPropertyPagesEnum type);

        /// <summary>
        /// Gets the platform specific settings which includes that settings of the tool chain 
        /// for a specified build type.
        /// </summary>
        CyToolChainSettings GetSettings(CyBuildContext context);

        /// <summary>
        /// Gets the include paths for the header files used by the compiler.
        /// </summary>
        List<String> GetIncludePath(CyBuildContext context);

        /// <summary>
        /// Checks if the platform supports the specified processor type.
        /// </summary>
        bool SupportsProcessorType(CyDcProcessorType processorType);
    }
}
