/*
 * Serializes a HashSet through the archiver hooks. Before writing, the elements are copied into an
 * array field. After writing, that array is dropped. On deserialization fixup, any array that was
 * read is merged back into the set and then cleared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base.Containers
{
    /// <summary>
    /// A serializable set.
    /// </summary>
    [Serializable]
    [Guid("D72352BE-701D-443F-8336-E3CC3DBE9448")]
    [CySerializable(Version = 1, IsCapped = true)]
    [CyTypeMapper]
    [DebuggerDisplay("Count={Count}")]
    public class CyHashSet<T> : HashSet<T>, ICyEnumerable<T>
    {
        public CyHashSet() { }
        public CyHashSet(IEqualityComparer<T> comparer) : base(comparer) { }
        public CyHashSet(IEnumerable<T> items) : base(items) { }
        public CyHashSet(IEnumerable<T> items, IEqualityComparer<T> comparer) : base(items, comparer) { }

        protected CyHashSet(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// Archiver construction leaves the set empty. The elements arrive later through
        /// DeserializationFixupV2.
        /// </summary>
        protected CyHashSet(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        #region serialization
        [CyOnBeforeSerializationV2]
        private void BeforeSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // The array is sized to Count so CopyTo fills it exactly; a set of 3 elements gives a
            // 3-slot array.
            m_serData = new T[Count];
            CopyTo(m_serData);
        }

        [CyOnAfterSerializationV2]
        private void AfterSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // Clearing the snapshot stops the set from holding a second reference to every
            // element.
            m_serData = null;
        }

        [CyOnDeserializationFixupV2]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            // When no array was read, the fixup leaves the set unchanged. UnionWith skips any
            // duplicates.
            if (m_serData != null)
            {
                UnionWith(m_serData);
                m_serData = null;
            }
        }

        /// <summary>
        /// This field is only non-null between the before and after serialization hooks, or until
        /// the fixup runs.
        /// </summary>
        [NonSerialized] private T[] m_serData;
        #endregion
    }
}
