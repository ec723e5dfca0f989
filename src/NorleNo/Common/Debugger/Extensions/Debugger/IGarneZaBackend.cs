/*
 * Contract for a debugger backend. A caller attaches with stop, termination and error callbacks
 * plus a lock object, starts a session on an ICySupportedTarget with a debug file and source
 * paths, and then issues commands. Most commands are generic in T: each takes a completion
 * callback and a caller tag of type T, returns a CyErr directly and passes its result to the
 * callback together with that tag. Log exposes the backend's log text, and OnLogChanged carries
 * CyLogChangedEventArgs.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger;
using NorleNo.Common.Transport;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger.Extensions.Debugger {
    public interface IGarneZaBackend {
        string Name { get; }
        ICyDeviceHardware DeviceHardware { get; }
        string Log { get; }
        CyDataEncoding Endian { get; }

        CyErr Attach(CyTargetStopped stopCb, CySessionTerminated termCb, CySessionError errCb, object lck);
        CyErr Detach();
        CyErr GetProgramData(string debugFile, out CyProgramCode programData);
        CyErr StartSession(ICySupportedTarget device, bool reprogrammed, string debugFile, IEnumerable<string> sourcePaths);
        CyErr StopSession();
        CyErr Run<T>(CyRunDebugTill runTo, CyCommandComplete<T> cb, T tag);
        CyErr Stop<T>(CyCommandComplete<T> cb, T tag);
        CyErr Restart();
        CyErr Continue<T>(CyCommandComplete<T> cb, T tag);
        CyErr Break<T>(CyCommandComplete<T> cb, T tag);
        /// <summary>
        /// Memory is addressed by an address space plus a 64-bit address and size, unlike
        /// ICySupportedTarget.ReadMem, which takes 32-bit addresses and lengths.
        /// </summary>
        CyErr ReadMemory<T>(CyCommandComplete<CyReturnedMemory, T> cb, T tag, CyAddressSpace space, ulong address, ulong size);
        CyErr WriteMemory<T>(CyCommandComplete<CyReturnedMemory, T> cb, T tag, CyAddressSpace space, ulong address, byte[] data);
        /// <summary>
        /// Five overloads accept different breakpoint and watchpoint kinds, and each reports a
        /// CyReturnedBreakPoint through its callback.
        /// </summary>
        CyErr SetBreakpoint<T>(CyCommandComplete<CyReturnedBreakPoint, T> cb, T tag, CyFileLineBreakpoint bpt);
        CyErr SetBreakpoint<T>(CyCommandComplete<CyReturnedBreakPoint, T> cb, T tag, CyFunctionBreakpoint bpt);
        CyErr SetBreakpoint<T>(CyCommandComplete<CyReturnedBreakPoint, T> cb, T tag, CyAddressBreakpoint bpt);
        CyErr SetBreakpoint<T>(CyCommandComplete<CyReturnedBreakPoint, T> cb, T tag, CyWatchpoint bpt);
        CyErr SetBreakpoint<T>(CyCommandComplete<CyReturnedBreakPoint, T> cb, T tag, CyMemoryWatchpoint bpt);
        /// <summary>
        /// bkpttag here, in the hit count and enable setters and in RemoveBreakpoint is typed as
        /// object, so whatever value the implementation uses for a breakpoint passes through
        /// unchanged.
        /// </summary>
        CyErr SetBreakpointCondition<T>(CyCommandComplete<T> cb, T tag, object bkpttag, string condition);
        CyErr SetBreakpointHitCount<T>(CyCommandComplete<T> cb, T tag, object bkpttag, uint hitcount);
        CyErr SetBreakpointEnable<T>(CyCommandComplete<T> cb, T tag, object bkpttag, bool enabled);
        CyErr GetBreakpointList<T>(CyCommandComplete<CyReturnedBreakpointInfo, T> cb, T tag);
        CyErr RemoveBreakpoint<T>(CyCommandComplete<T> cb, T tag, object bkpttag);
        CyErr EvaluateExpression<T>(CyCommandComplete<CyReturnedData, T> cb, T tag, string expr);
        CyErr GetLocals<T>(CyCommandComplete<CyReturnedVariableList, T> cb, T tag);
        CyErr GetGlobals<T>(CyCommandComplete<CyReturnedVariableList, T> cb, T tag);
        CyErr GetStackFrame<T>(CyCommandComplete<CyReturnedBreakPoint, T> cb, T tag);
        CyErr GetCallStack<T>(CyCommandComplete<CyReturnedCallStack, T> cb, T tag);
        CyErr SetCallStackLevel<T>(CyCommandComplete<T> cb, T tag, int thread, int level);
        CyErr GetRegisters<T>(CyCommandComplete<CyReturnedRegisters, T> cb, T tag);
        CyErr GetExecLocation<T>(CyCommandComplete<CyReturnedExecLocation, T> cb, T tag);
        CyErr Jump<T>(CyCommandComplete<T> cb, T tag, string file, int line);
        /// <summary>
        /// Two ExecUntil overloads exist: one runs to an absolute 64-bit address, the other to a
        /// source file and line.
        /// </summary>
        CyErr ExecUntil<T>(CyCommandComplete<T> cb, T tag, ulong addr);
        CyErr ExecUntil<T>(CyCommandComplete<T> cb, T tag, string file, int line);
        /// <summary>
        /// Three source-level and two instruction-level step commands follow, and each reports only
        /// completion through CyCommandComplete&lt;T&gt;.
        /// </summary>
        CyErr StepInto<T>(CyCommandComplete<T> cb, T tag);
        CyErr StepOver<T>(CyCommandComplete<T> cb, T tag);
        CyErr StepOut<T>(CyCommandComplete<T> cb, T tag);
        CyErr StepIntoInstr<T>(CyCommandComplete<T> cb, T tag);
        CyErr StepOverInstr<T>(CyCommandComplete<T> cb, T tag);
        /// <summary>
        /// Setting a register or a variable value both report a CyReturnedVariableList through the
        /// callback, not a single value.
        /// </summary>
        CyErr SetRegisterValue<T>(CyCommandComplete<CyReturnedVariableList, T> cb, T tag, string name, byte[] data);
        CyErr VarGetData<T>(CyCommandComplete<CyReturnedVariable, T> cb, T tag, string name);
        CyErr VarSetValue<T>(CyCommandComplete<CyReturnedVariableList, T> cb, T tag, string name, string value);
        CyErr VarUpdate<T>(CyCommandComplete<CyReturnedVariableList, T> cb, T tag);
        CyErr VarDelete<T>(CyCommandComplete<T> cb, T tag, string name);
        CyErr AreGlobalInterruptsEnabled<T>(CyCommandComplete<bool, T> cb, T tag);
        /// <summary>
        /// Unlike the other commands, the enable flag comes before the callback and tag.
        /// </summary>
        CyErr ToggleGlobalInterruptEnable<T>(bool enable, CyCommandComplete<T> cb, T tag);
        /// <summary>
        /// Passes a command string to the backend and returns the reply as CyReturnedData.
        /// </summary>
        CyErr GenericCommand<T>(CyCommandComplete<CyReturnedData, T> cb, T tag, string cmd);

        event System.EventHandler<CyLogChangedEventArgs> OnLogChanged;
    }
}
