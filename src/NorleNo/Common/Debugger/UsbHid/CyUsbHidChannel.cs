/*
 * Wraps one HID device as a debugger channel. The constructor opens the device briefly to read its
 * vendor and product IDs and its report sizes, then builds the single target. AcquireChannel opens
 * a read/write stream held in m_stream. SendPacket, IsAcquired, AcquireChannel and
 * UnacquireChannel share that stream under m_lock. SendPacket turns each packet into one report,
 * shifted one byte past the report ID. Acquire opens the channel and then initializes the target,
 * while Unacquire only uninitializes the target and leaves the stream to UnacquireChannel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32.SafeHandles;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.Settings;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger.UsbHid
{
    /// <summary>
    /// One USB HID device. Its only target is the device itself. Reports go through the device
    /// file: each write sends one output report (report ID 0 first), each read takes one input
    /// report.
    /// </summary>
    public class CyUsbHidChannel : ICyUsbChannel
    {
        /// <summary>
        /// Passed unchanged to target.Initialize on every successful Acquire.
        /// </summary>
        private const long HANDLE = 1;

        private readonly CyUsbHidChannelMgr m_mgr;
        private readonly string m_devicePath;
        private readonly CyUsbHidTarget m_target;
        /// <summary>
        /// Guards m_stream, so a stream cannot be closed while SendPacket is using it.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Null means the channel is not acquired; SendPacket refuses to run in that state.
        /// </summary>
        private FileStream m_stream;

        public CyUsbHidChannel(CyUsbHidChannelMgr mgr, string devicePath)
        {
            m_mgr = mgr;
            m_devicePath = devicePath;

            ushort vid = 0, pid = 0;
            // Access 0 opens the device for queries only, and the using block closes this handle
            // before the constructor returns.
            using (SafeFileHandle handle = Open(0))
            {
                // If the open fails, vid, pid and both buffer sizes stay 0, but the channel and
                // its target are still built.
                if (!handle.IsInvalid)
                {
                    CyWin32Usb.HiddAttributes attributes = new CyWin32Usb.HiddAttributes();
                    // The Size field must be set before the call so the API accepts the struct.
                    attributes.Size = System.Runtime.InteropServices.Marshal.SizeOf(attributes);
                    if (CyWin32Usb.HidD_GetAttributes(handle, ref attributes))
                    {
                        vid = attributes.VendorID;
                        pid = attributes.ProductID;
                    }

                    IntPtr preparsed;
                    if (CyWin32Usb.HidD_GetPreparsedData(handle, out preparsed))
                    {
                        CyWin32Usb.HidpCaps caps = new CyWin32Usb.HidpCaps();
                        CyWin32Usb.HidP_GetCaps(preparsed, ref caps);
                        // These lengths include the leading report ID byte, which is why
                        // SendPacket works with index 1 onward.
                        InputBufferSize = caps.InputReportByteLength;
                        OutputBufferSize = caps.OutputReportByteLength;
                        // The preparsed data is freed as soon as the caps have been copied out.
                        CyWin32Usb.HidD_FreePreparsedData(preparsed);
                    }
                }
            }
            m_target = new CyUsbHidTarget(this, vid, pid, devicePath);
        }

        private SafeFileHandle Open(uint access)
        {
            return CyWin32Usb.CreateFile(m_devicePath, access, CyWin32Usb.FileShareRead | CyWin32Usb.FileShareWrite,
                IntPtr.Zero, CyWin32Usb.OpenExisting, 0, IntPtr.Zero);
        }

        #region ICyUsbChannel

        public int InputBufferSize { get; private set; }

        public int OutputBufferSize { get; private set; }

        public CyErr SendPacket(ICyUsbTarget target, IEnumerable<CyUsbPacket> packets)
        {
            lock (m_lock)
            {
                if (m_stream == null)
                {
                    // AcquireChannel or Acquire must succeed before any packets can be sent.
                    return new CyErr("{0}: channel is not acquired", Name);
                }
                try
                {
                    // Packets run in order. An IOException stops the loop, and any earlier writes
                    // have already gone out.
                    foreach (CyUsbPacket packet in packets)
                    {
                        if (packet.Read)
                        {
                            byte[] report = new byte[InputBufferSize];
                            int read = m_stream.Read(report, 0, report.Length);
                            // Byte 0 is the report ID and is skipped. With a 65-byte report, a
                            // full read and a 64-byte packet, report[1..64] is copied. A read of 0
                            // copies nothing because of Math.Max. Any bytes of packet.Data that
                            // are not covered keep their old values.
                            Array.Copy(report, 1, packet.Data, 0, Math.Min(packet.Data.Length, Math.Max(0, read - 1)));
                        }
                        else
                        {
                            byte[] report = new byte[OutputBufferSize];
                            // report[0] stays 0 as the report ID. With OutputBufferSize 65 and 10
                            // data bytes, report[1..10] holds the data, the rest is zero padding
                            // and all 65 bytes are written. Data longer than 64 bytes is cut off.
                            Array.Copy(packet.Data, 0, report, 1, Math.Min(packet.Data.Length, report.Length - 1));
                            m_stream.Write(report, 0, report.Length);
                        }
                    }
                }
                catch (IOException e)
                {
                    // Only IOException becomes a CyErr; any other exception propagates to the
                    // caller.
                    return new CyErr(e);
                }
                return CyErr.Ok;
            }
        }

        public CyUsbTransportHandler GetTransportHandler(ICyUsbSettings settings)
        {
            // The settings argument is not used.
            return new CyUsbTransportHandler(this);
        }

        #endregion

        #region IBrinoVexChannel

        public string Name
        {
            get { return string.Format(resource.ChannelName, m_target.VendorID, m_target.ProductID); }
        }

        public string Serialize
        {
            get { return m_mgr.Serialize + ":" + m_devicePath; }
        }

        public bool IsAcquired
        {
            get { lock (m_lock) { return m_stream != null; } }
        }

        public ICyChannelMgr ChannelMgr
        {
            get { return m_mgr; }
        }

        public int NumberOfTargets
        {
            get { return 1; }
        }

        public IEnumerable<IBrinoVexTarget> Targets
        {
            // Always yields the same single target, which matches NumberOfTargets.
            get { yield return m_target; }
        }

        public IEnumerable<CyAutoDbgProtocol> SupportedTransferTypes
        {
            get { return new[] { CyAutoDbgProtocol.USB }; }
        }

        public bool VisualIdentify
        {
            get { return false; }
            set { }
        }

        public double OperatingFrequency
        {
            get { return 0; }
        }

        public BrinoVexPowered TargetInterfacePowered
        {
            get { return BrinoVexPowered.INDETERMINANT; }
        }

        public bool IsStreamingBased
        {
            get { return false; }
        }

        public CyErr SetActiveTransferType(CyAutoDbgProtocol protocol)
        {
            // Any protocol other than USB is refused with an error naming the channel.
            return protocol == CyAutoDbgProtocol.USB ? CyErr.Ok : new CyErr("{0}: only USB is supported", Name);
        }

        public string GetStatusReport(bool justVersion)
        {
            return string.Format(resource.ChannelDescVid, m_target.VendorID) + Environment.NewLine +
                string.Format(resource.ChannelDescPid, m_target.ProductID);
        }

        public bool ConfigureProperties()
        {
            return false;
        }

        public CyErr ApplyAllProperties()
        {
            return CyErr.Ok;
        }

        public bool SetProperty(string prop, int value)
        {
            return false;
        }

        public CyErr EnumerateDevices(bool detailedSearch, out bool changed)
        {
            changed = false;
            return CyErr.Ok;
        }

        public CyErr PortAcquire(CyPortAcquireData portAcquireData)
        {
            return CyErr.Ok;
        }

        public void TryUpdateUnknownTargets()
        {
        }

        public CyErr AcquireChannel()
        {
            lock (m_lock)
            {
                if (m_stream != null)
                {
                    // A second acquire does nothing and keeps the existing stream.
                    return CyErr.Ok;
                }
                // Read and write access are requested only here, unlike the query-only open in the
                // constructor.
                SafeFileHandle handle = Open(CyWin32Usb.GenericRead | CyWin32Usb.GenericWrite);
                if (handle.IsInvalid)
                {
                    return new CyErr("{0}: unable to open the device", Name);
                }
                // The stream takes ownership of the handle, so disposing it closes the device. The
                // buffer size is kept at least 1 because FileStream rejects 0, which would happen
                // when the caps could not be read.
                m_stream = new FileStream(handle, FileAccess.ReadWrite, Math.Max(1, InputBufferSize));
                return CyErr.Ok;
            }
        }

        public CyErr Acquire(ICyUsableTarget target)
        {
            CyErr err = AcquireChannel();
            // The target is initialized only after the channel opens; an open error is returned
            // unchanged.
            return err.IsOk ? target.Initialize(HANDLE) : err;
        }

        public CyErr UnacquireChannel()
        {
            lock (m_lock)
            {
                // Repeated calls are harmless, since a null stream is simply skipped.
                if (m_stream != null)
                {
                    m_stream.Dispose();
                    m_stream = null;
                }
                return CyErr.Ok;
            }
        }

        public CyErr Unacquire(ICyUsableTarget target)
        {
            // This leaves the stream open; only UnacquireChannel closes it.
            return target.UnInitialize();
        }

        public bool IsTransportActive<T>() where T : IBrinoVexChannel
        {
            // True only when T is exactly ICyUsbChannel, not a derived interface or class.
            return typeof(T) == typeof(ICyUsbChannel);
        }

        public CyErr ResetDevices()
        {
            return CyErr.Ok;
        }

        public ICyProgrammer CreateProgrammer()
        {
            return null;
        }

        #endregion

        /// <summary>
        /// The device behind a HID channel.
        /// </summary>
        private sealed class CyUsbHidTarget : CyGenericBus, ICyUsbTarget
        {
            /// <summary>
            /// The base bus gets the owning channel, tying this target to that channel.
            /// </summary>
            public CyUsbHidTarget(CyUsbHidChannel channel, ushort vid, ushort pid, string devicePath)
                : base(channel)
            {
                VendorID = vid;
                ProductID = pid;
                DevicePath = devicePath;
            }

            public ushort VendorID { get; private set; }

            public ushort ProductID { get; private set; }

            public string DevicePath { get; private set; }

            public override string DisplayName
            {
                get { return string.Format(resource.TargetName, VendorID, ProductID); }
            }

            public override string Description
            {
                get { return string.Format(resource.TargetDesc, VendorID, ProductID, DevicePath); }
            }
        }
    }
}
