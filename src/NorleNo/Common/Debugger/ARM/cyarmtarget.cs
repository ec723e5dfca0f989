using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;
using brinovexerror = NorleNo.Common.Transport.brinovexerror;

namespace NorleNo.Common.Debugger.ARM
{
    public abstract partial class CyArmTarget : ZalroViogableTarget, ICySwdTarget, ICyJtagTarget, IBrinoVexTarget
    {
        /// <summary>
        /// Tracks the comparator register addresses for breakpoints and watchpoints. Created in the
        /// constructor, so it is never null after construction; its arrays stay null until
        /// Initialize fills them.
        /// </summary>
        protected CyArmBreakpoints m_breakpoints;

        /// <summary>
        /// Access port chosen at construction. InitializeDapRegs selects it, and IsCpuAp decides
        /// whether the core-specific setup in Initialize runs for it.
        /// </summary>
        protected readonly byte m_apSel;

        #region CyITarget properties

        public override int NumBreakpoints
        {
            // Reports zero until the breakpoint unit has been initialized and its array exists.
            get { return m_breakpoints.Breakpoints == null ? 0 : m_breakpoints.Breakpoints.Length; }
        }

        public override int NumWatchpoints
        {
            // Reports zero until the breakpoint unit has been initialized and its array exists.
            get { return m_breakpoints.Watchpoints == null ? 0 : m_breakpoints.Watchpoints.Length; }
        }

        #endregion

        /// <summary>
        /// Force the use of a register every packet
        /// </summary>
        /// <returns></returns>
        protected bool ForceNonBatchedSwd { get; set; }

        /// <summary>
        /// Number of send attempts handed to every SWD SendPacket call in this class: 50 when
        /// non-batched SWD is forced, otherwise a single attempt.
        /// </summary>
        protected int SwdRetries
        {
            get
            {
                // to work around PRIVONO5 SWD issues create many sent packets until we get a proper response
                return ForceNonBatchedSwd ? 50 : 1;
            }
        }

        /// <summary>
        /// jtagChainIdx is stored as Index. ap defaults to 0, which IsCpuAp treats as the CPU
        /// unless a subclass overrides it.
        /// </summary>
        protected CyArmTarget(IBrinoVexChannel channel, int jtagChainIdx, uint siliconID, uint galdeniaSiliconID, ICyArmHardware hardware, byte ap = 0)
            : base(channel, siliconID, galdeniaSiliconID, hardware)
        {
            Index = jtagChainIdx;
            m_breakpoints = new CyArmBreakpoints(this);
            m_apSel = ap;
        }

        protected new ICyArmHardware Hardware
        {
            get { return (ICyArmHardware)base.Hardware; }
        }

        /// <summary>
        /// Initialize the Chip - Called during CyTargetMgr Constructor
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public override CyErr Initialize(long handle)
        {
            // Base initialization must succeed before any debug-port traffic is sent.
            CyErr err = base.Initialize(handle);
            if (err.IsNotOk)
            {
                return err;
            }

            // The debug port must be powered and the access port selected before IsHalted or any
            // memory access below can work. The silicon revision is cleared whatever the result.
            err = InitializeDapRegs(m_apSel);
            ClearSiliconRev();
            if (IsCpuAp(m_apSel))
            {
                // Save original halt state
                CyRsltOrErr<bool> origHaltVal = err.IsOk ? IsHalted : new CyRsltOrErr<bool>(false);
                // The halt state has to be read before the two halts below overwrite it, because
                // the last step uses it to decide whether to resume.
                if (err.IsOk) err = origHaltVal.Error;

                // First set the state to halted which gets all general regiters that are volatile
                if (err.IsOk) err = SetRunState(CyDeviceState.Halted);

                // Don't step the second time.  A second step can cause us to miss
                // the breakpoint at _main because it puts us past _main
                if (err.IsOk) err = SetRunState(CyDeviceState.Halted);

                // Breakpoint setup runs while the core is halted. A failure here skips the resume,
                // so the core is left halted.
                if (err.IsOk) err = m_breakpoints.Initialize();

                // If the target was running before host tools connection was establish (Kitprog while target is running)
                // return it back to running
                if (err.IsOk && (!origHaltVal.Value)) err = SetRunState(CyDeviceState.Running);
            }

            // For a non-CPU access port, only the DAP register setup runs and its result is
            // returned.
            return err;
        }

        /// <summary>
        /// This function is used by the DAP initialization.  By default, ap = 0 is assumed to be the CPU core
        /// If ap = 0 is not the CPU, override this function for determining what ap is the CPU
        /// </summary>
        /// <param name="ap"></param>
        /// <returns></returns>
        protected virtual bool IsCpuAp(byte ap)
        {
            // Only AP 0 counts as the CPU unless a subclass overrides this.
            return ap == 0;
        }

