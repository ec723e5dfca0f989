/*
 * Identifies an item by a key joined from class name, GUID and id text. Equality, hashing and
 * ToString all use that key, and the display text is carried along but never compared.
 */
using System;

namespace NorleNo.Framework
{
    public class CyUniqueID : IEquatable<CyUniqueID>
    {
        public string DisplayText { get { return m_displayText; } }
        public string Id { get { return m_className + ":" + m_guid.ToString() + ":" + m_IdText;} }

        /// <summary>
        /// The private constructor leaves the strings null, which concatenate as empty, so Empty
        /// still has a non-null Id.
        /// </summary>
        public static readonly CyUniqueID Empty = new CyUniqueID();
        
        private string m_displayText;
        private string m_IdText;
        private Guid m_guid;
        private string m_className;

        private CyUniqueID()
        {

        }

        /// <summary>
        /// The same text serves as both id text and display text.
        /// </summary>
        public CyUniqueID(string className, Guid guid, string text) : this(className, guid, text, text) { }

        public CyUniqueID(string className, Guid guid, string idText, string displayText)
        {
            m_IdText = idText;
            m_displayText = displayText;
            m_guid = guid;
            m_className = className;
        }

        public override string ToString()
        {
            return Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CyUniqueID);
        }

        public bool Equals(CyUniqueID other)
        {
            if (other == null)
            {
                return false;
            }

            // Compares the keys ordinally, so instances that differ only in display text are
            // equal.
            return Id.Equals(other.Id);

        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
        
    }
}
