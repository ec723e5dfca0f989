/*
 * Shows a message dialog about moving a project from one device family to another. The public
 * constructor builds the message from the preferred marketing category names of both devices and
 * from the project name. When the pair may migrate, it adds an optional system-settings paragraph
 * and a closing text. Otherwise it shows the forbidden text, hides OK and relabels Cancel, so the
 * one remaining button closes the dialog. InitializeComponent puts the label in a scrolling panel
 * above a separator line and the two buttons.
 */
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyFamilyMigrationDialog : CyDialog
    {
        private CyCancelButton m_cancelButton;
        private GroupBox groupBox1;
        private CyOkButton m_okButton;
        private TableLayoutPanel tableLayoutPanel1;
        private CyCancelButton cyCancelButton1;
        private CyOkButton cyOkButton1;
        private Label m_migrationLabel;
        private TableLayoutPanel tableLayoutPanel3;

        private CyFamilyMigrationDialog()
        {
            InitializeComponent();

            AddHelp("understanding_norleno/framework/Family_Migration_Information.htm");
        }

        public CyFamilyMigrationDialog(ICyDcDevice currentDevice, ICyDcDevice newDevice, string prjName, bool systemSettingsMigrating)
            : this()
        {
            Text = CyPrjMgmtResource.FmlyMigrationDlgTitle;
            
            var text = new StringBuilder();

            var currDeviceCategory = CyDcUtils.GetPreferredMarketingCategory(currentDevice).Name;
            var newDeviceCategory = CyDcUtils.GetPreferredMarketingCategory(newDevice).Name;

            // Migration is allowed only if neither device passes IsFM and both give the same
            // IsMxS40 result. For example, two devices that both fail IsFM and both pass IsMxS40
            // are allowed.
            var allowMigration = !CyDcUtils.IsFM(currentDevice) && !CyDcUtils.IsFM(newDevice) &&
                (CyDcUtils.IsMxS40(currentDevice) == CyDcUtils.IsMxS40(newDevice));

            if (allowMigration)
            {
                text.AppendLine(string.Format(CyPrjMgmtResource.FamilyMigrationDialogOpeningText,
                    currDeviceCategory, prjName, newDeviceCategory)).AppendLine();

                if (systemSettingsMigrating)
                {
                    text.AppendLine(CyPrjMgmtResource.FamilyMigrationSystemSettingText).AppendLine();
                }

                text.Append(CyPrjMgmtResource.FamilyMigrationDialogClosingText);
            }
            else
            {
                text.AppendLine(string.Format(CyPrjMgmtResource.FamilyMigrationForbiddenText,
                    currDeviceCategory, prjName, newDeviceCategory)).AppendLine();

                m_okButton.Visible = false;
                // m_cancelButton keeps DialogResult.Cancel and stays the form's CancelButton, so
                // on this path the dialog always closes with Cancel.
                m_cancelButton.Text = "OK";
            }

            m_migrationLabel.Text = text.ToString();
        }

        #region Generated Code
        
        private void PerformDispose()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_cancelButton = new CyCancelButton();
            this.groupBox1 = new GroupBox();
            this.m_okButton = new CyOkButton();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.cyCancelButton1 = new CyCancelButton();
            this.cyOkButton1 = new CyOkButton();
            this.m_migrationLabel = new Label();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_cancelButton.AutoSize = true;
            this.m_cancelButton.CausesValidation = false;
            this.m_cancelButton.DialogResult = DialogResult.Cancel;
            this.m_cancelButton.FlatStyle = FlatStyle.System;
            this.m_cancelButton.Location = new Point(513, 394);
            this.m_cancelButton.Margin = new Padding(6, 3, 0, 3);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new Size(100, 28);
            this.m_cancelButton.TabIndex = 1;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Location = new Point(12, 386);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(598, 2);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            // 
            // m_okButton
            // 
            this.m_okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_okButton.AutoSize = true;
            this.m_okButton.DialogResult = DialogResult.OK;
            this.m_okButton.FlatStyle = FlatStyle.System;
            this.m_okButton.Location = new Point(407, 394);
            this.m_okButton.Margin = new Padding(6, 3, 0, 3);
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.Size = new Size(100, 28);
            this.m_okButton.TabIndex = 0;
            this.m_okButton.Text = "OK";
            this.m_okButton.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.cyCancelButton1, 2, 0);
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new Size(200, 100);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // cyCancelButton1
            // 
            this.cyCancelButton1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cyCancelButton1.AutoSize = true;
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = DialogResult.Cancel;
            this.cyCancelButton1.FlatStyle = FlatStyle.System;
            this.cyCancelButton1.Location = new Point(100, 3);
            this.cyCancelButton1.Margin = new Padding(6, 3, 0, 3);
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.Size = new Size(100, 28);
            this.cyCancelButton1.TabIndex = 5;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            // 
            // cyOkButton1
            // 
            this.cyOkButton1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = DialogResult.OK;
            this.cyOkButton1.FlatStyle = FlatStyle.System;
            this.cyOkButton1.Location = new Point(305, 3);
            this.cyOkButton1.Margin = new Padding(6, 3, 0, 3);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new Size(100, 28);
            this.cyOkButton1.TabIndex = 3;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            // 
            // m_migrationLabel
            // 
            this.m_migrationLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_migrationLabel.AutoSize = true;
            this.m_migrationLabel.Location = new Point(3, 3);
            this.m_migrationLabel.Margin = new Padding(3);
            this.m_migrationLabel.Name = "m_migrationLabel";
            this.m_migrationLabel.Size = new Size(591, 17);
            this.m_migrationLabel.TabIndex = 9;
            this.m_migrationLabel.Text = "Family migration warning text";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel3.AutoScroll = true;
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.m_migrationLabel, 0, 0);
            this.tableLayoutPanel3.Location = new Point(13, 13);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 367F));
            this.tableLayoutPanel3.Size = new Size(597, 367);
            this.tableLayoutPanel3.TabIndex = 9;
            // 
            // CyFamilyMigrationDialog
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new Size(622, 434);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.tableLayoutPanel3);
            this.Controls.Add(this.groupBox1);
            this.MinimumSize = new Size(488, 102);
            this.Name = "CyFamilyMigrationDialog";
            this.Text = "CyFamilyMigrationDialog";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
