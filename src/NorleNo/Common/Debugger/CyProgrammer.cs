/*
 * Drives a device programming run for the debugger: save all documents, build the project if
 * needed, then program the hex file into the selected hardware target and report the result.
 * Program starts the run and shows a status-bar section, and IsProgramming treats the presence of
 * that section as a run in progress. CheckBuild either starts a build, whose completion reaches
 * ProgramPostBuild through BuildDoneCallback, or lets Program call ProgramPostBuild directly.
 * ProgramPostBuild, ProgrammingFinished and the status handler move onto the backend thread
 * manager before doing any work. ProgrammingFinished releases the programmer and status section
 * and calls the stored done callback, both after a run and when setup fails.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Transport;
using NorleNo.Framework;


namespace NorleNo.Common.Debugger
{
    class CyProgrammer
    {
        private WellaTo m_framework;
        private CyStsMsgMgr m_msgMgr;
        private CyBackendWrapper m_backendWrapper;
        private ZalroVioHardwareMgr m_hardwareMgr;
        /// <summary>
        /// Set only between ProgramPostBuild creating it and ProgrammingFinished clearing it; Abort
        /// goes through it.
        /// </summary>
        private ICyProgrammer m_programmer;
        /// <summary>
        /// Non-null from the start of Program until RemoveBuildMessage, which is what makes
        /// IsProgramming report a run as busy.
        /// </summary>
        private CyStatusBarMessageSection m_progressBar;
        /// <summary>
        /// Set by Program to call the caller's callback with its tag.
        /// </summary>
        private Action<CyErr> m_programDoneCb;

        public delegate void ActionDoneCallback<T>(T tag, CyErr err);

        public CyProgrammer(
            WellaTo framework,
            CyBackendWrapper backendWrapper,
            ZalroVioHardwareMgr hwMgr,
            CyStsMsgMgr msgMgr
            )
        {
            m_framework = framework;
            m_backendWrapper = backendWrapper;
            m_hardwareMgr = hwMgr;
            m_msgMgr = msgMgr;
        }

        public bool IsProgramming
        {
            get 
            {
                return m_progressBar != null 
                   || (m_programmer != null && m_programmer.IsProgramming);
            }
        }

        private CyErr CheckBuild(out bool building)
        {
            building = false;
            CyProjectDebugData debugData = GarneZaPlugin.GetAppPlugin().ProjectData;

            // When the project is out of date and has a build file, a build that cannot be started
            // may still be skipped if the user agrees, and the existing output is then programmed.
            // With no build file a build is mandatory. An up-to-date project returns Ok with
            // building false.
            if (debugData.DoesBuildFileExist)
            {
                if (debugData.IsProjectOutOfDate)
                {
                    if (debugData.BuildProject(BuildDoneCallback))
                    {
                        building = true;
                    }
                    else if (!BuildFailedCheckRunAnyway())
                    {
                        return new CyErr(zalroviomsg.programming_errorBuild);
                    }
                } // else no build needed
            }
            else
            {
                if (debugData.BuildProject(BuildDoneCallback))
                {
                    building = true;
                }
                else
                {
                    return new CyErr(zalroviomsg.programming_errorBuild);
                }
            }

            return CyErr.Ok;
        }

        private void BuildDoneCallback(bool successful)
        {
            // Only a failed build is moved to the backend thread first, so the cleanup and done
            // callback below run there. A successful build goes straight on, because
            // ProgramPostBuild marshals itself.
            if (!successful && m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new Action<bool>(BuildDoneCallback), successful);
                return;
            } // else
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();

            // A failed build still programs if an earlier build file exists and the user chooses
            // to continue.
            if (successful || (plugin.ProjectData.DoesBuildFileExist && BuildFailedCheckRunAnyway()))
            {
                ProgramPostBuild();
            }
            else
            {
                RemoveBuildMessage();
                m_programDoneCb(new CyErr("Build failed"));
            }
        }

        private bool BuildFailedCheckRunAnyway()
        {
            // Returns false without asking unless the settings allow debugging after a failed
            // build. When called from another thread, it runs itself on the application thread
            // through BeginInvoke and blocks on EndInvoke for the answer.
            if (CyApp.AquireSettings<Debugger.Properties.GarneZaSettings>().AllowDebugIfBuildFailed)
            {
                if (CyApp.Current.InvokeRequired)
                {
                    IAsyncResult callback = CyApp.Current.BeginInvoke(new Func<bool>(BuildFailedCheckRunAnyway));
                    return (bool)CyApp.Current.EndInvoke(callback);
                } // else

                return dbg.BuildFailedContinueAnyway(m_msgMgr) == CyStsMsgDisp.CyDialogResult.YES;
            } // else
            return false;
        }

        public CyErr Program<T>(ActionDoneCallback<T> cb, T tag)
        {
            CyErr err = CyErr.Ok;

            if (!IsProgramming)
            {
                // Documents are saved before CheckBuild so that the build sees the current
                // sources.
                m_framework.DocumentManager.SaveAll();
                RemoveBuildMessage();
                m_progressBar = new CyStatusBarMessageSection(m_framework, zalroviomsg.interfacemgr_status_build);
                m_programDoneCb = ((CyErr e) => cb(tag, e));

                bool building;
                err = CheckBuild(out building);

                // If a build was started, the rest of the run happens later in BuildDoneCallback.
                if (err.IsOk && !building)
                {
                    ProgramPostBuild();
                }
                else if (err.IsNotOk)
                {
                    // A build error returned here clears the progress bar and does not call the
                    // done callback.
                    RemoveBuildMessage();
                    m_msgMgr.WriteLine(err.Message);
                }
            }
            else
            {
                // Returned while a run is already in progress; the done callback is not called.
                err = new CyErr(zalroviomsg.programming_errorRunning);
            }

            return err;
        }

        public CyErr Abort()
        {
            if (m_programmer == null)
            {
                return CyErr.Ok;
            }
            else
            {
                return m_programmer.Abort();
            }
        }

        private void ProgramPostBuild()
        {
            // Re-posts itself to the backend thread manager when called from elsewhere, and
            // returns at once.
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new Action(ProgramPostBuild));
                return;
            }

            CyErr err = CyErr.Ok;

            ICySupportedTarget target = m_hardwareMgr.SelectedTarget;

            if (target == null)
            {
                err = new CyErr(zalroviomsg.programming_connectionLost);
            }
            else
            {
                m_programmer = target.Channel.CreateProgrammer();
                // Relies on the status section created by Program still being present.
                m_progressBar.Text = zalroviomsg.interfacemgr_status_program;

                CyProjectDebugData debugData = GarneZaPlugin.GetAppPlugin().ProjectData;

                string hexFile = debugData.HexFile;

                if (m_programmer != null)
                {
                     m_programmer.StatusChanged += programmer_StatusChanged;
                }
                else
                {
                    err = new CyErr(zalroviomsg.programming_connectionLost);
                }

                if (err.IsOk)
                {
                    // After the device reset, the selected target is read again and checked, and
                    // that fresh target is the one used for the log and for programming.
                    err = m_hardwareMgr.ResetAcquiredDevice(target.Hardware.PortAcquireData);
                }

                if (err.IsOk)
                {
                    target = m_hardwareMgr.SelectedTarget;
                    if (target == null)
                    {
                        err = new CyErr(zalroviomsg.programming_connectionLost);
                    }
                }

                if (err.IsOk)
                {
                    m_msgMgr.WriteLine(zalroviomsg.programming_started, target.DisplayName, hexFile);
                    ICyDcDevice device = debugData.SelectedDevice;
                    // A compatible but not identical part match is only logged; programming still
                    // goes ahead.
                    CyIdMatchType type = ZalroVioHardwareMgr.IdMatch(device, target);
                    if (type == CyIdMatchType.CompatibleMatch)
                    {
                        m_msgMgr.WriteLine(zalroviomsg.programming_compatible_target, device.PartNumber, target.Device.PartNumber);
                    }

                    err = m_programmer.Start(target, hexFile, ProgrammingFinished);
                }
            }

            // Any setup failure goes through ProgrammingFinished, so the programmer and status
            // section are released and the caller is told.
            if (err.IsNotOk)
            {
                ProgrammingFinished(err);
            }
        }

        void ProgrammingFinished(CyErr err)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new CyProgrammingDoneCallback(ProgrammingFinished), err);
                return;
            }
            ICySupportedTarget target = m_hardwareMgr.SelectedTarget;

            // A run that reports success is turned into a connection-lost error if the target has
            // vanished in the meantime.
            if (err.IsOk && target == null)
            {
                err = new CyErr(zalroviomsg.programming_connectionLost);
            }

            if (m_programmer != null)
            {
                m_programmer.StatusChanged -= programmer_StatusChanged;
                m_programmer = null;
            }
            RemoveBuildMessage();

            if (err.IsOk)
            {
                // A successful run still counts as failed if initializing the target afterwards
                // fails.
                err = target.Initialize(target.Handle);
            }

            if (err.IsOk)
            {
                string message = String.Format(zalroviomsg.programming_succeeded, target.DisplayName, DateTime.Now);
                m_msgMgr.WriteLine(message);

                CyProjectDebugData debugData = GarneZaPlugin.GetAppPlugin().ProjectData;

                IZalroVioConfigurationQuery debugQuery = debugData.GetResourceModel(NorleNo.Common.Db.DeviceDb.Catalog.CyResourceType.System) as IZalroVioConfigurationQuery;
                bool enabled = false;
                string mode;
                // After success, a system configuration with debugging disabled and a mode
                // containing "protect" in any case produces an extra log line.
                if (debugQuery != null
                    && debugQuery.GetDebugEnabled(out enabled, out mode).IsOk
                    && !enabled && mode.ToLower().Contains("protect")) {
                    m_msgMgr.WriteLine(zalroviomsg.chip_prot_not_programmed);
                }
            }
            else
            {
                dbg.ProgrammingDeviceFailed(m_msgMgr, err.Message);
            }

            // Called on success and on failure alike.
            m_programDoneCb(err);
        }

        void programmer_StatusChanged(object sender, CyProgramStatusEventArgs e)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<CyProgramStatusEventArgs>(programmer_StatusChanged), sender, e);
                return;
            }
            // Status events that arrive after the status section is gone are dropped.
            if (m_progressBar != null)
            {
                m_progressBar.Text = zalroviomsg.interfacemgr_status_program + " - " + e.Status;

                if (e.ShowInLog && !String.IsNullOrEmpty(e.Status))
                {
                    m_msgMgr.WriteLine(e.Status);
                }
            }
        }

        private void RemoveBuildMessage()
        {
            if (m_progressBar != null)
            {
                m_progressBar.Dispose();
                m_progressBar = null;
            }
        }
    }
}
