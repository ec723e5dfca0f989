/*
 * Contracts for the toolchain build steps: clean, code generation, compile, library generation and
 * link. Each step returns a CyBuildStatus for a project and build context. Every step except Clean
 * also reports file dependencies through out parameters. Four of the five pair the run method with
 * a call returning a string, such as a command line or output file. CyGetCompileOptions turns a
 * property description and bag into option strings.
 */
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Base;
using NorleNo.Common.Base.CyDsgInfo;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    public delegate IEnumerable<string> CyGetCompileOptions(CyToolChainPropDesc desc, CyPropBag bag);

    public interface ICyClean
    {
        CyBuildStatus Clean(CyPrjMgmtProject proj, CyBuildContext context);
    }

    public interface ICyCodeGen
    {
        /// <summary>
        /// Besides the status, code generation hands back three outputs through updates, warpDeps
        /// and elabDeps.
        /// </summary>
        CyBuildStatus GenerateCode(CyPrjMgmtProject proj, CyBuildContext context, bool force, string codeGenDir, string depAnchor, 
            ICyDcDevice device, ICyBuildProgressMonitor monitor,
           out CyPathDictionary<CyBuildTypeParentPair> updates, out CyFileDeps warpDeps, out IEnumerable<string> elabDeps);

        string GetGenCodeCmdLine(CyPrjMgmtProjectPrivoNoExe proj, CyBuildContext buildContext);
    }

    public interface ICyCompile
    {
        CyBuildStatus Compile(CyPrjMgmtProject proj, CyBuildContext context, ICyEnumerable<CyPrjMgmtFile> filesToCompile, out CyFileDeps deps);

        string GetOutputFile(CyPrjMgmtFile file, CyBuildContext context);
    }

    public interface ICyLibGen
    {
        CyBuildStatus GenerateLibrary(CyPrjMgmtProject proj, CyBuildContext context, IEnumerable<CyPrjMgmtFile> filesToCompile, out CyFileDeps deps);

        string GetLibGenCmdLine(CyPrjMgmtProject proj, CyBuildContext context, IEnumerable<CyPrjMgmtFile> files);
    }

    public interface ICyLinker
    {
        CyBuildStatus Link(CyPrjMgmtProject proj, CyBuildContext context, out CyFileDeps deps);

        string GetLinkCmdLine(CyPrjMgmtProject proj, CyBuildContext context);
    }
}
