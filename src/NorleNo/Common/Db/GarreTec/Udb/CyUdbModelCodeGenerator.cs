/*
 * Wraps each entity of a UDB model in a code-generation object when constructed, then produces
 * Verilog module text and runs error checks through a writer and a checker that are both handed
 * this generator. Datapaths, counters, control and status registers, inputs, outputs and variables
 * are copied one for one, while FSM states and transitions are deduplicated by unique id so that
 * transitions share state objects. State machines are grouped only when StateMachines is first
 * read, and that first read also widens state encodings. GenerateVerilogModuleDefinition stores
 * its result in ModuleDefinitionText, which stays null until a generation succeeds or throws.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    public class CyUdbModelCodeGenerator : ICyUdbUnitTestCodeGen
    {
        private readonly CyUdbModel m_udbModel;
        private string m_moduleDefinitionString;
        private readonly CyUdbModelVerilogWriter m_verilogWriter;
        private readonly CyUdbModelErrorChecker m_errorChecker;
        /// <summary>
        /// Gives the unit-test code-gen interface the checker built in the constructor, and only
        /// through that interface.
        /// </summary>
        CyUdbModelErrorChecker ICyUdbUnitTestCodeGen.ErrorChecker { get { return m_errorChecker; } }

        /// <summary>
        /// Cache behind StateMachines: null until first read and never reset, so later changes to
        /// FsmStates or to encodings are not picked up.
        /// </summary>
        private Dictionary<CyUdbCgFsmState, List<CyUdbCgFsmState>> m_stateMachines;
        
        internal ICyInstHost Host { get; private set; }
        internal CyInstBindContext BindContext { get; private set; }
        internal List<CyUdbCgDatapath> Datapaths { get; private set; }
        internal List<CyUdbCgCount7> Count7s { get; private set; }
        internal List<CyUdbCgControlReg> ControlRegs { get; private set; }
        internal List<CyUdbCgStatusReg> StatusRegs { get; private set; }
        internal List<CyUdbCgStatusIntReg> StatusIntRegs { get; private set; }
        internal List<CyUdbCgFsmState> FsmStates { get; private set; }
        internal List<CyUdbCgFsmTransition> FsmTransitions { get; private set; }
        internal Dictionary<CyUdbCgFsmState, List<CyUdbCgFsmState>> StateMachines
        {
            // The first read runs GatherStateMachines, which can also raise the Encoding.Width of
            // states as a side effect.
            get { return m_stateMachines ?? (m_stateMachines = GatherStateMachines()); }
        }
        internal List<CyUdbCgInput> Inputs { get; private set; }
        internal List<CyUdbCgOutput> Outputs { get; private set; }
        internal List<CyUdbCgVariable> Variables { get; private set; }

        public CyUdbModelCodeGenerator(CyUdbModel udbModel, ICyInstHost host, CyInstBindContext bindContext) : this(udbModel, host, bindContext, false)
        {
        }

        /// <summary>
        /// eqChk goes only to the error checker; the checker and writer receive this generator
        /// before CopyModelObjectsForCodeGen has filled its lists.
        /// </summary>
        public CyUdbModelCodeGenerator(CyUdbModel udbModel, ICyInstHost host, CyInstBindContext bindContext, bool eqChk)
        {
            m_udbModel = udbModel;
            m_errorChecker = new CyUdbModelErrorChecker(udbModel, this, eqChk);
            m_verilogWriter = new CyUdbModelVerilogWriter(udbModel, this);
            
            // These two lists are created here and not in CopyModelObjectsForCodeGen, because
            // CopyFsmGraph appends to them with AddRange instead of assigning them.
            FsmStates = new List<CyUdbCgFsmState>();
            FsmTransitions = new List<CyUdbCgFsmTransition>();

            Host = host;
            BindContext = bindContext;

            CopyModelObjectsForCodeGen();
        }

        public string ModuleDefinitionText { get { return m_moduleDefinitionString; } }

        /// <summary>
        /// Returns false when the writer reports failure, which leaves ModuleDefinitionText
        /// unchanged, or when anything throws, which reports the message and sets the text to
        /// empty.
        /// </summary>
        public bool GenerateVerilogModuleDefinition(string moduleName, CySchematicNetLister netLister)
        {
            try
            {
                // Create a new StringWriter to which the declarations for auto generated
                // object source code is written.
                var symbolTextWriter = new StringWriter();

                // Create an IndentedTextWriter, constructed with the previously created
                // StringWriter. This object will be used to write module definition code.
                var ioDeclWriter = new IndentedTextWriter(symbolTextWriter);

                // Create a new StringWriter to which the source code is written.
                var moduleTextWriter = new StringWriter();

                // The writer gets two targets: declarations go through ioDeclWriter into
                // symbolTextWriter, and the module body goes into moduleTextWriter.
                if (!m_verilogWriter.WriteVerilogUdbModule(ioDeclWriter, moduleTextWriter, moduleName, netLister))
                {
                    return false;
                }
                var moduleDef = moduleTextWriter.GetStringBuilder();
                // The declarations are appended after the body, so a body "A" and declarations "B"
                // give "AB".
                moduleDef.Append(symbolTextWriter.ToString());
                m_moduleDefinitionString = moduleDef.ToString();
                return true;
            }
            catch (Exception uce)
            {
                // The exception message is reported to the model's notice set along with its
                // project id and document locations; the exception itself is not rethrown.
                sdb.UDBCodeGenException(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel), this, m_udbModel.CreateDocLocs(), uce.Message);
                m_moduleDefinitionString = "";
                return false;
            }
        }

        public bool DoErrorCheck()
        {
            return m_errorChecker.DoErrorCheck();
        }

        /// <summary>
        /// Yields lazily in a fixed order: inputs, outputs, variables, datapaths, control, status
        /// and status-interrupt registers, counters, FSM states, then transitions; adding to a list
        /// during enumeration makes the list enumerator throw.
        /// </summary>
        internal IEnumerable<ICyUdbNamedEntity> GetAllEntities()
        {
            foreach (var input in Inputs)
            {
                yield return input;
            }
            foreach (var output in Outputs)
            {
                yield return output;
            }
            foreach (var variable in Variables)
            {
                yield return variable;
            }
            foreach (var dp in Datapaths)
            {
                yield return dp;
            }
            foreach (var controlReg in ControlRegs)
            {
                yield return controlReg;
            }
            foreach (var statusReg in StatusRegs)
            {
                yield return statusReg;
            }
            foreach (var statusIntReg in StatusIntRegs)
            {
                yield return statusIntReg;
            }
            foreach (var count in Count7s)
            {
                yield return count;
            }
            foreach (var fsmState in FsmStates)
            {
                yield return fsmState;
            }
            foreach (var fsmTransition in FsmTransitions)
            {
                yield return fsmTransition;
            }
        }

        /// <summary>
        /// Each list is built fresh, with one wrapper per model object, in the model's order, and
        /// every wrapper is given the model.
        /// </summary>
        private void CopyModelObjectsForCodeGen()
        {
            Datapaths = new List<CyUdbCgDatapath>();
            foreach (CyUdbDatapath dp in m_udbModel.Datapaths)
            {
                Datapaths.Add(new CyUdbCgDatapath(dp, m_udbModel));
            }

            Count7s = new List<CyUdbCgCount7>();
            foreach (CyUdbCount7 count in m_udbModel.Count7s)
            {
                Count7s.Add(new CyUdbCgCount7(count, m_udbModel));
            }

            ControlRegs = new List<CyUdbCgControlReg>();
            foreach (CyUdbControlReg controlReg in m_udbModel.ControlRegisters)
            {
                ControlRegs.Add(new CyUdbCgControlReg(controlReg, m_udbModel));
            }

            StatusRegs = new List<CyUdbCgStatusReg>();
            foreach (CyUdbStatusReg statusReg in m_udbModel.StatusRegisters)
            {
                StatusRegs.Add(new CyUdbCgStatusReg(statusReg, m_udbModel));
            }

            StatusIntRegs = new List<CyUdbCgStatusIntReg>();
            foreach (CyUdbStatusIntReg statusIntReg in m_udbModel.StatusIntRegisters)
            {
                StatusIntRegs.Add(new CyUdbCgStatusIntReg(statusIntReg, m_udbModel));
            }

            Inputs = new List<CyUdbCgInput>();
            foreach (CyUdbInput input in m_udbModel.Inputs)
            {
                Inputs.Add(new CyUdbCgInput(input, m_udbModel));
            }

            Outputs = new List<CyUdbCgOutput>();
            foreach (CyUdbOutput output in m_udbModel.Outputs)
            {
                Outputs.Add(new CyUdbCgOutput(output, m_udbModel));
            }

            Variables = new List<CyUdbCgVariable>();
            foreach (CyUdbVariable variable in m_udbModel.Variables)
            {
                Variables.Add(new CyUdbCgVariable(variable, m_udbModel));
            }

            // The FSM graph is copied last, after the model's other collections.
            CopyFsmGraph();
        }

        private void CopyFsmGraph()
        {
            // Connectivity is calculated on the model before any state's outbound transition ids
            // are read.
            m_udbModel.CalcFsmConnectivity();

            // Both maps are keyed by UniqueId, so each model state or transition gets exactly one
            // wrapper even when several transitions reach it, and the start and end sets of
            // different transitions share those objects.
            var transitionMap = new Dictionary<string, CyUdbCgFsmTransition>();
            var stateMap = new Dictionary<string, CyUdbCgFsmState>();
            foreach (CyUdbFsmState state in m_udbModel.GetFsmStates())
            {
                if (!stateMap.ContainsKey(state.UniqueId))
                {
                    stateMap[state.UniqueId] = new CyUdbCgFsmState(state, m_udbModel);
                }
                foreach (string tranId in state.OutboundTransitionIdsInOrder)
                {
                    var trans = m_udbModel.GetTransitionByUniqueId(tranId);
                    
                    // A transition is skipped when its id does not resolve, when this state is not
                    // a valid start for it, or when it was already wrapped through an earlier
                    // state.
                    if (trans != null && trans.IsValidStartState(state.UniqueId) && !transitionMap.TryGetValue(tranId, out var codeGenTrans))
                    {
                        var endStates = CopyEndStates(stateMap, trans);
                        var startStates = new HashSet<CyUdbCgFsmState>();
                        // Start states not met yet in the outer loop are wrapped here and recorded
                        // in stateMap, so the outer loop will not wrap them again.
                        foreach (string startStateId in trans.StartStateIds)
                        {
                            if (!stateMap.TryGetValue(startStateId, out CyUdbCgFsmState startState))
                            {
                                startState = new CyUdbCgFsmState(m_udbModel.GetStateByUniqueId(startStateId), m_udbModel);
                                stateMap.Add(startStateId, startState);
                            }
                            startStates.Add(startState);
                        }
                        codeGenTrans = new CyUdbCgFsmTransition(trans, startStates, endStates, m_udbModel);
                        transitionMap.Add(tranId, codeGenTrans);
                    }
                }
            }
            // Transitions that were never wrapped from any state's outbound list are still copied,
            // with an empty start set and their end states resolved.
            foreach(CyUdbFsmTransition trans in m_udbModel.GetFsmTransitions())
            {
                if (!transitionMap.ContainsKey(trans.UniqueId))
                {
                    var endStates = CopyEndStates(stateMap, trans);
                    transitionMap.Add(trans.UniqueId,
                                      new CyUdbCgFsmTransition(trans, new HashSet<CyUdbCgFsmState>(), endStates, m_udbModel));
                }
            }

            // The order comes from enumerating the dictionaries, which is not guaranteed to match
            // insertion order.
            FsmStates.AddRange(stateMap.Values);
            FsmTransitions.AddRange(transitionMap.Values);
        }

        /// <summary>
        /// Resolves each end id against stateMap, wrapping unknown states and adding them to the
        /// shared map. Ids with no model state are dropped, so the set may be empty.
        /// </summary>
        private ISet<CyUdbCgFsmState> CopyEndStates(Dictionary<string, CyUdbCgFsmState> stateMap, CyUdbFsmTransition trans)
        {
            HashSet<CyUdbCgFsmState> endStates = new HashSet<CyUdbCgFsmState>();
            foreach (string endStateId in trans.EndStateIds)
            {
                if (!stateMap.TryGetValue(endStateId, out CyUdbCgFsmState endState))
                {
                    CyUdbFsmState modelEnd = m_udbModel.GetStateByUniqueId(endStateId);
                    if (modelEnd != null)
                    {
                        endState = new CyUdbCgFsmState(modelEnd, m_udbModel);
                        stateMap.Add(endStateId, endState);
                    }
                    else
                    {
                        endState = null;
                    }
                }
                if (endState != null)
                {
                    endStates.Add(endState);
                }
            }
            return endStates;
        }

        /// <summary>
        /// Builds one list per state flagged IsStartState, holding every state reached from it.
        /// Each list is then widened to its largest encoding width; for example, widths 2, 3 and 1
        /// all become 3. A state reachable from two start states appears in both lists and may be
        /// widened by each.
        /// </summary>
        private Dictionary<CyUdbCgFsmState, List<CyUdbCgFsmState>> GatherStateMachines()
        {
            var result = new Dictionary<CyUdbCgFsmState, List<CyUdbCgFsmState>>();
            foreach (CyUdbCgFsmState state in FsmStates)
            {
                if (state.IsStartState)
                {
                    result.Add(state, new List<CyUdbCgFsmState>());
                    CyUdbCgFsmState startState = state;
                    uint maxWidth = 0u;
                    // The result dictionary is passed in as val, and the callback adds each
                    // visited state to the list of the current start state while tracking the
                    // widest encoding.
                    CyUdbModel.VisitReachableStates(state, (myState, val) =>
                                                                               {
                                                                                   maxWidth = Math.Max(maxWidth, myState.Encoding.Width);
                                                                                   val[startState].Add(myState);
                                                                                   return false;
                                                                               }, 
                                                    result);
                    foreach (var state2 in result[state])
                    {
                        if (state2.Encoding.Width < maxWidth)
                        {
                            // Widths only grow here and are never narrowed.
                            state2.Encoding.Width = maxWidth;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A width above 1 appends a bit range, so ("data", 8) gives "data[ 7 : 0 ]"; widths 1 and
        /// 0 leave the name unchanged, so width - 1 is never computed for 0.
        /// </summary>
        internal static GarreTecName CreateS3DbName(string name, uint width)
        {
            if (width > 1)
            {
                name = name + "[ " + (width - 1) + " : 0 ]";
            }
            return new GarreTecName(name, GarreTecNameType.NETNAME);
        }
    }
}
