using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base.Containers.Immutable {/// <summary>
/// Immutable type for a triple (three) objects.  This is a considered 
/// a "concrete type", in contrast to the CyImmutable3&lt;,&gt; which
/// is an abstraction for defining concrete immutable triples.  Note that once
/// constructed, the triple cannot change.
/// </summary>
    [Guid("5816A2A6-F842-4269-9EE8-2E9226362CF6")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyImmutableTriple<T1, T2, T3> : CyImmutable<T1, T2, T3> {
        /// <summary>
        /// Values are stored as given without conversion; Equals, hashing and ordering come from
        /// the base class.
        /// </summary>
        public CyImmutableTriple(T1 val1, T2 val2, T3 val3)
            : base(val1, val2, val3) {
            // empty
        }

        protected CyImmutableTriple(CyArchiver archiver) : base(archiver) {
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


        #endregion
        #region Object Overrides

        #endregion
    }
}
