/*
 * Wizard page where target IDEs are chosen. The selection becomes OutputData.TargetIDEs, which
 * PopulateNewProjectData passes as build settings, and Next always leads to the create-project
 * page.
 */
using System.Windows.Forms;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewPrjWizardPanelIDE : CyNewPrjWizardPanel<CyBuildSettingTargetIdesControl>
    {
        public CyNewPrjWizardPanelIDE(ICyNewPrjWizardPageNavigator navigator) :
            base(navigator, new CyBuildSettingTargetIdesControl(), CyPrjMgmtResource.SelectTargetIDEs, CyPrjMgmtResource.SelectTargetIDEsDescr)
        {
            // The IDE targets control is built once here, when the page is constructed.
            Control.CreateIDETargetsControl(null, null, true);
        }

        //Every new control in this panel needs to implement these methods
        protected override void SetDataFromControl(CyNewPrjWizardData data)
        {
            data.OutputData.TargetIDEs = Control.GetTargetIDESettings();
        }

        public override int GetNextPageIndex(CyNewPrjWizardData data)
        {
            return this.Navigator.PageIndexCreateProject;
        }
    }
}
