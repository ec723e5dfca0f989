/*
 * Stores one node of a resource tree: a value that is either a string or a nested dictionary of
 * further entries keyed by name. Callers test which kind is held with IsType and read it with
 * GetValueAs. GetValueAs casts directly, so reading the wrong kind throws InvalidCastException.
 * IsEquivalent compares two trees structurally, recursing through nested dictionaries.
 */
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    [CyTypeMapper]
    [CySerializable(Version=1)]
    [DebuggerDisplay("{ToString()}")]
    [Guid("9E4D4BCE-1C06-4ca8-9F6C-D675B4DEF78F")]
    public class CyResourceEntry
    {
        private object m_data;

        public CyResourceEntry(string value)
        {
            m_data = value;
        }

        public CyResourceEntry(CyDictionary<string, CyResourceEntry> value)
        {
            m_data = value;
        }

        protected CyResourceEntry(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public T GetValueAs<T>()
        {
            return (T)m_data;
        }

        public bool IsType<T>()
        {
            return m_data is T;
        }

        public void SetValue(string value)
        {
            m_data = value;
        }

        public void SetValue(CyDictionary<string, CyResourceEntry> value)
        {
            m_data = value;
        }

        /// <summary>
        /// Shows the string itself, or the child count for a dictionary, e.g. "Count = 3".
        /// </summary>
        public override string ToString()
        {
            if (IsType<string>())
            {
                return m_data.ToString();
            }

            if (IsType<CyDictionary<string, CyResourceEntry>>())
            {
                var val = GetValueAs<CyDictionary<string, CyResourceEntry>>();
                return string.Format("Count = {0}", val.Count);
            }
            
            // Reached when m_data holds neither kind, for example when it is null, so IsType is
            // false for both.
            return base.ToString();
        }

        /// <summary>
        /// Null entries match only each other. Kinds are split on whether each holds a string: two
        /// strings compare ordinally by value, and two non-strings are compared as dictionaries.
        /// </summary>
        public static bool IsEquivalent(CyResourceEntry entry1, CyResourceEntry entry2)
        {
            if (entry1 == null && entry2 == null)
            {
                return true;
            }
            if (entry1 == null || entry2 == null)
            {
                return false;
            }

            // if entries are of diferent type they are not equivalent
            if (entry1.IsType<string>() != entry2.IsType<string>())
            {
                return false;
            }

            // if they are of the same type do the comparison
            if (entry1.IsType<string>())
            {
                return string.Equals(entry1.GetValueAs<string>(), entry2.GetValueAs<string>());
            }

            // otherwise they are resourceEntries
            var dict1 = entry1.GetValueAs<CyDictionary<string, CyResourceEntry>>();
            var dict2 = entry2.GetValueAs<CyDictionary<string, CyResourceEntry>>();
            return IsEquivalent(dict1, dict2);
        }

        /// <summary>
        /// Equal when both are null, or when both have the same key set and each key's entries are
        /// equivalent by the recursive check above. Example: {a:"1"} matches {a:"1"}, but neither
        /// {a:"2"} nor {b:"1"} matches it.
        /// </summary>
        public static bool IsEquivalent(CyDictionary<string, CyResourceEntry> dict1,
                                        CyDictionary<string, CyResourceEntry> dict2)
        {
            if (dict1 == null && dict2 == null)
            {
                return true;
            }
            if (dict1 == null || dict2 == null)
            {
                return false;
            }

            if (dict1.Count != dict2.Count)
            {
                return false;
            }

            foreach (string key in dict1.Keys)
            {
                if (!dict2.ContainsKey(key))
                {
                    // we have an entry in 1 not found in 2, so they are not equivalent
                    return false;
                }
            }

            foreach (string key in dict2.Keys)
            {
                if (!dict1.ContainsKey(key))
                {
                    // we have an entry in 2 not found in 1, so they are not equivalent
                    return false;
                }
            }

            // if we get to here, the two are equivalent in keys
            // check the entries to make sure they are equivalent too
            foreach (string key in dict1.Keys)
            {
                if (!IsEquivalent(dict1[key], dict2[key]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
