using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Db.GarreTec
{
    partial class CyParamEditor
    {
        private IContainer components = null;
        private Panel m_outerpanel;
        private CyCancelButton m_cancelButton;
        private CyButton m_applyButton;
        private CyOkButton m_okButton;
        private CyButton m_dataSheetButton;
        private Label label1;
        private Panel m_panel;
        private TextBox m_instNameTextBox;
        private GroupBox groupBox1;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_outerpanel = new Panel();
            this.m_cancelButton = new CyCancelButton();
            this.m_applyButton = new CyButton();
            this.m_okButton = new CyOkButton();
            this.m_dataSheetButton = new CyButton();
            this.label1 = new Label();
            this.m_panel = new Panel();
            this.m_instNameTextBox = new TextBox();
            this.groupBox1 = new GroupBox();
            this.m_outerpanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_outerpanel
            // 
            this.m_outerpanel.Controls.Add(this.m_cancelButton);
            this.m_outerpanel.Controls.Add(this.m_applyButton);
            this.m_outerpanel.Controls.Add(this.m_okButton);
            this.m_outerpanel.Controls.Add(this.m_dataSheetButton);
            this.m_outerpanel.Controls.Add(this.label1);
            this.m_outerpanel.Controls.Add(this.m_panel);
            this.m_outerpanel.Controls.Add(this.m_instNameTextBox);
            this.m_outerpanel.Controls.Add(this.groupBox1);
            this.m_outerpanel.Dock = DockStyle.Fill;
            this.m_outerpanel.Location = new Point(0, 0);
            this.m_outerpanel.Margin = new Padding(0);
            this.m_outerpanel.Name = "m_outerpanel";
            this.m_outerpanel.Padding = new Padding(0, 6, 0, 0);
            this.m_outerpanel.Size = new Size(782, 555);
            this.m_outerpanel.TabIndex = 0;
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_cancelButton.AutoSize = true;
            this.m_cancelButton.CausesValidation = false;
            this.m_cancelButton.DialogResult = DialogResult.Cancel;
            this.m_cancelButton.FlatStyle = FlatStyle.System;
            this.m_cancelButton.Location = new Point(673, 517);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new Size(100, 28);
            this.m_cancelButton.TabIndex = 14;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // m_applyButton
            // 
            this.m_applyButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_applyButton.AutoSize = true;
            this.m_applyButton.FlatStyle = FlatStyle.System;
            this.m_applyButton.Location = new Point(567, 517);
            this.m_applyButton.Name = "m_applyButton";
            this.m_applyButton.Size = new Size(100, 28);
            this.m_applyButton.TabIndex = 13;
            this.m_applyButton.Text = "Apply";
            this.m_applyButton.UseVisualStyleBackColor = true;
            // 
            // m_okButton
            // 
            this.m_okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_okButton.AutoSize = true;
            this.m_okButton.DialogResult = DialogResult.OK;
            this.m_okButton.FlatStyle = FlatStyle.System;
            this.m_okButton.Location = new Point(461, 517);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new Size(100, 28);
            this.m_okButton.TabIndex = 12;
            this.m_okButton.Text = "OK";
            this.m_okButton.UseVisualStyleBackColor = true;
            // 
            // m_dataSheetButton
            // 
            this.m_dataSheetButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_dataSheetButton.AutoSize = true;
            this.m_dataSheetButton.FlatStyle = FlatStyle.System;
            this.m_dataSheetButton.Location = new Point(13, 517);
            this.m_dataSheetButton.Name = "m_dataSheetButton";
            this.m_dataSheetButton.Size = new Size(100, 28);
            this.m_dataSheetButton.TabIndex = 10;
            this.m_dataSheetButton.Text = "Datasheet";
            this.m_dataSheetButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(10, 12);
            this.label1.Name = "label1";
            this.label1.Size = new Size(49, 17);
            this.label1.TabIndex = 7;
            this.label1.Text = "Name:";
            // 
            // m_panel
            // 
            this.m_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_panel.AutoScroll = true;
            this.m_panel.Location = new Point(13, 37);
            this.m_panel.Name = "m_panel";
            this.m_panel.Size = new Size(760, 466);
            this.m_panel.TabIndex = 9;
            // 
            // m_instNameTextBox
            // 
            this.m_instNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_instNameTextBox.Location = new Point(68, 9);
            this.m_instNameTextBox.Name = "m_instNameTextBox";
            this.m_instNameTextBox.Size = new Size(705, 22);
            this.m_instNameTextBox.TabIndex = 8;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Location = new Point(13, 509);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(760, 2);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            // 
            // CyParamEditor
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(782, 555);
            this.Controls.Add(this.m_outerpanel);
            this.MinimumSize = new Size(450, 154);
            this.Name = "CyParamEditor";
            this.Text = "Edit Parameters - InstanceName";
            this.m_outerpanel.ResumeLayout(false);
            this.m_outerpanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
