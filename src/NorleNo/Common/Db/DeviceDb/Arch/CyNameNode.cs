/*
 * Holds one name string, the value used as the key when name nodes are stored and located in the
 * name manager's tree; it orders against nodes or plain strings by ordinal comparison.
 */
using System;
using System.Diagnostics;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [Guid("7EA6B055-E798-4e83-BAD4-ABA6820D0042")]
    [DebuggerDisplay("Value={Value}")]
    public class CyNameNode : IComparable<CyNameNode>, IComparable<string>
    {
        protected string m_value;

        protected CyNameNode(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyNameNode(string value)
        {
            m_value = value;
        }

        public string Value
        {
            get
            {
                return m_value;
            }
        }

        #region IComparable<CyNameNode> Members

        public int CompareTo(CyNameNode other)
        {
            // No operator is defined for this class, so == is a reference check here.
            if (other == this)
            {
                return 0;
            }
            if (other == null)
            {
                return 1;
            }
            return CompareTo(other.m_value);
        }

        #endregion

        #region IComparable<string> Members

        public int CompareTo(string other)
        {
            // Ordinal comparison uses character codes, so "B" sorts before "a", and a null string
            // sorts before any other.
            return String.Compare(m_value, other, StringComparison.Ordinal);
        }

        #endregion

        public override string ToString()
        {
            return m_value;
        }
    }
}
