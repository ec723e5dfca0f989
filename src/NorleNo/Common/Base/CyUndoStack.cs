using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Undo and redo stacks for the objects of one undo host.
    /// </summary>
    /// <remarks>
    /// An entry records one change: INSERT (the object was inserted), REMOVE (the object is about
    /// to be removed) or MODIFY (a copy of the object taken before it changed). Applying an entry
    /// asks the object to reverse the change (UndoInsert, UndoRemove, UndoModify) and gives back the
    /// entry that reverses it again, which goes onto the other stack. Sessions are bracketed by
    /// STARTSESSION and STOPSESSION markers and undone or redone as one step. Each entry also keeps
    /// the host's modified state from before the change, which applying it puts back.
    /// </remarks>
    /// <typeparam name="T">Helper data kept with each entry (the editor context to restore).</typeparam>
    public class CyUndoStack<T> where T : class, ICyUndoHelper
    {
        private readonly ICyUndoHost m_host;
        private readonly bool m_manageModified;
        private readonly List<CyUndoEntry<T>> m_undo = new List<CyUndoEntry<T>>();
        private readonly List<CyUndoEntry<T>> m_redo = new List<CyUndoEntry<T>>();
        private int m_sessionDepth;

        /// <param name="host">The host whose objects the entries refer to.</param>
        /// <param name="manageModified">When true, undo and redo restore the host's modified state.</param>
        public CyUndoStack(ICyUndoHost host, bool manageModified)
        {
            m_host = host ?? throw new ArgumentNullException(nameof(host));
            m_manageModified = manageModified;
        }

        public CyUndoStack(ICyUndoHost host) : this(host, true) { }

        public ICyUndoHost Host { get { return m_host; } }

        public bool IsInSession { get { return m_sessionDepth > 0; } }

        /// <summary>Number of steps that can be undone (a closed session counts as one).</summary>
        public int UndoCount { get { return CountSteps(m_undo, CyUndoAction.STOPSESSION, CyUndoAction.STARTSESSION); } }

        /// <summary>Number of steps that can be redone.</summary>
        public int RedoCount { get { return CountSteps(m_redo, CyUndoAction.STARTSESSION, CyUndoAction.STOPSESSION); } }

        public bool CanUndo { get { return UndoCount > 0; } }
        public bool CanRedo { get { return RedoCount > 0; } }

        #region Push

        public void Push(CyUndoAction action, ICyUndoObj obj)
        {
            Push(action, obj, m_host.IsModified, null);
        }

        public void Push(CyUndoAction action, ICyUndoObj obj, T helper)
        {
            Push(action, obj, m_host.IsModified, helper);
        }

        public void Push(CyUndoAction action, ICyUndoObj obj, bool isModified)
        {
            Push(action, obj, isModified, null);
        }

        /// <summary>
        /// Records a change. For MODIFY the object given must already be the copy taken before the
        /// change (PushModify takes it); for INSERT and REMOVE it is the live object.
        /// </summary>
        public void Push(CyUndoAction action, ICyUndoObj obj, bool isModified, T helper)
        {
            if (action == CyUndoAction.STARTSESSION || action == CyUndoAction.STOPSESSION)
            {
                throw new ArgumentException("Use StartSession/StopSession for session markers", nameof(action));
            }
            if (obj == null && action != CyUndoAction.NOOP)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            m_undo.Add(new CyUndoEntry<T>(action, obj, isModified, helper));
            m_redo.Clear();
            // The change leaves the host modified; undoing it restores the state recorded here.
            if (m_manageModified && action != CyUndoAction.NOOP) m_host.SetIsModifiedState(true);
        }

        /// <summary>Records a copy of obj taken before it is modified.</summary>
        public void PushModify(ICyUndoObj obj)
        {
            PushModify(obj, null);
        }

        public void PushModify(ICyUndoObj obj, T helper)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            Push(CyUndoAction.MODIFY, obj.CopyForUndo(), m_host.IsModified, helper);
        }

        /// <summary>Records a copy of obj, then makes the change.</summary>
        public void PushModify(ICyUndoObj obj, T helper, Action change)
        {
            PushModify(obj, helper);
            change?.Invoke();
        }

        /// <summary>The helper data of the step on top of the undo stack, or null.</summary>
        public T PeekAtData()
        {
            return m_undo.Count == 0 ? null : m_undo[m_undo.Count - 1].m_data;
        }

        /// <summary>
        /// Marks every entry as made on a modified document; called after a save, since undoing or
        /// redoing anything then leaves the document different from the saved file.
        /// </summary>
        public void SetAllModified()
        {
            foreach (CyUndoEntry<T> e in m_undo) e.m_isModified = true;
            foreach (CyUndoEntry<T> e in m_redo) e.m_isModified = true;
        }

        public void Clear()
        {
            m_undo.Clear();
            m_redo.Clear();
            m_sessionDepth = 0;
        }

        #endregion

        #region Sessions

        public void StartSession()
        {
            StartSession(null);
        }

        /// <summary>Starts a session; sessions nest, and the outermost is undone as one step.</summary>
        public void StartSession(T startData)
        {
            m_undo.Add(new CyUndoEntry<T>(CyUndoAction.STARTSESSION, null, m_host.IsModified, startData));
            m_sessionDepth++;
        }

        public void StopSession()
        {
            StopSession(null, null);
        }

        public void StopSession(T stopData)
        {
            StopSession(stopData, null);
        }

        /// <summary>
        /// Closes the innermost session. updateAfterStop, when given with data, replaces the stop data
        /// after the host has been told the session is stopping (so it sees the final state).
        /// An empty session leaves no step.
        /// </summary>
        public void StopSession(T stopData, Func<T, T> updateAfterStop)
        {
            if (m_sessionDepth == 0)
            {
                throw new InvalidOperationException("StopSession without StartSession");
            }
            // The session is still open while the host is told: what the host records then (the
            // schematic's wire clean-up) is part of this session, and is undone with it.
            m_host.StoppingSession(IsInSession);
            m_sessionDepth--;
            if (stopData != null && updateAfterStop != null)
            {
                stopData = updateAfterStop(stopData);
            }
            CyUndoEntry<T> top = m_undo[m_undo.Count - 1];
            if (top.m_action == CyUndoAction.STARTSESSION)
            {
                m_undo.RemoveAt(m_undo.Count - 1);
                return;
            }
            m_undo.Add(new CyUndoEntry<T>(CyUndoAction.STOPSESSION, null, m_host.IsModified, stopData));
        }

        /// <summary>
        /// Inside a session: reverses what was done since the innermost StartSession and drops it.
        /// Outside: reverses the last step without offering it for redo.
        /// </summary>
        public void CancelSession()
        {
            if (m_sessionDepth > 0)
            {
                int start = m_undo.FindLastIndex(e => e.m_action == CyUndoAction.STARTSESSION);
                var entries = new List<CyUndoEntry<T>>();
                for (int i = m_undo.Count - 1; i >= start; i--)
                {
                    entries.Add(m_undo[i]);
                }
                m_undo.RemoveRange(start, m_undo.Count - start);
                m_sessionDepth--;
                Apply(entries, null);
            }
            else if (m_undo.Count > 0)
            {
                Apply(PopStep(m_undo, CyUndoAction.STOPSESSION, CyUndoAction.STARTSESSION), null);
            }
        }

        #endregion

        #region Undo / Redo

        /// <summary>Undoes the last step. An open session is closed first.</summary>
        public void Undo()
        {
            while (m_sessionDepth > 0)
            {
                StopSession();
            }
            if (m_undo.Count == 0)
            {
                return;
            }
            Apply(PopStep(m_undo, CyUndoAction.STOPSESSION, CyUndoAction.STARTSESSION), m_redo);
        }

        public void Redo()
        {
            if (m_sessionDepth > 0 || m_redo.Count == 0)
            {
                return;
            }
            Apply(PopStep(m_redo, CyUndoAction.STARTSESSION, CyUndoAction.STOPSESSION), m_undo);
        }

        private static int CountSteps(List<CyUndoEntry<T>> stack, CyUndoAction open, CyUndoAction close)
        {
            int steps = 0;
            int depth = 0;
            for (int i = stack.Count - 1; i >= 0; i--)
            {
                CyUndoAction a = stack[i].m_action;
                if (a == open) depth++;
                else if (a == close) depth--;
                if (depth == 0) steps++;
            }
            return steps;
        }

        /// <summary>Pops one step (an entry, or a whole session from one marker to its match).</summary>
        private static List<CyUndoEntry<T>> PopStep(List<CyUndoEntry<T>> stack, CyUndoAction open, CyUndoAction close)
        {
            var entries = new List<CyUndoEntry<T>>();
            int depth = 0;
            do
            {
                CyUndoEntry<T> e = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                entries.Add(e);
                if (e.m_action == open) depth++;
                else if (e.m_action == close) depth--;
            }
            while (depth > 0 && stack.Count > 0);
            return entries;
        }

        /// <summary>
        /// Applies the entries in order; the reversing entries go onto target (null discards them).
        /// </summary>
        private void Apply(List<CyUndoEntry<T>> entries, List<CyUndoEntry<T>> target)
        {
            m_host.StartingUndoApply();
            try
            {
                foreach (CyUndoEntry<T> e in entries)
                {
                    CyUndoEntry<T> inverse = ApplyOne(e);
                    target?.Add(inverse);
                }
                if (entries.Count > 1)
                {
                    // After a session, the context of its far end (selection, sheet) is restored.
                    entries[entries.Count - 1].m_data?.DoingUndoModify();
                }
            }
            finally
            {
                m_host.FinishedUndoApply();
            }
        }

        private CyUndoEntry<T> ApplyOne(CyUndoEntry<T> e)
        {
            bool wasModified = m_host.IsModified;
            CyUndoAction inverseAction = e.m_action;
            ICyUndoObj result = e.m_obj;
            switch (e.m_action)
            {
                case CyUndoAction.INSERT:
                    e.m_data?.DoingUndoInsert();
                    result = e.m_obj.UndoInsert(m_host) ?? e.m_obj;
                    inverseAction = CyUndoAction.REMOVE;
                    break;
                case CyUndoAction.REMOVE:
                    e.m_data?.DoingUndoRemove();
                    result = e.m_obj.UndoRemove(m_host) ?? e.m_obj;
                    inverseAction = CyUndoAction.INSERT;
                    break;
                case CyUndoAction.MODIFY:
                    e.m_data?.DoingUndoModify();
                    result = e.m_obj.UndoModify(m_host) ?? e.m_obj;
                    break;
                default:
                    // Session markers and NOOP change nothing but the modified state.
                    break;
            }
            if (m_manageModified)
            {
                m_host.SetIsModifiedState(e.m_isModified);
            }
            return new CyUndoEntry<T>(inverseAction, result, wasModified, e.m_data);
        }

        #endregion
    }

    /// <summary>
    /// A session on an undo stack for the length of a using block: starts it when created and
    /// stops it (or cancels it, if Cancel is set) when disposed.
    /// </summary>
    public class CySessionScope<T> : ICyUndoSession where T : class, ICyUndoHelper
    {
        private readonly CyUndoStack<T> m_stack;
        private bool m_disposed;

        public CySessionScope(CyUndoStack<T> stack) : this(stack, null) { }

        public CySessionScope(CyUndoStack<T> stack, T startData)
        {
            m_stack = stack ?? throw new ArgumentNullException(nameof(stack));
            m_stack.StartSession(startData);
        }

        protected CyUndoStack<T> UndoStack { get { return m_stack; } }

        /// <summary>Data kept with the stop marker.</summary>
        public virtual T StopSessionData { get; set; }

        /// <summary>Applied to StopSessionData after the host has been told the session stops.</summary>
        public Func<T, T> UpdateStopSessionDataAfterStop { get; set; }

        /// <summary>When set, disposing rolls the session back instead of keeping it.</summary>
        public bool Cancel { get; set; }

        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }
            m_disposed = true;
            if (Cancel)
            {
                m_stack.CancelSession();
            }
            else
            {
                m_stack.StopSession(StopSessionData, UpdateStopSessionDataAfterStop);
            }
        }
    }
}
