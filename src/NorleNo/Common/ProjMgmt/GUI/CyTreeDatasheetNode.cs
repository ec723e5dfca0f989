using System;
using System.Web;
using System.IO;
using System.Threading;
using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.DatasheetGen;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.GUI
{
    internal class CyTreeDataSheetNode : CyPrjMgmtTreeNode
    {
        /// <summary>
        /// ParameterizedThreadStart passes a single object, so the worker's three inputs travel
        /// together in this holder.
        /// </summary>
        class WorkerData
        {
            public CyPrjMgr prjMgr;
            public WellaTo framework;
            public CyTreeDataSheetNode node;
        }

        private enum DatasheetAction 
        { 
            UNKNOWN, 
            OPEN_DATASHEET, 
            REBUILD_PROJECT, 
            REGENERATE_DATASHEET 
        };

        CyDatasheetDoc m_doc; // Meta info
        String m_imageKey;    // image

        public override string CollapsedImageKey
        {
            get { return m_imageKey; }
        }

        public override string ExpandedImageKey
        {
            get { return m_imageKey; }
        }

        // WARNING:
        // All nodes that derive from CyPrjMgmtTreeNode in our application should return "" ...
        // but maybe not (may defeat the core purpose of the node)... Nodes are (mostly) differentiated
        // by their path "physical" path.
        internal override String DisplayName
        {
            get
            {
                // if you change this the regression tests will fail
                return "";
            }
        }


        public CyTreeDataSheetNode(CyDatasheetDoc doc, bool isComponent)
        {
            Name = System.IO.Path.GetFileName(doc.Path);
            // Component nodes show the file name. The project datasheet node shows the document
            // name, which the double-click test above compares against.
            this.Text = isComponent ? System.IO.Path.GetFileName(doc.Path) : doc.Name;
            m_doc = doc;
            m_imageKey = SetImageKey();
        }


        private String SetImageKey()
        {
            // A URL is always shown with the HTML icon, whatever its extension.
            if (m_doc.IsURL)
            {
                return "Html File";
            }

            // If reading the extension throws, the exception is swallowed and the node falls back
            // to the PDF icon.
            try
            {
                String extension = System.IO.Path.GetExtension(m_doc.Path);
                if (CyBasic.StringEqual(extension, @".html") || CyBasic.StringEqual(extension, @".htm"))
                {
                    return "Html File";
                }
            }
            catch (Exception /*ignore*/)
            {
            }

            // Any extension other than .html or .htm, including none, gets the PDF icon.
            return "Pdf File";
        }


        internal override void HandleDoubleClick(WellaTo framework)
        {
            // The project datasheet node is identified by its Text matching the resource name.
            // Component nodes carry a file name as Text instead, so they always open directly.
            if (Text.Equals(CyPrjMgmtResource.ProjectDatasheetExplorerTreeViewNodeName))
            {
                HandleDoubleClickProjectDatasheet(framework);
            }
            else
            {
                OpenDataSheet(framework);
            }
        }


        private bool DatasheetNeedsToBeRegenerated()
        {
            bool regenerated = false;
            CyPrjMgmtProject proj = GetRootProject();
            CyPrjMgmtProjectPrivoNoExe privonoProj = proj as CyPrjMgmtProjectPrivoNoExe;

            String dbPath = privonoProj.GetFitterDBCanonicalName();
            FileInfo dbInfo = new FileInfo(dbPath);
            // With no fitter database, this always returns false. With a database but no datasheet
            // file, it returns true.
            if (dbInfo.Exists)
            {
                FileInfo dataSheetInfo = new FileInfo(m_doc.Path);
                if (dataSheetInfo.Exists)
                {
                    // A positive result means the fitter database was written after the datasheet.
                    // For example, a database at 10:05 against a datasheet at 10:00 asks for
                    // regeneration. Equal times do not.
                    int cmpSts = DateTime.Compare(dbInfo.LastWriteTime, dataSheetInfo.LastWriteTime);
                    if (cmpSts > 0)
                    {
                        regenerated = true;
                    }
                }
                else
                {
                    regenerated = true;
                }
            }
            return regenerated;
        }


        // Double clicking project datasheet node is different than the other components/nodes in that we
        // should open up a dialog asking the user if they'd like us to generate the datasheet. Whether
        // or not the doc is up-to-date, no matter.  That would override any and all preferences into the
        // datasheet.
        internal void HandleDoubleClickProjectDatasheet(WellaTo framework)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

            // not allowed to open up datasheet while project build underway
            if (prjMgr.BuildMgr.IsBusy)
            {
                prj.OpenDatasheetWhenBuildUnderway(CyApp.CurrentMsgMgr);
                return;
            }

            // not allowed to open up datasheet while project datasheet generation is underway
            if (prjMgr.IsGeneratingDatasheet)
            {
                prj.OpenDatasheetWhenGenerationUnderway(CyApp.CurrentMsgMgr);
                return;
            }

            CyPrjMgmtProject proj = GetRootProject();
            CyPrjMgmtProjectPrivoNoExe privonoProj = proj as CyPrjMgmtProjectPrivoNoExe;
            CyPrjMgmtDebugBuildProvider prjBuilder = new CyPrjMgmtDebugBuildProvider(privonoProj.Workspace, privonoProj);
            DatasheetAction action = DatasheetAction.UNKNOWN;

            privonoProj.LoadCustomDataIfNotLoadedYet();

            // Only the first matching check shows a dialog: an out-of-date build, then unsaved
            // files, then a stale datasheet. A project that needs a rebuild is never asked about
            // regeneration.
            if (prjBuilder.IsProjectUpToDate() == CyPrjMgmtBuildStatus.OutOfDate)
            {
                CyAutoStsMsgResponse response = (CyAutoStsMsgResponse)prj.RebuildNeededBeforeDatasheetGenFromWkspcExplorer(
                    CyApp.CurrentMsgMgr, privonoProj.DisplayName);
                // Cancel and No both fall back to opening the current datasheet. Any other
                // response leaves the action UNKNOWN, so nothing is opened.
                switch (response)
                {
                    case CyAutoStsMsgResponse.Ok:                 // Build
                        action = DatasheetAction.REBUILD_PROJECT;
                        break;

                    case CyAutoStsMsgResponse.Cancel:  // Cancel
                    case CyAutoStsMsgResponse.No:      // No (Don't open datasheet)
                        action = DatasheetAction.OPEN_DATASHEET;
                        break;
                }
            }
            else if (prjMgr.ContainsUnsavedFiles(proj as CyPrjMgmtProjectPrivoNoExe))
            {
                CyAutoStsMsgResponse response = (CyAutoStsMsgResponse)prj.UnsavedFilesBeforeDatasheetGenerationFromWkspcExplorer(
                    CyApp.CurrentMsgMgr, privonoProj.DisplayName);
                switch (response)
                {
                    case CyAutoStsMsgResponse.Ok:                 // Build
                        action = DatasheetAction.REBUILD_PROJECT;
                        break;

                    case CyAutoStsMsgResponse.Cancel:  // Cancel
                    case CyAutoStsMsgResponse.No:      // No (Don't open datasheet)
                        action = DatasheetAction.OPEN_DATASHEET;
                        break;
                }
            }
            else if (DatasheetNeedsToBeRegenerated())
            {
                CyStsMsgDisp.CyDialogResult result = prj.OldDatasheetRegenerationNeeded(
                    CyApp.CurrentMsgMgr, privonoProj.DisplayName);

                switch (result.StsMsgResponse)
                {
                    case CyAutoStsMsgResponse.Ok:                 // Generate
                        action = DatasheetAction.REGENERATE_DATASHEET;
                        break;

                    case CyAutoStsMsgResponse.Cancel:  // Cancel
                    case CyAutoStsMsgResponse.No:                 // No (Don't generate/Don't open existing)
                        action = DatasheetAction.OPEN_DATASHEET;
                        break;
                }
            }
            else
            {
                action = DatasheetAction.OPEN_DATASHEET;
            }

            // UNKNOWN reaches here only for an unhandled dialog response, and it does nothing.
            switch (action)
            {
                case DatasheetAction.OPEN_DATASHEET:
                    OpenDataSheet(framework);
                    break;

                case DatasheetAction.REGENERATE_DATASHEET:
                    LaunchDatasheetGeneration(prjMgr, privonoProj, framework);
                    break;

                case DatasheetAction.REBUILD_PROJECT:
                    // Generation starts only from the build callback and only on success. A failed
                    // build shows an error, and no datasheet is opened.
                    prjBuilder.BuildProject(succeeded =>
                    {
                        if (succeeded)
                        {
                            LaunchDatasheetGeneration(prjMgr, privonoProj, framework);
                        }
                        else
                        {
                            prj.GenerateDatasheetFailureWithBuild(CyApp.CurrentMsgMgr);
                        }
                    });
                    break;

                case DatasheetAction.UNKNOWN:
                default:
                    break;
            }
        }


        internal void LaunchDatasheetGeneration(CyPrjMgr prjMgr, CyPrjMgmtProject proj, WellaTo framework)
        {
            WorkerData data = new WorkerData();
            data.prjMgr = prjMgr;
            data.framework = framework;
            data.node = this;

            // Open a background task that will wait for the generator to
            // finish generating the datasheet, and then open the datasheet.
            // Open this task before starting the generation so that the state
            // of progress will be recorded.
            Thread bw = CyBasic.CreateThreadWithInvariantCulture(new ParameterizedThreadStart(bw_DoWork));
            // As a background thread, a worker still polling does not keep the process alive on
            // exit.
            bw.IsBackground = true;

            // The worker thread is created first but started only after this call returns. It
            // starts even when generation reports a failure.
            CyErr sts = prjMgr.GenerateProjectDatasheet(proj);

            // If we failed to generate the datasheet, then notify the user with a dialog.
            if (sts.IsNotOk)
            {
                String outFile = NordaVexGenGenerator.GetOutputDatasheetName(proj.DisplayName, true);
                prj.DatasheetGenerationFailed(CyApp.CurrentMsgMgr, outFile, outFile, sts.Message);
            }

            // Start the background task
            bw.Start(data);
        }


        /// <summary>
        /// Runs on a background thread. It polls every 500 ms until the manager reports that
        /// generation has ended, then opens the datasheet. Because this open happens off the UI
        /// thread, OpenDataSheet has to marshal its call.
        /// </summary>
        static private void bw_DoWork(object args)
        {
            WorkerData argsData = (WorkerData)args;
            // If generation has already finished or never started, the loop exits at once and the
            // existing file is opened.
            while (argsData.prjMgr.IsGeneratingDatasheet)
            {
                Thread.Sleep(500);
            }
            argsData.node.OpenDataSheet(argsData.framework);
        }

        // Delegate to open datasheet in CyApp context
        private CyErr DatasheetOpener(WellaTo framework,
            String filename, String pdfCommandLineArg)
        {
            return framework.DocumentManager.OpenDataSheet(filename, pdfCommandLineArg);
        }

        // -------------------------------------------------------------------------
        public CyErr OpenDataSheet(WellaTo framework)
        {
            CyErr sts = CyErr.Ok;
            // URLs always go to the default browser. Only local files go through the document
            // manager.
            if (m_doc.IsURL)
            {
                // Open the URL in the default browser . . . not VS, ever.
                sts = CyWinShell.OpenUrlInDefaultBrowser(m_doc.Path, 0);
            }
            else
            {
                String localFullPath = m_doc.Path;
                // Open local file . . prefer VS unless it is not
                // in the preferred delivery approach: a product datasheet.
                if (!String.IsNullOrEmpty(localFullPath))
                {
                    CyApp app = CyApp.GetCurrentApp(); 
                    // The open must run on the UI thread. The worker from bw_DoWork reaches here
                    // with InvokeRequired true.
                    if (app.InvokeRequired)
                    {
                        Func<WellaTo, String, String, CyErr> deleg = DatasheetOpener;
                        // EndInvoke blocks the calling worker until the UI thread has run
                        // DatasheetOpener. This makes the returned status that call's real result.
                        IAsyncResult ar = app.BeginInvoke(deleg,
                            new Object[] { framework, localFullPath, m_doc.PdfCommandLineArg });
                        sts = app.EndInvoke(ar) as CyErr;
                    }
                    else
                    {
                        sts = DatasheetOpener(framework, localFullPath, m_doc.PdfCommandLineArg);
                    }
                }
            }
            return sts;
        }
    }
}
