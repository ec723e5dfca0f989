/*
 * Hosts an options control in a fixed dialog with OK and Cancel buttons, placing the control
 * inside the container panel and using the passed name as the title.
 */
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Framework;

namespace NorleNo.Common.Transport.GUI {
    public partial class CyConfigureChannelDialog : CyDialog {
        private readonly ICyOptionsControl m_ctrl;

        public CyConfigureChannelDialog(ICyOptionsControl ctrl, string name) {
            InitializeComponent();
            AddHelp("understanding_norleno/framework/debugging_options.htm");
            m_ctrl = ctrl;
            // The cast throws if the control is not a UserControl.
            m_pnlContainer.Controls.Add((UserControl)ctrl);
            Text = name;
        }

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
