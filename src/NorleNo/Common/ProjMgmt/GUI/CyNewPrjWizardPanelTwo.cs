/*
 * Second wizard page, showing a docked panel-2 control that is given both the shared data and this
 * page so that it can call back into the page. On entry, a device that has already been chosen is
 * passed to the control's family checkbox handling, and the title bar is refreshed. On Next, two
 * content choices skip the rest of the wizard by jumping to the final page. The other methods pass
 * radio-button changes on to the control.
 */
using ActiproSoftware.Wizard;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewPrjWizardPanelTwo : CyWizardPage<CyNewPrjWizardData>
    {
        // Members
        readonly CyNewPrjWizardPanel2Control m_control;

        // Constructor
        public CyNewPrjWizardPanelTwo(CyNewPrjWizardData data)
            : base(/* includeNextButton */ true,
                string.Empty /* caption */,
                string.Empty /* description */)
        {
            m_control = new CyNewPrjWizardPanel2Control(data, this)
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
            };
            Controls.Add(m_control);

            HelpButtonVisible = false;
        }

        // Overridden methods
        public override void OnPageEntering(CyNewPrjWizardData data)
        {
            var device = data.OutputData.Device;
            // With no device chosen, the control's checkbox handling is skipped.
            if (device != null)
                m_control.HandleFamilyCheckboxInteraction(device);

            CyNewPrjWizard.SetTitleBar(Wizard.ParentForm, data);
        }

        public override CyErr OnNext(CyNewPrjWizardData data)
        {
            // CONTINUE_DESIGN takes the same shortcut as an empty schematic.
            if ((data.OutputData.ProjectContentChosen == CyNewPrjWizardOutputData.ProjectContent.CONTINUE_DESIGN) ||
                (data.OutputData.ProjectContentChosen == CyNewPrjWizardOutputData.ProjectContent.EMPTY_SCHEMATIC))
            {
                // If we choose an empty schematic, steer us to the last page.
                // It is the only one that should show.
                Wizard.SelectedPage = Wizard.Pages[Wizard.Pages.Count - 1];
                return new CyErr("Page selection override");
            }
            return CyErr.Ok;
        }

        internal void CheckExampleRadioButton()
        {
            m_control.CheckExampleRadioButton();
        }

        internal void RemoveMyTemplatesRadiaButton()
        {
            m_control.RemoveMyTemplatesRadiaButton();
        }
    }
}
