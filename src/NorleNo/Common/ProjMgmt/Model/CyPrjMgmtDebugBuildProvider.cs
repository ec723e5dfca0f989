/*
 * Connects a debugger-facing build check to the project manager's build system for one executable
 * project. Up-to-date queries and the debug-file existence check go to the project object and its
 * current toolchain. Code generation, build and rebuild collect build items for the matching
 * action and hand them to the shared build manager along with a completion handler. The handler
 * reports the finish to the plugin and then calls the caller's callback with a pass/fail flag.
 * Each start is skipped while the build manager is busy.
 */
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;


namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Build system access for debug interface.
    /// </summary>
    public class CyPrjMgmtDebugBuildProvider : ICyCheckBuild
    {
        #region Members
        private CyPrjMgmtWrkspc m_workspace;
        private CyPrjMgmtProjectPrivoNoExe m_psocexe;
        private CyPrjMgr m_prjMgr;

        #endregion

        #region Constructor
        public CyPrjMgmtDebugBuildProvider(CyPrjMgmtWrkspc wk, CyPrjMgmtProjectPrivoNoExe pexe)
        {
            m_workspace = wk;
            m_psocexe = pexe;
            // The plugin is captured once here for BuildInProgress, while the build-starting
            // methods fetch it again on each call.
            m_prjMgr = CyPrjMgr.GetAppPlugin();
        }
        #endregion

        #region ICyCheckBuild Members
        public CyPrjMgmtBuildStatus IsProjectUpToDate()
        {
            // With no project or no workspace the target is reported as OutOfDate rather than
            // throwing.
            if (m_psocexe != null && m_workspace != null)
            {
                return m_psocexe.IsTargetUpToDate(m_psocexe.GetBuildContexts());
            }
            return CyPrjMgmtBuildStatus.OutOfDate;
        }

        public CyPrjMgmtBuildStatus IsCodeGenUpToDate()
        {
            if (m_psocexe != null && m_workspace != null)
            {
                return m_psocexe.IsCodeGenUpToDate();
            }
            return CyPrjMgmtBuildStatus.OutOfDate;
        }

        public bool DoesBuildFileExist()
        {
            ICyToolChain toolchain = m_psocexe.GetCurrentToolchain();
            IEnumerable<CyBuildContext> buildContexts = m_psocexe.GetBuildContexts();
            // A single missing debug target file among the build contexts makes the result false;
            // an empty context list yields true.
            foreach (CyBuildContext buildContext in buildContexts)
            {
                string debugFilePath = toolchain.GetDebugTargetFile(m_psocexe, buildContext);
                if (!File.Exists(debugFilePath))
                    return false;
            }
            return true;
        }

        public bool GenerateCode(BuildDone callback)
        {
            var prjMgrPlugin = CyPrjMgr.GetAppPlugin();

            // While another build runs, nothing is queued and true is returned, so the callback is
            // not invoked for this request.
            if (BuildInProgress)
            {
                return true;
            }
            List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> items;
            CyPrjMgr.GetBuildItems(m_psocexe, CyBuildAction.GENERATE_API, out items);

            // Code generation uses the handler that also treats Skipped as success, because
            // generation that has nothing to do should not block debugging.
            var errors = prjMgrPlugin.BuildMgr.GenerateAPI(items, BuildSucceededOrSkipped, callback);
            // The result reflects only whether the request was accepted; the real outcome arrives
            // later through the callback.
            return errors.IsOk;
        }

        public bool BuildProject(BuildDone callback)
        {
            var prjMgrPlugin = CyPrjMgr.GetAppPlugin();

            if (BuildInProgress)
            {
                return true;
            }
            List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> items;
            CyPrjMgr.GetBuildItems(m_psocexe, CyBuildAction.BUILD, out items);

            var errors = prjMgrPlugin.BuildMgr.Build(items, BuildSucceeded, callback);
            return errors.IsOk;
        }

        public bool RebuildProject(BuildDone callback)
        {
            var prjMgrPlugin = CyPrjMgr.GetAppPlugin();

            if (BuildInProgress)
            {
                return true;
            }
            List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> items;
            CyPrjMgr.GetBuildItems(m_psocexe, CyBuildAction.REBUILD, out items);

            var errors = prjMgrPlugin.BuildMgr.Rebuild(items, BuildSucceeded, callback);
            return errors.IsOk;
        }
        #endregion

        public bool BuildInProgress
        {
            get
            {
                return m_prjMgr.BuildMgr.IsBusy;
            }
        }

        private void BuildSucceeded(CyBuildStatus status,BuildDone callback)
        {
            CyPrjMgr.GetAppPlugin().BuildActionComplete<object>(status, null);
            // Only Succeeded counts as success here; Skipped or any other status passes false to
            // the callback.
            callback(status == CyBuildStatus.Succeeded);
        }
        
        private void BuildSucceededOrSkipped(CyBuildStatus status, BuildDone callback)
        {
            CyPrjMgr.GetAppPlugin().BuildActionComplete<object>(status, null);
            callback(status == CyBuildStatus.Succeeded || status == CyBuildStatus.Skipped);
        }

    }
}
