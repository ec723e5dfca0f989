/*
 * Supplies design contexts for editor files and tells consumers when those contexts may be stale.
 * The constructor subscribes to two project-manager events and registers with RfrMgr for
 * CurrentProjectItemContainerModified. Every one of these notifications just raises
 * OnContextChanged, so consumers request a fresh context through GetDesignContext.
 * GetDesignContext wraps the filename and its project, or null, in a CyPrjMgmtContextActipro.
 */
using Galdenia.CE ;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using System;
using System.Collections.Generic;
using Model = NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Editors
{
    class CyActiproDotNetContextProvider : DralaLixContextProvider, ICyRfrReceivingClient
    {
        public CyActiproDotNetContextProvider()
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            prjMgr.CurrentProjectChanged += prjMgr_CurrentProjectChanged;
            prjMgr.CurrentWorkspaceSubStructureModified += prjMgr_CurrentWorkspaceSubStructureModified;

            CyRfrMgr rfrMgr = CyApp.GetCurrentApp().RfrMgr;
            rfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.CurrentProjectItemContainerModified, this);
        }

        /// <summary>
        /// Handlers and registrations are removed only when wasUser is true, and the base dispose
        /// runs either way. A provider left subscribed stays reachable from the project manager's
        /// events.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                prjMgr.CurrentProjectChanged -= prjMgr_CurrentProjectChanged;
                prjMgr.CurrentWorkspaceSubStructureModified -= prjMgr_CurrentWorkspaceSubStructureModified;

                CyApp.GetCurrentApp().RfrMgr.UnRegisterAllActions(this);
            }

            base.Dispose(wasUser);
        }

        /// <summary>
        /// The tickets are not inspected: any batch for the registered action counts as a context
        /// change.
        /// </summary>
        void ICyRfrReceivingClient.ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            OnContextChanged(EventArgs.Empty);
        }

        private void prjMgr_CurrentProjectChanged(object sender, Model.CyPrjMgmtWrkspcCurPrjChangeEventArgs e)
        {
            OnContextChanged(EventArgs.Empty);
        }

        private void prjMgr_CurrentWorkspaceSubStructureModified(object sender, EventArgs e)
        {
            OnContextChanged(EventArgs.Empty);
        }

        /// <summary>
        /// A null or non-rooted filename skips the project lookup, so project stays null. The
        /// resulting context then uses the filename itself as its index key instead of the
        /// project's VirtualName.
        /// </summary>
        public override IDralaLixContext GetDesignContext(string filename)
        {
            Model.CyPrjMgmtProject project = null;

            if (filename != null && CyPathUtil.IsRooted(filename))
            {
                project = DralaLixContextProvider.GetProject(filename);
            }

            return new CyPrjMgmtContextActipro(filename, project);

        }
    }

}
