using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Undo mgr impl
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    internal class CyUndoItem<Tdata, Ttag> where Tdata : ICyUndoData
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="op"></param>
        /// <param name="action"></param>
        /// <param name="data"></param>
        /// <param name="tag"></param>
        /// <param name="isModified">The modified state when this item was created</param>
        public CyUndoItem(CyUndoOperation op, ICyUndoAction<Tdata, Ttag> action, Tdata data, Ttag tag, bool isModified)
        {
            // isModified holds the manager's modified state from before this edit, so applying the
            // item restores it.
            Op = op;
            Action = action;
            Data = data;
            Tag = tag;
            IsModified = isModified;
        }

        internal CyUndoOperation Op { get; set; }

        internal ICyUndoAction<Tdata, Ttag> Action { get; set; }

        internal Tdata Data { get; set; }

        internal Ttag Tag { get; set; }

        /// <summary>
        /// The document modified state associated with this item (regarding this item)
        /// When this item is executed, the perform op will also set the modified state
        /// </summary>
        internal bool IsModified { get; set; }

        /// <summary>
        /// For debugging - non-localizable
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (Data == null)
            {
                return string.Format("Op={0}", Op.ToString());
            }
            else
            {
                return string.Format("Op={0}, Data=[{1}]", Op.ToString(), Data);
            }
        }
    }

    /// <summary>
    /// Undo manager with a tag for extra info or blind non-serialized storage
    /// </summary>
    /// <typeparam name="Tdata"></typeparam>
    /// <typeparam name="Ttag"></typeparam>
    [DebuggerDisplay("{ToString()}")]
    public class CyUndoMgr<Tdata, Ttag> where Tdata : ICyUndoData 
    {
        /// <summary>
        /// Ids start at 1 because GetNextId increments before returning, so 0 never names an item.
        /// </summary>
        private const int INVALID = 0;   // never an id value

        private Stack<CyUndoItem<Tdata, Ttag>> m_undo;
        /// <summary>
        /// Id to the instance currently in the document for that logical object.
        /// </summary>
        private Dictionary<int, Tdata> m_active;
        /// <summary>
        /// Instance to id; a modify adds the copy as well, so old and new snapshots of one object
        /// share an id.
        /// </summary>
        private Dictionary<Tdata, int> m_undoIds;
        private Stack<CyUndoItem<Tdata, Ttag>> m_redo;

        private int m_maxValidUndoId;
        private bool m_isModified;

        /// <summary>
        /// .ctor
        /// </summary>
        public CyUndoMgr()
        {
            m_undo = new Stack<CyUndoItem<Tdata, Ttag>>();
            m_active = new Dictionary<int, Tdata>();
            m_undoIds = new Dictionary<Tdata, int>();
            m_redo = new Stack<CyUndoItem<Tdata, Ttag>>();
        }

        /// <summary>
        /// Set the modified state to false; undoing or redoing any stacked item
        /// will then make it modified again - this is called when saving a file
        /// </summary>
        public void SetNotModified()
        {
            // After a save every stacked item leads away from the saved state, so applying any of
            // them must set modified.
            m_isModified = false;
            foreach (var item in m_undo)
            {
                item.IsModified = true;
            }
            foreach (var item in m_redo)
            {
                item.IsModified = true;
            }
            return;
        }

        /// <summary>
        /// Forward to undo host
        /// </summary>
        public bool IsModified
        {
            get { return m_isModified; }
        }

        // a monotonically increasing counter for high speed object equality
        private int GetNextId()
        {
            // No overflow check; ids are not reused, even after Clear.
            ++m_maxValidUndoId;
            return m_maxValidUndoId;
        }

        /// <summary>
        /// inserted data item
        /// </summary>
        /// <param name="action">the action to invoke to perform the inverse op</param>
        /// <param name="newItem">the newly inserted data item</param>        
        public void DidInsert(ICyUndoAction<Tdata, Ttag> action, Tdata newItem)
        {
            DidInsert(action, newItem, default(Ttag));
        }

        /// <summary>
        /// inserted data item
        /// </summary>
        /// <param name="action">the action to invoke to perform the inverse op</param>
        /// <param name="newItem">the newly inserted data item</param>        
        /// <param name="tag">the tag to be added with the data</param>        
        public void DidInsert(ICyUndoAction<Tdata, Ttag> action, Tdata newItem, Ttag tag)
        {
            int newId = GetNextId();

            // A re-inserted instance gets a new id; the old id entry stays in m_active only if it
            // was never removed.
            m_undoIds[newItem] = newId;  // assoc obj with id for future lookups
            m_active[newId] = newItem;  // the object is embedded in host so it is important to associate the host with the object

            CyUndoItem<Tdata, Ttag> item = new CyUndoItem<Tdata, Ttag>(CyUndoOperation.Insert, action, newItem, tag, m_isModified);
            m_undo.Push(item);
            m_redo.Clear();

            m_isModified = true;
        }

        /// <summary>
        /// removed data item
        /// </summary>
        /// <param name="action">the action to invoke to perform the inverse op</param>
        /// <param name="removedItem">the removed item</param>        
        public void DidRemove(ICyUndoAction<Tdata, Ttag> action, Tdata removedItem)
        {
            DidRemove(action, removedItem, default(Ttag));
        }

        /// <summary>
        /// removed data item
        /// </summary>
        /// <param name="action">the action to invoke to perform the inverse op</param>
        /// <param name="removedItem">the removed item</param>        
        /// <param name="tag">the tag to be added with the data</param>        
        public void DidRemove(ICyUndoAction<Tdata, Ttag> action, Tdata removedItem, Ttag tag)
        {
            int removedId;
            // Removing an item never seen before still needs an id so a later undo can put it
            // back.
            if (m_undoIds.TryGetValue(removedItem, out removedId) == false)
            {
                removedId = GetNextId();
                m_undoIds[removedItem] = removedId;
            }

            // The item is removed from the active set, but its id mapping stays so undo can find
            // it.
            m_active.Remove(removedId);

            CyUndoItem<Tdata, Ttag> item = new CyUndoItem<Tdata, Ttag>(CyUndoOperation.Remove, action, removedItem, tag, m_isModified);
            m_undo.Push(item);
            m_redo.Clear();

            m_isModified = true;
        }

        /// <summary>
        /// about to modify data item
        /// </summary>
        /// <param name="action">the action to invoke to perform the inverse op</param>
        /// <param name="itemPriorToChange">the old item before any changes are made (full copy)</param>        
        public void AboutToModify(ICyUndoAction<Tdata, Ttag> action, Tdata itemPriorToChange)
        {
            AboutToModify(action, itemPriorToChange, default(Ttag));
        }

        /// <summary>
        /// about to modify data item
        /// </summary>
        /// <param name="action">the action to invoke to perform the inverse op</param>
        /// <param name="itemPriorToChange">the old item before any changes are made (full copy)</param>        
        /// <param name="tag">the tag to be added with the data</param>        
        public void AboutToModify(ICyUndoAction<Tdata, Ttag> action, Tdata itemPriorToChange, Ttag tag)
        {
            int oldId;
            if (m_undoIds.TryGetValue(itemPriorToChange, out oldId) == false)
            {
                oldId = GetNextId();
                m_undoIds[itemPriorToChange] = oldId;
            }

            // Replace active object itemPriorToChange to obj state prior to change: save the updated one as undo
            m_active[oldId] = itemPriorToChange;

            // The copy keeps the old state; the caller then changes the original in place.
            Tdata cp = (Tdata)itemPriorToChange.CopyForUndo();
            m_undoIds[cp] = oldId;

            CyUndoItem<Tdata, Ttag> item = new CyUndoItem<Tdata, Ttag>(CyUndoOperation.Modify, action, cp, tag, m_isModified);
            m_undo.Push(item);
            m_redo.Clear();

            m_isModified = true;
        }

        /// <summary>
        /// Returns true if there is something to undo
        /// </summary>
        public bool CanUndo()
        {
            return (m_undo.Count > 0);
        }

        /// <summary>
        /// Undo the last applied edit
        /// </summary>
        public void Undo()
        {
            if (CanUndo())
            {
                PerformOp(m_undo, m_redo);
            }
            return;
        }

        /// <summary>
        /// Returns true if there is something to redo
        /// </summary>
        public bool CanRedo()
        {
            return (m_redo.Count > 0);
        }

        /// <summary>
        /// Redo the last applied undo operation
        /// </summary>
        public void Redo()
        {
            if (CanRedo())
            {
                PerformOp(m_redo, m_undo);
            }
            return;
        }

        private void PerformOp(Stack<CyUndoItem<Tdata, Ttag>> srcStack, Stack<CyUndoItem<Tdata, Ttag>> dstStack)
        {
            // Counts EndSession markers popped minus StartSession markers; the loop runs until
            // they balance, so a whole session undoes as one step. Example: End, Modify, Insert,
            // Start gives 1,1,1,0 and stops after Start.
            int levelOfSessionNesting = 0;

            // With no session, the count stays 0 and exactly one item is applied.
            do // any number of consecutive session tokens must be put into the inverse stack too
            {
                var item = srcStack.Pop();
                Tdata active;
                int id;
                switch (item.Op)
                {
                    // nb inserted to undo requires removing to redo
                    case CyUndoOperation.Insert:
                        id = m_undoIds[item.Data];
                        active = m_active[id];
                        item.Action.RemoveItem(active, item.Tag);
                        m_active.Remove(id);
                        // dstStack is null when a cancelled session rolls back; those steps are
                        // then not redoable.
                        if (dstStack != null)
                        {
                            // The inverse item records the current modified state, so redoing
                            // restores it.
                            dstStack.Push(new CyUndoItem<Tdata, Ttag>(CyUndoOperation.Remove, item.Action, active, item.Tag, m_isModified));
                        }
                        m_isModified = item.IsModified;
                        break;
                    // nb removed from undo requires inserting to redo
                    case CyUndoOperation.Remove:
                        // Inserts the saved instance back, then makes it the active one for its id
                        // again.
                        item.Action.InsertItem(item.Data, item.Tag);
                        id = m_undoIds[item.Data];
                        m_active[id] = item.Data;
                        if (dstStack != null)
                        {
                            dstStack.Push(new CyUndoItem<Tdata, Ttag>(CyUndoOperation.Insert, item.Action, item.Data, item.Tag, m_isModified));
                        }
                        m_isModified = item.IsModified;
                        break;

                    case CyUndoOperation.Modify:
                        id = m_undoIds[item.Data];
                        active = m_active[id];
                        // Swaps the document back to the saved snapshot; the replaced instance
                        // becomes the redo snapshot.
                        item.Action.UpdateItem(active, item.Data, item.Tag);
                        m_active[id] = item.Data;
                        if (dstStack != null)
                        {
                            dstStack.Push(new CyUndoItem<Tdata, Ttag>(CyUndoOperation.Modify, item.Action, active, item.Tag, m_isModified));
                        }
                        m_isModified = item.IsModified;
                        break;
                    case CyUndoOperation.EndSession:
                        ++levelOfSessionNesting;
                        if (dstStack != null)
                        {
                            // Markers are inverted on the way across, so the session keeps its
                            // End-on-top order in the target stack.
                            dstStack.Push(CreateStartSessionItem());
                        }
                        break;
                    case CyUndoOperation.StartSession:
                        --levelOfSessionNesting;
                        if (dstStack != null)
                        {
                            dstStack.Push(CreateEndSessionItem());
                        }
                        break;
                }
            }
            while (levelOfSessionNesting > 0);
        }

        // inner class wrapping our instance fields and methods for session ownership
        private class F : ICyUndoSession, IDisposable
        {
            private CyUndoMgr<Tdata, Ttag> m_stack;
            internal F(CyUndoMgr<Tdata, Ttag> stack)
            {
                m_stack = stack;
                Cancel = false;
            }

            public bool Cancel { get; set; }

            public void Dispose()
            {
                System.GC.SuppressFinalize(this);
                Dispose(true);
            }

            /// <summary>
            /// Only an explicit Dispose ends the session; finalization does not touch the manager,
            /// which may already be collected.
            /// </summary>
            protected virtual void Dispose(bool wasUser)
            {
                if (wasUser)
                {
                    m_stack.StopSession(this);
                }
            }

            ~F()
            {
                Dispose(false);
            }
        }

        /// <summary>
        /// Inserts a session marker into the stacks
        /// </summary>
        /// <returns></returns>
        public ICyUndoSession StartSession()
        {
            // Sessions nest: each StartSession pushes its own marker, and PerformOp counts them.
            m_undo.Push(CreateStartSessionItem());
            return new F(this);
        }

        /// <summary>
        /// Inserts a session marker into the stack
        /// </summary>
        /// <param name="session"></param>
        private void StopSession(F session)
        {
            // A session with no edits leaves no markers, so an empty Undo step is never created.
            if (m_undo.Peek().Op == CyUndoOperation.StartSession)
            {
                m_undo.Pop();
                return;
            }

            if (session.Cancel)
            {
                // Got to rewind the steps
                m_undo.Push(CreateEndSessionItem());
                // Cancel rolls back everything since the matching start marker, and removes those
                // items from the undo stack.
                PerformOp(m_undo, null);
            }
            else
            {
                m_undo.Push(CreateEndSessionItem());
            }
        }

        private static CyUndoItem<Tdata, Ttag> CreateStartSessionItem()
        {
            // Markers carry no action or data; PerformOp only checks their Op.
            return new CyUndoItem<Tdata, Ttag>(CyUndoOperation.StartSession, null, default(Tdata), default(Ttag), false);
        }

        private static CyUndoItem<Tdata, Ttag> CreateEndSessionItem()
        {
            return new CyUndoItem<Tdata, Ttag>(CyUndoOperation.EndSession, null, default(Tdata), default(Ttag), false);
        }

        /// <summary>
        /// Clears out all stacks
        /// </summary>
        public void Clear()
        {
            m_undo.Clear();
            m_active.Clear();
            // Ids are cleared, but m_maxValidUndoId is not reset, so new ids go on from the last
            // value.
            m_undoIds.Clear();
            m_redo.Clear();
            // New edits also empty the redo stack.
            m_isModified = false;
        }

        /// <summary>
        /// For debugging
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("IsModified=").Append(IsModified);
            sb.Append(", *TopUndo=<");
            if (CanUndo())
            {
                sb.Append(m_undo.Peek());
            }
            else
            {
                sb.Append("Empty");
            }
            sb.Append(">");

            sb.Append(", *TopRedo=<");
            if (CanRedo())
            {
                sb.Append(m_redo.Peek());
            }
            else
            {
                sb.Append("Empty");
            }
            sb.Append(">");

            return sb.ToString();
        }
    }

    /// <summary>
    /// Undo manager with tag as object
    /// </summary>
    /// <typeparam name="Tdata"></typeparam>
    [DebuggerDisplay("{ToString()}")]
    public class CyUndoMgr<Tdata> : CyUndoMgr<Tdata, object> where Tdata : ICyUndoData 
    {
    }

    /// <summary>
    /// Undo manager with tag as object and data as ICyUndoData
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class CyUndoMgr : CyUndoMgr<ICyUndoData, object>
    {
    }
}
