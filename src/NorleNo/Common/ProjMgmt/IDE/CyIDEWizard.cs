/*
 * Runs the dialog that exports a design to a third-party IDE as a multi-page wizard. The public
 * constructor picks the help topic from the project's device, gives the shared CyIDEData a default
 * pack name, hooks the wizard's navigation events and adds seven pages. Each navigation handler
 * casts the current or target page to ICyIDEWizardPage and forwards the event with the same m_data
 * object, and with the project on page entry. The pages therefore pass their choices to one
 * another only through m_data. Closing the dialog is refused while the results page is busy, and
 * Dispose unhooks every handler the constructor added.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

using ActiproSoftware.Wizard;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.IDE.CmsisPack;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE
{
    class CyIDEWizard : CyDialog
    {
        #region Constructors

        /// <summary>
        /// Sets up only the controls and the generic help topic; it adds no pages, data or event
        /// handlers.
        /// </summary>
        private CyIDEWizard()
        {
            InitializeComponent();
            AddHelp("export/Export_Design_3rd_Party_IDE.htm");
        }

        /// <summary>
        /// The help topic depends on the chip: driver-style API devices and PrivoNo3 devices each get
        /// their own page, and all others get the generic one.
        /// </summary>
        public CyIDEWizard(CyPrjMgmtProjectPrivoNoExe proj, IEnumerable<string> appFiles)
        {
            InitializeComponent();

            this.m_proj = proj;
            // The driver-style test runs first, so a device that passes both tests gets the
            // driver-style help page.
            if (NorleNo.Common.Db.DeviceDb.Catalog.CyDcUtils.UsesDriverStyleApis(m_proj.SelectedDevice))
            {
                AddHelp("export/fmx/Exporting_a_FM0+_Design_to_Makefile.htm");
            }
            else if (NorleNo.Common.Db.DeviceDb.Catalog.CyDcUtils.IsPrivoNo3(m_proj.SelectedDevice))
            {
                AddHelp("export/privono3/Exporting_a_Design_to_Keil_uVision_IDE_PrivoNo_3.htm");
            }
            else
            {
                AddHelp("export/Export_Design_3rd_Party_IDE.htm");
            }
            
            // The default pack name is the project display name with spaces turned into
            // underscores, version 1.0.0; for example "My Board" becomes "My_Board".
            m_data.PackName = new CyPackName("Galdenia",
                                             (proj != null ? proj.DisplayName.Replace(oldValue: " ", newValue: "_") : "Design"),
                                             1, 0, 0);

            Text = string.Format(CyPrjMgmtResource.IDEExportWizardTitleFmtString, proj.DisplayName);
            m_wizard.NextButtonText = CyPrjMgmtResource.NextButtonText;
            m_wizard.BackButtonText = CyPrjMgmtResource.BackButtonText;
            m_wizard.HelpButtonText = CyPrjMgmtResource.HelpButtonText;
            m_wizard.FinishButtonText = CyPrjMgmtResource.FinishButtonText;
            
            m_wizard.PageSequenceType = WizardPageSequenceType.Dynamic;
            m_wizard.NextButtonClick += m_wizard_NextButtonClick;
            m_wizard.SelectionChanging += m_wizard_SelectionChanging;
            m_wizard.SelectionChanged += m_wizard_SelectionChanged;
            m_wizard.HelpButtonClick += m_wizard_HelpButtonClick;
            m_wizard.BackButtonClick += m_wizard_BackButtonClick;
            m_wizard.FinishButtonClick += m_wizard_FinishButtonClick;
            // Tracking the Finish button's visibility keeps the Enter key bound to whichever of
            // Finish or Next is currently shown.
            m_wizard.FinishButton.VisibleChanged += FinishButton_VisibleChanged;

            AcceptButton = m_wizard.NextButton;
            CancelButton = m_wizard.CancelButton;

            // Wizard pages
            m_selectionPage = new CyIDESelectionPage();
            m_keilPrereqPage = new CyIDEKeilPrereqPage();
            m_legacyKeilNewVsExistingPage = new CyIDELegacyKeilNewVsExistingPage(proj);
            m_packNamePage = new CyPackNamePage(proj);
            m_apiFilesPage = new CyIDEAppFilesPage(appFiles);
            m_reviewPage = new CyIDEReviewPage();
            m_resultsPage = new CyIDEResultsPage();

            // All pages are created and added up front; SelectPage can later jump to any of them
            // through these fields.
            m_wizard.Pages.Add(m_selectionPage);
            m_wizard.Pages.Add(m_keilPrereqPage);
            m_wizard.Pages.Add(m_legacyKeilNewVsExistingPage);
            m_wizard.Pages.Add(m_packNamePage);
            m_wizard.Pages.Add(m_apiFilesPage);
            m_wizard.Pages.Add(m_reviewPage);
            m_wizard.Pages.Add(m_resultsPage);
        }

        #endregion

        #region Destructors

        /// <summary>
        /// A place to clean up any resources that were created, just prior to being closed.
        /// </summary>
        void PerformDispose()
        {
            // Removes exactly the handlers added in the constructor, so the wizard control no
            // longer holds references back to this form.
            m_proj = null;
            m_wizard.NextButtonClick -= m_wizard_NextButtonClick;
            m_wizard.SelectionChanging -= m_wizard_SelectionChanging;
            m_wizard.SelectionChanged -= m_wizard_SelectionChanged;
            m_wizard.HelpButtonClick -= m_wizard_HelpButtonClick;
            m_wizard.BackButtonClick -= m_wizard_BackButtonClick;
            m_wizard.FinishButtonClick -= m_wizard_FinishButtonClick;
            m_wizard.FinishButton.VisibleChanged -= FinishButton_VisibleChanged;
        }

        #endregion

        #region Overridden Methods
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A busy results page means the export is still running. A message is reported and
            // e.Cancel keeps the dialog open; in every other case the base class handles closing.
            if (m_resultsPage == m_wizard.SelectedPage && m_resultsPage.Busy)
            {
                prj.IDEExportInProgress(CyApp.CurrentMsgMgr);
                e.Cancel = true;
            }

            base.OnFormClosing(e);
        }

        #endregion

        #region Event Handlers

        private void FinishButton_VisibleChanged(object sender, EventArgs e)
        {
            if (m_wizard.FinishButton.Visible)
            {
                AcceptButton = m_wizard.FinishButton;
            }
            else
            {
                AcceptButton = m_wizard.NextButton;
            }
        }

        private void m_wizard_BackButtonClick(object sender, WizardPageCancelEventArgs e)
        {
            // The current page gets OnBack with the shared data; this handler never cancels the
            // move.
            ICyIDEWizardPage p = m_wizard.SelectedPage as ICyIDEWizardPage;
            p.OnBack(m_data);
        }

        private void m_wizard_FinishButtonClick(object sender, EventArgs e)
        {
            ICyIDEWizardPage p = m_wizard.SelectedPage as ICyIDEWizardPage;            
            p.OnFinish(m_data);
        }

        private void m_wizard_NextButtonClick(object sender, WizardPageCancelEventArgs e)
        {
            ICyIDEWizardPage p = m_wizard.SelectedPage as ICyIDEWizardPage;
            // The page checks its input and stores it in m_data. It also receives the event args,
            // so it can redirect through SelectPage.
            CyErr err = p.OnNext(m_data, e);

            // A failed check reports the error message, and e.Cancel keeps the wizard on the
            // current page.
            if (err.IsNotOk)
            {
                prj.InvalidIDEWizardData(CyApp.CurrentMsgMgr, err.Message);
                e.Cancel = true;
            }
        }

        private void m_wizard_HelpButtonClick(object sender, EventArgs e)
        {
            if (HelpProvider != null)
            {
                HelpProvider.ShowHelp();
            }
        }

        private void m_wizard_SelectionChanging(object sender, WizardPageCancelEventArgs e)
        {
            // Fires before the switch, with e.Page as the incoming page, so that page can prepare
            // from the project and data. SelectionChanged then calls OnPageEnter once it is the
            // selected page.
            ICyIDEWizardPage p = e.Page as ICyIDEWizardPage;
            p.OnPageEntering(m_proj, m_data);
        }

        private void m_wizard_SelectionChanged(object sender, EventArgs e)
        {
            ICyIDEWizardPage p = m_wizard.SelectedPage as ICyIDEWizardPage;
            p.OnPageEnter(m_proj, m_data);
        }

        #endregion

        #region Components

        /// <summary>
        /// Cancels the pending navigation event and sets the selected page directly, so a page
        /// handler can send the wizard to a specific page instead of its default next or back
        /// target.
        /// </summary>
        internal void SelectPage(WizardPage page, WizardPageCancelEventArgs e)
        {
            e.Cancel = true;
            m_wizard.SelectedPage = page;
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are unhooked before the designer components are disposed.
                PerformDispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            WindowsClassicWizardRenderer windowsClassicWizardRenderer1 = new WindowsClassicWizardRenderer();
            this.m_wizard = new ActiproSoftware.Wizard.Wizard();
            ((System.ComponentModel.ISupportInitialize)(this.m_wizard)).BeginInit();
            this.SuspendLayout();
            // 
            // m_wizard
            // 
            this.m_wizard.BackButtonText = "< &Back";
            this.m_wizard.BackButtonWidth = 100;
            this.m_wizard.ButtonHeight = 28;
            this.m_wizard.CancelButtonWidth = 100;
            this.m_wizard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_wizard.FinishButtonWidth = 100;
            this.m_wizard.HelpButtonText = "&Help";
            this.m_wizard.HelpButtonWidth = 100;
            this.m_wizard.Location = new System.Drawing.Point(0, 0);
            this.m_wizard.Name = "m_wizard";
            this.m_wizard.NextButtonText = "&Next >";
            this.m_wizard.NextButtonWidth = 100;
            this.m_wizard.Renderer = windowsClassicWizardRenderer1;
            this.m_wizard.Size = new System.Drawing.Size(622, 435);
            this.m_wizard.TabIndex = 0;
            this.m_wizard.Text = "wizard1";
            // 
            // CyIDEWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(622, 435);
            this.Controls.Add(this.m_wizard);
            this.MinimumSize = new System.Drawing.Size(443, 281);
            this.Name = "CyIDEWizard";
            this.Text = "cyidewizard";
            ((System.ComponentModel.ISupportInitialize)(this.m_wizard)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Members
        /// <summary>
        /// One data object per wizard, passed to every page callback; it carries the state
        /// collected across pages.
        /// </summary>
        internal CyIDEData m_data = new CyIDEData();
        internal CyPrjMgmtProjectPrivoNoExe m_proj;
        internal CyIDESelectionPage m_selectionPage;
        internal CyPackNamePage m_packNamePage;
        internal CyIDEKeilPrereqPage m_keilPrereqPage;
        internal CyIDELegacyKeilNewVsExistingPage m_legacyKeilNewVsExistingPage;
        internal CyIDEAppFilesPage m_apiFilesPage;
        internal CyIDEReviewPage m_reviewPage;
        internal CyIDEResultsPage m_resultsPage;
        System.ComponentModel.IContainer components;

        private Wizard m_wizard;
        #endregion
    }
}
