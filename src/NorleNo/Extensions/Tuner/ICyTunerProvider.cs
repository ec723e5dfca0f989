using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Extensions.Tuner
{
    #region typedefs
    /// <summary>
    /// Carries only a message string, not a sender and event-args pair, which is why the event
    /// below suppresses CA1009.
    /// </summary>
    public delegate void CyTunerStatusChangedDelegate(string message);

    /// <summary>
    /// The mode in which the tuner window is shown.
    /// </summary>
    public enum CyTunerGUIMode_v1
    {
        /// <summary>
        /// Explicit values keep the numbering fixed if the enum is passed as an integer across the
        /// remoting boundary.
        /// </summary>
        READWRITE = 0,
        READONLY = 1,
        DISPLAY = 2,
        /// <summary>The normal mode of a tuner started from the design: values can be read and written.</summary>
        GUIMODE_NORMAL = READWRITE,
    }
    #endregion typedefs


    #region Tuner Base
    /// <summary>
    /// An abstract base class for tuner provider.
    /// </summary>
    public abstract class CyTunerProviderBase_v1 : MarshalByRefObject
    {
        #region implementation
        /// <summary>
        /// Launch the tuner window (sub-classed object).
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="comm"></param>
        /// <returns></returns>
        public abstract bool LaunchTuner(CyTunerParams_v1 parameters, ICyTunerCommApi_v1 comm, CyTunerGUIMode_v1 mode);

        /// <summary>
        /// Returns the current set of parameters of the tuner provider object (sub-classed object).
        /// </summary>
        /// <returns></returns>
        public abstract CyTunerParams_v1 GetParameters();

        /// <summary>
        /// Remoting Object's lifetime (MarshalByRefObject) is based on leasing mechanism.
        /// The methods provides a chance for sub-class to manage it own lifetime.
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // Returning null gives an infinite lease, so the remote proxy is never collected by
            // the leasing mechanism while the host holds it. Override again to restore a finite
            // lease.
            return null;
        }
        #endregion implementation
    }

    /// <summary>
    /// An abstract base class for tuner provider.
    /// </summary>
    /// 
    public abstract class CyTunerProviderBase_v2 : CyTunerProviderBase_v1
    {
        /// <summary>
        /// Launch the tuner window (sub-classed object).
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="comm"></param>
        /// <returns></returns>
        public abstract bool LaunchTuner(CyTunerParams_v1 parameters, ICyTunerCommApi_v2 comm, CyTunerGUIMode_v1 mode);
    }
    #endregion Tuner Base

    #region Tuner API versions
    /// <summary>
    /// Tuner version 1 API. Offers only basic services (read, write).
    /// </summary>
    public interface ICyTunerCommApi_v1
    {
        /// <summary>
        /// Returns the allowed maximum packet size for transport link.
        /// </summary>
        int MaxtransferSize { get;}

        /// <summary>
        /// Event to be dispatched when the processing status has changed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly")]
        event CyTunerStatusChangedDelegate StatusChangedEvent;

        /// <summary>
        /// Configures communications.
        /// </summary>
        /// <returns></returns>
        int ConfigureCommunications();

        /// <summary>
        /// Configures communications.
        /// </summary>
        /// <param name="owner"> safe parent for any forms. </param>
        /// <returns></returns>
        int ConfigureCommunications(IWin32Window owner);

        /// <summary>
        /// Establishes connection.
        /// </summary>
        /// <returns></returns>
        int Connect();

        /// <summary>
        /// Disconnect link.
        /// </summary>
        /// <returns></returns>
        int Disconnect();

        /// <summary>
        /// Read data from a specified address of the target connect link.
        /// </summary>
        /// <param name="addr"> starting address of target device. </param>
        /// <param name="data"> survey destination. </param>
        /// <param name="size"> data size in bytes. </param>
        /// <returns></returns>
        int ReadData(int addr, ref byte[] data, int size);

        /// <summary>
        /// Read data from a specified address of the target connect link.
        /// </summary>
        /// <param name="addr"> starting address of target device. </param>
        /// <param name="packet"> the packet to assemble. Used by debugger. </param>
        /// <param name="size"> data size in bytes. </param>
        /// <param name="header"> header to attach to packet. </param>
        /// <param name="tail"> footer to attach to the packet. </param>
        /// <returns></returns>
        int ReadData(int addr, ref byte[] packet, int size, byte[] header, byte[] tail);

        /// <summary>
        /// Write data to a specified address of the target connect link.
        /// </summary>
        /// <param name="addr"> destination address, usually target device's. </param>
        /// <param name="data"> data to write. </param>
        /// <param name="size"> data size in bytes. </param>
        /// <returns></returns>
        int WriteData(int addr, byte[] data, int size);
    }

    /// <summary>
    /// Tuner version 2 API. Extends level 1 API with exposure of
    /// low level info and enhanced communication setup.
    /// </summary>
    public interface ICyTunerCommApi_v2 : ICyTunerCommApi_v1
    {
        /// <summary>
        /// Returns the number of bytes of a data address.
        /// </summary>
        int AddressSizeBytes { get; }

        /// <summary>
        /// Returns a string denoting the ports supported by the communications stack
        /// (BTL or other).
        /// </summary>
        string SummaryInfo { get; }

        /// <summary>
        /// Any additional details used in the communications stack that dynamically change per connection.
        /// </summary>
        string ExtendedSummaryInfo { get; }

        /// <summary>
        /// The port name (no human string, direct communications, or COMXX).
        /// </summary>
        string SelectedPort { get; }

        /// <summary>
        /// Select and communicate with the chosen communications channel.
        /// </summary>
        int SelectPort(string port);

        /// <summary>
        /// Get available communications channels.
        /// </summary>
        IList<string> GetPorts();
		
        /// <summary>
        /// The port is based on a streaming interface { serial port, socket } or no { JTAG }
        /// </summary>
        bool IsStreamingBased { get; }
    }
    #endregion Tuner API versions
}
