/*
 * Keeps a most-recent-first list of strings, capped at Max entries and backed by a linked list.
 * Add moves an existing entry to the front or inserts a new one there, then trims the tail. The
 * TypeConverter attribute ties the type to CyRecentlyUsedListTypeConverter for string conversion.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace CalreVia.Common.PrjMgmt
{
    [TypeConverter(typeof(CyRecentlyUsedListTypeConverter))]
    public class CyRecentlyUsedList : IEnumerable<string>
    {
        static public int Max { get { return 10; } }
        
        LinkedList<string> m_linkedList;
        
        public int Count{ get { return m_linkedList.Count; } }

        /// <summary>
        /// Walks from the front, counting positions. An index at or past Count returns
        /// string.Empty, and a negative index also returns string.Empty because no position matches
        /// it.
        /// </summary>
        public string this[int index]
        {
            get
            {
                if (index < m_linkedList.Count)
                {
                    int j = 0;
                    foreach (string strItem in m_linkedList)
                    {
                        if (j == index)
                        {
                            return strItem;
                        }
                        j++;
                    }
                    return string.Empty;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public CyRecentlyUsedList()
        {
            m_linkedList = new LinkedList<string>();
        }
        /// <summary>
        /// Copies the given sequence as it is, without removing duplicates or trimming to Max.
        /// </summary>
        public CyRecentlyUsedList(IEnumerable<string> list)
        {
            m_linkedList = new LinkedList<string>(list);
        }
        public CyRecentlyUsedList Add(string entry)
        {
            // Uses case-sensitive default string equality. For example, with [a,b,c], Add("b")
            // gives [b,a,c], and adding an eleventh distinct entry drops the oldest one from the
            // end.
            LinkedListNode<string> node = m_linkedList.Find(entry);
            if (node != null)
                m_linkedList.Remove(node);
    
            m_linkedList.AddFirst(entry);

            while (m_linkedList.Count > Max)
            {
                m_linkedList.RemoveLast();
            }
            return this;
        }
        public bool Contains(string item)
        {
            if (m_linkedList.Contains(item))
                return true;
            return false;
        }
        public CyRecentlyUsedList Remove(string p)
        {
            // Removes only the first match and does nothing if the item is absent; it returns this
            // so calls can be chained.
            m_linkedList.Remove(p);
            return this;
        }

        public IEnumerator<string> GetEnumerator()
        {
            return m_linkedList.GetEnumerator();
        }

        /// <summary>
        /// Lazily yields at most maxReturned entries from the front; a value of zero or less yields
        /// nothing.
        /// </summary>
        public IEnumerable<string> GetList(int maxReturned)
        {
            int i = 0;
            foreach (string s in m_linkedList)
            {
                if (i >= maxReturned) break;
                yield return s;
                i++;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_linkedList.GetEnumerator();
        }
    }
}
