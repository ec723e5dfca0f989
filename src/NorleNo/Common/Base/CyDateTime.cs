using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A point in time the archiver can save (as ticks and kind), for document properties such
    /// as a design's creation date. Immutable.
    /// </summary>
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [Guid("252d80e7-61de-4c17-a7ef-d54b202e7f24")]
    public sealed class CyDateTime : IEquatable<CyDateTime>
    {
        private long m_ticks;
        private int m_kind;

        private CyDateTime(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyDateTime(DateTime value)
        {
            m_ticks = value.Ticks;
            m_kind = (int)value.Kind;
        }

        public DateTime Value
        {
            get { return new DateTime(m_ticks, (DateTimeKind)m_kind); }
        }

        public bool Equals(CyDateTime other)
        {
            return !ReferenceEquals(other, null) && m_ticks == other.m_ticks && m_kind == other.m_kind;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CyDateTime);
        }

        public override int GetHashCode()
        {
            return m_ticks.GetHashCode();
        }

        /// <summary>The date and time as the user's culture writes them.</summary>
        public override string ToString()
        {
            return Value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
