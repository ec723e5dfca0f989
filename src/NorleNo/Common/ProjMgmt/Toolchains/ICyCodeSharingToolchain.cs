/*
 * Extends a full toolchain covering compile, link, library generation and clean with code sharing.
 * The Generate methods write import and export linker files into a given directory for a project
 * and build context. GetCodeSharingLinkLibs lists extra link libraries, and the properties name
 * the linker argument file, the include file and the linker files used.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    //! interface which provides the additional toolchain-specific functionality
    //! needed to support the code sharing feature.
    public interface ICyCodeSharingToolchain : ICyToolChain, ICyCompile, ICyLinker, ICyLibGen, ICyClean
    {
        void GenerateCodeSharingImportLinkerFiles(CyPrjMgmtProject proj, CyBuildContext context, CyAbsPath dir);

        void GenerateCodeSharingExportLinkerFiles(CyPrjMgmtProject proj, CyBuildContext context, CyAbsPath dir);

        IEnumerable<string> GetCodeSharingLinkLibs(CyPrjMgmtProject proj, CyBuildContext context);

        string CodeShareLinkerArgumentFile { get; }
        string CodeShareLinkerIncludeFile { get; }
        IEnumerable<string> CodeShareLinkerFiles { get; }
    }
}
