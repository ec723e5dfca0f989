using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Cache
{
    /// <summary>
    /// This status applies to a whole queried range.
    /// </summary>
    public enum CyCacheRegionStatus
    {
        /// <summary>
        /// Data is available in the cache
        /// </summary>
        Available, 
        /// <summary>
        /// Data is pending to the cache
        /// </summary>
        Pending, 
        /// <summary>
        /// Data is not available in the cache
        /// </summary>
        Unavailable
    }

    /// <summary>
    /// Reads are asynchronous. The returned CyErr covers only the request, and the data arrives
    /// through cb together with the caller's tag.
    /// </summary>
    public interface ICyCacheDataReader<Tdata, Tloc>
        where Tdata : ICyCacheData<Tdata, Tloc>
        where Tloc : ICyCacheLocation<Tloc>
    {
        CyErr Read<Ttag>(Tloc loc, CyCommandComplete<Tdata, Ttag> cb, Ttag tag);
    }

    public interface ICyCacheDataWriter<Tdata, Tloc>
        where Tdata : ICyCacheData<Tdata, Tloc>
        where Tloc : ICyCacheLocation<Tloc>
    {
        /// <summary>
        /// The written data comes back through cb in the same way, with the caller's tag to tell
        /// writes apart.
        /// </summary>
        CyErr Write<Ttag>(Tdata data, CyCommandComplete<Tdata, Ttag> cb, Ttag tag);
    }

    /// <summary>
    /// The self-referencing constraints tie each data type to its own location type. Merge,
    /// ShouldMerge and Region then take and return that same concrete type without casts.
    /// </summary>
    public interface ICyCacheData<Tdata, Tloc> where Tloc : ICyCacheLocation<Tloc> where Tdata : ICyCacheData<Tdata, Tloc>
    {
        Tloc Location { get; }

        CyErr Merge(Tdata data);

        bool ShouldMerge(Tdata data);

        Tdata Region(Tloc loc);
    }

    /// <summary>
    /// The location contract covers the relations used when cached pieces are combined or split.
    /// Exclude returns an array because removing one location can leave more than one piece.
    /// </summary>
    public interface ICyCacheLocation<Tloc> where Tloc : ICyCacheLocation<Tloc>
    {
        void Merge(Tloc loc);
        bool Borders(Tloc loc);
        bool Overlaps(Tloc loc);
        bool Contains(Tloc loc);

        int CompareTo(Tloc loc);

        Tloc[] Exclude(Tloc loc);
    }

    /// <summary>
    /// Caching Memory provider - allows interested parties to cache
    /// locations of memory for quick accesss
    /// </summary>
    public interface ICyCachedMemoryProvider
    {
        /// <summary>
        /// Lists the address spaces that may be passed to the read, status and write methods below.
        /// </summary>
        IEnumerable<CyAddressSpace> AddressSpaces { get; }

        /// <summary>
        /// Raised with the changed CyMemoryLocation so subscribers can refresh only what overlaps
        /// their view.
        /// </summary>
        event EventHandler<CyCacheChangedEventArgs<CyMemoryLocation>> OnCacheChanged;

        /// <summary>
        /// Read a region of memory - this will cache the results when they are returned
        /// </summary>
        /// <param name="addressSpace">address space to read</param>
        /// <param name="address">address to read</param>
        /// <param name="size">size of region to read</param>
        /// <param name="cb">callback when completed</param>
        /// <param name="tag">tag to differentiate read</param>
        /// <returns>CyOK if we can read, otherwise an error</returns>
        CyErr ReadMemory<T>(CyAddressSpace addressSpace, ulong address, ulong size, CyCommandComplete<CyCachedMemory, T> cb, T tag);

        /// <summary>
        /// Return cached memory if it is available & pending
        /// </summary>
        /// <param name="addressSpace">address space to read from</param>
        /// <param name="address">address to read from</param>
        /// <param name="size">size to read</param>
        /// <param name="mem">cached memory (null if not read in)</param>
        /// <returns>CyOK if we can return the memory, otherwise an error - if error mem may or may not be set</returns>
        CyErr ReadCachedMemory(CyAddressSpace addressSpace, ulong address, ulong size, out CyCachedMemory mem);

        /// <summary>
        /// returns status of the memory region
        /// </summary>
        /// <param name="addressSpace">address space of memory</param>
        /// <param name="address">address being queried</param>
        /// <param name="size">size of region being queried</param>
        /// <param name="status">returned memory status</param>
        /// <returns>CyOK if we can query for the memory status, otherwise an error</returns>
        CyErr CachedMemoryStatus(CyAddressSpace addressSpace, ulong address, ulong size, out CyCacheRegionStatus status);


        /// <summary>
        /// WriteMemory
        /// </summary>
        /// <param name="addressSpace">target address space</param>
        /// <param name="address">write address</param>
        /// <param name="data">data to write</param>
        /// <param name="cb">callback when complete</param>
        /// <param name="tag">completion tag</param>
        /// <returns>CyOK if command was submitted; error otherwise.</returns>
        CyErr WriteMemory<T>(CyAddressSpace addressSpace, ulong address, byte[] data, CyCommandComplete<CyCachedMemory, T> cb, T tag);
    }

    public interface ICyDisassemblyProvider
    {
        /// <summary>
        /// Read the disassembly - note that this command is a direct request
        /// for the lastest disassembly - the caller can decide whether or not
        /// to save the results or not.
        /// </summary>
        /// <param name="start">start address to disassemble</param>
        /// <param name="end">end address to disassemble</param>
        /// <param name="cb">callback with retrieved disassembly</param>
        /// <param name="tag">completion tag</param>
        CyErr ReadDisassemblyDirect<T>(ulong start, ulong end, CyCommandComplete<CyReturnedDisassembly, T> cb, T tag);
    }

    /// <summary>
    /// interface for providing direct memory access
    /// </summary>
    public interface ICyMemoryProvider
    {
        /// <summary>
        /// Read Memory - this is a direct request for the lastest memory
        /// Caller will have to decide whether or not to cache this information
        /// </summary>
        CyErr ReadMemoryDirect<T>(CyAddressSpace addressSpace, ulong address, ulong size, CyCommandComplete<CyReturnedMemory, T> cb, T tag);
        /// <summary>
        /// Like ReadMemoryDirect, this write answers with CyReturnedMemory rather than
        /// CyCachedMemory.
        /// </summary>
        CyErr WriteMemoryDirect<T>(CyAddressSpace addressSpace, ulong address, byte[] data, CyCommandComplete<CyReturnedMemory, T> cb, T tag);
    }
}
