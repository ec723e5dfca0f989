/*
 * Generic base that hosts one panel control filling the page and moves data between that control
 * and the wizard data. The control's state is written into the data on Next, Back and Finish, and
 * the control is refreshed from the data when the page is entered. On Next the page validates,
 * selects the following page itself from GetNextPageIndex, and returns a private sentinel error
 * that DisplayNextCanceledError does not show.
 */
using System;
using NorleNo.Common.ProjMgmt.Templates;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.Windows.Forms;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public abstract class CyNewPrjWizardPanel<T>: CyNewPrjWizardPanel where T: CyNewPrjWizardPanelControl
    {
        /// <summary>
        /// Compared by reference, so only this exact instance is kept silent.
        /// </summary>
        private static readonly CyErr PAGE_SELECTION_OVERRIDE = new CyErr("Page selection override");

        protected CyNewPrjWizardPanel(ICyNewPrjWizardPageNavigator navigator, T control, string pageCaption, string pageDescription) : base(navigator, pageCaption, pageDescription) 
        {
            this.Control = control;
            T ctrl = this.Control;
            ctrl.Dock = DockStyle.Fill;
            this.Controls.Add(this.Control);
            this.Control.DataChanged += new EventHandler(Control_DataChanged);
        }

        protected T Control { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate for the same method and instance compares equal, so this removes
                // the handler added in the constructor.
                this.Control.DataChanged -= new EventHandler(Control_DataChanged);
            }
            base.Dispose(disposing);
        }

        void Control_DataChanged(object sender, EventArgs e)
        {
            OnControlDataChanged();
        }

        public override void OnPageEntering(CyNewPrjWizardData data)
        {
            base.OnPageEntering(data);

            // Subclasses may prepare the data here first, so the control displays the prepared
            // values.
            InitDataOnEntering(data);
            T ctrl = this.Control;
            ctrl.InitDisplay(data);

        }

        public override CyErr OnNext(CyNewPrjWizardData data)
        {
            SetDataFromControl(data);
            CyErr err = Validate(data);
            if(err.IsNotOk)
            {
                return err;
            }
            int pageIndex = GetNextPageIndex(data);
            this.Wizard.SelectedPage = this.Wizard.Pages[pageIndex];
            return PAGE_SELECTION_OVERRIDE;
        }

        public override void OnBack( CyNewPrjWizardData data )
        {
            // Saving before going back keeps the user's input when the page is visited again.
            SetDataFromControl(data);
            base.OnBack(data);
        }

        public override void OnFinish(CyNewPrjWizardData data)
        {
            SetDataFromControl(data);
            base.OnFinish(data);
        }

        public override void DisplayNextCanceledError(CyErr err)
        {
            if (err != PAGE_SELECTION_OVERRIDE)
            {
                prj.CannotContinueInNewPrjWizard(CyApp.CurrentMsgMgr, err.Message); 
            }
        }

        protected abstract void SetDataFromControl(CyNewPrjWizardData data);

        protected virtual void InitDataOnEntering(CyNewPrjWizardData data)
        {

        }

        protected virtual void OnControlDataChanged()
        {

        }

        protected bool SupportsIDESelection(ICyDcDevice device)
        {
            // Only devices that CyDcUtils.IsMxS40 accepts offer IDE selection.
            var deviceIsMxS40 = CyDcUtils.IsMxS40(device);
            return deviceIsMxS40;
        }

    }
}
