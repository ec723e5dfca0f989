/*
 * Wizard page that shows one docked panel-4 control built on the shared wizard data. Each time the
 * page is entered, the control reloads its display from that data and the parent form's title bar
 * is refreshed. The caption then switches between workspace and project wording to match the
 * chosen target type.
 */
using ActiproSoftware.Wizard;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewPrjWizardPanelFour : CyWizardPage<CyNewPrjWizardData>
    {
        // Members
        readonly CyNewPrjWizardPanel4Control m_control;

        // Constructor
        public CyNewPrjWizardPanelFour(CyNewPrjWizardData data)
            : base(/* includeNextButton */ true,
                CyPrjMgmtResource.NewPrjWizard_Page4CaptionNewPrj /* caption */,
                CyPrjMgmtResource.NewPrjWizard_Page4Desc /* description */)
        {
            m_control = new CyNewPrjWizardPanel4Control(data)
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
            };
            Controls.Add(m_control);

            HelpButtonVisible = false;
        }
        // Overridden methods
        public override void OnPageEntering(CyNewPrjWizardData data)
        {
            m_control.UpdateDisplayFromData();
            CyNewPrjWizard.SetTitleBar(Wizard.ParentForm, data);
            // Any target type other than WORKSPACE, LIBRARY included, gets the project caption
            // that the constructor also set.
            PageCaption = data.OutputData.TargetTypeChosen == CyNewPrjWizardOutputData.TargetType.WORKSPACE ?
                            CyPrjMgmtResource.NewPrjWizard_Page4CaptionNewWksp : CyPrjMgmtResource.NewPrjWizard_Page4CaptionNewPrj;
        }
    }
}
