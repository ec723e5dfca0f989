/*
 * Handle to a shared CyNameNode. Equality, hashing and string conversion use the node's Value
 * string, and ordering uses the node's ordinal comparison. The copy constructor shares the node
 * rather than duplicating it. IsNull only checks for a missing node, while Value, ToString and the
 * string conversion require one.
 */
using System;
using System.Diagnostics;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [Guid("0E79DB64-225D-4807-8FD8-1D08992C34A0")]
    [DebuggerDisplay("Value={Value}")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyName : IComparable<CyName>, IComparable<string>
    {
        private CyNameNode m_node;
        
        protected CyName(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyName(CyNameNode nameNode)
        {
            m_node = nameNode;
        }

        public CyName(CyName other)
        {
            m_node = other.m_node;
        }

        /// <summary>
        /// Counts ':' separators, so "a:b:c" gives 2, and a name with no node gives 0.
        /// </summary>
        public int GetPathDepth() 
        {
            int count = 0;
            if (!IsNull) 
            {            
                string name = Value;
                int idx = -1;
                // Searching from idx + 1 steps past each colon already found.
                while ((idx = name.IndexOf(':', idx + 1)) != -1) 
                {
                    count++;
                }
            }
            return count;
        }        

        #region Implicit Conversions
        public static implicit operator string(CyName name)
        {
            // Reads Value, so the name must have a node.
            return name.Value;
        }

        public static implicit operator CyNameNode(CyName name)
        {
            return name.NameNode;
        }
        #endregion

        #region Overrides
        public static bool operator==(CyName name1, CyName name2)
        {
            if (object.ReferenceEquals(name1, name2))
            {
                return true;
            }
            if (object.ReferenceEquals(name1, null) || object.ReferenceEquals(name2, null) )
	        {
		         return false;
	        }
            // Names holding different nodes with the same string compare equal.
            return (name1.Value == name2.Value);
        }

        public static bool operator!=(CyName name1, CyName name2)
        {
            return !(name1 == name2);
        }

        public override bool Equals(object obj)
        {
            return (this == (obj as CyName));
        }

        public override int GetHashCode()
        {
            // Hashing by Value keeps it consistent with ==, which compares Value strings.
            return Value.GetHashCode();
        }
        #endregion
        
        public bool IsNull
        {
            get
            {
                return (NameNode == null);
            }
        }

        public bool IsNonNull
        {
            get
            {
                return !IsNull;
            }
        }

        public string Value
        {
            get
            {
                return m_node.Value;
            }
        }

        public CyNameNode NameNode
        {
            get
            {
                return m_node;
            }
        }

        public override string ToString()
        {
            return Value;
        }

        #region IComparable<CyName> Members

        public int CompareTo(CyName other)
        {
            if (object.ReferenceEquals(other, this))
            {
                return 0;
            }
            if (object.ReferenceEquals(other, null))
            {
                return 1;
            }
            // Names sharing one node compare equal without a string comparison; otherwise the node
            // compares itself against the other string.
            if (m_node == other.m_node)
            {
                return 0;
            }
            return m_node.CompareTo(other.Value);
        }

        #endregion

        #region IComparable<string> Members

        public int CompareTo(string other)
        {
            // Delegates to the node's ordinal comparison, so this name must have a node.
            return m_node.CompareTo(other);
        }

        #endregion
    }
}
