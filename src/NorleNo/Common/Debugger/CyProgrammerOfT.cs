using System;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Components;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.Transport;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Generic class for performing full-chip programming. This handles building, (optional)
    /// post-build steps, and programming. Communication with the programmed device is also handled, including
    /// target selection and automated port acquisition (if enabled).
    /// </summary>
    /// <typeparam name="T">Type of the object to be passed to the callback when
    /// the program action is complete</typeparam>
    public class CyProgrammer<T>
    {
        #region Members

        private readonly WellaTo m_framework;
        private readonly CyStsMsgMgr m_msgMgr;
        private readonly CyBackendWrapper m_backendWrapper;
        private readonly ZalroVioHardwareMgr m_hardwareMgr;
        private CyStatusBarMessageSection m_progressBar;
        private ActionDoneCallback m_programDoneCb;
        private T m_programDoneTag;
        private ICyProgrammer m_statusProgrammer;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="framework">Framework object</param>
        /// <param name="backendWrapper">Backend</param>
        /// <param name="hwMgr">Debug hardware manager object</param>
        /// <param name="msgMgr">Messenger object</param>
        public CyProgrammer(WellaTo framework, CyBackendWrapper backendWrapper,
            ZalroVioHardwareMgr hwMgr, CyStsMsgMgr msgMgr)
        {
            m_framework = framework;
            m_backendWrapper = backendWrapper;
            m_hardwareMgr = hwMgr;
            m_msgMgr = msgMgr;
        }

        #endregion

        /// <summary>
        /// Determines if the programmer is in the process of programming a device
        /// </summary>
        public bool IsProgramming
        {
            get
            {
                // With no target selected only a showing progress bar counts.
                if (m_hardwareMgr.SelectedTarget == null)
                    return (null != m_progressBar);
                // A non-null progress bar also counts, covering the build and post-build stages
                // before the programmer itself starts.
                return m_hardwareMgr.SelectedTarget.Channel.Programmer.IsProgramming || (null != m_progressBar);
            }
        }

        private GarneZaSettings GeneralSettings
        {
            get { return CyApp.AquireSettings<GarneZaSettings>(); }
        }

        #region Program action

        /// <summary>
        /// Check if the project is up to date, and redo the build if it is not, or if it does not exist
        /// </summary>
        /// <param name="building">Output parameter to indicate if a build is in progress</param>
        /// <returns>An err object representing whether or not an error occurred</returns>
        private CyErr CheckBuild(out bool building)
        {
            // With no build file a build is always started; with one, only if the project is out
            // of date.
            building = false;

            CyProjectDebugData projData = GarneZaPlugin.GetAppPlugin().ProjectData;
            if (projData.DoesBuildFileExist)
            {
                if (projData.IsProjectOutOfDate)
                {
                    // BuildProject returning true means an asynchronous build began and
                    // BuildDoneCallback will continue the flow.
                    if (projData.BuildProject(BuildDoneCallback))
                    {
                        building = true;
                    }
                    else if (!BuildFailedCheckRunAnyway())
                    {
                        return new CyErr(zalroviomsg.programming_errorBuild);
                    }
                }
            }
            else
            {
                if (projData.BuildProject(BuildDoneCallback))
                {
                    building = true;
                }
                else
                {
                    // No build file and no build started leaves nothing to program, so there is no
                    // run-anyway option here.
                    return new CyErr(zalroviomsg.programming_errorBuild);
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// The callback to call when the build is done
        /// </summary>
        /// <param name="sucessful"></param>
        private void BuildDoneCallback(bool sucessful)
        {
            // Only the failure path is moved to the UI thread, since it may ask the user; success
            // goes to ProgramPostBuild, which marshals itself.
            if (!sucessful && m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new BoolParamDelegate(BuildDoneCallback), sucessful);
                return;
            }

            GarneZaPlugin app = GarneZaPlugin.GetAppPlugin();

            //build was sucessful
            if (sucessful || (app.ProjectData.DoesBuildFileExist && BuildFailedCheckRunAnyway()))
            {
                //perform post-build
                ProgramPostBuild();
            }
            else
            {
                // Clears the status bar before reporting, so IsProgramming goes false again.
                RemoveBuildMessage();

                m_programDoneCb.Invoke(m_programDoneTag,
                    new CyErr("Build failed"));
            }
        }

        /// <summary>
        /// Called when a build failed, decides whether or not to program anyway
        /// </summary>
        /// <returns>True, if the chip should be programmed anyway; otherwise, false</returns>
        private bool BuildFailedCheckRunAnyway()
        {
            // When the setting is off the answer is no without asking.
            if (GeneralSettings.AllowDebugIfBuildFailed)
            {
                if (CyApp.GetCurrentApp().InvokeRequired)
                {
                    // The dialog must run on the UI thread, so the call re-enters itself there
                    // synchronously and returns its result.
                    return (bool)CyApp.GetCurrentApp().Invoke(new NoParamReturnDelegate(BuildFailedCheckRunAnyway));
                }
                return (dbg.BuildFailedContinueAnyway(m_msgMgr)) == CyStsMsgDisp.CyDialogResult.YES;
            }
            return false;
        }

        /// <summary>
        /// Public function to begin the programming process
        /// </summary>
        /// <returns>
        /// An err object representing whether or not there was a problem
        /// </returns>
        public CyErr Program(ActionDoneCallback cb, T tag)
        {
            // A second call while busy is rejected rather than queued.
            CyErr err = CyErr.Ok;

            if (!IsProgramming)
            {
                //save all files
                m_framework.DocumentManager.SaveAll();

                //add "building" to the status bar
                m_progressBar = new CyStatusBarMessageSection(m_framework, zalroviomsg.interfacemgr_status_build);

                //store the programDone callback and tag
                m_programDoneCb = cb;
                m_programDoneTag = tag;

                //check the build
                bool building;
                // If the build fails to start, the progress bar is removed below.
                err = CheckBuild(out building);

                if (err.IsOk)
                {
                    //we're just programming, run the post build process
                    if (!building)
                        ProgramPostBuild();
                }
                else
                {
                    RemoveBuildMessage();
                    m_msgMgr.WriteLine(err.Message);
                }
            }
            else
            {
                err = new CyErr(zalroviomsg.programming_errorRunning);
            }

            return err;
        }

        /// <summary>
        /// Abort the programming process
        /// </summary>
        /// <returns>An err object representing whether or not an error occurred</returns>
        public CyErr Abort()
        {
            ICySupportedTarget target = m_hardwareMgr.SelectedTarget;
            return target.Channel.Programmer.Abort();
        }

        #endregion

        #region Post build action

        /// <summary>
        /// Begin the post-build process
        /// </summary>
        private void ProgramPostBuild()
        {
            //ensure we're on the UI thread
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                // Posted asynchronously, so this call returns before programming starts.
                m_backendWrapper.ThreadManager.AsyncInvoke(new NoParamDelegate(ProgramPostBuild));
                return;
            }

            CyErr err;

            ICySupportedTarget target = m_hardwareMgr.SelectedTarget;
            if (target == null)
            {
                err = new CyErr(zalroviomsg.programming_connectionLost);
            }
            else
            {
                //program the device
                ICyProgrammer programmer = target.Channel.Programmer;

                //setup listening for status events
                m_progressBar.Text = zalroviomsg.interfacemgr_status_program;

                CyProjectDebugData projData = GarneZaPlugin.GetAppPlugin().ProjectData;
                string hexFilename = projData.HexFile;

                // Subscribed before the reset so status updates from the start are shown;
                // ProgrammingFinished unsubscribes.
                programmer.StatusChanged += programmer_StatusChanged;
                m_statusProgrammer = programmer;

                //reset the device
                err = m_hardwareMgr.ResetAcquiredDevice(target.Hardware.PortAcquireData);

                //start the programming process
                if (err.IsOk)
                {
                    target = m_hardwareMgr.SelectedTarget;

                    m_msgMgr.WriteLine(zalroviomsg.programming_started, target.DisplayName);

                    ICyDcDevice device = projData.SelectedDevice;
                    // A compatible but not identical part is only noted in the output; programming
                    // still goes ahead.
                    if (m_hardwareMgr.IdMatch(device, target) == CyIdMatchType.Compatible)
                    {
                        m_msgMgr.WriteLine(zalroviomsg.programming_compatible_target,
                                           device.PartNumber, target.Device.PartNumber);
                    }

                    // From here ProgrammingFinished is reached through the programmer's callback;
                    // an error before this point calls it directly below.
                    err = programmer.Start(target, hexFilename, ProgrammingFinished);
                }
            }

            //if there was an error occured, abort
            if (err.IsNotOk)
            {
                // Ensures the done callback and status bar cleanup happen on every failure,
                // including a lost connection.
                ProgrammingFinished(err);
            }
        }

        #endregion

        #region Programming finished

        /// <summary>
        /// Called when the programming process is complete
        /// Adds a complete message to the output window
        /// Calls m_programDoneCb
        /// </summary>
        /// <param name="err">A return value representing whether or not there was an error</param>
        private void ProgrammingFinished(CyErr err)
        {
            //ensure we're on the UI thread
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new CyProgrammingDoneCallback(ProgrammingFinished), err);
                return;
            }

            // Unsubscribes from the programmer that was subscribed to, and from the current
            // selected target.
            if (m_statusProgrammer != null)
            {
                m_statusProgrammer.StatusChanged -= new EventHandler<CyProgramStatusEventArgs>(programmer_StatusChanged);
                m_statusProgrammer = null;
            }
            ICySupportedTarget target = m_hardwareMgr.SelectedTarget;
            if (target != null)
            {
                target.Channel.Programmer.StatusChanged -= new EventHandler<CyProgramStatusEventArgs>(programmer_StatusChanged);
            }
            else
            {
                // A target lost before completion turns even a successful result into a
                // connection-lost error.
                err = new CyErr(zalroviomsg.programming_connectionLost);
            }

            if (m_progressBar != null)
                RemoveBuildMessage();

            if (err.IsOk)
            {
                string programSucceededMsg = String.Format(
                    zalroviomsg.programming_succeeded, target.DisplayName, DateTime.Now);

                m_msgMgr.WriteLine(programSucceededMsg);

                //if there is chip protection enabled, show informational message
                CyProjectDebugData projData = GarneZaPlugin.GetAppPlugin().ProjectData;
                // Chip protection is checked only when the resource model supports this query;
                // otherwise no message is shown.
                var cpq = projData.GetResourceModel(CyResourceType.CY_RESOURCE_TYPE_PREVIEW_USER_MODULES) as ICyM0S8SRQuery;
                byte _cpsr;
                if (cpq != null && cpq.GetChipProtection(out _cpsr).IsOk)
                {
                    // Any bit at or above bit 2 set, for example 0x04 shifted right by 2 giving 1,
                    // triggers the message.
                    if ((_cpsr >> 2) != 0)
                        m_msgMgr.WriteLine(zalroviomsg.chip_prot_not_programmed);
                }
            }
            else
            {
                dbg.ProgrammingDeviceFailed(m_msgMgr, err.Message);
            }

            // Always called last, after the status bar is cleared, so the caller sees
            // IsProgramming as false.
            m_programDoneCb.Invoke(m_programDoneTag, err);
        }

        /// <summary>
        /// The event handler to handle status changes from the programmer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void programmer_StatusChanged(object sender, CyProgramStatusEventArgs e)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<CyProgramStatusEventArgs>(programmer_StatusChanged), sender, e);
                return;
            }
            // Events may still arrive after the bar is removed; those are ignored.
            if (m_progressBar != null)
                m_progressBar.Text = zalroviomsg.interfacemgr_status_program + " - " + e.Status;
        }

        /// <summary>
        /// Removes the 'building' message from the status bar panel
        /// </summary>
        private void RemoveBuildMessage()
        {
            // Callers must ensure the bar exists; a second call would dereference null.
            m_progressBar.Dispose();
            m_progressBar = null;
        }
        #endregion

        #region Delegates

        public delegate void ActionDoneCallback(T tag, CyErr err);
        private delegate void BoolParamDelegate(bool param);
        private delegate void NoParamDelegate();
        private delegate bool NoParamReturnDelegate();

        #endregion
    }
}
