/*
 * Builds a new-workspace page with only a workspace name box and a location entry. The public
 * constructor chains to the private one, so InitializeComponent creates the child controls before
 * the location handler is attached. Each TextChangedAndIsValid event from the location entry
 * regenerates the name from the project type, name template and location text, with
 * CreateEmptyWksp always passed as the action. ResetState puts both fields back to their start and
 * recomputes the name. Callers read the results through WkspName and Path, and Dispose detaches
 * the handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Templates
{
    /// <summary>
    /// New-project page for an empty workspace: only a name and a location, with the action fixed
    /// to CreateEmptyWksp.
    /// </summary>
    class CyEmptyWkspControl : UserControl
    {
        #region Data

        private readonly CyPrjType m_prjType;
        private readonly String m_nameTemplate;
        /// <summary>
        /// Held only so it can be read through SupportedActions; this control's own name updates
        /// pass CreateEmptyWksp instead of choosing from this list.
        /// </summary>
        private readonly IEnumerable<CyWkspAction> m_supportedActions;

        private IContainer components;
        private Label m_nameLabel;
        private Label m_locationLabel;
        /// <summary>
        /// A project name box is used for the workspace name, so it is driven with the project-name
        /// update calls.
        /// </summary>
        private CyProjectNameTextBox m_wkspNameTextBox;
        private CyLocationEntry m_locationEntry;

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
        /// Runs InitializeComponent only; the public constructor chains here so m_locationEntry
        /// exists before it is subscribed to.
        /// </summary>
        private CyEmptyWkspControl()
        {
            InitializeComponent();
        }

        public CyEmptyWkspControl(CyPrjType prjType, String nameTemplate,
            IEnumerable<CyWkspAction> supportedActions) : this()
        {
            m_prjType = prjType;
            m_nameTemplate = nameTemplate;
            m_supportedActions = supportedActions;

            // Only the location needs watching; the name is derived from it and the template.
            m_locationEntry.TextChangedAndIsValid += m_locationEntry_TextChangedAndIsValid;
        }

        #endregion

        #region IAddProjController Implmentation

        /// <summary>
        /// Nothing in this class sets the flag to true; ResetState sets it to false once the reset
        /// is complete.
        /// </summary>
        public bool ResetStateNeeded { get; set; }

        /// <summary>
        /// No action is passed in because the action is always CreateEmptyWksp; the null last
        /// argument means there is no linked workspace name box.
        /// </summary>
        public void ResetState()
        {
            m_locationEntry.ResetState();
            // Both fields are reset before the name is regenerated from the fresh location text.
            m_wkspNameTextBox.ResetState();

            m_wkspNameTextBox.SelectedTemplateChangedUpdate(m_prjType,  m_nameTemplate, m_locationEntry.Text,
                                        CyWkspAction.CreateEmptyWksp, null);
            // Cleared after the update so a partial reset is never marked done.
            ResetStateNeeded = false;
        }

        #endregion

        #region Event Handler Implementations

        private void m_locationEntry_TextChangedAndIsValid(object sender, EventArgs e)
        {
            // The null last argument means no workspace name box is linked, as in ResetState, so
            // only this box's text is regenerated.
            m_wkspNameTextBox.LocationChangedUpdate(m_prjType, m_nameTemplate,
                m_locationEntry.Text, CyWkspAction.CreateEmptyWksp, null);
        }

        #endregion

        #region IEmptyWkspTemplateController Members

        /// <summary>
        /// Reads the live control text rather than a stored copy, so it returns whatever the box
        /// holds at the moment of the call.
        /// </summary>
        internal string WkspName
        {
            get { return m_wkspNameTextBox.Text; }
        }

        /// <summary>
        /// Like WkspName, this returns the current text of the location entry.
        /// </summary>
        internal string Path
        {
            get { return m_locationEntry.Text; }
        }

        #endregion

        /// <summary>
        /// The handler is detached before the components are disposed.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing)
            {
                m_locationEntry.TextChangedAndIsValid -= m_locationEntry_TextChangedAndIsValid;
            }

            if (disposing && (components != null))
            {
                components.Dispose ();
            }

            base.Dispose (disposing);
        }

        /// <summary>
        /// Labels sit in a left column at x=3 and the inputs at x=96. The inputs are anchored Top,
        /// Left and Right, so they stretch when the control is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_nameLabel = new System.Windows.Forms.Label();
            this.m_locationLabel = new System.Windows.Forms.Label();
            this.m_wkspNameTextBox = new NorleNo.Common.ProjMgmt.Templates.CyProjectNameTextBox();
            this.m_locationEntry = new NorleNo.Common.ProjMgmt.Templates.CyLocationEntry();
            this.SuspendLayout();
            // 
            // m_nameLabel
            // 
            this.m_nameLabel.AutoSize = true;
            this.m_nameLabel.Location = new System.Drawing.Point(3, 6);
            this.m_nameLabel.Name = "m_nameLabel";
            this.m_nameLabel.Size = new System.Drawing.Size(49, 17);
            this.m_nameLabel.TabIndex = 0;
            this.m_nameLabel.Text = "Name:";
            // 
            // m_locationLabel
            // 
            this.m_locationLabel.AutoSize = true;
            this.m_locationLabel.Location = new System.Drawing.Point(3, 38);
            this.m_locationLabel.Name = "m_locationLabel";
            this.m_locationLabel.Size = new System.Drawing.Size(66, 17);
            this.m_locationLabel.TabIndex = 1;
            this.m_locationLabel.Text = "Location:";
            // 
            // m_wkspNameTextBox
            // 
            this.m_wkspNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_wkspNameTextBox.Location = new System.Drawing.Point(96, 3);
            this.m_wkspNameTextBox.Name = "m_wkspNameTextBox";
            this.m_wkspNameTextBox.Size = new System.Drawing.Size(509, 22);
            this.m_wkspNameTextBox.TabIndex = 2;
            // 
            // m_locationEntry
            // 
            this.m_locationEntry.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_locationEntry.Location = new System.Drawing.Point(96, 31);
            this.m_locationEntry.MinimumSize = new System.Drawing.Size(28, 28);
            this.m_locationEntry.Name = "m_locationEntry";
            this.m_locationEntry.ReadOnly = false;
            this.m_locationEntry.Size = new System.Drawing.Size(509, 28);
            this.m_locationEntry.TabIndex = 3;
            // 
            // CyEmptyWkspControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.Controls.Add(this.m_locationEntry);
            this.Controls.Add(this.m_wkspNameTextBox);
            this.Controls.Add(this.m_locationLabel);
            this.Controls.Add(this.m_nameLabel);
            this.Name = "CyEmptyWkspControl";
            this.Size = new System.Drawing.Size(608, 63);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
