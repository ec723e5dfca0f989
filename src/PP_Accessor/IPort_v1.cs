using System.Collections.Generic;

namespace PP_Accessor
{
    /// <summary>
    /// This interface defines the common responsibilities of a port.
    /// </summary>
    public interface IPort_v1
    {
        /// <summary>
        /// Returns port name as it is shown in PrivoNo Programmer GUI.<br/>
        /// Example for MiniProg3 port name is SN5000001367A00
        /// </summary>
        /// <returns>
        /// Port name.
        /// </returns>
        string GetPortName();

        /// <summary>
        /// This function gets the open/closed status.
        /// </summary>
        /// <param name="portStatus">true if port open, false otherwise.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode IsOpen(out bool portStatus);

        /// <summary>
        /// This function gets port version.
        /// </summary>
        /// <param name="portVersion">Version of the port.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode GetPortInfo(out string portVersion);

        /// <summary>
        /// Returns type of connected port.
        /// </summary>
        /// <returns>
        /// Type of connected port.
        /// </returns>
        string GetPortType();

        /// <summary>
        /// Dictionary storing all port status information.
        /// </summary>
        /// <param name="portStatus">Current port status.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode GetPortStatus(out Dictionary<string, object> portStatus);

        /// <summary>
        /// Gets the port status.
        /// </summary>
        /// <param name="status"> Possible field values:<br/>
        /// CAN_USE - Driver can be used without problems that are known at this moment.<br/>
        /// BROKEN - Driver is broken and should not be used.<br/>
        /// OBSOLETE - Driver is obsolete and should not be used anymore.<br/>
        /// UPDATE_AVAILABLE - Update for this driver is available.
        /// </param>
        /// <param name="msg">Contents of somewhat humanly readable description of port status.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode GetPortUpgradeStatus(out CyVersionStatus status, out string msg);

        /// <summary>
        /// This function specifies which interface will be used for programming operations:<br/>
        /// Supported protocols: JTAG, SWD.
        /// </summary>
        /// <param name="protocol">protocols Transfer protocol flag.<br/>
        /// Set flag NOT_SET if do not care about protocol.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode ApplySettings(CyTransferProtocol protocol);

        /// <summary>
        /// This function gets all available devices on the selected protocol.
        /// </summary>
        /// <param name="devices">Available target which about to be communicated with.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode EnumerateDevices(out string[] devices);

        /// <summary>
        /// This function sends jataging packet to the port via JTAG interface.
        /// </summary>
        /// <param name="tdi_tms">TDI and TMS packet for ISSP bridging.</param>
        /// <param name="result">TDO packet from ISSP bridging.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode SendJtagPacket(byte[] tdi_tms, out byte[] result);

        /// <summary>
        /// This function sends SWD packet to the port via SWD interface.
        /// </summary>
        /// <param name="data">Packet to send.</param>
        /// <param name="result">Result from SWD interface bridging.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode SendSwdPacket(byte[] data, out byte[] result);

        /// <summary>
        /// This function sends I2C packet to the port via I2C interface.
        /// </summary>
        /// <param name="data">Data packet to send.</param>
        /// <param name="restartLocation">Location of I2C restart location.</param>
        /// <param name="result">OUT: Response received through I2C interface.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode SendI2CPacket(byte[] data, int restartLocation, out byte[] result);

        /// <summary>
        /// This function sends SPI packet to the port via SPI interface in specified mode.
        /// </summary>
        /// <param name="mode">Mode in which to send and receive over SPI.</param>
        /// <param name="data">Data packet to send.</param>
        /// <param name="result">OUT: Response received through SPI interface.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode SendSpiPacket(byte mode, byte[] data, out byte[] result);

        /// <summary>
        /// This function is used for getting SWV packets.
        /// </summary>
        /// <param name="result">SWV packet.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode RequestSwvPackets(out byte[] result);

        /// <summary>
        /// This function generates hardware reset.
        /// </summary>
        /// <param name="active">active flag.</param>
        /// <param name="duration">reset duration.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode ToggleReset(bool active, int duration);

        /// <summary>
        /// This function acquires a PrivoNo device form various targets.
        /// </summary>
        /// <param name="mode">target (set all other values to zero)</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode PortAcquire(CyAcquireTarget mode);

        /// <summary>
        /// This function programs any target devices supported by PP GUI.<br/>
        /// For PrivoNo3 ES2 or PrivoNo3 ES3 JTAG chains idx value points to the device to program.
        /// </summary>
        /// <param name="file">Name of the hex file.</param>
        /// <param name="idx">Device index number in chain being counted from 0.<br/>
        /// In this case -1 means do not care.</param>
        /// <param name="chain">JTAG chain configuration.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode Program(string file, int idx, int[] chain);

        /// <summary>
        /// This function checks if port is programming.
        /// </summary>
        /// <returns>
        /// true if port is busy with programming, false otherwise.
        /// </returns>
        bool IsProgramming();

        /// <summary>
        /// This function aborts/cancels the initiated programming operation.
        /// </summary>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode AbortProgramming();

        /// <summary>
        /// This function sets port parameter for certain security key.
        /// </summary>
        /// <param name="param">Dictionary containing all parameters, which should be modified with new values.</param>
        /// <returns>
        /// Error code of the port accessor.
        /// </returns>
        CyErrorCode SetParameter(Dictionary<string, object> param);

        /// <summary>
        /// Follows Program from CONNECT through the steps to FINISHED or a FAILED state. Code 100
        /// and above is the newer failure range; 11 to 16 is the older one.
        /// </summary>
        event DelegateProgrammingStatusChanged OnProgrammingStatusChanged;
    }
}
