using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.Wizard;

namespace NorleNo.Common.Base.Dialogs
{
	partial class CyWizard<T>
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		private Wizard m_wizard;

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			WindowsClassicWizardRenderer windowsClassicWizardRenderer1 = new WindowsClassicWizardRenderer();
			this.m_wizard = new Wizard();
			((ISupportInitialize)(this.m_wizard)).BeginInit();
			this.SuspendLayout();
			// 
			// m_wizard
			// 
			this.m_wizard.BackButtonText = "< &Back";
			this.m_wizard.BackButtonWidth = 100;
			this.m_wizard.ButtonHeight = 28;
			this.m_wizard.CancelButtonWidth = 100;
			this.m_wizard.Dock = DockStyle.Fill;
			this.m_wizard.FinishButtonText = "&Finish";
			this.m_wizard.FinishButtonWidth = 100;
			this.m_wizard.HelpButtonText = "&Help";
			this.m_wizard.HelpButtonWidth = 100;
			this.m_wizard.Location = new Point(0, 0);
			this.m_wizard.Name = "m_wizard";
			this.m_wizard.NextButtonText = "&Next >";
			this.m_wizard.NextButtonWidth = 100;
			this.m_wizard.PageSequenceType = WizardPageSequenceType.Stack;
			this.m_wizard.Renderer = windowsClassicWizardRenderer1;
			this.m_wizard.Size = new Size(622, 435);
			this.m_wizard.TabIndex = 0;
			this.m_wizard.Text = "wizard1";
			// 
			// CyWizard
			// 
			this.AutoScaleDimensions = new SizeF(8F, 16F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(622, 435);
			this.Controls.Add(this.m_wizard);
			this.MaximumSize = new Size(800, 600);
			this.Name = "CyWizard";
			this.Text = "cywizard";
			((ISupportInitialize)(this.m_wizard)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
