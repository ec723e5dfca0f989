/*
 * First page of the new-project wizard, showing a docked panel-1 control that shares the wizard
 * data. Next starts disabled and Back is hidden. On Next, the page decides whether to skip the
 * remaining pages: a workspace or library target jumps straight to the final page. Code outside
 * the page can preset the marketing series through it.
 */
using ActiproSoftware.Wizard;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewPrjWizardPanelOne : CyWizardPage<CyNewPrjWizardData>
    {
        // Members
        readonly CyNewPrjWizardPanel1Control m_control;

        // Constructor
        public CyNewPrjWizardPanelOne(CyNewPrjWizardData data)
            : base(
                /* includeNextButton */ true,
                CyPrjMgmtResource.NewPrjWiz_DeviceSelectionTitle,
                CyPrjMgmtResource.NewPrjWiz_DeviceSelectionDesc)
        {
            NextButtonEnabled = WizardButtonEnabledDefault.False;
            m_control = new CyNewPrjWizardPanel1Control(data)
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
            };
            Controls.Add(m_control);

            HelpButtonVisible = false;
            BackButtonVisible = false;
        }

        // Overridden abstract methods
        public override CyErr OnNext(CyNewPrjWizardData data)
        {
            if ((data.OutputData.TargetTypeChosen == CyNewPrjWizardOutputData.TargetType.WORKSPACE) ||
                (data.OutputData.TargetTypeChosen == CyNewPrjWizardOutputData.TargetType.LIBRARY))
            {
                // If we create a workspace or library, steer us to the last page.
                // It is the only one that should show.
                Wizard.SelectedPage = Wizard.Pages[Wizard.Pages.Count - 1];
                // A result other than Ok reports that this method has already moved the selection.
                // The message names that override rather than a user mistake.
                return new CyErr("Page selection override");
            }
            return CyErr.Ok;
        }

        public override void OnPageEntering(CyNewPrjWizardData data)
        {
            CyNewPrjWizard.SetTitleBar(Wizard.ParentForm, data);
        }

        internal void ExternalSetMarketingSeries(ICyDcMarketingSeries series)
        {
            // A null series is ignored, so the control keeps its current selection.
            if (series != null)
            {
                m_control.ExternalSetMarketingSeries(series);
            }
        }
    }
}
