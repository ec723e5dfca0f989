/*
 * Runs find and replace for the framework. The constructor registers command handlers, button
 * commands with images and shortcuts, and starts one background worker thread. User commands
 * either open the find/replace tool window, filled in from stored settings and the current
 * selection, or build a find-next request directly. Requests pass through ProcessRequest into a
 * locked queue, which the worker drains one at a time through a single shared CyFindReplaceAction.
 * Registered scopes raise Changed, which sets a reset flag that the worker applies before its next
 * request. Calls made back from search code on other threads marshal onto the UI thread with
 * BeginInvoke before touching windows or documents.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// The framework routes each command ID registered in the constructor to this object: IsValid
    /// confirms the ID, and Execute calls the click delegate given at registration.
    /// </summary>
    public class CyFindReplaceMgr : ICyCommandTarget, IDisposable, ICyFindReplaceMgr
    {
        /// <summary>
        /// Identifiers of the two results tool windows. CreateResultsWindow indexes this array by
        /// window number, so it must have MAX_RESULT_WINDOWS entries, in the order of
        /// RESULT_WINDOW_1_ID and RESULT_WINDOW_2_ID.
        /// </summary>
        private static readonly CyUniqueID[] TOOL_WINDOW_IDS =
            new[]
            {
                new CyUniqueID("CyFindResultToolwindow", new Guid("D49BFCC5-2351-4923-8B4D-2CACB178D336"), "Find Results 1"),
                new CyUniqueID("CyFindResultToolwindow", new Guid("93AE6E60-2931-4ff9-995A-061826D79EB2"), "Find Results 2")
            };

        /// <summary>
        /// Command IDs that the constructor registers and IsValid accepts. The two "Find Results
        /// 1/2" IDs open results windows 0 and 1.
        /// </summary>
        private static readonly CyCommandID FindPopupMenuID = CyCommandID.ObtainID("Find", "Find Popup");
        private static readonly CyCommandID ViewFindResultsID = CyCommandID.ObtainID("Menu", "Find Results");
        private static readonly CyCommandID ViewFindResults1ID = CyCommandID.ObtainID("View", "Find Results 1");
        private static readonly CyCommandID ViewFindResults2ID = CyCommandID.ObtainID("View", "Find Results 2");
        private static readonly CyCommandID FindNextID = CyCommandID.ObtainID("Find", "Find Next");

        /// <summary>
        /// File pattern GetExtensionInfo falls back to when the extensions history is null or
        /// empty.
        /// </summary>
        internal const string EXTENSIONS_DEFAULT = "*.*";
        /// <summary>
        /// Size of m_resultWindows. GetResultsWindow returns null for any window number at or above
        /// this value.
        /// </summary>
        private const int MAX_RESULT_WINDOWS = 2;
        /// <summary>
        /// Index into both m_resultWindows and TOOL_WINDOW_IDS. Window 0 is shown to the user as
        /// "Find Results 1".
        /// </summary>
        public const int RESULT_WINDOW_1_ID = 0;
        public const int RESULT_WINDOW_2_ID = 1;

        /// <summary>
        /// Fetched through CyApp.AquireSettings on every access rather than kept in a field, so
        /// each read and each assignment in SaveUserSettings goes through that call.
        /// </summary>
        private static CyFindReplaceSettings FindReplaceSettings
        {
            get
            {
                return CyApp.AquireSettings<CyFindReplaceSettings>();
            }
        }

        /// <summary>
        /// Scopes in registration order. The order matters because GetScopeInfo falls back to the
        /// first valid scope when the saved key matches none.
        /// </summary>
        readonly LinkedList<ICyFindReplaceScope> m_registeredScopes = new LinkedList<ICyFindReplaceScope>();
        /// <summary>
        /// Filled lazily by CreateResultsWindow. A slot stays null until its window is first
        /// requested.
        /// </summary>
        readonly CyFindResultsToolWindow[] m_resultWindows = new CyFindResultsToolWindow[MAX_RESULT_WINDOWS];
        readonly BarCommand FindButtonCmd;
        readonly BarCommand ReplaceButtonCmd;
        readonly BarCommand FindInFilesButtonCmd;
        readonly BarCommand ReplaceInFilesButtonCmd;

        readonly BarCommand FindResults1Cmd;
        readonly BarCommand FindResults2Cmd;

        /// <summary>
        /// Split-button link holding the four find/replace modes. CreateToolbar puts it on the
        /// toolbar, and GetConfigWindow gives the tool window a clone of it.
        /// </summary>
        readonly BarCommandLink AutoUpdatingFindTypeLink;
        WellaTo m_framework;
        /// <summary>
        /// Created on the first GetConfigWindow call and kept from then on.
        /// </summary>
        CyFindReplaceToolwindow m_findReplaceWindow;
        /// <summary>
        /// State last opened by DisplayFRToolwindow. RegisterScope and scope_Changed use it to
        /// rebuild the scope list of the open window.
        /// </summary>
        CyFindReplaceState m_currentState;
        /// <summary>
        /// True while DisplayResults or ReplaceResult runs on the UI thread. During that time,
        /// scope Changed events raised by moving to a match do not request a reset.
        /// </summary>
        bool m_mgrCausingFocusChange;

        #region Thread members
        /// <summary>
        /// Guards m_queue, m_exiting and m_resetNeeded. Monitor.Wait and PulseAll on this object
        /// put the worker to sleep and wake it.
        /// </summary>
        readonly object m_lock = new object();

        Thread m_thread;
        /// <summary>
        /// Set once by StopThread. After that the worker leaves its loop, and EnqueueAction answers
        /// new requests with a null result instead of queuing them.
        /// </summary>
        bool m_exiting;
        Queue<CyFindReplaceRequest> m_queue = new Queue<CyFindReplaceRequest>();
        /// <summary>
        /// Set by ResetActions. The worker reads and clears it under the lock, then calls
        /// m_action.Reset before running its next request.
        /// </summary>
        bool m_resetNeeded;

        /// <summary>
        /// The worker runs requests on this object, while the UI thread reads IsProcessing and
        /// calls Abort on it. Dispose sets it to null.
        /// </summary>
        private CyFindReplaceAction m_action;
        #endregion

        internal CyFindReplaceMgr(WellaTo framework)
        {
            m_framework = framework;
            // Handlers registered with a delegate are run through Execute. The popup menus and the
            // find-type split command are registered with only this object as target, so they get
            // no click delegate.
            m_framework.RegisterCommandHandler(
                FindNextID,
                this,
                FindNextClicked);
            m_framework.RegisterCommandHandler(FindPopupMenuID, this);
            m_framework.RegisterCommandHandler(
                CyCommandIDs.FindTypeID,
                this);
            m_framework.RegisterCommandHandler(
                CyCommandIDs.EditFind,
                this,
                FindClicked);
            m_framework.RegisterCommandHandler(
                CyCommandIDs.EditReplace,
                this,
                ReplaceClicked);
            m_framework.RegisterCommandHandler(
                CyCommandIDs.EditFindInFiles,
                this,
                FindInFilesClicked);
            m_framework.RegisterCommandHandler(
                CyCommandIDs.EditReplaceInFiles,
                this,
                ReplaceInFilesClicked);
            m_framework.RegisterCommandHandler(ViewFindResultsID, this);
            m_framework.RegisterCommandHandler(
            ViewFindResults1ID,
                this,
                FindResultWindow1);
            m_framework.RegisterCommandHandler(
                ViewFindResults2ID,
                this,
                FindResultWindow2);

            // Each image is added only when its key is absent, so a second manager built on the
            // same framework does not add a second entry under the same key.
            CyUniqueID findImageId = new CyUniqueID("CyFindReplaceMgr", new Guid("EDCB730C-3DD9-4931-BFE4-6297FE8C7F8C"), "Find");
            if (!framework.ImageStrips.ContainsKey(findImageId))
            {
                framework.ImageStrips.Add(findImageId, Resource1.FindImage);
            }

            CyUniqueID replaceImageId = new CyUniqueID("CyFindReplaceMgr", new Guid("598A00E2-03D1-4cf3-ABC7-3AF94A35B8EE"), "Replace");
            if (!framework.ImageStrips.ContainsKey(replaceImageId))
            {
                framework.ImageStrips.Add(replaceImageId, Resource1.ReplaceImage);
            }

            CyUniqueID findInFilesImageId = new CyUniqueID("CyFindReplaceMgr", new Guid("2C907277-4701-48b0-86AE-5A9E51CA760A"), "Find In Files");
            if (!framework.ImageStrips.ContainsKey(findInFilesImageId))
            {
                framework.ImageStrips.Add(findInFilesImageId, Resource1.FindInFilesImage);
            }
            CyUniqueID replaceInFilesImageId = new CyUniqueID("CyFindReplaceMgr", new Guid("07579272-C38D-47e0-8B3F-A9B42EB68D4E"), "Replace In Files");
            if (!framework.ImageStrips.ContainsKey(replaceInFilesImageId))
            {
                framework.ImageStrips.Add(replaceInFilesImageId, Resource1.ReplaceInFilesImage);
            }

            // Find Next gets a fixed F3 shortcut and cannot be created or re-keyed through
            // customization. It is not kept in a field because it appears in no menu or split
            // button.
            CyButtonCommand fnButton = CyButtonCommand.Obtain(framework, FindNextID, "Find Next");
            fnButton.CanCustomizeCreate = false;
            fnButton.CanCustomizeKeyboardShortcuts = false;
            fnButton.KeyboardShortcuts.Add(
                new BarKeyboardShortcut(null, Keys.None, Keys.F3));

            // Shortcuts: Ctrl+F for Find, Ctrl+H for Replace, Ctrl+Shift+F for Find In Files, and
            // Ctrl+Shift+H for Replace In Files.
            FindButtonCmd = CyButtonCommand.Obtain(framework, CyCommandIDs.EditFind, Resource1.FindCmdText, 0, findImageId);
            FindButtonCmd.KeyboardShortcuts.Add(
                new BarKeyboardShortcut(null, Keys.None, Keys.F | Keys.Control));

            ReplaceButtonCmd = CyButtonCommand.Obtain(framework, CyCommandIDs.EditReplace, Resource1.QuickReplaceCmdText, 0, replaceImageId);
            ReplaceButtonCmd.KeyboardShortcuts.Add(
                new BarKeyboardShortcut(null, Keys.None, Keys.H | Keys.Control));

            FindInFilesButtonCmd = CyButtonCommand.Obtain(framework, CyCommandIDs.EditFindInFiles, Resource1.FindInFilesCmdText, 0, findInFilesImageId);
            FindInFilesButtonCmd.KeyboardShortcuts.Add(
                new BarKeyboardShortcut(null, Keys.None, Keys.F | Keys.Shift | Keys.Control));

            ReplaceInFilesButtonCmd = CyButtonCommand.Obtain(framework, CyCommandIDs.EditReplaceInFiles, Resource1.ReplaceInFilesCmdText, 0, replaceInFilesImageId);
            ReplaceInFilesButtonCmd.KeyboardShortcuts.Add(
                new BarKeyboardShortcut(null, Keys.None, Keys.H | Keys.Shift | Keys.Control));

            // The & marks 1 and 2 as the menu access keys.
            FindResults1Cmd = CyButtonCommand.Obtain(framework, ViewFindResults1ID, "Find Results &1");
            FindResults2Cmd = CyButtonCommand.Obtain(framework, ViewFindResults2ID, "Find Results &2");
            FindResults1Cmd.CanCustomizeCreate = false;
            FindResults2Cmd.CanCustomizeCreate = false;

            CyAutoUpdatingSplitCommand myFindTypeCmd = CyAutoUpdatingSplitCommand.Obtain(m_framework, CyCommandIDs.FindTypeID, Resource1.Find, true);
            myFindTypeCmd.CanCustomizeCreate = false;
            // The split button's default links are the four modes, so its drop-down offers each
            // one.
            myFindTypeCmd.DefaultCommandLinks.AddRange(new[]
            {
                FindButtonCmd.CreateCommandLink(),
                ReplaceButtonCmd.CreateCommandLink(),
                FindInFilesButtonCmd.CreateCommandLink(),
                ReplaceInFilesButtonCmd.CreateCommandLink()
            });

            AutoUpdatingFindTypeLink = myFindTypeCmd.CreateCommandLink();

            // The action is created before the thread starts, so the worker never sees a null
            // m_action.
            m_action = new CyFindReplaceAction();
            m_thread = CyBasic.CreateThreadWithInvariantCulture(ProcessMessageQueue);
            // As a background thread, it does not keep the process alive when Dispose is never
            // called.
            m_thread.IsBackground = true;
            m_thread.Name = "Find/Replace Manager";
            m_thread.Start();
        }

        /// <summary>
        /// Worker loop that runs queued requests one at a time on the background thread. A request
        /// that throws is reported back as aborted and the loop goes on with the next one.
        /// </summary>
        private void ProcessMessageQueue()
        {
            try
            {
                CyFindReplaceRequest request;
                bool resetNeeded;
                List<Action<CyFindReplaceRequestResults>> remainingRequestCallbacks;
                
                while (true)
                {
                    request = null;

                    lock (m_lock)
                    {
                        // The condition is checked again after each Wait, because PulseAll wakes
                        // the worker both for new work and for exit. It leaves the wait only when
                        // a request is queued or m_exiting is set.
                        while (m_queue.Count == 0 && !m_exiting)
                        {
                            Monitor.Wait(m_lock);
                        }

                        // The reset flag is taken and cleared inside the lock even when exiting,
                        // so a later ResetActions sets it afresh rather than being lost.
                        resetNeeded = m_resetNeeded;
                        m_resetNeeded = false;

                        // Exit is checked before dequeuing. Requests still queued at exit are
                        // answered with a null result in the cleanup below.
                        if (m_exiting)
                        {
                            break;
                        }
                        if (m_queue.Count > 0)
                        {
                            request = m_queue.Dequeue();
                        }
                    }

                    // Applied outside the lock and before the request, so a request queued after a
                    // scope change starts from a fresh state.
                    if (resetNeeded)
                    {
                        m_action.Reset();
                    }

                    try
                    {
                        m_action.ProcessRequest(this, request);
                    }
                    catch (Exception)
                    {
                        // A request that fails ends as aborted, so the loop goes on with the next
                        // one and that one starts a fresh pass.
                        m_action.Abort();
                    }

                    // The results are a snapshot of the shared action's counters after the
                    // request, including its aborted flag. The callback runs on this worker
                    // thread, so any UI work it does must marshal itself.
                    if (request.RequestProcessedCallback != null)
                    {
                        request.RequestProcessedCallback(
                            new CyFindReplaceRequestResults(
                                m_action.NumFilesProcessed,
                                m_action.NumFilesReplacedIn,
                                m_action.NumMatchesFound,
                                m_action.NumMatchesReplaced,
                                m_action.ReachedStartingPoint,
                                m_action.IsAborted));
                    }
                }

                // clean out the queue
                remainingRequestCallbacks = new List<Action<CyFindReplaceRequestResults>>();

                // Callbacks are gathered under the lock but called after it is released, so they
                // do not run while m_lock is held. A null argument tells each caller its request
                // was never run.
                lock (m_lock)
                {
                    while (m_queue.Count > 0)
                    {
                        CyFindReplaceRequest req = m_queue.Dequeue();
                        if (req.RequestProcessedCallback != null)
                        {
                            remainingRequestCallbacks.Add(req.RequestProcessedCallback);
                        }
                    }
                }

                foreach (Action<CyFindReplaceRequestResults> callback in remainingRequestCallbacks)
                {
                    callback(null);
                }
            }
            catch (Exception)
            {
                // ignore exceptions since we are just listening for messages.            
            }
        }

        /// <summary>
        /// Queues the request and wakes the worker. After StopThread, the request is not queued,
        /// and its callback is called with null on the caller's thread, outside the lock.
        /// </summary>
        private void EnqueueAction(CyFindReplaceRequest request)
        {
            bool callback = false;
            lock (m_lock)
            {
                if (!m_exiting)
                {
                    m_queue.Enqueue(request);
                    Monitor.PulseAll(m_lock);
                }
                else
                {
                    callback = true;
                }
            }

            if (callback && request.RequestProcessedCallback != null)
            {
                request.RequestProcessedCallback(null);
            }
        }

        /// <summary>
        /// Sets a flag only. The reset happens on the worker before its next request and never
        /// interrupts one that is already running.
        /// </summary>
        private void ResetActions()
        {
            lock (m_lock)
            {
                m_resetNeeded = true;
            }
        }

        /// <summary>
        /// Does not wait for the thread. The worker finishes any request it is running before it
        /// sees the flag and answers what is left in the queue.
        /// </summary>
        private void StopThread()
        {
            lock (m_lock)
            {
                m_exiting = true;
                Monitor.PulseAll(m_lock);
            }
        }

        public void CreateToolbar()
        {
            // The toolbar holds only the find-type split link. Its default links are a copy of the
            // current ones.
            CyDockableToolBar m_toolBar = new CyDockableToolBar(m_framework, WellaTo.FindReplaceToolbarID, 1);
            m_toolBar.CommandLinks.AddRange(new[] { AutoUpdatingFindTypeLink });
            m_toolBar.DefaultCommandLinks.AddRange(m_toolBar.CommandLinks.CloneToArray());

            m_framework.RequestVisible(new[] { m_toolBar });
        }

        #region ICyFindReplaceMgr implementation

        /// <summary>
        /// Returns the live list itself, not a copy, so callers see later registrations.
        /// </summary>
        public IEnumerable<ICyFindReplaceScope> RegisteredScopes
        {
            get
            {
                return m_registeredScopes;
            }
        }

        /// <summary>
        /// Appends the scope and listens to its Changed event. If the find/replace window is
        /// active, its list is rebuilt for the current state, and the new scope is passed as the
        /// one to select.
        /// </summary>
        public void RegisterScope(ICyFindReplaceScope scope)
        {
            m_registeredScopes.AddLast(scope);
            scope.Changed += scope_Changed;

            if (m_findReplaceWindow != null && m_findReplaceWindow.Active)
            {
                List<ICyFindReplaceScope> scopes;
                ICyFindReplaceScope resolvedScope;
                GetScopeInfo(m_currentState, out scopes, out resolvedScope);

                m_findReplaceWindow.UpdateScopes(scopes, scope);
            }
        }

        /// <summary>
        /// Skips the reset when this manager caused the change by showing a match or replacing, so
        /// moving to a result does not restart the running search state. Either way, an active
        /// find/replace window gets its scope list and selection rebuilt.
        /// </summary>
        void scope_Changed(object sender, EventArgs e)
        {
            if (!m_mgrCausingFocusChange)
            {
                ResetActions();
            }

            if (m_findReplaceWindow != null && m_findReplaceWindow.Active)
            {
                List<ICyFindReplaceScope> scopes;
                ICyFindReplaceScope resolvedScope;
                GetScopeInfo(m_currentState, out scopes, out resolvedScope);

                m_findReplaceWindow.UpdateScopes(scopes, resolvedScope);
            }
        }

        /// <summary>
        /// The window 1 flag wins when both are set, and no flag also means window 1. For example,
        /// RESULT_WINDOW_1 | RESULT_WINDOW_2 gives 0, and RESULT_WINDOW_2 alone gives 1.
        /// </summary>
        public static int GetResultsWindowNumber(CyFindReplaceResultOptions options)
        {
            if ((options & CyFindReplaceResultOptions.RESULT_WINDOW_1) == CyFindReplaceResultOptions.RESULT_WINDOW_1)
            {
                return RESULT_WINDOW_1_ID;
            }
            else if ((options & CyFindReplaceResultOptions.RESULT_WINDOW_2) == CyFindReplaceResultOptions.RESULT_WINDOW_2)
            {
                return RESULT_WINDOW_2_ID;
            }
            else
            {
                return RESULT_WINDOW_1_ID;
            }
        }

        /// <summary>
        /// Returns the cached window for 0 or 1 and creates it on first use. Any number from
        /// MAX_RESULT_WINDOWS up returns null.
        /// </summary>
        public CyFindResultsToolWindow GetResultsWindow(int resultWindow)
        {
            CyFindResultsToolWindow toolWindow;
            if (resultWindow < MAX_RESULT_WINDOWS)
            {
                toolWindow = m_resultWindows[resultWindow];
                if (toolWindow == null)
                {
                    toolWindow = CreateResultsWindow(resultWindow);
                }
            }
            else
            {
                toolWindow = null;
            }

            return toolWindow;
        }

        /// <summary>
        /// Called off the UI thread, it re-invokes itself there and blocks in EndInvoke until the
        /// window exists. Saved layout info is checked before construction, and the default dock is
        /// applied only when none existed, so a restored layout is not overridden.
        /// </summary>
        private CyFindResultsToolWindow CreateResultsWindow(int resultWindow)
        {
            if (CyApp.GetCurrentApp().InvokeRequired)
            {
                var asyncResult = CyApp.GetCurrentApp().BeginInvoke(new Func<int, CyFindResultsToolWindow>(CreateResultsWindow), resultWindow);
                return CyApp.GetCurrentApp().EndInvoke(asyncResult) as CyFindResultsToolWindow;
            }

            CyUniqueID id = TOOL_WINDOW_IDS[resultWindow];
            bool preservationInfoExisted = m_framework.UnknownToolWindowStatePreservationInfoExistsFor(id);
            CyFindResultsToolWindow toolWindow =
                new CyFindResultsToolWindow(
                    m_framework,
                    id,
                    "Find Results " + (1 + resultWindow));
            // Cached before docking so later GetResultsWindow calls reuse this window.
            m_resultWindows[resultWindow] = toolWindow;

            if (!preservationInfoExisted)
            {
                toolWindow.InitializeDefaultGlobalDock();
            }
            return toolWindow;
        }
        #endregion

        #region MELVAVIO-Framework-Specific APIs to interact with the Find/Replace Manager, Tool Windows, Toolbar, and Menus

        /// <summary>
        /// Creates the tool window once. It gets a clone of the split link, so the toolbar keeps
        /// its own link instance.
        /// </summary>
        internal CyFindReplaceToolwindow GetConfigWindow()
        {
            if (m_findReplaceWindow == null)
            {
                BarCommandLink findTypeLink = AutoUpdatingFindTypeLink.Clone();
                m_findReplaceWindow = CyFindReplaceToolwindow.CreateToolwindow(m_framework, this, findTypeLink);
            }

            return m_findReplaceWindow;
        }

        /// <summary>
        /// Each call builds a new popup link with new links to the same four commands. It starts a
        /// new menu group.
        /// </summary>
        internal BarPopupButtonLink CreateFindReplaceMenu()
        {
            CyPopupButtonCommand findMenu = CyPopupButtonCommand.Obtain(m_framework, FindPopupMenuID, Resource1.FindReplaceCmdText);
            findMenu.CanCustomizeCreate = false;

            BarPopupButtonLink findMenuLink = new BarPopupButtonLink(findMenu);
            findMenuLink.BeginAGroup = true;
            findMenuLink.CommandLinks.AddRange(new[]
            {
                FindButtonCmd.CreateCommandLink(),
                ReplaceButtonCmd.CreateCommandLink(),
                FindInFilesButtonCmd.CreateCommandLink(),
                ReplaceInFilesButtonCmd.CreateCommandLink()
            });
            return findMenuLink;
        }

        /// <summary>
        /// Popup under "&amp;Find Results" with links to open results window 1 or 2.
        /// </summary>
        internal BarPopupButtonLink CreateFindResultsMenu()
        {
            CyPopupButtonCommand findResultsMenu = CyPopupButtonCommand.Obtain(
                m_framework,
                ViewFindResultsID,
                "&Find Results");
            findResultsMenu.CanCustomizeCreate = false;
            BarPopupButtonLink findResultsMenuLink = new BarPopupButtonLink(findResultsMenu);
            findResultsMenuLink.CommandLinks.AddRange(new[] { FindResults1Cmd.CreateCommandLink(), FindResults2Cmd.CreateCommandLink() });

            return findResultsMenuLink;
        }

        /// <summary>
        /// Aborts only while a request is running, and reads that state without taking m_lock.
        /// Requests still in the queue are not removed.
        /// </summary>
        public void CancelCurrentAction()
        {
            if (m_action.IsProcessing)
            {
                m_action.Abort();
            }
        }

        /// <summary>
        /// While a request is running, the user is asked first. NO keeps the running one and drops
        /// the new request. Any other answer aborts the running request and queues the new one,
        /// which the worker takes up once the aborted request returns.
        /// </summary>
        public void ProcessRequest(CyFindReplaceRequest request)
        {
            if (m_action.IsProcessing)
            {
                CyStsMsgDisp.CyDialogResult result = frs.FindAlreadyInProgress(CyApp.CurrentMsgMgr);

                if (result == CyStsMsgDisp.CyDialogResult.NO)
                {
                    return;
                }
                m_action.Abort();
            }

            EnqueueAction(request);
        }

        /// <summary>
        /// Each history list puts its newest entry first. Empty search, replace or pattern text
        /// leaves that history unchanged, while the options, scope key and use type are always
        /// overwritten.
        /// </summary>
        internal void SaveUserSettings(CyFindReplaceToolwindowState state)
        {
            string updatedExtensionList = CyFindReplaceRequest.JoinExtensionsToSearch(state.FilePatternsToSearch);
            FindReplaceSettings.ExtensionsHistory = GetUpdatedSettingsList(updatedExtensionList, FindReplaceSettings.ExtensionsHistory);
            FindReplaceSettings.ReplaceHistory = GetUpdatedSettingsList(state.ReplacementText, FindReplaceSettings.ReplaceHistory);
            FindReplaceSettings.ResultOptions = state.ResultOptions;
            FindReplaceSettings.SearchOptions = state.SearchOptions;
            FindReplaceSettings.FindHistory = GetUpdatedSettingsList(state.SearchText, FindReplaceSettings.FindHistory);
            FindReplaceSettings.Scope = state.ScopeToSearchKey;
            FindReplaceSettings.UseType = state.UseType;
        }

        /// <summary>
        /// Builds a copy, removes the text if present, inserts it at the front, and drops the last
        /// entry once there are more than 20. Example: old [b, a] with text a gives [a, b]; 20
        /// entries plus a new text gives 21, so the oldest goes. Empty text returns oldList itself,
        /// which may be null.
        /// </summary>
        private static CyVector<string> GetUpdatedSettingsList(string text, CyVector<string> oldList)
        {
            CyVector<string> updatedList;
            if (!string.IsNullOrEmpty(text))
            {
                updatedList = oldList == null ? new CyVector<string>() : new CyVector<string>(oldList);
                updatedList.Remove(text);
                updatedList.Insert(0, text);

                if (updatedList.Count > 20)
                {
                    updatedList.RemoveAt(updatedList.Count - 1);
                }
            }
            else 
            {
                updatedList = oldList;
            }

            return updatedList;
        }

        #endregion        

        #region Actual interface implementation
        #region Public API's to be used by IFindReplaceDocs
        /// <summary>
        /// Maps the result flags to window 0 or 1 through GetResultsWindowNumber, creating the
        /// window if needed.
        /// </summary>
        ICyFindResultsToolWindow ICyFindReplaceMgr.GetResultsWindow(CyFindReplaceResultOptions options)
        {
            int resultWindow = GetResultsWindowNumber(options);
            CyFindResultsToolWindow toolWindow = GetResultsWindow(resultWindow);
            return toolWindow;
        }

        /// <summary>
        /// Called off the UI thread, it is queued with BeginInvoke and not awaited. The box is
        /// shown only while ShowInfoMessages is set, and the state of its option check box is
        /// written back, so the user can turn these messages off.
        /// </summary>
        void ICyFindReplaceMgr.DisplayInformationMessagePopup(string message)
        {
            if (CyApp.GetCurrentApp().InvokeRequired)
            {
                var asyncResult = CyApp.GetCurrentApp().BeginInvoke(new Action<string>(((ICyFindReplaceMgr)this).DisplayInformationMessagePopup), message);
                return;
            }

            if (FindReplaceSettings.ShowInfoMessages)
            {
                using (CyInfoBox info = new CyInfoBox(message, CyStsMsgType.INFO, CyStsMsgResult.OK, FindReplaceSettings.ShowInfoMessages, null, null, null, null, null))
                {
                    frs.FindReplaceInfoMessage(CyApp.CurrentMsgMgr, info);
                    FindReplaceSettings.ShowInfoMessages = info.OptionMessageChecked;
                }
            }
        }

        /// <summary>
        /// Marshals to the UI thread without waiting. A document that is not yet an ICyDocument is
        /// opened by name and looked up again. Documents that cannot show margin indicators, and
        /// GetDocLoc failures, are written to the Output window.
        /// </summary>
        void ICyFindReplaceMgr.AddBookmarks(IList<CyFindReplaceLocation> locations)
        {
            var app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                var asyncResult = app.BeginInvoke(new Action<IList<CyFindReplaceLocation>>(((ICyFindReplaceMgr)this).AddBookmarks), locations);
                return;
            }

            foreach (var location in locations)
            {
                var doc = location.Document as ICyDocument;
                if (doc == null)
                {
                    CyErr querryErr;
                    m_framework.DocumentManager.OpenFile(location.Document.Name, out querryErr);
                    m_framework.DocumentManager.TryGetDocument(location.Document.Name, out doc);
                }
                var marginIndicatorDoc = doc as ICyMarginIndicatorDocument;

                if (marginIndicatorDoc != null)
                {
                    var docLocResult = location.Document.GetDocLoc(location.Block, location.MatchRange.FirstOffset, location.MatchRange.Length);
                    if (docLocResult.IsOk)
                    {
                        var docLocs = docLocResult.Value;
                        // Only the first file-line doc location of a block is used: it either
                        // already has a bookmark or gets one, and either way the loop ends.
                        foreach (var docLoc in docLocs)
                        {
                            if (CyDocLoc.IsFileLineDocLoc(docLoc))
                            {
                                CyFileLocation0 fileLoc = CyDocLoc.ParseFileEditorDocLoc(docLoc);
                                // Margin indicators use 1-based lines, so the 0-based file
                                // location is converted before comparing or adding.
                                CyFileLocation1 fileLoc1 = fileLoc.ConvertToBase1();
                                if (ContainsBookmark(marginIndicatorDoc, fileLoc1.Line))
                                {
                                    break;  // if 1 doc loc already has a bookmark, skip all doc locs for this block.
                                }
                                m_framework.DocumentManager.AddIndicator(marginIndicatorDoc, new CyBookmark(((int)fileLoc1.Line)));
                                break;
                            }
                        }
                    }
                    else
                    {
                        LogErrorInOutputWindow(docLocResult.Error);
                    }
                }
                else
                {
                    LogErrorInOutputWindow(new CyErr("Unable to open document: " + location.Document.Name));
                }
            }
        }

        /// <summary>
        /// Scans the document's bookmark indicators for one on the given 1-based line. A null
        /// indicator list counts as no bookmark.
        /// </summary>
        private bool ContainsBookmark(ICyMarginIndicatorDocument marginIndicatorDoc, uint line)
        {
            var indicators = m_framework.DocumentManager.GetIndicators<CyBookmark>(marginIndicatorDoc);
            if (indicators != null)
            {
                foreach (ICyMarginIndicator indicator in indicators)
                {
                    if (indicator.LineNumber == line)   
                    {
                        return true;
                    }
                }
            }
            return false;
            
        }

        /// <summary>
        /// The doc locations are computed on the calling thread. Only the display step in
        /// DisplayResults marshals to the UI thread.
        /// </summary>
        void ICyFindReplaceMgr.ShowQuickFindResults(CyFindReplaceLocation location)
        {
            var docLocResult = location.Document.GetDocLoc(location.Block, location.MatchRange.FirstOffset, location.MatchRange.Length);
            if (docLocResult.IsOk)
            {
                DisplayResults(location, docLocResult.Value);
            }
            else
            {
                LogErrorInOutputWindow(docLocResult.Error);
            }
        }

        /// <summary>
        /// Queued to the UI thread without waiting. The flag brackets the document's display so the
        /// scope changes it triggers skip the reset. If the find/replace window is visible, it is
        /// moved away from the rectangle the document returns.
        /// </summary>
        private void DisplayResults(CyFindReplaceLocation location, IList<CyDocLoc> result)
        {
            var app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                var asyncResult = app.BeginInvoke(new Action<CyFindReplaceLocation, IList<CyDocLoc>>(DisplayResults), location, result);
                return;
            }
            m_mgrCausingFocusChange = true;
            Rectangle displayLoc = location.Document.DisplayResults(result);
            if (m_findReplaceWindow != null && m_findReplaceWindow.Visible)
            {
                m_findReplaceWindow.TryAvoid(displayLoc);
            }
            m_mgrCausingFocusChange = false;
        }

        /// <summary>
        /// An empty list is rejected before any marshaling. Called off the UI thread, it blocks in
        /// EndInvoke so the caller still gets the CyErr of the replacement.
        /// </summary>
        CyErr ICyFindReplaceMgr.ReplaceResult(ICyFindReplaceDoc doc, IList<CyFindReplaceLocation> locations, string replacementText, bool openModifiedFiles)
        {
            if (locations.Count == 0)
            {
                return new CyErr("No locations provided.");
            }

            var app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                var asyncResult = app.BeginInvoke(new Func<ICyFindReplaceDoc, IList<CyFindReplaceLocation>, string, bool, CyErr>(((ICyFindReplaceMgr)this).ReplaceResult), doc, locations, replacementText, openModifiedFiles);
                return app.EndInvoke(asyncResult) as CyErr;
            }
            m_mgrCausingFocusChange = true;
            var result = PerformReplaceResult(m_framework, this, doc, locations, replacementText, openModifiedFiles);
            m_mgrCausingFocusChange = false;
            return result;
        }

        /// <summary>
        /// Groups the locations by block with each group sorted, then replaces in one call. If that
        /// succeeds and the document is open or openModifiedFiles is set, the earliest match in the
        /// block of locations[0] is shown. A failed replace is logged and returned.
        /// </summary>
        internal static CyErr PerformReplaceResult(WellaTo framework, ICyFindReplaceMgr mgr, ICyFindReplaceDoc doc, IList<CyFindReplaceLocation> locations, string replacementText, bool openModifiedFiles)
        {
            var collatedLocations = GetCollatedLocations(locations);
            var result = doc.Replace(collatedLocations, replacementText);
            if (result.IsOk)
            {
                bool docAlreadyOpen = framework.DocumentManager.IsOpen(doc.Name);
                if (docAlreadyOpen || openModifiedFiles)
                {
                    var firstLocationInBlock = collatedLocations[locations[0].Block.ID][0];
                    mgr.ShowQuickFindResults(firstLocationInBlock);
                }
            }
            else
            {
                LogErrorInOutputWindow(result);
            }
            return result;
        }

        /// <summary>
        /// Groups locations by Block.ID and sorts each group by MatchRange. Example: matches in
        /// blocks A, B, A give A with both of its matches in range order, and B with its one match.
        /// The cast to List in the second loop holds because every value is created as a List.
        /// </summary>
        private static Dictionary<object, IList<CyFindReplaceLocation>> GetCollatedLocations(IList<CyFindReplaceLocation> locations)
        {
            Dictionary<object, IList<CyFindReplaceLocation>> collatedLocations = new Dictionary<object, IList<CyFindReplaceLocation>>();
            foreach (CyFindReplaceLocation location in locations)
            {
                IList<CyFindReplaceLocation> blockLocations;
                if (!collatedLocations.TryGetValue(location.Block.ID, out blockLocations))
                {
                    blockLocations = new List<CyFindReplaceLocation>();
                    collatedLocations[location.Block.ID] = blockLocations;
                }
                blockLocations.Add(location);
            }

            foreach (List<CyFindReplaceLocation> blockLocations in collatedLocations.Values)
            {
                blockLocations.Sort((loc1, loc2) => loc1.MatchRange.CompareTo(loc2.MatchRange));
            }

            return collatedLocations;
        }

        /// <summary>
        /// Marshals itself to the UI thread without waiting, writes the message, then selects and
        /// activates the Output display of the Output window.
        /// </summary>
        internal static void LogErrorInOutputWindow(CyErr err)
        {
            var app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                var asyncResult = app.BeginInvoke(new Action<CyErr>(LogErrorInOutputWindow), err);
                return;
            }

            var msgMgr = app.MessageManager;
            msgMgr.WriteLine(err.Message);

            var outputWindow = CyOutputPlugin.GetAppPlugin().OutputWindow;
            outputWindow.SetSelectedDisplay(CyAutoFwkOutputDisplay.CyOutput);
            outputWindow.UserActivate();
        }
        #endregion

        #region View Menu
        /// <summary>
        /// Called by the framework for each registered command that has a delegate. It simply
        /// invokes that delegate.
        /// </summary>
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }
        /// <summary>
        /// Accepts exactly the IDs registered in the constructor, so every command this manager
        /// owns stays enabled.
        /// </summary>
        public bool IsValid(CyCommandID commandId)
        {
            if (commandId == FindNextID)
            {
                return true;
            }

            return (commandId == FindPopupMenuID ||
                commandId == CyCommandIDs.EditFind ||
                commandId == CyCommandIDs.FindTypeID ||
                commandId == CyCommandIDs.EditReplace ||
                commandId == CyCommandIDs.EditFindInFiles ||
                commandId == CyCommandIDs.EditReplaceInFiles ||
                commandId == ViewFindResultsID ||
                commandId == ViewFindResults1ID ||
                commandId == ViewFindResults2ID);
        }

        /// <summary>
        /// Builds a FIND_NEXT request in FIND state from the stored settings and the current
        /// selection, without opening the find/replace window.
        /// </summary>
        private CyFindReplaceRequest GenerateCurrentFindNextRequest()
        {
            string resolvedFindText;
            CyVector<string> findHistory;
            GetFindInfo(out findHistory, out resolvedFindText);

            string resolvedReplaceText;
            GetReplaceInfo(out findHistory, out resolvedReplaceText);

            string extension;
            GetExtensionInfo(out findHistory, out extension);

            ICyFindReplaceScope resolvedScope;
            List<ICyFindReplaceScope> scopes;
            GetScopeInfo(CyFindReplaceState.FIND, out scopes, out resolvedScope);

            var request = CyFindReplaceRequest.CreateRequest(
                CyFindReplaceState.FIND,
                GetSearchOptions(),
                GetUseType(),
                CyFindReplaceOperation.FIND_NEXT,
                resolvedFindText,
                resolvedReplaceText,
                extension,
                resolvedScope,
                GetResultsOptions());
            return request;
        }

        /// <summary>
        /// Goes through ProcessRequest, so an F3 press while a search is running also asks the user
        /// before aborting it.
        /// </summary>
        private void FindNextClicked(object sender, CyCommandClickedEventArgs e)
        {
            var request = GenerateCurrentFindNextRequest();
            if (request != null)
            {
                ProcessRequest(request);
            }
        }

        private void FindClicked(object sender, CyCommandClickedEventArgs e)
        {
            DisplayFRToolwindow(CyFindReplaceState.FIND);
        }

        private void ReplaceClicked(object sender, CyCommandClickedEventArgs e)
        {
            DisplayFRToolwindow(CyFindReplaceState.REPLACE);
        }

        private void FindInFilesClicked(object sender, CyCommandClickedEventArgs e)
        {
            DisplayFRToolwindow(CyFindReplaceState.FIND_IN_FILES);
        }

        private void ReplaceInFilesClicked(object sender, CyCommandClickedEventArgs e)
        {
            DisplayFRToolwindow(CyFindReplaceState.REPLACE_IN_FILES);
        }

        /// <summary>
        /// Creates the results window on first use, then activates it.
        /// </summary>
        private void FindResultWindow1(object sender, CyCommandClickedEventArgs e)
        {
            CyFindResultsToolWindow toolWindow = GetResultsWindow(RESULT_WINDOW_1_ID);
            toolWindow.UserActivate();
        }
        private void FindResultWindow2(object sender, CyCommandClickedEventArgs e)
        {
            CyFindResultsToolWindow toolWindow = GetResultsWindow(RESULT_WINDOW_2_ID);
            toolWindow.UserActivate();
        }

        /// <summary>
        /// The state is stored before anything else, so scope refreshes triggered while the window
        /// shows use this state. Every field is filled from history or settings, and the find text
        /// comes from the selection when GetFindInfo can take it from there.
        /// </summary>
        private void DisplayFRToolwindow(CyFindReplaceState state)
        {
            m_currentState = state;
            CyFindReplaceToolwindow window = GetConfigWindow();

            string resolvedFindText;
            CyVector<string> findHistory;
            GetFindInfo(out findHistory, out resolvedFindText);
            
            string resolvedReplaceText;
            CyVector<string> replaceHistory;
            GetReplaceInfo(out replaceHistory, out resolvedReplaceText);

            ICyFindReplaceScope resolvedScope;
            List<ICyFindReplaceScope> scopes;
            GetScopeInfo(state, out scopes, out resolvedScope);

            var searchOptions = GetSearchOptions();
            var useType = GetUseType();

            string extension;
            CyVector<string> extensionsHistory;
            GetExtensionInfo(out extensionsHistory, out extension);

            var resultOptions = GetResultsOptions();

            window.Show(state, resolvedFindText, findHistory, resolvedReplaceText, replaceHistory, resolvedScope, scopes, searchOptions, useType, extension, extensionsHistory, resultOptions);
        }

        private CyFindReplaceSearchOptions GetSearchOptions()
        {
            return FindReplaceSettings.SearchOptions;
        }

        private CyFindReplaceUseType GetUseType()
        {
            return FindReplaceSettings.UseType;
        }

        /// <summary>
        /// The pattern is the newest history entry, or "*.*" when the history is null or empty.
        /// </summary>
        private void GetExtensionInfo(out CyVector<string> extensionsHistory, out string extension)
        {
            extensionsHistory = FindReplaceSettings.ExtensionsHistory;
            extension = (extensionsHistory != null && extensionsHistory.Count > 0) ? extensionsHistory[0] : EXTENSIONS_DEFAULT;
        }

        private CyFindReplaceResultOptions GetResultsOptions()
        {
            return FindReplaceSettings.ResultOptions;
        }

        /// <summary>
        /// Collects the scopes valid for the state, in registration order. The one whose Key equals
        /// the saved scope key is chosen (the last such if several match), otherwise the first
        /// valid one. resolvedScope stays null when no scope is valid.
        /// </summary>
        internal void GetScopeInfo(CyFindReplaceState state, out List<ICyFindReplaceScope> validScopes, out ICyFindReplaceScope resolvedScope)
        {
            resolvedScope = null;
            string scopeKey = FindReplaceSettings.Scope;
            validScopes = new List<ICyFindReplaceScope>();
            foreach (var scopeProvider in RegisteredScopes)
            {
                if (scopeProvider.IsValid(state))
                {
                    validScopes.Add(scopeProvider);
                    if (scopeKey == scopeProvider.Key)
                    {
                        resolvedScope = scopeProvider;
                    }
                }
            }

            if (resolvedScope == null && validScopes.Count > 0)
            {
                resolvedScope = validScopes[0];
            }
        }

        /// <summary>
        /// The replace text is the newest history entry, or empty when there is none.
        /// </summary>
        private void GetReplaceInfo(out CyVector<string> history, out string resolvedReplaceText)
        {
            history = FindReplaceSettings.ReplaceHistory;
            if (history != null && history.Count > 0)
            {
                resolvedReplaceText = history[0];
            }
            else
            {
                resolvedReplaceText = string.Empty;
            }
        }

        /// <summary>
        /// The selection fills the find text only when PopulateFindWhat is set and exactly one
        /// block is returned. A second block clears the text and ends the loop. Example: a
        /// selection spanning two blocks, or an empty one, falls back to FindHistory[0], and to
        /// empty when the history is empty.
        /// </summary>
        private void GetFindInfo(out CyVector<string> history, out string resolvedFindText)
        {
            resolvedFindText = string.Empty;
            var doc = m_framework.DocumentManager.GetSelectedDocument() as ICyFindReplaceDoc;
            if (doc != null && doc.HasAreaSelected && FindReplaceSettings.PopulateFindWhat)
            {
                var blocks = doc.GetBlocksToSearch(false, false, true);
                foreach (var block in blocks)
                {
                    if (resolvedFindText.Length == 0)
                    {
                        resolvedFindText = block.Text.Substring(block.SearchRange.FirstOffset, block.SearchRange.Length);
                    }
                    else
                    {
                        resolvedFindText = string.Empty;
                        break;
                    }
                }
            }

            history = FindReplaceSettings.FindHistory;

            if (string.IsNullOrEmpty(resolvedFindText) && history != null && history.Count > 0)
            {
                resolvedFindText = history[0];
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Only a call with wasUser set does any work. Each scope is unhooked before it is
        /// disposed, so its dispose cannot call scope_Changed. The worker is told to stop, and the
        /// action is disposed without waiting for the thread to end.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                foreach (var scope in m_registeredScopes)
                {
                    scope.Changed -= scope_Changed;
                    scope.Dispose();
                }

                StopThread();
                m_action.Dispose();
                m_action = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calls Dispose(false), which releases nothing.
        /// </summary>
        ~CyFindReplaceMgr()
        {
            Dispose(false);
        }
        #endregion
        #endregion
    }
}
