/*
 * Holds two values as one object that compares and hashes by both members, either in a mutable
 * form whose members can be set at any time or in a read-only form whose members are set once by
 * its constructor. Both forms use the default equality comparer of each member type and combine
 * member hashes by the same formula, so equal pairs hash alike and can key a dictionary or hash
 * set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Two values kept together. Pairs are equal when both members are equal, so a pair can
    /// serve as a dictionary key.
    /// </summary>
    [Serializable]
    [Guid("34F727CB-4433-45C5-8B9F-41A7E0A6C16A")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [DebuggerDisplay("({First}, {Second})")]
    public class CyPair<TFirst, TSecond> : IEquatable<CyPair<TFirst, TSecond>>
    {
        /// <summary>
        /// First and Second read and write these fields directly, so changing a member of a pair
        /// already used as a dictionary key changes its hash, and that key is no longer found.
        /// </summary>
        private TFirst m_first;
        private TSecond m_second;

        public CyPair() { }

        public CyPair(TFirst first, TSecond second)
        {
            m_first = first;
            m_second = second;
        }

        protected CyPair(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public TFirst First
        {
            get { return m_first; }
            set { m_first = value; }
        }

        public TSecond Second
        {
            get { return m_second; }
            set { m_second = value; }
        }

        public bool Equals(CyPair<TFirst, TSecond> other)
        {
            // A null other gives false; two null members count as equal through the default
            // comparer.
            return !ReferenceEquals(other, null)
                && EqualityComparer<TFirst>.Default.Equals(m_first, other.m_first)
                && EqualityComparer<TSecond>.Default.Equals(m_second, other.m_second);
        }

        public override bool Equals(object obj)
        {
            // An object of any other type, including a pair with different type arguments, becomes
            // null through the cast and so is never equal.
            return Equals(obj as CyPair<TFirst, TSecond>);
        }

        public override int GetHashCode()
        {
            int h1 = m_first == null ? 0 : m_first.GetHashCode();
            int h2 = m_second == null ? 0 : m_second.GetHashCode();
            // Order matters: (1, 2) hashes to 1*31+2 = 33 but (2, 1) to 63; unchecked lets large
            // hashes wrap instead of throwing in a checked build, and a null member counts as 0.
            return unchecked(h1 * 31 + h2);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", m_first, m_second);
        }
    }

    /// <summary>
    /// A pair whose members are fixed at construction.
    /// </summary>
    [DebuggerDisplay("({First}, {Second})")]
    public sealed class CyReadOnlyPair<TFirst, TSecond> : IEquatable<CyReadOnlyPair<TFirst, TSecond>>
    {
        public CyReadOnlyPair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; private set; }
        public TSecond Second { get; private set; }

        public bool Equals(CyReadOnlyPair<TFirst, TSecond> other)
        {
            // The class has no == overload, so this is a plain reference test for null.
            return other != null
                && EqualityComparer<TFirst>.Default.Equals(First, other.First)
                && EqualityComparer<TSecond>.Default.Equals(Second, other.Second);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CyReadOnlyPair<TFirst, TSecond>);
        }

        public override int GetHashCode()
        {
            return unchecked((First == null ? 0 : First.GetHashCode()) * 31 + (Second == null ? 0 : Second.GetHashCode()));
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", First, Second);
        }
    }
}
