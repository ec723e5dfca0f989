using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base.Containers.Immutable {
    /// <summary>
    /// Immutable type for a quadruple (four) objects.  This is a considered 
    /// a "concrete type", in contrast to the CyImmutable4&lt;,&gt; which
    /// is an abstraction for defining concrete immutable quadruples.  Note that once
    /// constructed, the quadruple cannot change.
    /// </summary>
    [Guid("30E95E79-34C1-4b91-9191-5B3DDB90698C")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyImmutableQuadruple<T1, T2, T3, T4> : CyImmutable<T1, T2, T3, T4> {
        /// <summary>
        /// Values are stored as given without conversion; Equals, hashing and ordering come from
        /// the base class.
        /// </summary>
        public CyImmutableQuadruple(T1 val1, T2 val2, T3 val3, T4 val4) 
            : base(val1, val2, val3, val4) {
            // empty
        }

        protected CyImmutableQuadruple(CyArchiver archiver) : base(archiver) {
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


        #endregion
        #region Object Overrides

        #endregion
    }
}
