namespace NorleNo.Common.Db.GarreTec.Udb
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Xml;
    using NorleNo.Common.Base;
    using NorleNo.Common.GdeGfxlib;
    using NorleNo.Common.ProjMgmt.Library;
    using NorleNo.Common.ProjMgmt.Model;
    using NorleNo.Extensions.Common;
    using NorleNo.Extensions.Gde;
    using NorleNo.Framework;

    /// <summary>
    /// Main model for the UDB editor
    /// </summary>
    [Guid("6B3B409A-1A6E-40ec-B659-CBA85B853311")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 2)]
    public class CyUdbModel : CySsModel, ICyUndoHost<CyUdbInput>, ICyUndoHost<CyUdbOutput>, ICyUndoHost<CyUdbVariable>, ICyUndoHost<CyUdbDatapath>, ICyUndoHost<CyUdbControlReg>, ICyUndoHost<CyUdbStatusReg>, ICyUndoHost<CyUdbStatusIntReg>, ICyUndoHost<CyUdbCount7>, ICyUndoHost<CyUdbFsmState>, ICyUndoHost<CyUdbFsmTransition>, ICyParamsDocument, ICyComponentUpdateDocument, ICyRfrReceivingClient
    {
        #region Constants

        /// <summary>
        /// Name of the clock input that exists by default.
        /// </summary>
        public const string CLOCK_INPUT = "clock";

        /// <summary>
        /// Prepended to the actual error message if the model fails to generate verilog.
        /// </summary>
        public const string VERILOG_GENERATION_FAILED = "// Errors were encountered while generating verilog. See the notice list for more details.";

        /// <summary>
        /// Interval to space out the auxillary control datapaths, each interval is one AUX_CTL_DP
        /// </summary>
        private const int AUX_CTL_DP_INTERVAL = 8;

        /// <summary>
        /// Clock port is always a canonical name so cache it.
        /// </summary>
        public static readonly GarreTecName CLOCK_NAME = new GarreTecName(CLOCK_INPUT);

        /// <summary>
        /// Style to use for drawing symbols in the code sheet.
        /// </summary>
        public static readonly CyStyle EditingStlye = new CyStyle(new Pen(Color.Black, 0), null);

        #endregion

        #region Fields

        /// <summary>
        /// Input variables to this component.
        /// </summary>
        private readonly CyVector<CyUdbInput> m_inputs;

        /// <summary>
        /// Output variables to this component.
        /// </summary>
        private readonly CyVector<CyUdbOutput> m_outputs;

        /// <summary>
        /// Variables defined by the user for this component.
        /// </summary>
        private readonly CyVector<CyUdbVariable> m_variables;

        /// <summary>
        /// Datapath blocks that contain the ALU/FIFO/A1,A0/D1,D0/F1,F0 registers
        /// </summary>
        private readonly CyVector<CyUdbDatapath> m_datapaths;

        /// <summary>
        /// Control registers
        /// </summary>
        private readonly CyVector<CyUdbControlReg> m_controlRegs;

        /// <summary>
        /// Status Registers
        /// </summary>
        private readonly CyVector<CyUdbStatusReg> m_statusRegs;

        /// <summary>
        /// StatusInt Registers
        /// </summary>
        private readonly CyVector<CyUdbStatusIntReg> m_statusIntRegs;

        /// <summary>
        /// Count7s
        /// </summary>
        private readonly CyVector<CyUdbCount7> m_count7s;

        /// <summary>
        /// FSM States
        /// </summary>
        private readonly CyDictionary<string, CyUdbFsmState> m_fsmStates;

        /// <summary>
        /// FSM Transitions
        /// </summary>
        private readonly CyDictionary<string, CyUdbFsmTransition> m_fsmTransitions;

        /// <summary>
        /// Provide unique names for the file.
        /// </summary>
        [CyNonSerializable]
        private CyExtraNameProvider m_codegenAutoNames;

        /// <summary>
        /// Instance that provides expression evaluation during editing and codegen
        /// </summary>
        [CyNonSerializable]
        private ICyExprContext m_evalContext;

        /// <summary>
        /// Params used for evaluations.
        /// </summary>
        [CyNonSerializable]
        private CyParamSet m_params;

        #endregion

        #region Properties

        /// <summary>
        /// Used to evaluate the expressions in the editor UI
        /// </summary>
        public ICyExprContext EvalContext
        {
            get
            {
                // Since we don't participate in codegen, we can load expressions durring editing with whatever ICyExprContext we want.
                if (m_evalContext == null)
                {
                    CyUdbModelProxyHost host = new CyUdbModelProxyHost(this);
                    CyInstBindContext context = host.EvalContext;
                    PopulateFormalsFromSymbol(host, context);
                    ICyExprContext annotationChain = new CySchematicAnnotationChain(host, context);
                    return annotationChain;
                }

                return m_evalContext;
            }
        }

        /// <summary>
        /// Gets the params used for this model.
        /// </summary>
        public CyParamSet Params
        {
            get { return m_params; }
        }

        /// <summary>
        /// Gets the UDB model itself.
        /// </summary>
        public CySsModel SsModel
        {
            get { return this; }
        }

        #endregion

        /// <summary>
        /// Deserializer constructor.
        /// </summary>
        /// <param name="ar"></param>
        protected CyUdbModel(CyArchiver ar)
            : base(ar)
        {
            // The deserializer path registers too. Both paths must be matched by Disentangle,
            // which unregisters.
            RegisterForRfrEvents();
        }

        /// <summary>
        /// Constructor that must be called by <see cref="CyEditorFactoryBase.OpenNewDoc"/>
        /// </summary>
        /// <param name="blockName"></param>
        /// <param name="project"></param>
        /// <param name="canonicalName"></param>
        public CyUdbModel(string blockName, ICyComponentManager project, string canonicalName) 
            : base(blockName, project, canonicalName)
        {
            m_inputs = new CyVector<CyUdbInput>();
            m_outputs = new CyVector<CyUdbOutput>();
            m_variables = new CyVector<CyUdbVariable>();
            m_datapaths = new CyVector<CyUdbDatapath>();
            m_controlRegs = new CyVector<CyUdbControlReg>();
            m_statusRegs = new CyVector<CyUdbStatusReg>();
            m_statusIntRegs = new CyVector<CyUdbStatusIntReg>();
            m_count7s = new CyVector<CyUdbCount7>();
            m_fsmStates = new CyDictionary<string, CyUdbFsmState>();
            m_fsmTransitions = new CyDictionary<string, CyUdbFsmTransition>();

            // Add default ports
            AddInput(new CyUdbInput(this, CLOCK_INPUT, true));
            RegisterForRfrEvents();
        }

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        #region Inputs

        /// <summary>
        /// Gets the input variables to this component.
        /// </summary>
        public IEnumerable<CyUdbInput> Inputs
        {
            get { return m_inputs; }
        }

        /// <summary>
        /// Remove the input, undoable.
        /// </summary>
        /// <param name="input"></param>
        public void RemoveInput(CyUdbInput input)
        {
            RemoveInputCommon(input);
            UnsetUndoObj(input);
        }

        /// <summary>
        /// Remove the input from the vector.
        /// </summary>
        /// <param name="input"></param>
        private void RemoveInputCommon(CyUdbInput input)
        {
            // Lets the item record its current position first, so undo can reinsert it at the same
            // index through IndexForUndoRedo.
            input.PrepForUndo(m_inputs);
            m_inputs.Remove(input);
            // The back pointer is cleared only after the item has left the vector.
            input.UdbModel = null;
        }

        /// <summary>
        /// Add the input, undoable.
        /// </summary>
        /// <param name="input"></param>
        public void AddInput(CyUdbInput input)
        {
            // Registered with undo before insertion, the reverse of removal where the undo object
            // is unset last.
            SetUndoObj(input);
            AddInputCommon(input, m_inputs.Count);
        }

        /// <summary>
        /// Insert into the vector
        /// </summary>
        /// <param name="input"></param>
        private void AddInputCommon(CyUdbInput input, int index)
        {
            // The model must be attached before PrepareNamedEntityBeforeAdd, which passes this
            // model in to create legal HDL names.
            input.UdbModel = this;
            PrepareNamedEntityBeforeAdd(input);
            // A negative index means append. Undo restores can pass one.
            if (index < 0)
            {
                index = m_inputs.Count;
            }
            m_inputs.Insert(index, input);
        }

        public CyUdbInput GetInputAt(int index)
        {
            return m_inputs[index];
        }

        internal void InputUp(CyUdbInput item)
        {
            // If the item is not in the list, IndexOf gives -1 and the item ends up inserted at 0.
            int index = m_inputs.IndexOf(item);
            // Clamped so the first item stays first.
            int newIndex = Math.Max(index - 1, 0);
            // Moving is a remove followed by an insert. Names are regenerated on the way back in.
            RemoveInputCommon(item);
            AddInputCommon(item, newIndex);
        }

        internal void InputDown(CyUdbInput item)
        {
            int index = m_inputs.IndexOf(item);
            // Computed before removal. For the last item, Count - 1 equals the post-removal Count,
            // so it is appended and stays last. With 3 items, the item at 1 gets 2; after removal
            // Count is 2, so it is appended.
            int newIndex = Math.Min(index + 1, m_inputs.Count - 1);
            RemoveInputCommon(item);
            AddInputCommon(item, newIndex);
        }

        public int InputCount
        {
            get { return m_inputs.Count; }
        }

        #endregion

        #region Outputs

        /// <summary>
        /// Gets the output variables to this component.
        /// </summary>
        public IEnumerable<CyUdbOutput> Outputs
        {
            get { return m_outputs; }
        }

        /// <summary>
        /// Remove the output, undoable.
        /// </summary>
        /// <param name="output"></param>
        public void RemoveOutput(CyUdbOutput output)
        {
            RemoveOutputCommon(output);
            UnsetUndoObj(output);
        }

        /// <summary>
        /// Remove the output from the vector.
        /// </summary>
        /// <param name="output"></param>
        private void RemoveOutputCommon(CyUdbOutput output)
        {
            output.PrepForUndo(m_outputs);
            m_outputs.Remove(output);
            output.UdbModel = null;
        }

        /// <summary>
        /// Add the output, undoable.
        /// </summary>
        /// <param name="output"></param>
        public void AddOutput(CyUdbOutput output)
        {
            SetUndoObj(output);
            AddOutputCommon(output, m_outputs.Count);
        }

        /// <summary>
        /// Insert into the vector
        /// </summary>
        /// <param name="output"></param>
        private void AddOutputCommon(CyUdbOutput output, int index)
        {
            output.UdbModel = this;
            PrepareNamedEntityBeforeAdd(output);
            if (index < 0)
            {
                index = m_outputs.Count;
            }
            m_outputs.Insert(index, output);
            
        }

        public CyUdbOutput GetOutputAt(int index)
        {
            return m_outputs[index];
        }

        internal void OutputUp(CyUdbOutput item)
        {
            int index = m_outputs.IndexOf(item);
            int newIndex = Math.Max(index - 1, 0);
            RemoveOutputCommon(item);
            AddOutputCommon(item, newIndex);
        }

        internal void OutputDown(CyUdbOutput item)
        {
            int index = m_outputs.IndexOf(item);
            int newIndex = Math.Min(index + 1, m_outputs.Count - 1);
            RemoveOutputCommon(item);
            AddOutputCommon(item, newIndex);
        }

        public int OutputCount
        {
            get { return m_outputs.Count; }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Gets the read-only variables defined for this component.
        /// </summary>
        public ReadOnlyCollection<CyUdbVariable> Variables
        {
            // A read-only wrapper. Callers must use AddVariable/RemoveVariable so undo and naming
            // stay in step.
            get { return m_variables.AsReadOnly(); }
        }

        /// <summary>
        /// Remove the variable, undoable.
        /// </summary>
        /// <param name="variable"></param>
        public void RemoveVariable(CyUdbVariable variable)
        {
            RemoveVariableCommon(variable);
            UnsetUndoObj(variable);
        }

        /// <summary>
        /// Remove the variable from the vector.
        /// </summary>
        /// <param name="variable"></param>
        private void RemoveVariableCommon(CyUdbVariable variable)
        {
            variable.PrepForUndo(m_variables);
            m_variables.Remove(variable);
            variable.UdbModel = null;
        }

        /// <summary>
        /// Add the variable, undoable.
        /// </summary>
        /// <param name="variable"></param>
        public void AddVariable(CyUdbVariable variable)
        {
            SetUndoObj(variable);
            AddVariableCommon(variable, m_variables.Count);
        }

        /// <summary>
        /// Insert into the vector
        /// </summary>
        /// <param name="variable"></param>
        private void AddVariableCommon(CyUdbVariable variable, int index)
        {
            variable.UdbModel = this;
            PrepareNamedEntityBeforeAdd(variable);
            if (index < 0)
            {
                index = m_variables.Count;
            }
            m_variables.Insert(index, variable);
        }

        /// <summary>
        /// Linear search by undo id. Returns null when no variable has that id.
        /// </summary>
        public CyUdbVariable GetVariableWithId(int id)
        {
            foreach (var v in m_variables)
            {
                if (v.UndoObjId == id)
                {
                    return v;
                }
            }
            return null;
        }

        internal void VariableUp(CyUdbVariable item)
        {
            int index = m_variables.IndexOf(item);
            int newIndex = Math.Max(index - 1, 0);
            RemoveVariableCommon(item);
            AddVariableCommon(item, newIndex);
        }

        internal void VariableDown(CyUdbVariable item)
        {
            int index = m_variables.IndexOf(item);
            int newIndex = Math.Min(index + 1, m_variables.Count - 1);
            RemoveVariableCommon(item);
            AddVariableCommon(item, newIndex);
        }

        public int VariableCount
        {
            get { return m_variables.Count; }
        }

        #endregion

        #region Datapath

        /// <summary>
        /// How many data path blocks are there?
        /// </summary>
        public int DatapathCount
        {
            get { return m_datapaths.Count; }
        }

        /// <summary>
        /// Gets the datapaths in code gen order
        /// </summary>
        public IEnumerable<CyUdbDatapath> Datapaths
        {
            get { return m_datapaths; }
        }

        /// <summary>
        /// Remove the Datapath, undoable.
        /// </summary>
        /// <param name="dp"></param>
        public void RemoveDatapath(CyUdbDatapath dp)
        {
            RemoveDatapathCommon(dp);
            UnsetUndoObj(dp);
        }

        /// <summary>
        /// Remove the Datapath from the vector.
        /// </summary>
        /// <param name="dp"></param>
        private void RemoveDatapathCommon(CyUdbDatapath dp)
        {
            // Detaches from the owner before leaving the vector. The add path mirrors this order
            // in reverse.
            dp.RejectOwner();
            m_datapaths.Remove(dp);
            dp.UdbModel = null;
        }

        /// <summary>
        /// Add the Datapath, undoable.
        /// </summary>
        /// <param name="dp"></param>
        public void AddDatapath(CyUdbDatapath dp)
        {
            SetUndoObj(dp);
            AddDatapathCommon(dp);
        }

        /// <summary>
        /// Insert into the vector
        /// </summary>
        /// <param name="dp"></param>
        private void AddDatapathCommon(CyUdbDatapath dp)
        {
            dp.UdbModel = this;
            PrepareNamedEntityBeforeAdd(dp);
            // Datapaths are always appended, so this order is the codegen and header order that
            // Datapaths reports.
            m_datapaths.Add(dp);
            dp.AcceptOwner();

            // we force all shapes to visit their canvas.
            dp.PushEverythingToShapes();
        }

        #endregion

        #region Registers & Count7s

        public int ControlRegCount
        {
            get { return m_controlRegs.Count; }
        }

        public IEnumerable<CyUdbControlReg> ControlRegisters
        {
            get { return m_controlRegs; }
        }

        public CyUdbControlReg GetControlReg(int index)
        {
            return m_controlRegs[index];
        }

        public void RemoveControlReg(CyUdbControlReg controlReg)
        {
            RemoveControlRegCommon(controlReg);
            UnsetUndoObj(controlReg);
        }

        private void RemoveControlRegCommon(CyUdbControlReg controlReg)
        {
            controlReg.RejectOwner();
            m_controlRegs.Remove(controlReg);
            controlReg.UdbModel = null;
        }

        public void AddControlReg(CyUdbControlReg cr)
        {
            SetUndoObj(cr);
            AddControlRegCommon(cr);
        }

        private void AddControlRegCommon(CyUdbControlReg cr)
        {
            cr.UdbModel = this;
            PrepareNamedEntityBeforeAdd(cr);
            m_controlRegs.Add(cr);
            cr.AcceptOwner();

            // we force all shapes to visit their canvas.
            cr.PushConfig(cr.Shape);
        }

        public int StatusRegCount
        {
            get { return m_statusRegs.Count; }
        }

        public IEnumerable<CyUdbStatusReg> StatusRegisters
        {
            get { return m_statusRegs; }
        }

        public CyUdbStatusReg GetStatusReg(int index)
        {
            return m_statusRegs[index];
        }

        public void RemoveStatusReg(CyUdbStatusReg sr)
        {
            RemoveStatusRegCommon(sr);
            UnsetUndoObj(sr);
        }

        private void RemoveStatusRegCommon(CyUdbStatusReg sr)
        {
            sr.RejectOwner();
            m_statusRegs.Remove(sr);
            sr.UdbModel = null;
        }

        public void AddStatusReg(CyUdbStatusReg sr)
        {
            SetUndoObj(sr);
            AddStatusRegCommon(sr);
        }

        private void AddStatusRegCommon(CyUdbStatusReg sr)
        {
            sr.UdbModel = this;
            PrepareNamedEntityBeforeAdd(sr);
            m_statusRegs.Add(sr);
            sr.AcceptOwner();

            // we force all shapes to visit their canvas.
            sr.PushConfig(sr.Shape);
        }

        public int StatusIntRegCount
        {
            get { return m_statusIntRegs.Count; }
        }

        public IEnumerable<CyUdbStatusIntReg> StatusIntRegisters
        {
            get { return m_statusIntRegs; }
        }

        public CyUdbStatusIntReg GetStatusIntReg(int index)
        {
            return m_statusIntRegs[index];
        }

        public void RemoveStatusIntReg(CyUdbStatusIntReg si)
        {
            RemoveStatusIntRegCommon(si);
            UnsetUndoObj(si);
        }

        private void RemoveStatusIntRegCommon(CyUdbStatusIntReg si)
        {
            si.RejectOwner();
            m_statusIntRegs.Remove(si);
            si.UdbModel = null;
        }

        public void AddStatusIntReg(CyUdbStatusIntReg si)
        {
            SetUndoObj(si);
            AddStatusIntRegCommon(si);
        }

        private void AddStatusIntRegCommon(CyUdbStatusIntReg si)
        {
            si.UdbModel = this;
            PrepareNamedEntityBeforeAdd(si);
            m_statusIntRegs.Add(si);
            si.AcceptOwner();

            // we force all shapes to visit their canvas.
            si.PushConfig(si.Shape);
        }
        public IEnumerable<CyUdbCount7> Count7s
        {
            get { return m_count7s; }
        }

        public int Count7Count
        {
            get { return m_count7s.Count; }
        }

        public CyUdbCount7 GetCount7(int index)
        {
            return m_count7s[index];
        }

        public void RemoveCount7(CyUdbCount7 c7)
        {
            RemoveCount7Common(c7);
            UnsetUndoObj(c7);
        }

        private void RemoveCount7Common(CyUdbCount7 c7)
        {
            c7.RejectOwner();
            m_count7s.Remove(c7);
            c7.UdbModel = null;
        }

        public void AddCount7(CyUdbCount7 c7)
        {
            SetUndoObj(c7);
            AddCount7Common(c7);
        }

        private void AddCount7Common(CyUdbCount7 c7)
        {
            c7.UdbModel = this;
            PrepareNamedEntityBeforeAdd(c7);
            m_count7s.Add(c7);
            c7.AcceptOwner();

            // we force all shapes to visit their canvas.
            c7.PushConfig(c7.Shape);
        }
        #endregion

        #region FSM

        /// <summary>
        /// Make a encoding with the minimum amount of bits.
        /// </summary>
        /// <returns></returns>
        private CyVerilogInt CreateNextAvailableStateEncoding()
        {
            // Finds the lowest encoding not yet used by any state, plus the bit width needed to
            // hold it. With encodings 0, 1 and 2 the result is 3 in 2 bits. With 0 and 2 the gap
            // wins and the result is 1 in 1 bit.
            uint nextEncoding = 0; // try the next state encoding
            uint minBitWidth = 1; // try making the base bit width wider
            // Works on a copy so that sorting does not reorder the dictionary's values.
            List<CyUdbFsmState> stateCopy = new List<CyUdbFsmState>(m_fsmStates.Values);
            stateCopy.Sort((state1, state2) =>
            {
                CyVerilogInt encoding1 = state1.Encoding;
                CyVerilogInt encoding2 = state2.Encoding;
                // States whose encoding could not be parsed sort ahead of the valid ones. They are
                // then skipped by the loop below, so they never hold an encoding.
                if (encoding1 == null || encoding2 == null)
                {
                    return (encoding1 == null ? 0 : 1).CompareTo(encoding2 == null ? 0 : 1);
                }
                // Valid encodings sort ascending. The scan below depends on this: the first value
                // that does not equal the running counter is a gap.
                return encoding1.RawValue.CompareTo(encoding2.RawValue);
            });
            foreach (CyUdbFsmState state in stateCopy)
            {
                CyVerilogInt encoding = state.Encoding;
                if (encoding != null) // happens if the encoding string is invalid
                {
                    // A gap was found. Duplicate encodings also land here: with 0, 0 the second 0
                    // does not match the counter 1, so 1 is returned.
                    if (nextEncoding != encoding.Value)
                    {
                        return new CyVerilogInt(minBitWidth, nextEncoding);
                    }
                    else
                    {
                        nextEncoding++;
                        // Widens the result once the counter no longer fits the current width. At
                        // width 1 the mask is 1, so reaching 2 gives 2 & 1 = 0, which differs from
                        // 2, and the width becomes 2.
                        if (nextEncoding != (nextEncoding & (uint.MaxValue >> (32 - (int)minBitWidth)))) // would overflow bit width
                        {
                            minBitWidth++;
                        }
                    }
                }
            }

            // There is no gap, so the next value follows the highest encoding. With no valid
            // states at all this is 0 in 1 bit.
            return new CyVerilogInt(minBitWidth, nextEncoding);
        }

        /// <summary>
        /// Calc order for back pointers needed for codegen
        /// </summary>
        public void CalcFsmConnectivity()
        {
            // Rebuilds every state/transition link and derived machine name from scratch. It is
            // called after each FSM add or remove, so it must stay idempotent.
            List<CyUdbFsmState> startStates = new List<CyUdbFsmState>();

            // reset pointers
            foreach (CyUdbFsmState targetState in m_fsmStates.Values)
            {
                targetState.ConnectivityExtractionBegin();
                // Every state starts as "<unknown>". Only states reachable from some start state
                // get a real machine name below.
                targetState.SetDerivedMachineName("<unknown>");
                if (targetState.IsStartState)
                {
                    startStates.Add(targetState);
                }
            }
            foreach (CyUdbFsmTransition trans in m_fsmTransitions.Values)
            {
                trans.ConnectivityExtractionBegin();
            }

            // find the sources and targets for each transition
            foreach (CySheet sheet in SheetMgr.Sheets)
            {
                CyCanvas canvas = sheet.Canvas;
                foreach (CyUdbFsmTransition trans in m_fsmTransitions.Values)
                {
                    // find each state at the start and end points of the arrow
                    List<CyShape> fromItems = canvas.GetItemsAtWorld(trans.Shape.StartPoint);
                    foreach (CyShape item in fromItems)
                    {
                        CyUdbFsmStateShape stateShape = item as CyUdbFsmStateShape;
                        if (stateShape != null)
                        {
                            // The state and the transition are told about each other, so the graph
                            // can be walked both ways.
                            stateShape.State.ConnectivityExtractionNotifyOutboundTransition(trans);
                            trans.ConnectivityExtractionNotifyStartState(stateShape.State);
                        }
                    }
                    
                    List<CyShape> toItems = canvas.GetItemsAtWorld(trans.Shape.EndPoint);
                    foreach (CyShape item in toItems)
                    {
                        CyUdbFsmStateShape stateShape = item as CyUdbFsmStateShape;
                        if (stateShape != null)
                        {
                            stateShape.State.ConnectivityExtractionNotifyInboundTransition(trans);
                            trans.ConnectivityExtractionNotifyEndState(stateShape.State);
                        }
                    }
                }
            }

            // use a DFS to find reachable states (of a give machine) and tell them how they are named.
            // the presumption is that all reachable states NOT connected to a named machine
            // will be added into the machine that connects with it.
            foreach (CyUdbFsmState state in startStates)
            {
                // Read once outside the lambda so that every state reached from this start gets
                // the same name.
                string startStateName = state.UserMachineName.CanonicalName; // local copy for use in the lambda
                VisitReachableStates(state, (CyUdbFsmState targetState, object value) => 
                                                                            {
                                                                                // A state reached from two different start states,
                                                                                // or a start state reached from another machine, is
                                                                                // marked "<multiple>" rather than taking the later
                                                                                // name.
                                                                                string newName = (targetState.DerivedMachineName.CanonicalName != "<unknown>") ? "<multiple>" : startStateName;
                                                                                targetState.SetDerivedMachineName(newName);
                                                                                // Returning false never stops the walk, so every
                                                                                // reachable state gets named.
                                                                                return false;
                                                                            }, 
                                                                            null);
            }
        }
        
        public IEnumerable<CyUdbFsmState> GetFsmStates()
        {
            return m_fsmStates.Values;
        }

        public int FsmStateCount
        {
            get { return m_fsmStates.Count; }
        }

        public void RemoveFsmState(CyUdbFsmState state)
        {
            RemoveFsmStateCommon(state);
            UnsetUndoObj(state);

        }

        private void RemoveFsmStateCommon(CyUdbFsmState state)
        {
            state.RejectOwner();
            m_fsmStates.Remove(state.UniqueId);
            state.UdbModel = null;
            // Recomputed after removal so no remaining state still points at the removed one.
            CalcFsmConnectivity();
        }

        public void AddFsmState(CyUdbFsmState state)
        {
            SetUndoObj(state);
            // The encoding is picked before the state joins the dictionary, so its own old
            // encoding is not counted as taken. Only a new or pasted state gets one here; undo/redo
            // restores keep the encoding they had.
            state.EncodingExpr = CreateNextAvailableStateEncoding().ToString(CyVerilogInt.CyFormat.Bin);
            AddFsmStateCommon(state);
        }

        private void AddFsmStateCommon(CyUdbFsmState state)
        {
            state.UdbModel = this;
            PrepareNamedEntityBeforeAdd(state);
            // Keyed by UniqueId. Adding a state whose id is already present replaces the earlier
            // entry.
            m_fsmStates[state.UniqueId] = state;
            state.AcceptOwner();

            // we force all shapes to visit their canvas.
            state.PushConfig(state.Shape);
            // Connectivity is recomputed last because it needs the state and its shape in place.
            CalcFsmConnectivity();
        }

        public CyUdbFsmState GetStateByUniqueId(string uniqueId)
        {
            CyUdbFsmState state;
            m_fsmStates.TryGetValue(uniqueId, out state);
            return state;
        }

        public IEnumerable<CyUdbFsmTransition> GetFsmTransitions()
        {
            return m_fsmTransitions.Values;
        }

        public int FsmTransitionsCount
        {
            get { return m_fsmTransitions.Count; }
        }

        public void RemoveFsmTransition(CyUdbFsmTransition trans)
        {
            RemoveFsmTransitionCommon(trans);
            UnsetUndoObj(trans);
        }

        private void RemoveFsmTransitionCommon(CyUdbFsmTransition trans)
        {
            trans.RejectOwner();
            m_fsmTransitions.Remove(trans.UniqueId);
            trans.UdbModel = null;
            CalcFsmConnectivity();
        }

        public void AddFsmTransition(CyUdbFsmTransition trans)
        {
            SetUndoObj(trans);
            AddFsmTransitionCommon(trans);
        }

        private void AddFsmTransitionCommon(CyUdbFsmTransition trans)
        {
            trans.UdbModel = this;
            // Transitions do not go through PrepareNamedEntityBeforeAdd, so no HDL names are
            // created for them here.
            m_fsmTransitions[trans.UniqueId] = trans;
            trans.AcceptOwner();

            // we force all shapes to visit their canvas.
            trans.PushConfig(trans.Shape);
            // Runs after the shape is configured, because the recompute hit-tests the shape's end
            // points.
            CalcFsmConnectivity();
        }

        public CyUdbFsmTransition GetTransitionByUniqueId(string uniqueId)
        {
            CyUdbFsmTransition trans;
            m_fsmTransitions.TryGetValue(uniqueId, out trans);
            return trans;
        }
        #endregion

        /// <summary>
        /// Run the verilog generation without really saving anything.  This ensures
        /// that when the real codegen is done we know everything will work.
        /// </summary>
        public bool DoErrorCheck()
        {
            // Uses a host without a parent instance, so checks run against the symbol's defaults
            // rather than a placed instance.
            CyUdbModelProxyHost host = new CyUdbModelProxyHost(this);
            CyUdbModelCodeGenerator codegen = new CyUdbModelCodeGenerator(this, host, host.EvalContext);
            return codegen.DoErrorCheck();
        }

        /// <summary>
        /// Build everything required for the Verilog implementation
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="netLister"></param>
        /// <param name="parent"></param>
        /// <param name="bindContext"></param>
        /// <returns></returns>
        public string GenerateModuleDefinitionText(string moduleName, CySchematicNetLister netLister, CyInst parent, CyInstBindContext bindContext)
        {
            CyUdbModelProxyHost host = new CyUdbModelProxyHost(this, parent, bindContext);
            return GenerateModuleDefinitionText(moduleName, netLister, host, bindContext);
        }

        /// <summary>
        /// Build everything required for the Verilog implementation, called from schematic editor.
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="netLister"></param>
        /// <param name="host">The instance host of the symbol that contains this code.</param>
        /// <param name="bindContext"></param>
        public string GenerateModuleDefinitionText(string moduleName, CySchematicNetLister netLister, ICyInstHost host, CyInstBindContext bindContext)
        {
            // A fresh name provider per generation, so auto names start over and do not collide
            // with a previous run's names.
            m_codegenAutoNames = new CyExtraNameProvider(this);
            CyUdbModelCodeGenerator codegen = InitCodeGen(host, bindContext);
            bool runtimeNoticesOk = codegen.DoErrorCheck();

            // On failure the returned text is made only of "//" lines: the banner plus this
            // model's error and notice summaries. Callers get commented-out text instead of a
            // module.
            if (!runtimeNoticesOk)
            {
                List<string> errorResp = new List<string>();
                errorResp.Add(VERILOG_GENERATION_FAILED);
                foreach (CyStsMsg msg in NoticeSet.Msgs)
                {
                    if (msg.Agent == this && (msg.MsgType == CyStsMsgType.CYSTSMSGTYPE_ERROR || msg.MsgType == CyStsMsgType.CYSTSMSGTYPE_NOTICE))
                    {
                        errorResp.Add("// " + msg.MsgSummary);
                    }
                }

                // The lines are joined with "\n", not Environment.NewLine.
                return string.Join("\n", errorResp);
            }

            codegen.GenerateVerilogModuleDefinition(moduleName, netLister);
            return codegen.ModuleDefinitionText;
        }

        private CyUdbModelCodeGenerator InitCodeGen(ICyInstHost host, CyInstBindContext bindContext)
        {
            // Parameters must be populated before the generator is built, because the generator
            // evaluates expressions against them.
            PopulateParamsForCodegen(host, bindContext);
            CyUdbModelCodeGenerator retVal = new CyUdbModelCodeGenerator(this, host, bindContext);
            return retVal;
        }

        /// <summary>
        /// Callback from CyUdbModel for use in codeGenHost.IndirectNoticeMssgs to Update
        /// the NoticeSet for the codegen model via errors/warnings generated in the codegen
        /// host (i.e. CyUdbModelCodeGenHost) instance.
        /// </summary>
        /// <param name="model">The CyUdbModel being updated.</param>
        /// <param name="action">The code block involved in processing the notices.</param>
        public static void UpdateNoticeSet(CyUdbModel model, Action<CyUdbModel /* model */> action)
        {
            // A null model is ignored, so callers may pass whatever they hold.
            if (model != null)
            {
                model.NoticeSet.UpdateAllNotices(CyStsMsgNoticeReasons.CYSTSMSGNOTICEREASON_COMPONENT_GENERATION, model, action);
            }
        }

        /// <summary>
        /// Produce the header file that describes register names and how to use them in the code
        /// </summary>
        /// <param name="instName"></param>
        /// <param name="dst"></param>
        public void GenerateHeaderFileContents(string instName, IndentedTextWriter dst)
        {
            WriteHeaderIncludes(instName, dst);

            // generate datapath register definitions
            dst.WriteLine();
            dst.WriteLine("/* Note: Register pointers (denoted by a _PTR suffix) should be accessed");
            dst.WriteLine(" * via the CY_GET_REGn and CY_SET_REGn macros (defined in lantania.h),");
            dst.WriteLine(" * where n is the width of the datapath with which they are associated.");
            dst.WriteLine(" */");
            dst.WriteLine();

            foreach (CyUdbDatapath dp in m_datapaths)
            {
                dst.WriteLine("/******************** " + dp.InstName + " (Width: " + dp.Width + ") Definitions ********************/");
                dst.WriteLine();
                // One entry per address-space variant. 8 and 24 bits give one entry with no
                // conditional; 16 and 32 give two entries. Any other width gives none, so only the
                // banner is written.
                List<CyPair<uint, string>> dpRegisterSizes = GetRegisterWidths(dp.Width);

                for (int index = 0; index < dpRegisterSizes.Count; index++)
                {
                    uint registerSize = dpRegisterSizes[index].First;
                    string ifCondition = dpRegisterSizes[index].Second;
                    int numRegWidths = dpRegisterSizes.Count;
                    if (numRegWidths > 1)
                    {
                        // The last variant always becomes the "#else" branch, so its condition
                        // string is never used and can be empty.
                        if (index < numRegWidths - 1)
                        {
                            if (index == 0)
                            {
                                dst.Write("#if");
                            }
                            else
                            {
                                dst.Write("#elif");
                            }

                            dst.Write("(" + ifCondition + ")");
                        }
                        else
                        {
                            dst.Write("#else");
                        }

                        dst.WriteLine(" /* {0}-bit address space */", registerSize);
                        dst.WriteLine();
                        // The body of each branch is indented. It is balanced by the Indent--
                        // below.
                        dst.Indent++;
                    }

                    WriteDpDefine(instName, dp, "A0", registerSize, dst);
                    WriteDpDefine(instName, dp, "A1", registerSize, dst);
                    WriteDpDefine(instName, dp, "D0", registerSize, dst);
                    WriteDpDefine(instName, dp, "D1", registerSize, dst);
                    WriteDpDefine(instName, dp, "F0", registerSize, dst);
                    WriteDpDefine(instName, dp, "F1", registerSize, dst);
                    dst.WriteLine();

                    dst.WriteLine("/* Note: To avoid corruption of a shared register, call the following registers from within");
                    dst.WriteLine(" * a critical section (See Component Author Guide for details).");
                    dst.WriteLine(" */");
                    dst.WriteLine();
                    dst.WriteLine("/* Macros to clear DP FIFOs.*/");

                    // The clear macro uses the F0_CLR/F1_CLR bit of the aux control register.
                    CyUdbModel.WriteFifoClearMacro(instName, dp, "F0", CyAuxCtlBit.F0_CLR, registerSize, dst);
                    CyUdbModel.WriteFifoClearMacro(instName, dp, "F1", CyAuxCtlBit.F1_CLR, registerSize, dst);
                    dst.WriteLine();

                    dst.WriteLine("/* Macros to set FIFO level mode. See the TRM for details */");

                    CyUdbModel.WriteFifoLevelSetMacro(instName, dp, "F0", CyAuxCtlBit.F0_LVL, CyFifoLevelMode.NORMAL, registerSize, dst);
                    CyUdbModel.WriteFifoLevelSetMacro(instName, dp, "F1", CyAuxCtlBit.F1_LVL, CyFifoLevelMode.NORMAL, registerSize, dst);
                    CyUdbModel.WriteFifoLevelSetMacro(instName, dp, "F0", CyAuxCtlBit.F0_LVL, CyFifoLevelMode.MID, registerSize, dst);
                    CyUdbModel.WriteFifoLevelSetMacro(instName, dp, "F1", CyAuxCtlBit.F1_LVL, CyFifoLevelMode.MID, registerSize, dst);
                    dst.WriteLine();

                    dst.WriteLine("/* Macros to set FIFO to single-buffer mode. */");

                    // Single-buffer mode also drives the F0_CLR/F1_CLR bit. True writes the SET
                    // variant and false writes the UNSET variant.
                    CyUdbModel.WriteFifoSingleBufferMode(instName, dp, "F0", true, CyAuxCtlBit.F0_CLR, registerSize, dst);
                    CyUdbModel.WriteFifoSingleBufferMode(instName, dp, "F1", true, CyAuxCtlBit.F1_CLR, registerSize, dst);
                    dst.WriteLine();

                    dst.WriteLine("/* Macros to return the FIFO to normal mode. */");

                    CyUdbModel.WriteFifoSingleBufferMode(instName, dp, "F0", false, CyAuxCtlBit.F0_CLR, registerSize, dst);
                    CyUdbModel.WriteFifoSingleBufferMode(instName, dp, "F1", false, CyAuxCtlBit.F1_CLR, registerSize, dst);
                    dst.WriteLine();

                    dst.WriteLine("/* End macros which should be called from within a critical section */");
                    dst.WriteLine();

                    // "#endif" follows only the last variant, which closes the whole chain.
                    if (numRegWidths > 1)
                    {
                        dst.Indent--;
                        if (index == numRegWidths - 1)
                        {
                            dst.WriteLine("#endif");
                        }
                    }
                }
            }
        }

        private void WriteHeaderIncludes(string instName, IndentedTextWriter dst)
        {
            dst.WriteLine("#include \"evreren.h\"");
            // The include of lantania.h versus syslib/cy_syslib.h is chosen in the generated C by
            // chip family.
            dst.WriteLine("#if ((CYDEV_CHIP_FAMILY_USED == CYDEV_CHIP_FAMILY_PRIVONO3) || \\");
            dst.WriteLine("     (CYDEV_CHIP_FAMILY_USED == CYDEV_CHIP_FAMILY_PRIVONO4) || \\");
            dst.WriteLine("     (CYDEV_CHIP_FAMILY_USED == CYDEV_CHIP_FAMILY_PRIVONO5))");
            dst.Indent++;
            dst.WriteLine("#include \"lantania.h\"");
            dst.Indent--;
            dst.WriteLine("#else");
            dst.Indent++;
            dst.WriteLine("#include \"syslib/cy_syslib.h\"");
            dst.Indent--;
            dst.WriteLine("#endif");

            // One include per component-backed item, named "<instName>_<item InstName>.h". It
            // follows GetNamedEntities order.
            foreach (ICyUdbComponentItem compItem in FilterForType<ICyUdbComponentItem>(GetNamedEntities()))
            {
                string fullName = instName + "_" + compItem.InstName;
                dst.WriteLine("#include \"{0}.h\"", fullName);
            }
        }

        /// <summary>
        /// Write read-modify-write macro to clear fifo for specified core, dp and fifo
        /// </summary>
        /// <remarks>
        /// #define instName_dpName_coreName_fifoName_CLEAR do {            \
        ///     CY_SET_xREG(instName_dpName_u0__aux_ctl_PTR,                    /
        ///                   (CY_GET_xREG(regName) | (fifoMask << 0)));        /
        ///     CY_SET_xREG(instName_dpName_u0__aux_ctl_PTR,
        ///                   (CY_GET_xREG(regName) & ~(fifoMask << 0)));       /
        /// } while(0)
        /// </remarks>
        private static void WriteFifoClearMacro(string instName, 
                                                CyUdbDatapath dp, 
                                                string fifo,
                                                CyAuxCtlBit bit,
                                                uint regWidth, 
                                                IndentedTextWriter dst)
        {
            string fifoResetMacroName = CyUdbModel.FormatMacroName(instName, dp, fifo, "CLEAR");
            string regName = FormatDpRegPointer(instName, dp, "DP_AUX_CTL", regWidth);
            // The bit is repeated in every byte of the datapath width.
            uint setMask = GetSetMask(dp.Width, bit);

            dst.WriteLine("#define {0} do {{ \\", fifoResetMacroName );
            dst.Indent++;

            // Clearing is a pulse: the first statement sets the bit, the second clears it. Both
            // are full statements, so the macro wraps them in do { } while(0) and ends each with
            // ";\".
            WriteReadModifyWrite(regName, dp.Width, setMask, true, true, dst);
            WriteReadModifyWrite(regName, dp.Width, setMask, false, true, dst);

            dst.WriteLine("} while(0)");
            dst.Indent--;
        }

        /// <summary>
        /// Write read-modify-write macro for setting level mode
        /// </summary>
        private static void WriteFifoLevelSetMacro(string instName, 
                                                   CyUdbDatapath dp, 
                                                   string fifo,
                                                   CyAuxCtlBit bit,
                                                   CyFifoLevelMode mode,
                                                   uint regWidth,
                                                   IndentedTextWriter dst)
        {
            string fifoResetMacroName = CyUdbModel.FormatMacroName(instName, dp, fifo, "SET_LEVEL_" + mode.ToString() );
            string regName = FormatDpRegPointer(instName, dp, "DP_AUX_CTL", regWidth);
            uint setMask = GetSetMask(dp.Width, bit);
            // NORMAL clears the level bit and MID sets it.
            bool set = (mode != CyFifoLevelMode.NORMAL);

            dst.WriteLine("#define {0} \\", fifoResetMacroName);
            dst.Indent++;

            // A single expression without a trailing semicolon, so the macro can be used as an
            // expression.
            WriteReadModifyWrite(regName, dp.Width, setMask, set, false, dst);

            dst.Indent--;
        }

        /// <summary>
        /// Write read-modify-write single buffer mode macro
        /// </summary>
        private static void WriteFifoSingleBufferMode(string instName,
                                                      CyUdbDatapath dp,
                                                      string fifo,
                                                      bool set,
                                                      CyAuxCtlBit bit,
                                                      uint regSize,
                                                      IndentedTextWriter dst)
        {
            string setSuffix = set ? "SET" : "UNSET";
            string fifoResetMacroName = CyUdbModel.FormatMacroName(instName, dp, fifo, "SINGLE_BUFFER_" + setSuffix );

            dst.WriteLine("#define {0} \\", fifoResetMacroName);
            dst.Indent++;

            string regName = FormatDpRegPointer(instName, dp, "DP_AUX_CTL", regSize);
            uint setMask = GetSetMask(dp.Width, bit);

            WriteReadModifyWrite(regName, dp.Width, setMask, set, false, dst);

            dst.Indent--;
        }

        private static void WriteReadModifyWrite(string regName, uint width, uint mask, bool set, bool multiStatementMacro, IndentedTextWriter dst )
        {
            // Number of hex digits printed. 16 bits gives 4 digits and 24 bits gives 6.
            uint maskWidth = width / 4; // each hex digit is 4 bits
            string op = set ? "|" : "&";
            if ( !set )
            {
                // To clear, the mask is inverted and ANDed. Bits above the width are then dropped.
                // For width 16 and mask 0x0101, ~mask is 0xFFFFFEFE, limited to 0xFEFE, written
                // "0xfefeu &".
                mask = ~mask;
                uint limitMask = 0;
                // Builds a mask of the low `width` bits. For width 32 the last shift is 1u << 31,
                // which stays in range.
                for (int bits = 0; bits < width; ++bits)
                {
                    limitMask |= 1u << bits;
                }
                mask &= limitMask; // don't leave excess high bits around
            }
            // Emits "CY_SET_XTND_REGn(\", then "reg, 0x..u | \", then "CY_GET_XTND_REGn(reg))".
            // The closing parentheses end both macro calls.
            dst.WriteLine("CY_SET_XTND_REG{0}(\\", width);
            dst.Indent++;
            string macroFmt = "{0}, 0x{1:x" + maskWidth + "}u {2} \\";
            dst.WriteLine(macroFmt, regName, mask, op);
            dst.WriteLine("CY_GET_XTND_REG{0}({1})){2}", width, regName, multiStatementMacro ? ";\\" : "");
            dst.Indent--;
        }

        /// <summary>
        /// Get the correct mask for setting a bit within the given dp's byte sized registers
        /// </summary>
        private static uint GetSetMask(uint width, CyAuxCtlBit bit)
        {
            // For width 16 and F1_LVL (3): 0x08 | 0x0800 = 0x0808. Width 24 gives 0x080808. A
            // width below 8 gives 0.
            uint mask = (uint)(1 << (int)bit);
            uint retVal = 0;
            uint count = width / 8;
            for (uint ii = 0; ii < count; ++ii)
            {
                retVal |= mask;
                // Moves to the same bit in the next byte (8 * sizeof(Byte) = 8).
                mask = mask << 8 * sizeof(Byte);
            }
            return retVal;
        }

        private static void WriteDpDefine(string instName, CyUdbDatapath dp, string itemName, uint regSize, TextWriter dst)
        {
            string ptrName = FormatMacroName(instName, dp, itemName, "PTR");
            string macroContents = FormatDpRegPointer(instName, dp, itemName, regSize);
            WriteDefine( ptrName, macroContents, dst );

            // The dereferencing "_REG" macro exists only for 8-bit datapaths. Wider ones expose
            // just the pointer.
            if (dp.Width == 8)
            {
                string regName = FormatMacroName(instName, dp, itemName, "REG");
                macroContents = FormatDpRegister(ptrName);
                WriteDefine(regName, macroContents, dst);
            }
        }

        private static void WriteDefine(string macroName, string contents, TextWriter dst)
        {
            dst.WriteLine("#define {0} \t {1}", macroName, contents);
        }

        private static string FormatMacroName(string instName, CyUdbDatapath dp, string itemName, string suffix)
        {
            return string.Format("{0}_{1}_{2}_{3}", instName, dp.InstName, itemName, suffix);
        }

        /// <summary>
        /// Format the name of dp registers like so: (reg8 *)IM_yourInstance_dp__list_to_dma__A0_REG 
        /// Depending on the width of the dp, reg8, reg16 or reg32 will be used
        /// instName_comp__chan_u0__A1_REG
        /// </summary>
        /// <param name="instName"></param>
        /// <param name="dp"></param>
        /// <param name="itemName"></param>
        /// <param name="addrSpaceSize"></param>
        /// <returns></returns>
        private static string FormatDpRegPointer(string instName, CyUdbDatapath dp, string itemName, uint addrSpaceSize)
        {
            string dpName = dp.InstName.CanonicalName;
            uint dpWidth = dp.Width;
            // There is no 24-bit register type, so 24-bit datapaths use the 32-bit pointer cast.
            if (dpWidth == 24)
            {
                dpWidth = 32;
            }

            string castStr = string.Format("(reg{0} *)", dpWidth);
            string regSuffix = GetRegSuffix(itemName, addrSpaceSize);
            // Example: inst "X", datapath "dp", A0 in a 16-bit space gives "((reg16 *)
            // X_dp_u0__16BIT_A0_REG)".
            return string.Format("({0} {1}_{2}_u0__{3})", castStr, instName, dpName, regSuffix);
        }

        private static string FormatDpRegister(string pointerName)
        {
            return "(* " + pointerName + ")";
        }

        /// <summary>
        /// Get the regsiter suffix for a given address space size
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="addressSpaceSize"></param>
        /// <returns></returns>
        private static string GetRegSuffix(string itemName, uint addressSpaceSize)
        {
            string retVal = itemName + "_REG";
            switch (addressSpaceSize)
            {
                case 8:
                    return retVal;
                case 16:
                    return "16BIT_" + retVal;
                case 32:
                    return "32BIT_" + retVal;
            }
            // Any size other than 16 or 32 uses the plain 8-bit name.
            return retVal;
        }

        /// <summary>
        /// Return a list of register widths based on the dp width.
        /// Each register width has an ifCondition associated with it
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        private static List<CyPair<uint, string>> GetRegisterWidths(uint width)
        {
            List<CyPair<uint, string>> regSizeList = new List<CyPair<uint, string>>();
            switch (width)
            {
                case 8:
                    regSizeList.Add(new CyPair<uint, string>(8u, string.Empty));
                    break;
                case 16:
                    // Order matters: every entry except the last becomes #if/#elif with its
                    // condition, and the last becomes #else.
                    regSizeList.Add(new CyPair<uint, string>(8u, "CY_PRIVONO3"));
                    regSizeList.Add(new CyPair<uint, string>(16u, string.Empty));
                    break;
                // 24-bit datapaths get only the 8-bit register names.
                case 24:
                    regSizeList.Add(new CyPair<uint, string>(8u, string.Empty));
                    break;
                case 32:
                    regSizeList.Add(new CyPair<uint, string>(8u, "CY_PRIVONO3 || CY_PRIVONO5"));
                    regSizeList.Add(new CyPair<uint, string>(32u, string.Empty));
                    break;
            }

            return regSizeList;
        }

        /// <summary>
        /// Call all entities attached on this model and allow them to make unique
        /// names within our section of the name space.
        /// </summary>
        /// <param name="entity"></param>
        private void PrepareNamedEntityBeforeAdd(ICyUdbNamedEntity entity)
        {
            // A null entity is ignored.
            if (entity != null)
            {
                entity.CreateLegalHdlNames(this);
            }
        }

        /// <summary>
        /// Gets all the named entities.
        /// </summary>
        /// <returns></returns>
        internal IEnumerable<ICyUdbNamedEntity> GetNamedEntities()
        {
            // This order (inputs, outputs, variables, datapaths, registers, count7s, states,
            // transitions) sets the order of header includes, component instances and name checks.
            foreach (CyUdbInput v in m_inputs)
            {
                yield return v;
            }
            foreach (CyUdbOutput v in m_outputs)
            {
                yield return v;
            }
            foreach (CyUdbVariable v in m_variables)
            {
                yield return v;
            }
            foreach (CyUdbDatapath v in m_datapaths)
            {
                yield return v;
            }
            foreach (CyUdbControlReg v in m_controlRegs)
            {
                yield return v;
            }
            foreach (CyUdbStatusReg v in m_statusRegs)
            {
                yield return v;
            }
            foreach (CyUdbStatusIntReg v in m_statusIntRegs)
            {
                yield return v;
            }
            foreach (CyUdbCount7 v in m_count7s)
            {
                yield return v;
            }
            foreach (CyUdbFsmState v in m_fsmStates.Values)
            {
                yield return v;
            }
            foreach (CyUdbFsmTransition v in m_fsmTransitions.Values)
            {
                yield return v;
            }
        }

        /// <summary>
        /// Force all transitions to update their shapes when we find a model is modified
        /// so that they are ready for save.
        /// </summary>
        /// <param name="state"></param>
        public override void SetIsModifiedState(bool state)
        {
            if (state) 
            {
                // Shapes are synced into the transitions whenever the model becomes dirty, so a
                // save writes their current geometry. Clearing the flag does nothing here.
                foreach (CyUdbFsmTransition x in m_fsmTransitions.Values)
                {
                    x.PushConfig(x.Shape);
                }
            }

            base.SetIsModifiedState(state);
        }

        /// <summary>
        /// Nothing is used if nothing has been named in the UDB.  This is our
        /// chance to veto "core" or "dp" as a legal willgets name.
        /// </summary>
        /// <param name="canonicalBaseName"></param>
        /// <returns></returns>
        public override CyErr IsInUseHdlName(string canonicalBaseName)
        {
            // The filter is a name no entity should carry, so in practice nothing is skipped and
            // every name is compared.
            return IsInUseHdlName(canonicalBaseName, ":?__ILLEGAL_AND_UNUSED_NAME__?:");
        }

        public CyErr IsInUseHdlName(string canonicalBaseName, string nameFilter)
        {
            bool rslt = false;
            
            ProcessAllHdlNames<string>(
                (theNameFilter, name, src) =>
                {
                    // An entity carrying the filter name is the one being renamed. Its remaining
                    // names are skipped so it does not collide with itself.
                    if (CyBasic.StringEqual(name.BaseName, theNameFilter)) // don't compare to yourself
                    {
                        return CyProcessHdlNameAction.NextEntity;
                    }
                    // The comparison uses BaseName. The first match aborts the walk.
                    if (CyBasic.StringEqual(name.BaseName, canonicalBaseName)) // not unique - bail out
                    {
                        rslt = true;
                        return CyProcessHdlNameAction.Abort;
                    }
                    return CyProcessHdlNameAction.Continue;
                },
                nameFilter);
            if (rslt)
            {
                CyErr error = new CyErr(7, "The name '{0}' is already being used.", canonicalBaseName);
                return error;
            }

            // When no local name clashes, the base class decides.
            return base.IsInUseHdlName(canonicalBaseName);
        }

        public IEnumerable<CyParamDef> GetHwParamDefs()
        {
            DralaZaelector compSelector;
            string compFileName;

            // Get the master component
            Project.Library.GetComponentSelector(FileName, out compSelector, out compFileName);
            CyComponentMaster master = Project.Library.GetComponentMaster(compFileName, compSelector);

            // Get the params from the master
            if (master == null)
            {
                // Without a master component, symbol or loadable symbol, the sequence is empty and
                // no hardware parameter names are reserved.
                yield break;
            }

            string symbolFileName = master.GetFileName(CyComponentRepTypeEnums.SYMBOL);
            if (string.IsNullOrEmpty(symbolFileName))
            {
                yield break;
            }

            CyRsltOrErr<CySymbol> symbolResult = GarreTecFactory.GetAppPlugin().SymbolFactory.AcquireSharedModel(symbolFileName);
            if (symbolResult.IsNotOk)
            {
                yield break;
            }

            CySymbol symbol = symbolResult.Value;
            foreach (var paramDef in symbol.ParamDefSet.ParamDefs)
            {
                if (paramDef.IsHardware)
                {
                    yield return paramDef;
                }
            }
        }

        public IEnumerable<CyUdbDpOutput> GetDpOutputs()
        {
            foreach (CyUdbDatapath path in m_datapaths)
            {
                for (int i = 0; i < path.DpOutputCount; i++)
                {
                    CyUdbDpOutput dpOutput = path.GetDpOutput(i);
                    yield return dpOutput;
                }
            }
        }

        /// <summary>
        /// Visit all scoped names within the udb and allow del to decide whether to continue or steer off course.
        /// </summary>
        /// <param name="del"></param>
        public void ProcessAllHdlNames<T>(Func<T, GarreTecName, CyUdbNameSrc, CyProcessHdlNameAction> del, T data)
        {
            CyProcessHdlNameAction rslt;
            // Hardware parameters come first. Here NextEntity acts like Continue, because each
            // parameter is a single name.
            foreach (CyParamDef paramDef in GetHwParamDefs())
            {
                rslt = del(data, paramDef.Name, CyUdbNameSrc.HwParam);
                if (rslt == CyProcessHdlNameAction.Abort)
                {
                    return;
                }
            }
            foreach (ICyUdbNamedEntity namedEntity in GetNamedEntities())
            {
                foreach (CyUdbHdlName hdlName in namedEntity.GetHdlNames())
                {
                    rslt = del(data, hdlName.Name, hdlName.Src);
                    // Skips the rest of this entity's names, not the rest of the walk.
                    if (rslt == CyProcessHdlNameAction.NextEntity)
                    {
                        break; // continue outer loop
                    }
                    if (rslt == CyProcessHdlNameAction.Abort)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Create the inverted connections and make certain the code sheet exists.  This gets called
        /// at editor init time or codegen time.  Nothing is persisted here.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="bindContext"></param>
        /// <param name="schDocParams"></param>
        public override CyErr PostDeserializeFixup_DoWork(string path, CyInstBindContext bindContext, CyParamSet schDocParams)
        {
            // make a code sheet if none are in the file.
            bool found = false;
            // Makes sure a code sheet exists even in files saved without one.
            foreach (CySheet sheet in SheetMgr.Sheets)
            {
                if (sheet is CyUdbCodeSheet)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                CyUdbCodeSheet.CreateSheet(SheetMgr);
            }

            // make certain undo/redo work - they might not be registered as they are persisted from the model, not right out of the vectors
            foreach (CyUdbInput input in m_inputs)
            {
                SetUndoObj(input);
            }
            foreach (CyUdbOutput output in m_outputs)
            {
                SetUndoObj(output);
            }
            foreach (CyUdbVariable variable in m_variables)
            {
                SetUndoObj(variable);
            }
            foreach (CyUdbDatapath datapath in m_datapaths)
            {
                // Each item's fixup runs before undo registration and before AcceptOwner. Only
                // collection membership was persisted, not those links.
                datapath.PostDeserializeFixup(); // fixup instruction addresses
                SetUndoObj(datapath);
                datapath.AcceptOwner();
            }
            foreach (CyUdbControlReg cr in m_controlRegs)
            {
                cr.PostDeserializeFixup(); // fixup instruction addresses
                SetUndoObj(cr);
                cr.AcceptOwner();
            }
            foreach (CyUdbStatusReg sr in m_statusRegs)
            {
                sr.PostDeserializeFixup(); // fixup instruction addresses
                SetUndoObj(sr);
                sr.AcceptOwner();
            }
            foreach (CyUdbStatusIntReg si in m_statusIntRegs)
            {
                si.PostDeserializeFixup(); // fixup instruction addresses
                SetUndoObj(si);
                si.AcceptOwner();
            }
            foreach (CyUdbCount7 c7 in m_count7s)
            {
                c7.PostDeserializeFixup(); // fixup instruction addresses
                SetUndoObj(c7);
                c7.AcceptOwner();
            }
            foreach (CyUdbFsmState state in m_fsmStates.Values)
            {
                // FSM items are told this is a fresh load.
                state.PostDeserializeFixup(CyFixup.LoadingFresh); // fixup instruction addresses
                SetUndoObj(state);
                state.AcceptOwner();
            }
            foreach (CyUdbFsmTransition trans in m_fsmTransitions.Values)
            {
                trans.PostDeserializeFixup(CyFixup.LoadingFresh); // fixup instruction addresses
                SetUndoObj(trans);
                trans.AcceptOwner();
            }

            // cascade everything from the model down
            return base.PostDeserializeFixup_DoWork(path, bindContext, schDocParams);
        }

        /// <summary>
        /// We reuse the DocLoc/Magic mechanism for both the ability to persist IO source lables and to 
        /// teach the search dialog about the location of IO labels.  This function creates the location.
        /// 
        /// The src is never used but is critial to distinguish between the two types of vars.
        /// </summary>
        public IEnumerable<CyDocLoc> CreateDocLocs()
        {
            yield return new CyDocLoc(FileName);
        }

        public IEnumerable<CyDocLoc> CreateDocLocs<T>(CyUdbInOutVar<T> item) where T : CyUdbInOutVar<T>
        {
            // The location is "<Src>:<canonical name>". ParseIOVarDocLoc splits it back apart.
            yield return new CyDocLoc(FileName, "iovar", item.Src + ":" + item.Name.CanonicalName, item.Name.CanonicalName);
        }

        /// <summary>
        /// Parse the docloc for the iovar function above. src will be invalid "None" if we are parsing this from something other than the node above.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="src"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool ParseIOVarDocLoc(string location, out CyUdbNameSrc src, out string name)
        {
            bool retVal = true;
            // Exactly one ':' is required, so a name containing ':' fails to parse.
            string[] parts = location.Split(':');
            // On failure, src stays None and name stays null.
            src = CyUdbNameSrc.None;
            name = null;
            if (parts.Length != 2)
            {
                retVal = false;
            }
            if (retVal)
            {
                string srcToken = parts[0];
                // Enum.TryParse also accepts numeric text, so "2:x" parses as well.
                retVal = Enum.TryParse<CyUdbNameSrc>(srcToken, out src);
            }
            if (retVal)
            {
                name = parts[1];
            }
            return retVal;
        }

        /// <summary>
        /// Force all the transition shapes to update so they are displayed correctly.
        /// </summary>
        public override void SetupCanvas()
        {
            // Transitions are re-synced after the base canvas setup so their shapes draw against
            // the final canvas.
            base.SetupCanvas();
            foreach (CyUdbFsmTransition trans in m_fsmTransitions.Values)
            {
                trans.PushConfig(trans.Shape);
            }
        }

        /// <summary>
        /// Add all the shapes to the shape shifter so that the design-wide tree view actions will work the way we want to.
        /// </summary>
        /// <param name="ss"></param>
        protected override void GatherShapes(CyShapeShifter ss)
        {
            base.GatherShapes(ss);

            foreach (CyUdbDatapath x in m_datapaths)
            {
                ss.AddShape(x.Shape.Carton, x.Shape);
            }
            foreach (CyUdbControlReg x in m_controlRegs)
            {
                ss.AddShape(x.Shape.Carton, x.Shape);
            }
            foreach (CyUdbStatusReg x in m_statusRegs)
            {
                ss.AddShape(x.Shape.Carton, x.Shape);
            }
            foreach (CyUdbStatusIntReg x in m_statusIntRegs)
            {
                ss.AddShape(x.Shape.Carton, x.Shape);
            }
            foreach (CyUdbCount7 x in m_count7s)
            {
                ss.AddShape(x.Shape.Carton, x.Shape);
            }
            foreach (CyUdbFsmState x in m_fsmStates.Values)
            {
                ss.AddShape(x.Shape.Carton, x.Shape);
            }
            foreach (CyUdbFsmTransition x in m_fsmTransitions.Values)
            {
                ss.AddShape(x.Shape.Carton, x.Shape);
            }
        }

        internal string GetLatestComponentName(string compName)
        {
            // Returns null when the library has no component under that name.
            CyCompName cname = Project.Library.GetLastestComponent(compName);
            if (cname == null)
            {
                return null;
            }
            return cname.ComponentName;
        }

        /// <summary>
        /// filters out a certain type from a list of CyUdbParamRef
        /// </summary>
        /// <param name="entityList"></param>
        /// <returns></returns>
        public static IEnumerable<T> FilterForType<T>(IEnumerable<ICyUdbNamedEntity> entityList) where T : class
        {
            // Lazy: the entity list is enumerated only as the result is consumed.
            foreach (ICyUdbNamedEntity entity in entityList)
            {
                T t = entity as T;
                if (t != null)
                {
                    yield return t;
                }
            }
        }

        /// <summary>
        /// Called when preparing to codegen - Generate CyInst stand-ins for all components on this sheet.  These 
        /// need to be CyInst included in the netlist so that everything required for the component to build
        /// is found and built.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CyInst> GetComponentInstances(CyInstBindContext bindContext)
        {
            // Lazily creates the name provider. CreateAutoNameForCodegen needs it when instances
            // are built outside GenerateModuleDefinitionText.
            if (m_codegenAutoNames == null)
            {
                m_codegenAutoNames = new CyExtraNameProvider(this);
            }
            return GetComponentInstances(GetNamedEntities(), bindContext);
        }

        private class CyUdbInst : ICyCutInst
        {
            private ICyUdbComponentItem m_item;

            /// <summary>
            /// A wrapper so that component-backed UDB items can be listed and version-updated like
            /// placed instances.
            /// </summary>
            public CyUdbInst(ICyUdbComponentItem item)
            {
                m_item = item;
            }

            public string GetUserGivenName()
            {
                return m_item.InstName.CanonicalName;
            }

            public CyErr UpdateComponentVersion(CyCompName chosenVersion)
            {
                // Only the component name changes. The caller saves the model.
                m_item.ComponentName = chosenVersion.ComponentName;
                return CyErr.Ok;
            }

            public string ComponentName
            {
                get { return m_item.ComponentName; }
            }
            public bool IsDesignWideComp
            {
                // UDB components are never design-wide.
                get { return false; }
            }
        }

        /// <summary>
        /// Called when preparing to codegen or making a cut - Generate CyInst stand-ins for components on this model.  These 
        /// need to be CyInst included in the netlist so that everything required for the component to build
        /// is found and built.  This can also be used for making a cut: the CyInsts normally given as annotations of specific
        /// named entities may be subject to cutting, and this function lets the caller know what entities will be represented
        /// by CyInsts.  This can be used to match CyInsts in codegen with those found by making the cut.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "bindContext")]
        public IEnumerable<ICyUdbComponentItem> GetCutItems(CyInstBindContext bindContext)
        {
            foreach (ICyUdbComponentItem compItem in FilterForType<ICyUdbComponentItem>(GetNamedEntities()))
            {
                yield return compItem;
            }
        }

        /// <summary>
        /// Processes entities that can be instances of symbols.
        /// </summary>
        /// <param name="entityList"></param>
        /// <param name="bindContext"></param>
        /// <returns></returns>
        internal IEnumerable<CyInst> GetComponentInstances(IEnumerable<ICyUdbNamedEntity> entityList, CyInstBindContext bindContext)
        {
            foreach (ICyUdbComponentItem compItem in FilterForType<ICyUdbComponentItem>(entityList))
            {
                yield return ConstructInst(compItem, bindContext);
            }
        }

        /// <summary>
        /// Use this to get a name for aux stuff within the codegen after a call to getCyInsts, otherwise codegen names
        /// haven't been set up for you.
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns></returns>
        internal GarreTecName CreateAutoNameForCodegen(string prefix)
        {
            return CreateAutoNameForCodegen(prefix, 1);
        }

        /// <summary>
        /// Create an internal name for signals.
        /// </summary>
        /// <param name="prefix">The prefix to use.</param>
        /// <param name="width">Bit width to use for this name.</param>
        /// <returns>A canonical name.</returns>
        internal GarreTecName CreateAutoNameForCodegen(string prefix, uint width)
        {
            // The name is checked against the model's HDL names and the names handed out earlier
            // in this run, then recorded, so the next call with the same prefix gets a different
            // name.
            string availableName = GetAvailableHdlName(m_codegenAutoNames, prefix);
            m_codegenAutoNames.Add(availableName);
            return CyUdbModelCodeGenerator.CreateS3DbName(availableName, width);
        }

        internal CyInst ConstructInst(ICyUdbComponentItem src, CyInstBindContext bindContext)
        {
            CyErr err;

            // Copies the item's parameters so that adding INSTANCE_NAME does not change the item.
            Dictionary<string, string> paramMap = new Dictionary<string, string>(src.Params);
            if (!paramMap.ContainsKey("INSTANCE_NAME")) // we always want this name to match the name provided by the component, no backdoors allowed!
            {
                paramMap.Add("INSTANCE_NAME", src.InstName.CanonicalName);
            }
            CyInst retVal = CyInst.CreateInst(src.ComponentName, bindContext, paramMap, out err);
            if (err.IsNotOk)
            {
                throw new InvalidOperationException(err.Message);
            }
            ICyUdbInstWireProvider wireProvider = src as ICyUdbInstWireProvider;

            foreach (CyInstTerminal term in retVal.Terminals)
            {
                string netName;
                bool validSig;
                GarreTecName wireName;

                // A terminal gets the user's wire only if the item provides wires and has a
                // valid-or-missing name for it. Otherwise it gets a fresh "Net_" name and is
                // marked as not a valid signal.
                if (wireProvider != null && wireProvider.Wires.TryGetValue(term.CanonicalName, out wireName) && wireName.IsValidOrMissing)
                {
                    netName = wireName.BaseName;
                    validSig = true;
                }
                else
                {
                    netName = CreateAutoNameForCodegen("Net_").CanonicalName;
                    validSig = false;
                }

                CySignal sig = new CySignal(netName, this);
                sig.Type = term.TermType;
                CySigSeg segment = new CySigSeg(netName, sig, validSig);

                // tell the instance about itself so that it can start producing correct netNames
                term.SetSigSegBackLink(segment);
            }

            return retVal;
        }

        public void PopulateParamsForCodegen(ICyInstHost host, CyInstBindContext bindContext)
        {
            // The context is replaced every call. m_params is cleared in place before being
            // swapped, so an older reference to the set sees it empty.
            m_evalContext = new CySchematicAnnotationChain(host, bindContext);
            if (m_params != null)
            {
                m_params.ClearParams();
            }
            // A placed instance supplies its own active parameters, deep-copied so codegen cannot
            // change the instance.
            if (host.ParentInst != null)
            {
                m_params = host.ParentInst.ActiveParams.DeepCopy();
                return;
            }

            // Without a parent instance the symbol defaults are used. If no symbol is found,
            // m_params stays as the cleared set.
            PopulateFormalsFromSymbol(host, bindContext);
        }

        private void PopulateFormalsFromSymbol(ICyInstHost host, CyInstBindContext bindContext )
        {
            CySymbol symbol = CySchematic.GetSymbol(host, bindContext);
            if (symbol != null)
            {
                // Copied so that the evaluation below does not change the symbol's defaults.
                m_params = symbol.DefaultParams.DeepCopy();
                CySchematic.EvaluateParamsAfterCopy(symbol, host, bindContext);
            }
        }

        /// <summary>
        /// Produce a prettier string out of the enum e.
        /// </summary>
        public static string GetDisplayString(CyUdbFunction func)
        {
            switch (func)
            {
                case CyUdbFunction.OP_PASS:
                        return GarreTecResource.UdbFunct_Pass;
                case CyUdbFunction.OP__INC:
                        return GarreTecResource.UdbFunct_Increment;
                case CyUdbFunction.OP__DEC:
                        return GarreTecResource.UdbFunct_Decrement;
                case CyUdbFunction.OP__ADD:
                        return GarreTecResource.UdbFunct_Add;
                case CyUdbFunction.OP__SUB:
                        return GarreTecResource.UdbFunct_Subtract;
                case CyUdbFunction.OP__XOR:
                        return GarreTecResource.UdbFunct_Xor;
                case CyUdbFunction.OP__AND:
                        return GarreTecResource.UdbFunct_And;
                case CyUdbFunction.OP___OR:
                        return GarreTecResource.UdbFunct_Or;
            }

            // Values without a display name fall back to the enum name.
            return func.ToString();
        }

        /// <summary>
        /// Produce a prettier string out of the enum e.
        /// </summary>
        public static string GetDisplayString(CyUdbSrcA srcA)
        {
            switch (srcA)
            {
                case CyUdbSrcA.A0:
                        return "A0";
                case CyUdbSrcA.A1:
                        return "A1";
            }

            return srcA.ToString();
        }

        /// <summary>
        /// Produce a prettier string out of the enum e.
        /// </summary>
        public static string GetDisplayString(CyUdbSrcB srcB)
        {
            switch (srcB)
            {
                case CyUdbSrcB.A0:
                        return "A0";
                case CyUdbSrcB.A1:
                        return "A1";
                case CyUdbSrcB.D0:
                        return "D0";
                case CyUdbSrcB.D1:
                        return "D1";
            }

            return srcB.ToString();
        }

        /// <summary>
        /// Produce a prettier string out of the enum e.
        /// </summary>
        public static string GetDisplayString(CyUdbA0WriteSource src)
        {
            switch (src)
            {
                case CyUdbA0WriteSource.SRC_NONE:
                        return "No-op";
                case CyUdbA0WriteSource.SRC__ALU:
                        return "ALUout";
                case CyUdbA0WriteSource.SRC___D0:
                        return "D0";
                case CyUdbA0WriteSource.SRC___F0:
                        return "F0";
            }

            return src.ToString();
        }

        /// <summary>
        /// Produce a prettier string out of the enum e.
        /// </summary>
        public static string GetDisplayString(CyUdbA1WriteSource src)
        {
            switch (src)
            {
                case CyUdbA1WriteSource.SRC_NONE:
                        return "No-op";
                case CyUdbA1WriteSource.SRC__ALU:
                        return "ALUout";
                case CyUdbA1WriteSource.SRC___D1:
                        return "D1";
                case CyUdbA1WriteSource.SRC___F1:
                        return "F1";
            }

            return src.ToString();
        }
        
        /// <summary>
        /// Produce a prettier string out of the enum e.
        /// </summary>
        public static string GetDisplayString(CyUdbCmp1Input cmp)
        {
            switch (cmp)
            {
                case CyUdbCmp1Input.A0_A0:
                        return "A0 compare to A0";
                case CyUdbCmp1Input.A0_D1:    
                        return "A0 compare to D1";
                case CyUdbCmp1Input.A1_A0:
                        return "A1 compare to A0";
                case CyUdbCmp1Input.A1_D1:
                        return "A1 compare to D1";
            }

            return cmp.ToString();
        }

        /// <summary>
        /// Undo support - revert to old datapath
        /// </summary>
        /// <param name="oldActive"></param>
        /// <returns></returns>
        CyUdbDatapath ICyUndoHost<CyUdbDatapath>.UndoInsert(CyUdbDatapath oldActive)
        {
            // Undoing an insert removes the item the undo framework prepared.
            CyUdbDatapath retVal = UndoInsertPrep(oldActive);
            RemoveDatapathCommon(retVal);
            UndoInsertPost(retVal);
            return retVal;
        }

        /// <summary>
        /// Undo support - revert to deleted datapath
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbDatapath ICyUndoHost<CyUdbDatapath>.UndoRemove(CyUdbDatapath newActive)
        {
            UndoRemovePrep(newActive);
            AddDatapathCommon(newActive);
            UndoRemovePost(newActive);
            return newActive;
        }

        /// <summary>
        /// Undo support - switch between two states of datapath
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbDatapath ICyUndoHost<CyUdbDatapath>.UndoModify(CyUdbDatapath newActive)
        {
            // A modify swaps objects: the old one comes out and the new one goes in. Name
            // preparation and shape pushing run again on the new one.
            CyUdbDatapath retVal = UndoModifyPrep(newActive);
            RemoveDatapathCommon(retVal);
            UndoModifyPost(retVal, newActive);
            AddDatapathCommon(newActive);
            return retVal;
        }

        /// <summary>
        /// Undo support - switch between two states of control reg
        /// </summary>
        /// <param name="oldActive"></param>
        /// <returns></returns>
        CyUdbControlReg ICyUndoHost<CyUdbControlReg>.UndoInsert(CyUdbControlReg oldActive)
        {
            CyUdbControlReg retVal = UndoInsertPrep(oldActive);
            RemoveControlRegCommon(retVal);
            UndoInsertPost(retVal);
            return retVal;
        }

        /// <summary>
        /// Undo support - revert to deleted control reg
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbControlReg ICyUndoHost<CyUdbControlReg>.UndoRemove(CyUdbControlReg newActive)
        {
            UndoRemovePrep(newActive);
            AddControlRegCommon(newActive);
            UndoRemovePost(newActive);
            return newActive;
        }

        /// <summary>
        /// Undo support - switch between two states of control reg
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbControlReg ICyUndoHost<CyUdbControlReg>.UndoModify(CyUdbControlReg newActive)
        {
            CyUdbControlReg retVal = UndoModifyPrep(newActive);
            RemoveControlRegCommon(retVal);
            UndoModifyPost(retVal, newActive);
            AddControlRegCommon(newActive);
            return retVal;
        }

        /// <summary>
        /// Undo support - switch between two states of FSM State
        /// </summary>
        /// <param name="oldActive"></param>
        /// <returns></returns>
        CyUdbFsmState ICyUndoHost<CyUdbFsmState>.UndoInsert(CyUdbFsmState oldActive)
        {
            CyUdbFsmState retVal = UndoInsertPrep(oldActive);
            RemoveFsmStateCommon(retVal);
            UndoInsertPost(retVal);
            return retVal;
        }

        /// <summary>
        /// Undo support - revert to deleted FSM State
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbFsmState ICyUndoHost<CyUdbFsmState>.UndoRemove(CyUdbFsmState newActive)
        {
            UndoRemovePrep(newActive);
            // Re-adding a state keeps its encoding; connectivity is recomputed as on a normal add.
            AddFsmStateCommon(newActive);
            UndoRemovePost(newActive);
            return newActive;
        }

        /// <summary>
        /// Undo support - switch between two states of FSM State
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbFsmState ICyUndoHost<CyUdbFsmState>.UndoModify(CyUdbFsmState newActive)
        {
            CyUdbFsmState retVal = UndoModifyPrep(newActive);
            RemoveFsmStateCommon(retVal);
            UndoModifyPost(retVal, newActive);
            AddFsmStateCommon(newActive);
            return retVal;
        }

        /// <summary>
        /// Undo support - switch between two states of FSM transition
        /// </summary>
        /// <param name="oldActive"></param>
        /// <returns></returns>
        CyUdbFsmTransition ICyUndoHost<CyUdbFsmTransition>.UndoInsert(CyUdbFsmTransition oldActive)
        {
            CyUdbFsmTransition retVal = UndoInsertPrep(oldActive);
            RemoveFsmTransitionCommon(retVal);
            UndoInsertPost(retVal);
            return retVal;
        }

        /// <summary>
        /// Undo support - revert to deleted FSM Transition
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbFsmTransition ICyUndoHost<CyUdbFsmTransition>.UndoRemove(CyUdbFsmTransition newActive)
        {
            UndoRemovePrep(newActive);
            AddFsmTransitionCommon(newActive);
            UndoRemovePost(newActive);
            return newActive;
        }

        /// <summary>
        /// Undo support - switch between two states of FSM Transition
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbFsmTransition ICyUndoHost<CyUdbFsmTransition>.UndoModify(CyUdbFsmTransition newActive)
        {
            CyUdbFsmTransition retVal = UndoModifyPrep(newActive);
            RemoveFsmTransitionCommon(retVal);
            UndoModifyPost(retVal, newActive);
            AddFsmTransitionCommon(newActive);
            return retVal;
        }

        /// <summary>
        /// Undo support - switch between two states of Status Reg
        /// </summary>
        /// <param name="oldActive"></param>
        /// <returns></returns>
        CyUdbStatusReg ICyUndoHost<CyUdbStatusReg>.UndoInsert(CyUdbStatusReg oldActive)
        {
            CyUdbStatusReg retVal = UndoInsertPrep(oldActive);
            RemoveStatusRegCommon(retVal);
            UndoInsertPost(retVal);
            return retVal;
        }

        /// <summary>
        /// Undo support - revert to deleted Status Reg
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbStatusReg ICyUndoHost<CyUdbStatusReg>.UndoRemove(CyUdbStatusReg newActive)
        {
            UndoRemovePrep(newActive);
            AddStatusRegCommon(newActive);
            UndoRemovePost(newActive);
            return newActive;
        }

        /// <summary>
        /// Undo support - switch between two states of Status Reg
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbStatusReg ICyUndoHost<CyUdbStatusReg>.UndoModify(CyUdbStatusReg newActive)
        {
            CyUdbStatusReg retVal = UndoModifyPrep(newActive);
            RemoveStatusRegCommon(retVal);
            UndoModifyPost(retVal, newActive);
            AddStatusRegCommon(newActive);
            return retVal;
        }

        /// <summary>
        /// Undo support - switch between two states of Status Int Reg
        /// </summary>
        /// <param name="oldActive"></param>
        /// <returns></returns>
        CyUdbStatusIntReg ICyUndoHost<CyUdbStatusIntReg>.UndoInsert(CyUdbStatusIntReg oldActive)
        {
            CyUdbStatusIntReg retVal = UndoInsertPrep(oldActive);
            RemoveStatusIntRegCommon(retVal);
            UndoInsertPost(retVal);
            return retVal;
        }

        /// <summary>
        /// Undo support - revert to deleted Status Int Reg
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbStatusIntReg ICyUndoHost<CyUdbStatusIntReg>.UndoRemove(CyUdbStatusIntReg newActive)
        {
            UndoRemovePrep(newActive);
            AddStatusIntRegCommon(newActive);
            UndoRemovePost(newActive);
            return newActive;
        }

        /// <summary>
        /// Undo support - switch between two states of Status Int Reg
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbStatusIntReg ICyUndoHost<CyUdbStatusIntReg>.UndoModify(CyUdbStatusIntReg newActive)
        {
            CyUdbStatusIntReg retVal = UndoModifyPrep(newActive);
            RemoveStatusIntRegCommon(retVal);
            UndoModifyPost(retVal, newActive);
            AddStatusIntRegCommon(newActive);
            return retVal;
        }

        /// <summary>
        /// Undo support - switch between two states of count 7.
        /// </summary>
        /// <param name="oldActive"></param>
        /// <returns></returns>
        CyUdbCount7 ICyUndoHost<CyUdbCount7>.UndoInsert(CyUdbCount7 oldActive)
        {
            CyUdbCount7 retVal = UndoInsertPrep(oldActive);
            RemoveCount7Common(retVal);
            UndoInsertPost(retVal);
            return retVal;
        }

        /// <summary>
        /// Undo support - restore deleted count 7.
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbCount7 ICyUndoHost<CyUdbCount7>.UndoRemove(CyUdbCount7 newActive)
        {
            UndoRemovePrep(newActive);
            AddCount7Common(newActive);
            UndoRemovePost(newActive);
            return newActive;
        }

        /// <summary>
        /// Undo support - switch between two states of count 7.
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbCount7 ICyUndoHost<CyUdbCount7>.UndoModify(CyUdbCount7 newActive)
        {
            CyUdbCount7 retVal = UndoModifyPrep(newActive);
            RemoveCount7Common(retVal);
            UndoModifyPost(retVal, newActive);
            AddCount7Common(newActive);
            return retVal;
        }

        /// <summary>
        /// Undo support - switch between two states of variable
        /// </summary>
        /// <param name="oldActive"></param>
        /// <returns></returns>
        CyUdbVariable ICyUndoHost<CyUdbVariable>.UndoInsert(CyUdbVariable oldActive)
        {
            CyUdbVariable retVal = UndoInsertPrep(oldActive);
            RemoveVariableCommon(retVal);
            UndoInsertPost(retVal);
            return retVal;
        }

        /// <summary>
        /// Undo support - restore intermediate variable
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbVariable ICyUndoHost<CyUdbVariable>.UndoRemove(CyUdbVariable newActive)
        {
            ICyUdbInOutVarUndoHelper helper = newActive;
            UndoRemovePrep(newActive);
            // Inputs, outputs and variables go back at their recorded index, so undo keeps the
            // list order. Other kinds are appended.
            AddVariableCommon(newActive, helper.IndexForUndoRedo);
            UndoRemovePost(newActive);
            return newActive;
        }

        /// <summary>
        /// Undo support - switch between two states of intermediate variable
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbVariable ICyUndoHost<CyUdbVariable>.UndoModify(CyUdbVariable newActive)
        {
            ICyUdbInOutVarUndoHelper helper = newActive;
            CyUdbVariable retVal = UndoModifyPrep(newActive);
            RemoveVariableCommon(retVal);
            UndoModifyPost(retVal, newActive);
            AddVariableCommon(newActive, helper.IndexForUndoRedo);
            return retVal;
        }

        /// <summary>
        /// Undo support - switch between two states of input
        /// </summary>
        /// <param name="oldActive"></param>
        /// <returns></returns>
        CyUdbInput ICyUndoHost<CyUdbInput>.UndoInsert(CyUdbInput oldActive)
        {
            CyUdbInput retVal = UndoInsertPrep(oldActive);
            RemoveInputCommon(retVal);
            m_inputs.Remove(retVal);
            UndoInsertPost(retVal);
            return retVal;
        }

        /// <summary>
        /// Undo support - restore intermediate input
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbInput ICyUndoHost<CyUdbInput>.UndoRemove(CyUdbInput newActive)
        {
            ICyUdbInOutVarUndoHelper helper = newActive;
            UndoRemovePrep(newActive);
            AddInputCommon(newActive, helper.IndexForUndoRedo);
            UndoRemovePost(newActive);
            return newActive;
        }

        /// <summary>
        /// Undo support - switch between two states of intermediate input
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbInput ICyUndoHost<CyUdbInput>.UndoModify(CyUdbInput newActive)
        {
            ICyUdbInOutVarUndoHelper helper = newActive;
            CyUdbInput retVal = UndoModifyPrep(newActive);
            RemoveInputCommon(retVal);
            UndoModifyPost(retVal, newActive);
            AddInputCommon(newActive, helper.IndexForUndoRedo);
            return retVal;
        }

        /// <summary>
        /// Undo support - switch between two states of output
        /// </summary>
        /// <param name="oldActive"></param>
        /// <returns></returns>
        CyUdbOutput ICyUndoHost<CyUdbOutput>.UndoInsert(CyUdbOutput oldActive)
        {
            CyUdbOutput retVal = UndoInsertPrep(oldActive);
            RemoveOutputCommon(retVal);
            UndoInsertPost(retVal);
            return retVal;
        }

        /// <summary>
        /// Undo support - restore intermediate output
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbOutput ICyUndoHost<CyUdbOutput>.UndoRemove(CyUdbOutput newActive)
        {
            ICyUdbInOutVarUndoHelper helper = newActive;
            UndoRemovePrep(newActive);
            AddOutputCommon(newActive, helper.IndexForUndoRedo);
            UndoRemovePost(newActive);
            return newActive;
        }

        /// <summary>
        /// Undo support - switch between two states of intermediate output
        /// </summary>
        /// <param name="newActive"></param>
        /// <returns></returns>
        CyUdbOutput ICyUndoHost<CyUdbOutput>.UndoModify(CyUdbOutput newActive)
        {
            ICyUdbInOutVarUndoHelper helper = newActive;
            CyUdbOutput retVal = UndoModifyPrep(newActive);
            RemoveOutputCommon(retVal);
            UndoModifyPost(retVal, newActive);
            AddOutputCommon(newActive, helper.IndexForUndoRedo);
            return retVal;
        }

        #region Graph

        /// <summary>
        /// Visitor class for TraverseReachableStates
        /// </summary>
        /// <typeparam name="TState">State type.</typeparam>
        /// <typeparam name="TVal"></typeparam>
        /// <param name="state"></param>
        /// <param name="value">Shared value.</param>
        /// <returns>If return true terminate search, if false continue.</returns>
        public delegate bool CyUdbFsmVisitor<TState, TVal>(TState state, TVal value);

        /// <summary>
        /// Visit nodes of the graph that are reachable from this node and allow del perform some task for each state, initialized with a value for use by the call back.
        /// </summary>
        public static bool VisitReachableStates<TState, TVal>(TState startState, CyUdbFsmVisitor<TState, TVal> action, TVal value)
            where TState : ICyUdbFsmGraphNode
        {
            // The visited set is shared across the whole walk, so each state is visited once even
            // in cyclic graphs.
            HashSet<TState> visted = new HashSet<TState>();
            return _VisitReachableStates<TState, TVal>(visted, startState, action, value);
        }
        
        /// <summary>
        /// Workhorse for <see cref="VisitReachableStates"/>.
        /// </summary>
        private static bool _VisitReachableStates<TState, TVal>(ICollection<TState> visted, TState startState, CyUdbFsmVisitor<TState, TVal> action, TVal value)
            where TState : ICyUdbFsmGraphNode
        {
            if (!visted.Contains(startState))
            {
                visted.Add(startState);
                // The visitor runs before the state's successors (preorder). Returning true stops
                // the entire walk, not just this branch.
                bool term = action(startState, value);
                if (term) // terminate search!
                {
                    return true;
                }

                foreach (ICyUdbFsmGraphEdge outboundTrans in startState.OutboundTransitions)
                {
                    foreach (ICyUdbFsmGraphNode node in outboundTrans.EndStates)
                    {
                        // Assumes every end state is a TState. Any other node type throws an
                        // InvalidCastException.
                        TState subState = (TState)node;
                        // Recursive, so the depth grows with the longest chain of distinct states.
                        term = _VisitReachableStates(visted, subState, action, value);
                        if (term) // terminate search!
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Grab everything for the F9 dialog
        /// </summary>
        /// <param name="includeHidden"></param>
        /// <param name="justSelection"></param>
        /// <param name="selectedIds"></param>
        /// <returns></returns>
        public override SortedList<int, List<CyFindObj>> GetFindObjs(bool includeHidden, bool justSelection, List<string> selectedIds)
        {
            SortedList<int, List<CyFindObj>> retVal = base.GetFindObjs(includeHidden, justSelection, selectedIds);

            List<CyFindObj> objs;
            // All UDB find objects are grouped under the last sheet's index, whatever sheet the
            // item sits on.
            if (!retVal.TryGetValue(SheetMgr.SheetCount - 1, out objs))
            {
                objs = new List<CyFindObj>();
                retVal.Add(SheetMgr.SheetCount - 1, objs);
            }

            foreach (ICyUdbNamedEntity entity in GetNamedEntities())
            {
                // With justSelection, only selected entities are listed. Otherwise all of them
                // are.
                if (entity.IsSelected || !justSelection)
                {
                    foreach (CyUdbHdlName hdl in entity.GetHdlNames())
                    {
                        IList<CyDocLoc> locs = new List<CyDocLoc>(entity.CreateDocLocs()); // recursive call on entity

                        // One find entry per HDL name, so an entity with several names shows up
                        // several times.
                        CyFindObj obj = new CyFindObj(hdl.Name.BaseName, SheetMgr.SheetCount - 1, locs, hdl.Name.BaseName);
                        objs.Add(obj);
                    }
                }
            }

            return retVal;
        }

        internal int GetIndex(CyUdbInput item)
        {
            return m_inputs.IndexOf(item);
        }

        internal int GetIndex(CyUdbOutput item)
        {
            return m_outputs.IndexOf(item);
        }

        internal int GetIndex(CyUdbVariable item)
        {
            return m_variables.IndexOf(item);
        }
        
        #region Project Rep Updating
        /// <summary>
        /// Returns the version specific insts of the udb.  Only returns instances
        /// which are components.
        /// </summary>
        public IEnumerable<ICyCutInst> Insts
        {
            get 
            {
                // Only control, count7, status-interrupt and status registers are listed.
                // Datapaths never take part in version updates.
                List<ICyCutInst> insts = new List<ICyCutInst>();
                
                // get all possible udb instances
                insts.AddRange(m_controlRegs.Select(cr => new CyUdbInst(cr)));
                insts.AddRange(m_count7s.Select(c7 => new CyUdbInst(c7)));
                insts.AddRange(m_statusIntRegs.Select(si => new CyUdbInst(si)));
                insts.AddRange(m_statusRegs.Select(sr => new CyUdbInst(sr)));

                // An item made while the library lacked its component has no component name.
                return insts.Where(inst => inst.ComponentName != null).ToList();
            }
        }

        /// <summary>
        /// Updates the version of the components that are used.  Takes a set of 
        /// udb instances as determined by this.Insts and updates the corresponding
        /// udb im component with the chosen version
        /// </summary>
        /// <param name="updates"></param>
        public CyErr UpdateComponentVersions(IEnumerable<KeyValuePair<ICyCutInst, CyCompName>> updates, WellaTo fwk)
        {
            // Insts builds new wrappers on each read. Taking it once here means the updates below
            // change the same items.
            IEnumerable<ICyCutInst> insts = Insts;

            /* UDB instances don't have associated display names.  It's by design
             * that you can't alter the displayed name of your UDB IM components. 
             * So here I just search and see if the inst and the update are the same
             * component, not instance name.
             * */ 
            bool modifiedThis = false;
            foreach(KeyValuePair<ICyCutInst, CyCompName> update in updates)
            {
                ICyCutInst key = update.Key;
                CyCompName chosenVersion = update.Value;

                CyUdbInst inst = null; // get inst that was used to make found1 but is instance of this shape
                foreach (CyUdbInst udbInst in insts)
                {
                    // Matched by user-given name. If several match, the last one wins.
                    if (udbInst.GetUserGivenName() == key.GetUserGivenName())
                    {
                        inst = udbInst;
                    }
                }

                if (inst != null)
                {
                    inst.UpdateComponentVersion(chosenVersion);
                    modifiedThis = true;
                }
            }

            CyErr saveErr = CyErr.Ok;
            // The file is saved and the open document reloaded only when something changed.
            // Otherwise Ok is returned without touching disk.
            if (modifiedThis)
            {
                Save(FileName, true, out saveErr);

                ICyDocument doc;
                if (fwk != null && fwk.DocumentManager.TryGetDocument(FileName, out doc))
                {
                    doc.ReloadFile();
                }
            }

            return saveErr;
        }
        #endregion

        #region Rfr
        public override void Disentangle()
        {
            // Unregisters before the base teardown, matching the registration in both
            // constructors.
            UnregisterForRfrEvents();
            base.Disentangle();
        }

        private void RegisterForRfrEvents()
        {
            // The model only listens for clock frequency notices.
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.CYRFRMGRACTION_SEND_CLOCK_FREQUENCIES, this);  // determine clock frequency
        }

        private void UnregisterForRfrEvents()
        {
            RfrMgr.UnRegisterAllActions(this);
        }

        void ICyRfrReceivingClient.ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            // A change to clocks directly algters HwParams - just update the code gen context
            CyUdbModelProxyHost host = new CyUdbModelProxyHost(this);
            // Rebuilds the evaluation context and parameters with a host that has no parent
            // instance.
            CyInstBindContext bindContext = host.EvalContext;
            PopulateParamsForCodegen(host, bindContext);
        }
        #endregion
        
        #region Description

        /// <summary>
        /// Map all cartons to pages by inspecting those objects that can have cartons.
        /// </summary>
        protected override Dictionary<int, List<CyCarton>> GatherCartonsBySheet()
        {
            Dictionary<int, List<CyCarton>> retVal = base.GatherCartonsBySheet();
            
            // Cartons are added per item kind. Inputs, outputs and variables have no shapes and
            // are left out.
            AddCartonsTo(retVal, m_datapaths);
            AddCartonsTo(retVal, m_controlRegs);
            AddCartonsTo(retVal, m_statusRegs);
            AddCartonsTo(retVal, m_statusIntRegs);
            AddCartonsTo(retVal, m_count7s);
            AddCartonsTo(retVal, m_fsmStates.Values);
            AddCartonsTo(retVal, m_fsmTransitions.Values);

            return retVal;
        }

        protected override void GenerateSemanticDescriptionFile(XmlWriter writer)
        {
            // This element order is the order of the description document. The base content comes
            // last.
            SemanticDescriptionFile_WriteInputs(writer);
            SemanticDescriptionFile_WriteOutputs(writer);
            SemanticDescriptionFile_WriteVariables(writer);
            SemanticDescriptionFile_WriteDataPaths(writer);
            SemanticDescriptionFile_WriteControlRegisters(writer);
            SemanticDescriptionFile_WriteStatusRegisters(writer);
            SemanticDescriptionFile_WriteStatusIntRegisters(writer);
            SemanticDescriptionFile_WriteCount7Registers(writer);
            SemanticDescriptionFile_WriteFsmStates(writer);
            SemanticDescriptionFile_WriteFsmTransitions(writer);
            base.GenerateSemanticDescriptionFile(writer);
        }

        private void SemanticDescriptionFile_WriteFsmTransitions(XmlWriter writer)
        {
            // Sorted by id so the output is stable between runs. SortedList uses the default,
            // culture-sensitive string comparer and throws on duplicate keys.
            SortedList<string, CyUdbFsmTransition> sortedTransitions = new SortedList<string, CyUdbFsmTransition>();

            foreach (KeyValuePair<string, CyUdbFsmTransition> fsmTransition in m_fsmTransitions)
            {
                sortedTransitions.Add(fsmTransition.Key, fsmTransition.Value);
            }
            
            writer.WriteStartElement("FsmTransitions");
            writer.WriteAttributeString("count", sortedTransitions.Count.ToString());

            foreach (KeyValuePair<string, CyUdbFsmTransition> fsmTransition in sortedTransitions)
            {
                string transId = fsmTransition.Key;
                CyUdbFsmTransition trans = fsmTransition.Value;

                writer.WriteStartElement("Transition");
                writer.WriteAttributeString("id", transId);

                foreach (string startStateId in trans.StartStateIds)
                {
                    writer.WriteStartElement("StartState");
                    writer.WriteAttributeString("id", startStateId);
                    // Every start and end state id must be present in m_fsmStates. The indexer
                    // throws KeyNotFoundException otherwise.
                    writer.WriteAttributeString("name", m_fsmStates[startStateId].StateName.ToString());
                    writer.WriteEndElement();
                }

                foreach (string endStateId in trans.EndStateIds)
                {
                    writer.WriteStartElement("EndState");
                    writer.WriteAttributeString("id", endStateId);
                    writer.WriteAttributeString("name", m_fsmStates[endStateId].StateName.ToString());
                    writer.WriteEndElement();
                }

                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Expression", trans.Transition.Expression);

                writer.WriteStartElement("VariableAssignments");
                writer.WriteAttributeString("count", trans.ExpressionCount.ToString());
                foreach (CyUdbNamedExpr assignment in trans.Expressions)
                {
                    string expr = string.Format("{0} = {1}", assignment.Name, assignment.Expression);
                    CyDescriptionFileWriter.WriteElementStringOrCData(writer, "VariableAssignment", expr);
                }
                writer.WriteEndElement();

                writer.WriteEndElement(); // Transition
            }

            writer.WriteEndElement(); // FsmTransitions
        }

        private void SemanticDescriptionFile_WriteFsmStates(XmlWriter writer)
        {
            SortedList<string, CyUdbFsmState> sortedStates = new SortedList<string, CyUdbFsmState>();

            foreach (KeyValuePair<string, CyUdbFsmState> fsmState in m_fsmStates)
            {
                sortedStates.Add(fsmState.Key, fsmState.Value);
            }

            writer.WriteStartElement("FsmStates");
            writer.WriteAttributeString("count", sortedStates.Count.ToString());

            foreach (KeyValuePair<string, CyUdbFsmState> fsmState in sortedStates)
            {
                string stateId = fsmState.Key;
                CyUdbFsmState state = fsmState.Value;

                writer.WriteStartElement("State");
                writer.WriteAttributeString("id", stateId);
                writer.WriteAttributeString("name", state.StateName.ToString());
                writer.WriteAttributeString("encoding", state.EncodingExpr);
                writer.WriteAttributeString("isStartState", CyDescriptionFileWriter.ConvertBool(state.IsStartState));
                // Shows the value set by the most recent CalcFsmConnectivity, which may be
                // "<unknown>" or "<multiple>".
                writer.WriteAttributeString("machineName", state.DerivedMachineName.ToString());

                // Only start states carry a reset condition.
                if (state.IsStartState)
                {
                    CyDescriptionFileWriter.WriteElementStringOrCData(writer, "ResetCondition", state.ResetCondition.Expression);
                }

                writer.WriteStartElement("VariableAssignments");
                writer.WriteAttributeString("displayOnSheet", CyDescriptionFileWriter.ConvertBool(state.ShowAssignments));
                writer.WriteAttributeString("count", state.ExpressionCount.ToString());
                foreach (CyUdbNamedExpr assignment in state.Expressions)
                {
                    string expr = string.Format("{0} = {1}", assignment.Name, assignment.Expression);
                    CyDescriptionFileWriter.WriteElementStringOrCData(writer, "VariableAssignment", expr);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("OutboundTransitionPriorityOrder");
                // Outbound transitions are written in priority order, not id order.
                foreach (string transid in state.OutboundTransitionIdsInOrder)
                {
                    CyDescriptionFileWriter.WriteElementWithValueAttribute(writer, "Id", transid);
                }
                writer.WriteEndElement();

                writer.WriteEndElement(); // State
            }

            writer.WriteEndElement(); // FsmStates
        }

        private void SemanticDescriptionFile_WriteCount7Registers(XmlWriter writer)
        {
            writer.WriteStartElement("Count7s");
            writer.WriteAttributeString("count", m_count7s.Count.ToString());

            foreach (CyUdbCount7 c7 in m_count7s)
            {
                writer.WriteStartElement("Count7");
                writer.WriteAttributeString("name", c7.InstName.ToString());
                writer.WriteAttributeString("componentName", c7.ComponentName.ToString());
                writer.WriteAttributeString("period", c7.PeriodValueExpr);
                writer.WriteAttributeString("terminalCount", c7.TcAlias.ToString());

                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Reset", c7.ResetExpression);
                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Enabled", c7.EnableExpression);
                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Load", c7.LoadExpression);

                writer.WriteEndElement(); // Count7
            }

            writer.WriteEndElement(); // Count7s
        }

        private void SemanticDescriptionFile_WriteStatusIntRegisters(XmlWriter writer)
        {
            writer.WriteStartElement("StatusIntRegisters");
            writer.WriteAttributeString("count", m_statusIntRegs.Count.ToString());

            foreach (CyUdbStatusIntReg statusIntReg in m_statusIntRegs)
            {
                writer.WriteStartElement("StatusIntRegister");
                writer.WriteAttributeString("name", statusIntReg.InstName.ToString());
                writer.WriteAttributeString("componentName", statusIntReg.ComponentName.ToString());
                writer.WriteAttributeString("interrupt", statusIntReg.InterruptAlias.ToString());
                writer.WriteAttributeString("bitCount", statusIntReg.BitCount.ToString());

                // The bit index comes from enumeration order, not from a stored field.
                int index = 0;
                foreach (CyUdbStatusIntBit statusBit in statusIntReg.Bits)
                {
                    writer.WriteStartElement("Bit");
                    writer.WriteAttributeString("index", index.ToString());
                    writer.WriteAttributeString("mode", statusBit.IsSticky ? "Sticky" : "Transparent");
                    writer.WriteAttributeString("mask", statusBit.IsMasked ? "1" : "0");

                    CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Expression", statusBit.Output.Expression);
                    
                    writer.WriteEndElement(); // Bit
                    ++index;
                }

                writer.WriteEndElement(); // StatusIntRegister
            }

            writer.WriteEndElement(); // StatusIntRegisters
        }

        private void SemanticDescriptionFile_WriteStatusRegisters(XmlWriter writer)
        {
            writer.WriteStartElement("StatusRegisters");
            writer.WriteAttributeString("count", m_statusRegs.Count.ToString());

            foreach (CyUdbStatusReg statusReg in m_statusRegs)
            {
                writer.WriteStartElement("StatusRegister");
                writer.WriteAttributeString("name", statusReg.InstName.ToString());
                writer.WriteAttributeString("componentName", statusReg.ComponentName.ToString());
                writer.WriteAttributeString("bitCount", statusReg.BitCount.ToString());

                int index = 0;
                foreach (CyUdbStatusBit statusBit in statusReg.Bits)
                {
                    writer.WriteStartElement("Bit");
                    writer.WriteAttributeString("index", index.ToString());
                    writer.WriteAttributeString("mode", statusBit.IsSticky ? "Sticky" : "Transparent");

                    CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Expression", statusBit.Output.Expression);
                    
                    writer.WriteEndElement(); // Bit
                    ++index;
                }

                writer.WriteEndElement(); // StatusRegister
            }

            writer.WriteEndElement(); // StatusRegisters
        }

        private void SemanticDescriptionFile_WriteControlRegisters(XmlWriter writer)
        {
            writer.WriteStartElement("ControlRegisters");
            writer.WriteAttributeString("count", m_controlRegs.Count.ToString());

            foreach (CyUdbControlReg controlReg in m_controlRegs)
            {
                writer.WriteStartElement("ControlRegister");
                writer.WriteAttributeString("name", controlReg.InstName.ToString());
                writer.WriteAttributeString("componentName", controlReg.ComponentName.ToString());
                writer.WriteAttributeString("bitCount", controlReg.BitCount.ToString());

                int index = 0;
                foreach (CyUdbControlBit controlBit in controlReg.Bits)
                {
                    writer.WriteStartElement("Bit");
                    writer.WriteAttributeString("index", index.ToString());
                    writer.WriteAttributeString("name", controlBit.Alias.ToString());
                    writer.WriteAttributeString("initialValue", controlBit.InitValueIs0 ? "0" : "1");
                    writer.WriteAttributeString("mode", controlBit.Mode.ToString());
                    
                    writer.WriteEndElement(); // Bit
                    ++index;
                }
                
                writer.WriteEndElement(); // ControlRegister
            }
            
            writer.WriteEndElement(); // ControlRegisters
        }


        private void SemanticDescriptionFile_WriteDataPaths(XmlWriter writer)
        {
            writer.WriteStartElement("DataPaths");
            writer.WriteAttributeString("count", m_datapaths.Count.ToString());

            foreach (CyUdbDatapath dataPath in m_datapaths)
            {
                writer.WriteStartElement("DataPath");
                writer.WriteAttributeString("name", dataPath.InstName.ToString());
                writer.WriteAttributeString("width", dataPath.Width.ToString());
                writer.WriteAttributeString("msbOffset", dataPath.MsbOffset.ToString());

                SemanticDescriptionFile_WriteDataPathProperties(writer, dataPath);
                SemanticDescriptionFile_WriteDataPathInputs(writer, dataPath);
                SemanticDescriptionFile_WriteDataPathRegisters(writer, dataPath);
                SemanticDescriptionFile_WriteDataPathOutputs(writer, dataPath);
                SemanticDescriptionFile_WriteDataPathInstructions(writer, dataPath);

                writer.WriteEndElement(); // DataPath
            }

            writer.WriteEndElement(); // DataPaths
        }

        private void SemanticDescriptionFile_WriteDataPathInstructions(XmlWriter writer, CyUdbDatapath dataPath)
        {
            writer.WriteStartElement("DataPathInstructions");

            for (int i = 0; i < dataPath.InstructionCount; ++i)
            {
                CyUdbInstruction instr = dataPath.GetInstruction(i);
                
                writer.WriteStartElement("DataPathInstruction");
                writer.WriteAttributeString("address", instr.Address);

                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Comment", instr.Comment);

                writer.WriteStartElement("AluOperation");
                writer.WriteAttributeString("functionLeftOperand", GetDisplayString(instr.SrcA));
                writer.WriteAttributeString("functionOperator", GetDisplayString(instr.Function));
                // PASS has no right operand, so the attribute is left out.
                if (instr.Function != CyUdbFunction.OP_PASS)
                {
                    writer.WriteAttributeString("functionRightOperand", GetDisplayString(instr.SrcB));
                }
                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Shift", dataPath.GetDisplayString(instr.Shift));
                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "ALU_out", CyUdbInstruction.GetAluOut(instr));
                writer.WriteEndElement(); // AluOperation

                writer.WriteStartElement("RegisterWrites");
                writer.WriteAttributeString("writeA0", GetDisplayString(instr.A0WriteSource));
                writer.WriteAttributeString("writeA1", GetDisplayString(instr.A1WriteSource));
                writer.WriteEndElement(); // RegisterWrites

                string compareType;  
                switch (instr.CompareConfig)
                {
                    case CyUdbCompareConfig.CFGA:
                        compareType = "Config A: " + CyUdbDatapath.GetDisplayString(dataPath.CompSelConfigA, dataPath.Cmask1Enabled);
                        break;
                    case CyUdbCompareConfig.CFGB:
                        compareType = "Config B: " + CyUdbDatapath.GetDisplayString(dataPath.CompSelConfigB, dataPath.Cmask1Enabled);
                        break;
                    // Any config other than A or B is written by its enum name without comparator
                    // details.
                    default:
                        compareType = instr.CompareConfig.ToString();
                        break;
                }
                CyDescriptionFileWriter.WriteElementWithValueAttribute(writer, "CompareOption1", compareType);

                writer.WriteEndElement(); // DataPathInstruction
            }

            writer.WriteEndElement(); // DataPathInstructions
        }

        private void SemanticDescriptionFile_WriteDataPathOutputs(XmlWriter writer, CyUdbDatapath dataPath)
        {
            writer.WriteStartElement("DataPathOutputs");

            int outputIndex = 0;
            foreach (CyUdbDpOutput output in dataPath.DpOutputs)
            {
                writer.WriteStartElement("DataPathOutput");
                writer.WriteAttributeString("index", outputIndex.ToString());
                writer.WriteAttributeString("name", output.OutputName.ToString());

                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Selection", dataPath.GetDisplayString(output.DpOutput));

                writer.WriteEndElement(); // DataPathOutput
                ++outputIndex;
            }

            writer.WriteEndElement(); // DataPathOutputs
        }

        private void SemanticDescriptionFile_WriteDataPathRegisters(XmlWriter writer, CyUdbDatapath dataPath)
        {
            writer.WriteStartElement("DataPathRegisters");

            // A0 and A1 have no load source, and F0/F1 have no initial value. Fixed placeholder
            // text is written for these.
            SemanticDescriptionFile_WriteDataPathRegister(writer, "A0", "Not supported", dataPath.A0InitValueExpr);
            SemanticDescriptionFile_WriteDataPathRegister(writer, "A1", "Not supported", dataPath.A1InitValueExpr);
            SemanticDescriptionFile_WriteDataPathRegister(writer, "D0", dataPath.D0Load.DpInput.GetEnumDisplayName(), dataPath.D0InitValueExpr);
            SemanticDescriptionFile_WriteDataPathRegister(writer, "D1", dataPath.D1Load.DpInput.GetEnumDisplayName(), dataPath.D1InitValueExpr);
            SemanticDescriptionFile_WriteDataPathRegister(writer, "F0", dataPath.F0Load.DpInput.GetEnumDisplayName(), "Not Supported");
            SemanticDescriptionFile_WriteDataPathRegister(writer, "F1", dataPath.F1Load.DpInput.GetEnumDisplayName(), "Not Supported");

            writer.WriteEndElement(); // DataPathRegisters
        }

        private void SemanticDescriptionFile_WriteDataPathRegister(XmlWriter writer, string name, 
            string load, string initValue)
        {
            writer.WriteStartElement("Register");

            writer.WriteAttributeString("name", name);
            writer.WriteAttributeString("load", load);
            writer.WriteAttributeString("initialValue", initValue);

            writer.WriteEndElement(); // Register
        }

        private void SemanticDescriptionFile_WriteDataPathInputs(XmlWriter writer, CyUdbDatapath dataPath)
        {
            writer.WriteStartElement("DataPathInputs");

            int inputIndex = 0;
            foreach (CyUdbDpInput input in dataPath.DpInputs)
            {
                writer.WriteStartElement("DataPathInput");
                writer.WriteAttributeString("index", inputIndex.ToString());
                writer.WriteAttributeString("selection", input.DpInput.GetEnumDisplayName());
                // A missing input expression is written as null content.
                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Expression", input.Expression != null ? input.Expression.Expression : null);
                writer.WriteEndElement(); // DataPathInput
                ++inputIndex;
            }

            writer.WriteEndElement(); // DataPathInputs
        }

        private void SemanticDescriptionFile_WriteDataPathProperties(XmlWriter writer, CyUdbDatapath dataPath)
        {
            writer.WriteStartElement("Properties");

            writer.WriteStartElement("ShiftCommonConfiguration");
            writer.WriteAttributeString("shiftOut", dataPath.ShiftOutIsLeft ? "Left" : "Right");
            writer.WriteAttributeString("defaultShiftIn", dataPath.DefaultShiftInIs0 ? "0" : "1");
            writer.WriteAttributeString("arithmeticRight", dataPath.RightShiftIsArithmetic ? "Enabled" : "Disabled");
            writer.WriteEndElement(); // ShiftCommonConfiguration

            writer.WriteStartElement("ShiftConfigurationA");
            writer.WriteAttributeString("shiftDirection", dataPath.ShiftCfgA.Direction.GetEnumDisplayName());
            writer.WriteAttributeString("shiftInSource", dataPath.ShiftCfgA.SISel.GetEnumDisplayName());
            writer.WriteEndElement(); // ShiftConfigurationA

            writer.WriteStartElement("ShiftConfigurationB");
            writer.WriteAttributeString("shiftDirection", dataPath.ShiftCfgB.Direction.GetEnumDisplayName());
            writer.WriteAttributeString("shiftInSource", dataPath.ShiftCfgB.SISel.GetEnumDisplayName());
            writer.WriteEndElement(); // ShiftConfigurationB

            writer.WriteStartElement("ConfigurableComparatorInputs");
            writer.WriteAttributeString("configA", CyUdbDatapath.GetDisplayString(dataPath.CompSelConfigA, dataPath.Cmask1Enabled));
            writer.WriteAttributeString("configB", CyUdbDatapath.GetDisplayString(dataPath.CompSelConfigB, dataPath.Cmask1Enabled));
            writer.WriteEndElement(); // ConfigurableComparatorInputs

            writer.WriteStartElement("Masks");
            SemanticDescriptionFile_WriteMask(writer, "amask", dataPath.AmaskEnabled, dataPath.AmaskValue);
            SemanticDescriptionFile_WriteMask(writer, "cmask0", dataPath.Cmask0Enabled, dataPath.Cmask0Value);
            SemanticDescriptionFile_WriteMask(writer, "cmask1", dataPath.Cmask1Enabled, dataPath.Cmask1Value);
            writer.WriteEndElement(); // Masks

            writer.WriteStartElement("FIFOs");
            writer.WriteAttributeString("fifoSyncMode", dataPath.FifoSyncMode.GetEnumDisplayName());
            writer.WriteAttributeString("captureMode", dataPath.FifoCap ? "On" : "Off");
            writer.WriteAttributeString("edgeMode", dataPath.FifoEdge ? "Edge" : "Level");
            writer.WriteAttributeString("fastMode", dataPath.FifoFast ? "BUS_CLK" : "Datapath clock");
            writer.WriteEndElement(); // FIFOs

            writer.WriteEndElement(); // Properties
        }

        private void SemanticDescriptionFile_WriteMask(XmlWriter writer, string name, bool enabled, 
            string value)
        {
            writer.WriteStartElement("Mask");

            writer.WriteAttributeString("name", name);
            writer.WriteAttributeString("enabled", CyDescriptionFileWriter.ConvertBool(enabled));
            writer.WriteAttributeString("value", value);

            writer.WriteEndElement(); // Mask
        }

        private void SemanticDescriptionFile_WriteVariables(XmlWriter writer)
        {
            writer.WriteStartElement("Variables");
            writer.WriteAttributeString("count", m_variables.Count.ToString());

            foreach (CyUdbVariable variable in m_variables)
            {
                writer.WriteStartElement("Variable");
                writer.WriteAttributeString("name", variable.Name.ToString());
                writer.WriteAttributeString("type", variable.Type.GetEnumDisplayName());

                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Expression", variable.Expression);

                writer.WriteEndElement(); // Variable
            }

            writer.WriteEndElement(); // Variables
        }

        private void SemanticDescriptionFile_WriteInputs(XmlWriter writer)
        {
            writer.WriteStartElement("Inputs");
            writer.WriteAttributeString("count", m_inputs.Count.ToString());

            foreach (CyUdbInput input in m_inputs)
            {
                writer.WriteStartElement("Input");
                writer.WriteAttributeString("name", input.Name.ToString());
                writer.WriteAttributeString("readonly", CyDescriptionFileWriter.ConvertBool(input.IsReadOnly));
                writer.WriteEndElement(); // Input
            }

            writer.WriteEndElement(); // Inputs
        }

        private void SemanticDescriptionFile_WriteOutputs(XmlWriter writer)
        {
            writer.WriteStartElement("Outputs");
            writer.WriteAttributeString("count", m_outputs.Count.ToString());

            foreach (CyUdbOutput output in m_outputs)
            {
                writer.WriteStartElement("Output");
                writer.WriteAttributeString("name", output.Name.ToString());
                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Expression", output.Expression);
                writer.WriteEndElement(); // Output
            }

            writer.WriteEndElement(); // Outputs
        }

        #endregion

        /// <summary>
        /// Bit positions within each byte of the aux control register. GetSetMask repeats them in
        /// every byte of the datapath.
        /// </summary>
        private enum CyAuxCtlBit : uint
        {
            F0_CLR = 0,
            F1_CLR = 1,
            F0_LVL = 2,
            F1_LVL = 3,
        }

        /// <summary>
        /// NORMAL clears the level bit and MID sets it. The name is also used as the macro suffix,
        /// e.g. "SET_LEVEL_MID".
        /// </summary>
        private enum CyFifoLevelMode : uint
        {
            NORMAL = 0,
            MID = 1,
        }
    }
}
