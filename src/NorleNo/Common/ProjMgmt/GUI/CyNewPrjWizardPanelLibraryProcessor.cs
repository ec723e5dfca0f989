/*
 * Wizard page for choosing the processors of a library project. The selection is stored in
 * LibraryProcessors, which the LIBRARY case of PopulateNewProjectData hands to Create, and Next
 * always leads to the create-project page.
 */
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;


namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewPrjWizardPanelLibraryProcessor : CyNewPrjWizardPanel<CyLibProcessorControl>
    {
        public CyNewPrjWizardPanelLibraryProcessor(ICyNewPrjWizardPageNavigator navigator) :
            base(navigator, new CyLibProcessorControl(), CyPrjMgmtResource.NewPrjWizard_Page3CaptionLibProcessors, CyPrjMgmtResource.NewPrjWiz_LibProcessorDesc)
        {
        }

        //Every new control in this panel needs to implement these methods
        protected override void SetDataFromControl(CyNewPrjWizardData data)
        {
            data.OutputData.LibraryProcessors = Control.SelectedProcessors;
        }

        //Every new panel in this wizard needs to implement this method
        public override CyErr Validate(CyNewPrjWizardData data)
        {
            // Any error the control reports blocks Next and is shown with the shared-toolchain
            // message.
            if ( Control.HasError )
            {
                return new CyErr( CyPrjMgmtResource.ProcessorSetDoesNotShareToolchain );
            }
            return base.Validate(data);
        }

        public override int GetNextPageIndex(CyNewPrjWizardData data)
        {
            return this.Navigator.PageIndexCreateProject;
        }
    }
}
