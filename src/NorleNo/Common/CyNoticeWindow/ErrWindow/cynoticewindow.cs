/*
 * Runs a dockable tool window that lists the application's status-message notices (errors,
 * warnings and notes) and links each one to its document locations. In a graphical app the
 * constructor builds a notice control, three status bar panels, five toolbar commands and a View
 * menu entry. It also hooks an adapter into the message manager, so notice changes refresh the
 * counts and can bring the window forward. Selecting a row stores that row's locations and details
 * message in fields that the Go To and Details buttons read later. Double-click and context-menu
 * actions highlight or navigate to those locations, one file at a time, through the framework's
 * location manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.WinUICore;

using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.CyNoticeWindow
{
    /// <summary>
    /// Tool window that also acts as a command target: the framework routes the filter, Go To,
    /// Details and View Error List commands here once IsValid accepts their IDs.
    /// </summary>
    public class CyNoticeWindow : CyToolWindow, ICyCommandTarget
    {
        /// <summary>
        /// Identifies the image strip that InitToolWindow registers; the ErrImageIndex,
        /// WarningImageIndex and InfoImageIndex constants index into that strip.
        /// </summary>
        private static readonly Guid m_imgsGuid = new Guid("{22B1EA8E-4D36-4122-9EF8-A4C8541273A2}");
        private WellaTo m_framework;
        /// <summary>
        /// Command IDs are static, so every instance asks the framework for the same IDs under the
        /// "Error List" category.
        /// </summary>
        private static readonly CyCommandID m_erroButtonID = CyCommandID.ObtainID("Error List", "Errors");
        private static readonly CyCommandID m_warnButtonID = CyCommandID.ObtainID("Error List", "Warnings");
        private static readonly CyCommandID m_noteButtonID = CyCommandID.ObtainID("Error List", "Notes");
        private static readonly CyCommandID m_gotoButtonID = CyCommandID.ObtainID("Error List", "GoTo");
        private static readonly CyCommandID m_detailsButtonID = CyCommandID.ObtainID("Error List", "Details");
        private static readonly CyCommandID m_viewErrListCommandId = CyCommandID.ObtainID(resources.ViewCategory, resources.ErrorList);
        private CyButtonCommand m_errorsCmd;
        private CyButtonCommand m_warningsCmd;
        private CyButtonCommand m_noteCmd;
        private CyButtonCommand m_gotoCmd;
        private CyButtonCommand m_detailsCmd;

        private BarCommandLink m_errorsLink;
        private BarCommandLink m_warningsLink;
        private BarCommandLink m_notesLink;
        private BarCommandLink m_gotoLink;
        private BarCommandLink m_detailsLink;

        private CyNoticeControl m_noticeView;

        private CyStsMsgDispNoticeAdapter m_adapter;
        private CyStatusBarPermanentMessageSection m_statusBarMsg;
        private StatusBarLabelPanel m_errorStatusBarPanel;
        private StatusBarLabelPanel m_warningStatusBarPanel;
        private StatusBarLabelPanel m_noteStatusBarPanel;

        /// <summary>
        /// Source locations of the currently selected row, set in m_noticeView_SelectedItemChanged
        /// and used by GotoButtonPressed; it is null until the first selection.
        /// </summary>
        private List<CyDocLoc> m_errorList;
        /// <summary>
        /// Details of the selected row; the Details link is enabled only while this is non-null.
        /// </summary>
        private CyStsMsg m_detailsMsg;

        private const int ErrImageIndex = 0;
        private const int WarningImageIndex = 1;
        private const int InfoImageIndex = 2;

        /// <summary>
        /// Forces the control and its window handle to exist before any UI is built or the message
        /// adapter is attached.
        /// </summary>
        public CyNoticeWindow(WellaTo framework, CyUniqueID key, string text)
            : base(framework, key, text)
        {
            InitializeComponent();

            m_framework = framework;

            CreateControl();
            if (IsHandleCreated == false)
                CreateHandle();

            // The UI, the docking and the visibility request happen only in a graphical app;
            // InitToolWindow must run before the adapter below, because that is where m_noticeView
            // is created.
            if (CyApp.GetCurrentApp().IsGraphical == true)
            {
                CyOutputPlugin plugin = CyOutputPlugin.GetAppPlugin();
                // Requests docking around the output plugin's window.
                GlobalDefaultDockInfo = new CyDefaultDockInfo(plugin.OutputWindow, DockOperationType.Around);
                InitToolWindow();
                m_framework.RequestVisible(this);
            }

            //Hook Status Messager
            m_adapter = new CyStsMsgDispNoticeAdapter(m_noticeView, AdapterUpdateHook, AdapterFocusHook);
            // Registers the adapter as an unattended display; PerformDispose removes the same
            // adapter instance.
            CyApp.CurrentMsgMgr.AddUnattenedDisplay(new ICyStsMsgDisp[] { m_adapter });
        }

        /// <summary>
        /// Called by the adapter when its notices change, so the counts on the links and status
        /// panels stay current.
        /// </summary>
        private void AdapterUpdateHook()
        {
            UpdateFilterButtonsAndStatusBarText();
        }

        /// <summary>
        /// Called by the adapter to bring this window forward.
        /// </summary>
        private void AdapterFocusHook()
        {
            UserActivate(false);
        }

        /// <summary>
        /// Unregisters the adapter first, so the message manager stops sending updates before the
        /// view is released; the control's handlers are detached only in a graphical app, where
        /// they were attached.
        /// </summary>
        private void PerformDispose()
        {
            CyApp.CurrentMsgMgr.RemoveUnattendedDisplay(new ICyStsMsgDisp[] { m_adapter });
            if (CyApp.GetCurrentApp().IsGraphical == true)
            {
                m_noticeView.ItemDoubleClicked -= m_noticeView_ItemDoubleClicked;
                m_noticeView.ShowHideHighLightingCMClicked -= m_noticeView_ShowHideHighLightingCMClicked;
                m_noticeView.GoToErrCMClicked -= m_noticeView_GoToErrCMClicked;
                m_noticeView.Dispose();
                m_noticeView = null;
            }
        }


        #region Filter Buttons

        /// <summary>
        /// The three Display properties only forward to the control's filters. They do not change
        /// the matching command's Checked state, so any caller that changes them must also set
        /// Checked, as the status panel click handlers do.
        /// </summary>
        internal bool DisplayErrors
        {
            get { return m_noticeView.ShowErrors; }
            set { m_noticeView.ShowErrors = value; }
        }

        internal bool DisplayWarnings
        {
            get { return m_noticeView.ShowWarnings; }
            set { m_noticeView.ShowWarnings = value; }
        }

        internal bool DisplayNotes
        {
            get { return m_noticeView.ShowNotes; }
            set { m_noticeView.ShowNotes = value; }
        }
        
        /// <summary>
        /// Returns All Notices that are currently being displayed.
        /// </summary>
        /// <value>All Notices that are currently being displayed.</value>
        internal IEnumerable<CyStsMsg> DisplayedNotices
        {
            get
            {
                return m_noticeView.GetCurrentlyVisibleErrors;
            }
        }

        #endregion


        #region Status Bar

        /// <summary>
        /// Builds each label as "count word" (for example, 3 errors give "3 " followed by
        /// resources.Errors) and writes the same text to the toolbar link and the status panel.
        /// This needs InitToolWindow to have created the links and panels.
        /// </summary>
        public void UpdateFilterButtonsAndStatusBarText()
        {
            string errorText = string.Format("{0} {1}", m_noticeView.ErrorCount, resources.Errors);
            string warningText = string.Format("{0} {1}", m_noticeView.WarningCount, resources.Warnings);
            string noteText = string.Format("{0} {1}", m_noticeView.NoteCount, resources.Notes);

            //Update command text also.
            m_errorsLink.Text = errorText;
            m_warningsLink.Text = warningText;
            m_notesLink.Text = noteText;

            m_errorStatusBarPanel.Text = errorText;
            m_warningStatusBarPanel.Text = warningText;
            m_noteStatusBarPanel.Text = noteText;


            // A non-zero count gets its category colour (red, saddle brown or navy); a zero count
            // is grey.
            if (m_noticeView.ErrorCount > 0)
            {
                m_errorStatusBarPanel.ForeColor = Color.Red;
            }
            else
            {
                m_errorStatusBarPanel.ForeColor = Color.Gray;
            }

            if (m_noticeView.WarningCount > 0)
            {
                m_warningStatusBarPanel.ForeColor = Color.SaddleBrown;
            }
            else
            {
                m_warningStatusBarPanel.ForeColor = Color.Gray;
            }

            if (m_noticeView.NoteCount > 0)
            {
                m_noteStatusBarPanel.ForeColor = Color.Navy;
            }
            else
            {
                m_noteStatusBarPanel.ForeColor = Color.Gray;
            }
        }

        #endregion

        #region Tool Window

        /// <summary>
        /// Builds the notice control, status panels, commands, toolbar and menu. The order matters:
        /// each filter command is marked checked and its Display property set true so the buttons
        /// and the control agree, and the links exist before UpdateFilterButtonsAndStatusBarText
        /// writes their text.
        /// </summary>
        private void InitToolWindow()
        {
            m_noticeView = new CyNoticeControl();
            m_noticeView.Dock = DockStyle.Fill;

            m_noticeView.ItemDoubleClicked += m_noticeView_ItemDoubleClicked;
            m_noticeView.ShowHideHighLightingCMClicked += m_noticeView_ShowHideHighLightingCMClicked;
            m_noticeView.GoToErrCMClicked += m_noticeView_GoToErrCMClicked;
            m_noticeView.SelectedItemChanged += m_noticeView_SelectedItemChanged;

            Controls.Add(m_noticeView);


            // Asks for three panels, casts each to StatusBarLabelPanel, and assigns them by
            // position: 0 for errors, 1 for warnings, 2 for notes.
            m_statusBarMsg = new CyStatusBarPermanentMessageSection(m_framework, 3); //Three Status Bar lanels.
            List<StatusBarLabelPanel> panelList = new List<StatusBarLabelPanel>();
            foreach (StatusBarPanel panel in m_statusBarMsg.Panels)
            {
                panelList.Add((StatusBarLabelPanel)panel);
            }
            m_errorStatusBarPanel = panelList[0];
            m_warningStatusBarPanel = panelList[1];
            m_noteStatusBarPanel = panelList[2];

            m_errorStatusBarPanel.ToolTipText = resources.StatusBarErrToolTip;
            m_warningStatusBarPanel.ToolTipText = resources.StatusBarWarningToolTip;
            m_noteStatusBarPanel.ToolTipText = resources.StatusBarNoteToolTip;

            m_errorStatusBarPanel.Click += m_errorStatusBarPanel_Click;
            m_warningStatusBarPanel.Click += m_warningStatusBarPanel_Click;
            m_noteStatusBarPanel.Click += m_noteStatusBarPanel_Click;


            // The strip must be registered before the commands below refer to imgsid with their
            // image indexes.
            CyUniqueID imgsid = new CyUniqueID("Error Window", m_imgsGuid, "Error Window Images");
            m_framework.ImageStrips.Add(imgsid, resources.ErrWindowImages);

            m_errorsCmd = CyButtonCommand.Obtain(m_framework, m_erroButtonID, resources.Errors, ErrImageIndex, imgsid);
            m_errorsCmd.CanCustomizeCreate = false;
            m_errorsCmd.Checkable = true;
            m_errorsCmd.Checked = true;
            m_errorsCmd.ToolTipText = resources.ErrorButtonToolTip;
            DisplayErrors = true;

            m_warningsCmd = CyButtonCommand.Obtain(m_framework, m_warnButtonID, resources.Warnings, WarningImageIndex, imgsid);
            m_warningsCmd.CanCustomizeCreate = false;
            m_warningsCmd.Checkable = true;
            m_warningsCmd.Checked = true;
            m_warningsCmd.ToolTipText = resources.WarningButtonToolTip;
            DisplayWarnings = true;

            m_noteCmd = CyButtonCommand.Obtain(m_framework, m_noteButtonID, resources.Notes, InfoImageIndex, imgsid);
            m_noteCmd.CanCustomizeCreate = false;
            m_noteCmd.Checkable = true;
            m_noteCmd.Checked = true;
            m_noteCmd.ToolTipText = resources.NotesButtonToolTip;
            DisplayNotes = true;

            // Go To and Details have no image and are not checkable; they act on the current
            // selection.
            m_gotoCmd = CyButtonCommand.Obtain(m_framework, m_gotoButtonID, resources.Goto);
            m_gotoCmd.CanCustomizeCreate = false;
            m_gotoCmd.ToolTipText = resources.GotoButtonToolTip;

            m_detailsCmd = CyButtonCommand.Obtain(m_framework, m_detailsButtonID, resources.Details);
            m_detailsCmd.CanCustomizeCreate = false;
            m_detailsCmd.ToolTipText = resources.DetailsButtonToolTip;

            //Create Links
            m_errorsLink = m_errorsCmd.CreateCommandLink();
            m_errorsLink.DisplayStyle = BarCommandLinkDisplayStyle.TextOnlyInMenus;
            m_warningsLink = m_warningsCmd.CreateCommandLink();
            m_warningsLink.DisplayStyle = BarCommandLinkDisplayStyle.TextOnlyInMenus;
            m_notesLink = m_noteCmd.CreateCommandLink();
            m_notesLink.DisplayStyle = BarCommandLinkDisplayStyle.TextOnlyInMenus;
            m_gotoLink = m_gotoCmd.CreateCommandLink();
            m_gotoLink.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndText;
            // Both action links start disabled; m_noticeView_SelectedItemChanged enables them when
            // a selection supplies locations or details.
            m_gotoLink.Enabled = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            m_detailsLink = m_detailsCmd.CreateCommandLink();
            m_detailsLink.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndText;
            m_detailsLink.Enabled = ActiproSoftware.ComponentModel.DefaultableBoolean.False;

            // Fills in the initial counts now that the links and panels exist.
            UpdateFilterButtonsAndStatusBarText();

            // Each registered ID must also be accepted in IsValid, or the framework will not route
            // it to this window.
            m_framework.RegisterCommandHandler(m_erroButtonID, this, ErrorButtonPressed);
            m_framework.RegisterCommandHandler(m_warnButtonID, this, WarningButtonPressed);
            m_framework.RegisterCommandHandler(m_noteButtonID, this, NoteButtonPressed);
            m_framework.RegisterCommandHandler(m_gotoButtonID, this, GotoButtonPressed);
            m_framework.RegisterCommandHandler(m_detailsButtonID, this, DetailsButtonPressed);

            // Starts a new group at every link after the first, so the five buttons are separated
            // from each other.
            m_warningsLink.BeginAGroup = true;
            m_notesLink.BeginAGroup = true;
            m_gotoLink.BeginAGroup = true;
            m_detailsLink.BeginAGroup = true;

            CyToolBar toolBar = new CyToolBar(m_framework);
            toolBar.CommandLinks.AddRange(new BarCommandLink[] { m_errorsLink, m_warningsLink, m_notesLink, m_gotoLink, m_detailsLink });
            toolBar.Dock = DockStyle.Top;

            // The casts throw if the framework returns a command of another type for these menu
            // IDs. The result is a View > Other Windows > Error List entry, added through a menu
            // merge.
            CyPopupButtonCommand viewButtonListCommand = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.MenuViewId);
            BarPopupButtonLink viewButtonListLink = new BarPopupButtonLink(viewButtonListCommand);
            CyPopupButtonCommand otherWindowsListCommand = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.MenuOtherWindowsId);
            BarPopupButtonLink otherWindowsListLink = new BarPopupButtonLink(otherWindowsListCommand);
            CyButtonCommand viewErrListCommand = CyButtonCommand.Obtain(m_framework, m_viewErrListCommandId, resources.CmdTextViewErrList);
            viewErrListCommand.CanCustomizeCreate = false;
            otherWindowsListLink.CommandLinks.Add(viewErrListCommand.CreateCommandLink());

            viewButtonListLink.CommandLinks.Add(otherWindowsListLink);

            CyMenuBar menu = new CyMenuBar("Error List");
            menu.CommandLinks.Add(viewButtonListLink);
            m_framework.RequestMenuMerge(menu);

            m_framework.RegisterCommandHandler(m_viewErrListCommandId, this, ViewErrListClicked);

            Controls.Add(toolBar);

            CyApp currentApp = CyApp.GetCurrentApp();
            CyDocumentationPlugin docs = CyDocumentationPlugin.GetAppPlugin();
            // Help is wired up only when both the app and the documentation plugin are present.
            if (currentApp != null && docs != null)
            {
                m_helpProvider = currentApp.CreateHelpProvider(this, docs.Topics.ErrorListWindow);
                m_noticeView.DetailsHelpTopic = docs.Topics.ErrorListWindowDetails;
            }
        }

        /// <summary>
        /// Clicking a status panel activates the window and, if that category is hidden, turns on
        /// both the filter and its button. It never hides the category.
        /// </summary>
        void m_noteStatusBarPanel_Click(object sender, MouseEventArgs e)
        {
            UserActivate();
            if (DisplayNotes == false) {
                DisplayNotes = true;
                m_noteCmd.Checked = true;
            }
        }

        void m_warningStatusBarPanel_Click(object sender, MouseEventArgs e)
        {
            UserActivate();
            if (DisplayWarnings == false)
            {
                DisplayWarnings = true;
                m_warningsCmd.Checked = true;
            }
        }

        void m_errorStatusBarPanel_Click(object sender, MouseEventArgs e)
        {
            UserActivate();
            if (DisplayErrors == false)
            {
                DisplayErrors = true;
                m_errorsCmd.Checked = true;
            }
        }

        /// <summary>
        /// The View &gt; Other Windows entry only activates the window.
        /// </summary>
        void ViewErrListClicked(object sender, CyCommandClickedEventArgs e)
        {
            UserActivate();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Null input is ignored. Otherwise this clears the selections in every document that holds
        /// one of the locations.
        /// </summary>
        private void ClearError(List<CyDocLoc> srcLocs)
        {
            if (srcLocs == null)
            {
                return;
            }

            m_framework.DocLocMgr.HandleDocLocsByFile(srcLocs, false, false, delegate(ICyLocDocument doc, List<CyDocLoc> fileLocs)
            {
                doc.ClearSelections();
            });
        }

        /// <summary>
        /// Null input does nothing. An empty list shows a warning that the notice has no location.
        /// Otherwise each affected document goes to its locations.
        /// </summary>
        private void GoToError(List<CyDocLoc> srcLocs)
        {
            if (srcLocs == null)
            {
                return;
            }
            if (srcLocs.Count > 0)
            {
                m_framework.DocLocMgr.HandleDocLocsByFile(srcLocs, true, true, delegate(ICyLocDocument doc, List<CyDocLoc> fileLocs)
                {
                    doc.GoToLocs(fileLocs);
                });
            }
            else
            {
                using (CyMessageBox detailDlg = new CyMessageBox(String.Empty, "The selected notice does not have an associated 'location'.", null, CyStsMsgType.Warning, CyStsMsgResult.OK, false))
                {
                    detailDlg.Text = "Notice Details";
                    detailDlg.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Shows the locations in their documents, then sets HighLight on each one;
        /// m_noticeView_ShowHideHighLightingCMClicked reads that flag to decide between show and
        /// hide.
        /// </summary>
        private void ShowError(List<CyDocLoc> srcLocs)
        {
            if (srcLocs == null)
            {
                return;
            }
            m_framework.DocLocMgr.HandleDocLocsByFile(srcLocs, false, false, delegate(ICyLocDocument doc, List<CyDocLoc> fileLocs)
            {
                doc.ShowLocs(fileLocs);
            });

            foreach (CyDocLoc loc in srcLocs)
            {
                loc.HighLight = true;
            }
        }

        /// <summary>
        /// Does the reverse of ShowError: hides the locations and clears each HighLight flag.
        /// </summary>
        private void HideError(List<CyDocLoc> srcLocs)
        {
            if (srcLocs == null)
            {
                return;
            }
            m_framework.DocLocMgr.HandleDocLocsByFile(srcLocs, false, false, delegate(ICyLocDocument doc, List<CyDocLoc> fileLocs)
            {
                doc.HideLocs(fileLocs);
            });

            foreach (CyDocLoc loc in srcLocs)
            {
                loc.HighLight = false;
            }
        }
        #endregion

        #region Header Buttons


        /// <summary>
        /// Before storing the new selection, the previous row's locations are unhighlighted and
        /// their selections cleared. CurrentRowSources has its Count read with no null check, so it
        /// must be a list, even if empty.
        /// </summary>
        void m_noticeView_SelectedItemChanged(object sender, CyNoticeRowsChangedEventArgs e)
        {
            if (e.PreviousRowSources != null)
            {
                HideNotice(e.PreviousRowSources);
            }
            m_errorList = e.CurrentRowSources;
            m_detailsMsg = e.DetailsMsg;

            if (m_errorList.Count > 0)
            {
                m_gotoLink.Enabled = ActiproSoftware.ComponentModel.DefaultableBoolean.True;
            }
            else
            {
                m_gotoLink.Enabled = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            }

            if (m_detailsMsg != null)
            {
                m_detailsLink.Enabled = ActiproSoftware.ComponentModel.DefaultableBoolean.True;
            }
            else
            {
                m_detailsLink.Enabled = ActiproSoftware.ComponentModel.DefaultableBoolean.False;
            }
        }

        /// <summary>
        /// Hides only when every location is highlighted and shows only when none are. For two
        /// locations with one highlighted, hide = true&amp;true&amp;false = false and show =
        /// true&amp;false&amp;true = false, so nothing changes. For an empty list both flags stay
        /// true.
        /// </summary>
        void m_noticeView_ShowHideHighLightingCMClicked(object sender, CyNoticeSourcesEventArgs e)
        {
            List<CyDocLoc> srcLocs = e.DocErrorSources;

            bool hide = true;
            bool show = true;
            foreach (CyDocLoc loc in srcLocs)
            {
                hide &= loc.HighLight;
                show &= !loc.HighLight;
            }

            if (hide == true)
            {
                HideError(srcLocs);
            }
            if (show == true)
            {
                ShowError(srcLocs);
            }
        }

        void m_noticeView_GoToErrCMClicked(object sender, CyNoticeSourcesEventArgs e)
        {
            GotoNotice(e.DocErrorSources);
        }

        /// <summary>
        /// Double-click navigates first and then highlights, the same steps as GotoNotice.
        /// </summary>
        void m_noticeView_ItemDoubleClicked(object sender, CyNoticeSourcesEventArgs e)
        {
            GoToError(e.DocErrorSources);
            ShowNewSources(null, e.DocErrorSources);
        }

        /// <summary>
        /// Either argument may be null; the old locations are hidden before the new ones are shown.
        /// </summary>
        private void ShowNewSources(List<CyDocLoc> oldSrcs, List<CyDocLoc> newSrcs)
        {
            if (oldSrcs != null)
            {
                HideError(oldSrcs);
            }

            if (newSrcs != null)
            {
                ShowError(newSrcs);
            }
        }

        /// <summary>
        /// Copies the command's Checked state into the control's filter; the other two filter
        /// handlers work the same way.
        /// </summary>
        private void ErrorButtonPressed(object sender, CyCommandClickedEventArgs e)
        {
            CyButtonCommand errorButton = (CyButtonCommand)e.Command;
            DisplayErrors = errorButton.Checked;
        }

        private void WarningButtonPressed(object sender, CyCommandClickedEventArgs e)
        {
            CyButtonCommand warningButton = (CyButtonCommand)e.Command;
            DisplayWarnings = warningButton.Checked;
        }

        private void NoteButtonPressed(object sender, CyCommandClickedEventArgs e)
        {
            CyButtonCommand noteButton = (CyButtonCommand)e.Command;
            DisplayNotes = noteButton.Checked;
        }

        /// <summary>
        /// Uses the locations saved by the last selection change; this link is enabled only while
        /// that list is non-empty.
        /// </summary>
        private void GotoButtonPressed(object sender, CyCommandClickedEventArgs e)
        {
            CyButtonCommand gotoButton = (CyButtonCommand)e.Command;

            GotoNotice(m_errorList);
        }

        /// <summary>
        /// Reads m_detailsMsg, which is non-null whenever this link is enabled. The summary and
        /// description are joined by two &lt;br&gt; tags in the dialog text.
        /// </summary>
        private void DetailsButtonPressed(object sender, CyCommandClickedEventArgs e)
        {
            CyButtonCommand button = (CyButtonCommand)e.Command;
            string message = m_detailsMsg.MsgSummary + "<br><br>" + m_detailsMsg.MsgDesc;
            using (CyMessageBox detailDlg = new CyMessageBox(m_detailsMsg.MsgIdDisplayString, message, null, m_detailsMsg.MsgType, CyStsMsgResult.OK, false))
            {
                detailDlg.Text = "Notice Details";
                detailDlg.ShowDialog();
            }
        }

        #endregion

        #region ICyCommandTarget Members

        /// <summary>
        /// Accepts the five button IDs and the View Error List ID; any other ID goes to the base
        /// window.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            if(m_noteButtonID == commandId
                || m_warnButtonID == commandId
                || m_erroButtonID == commandId
                || m_gotoButtonID == commandId
                || m_detailsButtonID == commandId)
            {
                return true;
            }
            if (commandId == m_viewErrListCommandId)
            {
                return true;
            }

            return base.IsValid(commandId);
        }

        #endregion

        #region Mimic ErrWindowView

        /// <summary>
        /// Navigates to the locations and then highlights them; the CyStsMsg overload passes the
        /// message's Locs.
        /// </summary>
        internal void GotoNotice(List<CyDocLoc> docLocs)
        {
            GoToError(docLocs);
            ShowError(docLocs);
        }

        internal void GotoNotice(CyStsMsg notice)
        {
            GotoNotice(notice.Locs);
        }

        /// <summary>
        /// Removes the highlight and then clears the document selections;
        /// m_noticeView_SelectedItemChanged uses this for the previously selected row.
        /// </summary>
        internal void HideNotice(List<CyDocLoc> docLocs)
        {
            HideError(docLocs);
            ClearError(docLocs);
        }

        internal void HideNotice(CyStsMsg msg)
        {
            HideNotice(msg.Locs);
        }

        #endregion

        #region Boiler Plate Code
        /// <summary>
        /// Managed cleanup runs only when disposing is true; the base class is always disposed
        /// afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
        }
        #endregion


        #endregion
    }
}
