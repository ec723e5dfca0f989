/*
 * Holds one named enumeration entry: an identifier, an integer value and an optional display
 * label, plus a conflict flag, version and error text that callers set. The display label falls
 * back to the identifier when it is empty, and a separate flag records whether the label was left
 * at that default. The constructor, the DisplayName setter and the deserialization fixup each
 * recompute that flag, while the fully qualified copy carries it over unchanged. Equality and
 * hashing use only the identifier, the value and the stored label.
 */
using System;

namespace NorleNo.Common.Base
{
    [System.Runtime.InteropServices.Guid("48C05084-ABF9-4446-9BC8-F4253403C35E"), CyTypeMapperAttribute, CySerializable(Version = 2)]
    public class CySimpleEnumItem : IEquatable<CySimpleEnumItem>
    {
        /////////////////////////
        // construction
        public CySimpleEnumItem(string name)
            : this(name, 0)
        {
        }

        public CySimpleEnumItem(string name, int value)
            : this(name, value, string.Empty)
        {
        }

        public CySimpleEnumItem(string name, int value, string dpyName)
        {
            m_idName = name;
            m_value = value;
            m_displayName = dpyName;
            m_conflicted = false;
            m_version = new CyVersion();
            m_errorMsg = String.Empty;
            m_usingDefaultDisplayName = string.IsNullOrEmpty(m_displayName);
        }

        protected CySimpleEnumItem(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /////////////////////////
        // Information comparison
        public override bool Equals(object obj)
        {
            return Equals(obj as CySimpleEnumItem);
        }

        public bool Equals(CySimpleEnumItem other)
        {
            return (other != null) && (m_idName == other.m_idName) 
            && (m_value == other.m_value) && (m_displayName == other.m_displayName);
        }

        /// <summary>
        /// Skipping an empty label keeps the hash in step with Equals: two items that differ only
        /// by a null versus an empty label are unequal but hash alike, which is allowed.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = m_idName.GetHashCode() ^ m_value.GetHashCode();
            if (!string.IsNullOrEmpty(m_displayName))
            {
                hashCode ^= m_displayName.GetHashCode();
            }

            return hashCode;
        }
        ///////////////////
        // access
        public string IdName
        {
            get { return m_idName; }
        }

        public string DisplayName
        {
            // Example: new CySimpleEnumItem("Red", 1) has an empty stored label, so this returns
            // "Red" while RealDisplayName returns the empty string.
            get { return (string.IsNullOrEmpty(m_displayName)) ? m_idName : m_displayName; }
            set 
            { 
                m_displayName = value;
                m_usingDefaultDisplayName = string.IsNullOrEmpty(m_displayName);
            }
        }

        public string RealDisplayName
        {
            get { return m_displayName; }
        }

        public int Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public bool Conflicted
        {
            get { return m_conflicted; }
            set { m_conflicted = value; }
        }

        public CyVersion Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        public string ErrorMsg
        {
            get { return m_errorMsg; }
            set { m_errorMsg = value; }
        }

        public bool IsUsingDefaultDisplayName
        {
            get { return m_usingDefaultDisplayName; }
        }

        public override string ToString()
        {
            // Example: item "Red" with value 1 and no label gives "Red (Red) 1".
            return IdName + " (" + DisplayName + ") " + Value;
        }

        internal CySimpleEnumItem GetFullyQualifiedCopy(string prefix)
        {
            // Passing the resolved DisplayName stores a label even when the source had none, so
            // the flag is copied afterwards to keep the default status; example: prefix "A_" on
            // item "Red" with no label gives IdName "A_Red", stored label "Red", and
            // IsUsingDefaultDisplayName still true.
            CySimpleEnumItem item = new CySimpleEnumItem(prefix + m_idName, m_value, DisplayName);
            item.m_version = m_version;
            item.m_usingDefaultDisplayName = IsUsingDefaultDisplayName;
            return item;
        }

        [CyOnDeserializationFixup]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            // Archives written before version 2 lack the default-label flag, so it is derived from
            // the stored label the same way the constructor does.
            if (oldCD.Version < 2)
            {
                m_usingDefaultDisplayName = string.IsNullOrEmpty(m_displayName);
            }
        }

        private string m_idName;
        private int m_value;
        private string m_displayName;
        private bool m_conflicted;
        private CyVersion m_version;
        private string m_errorMsg;
        private bool m_usingDefaultDisplayName; // for serialized items if empty then true otherwise false
    }
}
