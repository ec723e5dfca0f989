using System;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Cache;

namespace NorleNo.Common.Debugger.Extensions.Components
{
    /*
     * The overall design of the Component UI has a generic concept (the views) linked to a specific 
     * construct (the model).
     * 
     * This interface binds these two concepts together - it provides the methods and the data for the
     * debuggerUI to issue commands on demand and for it to get notified on an asynchronous basis when
     * information has been updated by the debugger core
     */ 
    /// <summary>
    /// Component debug API
    /// </summary>
    public interface ICyComponentDebugAPI
        {
        /// <summary>
        /// On Cache Changed event notification - subscribe and unsub as
        /// an interest in whether or not memory has changed
        /// </summary>
        event EventHandler<CyCacheChangedEventArgs<CyMemoryLocation>> OnCacheChanged;

        /// <summary>
        /// Mirrors the cached memory provider, but registers and memory are named by component
        /// objects instead of an address space. Results come back as CyCachedMemory through the
        /// same callback-and-tag pattern.
        /// </summary>
        CyErr ReadRegister<T>(CyComponentRegister register, CyCommandComplete<CyCachedMemory, T> cb, T tag);
        CyErr WriteRegister<T>(CyComponentRegister register, byte[] data, CyCommandComplete<CyCachedMemory, T> cb, T tag);
        CyErr ReadMemory<T>(CyComponentMemory mem, ulong address, ulong size, CyCommandComplete<CyCachedMemory, T> cb, T tag);
        /// <summary>
        /// As with the provider, mem is an out value, and the CyErr reports whether the cached
        /// lookup could be answered.
        /// </summary>
        CyErr ReadCachedMemory(CyComponentMemory memory, ulong address, ulong size, out CyCachedMemory mem);
        CyErr CachedMemoryStatus(CyComponentMemory memory, ulong address, ulong size, out CyCacheRegionStatus status);
        CyErr WriteMemory<T>(CyComponentMemory mem, ulong address, byte[] data, CyCommandComplete<CyCachedMemory, T> cb, T tag);
        CyErr OpenComponentWindow(CyComponentInst inst);
        CyErr SelectComponentWindows(CyComponentInst inst);
        }
    }
