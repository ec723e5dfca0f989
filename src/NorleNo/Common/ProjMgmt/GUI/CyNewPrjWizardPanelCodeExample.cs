/*
 * Wizard page for picking a code example. It records the chosen project, or a whole example
 * workspace, on the output data. When nothing local is selected yet, it downloads the example's
 * parcel. It then continues to the IDE page only for devices that support one.
 */
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewPrjWizardPanelCodeExample : CyNewPrjWizardPanel<CyExamplePrjBrowserControl>
    {
        public CyNewPrjWizardPanelCodeExample(ICyNewPrjWizardPageNavigator navigator) :
            base(navigator, new CyExamplePrjBrowserControl(CyPrjMgr.GetAppPlugin().ExamplePrjMgr, null), CyPrjMgmtResource.NewPrjWizard_Page3CaptionExample, string.Empty)
        {
        }

        public override CyErr OnNext(CyNewPrjWizardData data)
        {
            // The selection is read first so the null check below sees the current choice.
            SetDataFromControl(data);

            //NOT YET DOWNLOADED - LET'S DO SO
            if (data.OutputData.NewPrjItem == null &&
                Control.SelectedParcel != null)
            {
                // A failed download is returned, so the wizard stays on this page and shows the
                // error.
                CyErr err = Control.DownloadParcel(Control.SelectedParcel.Example.Parcel.Name);
                if (err.IsNotOk)
                {
                    return err;
                }
            }

            // The base OnNext reads the control again before validating, so the selection made
            // after the download is what gets checked.
            return base.OnNext(data);
        }

        //Every new control in this panel needs to implement these methods
        protected override void SetDataFromControl(CyNewPrjWizardData data)
        {
            var output = data.OutputData;
            CyNewPrjItem selectedProj;
            // A selected workspace takes precedence over a selected project. Wrapping it in
            // CyExampleWkspItem is what makes PopulateNewProjectData treat it as a large example
            // and skip the project name check.
            if (string.IsNullOrEmpty(Control.SelectedWrkspc))
            {
                selectedProj = Control.SelectedProj;
            }
            else
            {
                selectedProj = new CyExampleWkspItem(Control.SelectedWrkspc);
            }
            output.NewPrjItem = selectedProj;
            data.OutputData.ExampleFilterText = Control.KeywordFilterText;
        }

        //Every new panel in this wizard needs to implement this method
        public override CyErr Validate(CyNewPrjWizardData data)
        {
            if ( data.OutputData.NewPrjItem == null )
            {
                return new CyErr( "No code example has been selected." );
            }
            return base.Validate(data);
        }

        public override int GetNextPageIndex(CyNewPrjWizardData data)
        {
            // The IDE page is offered only when the chosen device passes SupportsIDESelection.
            if ( !SupportsIDESelection(data.OutputData.Device) )
            {
                return this.Navigator.PageIndexCreateProject;
            }
            return this.Navigator.PageIndexTargetIDE;
        }
    }
}
