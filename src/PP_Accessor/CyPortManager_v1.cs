using System.Windows.Forms;

namespace PP_Accessor
{
    /// <summary>
    /// Raised with the port types and the protocol whose setting changed.
    /// </summary>
    public delegate void DelegateControlChanged(string portTypes, CyTransferProtocol protocol);

    /// <summary>
    /// The flag is true when a port appeared and false when one was removed.
    /// </summary>
    public delegate void DelegatePortChanged(string msg, bool added);

    /// <summary>
    /// Reports each step of Program, including a failure status, along with a message.
    /// </summary>
    public delegate void DelegateProgrammingStatusChanged(CyProgrammingStatus status, string msg);

    /// <summary>
    /// This interface defines the responsibilities of the port manager.
    /// </summary>
    public interface IPortManager_v1
    {
        /// <summary>
        /// Subscribers are notified when ports are plugged in or removed.
        /// </summary>
        event DelegatePortChanged OnPortListChanged;

        /// <summary>
        /// Raised when a settings control from GetSettings changes a value.
        /// </summary>
        event DelegateControlChanged OnControlChanged;

        /// <summary>
        /// This function gets all available port types for the specified transfer protocol.
        /// </summary>
        /// <param name="portTypes">string[] Available MiniProg3 ports.</param>
        /// <param name="protocols">protocols Transfer protocol flag.<br/>
        /// Set flag NOT_SET if do not care about protocol.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode GetPortTypes(CyTransferProtocol protocols, out string[] portTypes);

        /// <summary>
        /// Gets trasfer protocol for the specified port type.<br></br>
        /// Example - the MiniProg3 (MiniEval Rev. A) port has NOT_SET, and the PrivoNoEval2 Bridge has ISSP, and so on.
        /// </summary>
        /// <param name="portType">The type of port being identified. Example - MiniProg3.</param>
        /// <param name="protocols">Connected transfer protocol flag.<br/></param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode GetProtocols(string portType, out CyTransferProtocol protocols);

        /// <summary>
        /// This function gets all available ports.
        /// </summary>
        /// <returns>
        /// Available ports with given filtering.
        /// </returns>
        CyErrorCode GetPorts(CyTransferProtocol protocols, out string[] ports);

        /// <summary>
        /// This function opens the port based on port name.
        /// </summary>
        /// <param name="portName">Name of the port at which to open.</param>
        /// <param name="port">Interface pointer to communicate with open port.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode OpenPort(string portName, out IPort_v1 port);

        /// <summary>
        /// This function closes the corresponding port.
        /// </summary>
        /// <param name="port">Opened port, which should be closed.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode ClosePort(IPort_v1 port);

        /// <summary>
        /// This function shows GUI for advanced port settings.<br/>
        /// Supported protocols: JTAG, SWD, ISSP.
        /// </summary>
        /// <param name="portType">The type of port being identified. Example - MiniProg3.</param>
        /// <param name="protocol">protocols Transfer protocol flag.</param>
        /// <param name="control">Control for embedded scenario.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode GetSettings(string portType, CyTransferProtocol protocol, out Control control);

        /// <summary>
        /// This function restores advanced port settings from the file.
        /// </summary>
        /// <param name="fileName">File name from which settings should be pulled out.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode RestoreSettings(string fileName);

        /// <summary>
        /// This function saves advanced port settings to a file.<br/>
        /// </summary>
        /// <param name="fileName">File name to which settings should be saved.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode SaveSettings(string fileName);
    }
}
