/*
 * Wraps a string-to-string map kept in key order for lookups and enumeration. It is built either
 * from pairs or from a copy of another instance with extra pairs layered on top, and later pairs
 * overwrite earlier ones with the same key. A static helper builds combined names from a cell name
 * and a suffix.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;

namespace NorleNo.Device.FitLib.Models
{
    public class CyReadonlyCodeGenDict : ICyTryGet<string, string>, IEnumerable<KeyValuePair<string, string>>
    {
        /// <summary>
        /// Fills the map created by the field initializer; duplicate keys keep the last value.
        /// </summary>
        public CyReadonlyCodeGenDict(IEnumerable<KeyValuePair<string, string>> cgDict)
        {
            foreach (var kvp in cgDict)
            {
                m_data[kvp.Key] = kvp.Value;
            }
        }


        public CyReadonlyCodeGenDict(CyReadonlyCodeGenDict src, IEnumerable<KeyValuePair<string, string>> additionalData)
        {
            // Copies the source map, so later changes here leave the source untouched, and then
            // lets the additional pairs override matching keys.
            m_data = new SortedDictionary<string, string>(src.m_data);

            foreach (var kvp in additionalData)
            {
                m_data[kvp.Key] = kvp.Value;
            }
        }


        /// <summary>
        /// For example, the suffix \out:1 with a trailing space becomes out_1: colons turn into
        /// underscores and, after a leading backslash, the first and last characters are dropped.
        /// The suffix must be non-empty because its first character is read.
        /// </summary>
        public static string PerformNameFixup(string cellName, string suffix)
        {
            var fixedCellName = CyRTLUtils.ConvertRTLNameToHierName(cellName);

            string modifiedSuffix = suffix.Replace(':', '_');
            if (modifiedSuffix[0] == '\\')
            {
                modifiedSuffix = modifiedSuffix.Substring(1, modifiedSuffix.Length - 2);
            }

            var ret = fixedCellName + "__" + modifiedSuffix;
            return ret;
        }


        public bool ContainsKey(string key)
        {
            return m_data.ContainsKey(key);
        }


        public bool TryGetValue(string key, out string value)
        {
            return m_data.TryGetValue(key, out value);
        }


        public string this[string key]
        {
            get { return m_data[key]; }

            set { m_data[key] = value; }
        }


        public ICollection<string> Keys
        {
            get { return m_data.Keys; }
        }


        public ICollection<string> Values
        {
            get { return m_data.Values; }
        }


        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_data.GetEnumerator();
        }


        /// <summary>
        /// Matches only when the key exists and its stored value is equal to the given one by
        /// string content.
        /// </summary>
        public bool Contains(KeyValuePair<string, string> item)
        {
            string value;
            return m_data.TryGetValue(item.Key, out value) && value == item.Value;
        }


        public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
        {
            m_data.CopyTo(array, arrayIndex);
        }


        public int Count
        {
            get { return m_data.Count; }
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_data.GetEnumerator();
        }


        private SortedDictionary<string, string> m_data = new SortedDictionary<string, string>();
    }
}
