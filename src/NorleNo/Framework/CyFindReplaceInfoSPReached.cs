/*
 * Shows a notice that the search came back to its starting point, using the same pattern as the
 * no-more-occurrences notice. The checkbox mirrors DisplayFindInfo in both directions: the stored
 * value is read on Load, and each toggle writes the new value back. OK closes the parent form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework.Properties;
namespace NorleNo.Framework
{
    //************************************************************
    //      !!! DO NOT TRANSLATE THIS PROMPT !!!
    //************************************************************
    public class CyFindReplaceInfoSPReached : System.Windows.Forms.UserControl
    {
        private IContainer components;
        private System.Windows.Forms.CheckBox m_showFindInfoCheckbox;
        private NorleNo.Common.Base.Controls.CyOkButton cyOkButton1;
        private System.Windows.Forms.Label m_infoHeading;
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Checked is set to true before CheckedChanged is subscribed, so building the control
        /// never writes to the settings.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_showFindInfoCheckbox = new System.Windows.Forms.CheckBox();
            this.cyOkButton1 = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_infoHeading = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // m_showFindInfoCheckbox
            //
            this.m_showFindInfoCheckbox.AutoSize = true;
            this.m_showFindInfoCheckbox.Checked = true;
            this.m_showFindInfoCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_showFindInfoCheckbox.Location = new System.Drawing.Point(15, 170);
            this.m_showFindInfoCheckbox.Name = "m_showFindInfoCheckbox";
            this.m_showFindInfoCheckbox.Size = new System.Drawing.Size(196, 21);
            this.m_showFindInfoCheckbox.TabIndex = 7;
            this.m_showFindInfoCheckbox.Text = "Always show this message";
            this.m_showFindInfoCheckbox.UseVisualStyleBackColor = true;
            this.m_showFindInfoCheckbox.CheckedChanged += new System.EventHandler(m_showFindInfoCheckbox_CheckedChanged);
            //
            // cyOkButton1
            //
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cyOkButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyOkButton1.Location = new System.Drawing.Point(160, 120);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new System.Drawing.Size(100, 28);
            this.cyOkButton1.TabIndex = 6;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            this.cyOkButton1.Click += new System.EventHandler(this.cyOkButton1_Click);
            //
            // m_infoHeading
            //
            this.m_infoHeading.AutoSize = true;
            this.m_infoHeading.Location = new System.Drawing.Point(55, 25);
            this.m_infoHeading.Name = "m_infoHeading";
            this.m_infoHeading.Size = new System.Drawing.Size(292, 17);
            this.m_infoHeading.TabIndex = 5;
            this.m_infoHeading.Text = "Find reached the starting point of the search.";
            //
            // CyFindReplaceInfoSPReached
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_showFindInfoCheckbox);
            this.Controls.Add(this.cyOkButton1);
            this.Controls.Add(this.m_infoHeading);
            this.Name = "CyFindReplaceInfoSPReached";
            this.Size = new System.Drawing.Size(445, 205);
            this.Load += new System.EventHandler(this.cyfr_infospreached_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        public CyFindReplaceInfoSPReached()
        {
            InitializeComponent();
        }
        private void cyOkButton1_Click(object sender, System.EventArgs e)
        {
            // Closes the hosting form directly rather than relying only on the button's
            // DialogResult.
            this.ParentForm.Close();
        }
        private void m_showFindInfoCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            CyApp.AquireSettings<CyFindReplaceSettings>().DisplayFindInfo = this.m_showFindInfoCheckbox.Checked;
        }
        private void cyfr_infospreached_Load(object sender, System.EventArgs e)
        {
            // If the stored value differs from the designer default, this assignment raises
            // CheckedChanged, which stores the same value again.
            m_showFindInfoCheckbox.Checked = CyApp.AquireSettings<CyFindReplaceSettings>().DisplayFindInfo;
        }
    }
}
