/*
 * Adapts one FSM state from the UDB model for code generation. It copies the state's encoding,
 * names, expressions, start flag and reset condition once, at construction. The inbound and
 * outbound transition lists start empty and are filled by CyUdbCgFsmTransition constructors, so a
 * state must exist before the transitions that link it. Signal declarations are built lazily each
 * time WireDecls is enumerated, and the unit-test setters change the copied values that later
 * enumerations read.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    internal class CyUdbCgFsmState : CyUdbCodeGenItem<CyUdbFsmState>, ICyUdbSignalDecl, ICyUdbFsmGraphNode, ICyUdbUnitTestFsmState
    {
        public List<CyUdbCgFsmTransition> InboundTransitions { get; private set; }
        public List<CyUdbCgFsmTransition> OutboundTransitions { get; private set; }

        /// <summary>
        /// Yields from the live list on each enumeration, so transitions added after this property
        /// is read but before it is iterated are still seen.
        /// </summary>
        IEnumerable<ICyUdbFsmGraphEdge> ICyUdbFsmGraphNode.OutboundTransitions
        {
            get
            {
                foreach (CyUdbCgFsmTransition transition in OutboundTransitions)
                {
                    yield return transition;
                }
            }
        }

        /// <summary>
        /// Yields one reg per named expression of the source state. For a start state only, it then
        /// yields a reg named from the machine name and encoding width. Last comes a localparam
        /// holding the state's encoding in binary. The expressions are read from m_src, while
        /// IsStartState and Encoding come from the properties, so test overrides affect only the
        /// last two declarations.
        /// </summary>
        IEnumerable<CyUdbDeclaredSignal> ICyUdbSignalDecl.WireDecls
        {
            get
            {
                foreach (CyUdbNamedExpr expr in m_src.Expressions)
                {
                    yield return new CyUdbDeclaredSignal(expr.Name, null, CyUdbSignalType.REG);
                }
                if (IsStartState)
                {
                    GarreTecName name = CyUdbModelCodeGenerator.CreateS3DbName(
                            EffectiveMachineName.BaseName, Encoding.Width);
                    // It's Verilog legal to declare a wire without an assignment and is used 
                    // as an input in this case.  We must still be able to assign this
                    // value ourself to force state transitions.    
                    yield return new CyUdbDeclaredSignal(name, null, CyUdbSignalType.REG);
                }
                // Create a verilog legal signal name to hold the encoding.
                GarreTecName localparam = CyUdbModelCodeGenerator.CreateS3DbName(
                        StateName.BaseName, Encoding.Width);
                yield return new CyUdbDeclaredSignal(localparam
                        , Encoding.ToString(CyVerilogInt.CyFormat.Bin), CyUdbSignalType.LOCALPARAM);
            }
        }

        public CyVerilogInt Encoding { get; private set; }
        public GarreTecName StateName { get; private set; }
        public GarreTecName EffectiveMachineName { get; private set; }
        public IEnumerable<CyUdbNamedExpr> Expressions { get; private set; }
        public bool IsStartState { get; private set; }
        public CyUdbExpr ResetCondition { get; private set; }

        /// <summary>
        /// Values are copied here rather than read through from m_src, which is what lets the
        /// unit-test setters replace them.
        /// </summary>
        public CyUdbCgFsmState(CyUdbFsmState src, CyUdbModel model) : base(src, model)
        {
            OutboundTransitions = new List<CyUdbCgFsmTransition>();
            InboundTransitions = new List<CyUdbCgFsmTransition>();
            IsStartState = m_src.IsStartState;
            Encoding = m_src.Encoding;
            StateName = m_src.StateName;
            EffectiveMachineName = m_src.EffectiveMachineName;
            Expressions = m_src.Expressions;
            ResetCondition = m_src.ResetCondition;
        }

        #region Unit Test Methods
        void ICyUdbUnitTestFsmState.SetIsStartState(bool state)
        {
            IsStartState = state;
        }

        void ICyUdbUnitTestFsmState.SetEncoding(CyVerilogInt val)
        {
            Encoding = val;
        }

        void ICyUdbUnitTestFsmState.SetName(string name)
        {
            StateName = new GarreTecName(name);
        }
        #endregion
    }
}
