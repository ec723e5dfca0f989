/*
 * Exposes CyImmutable.CompareTo through IComparer for sorting.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Containers.Immutable {
    public class CyImmutableComparer<TImmutable> : IComparer<TImmutable>
        where TImmutable : CyImmutable {
        #region IComparer<T> Members

        /// <summary>
        /// A null x throws NullReferenceException, while a null y sorts first.
        /// </summary>
        public int Compare(TImmutable x, TImmutable y) {
            return x.CompareTo(y);
        }

        #endregion
    }
}
