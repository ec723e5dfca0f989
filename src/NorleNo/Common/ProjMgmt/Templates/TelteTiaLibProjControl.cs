/*
 * A WinForms panel that gathers a new project's name, location, workspace action, workspace name
 * and dependency project, and keeps these inputs in step with each other. The public constructor
 * links the workspace-name box to the project-name box, subscribes to change events, and seeds the
 * action list and project name from the application's current workspace. Each valid location or
 * workspace-name edit, and each action change, is passed on to the dependent controls, with the
 * project-name box updated last because its update takes the workspace-name box as an argument.
 * Callers read the results through the internal properties, call ResetState to restore defaults
 * and SaveSettings to pass the OK click to the location entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Templates
{
    internal partial class TelteTiaLibProjControl : UserControl
    {
        private readonly CyPrjType m_prjType;
        private readonly String m_nameTemplate;
        private readonly IEnumerable<CyWkspAction> m_supportedActions;

        public CyPrjType PrjType { get { return m_prjType; } }
        public String NameTemplate { get { return m_nameTemplate; } }
        public IEnumerable<CyWkspAction> SupportedActions { get { return m_supportedActions; } }

        /// <summary>
        /// Builds only the designer layout; the public constructor chains here so every child
        /// control exists before it is wired up.
        /// </summary>
        private TelteTiaLibProjControl()
        {
            InitializeComponent();
        }

        public TelteTiaLibProjControl(CyPrjType prjType, String nameTemplate, IEnumerable<CyWkspAction> supportedActions) : this()
        {
            m_prjType = prjType;
            m_nameTemplate = nameTemplate;
            m_supportedActions = supportedActions;

            // Set before the events are attached and before the initial update, which passes the
            // workspace-name box to the project-name box.
            m_wkspNameTextBox.TextController = m_projectNameTextBox;

            m_wkspActionComboBox.SelectedActionChanged += m_wkspActionComboBox_SelectedActionChanged;
            m_locationEntry.TextChangedAndIsValid += m_locationEntry_TextChangedAndIsValid;
            m_wkspNameTextBox.TextChangedAndIsValid += m_wkspNameTextBox_TextChangedAndIsValid;

            CyPrjMgmtWrkspc wksp = CyPrjMgr.GetAppPlugin().CurrentWrkspc;

            // The action list is filled first, so the SelectedAction read on the next line comes
            // from the supported actions for the current workspace.
            m_wkspActionComboBox.SelectedTemplateChangedUpdate(m_supportedActions, wksp);
            m_projectNameTextBox.SelectedTemplateChangedUpdate(m_prjType, m_nameTemplate, m_locationEntry.Text,
                m_wkspActionComboBox.SelectedAction, m_wkspNameTextBox);
        }

        internal String ProjName { get { return m_projectNameTextBox.Text; } }
        internal String WkspName { get { return m_wkspNameTextBox.Text; } }
        internal String Path { get { return m_locationEntry.Text; } }
        internal CyWkspAction SelectedAction { get { return m_wkspActionComboBox.SelectedAction; } }
        internal CyPrjMgmtProject SelectedProject { get { return m_prjDependencyControl.SelectedProject; } }
        /// <summary>
        /// Set from outside; ResetState clears it to false once it has run.
        /// </summary>
        internal Boolean ResetStateNeeded { get; set; }

        internal void ResetState(CyWkspAction action)
        {
            m_projectNameTextBox.ResetState();
            m_wkspNameTextBox.ResetState();
            m_prjDependencyControl.ResetState();
            m_locationEntry.ResetState();

            //Refresh Action combobox because the workspace selection could have changed
            CyPrjMgmtWrkspc currWkspc = CyPrjMgr.GetAppPlugin().CurrentWrkspc;
            m_wkspActionComboBox.SelectedTemplateChangedUpdate(m_supportedActions, currWkspc);
            // A null action selects the default and leaves the combo editable, while a given
            // action is selected and locked read-only.
            m_wkspActionComboBox.SelectedAction = action ?? CyWkspActionComboBox.DefaultAction;
            m_wkspActionComboBox.ReadOnly = null != action;

            ResetStateNeeded = false;
        }

        internal void SaveSettings()
        {
            m_locationEntry.OkClickedUpdate();
        }

        private void m_wkspNameTextBox_TextChangedAndIsValid(object sender, EventArgs e)
        {
            // Recomputes the project name from the new workspace name together with the current
            // action and location.
            CyWkspAction action = m_wkspActionComboBox.SelectedAction;
            m_projectNameTextBox.WkspNameChangedUpdate(m_prjType, m_nameTemplate, m_locationEntry.Text,
                action, m_wkspNameTextBox);
        }

        private void m_locationEntry_TextChangedAndIsValid(object sender, EventArgs e)
        {
            CyWkspAction action = m_wkspActionComboBox.SelectedAction;

            // The workspace name is refreshed before the project name, because the project-name
            // update reads the workspace-name box.
            m_wkspNameTextBox.LocationChangedUpdate(action, m_nameTemplate, m_locationEntry.Text);
            m_projectNameTextBox.LocationChangedUpdate(m_prjType, m_nameTemplate, m_locationEntry.Text,
                action, m_wkspNameTextBox);
        }

        private void m_wkspActionComboBox_SelectedActionChanged(object sender, CyWkspActionComboBox.CyWkspActionChangedEventArgs e)
        {
            // The dependency picker is usable only when adding to the current workspace and is
            // disabled for every other action.
            if (e.Action == CyWkspAction.AddToCurrentWksp)
            {
                m_prjDependencyControl.Enabled = true;
            }
            else
            {
                m_prjDependencyControl.Enabled = false;
            }

            CyPrjMgmtWrkspc wksp = CyPrjMgr.GetAppPlugin().CurrentWrkspc;

            // The children are refreshed in the order location, workspace name, project name, so
            // the later updates read whatever location text the first one leaves.
            m_prjDependencyControl.Workspace = wksp;
            m_locationEntry.ActionChangedUpdate(e.Action, wksp);
            m_wkspNameTextBox.ActionChangedUpdate(e.Action, wksp, m_nameTemplate, m_locationEntry.Text);
            m_projectNameTextBox.ActionChangedUpdate(m_prjType, m_nameTemplate, m_locationEntry.Text, e.Action, m_wkspNameTextBox);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the three handlers attached in the public constructor before the
                // designer components are disposed.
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
    }
}
