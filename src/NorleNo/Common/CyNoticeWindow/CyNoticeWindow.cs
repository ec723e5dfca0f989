/*
 * Shows build notices (errors, warnings and notes) in a notice control that fills a dockable tool
 * window, with a toolbar of category filter buttons, three status-bar count panels and a View >
 * Other Windows menu entry that activates the window. All of this UI is built only when the
 * application is graphical. An adapter registered with the current message manager connects the
 * manager to the view, and its hooks refresh the counts, activate the window and reload the
 * notices. Selecting a row stores its document locations and details message, which enable the Go
 * To and Details buttons. Going to a notice opens its locations in their documents and highlights
 * them, and changing the selection hides the previous row's highlighting. Disposal unregisters the
 * adapter and tears the view down.
 */
using System;
using NorleNo.Framework;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using System.Drawing;

namespace NorleNo.Common.CyNoticeWindow
{
    public class CyNoticeWindow : CyToolWindow, ICyCommandTarget
    {
        #region Member Variables

        /// <summary>
        /// Key part for the image strip that InitToolWindow registers; the three index constants
        /// below pick the error, warning and note images out of that strip for the filter buttons.
        /// </summary>
        private static readonly Guid m_imgsGuid = new Guid("{22B1EA8E-4D36-4122-9EF8-A4C8541273A2}");
        private const int ErrImageIndex = 0;
        private const int WarningImageIndex = 1;
        private const int InfoImageIndex = 2;

        /// <summary>
        /// Command IDs in the "Error List" category; IsValid accepts all five, and InitToolWindow
        /// binds each one to its handler.
        /// </summary>
        private static readonly CyCommandID m_erroButtonID = CyCommandID.ObtainID("Error List", "Errors");
        private static readonly CyCommandID m_warnButtonID = CyCommandID.ObtainID("Error List", "Warnings");
        private static readonly CyCommandID m_noteButtonID = CyCommandID.ObtainID("Error List", "Notes");
        private static readonly CyCommandID m_gotoButtonID = CyCommandID.ObtainID("Error List", "GoTo");
        private static readonly CyCommandID m_detailsButtonID = CyCommandID.ObtainID("Error List", "Details");
        /// <summary>
        /// Command behind the View &gt; Other Windows entry, whose only effect is to activate this
        /// window.
        /// </summary>
        private static readonly CyCommandID m_viewErrListCommandId = CyCommandID.ObtainID(NorleNo.Framework.NoticeWindow.resources.ViewCategory,
            NorleNo.Framework.NoticeWindow.resources.ErrorList);

        private WellaTo m_framework;

        /// <summary>
        /// The error, warning and note commands are checkable and their Checked state is kept equal
        /// to the matching Display property; the Go To and Details commands are plain buttons.
        /// </summary>
        private CyButtonCommand m_errorsCmd;
        private CyButtonCommand m_warningsCmd;
        private CyButtonCommand m_noteCmd;
        private CyButtonCommand m_gotoCmd;
        private CyButtonCommand m_detailsCmd;

        /// <summary>
        /// Toolbar links; the text of the first three is rewritten to "count label" on every count
        /// update.
        /// </summary>
        private BarCommandLink m_errorsLink;
        private BarCommandLink m_warningsLink;
        private BarCommandLink m_notesLink;
        private BarCommandLink m_gotoLink;
        private BarCommandLink m_detailsLink;

        /// <summary>
        /// Created only in InitToolWindow, so it stays null when the application is not graphical,
        /// and PerformDispose sets it back to null.
        /// </summary>
        private CyNoticeControl m_noticeView;

        /// <summary>
        /// Registered with the message manager in the constructor and removed again in
        /// PerformDispose.
        /// </summary>
        private CyStsMsgDispNoticeAdapter m_adapter;

