/*
 * Holds five typed slots for CyImmutable, numbered 0 through 4 for Value1 through Value5, so that
 * equality, hashing, ordering and text output in the base class can walk the slots by index. A
 * concrete subclass fills the slots through the typed constructor. A type built with
 * BuildNewImmutable starts empty through the parameterless constructor and then receives each
 * value through StoreValue, in index order.
 */
using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base.Containers.Immutable {
    /// <summary>
    /// Base class for immutable tuples with five components 
    /// enforcing immutable semantics, leverages the internals 
    /// of CyImmutable (so short GetHashCode and Equals impl).
    /// </summary>
    [Guid("BFA1A1B5-6619-4814-AB13-CB671EA14074")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public abstract class CyImmutable<T1, T2, T3, T4, T5> : CyImmutable {
        public override int NumberOfElements {
            get { return 5; }
        }

        /// <summary>
        /// Not readonly because StoreValue must be able to set them once the object exists.
        /// </summary>
        T1 m_value1;
        T2 m_value2;
        T3 m_value3;
        T4 m_value4;
        T5 m_value5;

        protected CyImmutable(T1 val1, T2 val2, T3 val3, T4 val4, T5 val5) : base() {
            m_value1 = val1;
            m_value2 = val2;
            m_value3 = val3;
            m_value4 = val4;
            m_value5 = val5;
        }

        /// <summary>
        /// Every slot keeps its default, null or zero, until StoreValue or a subclass sets it.
        /// </summary>
        protected CyImmutable() : base() {
            // empty
        }

        /// <summary>
        /// The archiver goes to the base constructor, which does nothing with it, so all five slots
        /// stay at their defaults.
        /// </summary>
        protected CyImmutable(CyArchiver archiver) : base(archiver) {
            // empty
        }

        protected T1 Value1 {
            get { return m_value1; }
        }

        protected T2 Value2 {
            get { return m_value2; }
        }

        protected T3 Value3 {
            get { return m_value3; }
        }

        protected T4 Value4 {
            get { return m_value4; }
        }

        protected T5 Value5 {
            get { return m_value5; }
        }

        /// <summary>
        /// Convert.ChangeType adapts each value to its slot type, so a byte 2 aimed at an int slot
        /// is stored as 2; a null for a value-type slot, or a value that cannot be converted,
        /// throws. Indexes outside 0..4 are silently skipped.
        /// </summary>
        protected override void StoreValue(int index, object value) {
            switch (index) {
                case 0:
                    m_value1 = (T1)Convert.ChangeType(value, typeof(T1));
                    break;
                case 1:
                    m_value2 = (T2)Convert.ChangeType(value, typeof(T2));
                    break;
                case 2:
                    m_value3 = (T3)Convert.ChangeType(value, typeof(T3));
                    break;
                case 3:
                    m_value4 = (T4)Convert.ChangeType(value, typeof(T4));
                    break;
                case 4:
                    m_value5 = (T5)Convert.ChangeType(value, typeof(T5));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Index 4 returns Value5. GetValue has already turned away indexes outside 0..4, so null
        /// here is only a fallback.
        /// </summary>
        protected override object LookupValue(int index) {
            switch (index) {
                case 0:
                    return m_value1;
                case 1:
                    return m_value2;
                case 2:
                    return m_value3;
                case 3:
                    return m_value4;
                case 4:
                    return m_value5;
                default:
                    return null;
            }
        }

    }
   
}
