/*
 * Wizard page where the user picks either a code example or one of their own templates as the new
 * project's starting content. Two browser controls fill the same area. On entry both are hidden,
 * and only the one that matches the chosen content is shown. On Next, that browser's selection is
 * copied into the data kept from construction, and the step fails with a message if nothing was
 * picked. Public setters pass device filter, keyword filter and selection requests on to the
 * example browser.
 */
using ActiproSoftware.Wizard;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewPrjWizardPanelThree : CyWizardPage<CyNewPrjWizardData>
    {
        // Members
        readonly CyExamplePrjBrowserControl m_exampleBrowserControl;
        readonly CyMyTemplatesPrjBrowserControl m_templatesBrowserControl;
        /// <summary>
        /// Kept so that OnNext writes into the same data object the page was built with, whatever
        /// its data argument is.
        /// </summary>
        readonly CyNewPrjWizardData m_data; 
      
        // Constructor
        public CyNewPrjWizardPanelThree(CyNewPrjWizardData data, CyMyTemplatesMgr myTemplatesMgr)
            : base(/* includeNextButton */ true,
                string.Empty /* caption */,
                string.Empty /* description */)
        {
            m_data = data;
            var exampleMgr = CyPrjMgr.GetAppPlugin().ExamplePrjMgr;

            m_exampleBrowserControl = new CyExamplePrjBrowserControl(exampleMgr, null /* prjModel */)
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
            };
            Controls.Add(m_exampleBrowserControl);

            m_templatesBrowserControl = new CyMyTemplatesPrjBrowserControl(myTemplatesMgr)
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
            };
            Controls.Add(m_templatesBrowserControl);

            HelpButtonVisible = false;
        }

        // Overridden methods
        public override void OnPageEntering(CyNewPrjWizardData data)
        {
            // Hiding both first stops a browser shown on an earlier visit from staying visible
            // after the content choice changes. Any other content value leaves both hidden and the
            // caption unchanged.
            m_templatesBrowserControl.Hide();
            m_exampleBrowserControl.Hide();

            switch (data.OutputData.ProjectContentChosen)
            {
                case CyNewPrjWizardOutputData.ProjectContent.EXAMPLE_PROJECT:
                    PageCaption = CyPrjMgmtResource.NewPrjWizard_Page3CaptionExample;
                    m_exampleBrowserControl.Show();
                    SetDeviceFilterComboBox(data.OutputData.Device);
                    CyNewPrjWizard.SetTitleBar(Wizard.ParentForm, data);

                    break;
                case CyNewPrjWizardOutputData.ProjectContent.MY_TEMPLATE:
                    PageCaption = CyPrjMgmtResource.NewPrjWizard_Page3CaptionTemplate;
                    m_templatesBrowserControl.Show();
                    break;
            }
        }

        public override CyErr OnNext(CyNewPrjWizardData data)
        {
            switch (data.OutputData.ProjectContentChosen)
            {
                case CyNewPrjWizardOutputData.ProjectContent.EXAMPLE_PROJECT:
                    m_data.InputData.NewPrjItem = m_exampleBrowserControl.SelectedProj;
                    m_data.InputData.ExampleWkspc = m_exampleBrowserControl.SelectedWrkspc;
                    break;
                case CyNewPrjWizardOutputData.ProjectContent.MY_TEMPLATE:
                    m_data.InputData.NewPrjItem = m_templatesBrowserControl.SelectedProj;
                    // Templates have no workspace, so clearing it makes the check below depend on
                    // NewPrjItem alone.
                    m_data.InputData.ExampleWkspc = null;
                    break;
            }

            var err = CyErr.OK;
            // This fails only when both are null, so an example with a workspace but no project
            // still passes. For content values other than the two above, both fields keep whatever
            // they held before.
            if ((m_data.InputData.ExampleWkspc == null) && (m_data.InputData.NewPrjItem == null))
            {
                err = new CyErr("No code example has been selected.");
                prj.NewProjDataInvalid(CyApp.CurrentMsgMgr, err.Message);
            }
            return err;
        }

        public void SetDeviceFilterComboBox(ICyDcDevice device)
        {
            // A null device leaves the browser's filter unchanged.
            if (device != null)
                m_exampleBrowserControl.SetDeviceFilterComboBox(device);
        }
        
        public bool SetSelectedItem(string canonicalName)
        {
            return m_exampleBrowserControl.SetSelectedItem(canonicalName);
        }

        internal void SetKeywordFilterText(string p)
        {
            m_exampleBrowserControl.KeywordFilterText = p;
        }
    }
}
