// Stands in for the port manager of the installed programmer (PP_PC_Wrapper.CyPortManager): it
// offers one simulated probe port, "SIM-PROBE-1", with one simulated Cortex-M target behind it.
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PP_Accessor;

namespace PP_PC_Wrapper
{
    public class CyPortManager : IPortManager_v1
    {
        public const string PORT_NAME = "SIM-PROBE-1";
        public const string PORT_TYPE = CyPortTypes.KITPROG;
        public const CyTransferProtocol PROTOCOLS = CyTransferProtocol.SWD;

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
            portTypes = Matches(protocols) ? new[] { PORT_TYPE } : new string[0];
            return CyErrorCode.OK;
        }

        public CyErrorCode GetProtocols(string portType, out CyTransferProtocol protocols)
        {
            protocols = portType == PORT_TYPE ? PROTOCOLS : CyTransferProtocol.NOT_SET;
            return portType == PORT_TYPE ? CyErrorCode.OK : new CyErrorCode("Unknown port type " + portType);
        }

        public CyErrorCode GetPorts(CyTransferProtocol protocols, out string[] ports)
        {
            ports = Matches(protocols) ? new[] { PORT_NAME } : new string[0];
            return CyErrorCode.OK;
        }

        public CyErrorCode OpenPort(string portName, out IPort_v1 port)
        {
            port = null;
            if (portName != PORT_NAME)
            {
                return new CyErrorCode("Port " + portName + " not found");
            }
            CyPort open;
            if (!m_open.TryGetValue(portName, out open))
            {
                open = new CyPort(portName, PORT_TYPE);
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

        public CyErrorCode GetSettings(string portType, CyTransferProtocol protocol, out Control control)
        {
            control = new Panel();
            return CyErrorCode.OK;
        }

        public CyErrorCode RestoreSettings(string fileName)
        {
            return File.Exists(fileName) ? CyErrorCode.OK : new CyErrorCode("No settings in " + fileName);
        }

        public CyErrorCode SaveSettings(string fileName)
        {
            return CyErrorCode.OK;
        }

        private static bool Matches(CyTransferProtocol protocols)
        {
            return protocols == CyTransferProtocol.NOT_SET || (protocols & PROTOCOLS) != 0;
        }
    }
}