        /// <summary>
        /// Prepares the jtag chain before doing any packets to the target
        /// Like selecting the appropriate DP regs and other DAP commands
        /// </summary>
        /// <remarks>Protected for unit test purposes</remarks>
        protected CyErr InitializeDapRegs(byte ap)
        {
            CyErr err;
            // Assumes the hardware object is a CyArmV6mHardware; any other type throws an invalid
            // cast here.
            CyArmV6mHardware hw = (CyArmV6mHardware)Hardware;
            CyArmDpaccApaccSelectRegister select = hw.ApaccSelectRegister;
            CyArmDpaccCtrlStatRegister ctrlStat = hw.CtrlStatRegister;
            CyArmApaccCtrlStatWrdRegister ctrlStatWord = hw.CtrlStatWordRegister;

            // Each register object is reset first so that no bits left from earlier use are
            // written back with the new settings.
            select.Reset();
            select.ApSelect = ap;

            ctrlStat.Reset();
            ctrlStat.DbgPowerReq = true;
            ctrlStat.SysPowerReq = true;

            ctrlStatWord.Reset();
            ctrlStatWord.MasterType = true;
            ctrlStatWord.UserPrivilege = true;
            ctrlStatWord.TransferSize = CyDataTransferSize.WORD;

            // Both transports write the same values in the same order: control/status with debug
            // and system power requests, then AP select, then the AP control/status word with
            // word-sized transfers.
            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                // Set on the JTAG path only; the SWD path leaves this bit clear.
                ctrlStat.StickyError = true;
                CyJtagPacket[] packets = 
                    {
                        CyArmInstrBuilder.IR_DPACC,
                        CyArmInstrBuilder.CreateCustomJtagWritePacket(ctrlStat.Address, ctrlStat.Value),
                        CyArmInstrBuilder.CreateCustomJtagWritePacket(select.Address, select.Value),	
                        CyArmInstrBuilder.IR_APACC,
                        CyArmInstrBuilder.CreateCustomJtagWritePacket(ctrlStatWord.Address, ctrlStatWord.Value)
                    };

                // The IR_DPACC and IR_APACC packets switch the instruction register between the DP
                // writes and the AP write, so their order in the array matters.
                err = ((ICyJtagChannel)Channel).SendPacket(this, packets);
            }
            else if (Channel.IsTransportActive<ICySwdChannel>())
            {
                // The first packet writes 30 to DP address 0 before the power-up request is sent.
                CySwdPacket[] packets = 
                    {
                        new CySwdPacket(false, false,  0, 30u.GetBytes(), 0, 0),
                        new CySwdPacket(ctrlStat.APnDP, false, ctrlStat.Address, ctrlStat.Value, 0, 0),
                        new CySwdPacket(select.APnDP, false, select.Address, select.Value, 0, 0),
                        new CySwdPacket(ctrlStatWord.APnDP, false, ctrlStatWord.Address, ctrlStatWord.Value, 0, 0)
                    };

                err = ((ICySwdChannel)Channel).SendPacket(this, packets);
                // A successful send only means the packets went out; the per-packet
                // acknowledgements are checked separately.
                if (err.IsOk) err = CySwdPacket.CheckError(packets);
            }
            else
            {
                // Neither JTAG nor SWD is active, so nothing is sent.
                err = new CyErr("Unsupported protocol");
            }
            return err;
        }

        /// <summary>
        /// Unit test hook
        /// </summary>
        internal void InitBreakpointsForUnitTest(int numBreakpoints, int numWatchpoints)
        {
            m_breakpoints.InitializeForUnitTest(numBreakpoints, numWatchpoints);
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        public override CyErr UnInitialize()
        {
            // Resetting the control/status value clears the debug and system power requests set in
            // InitializeDapRegs. Send errors are ignored on both transports, and base.UnInitialize
            // always runs.
            CyArmV6mHardware hw = (CyArmV6mHardware)Hardware;
            CyArmDpaccCtrlStatRegister ctrlStat = hw.CtrlStatRegister;
            ctrlStat.Reset();
            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                CyJtagPacket[] packets = 
                    {
                        CyArmInstrBuilder.IR_DPACC,
                        CyArmInstrBuilder.CreateCustomJtagWritePacket(ctrlStat.Address, ctrlStat.Value)
                    };
                ((ICyJtagChannel)Channel).SendPacket(this, packets);
            }
            else if (Channel.IsTransportActive<ICySwdChannel>())
            {
                CySwdPacket[] packets = 
                    {
                        new CySwdPacket(ctrlStat.APnDP, false, ctrlStat.Address, ctrlStat.Value, 0, 0)
                    };
                ((ICySwdChannel)Channel).SendPacket(this, packets); // The result is ignored as it is sent anyway by KP
            }
            else
            {
                InvalidMode();
            }
            return base.UnInitialize();
        }

        /// <summary>
        /// Read the value from the specified address 
        /// </summary>
        /// <param name="readAddr">Address to start reading from</param>
        /// <param name="readLen">Number of bytes to read</param>
        /// <param name="buf">Buffer that is ready after call return</param>
        /// <param name="accessSize">
        /// <para>
        /// Force the transfer size to this value, only 1 (byte), 2 (halfword), 4 (word) are
        /// accepted.  For any other value, the default transfer size will be used as specified
        /// by the register debug control.  In most cases, the default is 4 (word).
        /// </para>
        /// <para>
        /// Performance wise, it is best to allow the debugger to determine the appropriate
        /// transfer size.  But in cases where you know you will eventually want to read
        /// a single melement (or a value in another transfer size), then forcing the transfer
        /// size may help.
        /// </para>
        /// <para>
        /// In cases where you specify an access size, you probably want to write memory with the same
        /// access size.
        /// </para>
        /// </param>
        /// <returns>
                /// Success or error with message
        /// </returns>
        /// <remarks>
        /// The addr and len are inclusive, so if you supply [0x100,4] you'll get a buffer back
        /// of 4 bytes read from 0x100 - 0x103
        /// </remarks>
        public override CyErr ReadMem(uint readAddr, uint readLen, out byte[] buf,
            int accessSize = (int)CyArmV6mTarget.CyForcedAccess.Default)
        {
            // buf is never null on return: it is empty unless a read succeeds.
            buf = new byte[0];
            CyErr err;

            bool hadOneError = false;

            // Only the CyForcedAccess values are accepted. Anything else is rejected before any
            // traffic is sent.
            if (accessSize != (int)CyArmV6mTarget.CyForcedAccess.Default &&
                accessSize != (int)CyArmV6mTarget.CyForcedAccess.Byte &&
                accessSize != (int)CyArmV6mTarget.CyForcedAccess.HalfWord &&
                accessSize != (int)CyArmV6mTarget.CyForcedAccess.Word)
            {
                return new CyErr("accessSize out of range");
            }

            CyArmV6mTarget.CyForcedAccess forceReadSize = (CyArmV6mTarget.CyForcedAccess)accessSize;
            // Subclasses may change the access size for particular address ranges; the base
            // implementation leaves it unchanged.
            AdjustMemRead(readAddr, ref forceReadSize);

            IZalroVioXferSizeRegister sizeReg = Hardware.DebugTransferSizeRegister;

            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                CyRsltOrErr<IList<CyJtagPacket>> packets = CyArmV6mTarget.MemoryRead_Jtag(readAddr, readLen, sizeReg, forceReadSize);

                err = packets.Error;
                if (err.IsOk)
                {
                    err = ((ICyJtagChannel)Channel).SendPacket(this, packets.Value);
                    // hadOneError records a transport-level failure so that the sticky error state
                    // is cleared below, even though err is later rewrapped.
                    if (err.IsNotOk) hadOneError = true;
                }

                if (err.IsOk)
                {
                    err = CyArmInstrBuilder.GetData(err, packets.Value, out buf);
                    if (err.IsNotOk) hadOneError = true;
                }
            }
            else if (Channel.IsTransportActive<ICySwdChannel>())
            {
                CyRsltOrErr<IList<CySwdPacket>> packets = CyArmV6mTarget.MemoryRead_Swd(readAddr, readLen, sizeReg,
                    ((ICySwdChannel)Channel).RequiresCmsisDapWorkaround, forceReadSize);

                err = packets.Error;
                if (err.IsOk)
                {
                    err = ((ICySwdChannel)Channel).SendPacket(this, packets.Value, SwdRetries);
                    if (err.IsNotOk) hadOneError = true;
                }

                if (err.IsOk)
                {
                    err = CyArmInstrBuilder.GetData(err, packets.Value, out buf);
                    if (err.IsNotOk) hadOneError = true;
                }
            }
            else
                err = InvalidMode(out buf);

