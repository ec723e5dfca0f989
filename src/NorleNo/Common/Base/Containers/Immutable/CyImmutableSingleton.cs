using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base.Containers.Immutable {
    /// <summary>
    /// Immutable type for a singleton object.  This is a considered 
    /// a "concrete type", in contrast to the CyImmutable1&lt;,&gt; which
    /// is an abstraction for defining concrete immutable singletons.  Note that once
    /// constructed, the singleton cannot change.
    /// </summary>
    [Guid("D86B5137-5E59-4057-8664-C1470E39E3EF")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyImmutableSingleton<T1> : CyImmutable<T1> {
        /// <summary>
        /// The value is stored as given without conversion; Equals, hashing and ordering come from
        /// the base class.
        /// </summary>
        public CyImmutableSingleton(T1 val1) : base(val1) {
            // empty
        }

        protected CyImmutableSingleton(CyArchiver archiver) : base(archiver) {
            // empty
        }

        #region Properties
        /// <summary>
        /// Hides the protected getter to make it public; base refers to the inherited one.
        /// </summary>
        public T1 Value1 {
            get { return base.Value1; }
        }



        #endregion
        #region Object Overrides

        #endregion
    }
}
