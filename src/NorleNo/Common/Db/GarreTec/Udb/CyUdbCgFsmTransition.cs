/*
 * Links code-generation FSM states through transitions. As it is constructed, each transition
 * appends itself to the outbound list of every start state and the inbound list of every end
 * state. Its condition and named expressions are read through from the source transition, and each
 * named expression is declared as a reg.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    internal class CyUdbCgFsmTransition : CyUdbCodeGenItem<CyUdbFsmTransition>, ICyUdbSignalDecl, ICyUdbFsmGraphEdge
    {
        IEnumerable<CyUdbDeclaredSignal> ICyUdbSignalDecl.WireDecls
        {
            get
            {
                foreach (CyUdbNamedExpr expr in m_src.Expressions)
                {
                    yield return new CyUdbDeclaredSignal(expr.Name, null, CyUdbSignalType.REG);
                }
            }
        }

        public ISet<CyUdbCgFsmState> StartStates { get; private set; }
        public ISet<CyUdbCgFsmState> EndStates { get; private set; }

        /// <summary>
        /// Copies into a new list on each read, so callers get a snapshot that later changes to
        /// EndStates do not alter.
        /// </summary>
        IEnumerable<ICyUdbFsmGraphNode> ICyUdbFsmGraphEdge.EndStates
        {
            get
            {
                List<ICyUdbFsmGraphNode> retList = new List<ICyUdbFsmGraphNode>();
                foreach (CyUdbCgFsmState state in EndStates)
                {
                    retList.Add(state);
                }
                return retList;
            }
        }

        public CyUdbExpr Transition { get { return m_src.Transition; } }
        public IEnumerable<CyUdbNamedExpr> Expressions { get { return m_src.Expressions; } }

        public CyUdbCgFsmTransition(CyUdbFsmTransition src, ISet<CyUdbCgFsmState> startStates
                , ISet<CyUdbCgFsmState> endStates, CyUdbModel model)
            : base(src, model)
        {
            StartStates = startStates;
            EndStates = endStates;
            
            // Make temporary connections to translate graphs
            foreach (CyUdbCgFsmState state in startStates)
            {
                state.OutboundTransitions.Add(this);
            }
            foreach (CyUdbCgFsmState state in endStates)
            {
                state.InboundTransitions.Add(this);
            }
        }
    }
}
