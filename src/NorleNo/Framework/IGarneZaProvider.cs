using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>Answer of a memory read: the error, the address read and the bytes (null on error).</summary>
    public delegate void CyReadMemoryCallback(CyErr err, uint address, byte[] data);

    /// <summary>Answer of a memory write.</summary>
    public delegate void CyWriteMemoryCallback(CyErr err);

    /// <summary>Answer of a breakpoint filter: whether the hit breakpoint stops the target.</summary>
    public delegate void CyBreakpointTriggerCallback(ICyBreakpoint bpt, bool trigger);

    /// <summary>
    /// What the debugger offers the documents and the other plugins: its state, breakpoints,
    /// watches, memory access and the editor actions (run to line, set next statement).
    /// </summary>
    public interface IGarneZaProvider
    {
        CyCommandID RefreshCommandId { get; }

        event EventHandler<ZalroVioStateEventArgs> DebugStateChanged;
        event EventHandler MemoryChanged;
        event EventHandler BreakpointChanged;

        void ReadMemory(uint address, ulong size, CyReadMemoryCallback cb);
        void WriteMemory(uint address, byte[] data, CyWriteMemoryCallback cb);

        /// <summary>A session exists (any state but off).</summary>
        bool DebuggerLoaded { get; }
        /// <summary>A session has started.</summary>
        bool Debugging { get; }
        /// <summary>The target is halted.</summary>
        bool DebuggerReady { get; }
        /// <summary>A watchpoint can be added now.</summary>
        bool CanAddWatchPoint { get; }

        CyPair<CyUniqueID, int> SetBreakpointIcon { get; }
        CyPair<CyUniqueID, int> SetTempBreakpointIcon { get; }
        CyPair<CyUniqueID, int> AddWatchIcon { get; }
        CyPair<CyUniqueID, int> SetNextInstrIcon { get; }
        CyPair<CyUniqueID, int> RunToInstrIcon { get; }
        CyPair<CyUniqueID, int> WatchpointIcon { get; }
        CyPair<CyUniqueID, int> WatchpointReadIcon { get; }
        CyPair<CyUniqueID, int> WatchpointWriteIcon { get; }
        CyPair<CyUniqueID, int> WatchpointAccessIcon { get; }

        bool IsVariable(string name);
        bool ValidExtension(string path);
        bool IsSourceFile(string path);
        CyErr GetValue(string expression, out string result);
        CyErr GetControl(string var, out ICyIntelliPromptControl control);

        CyErr AddWatch(string watch);
        CyErr AddWatchPoint(string watch, CyAutoDbgWatchType access);
        CyErr AddAddrWatchPoint(ulong address, ulong size, CyAutoDbgWatchType type, ICyBreakpointFilter filter);
        ICollection<ICyBreakpoint> GetBreakpointsAt(ulong address, params byte[] bits);
        ICyBreakpoint GetBreakpoint(string location);
        CyErr RemoveBreakpoint(ICyBreakpoint bpt);
        CyPopupMenu GetBreakpointMenu(ICollection<ICyBreakpoint> bps);
        CyErr SetBreakpoint(string file, int line, bool temp);
        CyErr SetNextInstruction(string file, int line);
        CyErr RunToInstruction(string file, int line);
    }

    /// <summary>
    /// A document the debugger works with (a source editor): it gets the provider when it opens
    /// during a session and loses it when the session ends.
    /// </summary>
    public interface IGarneZaClient
    {
        void AttachProvider(IGarneZaProvider provider);
        void DetachProvider();
        ICyAutoDbgClient CreateAutomationDbgClientProxy();
    }

    /// <summary>
    /// The popup that shows a variable's value where the mouse rests in a source editor.
    /// </summary>
    public interface ICyIntelliPromptControl
    {
        Point Location { get; set; }
        Size Size { get; }
        Size MaximumSize { get; set; }
        bool Visible { get; }
        event EventHandler SizeChanged;
        void Show();
        void Hide();
        /// <summary>Releases what the popup shows once it is taken off the editor.</summary>
        void Clear();
    }

    /// <summary>
    /// A breakpoint, as the debugger hands it to documents and filters.
    /// </summary>
    public interface ICyBreakpoint
    {
    }

    /// <summary>
    /// Decides, for the breakpoint it is attached to, which bits of an address it watches and
    /// whether a hit stops the target. Saved with the breakpoint.
    /// </summary>
    public interface ICyBreakpointFilter : IXmlSerializable
    {
        /// <summary>Shown after the breakpoint's location.</summary>
        string DisplayString { get; }
        bool AppliesTo(ulong address, byte bitNum);
        /// <summary>Forgets what the filter saw of earlier hits (a new session starts).</summary>
        void ResetState();
        void ShouldBreakpointTrigger(IGarneZaProvider provider, ICyBreakpoint bpt, CyBreakpointTriggerCallback cb);
    }
}
