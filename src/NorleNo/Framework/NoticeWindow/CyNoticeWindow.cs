/*
 * Hosts the error list as a dockable tool window: a notice control that lists messages, a toolbar
 * of filter and navigation commands, and three status-bar panels showing error, warning and note
 * counts. The application's message manager pushes notices through a display adapter, and the
 * adapter calls back here to refresh the counts, bring the window forward, or redraw the list.
 * Toolbar commands and status-bar clicks set the control's filters through the Display*
 * properties. Selecting a row caches its source locations and details for the Goto and Details
 * buttons. Goto and double-click open those locations in their documents and mark them
 * highlighted, and the context menu toggles that highlighting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ActiproSoftware.ComponentModel;
using ActiproSoftware.UIStudio.Bar;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Framework.NoticeWindow
{
  public class CyNoticeWindow : CyToolWindow, ICyCommandTarget
  {
    #region Constants

    /// <summary>
    /// Positions of the error, warning and note icons in the image strip that InitToolWindow
    /// registers; they are passed to CyButtonCommand.Obtain.
    /// </summary>
    private const int ErrImageIndex = 0;
    private const int WarningImageIndex = 1;
    private const int InfoImageIndex = 2;

    private static readonly System.Guid m_imgsGuid = new System.Guid("{22B1EA8E-4D36-4122-9EF8-A4C8541273A2}");

    private static readonly CyCommandID m_erroButtonID = CyCommandID.ObtainID("Error List", "Errors");
    private static readonly CyCommandID m_warnButtonID = CyCommandID.ObtainID("Error List", "Warnings");
    private static readonly CyCommandID m_noteButtonID = CyCommandID.ObtainID("Error List", "Notes");
    private static readonly CyCommandID m_projectFilteringID = CyCommandID.ObtainID("Error List", "Project Filtering");
    private static readonly CyCommandID m_gotoButtonID = CyCommandID.ObtainID("Error List", "GoTo");
    private static readonly CyCommandID m_detailsButtonID = CyCommandID.ObtainID("Error List", "Details");
    private static readonly CyCommandID m_viewErrListCommandId = CyCommandID.ObtainID(resources.ViewCategory, resources.ErrorList);

    #endregion
    #region Members

    private WellaTo m_framework;
    private CyButtonCommand m_errorsCmd;
    private CyButtonCommand m_warningsCmd;
    private CyButtonCommand m_noteCmd;
    private CyComboBoxCommand m_projectFilteringCmd;
    /// <summary>
    /// Item positions returned by Items.Add for the two combo entries, so the combo selection and
    /// DisplayAllWorkspace can be mapped to each other without comparing text.
    /// </summary>
    private int m_projectFilteringWkspIndex;
    private int m_projectFilteringActivePrjIndex;
    private CyButtonCommand m_gotoCmd;
    private CyButtonCommand m_detailsCmd;

    private BarCommandLink m_errorsLink;
    private BarCommandLink m_warningsLink;
    private BarCommandLink m_notesLink;
    private BarCommandLink m_projectFilteringLink;
    private BarCommandLink m_gotoLink;
    private BarCommandLink m_detailsLink;

    private CyNoticeControl m_noticeView;
    private CyStsMsgDispNoticeAdapter m_adapter;

    // Status Bar
    private CyStatusBarPermanentMessageSection m_statusBarMsg;
    private ActiproSoftware.UIStudio.Bar.StatusBarLabelPanel m_errorStatusBarPanel, m_warningStatusBarPanel, m_noteStatusBarPanel;

    /// <summary>
    /// Source locations and details of the currently selected row, cached by
    /// m_noticeView_SelectedItemChanged for the Goto and Details buttons.
    /// </summary>
    private List<CyDocLoc> m_errorList;
    private CyStsMsg m_detailsMsg;

    #endregion

    public CyNoticeWindow(WellaTo framework, CyUniqueID key, string text) : base(framework, key, text)
    {
      InitializeComponent();

      m_framework = framework;

      AddHelp("build/Error_List_Window.htm");

      CreateControl();

      // The view, toolbar, status bar and menu entries are built only in graphical mode; otherwise
      // m_noticeView stays null and the adapter below is given null.
      if (CyApp.GetCurrentApp().IsGraphical)
      {
        CyOutputPlugin outputWnd = CyOutputPlugin.GetAppPlugin();

        // The default dock info must be set before the window is shown, and RequestVisible comes
        // after InitToolWindow so the window is fully built when it appears.
        GlobalDefaultDockInfo = new CyDefaultDockInfo(outputWnd.OutputWindow, ActiproSoftware.UIStudio.Dock.DockOperationType.DockTop);
        InitToolWindow();

        m_framework.RequestVisible(this);
      }

      // The adapter is created after InitToolWindow so it receives the constructed control; the
      // three hooks are its only ways of reaching back into this window.
      m_adapter = new CyStsMsgDispNoticeAdapter(m_noticeView, AdapterUpdateHook, AdapterFocusHook, AdapterRefreshHook);
      CyApp.CurrentMsgMgr.AddUnattenedDisplay(m_adapter);
    }

    private void AdapterUpdateHook()
    {
      this.UpdateFilterButtonsAndStatusBarText();
    }

    private void AdapterFocusHook()
    {
      this.UserActivate(false);
    }

    private void AdapterRefreshHook()
    {
      // Guards the case where the view was never built (non-graphical mode) or was already
      // released by PerformDispose.
      if (m_noticeView != null)
      {
        m_noticeView.RefreshAllNotices();
      }
    }

    private void PerformDispose()
    {
      // Unregisters the adapter first so no further notices reach a view that is about to be
      // disposed.
      CyApp.CurrentMsgMgr.RemoveUnattendedDisplay(m_adapter);
      if ((CyApp.GetCurrentApp().IsGraphical))
      {
        m_noticeView.ItemDoubleClicked -= new EventHandler<CyNoticeSourcesEventArgs>(m_noticeView_ItemDoubleClicked);
        m_noticeView.ShowHideHighLightingCMClicked -= new EventHandler<CyNoticeSourcesEventArgs>(m_noticeView_ShowHideHighLightingCMClicked);
        m_noticeView.GoToErrCMClicked -= new EventHandler<CyNoticeSourcesEventArgs>(m_noticeView_GoToErrCMClicked);
        m_noticeView.Dispose();
        // Nulling the view makes AdapterRefreshHook a no-op if it is called after disposal.
        m_noticeView = null;
      }
    }

    internal bool DisplayErrors
    {
      get { return m_noticeView.ShowErrors; }
      set 
      {
        m_noticeView.ShowErrors = value;
      }
    }

    internal bool DisplayWarnings
    {
      get { return m_noticeView.ShowWarnings; }
      set 
      {   
        m_noticeView.ShowWarnings = value;
      }
    }

    internal bool DisplayNotes
    {
      get { return m_noticeView.ShowNotes; }
      set
      {
        m_noticeView.ShowNotes = value;
      }
    }

    /// <summary>
    /// Setting this also moves the project combo to the matching entry, e.g. false selects
    /// m_projectFilteringActivePrjIndex; the index check skips assigning SelectedIndex when the
    /// combo is already there, as it is when the change came from ProjectFilteringChanged.
    /// </summary>
    internal bool DisplayAllWorkspace
    {
      get { return m_noticeView.ShowAllWorkspace; }
      set
      {
        m_noticeView.ShowAllWorkspace = value;
        int itemIndex = value ? m_projectFilteringWkspIndex : m_projectFilteringActivePrjIndex;
        if (m_projectFilteringCmd != null && m_projectFilteringCmd.SelectedIndex != itemIndex)
          m_projectFilteringCmd.SelectedIndex = itemIndex;
      }
    }

    /// <summary>
    /// Needs InitToolWindow to have run, since it writes to the links and panels it creates. Each
    /// text is the count, a space and the label, e.g. 3 errors gives "3 " followed by
    /// resources.Errors; a panel turns gray when its count is zero.
    /// </summary>
    public void UpdateFilterButtonsAndStatusBarText()
    {
      string errorMessage = string.Format("{0} {1}", m_noticeView.ErrorCount, resources.Errors);
      string warningMessage = string.Format("{0} {1}", m_noticeView.WarningCount, resources.Warnings);
      string noteMessage = string.Format("{0} {1}", m_noticeView.NoteCount, resources.Notes);

      m_errorsLink.Text = errorMessage;
      m_warningsLink.Text = warningMessage;
      m_notesLink.Text = noteMessage;

      m_errorStatusBarPanel.Text = errorMessage;
      m_warningStatusBarPanel.Text = warningMessage;
      m_noteStatusBarPanel.Text = noteMessage;

      // Red Color
      if (m_noticeView.ErrorCount > 0)
        m_errorStatusBarPanel.ForeColor = Color.Red;
      else
        m_errorStatusBarPanel.ForeColor = Color.Gray;

      // Brown
      if (m_noticeView.WarningCount > 0)
        m_warningStatusBarPanel.ForeColor = Color.SaddleBrown;
      else
        m_warningStatusBarPanel.ForeColor = Color.Gray;

      // Dim Blue
      if (m_noticeView.NoteCount > 0)
        m_noteStatusBarPanel.ForeColor = Color.Navy;
      else
        m_noteStatusBarPanel.ForeColor = Color.Gray;
    }

    private void InitToolWindow()
    {
      m_noticeView = new CyNoticeControl();
      m_noticeView.Dock = DockStyle.Fill;
      m_noticeView.ItemDoubleClicked += new EventHandler<CyNoticeSourcesEventArgs>(m_noticeView_ItemDoubleClicked);
      m_noticeView.ShowHideHighLightingCMClicked += new EventHandler<CyNoticeSourcesEventArgs>(m_noticeView_ShowHideHighLightingCMClicked);
      m_noticeView.GoToErrCMClicked += new EventHandler<CyNoticeSourcesEventArgs>(m_noticeView_GoToErrCMClicked);
      m_noticeView.SelectedItemChanged += new EventHandler<CyNoticeRowsChangedEventArgs>(m_noticeView_SelectedItemChanged);
      this.Controls.Add(m_noticeView);

      // The section is asked for three panels, read here in order as error, warning and note; each
      // is cast to a label panel so its text and color can be set.
      m_statusBarMsg = new CyStatusBarPermanentMessageSection(m_framework, 3);
      List<ActiproSoftware.UIStudio.Bar.StatusBarLabelPanel> panels = new List<ActiproSoftware.UIStudio.Bar.StatusBarLabelPanel>();
      foreach (ActiproSoftware.UIStudio.Bar.StatusBarPanel innerP in m_statusBarMsg.Panels)
      {
        panels.Add((ActiproSoftware.UIStudio.Bar.StatusBarLabelPanel)innerP);
      }

      m_errorStatusBarPanel = panels[0];
      m_warningStatusBarPanel = panels[1];
      m_noteStatusBarPanel = panels[2];
      m_errorStatusBarPanel.ToolTipText = resources.StatusBarErrToolTip;
      m_warningStatusBarPanel.ToolTipText = resources.StatusBarWarningToolTip;
      m_noteStatusBarPanel.ToolTipText = resources.StatusBarNoteToolTip;
      m_errorStatusBarPanel.Click += new MouseEventHandler(m_errorStatusBarPanel_Click);
      m_warningStatusBarPanel.Click += new MouseEventHandler(m_warningStatusBarPanel_Click);
      m_noteStatusBarPanel.Click += new MouseEventHandler(m_noteStatusBarPanel_Click);

      // Create the command toolbar
      CyUniqueID imgsId = new CyUniqueID("Error Window", m_imgsGuid, "Error Window Images");
      // The strip is registered under a fixed id, so the check keeps a second window from adding
      // the same key twice.
      if (!m_framework.ImageStrips.ContainsKey(imgsId))
      {
        m_framework.ImageStrips.Add(imgsId, resources.ErrWindowImages);
      }

      // Each filter button starts checked, and the matching Display* property is set to true right
      // away, so the button state and the view filter agree from the start.
      m_errorsCmd = CyButtonCommand.Obtain(m_framework, m_erroButtonID, resources.Errors, ErrImageIndex, imgsId);
      m_errorsCmd.CanCustomizeCreate = false;
      m_errorsCmd.Checkable = true;
      m_errorsCmd.Checked = true;
      m_errorsCmd.ToolTipText = resources.ErrorButtonToolTip;
      DisplayErrors = true;

      m_warningsCmd = CyButtonCommand.Obtain(m_framework, m_warnButtonID, resources.Warnings, WarningImageIndex, imgsId);
      m_warningsCmd.CanCustomizeCreate = false;
      m_warningsCmd.Checkable = true;
      m_warningsCmd.Checked = true;
      m_warningsCmd.ToolTipText = resources.WarningButtonToolTip;
      DisplayWarnings = true;

      m_noteCmd = CyButtonCommand.Obtain(m_framework, m_noteButtonID, resources.Notes, InfoImageIndex, imgsId);
      m_noteCmd.CanCustomizeCreate = false;
      m_noteCmd.Checkable = true;
      m_noteCmd.Checked = true;
      m_noteCmd.ToolTipText = resources.NotesButtonToolTip;
      DisplayNotes = true;

      m_projectFilteringCmd = CyComboBoxCommand.Obtain(m_framework, m_projectFilteringID, resources.ShowAllWorkspace);
      m_projectFilteringCmd.CanCustomizeCreate = false;
      m_projectFilteringCmd.Style = BarComboBoxCommandStyle.DropDownList;
      m_projectFilteringCmd.Width = 130;
      m_projectFilteringWkspIndex = m_projectFilteringCmd.Items.Add(resources.ShowAllWorkspace);
      m_projectFilteringActivePrjIndex = m_projectFilteringCmd.Items.Add(resources.ShowActiveProject);
      m_projectFilteringCmd.ToolTipText = resources.ProjectFilteringComboBoxToolTip;
      // Set only after both combo items exist, so the setter can select the workspace entry by its
      // index.
      DisplayAllWorkspace = true;

      m_gotoCmd = CyButtonCommand.Obtain(m_framework, m_gotoButtonID, resources.Goto);
      m_gotoCmd.CanCustomizeCreate = false;
      m_gotoCmd.ToolTipText = resources.GotoButtonToolTip;

      m_detailsCmd = CyButtonCommand.Obtain(m_framework, m_detailsButtonID, resources.Details);
      m_detailsCmd.CanCustomizeCreate = false;
      m_detailsCmd.ToolTipText = resources.DetailsButtonToolTip;

      m_errorsLink = m_errorsCmd.CreateCommandLink();
      m_errorsLink.DisplayStyle = BarCommandLinkDisplayStyle.CheckBoxTextOnly;

      m_warningsLink = m_warningsCmd.CreateCommandLink();
      m_warningsLink.DisplayStyle = BarCommandLinkDisplayStyle.CheckBoxTextOnly;

      m_notesLink = m_noteCmd.CreateCommandLink();
      m_notesLink.DisplayStyle = BarCommandLinkDisplayStyle.CheckBoxTextOnly;

      m_projectFilteringLink = m_projectFilteringCmd.CreateCommandLink();
      m_projectFilteringLink.DisplayStyle = BarCommandLinkDisplayStyle.Text;

      m_gotoLink = m_gotoCmd.CreateCommandLink();
      m_gotoLink.DisplayStyle = BarCommandLinkDisplayStyle.Text;
      // Goto and Details stay disabled until a row is selected; m_noticeView_SelectedItemChanged
      // enables them.
      m_gotoLink.Enabled = DefaultableBoolean.False;

      m_detailsLink = m_detailsCmd.CreateCommandLink();
      m_detailsLink.DisplayStyle = BarCommandLinkDisplayStyle.Text;
      m_detailsLink.Enabled = DefaultableBoolean.False;

      // Runs after the links exist, because it overwrites their text with the current counts.
      UpdateFilterButtonsAndStatusBarText();

      m_framework.RegisterCommandHandler(m_erroButtonID, this, ErrorButtonPressed);
      m_framework.RegisterCommandHandler(m_warnButtonID, this, WarningButtonPressed);
      m_framework.RegisterCommandHandler(m_noteButtonID, this, NoteButtonPressed);
      m_framework.RegisterCommandHandler(m_projectFilteringID, this, ProjectFilteringChanged);
      m_framework.RegisterCommandHandler(m_gotoButtonID, this, GotoButtonPressed);
      m_framework.RegisterCommandHandler(m_detailsButtonID, this, DetailsButtonPressed);


      // Set group flags
      m_errorsLink.BeginAGroup = true;
      m_warningsLink.BeginAGroup = true;
      m_notesLink.BeginAGroup = true;
      m_projectFilteringLink.BeginAGroup = true;
      m_gotoLink.BeginAGroup = true;
      m_detailsLink.BeginAGroup = true;

      CyToolBar commandTB = new CyToolBar(m_framework);
      // The project filter link is placed first on the toolbar, ahead of the three count
      // checkboxes.
      commandTB.CommandLinks.AddRange(new BarCommandLink[] { m_projectFilteringLink, m_errorsLink, m_warningsLink, m_notesLink, m_gotoLink, m_detailsLink });
      commandTB.Dock = DockStyle.Top;

      // Create a View Popup Button link with a menu item for the Error window
      CyPopupButtonCommand viewBtn = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.MenuViewId);
      // Builds View > Other Windows > Error List as a menu fragment and hands it to the framework
      // to merge, so the window can be reopened from the main menu.
      BarPopupButtonLink viewLink = new BarPopupButtonLink(viewBtn);

      CyPopupButtonCommand otherWindowsBtn = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.MenuOtherWindowsId);
      BarPopupButtonLink otherWindowsLink = new BarPopupButtonLink(otherWindowsBtn);

      CyButtonCommand openBtnCmd = CyButtonCommand.Obtain(m_framework, m_viewErrListCommandId, resources.CmdTextViewErrList);
      openBtnCmd.CanCustomizeCreate = false;
      BarCommandLink buttonLink = openBtnCmd.CreateCommandLink();
      otherWindowsLink.CommandLinks.Add(buttonLink);

      viewLink.CommandLinks.Add(otherWindowsLink);

      CyMenuBar menuBar = new CyMenuBar("Error List");
      menuBar.CommandLinks.Add(viewLink);
      m_framework.RequestMenuMerge(menuBar);

      m_framework.RegisterCommandHandler(m_viewErrListCommandId, this, ViewErrListClicked);

      // Added after the Fill-docked view; WinForms lays out the later-added control first, so the
      // toolbar takes the top strip and the view fills the rest.
      this.Controls.Add(commandTB);


      m_noticeView.DetailsHelpTopic = "understanding_norleno/framework/Notice_Details.htm";
    }

    /// <summary>
    /// A status-bar click brings the window forward and turns on that kind's filter if it was off.
    /// It sets the view property and checks the matching toolbar button so both stay in step.
    /// </summary>
    void m_noteStatusBarPanel_Click(object sender, MouseEventArgs e)
    {
      this.UserActivate();
      if (!DisplayNotes)
        DisplayNotes = true;
      m_noteCmd.Checked = true;
    }

    /// <summary>
    /// Same steps as the note panel, for warnings.
    /// </summary>
    void m_warningStatusBarPanel_Click(object sender, MouseEventArgs e)
    {
      this.UserActivate();
      if (!DisplayWarnings)
        DisplayWarnings = true;
      m_warningsCmd.Checked = true;
    }

    /// <summary>
    /// Same steps as the note panel, for errors.
    /// </summary>
    void m_errorStatusBarPanel_Click(object sender, MouseEventArgs e)
    {      
      this.UserActivate();
      if (!DisplayErrors)
        DisplayErrors = true;
      m_errorsCmd.Checked = true;
    }

    private void ViewErrListClicked(object sender, CyCommandClickedEventArgs e)
    {
      this.UserActivate();
    }

    /// <summary>
    /// A null list does nothing. An empty list means the notice has no location, so an
    /// informational box says so. Otherwise the framework's location manager hands each document
    /// its own locations to go to.
    /// </summary>
    private void GoToError(List<CyDocLoc> srcLocs)
    {
      if (srcLocs == null)
      {
        return;
      }
        
      if (srcLocs.Count > 0)
      {
        m_framework.DocLocMgr.HandleDocLocs(srcLocs, true, true,
          (ICyLocDocument doc, List<CyDocLoc> fileLocs) => { doc.GoToLocs(fileLocs); });
      }
      else
      {
        using (CyMessageBox box = new CyMessageBox(string.Empty, "The selected notice does not have an associated 'location'.", null, CyStsMsgType.Informative))
        {
          box.Text = "Notice Details";
          box.ShowDialog();
        }
      }
    }

    private void ShowError(List<CyDocLoc> srcLocs)
    {
      if (srcLocs == null)
      {
        return;
      }

      // Unlike GoToError, this passes false for both flags and asks each document only to show the
      // locations; afterwards every location's HighLight flag is set, which the context-menu
      // toggle reads.
      m_framework.DocLocMgr.HandleDocLocs(srcLocs, false, false, 
        (ICyLocDocument doc, List<CyDocLoc> fileLocs) => { doc.ShowLocs(fileLocs); });
      foreach (CyDocLoc loc in srcLocs)
      {
        loc.HighLight = true;
      }
    }

    private void HideError(List<CyDocLoc> srcLocs)
    {
      if (srcLocs == null)
      {
        return;
      }

      // Mirror of ShowError: the documents hide the locations and each HighLight flag is cleared.
      m_framework.DocLocMgr.HandleDocLocs(srcLocs, false, false, 
        (ICyLocDocument doc, List<CyDocLoc> fileLocs) => { doc.HideLocs(fileLocs); });
      foreach (CyDocLoc loc in srcLocs)
      {
        loc.HighLight = false;
      }
    }

    private void m_noticeView_SelectedItemChanged(object sender, CyNoticeRowsChangedEventArgs e)
    {
      // Clears the highlighting left by the previously selected row before switching to the new
      // one.
      if (e.PreviousRowSources != null)
        HideNotice(e.PreviousRowSources);

      m_errorList = e.CurrentRowSources;
      m_detailsMsg = e.DetailsMsg;

      // Relies on CurrentRowSources being non-null. Goto is enabled only when the row has at least
      // one location, and Details only when it has a details message.
      if (m_errorList.Count > 0)
        m_gotoLink.Enabled = DefaultableBoolean.True;
      else 
        m_gotoLink.Enabled = DefaultableBoolean.False;

      if (m_detailsMsg != null)
        m_detailsLink.Enabled = DefaultableBoolean.True;
      else
        m_detailsLink.Enabled = DefaultableBoolean.False;
    }

    private void m_noticeView_ShowHideHighLightingCMClicked(object sender, CyNoticeSourcesEventArgs e)
    {
      // First we need to know whether we are dealing with mixed selection
      List<CyDocLoc> errorSrcs = e.DocErrorSources;
      // Both flags start true and each location can clear one of them. Example: one highlighted
      // and one plain location clear both, so a mixed selection is left unchanged. An empty list
      // keeps both true, so HideError and then ShowError run on nothing.
      bool allShowing = true;
      bool allHidden = true;
      foreach (CyDocLoc loc in errorSrcs)
      {
        allShowing = allShowing && loc.HighLight;
        allHidden = allHidden && !loc.HighLight;
      }

      // Then we need to process it
      if (allShowing)
      {
        HideError(errorSrcs);
      }
      if (allHidden)
      {
        ShowError(errorSrcs);
      }
    }

    private void m_noticeView_GoToErrCMClicked(object sender, CyNoticeSourcesEventArgs e)
    {
      GotoNotice(e.DocErrorSources);
    }

    private void m_noticeView_ItemDoubleClicked(object sender, CyNoticeSourcesEventArgs e)
    {
      // Opens the locations and then highlights them; passing null as the old list means nothing
      // is hidden first.
      GoToError(e.DocErrorSources);
      ShowNewSources(null, e.DocErrorSources);
    }

    private void ShowNewSources(List<CyDocLoc> oldSrcs, List<CyDocLoc> newSrcs)
    {
      if (oldSrcs != null)
        HideError(oldSrcs);
      if (newSrcs != null)
        ShowError(newSrcs);
    }

    #region Command Handling

    private void ErrorButtonPressed(object sender, CyCommandClickedEventArgs e)
    {
      // Get the command button
      CyButtonCommand btn = (CyButtonCommand)e.Command;
      // Copies the button's Checked state into the view filter, so the toolbar button stays the
      // source of truth for the filter.
      DisplayErrors = btn.Checked;
    }

    private void WarningButtonPressed(object sender, CyCommandClickedEventArgs e)
    {
      // Get the command button
      CyButtonCommand btn = (CyButtonCommand)e.Command;
      DisplayWarnings = btn.Checked;
    }

    private void NoteButtonPressed(object sender, CyCommandClickedEventArgs e)
    {
      // Get the command button
      CyButtonCommand btn = (CyButtonCommand)e.Command;
      DisplayNotes = btn.Checked;
    }

    private void ProjectFilteringChanged(object sender, CyCommandClickedEventArgs e)
    {
      CyComboBoxCommand projectFiltering = (CyComboBoxCommand)e.Command;
      // Any selection other than the workspace entry turns workspace-wide display off. The setter
      // then finds the combo already on that index and leaves it alone.
      DisplayAllWorkspace = (projectFiltering.SelectedIndex == m_projectFilteringWkspIndex);
    }

    private void GotoButtonPressed(object sender, CyCommandClickedEventArgs e)
    {
      GotoNotice(m_errorList);
    }

    private void DetailsButtonPressed(object sender, CyCommandClickedEventArgs e)
    {
      // m_detailsMsg may be null if no row has been selected; the Details link stays disabled in
      // that case.
      m_noticeView.DisplayDetails(m_detailsMsg);
    }

    public override bool IsValid(CyCommandID commandId)
    {
      // Claims the six toolbar commands and the View menu entry registered in InitToolWindow;
      // every other command is left to the base window.
      if (m_noteButtonID == commandId || m_warnButtonID == commandId ||
        m_erroButtonID == commandId || m_projectFilteringID == commandId ||
        m_gotoButtonID == commandId || m_detailsButtonID == commandId)
      {
        return true;
      }

      if (commandId == m_viewErrListCommandId)
        return true;

      return base.IsValid(commandId);
    }

    #endregion

    internal IEnumerable<CyStsMsg> DisplayedNotices
    {
      get
      {
        return m_noticeView.GetCurrentlyVisibleErrors;
      }
    }

    /// <summary>
    /// Navigates first and then highlights, so the locations are marked after the documents have
    /// been opened.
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

    internal void HideNotice(List<CyDocLoc> docLocs)
    {
      HideError(docLocs);
    }

    /// <summary>
    /// Uses the notice's own location list, as GotoNotice(CyStsMsg) does.
    /// </summary>
    internal void HideNotice(CyStsMsg msg)
    {
      HideNotice(msg.Locs);
    }

    protected override void Dispose(bool disposing)
    {
      // Cleanup of the view and adapter runs only on explicit disposal, not from the finalizer
      // path.
      if (disposing) 
      {
        this.PerformDispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
    }
  }
}
