/*
 * Wizard page for starting from one of the user's own templates, browsed through
 * InputData.MyTemplatesMgr. The chosen item becomes NewPrjItem, whose canonical folder the
 * MY_TEMPLATE case uses as the template. Next goes to the IDE page only for devices that support
 * one.
 */
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewPrjWizardPanelTemplates : CyNewPrjWizardPanel<CyMyTemplatesPrjBrowserControl>
    {
        public CyNewPrjWizardPanelTemplates(CyNewPrjWizardData data, ICyNewPrjWizardPageNavigator navigator) :
            base(navigator, new CyMyTemplatesPrjBrowserControl(data.InputData.MyTemplatesMgr), CyPrjMgmtResource.NewPrjWizard_Page3CaptionTemplate, string.Empty)
        {
        }

        //Every new control in this panel needs to implement these methods
        protected override void SetDataFromControl(CyNewPrjWizardData data)
        {
            data.OutputData.NewPrjItem = Control.SelectedProj;
        }

        //Every new panel in this wizard needs to implement this method
        public override CyErr Validate( CyNewPrjWizardData data )
        {
            // Next is refused until a template is chosen, because the MY_TEMPLATE case reads
            // NewPrjItem without checking it for null.
            if ( data.OutputData.NewPrjItem == null )
            {
                return new CyErr( "No template has been selected." );
            }
            return base.Validate(data);
        }

        public override int GetNextPageIndex(CyNewPrjWizardData data)
        {
            if ( !SupportsIDESelection(data.OutputData.Device) )
            {
                return this.Navigator.PageIndexCreateProject;
            }
            return this.Navigator.PageIndexTargetIDE;
        }
    }
}
