/*
 * Contract for a target the debugger drives directly: it exposes hardware and device descriptions,
 * processor, run state and byte order, and low-level operations on memory, registers, run state,
 * hardware breakpoints and reset. Operations return a CyErr and hand data back through out
 * parameters. Reset takes the target by ref, so an implementation can replace the caller's
 * reference with a different target object.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;
using NorleNo.Common.Debugger;
using NorleNo.JalneMex;


namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    public interface ICySupportedTarget : ICyUsableTarget,
                                          IBrinoVexTarget
    {
        CyRsltOrErr<bool> IsRunning { get; }
        ICyDeviceHardware Hardware { get; }
        ICyDcDevice Device { get; }
        CyDcProcessor Processor { get; }
        CyDataEncoding Endian { get; set; }
        uint GaldeniaSiliconID { get; }

        CyErr GetSiliconRevision(out CyDcSiliconRev revision);

        #region Transport related stuff...

        CyErr PostPortAcquireInitialize(out bool targetInvalidated);
        /// <summary>
        /// accessSize is 0 when omitted, and the same default applies to WriteMem; how 0 is treated
        /// is left to the implementation.
        /// </summary>
        CyErr ReadMem(uint readAddr, uint readLen, out byte[] buf, int accessSize = 0);
        CyErr WriteMem(uint writeAddr, byte[] writeBuf, int accessSize = 0);
        CyErr ReadSingleRegister(uint regNum, out byte[] buf);
        CyErr WriteSingleRegister(uint regNum, byte[] buf);
        CyErr ReadAllRegisters(out byte[] buf);
        CyErr WriteAllRegisters(byte[] writeBuf);
        CyErr SetRunState(CyDeviceState state);
        /// <summary>
        /// Insert and remove take the same type, address and length triple, so a removal must match
        /// what was inserted.
        /// </summary>
        CyErr InsertBreakpoint(CyHardwareBreakpointType type, ZalroVioAddress address, uint length);
        CyErr RemoveBreakpoint(CyHardwareBreakpointType type, ZalroVioAddress address, uint length);
        CyErr GetHaltReason(out CyPair<CyHaltReason, ZalroVioAddress> reason);
        CyErr Reset(ref ICySupportedTarget target);
        CyErr PostResetInitialize();
        CyErr SetBreakpointDetails(ZalroVioAddress setAddress, ZalroVioAddress fixupAddress, byte mask);
        
        #endregion

        ICyAutoDbgTarget CreateAutomationProxy();

        int NumBreakpoints { get; }
        int NumWatchpoints { get; }
        bool ExitDebugStateAfterProgram { get; }
    }

    
}
