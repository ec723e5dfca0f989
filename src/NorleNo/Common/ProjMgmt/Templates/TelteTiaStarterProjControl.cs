/*
 * Builds a starter-project page whose project name, location, workspace action and workspace name
 * fields update one another. The constructor pairs the workspace name box with the project name
 * box, subscribes three change handlers, fills the action combo from the current workspace and
 * then runs a first name update. After that, a location change updates the workspace name and then
 * the project name. An action change updates the location, the workspace name and then the project
 * name. A workspace name change updates only the project name. ResetState takes an optional action
 * to force, and SaveSettings persists the location through OkClickedUpdate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Templates
{
    /// <summary>
    /// New-project page for a starter template: keeps project name, location, workspace action and
    /// workspace name in step as any one of them changes.
    /// </summary>
    class TelteTiaStarterProjControl : UserControl
    {
        #region Data

        private readonly CyPrjType m_prjType;
        private readonly String m_nameTemplate;
        /// <summary>
        /// Passed to the combo box in the constructor and again on each ResetState to rebuild the
        /// list of actions.
        /// </summary>
        private readonly IEnumerable<CyWkspAction> m_supportedActions;

        private IContainer components;
        private CyLocationEntry m_locationEntry;
        private System.Windows.Forms.Label m_locationLabel;
        private CyProjectNameTextBox m_projectNameTextBox;
        private System.Windows.Forms.Label m_prjNameLabel;
        /// <summary>
        /// InitializeComponent leaves its TextController null. The constructor then sets it to
        /// m_projectNameTextBox.
        /// </summary>
        private CyWorkspaceNameTextBox m_wkspNameTextBox;
        private CyWkspActionComboBox m_wkspActionComboBox;
        private System.Windows.Forms.Label m_wkspLabel;
        private System.Windows.Forms.Label m_wkspNameLabel;

        #endregion

        #region Properies

        public CyPrjType PrjType
        {
            get { return m_prjType; }
        }

        public string NameTemplate
        {
            get { return m_nameTemplate; }
        }

        public IEnumerable<CyWkspAction> SupportedActions
        {
            get { return m_supportedActions; }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Designer-only constructor; the public one chains here so the child controls exist before
        /// they are wired.
        /// </summary>
        private TelteTiaStarterProjControl ()
        {
            InitializeComponent();
        }

        /// <summary>
        /// TelteTiaStarterProjTemplate reads PrjType, NameTemplate and SupportedActions from this
        /// control when it builds its list entry, so all three are fixed once construction
        /// finishes.
        /// </summary>
        public TelteTiaStarterProjControl(CyPrjType prjType, String nameTempalte, IEnumerable<CyWkspAction> supportedActions) : this()
        {
            m_prjType = prjType;
            m_nameTemplate = nameTempalte;
            m_supportedActions = supportedActions;

            // The workspace name box takes its text from the project name box, so the pairing must
            // be made before the first synchronizing update below.
            m_wkspNameTextBox.TextController = m_projectNameTextBox;

            // Handlers are attached before the combo box is filled, so the initial selection also
            // reaches the location and name fields.
            m_wkspActionComboBox.SelectedActionChanged += m_wkspActionComboBox_SelectedActionChanged;
            m_locationEntry.TextChangedAndIsValid += m_locationEntry_TextChangedAndIsValid;
            m_wkspNameTextBox.TextChangedAndIsValid += m_wkspNameTextBox_TextChangedAndIsValid;

            // Read once here only. ResetState and the action handler each fetch the current
            // workspace again, so they use the workspace as it is at the time of that call.
            CyPrjMgmtWrkspc wkspc = CyPrjMgr.GetAppPlugin().CurrentWrkspc;

            // The combo box must be filled first because the project name update below reads its
            // SelectedAction.
            m_wkspActionComboBox.SelectedTemplateChangedUpdate(m_supportedActions, wkspc);

            // Synchronize the various fields.
            m_projectNameTextBox.SelectedTemplateChangedUpdate(m_prjType, m_nameTemplate, m_locationEntry.Text,
                                                    m_wkspActionComboBox.SelectedAction, m_wkspNameTextBox);
        }

        #endregion

        #region IAddProjController Specific Members

        internal string ProjName
        {
            get { return m_projectNameTextBox.Text; }
        }

        internal string WkspName
        {
            get { return m_wkspNameTextBox.Text; }
        }

        internal string Path
        {
            get { return m_locationEntry.Text; }
        }

        internal CyWkspAction SelectedAction
        {
            get { return m_wkspActionComboBox.SelectedAction; }
        }

        /// <summary>
        /// TelteTiaStarterProjTemplate sets this to true when it is asked to reset. Its MyCtrl
        /// getter then calls ResetState before it next reads from the control.
        /// </summary>
        internal bool ResetStateNeeded { get; set; }

        /// <summary>
        /// A null action lets the user choose, starting from the default; a non-null action is
        /// forced and the combo box is made read-only.
        /// </summary>
        internal void ResetState(CyWkspAction action)
        {
            // All three text fields are reset before the combo box is refilled, so any
            // action-change update that the refill or the selection raises works from fresh
            // values.
            m_projectNameTextBox.ResetState();
            m_wkspNameTextBox.ResetState();
            m_locationEntry.ResetState();

            CyPrjMgmtWrkspc wkspc = CyPrjMgr.GetAppPlugin().CurrentWrkspc;

            m_wkspActionComboBox.SelectedTemplateChangedUpdate(m_supportedActions, wkspc);
            // This assignment comes after the list is refilled so the chosen action is among the
            // items.
            m_wkspActionComboBox.SelectedAction = (null != action) ? action : CyWkspActionComboBox.DefaultAction;

            // For example, ResetState(null) selects DefaultAction and leaves the combo box
            // editable. ResetState(AddToCurrentWksp) selects that action and locks the combo box.
            m_wkspActionComboBox.ReadOnly = !(null == action);

            // Cleared last so a caller polling the flag never sees it false while the fields are
            // half reset.
            ResetStateNeeded = false;
        }

        internal void SaveSettings()
        {
            // Only the location is persisted; name fields are rebuilt from the template each
            // reset.
            m_locationEntry.OkClickedUpdate();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// A workspace name edit changes only the project name. The location and the action are
        /// passed along as they currently stand.
        /// </summary>
        private void m_wkspNameTextBox_TextChangedAndIsValid(object sender, EventArgs e)
        {
            CyWkspAction action = m_wkspActionComboBox.SelectedAction;

            m_projectNameTextBox.WkspNameChangedUpdate(m_prjType, m_nameTemplate,
                m_locationEntry.Text, action, m_wkspNameTextBox);
        }

        private void m_locationEntry_TextChangedAndIsValid(object sender, EventArgs e)
        {
            CyWkspAction action = m_wkspActionComboBox.SelectedAction;

            // The workspace name is updated first, so the project name update, which is handed
            // that same box, works with its refreshed state.
            m_wkspNameTextBox.LocationChangedUpdate(action, m_nameTemplate, m_locationEntry.Text);
            m_projectNameTextBox.LocationChangedUpdate(m_prjType, m_nameTemplate,
                m_locationEntry.Text, action, m_wkspNameTextBox);
        }

        private void m_wkspActionComboBox_SelectedActionChanged(object sender,
                CyWkspActionComboBox.CyWkspActionChangedEventArgs e)
        {
            CyPrjMgmtWrkspc wkspc = CyPrjMgr.GetAppPlugin().CurrentWrkspc;

            // The location is updated first because both name updates below take
            // m_locationEntry.Text, which ActionChangedUpdate may change.
            m_locationEntry.ActionChangedUpdate(e.Action, wkspc);
            m_wkspNameTextBox.ActionChangedUpdate(e.Action, wkspc, m_nameTemplate, m_locationEntry.Text);
            m_projectNameTextBox.ActionChangedUpdate(m_prjType, m_nameTemplate, m_locationEntry.Text,
                e.Action, m_wkspNameTextBox);
        }

        #endregion

        /// <summary>
        /// Handlers are detached before the child controls are disposed so no update fires into a
        /// disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // These three removals match the three subscriptions made in the constructor.
                m_wkspActionComboBox.SelectedActionChanged -= m_wkspActionComboBox_SelectedActionChanged;
                m_locationEntry.TextChangedAndIsValid -= m_locationEntry_TextChangedAndIsValid;
                m_wkspNameTextBox.TextChangedAndIsValid -= m_wkspNameTextBox_TextChangedAndIsValid;
            }

            if (disposing && (components != null))
            {
                components.Dispose ();
            }

            base.Dispose (disposing);
        }

        /// <summary>
        /// Labels sit at x=5 and the inputs at x=146, anchored to stretch with the width. The tab
        /// order runs project name, location, action and workspace name.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_locationEntry = new NorleNo.Common.ProjMgmt.Templates.CyLocationEntry();
            this.m_locationLabel = new System.Windows.Forms.Label();
            this.m_projectNameTextBox = new NorleNo.Common.ProjMgmt.Templates.CyProjectNameTextBox();
            this.m_prjNameLabel = new System.Windows.Forms.Label();
            this.m_wkspNameTextBox = new NorleNo.Common.ProjMgmt.Templates.CyWorkspaceNameTextBox();
            this.m_wkspActionComboBox = new NorleNo.Common.ProjMgmt.Templates.CyWkspActionComboBox();
            this.m_wkspLabel = new System.Windows.Forms.Label();
            this.m_wkspNameLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_locationEntry
            // 
            this.m_locationEntry.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_locationEntry.Location = new System.Drawing.Point(146, 26);
            this.m_locationEntry.MinimumSize = new System.Drawing.Size(28, 28);
            this.m_locationEntry.Name = "m_locationEntry";
            this.m_locationEntry.ReadOnly = false;
            this.m_locationEntry.Size = new System.Drawing.Size(462, 28);
            this.m_locationEntry.TabIndex = 3;
            // 
            // m_locationLabel
            // 
            this.m_locationLabel.AutoSize = true;
            this.m_locationLabel.Location = new System.Drawing.Point(5, 32);
            this.m_locationLabel.Name = "m_locationLabel";
            this.m_locationLabel.Size = new System.Drawing.Size(66, 17);
            this.m_locationLabel.TabIndex = 2;
            this.m_locationLabel.Text = "Location:";
            // 
            // m_projectNameTextBox
            // 
            this.m_projectNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_projectNameTextBox.Location = new System.Drawing.Point(146, 1);
            this.m_projectNameTextBox.Name = "m_projectNameTextBox";
            this.m_projectNameTextBox.Size = new System.Drawing.Size(410, 22);
            this.m_projectNameTextBox.TabIndex = 1;
            // 
            // m_prjNameLabel
            // 
            this.m_prjNameLabel.AutoSize = true;
            this.m_prjNameLabel.Location = new System.Drawing.Point(5, 4);
            this.m_prjNameLabel.Name = "m_prjNameLabel";
            this.m_prjNameLabel.Size = new System.Drawing.Size(49, 17);
            this.m_prjNameLabel.TabIndex = 0;
            this.m_prjNameLabel.Text = "Name:";
            // 
            // m_wkspNameTextBox
            // 
            this.m_wkspNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_wkspNameTextBox.Location = new System.Drawing.Point(146, 91);
            this.m_wkspNameTextBox.Name = "m_wkspNameTextBox";
            this.m_wkspNameTextBox.Size = new System.Drawing.Size(410, 22);
            this.m_wkspNameTextBox.TabIndex = 7;
            this.m_wkspNameTextBox.TextController = null;
            // 
            // m_wkspActionComboBox
            // 
            this.m_wkspActionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_wkspActionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_wkspActionComboBox.FormattingEnabled = true;
            this.m_wkspActionComboBox.Location = new System.Drawing.Point(146, 60);
            this.m_wkspActionComboBox.Name = "m_wkspActionComboBox";
            this.m_wkspActionComboBox.ReadOnly = false;
            this.m_wkspActionComboBox.SelectedAction = null;
            this.m_wkspActionComboBox.Size = new System.Drawing.Size(410, 24);
            this.m_wkspActionComboBox.TabIndex = 5;
            // 
            // m_wkspLabel
            // 
            this.m_wkspLabel.AutoSize = true;
            this.m_wkspLabel.Location = new System.Drawing.Point(5, 63);
            this.m_wkspLabel.Name = "m_wkspLabel";
            this.m_wkspLabel.Size = new System.Drawing.Size(83, 17);
            this.m_wkspLabel.TabIndex = 4;
            this.m_wkspLabel.Text = "Workspace:";
            // 
            // m_wkspNameLabel
            // 
            this.m_wkspNameLabel.AutoSize = true;
            this.m_wkspNameLabel.Location = new System.Drawing.Point(5, 94);
            this.m_wkspNameLabel.Name = "m_wkspNameLabel";
            this.m_wkspNameLabel.Size = new System.Drawing.Size(124, 17);
            this.m_wkspNameLabel.TabIndex = 6;
            this.m_wkspNameLabel.Text = "Workspace Name:";
            // 
            // TelteTiaStarterProjControl
            // 
            this.Controls.Add(this.m_locationEntry);
            this.Controls.Add(this.m_locationLabel);
            this.Controls.Add(this.m_projectNameTextBox);
            this.Controls.Add(this.m_wkspNameTextBox);
            this.Controls.Add(this.m_prjNameLabel);
            this.Controls.Add(this.m_wkspActionComboBox);
            this.Controls.Add(this.m_wkspLabel);
            this.Controls.Add(this.m_wkspNameLabel);
            this.Name = "TelteTiaStarterProjControl";
            this.Size = new System.Drawing.Size(608, 118);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
