// Stands in for the port manager of the installed programmer (PP_PC_Wrapper.CyPortManager): it
// offers one simulated probe, a MiniProg3 whose debug port "SIM-PROBE-1" (JTAG/SWD) has one
// simulated Cortex-M target wired on SWD, and whose I2C bridge is a port of its own,
// "SIM-PROBE-1-I2C"; it keeps the bridge's clock setting.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using PP_Accessor;

namespace PP_PC_Wrapper
{
    public class CyPortManager : IPortManager_v1
    {
        /// <summary>
        /// Both port names are fixed and always listed, whether or not a probe is attached, whereas
        /// the installed programmer's port manager lists the probes actually connected; nothing
        /// here raises OnPortListChanged, because this list never changes.
        /// </summary>
        public const string PORT_NAME = "SIM-PROBE-1";
        public const string BRIDGE_NAME = "SIM-PROBE-1-I2C";
        private static readonly string[] I2C_CLOCKS = { "100 kHz", "400 kHz", "1 MHz" };

        /// <summary>Each port's type and the protocols that type offers.</summary>
        private static readonly Dictionary<string, KeyValuePair<string, CyTransferProtocol>> PORTS = new Dictionary<string, KeyValuePair<string, CyTransferProtocol>>
        {
            { PORT_NAME, new KeyValuePair<string, CyTransferProtocol>(CyPortTypes.MP3, CyTransferProtocol.JTAG | CyTransferProtocol.SWD) },
            { BRIDGE_NAME, new KeyValuePair<string, CyTransferProtocol>(CyPortTypes.CY3240, CyTransferProtocol.I2C) },
        };

        private string m_i2cClock = I2C_CLOCKS[0];

        private readonly Dictionary<string, CyPort> m_open = new Dictionary<string, CyPort>();

        public event DelegatePortChanged OnPortListChanged;
        public event DelegateControlChanged OnControlChanged;

        /// <summary>
        /// Entry point PP_Accessor calls through reflection.
        /// </summary>
        public static CyErrorCode Create(out IPortManager_v1 portManager)
        {
            portManager = new CyPortManager();
            return CyErrorCode.OK;
        }

        public static CyErrorCode Destroy(IPortManager_v1 portManager)
        {
            return CyErrorCode.OK;
        }

        public CyErrorCode GetPortTypes(CyTransferProtocol protocols, out string[] portTypes)
        {
            portTypes = PORTS.Values.Where(t => Matches(t.Value, protocols)).Select(t => t.Key).ToArray();
            return CyErrorCode.OK;
        }

        public CyErrorCode GetProtocols(string portType, out CyTransferProtocol protocols)
        {
            protocols = Protocols(portType);
            return protocols != CyTransferProtocol.NOT_SET ? CyErrorCode.OK : new CyErrorCode("Unknown port type " + portType);
        }

        public CyErrorCode GetPorts(CyTransferProtocol protocols, out string[] ports)
        {
            ports = PORTS.Where(p => Matches(p.Value.Value, protocols)).Select(p => p.Key).ToArray();
            return CyErrorCode.OK;
        }

        /// <summary>
        /// Opening a port touches no hardware. Any name in PORTS opens, and opening it again
        /// returns the same CyPort with its state kept.
        /// </summary>
        public CyErrorCode OpenPort(string portName, out IPort_v1 port)
        {
            port = null;
            if (!PORTS.ContainsKey(portName))
            {
                return new CyErrorCode("Port " + portName + " not found");
            }
            CyPort open;
            if (!m_open.TryGetValue(portName, out open))
            {
                open = new CyPort(portName, PORTS[portName].Key, PORTS[portName].Value);
                m_open.Add(portName, open);
            }
            open.IsOpenNow = true;
            port = open;
            return CyErrorCode.OK;
        }

        public CyErrorCode ClosePort(IPort_v1 port)
        {
            CyPort open = port as CyPort;
            if (open == null || !open.IsOpenNow)
            {
                return new CyErrorCode("Port is not open");
            }
            open.IsOpenNow = false;
            return CyErrorCode.OK;
        }

        /// <summary>The settings page of a protocol: for the I2C bridge, its clock.</summary>
        public CyErrorCode GetSettings(string portType, CyTransferProtocol protocol, out Control control)
        {
            control = new Panel();
            if (!Matches(Protocols(portType), protocol))
            {
                return new CyErrorCode("No settings for " + protocol + " on " + portType);
            }
            if (protocol == CyTransferProtocol.I2C)
            {
                var clock = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 90, Width = 100 };
                clock.Items.AddRange(I2C_CLOCKS);
                clock.SelectedItem = m_i2cClock;
                clock.SelectedIndexChanged += (sender, e) =>
                {
                    m_i2cClock = (string)clock.SelectedItem;
                    OnControlChanged?.Invoke(portType, protocol);
                };
                control.Controls.Add(new Label { Text = "I2C clock:", Top = 3, Width = 85 });
                control.Controls.Add(clock);
            }
            return CyErrorCode.OK;
        }

        /// <summary>Reads the settings SaveSettings wrote; no file name restores the defaults.</summary>
        public CyErrorCode RestoreSettings(string fileName)
        {
            string clock = I2C_CLOCKS[0];
            if (!string.IsNullOrEmpty(fileName))
            {
                if (!File.Exists(fileName))
                {
                    return new CyErrorCode("No settings in " + fileName);
                }
                clock = (string)XElement.Load(fileName).Attribute("i2cClock");
            }
            m_i2cClock = I2C_CLOCKS.Contains(clock) ? clock : I2C_CLOCKS[0];
            return CyErrorCode.OK;
        }

        public CyErrorCode SaveSettings(string fileName)
        {
            new XElement("ports", new XAttribute("i2cClock", m_i2cClock)).Save(fileName);
            return CyErrorCode.OK;
        }

        private static CyTransferProtocol Protocols(string portType)
        {
            return PORTS.Values.Where(t => t.Key == portType).Select(t => t.Value).FirstOrDefault();
        }

        private static bool Matches(CyTransferProtocol offered, CyTransferProtocol protocols)
        {
            return protocols == CyTransferProtocol.NOT_SET || (protocols & offered) != 0;
        }
    }
}
