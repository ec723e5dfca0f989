using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base.Containers.Immutable {
    /// <summary>
    /// Base class for immutable tuples with one member enforcing immutable semantics,
    /// leverages the internals of CyImmutable (so short GetHashCode and Equals impl).
    /// </summary>
    [Guid("C097E048-47EA-49f5-A852-5BEBAB2DEF14")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public abstract class CyImmutable<T1> : CyImmutable {
        /// <summary>
        /// Fixed at one, so SetValues accepts exactly one value.
        /// </summary>
        public override int NumberOfElements {
            get { return 1; }
        }

        T1 m_value1;

        protected CyImmutable(T1 val1) : base () {
            m_value1 = val1;
        }

        protected CyImmutable() : base() {
            // empty
        }

        protected CyImmutable(CyArchiver archiver) : base(archiver) {
            // empty
        }

        protected T1 Value1 {
            get { return m_value1; }
        }

        /// <summary>
        /// The index is ignored since there is one slot; Convert.ChangeType turns e.g. an int into
        /// a long T1 and throws when no conversion exists.
        /// </summary>
        protected override void StoreValue(int index, object value1) {
            m_value1 = (T1)Convert.ChangeType(value1, typeof(T1));
        }

        /// <summary>
        /// Index is checked by GetValue, so only 0 reaches here.
        /// </summary>
        protected override object LookupValue(int index) {
            return m_value1;
        }

    }
   
}
