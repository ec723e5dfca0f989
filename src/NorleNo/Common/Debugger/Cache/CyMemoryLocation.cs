/*
 * Address range tied to an address space, used as a cache key for memory. Overlap, adjacency,
 * containment and ordering only match ranges whose spaces compare equal. Exclude instead rebases
 * the other range's start by the difference between the two spaces' hardware addresses. Equals and
 * GetHashCode also take the space into account.
 */
using System;
using NorleNo.Common.Debugger;

namespace NorleNo.Common.Debugger.Cache
{
    /// <summary>
    /// Represents a region of memory
    /// </summary>
    public class CyMemoryLocation :
        NorleNo.Common.Base.CyAddrRange,
            ICyCacheLocation<CyMemoryLocation>
    {
        /// <summary>
        /// Spoce this memory resides in
        /// </summary>
        private CyAddressSpace m_space;

        public CyMemoryLocation(ZalroVioAddress address, UInt64 size)
            : this(address.AddressSpace, address.Offset, size)
        {
        }
        public CyMemoryLocation(CyAddressSpace space, UInt64 start, UInt64 size) :
            base(start, size) 
        {
            m_space = space;
        }

        public CyAddressSpace Space
        {
            get { return m_space; }
        }

        /// <summary>
        /// Merge the given learion into this one. 
        /// </summary>
        /// <param name="loc">The location to merge to this one</param>
        public void Merge(CyMemoryLocation loc)
        {
            UInt64 end = Math.Max(loc.End, End);
            Start = Math.Min(loc.Start, Start);
            // Merge does not compare spaces; it spans both ranges with inclusive ends, so any gap
            // between them is absorbed.
            Size = end + 1 - Start;
        }

        public bool Borders(CyMemoryLocation loc)
        {
            return (!loc.IsEmpty) && (loc.Space == Space) && ((loc.Start == (End + 1)) || (loc.End == (Start - 1)));
        }
        public bool Overlaps(CyMemoryLocation loc)
        {
            return (!loc.IsEmpty) && (loc.Space == Space) && (
                ((Start <= loc.Start) && (End >= loc.Start)) ||
                ((Start <= loc.End) && (End >= loc.End)) ||
                ((Start >= loc.Start) && (End <= loc.End)));
        }

        public bool Contains(CyMemoryLocation loc)
        {
            return (loc.Space == Space) && ((Start <= loc.Start) && (End >= loc.End));
        }

        public int CompareTo(CyMemoryLocation loc)
        {
            // Returns 0 for touching or overlapping ranges in the same space, 1 for a later start,
            // and -1 otherwise. Every pair in different spaces gets -1, so each side compares
            // below the other.
            if (loc.Space == Space)
            {
                if (Overlaps(loc) || Borders(loc))
                    return 0;
                else if( Start > loc.Start )
                    return 1;
            }
            return -1;
        }

        public CyMemoryLocation[] Exclude(CyMemoryLocation loc)
        {
            // Translates loc's start into this space's offsets; with loc at 0x10 in a space at
            // hardware address 0x1000 and this space at 0x0F00, start becomes 0x110.
            UInt64 start = loc.Start + loc.Space.HardwareAddress - this.Space.HardwareAddress;
            UInt64 size = loc.Size;
            NorleNo.Common.Base.CyAddrRangeSet range = new NorleNo.Common.Base.CyAddrRangeSet(Start, Size);
            NorleNo.Common.Base.CyAddrRangeSet result = range & ~new NorleNo.Common.Base.CyAddrRangeSet(start, size);

            CyMemoryLocation[] ret = new CyMemoryLocation[result.Count];
            int index = 0;
            foreach (NorleNo.Common.Base.CyAddrRange r in result)
            {
                ret[index++] = new CyMemoryLocation(Space, r.Start, r.Size);
            }
            return ret;
        }

        public override bool Equals(object obj)
        {
            CyMemoryLocation loc = obj as CyMemoryLocation;
            if (loc == null)
                return false;
            // Equal only when the spaces match and the base range equality also holds.
            return (loc.Space == Space) && (base.Equals(loc));
        }

        public override int GetHashCode() 
        {
            // Mixes in the space's hash, so equal objects, which share both range and space, hash
            // alike.
            return base.GetHashCode() + (37 * Space.GetHashCode());
        }
    }
}
