using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A serializable dictionary. Add throws on a key that is present, as the framework
    /// dictionary does; AddOrReplace and Append overwrite.
    /// </summary>
    [Serializable]
    [Guid("6F840525-FA20-4838-9203-D4884A537783")]
    [CySerializable(Version = 1, IsCapped = true)]
    [CyTypeMapper]
    [DebuggerDisplay("Count={Count}")]
    public class CyDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ICyTryGet<TKey, TValue>, ICyEnumerable<KeyValuePair<TKey, TValue>>
    {
        public CyDictionary() { }
        public CyDictionary(int capacity) : base(capacity) { }
        public CyDictionary(IEqualityComparer<TKey> comparer) : base(comparer) { }
        public CyDictionary(int capacity, IEqualityComparer<TKey> comparer) : base(capacity, comparer) { }
        public CyDictionary(IDictionary<TKey, TValue> other) : base(other) { }
        public CyDictionary(IDictionary<TKey, TValue> other, IEqualityComparer<TKey> comparer) : base(other, comparer) { }

        protected CyDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// Deserialization constructor; the entries come back through the fixup hooks.
        /// </summary>
        protected CyDictionary(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// The framework dictionary underneath (this instance).
        /// </summary>
        public Dictionary<TKey, TValue> InnerDictionary { get { return this; } }

        /// <summary>
        /// A new dictionary with the same comparer and entries (the values are not copied).
        /// </summary>
        public CyDictionary<TKey, TValue> ShallowClone()
        {
            return new CyDictionary<TKey, TValue>(this, Comparer);
        }

        public void AddOrReplace(TKey key, TValue value)
        {
            this[key] = value;
        }

        /// <summary>
        /// Copies every entry of other into this dictionary; an entry of other replaces one with
        /// the same key.
        /// </summary>
        public void Append(IEnumerable<KeyValuePair<TKey, TValue>> other)
        {
            if (other == null)
            {
                return;
            }
            foreach (KeyValuePair<TKey, TValue> kv in other)
            {
                this[kv.Key] = kv.Value;
            }
        }

        #region serialization
        [CyOnBeforeSerialization]
        private void BeforeSerialization(CyInstanceDesc id, CyClassDesc cd)
        {
            id.SetCustomField(cd, "keys", Count == 0 ? null : new List<TKey>(Keys).ToArray());
            id.SetCustomField(cd, "values", Count == 0 ? null : new List<TValue>(Values).ToArray());
        }

        [CyOnDeserializationFixup]
        private void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            Restore(this, (TKey[])id.GetCustomField(cd, "keys"), (TValue[])id.GetCustomField(cd, "values"));
        }

        [CyOnBeforeSerializationV2]
        private void BeforeSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_serKeys = new List<TKey>(Keys).ToArray();
            m_serValues = new List<TValue>(Values).ToArray();
        }

        [CyOnAfterSerializationV2]
        private void AfterSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_serKeys = null;
            m_serValues = null;
        }

        [CyOnDeserializationFixupV2]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            Restore(this, m_serKeys, m_serValues);
            m_serKeys = null;
            m_serValues = null;
        }

        /// <summary>Puts the saved entries (keys and values side by side, or none) into dict.</summary>
        internal static void Restore(IDictionary<TKey, TValue> dict, TKey[] keys, TValue[] values)
        {
            if (keys == null)
            {
                return;
            }
            for (int i = 0; i < keys.Length; i++)
            {
                dict[keys[i]] = values[i];
            }
        }

        [NonSerialized] private TKey[] m_serKeys;
        [NonSerialized] private TValue[] m_serValues;
        #endregion
    }

    /// <summary>
    /// A serializable sorted dictionary.
    /// </summary>
    [Serializable]
    [Guid("9F1B4FE6-A831-4650-91C4-8BA6512B1624")]
    [CySerializable(Version = 1, IsCapped = true)]
    [CyTypeMapper]
    [DebuggerDisplay("Count={Count}")]
    public class CySortedDictionary<TKey, TValue> : SortedDictionary<TKey, TValue>, ICyTryGet<TKey, TValue>
    {
        public CySortedDictionary() { }
        public CySortedDictionary(IComparer<TKey> comparer) : base(comparer) { }
        public CySortedDictionary(IDictionary<TKey, TValue> other, IComparer<TKey> comparer) : base(other, comparer) { }

        protected CySortedDictionary(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// A new dictionary with the same comparer holding the same keys and values (the values
        /// themselves are not copied).
        /// </summary>
        public CySortedDictionary<TKey, TValue> ShallowClone()
        {
            return new CySortedDictionary<TKey, TValue>(this, Comparer);
        }

        #region serialization
        [CyOnBeforeSerializationV2]
        private void BeforeSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_serKeys = new List<TKey>(Keys).ToArray();
            m_serValues = new List<TValue>(Values).ToArray();
        }

        [CyOnAfterSerializationV2]
        private void AfterSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_serKeys = null;
            m_serValues = null;
        }

        [CyOnDeserializationFixupV2]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            CyDictionary<TKey, TValue>.Restore(this, m_serKeys, m_serValues);
            m_serKeys = null;
            m_serValues = null;
        }

        [NonSerialized] private TKey[] m_serKeys;
        [NonSerialized] private TValue[] m_serValues;
        #endregion
    }

    /// <summary>
    /// Helpers for dictionaries whose values are created on first use.
    /// </summary>
    public static class CyDictionaryExtensions
    {
        /// <summary>
        /// Returns the value stored under key, first storing the one create makes when there is
        /// none.
        /// </summary>
        public static TValue GetOrCreateEntry<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> create)
        {
            TValue value;
            if (!dict.TryGetValue(key, out value))
            {
                value = create();
                dict.Add(key, value);
            }
            return value;
        }

        /// <summary>
        /// Returns the value stored under key, first storing a new TValue when there is none.
        /// </summary>
        public static TValue GetOrCreateEntry<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
            where TValue : new()
        {
            return dict.GetOrCreateEntry(key, () => new TValue());
        }

        /// <summary>
        /// Adds item to the collection stored under key, creating the collection when there is
        /// none.
        /// </summary>
        public static void AddToList<TKey, TColl, TItem>(this IDictionary<TKey, TColl> dict, TKey key, TItem item, Func<TColl> create)
            where TColl : ICollection<TItem>
        {
            dict.GetOrCreateEntry(key, create).Add(item);
        }

        /// <summary>Adds item to the collection stored under key, creating an empty one when there is none.</summary>
        public static void AddToList<TKey, TColl, TItem>(this IDictionary<TKey, TColl> dict, TKey key, TItem item)
            where TColl : ICollection<TItem>, new()
        {
            dict.GetOrCreateEntry(key, () => new TColl()).Add(item);
        }

        public static void AddToList<TKey, TItem>(this IDictionary<TKey, List<TItem>> dict, TKey key, TItem item)
        {
            dict.GetOrCreateEntry(key, () => new List<TItem>()).Add(item);
        }

        public static void AddToList<TKey, TItem>(this SortedDictionary<TKey, List<TItem>> dict, TKey key, TItem item)
        {
            ((IDictionary<TKey, List<TItem>>)dict).AddToList(key, item);
        }

        public static void AddToList<TKey, TItem>(this Dictionary<TKey, List<TItem>> dict, TKey key, TItem item)
        {
            ((IDictionary<TKey, List<TItem>>)dict).AddToList(key, item);
        }

        public static TValue GetOrCreateEntry<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, Func<TValue> create)
        {
            return ((IDictionary<TKey, TValue>)dict).GetOrCreateEntry(key, create);
        }
    }
}
