/*
 * Provides an abstract editor for a table of clocks, with a toolbar to add, delete and edit clocks
 * and, when more than one clock solver exists, a solver-version dropdown. The constructor builds
 * the toolbar links, fills the table, then subscribes to row double-click and start-on-reset
 * events, and Dispose undoes those registrations. Toolbar clicks reach the private handlers
 * through the framework's command handler registry. The framework asks IsValid whether each
 * command is enabled, based on the lock state, the current selection and the clock's scope.
 * GetIdInfo supplies each row's cell values and colour, and subclasses supply the actual add and
 * edit behaviour.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ActiproSoftware.UIStudio.Bar;
using Framework = NorleNo.Framework;
using DB = NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    public abstract class CyClockEditor<T, U> : CyDWRTVEditor<T, U>, Framework.ICyCommandTarget
        where T : class, ICyClockModel
        where U : CyClockTV
    {
        #region Properties
        /// <summary>
        /// Static command IDs shared by every editor instance; IsValid compares incoming command
        /// IDs against these to decide which rule applies.
        /// </summary>
        static private readonly Framework.CyCommandID AddClkId = NorleNo.Framework.CyCommandID.ObtainID("Clock", "Add");
        static private readonly Framework.CyCommandID DeleteClkId = NorleNo.Framework.CyCommandID.ObtainID("Clock", "Delete");
        static private readonly Framework.CyCommandID EditClkId = NorleNo.Framework.CyCommandID.ObtainID("Clock", "Edit");
        static private readonly Framework.CyCommandID ClockSolverLblId = NorleNo.Framework.CyCommandID.ObtainID("Clock", "SolverLbl");

        /// <summary>
        /// Filled once in the constructor with three links, or five when a solver dropdown is
        /// added; exposed through ToolbarLinks and ToolbarLinksCount.
        /// </summary>
        BarCommandLink[] m_toolbarLinks;
        #endregion

        #region Constructors
        /// <summary>
        /// Order matters: the toolbar is built first because CreateCommandLinks reads ResModel for
        /// the solver count, and the event handlers are attached only after the initial data load,
        /// so that load raises no handler calls.
        /// </summary>
        protected CyClockEditor(ICyResourceEditorMgr dwrMgr, Framework.WellaTo framework, U clkTV, CyResourceType type) : base(dwrMgr, framework, type, clkTV)
        {
            //Creates the toolbar icons/buttons
            m_toolbarLinks = CreateCommandLinks();
            //Populates with data
            InitializeData();

            // Add additional events here
            DwrTv.RowDoubleClicked += new EventHandler<CyDWRTVEventArgs>(DwrDgv_RowDoubleClicked);
            DwrTv.StartOnResetChanged += new EventHandler<CyClockStartOnResetEventArgs>(DwrDgv_StartOnResetChanged);
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Only a user-initiated dispose unregisters command handlers and detaches the two table
        /// events, so the framework and the table stop calling back into a disposed editor;
        /// removing a freshly created delegate works because delegates with the same target and
        /// method compare equal.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                Framework.UnregisterAllCommandHandlers(this);
                DwrTv.RowDoubleClicked -= new EventHandler<CyDWRTVEventArgs>(DwrDgv_RowDoubleClicked);
                DwrTv.StartOnResetChanged -= new EventHandler<CyClockStartOnResetEventArgs>(DwrDgv_StartOnResetChanged);
            }
            base.Dispose(wasUser);
        }
        #endregion

        #region Methods
        //Method for creating the toolbar icons/buttons
        private BarCommandLink[] CreateCommandLinks()
        {
            //Set an ImageStrip to the DWR Editor (the toolbar. Found in the main window above the file tabs)
            Framework.CyUniqueID AddedCommandsImageStripId = new Framework.CyUniqueID("CyClockEditor", new Guid("{458E61BB-80F4-4090-8889-88AC416B7FB6}"), "Clock Toolbar Images");
            // The image strip is registered under a fixed unique ID only when absent, so a second
            // editor instance reuses the strip already held by the framework instead of adding it
            // again.
            if (this.Framework.ImageStrips.ContainsKey(AddedCommandsImageStripId) == false)
                this.Framework.ImageStrips.Add(AddedCommandsImageStripId, ralrilor.ClockEditorImages);

            //Build the Add button (from icon/image)
            Framework.CyButtonCommand addClkButton = NorleNo.Framework.CyButtonCommand.Obtain(Framework, AddClkId, ralrilor.AddClkText, 1, AddedCommandsImageStripId);
            addClkButton.CanCustomizeCreate = false;
            addClkButton.ToolTipText = ralrilor.AddClkToolTip;
            BarCommandLink addLink = addClkButton.CreateCommandLink(true);
            addLink.DisplayStyle = BarCommandLinkDisplayStyle.Image;
            // Registering with this editor as target lets the framework route the click through
            // Execute, and lets Dispose remove it through UnregisterAllCommandHandlers.
            this.Framework.RegisterCommandHandler(AddClkId, this, AddClkClicked);

            //Build the delete button (from icon/image)
            Framework.CyButtonCommand delClkButton = NorleNo.Framework.CyButtonCommand.Obtain(Framework, DeleteClkId, ralrilor.DeleteClkText, 3, AddedCommandsImageStripId);
            delClkButton.CanCustomizeCreate = false;
            delClkButton.ToolTipText = ralrilor.DeleteClkToolTip;
            BarCommandLink delLink = delClkButton.CreateCommandLink();
            delLink.DisplayStyle = BarCommandLinkDisplayStyle.Image;
            this.Framework.RegisterCommandHandler(DeleteClkId, this, DeleteClkClicked);

            //Build the edit button (from icon/image)
            Framework.CyButtonCommand editClkButton = NorleNo.Framework.CyButtonCommand.Obtain(Framework, EditClkId, ralrilor.EditClkText, 2, AddedCommandsImageStripId);
            editClkButton.CanCustomizeCreate = false;
            BarCommandLink editLink = editClkButton.CreateCommandLink();
            editLink.DisplayStyle = BarCommandLinkDisplayStyle.Image;
            this.Framework.RegisterCommandHandler(EditClkId, this, EditClkClicked);
            
            //Build the Clock Solver dropdown --  ONLY if there is more than 1 version available
            if (ResModel.NumClockSolvers > 1) return CreateClockSolverDropDown(addLink, delLink, editLink);
            return new BarCommandLink[] { addLink, delLink, editLink };
        }

        /// <summary>
        /// Builds a text label that starts a new toolbar group, followed by a drop-down-list combo
        /// of solver versions, and appends both after the three button links.
        /// </summary>
        private BarCommandLink[] CreateClockSolverDropDown(BarCommandLink addLink, BarCommandLink delLink, BarCommandLink editLink)
        {
            uint numSolvers = ResModel.NumClockSolvers;

            //A single line link that will be presented before/to the left of the dropdown. 
            Framework.CyLabelCommand clockSolverLblCommand = NorleNo.Framework.CyLabelCommand.Obtain(Framework, ClockSolverLblId, ralrilor.ClockSolverLbl);
            clockSolverLblCommand.CanCustomizeCreate = false;
            BarCommandLink lblCmd = clockSolverLblCommand.CreateCommandLink();
            lblCmd.DisplayStyle = BarCommandLinkDisplayStyle.Text;
            lblCmd.BeginAGroup = true;

            //Set up the ClockSolver dropdown
            Framework.CyCommandID clkSolverId = NorleNo.Framework.CyCommandID.ObtainID(CATEGORY, CLK_SOLVER_NAME+numSolvers);
            Framework.CyComboBoxCommand clockSolverCbo = NorleNo.Framework.CyComboBoxCommand.Obtain(Framework, clkSolverId, "Clock solver version");
            clockSolverCbo.CanCustomizeCreate = false;
            clockSolverCbo.Style = BarComboBoxCommandStyle.DropDownList;
            BarCommandLink clkSolverCmd = clockSolverCbo.CreateCommandLink();
            clkSolverCmd.DisplayStyle = BarCommandLinkDisplayStyle.Text;

            //Build the dropdown box
            if (clockSolverCbo.Items.Count == 0)
            {
                for (uint i = 1; i <= numSolvers; ++i)
                {
                    // Labels are 1-based while the combo index is 0-based, so index 0 reads
                    // "Version 1".
                    clockSolverCbo.Items.Add("Version " + i);
                }
            }
            // ActiveClockSolver is used directly as the zero-based index; a value of 2 selects
            // "Version 3". ClockSolverClicked writes the selection back the same way.
            clockSolverCbo.SelectedIndex = ResModel.ActiveClockSolver;
            this.Framework.RegisterCommandHandler(clkSolverId, this, ClockSolverClicked);
            return new BarCommandLink[] { addLink, delLink, editLink, lblCmd, clkSolverCmd };
        }

        //Method called when the clock editor is first opened
        private void InitializeData()
        {
            // Suspending table updates makes the full UpdateData(false) load appear in one
            // refresh; errors are computed only after updates resume.
            DwrTv.SuspendUpdates();
            UpdateData(false);
            DwrTv.ResumeUpdates();
            UpdateErrors();
        }

        private void DwrDgv_RowDoubleClicked(object sender, CyDWRTVEventArgs e)
        {
            // A double-click on an editable cell is left to that cell's own editing; anywhere else
            // in the row it opens the clock in the editor that suits its scope.
            if (!e.EditableCellClicked)
                PutResourceInEditMode(e.Id); //Double-clicked on a clock in the table
        }

        private void DwrDgv_StartOnResetChanged(object sender, CyClockStartOnResetEventArgs e)
        {
            // The event carries a set of clock IDs, so one change can set start-on-reset for
            // several clocks at once.
            ResModel.SetStartOnReset(e.ClkIDs, e.StartOnReset);
        }
        #endregion

        #region Abstract Methods
        // Invoked when a table row is double-clicked, depending on if the clock is a
        // design-wide clock or system clock.
        protected abstract void EditDesignWideClock(string clkID);
        /// <summary>
        /// Subclasses decide how system clocks and new design-wide clocks are edited or added;
        /// PutResourceInEditMode and AddClkClicked only choose which of these to call.
        /// </summary>
        protected abstract void EditSystemClocks(string clkId);
        protected abstract void AddDesignWideClock();
        #endregion

        #region Virtual Methods
        /// <summary>
        /// Fills the per-row dictionary that the table reads by key; it is cleared first so a
        /// reused dictionary holds only this clock's values. Accuracy and tolerance are shown as
        /// percent ranges formatted with "0.###", so up to three decimals.
        /// </summary>
        protected override void GetIdInfo(string id, Dictionary<string, object> info)
        {
            info.Clear();
            info.Add("CanEditStartOnReset", ResModel.GetCanSetStartOnReset(id));
            info.Add("StartOnResetToolTip", ResModel.GetStartOnResetToolTip(id));
            info.Add("StartOnResetColName", ResModel.GetStartedOnReset(id));
            info.Add("ClockName", ResModel.GetClockDisplayName(id));
            info.Add("ActualFreq", ResModel.GetClockActualFreq(id));
            info.Add("DesiredFreq", ResModel.GetClockDesiredFreq(id));
            info.Add("Divider", ResModel.GetClockDivider(id));
            info.Add("AccuracyColName", CyPercentTextBoxHelper.GetPercentRangeDisplay(ResModel.GetClockMinusAccuracyPercent(id),
                                                                                ResModel.GetClockPlusAccuracyPercent(id), "0.###"));
            // Tolerance is shown only when the clock both uses and checks tolerance; otherwise the
            // cell holds "-".
            if (ResModel.GetClockIsToleranceUsed(id) && ResModel.GetClockCheckTolerance(id))
                info.Add("ToleranceColName", CyPercentTextBoxHelper.GetPercentRangeDisplay(ResModel.GetClockMinusTolerancePercent(id),
                                                                                ResModel.GetClockPlusTolerancePercent(id), "0.###"));
            else
                info.Add("ToleranceColName", "-");
            info.Add("InputClock", ResModel.GetSourceDisplayName(id));

            //Sets the color of the clocks in the table and identifies their type.
            DB.CyClockScope clockScope = ResModel.GetClockScope(id);
            // The scope sets the type label and row colour. A design-wide boost pump clock gets
            // its own label and colour, Internal clocks add neither key, and an unrecognised scope
            // gets the Unknown label but no colour.
            switch (clockScope)
            {
                case DB.CyClockScope.System: //Yellow
                    info.Add("ClockType", ralrilor.SystemClockName);
                    info.Add("Color", Color.FromArgb(255, 255, 192));
                    break;
                case DB.CyClockScope.DesignWide:
                    if (ResModel.IsScBoostPumpClk(id))
                    {
                        info.Add("ClockType", ralrilor.BoostClockName);
                        info.Add("Color", Color.FromArgb(255, 255, 225));
                    }
                    else
                    {
                        info.Add("ClockType", ralrilor.DesignWideClockName);
                        info.Add("Color", Color.FromArgb(179, 193, 214));
                    }
                    break;
                case DB.CyClockScope.Instance: //Grey
                    info.Add("ClockType", ralrilor.Local);
                    info.Add("Color", Color.FromArgb(232, 235, 241));
                    break;
                case DB.CyClockScope.Internal:
                    break;
                default:
                    info.Add("ClockType", ralrilor.Unknown);
                    break;
            }
        }

        /// <summary>
        /// Error text is attached only to the ClockName column; every other column gets an empty
        /// string, so messages show once per row.
        /// </summary>
        protected override string GetErrorMsg(string id, string colName)
        {
            if (colName == "ClockName")
                return ResModel.GetErrorMsg(id);
            else
                return String.Empty;
        }

        /// <summary>
        /// Same rule as GetErrorMsg: warnings appear only in the ClockName column.
        /// </summary>
        protected override string GetWarningMsg(string id, string colName)
        {
            if (colName == "ClockName")
                return ResModel.GetWarningMsg(id);
            else
                return String.Empty;
        }
        #endregion

        #region Toolbar Event Methods
        //Methods called when toolbar icon is pressed
        private void AddClkClicked(object sender, Framework.CyCommandClickedEventArgs e)
        {
            AddDesignWideClock();
        }

        private void DeleteClkClicked(object sender, Framework.CyCommandClickedEventArgs e)
        {
            // IsValid enables Delete only when the editor is unlocked and a non-empty selection is
            // removable, so this handler relies on that check instead of testing the selection
            // itself.
            string clkId = DwrTv.GetSelectedId();
            ResModel.RemoveClock(clkId);  
        }

        private void EditClkClicked(object sender, Framework.CyCommandClickedEventArgs e)
        {
            string clkId = DwrTv.GetSelectedId();
            PutResourceInEditMode(clkId);
        }

        private void ClockSolverClicked(object sender, Framework.CyCommandClickedEventArgs e)
        {
            // The command that raised this event is the solver combo registered in
            // CreateClockSolverDropDown, so the cast takes its selected index and stores it as the
            // active solver.
            ResModel.ActiveClockSolver = ((Framework.CyComboBoxCommand)e.Command).SelectedIndex;
        }
        #endregion

        #region Public Methods
        #region Comapre Methods
        /// <summary>
        /// Unknown IDs are ignored. System clocks open even when the editor is locked; design-wide
        /// clocks open only when unlocked and not a boost pump clock; an instance clock cannot be
        /// edited here, so the editor jumps to its instance in the schematic and raises that
        /// instance's configure command. Any other scope does nothing.
        /// </summary>
        protected void PutResourceInEditMode(string id)
        {
            if (ResModel.IsKnownClockID(id))
            {
                switch (ResModel.GetClockScope(id))
                {
                    case DB.CyClockScope.System:
                        EditSystemClocks(id);
                        break;

                    case DB.CyClockScope.DesignWide:
                        //utilize normal rules for Design Wide resources
                        if (Locked || ResModel.IsScBoostPumpClk(id))
                            return;

                        EditDesignWideClock(id);
                        break;

                    case DB.CyClockScope.Instance:
                        //if it's an instance clock, all you can do is configure the instance
                        GoToInstInSchematic(ResModel.GetInstance(id));
                        Framework.RaiseCommand(DB.CyInstShape.ConfigureId);
                        break;
                }
            }
        }

        /// <summary>
        /// The framework calls this with the handler registered for a command, and the handler is
        /// invoked directly on the calling thread.
        /// </summary>
        public void Execute(EventHandler<Framework.CyCommandClickedEventArgs> handler, object sender,
                            Framework.CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        /// <summary>
        /// Returns false for every command while this is not the selected editor. Add, the solver
        /// label and any solver combo are enabled only when unlocked, and Delete needs an unlocked
        /// editor and a removable selected clock.
        /// </summary>
        public bool IsValid(Framework.CyCommandID commandId)
        {
            bool valid = false;
            if (IsSelectedEditor())
            {
                if (commandId == AddClkId || commandId == ClockSolverLblId ||
                    (commandId.Category == CATEGORY && commandId.Name.StartsWith(CLK_SOLVER_NAME)))
                {
                    valid = !Locked;
                }
                else if (commandId == DeleteClkId)
                {
                    if (Locked)
                        return false;

                    String selectedId = DwrTv.GetSelectedId();

                    if (!String.IsNullOrEmpty(selectedId))
                    {
                        return ResModel.IsClockRemovable(selectedId);
                    }
                    return false;
                }
                else if (commandId == EditClkId)
                {
                    // Besides returning the enabled state, this branch sets the command caption:
                    // when locked, a selected system clock shows the View text and an instance
                    // clock the Edit text; every other case restores the Edit text.
                    BarCommand cmd = this.Framework.GetCommand(EditClkId);
                    string selectedId = DwrTv.GetSelectedId();

                    //if designer is locked, i.e. we're in built in edit mode, frequency editor
                    // is all they get to see and modify
                    if (Locked && !String.IsNullOrEmpty(selectedId))
                    {
                        DB.CyClockScope clockScope = ResModel.GetClockScope(selectedId);

                        // Locked with an instance clock selected: editing stays enabled because
                        // PutResourceInEditMode only navigates to the instance and configures it.
                        if (clockScope == DB.CyClockScope.Instance)
                        {
                            if (cmd.Text == ralrilor.ViewClkText)
                                cmd.Text = ralrilor.EditClkText;
                            return true;
                        }
                        // Locked with a system clock selected: enabled, but the caption says View.
                        if (clockScope == DB.CyClockScope.System)
                        {
                            if (cmd.Text == ralrilor.EditClkText)
                                cmd.Text = ralrilor.ViewClkText;
                            return true;
                        }
                        else //Can't select anything else when in read-only mode
                        {
                            if (cmd.Text == ralrilor.ViewClkText)
                                cmd.Text = ralrilor.EditClkText;
                            return false;
                        }
                    }
                    else //In regular mode (Not read-only)
                    {
                        if (cmd.Text == ralrilor.ViewClkText)
                            cmd.Text = ralrilor.EditClkText;
                        if (!String.IsNullOrEmpty(selectedId)) //Make sure a clock is selected
                        {
                            // Unlocked: any selected clock except a boost pump clock can be
                            // edited; with no selection Edit is disabled.
                            return (!ResModel.IsScBoostPumpClk(selectedId)); //Boost clk/pump clk can be only shown
                        }
                        return false;
                    }
                }
            }
            return valid;
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Positions of the toolbar images within the clock image strip; the numbers passed to
        /// CyButtonCommand.Obtain use the same values.
        /// </summary>
        private const int ClkImageIndex = 0;
        private const int AddClkImageIndex = 1;
        private const int EditClkImageIndex = 2;
        private const int DeleteClkImageIndex = 3;

        private const string CATEGORY = "Clock";

        /// <summary>
        /// Prefix of every solver combo command name; the solver count is appended to it in
        /// CreateClockSolverDropDown.
        /// </summary>
        const string CLK_SOLVER_NAME = "SolverCbo";

        #region ICyDwrEditor Overrides
        public override IEnumerable<BarCommandLink> ToolbarLinks
        {
            get { return m_toolbarLinks; }
        }

        public override int ToolbarLinksCount
        {
            get { return m_toolbarLinks.Length; }
        }

        protected override IEnumerable<string> Ids
        {
            // The table lists only the clock IDs the model reports as configurable, and each of
            // them is passed to GetIdInfo.
            get { return ResModel.ConfigurableClockIDs; }
        }

        public override Image ResourceImage
        {
            get { return ralrilor.ClockImage; }
        }

        public override string HelpTopic
        {
            get { return "GDE/Clock_Editor.htm"; }
        }

        protected override string GoToLocsColumnName
        {
            get { return "ClockName"; }
        }
        #endregion
        #endregion
    }
}
