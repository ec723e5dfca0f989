using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport.GUI
{
    /// <summary>
    /// Dialog around the device configuration page: the user names a device found on a chain and
    /// gives its JTAG instruction register size; OK saves the list of configured devices.
    /// </summary>
    public class CyConfigureDeviceDialog : Form
    {
        private readonly CyDeviceConfigurationOptions m_options = new CyDeviceConfigurationOptions();
        private readonly CyStsMsgMgr m_msgMgr;

        public CyConfigureDeviceDialog(CyStsMsgMgr msgMgr)
        {
            m_msgMgr = msgMgr;
            Text = resource.DeviceConfigurationTransport;
            ClientSize = new Size(Math.Max(m_options.Width, 420), m_options.Height + 36);
            StartPosition = FormStartPosition.CenterParent;

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            m_options.Dock = DockStyle.Fill;
            Controls.Add(m_options);
            Controls.Add(buttons);
            FormClosed += (sender, e) =>
            {
                if (DialogResult == DialogResult.OK)
                {
                    m_options.OnApplyOk();
                }
            };
        }

        /// <summary>Starts the page on a new entry for the device with this silicon ID.</summary>
        public void Configure(uint siliconID)
        {
            m_options.Configure(siliconID);
        }
    }
}
