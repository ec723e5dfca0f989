using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A pair ordered by its first value, so it can be kept in a sorted tree and looked up by that
    /// value (CyRBTree&lt;T, TFirst&gt;).
    /// </summary>
    public class CySortedPair<TFirst, TSecond> : CyPair<TFirst, TSecond>, IComparable<TFirst>
    {
        public CySortedPair(TFirst first, TSecond second)
            : base(first, second)
        {
        }

        public virtual int CompareTo(TFirst other)
        {
            return Comparer<TFirst>.Default.Compare(First, other);
        }
    }
}
