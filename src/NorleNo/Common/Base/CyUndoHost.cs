using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Base implementation of an undo host.
    /// </summary>
    [CySerializable(Version = 2)]
    [Guid("23a6aad4-49b6-4c4e-9977-6a6f85f4bd24")]
    [CyTypeMapperAttribute]
    public abstract class CyUndoHostImpl : ICyUndoHost
    {
        [CyNonSerializable]
        private object m_editor = null;

        private bool m_isInUndoApply = false;
        private bool m_isModified = false;
        [CyNonSerializable]
        private bool m_isAssertIfModify = false;

        [CyNonSerializable]
        protected ulong m_modifiedCounter = 1;
        /// <summary>
        /// Starts at 1 because SetUndoObj treats id 0 as unassigned.
        /// </summary>
        private int m_nextObjId = 1;
        [CyNonSerializable]
        private CyDictionary<int, ICyUndoObj> m_map = new CyDictionary<int, ICyUndoObj>();

        /// <summary>
        /// ctor().
        ///</summary>
        /// <remarks>
        /// ctor() can never call the virtual Initialize() method!
        /// It is called before the (virtual) Initialize() method of the derived class
        /// </remarks>
        protected CyUndoHostImpl()
        {
        }

        /// <summary>
        /// ctor(ar).
        ///</summary>
        /// <remarks>
        /// ctor(ar) can never call the virtual Deserialize(ar) method!
        /// It is called before the (virtual) Deserialize(ar) method of the derived class
        /// </remarks>
        /// <param name="ar"></param>
        protected CyUndoHostImpl(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// ctor(src).
        /// </summary>
        protected CyUndoHostImpl(CyUndoHostImpl src, ICyCloneHelper helper)
        {
            // Registering before copying lets references back to the source resolve to this clone.
            helper.AddToMap(src, this);

            m_isInUndoApply = src.m_isInUndoApply;
            m_isModified = src.m_isModified;
            // The id counter is copied so clones never give out ids already used by the source.
            m_nextObjId = src.m_nextObjId;
        }

        /// <summary>
        /// Derived types should call this method just before they
        /// start executing undo or redo
        /// </summary>
        virtual public void StartingUndoApply()
        {
            m_isInUndoApply = true;
        }

        /// <summary>
        /// Derived types should call this method just after they
        /// finish executing undo or redo
        /// </summary>
        virtual public void FinishedUndoApply()
        {
            m_isInUndoApply = false;
        }

        /// <summary>
        /// True while undo or redo is being applied
        /// </summary>
        /// <returns></returns>
        public bool IsInUndoApply
        {
            get { return m_isInUndoApply; }
        }

        /// <summary>
        /// Implemented in document but not in banner bar host
        /// Called just before session as done
        /// Use it for kluges or clean up
        /// </summary>
        public virtual void StoppingSession(bool isInSession)
        {
        }

        /// <summary>
        /// True when the host holds unsaved modifications
        /// </summary>
        /// <returns></returns>
        public bool IsModified
        {
            get { return m_isModified; }
        }

        /// <summary>
        /// Returns the modified counter, which is not thread-safe. This
        /// is only to be used for detecting modifications in the rendering
        /// code, etc.
        /// </summary>
        public ulong ModifiedCounter 
        {
            get { return m_modifiedCounter; }
        }

        /// <summary>
        /// Increments the modified counter
        /// </summary>
        protected void BumpModifiedCounter()
        {
            ++m_modifiedCounter;
        }

        /// <summary>
        /// The derived UI is free to propogate it's own undo context into the DataStore
        /// </summary>
        public object EditorForUndo
        {
            get { return m_editor; }
            set { m_editor = value; }
        }

        /// <summary>
        /// Return the value of m_isAssertIfModify, a debugging-aid
        /// for catching situations when modification occurs when it is illegal
        /// </summary>
        public bool IsAssertIfModify
        {
            get
            {
                return m_isAssertIfModify;
            }
            set
            {
                m_isAssertIfModify = value;
            }
        }

        /// <summary>
        /// Marks the host as modified if the object is attached to a host
        /// </summary>
        public void SetIsModified(ICyUndoObj obj)
        {
            // Any attached host marks this one as modified, even if that host is a different
            // object.
            ICyUndoHost host = obj.UndoHost;
            if (host != null)
            {
                SetIsModifiedState(true);
            }
            return;
        }

        /// <summary>
        /// Set the internal state to know that want or not to save
        /// </summary>
        /// <param name="state">When true, the document needs saving</param>
        virtual public void SetIsModifiedState(bool state)
        {
            m_isModified = state;
            // Bumped on every call, even when the state does not change, so readers see each
            // change.
            BumpModifiedCounter();
        }

        /// <summary>
        /// Optional Undo overhead
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        protected T UndoInsertPrep<T>(T obj) where T : ICyUndoObj
        {
            // Throws KeyNotFoundException when the id was never registered; returns null when it
            // was unset.
            T eqObj = (T)GetUndoObj(obj.UndoObjId);
            return eqObj;
        }

        /// <summary>
        /// Optional Undo overhead
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        protected void UndoInsertPost<T>(T obj) where T : ICyUndoObj
        {
            UnsetUndoObj(obj);
        }

        /// <summary>
        /// Optional Undo overhead
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        protected void UndoRemovePrep<T>(T obj) where T : ICyUndoObj
        {
            SetUndoObj(obj);
        }

        /// <summary>
        /// Optional Undo overhead
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        protected void UndoRemovePost<T>(T obj) where T : ICyUndoObj
        {
            ZalroVio.SuppressUnused(obj);
        }

        /// <summary>
        /// Optional Undo overhead
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        protected T UndoModifyPrep<T>(T obj) where T : ICyUndoObj
        {
            T wasActive = (T)GetUndoObj(obj.UndoObjId);
            return wasActive;
        }

        /// <summary>
        /// Optional Undo overhead
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="wasActive"></param>
        /// <param name="nowActive"></param>
        protected void UndoModifyPost<T>(T wasActive, T nowActive) where T : ICyUndoObj
        {
            UnsetUndoObj(wasActive);
            SetUndoObj(nowActive);
        }

        /// <summary>
        /// Returns object associated with undo id
        /// </summary>
        public ICyUndoObj GetUndoObj(int id)
        {
            // Unset ids return null because UnsetUndoObj stores null rather than removing the key.
            return m_map[id];
        }
        /// <summary>
        /// Associates an undoable object with the undo host
        /// </summary>
        /// <param name="obj">The object to track</param>
        public void SetUndoObj(ICyUndoObj obj)
        {
            if (obj.UndoObjId == 0)
            {
                // Only unassigned objects get a new id, so re-attaching one keeps its id and its
                // map slot.
                obj.UndoObjId = GetNextUndoObjId;
            }

            obj.UndoHost = this;
            m_map[obj.UndoObjId] = obj;
        }

        /// <summary>
        /// Disassociates an undoable object with the undo host
        /// </summary>
        /// <param name="obj">The object to remove tracking on</param>
        public void UnsetUndoObj(ICyUndoObj obj)
        {
            obj.UndoHost = null;
            // Storing null keeps the key, so GetUndoObj on an unset id gives null rather than
            // throwing.
            m_map[obj.UndoObjId] = null;  // kluge to use dictionary instead of a special map for objects being disassociated - must be fast and efficient!
        }

        /// <summary>
        /// Private helper to fetch a fresh id - starts with 1 not 0
        /// </summary>
        public int GetNextUndoObjId
        {
            // A property with a side effect: each read uses up an id.
            get { return m_nextObjId++; }
        }
    }

    /// <summary>
    /// An undo entry holding an action, its object, the modified state and extra data
    /// </summary>
    /// <typeparam name="T">The type of the extra data</typeparam>
    public class CyUndoEntry<T>
    {
        public CyUndoAction m_action;
        public ICyUndoObj m_obj;
        public bool m_isModified;
        public T m_data;

        public CyUndoEntry(CyUndoAction action, ICyUndoObj obj, bool isModified, T data)
        {
            m_action = action;
            m_obj = obj;
            m_isModified = isModified;
            m_data = data;
        }
    }
}
