using System;
using ActiproSoftware.Wizard;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Base.Dialogs
{
	/// <summary>
	/// This class defines a wizard. It manages the transitions between the wizard pages
	/// and allows access to components required by all pages.
	/// </summary>
	public partial class CyWizard<T> : CyDialog
	{
		private T m_data;

		/// <summary>
		/// Unhooks every handler added in the public constructor; keep both lists in step when
		/// adding events.
		/// </summary>
		private void PerformDispose()
		{
			//unsubscribe events of wizard
			m_wizard.NextButtonClick -= m_wizard_NextButtonClick;
			m_wizard.SelectionChanging -= m_wizard_SelectionChanging;
			m_wizard.SelectionChanged -= m_wizard_SelectionChanged;
			m_wizard.HelpButtonClick -= m_wizard_HelpButtonClick;
			m_wizard.BackButtonClick -= m_wizard_BackButtonClick;
			m_wizard.FinishButtonClick -= m_wizard_FinishButtonClick;
			m_wizard.FinishButton.VisibleChanged -= FinishButton_VisibleChanged;
				
		}

		/// <summary>
		/// Returns the shared data of the wizard.
		/// </summary>
		public T Data
		{
			get { return m_data; }
		}

		/// <summary>
		/// Adds the given page to the end of the list of wizard pages and returns its 
		/// zero-based index.
		/// </summary>
		/// <param name="page">Wizard page to be added</param>
		/// <returns>Zero-based index of the added page</returns>
		public int AddPage(CyWizardPage<T> page)
		{
			return m_wizard.Pages.Add(page);
		}

		/// <summary>
		/// Selects the page at the given index.
		/// </summary>
		/// <param name="page"></param>
		/// <returns>Returns true if the page index is valid.</returns>
		public bool SetSelectedPage(int page)
		{
			bool success = false;
			// An out-of-range index leaves the selection as it was and returns false rather than
			// throwing.
			if ((page >= 0) && (page < m_wizard.Pages.Count))
			{
				success = true;
				m_wizard.SelectedIndex = page;
			}

			return success;
		}

		/// <summary>
		/// Currently selected page.
		/// </summary>
		public WizardPage SelectedPage
		{
			get { return m_wizard.SelectedPage; }
		}

		/// <summary>
		/// Currently selected page index.
		/// </summary>
		public int SelectedIndex
		{
			get { return m_wizard.SelectedIndex; }
		}

		/// <summary>
		/// Wizard constructor
		/// </summary>
		/// <param name="helpTopic"></param>
		private CyWizard(string helpTopic)
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			AddHelp(helpTopic);

			// Configure form based on the next button
			AcceptButton = m_wizard.NextButton;
			CancelButton = m_wizard.CancelButton;
		}

		/// <summary>
		/// Wizard constructor
		/// </summary>
		/// <param name="titleText"></param>
		/// <param name="helpProviderTopic"></param>
		/// <param name="data"></param>
		public CyWizard(string titleText, string helpProviderTopic, T data) : this(helpProviderTopic)
		{
			// The private constructor runs first, so the wizard and help exist before the handlers
			// are attached.
			Text = titleText;
			m_data = data;

			m_wizard.NextButtonClick += m_wizard_NextButtonClick;
			m_wizard.SelectionChanging += m_wizard_SelectionChanging;
			m_wizard.SelectionChanged += m_wizard_SelectionChanged;
			m_wizard.HelpButtonClick += m_wizard_HelpButtonClick;
			m_wizard.BackButtonClick += m_wizard_BackButtonClick;
			m_wizard.FinishButtonClick += m_wizard_FinishButtonClick;
			m_wizard.FinishButton.VisibleChanged += FinishButton_VisibleChanged;
		}

		/// <summary>
		/// Keeps Enter on whichever of Next or Finish is showing, so Enter finishes on the last
		/// page instead of pressing a hidden Next.
		/// </summary>
		private void FinishButton_VisibleChanged(object sender, EventArgs e)
		{
			if (m_wizard.FinishButton.Visible)
			{
				// The accept button is on the Finish
				AcceptButton = m_wizard.FinishButton;
			}
			else
			{
				// The accept button is on the next button
				AcceptButton = m_wizard.NextButton;
			}
		}

		private void m_wizard_BackButtonClick(object sender, WizardPageCancelEventArgs e)
		{
			// Every page must derive from CyWizardPage<T> with the same T; any other page gives
			// null here and the call throws.
			CyWizardPage<T> page = m_wizard.SelectedPage as CyWizardPage<T>;
			page.OnBack(m_data);
		}

		private void m_wizard_FinishButtonClick(object sender, EventArgs e)
		{
			CyWizardPage<T> page = m_wizard.SelectedPage as CyWizardPage<T>;
			page.OnFinish(m_data);
		}

		private void m_wizard_NextButtonClick(object sender, WizardPageCancelEventArgs e)
		{
			CyWizardPage<T> page = m_wizard.SelectedPage as CyWizardPage<T>;
			// The page may change the shared data before it is checked; an error result leaves
			// those changes in place.
			CyErr err = page.OnNext(m_data);
			if (err.IsNotOk)
			{
				page.DisplayNextCanceledError(err);
				// Cancelling stops the move forward, so the page stays selected after showing its
				// error.
				e.Cancel = true;
			}
		}

		private void m_wizard_HelpButtonClick(object sender, EventArgs e)
		{
			HandleHelpRequest();
		}

		void m_wizard_SelectionChanging(object sender, WizardPageCancelEventArgs e)
		{
			// Uses the page being entered, not the selected one, because selection has not changed
			// yet while this runs.
			CyWizardPage<T> page = e.Page as CyWizardPage<T>;
			page.OnPageEntering(m_data);
		}

		void m_wizard_SelectionChanged(object sender, EventArgs e)
		{
			// By now the selection has moved, so the selected page is the one just entered.
			CyWizardPage<T> page = m_wizard.SelectedPage as CyWizardPage<T>;
			page.OnPageEntered(m_data);
		}

		protected override void Dispose(bool disposing)
		{
			// Handlers are removed only on an explicit dispose, before the child components go.
			if (disposing) { PerformDispose(); }

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
