using System;
using NorleNo.Common.Debugger;
using NorleNo.Common.Base;
using System.Diagnostics;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Cache data for memory
    /// </summary>
    [DebuggerDisplay("Addr={m_loc.Start} Size={m_loc.Size} End={m_loc.End}")]
    public class CyCachedMemory :
        Cache.ICyCacheData<CyCachedMemory, Cache.CyMemoryLocation>
    {
        /// <summary>
        /// Location in ram this data resides at
        /// </summary>
        private Cache.CyMemoryLocation m_loc;

        /// <summary>
        /// The data
        /// </summary>
        private byte[] m_data;

        /// <summary>
        /// The actual data stored in the cache
        /// </summary>
        public byte[] Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// backing constructor
        /// </summary>
        /// <param name="loc">Location of the data</param>
        /// <param name="data">The actual data</param>
        public CyCachedMemory(Cache.CyMemoryLocation loc, byte[] data)
        {
            m_loc = loc;
            m_data = data;
        }

        /// <summary>
        /// address based constructor
        /// </summary>
        /// <param name="space">Address space</param>
        /// <param name="addr">Starting address</param>
        /// <param name="data"></param>
        public CyCachedMemory(CyAddressSpace space, UInt64 addr, byte[] data) :
            this(new Cache.CyMemoryLocation(space, addr, (UInt64)data.Length), data)
        {}

        /// <summary>
        /// Constructor based on returned memory from P2
        /// </summary>
        /// <param name="memory">Memory to cache</param>
        public CyCachedMemory(CyReturnedMemory memory) :
            this(memory.Space, memory.Address, memory.Data)
        { }

        /// <summary>
        /// The location of this region
        /// </summary>
        public Cache.CyMemoryLocation Location
        {
            get { return m_loc; }
        }

        /// <summary>
        /// Merge the given data into this and extend our region accordingly
        /// </summary>
        /// <param name="data">The data to merge in with this</param>
        /// <returns>Ok if merge successful, not ok otherwise</returns>
        public CyErr Merge(CyCachedMemory data)
        {
            UInt64 end = Math.Max(data.Location.End, m_loc.End);
            UInt64 start = Math.Min(data.Location.Start, m_loc.Start);
            // The buffer spans both ranges. The incoming bytes are copied second, so where the
            // ranges overlap the new data wins.
            byte[] newdata = new byte[(Int32)(end - start) + 1];
            Array.Copy(Data, 0, newdata, (Int32)(m_loc.Start - start), Data.Length);
            Array.Copy(data.Data, 0, newdata, (Int32)(data.Location.Start - start), data.Data.Length);
            m_data = newdata;
            // The location is changed in place, and any holder of this location object sees the
            // new bounds.
            m_loc.Merge(data.Location);

            return CyErr.Ok;
        }

        /// <summary>
        /// Create a region based on this data. Used to split data in the cache
        /// </summary>
        /// <param name="loc">The location to get the subregion of</param>
        /// <returns>A new data set based on the given location</returns>
        public CyCachedMemory Region(Cache.CyMemoryLocation loc)
        {
            if( !m_loc.Overlaps(loc) )
                return null;

            // The result is clipped to the part that overlaps this block, so it can be smaller
            // than loc. It keeps loc's space.
            UInt64 start = Math.Max(loc.Start, m_loc.Start);
            Int32 length = ((Int32)(Math.Min(loc.End, m_loc.End) - start)) + 1;
            byte[] data = new byte[length];
            Array.Copy(Data, (Int32)(start - m_loc.Start), data, 0, length);
            return new CyCachedMemory(loc.Space, start, data);
        }

        public bool ShouldMerge(CyCachedMemory data)
        {
            return m_loc.Overlaps(data.Location) || m_loc.Borders(data.Location);
        }
    }
}
