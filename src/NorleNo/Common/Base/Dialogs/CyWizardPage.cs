using ActiproSoftware.Wizard;

namespace NorleNo.Common.Base.Dialogs
{
	/// <summary>
	/// Wizard page
	/// </summary>
	public abstract class CyWizardPage<T> : WizardPage
	{
		/// <summary>
		/// This function is called whenever a page is entering the wizard.
		/// Override it to take any actions that are required when a page is
		/// entered.
		/// </summary>
		public virtual void OnPageEntering(T data)
		{ }

		/// <summary>
		/// This function is called whenever the page has entered the wizard.
		/// Override it to take any actions that are required after a page
		/// has been entered.
		/// </summary>
		public virtual void OnPageEntered(T data)
		{ }

		/// <summary>
		/// This function is called whenever the user presses the back button.
		/// Override it to take any actions that are required when 
		/// transitioning into the previous page.
		/// </summary>
		public virtual void OnBack(T data)
		{ }

		/// <summary>
		/// This function is called whenever the user presses the finish
		/// button.  Override it to take any actions that are required when
		/// leaving the last page of the wizard.
		/// </summary>
		public virtual void OnFinish(T data)
		{ }

		/// <summary>
		/// This function is called when CyWizardPage.OnNext() returns an error. It allows
		/// derived classes to display error messages.
		/// </summary>
		/// <param name="err">The error that was returned by CyWizardPage.OnNext()</param>
		public virtual void DisplayNextCanceledError(CyErr err)
		{
		}

		/// <summary>
		/// This function is called whenever the user presses the next button. This function
		/// should return CyErr.Ok if the page can be passed. Any other return
		/// value will abort the transition to the next page.
		/// </summary>
		public virtual CyErr OnNext(T data)
		{
			// Passing by default means pages without checks never block Next.
			return CyErr.Ok;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="isInteriorPage"></param>
		/// <param name="pageCaption"></param>
		/// <param name="pageDescription"></param>
		protected CyWizardPage(bool isInteriorPage, string pageCaption, string pageDescription) : base()
		{
			IsInteriorPage = isInteriorPage;
			// Null caption or description become empty strings, so the wizard always gets a string
			// to show.
			PageCaption = pageCaption ?? string.Empty;
			PageDescription = pageDescription ?? string.Empty;
		}
	}
}