            // With a forced size, the packets start at a size-aligned address, so the bytes before
            // readAddr are dropped. Example: Word at 0x102 gives offset 0x102 % 4 = 2, so the
            // first 2 bytes of the returned buffer are removed. With Default, nothing is trimmed.
            if (err.IsOk)
            {
                // Only sends addresses for word alignment
                uint misAlignment = readAddr % 4;
                if (misAlignment > 0 && forceReadSize != CyArmV6mTarget.CyForcedAccess.Default)
                {
                    uint dataOffset = readAddr % (uint)forceReadSize;
                    byte[] newBuffer = new byte[buf.Length - dataOffset];
                    Array.Copy(buf, dataOffset, newBuffer, 0, newBuffer.Length);
                    buf = newBuffer;
                }
            }


            // Clears the sticky bus error after a failed transfer so that later accesses are not
            // rejected. The bus error type found is not used.
            if (hadOneError)
            {
                // If we get an error, clear the error register for all of the remaining aps
                CyArmV6mTarget.CyArmBusErrorTypes busError;
                if (Channel.IsTransportActive<ICyJtagChannel>())
                {
                    CyArmV6mTarget.ResolveDataError_Jtag((ICyJtagChannel)Channel, this, out busError);
                }
                else if (Channel.IsTransportActive<ICySwdChannel>())
                {
                    CyArmV6mTarget.ResolveDataError_Swd((ICySwdChannel)Channel, this, out busError);
                }
            }

            // Make a more user friendly error message to include operation characteristics
            if (err.IsNotOk) err = new CyErr(brinovexerror.ErrorMemRead, err.Message, readAddr, readAddr + readLen);

