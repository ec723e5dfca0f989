/*
 * Hosts the find/replace panel in a floating tool window, with a toolbar of search types above it.
 * The window relays the panel's events to the find/replace manager: a chosen directory becomes a
 * new directory scope. A requested operation saves the panel state and is handed to the manager
 * with a callback that moves focus once it completes. Whenever the panel's content changes, the
 * window recomputes its floating size and pins the parent form's minimum size to it. Callers
 * create it through CreateToolwindow and fill it with Show, and TryAvoid moves it away from a
 * given screen area.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Framework.FindReplace
{
    public class CyFindReplaceToolwindow : CyToolWindow
    {
        /// <summary>
        /// The panel is added after the toolbar and brought to front so that, with Fill docking, it
        /// takes the space left below the toolbar. The default floating location centres the window
        /// on the main form: for a form at left 0 and width 1000 with a window 400 wide, left
        /// becomes 1000/2 - 400/2 = 300.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode", Justification = "No more time for refactoring")]
        protected CyFindReplaceToolwindow(WellaTo framework, 
			CyUniqueID id, CyFindReplaceMgr mgr, BarCommandLink autoUpdatingFindTypeLink)
            : base(framework, id, "Find Replace")
        {
            m_mgr = mgr;

			AddHelp("understanding_norleno/framework/Find_and_Replace.htm");

			m_searchTypesToolBar = new CyToolBar(framework);

			m_searchTypesToolBar.CommandLinks.Add(autoUpdatingFindTypeLink);
            m_searchTypesToolBar.Dock = DockStyle.Top;
            Controls.Add(m_searchTypesToolBar);

            m_frControl = new CyFindReplaceControl();
            FloatingSize = m_frControl.Size;
            m_frControl.ScopeDirectoryAdded += m_frControl_ScopeDirectoryAdded;
            m_frControl.FindReplaceOperationRequested += m_frControl_FindReplaceOperationRequested;
            m_frControl.ParentSizeChangeRequested += m_frControl_ParentSizeChangeRequested;
            m_frControl.Dock = DockStyle.Fill;
            Controls.Add(m_frControl);
            m_frControl.BringToFront();
            UpdateSize();

            // The width after the first sizing is kept as the lower bound that UpdateMinSize
            // applies to the parent form.
            m_minWidth = FloatingSize.Width;

            GlobalDefaultDockInfo = new CyDefaultDockInfo(ToolWindowState.Floating);
            GlobalDefaultDockInfo.FloatingSize = FloatingSize;
            int left = Framework.Form.Left + Framework.Form.Width / 2 - Width / 2;
            int top = Framework.Form.Top + Framework.Form.Height / 2 - Height / 2;
            GlobalDefaultDockInfo.FloatingLocation = new Point(left, top);
        }

        /// <summary>
        /// Default docking is applied only when the framework holds no saved state for this ID, so
        /// a restored layout is not overwritten.
        /// </summary>
        public static CyFindReplaceToolwindow CreateToolwindow(WellaTo framework, CyFindReplaceMgr mgr, 
			BarCommandLink autoUpdatingFindTypeLink)
        {
            var id = new CyUniqueID("Find Replace Toolwindow", new Guid("2BF53508-4546-4d8a-8B69-6FDDAC5EEEA9"), 
				"Find/Replace");
            bool preserveState = framework.UnknownToolWindowStatePreservationInfoExistsFor(id);

			var toolwindow = new CyFindReplaceToolwindow(framework, id, mgr, autoUpdatingFindTypeLink);

            if (!preserveState)
            {
                toolwindow.InitializeDefaultGlobalDock();
            }

            return toolwindow;
        }

        /// <summary>
        /// The panel's handlers are removed so the panel keeps no references back to this window
        /// after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_frControl.ScopeDirectoryAdded -= m_frControl_ScopeDirectoryAdded;
                m_frControl.FindReplaceOperationRequested -= m_frControl_FindReplaceOperationRequested;
                m_frControl.ParentSizeChangeRequested -= m_frControl_ParentSizeChangeRequested;
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Each directory the user adds is registered with the manager as its own scope over the
        /// framework's document manager.
        /// </summary>
        private void m_frControl_ScopeDirectoryAdded(object sender, CySelectedEventArgs e)
        {
            var directoryScope = new CyDirectoryFindReplaceScope(Framework.DocumentManager, e.Selected);
            m_mgr.RegisterScope(directoryScope);
        }

        /// <summary>
        /// User settings are saved before the request runs, and the callback is attached before
        /// ProcessRequest so it is in place whenever the manager reports completion.
        /// </summary>
        private void m_frControl_FindReplaceOperationRequested(object sender, CyValueEventArgs<CyFindReplaceRequest> e)
        {
            m_mgr.SaveUserSettings(m_frControl.GetState());
            e.Value.RequestProcessedCallback = (CyFindReplaceRequestResults results) =>
                {
                    UpdateFocus(e.Value);
                };
            m_mgr.ProcessRequest(e.Value);
        }

        /// <summary>
        /// The completion callback may arrive off the UI thread, so the call re-posts itself there.
        /// After Find All, the matching results window is brought forward and this window closes if
        /// it is active. For other operations, an active window is activated again.
        /// </summary>
        private void UpdateFocus(CyFindReplaceRequest request)
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                app.BeginInvoke(new Action<CyFindReplaceRequest>(UpdateFocus), request);
            }
            else if (request.Operation == CyFindReplaceOperation.FIND_ALL)
            {
                int resultsNumber = CyFindReplaceMgr.GetResultsWindowNumber(request.ResultOptions);
                CyFindResultsToolWindow resultsWindow = m_mgr.GetResultsWindow(resultsNumber);
                if (resultsWindow != null && !resultsWindow.IsDisposed)
                {
                    resultsWindow.Activate(true);
                }
                if (!IsDisposed && Active)
                {
                    Close(TabbedMdiWindowCloseReason.User);
                }
            }
            else if (!IsDisposed && Active)
            {
                Activate(true);
            }
        }

        private void m_frControl_ParentSizeChangeRequested(object sender, EventArgs e)
        {
            UpdateSize();
        }

        /// <summary>
        /// A temporary sizable tool-window form converts between client and outer size. The panel's
        /// preferred size plus the toolbar height and panel margins gives the client size, and the
        /// form's resulting outer size becomes the new floating size.
        /// </summary>
        private void UpdateSize()
        {
            using (var form = new Form())
            {
                form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                form.Size = FloatingSize;
                Size preferredSize = m_frControl.GetPreferredSize(form.ClientSize);
                preferredSize.Width = Math.Max(preferredSize.Width, m_frControl.MinimumSize.Width);
                int width = preferredSize.Width;
                int height = m_searchTypesToolBar.Height + m_frControl.Margin.Top
                             + preferredSize.Height + m_frControl.Margin.Bottom;
                form.ClientSize = new Size(width, height);
                // Only on a real change is the parent's minimum cleared, so the old minimum cannot
                // hold the parent at its previous size; the minimum is then set again from the new
                // size.
                if (FloatingSize.Width != form.Size.Width || FloatingSize.Height != form.Size.Height)
                {
                    Form parent = FindForm();
                    if (parent != null)
                    {
                        parent.MinimumSize = Size.Empty;
                    }
                    FloatingSize = form.Size;
                    UpdateMinSize(parent);
                }
            }
        }

        private void UpdateMinSize()
        {
            Form parent = FindForm();
            UpdateMinSize(parent);
        }

        /// <summary>
        /// The minimum width is the width fixed at construction, and the minimum height is the
        /// current floating height, so the window cannot be made shorter than its content.
        /// </summary>
        private void UpdateMinSize(Form parent)
        {
            if (parent != null)
            {
                parent.MinimumSize = new Size(m_minWidth, FloatingSize.Height);
            }
        }

        /// <summary>
        /// The minimum is applied again on activation and state changes because the hosting form is
        /// looked up anew each time through FindForm.
        /// </summary>
        protected override void OnActivated(TabbedMdiWindowEventArgs e)
        {
            base.OnActivated(e);
            UpdateMinSize();
        }

        protected override void OnStateChanged(TabbedMdiWindowEventArgs e)
        {
            base.OnStateChanged(e);
            UpdateMinSize();
        }

        public void UpdateScopes(List<ICyFindReplaceScope> validScopes, ICyFindReplaceScope scope)
        {
            m_frControl.UpdateScope(scope, validScopes);
            UpdateSize();
        }

	    /// <summary>
	    /// The title is set from the state and the panel is filled, then the size is recomputed
	    /// before activation so the window opens at the size the new content needs.
	    /// </summary>
	    public void Show(CyFindReplaceState state, string findText, CyVector<string> findHistory, string replaceText, 
			CyVector<string> replaceHistory, ICyFindReplaceScope scope, IEnumerable<ICyFindReplaceScope> validScopes, 
			CyFindReplaceSearchOptions searchOptions, CyFindReplaceUseType useType, string extension, 
			CyVector<string> extensionsHistory, CyFindReplaceResultOptions resultOptions)
        {
            UpdateTitle(state);
            m_frControl.Initialize(state, findText, findHistory, replaceText, replaceHistory, scope, 
				validScopes, searchOptions, useType, extension, extensionsHistory, resultOptions);
            UpdateSize();
            UserActivate(true);
        }

        private void UpdateTitle(CyFindReplaceState state)
        {
            switch (state)
            {
                case CyFindReplaceState.FIND:
                    Text = Resource1.Find;
                    break;

                case CyFindReplaceState.REPLACE:
                    Text = Resource1.Replace;
                    break;

                case CyFindReplaceState.FIND_IN_FILES:
                    Text = Resource1.FindInFiles;
                    break;

                case CyFindReplaceState.REPLACE_IN_FILES:
                    Text = Resource1.ReplaceInFiles;
                    break;

                default:
                    Text = Resource1.FindReplace;
                    break;
            }
        }

        /// <summary>
        /// Only a floating window that overlaps the area is moved. Candidates are tried in order:
        /// below the area's right edge, below its left edge, above its left edge, and right of its
        /// top. The first whose full rectangle lies on a valid screen wins; otherwise the location
        /// stays. For an area at (100,100) sized 200x50, the first candidate is (300,150).
        /// </summary>
        public void TryAvoid(Rectangle areaToAvoid)
        {
            if (State == ToolWindowState.Floating)
            {
                var floatingRect = new Rectangle(FloatingLocation, FloatingSize);
                if (areaToAvoid.IntersectsWith(floatingRect))
                {
                    Point newFloatingLocation;
                    if (BoundsOnValidScreen(areaToAvoid.Right, areaToAvoid.Bottom))
                    {
                        newFloatingLocation = new Point(areaToAvoid.Right, areaToAvoid.Bottom);
                    }
                    else if (BoundsOnValidScreen(areaToAvoid.Left, areaToAvoid.Bottom))
                    {
                        newFloatingLocation = new Point(areaToAvoid.Left, areaToAvoid.Bottom);
                    }
                    else if (BoundsOnValidScreen(areaToAvoid.Left, areaToAvoid.Top - FloatingSize.Height))
                    {
                        newFloatingLocation = new Point(areaToAvoid.Left, areaToAvoid.Top - FloatingSize.Height);
                    }
                    else if (BoundsOnValidScreen(areaToAvoid.Right, areaToAvoid.Top))
                    {
                        newFloatingLocation = new Point(areaToAvoid.Right, areaToAvoid.Top);
                    }
                    else
                    {
                        newFloatingLocation = FloatingLocation;
                    }
                    FloatingLocation = newFloatingLocation;
                }
            }
        }

        /// <summary>
        /// Checks the whole window rectangle placed at that corner, using the current floating
        /// size.
        /// </summary>
        private bool BoundsOnValidScreen(int x, int y)
        {
            return CyBasic.BoundsOnValidScreen(new Rectangle(x, y, FloatingSize.Width, FloatingSize.Height));
        }

	    private readonly CyToolBar m_searchTypesToolBar;
        private readonly CyFindReplaceControl m_frControl;
        private readonly CyFindReplaceMgr m_mgr;
        private readonly int m_minWidth;
    }
}
