using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.Private;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.GDB.Stub
{
    /// <summary>
    /// Shows the request and reply packets in the debugger as ASCII via ToString.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    internal abstract class CyStubCmd
    {
        #region Variables

        protected CommandFinished m_cb = null;
        /// <summary>
        /// The raw bytes that are to be passed to the device. When this member is sent to
        /// the device it is wrapped in packet markers
        /// </summary>
        protected CyGdbRspPacket m_packet;
        
        /// <summary>
        /// The result of executing a command. The result contains the payload (the data between what is sent to
        /// the device and what is sent to GDB). The result also contains
        /// the raw packet bytes received from the device which includes the packet markers. The GDB interface
        /// will operate on these raw packet bytes.
        /// </summary>
        protected CyGdbRspPacket m_result;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new CyStubCmd
        /// </summary>
        protected CyStubCmd(CyGdbRspPacket packet)
        {
            // The request packet is kept as given; Result starts as the empty packet until a
            // subclass stores a reply.
            m_packet = packet;
            m_result = CyGdbRspPacket.EMPTY_PACKET;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The reply from the device sent back to GDB. The byte array is input
        /// byte array wrapped in packet markers the maintain GDB/RSP protocol.
        /// </summary>
        public CyGdbRspPacket Result
        {
            get { return m_result; }
        }

        /// <summary>
        /// The request data sent to the device. The data is already wrapped in packet markers
        /// and null terminated. This array is ready to be transported to the device.
        /// </summary>
        public CyGdbRspPacket Request
        {
            get { return m_packet; }
        }

        /// <summary>
        /// Whether an error was detected while communicating with the device.
        /// </summary>
        public bool IsFatalError
        {
            // Set by CheckTargetStatus when the channel is no longer acquired; nothing in this
            // class clears it again.
            get;
            protected set;
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Finds the first instance of a byte in a byte array.
        /// </summary>
        protected static int FindIndex(byte[] data, int start, int end, byte b)
        {
            // The end index is exclusive; returns -1 when the byte is absent or when start is not
            // below end.
            for (int i = start; i < end; ++i)
            {
                if (data[i] == b)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Each command talks to the target through the interfaces given and reports completion
        /// through cb.
        /// </summary>
        public abstract CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb);

        /// <summary>
        /// Creates an array of bytes in the format:   ?<sigvalue><two hex digits><16-bit hex address>
        /// The extra digits come from the device.
        /// </summary>
        protected CyGdbRspPacket CreateStopReasonPacket(byte[] data)
        {
            // The reply always starts with the "T" stop-reply letter and the current signal value
            // from the interface.
            string str = "T" + CyGdbRspInterface.SigVal;

            Byte[] temp;
            // The device reply carries a leading byte and the halt reason in byte 1, so only bytes
            // from index 2 onward are the watch address; data must hold at least two bytes or this
            // length goes negative.
            var tempData = new byte[data.Length - 2];
            Array.Copy(data,2,tempData,0,tempData.Length);
            // The address bytes become ASCII hex digits, so a 4-byte address turns into 8
            // characters after the watch keyword.
            ZalroVioUtil.ToHex(tempData, out temp);

            // Only the three watchpoint reasons add a field; any other reason yields just "T"
            // followed by the signal value, with the address bytes converted but unused.
            switch ((CyHaltReason)data[1])
            {
                case CyHaltReason.ACCESS_WATCH_POINT:
                {
                    str += "awatch:" + Encoding.ASCII.GetString(temp) + ";";
                    break;
                }
                case CyHaltReason.READ_WATCH_POINT:
                {
                    str += "rwatch:" + Encoding.ASCII.GetString(temp) + ";";
                    break;
                }
                case CyHaltReason.WRITE_WATCH_POINT:
                {
                    str += "watch:" + Encoding.ASCII.GetString(temp) + ";";
                    break;
                }
            } // switch

            // Not dealing with address breakpoints currently. If the user reports watchpoint problems, then
            // we will want to fix it up to tell GDB that a software address breakpoint was hit. 
            return CyGdbRspPacket.CreateNewPacket(Encoding.ASCII.GetBytes(str));
        }

        /// <summary>
        /// Checks to see if the target is still connected to the device. If it's not, returns an error.
        /// </summary>
        protected CyErr CheckTargetStatus(CyTargetInterface target)
        {
            var err = CyErr.Ok;
            // A lost channel is treated as fatal and marked on the command, not just returned as
            // an error, so callers can stop issuing further commands.
            if (!target.Target.Channel.IsAcquired)
            {
                IsFatalError = true;
                err = new CyErr(resource.TargetDisconnected);
            }
            return err;
        }

        #endregion

        #region Types
        public delegate void CommandFinished(CyStubCmd cmd, CyErr err);
        #endregion

        public override string ToString()
        {
            // Both packets are decoded as ASCII; non-ASCII bytes show as '?'.
            string packetString = Encoding.ASCII.GetString(m_packet.FullContents);
            string resultString = Encoding.ASCII.GetString(m_result.FullContents);
            return string.Format("packet={0}, result={1}", packetString, resultString);
        }
    }

    /// <summary>
    /// Maps an incoming packet payload to its command class; the first pattern that matches wins,
    /// so a broader pattern placed before a narrower one would capture its packets.
    /// </summary>
    internal static class CyStubCmdTable
    {
        #region Methods
        /// <summary>
        /// Never returns null: a payload that matches no pattern falls through to the unknown
        /// command.
        /// </summary>
        public static CyStubCmd GetCommand(CyGdbRspPacket packet)
        {
            string str = Encoding.ASCII.GetString(packet.Payload);
            CyStubCmd cmd;

            if (CyReadMemoryStubCmd.RegEx.IsMatch(str)) // check for valid memory read command
            {
                cmd = new CyReadMemoryStubCmd(packet);
            }
            else if (CyRemoveHWBkptStubCmd.RegEx.IsMatch(str)) // DO NOT REORDER
            {
                cmd = new CyRemoveHWBkptStubCmd(packet);
            }
            else if (CyInsertHWBkptStubCmd.RegEx.IsMatch(str)) // DO NOT REORDER
            {
                cmd = new CyInsertHWBkptStubCmd(packet);
            }
            else if (CyStepStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyStepStubCmd(packet);
            }
            else if (CyReadRegisterSetStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyReadRegisterSetStubCmd(packet);
            }
            else if (CyContinueStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyContinueStubCmd(packet);
            }
            else if (CyWriteMemoryStubCmd.RegEx.IsMatch(str)) // DO NOT REORDER
            {
                cmd = new CyWriteMemoryStubCmd(packet);
            }
            else if (CyControlCStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyControlCStubCmd(packet);
            }
            else if (CyQueryXferStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyQueryXferStubCmd(packet);
            }
            else if (CySetThreadStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CySetThreadStubCmd(packet);
            }
            else if (CyReadRegisterStubCmd.RegEx.IsMatch(str)) // DO NOT REORDER
            {
                cmd = new CyReadRegisterStubCmd(packet);
            }
            else if (CyWriteRegisterStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyWriteRegisterStubCmd(packet);
            }
            else if (CyQuerySupportStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyQuerySupportStubCmd(packet);
            }
            else if (CyQueryOffsetsStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyQueryOffsetsStubCmd(packet);
            }
            else if (CyQuerySymbolStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyQuerySymbolStubCmd(packet);
            }
            else if (CyQueryRcmdStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyQueryRcmdStubCmd(packet);
            }
            else if (CyQueryThreadStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyQueryThreadStubCmd(packet);
            }
            else if (CyThreadStatusStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyThreadStatusStubCmd(packet);
            }
            else if (CyQueryStopStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyQueryStopStubCmd(packet);
            }
            else if (CyContinueOpQueryStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyContinueOpQueryStubCmd(packet);
            }
            else if (CyKillRequestStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyKillRequestStubCmd(packet);
            }
            else if (CyDetachStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyDetachStubCmd(packet);
            }
            else if (CyWriteRegisterSetStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyWriteRegisterSetStubCmd(packet);
            }
			else if (CyResetStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyResetStubCmd(packet);
            }
            else if (CyWriteMemoryBinaryStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CyWriteMemoryBinaryStubCmd(packet);
            }
            else if (CySwvDataStubCmd.RegEx.IsMatch(str))
            {
                cmd = new CySwvDataStubCmd(packet);
            }
            else
            {
                // The unknown-command pattern is expected to match anything left over; in release
                // builds the assert is dropped and the command is built regardless.
                Debug.Assert(CyUnkownStubCmd.RegEx.IsMatch(str));
                cmd = new CyUnkownStubCmd(packet);
            }
            return cmd;
        }
        #endregion
    }

    /// <summary>
    /// Class for wrapping the entired Read Memory request process.
    /// </summary>
    public class CyReadMemoryRequest : ICyTargetRequest
    {
        private readonly uint m_addr;
        private readonly uint m_len;
        private readonly CyTargetRequestFinished m_cb;

        public CyReadMemoryRequest(uint addr, uint len, CyTargetRequestFinished cb)
        {
            m_addr = addr;
            m_len = len;
            m_cb = cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            // data is assigned first because it is an out parameter and must be set on the failure
            // path too.
            data = new byte[] { };

            ZalroVioAddress da;
            var err = target.Hardware.CreateAddressFromBackend(m_addr, out da);
            if (err.IsOk)
            {
                err = target.ReadMem(da.HardwareAddress, m_len, out data);    
            }
            else
            {
                // An address the backend cannot map is reported as a read error over the range
                // addr to addr+len; that sum is unsigned and can wrap for ranges near the top of
                // the address space.
                err = new CyErr(brinovexerror.ErrorMemRead, err.Message, m_addr, m_addr + m_len);
            }
            
            return err;
        }
    }

    /// <summary>
    /// Class for wrapping the entire Write Memory request process.
    /// It's used when sending commands to the device. A request
    /// object is passed to a CyTargetRequestProcessor object when the process 
    /// starts (when <c>CyTargetRequestProcessor#SendRequest</c>is called. A CyTargetRequestProcessor
    /// object calls the <c>#Run</c> method to execute the job and calls the delegate function passed with
    /// a byte array containing the data from the device. 
    /// </summary>
    public class CyWriteMemoryRequest : ICyTargetRequest
    {
        private readonly uint m_addr;
        private readonly byte[] m_buf;
        private readonly CyTargetRequestFinished m_cb;

        public CyWriteMemoryRequest(uint addr, byte[] buf, CyTargetRequestFinished cb)
        {
            m_addr = addr;
            m_buf = buf;
            m_cb = cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            ZalroVioAddress da;
            data = new byte[] { };
            var err = target.Hardware.CreateAddressFromBackend(m_addr, out da);
            if (err.IsOk)
            {
                err = target.WriteMem(da.HardwareAddress, m_buf);
            }
            else
            {
                // The end of the reported range is addr plus the buffer length, so a 16-byte write
                // at 0x100 reports 0x100 to 0x110.
                err = new CyErr(brinovexerror.ErrorMemWrite, err.Message, m_addr, m_addr+m_buf.Length);
            }
            return err;
        }
    }

    /// <summary>
    /// Class for wrapping the entire Read Register request process.
    /// </summary>
    public class CyReadRegisterRequest : ICyTargetRequest
    {
        private readonly uint m_regNum;
        private readonly CyTargetRequestFinished m_cb;

        public CyReadRegisterRequest(uint regNum, CyTargetRequestFinished cb)
        {
            m_regNum = regNum;
            m_cb = cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            return target.ReadSingleRegister(m_regNum, out data);
        }
    }

    /// <summary>
    /// Class for wrapping the entire Write Register request process.
    /// </summary>
    public class CyWriteRegisterRequest : ICyTargetRequest
    {
        private readonly uint m_regNum;
        private readonly byte[] m_buf;
        private readonly CyTargetRequestFinished m_cb;

        public CyWriteRegisterRequest(uint regNum, byte[] buf, CyTargetRequestFinished cb)
        {
            m_regNum = regNum;
            m_buf = buf;
            m_cb = cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            data = new byte[] { };
            return target.WriteSingleRegister(m_regNum, m_buf);
        }
    }

    /// <summary>
    /// Class for wrapping the entire Read All Register request process.
    /// </summary>
    public class CyReadAllRegistersRequest : ICyTargetRequest
    {
        private readonly CyTargetRequestFinished m_cb;

        public CyReadAllRegistersRequest(CyTargetRequestFinished cb)
        {
            m_cb = cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            return target.ReadAllRegisters(out data);
        }
    }

    /// <summary>
    /// Class for wrapping the entire Write All Register request process.
    /// </summary>
    public class CyWriteAllRegistersRequest : ICyTargetRequest
    {
        private readonly byte[] m_buf;
        private readonly CyTargetRequestFinished m_cb;

        public CyWriteAllRegistersRequest(byte[] buf, CyTargetRequestFinished cb)
        {
            m_buf = buf;
            m_cb = cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            data = new byte[] { };
            return target.WriteAllRegisters(m_buf);
        }
    }

    /// <summary>
    /// Class for wrapping the entire Change Run State (Halt,Go) request process.
    /// </summary>
    public class CySetRunStateRequest : ICyTargetRequest
    {
        private readonly CyDeviceState m_state;
        private readonly CyTargetRequestFinished m_cb;

        public CySetRunStateRequest(CyDeviceState state, CyTargetRequestFinished cb)
        {
            m_state = state;
            m_cb = cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            data = new byte[] { };
            return target.SetRunState(m_state);
        }
    }

    /// <summary>
    /// Class for wrapping the entire Add Breakpoint (hardware address/read/write/access type) process.
    /// </summary>
    public class CyInsertHWBreakpointRequest : ICyTargetRequest
    {
        private readonly CyHardwareBreakpointType m_type;
        private readonly uint m_addr;
        private readonly uint m_len;
        private readonly CyTargetRequestFinished m_cb;

        public CyInsertHWBreakpointRequest(CyHardwareBreakpointType type, uint addr, uint len, CyTargetRequestFinished cb)
        {
            m_type = type;
            m_addr = addr;
            m_len = len;
            m_cb = cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            data = new byte[] { };
            ZalroVioAddress da;
            var err = target.Hardware.CreateAddressFromBackend(m_addr, out da);
            if (err.IsNotOk)
            {
                // A failed address mapping is reported as a breakpoint write error carrying the
                // original backend address.
                err = new CyErr(brinovexerror.ErrorBptWrite, err.Message, m_addr);
                return err;
            }
            err = target.InsertBreakpoint(m_type, da, m_len);
            return err;
        }
    }

    /// <summary>
    /// Class for wrapping the entire Delete Breakpoint (hardware address/read/write/access type) process.
    /// </summary>
    public class CyRemoveHWBreakpointRequest : ICyTargetRequest
    {
        private readonly CyHardwareBreakpointType m_type;
        private readonly uint m_addr;
        private readonly uint m_len;
        private readonly CyTargetRequestFinished m_cb;

        public CyRemoveHWBreakpointRequest(CyHardwareBreakpointType type, uint addr, uint len, CyTargetRequestFinished cb)
        {
            m_type = type;
            m_addr = addr;
            m_len = len;
            m_cb = cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            data = new byte[] { };
            ZalroVioAddress da;
            var err = target.Hardware.CreateAddressFromBackend(m_addr, out da);
            if (err.IsNotOk)
            {
                // Removal failures use the same breakpoint write error code as insertion.
                err = new CyErr(brinovexerror.ErrorBptWrite, err.Message, m_addr);
                return err;
            }
            err = target.RemoveBreakpoint(m_type, da, m_len);
            return err;
        }
    }

    /// <summary>
    /// Reports whether the target runs or why it halted, passing the caller's tag back through the
    /// callback.
    /// </summary>
    public class CyRunStateRequest<T> : ICyTargetRequest
    {
        private readonly CyTargetRequestFinished2<T> m_cb;
        private readonly T m_tag;

        public CyRunStateRequest(CyTargetRequestFinished2<T> cb, T tag)
        {
            m_cb = cb;
            m_tag = tag;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return TargetRequestFinished; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            // null here means IsRunning failed; every other path fills data.
            data = null;

            var err = CyErr.Ok;

            /*
             * Calling ICySupportedTarget.GetHaltReason() below internally will reset the status of
             * the device back to its non-triggered state. This causes any subsequent GDB queries to
             * return "running" status instead of the halt status. In order to respond to these subsequent
             * queries with the correct halt status, the data below must be valid at the time of the
             * callback observer. 
             */
            var isRunning = target.IsRunning;

            if (isRunning.IsNotOk)
            {
                return isRunning.Error;
            }

            var sleepModeTarget = target as ICySleepModeDebuggableTarget;

            // && binds tighter than ||, so this is true when a sleeping sleep-mode target or a
            // running target is seen; both report the one-byte {1} reply.
            if (sleepModeTarget != null && sleepModeTarget.IsSleeping || isRunning.Value)
            {
                data = new byte[] {1};
            }
            else
            {
                CyPair<CyHaltReason, ZalroVioAddress> hr;
                // Reading the halt reason clears it on the device, which is why it is read only
                // once and encoded into data here.
                err = target.GetHaltReason(out hr);
                if (err.IsOk)
                {
                    switch (hr.First)
                    {
                        case CyHaltReason.ADDRESS_BREAK_POINT:
                        case CyHaltReason.HARDWARE_BREAK_POINT:
                        case CyHaltReason.READ_WATCH_POINT:
                        case CyHaltReason.WRITE_WATCH_POINT:
                        case CyHaltReason.ACCESS_WATCH_POINT:
                            var addr = new byte[]{};
                            if (err.IsOk)
                            {
                                addr = ZalroVioUtil.GetBytes(hr.Second.BackendAddress);
                                Array.Reverse(addr);
                            }
                            // Layout: byte 0 is 0, byte 1 the halt reason, then the address bytes
                            // in reversed order, the form CreateStopReasonPacket reads.
                            data = new byte[addr.Length + 2];
                            Array.Copy(addr, 0, data, 2, addr.Length);
                            data[0] = 0;
                            data[1] = (byte)hr.First;
                            break;
                        default:
                            // Halt reasons without an address are reported the same way as
                            // running.
                            data = new byte[]{1};
                            break;
                    }
                }
                else 
                { 
                    // A failed halt-reason read also yields {1}, and the error is still returned.
                    data = new byte[] { 1 };
                }
            }

            return err;
        }

        private void TargetRequestFinished(byte[] data, CyErr err)
        {
            m_cb(data, err, m_tag);
        }
    }

    public class CyResetRequest : ICyTargetRequest
    {
        private readonly CyTargetRequestFinished m_cb;

        public CyResetRequest(CyTargetRequestFinished cb)
        {
            m_cb = cb;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            data = new byte[] {};
            // The target is passed by reference, so a reset may replace the instance the caller
            // holds.
            return target.Reset(ref target);
        }
    }

    /// <summary>
    /// Class for wrapping the entire SWV data request process.
    /// </summary>
    public class CySwvDataRequest : ICyTargetRequest
    {
        private readonly CyTargetRequestFinished m_cb;
        private uint m_timeout;

        public CySwvDataRequest(CyTargetRequestFinished cb, uint timeout)
        {
            m_cb = cb;
            m_timeout = timeout;
        }

        CyTargetRequestFinished ICyTargetRequest.CB
        {
            get { return m_cb; }
        }

        CyErr ICyTargetRequest.Run(ref ICySupportedTarget target, out byte[] data)
        {
            data = new byte[] { };
            CyErr err;
            // SWV data can only be read when the active channel supports SWV; otherwise an error
            // is returned with empty data.
            if (target.Channel is ICySwvChannel)
            {
                err = ((ICySwvChannel) target.Channel).RequestSwvPackets(out data, m_timeout);
            }
            else
            {
                err = new CyErr("The active protocol is not SWV");
            }
            return err;
        }
    }
}
