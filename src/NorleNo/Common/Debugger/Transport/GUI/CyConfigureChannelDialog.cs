/*
 * Shows a fixed-size dialog that hosts a given options control inside a bordered panel, with OK
 * and Cancel buttons that close it with the matching DialogResult. The constructor builds the
 * controls, attaches a help provider for the debugging options topic, then adds the control and
 * replaces the designer's title with the given name.
 */
#region Using Directives

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Framework;

#endregion

namespace NorleNo.Common.Debugger.Transport.GUI
{
	public class CyConfigureChannelDialog : CyDialog
	{
		public CyConfigureChannelDialog(ICyOptionsControl ctrl, string name)
		{
			InitializeComponent();
            AddHelp();

            m_ctrl = ctrl;
            // ctrl must also be a UserControl, or this cast throws InvalidCastException.
            m_pnlContainer.Controls.Add((UserControl)ctrl);
            Text = name;
		}

        private void AddHelp()
        {
            // Help
            CyApp app = CyApp.GetCurrentApp();
            CyDocumentationPlugin docPlugin = CyDocumentationPlugin.GetAppPlugin();
            // Help is attached only when both the current app and the documentation plugin exist.
            if (app != null && docPlugin != null)
            {
                app.CreateHelpProvider(this, CyHelpTopics.Instance.OptionsDebugging);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            m_btnCancel = new CyCancelButton();
            m_btnOk = new CyOkButton();
            m_pnlContainer = new Panel();
            SuspendLayout();
            //
            // m_btnCancel
            //
            m_btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnCancel.AutoSize = true;
            m_btnCancel.CausesValidation = false;
            m_btnCancel.DialogResult = DialogResult.Cancel;
            m_btnCancel.FlatStyle = FlatStyle.System;
            m_btnCancel.Location = new Point(346, 367);
            m_btnCancel.Name = "m_btnCancel";
            m_btnCancel.Size = new Size(100, 28);
            m_btnCancel.TabIndex = 0;
            m_btnCancel.Text = "Cancel";
            m_btnCancel.UseVisualStyleBackColor = true;
            //
            // m_btnOk
            //
            m_btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnOk.AutoSize = true;
            m_btnOk.DialogResult = DialogResult.OK;
            m_btnOk.FlatStyle = FlatStyle.System;
            m_btnOk.Location = new Point(240, 367);
            m_btnOk.Name = "m_btnOk";
            m_btnOk.Size = new Size(100, 28);
            m_btnOk.TabIndex = 1;
            m_btnOk.Text = "OK";
            m_btnOk.UseVisualStyleBackColor = true;
            //
            // m_pnlContainer
            //
            m_pnlContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_pnlContainer.BorderStyle = BorderStyle.FixedSingle;
            m_pnlContainer.Location = new Point(12, 12);
            m_pnlContainer.Name = "m_pnlContainer";
            m_pnlContainer.Size = new Size(433, 350);
            m_pnlContainer.TabIndex = 2;
            //
            // CyConfigureChannelDialog
            //
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(458, 407);
            Controls.Add(m_pnlContainer);
            Controls.Add(m_btnOk);
            Controls.Add(m_btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "CyConfigureChannelDialog";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Channel Configuration";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

		#region Attributes
        private ICyOptionsControl m_ctrl;

        private IContainer components;

        private CyCancelButton m_btnCancel;
		private CyOkButton m_btnOk;
        private Panel m_pnlContainer;
		#endregion

	}
}
