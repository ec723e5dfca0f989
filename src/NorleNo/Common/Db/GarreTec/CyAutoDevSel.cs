/*
 * Checks candidate devices against the current project's design on a background worker. Start
 * clears the cancel flag and launches Run on a new invariant-culture thread. Run finds the project
 * by file name and gets the component names of the elaborated design once, then reports the result
 * of Check for each device to the client. Whether the loop finishes, stops on cancel or throws,
 * the client is told it has finished and AutoSelectStateStopped is raised.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The automatic device selector the device selector dialog runs: for each candidate device
    /// it tells whether every component of the project's elaborated design exists for that device
    /// (Compatible), not all do (Incompatible), or the design is not known yet (Meh). It runs on its own thread
    /// and can be cancelled.
    /// </summary>
    public class CyAutoDevSel : ICyAutoDevSelector
    {
        /// <summary>
        /// Volatile so the worker thread sees a write made by Cancel on another thread; Start
        /// resets it, so a Cancel issued before Start has no effect.
        /// </summary>
        private volatile bool m_cancel;

        /// <summary>
        /// RaiseEvent is called from the worker thread, not from the thread that called Start.
        /// </summary>
        public event EventHandler AutoSelectStateStopped;

        public static ICyAutoDevSelector Create()
        {
            return new CyAutoDevSel();
        }

        public void Start(ICyAutoDevSelClient client)
        {
            m_cancel = false;
            Thread thread = CyBasic.CreateThreadWithInvariantCulture(() => Run(client));
            // A background thread does not keep the process alive on exit.
            thread.IsBackground = true;
            thread.Name = "Automatic device selection";
            thread.Start();
        }

        public void Cancel()
        {
            m_cancel = true;
        }

        private void Run(ICyAutoDevSelClient client)
        {
            try
            {
                // The project and design are looked up once and shared by every device check.
                CyPrjMgmtProjectPrivoNoExe project = FindProject(client.ProjectFileName);
                CyBGElaborator elaborator = CyBGElaborator.GetAppPlugin();
                // A null at any stage leaves compNames null, and every device is then reported as
                // Meh.
                CyElabInfo info = project == null || elaborator == null ? null : elaborator.GetElabResultsForProject(project);
                ISet<CyCompName> compNames = info == null || info.Design == null ? null : CyBGElaborator.GetInstCompNamesInDesign(info.Design);

                foreach (List<ICyDcDevice> devices in client.CandidateDevices.Values)
                {
                    foreach (ICyDcDevice device in devices)
                    {
                        // Tested before each device, so a cancel that arrives during a Check still
                        // lets that device's result be reported before the loop stops.
                        if (m_cancel) return;
                        client.UpdateAutoDeviceSelectionResults(device, Check(project, compNames, device));
                    }
                }
            }
            finally
            {
                // Runs on a normal end, on the cancel return and on an exception.
                client.FinishedAutoSelection();
                CyBasic.RaiseEvent(AutoSelectStateStopped, this, EventArgs.Empty);
            }
        }

        private static CyAutoDevSelectorResult Check(CyPrjMgmtProjectPrivoNoExe project, ISet<CyCompName> compNames, ICyDcDevice device)
        {
            // An empty name set skips the loop and yields Compatible.
            if (project == null || compNames == null)
            {
                return CyAutoDevSelectorResult.Meh;
            }
            try
            {
                // A selector made for this device, so that library lookups resolve component
                // versions for it.
                var selector = new DralaZaelector(device);
                foreach (CyCompName name in compNames)
                {
                    // Stops at the first component with no master, e.g. for names {A, B} where
                    // only B is missing, the check returns Incompatible at B.
                    if (project.Library.GetComponentMaster(name.ComponentName, selector) == null)
                    {
                        return CyAutoDevSelectorResult.Incompatible;
                    }
                }
                return CyAutoDevSelectorResult.Compatible;
            }
            catch (Exception)
            {
                // Any lookup exception becomes an Error result for this device only, so the loop
                // continues with the next device.
                return CyAutoDevSelectorResult.Error;
            }
        }

        private static CyPrjMgmtProjectPrivoNoExe FindProject(string projectFileName)
        {
            CyPrjMgr mgr = CyPrjMgr.GetAppPlugin();
            if (mgr == null || mgr.CurrentWrkspc == null || projectFileName == null) return null;
            foreach (CyPrjMgmtProject project in mgr.CurrentWrkspc.AllProjects)
            {
                // Matches VirtualName without regard to case; the first match ends the search, and
                // the cast yields null if that project is not a CyPrjMgmtProjectPrivoNoExe.
                if (string.Equals(project.VirtualName, projectFileName, StringComparison.OrdinalIgnoreCase))
                {
                    return project as CyPrjMgmtProjectPrivoNoExe;
                }
            }
            return null;
        }
    }
}
