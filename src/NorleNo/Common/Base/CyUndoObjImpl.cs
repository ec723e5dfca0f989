/*
 * Abstract base for undoable objects. Subclasses implement insert, remove, modify, copy and host
 * removal against an ICyUndoHost. This class keeps the object's undo id and current host, neither
 * of which is serialized. SetIsModified reports a change only when a host is attached.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    [CyTypeMapper]
    [CySerializable(Version=1)]
    [Guid("fcbe21f5-a04a-4bad-b089-eaf13281caba")]
    public abstract class CyUndoObjImpl : ICyUndoObj
    {
        [CyNonSerializable]
        private Int32 m_undoObjId;
        [CyNonSerializable]
        private ICyUndoHost m_undoHost;
        public abstract ICyUndoObj UndoInsert(ICyUndoHost host);
        public abstract ICyUndoObj UndoRemove(ICyUndoHost host);
        public abstract ICyUndoObj UndoModify(ICyUndoHost host);
        public abstract ICyUndoObj CopyForUndo();
        public abstract void RemoveFromHost(ICyUndoHost host);

        protected CyUndoObjImpl(CyArchiver ar)
        {
            ZalroVio.SuppressUnused( ar );
        }

        protected CyUndoObjImpl()
        {
        }

        /// <summary>
        /// The copy keeps the undo id but not the host, so it stays detached until a host is
        /// assigned.
        /// </summary>
        protected CyUndoObjImpl(CyUndoObjImpl copy)
        {
            m_undoObjId = copy.m_undoObjId;
            m_undoHost = null;
        }

        /// <summary>
        /// Records the source-to-clone pair in the helper's map; the undo id and host keep their
        /// defaults.
        /// </summary>
        protected CyUndoObjImpl(CyUndoObjImpl src, ICyCloneHelper helper)
        {
            helper.AddToMap(src, this);
        }

        public int UndoObjId
        {
            get { return m_undoObjId; }
            set { m_undoObjId = value; }
        }

        public ICyUndoHost UndoHost
        {
            get { return m_undoHost; }
            set { m_undoHost = value; }
        }

        public void SetIsModified()
        {
            if (m_undoHost != null)
            {
                m_undoHost.SetIsModified(this);
            }
        }
    }
}
