/*
 * Chooses which design context a file gets. A file that belongs to a project gets a project-backed
 * Clang context, and any other file gets CyNoContextClang. The constructor listens for
 * current-project changes and registers with RfrMgr for five actions: global settings changes and
 * item add, modify, delete and rename. Each of them only raises OnContextChanged, leaving
 * consumers to ask for a new context. Dispose(true) undoes the event subscription and all
 * registrations.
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
    class CyClangContextProvider : DralaLixContextProvider, ICyRfrReceivingClient
    {
        public CyClangContextProvider()
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            prjMgr.CurrentProjectChanged += prjMgr_CurrentProjectChanged;

            CyRfrMgr rfrMgr = CyApp.GetCurrentApp().RfrMgr;
            rfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.CurrentProjectGlobalSettingsModified, this);
            rfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.ItemAdded, this);
            rfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.ItemModified, this);
            rfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.ItemDeleted, this);
            rfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.ItemRenamed, this);
        }

        /// <summary>
        /// The unhooking mirrors the constructor and happens only on explicit disposal, while the
        /// base dispose runs in both cases.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                prjMgr.CurrentProjectChanged -= prjMgr_CurrentProjectChanged;

                CyApp.GetCurrentApp().RfrMgr.UnRegisterAllActions(this);
            }

            base.Dispose(wasUser);
        }

        /// <summary>
        /// Ticket contents are ignored, so every notification for any of the five registered
        /// actions leads to a full context refresh.
        /// </summary>
        void ICyRfrReceivingClient.ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            OnContextChanged(EventArgs.Empty);
        }

        private void prjMgr_CurrentProjectChanged(object sender, Model.CyPrjMgmtWrkspcCurPrjChangeEventArgs e)
        {
            OnContextChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Example: "main.c" is not rooted, so it yields CyNoContextClang("main.c"). A rooted path
        /// whose GetProject result is null falls back to the same class.
        /// </summary>
        public override IDralaLixContext GetDesignContext(string filename)
        {
            if (filename != null && CyPathUtil.IsRooted(filename))
            {
                Model.CyPrjMgmtProject project = DralaLixContextProvider.GetProject(filename);
                if (project != null)
                {
                    return new CyPrjMgmtContextClang(filename, project);
                }
            }

            return new CyNoContextClang(filename);
        }
    }

}
