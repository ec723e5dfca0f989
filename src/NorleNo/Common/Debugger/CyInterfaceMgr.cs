/*
 * Builds and drives the debugger's user interface: the Debug menus, the debug toolbar, keyboard
 * shortcuts and the debugger tool windows, and routes their commands to the backend wrapper, the
 * programmer and the hardware manager. The constructor registers the command handlers before it
 * creates the menus and toolbar, and IsValid decides for each command ID whether its item is
 * enabled, mostly from the backend run state. Starting a session flows through SelectDevice,
 * Startup, the programmer and ProgramDoneCb to StartSession. The backend's state-change event then
 * switches the perspective, toolbars, status messages and windows, after being re-posted to the
 * thread manager's thread when needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.JalneMex;
using NorleNo.Common.Debugger.Extensions.Components;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;
using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.UIStudio.Bar;
using System.Drawing;
using NorleNo.Common.Debugger;
using System.IO;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Serves as the command target for every ID it registers with the framework, so the single
    /// UnregisterAllCommandHandlers call in Dispose removes all of them at once. It owns the tool
    /// windows it creates and disposes them, but it only borrows the shared output window.
    /// </summary>
    public class CyInterfaceMgr : IDisposable, ICyCommandTarget
    {

        /// <summary>
        /// The memory and watch counts size the command ID arrays, the window slot arrays and the
        /// submenu entries. Their shortcuts use a digit key, so windows are numbered 1 to 4.
        /// </summary>
        const int NUM_MEMORY_WINDOWS = 4;
        const int NUM_WATCH_WINDOWS = 4;

        /// <summary>
        /// The fixed GUID gives the debug toolbar a stable identity, which m_debug_toolbar_id
        /// passes to the framework when the toolbar is created.
        /// </summary>
        private static readonly Guid m_toolbar_guid = new Guid("5F190449-8501-4260-9E83-D8D2E454F15B");
        private static readonly CyUniqueID m_debug_toolbar_id = new CyUniqueID("Debugger", m_toolbar_guid, "Debugger");

        /// <summary>
        /// This popup is merged into the debug perspective's menu bar; GetPerspective maps it to
        /// PERSPECTIVE_NAME when AddCommandItem or RemoveCommandItem reloads perspectives.
        /// </summary>
        public BarPopupButtonLink SessionCmdLink { get; private set; }

        /// <summary>
        /// This popup is merged into the default perspective (the empty name); GetPerspective maps
        /// it to an empty string.
        /// </summary>
        public BarPopupButtonLink NoSessionCmdLink { get; private set; }

        public BarPopupButtonLink SessionWindowsCmdLink { get; private set; }

        public BarPopupButtonLink NoSessionWindowsCmdLink { get; private set; }

        private BarPopupButtonLink BreakpointsMenu { get; set; }

        private BarPopupButtonLink MemoryMenu { get; set; }

        private BarPopupButtonLink WatchMenu { get; set; }

        /// <summary>
        /// The localized debug title doubles as the perspective name given to StartNewPerspective
        /// and to RequestMenuMerge. This is why the session menu appears only inside the
        /// perspective that HandleDebugStateChanged starts.
        /// </summary>
        private static readonly string PERSPECTIVE_NAME = zalroviomsg.interfacemgr_title_debug;

        private const string CMD_CATEGORY = "Debug";
        /// <summary>
        /// Each command ID is obtained once from a category and a name. The same instance is used
        /// to register its handler, to build its button and to look up its dispatcher in IsValid.
        /// </summary>
        private static readonly CyCommandID m_selectTarget = CyCommandID.ObtainID("Debug", "Select Target");
        private static readonly CyCommandID m_attachTarget = CyCommandID.ObtainID("Debug", "Attach Target");
        private static readonly CyCommandID m_showCurrentLine = CyCommandID.ObtainID("Debug", "Show Current Line");

        private static readonly CyCommandID m_dbgStart = CyCommandID.ObtainID("Debug", "Start Debugging");
        private static readonly CyCommandID m_dbgStartNoProg = CyCommandID.ObtainID("Debug", "Start Debug wo Prog");
        private static readonly CyCommandID m_debugStop = CyCommandID.ObtainID("Debug", "Stop Debugging");
        private static readonly CyCommandID m_debugContinue = CyCommandID.ObtainID("Debug", "Continue");
        private static readonly CyCommandID m_StepInto = CyCommandID.ObtainID("Debug", "Step Into");
        private static readonly CyCommandID m_stepOver = CyCommandID.ObtainID("Debug", "Step Over");
        private static readonly CyCommandID m_stepOut = CyCommandID.ObtainID("Debug", "Step Out");
        private static readonly CyCommandID m_debugBreak = CyCommandID.ObtainID("Debug", "Break");
        private static readonly CyCommandID m_debugRebuildRun = CyCommandID.ObtainID("Debug", "Rebuild Run");
        private static readonly CyCommandID m_debugRestart = CyCommandID.ObtainID("Debug", "Reset");

        private static readonly CyCommandID m_bptToggle = CyCommandID.ObtainID("Debug", "Bpt Toggle");
        private static readonly CyCommandID m_bptTempToggle = CyCommandID.ObtainID("Debug", "Bpt Temp Toggle");
        private static readonly CyCommandID m_bptDeleteAll = CyCommandID.ObtainID("Debug", "Bpt Delete All");
        private static readonly CyCommandID m_bptEnDisAll = CyCommandID.ObtainID("Debug", "Toggle All Bpts");
        private static readonly CyCommandID m_bptFileLine = CyCommandID.ObtainID("Debug", "Bpt File Line");
        private static readonly CyCommandID m_intEnDis = CyCommandID.ObtainID("Debug", "Toggle Global Interrupt");

        private static readonly CyCommandID m_bptVarWatchpoint = CyCommandID.ObtainID("Debug", "Bpt Watchpoint");
        private static readonly CyCommandID m_bptMemWatchpoint = CyCommandID.ObtainID("Debug", "Bpt MemWatchpoint");
        private static readonly CyCommandID m_bptFunction = CyCommandID.ObtainID("Debug", "Bpt Function");
        private static readonly CyCommandID m_bptAddress = CyCommandID.ObtainID("Debug", "Bpt Address");
        private static readonly CyCommandID m_bptTypeMenuId = CyCommandID.ObtainID("Debug", "New Bpt");
        private static readonly CyCommandID m_noSessionWindowsId = CyCommandID.ObtainID("Debug", "NoSessionWindow");
        private static readonly CyCommandID m_sessionWindowsId = CyCommandID.ObtainID("Debug", "SessionWindow");
        private static readonly CyCommandID m_noSessionMenuId = CyCommandID.ObtainID("Debug", "NoSessionMenu");
        private static readonly CyCommandID m_sessionMenuId = CyCommandID.ObtainID("Debug", "SessionMenu");
        private static readonly CyCommandID m_bptMenuId = CyCommandID.ObtainID("Debug", "Breakpoints");
        private static readonly CyCommandID m_componentMenuId = CyCommandID.ObtainID("Debug", "Components");
        private static readonly CyCommandID m_watchMenuId = CyCommandID.ObtainID("Debug", "Watch");
        private static readonly CyCommandID m_memoryMenuId = CyCommandID.ObtainID("Debug", "Memory");
        private static readonly CyCommandID m_registersMenuId = CyCommandID.ObtainID("Debug", "Registers");
        private static readonly CyCommandID m_callstackMenuId = CyCommandID.ObtainID("Debug", "CallStack");
        private static readonly CyCommandID m_localsMenuId = CyCommandID.ObtainID("Debug", "Locals");
        private static readonly CyCommandID m_disassemblyMenuId = CyCommandID.ObtainID("Debug", "Disassembly");
        private static readonly CyCommandID m_outputMenuId = CyCommandID.ObtainID("Debug", "Output");
        private static readonly CyCommandID m_programmerMenuId = CyCommandID.ObtainID("Debug", "Programmer");
        private static readonly CyCommandID m_selectAndDebugId = CyCommandID.ObtainID("Debug", "SelectTargetAndDebug");
        private static readonly CyCommandID m_selectAndProgramId = CyCommandID.ObtainID("Debug", "SelectTargetAndProgram");

        public static readonly CyCommandID RefreshMenuId = CyCommandID.ObtainID("Debug", "Refresh");

        /// <summary>
        /// m_logMgr receives the Starting and Finished log actions for programming, debugging and
        /// perspective switches.
        /// </summary>
        private CyLogMgr m_logMgr;
        private WellaTo m_framework;
        private CyBackendWrapper m_backendWrapper;
        /// <summary>
        /// m_breakpointMenu is shared by the indicator manager, the disassembly view and the
        /// breakpoints view, and is disposed and cleared in Dispose.
        /// </summary>
        private CyBreakpointMenu m_breakpointMenu;
        private ZalroVioHardwareMgr m_hardwareMgr;
        private CyIndicatorManager m_indicatorMgr;
        private CyComponentDebugMgr m_compMgr = null;
        private CyStsMsgMgr m_msgMgr;
        private CyProgrammer m_programmer;
        private CyStsMsgDispOutputLog m_debugStsMsgLog;

        /// <summary>
        /// For each button added through AddCommandItem, this keeps the popup menu and the exact
        /// link created in it, so RemoveCommandItem can take out those links and no others.
        /// </summary>
        private NorleNo.Common.Base.CyDictionary<CyButtonCommand, CyPair<BarPopupButtonLink, BarCommandLink>[]> m_addedButtons;

        private CyDockableToolBar m_toolbar;
        /// <summary>
        /// There are three status bar sections: the run message lasts for the session, the halt
        /// message appears while halted, and the debug message appears while a start is in
        /// progress. Each is disposed before it is replaced, so at most one of each is shown.
        /// </summary>
        private CyStatusBarMessageSection m_statusbarRun;
        private CyStatusBarMessageSection m_statusbarHalt;
        private CyStatusBarMessageSection m_statusbarDebug;
        /// <summary>
        /// m_titlebar holds the secondary title text added on Started and disposed on Stopped.
        /// </summary>
        private NorleNoTitleBarText m_titlebar;

        private object m_cacheLock;

        private ImageList m_toolWindowImages;
        /// <summary>
        /// m_debuggerOpened becomes true on the first Started state. Dispose reads it to decide
        /// whether to open and immediately close the debug perspective once.
        /// </summary>
        private bool m_debuggerOpened;

        /// <summary>
        /// Index i holds the command ID of window i + 1; OpenMemoryWindowCommand and
        /// OpenWatchWindowCommand find their slot by comparing against these arrays.
        /// </summary>
        private CyCommandID[] m_memory_ids;
        private CyCommandID[] m_watch_ids;

        /// <summary>
        /// The slots start as null and are filled the first time their window is opened. After that
        /// a window is reactivated, not recreated, and Dispose disposes every slot that is not
        /// null.
        /// </summary>
        private ZalroVioToolWindow<CyMemoryView>[] m_memoryWindows;
        private ZalroVioToolWindow<CyWatchView>[] m_watchWindows;
        private ZalroVioToolWindow<CyRegistersView> m_registersWindow = null;
        private ZalroVioToolWindow<CyBreakpointMgrView> m_breakpointsWindow = null;
        private ZalroVioToolWindow<CyCallStackView> m_callstackWindow = null;
        private ZalroVioToolWindow<CyLocalsView> m_localsWindow = null;
        private ZalroVioToolWindow<CyDisassemblyView> m_disassemblyWindow = null;
        private CyOutputToolWindow m_output_window;
        private CySelectDebugTargetForm m_selectTargetForm;

        /// <summary>
        /// m_dispatchMap is filled by IsValid the first time an ID is queried. The cached
        /// dispatcher keeps its delegate, so the run-state test is evaluated again on every later
        /// call.
        /// </summary>
        private CyDictionary<CyCommandID, CyIsValidDispatch> m_dispatchMap;
        /// <summary>
        /// m_debuggerStartTime is set when the session starts and paired with the stop time when
        /// the session length is reported to the data reporter.
        /// </summary>
        private DateTime m_debuggerStartTime;

        private CyButtonCommand m_btnProgrammer;
        private CyButtonCommand m_btnSelectTarget;
        private CyButtonCommand m_btnAttachTarget;
        private CyButtonCommand m_btnShowCurrentLine;
        private CyButtonCommand m_btnStart;
        private CyButtonCommand m_btnStartNoProg;
        private CyButtonCommand m_btnStop;
        private CyButtonCommand m_btnStepInto;
        private CyButtonCommand m_btnStepOver;
        private CyButtonCommand m_btnStepOut;
        private CyButtonCommand m_btnBreak;
        private CyButtonCommand m_btnContinue;
        private CyButtonCommand m_btnRebuildRun;
        private CyButtonCommand m_btnRestart;
        private CyButtonCommand m_btnFileLineBpt;
        private CyButtonCommand m_btnVarWatchpoint;
        private CyButtonCommand m_btnMemWatchpoint;
        private CyButtonCommand m_btnFuncBpt;
        private CyButtonCommand m_btnAddrBpt;
        private CyButtonCommand m_btnToggleBpt;
        private CyButtonCommand m_btnToggleTempBpt;
        private CyButtonCommand m_btnDeleteAllBpt;
        private CyButtonCommand m_btnBptEnableDisable;
        private CyButtonCommand m_btnManageBpt;
        private CyButtonCommand m_btnRefreshCmd;
        private CyButtonCommand m_btnIntEnableDisable;
        private CyButtonCommand m_btnSelectAndDebug;
        private CyButtonCommand m_btnSelectAndProgram;

        /// <summary>
        /// The locals window serves as the default dock reference for the watch, registers and
        /// memory windows, and the output window (InfoDock) serves the call stack and breakpoints
        /// windows.
        /// </summary>
        public IDockObject DataDock { get { return m_localsWindow; } }

        public IDockObject InfoDock { get { return m_output_window; } }

        internal bool IsProgramming { get { return m_programmer.IsProgramming; } }

        internal CyIndicatorManager AutoDbgBrkPtMgr { get { return m_indicatorMgr; } }

        internal System.Collections.Generic.IEnumerable<NorleNo.Common.Debugger.CyBreakpoint> AutoDbgBreakPoints { get { return m_backendWrapper.Breakpoints; } }

        /// <summary>
        /// CallStackWindow returns null until the call stack window has been opened once; the same
        /// holds for DisassemblyWindow.
        /// </summary>
        internal CyCallStackView CallStackWindow
        {
            get
            {
                return (m_callstackWindow != null) ? m_callstackWindow.CoreControl : null;
            }
        }

        internal int WatchWindowCount { get { return NUM_WATCH_WINDOWS; } }

        internal CyDisassemblyView DisassemblyWindow
        {
            get
            {
                return (m_disassemblyWindow != null) ? m_disassemblyWindow.CoreControl : null;
            }
        }

        /// <summary>
        /// The settings object is fetched from the application on each access, so changes made
        /// while a session runs are seen at the next check.
        /// </summary>
        private Properties.GarneZaSettings GeneralSettings
        {
            get { return CyApp.AquireSettings<Properties.GarneZaSettings>(); }
        }

        /// <summary>
        /// The steps run in a fixed order. Image strips are registered first because buttons look
        /// up their images, the ID arrays are filled before handlers are registered, and the locals
        /// window is created after the output window is obtained because it docks against it. The
        /// debug output pane is attached last.
        /// </summary>
        public CyInterfaceMgr(ZalroVioHardwareMgr hwMgr, CyBackendWrapper backendWrapper, WellaTo framework, CyStsMsgMgr messageMgr, object cacheLock)
        {
            m_logMgr = CyApp.GetCurrentApp().LogMgr;
            m_dispatchMap = new CyDictionary<CyCommandID, CyIsValidDispatch>();
            m_framework = framework;
            m_backendWrapper = backendWrapper;
            m_breakpointMenu = new CyBreakpointMenu(m_framework, m_backendWrapper);
            m_hardwareMgr = hwMgr;
            m_cacheLock = cacheLock;
            m_indicatorMgr = new CyIndicatorManager(m_framework, m_backendWrapper, m_breakpointMenu);
            m_msgMgr = messageMgr;
            m_debuggerOpened = false;
            // The strips must be known to the framework before CreateButtonLinks runs, because
            // CreateBtnCmd passes each image's index and ID.
            GarneZaImage.AddImageStrips(m_framework.ImageStrips);

            m_toolWindowImages = new ImageList();
            m_toolWindowImages.Images.AddStrip(GarneZaImage.BreakpointWindow.ImageList);

            m_addedButtons = new CyDictionary<CyButtonCommand, CyPair<BarPopupButtonLink, BarCommandLink>[]>();

            m_programmer = new CyProgrammer(m_framework, m_backendWrapper, m_hardwareMgr, m_msgMgr);

            // IDs are numbered from 1 but stored from 0; for example, i = 1 obtains ("WatchMenu",
            // "1") and stores it at index 0.
            m_watch_ids = new CyCommandID[NUM_WATCH_WINDOWS];
            for (int i = 1; i <= NUM_WATCH_WINDOWS; i++)
            {
                m_watch_ids[i-1] = CyCommandID.ObtainID("WatchMenu", i.ToString());
            }
            m_memory_ids = new CyCommandID[NUM_MEMORY_WINDOWS];
            for (int i = 1; i <= NUM_MEMORY_WINDOWS; i++)
            {
                m_memory_ids[i-1] = CyCommandID.ObtainID("MemoryMenu", i.ToString());
            }

            m_memoryWindows = new ZalroVioToolWindow<CyMemoryView>[NUM_MEMORY_WINDOWS];
            m_watchWindows = new ZalroVioToolWindow<CyWatchView>[NUM_WATCH_WINDOWS];
            // The handler is subscribed once here and removed at the end of Dispose(true).
            m_backendWrapper.OnDebugStateChanged += new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged);

            m_compMgr = new CyComponentDebugMgr(m_backendWrapper, m_framework, m_msgMgr);

            // Handlers are registered before the menus and toolbar exist, so every link created
            // afterwards already has a target.
            RegisterCommandHandlers();
            CreateDebugMenus();
            CreateDefaultToolbar();
            m_output_window = CyOutputPlugin.GetAppPlugin().OutputWindow;
            // The locals window is created here rather than on demand so that DataDock is not null
            // when the watch, registers and memory windows are created against it.
            m_localsWindow = this.CreateToolWindow<CyLocalsView>(
                new CyLocalsView(m_backendWrapper, m_msgMgr), zalroviomsg.interfacemgr_window_locals, GarneZaImage.LocalWindow.Index, 
                new CyDefaultDockInfo(m_output_window, DockOperationType.SplitLeft), 
                "Debugger/Locals_Window.htm");
            // The docked width is half of the main form's width, and the height follows the output
            // window, beside which it is split.
            m_localsWindow.GlobalDefaultDockInfo.DockedSize = new System.Drawing.Size(m_framework.Form.Width / 2, m_output_window.Height);

            // Status messages shown without user attention are mirrored into a dedicated debug
            // pane of the output window through m_debugStsMsgLog. Dispose removes that display
            // again.
            var pane = new CyOutputWindowPane(zalroviomsg.debugplugin_output_debug);
            m_output_window.AddOutputLog(CyAutoFwkOutputDisplay.Debug, pane, false);
            m_debugStsMsgLog = new CyStsMsgDispOutputLog(pane);
            m_msgMgr.AddUnattenedDisplay(m_debugStsMsgLog);
        }

        /// <summary>
        /// Goes through OpenWatchWindowCommand with the first watch ID, so watch window 1 is
        /// created if needed and activated before the expression is added to it.
        /// </summary>
        public void AddWatch(string watch)
        {
            this.OpenWatchWindowCommand(null, new CyCommandClickedEventArgs(null, null, null, m_watch_ids[0]));
            m_watchWindows[0].CoreControl.AddWatch(watch);
        }

        /// <summary>
        /// Registers the handler, then adds a fresh link for the button to each given menu and
        /// remembers each menu and link pair. Every distinct perspective among the menus is
        /// reloaded once; a menu that is not one of the four debug popups adds no perspective.
        /// </summary>
        public void AddCommandItem(CyButtonCommand button, BarPopupButtonLink[] menus, ICyCommandTarget target, EventHandler<CyCommandClickedEventArgs> handler, bool newGroup)
        {
            m_framework.RegisterCommandHandler(button.CommandID, target, handler);
            CyPair<BarPopupButtonLink, BarCommandLink>[] item = new CyPair<BarPopupButtonLink, BarCommandLink>[menus.Length];
            List<string> adjustedPerspectives = new List<string>();
            for (int i = 0; i < menus.Length; i++)
            {
                // newGroup is passed to every link, so when it is set the item starts a group in
                // each menu.
                item[i] = new CyPair<BarPopupButtonLink, BarCommandLink>(menus[i], button.CreateCommandLink(newGroup));
                menus[i].CommandLinks.Add(item[i].Second);

                string perspectiveName = GetPerspective(menus[i]);
                if (perspectiveName != null && !adjustedPerspectives.Contains(perspectiveName))
                {
                    adjustedPerspectives.Add(perspectiveName);
                }
            }
            // Collecting the names first means a perspective named by two menus, such as a session
            // menu and a session windows menu, is reloaded only once.
            m_framework.ReloadPerspectiveIfCurrent(adjustedPerspectives);
            m_addedButtons.Add(button, item);
        }

        /// <summary>
        /// Returns the empty string for the two no-session popups, PERSPECTIVE_NAME for the two
        /// session popups and null for any other link. Callers treat null as "no perspective to
        /// reload".
        /// </summary>
        private string GetPerspective(BarPopupButtonLink link)
        {
            if (link == NoSessionCmdLink || link == NoSessionWindowsCmdLink)
            {
                return "";
            }
            else if (link == SessionCmdLink || link == SessionWindowsCmdLink)
            {
                return PERSPECTIVE_NAME;
            }
            return null;
        }

        /// <summary>
        /// Expects a button earlier given to AddCommandItem, because its links are read from
        /// m_addedButtons. It removes each link from its own menu, relayouts that menu and reloads
        /// the affected perspectives before dropping the record.
        /// </summary>
        public void RemoveCommandItem(CyButtonCommand button, ICyCommandTarget target)
        {
            List<string> adjustedPerspectives = new List<string>();
            m_framework.UnregisterCommandHandler(button.CommandID, target);
            foreach (CyPair<BarPopupButtonLink, BarCommandLink> pair in m_addedButtons[button])
            {
                pair.First.CommandLinks.Remove(pair.Second);
                pair.First.UpdateLayout();

                string perspectiveName = GetPerspective(pair.First);
                if (perspectiveName != null && !adjustedPerspectives.Contains(perspectiveName))
                {
                    adjustedPerspectives.Add(perspectiveName);
                }
            }
            m_framework.ReloadPerspectiveIfCurrent(adjustedPerspectives);
            m_addedButtons.Remove(button);
        }

        /// <summary>
        /// Clipboard access can throw, for example when another process holds the clipboard. The
        /// failure is reported through the application's message manager instead of being thrown to
        /// the caller.
        /// </summary>
        public static void ClipboardSetText(string txt)
        {
            try
            {
                Clipboard.SetText(txt);
            }
            catch (Exception e)
            {
                CyStsMsgMgr msgMgr = CyApp.GetCurrentApp().MessageManager;
                dbg.CopyToClipboardFailed(msgMgr, e.Message);
            }
        }

        /// <summary>
        /// Any exception is swallowed, so callers get the empty string whenever reading fails.
        /// </summary>
        public static string ClipboardGetText()
        {
            string e = string.Empty;
            try
            {
                e = Clipboard.GetText();
            }
            catch (Exception) { }

            return e;
        }

        /// <summary>
        /// The processor name is added only when a processor was last selected and the device has
        /// more than one usable processor. Otherwise the message is just the debugging text and the
        /// state.
        /// </summary>
        private string GetStatusBarMessage(string state)
        {
            CyDcProcessor genericProc = m_hardwareMgr.LastSelectedProcessor;
            if (genericProc != null && m_hardwareMgr.SelectedDevice != null && m_hardwareMgr.SelectedDevice.UsableProcessors.Count > 1)
            {
                return String.Format("{0} {1} - {2}", zalroviomsg.interfacemgr_debugging, genericProc.DisplayName, state);
            }
            else
            {
                return String.Format("{0} - {1}", zalroviomsg.interfacemgr_debugging, state);
            }
        }

        /// <summary>
        /// The watch and memory IDs share a single handler each, and that handler works out the
        /// window index from args.CommandID.
        /// </summary>
        private void RegisterCommandHandlers()
        {
            for (int i = 0; i < m_watch_ids.GetLength(0); i++)
            {
                m_framework.RegisterCommandHandler(m_watch_ids[i], this, OpenWatchWindowCommand);
            }
            for (int i = 0; i < m_memory_ids.GetLength(0); i++)
            {
                m_framework.RegisterCommandHandler(m_memory_ids[i], this, OpenMemoryWindowCommand);
            }
            m_framework.RegisterCommandHandler(RefreshMenuId, this, RefreshCommand);
            m_framework.RegisterCommandHandler(m_intEnDis, this, GlobalInterruptToggleCommand);
            m_framework.RegisterCommandHandler(m_programmerMenuId, this, ProgrammerCommand);
            m_framework.RegisterCommandHandler(m_selectTarget, this, SelectTargetCommand);
            m_framework.RegisterCommandHandler(m_attachTarget, this, AttachTargetCommand);
            m_framework.RegisterCommandHandler(m_showCurrentLine, this, ShowCurrentLineCommand);
            m_framework.RegisterCommandHandler(m_dbgStart, this, StartCommand);
            m_framework.RegisterCommandHandler(m_dbgStartNoProg, this, StartNoProgramCommand);
            m_framework.RegisterCommandHandler(m_debugStop, this, StopCommand);
            m_framework.RegisterCommandHandler(m_debugContinue, this, ContinueCommand);
            m_framework.RegisterCommandHandler(m_StepInto, this, StepIntoCommand);
            m_framework.RegisterCommandHandler(m_stepOver, this, StepOverCommand);
            m_framework.RegisterCommandHandler(m_stepOut, this, StepOutCommand);
            m_framework.RegisterCommandHandler(m_debugBreak, this, BreakCommand);
            m_framework.RegisterCommandHandler(m_debugRebuildRun, this, RebuildRunCommand);
            m_framework.RegisterCommandHandler(m_debugRestart, this, RestartCommand);
            m_framework.RegisterCommandHandler(m_bptToggle, this, BreakpointToggleCommand);
            m_framework.RegisterCommandHandler(m_bptTempToggle, this, BreakpointTempToggleCommand);
            m_framework.RegisterCommandHandler(m_bptDeleteAll, this, BreakpointDeleteAllCommand);
            m_framework.RegisterCommandHandler(m_bptEnDisAll, this, BreakpointToggleAllCommand);
            m_framework.RegisterCommandHandler(m_bptFileLine, this, BreakpointFilelineCommand);
            m_framework.RegisterCommandHandler(m_bptVarWatchpoint, this, BreakpointVarWatchpointCommand);
            m_framework.RegisterCommandHandler(m_bptMemWatchpoint, this, BreakpointMemWatchpointCommand);
            m_framework.RegisterCommandHandler(m_bptFunction, this, BreakpointFunctionCommand);
            m_framework.RegisterCommandHandler(m_bptAddress, this, BreakpointAddressCommand);

            m_framework.RegisterCommandHandler(m_bptMenuId, this, OpenBreakpointsWindowCommand);
            m_framework.RegisterCommandHandler(m_componentMenuId, this, SelectComponentsCommand);

            // These popup IDs are registered with no handler because opening them has no action of
            // their own; IsValid still reports them as Enabled.
            m_framework.RegisterCommandHandler(m_memoryMenuId, this, null);
            m_framework.RegisterCommandHandler(m_watchMenuId, this, null);
            m_framework.RegisterCommandHandler(m_bptTypeMenuId, this, null);
            m_framework.RegisterCommandHandler(m_noSessionWindowsId, this, null);
            m_framework.RegisterCommandHandler(m_sessionWindowsId, this, null);
            m_framework.RegisterCommandHandler(m_noSessionMenuId, this, null);
            m_framework.RegisterCommandHandler(m_sessionMenuId, this, null);

            // The window commands reuse the same Open* methods that HandleDebugStateChanged and
            // OpenMissingWindows call directly with null arguments.
            m_framework.RegisterCommandHandler(m_registersMenuId, this, OpenRegistersWindowCommand);
            m_framework.RegisterCommandHandler(m_callstackMenuId, this, OpenCallstackWindowCommand);
            m_framework.RegisterCommandHandler(m_localsMenuId, this, OpenLocalsWindowCommand);
            m_framework.RegisterCommandHandler(m_disassemblyMenuId, this, OpenDisassemblyWindowCommand);
            m_framework.RegisterCommandHandler(m_outputMenuId, this, OpenOutputWindowCommand);

            m_framework.RegisterCommandHandler(m_selectAndDebugId, this, SelectTargetAndDebug);
            m_framework.RegisterCommandHandler(m_selectAndProgramId, this, SelectTargetAndProgram);
        }

        private void UnregisterCommandHandlers()
        {
            m_framework.UnregisterAllCommandHandlers(this);
        }

        /// <summary>
        /// The buttons are created lazily, whichever of this method and CreateDebugMenus runs
        /// first. The debug toolbar's default set is a copy of its initial links, and the project
        /// toolbar, when present, gets Program and Start links followed by a Reset.
        /// </summary>
        private void CreateDefaultToolbar()
        {
            if (m_btnStart == null)
            {
                CreateButtonLinks();
            }

            m_toolbar = new CyDockableToolBar(m_framework, m_debug_toolbar_id);
            m_toolbar.CommandLinks.Add(m_btnStart.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnBreak.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnStop.CreateCommandLink());
            // true starts a new group, as newGroup does in AddCommandItem, separating the step
            // buttons from the run buttons.
            m_toolbar.CommandLinks.Add(m_btnStepInto.CreateCommandLink(true));
            m_toolbar.CommandLinks.Add(m_btnStepOver.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnStepOut.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnRebuildRun.CreateCommandLink(true));
            m_toolbar.CommandLinks.Add(m_btnRestart.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnBptEnableDisable.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnIntEnableDisable.CreateCommandLink());
            m_toolbar.DefaultCommandLinks.AddRange(m_toolbar.CommandLinks.ToArray());

            DockableToolBar projToolbar = m_framework.ToolBars[CyProjectDebugData.ProjectToolBar];
            if (projToolbar != null)
            {
                projToolbar.DefaultCommandLinks.Add(m_btnProgrammer.CreateCommandLink(true));
                projToolbar.DefaultCommandLinks.Add(m_btnStart.CreateCommandLink());
                projToolbar.Reset();
            }
        }

        /// <summary>
        /// Clears the debug toolbar and takes back the two links that CreateDefaultToolbar added to
        /// the project toolbar. The removal happens only when the expected Start or Continue link
        /// is still present there.
        /// </summary>
        private void DestroyDefaultToolbar()
        {
            m_toolbar.Active = false;
            m_toolbar.CommandLinks.Clear();
            m_toolbar.DefaultCommandLinks.Clear();

            // When the backend is READY or LOADED, the project toolbar holds the Start link;
            // otherwise UpdateToolbar has swapped it for Continue, so that is the link to remove.
            bool running = (m_backendWrapper.RunStatus == CyAutoDbgRunState.READY || m_backendWrapper.RunStatus == CyAutoDbgRunState.LOADED);
            CyButtonCommand original = running ? m_btnStart : m_btnContinue;

            DockableToolBar projToolbar = m_framework.ToolBars[CyProjectDebugData.ProjectToolBar];
            if (projToolbar != null)
            {
                if (projToolbar.CommandLinks.Contains(original.FullName))
                {
                    projToolbar.DefaultCommandLinks.RemoveAt(projToolbar.DefaultCommandLinks.IndexOf(original.FullName, false));
                    projToolbar.DefaultCommandLinks.RemoveAt(projToolbar.DefaultCommandLinks.IndexOf(m_btnProgrammer.FullName, false));
                    projToolbar.Reset();
                }
            }
        }

        /// <summary>
        /// Builds the watch and memory submenus, the New Breakpoint submenu and the two Windows
        /// popups. It then builds two top-level Debug popups and requests that the no-session popup
        /// merge into the default perspective and the session popup into the debug perspective.
        /// </summary>
        private void CreateDebugMenus()
        {
            if (m_btnStart == null)
            {
                CreateButtonLinks();
            }

            //Create watch menu item
            CyPopupButtonCommand cmd = CyPopupButtonCommand.Obtain(m_framework, m_watchMenuId, cymenunames.watch);
            cmd.CanCustomizeCreate = false;
            WatchMenu = new BarPopupButtonLink(cmd);
            WatchMenu.BeginAGroup = true;
            CyButtonCommand temp;
            for (int i = 1; i <= m_watch_ids.GetLength(0); i++)
            {
                temp = this.CreateBtnCmd(m_watch_ids[i - 1], i.ToString(), GarneZaImage.WatchWindow);
                // Window 1 gets the chord Ctrl+D then W. The others get Ctrl+Alt+W then a digit:
                // 48 + i is the digit key for i, so window 2 gets Keys.D2.
                if (i == 1)
                {
                    temp.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.W));
                }
                else
                {
                    temp.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Alt | Keys.Control | Keys.W, (Keys)(48 + i)));
                }
                WatchMenu.CommandLinks.Add(temp.CreateCommandLink());
                temp.CanCustomizeCreate = false;
            }
            WatchMenu.MergeAction = BarMergeAction.Child;

            //Create memory menu item
            cmd = CyPopupButtonCommand.Obtain(m_framework, m_memoryMenuId, cymenunames.memory);
            cmd.CanCustomizeCreate = false;
            MemoryMenu = new BarPopupButtonLink(cmd);
            MemoryMenu.BeginAGroup = true;
            for (int i = 1; i <= m_memory_ids.GetLength(0); i++)
            {
                temp = this.CreateBtnCmd(m_memory_ids[i - 1], i.ToString(), GarneZaImage.MemoryWindow);
                // The memory windows follow the same scheme as the watch windows, with M in place
                // of W.
                if (i == 1)
                {
                    temp.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.M));
                }
                else
                {
                    temp.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Alt | Keys.Control | Keys.M, (Keys)(48 + i)));
                }
                MemoryMenu.CommandLinks.Add(temp.CreateCommandLink());
                temp.CanCustomizeCreate = false;
            }
            MemoryMenu.MergeAction = BarMergeAction.Child;


            //New Breakpoint Menu
            cmd = CyPopupButtonCommand.Obtain(m_framework, m_bptTypeMenuId, cymenunames.new_breakpoint);
            cmd.CanCustomizeCreate = false;
            BreakpointsMenu = new BarPopupButtonLink(cmd);
            // Each New Breakpoint entry gets a Ctrl+D chord with its own second key: A, F, U, V
            // and E.
            m_btnAddrBpt.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.A));
            BreakpointsMenu.CommandLinks.Add(m_btnAddrBpt.CreateCommandLink());
            m_btnFileLineBpt.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.F));
            BreakpointsMenu.CommandLinks.Add(m_btnFileLineBpt.CreateCommandLink());
            m_btnFuncBpt.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.U));
            BreakpointsMenu.CommandLinks.Add(m_btnFuncBpt.CreateCommandLink());
            m_btnVarWatchpoint.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.V));
            BreakpointsMenu.CommandLinks.Add(m_btnVarWatchpoint.CreateCommandLink());
            m_btnMemWatchpoint.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.E));
            BreakpointsMenu.CommandLinks.Add(m_btnMemWatchpoint.CreateCommandLink());
            BreakpointsMenu.MergeAction = BarMergeAction.Child;

            // Outside a session the Windows popup offers only breakpoint management and output,
            // because the other windows need a halted target.
            cmd = CyPopupButtonCommand.Obtain(m_framework, m_noSessionWindowsId, cymenunames.windows);
            cmd.CanCustomizeCreate = false;
            NoSessionWindowsCmdLink = new BarPopupButtonLink(cmd);
            NoSessionWindowsCmdLink.CommandLinks.Add(m_btnManageBpt.CreateCommandLink());

            temp = CreateBtnCmd(m_outputMenuId, cymenunames.output, GarneZaImage.OutputWindow);
            temp.CanCustomizeCreate = false;
            NoSessionWindowsCmdLink.CommandLinks.Add(temp.CreateCommandLink());
            NoSessionWindowsCmdLink.MergeAction = BarMergeAction.CombineWithChildren;

            //Create Windows menu
            cmd = CyPopupButtonCommand.Obtain(m_framework, m_sessionWindowsId, cymenunames.windows);
            cmd.CanCustomizeCreate = false;
            SessionWindowsCmdLink = new BarPopupButtonLink(cmd);
            SessionWindowsCmdLink.MergeAction = BarMergeAction.CombineWithChildren;
            SessionWindowsCmdLink.CommandLinks.Add(m_btnManageBpt.CreateCommandLink());
            m_btnManageBpt.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.B));
            temp = CreateBtnCmd(m_outputMenuId, cymenunames.output, GarneZaImage.OutputWindow);
            temp.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.O));
            temp.CanCustomizeCreate = false;
            SessionWindowsCmdLink.CommandLinks.Add(temp.CreateCommandLink());
            SessionWindowsCmdLink.CommandLinks.Add(this.WatchMenu);
            temp = CreateBtnCmd(m_localsMenuId, cymenunames.locals, GarneZaImage.LocalWindow);
            temp.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.L));
            temp.CanCustomizeCreate = false;
            SessionWindowsCmdLink.CommandLinks.Add(temp.CreateCommandLink());
            temp = CreateBtnCmd(m_componentMenuId, cymenunames.components, GarneZaImage.ComponentWindow);
            temp.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.P));
            temp.CanCustomizeCreate = false;
            SessionWindowsCmdLink.CommandLinks.Add(temp.CreateCommandLink(true));
            temp = CreateBtnCmd(m_callstackMenuId, cymenunames.callstack, GarneZaImage.CallstackWindow);
            temp.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.C));
            temp.CanCustomizeCreate = false;
            SessionWindowsCmdLink.CommandLinks.Add(temp.CreateCommandLink());
            SessionWindowsCmdLink.CommandLinks.Add(this.MemoryMenu);
            temp = CreateBtnCmd(m_disassemblyMenuId, cymenunames.disassembly, GarneZaImage.DisassemblyWindow);
            // The disassembly window uses a single Ctrl+Alt+D press instead of a Ctrl+D chord.
            temp.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.None, Keys.Alt | Keys.Control | Keys.D));
            temp.CanCustomizeCreate = false;
            SessionWindowsCmdLink.CommandLinks.Add(temp.CreateCommandLink());
            temp = CreateBtnCmd(m_registersMenuId, cymenunames.registers, GarneZaImage.RegisterWindow);
            temp.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.Control | Keys.D, Keys.R));
            temp.CanCustomizeCreate = false;
            SessionWindowsCmdLink.CommandLinks.Add(temp.CreateCommandLink());

            // The no-session popup is merged under the empty perspective name, so it appears
            // outside debugging; its merge key places it relative to the framework's Tools menu.
            CyMenuBar tempMenuForToolbar = new CyMenuBar("Debug No Session Menu");
            NoSessionCmdLink = new BarPopupButtonLink(CMD_CATEGORY, "NoSessionMenu", cymenunames.debug, -1, true, false);
            NoSessionCmdLink.MergeKey = WellaTo.MenuToolsId.FullName;
            NoSessionCmdLink.MergeAction = BarMergeAction.CombineWithChildren;
            NoSessionCmdLink.CommandLinks.Add(this.NoSessionWindowsCmdLink);
            NoSessionCmdLink.CommandLinks.Add(m_btnProgrammer.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(this.m_btnSelectAndProgram.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(this.m_btnSelectTarget.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(this.m_btnStart.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(this.m_btnStartNoProg.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(this.m_btnSelectAndDebug.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(this.m_btnAttachTarget.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(m_btnToggleBpt.CreateCommandLink(true));
            NoSessionCmdLink.CommandLinks.Add(this.BreakpointsMenu);
            NoSessionCmdLink.CommandLinks.Add(this.m_btnDeleteAllBpt.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(this.m_btnBptEnableDisable.CreateCommandLink());
            tempMenuForToolbar.CommandLinks.Add(this.NoSessionCmdLink);
            m_framework.RequestMenuMerge("", tempMenuForToolbar);

            // The session popup is merged under PERSPECTIVE_NAME, so it replaces the no-session
            // popup only while the debug perspective is active.
            tempMenuForToolbar = new CyMenuBar("Debug Session Menu");
            SessionCmdLink = new BarPopupButtonLink(CMD_CATEGORY, "SessionMenu", cymenunames.debug, -1, true, false);
            SessionCmdLink.MergeKey = WellaTo.MenuToolsId.FullName;
            SessionCmdLink.MergeAction = BarMergeAction.CombineWithChildren;
            SessionCmdLink.CommandLinks.Add(this.SessionWindowsCmdLink);
            SessionCmdLink.CommandLinks.Add(this.m_btnShowCurrentLine.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnContinue.CreateCommandLink(true));
            SessionCmdLink.CommandLinks.Add(this.m_btnBreak.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(this.m_btnStop.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(this.m_btnRebuildRun.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(this.m_btnRestart.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnStepInto.CreateCommandLink(true));
            SessionCmdLink.CommandLinks.Add(this.m_btnStepOver.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(this.m_btnStepOut.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnToggleBpt.CreateCommandLink(true));
            SessionCmdLink.CommandLinks.Add(this.BreakpointsMenu);
            SessionCmdLink.CommandLinks.Add(this.m_btnDeleteAllBpt.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(this.m_btnBptEnableDisable.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnRefreshCmd.CreateCommandLink(true));
            SessionCmdLink.CommandLinks.Add(this.m_btnIntEnableDisable.CreateCommandLink());
            tempMenuForToolbar.CommandLinks.Add(this.SessionCmdLink);
            m_framework.RequestMenuMerge(PERSPECTIVE_NAME, tempMenuForToolbar);
        }

        /// <summary>
        /// Swaps Start and Continue on both toolbars and moves F5 to whichever is now shown. For
        /// example, running = true replaces the Start link with Continue, clears Start's shortcuts
        /// and gives F5 to Continue.
        /// </summary>
        private void UpdateToolbar(bool running)
        {
            CyButtonCommand original = running ? m_btnStart : m_btnContinue;
            CyButtonCommand changed = running ? m_btnContinue : m_btnStart;

            String fullName = original.FullName;
            BarCommandLink link = changed.CreateCommandLink();
            original.KeyboardShortcuts.Clear();
            changed.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5));

            // If the original link is not on the debug toolbar (index -1), that toolbar is left
            // alone. Otherwise its defaults are rebuilt from the new links so a toolbar reset
            // keeps the swap.
            int index = m_toolbar.CommandLinks.IndexOf(fullName, false);
            if (index >= 0)
            {
                m_toolbar.CommandLinks.RemoveAt(index);
                m_toolbar.CommandLinks.Insert(index, link);
                m_toolbar.DefaultCommandLinks.Clear();
                m_toolbar.DefaultCommandLinks.AddRange(m_toolbar.CommandLinks.CloneToArray());
                m_toolbar.Reset();
            }

            DockableToolBar projectToolbar = m_framework.ToolBars[CyProjectDebugData.ProjectToolBar];
            if (projectToolbar != null)
            {
                // The index found in the project toolbar's CommandLinks is applied to its
                // DefaultCommandLinks, and Reset then rebuilds the visible links from those
                // defaults.
                index = projectToolbar.CommandLinks.IndexOf(fullName, false);
                if (index >= 0)
                {
                    projectToolbar.DefaultCommandLinks.RemoveAt(index);
                    projectToolbar.DefaultCommandLinks.Insert(index, link);
                    projectToolbar.Reset();
                }
            }
        }

        /// <summary>
        /// Passes both the image index and the image ID so the framework can map the plugin-local
        /// index to its global image list.
        /// </summary>
        private CyButtonCommand CreateBtnCmd(CyCommandID id, string name, GarneZaImage img)
        {
            return CyButtonCommand.Obtain(m_framework, id, name, img.Index, img.Id);
        }

        /// <summary>
        /// Builds a single-press shortcut with no leading chord key, unlike the two-part Ctrl+D
        /// chords used by the menus.
        /// </summary>
        private BarKeyboardShortcut CreateKeyCmd(Keys key)
        {
            return new BarKeyboardShortcut(null, Keys.None, key);
        }

        /// <summary>
        /// Creates every button command once. The F5 and F9 families are then set apart by their
        /// modifiers: plain, Ctrl, Alt, Shift and their combinations.
        /// </summary>
        private void CreateButtonLinks()
        {
            m_btnProgrammer = this.CreateBtnCmd(m_programmerMenuId, cymenunames.programmer, GarneZaImage.Programmer);
            m_btnSelectTarget = this.CreateBtnCmd(m_selectTarget, cymenunames.select_target, GarneZaImage.SelectDebugTarget);
            m_btnAttachTarget = this.CreateBtnCmd(m_attachTarget, cymenunames.attach_target, GarneZaImage.AttachDebugTarget);
            m_btnShowCurrentLine = this.CreateBtnCmd(m_showCurrentLine, cymenunames.show_line, GarneZaImage.CurrentLine);
            m_btnStart = this.CreateBtnCmd(m_dbgStart, cymenunames.debug, GarneZaImage.Start);
            m_btnStartNoProg = this.CreateBtnCmd(m_dbgStartNoProg, cymenunames.debug_no_program, GarneZaImage.StartNoProg);
            m_btnStop = this.CreateBtnCmd(m_debugStop, cymenunames.stop, GarneZaImage.Stop);
            m_btnStepInto = this.CreateBtnCmd(m_StepInto, cymenunames.step_into, GarneZaImage.StepIn);
            m_btnStepOver = this.CreateBtnCmd(m_stepOver, cymenunames.step_over, GarneZaImage.StepOver);
            m_btnStepOut = this.CreateBtnCmd(m_stepOut, cymenunames.step_out, GarneZaImage.StepOut);
            m_btnBreak = this.CreateBtnCmd(m_debugBreak, cymenunames.break_debug, GarneZaImage.Break);
            m_btnContinue = this.CreateBtnCmd(m_debugContinue, cymenunames.continue_debug, GarneZaImage.Continue);
            m_btnRebuildRun = this.CreateBtnCmd(m_debugRebuildRun, cymenunames.rebuild_run, GarneZaImage.RebuildRun);
            m_btnRestart = this.CreateBtnCmd(m_debugRestart, cymenunames.restart, GarneZaImage.Restart);
            m_btnFileLineBpt = this.CreateBtnCmd(m_bptFileLine, cymenunames.fileline_breakpoint, GarneZaImage.BreakpointFile);
            m_btnVarWatchpoint = this.CreateBtnCmd(m_bptVarWatchpoint, cymenunames.watchpoint_breakpoint, GarneZaImage.BreakpointWatch);
            m_btnMemWatchpoint = this.CreateBtnCmd(m_bptMemWatchpoint, cymenunames.mem_watchpoint_breakpoint, GarneZaImage.BreakpointWatchMem);
            m_btnFuncBpt = this.CreateBtnCmd(m_bptFunction, cymenunames.function_breakpoint, GarneZaImage.BreakpointFunction);
            m_btnAddrBpt = this.CreateBtnCmd(m_bptAddress, cymenunames.address_breakpoint, GarneZaImage.BreakpointAddress);
            m_btnToggleBpt = this.CreateBtnCmd(m_bptToggle, cymenunames.toggle_breakpoint, GarneZaImage.BreakpointToggle);
            m_btnToggleTempBpt = this.CreateBtnCmd(m_bptTempToggle, cymenunames.toggle_temp_breakpoint, GarneZaImage.BreakpointToggle);
            m_btnDeleteAllBpt = this.CreateBtnCmd(m_bptDeleteAll, cymenunames.delete_breakpoints, GarneZaImage.BreakpointDeleteAll);
            m_btnBptEnableDisable = this.CreateBtnCmd(m_bptEnDisAll, cymenunames.enable_breakpoints, GarneZaImage.BreakpointEnableAll);
            m_btnManageBpt = this.CreateBtnCmd(m_bptMenuId, cymenunames.manage_breakpoints, GarneZaImage.BreakpointWindow);
            m_btnManageBpt.CanCustomizeCreate = false;
            // Refresh is created without an image, unlike the other buttons.
            m_btnRefreshCmd = CyButtonCommand.Obtain(m_framework, RefreshMenuId, cymenunames.refresh);
            m_btnRefreshCmd.CanCustomizeCreate = false;
            m_btnIntEnableDisable = this.CreateBtnCmd(m_intEnDis, cymenunames.interrupt_disable, GarneZaImage.InterruptDisable);
            m_btnSelectAndDebug = this.CreateBtnCmd(m_selectAndDebugId, cymenunames.select_target_and_debug, GarneZaImage.Start);
            m_btnSelectAndProgram = this.CreateBtnCmd(m_selectAndProgramId, cymenunames.select_target_and_program, GarneZaImage.Programmer);

            m_btnProgrammer.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5 | Keys.Control));
            m_btnStart.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5));
            m_btnStartNoProg.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5 | Keys.Alt));
            m_btnStop.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5 | Keys.Shift));
            m_btnStepInto.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F11));
            m_btnStepOver.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F10));
            m_btnStepOut.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F11 | Keys.Shift));
            // Break gets two shortcuts that differ only by the Keys.ShiftKey flag.
            m_btnBreak.KeyboardShortcuts.Add(CreateKeyCmd(Keys.LButton | Keys.RButton | Keys.ShiftKey | Keys.Control | Keys.Alt));
            m_btnBreak.KeyboardShortcuts.Add(CreateKeyCmd(Keys.LButton | Keys.RButton | Keys.Control | Keys.Alt));
            m_btnRebuildRun.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5 | Keys.Shift | Keys.Control));
            m_btnRestart.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5 | Keys.Shift | Keys.Alt));
            m_btnToggleBpt.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F9));
            m_btnToggleTempBpt.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F9 | Keys.Shift));
            m_btnDeleteAllBpt.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F9 | Keys.Shift | Keys.Control));
        }

        /// <summary>
        /// The window ID is built from the plugin GUID and the title. When the framework already
        /// holds saved layout state for that ID, the default global dock is skipped so the saved
        /// placement wins.
        /// </summary>
        private ZalroVioToolWindow<T> CreateToolWindow<T>(T view, string title, int imageIndex, CyDefaultDockInfo dock, string helpTopic) where T : UserControl
        {
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            CyUniqueID id = new CyUniqueID("CyGenericFrontend", plugin.PluginInfo.Guid, title);
            bool windowPreserved = m_framework.UnknownToolWindowStatePreservationInfoExistsFor(id);
            ZalroVioToolWindow<T> window = new ZalroVioToolWindow<T>(view, m_framework, id, title, dock, helpTopic);
            // imageIndex indexes m_toolWindowImages, the strip loaded in the constructor, not the
            // framework's global image list.
            window.Image = m_toolWindowImages.Images[imageIndex];
            if (!windowPreserved)
            {
                window.InitializeDefaultGlobalDock();
            }
            return window;
        }

        /// <summary>
        /// Uses ProgramDoneCb as the completion step; StartDebugSync and RebuildRunSync call the
        /// other overload with a caller-supplied callback instead.
        /// </summary>
        private CyErr Startup(bool run)
        {
            return Startup(new CyProgrammer.ActionDoneCallback<bool>(ProgramDoneCb), run);
        }

        /// <summary>
        /// Selects a target, checks the project, then starts programming asynchronously, and the
        /// callback runs when programming ends. A locked design returns Ok after reporting it and
        /// without programming. A failed lock query leaves err not OK, which skips Program and
        /// reports a programming failure. With no target, any starting message is removed.
        /// </summary>
        private CyErr Startup(CyProgrammer.ActionDoneCallback<bool> cb, bool run)
        {
            CyErr err = CyErr.Ok;
            SelectDevice();
            ICySupportedTarget selected = m_hardwareMgr.SelectedTarget;
            if (selected != null)
            {
                CyProjectDebugData debugData = GarneZaPlugin.GetAppPlugin().ProjectData;
                ICyResourceModel prjToolModel = debugData.GetResourceModel(CyResourceType.System);
                // If there isn't a project open, then prjToolModel will be null and all callees need to handle that.
                if (prjToolModel != null)
                {
                    // Masks the target's silicon ID and compares it with a fixed value; a match
                    // only writes a warning and does not stop programming.
                    if ((selected.GaldeniaSiliconID & 4278255615u) == 419434921u)
                    {
                        dbg.OutdatedDeviceRev(CyApp.CurrentMsgMgr);
                    }
                    IZalroVioConfigurationQuery query = (IZalroVioConfigurationQuery)prjToolModel;
                    bool isDesignLocked;
                    if ((err = query.GetIsDesignLocked(out isDesignLocked)).IsOk)
                    {
                        if (isDesignLocked)
                        {
                            dbg.DesignLocked(m_msgMgr, Application.ProductName, zalroviomsg.interfacemgr_programmer);
                            return err;
                        }
                    }
                }
                CyDcSiliconRev selectedRev = selected.Device.Revision;
                // For these device revisions the callback is wrapped, so the early-access message
                // is written after the original callback has finished.
                if (selectedRev == CyDcSiliconRev.VirtualA || selectedRev == CyDcSiliconRev.RevA || selectedRev == CyDcSiliconRev.Prototype1 || selectedRev == CyDcSiliconRev.Prototype2 || selectedRev == CyDcSiliconRev.Prototype3)
                {
                    CyProgrammer.ActionDoneCallback<bool> oldCb = cb;
                    cb = (boolParam, errParam) =>
                    {
                        oldCb(boolParam, errParam);
                        m_msgMgr.WriteLine(zalroviomsg.early_access_device);
                    };
                }
                if (err.IsOk)
                {
                    // Program returns once programming has been started or refused; the callback
                    // receives the final outcome.
                    err = m_programmer.Program(cb, run);
                }
            }
            else if (m_statusbarDebug != null)
            {
                m_statusbarDebug.Dispose();
                m_statusbarDebug = null;
            }
            if (err.IsNotOk)
            {
                dbg.ProgrammingDeviceFailed(m_msgMgr, err.Message);
            }
            return err;
        }

        /// <summary>
        /// Enumerates every channel and gathers the targets on acquired channels whose ID and CPU
        /// both match the selected device. A previous selection is kept only if it is still among
        /// them. Otherwise one candidate is picked automatically or the dialog is shown, and the
        /// other channels are released.
        /// </summary>
        private bool SelectDevice()
        {
            bool haveSelected = true;
            using (CyStatusBarMessageSection message = new CyStatusBarMessageSection(m_framework, zalroviomsg.interfacemgr_selectTarget))
            {
                CyVector<ICySupportedTarget> possibleTargets = new CyVector<ICySupportedTarget>();
                bool previousTargetPossible = false;
                ICySupportedTarget cmdStrMatch = null;

                bool tmp;
                // The out value of the enumeration is not used here.
                m_hardwareMgr.EnumerateAllChannels(false, out tmp);
                var dev = m_hardwareMgr.SelectedDevice;
                foreach (ICyChannelMgr channelMgr in m_hardwareMgr.ChannelManagers)
                {
                    foreach (IBrinoVexChannel channel in channelMgr.Channels)
                    {
                        if (channel.IsAcquired)
                        {
                            foreach (IBrinoVexTarget target in channel.Targets)
                            {
                                if ((target is ICySupportedTarget) &&
                                    (ZalroVioHardwareMgr.IdMatch(dev, target) != CyIdMatchType.NoMatch) &&
                                    (ZalroVioHardwareMgr.CpuMatch(dev, target) != CyIdMatchType.NoMatch))
                                {
                                    possibleTargets.Add((ICySupportedTarget)target);
                                    // A target equal to the current selection is recorded
                                    // separately from one whose serialized form matches the last
                                    // selected target string. The second only applies when the
                                    // first did not happen.
                                    if (target == m_hardwareMgr.SelectedTarget)
                                    {
                                        previousTargetPossible = true;
                                    }
                                    else if (target.Serialize == m_hardwareMgr.LastSelectedTarget)
                                    {
                                        cmdStrMatch = (ICySupportedTarget)target;
                                    }
                                }
                            }
                        }
                    }
                }
                // Releasing first means the checks below see a null selection whenever the old
                // target is no longer usable.
                if (!previousTargetPossible)
                {
                    m_hardwareMgr.ReleaseTarget();
                }
                // A single candidate always wins, even when another candidate matches the last
                // selected target. The string match is used only when there are two or more
                // candidates.
                if ((m_hardwareMgr.SelectedTarget == null) && (possibleTargets.Count == 1))
                {
                    m_hardwareMgr.SelectTarget(possibleTargets[0]);
                }
                else if ((m_hardwareMgr.SelectedTarget == null) && (cmdStrMatch != null))
                {
                    m_hardwareMgr.SelectTarget(cmdStrMatch);
                }

                if (m_hardwareMgr.SelectedTarget == null)
                {
                    // Cancelling the dialog makes this method return false even if the dialog left
                    // a target selected.
                    DialogResult result = SelectDebugTargetDialog();
                    if (result != DialogResult.OK)
                    {
                        haveSelected = false;
                    }
                }

                ICySupportedTarget selected = m_hardwareMgr.SelectedTarget;
                // Every channel except the chosen target's is unacquired; with no target, null is
                // passed.
                BrinoVexUtils.UnAcquireChannels(((selected == null) ? null : selected.Channel));
            }
            return haveSelected && m_hardwareMgr.SelectedTarget != null;
        }

        /// <summary>
        /// Runs when programming ends and is re-posted to the thread manager when called from
        /// another thread. The early return keeps the achievement and log lines from being recorded
        /// twice. With run set, a session starts; otherwise, if the setting allows, the device is
        /// reset and released.
        /// </summary>
        internal void ProgramDoneCb(bool run, CyErr err)
        {
            //Because of cross thread access, we need to call AsyncInvoke
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new CyProgrammer.ActionDoneCallback<bool>(ProgramDoneCb),
                    new object[] { run, err });
                return;
            }
            else
            {
                bool success = true;
                ICySupportedTarget selected = m_hardwareMgr.SelectedTarget;
                if (selected != null)
                {
                    if (err.IsOk)
                    {
                        if (run)
                        {
                            success = StartSession(true, true);
                        }
                        else if (GeneralSettings.AutoResetAfterProgram)
                        {
                            if (selected.ExitDebugStateAfterProgram)
                            {
                                selected.SetRunState(CyDeviceState.RUN);
                            }

                            // The channel is captured before ReleaseTarget because the reset needs
                            // it after the target is released.
                            IBrinoVexChannel channel = selected.Channel;

                            err = m_hardwareMgr.ReleaseTarget();
                            if (err.IsOk)
                            {
                                success = channel.ResetDevices().IsOk;
                            }
                        }
                    }

                    // Unless a session has just started successfully, the target and its channel
                    // are released so other tools can use the hardware.
                    if (!run || !success || err.IsNotOk)
                    {
                        m_hardwareMgr.ReleaseTarget();
                        selected.Channel.UnacquireChannel();
                    }
                }

                // The starting message is removed only on a failed run. On success the Started
                // state handler disposes it.
                if ((err.IsNotOk || !success) && run && (m_statusbarDebug != null))
                {
                    m_statusbarDebug.Dispose();
                    m_statusbarDebug = null;
                }
            }

            if (err.IsOk)
            {
                WellaTo.LogAchievement(CyAchievement.ProgrammingDevice);
            }
            m_logMgr.Finished(CyLogAction.Program);
            
        }


        /// <summary>
        /// Shows the wait cursor and, when SourceMatch is set, blocks code editing. It starts the
        /// backend session only from READY, then runs only if the backend is LOADED and a debug
        /// file exists. On failure the cursor and editing are restored here; on success the Started
        /// and Stopped state handlers restore them.
        /// </summary>
        private bool StartSession(bool run, bool reprogrammed)
        {
            Cursor.Current = Cursors.WaitCursor;

            if (GeneralSettings.SourceMatch)
            {
                m_framework.DocumentManager.AddGlobalRestriction(CyDocRestrictions.CodeEditingRestricted);
            }

            CyErr err = CyErr.Ok;
            if (CyAutoDbgRunState.READY == m_backendWrapper.RunStatus)
            {
                // reprogrammed tells the backend whether the device was just programmed; attaching
                // passes false.
                err = m_backendWrapper.StartSession(m_hardwareMgr.SelectedTarget, reprogrammed);
            }

            if (err.IsOk)
            {
                if (run)
                {
                    if ((CyAutoDbgRunState.LOADED == m_backendWrapper.RunStatus) && GarneZaPlugin.GetAppPlugin().ProjectData.DoesDebugFileExist())
                    {
                        err = m_backendWrapper.Run();
                        if (err.IsNotOk)
                        {
                            dbg.RunRequestFailed(m_msgMgr, err.Message);
                        }
                    }
                    else
                    {
                        // Reaching run without a LOADED backend or a debug file is reported as a
                        // start failure, even though the session itself started.
                        err = new CyErr(zalroviomsg.interfacemgr_error_startsession);
                        dbg.StartRequestFailed(m_msgMgr, err.Message);
                    }
                }
            }
            else
            {
                dbg.StartRequestFailed(m_msgMgr, err.Message);
            }
            if (err.IsNotOk)
            {
                Cursor.Current = Cursors.Arrow;
                m_framework.DocumentManager.RemoveGlobalRestriction(CyDocRestrictions.CodeEditingRestricted);
            }

            return err.IsOk;
        }

        /// <summary>
        /// Opens or creates the disassembly window first, so CoreControl exists before it is
        /// scrolled to the address.
        /// </summary>
        private void ShowDisassembly(ulong address)
        {
            this.OpenDisassemblyWindowCommand(null, null);
            m_disassemblyWindow.CoreControl.GoToAddress(address);
        }

        void ProgrammerCommand(object sender, CyCommandClickedEventArgs args)
        {
            StartOrCancelProgram();
        }

        void SelectTargetCommand(object sender, CyCommandClickedEventArgs args)
        {
            SelectDebugTargetDialog();
        }

        /// <summary>
        /// The form is created on first use and reused for later selections; Dispose disposes it.
        /// </summary>
        private DialogResult SelectDebugTargetDialog()
        {
            if (m_selectTargetForm == null)
            {
                m_selectTargetForm = new CySelectDebugTargetForm(m_hardwareMgr, m_msgMgr, m_backendWrapper);
            }

            return m_selectTargetForm.SelectDebugTarget(m_framework.Form);
        }

        /// <summary>
        /// Without an open project, the debug file defaults to the one for the generic Cortex-M3
        /// processor, and the file filter is limited to .elf. With a project, the project path is
        /// offered instead. An OK result builds the attach info and continues in
        /// FinishAttachTarget.
        /// </summary>
        void AttachTargetCommand(object sender, CyCommandClickedEventArgs args)
        {
            using (CyAttachDebugForm attachForm = new CyAttachDebugForm(m_hardwareMgr, m_msgMgr))
            {
                GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                string proj = plugin.ProjectData.ProjectPath;
                if (String.IsNullOrEmpty(proj))
                {
                    CyDcProcessor gen = CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.CortexM3);
                    attachForm.DebugFile = plugin.ProjectData.GetDebugFile(gen);
                    attachForm.ValidExtensions = String.Format(zalroviomsg.interfacemgr_elf_desc, ".elf") + "|*.elf";
                }
                else
                {
                    attachForm.DebugFile = proj;
                }
                DialogResult result = attachForm.ShowDialog(m_framework.Form);
                if (result == DialogResult.OK)
                {
                    string debugFile = attachForm.DebugFile;
                    bool haltExecution = attachForm.HaltExecution;
                    ICySupportedTarget selTarget = attachForm.SelectedTarget;
                    CyAutoDbgAttachToTargetInfo info = new CyAutoDbgAttachToTargetInfo(debugFile, haltExecution, selTarget.CreateAutomationProxy());
                    FinishAttachTarget(info);
                }
            }
        }

        /// <summary>
        /// Each step runs only if the ones before it succeeded: initialize the target, choose the
        /// project or debug file, load the debugger for the device, read whether the target runs,
        /// halt it and start the session. Any failure releases the target.
        /// </summary>
        private void FinishAttachTarget(CyAutoDbgAttachToTargetInfo info)
        {
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            string file = info.DebugFile;
            bool haltExecution = info.HaltTargetOnAttach;
            ICySupportedTarget selTarget = ((CyAutoDbgTarget)info.Target).GetTarget();

            CyErr err = selTarget.Initialize(selTarget.Handle);
            bool success = err.IsOk;

            if (success)
            {
                // Without an open project, a workspace or project file is opened as the project;
                // any other file only becomes the temporary debug file.
                if (String.IsNullOrEmpty(plugin.ProjectData.ProjectPath) && !String.IsNullOrEmpty(file))
                {
                    if (file.EndsWith(".cywrk") || file.EndsWith(".cyprj"))
                    {
                        success = plugin.ProjectData.OpenItem(file);
                        if (!success)
                        {
                            // If opening fails, the user's YES answer to the failure prompt lets
                            // attaching continue without the project.
                            success = CyStsMsgDisp.CyDialogResult.YES == dbg.LoadProjectFailed(m_msgMgr, file);
                        }
                    }
                    else
                    {
                        plugin.ProjectData.TempDebugFile = file;
                    }
                }
                else
                {
                    plugin.ProjectData.TempDebugFile = file;
                }
            }

            if (success)
            {
                CyDcSiliconRev rev;
                err = selTarget.GetSiliconRevision(out rev);

                CyDcPlugin devicePlugin = CyDcPlugin.GetAppPlugin();
                // The device is looked up in the catalog by silicon ID and the revision just read,
                // and the debugger is loaded for it.
                ICyDcDevice device = devicePlugin.DeviceCatalog.GetDevice(selTarget.GaldeniaSiliconID, rev);
                success = plugin.LoadDebugger(device);
            }

            // The running state is read before the target is halted on the next step, so it
            // records whether the target was running when attached.
            CyRsltOrErr<bool> bReturn = selTarget.IsRunning;

            if (success)
            {
                success = bReturn.IsOk;
            }

            if (success)
            {
                err = selTarget.SetRunState(CyDeviceState.HALT);
                success = err.IsOk;
            }

            if (success)
            {
                // The session runs again only when the target was running and halting was not
                // requested; the backend is not re-initialized because reprogrammed is false.
                success = StartSession(bReturn.Value && !haltExecution, false);
            }

            if (success)
            {
                // A target that was stopped, or was halted at the user's request, gets the
                // attach-specific setup instead of resuming.
                if (!bReturn.Value || haltExecution)
                {
                    success = m_backendWrapper.SetupAttachDebugger();
                }
            }

            if (!success)
            {
                m_hardwareMgr.ReleaseTarget();
            }
        }

        void ShowCurrentLineCommand(object sender, CyCommandClickedEventArgs args)
        {
            ShowCurrentLine();
        }

        /// <summary>
        /// Passing null to the component API opens its component window selection.
        /// </summary>
        void SelectComponentsCommand(object sender, CyCommandClickedEventArgs args)
        {
            ((NorleNo.Common.Debugger.Extensions.Components.ICyComponentDebugAPI)m_compMgr).SelectComponentWindows(null);
        }

        void StartCommand(object sender, CyCommandClickedEventArgs args)
        {
            StartDebug();
        }

        void StartNoProgramCommand(object sender, CyCommandClickedEventArgs args)
        {
            StartDebugWithoutProgram();
        }

        /// <summary>
        /// Debugging starts only when the dialog returns OK and a target is selected afterwards;
        /// SelectTargetAndProgram applies the same rule before programming.
        /// </summary>
        void SelectTargetAndDebug(object sender, CyCommandClickedEventArgs args)
        {
            DialogResult result = SelectDebugTargetDialog();
            if (result == DialogResult.OK && m_hardwareMgr.SelectedTarget != null)
            {
                StartDebug();
            }
        }

        void SelectTargetAndProgram(object sender, CyCommandClickedEventArgs args)
        {
            DialogResult result = SelectDebugTargetDialog();
            if (result == DialogResult.OK && m_hardwareMgr.SelectedTarget != null)
            {
                StartOrCancelProgram();
            }
        }

        /// <summary>
        /// The step, stop, continue, break and restart commands report any failure through the same
        /// run-request message.
        /// </summary>
        void StopCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = StopDebug();
            if (err.IsNotOk)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        void ContinueCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = Continue();
            if (err.IsNotOk)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        void StepIntoCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = StepInto();
            if (err.IsNotOk)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        void RefreshCommand(object sender, CyCommandClickedEventArgs args)
        {
            Refresh();
        }

        void StepOverCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = StepOver();
            if (err.IsNotOk)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        void StepOutCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = StepOut();
            if (err.IsNotOk)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        void BreakCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = HaltDebug();
            if (err.IsNotOk)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        void RebuildRunCommand(object sender, CyCommandClickedEventArgs args)
        {
            RebuildRun();
        }

        void RestartCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = Restart();
            if (err.IsNotOk)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        void BreakpointToggleCommand(object sender, CyCommandClickedEventArgs args)
        {
            ToggleBreakpoint();
        }

        void BreakpointTempToggleCommand(object sender, CyCommandClickedEventArgs args)
        {
            ToggleTempBreakpoint();
        }

        void BreakpointDeleteAllCommand(object sender, CyCommandClickedEventArgs args)
        {
            DeleteAllBreakpoints(true);
        }

        void BreakpointToggleAllCommand(object sender, CyCommandClickedEventArgs args)
        {
            // The new state is the opposite of the first breakpoint's. IsValid enables this
            // command only when the list is not empty, so element 0 exists.
            bool enable = !m_backendWrapper.Breakpoints[0].Enabled;
            ToggleAllBreakpoints(enable);
        }

        void GlobalInterruptToggleCommand(object sender, CyCommandClickedEventArgs args)
        {
            // The button text shows the action available, so text equal to the enable label means
            // interrupts are off and should be turned on. The completion callback does nothing;
            // UpdateIsrEnableState refreshes the button on the next IsValid query.
            bool on = m_btnIntEnableDisable.Text == cymenunames.interrupt_enable;
            m_backendWrapper.ToggleGlobalInterruptEnable(on,
                delegate(CyCompletedCommandStatus<object> st)
                {
                }, sender);
        }

        /// <summary>
        /// Each breakpoint form is shown modally and disposed when closed; the form itself adds the
        /// breakpoint through the backend wrapper.
        /// </summary>
        void BreakpointFilelineCommand(object sender, CyCommandClickedEventArgs args)
        {
            using (CyBreakpointFileLineForm f = new CyBreakpointFileLineForm(m_backendWrapper))
            {
                f.ShowDialog();
            }
        }

        void BreakpointVarWatchpointCommand(object sender, CyCommandClickedEventArgs args)
        {
            using (CyBreakpointWatchForm f = new CyBreakpointWatchForm(m_backendWrapper))
            {
                f.ShowDialog();
            }
        }

        void BreakpointMemWatchpointCommand(object sender, CyCommandClickedEventArgs args)
        {
            using (CyBreakpointWatchMemForm f = new CyBreakpointWatchMemForm(m_backendWrapper))
            {
                f.ShowDialog();
            }
        }

        void BreakpointFunctionCommand(object sender, CyCommandClickedEventArgs args)
        {
            using (CyBreakpointFunctionForm f = new CyBreakpointFunctionForm(m_backendWrapper))
            {
                f.ShowDialog();
            }
        }

        void BreakpointAddressCommand(object sender, CyCommandClickedEventArgs args)
        {
            using (CyBreakpointAddressForm f = new CyBreakpointAddressForm(m_backendWrapper))
            {
                f.ShowDialog();
            }
        }

        /// <summary>
        /// The constructor already creates the locals window, so the creation branch only runs if
        /// that field is null.
        /// </summary>
        void OpenLocalsWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            if (m_localsWindow == null)
            {
                m_localsWindow = this.CreateToolWindow<CyLocalsView>(
                    new CyLocalsView(m_backendWrapper, m_msgMgr), zalroviomsg.interfacemgr_window_locals, GarneZaImage.LocalWindow.Index, 
                    new CyDefaultDockInfo(m_output_window, DockOperationType.SplitLeft), 
                    "Debugger/Locals_Window.htm");
            }
            m_localsWindow.UserActivate(true);
        }

        /// <summary>
        /// Every slot is checked against args.CommandID, so args must not be null; the matching
        /// window is created on first use, titled with its 1-based number and then activated.
        /// </summary>
        void OpenWatchWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            for (int i = 0; i < m_watch_ids.Length; i++)
            {
                if (args.CommandID == m_watch_ids[i])
                {
                    if (m_watchWindows[i] == null)
                    {
                        m_watchWindows[i] = this.CreateToolWindow<CyWatchView>(
                            new CyWatchView(m_backendWrapper, m_msgMgr, i), string.Format(zalroviomsg.interfacemgr_window_watch, i + 1), GarneZaImage.WatchWindow.Index, 
                            new CyDefaultDockInfo(this.DataDock, DockOperationType.Floating), 
                            "Debugger/Watch_Window.htm");
                    }
                    m_watchWindows[i].UserActivate(true);
                }
            }
        }

        void OpenCallstackWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            if (m_callstackWindow == null)
            {
                m_callstackWindow = this.CreateToolWindow<CyCallStackView>(
                    new CyCallStackView(m_backendWrapper), zalroviomsg.interfacemgr_window_callstack, GarneZaImage.CallstackWindow.Index, 
                    new CyDefaultDockInfo(this.InfoDock, DockOperationType.Floating), 
                    "Debugger/Call_Stack_Window.htm");
            }
            m_callstackWindow.UserActivate(true);
        }

        /// <summary>
        /// Unlike the other windows, disassembly defaults to floating, with no dock reference.
        /// </summary>
        void OpenDisassemblyWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            if (m_disassemblyWindow == null)
            {
                m_disassemblyWindow = this.CreateToolWindow<CyDisassemblyView>(
                    new CyDisassemblyView(m_framework, m_backendWrapper, m_breakpointMenu), zalroviomsg.interfacemgr_window_disassembly, GarneZaImage.DisassemblyWindow.Index, 
                    new CyDefaultDockInfo(ToolWindowState.Float), 
                    "Debugger/Disassembly_Window.htm");
             }
             m_disassemblyWindow.UserActivate(true);
        }

        void OpenRegistersWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            if (m_registersWindow == null)
            {
                m_registersWindow = this.CreateToolWindow<CyRegistersView>(
                    new CyRegistersView(m_backendWrapper, new CyCoreRegisterProvider(m_backendWrapper), m_msgMgr), zalroviomsg.interfacemgr_window_register, GarneZaImage.RegisterWindow.Index, 
                    new CyDefaultDockInfo(this.DataDock, DockOperationType.Floating), 
                    "Debugger/Registers_Window.htm");
             }
            m_registersWindow.UserActivate(true);
        }

        void OpenMemoryWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            for (int i = 0; i < m_memory_ids.Length; i++)
            {
                if (args.CommandID == m_memory_ids[i])
                {
                    if (m_memoryWindows[i] == null)
                    {
                        m_memoryWindows[i] = this.CreateToolWindow<CyMemoryView>(
                            new CyMemoryView(m_backendWrapper), string.Format(zalroviomsg.interfacemgr_window_memory, i + 1), GarneZaImage.MemoryWindow.Index,
                            new CyDefaultDockInfo(this.DataDock, DockOperationType.Floating), 
                            "Debugger/Memory_Window.htm");
                    }
                    m_memoryWindows[i].UserActivate(true);
                }
            }
        }

        void OpenBreakpointsWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            if (m_breakpointsWindow == null)
            {
                m_breakpointsWindow = this.CreateToolWindow<CyBreakpointMgrView>(
                    new CyBreakpointMgrView(m_framework, m_backendWrapper, m_indicatorMgr, m_breakpointMenu), zalroviomsg.interfacemgr_window_breakpoint, GarneZaImage.BreakpointWindow.Index, 
                    new CyDefaultDockInfo(this.InfoDock, DockOperationType.Floating), 
                    "Debugger/Breakpoints_Window.htm");
            }
            m_breakpointsWindow.UserActivate(true);
        }

        void OpenOutputWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            m_output_window.UserActivate(true);
        }

        /// <summary>
        /// For each tool window key the saved perspective expected but that does not yet exist, the
        /// window is opened. The title is taken from the text after the last colon and matched
        /// against each window title.
        /// </summary>
        private void OpenMissingWindows(WellaTo.CyPerspectiveStartedData data)
        {
            foreach (string windowKey in data.MissingToolWindowKeys)
            {
                string title = windowKey.Substring(windowKey.LastIndexOf(":") + 1);

                if (title.StartsWith(zalroviomsg.interfacemgr_window_breakpoint))
                {
                    this.OpenBreakpointsWindowCommand(null, null);
                }

                if (title.StartsWith(zalroviomsg.interfacemgr_window_callstack))
                {
                    this.OpenCallstackWindowCommand(null, null);
                }
                else if (title.Equals(zalroviomsg.interfacemgr_window_disassembly))
                {
                    this.OpenDisassemblyWindowCommand(null, null);
                }
                else if (title.Equals(zalroviomsg.interfacemgr_window_locals))
                {
                    this.OpenLocalsWindowCommand(null, null);
                }
                else if (title.Equals(zalroviomsg.interfacemgr_window_register))
                {
                    this.OpenRegistersWindowCommand(null, null);
                }
                else if (zalroviomsg.interfacemgr_window_memory.StartsWith(title.Substring(0, title.Length - 2)))
                {
                    int i = Int32.Parse(title.Substring(title.LastIndexOf(' ') + 1)) - 1;
                    this.OpenMemoryWindowCommand(null, new CyCommandClickedEventArgs(null, null, null, m_memory_ids[i]));
                }
                else if (zalroviomsg.interfacemgr_window_watch.StartsWith(title.Substring(0, title.Length - 2)))
                {
                    int i = Int32.Parse(title.Substring(title.LastIndexOf(' ') + 1)) - 1;
                    this.OpenWatchWindowCommand(null, new CyCommandClickedEventArgs(null, null, null, m_watch_ids[i]));
                }
                else if (m_compMgr.IsComponentWindow(windowKey))
                {
                    m_compMgr.OpenWindow(windowKey);
                }
            }
        }

        /// <summary>
        /// Re-posts itself to the thread manager when raised on another thread, then acts on the
        /// new state. Started switches to the debug perspective and toolbar and opens windows.
        /// Stopped reverses that and releases the target. Interrupted or a program breakpoint
        /// clears the halt message, and Halted shows it along with the stop location.
        /// </summary>
        private void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs args)
        {
            //Because of cross thread access, we need to call AsyncInvoke
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged),
                    new object[] { sender, args });
                return;
             }

            switch (args.State)
            {
                case ZalroVioState.Started:
                    m_logMgr.Starting(CyLogAction.DebugPerspective);
                    m_debuggerStartTime = DateTime.UtcNow;
                    // Timing is logged around the perspective switch only; the returned data lists
                    // the windows the saved perspective expects but that are missing.
                    WellaTo.CyPerspectiveStartedData cePerspectiveData = m_framework.StartNewPerspective(PERSPECTIVE_NAME);
                    m_logMgr.Finished(CyLogAction.DebugPerspective);
                    m_debuggerOpened = true;
                    m_toolbar.Active = true;
                    DockableToolBar projToolbar = m_framework.ToolBars[CyProjectDebugData.ProjectToolBar];
                    if (projToolbar != null)
                    {
                        projToolbar.Active = false;
                    }
                    // A perspective with nothing missing and no registers window yet gets the
                    // default set of windows and the workspace explorer. Otherwise only the
                    // missing windows are reopened.
                    if (cePerspectiveData.MissingToolWindowKeys.Count == 0 && m_registersWindow == null)
                    {
                        this.OpenOutputWindowCommand(null, null);
                        this.OpenLocalsWindowCommand(null, null);
                        this.OpenCallstackWindowCommand(null, null);
                        this.OpenMemoryWindowCommand(null, new CyCommandClickedEventArgs(null, null, null, m_memory_ids[0]));
                        this.OpenRegistersWindowCommand(null, null);
                        CyProjectDebugData.ShowWorkspaceExplorer();
                    }
                    else
                    {
                        this.OpenMissingWindows(cePerspectiveData);
                    }
                    // UpdateToolbar(true) replaces Start with Continue and moves F5 to Continue
                    // for the session.
                    UpdateToolbar(true);

                    if (m_statusbarRun != null)
                    {
                        m_statusbarRun.Dispose();
                    }
                    m_statusbarRun = new CyStatusBarMessageSection(m_framework, GetStatusBarMessage(zalroviomsg.interfacemgr_status_run));

                    m_titlebar = new NorleNoTitleBarText(m_framework, zalroviomsg.interfacemgr_debugging, NorleNoTitleBarText.CyTextPriority.Secondary);

                    // The session has started, so the starting message from StartDebug is removed
                    // here; this also ends the wait cursor shown by StartSession.
                    if (m_statusbarDebug != null)
                    {
                        m_statusbarDebug.Dispose();
                        m_statusbarDebug = null;
                    }

                    Cursor.Current = Cursors.Arrow;
                    break;
                case ZalroVioState.Stopped:
                    Guid selectedDataReporterId = GarneZaPlugin.GetAppPlugin().ProjectData.ActiveDataReporterProjectID;
                    // The session length from m_debuggerStartTime to now is credited to the active
                    // project's data reporter ID.
                    m_framework.DataReporter.AddToDebuggerTimes(m_debuggerStartTime, DateTime.UtcNow, selectedDataReporterId);

                    this.UpdateToolbar(false);
                    m_toolbar.Active = false;
                    DockableToolBar projToolbar2 = m_framework.ToolBars[CyProjectDebugData.ProjectToolBar];
                    if (projToolbar2 != null)
                    {
                        projToolbar2.Active = true;
                    }
                    // Ending the perspective removes the session menu, and lifting the editing
                    // restriction undoes what StartSession added.
                    m_framework.EndCurrentPerspective();
                    m_framework.DocumentManager.RemoveGlobalRestriction(CyDocRestrictions.CodeEditingRestricted);
                    
                    if (m_statusbarRun != null)
                    {
                        m_statusbarRun.Dispose();
                    }
                    if (m_titlebar != null && !m_titlebar.IsDisposed)
                    {
                        m_titlebar.Dispose();
                    }
                    if (m_statusbarHalt != null)
                    {
                        m_statusbarHalt.Dispose();
                    }

                    m_hardwareMgr.ReleaseTarget();
                    WellaTo.LogAchievement(CyAchievement.StoppingDebugger);
                    m_logMgr.Finished(CyLogAction.Debug);
                    break;
                // Both states mean the target is running again, so a leftover halt message is
                // removed and the running message is written.
                case ZalroVioState.HitProgramBreakpoint:
                case ZalroVioState.Interrupted:
                    if (m_statusbarHalt != null)
                    {
                        m_statusbarHalt.Dispose();
                    }
                    string runningMessage = zalroviomsg.interfacemgr_running_continue;
                    m_msgMgr.WriteLine(runningMessage);
                    break;
                case ZalroVioState.Halted:
                    if (m_statusbarHalt != null)
                    {
                        m_statusbarHalt.Dispose();
                    }
                    // The halt message replaces any previous one and includes the processor name
                    // on devices with more than one usable processor.
                    m_statusbarHalt = new CyStatusBarMessageSection(m_framework, GetStatusBarMessage(zalroviomsg.interfacemgr_status_halt));
                    CyReturnedBreakPoint brk = m_backendWrapper.StoppedLocation;
                    CyCallStack[] stack = m_backendWrapper.Stack;
                    if ((brk != null) && (stack != null))
                    {
                        // The stop address is formatted as an unsigned hexadecimal integer.
                        m_msgMgr.WriteLine(String.Format(zalroviomsg.interfacemgr_stopped_location,
                            Path.GetFileName(brk.FileName), brk.LineNumber, brk.FunctionName, CyRadixConverter.SetRadix((long)brk.Address,
                            CyAutoDbgRadix.RADIX_HEXADECIMAL, CyIntegerSize.INT, CyVariableType.BaseType.UNSIGNED_INTEGER)));
                        // Disassembly is shown only when the top stack frame has no source file,
                        // and then only if the disassembly window is already active, the setting
                        // asks for it or the user answers YES. The prompt is asked only when the
                        // earlier conditions are false.
                        if (stack[0].FileName == string.Empty && (m_disassemblyWindow != null && m_disassemblyWindow.Active
                            || GeneralSettings.AutoOpenDisassembly || dbg.NoSourceAvailable(m_msgMgr) == CyStsMsgDisp.CyDialogResult.YES))
                        {
                            ShowDisassembly(brk.Address);
                        }
                    }
                    break;
                default:
                    break;
            }
            return;
        }

        /// <summary>
        /// Fulfils ICyCommandTarget by invoking the handler directly on the calling thread.
        /// </summary>
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        private delegate void UpdateIsrDelegate(bool enabled);

        /// <summary>
        /// Re-posts through the application's BeginInvoke when called off its thread. Text and
        /// image show the action available: enabled interrupts show the disable label and image,
        /// disabled ones show enable.
        /// </summary>
        private void UpdateIsrEnableState(bool enabled)
        {
            if (CyApp.GetCurrentApp().InvokeRequired)
            {
                CyApp.GetCurrentApp().BeginInvoke(new UpdateIsrDelegate(UpdateIsrEnableState), enabled);
            }
            else
            {
                int imageIndex;
                if (enabled)
                {
                    m_btnIntEnableDisable.Text = cymenunames.interrupt_disable;
                    imageIndex = GarneZaImage.InterruptDisable.Index;
                }
                else
                {
                    m_btnIntEnableDisable.Text = cymenunames.interrupt_enable;
                    imageIndex = GarneZaImage.InterruptEnable.Index;
                }
                m_btnIntEnableDisable.ImageIndex = m_btnIntEnableDisable.ConvertToGlobalImageIndex(m_framework, imageIndex, GarneZaImage.InterruptEnable.Id);
            }
        }

        /// <summary>
        /// Builds a dispatcher the first time an ID is seen and caches it, then evaluates it. Each
        /// check below assigns dispatcher, so a later match would override an earlier one. An ID
        /// matching none of them is cached as Disabled, and its delegates rerun on every call.
        /// </summary>
        public bool IsValid(CyCommandID commandId)
        {
            CyIsValidDispatch dispatcher = null;
            m_dispatchMap.TryGetValue(commandId, out dispatcher);

            if (dispatcher == null)
            {
                if (commandId == m_memoryMenuId ||
                    commandId == m_watchMenuId ||
                    commandId == m_noSessionWindowsId ||
                    commandId == m_sessionWindowsId ||
                    commandId == m_noSessionMenuId ||
                    commandId == m_sessionMenuId ||
                    commandId == m_outputMenuId)
                {
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Enabled);
                }

                if (commandId == m_debugBreak)
                {
                    // Break is enabled only while the target is RUNNING.
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                           return CyAutoDbgRunState.RUNNING == m_backendWrapper.RunStatus;
                                                       });
                }

                if (commandId == m_debugStop)
                {
                    // Stop is enabled in any state except READY and NOT_READY, that is, whenever a
                    // session exists.
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                           return (CyAutoDbgRunState.READY != m_backendWrapper.RunStatus &&
                                                                   CyAutoDbgRunState.NOT_READY != m_backendWrapper.RunStatus);
                                                       });
                }

                if (commandId == m_attachTarget)
                {
                    // Attaching is allowed only from READY or NOT_READY, the complement of Stop.
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                           return (CyAutoDbgRunState.READY == m_backendWrapper.RunStatus ||
                                                                   CyAutoDbgRunState.NOT_READY == m_backendWrapper.RunStatus);
                                                       });
                }

                if (commandId == m_debugRebuildRun || commandId == m_debugRestart)
                {
                    // Rebuild-and-run and restart need an open project and a RUNNING or HALTED
                    // session, and are disabled while the backend is about to run or the
                    // programmer is busy.
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                         GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                                                         if (plugin == null || plugin.ProjectData == null)
                                                         {
                                                             return false;
                                                         }
                                                         bool projExists = !String.IsNullOrEmpty(plugin.ProjectData.ProjectPath);

                                                         if (CyAutoDbgRunState.RUNNING == m_backendWrapper.RunStatus ||
                                                             CyAutoDbgRunState.HALTED == m_backendWrapper.RunStatus)
                                                         {
                                                             if (projExists)
                                                             {
                                                                 return !(m_backendWrapper.WillRun || m_programmer.IsProgramming);
                                                             }
                                                         }

                                                         return false;
                                                       });
                }

                if (commandId == m_dbgStart || commandId == m_dbgStartNoProg || commandId == m_selectAndDebugId)
                {
                    // Starting needs a READY or LOADED backend, an open project with no build in
                    // progress and an idle programmer; the project then decides whether debugging
                    // to main is possible.
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                           GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                                                         if (plugin == null || plugin.ProjectData == null)
                                                         {
                                                             return false;
                                                         }
                                                         bool projExists = !String.IsNullOrEmpty(plugin.ProjectData.ProjectPath);

                                                         if (CyAutoDbgRunState.READY == m_backendWrapper.RunStatus || CyAutoDbgRunState.LOADED == m_backendWrapper.RunStatus)
                                                         {
                                                             if (projExists && !plugin.ProjectData.BuildInProgress && !m_programmer.IsProgramming)
                                                             {
                                                                 return plugin.ProjectData.CanDebugToMain;
                                                             }
                                                         }

                                                         return false;
                                                       });
                }

                if (commandId == m_programmerMenuId)
                {
                    // When programming is possible, the button is relabelled as a side effect: it
                    // shows cancel while programming runs, and StartOrCancelProgram then aborts
                    // instead of starting.
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                           GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                                                         if (plugin == null || plugin.ProjectData == null)
                                                         {
                                                             return false;
                                                         }
                                                         bool projExists = !String.IsNullOrEmpty(plugin.ProjectData.ProjectPath);

                                                         bool tmp = (CyAutoDbgRunState.READY == m_backendWrapper.RunStatus || CyAutoDbgRunState.LOADED == m_backendWrapper.RunStatus) &&
                                                               projExists &&
                                                               !plugin.ProjectData.BuildInProgress;
                                                         if (tmp)
                                                         {
                                                             m_btnProgrammer.Text = (m_programmer.IsProgramming) ? cymenunames.programmer_cancel : cymenunames.programmer;
                                                             int imageIndex = m_programmer.IsProgramming ? GarneZaImage.ProgrammerCancel.Index : GarneZaImage.Programmer.Index;
                                                             m_btnProgrammer.ImageIndex = m_btnProgrammer.ConvertToGlobalImageIndex(m_framework, imageIndex, GarneZaImage.Programmer.Id);
                                                         }

                                                         return tmp;
                                                       });
                }

                if (commandId == m_selectAndProgramId)
                {
                    // Like Program, but disabled while programming runs, because selecting a new
                    // target then makes no sense.
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                          GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                                                         if (plugin == null || plugin.ProjectData == null)
                                                         {
                                                             return false;
                                                         }
                                                         bool projExists = !String.IsNullOrEmpty(plugin.ProjectData.ProjectPath);

                                                         if (CyAutoDbgRunState.READY == m_backendWrapper.RunStatus || CyAutoDbgRunState.LOADED == m_backendWrapper.RunStatus)
                                                         {
                                                             if (projExists && !plugin.ProjectData.BuildInProgress)
                                                             {
                                                                 return !m_programmer.IsProgramming;
                                                             }
                                                         }

                                                         return false;
                                                       });
                }

                if (commandId == m_showCurrentLine || commandId == m_debugContinue
                    || commandId == m_StepInto || commandId == m_stepOver
                    || commandId == m_registersMenuId || commandId == m_callstackMenuId
                    || commandId == m_localsMenuId || commandId == m_disassemblyMenuId
                    || commandId == m_componentMenuId || commandId == RefreshMenuId)
                {
                    // These commands need a HALTED target that the backend is not about to resume.
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                           return (CyAutoDbgRunState.HALTED == m_backendWrapper.RunStatus) && !m_backendWrapper.WillRun;
                                                       });
                }

                if (commandId == m_stepOut)
                {
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                           // Step out additionally needs at least two stack
                                                           // frames, so there is a caller to return to.
                                                           return (CyAutoDbgRunState.HALTED == m_backendWrapper.RunStatus) && !m_backendWrapper.WillRun && m_backendWrapper.Stack.Length > 1;
                                                       });
                }

                if (commandId == m_bptDeleteAll)
                {
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                            return m_backendWrapper.Breakpoints.Count > 0;
                                                       });
                }

                if (commandId == m_bptEnDisAll)
                {
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                            // The label and image follow the first breakpoint's
                                                            // Enabled state, matching the state
                                                            // BreakpointToggleAllCommand will flip.
                                                            CyBreakpointList list = m_backendWrapper.Breakpoints;
                                                            if (list.Count > 0)
                                                            {
                                                                m_btnBptEnableDisable.Text = list[0].Enabled ? cymenunames.disable_breakpoints :
                                                                                                                         cymenunames.enable_breakpoints;
                                                                int imageIndex = list[0].Enabled ? GarneZaImage.BreakpointDisableAll.Index :
                                                                                                            GarneZaImage.BreakpointEnableAll.Index;
                                                                m_btnBptEnableDisable.ImageIndex = m_btnBptEnableDisable.ConvertToGlobalImageIndex(m_framework, imageIndex, 
                                                                    GarneZaImage.BreakpointDeleteAll.Id);
                                                            }
                                                            return list.Count > 0;
                                                       });
                }

                if (commandId == m_intEnDis)
                {
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                           // When halted and not about to run, an asynchronous
                                                           // interrupt-state query starts and the command is
                                                           // enabled at once. The result arrives later through
                                                           // UpdateIsrEnableState.
                                                           if (m_backendWrapper.RunStatus != CyAutoDbgRunState.HALTED
                                                            || m_backendWrapper.WillRun)
                                                           {
                                                               return false;
                                                           }

                                                           m_backendWrapper.AreGlobalInterruptsEnabled<object>(delegate(CyCompletedCommandStatus<bool, object> status)
                                                           {
                                                               UpdateIsrEnableState(status.Data);
                                                           }, null);

                                                           return true;
                                                       });
                }

                if (commandId == m_bptTypeMenuId ||
                    commandId == m_bptAddress ||
                    commandId == m_bptFileLine ||
                    commandId == m_bptFunction ||
                    commandId == m_bptMenuId ||
                    commandId == m_selectTarget ||
                    commandId == m_bptToggle ||
                    commandId == m_bptTempToggle ||
                    commandId == m_bptVarWatchpoint ||
                    commandId == m_bptMemWatchpoint)
                {
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.CallDelegateArg,
                                                       delegate
                                                       {
                                                           // The breakpoint and target-selection commands need
                                                           // a backend that is not NOT_READY and an open
                                                           // project.
                                                           return (CyAutoDbgRunState.NOT_READY != m_backendWrapper.RunStatus) &&
                                                               !String.IsNullOrEmpty(GarneZaPlugin.GetAppPlugin().ProjectData.ProjectPath);
                                                       });
                }

                // Memory and watch window IDs are always enabled, so those windows can be opened
                // outside a halt.
                foreach (CyCommandID id in m_memory_ids)
                {
                    if (id == commandId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Enabled);
                    }
                }

                foreach (CyCommandID id in m_watch_ids)
                {
                    if (id == commandId)
                    {
                        dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Enabled);
                    }
                }

                if (dispatcher == null)
                {
                    dispatcher = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Disabled);
                }

                // Caching Disabled for unknown IDs means such IDs are not matched again on later
                // calls.
                m_dispatchMap.Add(commandId, dispatcher);
            }

            bool ret = false;
            switch (dispatcher.Option)
            {
                case CyIsValidDispatch.CyDispatchOption.Enabled:
                    ret = true;
                    break;
                case CyIsValidDispatch.CyDispatchOption.Disabled:
                    ret = false;
                    break;
                // Deprecated dispatchers report disabled, like Disabled.
                case CyIsValidDispatch.CyDispatchOption.Deprecated:
                    ret = false;
                    break;
                case CyIsValidDispatch.CyDispatchOption.CallDelegateArg:
                    ret = dispatcher.Delegate();
                    break;
                default:
                    ret = false;
                    break;
            }
            
            return ret;
        }

        /// <summary>
        /// Finalizes an instance of the InterfaceMgr class.
        /// </summary>
        ~CyInterfaceMgr()
        {
            // The finalizer passes false, and Dispose(bool) does nothing in that case, so managed
            // objects are not touched from the finalizer thread.
            this.Dispose(false);
        }

        /// <summary>
        /// Releases all resources used by the InterfaceMgr class.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// On a user call, disposes the status messages, unregisters the commands and dismantles
        /// the toolbar, disposes every window and helper it created, detaches the debug output
        /// display and unsubscribes from the backend's state event.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                if (m_statusbarRun != null)
                {
                    m_statusbarRun.Dispose();
                }
                if (m_statusbarHalt != null)
                {
                    m_statusbarHalt.Dispose();
                }
                if (m_statusbarDebug != null)
                {
                    m_statusbarDebug.Dispose();
                }

                // If the debug perspective was never entered, it is started and ended once before
                // teardown.
                if (!m_debuggerOpened)
                {
                    m_framework.StartNewPerspective(PERSPECTIVE_NAME);
                    m_framework.EndCurrentPerspective();
                }
                this.UnregisterCommandHandlers();
                // DestroyDefaultToolbar reads the backend run state to decide which project
                // toolbar link to remove, so the backend must still be usable here.
                this.DestroyDefaultToolbar();
                for (int i = 0; i < NUM_MEMORY_WINDOWS; i++)
                {
                    if (m_memoryWindows[i] != null)
                    {
                        m_memoryWindows[i].Dispose();
                    }
                }
                for (int i = 0; i < NUM_WATCH_WINDOWS; i++)
                {
                    if (m_watchWindows[i] != null)
                    {
                        m_watchWindows[i].Dispose();
                    }
                }
                if (m_registersWindow != null)
                {
                    m_registersWindow.Dispose();
                }
                if (m_breakpointsWindow != null)
                {
                    m_breakpointsWindow.Dispose();
                }
                if (m_callstackWindow != null)
                {
                    m_callstackWindow.Dispose();
                }
                if (m_localsWindow != null)
                {
                    m_localsWindow.Dispose();
                }
                if (m_disassemblyWindow != null)
                {
                    m_disassemblyWindow.Dispose();
                }
                if (m_output_window != null)
                {
                    //Don't dispose, as we are not responsible for disposing
                    m_output_window = null;
                }
                if (m_selectTargetForm != null)
                {
                    m_selectTargetForm.Dispose();
                }

                this.m_indicatorMgr.Dispose();
                this.m_compMgr.Dispose();
                // The display is disposed before it is removed from the message manager's
                // unattended displays.
                this.m_debugStsMsgLog.Dispose();
                this.m_breakpointMenu.Dispose();
                this.m_breakpointMenu = null;
                this.m_msgMgr.RemoveUnattendedDisplay(m_debugStsMsgLog);

                // The unsubscribe builds a new delegate for the same method and instance, which C#
                // treats as equal to the one added in the constructor.
                m_backendWrapper.OnDebugStateChanged -= new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged);
            };
        }

        internal void Refresh()
        {
            m_backendWrapper.RefreshMemory();
        }

        /// <summary>
        /// The wrapper is set in the constructor and never cleared in the shown code.
        /// </summary>
        internal bool IsBackendInitialized
        {
            get { return null != m_backendWrapper; }
        }

        /// <summary>
        /// Logs the debug and program actions as starting and shows the starting message before
        /// Startup, which ProgramDoneCb or the Started state later removes. Programming runs
        /// asynchronously, so this returns before the session exists.
        /// </summary>
        internal void StartDebug()
        {
            m_logMgr.Starting(CyLogAction.Debug);
            m_logMgr.Starting(CyLogAction.Program);

            if (m_statusbarDebug != null)
            {
                m_statusbarDebug.Dispose();
            }
            m_statusbarDebug = new CyStatusBarMessageSection(m_framework, GetStatusBarMessage(zalroviomsg.interfacemgr_status_starting));

            Startup(true);
        }

        /// <summary>
        /// The caller's callback replaces ProgramDoneCb as the completion step of programming.
        /// </summary>
        internal void StartDebugSync(CyProgrammer.ActionDoneCallback<bool> cb)
        {
            m_logMgr.Starting(CyLogAction.Debug);
            m_logMgr.Starting(CyLogAction.Program);

            if (m_statusbarDebug != null)
            {
                m_statusbarDebug.Dispose();
            }
            m_statusbarDebug = new CyStatusBarMessageSection(m_framework, GetStatusBarMessage(zalroviomsg.interfacemgr_status_starting));

            Startup(cb, true);
        }

        internal void StartDebugWithoutProgram()
        {
            m_logMgr.Starting(CyLogAction.Debug);
            m_logMgr.Starting(CyLogAction.Program);

            // The device is reset instead of programmed, then ProgramDoneCb runs with run true as
            // if programming had succeeded. If no device was selected, err is set not OK, so
            // ProgramDoneCb removes the starting message.
            bool haveSelectedDevice = SelectDevice();

            CyErr err = CyErr.Ok;
            if (haveSelectedDevice)
            {
                ICySupportedTarget selected = m_hardwareMgr.SelectedTarget;
                err = m_hardwareMgr.ResetAcquiredDevice(selected.Hardware.PortAcquireData);
            }
            else
            {
                err = new CyErr(zalroviomsg.interfacemgr_error_startsession);
            }

            if (m_statusbarDebug != null)
            {
                m_statusbarDebug.Dispose();
            }
            // The starting message is created after the reset, and ProgramDoneCb, called right
            // away with run true, either starts the session or removes it.
            m_statusbarDebug = new CyStatusBarMessageSection(m_framework, GetStatusBarMessage(zalroviomsg.interfacemgr_status_starting));

            this.ProgramDoneCb(true, err);
        }

        internal CyErr StopDebug()
        {
            return m_backendWrapper.StopSession();
        }

        internal CyErr Continue()
        {
            return m_backendWrapper.Continue();
        }

        /// <summary>
        /// The Sync variants call the same backend operations through its Sync object, while the
        /// plain ones use the default calls.
        /// </summary>
        internal CyErr ContinueSync()
        {
            return m_backendWrapper.Sync.Continue();
        }

        internal CyErr StepInto()
        {
            // With the disassembly view in focus, stepping goes by machine instruction; otherwise
            // it steps by source line.
            CyErr err = DisassemblyActive ? m_backendWrapper.StepIntoInstr() : m_backendWrapper.StepInto();
            return err;
        }

        internal CyErr StepIntoSync()
        {
            CyErr err = DisassemblyActive ? m_backendWrapper.Sync.StepIntoInstr() : m_backendWrapper.Sync.StepInto();
            return err;
        }

        internal CyErr StepOver()
        {
            CyErr err = DisassemblyActive ? m_backendWrapper.StepOverInstr() : m_backendWrapper.StepOver();
            return err;
        }

        internal CyErr StepOverSync()
        {
            CyErr err = DisassemblyActive ? m_backendWrapper.Sync.StepOverInstr() : m_backendWrapper.Sync.StepOver();
            return err;
        }

        internal CyErr StepOut()
        {
            return m_backendWrapper.StepOut();
        }

        internal CyErr StepOutSync()
        {
            return m_backendWrapper.Sync.StepOut();
        }

        /// <summary>
        /// The disassembly counts as active when its window holds focus or the indicator manager
        /// reports it as the active document; it is never active before the window exists.
        /// </summary>
        private bool DisassemblyActive
        {
            get { return (m_disassemblyWindow != null && 
                        (m_disassemblyWindow.ContainsFocus || m_indicatorMgr.ActiveDocument is ZalroVioToolWindow<CyDisassemblyView>)); }
        }

        internal CyErr HaltDebug()
        {
            return m_backendWrapper.Break();
        }

        /// <summary>
        /// Stops the session, re-acquires the last target's channel and starts again with run set.
        /// Startup runs even if acquiring failed, and the returned value is the acquisition result,
        /// not Startup's.
        /// </summary>
        internal CyErr RebuildRun()
        {
            CyErr err = m_backendWrapper.StopSession();

            if (err.IsOk)
            {
                err = DoAcquireChannel();

                this.Startup(true);
            }

            return err;
        }

        internal CyErr RebuildRunSync(CyProgrammer.ActionDoneCallback<bool> cb)
        {
            CyErr err = m_backendWrapper.StopSession();

            if (err.IsOk)
            {
                err = DoAcquireChannel();
                this.Startup(cb, true);
            }

            return err;
        }

        /// <summary>
        /// Looks for each channel whose serialized form starts the last selected target string. It
        /// acquires the channel and applies its properties, retrying until both succeed; err ends
        /// as the last channel's result, or Ok if none matched.
        /// </summary>
        private CyErr DoAcquireChannel()
        {
            CyErr err = CyErr.Ok;
            string cmdStr = m_hardwareMgr.LastSelectedTarget;

            foreach (ICyChannelMgr channelMgr in m_hardwareMgr.ChannelManagers)
            {
                foreach (IBrinoVexChannel channel in channelMgr.Channels)
                {
                    if (cmdStr.StartsWith(channel.Serialize))
                    {
                        // The body runs once before the post-decrement test, which allows 100 more
                        // passes, so there are at most 101 attempts per channel.
                        int acquireAttempt = 100;
                        do
                        {
                            err = channel.AcquireChannel();
                            if (err.IsOk)
                            {
                                err = channel.ApplyAllProperties();
                            }
                            if (err.IsNotOk == false)
                            {
                                break;
                            }
                        } while (acquireAttempt-- > 0);
                    }
                }
            }
            return err;
        }

        internal CyErr Restart()
        {
            return m_backendWrapper.Restart();
        }

        /// <summary>
        /// Works only on a document that supports margin indicators and has a canonical name. The
        /// breakpoint goes on its current line, and false marks it as permanent;
        /// ToggleTempBreakpoint passes true.
        /// </summary>
        internal void ToggleBreakpoint()
        {
            ICyDocument doc = m_framework.DocumentManager.GetSelectedDocument();
            if (doc is ICyMarginIndicatorDocument)
            {
                if (doc.CanonicalName != null)
                {
                    string file = doc.CanonicalName;
                    int lineno = ((ICyMarginIndicatorDocument)doc).CurrentLine;
                    m_backendWrapper.ToggleBreakpoint(file, lineno, false);
                }
            }
        }

        internal void ToggleTempBreakpoint()
        {
            ICyDocument doc = m_framework.DocumentManager.GetSelectedDocument();
            if (doc is ICyMarginIndicatorDocument)
            {
                if (doc.CanonicalName != null)
                {
                    string file = doc.CanonicalName;
                    int lineno = ((ICyMarginIndicatorDocument)doc).CurrentLine;
                    m_backendWrapper.ToggleBreakpoint(file, lineno, true);
                }
            }
        }

        /// <summary>
        /// prompt is true for the menu command and false for the internal overload.
        /// </summary>
        private void DeleteAllBreakpoints(bool prompt)
        {
            m_backendWrapper.ClearAllBreakpoints(prompt);
        }

        internal void DeleteAllBreakpoints()
        {
            DeleteAllBreakpoints(false);
        }

        internal void ToggleAllBreakpoints(bool enable)
        {
            m_backendWrapper.BreakpointToggleAll(enable);
        }

        /// <summary>
        /// While programming runs, this aborts it and reports any abort error. Otherwise it
        /// programs the selected target without running, so ProgramDoneCb may reset and release it
        /// afterwards.
        /// </summary>
        internal CyErr StartOrCancelProgram()
        {
            m_logMgr.Starting(CyLogAction.Program);
            CyErr err = CyErr.Ok;
            if (m_programmer.IsProgramming)
            {
                err = m_programmer.Abort();
                if (err.IsNotOk)
                {
                    dbg.ProgramCancelError(m_msgMgr, err.Message);
                }
            }
            else
            {
                err = Startup(false);
            }
            return err;
        }

        internal CyErr AddFuncBrkPt(CyAutoDbgFuncBrkPtInfo info, out CyFunctionBreakpoint brkPt)
        {
            // Each Add method passes null as the wrapper's second argument and returns the
            // breakpoint it creates through the out parameter.
            return m_backendWrapper.AddFunctionBreakpoint(info, null, out brkPt);
        }

        internal CyErr AddFileBrkpt(CyAutoDbgFileBrkPtInfo info, out CyFileLineBreakpoint brkpt)
        {
            return m_backendWrapper.AddFileLineBreakpoint(info, null, out brkpt);
        }

        internal CyErr AddAddrBrkpt(CyAutoDbgAddrBrkPtInfo info, out CyAddressBreakpoint brkpt)
        {
            return m_backendWrapper.AddAddressBreakpoint(info, null, out brkpt);
        }

        internal CyErr AddWatchpt(CyAutoDbgWatchPtInfo info, out CyWatchpoint watchpt)
        {
            return m_backendWrapper.AddWatchpoint(info, null, out watchpt);
        }

        internal CyErr AddMemWatchpt(CyAutoDbgMemWatchPtInfo info, out CyMemoryWatchpoint watchpt)
        {
            return m_backendWrapper.AddMemoryWatchpoint(info, null, out watchpt);
        }

        internal void ShowCurrentLine()
        {
            CyCurrentLineIndicator.GoToIndicator(m_framework.DocumentManager);
        }

        /// <summary>
        /// Switches the selection to the requested target if it differs, returning the selection
        /// error if that fails. The returned err reflects only this selection, since
        /// FinishAttachTarget reports nothing back.
        /// </summary>
        internal CyErr AttachToRunningTarget(CyAutoDbgAttachToTargetInfo info)
        {
            CyErr err = CyErr.Ok;
            ICySupportedTarget target = ((CyAutoDbgTarget)info.Target).GetTarget();
            if (target != m_hardwareMgr.SelectedTarget)
            {
                err = m_hardwareMgr.SelectTarget(target);
                if (err.IsNotOk)
                {
                    return err;
                }
            }
            FinishAttachTarget(info);
            return err;
        }

        /// <summary>
        /// Returns null only when the array itself is missing; the slot for index i must already
        /// hold a window, for example after AddWatch or the matching open command.
        /// </summary>
        internal CyWatchView GetWatchWindow(int i)
        {
            if (m_watchWindows == null)
            {
                return null;
            }
            return m_watchWindows[i].CoreControl;
        }

        internal CyMemoryView GetMemoryWindow(int i)
        {
            if (m_memoryWindows == null)
            {
                return null;
            }
            return m_memoryWindows[i].CoreControl;
        }

        /// <summary>
        /// Exposes the component debug manager created in the constructor.
        /// </summary>
        internal CyComponentDebugMgr GetCompDbgMgr
        {
            get { return m_compMgr; }
        }
    }
}
