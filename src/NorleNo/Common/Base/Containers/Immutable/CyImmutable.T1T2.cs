/*
 * Supplies two typed slots to CyImmutable, mapping index 0 to Value1 and index 1 to Value2 so the
 * base class can compare, hash and print them by index. The slots are set by the typed constructor
 * or, for instances built by BuildNewImmutable, through StoreValue.
 */
using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base.Containers.Immutable {
    /// <summary>
    /// Base class for immutable tuples with two components 
    /// enforcing immutable semantics, leverages the internals 
    /// of CyImmutable (so short GetHashCode and Equals impl).
    /// </summary>
    [Guid("C0A7CD24-8BD2-4f14-9776-E43D7C25C048")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public abstract class CyImmutable<T1, T2> : CyImmutable {
        public override int NumberOfElements {
            get { return 2; }
        }

        /// <summary>
        /// Left writable so StoreValue can fill them after construction.
        /// </summary>
        T1 m_value1;
        T2 m_value2;

        protected CyImmutable(T1 val1, T2 val2) : base() {
            m_value1 = val1;
            m_value2 = val2;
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

        protected T2 Value2 {
            get { return m_value2; }
        }

        /// <summary>
        /// Convert.ChangeType turns an int 7 passed for a long slot into 7L, and throws
        /// InvalidCastException for a null aimed at a value-type slot. Any index other than 0 or 1
        /// is ignored.
        /// </summary>
        protected override void StoreValue(int index, object value) {
            switch (index) {
                case 0:
                    m_value1 = (T1)Convert.ChangeType(value, typeof(T1));
                    break;
                case 1:
                    m_value2 = (T2)Convert.ChangeType(value, typeof(T2));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Any index other than 0 or 1 gives null.
        /// </summary>
        protected override object LookupValue(int index) {
            switch (index) {
                case 0:
                    return m_value1;
                case 1:
                    return m_value2;
                default:
                    return null;
            }
        }

    }
   
}
