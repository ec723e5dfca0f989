/*
 * Base panel for build-setting wizard pages; subclasses call OnPropertyValueChanged to raise
 * PropertyValueChanged and may override RequiredMinimumWidth, which is zero by default.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyBuildSettingCustomControl : CyNewPrjWizardPanelControl
    {        
        public event EventHandler PropertyValueChanged;

        protected void OnPropertyValueChanged()
        {
            CyBasic.RaiseEvent(PropertyValueChanged, this, new EventArgs());
        }

        public virtual int RequiredMinimumWidth
        {
            get { return 0; }
        }
    }
}
