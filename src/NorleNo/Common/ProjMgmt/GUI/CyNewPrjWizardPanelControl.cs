/*
 * Base for new-project wizard panels. It provides a DataChanged event that derived panels raise
 * through OnDataChanged, and it mutes that event while InitDisplay lets the panel load its
 * controls from the wizard data.
 */
namespace NorleNo.Common.ProjMgmt.GUI
{
    using System;
    using System.Windows.Forms;
    using NorleNo.Common.Base;
 
    public class CyNewPrjWizardPanelControl : UserControl
    {
        public event EventHandler DataChanged;

        private readonly CySuspendDisableMethod m_dataChangedSuspendMgr;
        
        public CyNewPrjWizardPanelControl()
        {
            this.m_dataChangedSuspendMgr = new CySuspendDisableMethod();
        }

        protected virtual void OnDataChanged(EventArgs e)
        {
            if (!this.m_dataChangedSuspendMgr.IsSuspended)
            {
                CyBasic.RaiseEvent(this.DataChanged, this, e);
            }
        }

        public void InitDisplay(CyNewPrjWizardData data)
        {
            // Change events fired by controls during InitDisplayImpl raise no DataChanged; the
            // suspension ends when this block exits.
            using (this.m_dataChangedSuspendMgr.Suspend())
            {
                this.InitDisplayImpl(data);
            }
        }

        protected virtual void InitDisplayImpl(CyNewPrjWizardData data) {}
    }
}
