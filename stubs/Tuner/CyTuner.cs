// Stands in for a component's tuner, the program a component author ships as the component's tuner
// DLL and that the design editor's Launch Tuner loads: a window with the placed instance's
// parameters (edited and given back on OK), the ports the program offers, and a one-byte register
// read and write at a sub-address of the target through the chosen port.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using NorleNo.Extensions.Tuner;

namespace Tuner
{
    public class CyTuner : CyTunerProviderBase_v2
    {
        private CyTunerParams_v1 m_parameters;
        private ICyTunerCommApi_v1 m_comm;
        private ComboBox m_ports;
        private TextBox m_address;
        private TextBox m_value;
        private Label m_status;
        private DataGridView m_grid;

        public override bool LaunchTuner(CyTunerParams_v1 parameters, ICyTunerCommApi_v1 comm, CyTunerGUIMode_v1 mode)
        {
            m_parameters = parameters;
            m_comm = comm;
            comm.StatusChangedEvent += OnStatus;
            Form form = MakeForm(mode);
            try
            {
                bool accepted = form.ShowDialog() == DialogResult.OK && mode == CyTunerGUIMode_v1.READWRITE;
                if (accepted)
                {
                    m_grid.EndEdit();
                    foreach (DataGridViewRow row in m_grid.Rows)
                    {
                        m_parameters.SetParameter((string)row.Cells[0].Value, Convert.ToString(row.Cells[1].Value));
                    }
                }
                comm.StatusChangedEvent -= OnStatus;
                return accepted;
            }
            finally
            {
                form.Dispose();
                // The window is gone before the tuner returns: under Mono the tuner's domain has an
                // X connection of its own that nothing else flushes.
                Application.DoEvents();
            }
        }

        public override bool LaunchTuner(CyTunerParams_v1 parameters, ICyTunerCommApi_v2 comm, CyTunerGUIMode_v1 mode)
        {
            return LaunchTuner(parameters, (ICyTunerCommApi_v1)comm, mode);
        }

        public override CyTunerParams_v1 GetParameters()
        {
            return m_parameters;
        }

        private Form MakeForm(CyTunerGUIMode_v1 mode)
        {
            var form = new Form
            {
                Text = "Tuner",
                ClientSize = new Size(420, 360),
                StartPosition = FormStartPosition.CenterScreen,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false,
                MaximizeBox = false,
            };
            m_ports = new ComboBox { Bounds = new Rectangle(70, 10, 250, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            var v2 = m_comm as ICyTunerCommApi_v2;
            if (v2 != null)
            {
                foreach (string port in v2.GetPorts()) m_ports.Items.Add(port);
            }
            var connect = new Button { Bounds = new Rectangle(330, 9, 80, 23), Text = "Connect" };
            m_address = new TextBox { Bounds = new Rectangle(70, 40, 60, 20), Text = "0" };
            m_value = new TextBox { Bounds = new Rectangle(180, 40, 60, 20) };
            var read = new Button { Bounds = new Rectangle(250, 39, 75, 23), Text = "Read" };
            var write = new Button { Bounds = new Rectangle(335, 39, 75, 23), Text = "Write", Enabled = mode == CyTunerGUIMode_v1.READWRITE };
            m_status = new Label { Bounds = new Rectangle(10, 68, 400, 32), Text = m_ports.Items.Count + " port(s)" };
            m_grid = new DataGridView
            {
                Bounds = new Rectangle(10, 105, 400, 210),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ReadOnly = mode != CyTunerGUIMode_v1.READWRITE,
            };
            m_grid.Columns.Add("Name", "Parameter");
            m_grid.Columns.Add("Value", "Value");
            m_grid.Columns[0].ReadOnly = true;
            foreach (string name in m_parameters.GetAllParameterNames())
            {
                m_grid.Rows.Add(name, m_parameters.GetParameter(name));
            }
            var ok = new Button { Bounds = new Rectangle(250, 325, 75, 25), Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Bounds = new Rectangle(335, 325, 75, 25), Text = "Cancel", DialogResult = DialogResult.Cancel };
            connect.Click += (s, e) => Connect();
            read.Click += (s, e) => Read();
            write.Click += (s, e) => Write();
            form.Controls.AddRange(new Control[]
            {
                new Label { Bounds = new Rectangle(10, 13, 55, 20), Text = "Port" }, m_ports, connect,
                new Label { Bounds = new Rectangle(10, 43, 55, 20), Text = "Address" }, m_address,
                new Label { Bounds = new Rectangle(140, 43, 40, 20), Text = "Value" }, m_value, read, write,
                m_status, m_grid, ok, cancel,
            });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            if (m_ports.Items.Count > 0) m_ports.SelectedIndex = 0;
            return form;
        }

        private bool Connect()
        {
            var v2 = m_comm as ICyTunerCommApi_v2;
            if (v2 != null && m_ports.SelectedItem != null && v2.SelectedPort != (string)m_ports.SelectedItem)
            {
                if (v2.SelectPort((string)m_ports.SelectedItem) != 0) return false;
            }
            else if (v2 == null && m_comm.ConfigureCommunications() != 0)
            {
                return false;
            }
            if (m_comm.Connect() != 0) return false;
            m_status.Text = "Connected" + (v2 == null ? string.Empty : " to " + v2.SelectedPort);
            return true;
        }

        private void Read()
        {
            int address;
            if (!Parse(m_address.Text, out address) || !Connect()) return;
            byte[] data = new byte[1];
            if (m_comm.ReadData(address, ref data, 1) == 0)
            {
                m_value.Text = "0x" + data[0].ToString("X2");
                m_status.Text = string.Format("Read 0x{0:X2} at {1}", data[0], address);
            }
        }

        private void Write()
        {
            int address, value;
            if (!Parse(m_address.Text, out address) || !Parse(m_value.Text, out value) || !Connect()) return;
            if (m_comm.WriteData(address, new[] { (byte)value }, 1) == 0)
            {
                m_status.Text = string.Format("Wrote 0x{0:X2} at {1}", (byte)value, address);
            }
        }

        private bool Parse(string text, out int value)
        {
            text = text.Trim();
            bool ok = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? int.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)
                : int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            if (!ok) m_status.Text = string.Format("'{0}' is no number.", text);
            return ok;
        }

        /// <summary>The status the program's port reports (its errors among them).</summary>
        public void OnStatus(string message)
        {
            m_status.Text = message;
        }
    }
}
