/*
 * Adds to the framework's LinkedList the hooks that the archiver's V2 serialization calls. Before
 * saving, the items are copied in order into an array field, and after saving that array is
 * dropped. After reading, the array's items are appended to the list and the array is dropped
 * again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A serializable doubly linked list.
    /// </summary>
    [Serializable]
    [Guid("58CFCEA2-8700-4577-9B6B-F70239476F93")]
    [CySerializable(Version = 1, IsCapped = true)]
    [CyTypeMapper]
    [DebuggerDisplay("Count={Count}")]
    public class CyLinkedList<T> : LinkedList<T>, ICyEnumerable<T>
    {
        public CyLinkedList() { }

        public CyLinkedList(IEnumerable<T> items) : base(items) { }

        /// <summary>
        /// The runtime's own serialization goes through the base LinkedList's ISerializable
        /// support, not the array.
        /// </summary>
        protected CyLinkedList(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// The archiver constructor leaves the list empty; the items arrive later in
        /// DeserializationFixupV2.
        /// </summary>
        protected CyLinkedList(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        #region serialization
        [CyOnBeforeSerializationV2]
        private void BeforeSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            // A snapshot of the list as it stands when saving begins; the array is sized to Count,
            // so CopyTo fills it exactly.
            m_serData = new T[Count];
            CopyTo(m_serData, 0);
        }

        [CyOnAfterSerializationV2]
        private void AfterSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_serData = null;
        }

        [CyOnDeserializationFixupV2]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            if (m_serData != null)
            {
                foreach (T item in m_serData)
                {
                    // AddLast keeps the saved order, and any items already in the list stay in
                    // front of the restored ones.
                    AddLast(item);
                }
                m_serData = null;
            }
        }

        [NonSerialized] private T[] m_serData;
        #endregion
    }
}
