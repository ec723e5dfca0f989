/*
 * Lets the user optionally mark a project from a workspace as a dependency. A check box turns the
 * choice on, and a drop-down list filled from the workspace's AllProjects holds the project.
 * Setting Workspace rebuilds the list, and the list's item count decides whether the check box is
 * enabled. The check box's Checked and Enabled states together decide whether the list is enabled,
 * recomputed from its CheckedChanged and EnabledChanged events. SelectedProject reports a project
 * only while the box is checked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyPrjDependencyControl : UserControl
    {
        private IContainer components;
        private ComboBox m_prjComboBox;
        private CheckBox m_dependencyCheckBox;

        public CyPrjDependencyControl()
        {
            InitializeComponent();

            m_prjComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_prjComboBox.DisplayMember = "Name";
            // Both start off; the handlers are attached only afterwards, so this first state is
            // set directly rather than through UpdatePrjComboBoxEnabled.
            m_prjComboBox.Enabled = m_dependencyCheckBox.Checked = false;

            m_dependencyCheckBox.CheckedChanged += m_dependencyCheckBox_CheckedChanged;
            m_dependencyCheckBox.EnabledChanged += m_dependencyCheckBox_EnabledChanged;
        }

        void m_dependencyCheckBox_EnabledChanged(object sender, EventArgs e)
        {
            UpdatePrjComboBoxEnabled();
        }

        void m_dependencyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePrjComboBoxEnabled();
        }

        private void UpdatePrjComboBoxEnabled()
        {
            m_prjComboBox.Enabled = m_dependencyCheckBox.Checked && m_dependencyCheckBox.Enabled;
        }

        private void UpdateDependencyCheckBoxEnabled()
        {
            // With an empty list the box is disabled, and its EnabledChanged handler then disables
            // the list as well.
            m_dependencyCheckBox.Enabled = m_prjComboBox.Items.Count > 0;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            if (!Enabled)
                m_dependencyCheckBox.Enabled = m_prjComboBox.Enabled = true;
            else
            {
                // The check box is recomputed first because UpdatePrjComboBoxEnabled reads its
                // Enabled state.
                UpdateDependencyCheckBoxEnabled();
                UpdatePrjComboBoxEnabled();
            }

            base.OnEnabledChanged(e);
        }

        private void UpdatePrjList()
        {
            object currentItem = m_prjComboBox.SelectedItem;

            m_prjComboBox.Items.Clear();

            if (m_wksp != null)
            {
                foreach (CyPrjMgmtProject curPrj in m_wksp.AllProjects)
                    m_prjComboBox.Items.Add(curPrj);

                // Keeps the prior selection when an equal item is still present, else falls back
                // to the first project; a null workspace leaves the list empty and so disables the
                // check box.
                if (currentItem != null && m_prjComboBox.Items.Contains(currentItem))
                    m_prjComboBox.SelectedItem = currentItem;
                else if (m_prjComboBox.Items.Count > 0)
                    m_prjComboBox.SelectedItem = m_prjComboBox.Items[0];
            }

            UpdateDependencyCheckBoxEnabled();
        }

        public CyPrjMgmtProject SelectedProject
        {
            get
            {
                // Null when unchecked, and also null when checked with no selected item.
                if (!m_dependencyCheckBox.Checked)
                    return null;

                return m_prjComboBox.SelectedItem as CyPrjMgmtProject;
            }
        }

        public void ResetState()
        {
            m_dependencyCheckBox.Checked = false;
        }

        public CyPrjMgmtWrkspc Workspace
        {
            get { return m_wksp; }
            set
            {
                m_wksp = value;
                UpdatePrjList();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_dependencyCheckBox.CheckedChanged -= m_dependencyCheckBox_CheckedChanged;
                m_dependencyCheckBox.EnabledChanged -= m_dependencyCheckBox_EnabledChanged;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_prjComboBox = new ComboBox();
            this.m_dependencyCheckBox = new CheckBox();
            this.SuspendLayout();
            // 
            // m_prjComboBox
            // 
            this.m_prjComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_prjComboBox.FormattingEnabled = true;
            this.m_prjComboBox.Location = new Point(139, 3);
            this.m_prjComboBox.Margin = new Padding(3, 3, 0, 3);
            this.m_prjComboBox.Name = "m_prjComboBox";
            this.m_prjComboBox.Size = new Size(210, 24);
            this.m_prjComboBox.TabIndex = 0;
            // 
            // m_dependencyCheckBox
            // 
            this.m_dependencyCheckBox.AutoSize = true;
            this.m_dependencyCheckBox.Location = new Point(0, 5);
            this.m_dependencyCheckBox.Margin = new Padding(0, 3, 3, 3);
            this.m_dependencyCheckBox.Name = "m_dependencyCheckBox";
            this.m_dependencyCheckBox.Size = new Size(130, 21);
            this.m_dependencyCheckBox.TabIndex = 1;
            this.m_dependencyCheckBox.Text = "Dependency of:";
            this.m_dependencyCheckBox.UseVisualStyleBackColor = true;
            // 
            // CyPrjDependencyControl
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.m_dependencyCheckBox);
            this.Controls.Add(this.m_prjComboBox);
            this.Name = "CyPrjDependencyControl";
            this.Size = new Size(349, 30);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private CyPrjMgmtWrkspc m_wksp;
    }
}
