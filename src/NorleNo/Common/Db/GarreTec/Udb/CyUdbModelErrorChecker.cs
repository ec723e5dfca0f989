/*
 * Checks the expressions and state machines produced by a UDB code generator and reports each
 * problem as a notice in the model's notice set. The constructor first collects the identifiers
 * that expressions may use, taken from the model's hardware parameters and from the HDL names of
 * its named entities. DoErrorCheck then runs the checks in a fixed order: expression validation,
 * the combinational-loop check, the state-machine structure check and finally the FSM variable-use
 * check. Each check returns false when it found a problem. Static helpers lex or parse
 * interpolated Verilog text with CyUDBVerilogLexer and CyUDBVerilogParser, and the instance checks
 * reuse them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    #region CyUdbModelErrorChecker

    /// <summary>
    /// This class contains logic shared between all the UDB error checkers
    /// </summary>
    public class CyUdbModelErrorChecker
    {
        #region Properties

        /// <summary>
        /// Signature for error message functions which need to know which item
        /// is affected.
        /// </summary>
        /// <param name="name">Name of the parameter/port/etc. involved in the error</param>
        public delegate CyStsMsg CyErrorMessageWithName(CyStsMsgNoticeSet noticeSet, Guid? projectID,
            object agent, IEnumerable<CyDocLoc> docLocs, string name);

        #endregion Properties

        #region Member variables

        /// <summary>
        /// Supplies the parameter definitions and named entities for the allowed identifiers, the
        /// notice set and project id for every notice, and the context for CyUdbExpr.Interpolate.
        /// </summary>
        private readonly CyUdbModel m_udbModel;
        /// <summary>
        /// Source of everything checked here: outputs, variables, inputs, FSM states, transitions
        /// and machines, status registers, Count7s and datapaths.
        /// </summary>
        private readonly CyUdbModelCodeGenerator m_codeGen;

        /// <summary>
        /// Parameters and basenames of hdl-generating objects
        /// </summary>
        private readonly ISet<String> m_allowedIdents;

        /// <summary>
        /// Only stored and exposed through PerformEquivalenceCheck; no check in this class reads
        /// it.
        /// </summary>
        private readonly bool m_performFunctionalEquivalenceCheck;

        #endregion Member variables

        #region Constructors

        /// <summary>
        /// Checks generated Verilog code for common errors and reports them
        /// </summary>
        /// <param name="eqChk">Whether functional equivalence check should be performed</param>
        public CyUdbModelErrorChecker(CyUdbModel udbModel, CyUdbModelCodeGenerator codeGen, bool eqChk)
        {
            m_udbModel = udbModel;
            m_codeGen = codeGen;
            m_performFunctionalEquivalenceCheck = eqChk;
            #region Allowed identifiers
            // Holds base names only, so a name added twice collapses to one entry.
            // ValidateIndividualExpression reports any identifier in an interpolated expression
            // that is not in this set.
            m_allowedIdents = new HashSet<String>();
            // Name of all parameters and core component instances
            foreach (CyParamDef paramDef in m_udbModel.GetHwParamDefs())
            {
                m_allowedIdents.Add(paramDef.Name.BaseName);
            }
            foreach (ICyUdbNamedEntity namedEntity in m_udbModel.GetNamedEntities())
            {
                foreach (CyUdbHdlName hdlName in namedEntity.GetHdlNames())
                {
                    // HDL names not flagged IsValidForExpr stay out of the set, so using one in an
                    // expression is reported as an invalid identifier.
                    if (hdlName.IsValidForExpr)
                    {
                        m_allowedIdents.Add(hdlName.Name.BaseName);
                    }
                }
            }
            #endregion Allowed identifiers
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Runs the checks in dependency order and returns true only when every check that ran
        /// passed.
        /// </summary>
        public bool DoErrorCheck()
        {
            bool isOk = true;
            // The later checks interpolate and lex these same expressions, so this check runs
            // first. It reports every bad expression itself before the method gives up.
            if (!ValidateAllExpressions())
            {
                //can't continue if not all expressions are valid
                return false;
            }
            // The loop result is only accumulated, so the FSM checks still run and report after a
            // loop has been found.
            isOk &= DoCombinatorialLoopCheck();
            // ValidateFsmVariableUse walks m_codeGen.StateMachines and assumes their states and
            // transitions are well formed, which is why a failure here stops the run.
            if (!ValidateFSMs())
            {
                //can't do more fsm error checking if fsms don't validate
                return false;
            }
            isOk &= ValidateFsmVariableUse();
            return isOk;
        }

        public bool PerformEquivalenceCheck
        {
            get
            {
                return m_performFunctionalEquivalenceCheck;
            }
        }

        /// <summary>
        /// Builds a graph with one node for each output and each wire variable, keyed by canonical
        /// name. An edge joins two nodes when one's interpolated expression names the other, and
        /// every cycle found in the graph is reported as a combinational loop.
        /// </summary>
        public bool DoCombinatorialLoopCheck()
        {
            List<ICyUdbNamedExpr> comboOutputsAndVariables = new List<ICyUdbNamedExpr>();
            foreach (CyUdbCgOutput cgOutput in this.m_codeGen.Outputs)
            {
                comboOutputsAndVariables.Add(cgOutput);
            }
            foreach (CyUdbCgVariable cgVariable in this.m_codeGen.Variables)
            {
                // Variables that are not WIRE are left out of the graph, so a path that passes
                // through one of them is not counted as a loop.
                if (cgVariable.SignalType == CyUdbSignalType.WIRE)
                {
                    comboOutputsAndVariables.Add(cgVariable);
                }
            }

            var graph = new CyGraph<string, ICyUdbNamedExpr>();
            {
                // build mapping of output nodes for efficiency reasons
                var outputNodes = new Dictionary<string, CyGraphNode<string, ICyUdbNamedExpr>>();
                // Dictionary.Add throws when a key is already present, so two entries with the
                // same canonical name cannot both be registered here.
                foreach (ICyUdbNamedExpr output in comboOutputsAndVariables)
                {
                    string outputStr = output.Name.CanonicalName;
                    CyGraphNode<string, ICyUdbNamedExpr> node = graph.AddNode(outputStr);
                    outputNodes.Add(outputStr, node);
                }

                foreach (ICyUdbNamedExpr output in comboOutputsAndVariables)
                {
                    string outputStr = output.Name.CanonicalName;
                    // Returns false without a notice. The malformed expression is expected to have
                    // been reported already by ValidateAllExpressions.
                    CyRsltOrErr<string> interpolatedRsltOrErr = CyUdbExpr.Interpolate(output, this.m_udbModel);
                    if (interpolatedRsltOrErr.IsNotOk)
                    {
                        //no sense doing the analysis when there is a syntax error. Just leave
                        return false;
                    }
                    var outputNode = outputNodes[outputStr];
                    // Identifiers that do not name a node, such as inputs or parameters, add no
                    // edge. Each edge carries the referencing expression, and that expression
                    // later supplies the notice's document locations.
                    foreach (string identifier in CollectIdentifiers(interpolatedRsltOrErr.Value))
                    {
                        CyGraphNode<string, ICyUdbNamedExpr> otherOutputNode;
                        if (outputNodes.TryGetValue(identifier, out otherOutputNode))
                        {
                            graph.AddEdge(output, otherOutputNode, outputNode);
                        }
                    }
                }

                bool noCyclesFound = true;
                CyGraphEdge<string, ICyUdbNamedExpr> cycle = null;
                foreach (var startNode in graph.Nodes)
                {
                    // After each report the edge that closed the cycle is removed, so this loop
                    // ends and a cycle is not reported over and over. For example, with a = b and
                    // b = a, removing either edge breaks the only cycle, so one notice results.
                    while (graph.HasCycle(startNode, ref cycle))
                    {
                        string outputName = cycle.Sink.Data;
                        sdb.UDBExprCombinationalLoop(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel), m_udbModel, cycle.Data.CreateDocLocs(), outputName);
                        graph.RemoveEdgeById(cycle.Id);
                        noCyclesFound = false;
                    }
                }

                return noCyclesFound;
            }
        }

        /// <summary>
        /// Validates state-machine structure in stages. Transitions come first, then unconnected
        /// states, start-state encodings and the presence of start states. Only when all of these
        /// pass does it check reachability, state sharing and encoding uniqueness for each machine.
        /// </summary>
        public bool ValidateFSMs()
        {
            bool isOk = true;
            // Check transitions first to ensure that no state machines have null start states
            ISet<KeyValuePair<CyUdbCgFsmState, CyUdbCgFsmState>> seenTransitions =
                new HashSet<KeyValuePair<CyUdbCgFsmState, CyUdbCgFsmState>>();

            // Each transition needs exactly one start state and one end state. The branches report
            // the first failing case in order: neither side, no end, no start, several ends,
            // several starts. For example, a transition with one start and two ends gets only the
            // multiple-destination notice.
            foreach (CyUdbCgFsmTransition transition in m_codeGen.FsmTransitions)
            {
                if (transition.EndStates.Count == 0 && transition.StartStates.Count == 0)
                {
                    sdb.UDBTransitionUnconnected(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                        m_udbModel, transition.CreateDocLocs());
                    isOk = false;
                }
                else if (transition.EndStates.Count == 0)
                {
                    sdb.UDBTransitionNoDest(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                        m_udbModel, transition.CreateDocLocs());
                    isOk = false;
                }
                else if (transition.StartStates.Count == 0)
                {
                    sdb.UDBTransitionNoStart(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                        m_udbModel, transition.CreateDocLocs());
                    isOk = false;
                }
                else if (transition.EndStates.Count > 1)
                {
                    sdb.UDBTransitionMultipleDest(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                        m_udbModel, transition.CreateDocLocs());
                    isOk = false;
                }
                else if (transition.StartStates.Count > 1)
                {
                    sdb.UDBTransitionMultipleStart(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                        m_udbModel, transition.CreateDocLocs());
                    isOk = false;
                }
                else
                {
                    // Both counts are exactly 1 in this branch, so taking the first element of
                    // each set yields the single start and end state.
                    CyUdbCgFsmState startState = null;
                    foreach (CyUdbCgFsmState state in transition.StartStates)
                    {
                        startState = state;
                        break;
                    }
                    CyUdbCgFsmState endState = null;
                    foreach (CyUdbCgFsmState state in transition.EndStates)
                    {
                        endState = state;
                        break;
                    }
                    var statePair = new KeyValuePair<CyUdbCgFsmState, CyUdbCgFsmState>(startState, endState);
                    // Pairs are compared by value, so a second transition between the same two
                    // states is reported as a duplicate. The first transition stays recorded.
                    if (seenTransitions.Contains(statePair))
                    {
                        isOk = false;
                        sdb.UDBFSMDuplicateTransition(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                            m_udbModel, transition.CreateDocLocs(), startState.StateName.CanonicalName,
                            endState.StateName.CanonicalName);
                    }
                    else
                    {
                        seenTransitions.Add(statePair);
                    }
                }
            }
            // A design with no states skips the remaining checks and returns the result of the
            // transition checks above.
            if (m_codeGen.FsmStates.Count == 0)
            {
                return isOk;
            }

            // Check for unconnected states
            foreach (CyUdbCgFsmState state in m_codeGen.FsmStates)
            {
                // Start states are exempt, so a machine made of a single start state with no
                // transitions is allowed.
                if (!state.IsStartState && state.InboundTransitions.Count == 0 && state.OutboundTransitions.Count == 0)
                {
                    sdb.UDBStateUnconnected(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel), m_udbModel, state.CreateDocLocs(),
                        state.StateName.CanonicalName);
                    isOk = false;
                }
            }

            foreach (CyUdbCgFsmState state in m_codeGen.FsmStates)
            {
                if (state.IsStartState)
                {
                    // Reports a start state whose encoding is not 0 without clearing isOk, so this
                    // notice alone does not stop the checks below.
                    if (state.Encoding.Value != 0)
                    {
                        sdb.UDBFSMStartStateNonZeroEncoding(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                           m_udbModel, state.CreateDocLocs(), state.StateName.CanonicalName, 
                           state.EffectiveMachineName.CanonicalName);
                    }
                }
            }

            // Check for start states
            if (m_codeGen.StateMachines.Count == 0)
            {
                // StateMachines is keyed by start state, so an empty map means the design has
                // states but no start state.
                sdb.UDBNoStartStates(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel), m_udbModel,
                    m_udbModel.CreateDocLocs());
                isOk = false;
            }

            // The reachability lists in StateMachines are only examined once the transitions and
            // states above have passed.
            if (!isOk)
            {
                //no sense analyzing the state machines if the transitions aren't correct
                return false;
            }

            // Check state machines for errors
            {
                // Every state must be removed from this set by exactly one machine. A state
                // reached a second time belongs to two machines, and any state left at the end was
                // reached by none.
                ISet<CyUdbCgFsmState> unaccountedStates = new HashSet<CyUdbCgFsmState>(m_codeGen.FsmStates);
                foreach (KeyValuePair<CyUdbCgFsmState, List<CyUdbCgFsmState>> sm in m_codeGen.StateMachines)
                {
                    CyUdbCgFsmState startState = sm.Key;
                    List<CyUdbCgFsmState> reachableStates = sm.Value;

                    var encodings = new Dictionary<uint, string>();
                    foreach (CyUdbCgFsmState state in reachableStates)
                    {
                        // A state already removed was reached from another machine's start state.
                        // It is reported as shared, and its encoding is not checked again.
                        if (unaccountedStates.Contains(state))
                        {
                            unaccountedStates.Remove(state);
                        }
                        else
                        {
                            sdb.UDBStateSharing(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel), m_udbModel,
                                startState.CreateDocLocs(), state.StateName.CanonicalName);
                            isOk = false;
                            continue;
                        }
                        // The encoding map is rebuilt for each machine, so encodings need to be
                        // unique only within one machine. For example, two states encoded 3 in the
                        // same machine produce one notice that names both states and "3".
                        uint encoding = state.Encoding.Value;
                        string otherName;
                        if (encodings.TryGetValue(encoding, out otherName))
                        {
                            isOk = false;
                            sdb.UDBFSMEncodingNotUnique(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel), m_udbModel,
                                state.CreateDocLocs(), state.StateName.CanonicalName, otherName,
                                encoding.ToString(CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            encodings.Add(encoding, state.StateName.CanonicalName);
                        }

                        // Reaching a second start state ends validation at once, which skips the
                        // remaining machines and the unreachable-state report.
                        if (state.IsStartState && state != startState)
                        {
                            sdb.UDBMultipleStartStates(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel), m_udbModel,
                                state.CreateDocLocs(), state.EffectiveMachineName.CanonicalName);
                            return false;
                        }
                    }

                }
                // All leftover states are reported in a single notice. Their names are joined with
                // ", ", as in "S4, S5", and the locations of all of them are combined.
                if (unaccountedStates.Count > 0)
                {
                    // some of the states caused a loop in the machine-traversal code
                    // build a string to print to the error
                    string[] unAcctStrings = new string[unaccountedStates.Count];
                    int i = 0;
                    List<CyDocLoc> unAcctLocs = new List<CyDocLoc>();
                    foreach (CyUdbCgFsmState state in unaccountedStates)
                    {
                        var docLocs = state.CreateDocLocs();
                        unAcctStrings[i] = state.StateName.CanonicalName;
                        unAcctLocs.AddRange(docLocs);
                        i++;
                    }
                    var unacctString = String.Join(", ", unAcctStrings);
                    sdb.UDBUnreachableStates(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel), m_udbModel,
                        unAcctLocs, unacctString);
                    isOk = false;
                }
            }

            return isOk;
        }

        /// <summary>
        /// Checks the assignments made inside FSM states and transitions. A target may not be a
        /// global input, output or variable, and each target may be driven by only one state
        /// machine, identified by its start state.
        /// </summary>
        internal bool ValidateFsmVariableUse()
        {
            bool isOk = true;

            // Names are compared by base name, so an FSM assignment that matches any input, output
            // or variable in base name is treated as driving that global.
            ISet<string> globalNames = new HashSet<string>();
            foreach (CyUdbCgInput input in m_codeGen.Inputs)
            {
                globalNames.Add(input.Name.BaseName);
            }
            foreach (CyUdbCgOutput output in m_codeGen.Outputs)
            {
                globalNames.Add(output.Name.BaseName);
            }
            foreach (CyUdbCgVariable variable in m_codeGen.Variables)
            {
                globalNames.Add(variable.Name.BaseName);
            }
            // could have this list in code gen, but it's only
            // used here so we'll just compute it here instead
            Dictionary<string, CyUdbCgFsmState> drivenNames = new Dictionary<string, CyUdbCgFsmState>();
            // Gathers every assignment made by one machine's states before checking them, so all
            // of its targets are attributed to this machine's start state.
            foreach (var smPair in m_codeGen.StateMachines)
            {
                CyUdbCgFsmState startState = smPair.Key;
                List<CyUdbCgFsmState> stateList = smPair.Value;
                var assignedVars = new List<ICyUdbNamedExpr>();
                foreach (CyUdbCgFsmState state in stateList)
                {
                    assignedVars.AddRange(GatherFsmVariableAssignments(state));
                }
                foreach (ICyUdbNamedExpr exp in assignedVars)
                {
                    if (globalNames.Contains(exp.Name.BaseName))
                    {
                        sdb.UDBFsmDrivingGlobal(m_udbModel.NoticeSet,
                            CySsModel.GetProjectId(m_udbModel), m_udbModel,
                            exp.CreateDocLocs(), exp.Name.BaseName);
                        isOk = false;
                    }
                    else
                    {
                        CyUdbCgFsmState otherStartState;
                        // The first machine to assign a name claims it. For example, if machines A
                        // and B both assign x, the assignment in B is reported. Two states of
                        // machine A assigning x are allowed.
                        if (drivenNames.TryGetValue(exp.Name.BaseName, out otherStartState))
                        {
                            if (otherStartState != startState)
                            {
                                // uh-oh...two different machines are driving this fsm variable
                                sdb.UDBFsmSharedVariable(m_udbModel.NoticeSet,
                                    CySsModel.GetProjectId(m_udbModel), m_udbModel,
                                    exp.CreateDocLocs(), exp.Name.BaseName);
                                isOk = false;
                            }
                            //otherwise, the state is already assigned correctly
                        }
                        else
                        {
                            drivenNames.Add(exp.Name.BaseName, startState);
                        }
                    }
                }
            }
            return isOk;
        }

        /// <summary>
        /// Lazily yields a state's own assignments, then the assignments on each of its outbound
        /// transitions. This way a transition's assignments count toward the machine that owns its
        /// start state.
        /// </summary>
        private IEnumerable<ICyUdbNamedExpr> GatherFsmVariableAssignments(CyUdbCgFsmState state)
        {
            foreach (CyUdbNamedExpr exp in state.Expressions)
            {
                yield return exp;
            }
            if (state.OutboundTransitions.Count > 0)
            {
                foreach (CyUdbCgFsmTransition transition in state.OutboundTransitions)
                {
                    foreach (CyUdbNamedExpr exp in transition.Expressions)
                    {
                        yield return exp;
                    }
                }
            }
        }

        /// <summary>
        /// Passes an interpolation error through unchanged, so callers get one error type whether
        /// interpolation or parsing failed.
        /// </summary>
        public static CyErr CheckVerilogExprSyntax(CyRsltOrErr<string> exprStr)
        {
            if (exprStr.IsNotOk)
            {
                return exprStr.Error;
            }
            else
            {
                return CheckVerilogExprSyntax(exprStr.Value);
            }
        }

        /// <summary>
        /// Returns CyErr.Ok only when the text is non-empty, parses as a Verilog expression and
        /// contains only identifiers that GarreTecName accepts as net names. Null or empty text is
        /// always an error.
        /// </summary>
        public static CyErr CheckVerilogExprSyntax(string exprStr)
        {
            if (string.IsNullOrEmpty(exprStr))
            {
                return new CyErr("Expression may not be empty");
            }
            var parser = new CyUDBVerilogParser();
            CyErr err;
            using (StringReader reader = new StringReader(exprStr))
            {
                parser.YYLexer = new CyUDBVerilogLexer(reader);
                err = CyErr.Ok;
                // The parser may call this handler more than once. Each call overwrites err, so
                // the error returned reports the column of the last syntax error.
                parser.error_fct = (loc, msg) =>
                {
                    err = new CyErr("Syntax error at position " + loc.begin.column);
                };
                try
                {
                    parser.parse();
                }
                catch (Exception e)
                {
                    // An exception thrown while parsing becomes an error result instead of
                    // escaping to the caller.
                    err = new CyErr(e, "Error while parsing expression");
                }
            }
            if (err.IsOk)
            {
                // check to make sure no identifiers have invalid formats
                // looking for identifiers with named instances
                foreach (string identifier in CollectIdentifiers(exprStr))
                {
                    // The out parameter overwrites err for each identifier, and the loop stops at
                    // the first invalid name, so that name's error is the one returned.
                    GarreTecName.IsValidNetName(identifier, out err);
                    if (err.IsNotOk)
                    {
                        break;
                    }
                }
            }
            return err;
        }

        /// <summary>
        /// Only lexes the text, with no parsing. Identifiers are returned in source order, and a
        /// name used twice appears twice. Lexing stops at end of input or at the first ERROR token,
        /// so identifiers after a lexing error are not returned.
        /// </summary>
        public static List<string> CollectIdentifiers(string expr)
        {
            var identifiers = new List<string>();
            using (var reader = new StringReader(expr))
            {
                var lexer = new CyUDBVerilogLexer(reader);
                var token = lexer.get_token();
                while (token != 0 && token != yytokentype.ERROR)
                {
                    if (token == yytokentype.VL_IDENTIFIER)
                    {
                        string identifier = lexer.yytext();
                        identifiers.Add(identifier);
                    }
                    token = lexer.get_token();
                }
            }
            return identifiers;
        }

        /// <summary>
        /// Replaces backslashes ('\') with forward slashes ('/').
        /// </summary>
        /// <param name="dir">Path to operate on</param>
        /// <returns>Path with backslashes replaced with forward slashes</returns>
        public string GetCompatiblePath(string dir)
        {
            // Builds the result one character at a time, so "a\b\c" becomes "a/b/c". A null
            // argument throws when dir.Length is read.
            string updatedString = "";
            for (int j = 0; j < dir.Length; j++)
            {
                if (dir[j].Equals('\\'))
                {
                    updatedString = updatedString + '/';
                    continue;
                }
                updatedString = updatedString + dir[j];
            }
            return updatedString;
        }

        /// <summary>
        /// True only when the whole text lexes to exactly one identifier. Any second token, such as
        /// an index or an operator, makes it false, and so does empty text, whose first token is
        /// not an identifier.
        /// </summary>
        public static bool IsValidLHS(string expr)
        {
            using (var reader = new StringReader(expr))
            {
                var lexer = new CyUDBVerilogLexer(reader);
                var token = lexer.get_token();
                if (token != yytokentype.VL_IDENTIFIER)
                {
                    return false;
                }
                token = lexer.get_token();
                if (token != 0)
                {
                    return false;
                }
            }
            return true;
        }

        //These produce error messages
        private bool ValidateIndividualExpression(ICyUdbExpr expr, CyErrorMessageWithName parseError)
        {
            // Unlike CheckVerilogExprSyntax, this treats an expression that interpolates
            // successfully to empty text as valid and skips it. Anything else goes to the public
            // overload.
            bool isOk = true;
            CyRsltOrErr<string> interpolatedRsltOrErr = CyUdbExpr.Interpolate(expr, m_udbModel);
            if (interpolatedRsltOrErr.IsNotOk
                || !string.IsNullOrEmpty(interpolatedRsltOrErr.Value))
            {
                if (parseError != null)
                {
                    // Adapts the CyErrorMessageWithName callback to a single-argument action by
                    // passing the raw expression text as the name.
                    isOk &= ValidateIndividualExpression(expr, interpolatedRsltOrErr,
                            delegate(ICyUdbExpr expression)
                            {
                                parseError(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                                    m_udbModel, expression.CreateDocLocs(), expression.Expression);
                            });
                }
                else
                {
                    // With no callback, syntax and interpolation failures produce no notice here,
                    // but unknown identifiers are still reported by the overload.
                    isOk &= ValidateIndividualExpression(expr, interpolatedRsltOrErr, null);
                }
            }
            return isOk;
        }

        //The template function to do the above work
        public bool ValidateIndividualExpression(ICyUdbExpr expr, CyRsltOrErr<string> interpolated,
            Action<ICyUdbExpr> errorMessage)
        {
            // If there was some type of error generating the interpolated expression then
            // we are done in this method.

            bool isOk = true;

            // An interpolation failure ends the check before syntax or identifiers are examined,
            // since there is no text to lex.
            if (interpolated.IsNotOk)
            {
                if (errorMessage != null)
                {
                    errorMessage(expr);
                }
                return false;
            }
            // A syntax error is reported through the callback, but checking continues, so unknown
            // identifiers in the same text are reported too.
            if (CheckVerilogExprSyntax(interpolated.Value).IsNotOk)
            {
                isOk = false;
                if (errorMessage != null)
                {
                    errorMessage(expr);
                }
            }
            List<string> identifiers = CollectIdentifiers(interpolated.Value);
            // Each identifier missing from m_allowedIdents gets its own notice, so an unknown name
            // used twice is reported twice. For named expressions the notice text is prefixed with
            // the name and " = ".
            foreach (string identifier in identifiers)
            {
                ICyUdbNamedExpr namedExpr = expr as ICyUdbNamedExpr;
                if (!m_allowedIdents.Contains(identifier))
                {
                    string exprStr = interpolated.Value;
                    if (namedExpr != null)
                    {
                        exprStr = namedExpr.Name + " = " + interpolated.Value;
                    }
                    sdb.UDBExprInvalidIdentifier(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                        m_udbModel, expr.CreateDocLocs(), exprStr, identifier);
                    isOk = false;
                }
            }
            return isOk;
        }

        /// <summary>
        /// A expr MAY be null; if it is then this counts as "valid"
        /// </summary>
        private bool ValidateDPWriteTrigger(CyUdbExpr expr, string src)
        {
            // Here an expression that interpolates to empty text is an error, reported as a
            // missing write trigger for src. A null expression is still accepted.
            bool isOk = true;

            if (expr != null)
            {
                CyRsltOrErr<string> interpolatedRsltOrErr = CyUdbExpr.Interpolate(expr, m_udbModel);
                if (interpolatedRsltOrErr.IsNotOk || !string.IsNullOrEmpty(interpolatedRsltOrErr.Value))
                {
                    // The text for the notice is chosen before validation: the interpolated text
                    // when interpolation worked, otherwise the raw expression.
                    string errorExpr = interpolatedRsltOrErr.IsOk
                        ? interpolatedRsltOrErr.Value
                        : expr.Expression;
                    isOk = ValidateIndividualExpression(expr, interpolatedRsltOrErr,
                            delegate(ICyUdbExpr expression)
                            {
                                sdb.UDBInvalidWriteTrigger(m_udbModel.NoticeSet,
                                    CySsModel.GetProjectId(m_udbModel),
                                    m_udbModel, expression.CreateDocLocs(), errorExpr, src);
                            });
                }
                else
                {
                    sdb.UDBNoWriteTrigger(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                        m_udbModel, expr.CreateDocLocs(), src);
                    isOk = false;
                }
            }
            return isOk;
        }

        /// <summary>
        /// The &amp;= operator on bool evaluates its right side even after a failure, so every
        /// group is validated and all bad expressions are reported in one pass.
        /// </summary>
        public bool ValidateAllExpressions()
        {
            bool allOk = true;

            allOk &= ValidateDpConditions();
            allOk &= ValidateStatusRegisters();
            allOk &= ValidateStatusIntRegisters();
            allOk &= ValidateCount7s();
            allOk &= ValidateFsmTransitionExpressions();
            allOk &= ValidateFsmStateExpressions();

            foreach (CyUdbCgVariable variable in m_codeGen.Variables)
            {
                allOk &= ValidateIndividualExpression(variable,
                    new CyErrorMessageWithName(sdb.UDBInvalidVariableExpr));
            }
            foreach (CyUdbCgOutput output in m_codeGen.Outputs)
            {
                allOk &= ValidateIndividualExpression(output,
                    new CyErrorMessageWithName(sdb.UDBInvalidOutputExpr));
            }

            return allOk;
        }

        private bool ValidateFsmStateExpressions()
        {
            bool allOk = true;
            foreach (CyUdbCgFsmState state in m_codeGen.FsmStates)
            {
                foreach (CyUdbNamedExpr expr in state.Expressions)
                {
                    // Copies the loop variable so the delegate uses this iteration's state name
                    // when it builds the notice.
                    var state1 = state;//expression closure extension
                    allOk &= ValidateIndividualExpression(expr,
                        delegate(CyStsMsgNoticeSet noticeSet, Guid? projectID, object agent,
                            IEnumerable<CyDocLoc> locs, string name)
                        {
                            return sdb.UDBInvalidFSMStateAssignment(noticeSet, projectID, agent, locs,
                                state1.StateName.CanonicalName, name);
                        });
                }
            }
            return allOk;
        }

        private bool ValidateFsmTransitionExpressions()
        {
            bool allOk = true;
            foreach (CyUdbCgFsmTransition transition in m_codeGen.FsmTransitions)
            {
                // This path does not skip empty text, so an empty transition condition fails
                // CheckVerilogExprSyntax and is reported as invalid.
                CyRsltOrErr<string> interpolated = CyUdbExpr.Interpolate(transition.Transition, m_udbModel);
                allOk &=
                    ValidateIndividualExpression(
                        transition.Transition, interpolated,
                        delegate(ICyUdbExpr expr)
                        {
                            sdb.UDBInvalidTransitionExpr(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                                m_udbModel, expr.CreateDocLocs(), expr.Expression);
                        });
                foreach (CyUdbNamedExpr expr in transition.Expressions)
                {
                    allOk &= ValidateIndividualExpression(expr,
                        new CyErrorMessageWithName(sdb.UDBInvalidTransitionAssignment));
                }
            }
            return allOk;
        }

        private bool ValidateStatusRegisters()
        {
            bool allOk = true;
            foreach (CyUdbCgStatusReg reg in m_codeGen.StatusRegs)
            {
                // Each status register is checked bit by bit with the shared generic helper. The
                // type arguments pick the bit and item types for a plain status register.
                allOk &= ValidateStatusConditions<CyUdbCgStatusBit, CyUdbStatusReg>(reg);
            }
            return allOk;
        }

        private bool ValidateStatusIntRegisters()
        {
            bool allOk = true;
            foreach (CyUdbCgStatusIntReg reg in m_codeGen.StatusIntRegs)
            {
                // Interrupt-capable status registers share the same helper, with their own bit and
                // item types.
                allOk &= ValidateStatusConditions<CyUdbCgStatusIntBit, CyUdbStatusIntReg>(reg);
            }
            return allOk;
        }

        private bool ValidateStatusConditions<TBit, TClass>(CyUdbCgStatusOrStatusIntReg<TBit, TClass> reg)
            where TBit : CyUdbCgStatusBit
            where TClass : class, ICyUdbComponentItem, ICyDocLocCreator
        {
            bool allOk = true;
            int bitCount = reg.BitCount;
            // Checks bits 0 to BitCount - 1. A bit whose output interpolates to empty text is
            // skipped, so unused bits are allowed.
            for (int i = 0; i < bitCount; i++)
            {
                CyUdbCgStatusBit bit = reg.GetStatusBit(i);
                CyRsltOrErr<string> interpolatedRsltOrErr = CyUdbExpr.Interpolate(bit.Output, m_udbModel);
                if (interpolatedRsltOrErr.IsNotOk
                    || !string.IsNullOrEmpty(interpolatedRsltOrErr.Value))
                {
                    allOk &= ValidateIndividualExpression(bit.Output, interpolatedRsltOrErr,
                        delegate(ICyUdbExpr expr)
                        {
                            sdb.UDBInvalidStatusRegExpr(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                                m_udbModel, expr.CreateDocLocs(), expr.Expression);
                        });
                }
            }
            return allOk;
        }

        private bool ValidateCount7s()
        {
            bool allOk = true;
            foreach (CyUdbCgCount7 counter in m_codeGen.Count7s)
            {
                foreach (CyUdbExpr expr in counter.Exprs)
                {
                    // As with transition conditions, an empty Count7 expression is not skipped and
                    // is reported by the syntax check.
                    CyRsltOrErr<string> interpolated = CyUdbExpr.Interpolate(expr, m_udbModel);
                    allOk &=
                        ValidateIndividualExpression(expr, interpolated, delegate(ICyUdbExpr expression)
                        {
                            sdb.UDBInvalidCount7Expr(m_udbModel.NoticeSet, CySsModel.GetProjectId(m_udbModel),
                                m_udbModel, expression.CreateDocLocs(), expression.Expression);
                        });
                }
            }
            return allOk;
        }

        private bool ValidateDpConditions()
        {
            bool allOk = true;
            foreach (CyUdbCgDatapath datapath in m_codeGen.Datapaths)
            {
                // The D0 and D1 triggers are always checked. The F0 and F1 triggers are checked
                // only when that FIFO is used as an output.
                allOk &= ValidateDPWriteTrigger(datapath.D0WriteTriggerExpr, "D0");
                allOk &= ValidateDPWriteTrigger(datapath.D1WriteTriggerExpr, "D1");
                if (datapath.F0UsedAsOutput)
                {
                    allOk &= ValidateDPWriteTrigger(datapath.F0WriteTriggerExpr, "F0");
                }
                if (datapath.F1UsedAsOutput)
                {
                    allOk &= ValidateDPWriteTrigger(datapath.F1WriteTriggerExpr, "F1");
                }
                // No callback is passed, so only unknown identifiers in the shift-in and
                // instruction-select expressions produce notices. Empty expressions are skipped.
                allOk &= ValidateIndividualExpression(datapath.ShiftIn, null);
                foreach (CyUdbExpr expr in datapath.InstrSelExprs)
                {
                    allOk &= ValidateIndividualExpression(expr, null);
                }
                foreach (CyUdbDpOutput condition in datapath.Conditions)
                {
                    // A condition that has an output name but an UNDEFINED output item makes the
                    // result invalid. This method issues no notice for it.
                    if (!string.IsNullOrEmpty(condition.OutputName.CanonicalName)
                        && condition.DpOutput == CyUdbDpOutputItem.UNDEFINED)
                    {
                        allOk = false;
                    }
                }
            }
            return allOk;
        }

        #endregion Methods
    }

    #endregion CyUdbModelErrorChecker
}
