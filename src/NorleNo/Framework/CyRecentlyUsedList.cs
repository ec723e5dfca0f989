/*
 * Keeps strings in most-recent-first order in a linked list and converts the list to and from one
 * string through a type converter. Add moves an entry that is already present to the front instead
 * of adding it twice, then trims the oldest entries past Max. The indexer and GetList both walk
 * from the front. The converter hands the string format to CyBasic helpers, so the list can be
 * stored as text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    [TypeConverterAttribute(typeof(CyRecentlyUsedListTypeConverter))]
    public class CyRecentlyUsedList : IEnumerable<String>
    {
        #region Members
        //LinkedList is nice here because of its efficiencies at appending
        LinkedList<string> m_linkedList;
        #endregion

        #region Properties
        #region Public
        /// <summary>
        /// Obtains max entries the list can contain
        /// </summary>
        public static int Max
        {
            // WARNING: Changing this number in the future don't forget to fix any string list settings that are too long
            get
            {
                // Only Add trims to this count, so a list built by the constructor from a longer
                // enumerable keeps its extra entries until the next Add.
                return 50;
            }
        }
        /// <summary>
        /// Gets the number of items in list
        /// </summary>
        public int Count
        {
            get
            {
                return m_linkedList.Count;
            }
        }

        public string this[int index]
        {
            get
            {
                int cnt;
                // Counts nodes from the front, so the cost grows with index. A negative or
                // out-of-range index returns an empty string rather than throwing; for example,
                // with three entries, index 3 or -1 gives empty.
                if (index < m_linkedList.Count)
                {
                    cnt = 0;
                    foreach (string str in m_linkedList)
                    {
                        if (cnt == index)
                        {
                            return str;
                            
                        }
                        ++cnt;
                    }
                }
                return string.Empty;
            }
        }
        #endregion
        #endregion

        #region Construction
        public CyRecentlyUsedList()
        {
            m_linkedList = new LinkedList<string>();
        }

        public CyRecentlyUsedList(IEnumerable<string> list)
        {
            m_linkedList = new LinkedList<string>(list);
        }
        #endregion

        #region Manipulation Methods
        /// <summary>
        /// Adds an entry to the list
        /// </summary>
        /// <param name="entry">entry to add to the list</param>
        public CyRecentlyUsedList Add(string entry)
        {
            // Find returns the first node equal to entry, and removing it before AddFirst moves a
            // repeated entry to the front; for example, [b, a] after Add(a) becomes [a, b].
            LinkedListNode<string> itemNode = m_linkedList.Find(entry);
            if (itemNode != null)
            {
                m_linkedList.Remove(itemNode);
            }

            m_linkedList.AddFirst(entry);

            // A loop rather than one removal, so a list loaded longer than Max through the
            // constructor is also cut back to Max here.
            while (m_linkedList.Count > Max)
            {
                m_linkedList.RemoveLast();
            }
            // Returns the same list so calls can be chained.
            return this;
        }

        public bool Contains(String item)
        {
            if(m_linkedList.Contains(item))
                return true;
            return false;
        }

        /// <summary>
        /// Remove a text item from the recently used list.
        /// </summary>
        /// <param name="p">String to remove</param>
        /// <returns>CyRecentlyUsedList</returns>
        public CyRecentlyUsedList Remove(String p)
        {
            // LinkedList.Remove drops only the first matching entry and leaves the list unchanged
            // when none matches.
            m_linkedList.Remove(p);
            return this;
        }
        #endregion

        #region IEnumerable<string> Members

        public IEnumerator<string> GetEnumerator()
        {
            return m_linkedList.GetEnumerator();
        }

        /// <summary>
        /// Yields entries from the front and stops after maxReturned of them; zero or a negative
        /// value yields nothing.
        /// </summary>
        public IEnumerable<string> GetList(int maxReturned)
        {
            int i = 0;
            foreach (string str in m_linkedList)
            {
                if (i < maxReturned)
                {
                    yield return str;
                    ++i;
                }
                else break;
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_linkedList.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Applied through the TypeConverter attribute on CyRecentlyUsedList; string is the only source
    /// and target type it reports.
    /// </summary>
    public class CyRecentlyUsedListTypeConverter : TypeConverter
    {
        #region Common overrides
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            if ( sourceType.Equals(typeof(string)) )
            {
                return true;
            }
            return false;
        }

        public override bool CanConvertTo ( ITypeDescriptorContext context, Type destinationType )
        {
            if ( destinationType.Equals(typeof(string)) )
            {
                return true;
            }
            return false;
        }

        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            // The cast throws for any non-string value; CanConvertFrom reports only string as a
            // source.
            string v = (string)value;
            return new CyRecentlyUsedList(CyBasic.ConvertStringToList(v));
        }

        public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
        {
            CyRecentlyUsedList v = (CyRecentlyUsedList)value;
            return CyBasic.ConvertStrListToString(v);
        }
        #endregion
    }
}
