/*
 * Keeps the editor's margin markers in step with the debugger backend: the current-line and
 * selected-frame markers, one marker for each outer call-stack frame, and one breakpoint marker
 * for each backend breakpoint, tracked in m_breakpointMap. Backend events arrive on any thread and
 * are re-posted through ThreadManager.AsyncInvoke before they touch indicators. Editor events flow
 * the other way: margin clicks toggle breakpoints or open the breakpoint menu, and dragging or
 * deleting a breakpoint marker moves or toggles the backend breakpoint. Whenever this class moves
 * or removes a marker itself, it detaches its own matching document-manager handler for that call,
 * so the change does not echo back to the backend. Dispose detaches every subscription the
 * constructor and document selection made.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.Dock;

using NorleNo.Framework;
using NorleNo.Common.Base;

using NorleNo.Common.Debugger;
using ActiproSoftware.UIStudio.Bar;
using System.Windows.Forms;

namespace NorleNo.Common.Debugger
{
    public class CyIndicatorManager : IDisposable
    {
        /// <summary>
        /// Gives AsyncInvoke a delegate type matching GoToBreakpoint's single breakpoint argument,
        /// so the call can be re-posted with that argument.
        /// </summary>
        private delegate void GoToBreakpointDelegate(CyBreakpoint bpt);

        private CyBackendWrapper m_backendWrapper;
        private WellaTo m_framework;
        private CyBreakpointMenu m_breakpointMenu;

        /// <summary>
        /// The one document whose MarginClicked event is currently subscribed; it is swapped only
        /// when a different margin-capable document is selected.
        /// </summary>
        private ICyMarginIndicatorDocument m_document;

        /// <summary>
        /// Markers for every stack frame except index 0; they are discarded and rebuilt from
        /// scratch on each debug state change.
        /// </summary>
        private CyVector<CyStackElementIndicator> m_stackIndicators;
        /// <summary>
        /// Links each backend breakpoint to the margin marker drawn for it; CreateIndicator adds
        /// entries, RemoveIndicator deletes them, and GoToBreakpoint and the MODIFIED branch look
        /// them up.
        /// </summary>
        private CyDictionary<CyBreakpoint, CyBreakpointIndicator> m_breakpointMap;

        /// <summary>
        /// Last window of any kind that received focus; SetupCurrentStackIndicator gives focus back
        /// to it after jumping to a stack location.
        /// </summary>
        internal TabbedMdiWindow ActiveWindow { get; private set; }
        /// <summary>
        /// Last focused window that counts as a document: either a document-type dock object or a
        /// tool window currently shown in the document area.
        /// </summary>
        internal TabbedMdiWindow ActiveDocument { get; private set; }

        internal CyBreakpointMenu BrkPtMenu { get { return m_breakpointMenu; } }

        private CyDocumentManager DocumentManager { get { return m_framework.DocumentManager; } }

        /// <summary>
        /// Subscribes to framework, document-manager and backend events; each of these must be
        /// detached in Dispose, or the sources keep this object alive and keep calling it.
        /// </summary>
        public CyIndicatorManager(WellaTo framework, CyBackendWrapper backendWrapper, CyBreakpointMenu menu)
        {
            m_framework = framework;
            m_backendWrapper = backendWrapper;

            m_stackIndicators = new CyVector<CyStackElementIndicator>();
            m_breakpointMap = new CyDictionary<CyBreakpoint, CyBreakpointIndicator>();

            m_breakpointMenu = menu;

            m_framework.WindowFocusChange +=
                new EventHandler<CyWindowFocusChangeEventArgs>(HandleWindowFocusChange);

            m_backendWrapper.OnDebugStateChanged +=
                new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged);
            m_backendWrapper.OnStackChanged +=
                new EventHandler<EventArgs>(HandleStackChanged);

            m_framework.SelectedDocumentChanged +=
                new EventHandler<CyDocumentChangedEventArgs>(HandleSelectedDocumentChanged);
            m_framework.DocumentManager.IndicatorMoved += new EventHandler<CyMarginIndicatorMovedEventArgs>(DocumentIndicatorMoved);
            m_framework.DocumentManager.IndicatorRemoved += new EventHandler<CyMarginIndicatorEventArgs>(DocumentIndicatorRemoved);

            m_backendWrapper.OnBreakpointChanged += new EventHandler<CyBreakpointEventArgs>(HandleBreakpointChanged);
        }

        /// <summary>
        /// Selecting a document that lacks margin support keeps the previous document's click
        /// subscription; reselecting the same document does nothing, so MarginClicked is never
        /// subscribed twice.
        /// </summary>
        private void HandleSelectedDocumentChanged(object sender, CyDocumentChangedEventArgs args)
        {
            if (args.Document is ICyMarginIndicatorDocument)
            {
                ICyMarginIndicatorDocument curdoc = (ICyMarginIndicatorDocument)args.Document;

                if (curdoc != m_document)
                {
                    if (m_document != null)
                    {
                        m_document.MarginClicked -= new EventHandler<CyMarginClickedEventArgs>(DocumentMarginClicked);
                    }
                    m_document = curdoc;
                    m_document.MarginClicked += new EventHandler<CyMarginClickedEventArgs>(DocumentMarginClicked);
                }
            }
        }

        private void HandleWindowFocusChange(object sender, CyWindowFocusChangeEventArgs e)
        {
            ActiveWindow = e.WindowThatGotFocus;

            // A tool window only becomes ActiveDocument while its state is Document; other tool
            // windows update ActiveWindow alone.
            if (e.WindowThatGotFocus.DockObjectType == DockObjectType.Document ||
                (e.WindowThatGotFocus is ToolWindow &&
                ((ToolWindow)e.WindowThatGotFocus).State == ToolWindowState.Document))
            {
                ActiveDocument = e.WindowThatGotFocus;
            }
        }

        private void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs e)
        {
            // Off the thread manager's thread, the same handler is re-posted with the same sender
            // and arguments, and the else branch runs there.
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                // invokes the method asynchronously if we are not invoking it
                m_backendWrapper.ThreadManager.AsyncInvoke(
                        new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged), new object[] { sender, e }
                    );
            }
            else
            {
                // Leaving debug mode clears both current-line markers by passing an empty file and
                // line -1; SetupStackElementIndicators still runs to remove the old frame markers.
                if (e.State == ZalroVioState.IN_DEBUG)
                {
                    SetupStackElementIndicators();
                    SetupCurrentStackIndicator();
                }
                else
                {
                    CyCurrentLineIndicator.SetCurrentLine(m_framework.DocumentManager, string.Empty, -1);
                    CyCurrentStackIndicator.SetCurrentLine(m_framework.DocumentManager, string.Empty, -1);
                    SetupStackElementIndicators();
                }
            }
        }

        private void HandleStackChanged(object sender, EventArgs e)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                // invokes the method asynchronously if we are not invoking it
                m_backendWrapper.ThreadManager.AsyncInvoke(
                        new EventHandler(HandleStackChanged), new object[] { sender, e }
                    );
            }
            else
            {
                SetupCurrentStackIndicator();
            }
        }

        /// <summary>
        /// Rebuilds the frame markers. Index 0 is skipped because SetupCurrentStackIndicator marks
        /// it with the current-line marker. For example, a stack of four frames yields markers for
        /// indexes 1 to 3, minus any frame whose FullName is empty.
        /// </summary>
        private void SetupStackElementIndicators()
        {
            CyCallStack[] stack = m_backendWrapper.Stack;

            // first, remove any indicators lying around
            foreach (CyStackElementIndicator indicator in m_stackIndicators)
            {
                // Old markers are removed before the null check, so a null stack after debugging
                // stops still clears the margin.
                indicator.RemoveIndicator();
            }
            m_stackIndicators.Clear();

            if (stack == null)
            {
                return;
            }

            if (stack.Length > 1)
            {
                for (int i = 1; i < stack.Length; ++i)
                {
                    if (stack[i].FullName != String.Empty)
                    {
                        CyStackElementIndicator indicator = new CyStackElementIndicator(m_framework.DocumentManager, stack[i].FullName, (int)stack[i].LineNumber);
                        m_stackIndicators.Add(indicator);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the frame chosen by StackLevel, which is used directly as an index into the stack
        /// array and so must lie within it. Level 0 sets the current-line marker and clears the
        /// frame marker. Any other level sets only the frame marker and leaves the current-line
        /// marker where it was.
        /// </summary>
        private void SetupCurrentStackIndicator()
        {
            CyCallStack[] stack = m_backendWrapper.Stack;

            if (stack == null)
            {
                return;
            }

            // A frame with an empty FullName has no source file, so for it nothing is marked and
            // focus is left unchanged.
            int level = m_backendWrapper.StackLevel;
            string filename = stack[level].FullName;
            int line = (int)stack[level].LineNumber;

            if (filename != String.Empty)
            {
                // Both windows are read before navigating, so the focus restored afterwards is the
                // one from before the jump, even if GoToIndicator changes focus.
                TabbedMdiWindow window = ActiveWindow;
                TabbedMdiWindow activeDocument = ActiveDocument;

                if(level == 0)
                {
                    CyCurrentLineIndicator.SetCurrentLine(m_framework.DocumentManager, filename, line);
                    CyCurrentStackIndicator.SetCurrentLine(m_framework.DocumentManager, String.Empty, -1);
                    //If the disassembly view has focus do not focus back to the code
                    if (!(activeDocument is ZalroVioToolWindow<CyDisassemblyView>))
                    {
                        CyCurrentLineIndicator.GoToIndicator(m_framework.DocumentManager);
                    }
                }
                else
                {
                    // Show the file containing the current stack frame
                    CyCurrentStackIndicator.SetCurrentLine(m_framework.DocumentManager, filename, line);
                    CyCurrentStackIndicator.GoToIndicator(m_framework.DocumentManager);
                }

                // Give focus back to the previously active window
                window.Focus();

                // When the previously focused window was not the active document window, it is
                // also activated so that it comes back to the front.
                if (window != activeDocument)
                {
                    window.Activate(true);
                }
            }
        }

        /// <summary>
        /// Callable from any thread, because it re-posts itself through the thread manager; a
        /// breakpoint with no marker in m_breakpointMap is ignored.
        /// </summary>
        public void GoToBreakpoint(CyBreakpoint bpt)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                // invokes the method asynchronously if we are not invoking it
                m_backendWrapper.ThreadManager.AsyncInvoke(
                        new GoToBreakpointDelegate(GoToBreakpoint), new object[] { bpt }
                    );
            }
            else
            {
                if (m_breakpointMap.ContainsKey(bpt))
                {
                    m_framework.DocumentManager.GotoIndicator(m_breakpointMap[bpt]);
                }
            }
        }

        /// <summary>
        /// Runs when a breakpoint marker is deleted in the editor, and turns the matching backend
        /// breakpoint off by toggling its file and line. Nothing is done without a file name or
        /// while no program is loaded.
        /// </summary>
        private void DocumentIndicatorRemoved(object sender, CyMarginIndicatorEventArgs args)
        {
            string filename = args.Indicator.CanonicalDocName;
            int line = args.Indicator.LineNumber;
            bool found;

            if (args.Indicator is CyBreakpointIndicator)
            {
                if (filename != String.Empty && filename != null && m_backendWrapper.RunStatus != CyAutomation.CyAutoDbgRunState.NOTLOADED)
                {
                    CyLinkedList<CyBreakpoint> bpts = m_backendWrapper.FindBreakpoints(filename, line, false, out found);
                    if (bpts.Count > 0)
                    {
                        // if breakpoint is not enabled, the breakpoint list will be empty, and we will
                        // add a breakpoint at that location which is bad
                        CyBreakpoint bpt = bpts.First.Value;

                        if (bpt is CyFileLineBreakpoint)
                        {
                            // Toggling an existing location removes the breakpoint there; its
                            // Temporary flag is passed along unchanged. Breakpoints other than
                            // file-line ones are left alone.
                            m_backendWrapper.ToggleBreakpoint(filename, line, bpt.Temporary);
                        }
                    }
                }
            }
        }

        private void DocumentIndicatorMoved(object sender, CyMarginIndicatorMovedEventArgs args)
        {
            string filename = args.Indicator.CanonicalDocName;
            bool found;

            if (args.Indicator is CyBreakpointIndicator)
            {
                if (filename != String.Empty && filename != null && m_backendWrapper.RunStatus != CyAutomation.CyAutoDbgRunState.NOTLOADED)
                {
                    CyLinkedList<CyBreakpoint> bpts =
                        m_backendWrapper.FindBreakpoints(filename, args.PreviousLine, true, out found);

                    if (bpts.Count > 0 && bpts.First.Value is CyFileLineBreakpoint)
                    {
                        CyFileLineBreakpoint cflbpt = (CyFileLineBreakpoint)bpts.First.Value;
                        // While paused, the breakpoint is replaced by a clone at the new line; in
                        // any other run state its Line field is edited in place.
                        if (m_backendWrapper.RunStatus == CyAutomation.CyAutoDbgRunState.PAUSED)
                        {
                            // The only way we can move a breakpoint in this situation is if the user
                            // had dragged it and the code execution is pending because it already hit the breakpoint.
                            // This way we are going to remove and add a new breakpoint
                            m_backendWrapper.RemoveBreakpoint(cflbpt);

                            // We need to switch our reference to the new cflbpt as it is the one tied to the indicator now.
                            cflbpt = (CyFileLineBreakpoint)cflbpt.Clone();

                            cflbpt.Line = args.CurrentLine;
                            m_backendWrapper.AddBreakpoint(cflbpt);
                        }
                        else
                        {
                            //Update the line number of the indicator's breakpoint
                            cflbpt.Line = args.CurrentLine;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A left click on a file the backend accepts toggles a breakpoint at the clicked line. A
        /// right click opens the breakpoint menu for the first breakpoint on that line, and does
        /// nothing if there is none.
        /// </summary>
        private void DocumentMarginClicked(object sender, CyMarginClickedEventArgs args)
        {
            string filename = args.Document.CanonicalName;
            if (filename != String.Empty && filename != null && m_backendWrapper.RunStatus != CyAutomation.CyAutoDbgRunState.NOTLOADED)
            {
                if (args.Button == MouseButtons.Left && m_backendWrapper.ValidExtension(filename))
                {
                    // Detached during the toggle so that any marker removal raised by it does not
                    // reach DocumentIndicatorRemoved, which would toggle the same location a
                    // second time.
                    m_framework.DocumentManager.IndicatorRemoved -= new EventHandler<CyMarginIndicatorEventArgs>(DocumentIndicatorRemoved);
                    m_backendWrapper.ToggleBreakpoint(filename, args.LineClicked, false);
                    m_framework.DocumentManager.IndicatorRemoved += new EventHandler<CyMarginIndicatorEventArgs>(DocumentIndicatorRemoved);
                }
                else if (args.Button == MouseButtons.Right)
                {
                    bool dummy;
                    CyLinkedList<CyBreakpoint> bpts = m_backendWrapper.FindBreakpoints(filename, args.LineClicked, true, out dummy);
                    if (bpts.Count > 0)
                    {
                        // Only the first breakpoint found is handed to the menu, even when several
                        // share the line.
                        m_breakpointMenu.Selected = new CyBreakpoint[1] { bpts.First.Value };
                        m_breakpointMenu.Show(Cursor.Position);
                    }
                }
            }
        }

        // This function is only intended to handle a reaction from the GDB interface
        // It is meant to remove / create / move breakpoint indicators in reaction to
        // GDB information
        private void HandleBreakpointChanged(object sender, CyBreakpointEventArgs e)
        {
            // Always make sure we are on the UI Thread
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                // invokes the method asynchronously if we are not invoking it
                m_backendWrapper.ThreadManager.AsyncInvoke(
                        new EventHandler<CyBreakpointEventArgs>(HandleBreakpointChanged), new object[] { sender, e }
                    );
            }
            else
            {
                // Every case runs on the thread manager's thread, so indicators and
                // m_breakpointMap are only touched there.
                CyBreakpoint bpt = e.Breakpoint;

                switch (e.Change)
                {
                    // The location reported by the backend wins; the break here keeps the
                    // file-line fallback from adding a second marker. A breakpoint with neither
                    // source gets no marker.
                    case CyBreakpointChangeType.CREATED:
                        //Create the breakpoint on the screen
                        if (bpt.BackendData != null && bpt.BackendData.FileName != String.Empty)
                        {
                            CreateIndicator(bpt, bpt.BackendData.FileName, bpt.BackendData.LineNumber);
                            break;
                        }

                        if (bpt is CyFileLineBreakpoint)
                        {
                            CyFileLineBreakpoint cflBpt = (CyFileLineBreakpoint)bpt;
                            CreateIndicator(cflBpt, cflBpt.Filename, cflBpt.Line);
                        }

                        break;

                    case CyBreakpointChangeType.MODIFIED:

                        //Modify the breakpoint on the screen
                        if (!m_breakpointMap.ContainsKey(bpt))
                        {
                            //Last update failed, but its still on GDB, create it
                            if (m_backendWrapper.Breakpoints.Contains(bpt))
                            {
                                // Re-enters this handler as a CREATED change, which is already on
                                // the right thread, so the marker is built at once.
                                HandleBreakpointChanged(sender, new CyBreakpointEventArgs(bpt, CyBreakpointChangeType.CREATED, e.Err));
                            }
                        }
                        else  //Good to go
                        {
                            // if backend data is null, GDB modification failed.  so the indicator shouldn't exist.
                            // remove it, unless its a source file line breakpoint
                            if (bpt.BackendData == null && !(bpt is CyFileLineBreakpoint))
                            {
                                RemoveIndicator(bpt);
                            }
                            else
                            {
                                // Line -1 means no usable line is known: the marker stays where it
                                // is but is still refreshed. DATA_ERROR backend data falls back to
                                // the breakpoint's own Line, as null data does.
                                int line = -1;
                                if (bpt.BackendData != null && bpt.BackendData != CyReturnedBreakPoint.DATA_ERROR)
                                {
                                    line = bpt.BackendData.LineNumber;
                                }
                                else if(bpt is CyFileLineBreakpoint)
                                {
                                    line = ((CyFileLineBreakpoint)bpt).Line;
                                }

                                if (line != -1)
                                {
                                    // Detached while moving, so DocumentIndicatorMoved does not
                                    // treat the backend's own update as a user drag and write the
                                    // line back or re-add the breakpoint.
                                    m_framework.DocumentManager.IndicatorMoved -= new EventHandler<CyMarginIndicatorMovedEventArgs>(DocumentIndicatorMoved);
                                    DocumentManager.MoveIndicator(m_breakpointMap[bpt], line);
                                    m_framework.DocumentManager.IndicatorMoved += new EventHandler<CyMarginIndicatorMovedEventArgs>(DocumentIndicatorMoved);
                                }
                                DocumentManager.Refresh(m_breakpointMap[bpt]);
                            }
                        }
                        break;

                    // The key check is required because RemoveIndicator indexes m_breakpointMap
                    // directly.
                    case CyBreakpointChangeType.REMOVED:
                        //GDB removed the breakpoint for us
                        if (m_breakpointMap.ContainsKey(bpt))
                        {
                            RemoveIndicator(bpt);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The map entry is written before the marker is added, so GoToBreakpoint and later
        /// MODIFIED events can find it.
        /// </summary>
        private void CreateIndicator(CyBreakpoint bpt, string filename, int line)
        {
            CyBreakpointIndicator newIndicator = new CyBreakpointIndicator(bpt, filename, line);
            m_breakpointMap[bpt] = newIndicator;
            DocumentManager.AddIndicator(null, newIndicator);
        }

        /// <summary>
        /// Requires bpt to be in m_breakpointMap. IndicatorRemoved is detached while removing, so
        /// dropping the marker does not reach DocumentIndicatorRemoved and toggle the backend
        /// breakpoint again.
        /// </summary>
        private void RemoveIndicator(CyBreakpoint bpt)
        {
            m_framework.DocumentManager.IndicatorRemoved -= new EventHandler<CyMarginIndicatorEventArgs>(DocumentIndicatorRemoved);

            CyBreakpointIndicator curBreakpoint = m_breakpointMap[bpt];
            m_breakpointMap.Remove(bpt);

            DocumentManager.RemoveIndicator(curBreakpoint);

            m_framework.DocumentManager.IndicatorRemoved += new EventHandler<CyMarginIndicatorEventArgs>(DocumentIndicatorRemoved);
        }

        #region IDisposable Members

        /// <summary>
        /// Cleans up deterministically and tells the garbage collector to skip the finalizer, which
        /// would do nothing more.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Everything happens only when wasUser is true. From the finalizer, the event sources may
        /// already have been collected, so they are left untouched. Dropping the references
        /// afterwards lets the framework, backend and maps be collected.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                m_framework.WindowFocusChange -= new EventHandler<CyWindowFocusChangeEventArgs>(HandleWindowFocusChange);

                m_backendWrapper.OnDebugStateChanged -= new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged);
                m_backendWrapper.OnStackChanged -= new EventHandler<EventArgs>(HandleStackChanged);

                m_framework.SelectedDocumentChanged -= new EventHandler<CyDocumentChangedEventArgs>(HandleSelectedDocumentChanged);
                m_backendWrapper.OnBreakpointChanged -= new EventHandler<CyBreakpointEventArgs>(HandleBreakpointChanged);

                if (m_document != null)
                {
                    m_document.MarginClicked -= new EventHandler<CyMarginClickedEventArgs>(DocumentMarginClicked);
                }

                m_framework.DocumentManager.IndicatorMoved -= new EventHandler<CyMarginIndicatorMovedEventArgs>(DocumentIndicatorMoved);
                m_framework.DocumentManager.IndicatorRemoved -= new EventHandler<CyMarginIndicatorEventArgs>(DocumentIndicatorRemoved);

                m_backendWrapper = null;
                m_framework = null;

                m_breakpointMap = null;
                m_stackIndicators = null;
                ActiveWindow = null;

                m_breakpointMenu = null;
                m_document = null;
            }
        }

        /// <summary>
        /// Calls Dispose(false) only, which does no cleanup; event detachment depends on Dispose
        /// being called explicitly.
        /// </summary>
        ~CyIndicatorManager()
        {
            Dispose(false);
        }

        #endregion
    }
}
