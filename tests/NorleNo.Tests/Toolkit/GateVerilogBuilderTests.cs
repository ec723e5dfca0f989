/*
 * Checks the exact Verilog text that CyGateVerilogBuilder.BuildVerilog writes for a gate, with no
 * shell running. The nested Terminals class answers the builder's queries from a list of name,
 * direction and signal-segment-name triples and throws NotSupportedException for every other
 * query. Each test fills it in a chosen order, calls the builder with a gate type and compares the
 * out snippet with a whole string. That string is a line break, four spaces, an assign of the
 * output's segment to the inputs joined by the gate's operator, and a closing line break. The
 * negated gates wrap the joined inputs in ~( ).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlviRex.NorleNo.cy_logic_gate_customizer;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using Xunit;

namespace NorleNo.Tests.Toolkit
{
    public class GateVerilogBuilderTests
    {
        /// <summary>The terminals of a gate instance: name, direction and signal segment name.</summary>
        internal class Terminals : ICyTerminalQuery_v1
        {
            /// <summary>
            /// Kept in the order of Add; GetTerminalNames yields that order, which the OR test
            /// shows is the order of the inputs in the snippet.
            /// </summary>
            private readonly List<Tuple<string, CyCompDevTermDir, string>> m_terms = new List<Tuple<string, CyCompDevTermDir, string>>();

            /// <summary>
            /// Returns this so the terminals of one gate can be chained in a single expression.
            /// </summary>
            public Terminals Add(string name, CyCompDevTermDir dir, string sigSeg)
            {
                m_terms.Add(Tuple.Create(name, dir, sigSeg));
                return this;
            }

            /// <summary>
            /// Single throws when the name is unknown or was added twice, so a query for a terminal
            /// the test never gave fails the test.
            /// </summary>
            private Tuple<string, CyCompDevTermDir, string> Find(string name) { return m_terms.Single(t => t.Item1 == name); }

            public int TerminalCount { get { return m_terms.Count; } }
            public IEnumerable<string> GetTerminalNames() { return m_terms.Select(t => t.Item1); }
            public CyCompDevTermDir GetTermDirection(string canonicalName) { return Find(canonicalName).Item2; }
            public string GetTermSigSegName(string canonicalName) { return Find(canonicalName).Item3; }

            /// <summary>
            /// Queries from here down throw; the tests give the builder only names, directions and
            /// segment names.
            /// </summary>
            public bool DoesTermExist(string canonicalName) { throw new NotSupportedException(); }
            public CyCompDevTermType GetTermType(string canonicalName) { throw new NotSupportedException(); }
            public string GetTermBaseName(string canonicalName) { throw new NotSupportedException(); }
            public string GetTermName(string baseName) { throw new NotSupportedException(); }
            public string GetTermDefaultVlogExpr(string canonicalName) { throw new NotSupportedException(); }
            public string GetTermSigSegScalarName(string canonicalName) { throw new NotSupportedException(); }
            public string GetTermSigSegBaseName(string canonicalName) { throw new NotSupportedException(); }
            public int GetTermSigSegWidth(string canonicalName) { throw new NotSupportedException(); }
            public bool GetHasNoDrivers(string canonicalName) { throw new NotSupportedException(); }
            public bool IsTermScalar(string canonicalName) { throw new NotSupportedException(); }
            public int GetTermLeftIdx(string canonicalName) { throw new NotSupportedException(); }
            public int GetTermRightIdx(string canonicalName) { throw new NotSupportedException(); }
            public int GetTermMinIdx(string canonicalName) { throw new NotSupportedException(); }
            public int GetTermMaxIdx(string canonicalName) { throw new NotSupportedException(); }
            public int GetTermWidth(string canonicalName) { throw new NotSupportedException(); }
            public bool GetMustConnectIfVisible(string canonicalName) { throw new NotSupportedException(); }
            public bool GetIsBurriedPin(string canonicalName) { throw new NotSupportedException(); }
            public List<CyClockData> GetClockData(string baseName, int ix) { throw new NotSupportedException(); }
            public List<CyClockData> GetClockData(string instPath, string baseName, int ix) { throw new NotSupportedException(); }
            public List<string> GetClockIds(string termName, int ix) { throw new NotSupportedException(); }
            public CyClockData GetSourceClockData(CyClockData clkData) { throw new NotSupportedException(); }
            public IDralaLixEntryPrefs_v1 Preferences { get { throw new NotSupportedException(); } }
        }

        /// <summary>
        /// The expected text uses the platform's line ending, so the comparison holds wherever the
        /// tests run.
        /// </summary>
        private static string NL { get { return Environment.NewLine; } }

        [Fact]
        public void XnorGateAssignsTheNegatedXorOfItsInputs()
        {
            var terms = new Terminals()
                .Add("a", CyCompDevTermDir.INPUT, "Net_1")
                .Add("b", CyCompDevTermDir.INPUT, "Net_2")
                .Add("y", CyCompDevTermDir.OUTPUT, "Net_3");

            string snippet;
            CyCustErr err = CyGateVerilogBuilder.BuildVerilog(CyGateType.XNOR, terms, out snippet);

            Assert.True(err.IsOk);
            // Inputs Net_1 and Net_2 with output Net_3 give ~(Net_1 ^ Net_2).
            Assert.Equal(NL + "    assign Net_3 = ~(Net_1 ^ Net_2);" + NL, snippet);
        }

        [Fact]
        public void OrGatePutsTheOperatorOnlyBetweenInputsAndNoNegation()
        {
            // The output is added first here, yet the assign still begins with it; the inputs keep
            // their added order.
            var terms = new Terminals()
                .Add("y", CyCompDevTermDir.OUTPUT, "out")
                .Add("a", CyCompDevTermDir.INPUT, "i0")
                .Add("b", CyCompDevTermDir.INPUT, "i1")
                .Add("c", CyCompDevTermDir.INPUT, "i2");

            string snippet;
            CyGateVerilogBuilder.BuildVerilog(CyGateType.OR, terms, out snippet);

            // Three inputs put the operator twice, only between them: "i0 | i1 | i2".
            Assert.Equal(NL + "    assign out = i0 | i1 | i2;" + NL, snippet);
        }

        [Fact]
        public void MissingTerminalQueryIsAnErrorWithAnEmptySnippet()
        {
            string snippet;
            // A null terminal query stands for a missing instance.
            CyCustErr err = CyGateVerilogBuilder.BuildVerilog(CyGateType.NOR, null, out snippet);

            Assert.True(err.IsNotOk);
            // Even on error the out parameter holds an empty string, not null.
            Assert.Equal(string.Empty, snippet);
        }

        [Fact]
        public void NandGateAssignsTheNegatedAndOfItsInputs()
        {
            var terms = new Terminals()
                .Add("a", CyCompDevTermDir.INPUT, "Net_1")
                .Add("b", CyCompDevTermDir.INPUT, "Net_2")
                .Add("y", CyCompDevTermDir.OUTPUT, "Net_3");

            string snippet;
            CyGateVerilogBuilder.BuildVerilog(CyGateType.NAND, terms, out snippet);

            // NAND follows XNOR's pattern: the joined inputs inside ~( ), here with & between
            // them.
            Assert.Equal(NL + "    assign Net_3 = ~(Net_1 & Net_2);" + NL, snippet);
        }
    }
}
