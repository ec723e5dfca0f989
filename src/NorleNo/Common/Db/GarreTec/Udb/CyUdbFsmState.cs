using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.GdeGfxlib;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.InteropServices;
namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// CyUdbFsmState
    /// - Config: persisted setings
    /// - UI: manual layout info
    /// - Transient: computed
    /// </summary>
    [CySerializable(Version = 2)]
    [CyTypeMapper]
    [Guid("931445EB-DDFF-462f-8A1B-104785A4166B")]
    public class CyUdbFsmState : CyUdbItem<CyUdbFsmState>, ICyUdbNamedEntity, ICyDocLocCreator, ICyUdbFsmState, ICyUdbFsmGraphNode
    {
      #region Constants

        // prefix for default state name when none is assigned
        public const string DEFAULT_STATE_PREFIX = "State_";

        // prefix for default state machine name when none is assigned and the state is a start state
        public const string DEFAULT_MACHINE_PREFIX = "StateMachine_";

        // known names
        public static readonly GarreTecName UnknownEffectiveName = new GarreTecName("<unknown>");
        public const string FSM_NO_START_STATE = "<unknown>";
        public const string FSM_MULTIPLE_START_STATES = "<multiple>";
        public const uint FSM_RESET_STATE_ENCODING = 0;

      #endregion

      #region Members

        // Config: Unique id of state instance
        private string m_uniqueId;

        // Config: Name of state
        private GarreTecName m_stateName;

        // Config: Name of state machine from which to derive the AHDL localparam and logic vector names.
        // State encodings may be dynamically assigned by config changes so they should not appear in the names.
        private GarreTecName m_userMachineName;

        // Config: Name of state machine for which this state has been assigned

        private GarreTecName m_derivedMachineName;
        // Config: "Is this the first state?"
        private bool m_isStartState;

        // Config: reset condition
        private CyUdbExpr m_resetCondition;

        // Config: show/hide the state body assignments
        private bool m_showAssignments;

        // Config: AHDL statements within state body
        private CyVector<CyUdbNamedExpr> m_exprs;
        
        // Bug in the hex conversion mechanism is causing failure to gen
        // adequate output. Track this and normalize upon load.
        private readonly CyVerilogInt m_encoding;
        private string m_encodingExpr;

        // Bug in DB handling of attributes with expression references is 
        // causing failure to save correct values. Keep an extra copy of the
        // expression to fix that.
        private object m_breakCreator30;

        // Transient: configured inbound transitions (which transitions state or are inbound wraparounds of same state)
        private readonly CyHashSet<String> m_inboundTransitionIds;

        // Transient: configured outbound transitions (which transitions start in state or are outbound wraparounds of same state)
        private readonly CyHashSet<String> m_outboundTransitionIds;

        // Transient: configured outbound transitions sorted in the order in which they are defined
        private readonly CyVector<String> m_outboundTransitionsInOrder;

      #endregion

      #region Serialization
      #region Config: encoding

        // Properly configure the proper encoding as an expression.
        // Note that this is expressed as a string so it can be parameterized
        // but it is normalized to binary for compatibility with other views
        // that may not completely support verilog constant syntax.
        public string UniqueId
        {
            get { return m_uniqueId; }
            // The setter only checks that the value is not null. It never stores it, so assigning
            // a value leaves the id as it was.
            set { Contract.Requires(value != null); }
        }

        public string EncodingExpr
        {
            // Always returns the expression in binary form, whatever format it was stored in. The
            // setter keeps the raw text unchanged.
            get { return CyVerilogInt.NormalizeVerilogInt(m_encodingExpr, CyVerilogInt.CyFormat.Bin); }
            set { m_encodingExpr = value; OnDataChanged(); }
        }
        
        public CyVerilogInt Encoding
        {
            // Evaluated from the raw expression on every read, so interpolated parameters follow
            // the current model.
            get { return InterpolateAndCreateInt(m_encodingExpr); }
        }

        // Serialization fixup
        [CyOnBeforeSerializationV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void OnBeforeSerialize(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);

            // make sure state encoding doesn't get lost
            if (UdbModel != null)
            {
                // Copies the width and raw value that the current expression evaluates to into the
                // stored encoding field, so a reader that only knows that field still gets the
                // encoding.
                m_encoding.Width = Encoding.Width;
                m_encoding.Value = Encoding.RawValue;

                // A helper object is saved only when the expression uses interpolation. Without a
                // model it is always saved, because the expression cannot be evaluated.
                if (InterpolationUsed(m_encodingExpr))
                {
                    m_breakCreator30 = new CyBreakCreator30();
                    ZalroVio.SuppressUnused(m_breakCreator30);
                }
                else
                {
                    m_breakCreator30 = null;
                }
            }
            else
            {
                m_breakCreator30 = new CyBreakCreator30();
            }
        }

        // Serialization fixup
        [CyOnDeserializationFixupV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);

            // normalize
            if (oldCD.Version < 2)
            {
                m_encodingExpr = m_encoding.ToString(CyVerilogInt.CyFormat.Bin);
            }
        }


      #endregion Config: encoding
      #region Transient: fsm info

        // configured inbound transitions (which transitions state or are inbound wraparounds of same state)
        public IEnumerable<CyUdbFsmTransition> InboundTransitions
        {
            get
            {
                foreach (string id in InboundTransitionIds)
                {
                    // No null check here, unlike the outbound walk. An id the model cannot resolve
                    // yields null.
                    yield return UdbModel.GetTransitionByUniqueId(id);
                }
            }
        }
        public IEnumerable<String> InboundTransitionIds
        {
            get { return m_inboundTransitionIds; }
        }

        // configured outbound transitions (which transitions start in state or are outbound wraparounds of same state)
        public IEnumerable<CyUdbFsmTransition> OutboundTransitions
        {
            get
            {
                // Walks the ordered list, not the set, so callers see transitions in definition
                // order. Ids with no transition in the model, or whose start state is not this
                // state, are skipped.
                foreach (var id in m_outboundTransitionsInOrder)
                {
                    CyUdbFsmTransition trans = UdbModel.GetTransitionByUniqueId(id);
                    if (trans != null && trans.IsValidStartState(UniqueId))
                    {
                        yield return trans;
                    }
                }
            }
        }
      
      #endregion Transient: fsm info
      #region Transient: fsm graph node interface

        public void ConnectivityExtractionBegin()
        {
            // Only inbound links are cleared when extraction begins. Outbound ids build up across
            // runs, and the set keeps them from repeating.
            m_inboundTransitionIds.Clear();
            return;
        }
        public void ConnectivityExtractionNotifyInboundTransition(CyUdbFsmTransition trans)
        {
            m_inboundTransitionIds.Add(trans.UniqueId);
            return;
        }
        public void ConnectivityExtractionNotifyOutboundTransition(CyUdbFsmTransition trans)
        {
            // The set check stops a transition reported twice from appearing twice in the ordered
            // list.
            if (!m_outboundTransitionIds.Contains(trans.UniqueId))
            {
                m_outboundTransitionIds.Add(trans.UniqueId);
                m_outboundTransitionsInOrder.Add(trans.UniqueId);
            }

            return;
        }
        IEnumerable<ICyUdbFsmGraphEdge> ICyUdbFsmGraphNode.OutboundTransitions
        {
            get
            {
                foreach (var fsmTransition in OutboundTransitions)
                {
                    yield return fsmTransition;
                }
            }
        }

      #endregion Transient: fsm graph node interface

      
      #endregion Serialization


      #region Constructors

        protected CyUdbFsmState(CyArchiver ar)
            : base(ar)
        {
        }

        public CyUdbFsmState(CyUdbModel model, String stateName, bool isStartState, CyUdbFsmStateShape shape)
            : base(shape, model)
        {
            // Init config
            m_uniqueId = Guid.NewGuid().ToString();
            ShapeName = model.GetAvailableShapeName();
            m_stateName = new GarreTecName(stateName);
            m_userMachineName = new GarreTecName(DEFAULT_MACHINE_PREFIX + "1");
            m_derivedMachineName = UnknownEffectiveName;
            m_isStartState = isStartState;
            // A new state's reset condition defaults to a constant 1-bit zero.
            m_resetCondition = new CyUdbExpr(this, "1'b0", CyUdbNameSrc.FsmStateReset);
            m_exprs = new CyVector<CyUdbNamedExpr>();
            m_showAssignments = true;

            // The default encoding is 1 bit wide with value 0, which gives the binary expression
            // built on the next line.
            m_encoding = new CyVerilogInt(1, 0);
            m_encodingExpr = m_encoding.ToString(CyVerilogInt.CyFormat.Bin);

            // Init transient
            m_inboundTransitionIds = new CyHashSet<String>();
            m_outboundTransitionIds = new CyHashSet<String>();
            m_outboundTransitionsInOrder = new CyVector<string>();
        }

        public CyUdbFsmState(CyUdbFsmState src)
            : base(src)
        {
            // deep copy config fields
            m_uniqueId = src.m_uniqueId;
            m_stateName = new GarreTecName(src.m_stateName);
            m_userMachineName = new GarreTecName(src.m_userMachineName);
            // The derived name is not copied. It is reset to unknown until it is computed again.
            m_derivedMachineName = UnknownEffectiveName;
            m_isStartState = src.m_isStartState;
            m_resetCondition = src.m_resetCondition == null ? null : new CyUdbExpr(this, src.m_resetCondition.Expression, CyUdbNameSrc.FsmStateReset);
            m_showAssignments = src.m_showAssignments;
            // Each assignment is rebuilt with this state as its owner, so the copy shares no
            // expression objects with the source.
            m_exprs = new CyVector<CyUdbNamedExpr>(src.m_exprs.Count);
            foreach (var expr in src.m_exprs) m_exprs.Add(new CyUdbNamedExpr(expr, this));

            // copy other transient fields
            m_inboundTransitionIds = new CyHashSet<String>();
            m_outboundTransitionIds = new CyHashSet<String>();
            m_outboundTransitionsInOrder = new CyVector<string>();
            foreach (var id in src.m_outboundTransitionsInOrder)
            {
                m_outboundTransitionIds.Add(id);
                m_outboundTransitionsInOrder.Add(id);
            }

            m_encoding = new CyVerilogInt(src.m_encoding.Width, src.m_encoding.RawValue);
            m_encodingExpr = src.m_encodingExpr;
        }
      #endregion

      #region Config Accessors

        public void PushConfig(ICyUdbFsmState dst)
        {
            dst.SetStateName(StateName.CanonicalName);
            dst.UniqueId = UniqueId;
            dst.IsStartState = IsStartState;
            dst.ResetCondition = ResetCondition;
            dst.SetUserMachineName(UserMachineName.CanonicalName);
            dst.SetDerivedMachineName(EffectiveMachineName.CanonicalName);
            dst.SetExpressions(Expressions);
            dst.EncodingExpr = EncodingExpr;
            dst.SetOutboundTransitionOrder(m_outboundTransitionsInOrder);
            dst.ShowAssignments = ShowAssignments;

            dst.PushComplete();
        }

        public void PullConfig(ICyUdbFsmState src)
        {
            SetStateName(src.StateName.CanonicalName);
            IsStartState = src.IsStartState;
            // The reset condition and user machine name are pulled only for a start state. For
            // other states they are left as they were.
            if (IsStartState)
            {
                ResetCondition = src.ResetCondition;
                SetUserMachineName(src.UserMachineName.CanonicalName);
            }
            SetExpressions(src.Expressions);
            EncodingExpr = src.EncodingExpr;
            // Setting values above already pushed to the shape several times. The final call
            // pushes the complete state once more.
            SetOutboundTransitionOrder(src.OutboundTransitionIdsInOrder);
            ShowAssignments = src.ShowAssignments;

            OnDataChanged();
        }

        protected void OnDataChanged()
        {
            PushConfig(Shape);
            return;
        }

        // Graphics
        public CyUdbFsmStateShape Shape
        {
            get { return GdeShape.Shape as CyUdbFsmStateShape; }
        }

        // Config: name of this state
        public GarreTecName StateName
        {
            get { return m_stateName; }
        }
        public void SetStateName(String name)
        {
            m_stateName = GarreTecName.CreateWithNewBaseName(m_stateName, name);
            OnDataChanged();
            return;
        }

        // Config: name of the state machine for which this state is part (may be unknown)
        public GarreTecName EffectiveMachineName
        {
            get
            {
                // A start state names its own machine. Every other state reports the name derived
                // for it, which may be "<unknown>".
                return m_isStartState ? m_userMachineName : m_derivedMachineName;
            }
        }

        /// <summary>
        /// Config: name of the user state machine from which to derive the AHDL localparam
        /// and logic vector names. State encodings may be dynamically assigned by config
        /// changes so they should not appear in the names.
        /// </summary>
        public GarreTecName UserMachineName
        {
            get { return m_userMachineName; }
        }
        public void SetUserMachineName(String name)
        {
            m_userMachineName = GarreTecName.CreateWithNewBaseName(m_userMachineName, name);
            OnDataChanged();
            return;
        }

        /// <summary>
        /// Config: name of the derived state machine for which is this state is a part. This must only
        /// be set by CyUdbFsm.ComputeFsmSemantics() in order to maintain automatic consistency.
        /// </summary>
        public GarreTecName DerivedMachineName
        {
            get { return m_derivedMachineName; }
        }
        public void SetDerivedMachineName(String name)
        {
            m_derivedMachineName = GarreTecName.CreateWithNewBaseName(DerivedMachineName, name);
            OnDataChanged();
            return;
        }

        // Config: if this state is chosen to COMPLETELY initialize the state machine by virtue of
        // re-setting the state register
        public bool IsStartState
        {
            get { return m_isStartState; }
            set { m_isStartState = value; OnDataChanged(); }
        }

        // Config: reset condition
        public CyUdbExpr ResetCondition
        {
            get { return m_resetCondition; }
            // The incoming expression is copied and bound to this state. A null clears the
            // condition. Unlike the other setters, this one does not push to the shape.
            set { m_resetCondition = value == null? value : new CyUdbExpr(this, value.Expression, CyUdbNameSrc.FsmStateReset); }
        }

        // Config: show/hide the state body assignments
        public bool ShowAssignments
        {
            get { return m_showAssignments; }
            // Pushes to the shape directly rather than through the change hook, with the same
            // effect.
            set { m_showAssignments = value; PushConfig(Shape); }
        }

        // Config: AHDL statements within state body
        public IEnumerable<CyUdbNamedExpr> Expressions
        {
            get { return m_exprs; }
        }
        public int ExpressionCount
        {
            get { return m_exprs.Count; }
        }
        public void SetExpressions(IEnumerable<CyUdbNamedExpr> exprs)
        {
            m_exprs = new CyVector<CyUdbNamedExpr>();
            foreach (CyUdbNamedExpr expr in exprs)
            {
            // Each expression is rebuilt under this state's ownership instead of keeping the
            // caller's objects.
            m_exprs.Add(new CyUdbNamedExpr(this, expr.Name.CanonicalName, expr.Expression, expr.Src));
            }
            OnDataChanged();
            return;
        }

        // Transient: configured outbound transitions sorted in the order in which they are defined
        public IEnumerable<String> OutboundTransitionIdsInOrder
        {
            get { return m_outboundTransitionsInOrder; }
        }
        
        // see also CyUdbModel.SetConnectivity()
        // Sets transitive edges on BOTH states (normal) and transitions (wraparound)
        public void SetInboundTransitions(IEnumerable<string> inboundTransitions)
        {
            // Replaces the inbound set outright, so the state keeps no inbound link the caller
            // does not list.
            m_inboundTransitionIds.Clear();
            m_inboundTransitionIds.UnionWith(inboundTransitions);
            return;
        }

        public void SetOutboundTransitionOrder(IEnumerable<string> outboundTransitionsInOrder)
        {
            // Replaces only the ordered list. The outbound id set is left unchanged.
            m_outboundTransitionsInOrder.Clear();
            m_outboundTransitionsInOrder.AddRange(outboundTransitionsInOrder);
            return;
        }
        public void PushComplete()
        {
            return;
        }

      #endregion Config Accessors
      #region UI Accessors

      #endregion UI Accessors

      #region Clone & Paste

        public override ICyUndoObj CopyForUndo()
        {
            return new CyUdbFsmState(this);
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
            // Assumes the host is the model. Any other host gives null here.
            var model = host as CyUdbModel;
            model.RemoveFsmState(this);

            return;
        }

        protected override CyErr _pasteIntoTarget(ICyPasteTarget tgt, CyNameChangeMap nameMap, CyPasteType type)
        {
            CyErr result = base._pasteIntoTarget(tgt, nameMap, type);
            // The state is fixed up and then added to the model, so its links and id are settled
            // before the model sees it.
            if (result.IsOk)
            {
                // do fixup
                PostDeserializeFixup(CyFixup.Paste);

                // hook us in
                UdbModel.AddFsmState(this);
            }
            return result;
        }

        // Code that must run after binary serialization (such as clone or load)
        internal void PostDeserializeFixup(CyFixup type)
        {
            // Only a paste prunes links to transitions the model does not hold. The id set is then
            // rebuilt from the ordered list, so both stay in step and keep the defined order.
            if (type == CyFixup.Paste)
            {
                // Re-configure our links to non-existent transitions.
                // Since we're doing a full paste each pulled directly from a
                // shared model, never have to worry about links to missing states.
                foreach (var id in m_outboundTransitionIds)
                {
                    if (UdbModel.GetTransitionByUniqueId(id) == null)
                    {
                        m_outboundTransitionsInOrder.Remove(id);
                    }
                }

                m_outboundTransitionIds.Clear();
                m_outboundTransitionIds.UnionWith(m_outboundTransitionsInOrder);
            }

            // a pasted state gets a fresh id if its id is already in use
            if (type == CyFixup.Paste && UdbModel.GetStateByUniqueId(UniqueId) != null)
            {
                m_uniqueId = Guid.NewGuid().ToString();
            }

            OnDataChanged();
        }

      #endregion

        void ICyUdbNamedEntity.CreateLegalHdlNames(CyUdbModel model)
        {
            // An empty name becomes the bare prefix, which the next line then checks against the
            // model like any other name.
            if (String.IsNullOrEmpty(StateName.CanonicalName)) SetStateName(DEFAULT_STATE_PREFIX);
            // A name the model already uses is replaced with a free one built from the same
            // prefix.
            if (!model.IsAvailableHdlName(StateName.BaseName)) SetStateName(model.GetAvailableHdlName(CySsModel.GetPrefix(StateName.BaseName), 0));
            if (String.IsNullOrEmpty(UserMachineName.CanonicalName)) SetUserMachineName(DEFAULT_MACHINE_PREFIX);
            if (!model.IsAvailableHdlName(UserMachineName.BaseName)) SetUserMachineName(model.GetAvailableHdlName(CySsModel.GetPrefix(UserMachineName.BaseName)));
        }

        IEnumerable<CyUdbHdlName> ICyUdbNamedEntity.GetHdlNames()
        {
            yield return new CyUdbHdlName(StateName, CyUdbNameSrc.FsmState, true);
            // Only a start state reports a machine name, because other states take theirs from the
            // derived value.
            if (IsStartState) yield return new CyUdbHdlName(EffectiveMachineName, CyUdbNameSrc.FsmState, true);
            foreach (var expr in Expressions) yield return new CyUdbHdlName(expr.Name, CyUdbNameSrc.FsmAssign, true);
        }

        bool ICyUdbNamedEntity.IsSelected 
        { 
            get { return Shape.Selected; }
        }
    }
}
