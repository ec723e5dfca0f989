/*
 * Keeps an ordered, named list of CySimpleEnumItem entries and answers lookups in both directions:
 * identifier to value or label, label to identifier, and integer value back to identifier. Every
 * lookup scans the list in order and uses the first match, so duplicate identifiers or values are
 * allowed but only the earliest one is found or removed. Items are added through AddItem, which
 * also runs MarkConflicts, as do the removal methods. MakeCopy and CopyItems rebuild items from
 * their identifier, value, stored label and version, while CreateFullyQualifiedCopy clones items
 * with a prefixed identifier.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    [CySerializable(Version = 1), CyTypeMapperAttribute, System.Runtime.InteropServices.Guid("BE5BB7A5-4C26-4561-8478-C64A7407A2EE")]
    public class CySimpleEnumSet : IEquatable<CySimpleEnumSet>
    {
        /////////////////////////
        // Construction
        public CySimpleEnumSet(string name, string symbolName)
        {
            m_name = name;
            m_symbolName = symbolName;
            m_items = new CyVector<CySimpleEnumItem>();
        }

        protected CySimpleEnumSet(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// Each copied set gets new item objects through CopyItems, so Conflicted and ErrorMsg are
        /// not carried over, but each new item is given the same CyVersion instance as its source.
        /// </summary>
        public static CyVector<CySimpleEnumSet> MakeCopy(IEnumerable<CySimpleEnumSet> src)
        {
            CyVector<CySimpleEnumSet> retVec = new CyVector<CySimpleEnumSet>();

            foreach(CySimpleEnumSet enumVal in src)
            {
                CySimpleEnumSet copy = new CySimpleEnumSet(enumVal.Name, enumVal.SymbolName);
                copy.CopyItems(enumVal);
                retVec.Add(copy);
            }

            return retVec;
        }

        /////////////////////////
        // Comparisons
        public override bool Equals(object obj)
        {
            return Equals(obj as CySimpleEnumSet);
        }

        /// <summary>
        /// Items are compared position by position, so two sets holding the same items in a
        /// different order are not equal.
        /// </summary>
        public bool Equals(CySimpleEnumSet other)
        {
            bool equal = (other != null) && (m_name == other.m_name) 
                && (m_symbolName == other.m_symbolName) && (m_items.Count == other.m_items.Count);

            if (equal)
            {
                for (int index = 0; index < m_items.Count; index++)
                {
                    if (!m_items[index].Equals(other.m_items[index]))
                    {
                        equal = false;
                        break;
                    }
                }
            }
            return equal;
        }

        /// <summary>
        /// XOR makes the hash independent of item order, which is looser than Equals but never
        /// gives equal sets different hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = m_name.GetHashCode() ^ m_symbolName.GetHashCode() ^ m_items.Count.GetHashCode();

            for (int index = 0; index < m_items.Count; index++)
            {
                hashCode ^= m_items[index].GetHashCode();
            }

            return hashCode;
        }

        /////////////////////////
        // Access
        public string Name
        {
            get { return m_name; }
        }

        public string SymbolName
        {
            get { return m_symbolName; }
        }

        public IEnumerable<CySimpleEnumItem> Items
        {
            get { return m_items; }
        }

        public int NumItemsWithName(string idName)
        {
            int count = 0;
            foreach (CySimpleEnumItem item in Items)
            {
                if (item.IdName == idName) count++;
            }
            return count;
        }

        /// <summary>
        /// Compares against the stored label, not the resolved one, so items left at their default
        /// label are counted only when displayName is empty or null.
        /// </summary>
        public int NumItemsWithDisplayName(string displayName)
        {
            int count = 0;
            foreach (CySimpleEnumItem item in Items)
            {
                if (item.RealDisplayName == displayName) count++;
            }
            return count;
        }

        public int Count
        {
            get { return m_items.Count; }
        }

        public CySimpleEnumItem First
        {
            get
            {
                CySimpleEnumItem rc = null;

                if (m_items.Count > 0)
                {
                    rc = m_items[0];
                }

                return rc;
            }
        }

        /////////////////////////
        // Operations
        public bool GetValueForItem(string itemName, out int value)
        {
            bool rc = false;
            value = 0;

            foreach (CySimpleEnumItem item in m_items)
            {
                if (itemName.Equals(item.IdName))
                {
                    rc = true;
                    value = item.Value;
                    break;
                }
            }

            return rc;
        }

        /// <summary>
        /// Matches against the resolved DisplayName, so an item without its own label is found by
        /// its identifier.
        /// </summary>
        public bool GetIdNameForDisplayName(string displayName, out string idName)
        {
            idName = String.Empty;

            foreach (CySimpleEnumItem item in m_items)
            {
                if (displayName == item.DisplayName)
                {
                    idName = item.IdName;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Example: with item "Red" labelled "Rot", "Rot" resolves to "Red", while "Blue", which
        /// matches no label, is returned unchanged.
        /// </summary>
        public string ResolveDisplayName(string value)
        {
            string idName = String.Empty;

            if (!GetIdNameForDisplayName(value, out idName))
            {
                // if we miss, return the passed value which is either a valid idName or not
                idName = value;
            }

            return idName;
        }

        /// <summary>
        /// Only the first item with this identifier is changed; passing an empty label returns that
        /// item to its default label.
        /// </summary>
        public bool SetDisplayName(string idName, string dpyName)
        {
            foreach (CySimpleEnumItem item in m_items)
            {
                if (item.IdName == idName)
                {
                    item.DisplayName = dpyName;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Yields the resolved label, which is the identifier when no label was set;
        /// GetRealDisplayName below yields the stored label, which may be empty.
        /// </summary>
        public bool GetDisplayName(string idName, out string dpyName)
        {
            dpyName = String.Empty;

            foreach (CySimpleEnumItem item in m_items)
            {
                if (item.IdName == idName)
                {
                    dpyName = item.DisplayName;
                    return true;
                }
            }

            return false;
        }

        public bool GetRealDisplayName(string idName, out string realDisplayName)
        {
            realDisplayName = String.Empty;

            foreach (CySimpleEnumItem item in m_items)
            {
                if (item.IdName == idName)
                {
                    realDisplayName = item.RealDisplayName;
                    return true;
                }
            }

            return false;
        }

        public bool IsKnownItem(string name)
        {
            bool rc = false;

            foreach (CySimpleEnumItem item in m_items)
            {
                if (item.IdName.Equals(name))
                {
                    rc = true;
                    break;
                }
            }

            return rc;
        }

        public CySimpleEnumItem GetItem(string idName)
        {
            foreach (CySimpleEnumItem item in m_items)
            {
                if (item.IdName == idName) return item;
            }
            return null;
        }

        /// <summary>
        /// When no version is given, the item receives a fresh CyVersion.
        /// </summary>
        public CySimpleEnumItem AddItem(string name, int value, string dpyName = "", CyVersion version = null)
        {
            CySimpleEnumItem item = new CySimpleEnumItem(name, value, dpyName);
            item.Version = version != null ? version : new CyVersion();
            AddItem(item);
            return item;
        }

        public void AddItem(CySimpleEnumItem item)
        {
            m_items.Add(item);
            MarkConflicts();
        }

        /// <summary>
        /// Removes only the first item whose identifier matches; later duplicates stay in the list.
        /// </summary>
        public bool RemoveItem(string idName)
        {
            int toRemove = -1;

            for (int index = 0; index < m_items.Count;index++ )
            {
                CySimpleEnumItem i = m_items[index];

                if (i.IdName.Equals(idName))
                {
                    toRemove = index;
                    break;
                }
            }

            if (toRemove >= 0)
            {
                m_items.RemoveAt(toRemove);
                MarkConflicts();
                return true;
            }
            else
            {
                return false;
            }
        }

        public void RemoveItemAt(int index)
        {
            m_items.RemoveAt(index);
            MarkConflicts();
        }

        /// <summary>
        /// An unknown name is ignored without any signal to the caller.
        /// </summary>
        public void SetValue(string name, int value)
        {
            CySimpleEnumItem item = null;

            foreach(CySimpleEnumItem i in m_items)
            {
                if (i.IdName.Equals(name))
                {
                    item = i;
                    break;
                }
            }

            if (item != null) 
            {
                item.Value = value;
            }
        }

        /// <summary>
        /// Starting from 0 means negative values never lower the result: an empty set gives 1, and
        /// values 3, 7 and -2 give 8.
        /// </summary>
        public int NextIntVal()
        {
            int nextVal = 0;

            foreach (CySimpleEnumItem item in m_items)
            {
                if (item.Value > nextVal)
                {
                    nextVal = item.Value;
                }
            }

            return nextVal + 1;
        }

        /// <summary>
        /// Appends to the current items without clearing them, and the stored label (not the
        /// resolved one) is passed on, so copied items keep their default-label status.
        /// </summary>
        public void CopyItems(CySimpleEnumSet src)
        {
            foreach(CySimpleEnumItem item in src.Items)
            {
                AddItem(item.IdName, item.Value, item.RealDisplayName, item.Version);
            }
        }

        /// <summary>
        /// The set name gets the prefix but the symbol name does not; items are added directly
        /// rather than through AddItem, so MarkConflicts is not run on the copy.
        /// </summary>
        public CySimpleEnumSet CreateFullyQualifiedCopy(string prefix)
        {
            CySimpleEnumSet copy = new CySimpleEnumSet(string.Format("{0}{1}", prefix, m_name), m_symbolName);

            foreach(CySimpleEnumItem item in m_items)
            {
                copy.m_items.Add(item.GetFullyQualifiedCopy(prefix));
            }

            return copy;
        }

        /// <summary>
        /// Falls back to the decimal text of the value when no item has it; example: BackMap(5)
        /// with no item of value 5 gives "5".
        /// </summary>
        public string BackMap(int intVal)
        {
            string backVal = intVal.ToString();

            foreach(CySimpleEnumItem item in m_items)
            {
                if (item.Value == intVal)
                {
                    backVal = item.IdName;
                    break;
                }
            }

            return backVal;
        }

        /// <summary>
        /// Text that does not strictly parse as an integer is returned unchanged rather than looked
        /// up.
        /// </summary>
        public string BackMap(string intVal)
        {
            int val;
            if (!CyBasic.ParseIntegerStrict(intVal, out val))
            {
                return intVal;
            }
            return BackMap(val);
        }

        public bool IsKnownValue(int intVal)
        {
            bool rc = false;

            foreach(CySimpleEnumItem item in m_items)
            {
                if (item.Value == intVal)
                {
                    rc = true;
                    break;
                }
            }

            return rc;
        }

        /// <summary>
        /// Unparsable text counts as an unknown value.
        /// </summary>
        public bool IsKnownValue(string intVal)
        {
            int val;
            return (CyBasic.ParseIntegerStrict(intVal, out val) && IsKnownValue(val));
        }

        /// <summary>
        /// The first item serves as the default; an empty set gives the empty string.
        /// </summary>
        public string DefaultItemName()
        {
            string val = "";

            if (m_items.Count > 0)
            {
                val = m_items[0].IdName;
            }

            return val;
        }

        /// <summary>
        /// Each item is written on its own line after a "Name: " header, using the item's ToString
        /// form.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("Name: " + Name + "\n");
            foreach (CySimpleEnumItem item in Items)
            {
                sb.Append(item);
                sb.Append("\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Unlike the removal methods, clearing does not call MarkConflicts.
        /// </summary>
        public void Clear()
        {
            m_items.Clear();
        }

        private void MarkConflicts()
        {
            CyDictionary<string, List<int>> itemToValueMap = new CyDictionary<string, List<int>>();

            foreach(var item in m_items)
            {
                string idName = item.IdName;
                int value = item.Value;

                List<int> checkVals;
                if (itemToValueMap.TryGetValue(idName, out checkVals))
                {
                    foreach(int checkVal in checkVals)
                    {
                        if (checkVal != value)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    List<int> vals = new List<int>();
                    vals.Add(value);
                    itemToValueMap.Add(idName, vals);
                }
            }
        }

        /// <summary>
        /// Only version 1 of this class exists, so there is nothing to adjust after loading.
        /// </summary>
        [CyOnDeserializationFixup]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
        }

        private string m_name;
        private string m_symbolName;
        private CyVector<CySimpleEnumItem> m_items;
    }
}
