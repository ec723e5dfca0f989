using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base.Containers.Immutable {
    /// <summary>
    /// Immutable type for a quintuple (five) objects.  This is a considered 
    /// a "concrete type", in contrast to the CyImmutable5&lt;,&gt; which
    /// is an abstraction for defining concrete immutable quintuples.  Note that once
    /// constructed, the quintuple cannot change.
    /// </summary>
    [Guid("3530C130-063B-4cff-9DC6-035B0EB29275")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyImmutableQuintuple<T1, T2, T3, T4, T5> : CyImmutable<T1, T2, T3, T4, T5> {
        /// <summary>
        /// Values are stored as given without conversion; Equals, hashing and ordering come from
        /// the base class.
        /// </summary>
        public CyImmutableQuintuple(T1 val1, T2 val2, T3 val3, T4 val4, T5 val5)
            : base(val1, val2, val3, val4, val5) {
            // empty
        }

        protected CyImmutableQuintuple(CyArchiver archiver) : base(archiver) {
            // empty
        }

        #region Properties
        /// <summary>
        /// These hide the protected getters to make them public; base refers to the inherited ones.
        /// </summary>
        public T1 Value1 {
            get { return base.Value1; }
        }

        public T2 Value2 {
            get { return base.Value2; }
        }

        public T3 Value3 {
            get { return base.Value3; }
        }

        public T4 Value4 {
            get { return base.Value4; }
        }

        public T5 Value5 {
            get { return base.Value5; }
        }
        #endregion
        #region Object Overrides

        #endregion
    }
}
