/*
 * Collects the inputs for a new library project: name, location, workspace action, workspace name
 * and an optional dependency project. The constructor wires three sub-control events, and their
 * handlers pass the current template, location text and action to the location entry and the two
 * name boxes. Name updates wait until SelectedTemplateChanged has supplied a template. Callers
 * read the result through CreateAutoInfo and check it with the verifier from CreateVerifyObj.
 */
using System;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace NorleNo.Common.ProjMgmt.GUI
{
	public class CyNewLibPrjControl : UserControl, ICyNewPrjController
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaches the same three handlers the constructor attached, so the sub-controls
				// keep no delegates pointing at this control after disposal.
				m_wkspActionComboBox.SelectedActionChanged -= m_wkspActionComboBox_SelectedActionChanged;
				m_locationEntry.TextChangedAndIsValid -= m_locationEntry_TextChangedAndIsValid;
				m_wkspNameTextBox.TextChangedAndIsValid -= m_wkspNameTextBox_TextChangedAndIsValid;
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "It makes more sense to do all of this at once.")]
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "It makes more sense to do all of this at once.")]
		private void InitializeComponent()
		{
			this.m_prjDependencyControl = new NorleNo.Common.ProjMgmt.GUI.CyPrjDependencyControl();
			this.m_locationEntry = new NorleNo.Common.ProjMgmt.GUI.CyLocationEntry();
			this.m_locationLabel = new System.Windows.Forms.Label();
			this.m_projectNameTextBox = new NorleNo.Common.ProjMgmt.GUI.CyProjectNameTextBox();
			this.m_prjNameLabel = new System.Windows.Forms.Label();
			this.m_advancedCollapsibleGroup = new NorleNo.Common.Base.Controls.CyCollapsibleGroup();
			this.m_wkspNameTextBox = new NorleNo.Common.ProjMgmt.GUI.CyWorkspaceNameTextBox();
			this.m_wkspActionComboBox = new NorleNo.Common.ProjMgmt.GUI.CyWkspActionComboBox();
			this.m_wkspLabel = new System.Windows.Forms.Label();
			this.m_wkspNameLabel = new System.Windows.Forms.Label();
			this.m_advancedCollapsibleGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_prjDependencyControl
			// 
			this.m_prjDependencyControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_prjDependencyControl.Location = new System.Drawing.Point(91, 55);
			this.m_prjDependencyControl.Name = "m_prjDependencyControl";
			this.m_prjDependencyControl.Size = new System.Drawing.Size(465, 30);
			this.m_prjDependencyControl.TabIndex = 6;
			this.m_prjDependencyControl.Workspace = null;
			// 
			// m_locationEntry
			// 
			this.m_locationEntry.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_locationEntry.Location = new System.Drawing.Point(91, 26);
			this.m_locationEntry.MinimumSize = new System.Drawing.Size(28, 28);
			this.m_locationEntry.Name = "m_locationEntry";
			this.m_locationEntry.ReadOnly = false;
			this.m_locationEntry.Size = new System.Drawing.Size(517, 28);
			this.m_locationEntry.TabIndex = 19;
			// 
			// m_locationLabel
			// 
			this.m_locationLabel.AutoSize = true;
			this.m_locationLabel.Location = new System.Drawing.Point(5, 32);
			this.m_locationLabel.Name = "m_locationLabel";
			this.m_locationLabel.Size = new System.Drawing.Size(66, 17);
			this.m_locationLabel.TabIndex = 18;
			this.m_locationLabel.Text = "Location:";
			// 
			// m_projectNameTextBox
			// 
			this.m_projectNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_projectNameTextBox.Location = new System.Drawing.Point(91, 1);
			this.m_projectNameTextBox.Name = "m_projectNameTextBox";
			this.m_projectNameTextBox.Size = new System.Drawing.Size(465, 22);
			this.m_projectNameTextBox.TabIndex = 17;
			// 
			// m_prjNameLabel
			// 
			this.m_prjNameLabel.AutoSize = true;
			this.m_prjNameLabel.Location = new System.Drawing.Point(5, 4);
			this.m_prjNameLabel.Name = "m_prjNameLabel";
			this.m_prjNameLabel.Size = new System.Drawing.Size(49, 17);
			this.m_prjNameLabel.TabIndex = 16;
			this.m_prjNameLabel.Text = "Name:";
			// 
			// m_advancedCollapsibleGroup
			// 
			this.m_advancedCollapsibleGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_advancedCollapsibleGroup.Collapsed = false;
			this.m_advancedCollapsibleGroup.CollapseParentWithGroup = true;
			this.m_advancedCollapsibleGroup.Controls.Add(this.m_wkspNameTextBox);
			this.m_advancedCollapsibleGroup.Controls.Add(this.m_wkspActionComboBox);
			this.m_advancedCollapsibleGroup.Controls.Add(this.m_wkspLabel);
			this.m_advancedCollapsibleGroup.Controls.Add(this.m_wkspNameLabel);
			this.m_advancedCollapsibleGroup.DisplayedText = "Advanced";
			this.m_advancedCollapsibleGroup.Location = new System.Drawing.Point(5, 91);
			this.m_advancedCollapsibleGroup.MinimumSize = new System.Drawing.Size(0, 18);
			this.m_advancedCollapsibleGroup.Name = "m_advancedCollapsibleGroup";
			this.m_advancedCollapsibleGroup.Size = new System.Drawing.Size(600, 85);
			this.m_advancedCollapsibleGroup.TabIndex = 20;
			this.m_advancedCollapsibleGroup.TabStop = false;
			// 
			// m_wkspNameTextBox
			// 
			this.m_wkspNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_wkspNameTextBox.Location = new System.Drawing.Point(136, 52);
			this.m_wkspNameTextBox.Name = "m_wkspNameTextBox";
			this.m_wkspNameTextBox.Size = new System.Drawing.Size(415, 22);
			this.m_wkspNameTextBox.TabIndex = 6;
			this.m_wkspNameTextBox.TextController = null;
			// 
			// m_wkspActionComboBox
			// 
			this.m_wkspActionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_wkspActionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_wkspActionComboBox.FormattingEnabled = true;
			this.m_wkspActionComboBox.Location = new System.Drawing.Point(136, 21);
			this.m_wkspActionComboBox.Name = "m_wkspActionComboBox";
			this.m_wkspActionComboBox.ReadOnly = false;
			this.m_wkspActionComboBox.SelectedAction = null;
			this.m_wkspActionComboBox.Size = new System.Drawing.Size(415, 24);
			this.m_wkspActionComboBox.TabIndex = 5;
			// 
			// m_wkspLabel
			// 
			this.m_wkspLabel.AutoSize = true;
			this.m_wkspLabel.Location = new System.Drawing.Point(6, 24);
			this.m_wkspLabel.Name = "m_wkspLabel";
			this.m_wkspLabel.Size = new System.Drawing.Size(83, 17);
			this.m_wkspLabel.TabIndex = 3;
			this.m_wkspLabel.Text = "Workspace:";
			// 
			// m_wkspNameLabel
			// 
			this.m_wkspNameLabel.AutoSize = true;
			this.m_wkspNameLabel.Location = new System.Drawing.Point(6, 55);
			this.m_wkspNameLabel.Name = "m_wkspNameLabel";
			this.m_wkspNameLabel.Size = new System.Drawing.Size(124, 17);
			this.m_wkspNameLabel.TabIndex = 4;
			this.m_wkspNameLabel.Text = "Workspace Name:";
			// 
			// CyNewLibPrjControl
			// 
			this.Controls.Add(this.m_locationEntry);
			this.Controls.Add(this.m_locationLabel);
			this.Controls.Add(this.m_projectNameTextBox);
			this.Controls.Add(this.m_prjNameLabel);
			this.Controls.Add(this.m_advancedCollapsibleGroup);
			this.Controls.Add(this.m_prjDependencyControl);
			this.Name = "CyNewLibPrjControl";
			this.Size = new System.Drawing.Size(608, 112);
			this.m_advancedCollapsibleGroup.ResumeLayout(false);
			this.m_advancedCollapsibleGroup.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;
		private CyPrjDependencyControl m_prjDependencyControl;
		private CyLocationEntry m_locationEntry;
		private Label m_locationLabel;
		private CyProjectNameTextBox m_projectNameTextBox;
		private Label m_prjNameLabel;
		private CyCollapsibleGroup m_advancedCollapsibleGroup;
		private CyWorkspaceNameTextBox m_wkspNameTextBox;
		private CyWkspActionComboBox m_wkspActionComboBox;
		private Label m_wkspLabel;
		private Label m_wkspNameLabel;

		public CyNewLibPrjControl()
		{
			InitializeComponent();

			// We want all of the controls childed to this control to be collapsed when this control is collapsed.
			m_advancedCollapsibleGroup.CollapseParentWithGroup = false;
			// The group is collapsed while CollapseParentWithGroup is off, and the flag is
			// switched back on afterwards, so the setting applies only to later collapsing and
			// expanding, not to this initial state.
			m_advancedCollapsibleGroup.Collapsed = true;
			m_advancedCollapsibleGroup.CollapseParentWithGroup = true;

			m_wkspNameTextBox.TextController = m_projectNameTextBox;

			m_wkspActionComboBox.SelectedActionChanged += m_wkspActionComboBox_SelectedActionChanged;
			m_locationEntry.TextChangedAndIsValid += m_locationEntry_TextChangedAndIsValid;
			m_wkspNameTextBox.TextChangedAndIsValid += m_wkspNameTextBox_TextChangedAndIsValid;
		}

		private void m_wkspNameTextBox_TextChangedAndIsValid(object sender, EventArgs e)
		{
			// Without a selected template the change is ignored; SelectedTemplateChanged brings
			// the project name up to date once a template arrives.
			if (m_selectedTemplate != null)
			{
				m_projectNameTextBox.WkspNameChangedUpdate(m_selectedTemplate, m_locationEntry.Text, Action, m_wkspNameTextBox);
			}
		}

		private void m_locationEntry_TextChangedAndIsValid(object sender, EventArgs e)
		{
			if (m_selectedTemplate != null)
			{
				// The workspace name box is refreshed before the project name box, which is handed
				// that same box and so sees its new state.
				m_wkspNameTextBox.LocationChangedUpdate(Action, m_selectedTemplate.NameTemplate, m_locationEntry.Text);
				m_projectNameTextBox.LocationChangedUpdate(m_selectedTemplate, m_locationEntry.Text, Action, m_wkspNameTextBox);
			}
		}

		public CyPrjMgmtProject DependencyOfProject
		{
			// Null whenever the dependency picker is disabled, which the action handler does for
			// every action other than AddToCurrentWksp.
			get { return (m_prjDependencyControl.Enabled) ? m_prjDependencyControl.SelectedProject : null; }
		}

		private void m_wkspActionComboBox_SelectedActionChanged(object sender, CyWkspActionComboBox.CyWkspActionChangedEventArgs e)
		{
			// Update other subcontrols / information
			if (e.Action == CyWkspAction.AddToCurrentWksp)
			{
				m_prjDependencyControl.Enabled = true;
			}
			else
			{
				m_prjDependencyControl.Enabled = false;
			}

			// Update the location entry
			CyPrjMgmtWrkspc currWksp = CyPrjMgr.GetAppPlugin().CurrentWrkspc;

			// The location entry is updated even without a template, and before the name boxes,
			// which read its text afterwards.
			m_locationEntry.ActionChangedUpdate(e.Action, currWksp);

			if (m_selectedTemplate != null)
			{
				m_wkspNameTextBox.ActionChangedUpdate(e.Action, currWksp, m_selectedTemplate.NameTemplate, m_locationEntry.Text);
				m_projectNameTextBox.ActionChangedUpdate(m_selectedTemplate, m_locationEntry.Text, e.Action, m_wkspNameTextBox);
			}
		}

		public Control Control
		{
			get { return this; }
		}

		public CyWkspAction Action
		{
			get
			{
				return m_wkspActionComboBox.SelectedAction;
			}
		}

		public CyAutoPmNewPrjWksInfo CreateAutoInfo(WellaTo fwk, ICyPrjListViewItem template)
		{
			CyPrjMgmtProject depPrj = DependencyOfProject;

			ICyAutoPmPrj depAutoPrj = null;
			if (depPrj != null)
			{
				depAutoPrj = new CyAutoPmPrj(fwk, depPrj);
			}

			CyWkspAction addTo = m_wkspActionComboBox.SelectedAction;
			// Any selection other than AddToCurrentWksp means a new workspace.
			bool addToCurrentWks = (addTo == CyWkspAction.AddToCurrentWksp);

			// The workspace name is passed even when adding to the current workspace;
			// CyNewLibPrjVerify reads it only for a new workspace. The template supplies only its
			// IconCaption and must not be null.
			return new CyAutoPmNewLibPrjInfo(m_projectNameTextBox.Text, m_locationEntry.Text, template.IconCaption, depAutoPrj, addToCurrentWks, m_wkspNameTextBox.Text);
		}

		public ICyNewPrjWksVerify CreateVerifyObj()
		{
			// A fresh verifier on each call, so the WksPath and PrjCanonicalName it records belong
			// to a single check.
			return new CyNewLibPrjVerify();
		}

		/// <summary>
		/// This function is called when we are running in a mode where the new design project is automatically created.
		/// When this happens,
		///	1) The Action may not change,
		///	2) The selected action needs to be forcibly changed (This must not happen if running automatically)
		///	3) The action update needed flag should be set.
		///    This will cause a behavior where the first selected template
		///    will force the action to update in the window.
		///    After that, the action same never change
		///    EXCEPT whenever a new project is created, when the action will be forced to change again.
		/// </summary>
		/// <param name="action"></param>
		public void SetReadOnlyAction(CyWkspAction action)
		{
			m_wkspActionComboBox.SelectedAction = action;
			m_wkspActionComboBox.ReadOnly = true;
			m_actionUpdateNeeded = true;
		}
		/// <summary>
		/// Set by SetReadOnlyAction and cleared by SelectedTemplateChanged after it replays the
		/// action handler, so the replay happens once per call to SetReadOnlyAction.
		/// </summary>
		private bool m_actionUpdateNeeded;

		public void OnClosed()
		{
			m_locationEntry.OkClickedUpdate();
		}


		public void SelectedTemplateChanged(ICyPrjListViewItem template)
		{
			// Stored first so the replayed action handler below sees a template and updates the
			// name boxes too.
			m_selectedTemplate = template;
		
			if (m_actionUpdateNeeded)
			{
				// The event args are built from the combo's current, now read-only selection,
				// running the same path a real selection change would.
				m_wkspActionComboBox_SelectedActionChanged(this, new CyWkspActionComboBox.CyWkspActionChangedEventArgs(m_wkspActionComboBox.SelectedAction));
				m_actionUpdateNeeded = false;
			}

			CyPrjMgmtWrkspc currWksp = CyPrjMgr.GetAppPlugin().CurrentWrkspc;

			m_wkspActionComboBox.SelectedTemplateChangedUpdate(m_selectedTemplate, currWksp);


			m_projectNameTextBox.SelectedTemplateChangedUpdate(m_selectedTemplate, m_locationEntry.Text, Action, m_wkspNameTextBox);
		}

		/// <summary>
		/// Null until the first SelectedTemplateChanged; while it is null, the three handlers skip
		/// every name update.
		/// </summary>
		private ICyPrjListViewItem m_selectedTemplate = null;
		
	}
}