        /// <summary>
        /// Status-bar section created with three panels, taken in order as the error, warning and
        /// note panels.
        /// </summary>
        private CyStatusBarPermanentMessageSection m_statusBarMsg;
        private StatusBarLabelPanel m_errorStatusBarPanel;
        private StatusBarLabelPanel m_warningStatusBarPanel;
        private StatusBarLabelPanel m_noteStatusBarPanel;

        /// <summary>
        /// Locations of the selected row, replaced on every selection change; stays null until the
        /// first selection, which makes Go To do nothing.
        /// </summary>
        private List<CyDocLoc> m_errorList;
        /// <summary>
        /// Details message of the selected row; null disables the Details button.
        /// </summary>
        private CyStsMsg m_detailsMsg;

        #endregion

        #region Constructor

        public CyNoticeWindow(WellaTo framework, CyUniqueID key, string text)
            : base(framework, key, text)
        {
            InitializeComponent();
            m_framework = framework;
            AddHelp("build/Error_List_Window.htm");

            // Forces creation of the control handle before any child controls are built.
            CreateControl();

            // The view, toolbar, status bar and menu entry exist only in a graphical application,
            // with the window docked below the output window.
            if (CyApp.GetCurrentApp().IsGraphical)
            {
                CyOutputPlugin outPutPlugin = CyOutputPlugin.GetAppPlugin();
                GlobalDefaultDockInfo = new CyDefaultDockInfo(outPutPlugin.OutputWindow, ActiproSoftware.UIStudio.Dock.DockOperationType.DockToBottom);
                InitToolWindow();
                m_framework.RequestVisible(this);
                
            }

            // The adapter is created in both modes, so outside graphical mode it receives a null
            // view; its three hooks are the methods below.
            m_adapter = new CyStsMsgDispNoticeAdapter(m_noticeView, AdapterUpdateHook, AdapterFocusHook, AdapterRefreshHook);
            CyApp.CurrentMsgMgr.AddUnattenedDisplay(m_adapter);
        }

        /// <summary>
        /// Runs when the adapter reports a change, so the button and status-bar counts follow the
        /// notice list.
        /// </summary>
        private void AdapterUpdateHook()
        {
            UpdateFilterButtonsAndStatusBarText();
        }

        private void AdapterFocusHook()
        {
            // Passes false to UserActivate, unlike the user-driven handlers, which call it with no
            // argument.
            UserActivate(false);
        }

        private void AdapterRefreshHook()
        {
            // The view is null outside graphical mode and after disposal, so a refresh then does
            // nothing.
            if (m_noticeView != null)
            {
                m_noticeView.RefreshAllNotices();
            }
        }

