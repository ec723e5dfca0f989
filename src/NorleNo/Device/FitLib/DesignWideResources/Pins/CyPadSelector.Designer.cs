using NorleNo.Common.Base.Controls;
using System.Linq;
using System.Collections.Generic;
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.Windows.Forms;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    public class CyPadSelector : CyDialog
    {
        private System.ComponentModel.IContainer components;

        public CyPadSelector()
        {
            InitializeComponent();

            AddHelp("GDE/Pin_Editor.htm");

            m_pinListBox.HorizontalScrollbar = true;

            m_pinListBox.DisplayMember = "VerboseToStringPortWithGpioType";

            m_pinListBox.SelectedValueChanged += m_pinListBox_SelectedValueChanged;

            UpdateOkEnabledState();
        }

        private void PerformDispose()
        {
            m_pinListBox.SelectedValueChanged -= m_pinListBox_SelectedValueChanged;
        }

        void m_pinListBox_SelectedValueChanged(object sender, EventArgs e)
        {
            UpdateOkEnabledState();
        }

        private void UpdateOkEnabledState()
        {
            m_okButton.Enabled = SelectedItem != null;
        }

        public IEnumerable<CyPadCollection> Options
        {
            get { return from item in m_pinListBox.Items.Cast<CyPadCollection>() select item; }
            set
            {
                m_pinListBox.Items.Clear();
                m_pinListBox.Items.AddRange(value.ToArray());
                if (m_pinListBox.Items.Count > 0)
                {
                    m_pinListBox.SelectedIndex = 0;
                }
            }
        }

        public CyPadCollection SelectedItem
        {
            get { return (CyPadCollection)m_pinListBox.SelectedItem; }
            set { m_pinListBox.SelectedIndex = m_pinListBox.Items.IndexOf(value); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region InitializeComponent

        private void InitializeComponent()
        {
            this.m_pinListBox = new System.Windows.Forms.ListBox();
            this.m_cancelButton = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_okButton = new NorleNo.Common.Base.Controls.CyOkButton();
            this.SuspendLayout();
            // 
            // m_pinListBox
            // 
            this.m_pinListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pinListBox.FormattingEnabled = true;
            this.m_pinListBox.IntegralHeight = false;
            this.m_pinListBox.ItemHeight = 16;
            this.m_pinListBox.Location = new System.Drawing.Point(12, 12);
            this.m_pinListBox.Name = "m_pinListBox";
            this.m_pinListBox.Size = new System.Drawing.Size(598, 145);
            this.m_pinListBox.TabIndex = 0;
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cancelButton.AutoSize = true;
            this.m_cancelButton.CausesValidation = false;
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cancelButton.Location = new System.Drawing.Point(510, 163);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(100, 28);
            this.m_cancelButton.TabIndex = 2;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // m_okButton
            // 
            this.m_okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_okButton.AutoSize = true;
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_okButton.Location = new System.Drawing.Point(404, 163);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new System.Drawing.Size(100, 28);
            this.m_okButton.TabIndex = 1;
            this.m_okButton.Text = "OK";
            this.m_okButton.UseVisualStyleBackColor = true;
            // 
            // CyPadSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(622, 203);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_pinListBox);
            this.MinimumSize = new System.Drawing.Size(246, 130);
            this.Name = "CyPadSelector";
            this.Text = "Select Pin Assignment";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ListBox m_pinListBox;
        private CyCancelButton m_cancelButton;
        private CyOkButton m_okButton;
        #endregion
    }
}
