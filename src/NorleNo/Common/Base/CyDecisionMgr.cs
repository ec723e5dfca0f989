using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Base class of nodes that build the decision tree for this manager.
    /// </summary>
    public abstract class CyDecision
    {
        /// <summary>
        /// These fields hold the manager's decision count and undo stack depth captured just before
        /// this decision was last made. RestoreDecision rolls both back to these marks.
        /// </summary>
        public int m_lastDecision;
        public int m_undoStackPtr;
        private CyDecision m_next;              // build a linked list of pending decisions
        private CyDecision m_previous;
        public readonly int m_numChoices;        // choices this decision has
        public int m_currentChoice;              // iterating over choices

        #region Public Methods

        /// <summary>
        /// Method called to make decisions.
        /// </summary>
        /// <param name="myMgr">The decision manager</param>
        /// <returns>Searching until all solutions are found or exhausted</returns>
        public abstract CyDecisionMgr.Status MakeDecision(CyDecisionMgr myMgr);

        public CyDecision Next
        {
            get { return m_next; }
        }

        public CyDecision Previous
        {
            get { return m_previous; }
        }

        /// <summary>
        /// Unlink repairs the neighbours but leaves this node's own Next and Previous pointing into
        /// the list.
        /// </summary>
        public void Unlink()
        {
            if (m_next != null)
            {
                m_next.m_previous = m_previous;
            }
            if (m_previous != null)
            {
                m_previous.m_next = m_next;
            }
        }

        /// <summary>
        /// Inserts this node directly after 'after'. With null, the node stays unlinked.
        /// </summary>
        public void Link(CyDecision after)
        {
            if (after != null)
            {
                CyDecision tempNext = after.m_next;

                m_next = tempNext;
                m_previous = after;
                if (tempNext != null)
                {
                    tempNext.m_previous = this;
                }
                after.m_next = this;
            }
        }

        /// <summary>
        /// If this decision is restricted due to some other decision,
        /// optionally make a decision.
        /// </summary>
        /// <param name="myMgr">The decision manager</param>
        /// <returns>Searching until all solutions are found or exhausted</returns>
        public virtual CyDecisionMgr.Status MakeIfRestricted(CyDecisionMgr myMgr)
        {
            return CyDecisionMgr.Status.Searching;
        }

        #endregion // Public Methods

        #region Constructors

        /// <summary>
        /// Solve tries a decision while m_currentChoice is below m_numChoices and resets it to 0 on
        /// backtrack. Advancing it is left to MakeDecision. A decision with zero choices is never
        /// tried.
        /// </summary>
        protected CyDecision(int numChoices)
        {
            m_numChoices = numChoices;
            m_currentChoice = 0;
        }
        #endregion // Constructors
    }

    /// <summary>
    /// A simple decision manager
    /// </summary>
    public class CyDecisionMgr
    {
        // number of times to backtrack before seeking help
        private const int MAX_BACKTRACKS = 2500;

        // flag for making a decision
        public enum SearchOrder
        {
            /// <summary>
            /// Solutions in first found order
            /// </summary>
            DepthFirst = 0,

            /// <summary>
            /// Solutions in reverse found order
            /// </summary>
            BreadthFirst
        } ;

        // How a decision is made
        public enum Status
        {
            /// <summary>
            /// Partial or final solution found
            /// </summary>
            SolutionFound = 0,

            /// <summary>
            /// More to do
            /// </summary>
            Searching,

            /// <summary>
            /// There are no more solutions
            /// </summary>
            Exhausted,
        } ;

        private List<CyDecision> m_decisions;
        private List<ICyChangeRecord> m_undoStack;
        private CyDecision m_currentDecision;   // decision currently being explored
        private CyDecision m_lastDecision;      // last successful decision
        private SearchOrder m_searchOrder;
        private Status m_status;
        private int m_backtracks;       // Number of times we had to back up in search for a solution.

        #region Public Methods

        #region Constructors

        public CyDecisionMgr(SearchOrder order)
        {
            m_searchOrder = order;
            m_decisions = new List<CyDecision>();
            m_undoStack = new List<ICyChangeRecord>();
        }

        #endregion // Constructors

        /// <summary>
        /// Add a decision
        /// </summary>
        /// <param name="decision">A new decision to add</param>
        public void AddDecision(CyDecision decision)
        {
            if (m_decisions.Count == 0)
            {
                // First decision.  Set indicators to this decision.
                m_currentDecision = decision;
                m_lastDecision = decision;
            }
            else
            {
                switch (m_searchOrder)
                {
                    case SearchOrder.DepthFirst:
                        // DepthFirst inserts right after the current decision, so decisions added
                        // while it is being made are explored next. The tail moves only when the
                        // current decision was the tail.
                        decision.Link(m_currentDecision);
                        if (m_lastDecision == m_currentDecision)
                        {
                            m_lastDecision = decision;
                        }
                        break;

                    case SearchOrder.BreadthFirst:
                        // BreadthFirst appends at the tail, so a new decision waits until all
                        // earlier decisions are made.
                        decision.Link(m_lastDecision);
                        m_lastDecision = decision;
                        break;
                }
            }

            m_decisions.Add(decision);
        }

        /// <summary>
        /// Make a decision after all decisions are added.
        /// </summary>
        /// <returns>
        /// An object indicating whether there are decisions to
        /// be made, and, if not, whether or not a solution was
        /// found.
        /// </returns>
        public Status Solve()
        {
            // Continue until we find a solution or
            // completely give up.
            m_status = Status.Searching;
            // With no decisions added there is nothing to search, and the empty assignment counts
            // as a solution.
            if (m_currentDecision == null)
            {
                return Status.SolutionFound;
            }

            while (m_status == Status.Searching)
            {
                // m_backtracks is never reset, so the limit spans every Solve and FindNextSolution
                // call on this manager. Only failed choices count; stepping back to Previous does
                // not.
                if (m_backtracks > MAX_BACKTRACKS)
                {
                    m_status = Status.Exhausted;
                }
                else if (m_currentDecision.m_currentChoice < m_currentDecision.m_numChoices)
                {
                    // Try this choice
                    Status result = MakeDecision(m_currentDecision);
                    if (result == Status.SolutionFound)
                    {
                        // See if this decision restricts any others.
                        result = CheckForRestrictedDecisions();
                    }
                    if (result == Status.SolutionFound)
                    {
                        m_currentDecision = m_currentDecision.Next;
                        if (m_currentDecision == null)
                        {
                            m_status = Status.SolutionFound;
                        }
                    }
                    else
                    {
                        // Undo the failed choice and try this decision again. Its MakeDecision
                        // must have advanced m_currentChoice, or the same choice repeats.
                        RestoreDecision(m_currentDecision);
                        ++m_backtracks;
                    }
                }
                else if (m_currentDecision.Previous != null)
                {
                    // Reset this decision so it starts from its first choice when the search
                    // reaches it again. Then undo the previous decision so it can try its next
                    // choice.
                    m_currentDecision.m_currentChoice = 0;
                    m_currentDecision = m_currentDecision.Previous;
                    RestoreDecision(m_currentDecision);
                }
                else
                {
                    m_status = Status.Exhausted;
                }
            }

            return m_status;
        }

        /// <summary>
        /// Find next solution after solve() fails 
        /// 
        /// This method will nuke any partial solutions with exhausted choices.
        /// </summary>
        /// <returns></returns>
        public Status FindNextSolution()
        {
            if (m_lastDecision == null)
            {
                return Status.Exhausted;
            }
            // Undo the last decision's choice and resume from there, so the search continues with
            // that decision's next choice.
            m_currentDecision = m_lastDecision;
            RestoreDecision(m_currentDecision);
            return Solve();
        }

        /// <summary>
        /// Used by the decisions to record a change to be undone if
        /// a choice fails.
        /// </summary>
        /// <param name="change">A ChangeRecord that has an Undo() method</param>
        public void AddChangeRecord(ICyChangeRecord change)
        {
            m_undoStack.Add(change);
        }

        public int Backtracks
        {
            get { return m_backtracks; }
        }

        #endregion // Public Methods

        #region Private Methods

        /// <summary>
        /// Make a decision using the object's MakeDecision() method,
        /// but save the info required to undo it.
        /// </summary>
        /// <param name="decision">A Decision object</param>
        /// <returns>The return from the decision's MakeDecision() method</returns>
        private Status MakeDecision(CyDecision decision)
        {
            // The marks are taken before the call, so decisions and change records added by
            // MakeDecision lie above them and are removed by RestoreDecision.
            decision.m_lastDecision = m_decisions.Count;
            decision.m_undoStackPtr = m_undoStack.Count;
            return decision.MakeDecision(this);
        }

        /// <summary>
        /// undo any decisions made since decision was last made.
        /// </summary>
        /// <param name="decision">Typical the decision in error</param>
        private void RestoreDecision(CyDecision decision)
        {
            // undo any decisions made since this one was last made.
            while (m_decisions.Count > decision.m_lastDecision)
            {
                // Removes the newest decision first, moving m_lastDecision back so it never refers
                // to a removed node.
                CyDecision d = m_decisions[m_decisions.Count - 1];
                if (d == m_lastDecision)
                {
                    m_lastDecision = d.Previous;
                }
                d.Unlink();
                m_decisions.RemoveAt(m_decisions.Count - 1);
            }
            while (m_undoStack.Count > decision.m_undoStackPtr)
            {
                ICyChangeRecord change = m_undoStack[m_undoStack.Count - 1];
                // Each record is popped before its Undo runs, and records are undone newest first.
                m_undoStack.RemoveAt(m_undoStack.Count - 1);
                change.Undo();
            }
        }

        private Status CheckForRestrictedDecisions()
        {
            CyDecision decision = m_currentDecision.Next;
            while (decision != null)
            {
                Status result = decision.MakeIfRestricted(this);
                switch (result)
                {
                    case Status.Exhausted:
                        return Status.Exhausted;
                    case Status.SolutionFound:
                        // This restricted decision updates the linked list of
                        // successful decisions.  Start over at the first decision.
                        decision = m_currentDecision;
                        // The following statement advances to m_currentDecision.Next, so the scan
                        // restarts at the first decision after the current one. A Searching result
                        // simply moves on to the next decision.
                        break;
                }
                decision = decision.Next;
            }
            return Status.SolutionFound;
        }

        #endregion // Private Methods
    }
}
