/*
 * Shows a project archive's project, level, destination and action in a fixed two-column layout of
 * labels and text boxes. Callers build it, then assign each set-only property, which writes
 * straight into its text box. InitializeComponent creates those boxes, so it must run before any
 * property is set; both constructors call it first.
 */
using NorleNo.Common.Base;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Read-only summary of a project archive. All properties are set-only, and the text boxes are
    /// borderless and read-only so they look like labels.
    /// </summary>
    public class CyProjectArchConfPage : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label m_confHeader;
        private System.Windows.Forms.Label m_prjLabel;
        private System.Windows.Forms.Label m_levelLabel;
        private System.Windows.Forms.Label m_destLabel;
        private System.Windows.Forms.TextBox m_destLocTextBox;
        private System.Windows.Forms.Label m_actionLabel;
        private System.Windows.Forms.TextBox m_actionTextBox;
        private System.Windows.Forms.TextBox m_levelNameTextBox;
        private System.Windows.Forms.TextBox m_prjNameTextBox;

        private string m_projName;
        private string m_levelName;

        /// <summary>
        /// Leaves the header and every box showing the designer placeholder until the properties
        /// are assigned.
        /// </summary>
        public CyProjectArchConfPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Only this constructor sets the header from resources. The parameterless one keeps the
        /// "Text set in code" placeholder.
        /// </summary>
        public CyProjectArchConfPage(string buttonText)
        {
            this.InitializeComponent();
            this.m_confHeader.Text = CyPrjMgmtResource.PrjArchConf;

            m_projName = string.Empty;
            m_levelName = string.Empty;
        }

        /// <summary>
        /// Writes the value straight into the box and stores nothing, so the shown text is the only
        /// copy.
        /// </summary>
        public string Project
        {
            set
            {
                this.m_prjNameTextBox.Text = value;
            }
        }

        public string Level
        {
            set
            {
                this.m_levelNameTextBox.Text = value;
            }
        }

        public string Destination
        {
            set
            {
                var val = value;

                // Passed through CyPathUtil.ShortenPath with 45 so a long path fits the narrow
                // box. The full path is not kept.
                this.m_destLocTextBox.Text = CyPathUtil.ShortenPath(val, 45);
            }
        }

        public string Action
        {
            set
            {
                this.m_actionTextBox.Text = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components may be null because InitializeComponent never creates it.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Labels sit at x = -3 and text boxes at x = 96, in rows 21 pixels apart (30, 51, 72, 93).
        /// The text boxes are anchored left and right, so they widen with the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_confHeader = new System.Windows.Forms.Label();
            this.m_prjLabel = new System.Windows.Forms.Label();
            this.m_levelLabel = new System.Windows.Forms.Label();
            this.m_destLabel = new System.Windows.Forms.Label();
            this.m_destLocTextBox = new System.Windows.Forms.TextBox();
            this.m_actionLabel = new System.Windows.Forms.Label();
            this.m_actionTextBox = new System.Windows.Forms.TextBox();
            this.m_levelNameTextBox = new System.Windows.Forms.TextBox();
            this.m_prjNameTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_confHeader
            // 
            this.m_confHeader.AutoSize = true;
            this.m_confHeader.Location = new System.Drawing.Point(-3, 0);
            this.m_confHeader.Name = "m_confHeader";
            this.m_confHeader.Size = new System.Drawing.Size(108, 17);
            this.m_confHeader.TabIndex = 0;
            this.m_confHeader.Text = "Text set in code";
            // 
            // m_prjLabel
            // 
            this.m_prjLabel.AutoSize = true;
            this.m_prjLabel.Location = new System.Drawing.Point(-3, 30);
            this.m_prjLabel.Name = "m_prjLabel";
            this.m_prjLabel.Size = new System.Drawing.Size(56, 17);
            this.m_prjLabel.TabIndex = 1;
            this.m_prjLabel.Text = "Project:";
            // 
            // m_levelLabel
            // 
            this.m_levelLabel.AutoSize = true;
            this.m_levelLabel.Location = new System.Drawing.Point(-3, 51);
            this.m_levelLabel.Name = "m_levelLabel";
            this.m_levelLabel.Size = new System.Drawing.Size(46, 17);
            this.m_levelLabel.TabIndex = 2;
            this.m_levelLabel.Text = "Level:";
            // 
            // m_destLabel
            // 
            this.m_destLabel.AutoSize = true;
            this.m_destLabel.Location = new System.Drawing.Point(-3, 72);
            this.m_destLabel.Name = "m_destLabel";
            this.m_destLabel.Size = new System.Drawing.Size(83, 17);
            this.m_destLabel.TabIndex = 3;
            this.m_destLabel.Text = "Destination:";
            // 
            // m_destLocTextBox
            // 
            this.m_destLocTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_destLocTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.m_destLocTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_destLocTextBox.Location = new System.Drawing.Point(96, 72);
            this.m_destLocTextBox.Name = "m_destLocTextBox";
            this.m_destLocTextBox.ReadOnly = true;
            this.m_destLocTextBox.Size = new System.Drawing.Size(172, 15);
            this.m_destLocTextBox.TabIndex = 5;
            this.m_destLocTextBox.Text = "Text set in code";
            // 
            // m_actionLabel
            // 
            this.m_actionLabel.AutoSize = true;
            this.m_actionLabel.Location = new System.Drawing.Point(-3, 93);
            this.m_actionLabel.Name = "m_actionLabel";
            this.m_actionLabel.Size = new System.Drawing.Size(51, 17);
            this.m_actionLabel.TabIndex = 6;
            this.m_actionLabel.Text = "Action:";
            // 
            // m_actionTextBox
            // 
            this.m_actionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_actionTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.m_actionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_actionTextBox.Location = new System.Drawing.Point(96, 93);
            this.m_actionTextBox.Name = "m_actionTextBox";
            this.m_actionTextBox.ReadOnly = true;
            this.m_actionTextBox.Size = new System.Drawing.Size(172, 15);
            this.m_actionTextBox.TabIndex = 7;
            this.m_actionTextBox.Text = "Text set in code";
            // 
            // m_levelNameTextBox
            // 
            this.m_levelNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_levelNameTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.m_levelNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_levelNameTextBox.Location = new System.Drawing.Point(96, 51);
            this.m_levelNameTextBox.Name = "m_levelNameTextBox";
            this.m_levelNameTextBox.ReadOnly = true;
            this.m_levelNameTextBox.Size = new System.Drawing.Size(172, 15);
            this.m_levelNameTextBox.TabIndex = 8;
            this.m_levelNameTextBox.Text = "Text set in code";
            // 
            // m_prjNameTextBox
            // 
            this.m_prjNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_prjNameTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.m_prjNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_prjNameTextBox.Location = new System.Drawing.Point(96, 30);
            this.m_prjNameTextBox.Name = "m_prjNameTextBox";
            this.m_prjNameTextBox.ReadOnly = true;
            this.m_prjNameTextBox.Size = new System.Drawing.Size(172, 15);
            this.m_prjNameTextBox.TabIndex = 9;
            this.m_prjNameTextBox.Text = "Text set in code";
            // 
            // CyProjectArchConfPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_prjNameTextBox);
            this.Controls.Add(this.m_levelNameTextBox);
            this.Controls.Add(this.m_actionTextBox);
            this.Controls.Add(this.m_actionLabel);
            this.Controls.Add(this.m_destLocTextBox);
            this.Controls.Add(this.m_destLabel);
            this.Controls.Add(this.m_levelLabel);
            this.Controls.Add(this.m_prjLabel);
            this.Controls.Add(this.m_confHeader);
            this.Name = "CyProjectArchConfPage";
            this.Size = new System.Drawing.Size(273, 127);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
