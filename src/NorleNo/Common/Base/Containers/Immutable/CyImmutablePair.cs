using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base.Containers.Immutable {
    /// <summary>
    /// Immutable type for a pair (two) objects.  This is a considered 
    /// a "concrete type", in contrast to the CyImmutable2&lt;,&gt; which
    /// is an abstraction for defining concrete immutable pairs.  Note that once
    /// constructed, the pair cannot change.
    /// </summary>
    [Guid("49B8D723-5AB5-4807-96AC-1E646957EFDF")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyImmutablePair<T1, T2> : CyImmutable<T1, T2> {
        /// <summary>
        /// Values are stored as given without conversion; Equals, hashing and ordering come from
        /// the base class.
        /// </summary>
        public CyImmutablePair(T1 val1, T2 val2)
            : base(val1, val2) {
            // empty
        }

        protected CyImmutablePair(CyArchiver archiver) : base(archiver) {
            // empty
        }

        #region Properties
        /// <summary>
        /// Hides the protected getter to make it public; base refers to the inherited one.
        /// </summary>
        public T1 Value1 {
            get { return base.Value1; }
        }

        public T2 Value2 {
            get { return base.Value2; }
        }



        #endregion
        #region Object Overrides

        #endregion
    }
}
