/*
 * Find-and-replace scope covering the whole current workspace. It is valid while a workspace is
 * open, and it reuses the project scope's walker with the workspace as the root container. It
 * raises OnChanged when the current workspace changes and, unlike the project scope, ignores
 * changes of the current project.
 */
using System;
using System.Collections.Generic;
using NorleNo.Framework;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Common.ProjMgmt.Model
{
    internal class CyWorkspaceFindReplaceScope : CyFindReplaceScope
    {
        public const string KEY = "Entire Workspace";
        readonly WellaTo m_framework;

        public CyWorkspaceFindReplaceScope(WellaTo framework)
        {
            m_framework = framework;

            // The subscription keeps this instance referenced by the plugin until Dispose removes
            // it.
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            prjMgr.CurrentWorkspaceChanged += prjMgr_CurrentWorkspaceChanged;
        }

        protected override void Dispose(bool wasUser)
        {
            if(wasUser)
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                prjMgr.CurrentWorkspaceChanged -= prjMgr_CurrentWorkspaceChanged;
            }

            base.Dispose(wasUser);
        }

        void prjMgr_CurrentWorkspaceChanged(object sender, EventArgs e)
        {
            OnChanged(EventArgs.Empty);
        }

        protected override string Key
        {
            get { return KEY; }
        }

        protected override string DisplayName
        {
            get { return CyPrjMgmtResource.EntireWrkSpcModuleName; }
        }

        protected override bool IsValid(CyFindReplaceState state)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            return prjMgr.CurrentWrkspc != null;
        }

        protected override bool SupportsMultiFileSearching { get { return true; } }

        /// <summary>
        /// With no workspace open, null is passed and the walker yields nothing, not even the
        /// selected document.
        /// </summary>
        protected override IEnumerable<ICyFindReplaceDoc> GetDocuments()
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            CyPrjMgmtWrkspc wrkspc = prjMgr.CurrentWrkspc;
            return CyProjectFindReplaceScope.GetDocuments(m_framework, wrkspc);
        }
    }
}
