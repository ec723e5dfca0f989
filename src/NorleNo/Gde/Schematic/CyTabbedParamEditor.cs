/*
 * Declares a two-value state enumeration, ShowCandidate and ShowSummary, with no logic of its own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.TabStrip;
using NorleNo.Extensions.Common;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Extensions.Gde;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Framework;

namespace NorleNo.Gde.Schematic
{
    public class CyTabbedParamEditor : ICyParamEditingControl, ICyExtendedTabbedParamEditor, ICyExtendedParamEditor, ICyTabbedParamEditor, ICyParamEditor, IDisposable
    {
        private const string m_basicTabName = "Basic";
        private const string m_builtInTabName = "Built-in";
        private const string m_advancedTabName = "Advanced";

        /// <summary>
        /// Returned as DisplayControl; AddPage, HideCustomPage and ShowCustomPage change its Pages
        /// collection.
        /// </summary>
        private CyTabStrip m_tapStrip;
        /// <summary>
        /// Never shrinks: hiding a page leaves its control here, so GetErrors still asks it.
        /// </summary>
        private List<ICyParamEditingControl> m_editingControls;
        private CyParamEditor m_editor;
        /// <summary>
        /// Holds every page in the order it was added, hidden or not; ShowCustomPage uses this
        /// order to find where a page goes back.
        /// </summary>
        private List<TabStripPage> m_allTabPagesInOrder = new List<TabStripPage>();
        private CyParamFilterDelegate m_paramFilter;
        private CyParamExprFilterDelegate m_paramExprFilter;
        /// <summary>
        /// Holds only custom pages, so the tab context menu and commit forwarding reach only those.
        /// </summary>
        private Dictionary<TabStripPage, CyDualViewCustParamEditingControl> m_pageToCustEditingControl;
        /// <summary>
        /// Holds the menu opened most recently; a new menu replaces and disposes it, and closing
        /// the dialog or Dispose disposes it too.
        /// </summary>
        private CyParamTabContextMenuStrip m_tabMenu;
        /// <summary>
        /// Registered only by AddDefaultPage with an extender; every commit refreshes each of them.
        /// </summary>
        private readonly List<CyTabParamEditorDefaultPageExtender> m_extenders = new List<CyTabParamEditorDefaultPageExtender>();

        /// <summary>
        /// The dialog gets this object so it can call back into it; if editObj does not implement
        /// ICyTerminalQuery_v1, the as-cast passes null as the terminal query.
        /// </summary>
        public CyTabbedParamEditor(ICyInstEdit_v1 editObj)
        {
            m_tapStrip = new CyTabStrip();
            m_tapStrip.Dock = DockStyle.Fill;
            m_tapStrip.TabAlignment = TabStripTabAlignment.Top;
            m_tapStrip.TabStripPageTabContextMenu += m_tapStrip_TabStripPageTabContextMenu;

            m_editingControls = new List<ICyParamEditingControl>();
            m_pageToCustEditingControl = new Dictionary<TabStripPage, CyDualViewCustParamEditingControl>();
            m_editor = new CyParamEditor(editObj, editObj as ICyTerminalQuery_v1, this);
            // Commits go through ParamCommitted so that custom pages and extenders are told about
            // them, as well as the caller's delegate.
            m_editor.ParamExprCommittedDelegate = ParamCommitted;

            CyApp app = CyApp.GetCurrentApp();
            CyDocumentationPlugin documentation = CyDocumentationPlugin.GetAppPlugin();
            // Help is attached only when both the current app and the documentation plugin are
            // present.
            if (app != null && documentation != null)
                m_editor.HelpProvider = CyApp.CreateHelpProvider(m_editor, CyHelpTopics.InstanceParametersEditor);

            m_editor.FormClosed += m_editor_FormClosed;
        }

        /// <summary>
        /// Unhooks both handlers and disposes the tab menu when the dialog closes; the dialog
        /// itself is disposed only by Dispose.
        /// </summary>
        void m_editor_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_editor.FormClosed -= m_editor_FormClosed;
            m_tapStrip.TabStripPageTabContextMenu -= m_tapStrip_TabStripPageTabContextMenu;
            if (m_tabMenu != null)
            {
                m_tabMenu.Dispose();
                m_tabMenu = null;
            }
        }

        #region ICyTabbedParamEditor Members

        public Control DisplayControl
        {
            get { return m_tapStrip; }
        }

        /// <summary>
        /// Collects errors from the controls in the order they were added. For a custom page, the
        /// call also flushes that page's deferred grid updates.
        /// </summary>
        public IEnumerable<CyCustErr> GetErrors()
        {
            List<CyCustErr> errors = new List<CyCustErr>();
            foreach (ICyParamEditingControl editingControl in m_editingControls)
            {
                errors.AddRange(editingControl.GetErrors());
            }

            return errors;
        }

        /// <summary>
        /// Gathers each distinct TabName of the committed parameters, sorts them, then reorders the
        /// special tabs. Example: {Clocks, Built-in, Basic, Advanced} sorts to Advanced, Basic,
        /// Built-in, Clocks; Basic moves to the front, then Advanced to the end, then Built-in to
        /// the end, giving Basic, Clocks, Advanced, Built-in.
        /// </summary>
        public void AddAllDefaultPages()
        {
            List<string> tabNames = new List<string>();
            foreach (string yy in m_editor.EditObj.GetParamNames())
            {
                CyCompDevParam cyParam = m_editor.EditObj.GetCommittedParam(yy);
                if (!tabNames.Contains(cyParam.TabName))
                    tabNames.Add(cyParam.TabName);
            }

            tabNames.Sort();
            // Basic tab is always first
            if (tabNames.Contains(m_basicTabName))
            {
                tabNames.Remove(m_basicTabName);
                tabNames.Insert(0, m_basicTabName);
            }

            // Advanced tab is always second to last
            if (tabNames.Contains(m_advancedTabName))
            {
                tabNames.Remove(m_advancedTabName);
                // Inserting at Count appends, so Advanced ends up after all ordinary tabs.
                tabNames.Insert(tabNames.Count, m_advancedTabName);
            }

            // Built-in tab is always last
            if (tabNames.Contains(m_builtInTabName))
            {
                tabNames.Remove(m_builtInTabName);
                tabNames.Insert(tabNames.Count, m_builtInTabName);
            }

            foreach (string yy in tabNames)
                this.AddDefaultPage(yy, new string[] { yy });
        }

        /// <summary>
        /// A page for one parameter tab, with the extender's controls above and below the
        /// parameters; they are refreshed whenever a parameter is committed.
        /// </summary>
        public void AddDefaultPage(string tabName, CyTabParamEditorDefaultPageExtender extender = null)
        {
            // Without an extender an empty grid yields no page, as in the other overload; with an
            // extender the page is always added.
            CyParamTVWithDesc expressionView = CreateExpressionView(this, m_editor.EditObj, new string[] { tabName });
            if (extender == null)
            {
                if (expressionView.TV.Rows.Count > 0)
                    AddPage(tabName, expressionView);
                return;
            }
            TabStripPage page = AddPage(tabName, expressionView);
            // Controls added later dock further out, so the inner ones go first.
            foreach (ICyTabParamEditorDefaultPageControl c in new[] { extender.InnerLeftTopControl, extender.InnerRightTopControl, extender.OuterTopControl })
                DockExtension(page, c, DockStyle.Top);
            foreach (ICyTabParamEditorDefaultPageControl c in new[] { extender.InnerLeftBottomControl, extender.InnerRightBottomControl, extender.OuterBottomControl })
                DockExtension(page, c, DockStyle.Bottom);
            // Registering the extender lets later commits refresh it; this first refresh fills it
            // with the current values before any commit.
            m_extenders.Add(extender);
            extender.RefreshAll(new CyQueryArgs(m_editor.EditObj, m_editor.TermQuery));
        }

        /// <summary>
        /// A null extension or a null Control leaves that slot empty. Only the height is taken from
        /// the extension, since a control docked top or bottom spans the full width.
        /// </summary>
        private static void DockExtension(TabStripPage page, ICyTabParamEditorDefaultPageControl extension, DockStyle dock)
        {
            if (extension == null || extension.Control == null)
                return;
            extension.Control.Dock = dock;
            extension.Control.Height = extension.Height;
            page.Controls.Add(extension.Control);
        }

        /// <summary>
        /// Searches only the pages now visible and matches the text exactly, so a hidden page
        /// returns an error. With duplicate names the first one wins.
        /// </summary>
        public CyCustErr SetSelectedPage(string tabDisplayName)
        {
            foreach (TabStripPage page in m_tapStrip.Pages)
            {
                if (page.Text == tabDisplayName)
                {
                    m_tapStrip.SelectedPage = page;
                    return CyCustErr.OK;
                }
            }
            return new CyCustErr(string.Format("There is no page '{0}'.", tabDisplayName));
        }

        /// <summary>
        /// The cast makes the call resolve to the IEnumerable overload rather than back into this
        /// one.
        /// </summary>
        public void AddDefaultPage(string tabDisplayName, params string[] paramTabNames)
        {
            AddDefaultPage(tabDisplayName, paramTabNames as IEnumerable<string>);
        }

        public void AddDefaultPage(string tabDisplayName, IEnumerable<string> paramTabNames)
        {
            // Filters that hide every parameter of these tabs leave the grid without rows, and
            // then no page is added.
            CyParamTVWithDesc expressionView = CreateExpressionView(this, m_editor.EditObj, paramTabNames);

            if (expressionView.TV.Rows.Count > 0)
                AddPage(tabDisplayName, expressionView);
        }

        /// <summary>
        /// Reads the filters at the time of the call, so a filter set later does not reach pages
        /// already built. Each delegate is wrapped as the grid's own delegate type, and null stays
        /// null.
        /// </summary>
        protected static CyParamTVWithDesc CreateExpressionView(CyTabbedParamEditor editor, ICyInstEdit_v1 editObj, IEnumerable<string> tabNames)
        {
            CyParamTV.CyShouldBeDisplayedDelegate paramFilter
                = editor.ParamFilter == null ? null : new CyParamTV.CyShouldBeDisplayedDelegate(editor.ParamFilter.Invoke);

            CyParamTV.CyShouldBeOptionDelegate exprFilter
                = editor.ParamExprFilter == null ? null : new CyParamTV.CyShouldBeOptionDelegate(editor.ParamExprFilter.Invoke);

            CyParamTVWithDesc view = new CyParamTVWithDesc(editObj, tabNames, paramFilter, exprFilter) {Dock = DockStyle.Fill};
            // A value changed in the grid enables the dialog's Apply.
            view.TV.ParamValueChanged += (s, e) => editor.ParamDataChanged(true);
            return view;
        }

        public void AddCustomPage(string tabDisplayName, ICyParamEditingControl controlToDisplay, CyParamExprDelegate refreshParamInCustEditor, params string[] paramTabNames)
        {
            AddCustomPage(tabDisplayName, controlToDisplay, refreshParamInCustEditor, paramTabNames as IEnumerable<string>);
        }

        /// <summary>
        /// Unlike default pages, a custom page is added even when its grid would have no rows. The
        /// map entry is what lets the context menu and ParamCommitted reach it.
        /// </summary>
        public void AddCustomPage(string tabDisplayName, ICyParamEditingControl controlToDisplay, CyParamExprDelegate refreshParamInCustEditor, IEnumerable<string> paramTabNames)
        {
            CyDualViewCustParamEditingControl dualCustEditingControl = new CyDualViewCustParamEditingControl(this, m_editor.EditObj, controlToDisplay, paramTabNames, refreshParamInCustEditor);
            TabStripPage page = AddPage(tabDisplayName, dualCustEditingControl);
            m_pageToCustEditingControl.Add(page, dualCustEditingControl);
        }

        /// <summary>
        /// Adds the page both to the visible strip and to the ordered master list, and registers
        /// the control for GetErrors.
        /// </summary>
        private TabStripPage AddPage(string tabDisplayName, ICyParamEditingControl controlToDisplay)
        {
            TabStripPage page = new TabStripPage(tabDisplayName, tabDisplayName, -1);
            page.Controls.Add(controlToDisplay.DisplayControl);
            m_editingControls.Add(controlToDisplay);
            m_tapStrip.Pages.Add(page);
            m_allTabPagesInOrder.Add(page);
            return page;
        }

        public CyParamFilterDelegate ParamFilter
        {
            get { return m_paramFilter; }
            set { m_paramFilter = value; }
        }

        public CyParamExprFilterDelegate ParamExprFilter
        {
            get { return m_paramExprFilter; }
            set { m_paramExprFilter = value; }
        }

        /// <summary>
        /// Removes every visible page with this text, not only custom ones. They are collected
        /// first because removing from Pages while enumerating it would change the collection under
        /// the loop. Removed pages stay in the master list and keep reporting errors.
        /// </summary>
        public void HideCustomPage(string tabDisplayName)
        {
            List<TabStripPage> pagesToRemove = new List<TabStripPage>();

            foreach (TabStripPage page in m_tapStrip.Pages)
                if (page.Text == tabDisplayName)
                    pagesToRemove.Add(page);

            foreach (TabStripPage page in pagesToRemove)
                m_tapStrip.Pages.Remove(page);
        }

        /// <summary>
        /// Walks the master list while ii counts the visible pages seen so far, so a hidden match
        /// is inserted right after its visible predecessors. Example: A, B, C with B hidden: A
        /// counts as 1, B is inserted at 1 and counts as 2, C counts as 3, giving A, B, C again.
        /// </summary>
        public void ShowCustomPage(string tabDisplayName)
        {
            int ii = 0;
            foreach (TabStripPage page in m_allTabPagesInOrder)
            {
                if ((page.Text == tabDisplayName) && !m_tapStrip.Pages.Contains(page))
                    m_tapStrip.Pages.Insert(ii, page);
                if (m_tapStrip.Pages.Contains(page))
                    ii++;
            }
        }

        void m_tapStrip_TabStripPageTabContextMenu(object sender, TabStripPageContextMenuEventArgs e)
        {
            // A menu is offered only when the EnableParamEditViews setting is on and the tab
            // belongs to a custom page.
            if (CyApp.AquireSettings<GarreTecSettings>().EnableParamEditViews && m_pageToCustEditingControl.ContainsKey(e.TabStripPage))
            {
                CyDualViewCustParamEditingControl dualCustControl = m_pageToCustEditingControl[e.TabStripPage];
                if (m_tabMenu != null)
                    m_tabMenu.Dispose();
                CyParamTabContextMenuStrip menu = new CyParamTabContextMenuStrip();
                m_tabMenu = menu;

                // disable expression view button and leave present tooltip text if no params
                if (dualCustControl.ExpressionViewRowCount == 0)
                {
                    menu.ExpressionViewButtonEnabled = false;
                    menu.ExpressionViewButtonToolTipText += " " + ValleRixResource.NoParamsToolTip;
                }

                // The menu's buttons call the page's two view switches, and the button of the view
                // now shown is checked.
                menu.Show(e.Bounds.Location, dualCustControl.DisplayCustomView, dualCustControl.DisplayExpressionView, dualCustControl.DisplayingCustomView, !dualCustControl.DisplayingCustomView);
            }
        }

        #endregion

        #region ICyParamEditor Members

        public DialogResult ShowDialog()
        {
            return m_editor.ShowDialog();
        }

        public CyHelpDelegate InterceptHelpRequest
        {
            get { return m_editor.InterceptHelpRequest; }
            set { m_editor.InterceptHelpRequest = value; }
        }

        /// <summary>
        /// Holds the caller's callback here because the dialog's own commit slot is taken by
        /// ParamCommitted.
        /// </summary>
        CyParamExprDelegate m_userDelegate;
        public CyParamExprDelegate ParamExprCommittedDelegate
        {
            get { return m_userDelegate; }
            set { m_userDelegate = value; }
        }

        /// <summary>
        /// Runs in a fixed order: the caller's delegate first, then each custom page, then each
        /// extender, which gets a freshly built query object.
        /// </summary>
        private void ParamCommitted(ICyParamEditor editor, CyCompDevParam param)
        {
            if (m_userDelegate != null)
                m_userDelegate(editor, param);
            // send param value to custom editors if not displayed
            foreach (CyDualViewCustParamEditingControl dualCustEditingControl in m_pageToCustEditingControl.Values)
                dualCustEditingControl.ParamCommitted(editor, param);
            foreach (CyTabParamEditorDefaultPageExtender extender in m_extenders)
                extender.RefreshAll(new CyQueryArgs(m_editor.EditObj, m_editor.TermQuery));
        }

        public Action<CyParamExprsCommittedArgs> ParamExprsCommittedDelegate
        {
            get { return m_editor.ParamExprsCommittedDelegate; }
            set { m_editor.ParamExprsCommittedDelegate = value; }
        }

        public void AddControl(Control control)
        {
            m_editor.AddControl(control);
        }

        public MethodInvoker ApplyButtonPressedDelegate
        {
            get { return m_editor.ApplyButtonPressedDelegate; }
            set { m_editor.ApplyButtonPressedDelegate = value; }
        }

        public MethodInvoker ViewDataSheetPressedDelegate
        {
            get { return m_editor.ViewDataSheetPressedDelegate; }
            set { m_editor.ViewDataSheetPressedDelegate = value; }
        }

        public bool UseBigEditor
        {
            get { return m_editor.UseBigEditor; }
            set { m_editor.UseBigEditor = value; }
        }

        /// <summary>
        /// Grid edits call this with true through the handler set up in CreateExpressionView.
        /// </summary>
        public void ParamDataChanged(bool dataDiffFromOriginal)
        {
            m_editor.ParamDataChanged(dataDiffFromOriginal);
        }

        public bool Visible
        {
            get { return m_editor.Visible; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Cleans up only when called from Dispose; the finalizer path releases nothing.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                if (m_tabMenu != null)
                {
                    m_tabMenu.Dispose();
                    m_tabMenu = null;
                }
                m_editor.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This destructor will run only if the Dispose method does not get called. 
        /// </summary>
        ~CyTabbedParamEditor()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// A panel that shows either the custom control or a grid over the same parameter tabs,
        /// starting with the custom view. A commit for one of its tabs reaches the hidden view: the
        /// custom editor at once through the refresh delegate, and the grid only later, through the
        /// deferred map, when it is shown or errors are requested.
        /// </summary>
        private class CyDualViewCustParamEditingControl : ICyParamEditingControl
        {
            private Panel m_dispControl;
            private bool m_displayingCustomView;
            private ICyParamEditingControl m_custom;
            private CyParamTVWithDesc m_expression;
            private List<string> m_paramTabNames;
            private CyParamExprDelegate m_refreshParamInCustEditor; 
            /// <summary>
            /// Keyed by parameter name, so repeated commits of one parameter keep only the latest
            /// value.
            /// </summary>
            private CyDictionary<string, CyCompDevParam> m_defferedExpressionParams = new CyDictionary<string, CyCompDevParam>();

            public CyDualViewCustParamEditingControl(CyTabbedParamEditor editor, ICyInstEdit_v1 editObj, ICyParamEditingControl customControl, IEnumerable<string> paramTabNames, CyParamExprDelegate refreshParamInCustEditor)
            {
                m_dispControl = new Panel();
                m_dispControl.Dock = DockStyle.Fill;

                m_custom = customControl;
                m_paramTabNames = new List<string>(paramTabNames);
                m_expression = CreateExpressionView(editor, editObj, m_paramTabNames);
                m_displayingCustomView = true;
                m_dispControl.Controls.Add(m_custom.DisplayControl);
                m_refreshParamInCustEditor = refreshParamInCustEditor;
            }

            public int ExpressionViewRowCount
            {
                get
                {
                    return m_expression.TV.Rows.Count;
                }
            }

            public bool DisplayingCustomView
            {
                get { return m_displayingCustomView; }
            }

            /// <summary>
            /// Does nothing if the custom view is already shown; otherwise the panel takes focus
            /// before its child is swapped.
            /// </summary>
            public void DisplayCustomView()
            {
                if (!m_displayingCustomView)
                {
                    m_dispControl.Focus();
                    m_dispControl.Controls.Clear();
                    m_dispControl.Controls.Add(m_custom.DisplayControl);
                    m_expression.DisplayControl.Visible = false;
                    m_custom.DisplayControl.Visible = true;
                    m_displayingCustomView = true;
                }
            }

            public void DisplayExpressionView()
            {
                if (m_displayingCustomView)
                {
                    m_dispControl.Focus();
                    m_dispControl.Controls.Clear();
                    m_dispControl.Controls.Add(m_expression.DisplayControl);
                    m_custom.DisplayControl.Visible = false;
                    m_expression.DisplayControl.Visible = true;
                    m_displayingCustomView = false;
                    // Applies the commits held back while the grid was hidden, then clears them so
                    // they are not applied twice.
                    m_expression.RefreshParamValues(m_defferedExpressionParams.Values);
                    m_defferedExpressionParams.Clear();
                }
            }

            private ICyParamEditingControl GetDisplayedControl()
            {
                if(m_displayingCustomView)
                    return m_custom;
                return m_expression;
            }

            private ICyParamEditingControl GetControlNotDisplayed()
            {
                if (m_displayingCustomView)
                    return m_expression;
                return m_custom;
            }

            #region ICyParamEditingControl Members

            public Control DisplayControl
            {
                get { return m_dispControl; }
            }

            /// <summary>
            /// Flushes the deferred grid updates, but returns only the custom control's errors,
            /// whichever view is shown.
            /// </summary>
            public IEnumerable<CyCustErr> GetErrors()
            {
                m_expression.RefreshParamValues(m_defferedExpressionParams.Values);
                m_defferedExpressionParams.Clear();
                return m_custom.GetErrors();
            }

            /// <summary>
            /// Ignores parameters from other tabs. The view on screen is the one being edited, so
            /// only the hidden view needs the new value.
            /// </summary>
            public void ParamCommitted(ICyParamEditor editor, CyCompDevParam param)
            {
                if (m_paramTabNames.Contains(param.TabName))
                {
                    ICyParamEditingControl notDisplayed = GetControlNotDisplayed();
                    if (notDisplayed == m_custom)
                        m_refreshParamInCustEditor(editor, param);
                    else
                        m_defferedExpressionParams[param.Name] = param;
                }
            }

            #endregion

        }

        /// <summary>
        /// A two-button menu whose click handlers are rebound on every Show, so one menu can serve
        /// any custom page.
        /// </summary>
        private class CyParamTabContextMenuStrip : ContextMenuStrip
        {
            ToolStripButton m_customViewButton;
            ToolStripButton m_expressionViewButton; 
            MethodInvoker m_customClicked;
            MethodInvoker m_expressionClicked;

            public CyParamTabContextMenuStrip()
            {
                m_customViewButton = new ToolStripButton(ValleRixResource.CustomViewCmdText, null, CustomViewClicked);
                m_customViewButton.CheckOnClick = true;

                m_expressionViewButton = new ToolStripButton(ValleRixResource.ExpressionViewCmdText, null, ExpressionViewClicked);
                m_expressionViewButton.CheckOnClick = true;

                Items.Add(m_customViewButton);
                Items.Add(m_expressionViewButton);
                RenderMode = ToolStripRenderMode.System;

                ShowCheckMargin = false;
                ShowImageMargin = false;
            }

            /// <summary>
            /// Sets the check marks and handlers, then opens the menu through the base
            /// ContextMenuStrip.Show at the given point.
            /// </summary>
            public void Show(Point screenLocation, MethodInvoker customViewClickedHandler, MethodInvoker expressionViewClickedHandler, bool customChecked, bool expressionChecked)
            {
                m_customViewButton.Checked = customChecked;
                m_expressionViewButton.Checked = expressionChecked;
                m_customClicked = customViewClickedHandler;
                m_expressionClicked = expressionViewClickedHandler;
                Show(screenLocation);
            }

            private void CustomViewClicked(object sender, EventArgs e)
            {
                if (m_customClicked != null)
                    m_customClicked();
            }

            private void ExpressionViewClicked(object sender, EventArgs e)
            {
                if (m_expressionClicked != null)
                    m_expressionClicked();
            }

            /// <summary>
            /// Used to turn off the expression view button when the page's grid has no rows.
            /// </summary>
            public bool ExpressionViewButtonEnabled
            {
                get { return m_expressionViewButton.Enabled; }
                set { m_expressionViewButton.Enabled = value; }
            }

            public string ExpressionViewButtonToolTipText
            {
                get { return m_expressionViewButton.ToolTipText; }
                set { m_expressionViewButton.ToolTipText = value; }
            }
        }
    }
}
