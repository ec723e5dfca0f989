using System.Collections.Generic;
using NorleNo.Common.Base;
using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// One transition of the state machine, holding its condition, its assignments, its probability
    /// and the ids of the states it connects. Copies keep the same unique id, so an undo copy
    /// stands for the same transition.
    /// </summary>
    [CyTypeMapper]
    [Guid("9F69AE74-E687-48ed-A30B-107D6379AAE2")]
    [CySerializable(Version = 1)]
    public class CyUdbFsmTransition : CyUdbItem<CyUdbFsmTransition>, ICyUdbNamedEntity, ICyDocLocCreator, ICyUdbFsmGraphEdge
    {
        private string m_uniqueId; // cannot be serialized in archiver due to version so this will be explicitly serialized
        private CyUdbExpr m_transition;
        private CyVector<CyUdbNamedExpr> m_exprs;

        private double m_transitionProbability;

        // the Start and End states which this transition point connects to
        // this calculated data (just like the Shape) is used to allow external clients the ability to ask it interesting things
        // used currently for conformance rule query by clients
        private readonly CyHashSet<string> m_startStates;
        public CyUdbFsmState FirstStartState
        {
            get
            {
                // Returns the state for whichever id the set yields first, or null when no start
                // state is recorded or the id no longer resolves.
                foreach (var id in m_startStates)
                {
                    return this.UdbModel.GetStateByUniqueId(id);
                }

                return null;
            }
        }

        public IEnumerable<string> StartStateIds
        {
            get { return m_startStates; }
        }

        private readonly CyHashSet<string> m_endStates;
        public CyUdbFsmState FirstEndState
        {
            get
            {
                // Same rule as FirstStartState, applied to the end states.
                foreach (var id in m_endStates)
                {
                    return this.UdbModel.GetStateByUniqueId(id);
                }

                return null;
            }
        }

        public IEnumerable<string> EndStateIds
        {
            get { return m_endStates; }
        }

        protected CyUdbFsmTransition(CyArchiver ar) : base(ar)
        {
        }

        // used for creating new transitions
        public CyUdbFsmTransition(string expr, CyUdbFsmTransitionShape shape, CyUdbModel model) : base(shape, model)
        {
            m_uniqueId = Guid.NewGuid().ToString();
            m_transition = new CyUdbExpr(this, expr, CyUdbNameSrc.FsmState);
            m_exprs = new CyVector<CyUdbNamedExpr>();
            m_transitionProbability = 0.5;
            m_startStates = new CyHashSet<string>();
            m_endStates = new CyHashSet<string>();
        }

        public CyUdbFsmTransition(CyUdbFsmTransition src) : base(src)
        {
            m_uniqueId = src.m_uniqueId;
            m_transition = new CyUdbExpr(src.m_transition, this);
            m_exprs = new CyVector<CyUdbNamedExpr>(src.m_exprs.Count);
            m_transitionProbability = src.m_transitionProbability;
            foreach (CyUdbNamedExpr ne in src.m_exprs)
            {
                m_exprs.Add(new CyUdbNamedExpr(ne, this));
            }
            // Connectivity is not copied. It stays empty until the next extraction pass refills
            // it.
            m_startStates = new CyHashSet<string>();
            m_endStates = new CyHashSet<string>();
        }

        // used during the extraction to notify the transition what State neighbors it has to build properties
        // Keep in mind that states do not extract transitions, the transitions extract their neighboring States
        // and provide a list to the state of them.  Hence the states can deregiser themselves by just clearing their lists
        // and forcing transitions to re-add themselves if still extracted
        
        public string UniqueId { get { return m_uniqueId; } }
        
        public void ConnectivityExtractionBegin()
        {
            // This must run at the start of each extraction pass, before any notify call.
            // Otherwise states from earlier passes would linger.
            m_startStates.Clear();
            m_endStates.Clear();
        }

        public void ConnectivityExtractionNotifyStartState(CyUdbFsmState state)
        {
            // Because this is a set, a state reported twice is kept only once.
            m_startStates.Add(state.UniqueId);
        }

        public void ConnectivityExtractionNotifyEndState(CyUdbFsmState state)
        {
            m_endStates.Add(state.UniqueId);
        }
        
        /// <summary>
        /// Answers only from the last extraction pass.
        /// </summary>
        public bool IsValidStartState(string startStateUniqueId)
        {
            return m_startStates.Contains(startStateUniqueId);
        }

        // simple wrapper
        public CyUdbFsmTransitionShape Shape
        {
            get
            {
                return GdeShape.Shape as CyUdbFsmTransitionShape;
            }
        }

        // the complementary operation to PullConfig
        // simply pushes out the current configuration to the shape so when the UI redraws, it has the current properties
        public void PushConfig(ICyUdbTransition dst)
        {
            dst.SetExpressions(Expressions);
            dst.Transition = this.Transition;
            dst.PushComplete();
        }
        // the complementary operation to PushConfig
        // simply pushes our local properties into this uETR object
        public void PullConfig(ICyUdbTransition src)
        {
            Transition = src.Transition;
            SetExpressions(src.Expressions);
            
            // drive properties back to shape
            PushConfig(Shape);
        }

        #region Transition
        public CyUdbExpr Transition
        {
            get { return m_transition; }
            // Only the expression text is taken. A new expression owned by this transition is
            // built from it.
            set { m_transition = new CyUdbExpr(this, value.Expression, CyUdbNameSrc.Fsm); }
        }

        public double TransitionProbability
        {
            get { return m_transitionProbability; }
            set
            {
                m_transitionProbability = value;
            }
        }
        #endregion

        #region Expressions
        public int ExpressionCount
        {
            get { return m_exprs.Count; }
        }

        public IEnumerable<CyUdbNamedExpr> Expressions
        {
            get { return m_exprs; }
        }

        public void SetExpressions(IEnumerable<CyUdbNamedExpr> exprs)
        {
            // A new vector is built before reading the input, so passing this transition's own
            // Expressions still works. Enumerables handed out earlier keep the old contents.
            m_exprs = new CyVector<CyUdbNamedExpr>();
            foreach (CyUdbNamedExpr ne in exprs)
            {
                // Each assignment is rebuilt with this transition as owner, so the caller's
                // objects are never shared.
                m_exprs.Add(new CyUdbNamedExpr(this, ne.Name.CanonicalName, ne.Expression, ne.Src));
            }
            PushConfig(Shape);
        }

        public void PushComplete() { /* no op, is used for underlying SDK transition in undo/redo */ }

        #endregion
        public override ICyUndoObj CopyForUndo()
        {
            return new CyUdbFsmTransition(this);
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
            // The host must be a CyUdbModel; any other host leaves p null and the next line
            // throws.
            CyUdbModel p = host as CyUdbModel;
            p.RemoveFsmTransition(this);
        }

        protected override CyErr _pasteIntoTarget(ICyPasteTarget tgt, CyNameChangeMap nameMap, CyPasteType type)
        {
            CyErr err = base._pasteIntoTarget(tgt, nameMap, type);
            if (err.IsOk)
            {
                // Runs before the transition is added to the model, so the id check cannot find
                // this transition itself. A hit means another transition already holds the id.
                PostDeserializeFixup(CyFixup.Paste);
                this.UdbModel.AddFsmTransition(this);
            }
            return err;
        }

        internal void PostDeserializeFixup(CyFixup type)
        {
            if (type == CyFixup.Paste)
            {
                // make sure unique ID is really unique in model
                if (this.UdbModel.GetTransitionByUniqueId(this.UniqueId) != null)
                {
                    // generate a new unique ID since the old one collides with an existing one
                    m_uniqueId = Guid.NewGuid().ToString();
                }
            }
            // Runs for every fixup type, not only for paste.
            PushConfig(this.Shape);
        }

        #region ICyUdbNamedEntity Implementation

        void ICyUdbNamedEntity.CreateLegalHdlNames(CyUdbModel model)
        {
            // by design there are no legal HDL names required for a transition
            // so do nothing
        }

        IEnumerable<CyUdbHdlName> ICyUdbNamedEntity.GetHdlNames()
        {
            foreach (CyUdbNamedExpr ne in m_exprs)
            {
                // One HDL name per assignment, in assignment order.
                yield return new CyUdbHdlName(ne.Name, CyUdbNameSrc.FsmAssign, true);
            }
        }
        bool ICyUdbNamedEntity.IsSelected
        {
            get { return this.Shape.Selected; }
        }

        #endregion

        #region ICyUdbFsmGraphEdge Implementation

        IEnumerable<ICyUdbFsmGraphNode> ICyUdbFsmGraphEdge.EndStates
        {
            get
            {
                foreach (string endState in m_endStates)
                {
                    var state = this.UdbModel.GetStateByUniqueId(endState);
                    // Ids whose state no longer exists in the model are skipped.
                    if (state != null)
                    {
                        yield return state;
                    }
                }
            }
        }

        #endregion
    }
}