            return err;
        }

        /// <summary>
        /// Hook for subclasses to force a transfer size for specific addresses. The default does
        /// nothing.
        /// </summary>
        protected virtual void AdjustMemRead(uint addr, ref CyArmV6mTarget.CyForcedAccess forceReadSize)
        {
        }

        /// <summary>
        /// Write the buffer to the specified location
        /// </summary>
        /// <param name="writeAddr"></param>
        /// <param name="writeBuf"></param>
        /// <param name="accessSize">
        /// <para>
        /// Force the transfer size to this value, only 1 (byte), 2 (halfword), 4 (word) are
        /// accepted.  For any other value, the default transfer size will be used as specified
        /// by the register debug control.  In most cases, the default is 4 (word).
        /// </para>
        /// <para>
        /// This may also affect how the buffer is arranged.  For example, setting this value
        /// to 4 and writing a buffer of count 4 and addr 0x0, will cause just 1 write into address
        /// 0x0.  Versus setting this value to the default and writing a buffer of count 4 and
        /// addr 0x0 will cause 4 writes into address 0x0 (bytes 0-3).  This is because the
        /// default transfer size is a byte (store a single byte value to 4 sequential locations).
        /// </para>
        /// <para>
        /// Same rationale applies to the ReadMem accessSize.
        /// Performance wise, it is best to allow the debugger to determine the appropriate
        /// transfer size.  But in cases where you know you will eventually want to read
        /// a single melement (or a value in another transfer size), then forcing the transfer
        /// size may help.
        /// </para>
        /// </param>
        /// <returns></returns>
        public override CyErr WriteMem(uint writeAddr, byte[] writeBuf,
            int accessSize = (int)CyArmV6mTarget.CyForcedAccess.Default)
        {
            // Set when a transport or acknowledgement error occurs, so that the sticky error is
            // cleared afterwards.
            bool hadOneError = false;

            // Same accepted access sizes as ReadMem.
            if (accessSize != (int)CyArmV6mTarget.CyForcedAccess.Default &&
                accessSize != (int)CyArmV6mTarget.CyForcedAccess.Byte &&
                accessSize != (int)CyArmV6mTarget.CyForcedAccess.HalfWord &&
                accessSize != (int)CyArmV6mTarget.CyForcedAccess.Word)
            {
                return new CyErr("accessSize out of range");
            }

            CyArmV6mTarget.CyForcedAccess forceWriteSize = (CyArmV6mTarget.CyForcedAccess)accessSize;

            // Do not write into SFLASH
            if (writeAddr >= Hardware.CodeSpace.First.HardwareAddress + Hardware.CodeSpace.Second.Start &&
                writeAddr < Hardware.CodeSpace.First.HardwareAddress + Hardware.CodeSpace.Second.Start + Hardware.CodeSpace.Second.Size)
            {
                return new CyErr(String.Format(Common.Debugger.resource.TargetErrorAddress, writeAddr));
            }

            // May change both the address and the transfer size; the checks above used the address
            // as the caller passed it.
            AdjustMemWrite(ref writeAddr, writeBuf, ref forceWriteSize);

            IZalroVioXferSizeRegister sizeReg = Hardware.DebugTransferSizeRegister;

            CyErr err;
            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                CyRsltOrErr<IList<CyJtagPacket>> packets = CyArmV6mTarget.MemoryWrite_Jtag(writeAddr, writeBuf, sizeReg, forceWriteSize);
                err = ((ICyJtagChannel)Channel).SendPacket(this, packets.Value);
                if (err.IsNotOk) hadOneError = true;
            }
            else if (Channel.IsTransportActive<ICySwdChannel>())
            {
                CyRsltOrErr<IList<CySwdPacket>> packets = CyArmV6mTarget.MemoryWrite_Swd(writeAddr, writeBuf, sizeReg, forceWriteSize);
                err = ((ICySwdChannel)Channel).SendPacket(this, packets.Value, SwdRetries);
                if (err.IsNotOk) hadOneError = true;

                if (err.IsOk)
                {
                    err = CySwdPacket.CheckError(packets.Value);
                    if (err.IsNotOk) hadOneError = true;
                }
            }
            else
            {
                err = InvalidMode(out writeBuf);
            }

            if (hadOneError)
            {
                // If we get an error, clear the error register for all of the remaining aps
                CyArmV6mTarget.CyArmBusErrorTypes busError;
                if (Channel.IsTransportActive<ICyJtagChannel>())
                {
                    CyArmV6mTarget.ResolveDataError_Jtag((ICyJtagChannel)Channel, this, out busError);
                }
                else if (Channel.IsTransportActive<ICySwdChannel>())
                {
                    CyArmV6mTarget.ResolveDataError_Swd((ICySwdChannel)Channel, this, out busError);
                }
            }

            if (err.IsNotOk)
            {
                // Make a more user friendly error message to include operation characteristics
                err = new CyErr(brinovexerror.ErrorMemWrite, err.Message, writeAddr, writeAddr + writeBuf.Length);
            }

            return err;
        }

        /// <summary>
        /// Hook for subclasses to realign writes, for example by using GetForcedWriteBytes. The
        /// default does nothing.
        /// </summary>
        protected virtual void AdjustMemWrite(ref uint addr, byte[] buf, ref CyArmV6mTarget.CyForcedAccess forceWriteSize)
        {
        }

        /// <summary>
        /// Builds one forced-size chunk by read-modify-write. If addr and the buffer length are
        /// both multiples of the size, buf is returned unchanged. Otherwise addr is moved down to
        /// the size boundary (through ref) and an empty array is returned if the read fails.
        /// </summary>
        protected byte[] GetForcedWriteBytes(ref uint addr, byte[] buf, uint forceWriteSize)
        {
            if (addr % forceWriteSize == 0 && buf.Length % forceWriteSize == 0)
                return buf;

            // this almost has to be a read modify write operation...
            uint misAlignment = addr % 4;

            // to accommodate writeSize of 8, 4, 2, 1, we want to do this operation
            // addr = addr - (addr % writeSize);
            // If the biggest write operation is 4 bytes, then modulo 4 will do the trick
            uint forcedStartReadingOffset = 0;
            byte[] forceWriteBuffer = new byte[0];

            //Handle misaligned write buffer only. AdjustMemWrite() will handle addr for proper write boundaries
            if (misAlignment > 0)
            {
                // Example: addr 0x1001 with size 4 gives offset 1, so addr becomes 0x1000 and buf
                // is copied into the read-back word starting at byte 1.
                forcedStartReadingOffset = addr % forceWriteSize;
                addr = addr - forcedStartReadingOffset;
            }

            byte[] tmpBuf;
            CyErr err = ReadMem(addr, forceWriteSize, out tmpBuf);

            if (err.IsOk)
            {
                forceWriteBuffer = new byte[forceWriteSize];
                // Copies at most the length of the read-back buffer, counted from the offset, so
                // bytes beyond the forced size are not written.
                Array.Copy(buf, 0, tmpBuf, forcedStartReadingOffset, Math.Min(buf.Length, tmpBuf.Length - (int)forcedStartReadingOffset));
                Array.Copy(tmpBuf, forceWriteBuffer, Math.Min(tmpBuf.Length, forceWriteBuffer.Length));
            }

            return forceWriteBuffer;

        }

        /// <summary>
        /// buf is empty on any failure. On a big-endian target the bytes are reversed before
        /// returning.
        /// </summary>
        public override CyErr ReadSingleRegister(uint regNum, out byte[] buf)
        {
            buf = new byte[0];

            CyErr err;
            // The register number must index GeneralRegisters. Anything else is reported as
            // ErrorRegNumber without any traffic.
            if (regNum < Hardware.GeneralRegisters.Length)
            {
                IZalroVioXferSizeRegister sizeReg = Hardware.DebugTransferSizeRegister;
                if (Channel.IsTransportActive<ICyJtagChannel>())
                {
                    IEnumerable<CyJtagPacket> packets = CyArmV6mTarget.RegisterRead_Jtag((byte)regNum, sizeReg);
                    err = ((ICyJtagChannel)Channel).SendPacket(this, packets);
                    // On JTAG, GetData also receives the send error, so a failed send still goes
                    // through it.
                    err = CyArmInstrBuilder.GetData(err, packets, out buf);
                }
                else if (Channel.IsTransportActive<ICySwdChannel>())
                {
                    IEnumerable<CySwdPacket> packets = CyArmV6mTarget.RegisterRead_Swd((byte)regNum, sizeReg,
                        ((ICySwdChannel)Channel).RequiresCmsisDapWorkaround);
                    err = ((ICySwdChannel)Channel).SendPacket(this, packets, SwdRetries);
                    if (err.IsOk) err = CyArmInstrBuilder.GetData(err, packets, out buf);
                }
                else
                    err = InvalidMode(out buf);

                if (Endian == CyDataEncoding.BigEndian)
                    Array.Reverse(buf);
            }
            else
            {
                err = new CyErr(brinovexerror.ErrorRegNumber, regNum, 0, Hardware.GeneralRegisters.Length);
            }

            if (err.IsNotOk)
            {
                err = new CyErr(brinovexerror.ErrorRegRead, err.Message, regNum);
            }

            return err;
        }

        /// <summary>
        /// buf must be exactly the register's size. On big-endian targets buf is reversed in place,
        /// so the caller's array is modified.
        /// </summary>
        public override CyErr WriteSingleRegister(uint regNum, byte[] buf)
        {
            CyErr err;
            if (regNum < Hardware.GeneralRegisters.Length)
            {
                CyRegister reg = Hardware.GeneralRegisters[regNum];
                if (reg.Size == buf.Length)
                {
                    if (Endian == CyDataEncoding.BigEndian)
                        Array.Reverse(buf);

                    IZalroVioXferSizeRegister sizeReg = Hardware.DebugTransferSizeRegister;
                    if (Channel.IsTransportActive<ICyJtagChannel>())
                    {
                        IEnumerable<CyJtagPacket> packets = CyArmV6mTarget.RegisterWrite_Jtag((byte)regNum, buf, sizeReg);
                        err = ((ICyJtagChannel)Channel).SendPacket(this, packets);
                    }
                    else if (Channel.IsTransportActive<ICySwdChannel>())
                    {
                        IEnumerable<CySwdPacket> packets = CyArmV6mTarget.RegisterWrite_Swd((byte)regNum, buf, sizeReg);
                        err = ((ICySwdChannel)Channel).SendPacket(this, packets, SwdRetries);
                        if (err.IsOk) err = CySwdPacket.CheckError(packets);
                    }
                    else
                    {
                        err = InvalidMode(out buf);
                    }

                }
                else
                {
                    err = new CyErr(brinovexerror.ErrorDataLength, reg.Size, buf.Length);
                }
            }
            else
            {
                err = new CyErr(brinovexerror.ErrorRegNumber, regNum, 0, Hardware.GeneralRegisters.Length);
            }

            if (err.IsNotOk)
            {
                err = new CyErr(brinovexerror.ErrorRegWrite, err.Message, regNum);
            }

            return err;
        }

        /// <summary>
        /// All register reads go out in one batch, and buf is their concatenation in
        /// GeneralRegisters order.
        /// </summary>
        public override CyErr ReadAllRegisters(out byte[] buf)
        {
            CyRegister[] arr = Hardware.GeneralRegisters;
            buf = new byte[0];

            IZalroVioXferSizeRegister sizeReg = Hardware.DebugTransferSizeRegister;

            CyErr err;
            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                CyVector<CyJtagPacket> packets = new CyVector<CyJtagPacket>();
                for (int i = 0; i < arr.Length; i++)
                {
                    packets.AddRange(CyArmV6mTarget.RegisterRead_Jtag((byte)i, sizeReg));
                }

                err = ((ICyJtagChannel)Channel).SendPacket(this, packets);
                if (err.IsOk) err = CyArmInstrBuilder.GetData(err, packets, out buf);
            }
            else if (Channel.IsTransportActive<ICySwdChannel>())
            {
                CyVector<CySwdPacket> packets = new CyVector<CySwdPacket>();
                for (int i = 0; i < arr.Length; i++)
                {
                    packets.AddRange(CyArmV6mTarget.RegisterRead_Swd((byte)i, sizeReg,
                        ((ICySwdChannel)Channel).RequiresCmsisDapWorkaround));
                }

                err = ((ICySwdChannel)Channel).SendPacket(this, packets, SwdRetries);
                if (err.IsOk) err = CyArmInstrBuilder.GetData(err, packets, out buf);
            }
            else
            {
                err = InvalidMode(out buf);
            }

            // Reverse any multibyte registers endian order
            if (err.IsOk && Endian == CyDataEncoding.BigEndian)
            {
                int currOffset = 0;
                for (int i = 0; i < arr.Length; i++)
                {
                    Array.Reverse(buf, currOffset, (int)arr[i].Size);
                    currOffset += (int)arr[i].Size;
                }
            }

            if (err.IsNotOk)
            {
                err = new CyErr(brinovexerror.ErrorRegReadAll, err.Message);
            }

            return err;
        }

        /// <summary>
        /// Write all general registers
        /// </summary>
        public override CyErr WriteAllRegisters(byte[] writeBuf)
        {
            CyRegister[] arr = Hardware.GeneralRegisters;
            IZalroVioXferSizeRegister sizeReg = Hardware.DebugTransferSizeRegister;

            int buffIdx = 0;

            // Set the endian encoding for each register's constituent elements.
            if (Endian == CyDataEncoding.BigEndian)
            {
                int currOffset = 0;
                for (int i = 0; i < arr.Length; i++)
                {
                    Array.Reverse(writeBuf, currOffset, (int)arr[i].Size);
                    currOffset += (int)arr[i].Size;
                }
            }

            CyErr err;
            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                List<CyJtagPacket> packets = new List<CyJtagPacket>();
                for (int i = 0; i < arr.Length; i++)
                {
                    int numBytes = (int)arr[i].Size;
                    byte[] buf = new byte[numBytes];
                    Array.Copy(writeBuf, buffIdx, buf, 0, numBytes);
                    buffIdx += numBytes;

                    packets.AddRange(CyArmV6mTarget.RegisterWrite_Jtag((byte)i, buf, sizeReg));
                }

                err = ((ICyJtagChannel)Channel).SendPacket(this, packets);
            }
            else if (Channel.IsTransportActive<ICySwdChannel>())
            {
                List<CySwdPacket> packets = new List<CySwdPacket>();
                for (int i = 0; i < arr.Length; i++)
                {
                    int numBytes = (int)arr[i].Size;
                    byte[] buf = new byte[numBytes];
                    Array.Copy(writeBuf, buffIdx, buf, 0, numBytes);
                    buffIdx += numBytes;

                    packets.AddRange(CyArmV6mTarget.RegisterWrite_Swd((byte)i, buf, sizeReg));
                }

                err = ((ICySwdChannel)Channel).SendPacket(this, packets, SwdRetries);
                if (err.IsOk) err = CySwdPacket.CheckError(packets);
            }
            else
            {
                err = InvalidMode();
            }

            if (err.IsNotOk)
            {
                err = new CyErr(brinovexerror.ErrorRegWriteAll, err.Message);
            }

            return err;
        }

        /// <summary>
        /// Only hardware breakpoints are supported. Address must be a multiple of length; a length
        /// of 0 skips that check.
        /// </summary>
        protected override CyErr InsertBreakpoint2(Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType type, ZalroVioAddress address, uint length)
        {
            uint id;
            CyErr err;

            if (length != 0 && address.HardwareAddress % length != 0)
            {
                return new CyErr("address 0x{0:X} is not a multiple of length {1}", address.HardwareAddress, length);
            }

            switch (type)
            {
                case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Software:
                    err = new CyErr("Software breakpoints are not supported");
                    break;
                case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Execute:
                    err = ReserveBreakpoint(address, length, type, out id);
                    // An invalid id means no comparator was reserved, so the reservation error is
                    // returned without touching hardware.
                    if (id == INVALID_BREAKPOINT_ID) return err;
                    err = m_breakpoints.SetBreakpoint(id, address.HardwareAddress, true);
                    break;
                case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Write:
                case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Read:
                case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Access:
                    // bitPos is log2 of the length for power-of-two lengths, e.g. length 4 gives 2
                    // and length 1 or 0 gives 0.
                    uint lenBitPos = length;
                    uint bitPos = 0;
                    while (lenBitPos > 1)
                    {
                        lenBitPos /= 2;
                        bitPos++;
                    }

                    // The watchpoint function code depends on the access type: 6 for write, 5 for
                    // read, 7 for access.
                    uint rwValue = (uint)type;
                    switch (type)
                    {
                        case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Write:
                            rwValue = 0x6;
                            break;
                        case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Read:
                            rwValue = 0x5;
                            break;
                        case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Access:
                            rwValue = 0x7;
                            break;
                    }

                    err = ReserveWatchpoint(address, length, type, out id);
                    if (err.IsOk) err = m_breakpoints.SetWatchpoint(id, address.HardwareAddress, (byte)bitPos, rwValue);
                    break;
                default:
                    err = new CyErr("Failed inserting breakpoint, unknown state");
                    break;
            }
            return err;
        }

        /// <summary>
        /// Mirrors InsertBreakpoint2: a freed comparator is cleared by writing zero address and
        /// function.
        /// </summary>
        protected override CyErr RemoveBreakpoint2(Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType type, ZalroVioAddress address, uint length)
        {
            CyErr err;
            uint id;
            switch (type)
            {
                case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Software:
                    err = new CyErr("Software breakpoints are not supported");
                    break;
                case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Execute:
                    err = FreeBreakpoint(address, type, out id);
                    // An invalid id means nothing was set at this address, so no hardware write is
                    // made.
                    if (err.IsOk && id != INVALID_BREAKPOINT_ID)
                        err = m_breakpoints.SetBreakpoint(id, 0, false);
                    break;
                case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Write:
                case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Read:
                case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Access:
                    err = FreeWatchpoint(address, type, out id);
                    if (err.IsOk) err = m_breakpoints.SetWatchpoint(id, 0, 0, 0);
                    break;
                default:
                    err = new CyErr("Unknown breakpoint type to remove " + type.ToString());
                    break;
            }
            return err;
        }

        /// <summary>
        /// Get the hardware reason the target is halted
        /// </summary>
        /// <param name="reason"></param>
        /// <returns></returns>
        public override CyErr GetHaltReason(out CyPair<CyHaltReason, ZalroVioAddress> reason)
        {
            // Starts with Manual at address 0. A watchpoint hit replaces both values; when not
            // halted the reason becomes Unknown.
            ZalroVioAddress address;
            CyErr err = Hardware.CreateAddressFromHardware(0, out address); // no address, will try to resolve...
            reason = new CyPair<CyHaltReason, ZalroVioAddress>(CyHaltReason.Manual, address);

            CyRsltOrErr<bool> haltState = IsHalted;
            if (err.IsOk) err = haltState.Error;

            if (err.IsOk && haltState.Value)
            {
                // Checks each set watchpoint's register at comparator base + 8. Bit 0 of byte 3
                // marks a match; the first match wins. A read failure stops the search and is
                // returned.
                foreach (CyBreakpointData wpt in m_setWpts)
                {
                    uint regAddr = m_breakpoints.Watchpoints[wpt.Index] + 0x8;

                    byte[] writeBuf;
                    err = ReadMem(regAddr, 4, out writeBuf);
                    if (err.IsNotOk) break;
                    byte matched = (byte)(writeBuf[3] & 1);

                    if (matched == 1)
                    {
                        reason.Second = wpt.Address;
                        switch (wpt.Type)
                        {
                            case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Write:
                                reason.First = CyHaltReason.Watchpoint;
                                break;
                            case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Read:
                                reason.First = CyHaltReason.ReadWatchpoint;
                                break;
                            case Common.Debugger.Extensions.Debugger.CyHardwareBreakpointType.Access:
                                reason.First = CyHaltReason.AccessWatchpoint;
                                break;
                        }
                        break;
                    }
                }
            }
            else
            {
                // Didn't break because of anything if not halted
                reason.First = CyHaltReason.Unknown;
            }
            return err;
        }

        /// <summary>
        /// Defines whether cord is supported by the target
        /// </summary>
        /// <returns></returns>
        protected override bool SupportsCord
        {
            get { return false; }
        }

        /// <summary>
        /// Get start *memory* address from which the target should be booted, typically an entry in the vector table
        /// </summary>
        /// <returns></returns>
        public virtual CyRsltOrErr<uint> GetVectorTableAddress()
        {
            // By default the vector table is at the start of code space; subclasses may return a
            // different address.
            return new CyRsltOrErr<uint>((uint)Hardware.CodeSpace.Second.Start);
        }

        /// <summary>
        /// Post reset target configuration.
        /// Typically initialization of registers and memory paramters without target oonfiguration (i.e. program counter, SP, etc...)
        /// </summary>
        /// <returns></returns>
        public override CyErr PostResetInitialize()
        {
            // Halts first, then loads SP from the first vector-table word and PC from the second,
            // as the core does at reset.
            byte[] buf = null;
            CyErr err = SetRunState(CyDeviceState.Halted);

            CyRsltOrErr<uint> addr = null;
            if (err.IsOk) err = (addr = GetVectorTableAddress()).Error;
            if (err.IsOk) err = ReadMem(addr.Value, 4, out buf);
            if (err.IsOk) err = WriteSingleRegister(13, buf); // SP
            if (err.IsOk) err = ReadMem(addr.Value + 4, 4, out buf);
            if (err.IsOk) err = WriteSingleRegister(15, buf); // PC

            return err;
        }

        /// <summary>
        /// Set the state of the target.  Plain, halt/run, setp into, ...
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        protected override CyErr _SetRunState(CyDeviceState state)
        {
            return SetRunStateInternal(this, Hardware, state);
        }

        /// <summary>
        /// Set the state of the target.  Plain, halt/run, setp into, ...
        /// </summary>
        /// <param name="target"></param>
        /// <param name="hw">The hardware object for this target type</param>
        /// <param name="state">The target state</param>
        /// <returns></returns>
        public static CyErr SetRunStateInternal(ZalroViogableTarget target, ICyArmHardware hw, CyDeviceState state)
        {
            // The debug control register object is shared and keeps its last written values, so
            // only the bits set here change.
            CyErr err = CyErr.Ok;
            CyArmDebugControlRegister debugControl = (CyArmDebugControlRegister)hw.DebugControlRegister;
            debugControl.Enable = true;
            bool maskInterrupt = state == CyDeviceState.Stepped && ZalroViogableTarget.GeneralSettings.DisableIsrOnStep;

            // If the core is already halted and the interrupt mask must change, the mask is
            // written first while Halt is still set, then halt and step are written in a second
            // write.
            if (debugControl.Halt && maskInterrupt != debugControl.MaskInterrupt)
            {
                debugControl.MaskInterrupt = maskInterrupt;
                err = target.WriteMem(debugControl.Address, debugControl.Value);
            }
            else if (state == CyDeviceState.Halted)
                debugControl.MaskInterrupt = false;

            if (err.IsOk)
            {
                // Halt and Step are exclusive: Running clears both.
                debugControl.Halt = (state == CyDeviceState.Halted);
                debugControl.Step = (state == CyDeviceState.Stepped);
                err = target.WriteMem(debugControl.Address, debugControl.Value);
            }

            return err;
        }

        /// <summary>
        /// Determines if target is halted
        /// </summary>
        /// <returns></returns>
        /// <remarks>Wrapped for unit test purposes</remarks>
        protected override CyRsltOrErr<bool> IsHalted
        {
            get
            {
                IZalroVioControlRegister regDebugControl = Hardware.DebugControlRegister;
                byte[] buf;
                // Reads the live debug control register and parses it into the shared register
                // object, so later writes start from these bits.
                CyErr err = ReadMem(regDebugControl.Address, (uint)regDebugControl.Value.Length, out buf);
                if (err.IsOk)
                {
                    // The value 0x23000000 is treated as a failed read rather than as register contents
                    if (buf.CreateNumber() == 0x23000000)
                    {
                        return CyRsltOrErr<bool>.GetError("Failed to read 0x{0:X8}", regDebugControl.Address);
                    }

                    regDebugControl.ParseValue(buf);
                    return new CyRsltOrErr<bool>(regDebugControl.Halt);
                }
                return new CyRsltOrErr<bool>(err);
            }
        }

        /// <summary>
        /// Size in bytes of the Instruction Register
        /// </summary>
        /// <returns></returns>
        public virtual int InstrRegisterSize { get { return 4; } }

        /// <summary>
        /// Perform a soft reset on the target
        /// </summary>
        /// <remarks>This method is relevant in SWD mode only.
        /// The PRIVONO5 has missing resync intervals between packets... when this condition is hit
        /// the target is in an undefined state such that subsequent packets to it (even the response
        /// back) will fail.  For some tests, we somehow are in resync region, and a warm reset is the
        /// only thing that can wake us up.  This method simply performs a reset to the device.
        /// </remarks>
        public virtual CyErr SoftReset()
        {
            return CyErr.Ok;
        }

        /// <summary>
        /// Position of this target in the JTAG chain, set once in the constructor.
        /// </summary>
        public int Index { get; private set; }
        /// <summary>
        /// Enter a busy loop
        /// Saves the context of the target and ram so that the data is not corrupted
        /// </summary>
        /// <param name="sramStartAddr">Address in SRAM that the loop can take place</param>
        /// <param name="ctx">Saved state that should be passed into the exit loop</param>
        /// <returns>Ok if no error, else message</returns>
        public CyErr EnterInfiniteLoop(uint sramStartAddr, out ICyInfiniteLoopCtxt ctx)
        {
            // The context must be passed unchanged to ExitInfiniteLoop. If this method fails
            // partway, the saved values may be incomplete and the target may be left halted.
            ctx = new CyInfiniteLoopCtxt() { RamAddr = sramStartAddr };

            CyErr err;
            CyInfiniteLoopCtxt c = (CyInfiniteLoopCtxt)ctx;

            CyArmDebugControlRegister reg = (CyArmDebugControlRegister)Hardware.DebugControlRegister;

            // Records whether the core was running, so that ExitInfiniteLoop resumes it only in
            // that case.
            CyRsltOrErr<bool> originalHaltState = IsRunning;
            if (originalHaltState.IsNotOk) return originalHaltState.Error;
            c.Running = originalHaltState.Value;

            // Interrupts are masked so that handlers do not run while the core spins in the loop.
            c.MaskInts = reg.MaskInterrupt;
            reg.MaskInterrupt = true;
            err = SetRunState(CyDeviceState.Halted);
            if (err.IsNotOk) return err;

            // Save PC & RAM
            err = ReadSingleRegister(15, out c.SavePc);
            if (err.IsNotOk) return err;

            // Saves the 4 bytes at sramStartAddr, which the loop instruction overwrites.
            err = ReadMem(sramStartAddr, 4, out c.SaveRam);
            if (err.IsNotOk) return err;

            // Set RAM to a branch-to-self instruction
            err = WriteMem(sramStartAddr, (0xe7fe).GetBytes(CyDataEncoding.LittleEndian));
            if (err.IsNotOk) return err;

            // Bit 0 of the PC is set (sramStartAddr + 1) to select Thumb state.
            err = WriteSingleRegister(15, (sramStartAddr + 1).GetBytes(CyDataEncoding.LittleEndian));
            if (err.IsNotOk) return err;

            err = SetRunState(CyDeviceState.Running);
            if (err.IsNotOk) return err;

            return err;
        }

        /// <summary>
        /// Leave the busy loop, restoring the original state from the context
        /// </summary>
        /// <param name="ctx">Context created in CyEnterInfiniteLoop</param>
        /// <returns></returns>
        public CyErr ExitInfiniteLoop(ICyInfiniteLoopCtxt ctx)
        {
            // The interrupt mask is restored on the shared register object before the halt, so the
            // halt write carries the original mask.
            CyArmDebugControlRegister reg = (CyArmDebugControlRegister)Hardware.DebugControlRegister;
            CyInfiniteLoopCtxt c = (CyInfiniteLoopCtxt)ctx;

            reg.MaskInterrupt = c.MaskInts;

            CyErr err = SetRunState(CyDeviceState.Halted);

            // Restore RAM & PC
            if (err.IsNotOk) return err;
            // RAM is restored before the PC so that execution can never resume from the loop code.
            err = WriteMem(c.RamAddr, c.SaveRam);
            if (err.IsNotOk) return err;

            err = WriteSingleRegister(15, c.SavePc);
            if (err.IsNotOk) return err;

            if (c.Running)
            {
                err = SetRunState(CyDeviceState.Running);
            }

            return err;
        }

        /// <summary>
        /// Writes the DP SELECT register (DP address 2): byte 0 holds the AP bank in the high
        /// nibble and the DP bank in the low nibble, and byte 3 holds the AP. Example: ap 1,
        /// apBankSel 2, dpBankSel 0 gives {0x20, 0, 0, 1}.
        /// </summary>
        public CyErr SwitchAP(byte ap, byte apBankSel = 0, byte dpBankSel = 0)
        {
            // Each bank field is 4 bits wide, so values above 15 are rejected before sending.
            if (apBankSel > 0xf)
            {
                return new CyErr("apBankSel must be 0-15");
            }
            if (dpBankSel > 0xf)
            {
                return new CyErr("dpBankSel must be 0-15");
            }

            byte[] buf = new byte[4] { 
                (byte)((apBankSel << 4) | dpBankSel), 0x0, 0x0, ap};

            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                CyJtagPacket[] packets = 
                    {
                        CyArmInstrBuilder.IR_DPACC,
                        CyArmInstrBuilder.CreateCustomJtagWritePacket(2, buf)
                    };

                return ((ICyJtagChannel)Channel).SendPacket(this, packets);
            }

            if (Channel.IsTransportActive<ICySwdChannel>())
            {
                CySwdPacket[] packets = 
                    {
                        new CySwdPacket(false, false,  2, buf, 0, 0)
                    };

                CyErr err = ((ICySwdChannel)Channel).SendPacket(this, packets);
                if (err.IsOk) err = CySwdPacket.CheckError(packets);
                return err;
            }

            return new CyErr("Not implemented");
        }

        #region Infinite Loop class

        /// <summary>
        /// Holds the state that EnterInfiniteLoop saves and ExitInfiniteLoop restores. RamAddr is
        /// where the loop instruction was placed.
        /// </summary>
        private class CyInfiniteLoopCtxt : ICyInfiniteLoopCtxt
        {
            public bool Running;
            public byte[] SavePc;
            public byte[] SaveRam;
            public uint RamAddr;
            public bool MaskInts;
        }

        #endregion
    }
}
