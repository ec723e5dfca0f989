using ActiproSoftware.Wizard;

namespace NorleNo.Common.Base.Controls
{
	/// <summary>
	/// A standard wizard that adopts the Common UI look under Windows.
	/// </summary>
	public class CyWizard : Wizard
	{
		/// <summary>
		/// Wizard constructor
		/// </summary>
		public CyWizard()
		{
			// Adopt Windows UI common look
			ButtonHeight = CyButton.ButtonSize.Height;
			// Resource texts and shared sizes replace the literal values so all wizards match the
			// common buttons.
			BackButtonText = CyCmBaseResources.BackButtonText;
			BackButtonWidth = CyButton.ButtonSize.Width;
			NextButtonText = CyCmBaseResources.NextButtonText;
			NextButtonWidth = CyButton.ButtonSize.Width;
			HelpButtonText = CyCmBaseResources.HelpButtonText;
			HelpButtonWidth = CyButton.ButtonSize.Width;
			FinishButtonText = CyCmBaseResources.FinishButtonText;
			FinishButtonWidth = CyButton.ButtonSize.Width;
			CancelButtonWidth = CyButton.ButtonSize.Width;

			// Enter starts on Next; Finish is not the default until the dialog moves the accept
			// button there.
			FormAcceptButton = WizardAcceptButtonDefault.NextButton;
			FormCancelButton = WizardCancelButtonDefault.Cancel;
		}
	}
}