        private void PerformDispose()
        {
            // The adapter is removed from the message manager before the view is unhooked,
            // disposed and nulled.
            CyApp.CurrentMsgMgr.RemoveUnattendedDisplay(m_adapter);

            if (CyApp.GetCurrentApp().IsGraphical)
            {
                m_noticeView.ItemDoubleClicked -= new EventHandler<CyNoticeSourcesEventArgs>(m_noticeView_ItemDoubleClicked); 
                m_noticeView.ShowHideHighLightingCMClicked -= new EventHandler<CyNoticeSourcesEventArgs>(m_noticeView_ShowHideHighLightingCMClicked);
                m_noticeView.GoToErrCMClicked -= new EventHandler<CyNoticeSourcesEventArgs>(m_noticeView_GoToErrCMClicked);
                m_noticeView.Dispose();
                m_noticeView = null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// These filter properties pass straight through to the view; setting one does not change
        /// the matching toolbar button, so callers update Checked themselves, as the status-bar
        /// click handlers do.
        /// </summary>
        internal Boolean DisplayErrors
        {
            get
            {
                return m_noticeView.ShowErrors;
            }
            set
            {
                m_noticeView.ShowErrors = value;
            }
        }

        internal Boolean DisplayWarnings
        {
            get
            {
                return m_noticeView.ShowWarnings;
            }
            set
            {
                m_noticeView.ShowWarnings = value;
            }
        }

        internal Boolean DisplayNotes
        {
            get
            {
                return m_noticeView.ShowNotes;
            }
            set
            {
                m_noticeView.ShowNotes = value;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Builds one "count label" string per category and writes it to both the toolbar link and
        /// the status-bar panel, e.g. an ErrorCount of 3 gives "3" followed by the Errors resource
        /// text. A panel turns gray at zero and red, saddle brown or navy for errors, warnings or
        /// notes when its count is above zero.
        /// </summary>
        public void UpdateFilterButtonsAndStatusBarText()
        {
            String errTxt = String.Format("{0} {1}", m_noticeView.ErrorCount, NorleNo.Framework.NoticeWindow.resources.Errors);
            String warnTxt = String.Format("{0} {1}", m_noticeView.WarningCount, NorleNo.Framework.NoticeWindow.resources.Warnings);
            String noteTxt = String.Format("{0} {1}", m_noticeView.NoteCount, NorleNo.Framework.NoticeWindow.resources.Notes);

            m_errorsLink.Text = errTxt;
            m_warningsLink.Text = warnTxt;
            m_notesLink.Text = noteTxt;

            m_errorStatusBarPanel.Text = errTxt;
            m_warningStatusBarPanel.Text = warnTxt;
            m_noteStatusBarPanel.Text = noteTxt;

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

        /// <summary>
        /// The order matters: the view, status panels, commands and links must all exist before
        /// UpdateFilterButtonsAndStatusBarText runs, because it writes to each of them.
        /// </summary>
        private void InitToolWindow()
        {
           

            m_noticeView = new CyNoticeControl();
            m_noticeView.Dock = System.Windows.Forms.DockStyle.Fill;
            m_noticeView.ItemDoubleClicked += new EventHandler<CyNoticeSourcesEventArgs>(m_noticeView_ItemDoubleClicked);
            m_noticeView.ShowHideHighLightingCMClicked += new EventHandler<CyNoticeSourcesEventArgs>(m_noticeView_ShowHideHighLightingCMClicked);
            m_noticeView.GoToErrCMClicked += new EventHandler<CyNoticeSourcesEventArgs>(m_noticeView_GoToErrCMClicked);
            m_noticeView.SelectedItemChanged += new EventHandler<CyNoticeRowsChangedEventArgs>(m_noticeView_SelectedItemChanged);
            Controls.Add(m_noticeView);

            // Three panels are requested here, and indexes 0 to 2 below rely on that count.
            m_statusBarMsg = new CyStatusBarPermanentMessageSection(m_framework, 3);

            List<StatusBarLabelPanel> statusBarLabels = new List<StatusBarLabelPanel>();
            foreach (StatusBarPanel sp in m_statusBarMsg.Panels)
            {
                // A direct cast, so any panel that is not a label panel throws
                // InvalidCastException here.
                statusBarLabels.Add((StatusBarLabelPanel)sp);
            }

            m_errorStatusBarPanel = statusBarLabels[0] as StatusBarLabelPanel;
            m_warningStatusBarPanel = statusBarLabels[1] as StatusBarLabelPanel;
            m_noteStatusBarPanel = statusBarLabels[2] as StatusBarLabelPanel;

            m_errorStatusBarPanel.ToolTipText = NorleNo.Framework.NoticeWindow.resources.StatusBarErrToolTip;
            m_warningStatusBarPanel.ToolTipText = NorleNo.Framework.NoticeWindow.resources.StatusBarWarningToolTip;
            m_noteStatusBarPanel.ToolTipText = NorleNo.Framework.NoticeWindow.resources.StatusBarNoteToolTip;

            m_errorStatusBarPanel.Click += new MouseEventHandler(m_errorStatusBarPanel_Click);
            m_warningStatusBarPanel.Click += new MouseEventHandler(m_warningStatusBarPanel_Click);
            m_noteStatusBarPanel.Click += new MouseEventHandler(m_noteStatusBarPanel_Click);

            {
                // The image strip is registered under this key, and every filter command that
                // takes an image index looks its image up through the same key.
                CyUniqueID key = new CyUniqueID("Error Window", m_imgsGuid, "Error Window Images");
                m_framework.ImageStrips.Add(key, NorleNo.Framework.NoticeWindow.resources.ErrWindowImages);

                // Each filter command starts checked and its category starts shown, so button and
                // view agree from the start.
                m_errorsCmd = CyButtonCommand.Obtain(m_framework, m_erroButtonID, NorleNo.Framework.NoticeWindow.resources.Errors, ErrImageIndex, key);
                m_errorsCmd.CanCustomizeCreate = false;
                m_errorsCmd.Checkable = true;
                m_errorsCmd.Checked = true;
                m_errorsCmd.ToolTipText = NorleNo.Framework.NoticeWindow.resources.ErrorButtonToolTip;
                DisplayErrors = true;

                m_warningsCmd = CyButtonCommand.Obtain(m_framework, m_warnButtonID, NorleNo.Framework.NoticeWindow.resources.Warnings, WarningImageIndex, key);
                m_warningsCmd.CanCustomizeCreate = false;
                m_warningsCmd.Checkable = true;
                m_warningsCmd.Checked = true;
                m_warningsCmd.ToolTipText = NorleNo.Framework.NoticeWindow.resources.WarningButtonToolTip;
                DisplayWarnings = true;

                m_noteCmd = CyButtonCommand.Obtain(m_framework, m_noteButtonID, NorleNo.Framework.NoticeWindow.resources.Notes, InfoImageIndex, key);
                m_noteCmd.CanCustomizeCreate = false;
                m_noteCmd.Checkable = true;
                m_noteCmd.Checked = true;
                m_noteCmd.ToolTipText = NorleNo.Framework.NoticeWindow.resources.NotesButtonToolTip;
                DisplayNotes = true;

                // Go To and Details are obtained without an image index or strip key.
                m_gotoCmd = CyButtonCommand.Obtain(m_framework, m_gotoButtonID, NorleNo.Framework.NoticeWindow.resources.Goto);
                m_gotoCmd.CanCustomizeCreate = false;
                m_gotoCmd.ToolTipText = NorleNo.Framework.NoticeWindow.resources.GotoButtonToolTip;               

                m_detailsCmd = CyButtonCommand.Obtain(m_framework, m_detailsButtonID, NorleNo.Framework.NoticeWindow.resources.Details);
                m_detailsCmd.CanCustomizeCreate = false;
                m_detailsCmd.ToolTipText = NorleNo.Framework.NoticeWindow.resources.DetailsButtonToolTip;

                m_errorsLink = m_errorsCmd.CreateCommandLink();
                m_errorsLink.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndText;

                m_warningsLink = m_warningsCmd.CreateCommandLink();
                m_warningsLink.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndText;

                m_notesLink = m_noteCmd.CreateCommandLink();
                m_notesLink.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndText;

                m_gotoLink = m_gotoCmd.CreateCommandLink();
                m_gotoLink.DisplayStyle = BarCommandLinkDisplayStyle.ImageOnly;
                // Go To and Details stay disabled until a selection supplies locations or a
                // details message.
                m_gotoLink.Enabled = ActiproSoftware.ComponentModel.DefaultableBoolean.False;

                m_detailsLink = m_detailsCmd.CreateCommandLink();
                m_detailsLink.DisplayStyle = BarCommandLinkDisplayStyle.ImageOnly;
                m_detailsLink.Enabled = ActiproSoftware.ComponentModel.DefaultableBoolean.False;

                // Sets the initial "0 ..." texts and gray status colors for an empty list.
                UpdateFilterButtonsAndStatusBarText();

                // The five toolbar commands route to this window's handlers through the framework,
                // paired with IsValid below.
                m_framework.RegisterCommandHandler(m_erroButtonID, this, ErrorButtonPressed);
                m_framework.RegisterCommandHandler(m_warnButtonID, this, WarningButtonPressed);
                m_framework.RegisterCommandHandler(m_noteButtonID, this, NoteButtonPressed);
                m_framework.RegisterCommandHandler(m_gotoButtonID, this, GotoButtonPressed);
                m_framework.RegisterCommandHandler(m_detailsButtonID, this, DetailsButtonPressed);

                // Every link except the first starts a new group on the toolbar.
                m_warningsLink.BeginAGroup = true;
                m_notesLink.BeginAGroup = true;
                m_gotoLink.BeginAGroup = true;
                m_detailsLink.BeginAGroup = true;

                CyToolBar toolbar = new CyToolBar(m_framework);
                toolbar.CommandLinks.AddRange(new BarCommandLink[] { 
                                                                   m_errorsLink, 
                                                                   m_warningsLink, 
                                                                   m_notesLink, 
                                                                   m_gotoLink,
                                                                   m_detailsLink});

                toolbar.Dock = DockStyle.Top;

                #region Add View Menu Item

                // The View and Other Windows commands are fetched from the framework and cast,
                // which throws if either is not a popup command.
                CyPopupButtonCommand viewCmd = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.MenuViewId);
                BarPopupButtonLink viewLink = new BarPopupButtonLink(viewCmd);

                CyPopupButtonCommand otherWindowsCmd = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.MenuOtherWindowsId);
                BarPopupButtonLink otherWindowsLink = new BarPopupButtonLink(otherWindowsCmd);

                CyButtonCommand viewErrLinstCmd = CyButtonCommand.Obtain(m_framework, m_viewErrListCommandId, NorleNo.Framework.NoticeWindow.resources.CmdTextViewErrList);
                viewErrLinstCmd.CanCustomizeCreate = false;
                otherWindowsLink.CommandLinks.Add(viewErrLinstCmd.CreateCommandLink());

                viewLink.CommandLinks.Add(otherWindowsLink);

                // A small menu bar holding View > Other Windows > the error-list entry, handed to
                // the framework to merge into its main menu.
                CyMenuBar fileErrorListCommands = new CyMenuBar("Error List");

                fileErrorListCommands.CommandLinks.Add(viewLink);

                m_framework.RequestMenuMerge(fileErrorListCommands);
                #endregion

                // Registered after the menu merge; the handler only activates the window.
                m_framework.RegisterCommandHandler(m_viewErrListCommandId, this, ViewErrListClicked);

                Controls.Add(toolbar);

                m_noticeView.DetailsHelpTopic = "understanding_norleno/framework/Notice_Details.htm";
            }

        }

        /// <summary>
        /// Clicking a count activates the window and turns on that category if it was filtered out.
        /// The toolbar button's Checked state is set to match.
        /// </summary>
        private void m_noteStatusBarPanel_Click(object sender, MouseEventArgs e)
        {
            // Uses UserActivate with no argument, as the other user-driven handlers here do.
            UserActivate();
            if (!DisplayNotes)
            {
                DisplayNotes = true;
                m_noteCmd.Checked = true;
            }
        }

        private void m_warningStatusBarPanel_Click(object sender, MouseEventArgs e)
        {
            UserActivate();
            if (!DisplayWarnings)
            {
                DisplayWarnings = true;
                m_warningsCmd.Checked = true;
            }
        }

        private void m_errorStatusBarPanel_Click(object sender, MouseEventArgs e)
        {
            UserActivate();
            if (!DisplayErrors)
            {
                DisplayErrors = true;
                m_errorsCmd.Checked = true;
            }
        }

        private void ViewErrListClicked(Object sender, CyCommandClickedEventArgs e)
        {
            UserActivate();
        }

        /// <summary>
        /// Clears the selections in each document that holds one of the locations. It passes false,
        /// false to HandleDocLocs, unlike GoToError; a null list is ignored.
        /// </summary>
        private void ClearError(List<CyDocLoc> srcLocs)
        {
            if (null == srcLocs)
            {
                return;
            }
            m_framework.DocLocMgr.HandleDocLocs(srcLocs, false, false, delegate(ICyLocDocument doc, List<CyDocLoc> fileLocs)
                {
                    doc.ClearSelections();
                });
        }

        /// <summary>
        /// A null list is ignored, an empty list shows a warning box saying there is no location,
        /// and otherwise HandleDocLocs (called with true, true) groups the locations by document
        /// and moves each document to its own group.
        /// </summary>
        private void GoToError(List<CyDocLoc> srcLocs)
        {
            if (null == srcLocs) 
            { 
                return; 
            }
            if (srcLocs.Count > 0)
            {
                m_framework.DocLocMgr.HandleDocLocs(srcLocs, true, true, delegate(ICyLocDocument doc, List<CyDocLoc> fileLocs)
                    {
                        doc.GoToLocs(fileLocs);
                    });
            }
            else
            {
                using (CyMessageBox msgBox = new CyMessageBox(String.Empty,
                                                              "The selected notice does not have an associated 'location'.",
                                                              null,
                                                              CyStsMsgType.Warning,
                                                              CyStsMsgResult.OK))
                {
                    msgBox.Text = "Notice Details";

                    msgBox.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Shows the locations in their documents, then sets HighLight on each one; the highlight
        /// toggle handler reads that flag.
        /// </summary>
        private void ShowError(List<CyDocLoc> srcLocs)
        {
            if (null == srcLocs) 
            {
                return;
            }
            m_framework.DocLocMgr.HandleDocLocs(srcLocs, false, false, delegate(ICyLocDocument doc, List<CyDocLoc> fileLocs)
                {
                    doc.ShowLocs(fileLocs);
                });
            foreach (CyDocLoc docLoc in srcLocs)
            {
                docLoc.HighLight = true;
            }
        }

        /// <summary>
        /// Mirrors ShowError: hides the locations in their documents, then clears each HighLight
        /// flag.
        /// </summary>
        private void HideError(List<CyDocLoc> srcLocs)
        {
            if (null == srcLocs)
            {
                return;
            }
            m_framework.DocLocMgr.HandleDocLocs(srcLocs, false, false, delegate(ICyLocDocument doc, List<CyDocLoc> fileLocs)
                {
                    doc.HideLocs(fileLocs);
                });
            foreach (CyDocLoc docLoc in srcLocs)
            {
                docLoc.HighLight = false;
            }
        }

        /// <summary>
        /// Runs on every selection change: it first hides and clears the previous row's locations,
        /// then stores the new row's data and enables or disables the buttons. CurrentRowSources
        /// must not be null, since its Count is read.
        /// </summary>
        void m_noticeView_SelectedItemChanged(object sender, CyNoticeRowsChangedEventArgs e)
        {
            //unhighlights the previous error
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
        /// Toggles highlighting for the row's locations. hidden ends true only if every location is
        /// highlighted and visible only if none is, so with locations A highlighted and B not, both
        /// are false and nothing changes. An empty list leaves both true, so HideError and then
        /// ShowError run on no locations.
        /// </summary>
        void m_noticeView_ShowHideHighLightingCMClicked(object sender, CyNoticeSourcesEventArgs e)
        {
            List<CyDocLoc> docErrorSources = e.DocErrorSources;
            Boolean hidden = true;
            Boolean visible = true;
            foreach (CyDocLoc docErrorSrc in docErrorSources)
            {
                hidden &= docErrorSrc.HighLight;
                visible &= !docErrorSrc.HighLight;
            }

            //unhighlights the previously hightlighted error(s)
            if (hidden)
            {
                HideError(docErrorSources);
            }

            //highlights the currently selected error(s)
            if (visible)
            {
                ShowError(docErrorSources);
            }
        }

        void m_noticeView_GoToErrCMClicked(object sender, CyNoticeSourcesEventArgs e)
        {
            // Same path as the Go To toolbar button, but for the row the context menu was opened
            // on.
            GotoNotice(e.DocErrorSources);
        }

        void m_noticeView_ItemDoubleClicked(object sender, CyNoticeSourcesEventArgs e)
        {
            //go to the error and show the it
            GoToError(e.DocErrorSources);
            // With null old sources this only highlights the new ones, after GoToError has
            // navigated to them.
            ShowNewSources(null, e.DocErrorSources);
        }

        /// <summary>
        /// Unhighlights the old sources before highlighting the new ones; either argument may be
        /// null to skip that step.
        /// </summary>
        void ShowNewSources(List<CyDocLoc> oldSrcs, List<CyDocLoc> newSrcs)
        {
            //clear out the current highlighted error
            if (null != oldSrcs)
            {
                HideError(oldSrcs);
            }
            //Highlight with the new source
            if (null != newSrcs)
            {
                ShowError(newSrcs);
            }
        }

        private void ErrorButtonPressed(Object sender, CyCommandClickedEventArgs e)
        {
            // Copies the command's Checked state into the view's error filter; the warning and
            // note handlers below do the same for their categories.
            CyButtonCommand cmd = (CyButtonCommand)e.Command;

            DisplayErrors = cmd.Checked;
        }

        private void WarningButtonPressed(Object sender, CyCommandClickedEventArgs e)
        {
            CyButtonCommand cmd = (CyButtonCommand)e.Command;

            DisplayWarnings = cmd.Checked;
        }

        private void NoteButtonPressed(Object sender, CyCommandClickedEventArgs e)
        {
            CyButtonCommand cmd = (CyButtonCommand)e.Command;

            DisplayNotes = cmd.Checked;
        }

        private void GotoButtonPressed(Object sender, CyCommandClickedEventArgs e)
        {
            CyButtonCommand cmd = (CyButtonCommand)e.Command;
            // Navigates to the locations stored at the last selection change.
            GotoNotice(m_errorList);
        }

        private void DetailsButtonPressed(object sender, CyCommandClickedEventArgs e)
        {
            CyButtonCommand cmd = (CyButtonCommand)e.Command;
            // Shows the details message stored at the last selection change; the button is
            // disabled while that message is null.
            m_noticeView.DisplayDetails(m_detailsMsg);        
        }

        /// <summary>
        /// Reports the five toolbar commands and the view command as valid for this window and
        /// defers all other IDs to the base class.
        /// </summary>
        public override Boolean IsValid(CyCommandID commandId)
        {
            if (m_noteButtonID == commandId ||
                m_warnButtonID == commandId ||
                m_erroButtonID == commandId ||
                m_gotoButtonID == commandId ||
                m_detailsButtonID == commandId)
            {
                return true;
            }
            else if (commandId == m_viewErrListCommandId)
            {
                return true;
            }
            return base.IsValid(commandId);
        }

        internal IEnumerable<CyStsMsg> DisplayedNotices
        {
            get
            {
                // Passes through the view's currently visible notices, so the filter buttons
                // decide what is included.
                return m_noticeView.GetCurrentlyVisibleErrors;
            }
        }

        #endregion

        #region ErrorWindowBase Implementation

        /// <summary>
        /// Navigates first and then highlights; a null list makes both steps do nothing.
        /// </summary>
        internal void GotoNotice(List<CyDocLoc> docLocs)
        {
            GoToError(docLocs);
            ShowError(docLocs);
        }

        internal void GotoNotice(CyStsMsg notice)
        {
            // Uses the notice's own locations.
            GotoNotice(notice.Locs);
        }

        /// <summary>
        /// Removes the highlighting and then clears the document selections for the given
        /// locations.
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

        protected override void Dispose(Boolean disposing)
        {
            // Managed cleanup runs only on an explicit Dispose, not when called with disposing
            // false.
            if (disposing)
            {
                PerformDispose();
            }
            base.Dispose(disposing);
        }

        #endregion


        private void InitializeComponent()
        {

        }
    }
}
