/*
 * Plain address range used as a cache key, with inclusive Start..End bounds and no address space.
 * It gives the cache its merge, adjacency, overlap, containment, ordering and subtraction tests.
 */
using System;
using NorleNo.Common.Debugger;

namespace NorleNo.Common.Debugger.Cache
{
    /// <summary>
    /// Represents a region of memory
    /// </summary>
    public class CyAddressLocation :
        NorleNo.Common.Base.CyAddrRange,
            ICyCacheLocation<CyAddressLocation>
    {
        public CyAddressLocation(UInt64 start, UInt64 size) :
            base(start, size) { }

        /// <summary>
        /// Merge the given learion into this one. 
        /// </summary>
        /// <param name="loc">The location to merge</param>
        public void Merge(CyAddressLocation loc)
        {
            UInt64 end = Math.Max(loc.End, End);
            Start = Math.Min(loc.Start, Start);
            // Size is end + 1 - Start because End is inclusive. Any gap between the ranges becomes
            // part of the result; e.g. 0x10..0x1F merged with 0x18..0x2F gives Start 0x10 and Size
            // 0x20.
            Size = end + 1 - Start;
        }

        public bool Borders(CyAddressLocation loc)
        {
            // Adjacent means loc starts just past End or ends just before Start; an empty loc
            // never borders.
            return (!loc.IsEmpty) && ((loc.Start == (End + 1)) || (loc.End == (Start - 1)));
        }
        public bool Overlaps(CyAddressLocation loc)
        {
            // The first two cases catch either end of loc falling inside this range; the third
            // catches this range lying inside loc.
            return (!loc.IsEmpty) && (
                ((Start <= loc.Start) && (End >= loc.Start)) ||
                ((Start <= loc.End) && (End >= loc.End)) ||
                ((Start >= loc.Start) && (End <= loc.End)));
        }

        public bool Contains(CyAddressLocation loc)
        {
            return (Start <= loc.Start) && (End >= loc.End);
        }

        public int CompareTo(CyAddressLocation loc)
        {
            // Orders by Start alone, so ranges with equal starts compare equal whatever their
            // sizes.
            if (Start < loc.Start)
                return -1;
            else if (Start == loc.Start)
                return 0;
            else
                return 1;
        }

        public CyAddressLocation[] Exclude(CyAddressLocation loc)
        {
            NorleNo.Common.Base.CyAddrRangeSet range = new NorleNo.Common.Base.CyAddrRangeSet(Start, Size);
            // Intersecting with the complement of loc keeps the parts of this range outside loc;
            // e.g. removing 0x14..0x17 from 0x10..0x1F leaves 0x10..0x13 and 0x18..0x1F.
            NorleNo.Common.Base.CyAddrRangeSet result = range & ~new NorleNo.Common.Base.CyAddrRangeSet(loc.Start, loc.Size);

            CyAddressLocation[] ret = new CyAddressLocation[result.Count];
            int index = 0;
            foreach (NorleNo.Common.Base.CyAddrRange r in result)
            {
                ret[index++] = new CyAddressLocation(r.Start, r.Size);
            }
            return ret;
        }
    }
}
