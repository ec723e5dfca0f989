using System;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Addresses Start to End (inclusive); a range of size 0 is empty.
    /// </summary>
    public class CyAddrRange
    {
        public CyAddrRange(UInt64 start, UInt64 size)
        {
            Start = start;
            Size = size;
        }

        public UInt64 Start { get; protected set; }
        public UInt64 Size { get; protected set; }
        public UInt64 End { get { return Start + Size - 1; } }
        public bool IsEmpty { get { return Size == 0; } }

        /// <summary>
        /// The addresses both ranges hold.
        /// </summary>
        public static CyAddrRange operator &(CyAddrRange a, CyAddrRange b)
        {
            if (a.IsEmpty || b.IsEmpty)
            {
                return new CyAddrRange(Math.Max(a.Start, b.Start), 0);
            }
            UInt64 start = Math.Max(a.Start, b.Start);
            UInt64 end = Math.Min(a.End, b.End);
            return new CyAddrRange(start, end < start ? 0 : end - start + 1);
        }

        public override string ToString()
        {
            return string.Format("0x{0:X}..0x{1:X}", Start, End);
        }
    }

    /// <summary>
    /// A set of addresses kept as disjoint ranges in increasing order.
    /// </summary>
    public class CyAddrRangeSet : IEnumerable<CyAddrRange>
    {
        private readonly List<CyAddrRange> m_ranges = new List<CyAddrRange>();

        private CyAddrRangeSet()
        {
        }

        public CyAddrRangeSet(UInt64 start, UInt64 size)
        {
            if (size > 0)
            {
                m_ranges.Add(new CyAddrRange(start, size));
            }
        }

        public int Count { get { return m_ranges.Count; } }

        public static CyAddrRangeSet operator &(CyAddrRangeSet a, CyAddrRangeSet b)
        {
            CyAddrRangeSet result = new CyAddrRangeSet();
            foreach (CyAddrRange x in a.m_ranges)
            {
                foreach (CyAddrRange y in b.m_ranges)
                {
                    CyAddrRange both = x & y;
                    if (!both.IsEmpty)
                    {
                        result.m_ranges.Add(both);
                    }
                }
            }
            result.m_ranges.Sort((p, q) => p.Start.CompareTo(q.Start));
            return result;
        }

        /// <summary>
        /// Every address (0 to UInt64.MaxValue) that is not in the set.
        /// </summary>
        public static CyAddrRangeSet operator ~(CyAddrRangeSet a)
        {
            CyAddrRangeSet result = new CyAddrRangeSet();
            UInt64 next = 0;
            bool wrapped = false;
            foreach (CyAddrRange r in a.m_ranges)
            {
                if (r.Start > next)
                {
                    result.m_ranges.Add(new CyAddrRange(next, r.Start - next));
                }
                if (r.End == UInt64.MaxValue)
                {
                    wrapped = true;
                    break;
                }
                next = r.End + 1;
            }
            if (!wrapped)
            {
                // the last gap runs to the top of the address space; its size cannot count the
                // very last address when the gap starts at 0
                UInt64 size = UInt64.MaxValue - next + (next == 0 ? 0UL : 1UL);
                result.m_ranges.Add(new CyAddrRange(next, size));
            }
            return result;
        }

        public IEnumerator<CyAddrRange> GetEnumerator()
        {
            return m_ranges.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
