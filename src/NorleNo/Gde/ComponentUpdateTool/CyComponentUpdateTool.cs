/*
 * Updates component versions in projects, either through a dialog or without one.
 * LaunchComponentUpdateTool builds input data from the managers and shows the dialog. When the
 * user accepts, it hands the dialog's output to Apply, which archives each project into a backup
 * folder if asked and then sends each document's updates in one call, stopping at the first error.
 * PerformComponentUpdate builds the same input data but asks a callback about each instance
 * instead of the user, and adds errors to its returned report instead of stopping. OpenDatasheet
 * passes the request to the main framework's document manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Gde.ComponentUpdateTool
{
    /// <summary>
    /// Starts the component update tool and applies what was chosen: projects are archived first
    /// when asked, then each document's instances are changed to their new versions in one batch.
    /// </summary>
    public static class CyComponentUpdateTool
    {
        /// <summary>
        /// Sub-folder of each project's virtual directory that receives its archive before any
        /// instance is changed.
        /// </summary>
        private const string BackupFolderName = "Backup";

        /// <summary>
        /// Shows the tool for the projects given and applies the updates the user accepts.
        /// </summary>
        public static void LaunchComponentUpdateTool(WellaTo fwk, IEnumerable<ICyComponentManager> mgrs)
        {
            var input = new CyCutInputData(fwk, mgrs);
            using (var ui = new CyCutUi(input))
            {
                // Modal; the dialog gets no owner when no framework is given.
                ui.ShowDialog(fwk == null ? null : fwk.Form);
                if (ui.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // Nothing is applied unless the dialog closed with OK; any archive or update
                    // error from Apply goes to the current message manager with its text.
                    CyErr err = Apply(fwk, ui.OutputData);
                    if (err.IsNotOk)
                    {
                        ValleRixErr.CannotContinueInCut(CyApp.CurrentMsgMgr, err.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Updates without asking: for each instance of the projects' documents, getUpdatedVersion
        /// picks the version (from those available, null to keep it). Gives a report of the
        /// changes made, one line each.
        /// </summary>
        public static string PerformComponentUpdate(WellaTo fwk, IEnumerable<CyPrjMgmtProject> projects,
            Func<ICyComponentManager, List<CyCompName>, ICyCutInst, CyCompName> getUpdatedVersion)
        {
            var mgrs = new List<ICyComponentManager>();
            foreach (CyPrjMgmtProject project in projects)
            {
                // Projects that are not component managers are skipped without a message.
                var mgr = project as ICyComponentManager;
                if (mgr != null) mgrs.Add(mgr);
            }

            var input = new CyCutInputData(fwk, mgrs);
            var report = new StringBuilder();
            foreach (ICyComponentManager mgr in input.CompMgrs)
            {
                foreach (CyCutDocInfo docInfo in input.GetInstanceInfoFor(mgr))
                {
                    CyCutDocument doc = docInfo.CutDoc;
                    var updates = new List<KeyValuePair<ICyCutInst, CyCompName>>();
                    foreach (ICyCutInst inst in doc.Insts)
                    {
                        var current = new CyCompName(inst.ComponentName);
                        // The callback gets the versions available for the instance's current
                        // name; returning null or the current version keeps the instance out of
                        // this document's batch.
                        CyCompName chosen = getUpdatedVersion(mgr, doc.GetSortedAvailableVersion(current), inst);
                        if (chosen != null && !chosen.Equals(current))
                        {
                            updates.Add(new KeyValuePair<ICyCutInst, CyCompName>(inst, chosen));
                            // Each change adds one line of the form document: instance old -> new.
                            // The line is written before the batch is sent, so it appears even if
                            // that batch then fails.
                            report.AppendFormat("{0}: {1} {2} -> {3}", doc.CanonicalName, inst.GetUserGivenName(),
                                current.ComponentName, chosen.ComponentName).AppendLine();
                        }
                    }
                    // Documents with no update handler are skipped, but their lines stay in the
                    // report. A failing batch only adds its message, so later documents are still
                    // processed.
                    if (updates.Count > 0 && doc.UpdateDocument != null)
                    {
                        CyErr err = doc.UpdateDocument.UpdateComponentVersions(updates, fwk);
                        if (err.IsNotOk) report.AppendLine(err.Message);
                    }
                }
            }
            return report.ToString();
        }

        /// <summary>
        /// Opens a component's datasheet (a file or a web address), at the PDF location given.
        /// </summary>
        public static void OpenDatasheet(string datasheetPath, string pdfNamedDest)
        {
            WellaTo fwk = WellaTo.MainFramework;
            // Does nothing when there is no main framework or the path is null or empty.
            if (fwk != null && !string.IsNullOrEmpty(datasheetPath))
            {
                fwk.DocumentManager.OpenDataSheet(datasheetPath, pdfNamedDest);
            }
        }

        private static CyErr Apply(WellaTo fwk, ICyCutOutputData output)
        {
            if (output.ArchiveRequested)
            {
                foreach (CyPrjMgmtProject project in output.Projects)
                {
                    string backupDir = Path.Combine(project.VirtualDirectoryName, BackupFolderName);
                    CyErr dirErr = CyDirectory.CreateDirectory(backupDir);
                    if (dirErr.IsNotOk) return dirErr;
                    // A null or empty archive path counts as failure. It returns before any
                    // update, so no instance changes if any project can't be archived, though
                    // archives already made for earlier projects remain.
                    if (string.IsNullOrEmpty(CyPrjWrkSpcArchiver.CreateArchive(project, backupDir, CyArchiverLevel.DESIGN, true)))
                    {
                        return new CyErr("The project '{0}' could not be archived.", project.VirtualDirectoryName);
                    }
                }
            }

            ICyCutOutputDataInstanceInfo instances = output.Instances;
            foreach (ICyComponentManager mgr in instances.CompMgrs)
            {
                foreach (CyCutDocument doc in instances.GetDocumentsFor(mgr))
                {
                    if (doc.UpdateDocument == null) continue;
                    // All of this document's chosen updates go in one call. The first error
                    // returns at once: earlier documents stay updated and later ones are left
                    // unchanged.
                    CyErr err = doc.UpdateDocument.UpdateComponentVersions(instances.GetUpdateInfoFor(mgr, doc), fwk);
                    if (err.IsNotOk) return err;
                }
            }
            return CyErr.Ok;
        }
    }
}
