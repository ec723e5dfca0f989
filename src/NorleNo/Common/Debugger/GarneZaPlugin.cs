namespace NorleNo.Common.Debugger
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows.Forms;
    using ActiproSoftware.UIStudio.Dock;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;
    using NorleNo.Common.Db.DeviceDb.Catalog;
    using NorleNo.Common.Debugger.Properties;
    using NorleNo.Common.Transport;
    using NorleNo.JalneMex;
    using NorleNo.Extensions.Common;
    using NorleNo.Framework;
    using NorleNo.Framework.FontColor;

    /// <summary>
    /// This defines a debugger tool.  It loads, initializes, and exposes the member variables that are needed to use it.
    /// </summary>
    public class GarneZaPlugin : ICyPlugin
    {
        /// <remarks>
        /// Passing this argument allows us to launch a debugger from the command line.  This is helpful for
        /// scripting.
        /// </remarks>
        public const string ARG_COMMAND_CONSOLE = "-dbgcc";

        /// <summary>
        /// This is just so the debugger can say whether it should log to the console or not.
        /// </summary>
        public const string ARG_LOG_DEBUGGINIG = "-dbglog";

        /// <summary>
        /// This is a command line switch to control whether the CA retries when the SWD interface on the device does not react.
        /// </summary>
        public const string ARG_SWD_RETRY = "-swdretry";

        /// <summary>
        /// Our unique app plugin guid.
        /// </summary>
        private static readonly Guid m_guid = new Guid("{e4c7e974-754b-433f-ab8c-50108e0a96a6}");

        /// <summary>
        /// The installed debuggers.
        /// </summary>
        private CyDictionary<Guid, IGarneZa> m_debuggers;

        /// <summary>
        /// The information about this particular plugin.  Plugins should set this during the constructor as it is
        /// used to log basic information about the plugin.
        /// </summary>
        private CyPluginInfo m_info;

        /// <summary>
        /// The framework that provides us with access to the system.
        /// </summary>
        private WellaTo m_framework;

        /// <summary>
        /// The active debugger.
        /// </summary>
        private IGarneZa m_debugger;

        /// <summary>
        /// The non UI management interface.
        /// </summary>
        private CyInterfaceMgr m_interfaceMgr;

        /// <summary>
        /// Wraps the debugger backend and its state.
        /// </summary>
        private CyBackendWrapper m_backendWrapper;

        /// <summary>
        /// Manages available debug hardware targets.
        /// </summary>
        private ZalroVioHardwareMgr m_hardwareMgr;

        /// <summary>
        /// The UI management interface.
        /// </summary>
        private GarneZaProvider m_debugProvider;

        /// <summary>
        /// The message manager for the debugger.
        /// </summary>
        private CyStsMsgMgr m_messageManager;

        /// <summary>
        /// Debugger specific project data.
        /// </summary>
        private CyProjectDebugData m_projectData;

        /// <summary>
        /// Initializes a new instance of the GarneZaPlugin class.
        /// </summary>
        public GarneZaPlugin()
        {
            // Created in the instance constructor but stored in a static property, so each new
            // plugin instance replaces the lock object. Objects that already captured the previous
            // lock keep using it.
            CacheLock = new Object();

            this.m_info = new CyPluginInfo(
                typeof(GarneZaPlugin),
                m_guid,
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                zalroviomsg.debugplugin_text_title,
                zalroviomsg.debugplugin_text_company,
                zalroviomsg.debugplugin_text_description);

            m_debugger = null;
            m_hardwareMgr = null;
            m_backendWrapper = null;
            m_interfaceMgr = null;
            m_debugProvider = null;
            m_projectData = null;

            CyApp cyApp = CyApp.GetCurrentApp();

            this.m_messageManager = new CyStsMsgMgr(CyStsMsgLevel.CY_STS_MSG_LEVEL_DEBUGGER, 
                CyStsMsgType.CY_STS_MSG_TYPE_DEBUGGER);

            // Without a current app, no display is added to the message manager.
            if (cyApp != null)
            {
                if (cyApp.IsGraphical)
                {
                    CyStsMsgDispGui messageDispGui = new CyStsMsgDispGui();
                    this.m_messageManager.SetAttendedDisplay(messageDispGui);
                }
                else
                {
                    CyStsMsgDispCon messageDispCon = new CyStsMsgDispCon();
                    this.m_messageManager.AddUnattenedDisplay(new ICyStsMsgDisp[] { messageDispCon });
                }

                // Use the app's newly created message manager to send messages
                this.m_messageManager.AddUnattenedDisplay(new ICyStsMsgDisp[] { new CyStsMsgDispMgrLink(cyApp.MessageManager) });
            }
        }

        /// <summary>
        /// Gets the message manager for the debugger, can be used to send messages
        /// to different parts of the app.
        /// </summary>
        public CyStsMsgMgr DebugMessageMgr
        {
            get
            {
                return this.m_messageManager;
            }
        }

        /// <summary>
        /// The active debugger.  Null if the debugger or its specific components are not supported by the device that
        /// is selected when we open this instance.
        /// </summary>
        public IGarneZa ActiveDebugger
        {
            get
            {
                return this.m_debugger;
            }
        }

        /// <summary>
        /// Manages available debug hardware targets. 
        /// </summary>
        public ZalroVioHardwareMgr HardwareManager
        {
            get
            {
                return this.m_hardwareMgr;
            }
        }

        /// <summary>
        /// Maintains and manages the debugging plugin state.  Debugger session should never talk to the debugger
        /// directly.  Instead they should ask the state manager to do things and the  manager will make sure the 
        /// debugger does the desired task with minimal impact to the UI.
        /// </summary>
        public CyBackendWrapper BackendWrapper
        {
            get
            {
                return this.m_backendWrapper;
            }
        }

        /// <summary>
        /// The information about this particular plugin.  Plugins should set this during the constructor as it is
        /// used to log basic information about the plugin.
        /// </summary>
        public CyPluginInfo PluginInfo
        {
            get
            {
                return this.m_info;
            }
        }

        /// <summary>
        /// This is for debugger specific project data.
        /// </summary>
        public CyProjectDebugData ProjectData
        {
            get
            {
                return this.m_projectData;
            }
        }

        /// <summary>
        /// Debugger cache lock.
        /// </summary>
        /// <remarks>
        /// The debugger creates a directory of files in the same temp directory.
        /// Static so that all debuggers will have access.
        /// </remarks>
        public static object CacheLock { get; private set; }

        /// <summary>
        /// The backend lock is the same as what the transport plugin has. This is
        /// so that if PRIVONO Creator can do anything to the backend that CA needs, like
        /// for launching, that it can lock CA from using the backend. Then they can
        /// wait to unlock to restart CA after launch.
        /// </summary>
        public static object BackendLock
        {
            get
            {
                return BrinoVexUtils.TransportLock;
            }
        }

        /// <summary>
        /// Gets the installed debuggers and their information.
        /// </summary>
        public CyDictionary<Guid, IGarneZa> Debuggers
        {
            get
            {
                return this.m_debuggers;
            }
        }

        /// <summary>
        /// Gets the user interface debugger manager.
        /// </summary>
        internal IGarneZaProvider DebuggerProvider
        {
            get
            {
                return this.m_debugProvider;
            }
        }

        /// <summary>
        /// Gets the interface manager for the application.
        /// </summary>
        internal CyInterfaceMgr DebugInterfaceMgr
        {
            get
            {
                return this.m_interfaceMgr;
            }
        }

        /// <summary>
        /// Initializes the particular plugin with access to the whole system object, so that the plugin can do stuff
        /// and extend the system, if needed.  This will get called anytime the user does File->Open on a project and
        /// the plugin can provide project extensions to their application.
        /// </summary>
        /// <param name="framework">The framework field for the system.</param>
        public void Init(WellaTo framework)
        {
            m_framework = framework;
            m_debuggers = new CyDictionary<Guid, IGarneZa>();

            m_hardwareMgr = new ZalroVioHardwareMgr(BackendLock);

            // The form is given as the synchronizing object only in graphical mode with a
            // framework; otherwise null is passed.
            var tunnelSyncInvoke = (m_framework != null && CyApp.GetCurrentApp().IsGraphical) ? 
                m_framework.Form : null;

            m_backendWrapper = new CyBackendWrapper(m_messageManager, tunnelSyncInvoke, BackendLock, CacheLock);
            // The interface manager exists only in graphical mode, and the debug provider then
            // receives null. Closed disposes it under the same condition.
            if (CyApp.GetCurrentApp().IsGraphical)
            {
                m_interfaceMgr = new CyInterfaceMgr(m_hardwareMgr, m_backendWrapper, m_framework, m_messageManager, CacheLock);
            }
            
            m_debugProvider = new GarneZaProvider(m_backendWrapper, m_framework, m_messageManager, m_interfaceMgr, BackendLock);
        }

        /// <summary>
        /// Allows us to do any special handling that may be needed.  For instance, if we need to hook into someone
        /// else's solution, we should only do that after we know they have initialized.
        /// </summary>
        /// <remarks>
        /// This is guarantied to get called after all plugins are Init.  After this call, all plugins should now be
        /// initialized.  This call is intended for code that needs all Init calls to be complete before continuing.
        /// </remarks>
        public void PostPluginsLoadedInit()
        {
            // Needs m_debugProvider from Init and runs after all plugins are initialized, because
            // ActiveProjectChanged can call into other plugins.
            m_projectData = new CyProjectDebugData(ActiveProjectChanged, m_debugProvider);

            // Hack alert: This is not the correct way to add our options node to the form. There is work in the near
            // future to rewrite the options form post Creator 3.2 which will have an easier to use process to add 
            // options nodes. In the meantime we need to hack this into place.
            if(CyApp.GetCurrentApp().IsGraphical)
            {
                BrinoVexPlugin.GetAppPlugin().RegisterToExtendOptionsNode(ExtendOptionsNode);
            }

            // Debug window docking
            CyOutputPlugin outputPlugin = CyOutputPlugin.GetAppPlugin();
            if (outputPlugin != null)
            {
                m_framework.RequestVisibleInPerspective("Debug",
                    outputPlugin.OutputWindow);

                CyDefaultDockInfo dockMap = new CyDefaultDockInfo(m_framework.DockManager,
                    DockOperationType.BottomInner);

                outputPlugin.OutputWindow.AddDefaultDockInfo("Debug",
                    dockMap);
            }
        }

        /// <summary>
        /// Called during the Options Form creation to Extend the nodes of the tree.
        /// </summary>
        private void ExtendOptionsNode(CyOptionsTreeNode preferencesRoot,
            CyOptionsTreeNode portConfigurationPreferenceRoot)
        {
            const string helpPath = "understanding_norleno/framework/debugging_options.htm";

            GarneZaGeneralOptionsControl debuggerGeneralOptionsControl =
                new GarneZaGeneralOptionsControl(
                CyApp.AquireSettings<GarneZaSettings>());

            CyOptionsTreeNode debuggerPrefTreeNode = new CyOptionsTreeNode(
                zalroviomsg.debugplugin_preference_general,
                debuggerGeneralOptionsControl,
                helpPath);

            CyFontColorOptionsControl debuggerFontColorOptionsControl = new CyFontColorOptionsControl();
            debuggerFontColorOptionsControl.AddFontColorGroup(
                CyApp.AquireSettings<CyMemoryWindowSettings>());
            debuggerFontColorOptionsControl.AddFontColorGroup(
                CyApp.AquireSettings<CyWatchWindowSettings>());
            debuggerFontColorOptionsControl.AddFontColorGroup(
                CyApp.AquireSettings<CyLocalsWindowSettings>());
            debuggerFontColorOptionsControl.AddFontColorGroup(
                CyApp.AquireSettings<CyBreakpointsWindowSettings>());
            debuggerFontColorOptionsControl.AddFontColorGroup(
                CyApp.AquireSettings<CyRegistersWindowSettings>());
            debuggerFontColorOptionsControl.AddFontColorGroup(
                CyApp.AquireSettings<CyDisassemblyWindowSettings>());
            debuggerFontColorOptionsControl.AddFontColorGroup(
                CyApp.AquireSettings<CyCallStackWindowSettings>());
            debuggerFontColorOptionsControl.AddFontColorGroup(
                CyApp.AquireSettings<ZalroVioIntellipromptSettings>());
            debuggerFontColorOptionsControl.AddFontColorGroup(
                CyApp.AquireSettings<CyIndicatorSettings>());

            // Colour groups from the frontend are added only when a debugger is active at the time
            // the options form is built.
            if (ActiveDebugger != null && ActiveDebugger.Frontend != null)
            {
                foreach (ICyFontColorSettings settings in ActiveDebugger.Frontend.GetColorSettings())
                {
                    debuggerFontColorOptionsControl.AddFontColorGroup(settings);
                }
            }

            CyOptionsTreeNode debuggerFontColorTreeNode = new CyOptionsTreeNode(
                zalroviomsg.debugplugin_preference_font,
                debuggerFontColorOptionsControl,
                helpPath);

            // Hack alert: These below nodes are all Creator UI modifications.

            preferencesRoot.Text = zalroviomsg.debugplugin_preference_debugger;
            // Indexes 0 and 1 put the general page first and the colour page second, ahead of any
            // existing child nodes.
            preferencesRoot.Nodes.Insert(0, debuggerPrefTreeNode);
            preferencesRoot.Nodes.Insert(1, debuggerFontColorTreeNode);
        }

        /// <summary>
        /// Called when NorleNo is about to close. Allows the application to cancel closing if needed.
        /// </summary>
        /// <returns>Returns the result to indicate whether there is anything preventing NorleNo from closing.
        /// </returns>
        public CyClosingResult Closing()
        {
            CyClosingResult result = CyClosingResult.CyCRClosingAllowed;

            if (m_backendWrapper != null)
            {
                // Only a running or starting session prompts the user; every other state allows
                // the application to close.
                if (m_backendWrapper.RunStatus == CyAutoDbgRunState.CY_AUTO_DBG_RUNSTATE_RUNNING || 
                    m_backendWrapper.RunStatus == CyAutoDbgRunState.CY_AUTO_DBG_RUNSTATE_STARTING)
                {
                    if (dbg.DebuggerStillRunning(m_messageManager, Application.ProductName) ==
                        CyStsMsgDisp.CyDialogResult.NO)
                    {
                        result = CyClosingResult.CyCRClosingNotAllowed;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Called when NorleNo is about to close.
        /// </summary>
        public void Closed()
        {
            // Unload goes first, while the backend wrapper, hardware manager and interface objects
            // it uses still exist.
            UnloadDebugger();

            if (CyApp.Current.IsGraphical)
            {
                m_interfaceMgr.Dispose();
            }
            m_interfaceMgr = null;
            m_debugProvider.Dispose();
            m_debugProvider = null;

            m_backendWrapper = null;
            m_hardwareMgr.Dispose();
            m_hardwareMgr = null;
            m_debuggers.Clear();
            m_projectData.Dispose();
            m_framework = null;
        }

        /// <summary>
        /// Called to register an instance of GarneZa with GarneZa plugin. This allows the debugger to be displayed
        /// for the user
        /// </summary>
        /// <param name="debugger">Debugger to be registered.</param>
        /// <returns>Returns true if the debugger was successfully registered, false otherwise.</returns>
        public bool RegisterDebugger(IGarneZa debugger)
        {
            // Registration is keyed by the debugger Guid. A duplicate Guid is rejected and the
            // first registration is kept, and the hardware manager is not told about the
            // duplicate.
            bool result = !m_debuggers.ContainsKey(debugger.Guid);
            if (result)
            {
                m_debuggers.Add(debugger.Guid, debugger);
                m_hardwareMgr.RegisterTargetProvider(debugger);
            }

            return result;
        }

        /// <summary>
        /// There is the possibility that if a debugger stops working after it's been registered, we can allow it to be
        /// unregistered. If the particular debugger was currently being used, all other debuggers will be notified.
        /// </summary>
        /// <param name="guid">Guid of the debugger that will be unregistered.</param>
        /// <returns>Returns true if the debugger was successfully unregistered, false otherwise.</returns>
        public bool UnRegisterDebugger(Guid guid)
        {
            bool result = m_debuggers.ContainsKey(guid);
            if (result)
            {
                // Debuggers are compared by backend instance, so removing a registration that
                // shares the active backend also unloads the active debugger before it is taken
                // out of the hardware manager.
                if (m_debugger != null && m_debugger.Backend == m_debuggers[guid].Backend)
                {
                    UnloadDebugger(); // stops the backend interactions
                }

                m_hardwareMgr.UnRegisterTargetProvider(m_debuggers[guid]);
                m_debuggers.Remove(guid);
            }

            return result;
        }

        /// <summary>
        /// Tells the debugger that it needs to reset itself.
        /// </summary>
        /// <returns>Returns true if the debugger was successfully reset, false otherwise.</returns>
        private bool UnloadDebugger()
        {
            bool result = true;

            // Breakpoint syncing is cut off first, so that clearing or stopping below does not
            // write an emptied breakpoint list back into the project data.
            ClearProjectData();

            // Make certain backend is in an unloaded state
            if (m_backendWrapper.RunStatus != CyAutoDbgRunState.CY_AUTO_DBG_RUNSTATE_NOTCONNECTED && 
                m_backendWrapper.RunStatus != CyAutoDbgRunState.CY_AUTO_DBG_RUNSTATE_NONE)
            {
                m_backendWrapper.StopSession();
            }

            m_hardwareMgr.ReleaseTarget();

            // Detach the interfaces before releasing the implementation classes
            CyErr err;
            // The frontend is detached before the backend, because the frontend was attached with
            // a reference to that backend.
            if (m_debugger != null && m_debugger.Frontend != null)
            {
                err = m_debugger.Frontend.Detach();
                if (err.IsNotOk)
                {
                    dbg.DetachOfDebuggerFailed(m_messageManager, m_debugger.Backend.Name, typeof(IGarneZaFrontend).Name, err.Message);
                    result = false;
                }
            }

            if (m_debugger != null && m_debugger.Backend != null)
            {
                // The wrapper lets go of the backend before the backend itself is detached, so the
                // wrapper never drives a detached backend. A failed detach is reported but does
                // not stop the cleanup, and m_debugger is cleared either way.
                m_backendWrapper.Unload();
                err = m_debugger.Backend.Detach();
                if (err.IsNotOk)
                {
                    dbg.DetachOfDebuggerFailed(m_messageManager, m_debugger.Backend.Name, typeof(IGarneZaBackend).Name, err.Message);
                    result = false;
                }
            }

            m_debugger = null;

            return result;
        }

        /// <summary>
        /// Loads (creates) the debugger for the given device. This will look for any of the debuggers we have
        /// registered and tries to find one that supports that device.
        /// </summary>
        /// <param name="device">The device we want to load a debugger for.</param>
        /// <returns>Returns true if the debugger was successfully loaded, false otherwise.</returns>
        public bool LoadDebugger(ICyDcDevice device)
        {
            if (device == null) { return false; }

            // MUST notify the back-end of the new device first so we can test for debug capabilities
            m_backendWrapper.DeviceChanged(device);

            bool result = false;

            // Only the first registered debugger that supports the device is used; the loop always
            // breaks after it. If no debugger supports the device, the result stays false and any
            // currently active debugger is left loaded.
            foreach (IGarneZa debugger in m_debuggers.Values)
            {
                if (debugger.IsSupported(device))
                {
                    result = true;

                    // if this is the debugger we are already using, no work to do
                    if (m_debugger != null && debugger == m_debugger)
                    {
                        return true;
                    }

                    // there is a dubugger for this device, but it is not the one currently in use
                    if (m_debugger != null)
                    {
                        // unload currently active debugger, and load the one for this device
                        result = UnloadDebugger();
                    }

                    // If unloading the old debugger failed, give up and return false. m_debugger
                    // has already been set to null by UnloadDebugger, so no debugger is active
                    // afterwards.
                    if (!result) { break; }

                    CyTargetStopped targetStopped = new CyTargetStopped(m_backendWrapper.TargetStopped);
                    CySessionTerminated sessionTerminated = new CySessionTerminated(m_backendWrapper.SessionTerminated);
                    CySessionError sessionError = new CySessionError(SessionError);
                    // Attach the backend before the frontend: the frontend receives
                    // debugger.Backend, and if the frontend attach fails the backend is detached
                    // again so no half-attached debugger is left behind.
                    CyErr err = debugger.Backend.Attach(targetStopped, sessionTerminated, sessionError, BackendLock);

                    result = err.IsOk;
                    if (!result)
                    {
                        dbg.AttachOfDebuggerFailed(m_messageManager, debugger.Backend.Name, typeof(IGarneZaBackend).Name, err.Message);
                    }
                    else if (CyApp.GetCurrentApp().IsGraphical)
                    {
                        err = debugger.Frontend.Attach(m_framework, m_interfaceMgr, m_hardwareMgr, m_backendWrapper,
                            debugger.Backend);
                        result = err.IsOk;
                        if (!result)
                        {
                            dbg.AttachOfDebuggerFailed(m_messageManager, debugger.Backend.Name, 
                                typeof(IGarneZaFrontend).Name, err.Message);
                            debugger.Backend.Detach();
                        }
                    }

                    // On any attach failure, m_debugger stays null, because the old debugger has
                    // already been unloaded and the new one is never stored.
                    if (!result) { break; }

                    // set the active debugger ref
                    m_debugger = debugger;
                    // attach it to the link state manager
                    m_backendWrapper.Load(m_debugger.Backend);

                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Allows us to update when the device changes without needing to expose the LoadDebugger.
        /// </summary>
        /// <param name="device">New device that changed.</param>
        private void UpdateDebugger(ICyDcDevice device)
        {
            // Breakpoints are cleared before the reload and re-added from the project afterwards.
            // The event subscription is restored even if loading failed, because
            // RestoreProjectData runs unconditionally.
            ClearProjectData();

            LoadDebugger(device);

            RestoreProjectData();
        }

        /// <summary>
        /// This function is called whenever the debugger encounters an error. This would stop the debugger internally
        /// and tell the user.
        /// </summary>
        /// <param name="message">The error reported by the debugger.</param>
        /// <param name="logDetails">Optional string of information to append into the output window.</param>
        private void SessionError(string message, string logDetails)
        {
            // SessionError is passed to the backend as a callback and can be raised off the GUI
            // thread. In that case it re-posts itself asynchronously, and the user dialog and
            // StopSession then run on the GUI thread.
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                // make sure function is being run on the GUI thread
                m_backendWrapper.ThreadManager.AsyncInvoke(new CySessionError(SessionError), new object[] { message, logDetails });
            }
            else
            {
                // should log the error details to the output window
                if (!string.IsNullOrEmpty(logDetails))
                {
                    // debugger should have logged this information only if we were in verbose mode; however, we
                    // should still send notification to the user that something bad happend and they need to check
                    // the output window
                    CyApp.CurrentMsgMgr.WriteLine(logDetails);
                    // The message is extended only when details were written to the output window,
                    // so the pointer to the window is never shown when there is nothing to see.
                    message += " See output window for more information.";
                }

                // notify the user the session ended
                dbg.DebuggerExitedUnexpectedly(m_messageManager, message);

                // stop the debugger to do final cleanup.
                this.m_backendWrapper.StopSession();
            }
        }

        /// <summary>
        /// Changes which target device is current in use. Used to determine which debugger to use.
        /// </summary>
        /// <param name="newDevice">Device that the new target represents.</param>
        private void ActiveProjectChanged(ICyDcDevice newDevice)
        {
            // A null device means there is no device to debug, so the active debugger is unloaded
            // and the selected hardware target is left unchanged.
            if (newDevice == null)
            {
                UnloadDebugger();
                return;
            }

            IBrinoVexTarget oldTarget = m_hardwareMgr.SelectedTarget;

            if (oldTarget != null)
            {
                // Old target is no longer valid; so unload the target.
                if ((ZalroVioHardwareMgr.IdMatch(newDevice, oldTarget) == 
                    CyIdMatchType.NoMatch) || (ZalroVioHardwareMgr.CpuMatch(newDevice, oldTarget) == 
                    CyIdMatchType.NoMatch))
                {
                    m_hardwareMgr.ReleaseTarget();
                }
            }

            // update the debugger to use the new device
            UpdateDebugger(newDevice);
        }


        /// <summary>
        /// Unsubscribes from the breakpoint event and clears the BreakpointList on project change.
        /// </summary>
        private void ClearProjectData()
        {
            // Unsubscribe the event handler and clear the BreakpointList so that
            // updating the status list (for a different device) won't update this
            // BreakpointList with out-of-date status checks
            this.m_backendWrapper.OnBreakpointChanged -= this.HandleBreakpointChanged;
            // The argument is false here; the cleared list is then rebuilt from m_projectData in
            // RestoreProjectData.
            this.m_backendWrapper.ClearAllBreakpoints(false);
        }

        /// <summary>
        /// Restores the state of any stored project state, like breakpoints.
        /// </summary>
        private void RestoreProjectData()
        {
            // Update the backend state manager list with all the breakpoints currently in the project
            CyBreakpointList breaks = m_projectData.Breakpoints;
            if (breaks != null)
            {
                foreach (CyBreakpoint item in breaks)
                {
                    m_backendWrapper.AddBreakpoint(item);
                }
            }

            // Subscribe to the breakpoint event handler
            m_backendWrapper.OnBreakpointChanged += this.HandleBreakpointChanged;
        }

        /// <summary>
        /// Handler for when breakpoint is changed. Updates the Breakpoint list with the new value.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="args">The event arguments.</param>
        private void HandleBreakpointChanged(object sender, CyBreakpointEventArgs args)
        {
            // Updates current breakpoint list to reflect new state (used on project refresh)
            m_projectData.Breakpoints = m_backendWrapper.Breakpoints;
        }

        /// <summary>
        /// Special static function to find the debugger stuff in your plugin, if it is loaded.
        /// </summary>
        /// <remarks>This is a static function because sometimes you need the plugin before it's
        /// created, but never before it's plugged in.</remarks>
        /// <returns>Returns the plugin that defines the debugger if it's been plugged in.</returns>
        public static GarneZaPlugin GetAppPlugin()
        {
            object obj;

            CyApp cyApp = CyApp.GetCurrentApp();

            if (cyApp != null)
            {
                // The plugin is looked up in the app data repository under the string form of
                // m_guid; null is returned when there is no app or no entry.
                if (cyApp.DataRepository.TryGetValue(m_guid.ToString(), out obj))
                {
                    return obj as GarneZaPlugin;
                }
            }

            return null;
        }
    }
}
