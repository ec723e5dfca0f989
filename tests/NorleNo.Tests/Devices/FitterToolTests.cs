/*
 * These tests call the fitter's libraries directly. A Verilog netlist and an SDF file are loaded
 * into CyVerilogModel. Its timing graph is then built and read with CyStaReport for
 * input-to-output and recovery/removal paths. Other tests build an equation over a global-control
 * signal, write a routing architecture to XML, parse router output, format VHDL text, and run the
 * backtracking placer on PlacerInput, which implements every interface the placer asks for.
 * File-based tests write into a fresh temporary directory or file and delete it in finally. The
 * two shell tests use DevicesProject to make a project: one generates HDL and a fitter header, and
 * the other closes the workspace while an elaboration's refresh is still held back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Device.FitLib.DesignWideResources.Resources;
using NorleNo.Device.FitLib.Tools;
using NorleNo.Device.FitLib.Tools.Placer;
using NorleNo.Device.FitLib.Tools.Router;
using NorleNo.Device.FitLib.Tools.TimingAnalyzer;
using NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;
using CySignal = NorleNo.Common.Db.DeviceDb.Arch.CySignal;

namespace NorleNo.Tests.Devices
{
    // The fitter's tools, called as the build would call them behind the expiry check: the
    // timing model of a netlist with its SDF, the static timing paths, placement, the routing
    // architecture XML, and the HDL and header of a new project's design.
    [Collection("Shell")]
    public class FitterToolTests
    {
        /// <summary>
        /// The ShellFixture given by xUnit. Only the project-based tests use it.
        /// </summary>
        private readonly ShellFixture m_shell;
        public FitterToolTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void GateNetlistLoadsIntoTheTimingModel()
        {
            // The full GUID in the name keeps concurrent or repeated runs in separate directories.
            string dir = Path.Combine(Path.GetTempPath(), "norleno-devices-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string netlist = Path.Combine(dir, "top.v");
                // A two-gate netlist: n1 = a AND b, then y = n1 OR c.
                File.WriteAllText(netlist,
                    "module top (a, b, c, y);\n input a, b, c;\n output y;\n wire n1;\n" +
                    " and g1 (n1, a, b);\n or g2 (y, n1, c);\nendmodule\n");
                string sdf = Path.Combine(dir, "top.sdf");
                // The SDF has only its header and no CELL entries, and loading still succeeds.
                File.WriteAllText(sdf, "(DELAYFILE (SDFVERSION \"3.0\") (DESIGN \"top\") (TIMESCALE 1ns))\n");

                var model = new CyVerilogModel(netlist, sdf, "top", "");
                // The load reads from a fresh file cache each time, so nothing is shared between
                // tests.
                Assert.True(model.Load(new CyStaFileCache()).IsOk);
                // Each one-bit port is keyed with an index suffix, as in "a[0]". The keys are
                // sorted because their order is not checked.
                Assert.Equal(new[] { "a[0]", "b[0]", "c[0]" }, model.TopInputs.Keys.OrderBy(k => k));
                Assert.Equal(new[] { "y[0]" }, model.TopOutputs.Keys);

                // Each gate drives the net on its first connection and reads the others.
                CyStaSignal n1 = model.Design.SigMgr.GetSignal("n1[0]");
                // n1 is driven by g1, its first connection, and read only by g2.
                Assert.NotNull(n1.Source);
                Assert.Single(n1.Targets);
                Assert.NotNull(model.Design.SigMgr.GetSignal("y[0]").Source);
                // c feeds only g2, so it has exactly one target.
                Assert.Single(model.Design.SigMgr.GetSignal("c[0]").Targets);
            }
            finally
            {
                // The recursive delete removes the written files together with the directory.
                Directory.Delete(dir, true);
            }
        }

        // A submodule of cells, connected by position, is inlined onto the parent's nets.
        [Fact]
        public void SubmoduleConnectedByPositionIsFlattenedOntoTheParentNets()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-devices-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "cells.v"), BufCell);
                File.WriteAllText(Path.Combine(dir, "cellports.v"), BufCellPorts);
                // The instance s1 connects by position: a goes to sub's i, and y to sub's o.
                File.WriteAllText(Path.Combine(dir, "top.v"),
                    "module sub (i, o);\n input i;\n output o;\n BUFC b1 (.A(i), .Y(o));\nendmodule\n" +
                    "module top (a, y);\n input a;\n output y;\n sub s1 (a, y);\nendmodule\n");
                File.WriteAllText(Path.Combine(dir, "top.sdf"), "(DELAYFILE (SDFVERSION \"3.0\") (DESIGN \"top\") (TIMESCALE 1ns))\n");

                var model = LoadTopModel(dir);
                // After flattening, BUFC b1 drives y directly, and a's single target is b1's
                // input.
                Assert.NotNull(model.Design.SigMgr.GetSignal("y[0]").Source);
                Assert.Single(model.Design.SigMgr.GetSignal("a[0]").Targets);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // A netlist of cells (each a behavioral module of the cell library, its ports declared by
        // the library's primitive of the same name) annotated from an SDF: the graph edges take
        // the IOPATH and INTERCONNECT delays, and the report's input-to-output paths add them up.
        [Fact]
        public void SdfDelaysAnnotateTheTimingGraphAndTheReportTimesItsPaths()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-devices-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "cells.v"), BufCell);
                File.WriteAllText(Path.Combine(dir, "cellports.v"), BufCellPorts);
                File.WriteAllText(Path.Combine(dir, "top.v"),
                    "module top (a, y);\n input a;\n output y;\n wire n1;\n BUFC u1 (.A(a), .Y(n1));\n BUFC u2 (.A(n1), .Y(y));\nendmodule\n");
                File.WriteAllText(Path.Combine(dir, "top.sdf"),
                    "(DELAYFILE (SDFVERSION \"3.0\") (DESIGN \"top\") (TIMESCALE 1ns)\n" +
                    " (CELL (CELLTYPE \"top\") (INSTANCE) (DELAY (ABSOLUTE (INTERCONNECT top/u1/Y top/u2/A (0.5:0.5:0.5)))))\n" +
                    " (CELL (CELLTYPE \"BUFC\") (INSTANCE top/u1) (DELAY (ABSOLUTE (IOPATH A Y (1.0:2.0:3.0) (1.0:2.0:3.0)))))\n" +
                    " (CELL (CELLTYPE \"BUFC\") (INSTANCE top/u2) (DELAY (ABSOLUTE (IOPATH A Y (1.2:2.0:2.5) (1.2:2.0:2.5)))))\n)\n");

                var model = LoadTopModel(dir);
                // An empty dictionary is passed as the option map.
                CyRsltOrErr<CyVerilogStaGraph> graph = model.GenerateGraph(new Dictionary<string, bool>());
                Assert.True(graph.IsOk);
                CyStaGraph g = graph.Value.Graph;
                // Edges are keyed "source->sink" by node data, and each value is [min, max].
                var edges = g.Edges.ToDictionary(e => e.Source.Data + "->" + e.Sink.Data, e => new[] { e.Data.MinDelay, e.Data.MaxDelay });
                // An edge keeps the min and max of its SDF triple and drops the typical value: u1
                // gives 1.0 and 3.0.
                Assert.Equal(new[] { 1.0, 3.0 }, edges["u1:BUFC.A->u1:BUFC.Y"]);
                Assert.Equal(new[] { 1.2, 2.5 }, edges["u2:BUFC.A->u2:BUFC.Y"]);
                Assert.Equal(new[] { 0.5, 0.5 }, edges["u1:BUFC.Y->u2:BUFC.A"]);

                // The top ports as the report's primary input and output.
                graph.Value.TopPorts["a[0]"].Single().Data.Kind = CyStaNodeKind.PI;
                graph.Value.TopPorts["y[0]"].Single().Data.Kind = CyStaNodeKind.PO;
                var report = new CyStaReport(g, null);
                var longest = new List<CyStaPath>();
                var shortest = new List<CyStaPath>();
                // This call fills the longest-path list.
                report.FetchSimple(g.GetNodeSet(true), report.SourcePi, report.SinkPo, false, longest);
                // The overload with the extra true argument fills the list that is checked against
                // the sum of the minimum delays.
                report.FetchSimple(g.GetNodeSet(true), report.SourcePi, report.SinkPo, false, true, shortest);
                // Longest path: 3.0 + 0.5 + 2.5 = 6.0. Shortest path: 1.0 + 0.5 + 1.2 = 2.7. Both
                // are compared to six decimal places.
                Assert.Equal(6.0, longest.Single().ArrivalTime, 6);
                Assert.Equal(2.7, shortest.Single().ArrivalTime, 6);
                // The path names both top ports at its ends, with the cell pins between them.
                Assert.Equal(new[] { "a[0]", "u1:BUFC.A", "u1:BUFC.Y", "u2:BUFC.A", "u2:BUFC.Y", "y[0]" }, longest.Single().NodeList.Select(n => n.Name));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // A cell the SDF has no entry for gets no nodes: the top output it drives gets no edge,
        // and the graph is still built.
        [Fact]
        public void CellWithoutSdfDataStaysOutOfTheTimingGraph()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-devices-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "cells.v"), BufCell);
                File.WriteAllText(Path.Combine(dir, "cellports.v"), BufCellPorts);
                File.WriteAllText(Path.Combine(dir, "top.v"),
                    "module top (a, y);\n input a;\n output y;\n wire n1;\n BUFC u1 (.A(a), .Y(n1));\n BUFC u2 (.A(n1), .Y(y));\nendmodule\n");
                // This SDF has no CELL entry for u2, though the interconnect into u2/A is still
                // given.
                File.WriteAllText(Path.Combine(dir, "top.sdf"),
                    "(DELAYFILE (SDFVERSION \"3.0\") (DESIGN \"top\") (TIMESCALE 1ns)\n" +
                    " (CELL (CELLTYPE \"top\") (INSTANCE) (DELAY (ABSOLUTE (INTERCONNECT top/u1/Y top/u2/A (0.5:0.5:0.5)))))\n" +
                    " (CELL (CELLTYPE \"BUFC\") (INSTANCE top/u1) (DELAY (ABSOLUTE (IOPATH A Y (1.0:2.0:3.0) (1.0:2.0:3.0)))))\n)\n");

                var model = LoadTopModel(dir);
                CyRsltOrErr<CyVerilogStaGraph> graph = model.GenerateGraph(new Dictionary<string, bool>());
                Assert.True(graph.IsOk);
                // With u2 left out, nothing reaches y's node.
                Assert.Empty(graph.Value.TopPorts["y[0]"].Single().InEdges);
                // a still reaches u1's input, and only that.
                Assert.Equal(new[] { "u1:BUFC.A" }, graph.Value.TopPorts["a[0]"].Single().OutEdges.Select(e => e.Sink.Data.ToString()));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // A reset into a register: recovery (like setup) is added to the latest arrival, removal
        // (like hold) taken from the earliest.
        [Fact]
        public void RecoveryIsCheckedOnTheLongestResetPathAndRemovalOnTheShortest()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-devices-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // DFFR's behavioral body just buffers D to Q. Its timing comes from the SDF check
                // below.
                File.WriteAllText(Path.Combine(dir, "cells.v"),
                    BufCell +
                    "module DFFR (D, CLK, R, Q);\n input D, CLK, R;\n output Q;\n buf b (Q, D);\nendmodule\n");
                // The primitive declares DFFR's port order as Q, D, CLK, R.
                File.WriteAllText(Path.Combine(dir, "cellports.v"),
                    BufCellPorts +
                    "primitive DFFR (Q, D, CLK, R);\n output Q;\n input D, CLK, R;\n table\n 0 ? ? : 0;\n 1 ? ? : 1;\n endtable\nendprimitive\n");
                File.WriteAllText(Path.Combine(dir, "top.v"),
                    "module top (clk, rst, d, q);\n input clk, rst, d;\n output q;\n wire r1;\n BUFC u0 (.A(rst), .Y(r1));\n DFFR u1 (.D(d), .CLK(clk), .R(r1), .Q(q));\nendmodule\n");
                // The interconnect from u0/Y to u1/R has zero delay. u0's IOPATH is 1.0:2.0:3.0.
                // RECREM against posedge CLK gives recovery 0.8 and removal 0.3.
                File.WriteAllText(Path.Combine(dir, "top.sdf"),
                    "(DELAYFILE (SDFVERSION \"3.0\") (DESIGN \"top\") (TIMESCALE 1ns)\n" +
                    " (CELL (CELLTYPE \"top\") (INSTANCE) (DELAY (ABSOLUTE (INTERCONNECT top/u0/Y top/u1/R (0.0:0.0:0.0)))))\n" +
                    " (CELL (CELLTYPE \"BUFC\") (INSTANCE top/u0) (DELAY (ABSOLUTE (IOPATH A Y (1.0:2.0:3.0) (1.0:2.0:3.0)))))\n" +
                    " (CELL (CELLTYPE \"DFFR\") (INSTANCE top/u1) (TIMINGCHECK (RECREM R (posedge CLK) (0.8) (0.3))))\n)\n");

                var model = LoadTopModel(dir);
                CyRsltOrErr<CyVerilogStaGraph> graph = model.GenerateGraph(new Dictionary<string, bool>());
                Assert.True(graph.IsOk);
                CyStaGraph g = graph.Value.Graph;
                graph.Value.TopPorts["clk[0]"].Single().Data.Kind = CyStaNodeKind.PI;
                graph.Value.TopPorts["rst[0]"].Single().Data.Kind = CyStaNodeKind.PI;
                var report = new CyStaReport(g, null);
                // Clock arrivals are set up in the report before the reset paths are fetched.
                report.CreateClockArrivalMap(false);
                // The nodes between primary inputs and reset sinks, narrowed by the report's
                // SetAllExceptOe set.
                var ns = new CyStaNodeSet(g, report.SourcePi, report.SinkRst, false);
                ns.NodeSet.And(report.SetAllExceptOe);
                var longest = new List<CyStaPath>();
                var shortest = new List<CyStaPath>();
                // With false, the fetch gives the longest reset path, used for the recovery check.
                // With true, it gives the shortest path, used for removal.
                report.FetchRecoveryOrRemoval(ns.NodeSet, ns.Source, ns.Sink, false, longest);
                report.FetchRecoveryOrRemoval(ns.NodeSet, ns.Source, ns.Sink, true, shortest);
                // The check node is second to last in each path.
                CyStaPathNode check = longest.Single().NodeList[longest.Single().NodeList.Count - 2];
                Assert.Equal("u1:DFFR.recovery", check.Name);
                // Recovery adds to the latest arrival: 3.0 + 0.0 + 0.8 = 3.8.
                Assert.Equal(3.8, check.ArrivalTime, 6);
                check = shortest.Single().NodeList[shortest.Single().NodeList.Count - 2];
                Assert.Equal("u1:DFFR.removal", check.Name);
                // Removal subtracts from the earliest arrival: 1.0 + 0.0 − 0.3 = 0.7.
                Assert.Equal(0.7, check.ArrivalTime, 6);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // A signal connected to a global control, as an archived design's signal is marked.
        private class CyGlobalControlSignal : CySignal
        {
            /// <summary>
            /// The base signal is built on the design's signal manager with the name found for
            /// "gctl" and type DIGITAL. It is then flagged as a global control.
            /// </summary>
            public CyGlobalControlSignal(DralaLix design)
                : base(design.SigMgr, 2, design.NameMgr.FindName("gctl"), CySignalType.DIGITAL)
            {
                IsGlobalControl = true;
            }
        }

        // An equation whose term reads a global control and no global clock has a global control.
        [Fact]
        public void EquationOverAGlobalControlHasAGlobalControl()
        {
            // A design over a new, empty CyDB. Nothing else is loaded.
            var design = new DralaLix(new CyDB(), 2);
            CySignal control = new CyGlobalControlSignal(design);
            // The equation is created from the control signal alone.
            CyEqn eqn = design.EqnMgr.CreateEqn(control);
            CySignal found = null;
            // HasGlobalControl reports the signal it found through the ref argument, and that must
            // be the control itself.
            Assert.True(eqn.HasGlobalControl(ref found));
            Assert.Same(control, found);
            Assert.False(eqn.HasGlobalClock());
        }

        // The routing architecture of a device: a top block with an instance of a tile block, its
        // nets, a wire and a buffered switch, written as XML with the tile before the block that
        // instances it.
        [Fact]
        public void RoutingArchitectureIsWrittenAsXml()
        {
            var arch = new CySjArch("m0s8");
            CySjBlockType tile = arch.CreateBlockType("tile");
            // The tile's only content is an output port "o" with its net.
            tile.CreatePortAndNet("o", CyDirection.OUT);
            CySjBlockType top = arch.CreateBlockType("chip");
            arch.Top = top;
            CySjNet hor = top.CreateNet("hor0");
            CySjNet ver = top.CreateNet("ver0");
            // A wire from (0,0) to (10,0) with resistance 2 per length, joined to net hor0.
            CySjWire wire = top.CreateWire("w0", 0, 0, 10, 0);
            wire.RperLen = 2;
            wire.AddNet(4, hor);
            top.CreateInst("t0", tile);
            // A switch joining hor0 to ver0, with a delay of 1.5.
            CySjSwitch sw = top.CreateSwitch("s0", hor, ver, true);
            sw.Delay = 1.5;

            string file = Path.Combine(Path.GetTempPath(), "norleno-devices-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                Assert.True(arch.Generate(file).IsOk);
                XElement root = XElement.Load(file);
                // Elements are looked up in the root's own namespace, whatever it is.
                XNamespace ns = root.Name.Namespace;
                // The root is "routearch", named after the architecture, with version "2" and the
                // top block's name.
                Assert.Equal(new[] { "routearch", "m0s8", "2", "chip" }, new[] { root.Name.LocalName, (string)root.Attribute("name"), (string)root.Attribute("version"), (string)root.Attribute("top") });
                // Block order matters: the tile is written before chip, the block that instances
                // it.
                Assert.Equal(new[] { "tile", "chip" }, root.Elements(ns + "block").Select(b => (string)b.Attribute("name")));
                XElement chip = root.Elements(ns + "block").Last();
                XElement w = chip.Descendants(ns + "wire").Single();
                // Every wire attribute is written as text, including r_per_len "2".
                Assert.Equal(new[] { "w0", "0", "0", "10", "0", "2" }, new[] { "name", "x1", "y1", "x2", "y2", "r_per_len" }.Select(a => (string)w.Attribute(a)));
                // The wire's connection names the net it joins.
                Assert.Equal("hor0", (string)w.Element(ns + "conn").Attribute("net"));
                XElement s = chip.Descendants(ns + "switch").Single();
                // The delay is written as "1.5".
                Assert.Equal(new[] { "s0", "hor0", "ver0", "1.5" }, new[] { "name", "net1", "net2", "delay" }.Select(a => (string)s.Attribute(a)));
                // The instance names its block type.
                Assert.Equal("tile", (string)chip.Descendants(ns + "inst").Single().Attribute("block"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        // The router's output stops at its first bad line: a name with an unclosed quote is
        // reported even when valid lines follow it.
        [Fact]
        public void RouterOutputStopsAtAnUnclosedQuote()
        {
            string file = Path.Combine(Path.GetTempPath(), "norleno-devices-" + Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                // The first line has an unclosed quote. The three lines after it are valid.
                File.WriteAllText(file, "net \"a\n" + "net b\n" + "term t0\n" + "end b\n");
                CySjRouterOutput output;
                CyErr err = CySjRouterOutput.ParseOutputFile(file, out output);
                Assert.True(err.IsNotOk);
                // The error message mentions the quoting.
                Assert.Contains("properly quoted", err.Message);
                // The output object still exists, but no net is parsed, so the valid lines after
                // the bad one are not read.
                Assert.Empty(output.RoutedNets);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // VHDL literals and names as the timing model writes them: a small real keeps its one
        // exponent, and a quoted name keeps its index suffix once.
        [Fact]
        public void VhdlRealsKeepOneExponentAndQuotedNamesTheirSuffixOnce()
        {
            // 0.00001 is written as "1E-05", with a single exponent.
            Assert.Equal("1E-05", CyVh2Gen.FormatReal(0.00001));
            // Only "a-b" is escaped between backslashes. The index suffix "(3)" stays outside the
            // escape and appears once, followed by "x".
            Assert.Equal("\\a-b\\(3)x", CyVh2Gen.EscapeIdentifier("a-b(3)x"));
        }

        // A buffer cell of the cell library, and its ports as the library's primitive declares them.
        private const string BufCell = "module BUFC (A, Y);\n input A;\n output Y;\n buf b (Y, A);\nendmodule\n";
        /// <summary>
        /// The primitive lists the output Y before input A, and its table passes 0 and 1 straight
        /// through.
        /// </summary>
        private const string BufCellPorts = "primitive BUFC (Y, A);\n output Y;\n input A;\n table\n 0 : 0;\n 1 : 1;\n endtable\nendprimitive\n";

        // Loads the netlist top.v of module "top", annotated from top.sdf, over the cell library
        // cells.v and cellports.v, all in dir.
        private static CyVerilogModel LoadTopModel(string dir)
        {
            // The library files are given after the two "top" names. The netlist, SDF and library
            // all come from the same directory.
            var model = new CyVerilogModel(Path.Combine(dir, "top.v"), Path.Combine(dir, "top.sdf"), "top", "top",
                Path.Combine(dir, "cells.v"), Path.Combine(dir, "cellports.v"));
            Assert.True(model.Load(new CyStaFileCache()).IsOk);
            return model;
        }

        private class Cell : ICyBacktrackingPlacerCell
        {
            public string Name { get; set; }
            public string BlockType { get; set; }
        }

        /// <summary>
        /// A block's Location is the key GetBlock matches with Equals. The test's locations are
        /// strings.
        /// </summary>
        private class Block : ICyBacktrackingBlock
        {
            public string BlockType { get; set; }
            public object Location { get; set; }
            public bool IsEnabled { get; set; }
        }

        /// <summary>The chip, design and start data the placer is given for one small device.</summary>
        private class PlacerInput : CyBacktrackingPlacementRulesBase, ICyPlacerInputData, ICyBacktrackingBlockProvider, ICyMappedDesign
        {
            /// <summary>
            /// The test fills these lists before calling Place. Fixed pairs a cell name with a
            /// location.
            /// </summary>
            public List<Block> Blocks = new List<Block>();
            public List<Cell> Cells = new List<Cell>();
            public List<KeyValuePair<string, object>> Fixed = new List<KeyValuePair<string, object>>();

            /// <summary>
            /// One object serves as chip, mapped design and rules.
            /// </summary>
            public ICyBacktrackingBlockProvider Chip { get { return this; } }
            public IEnumerable<KeyValuePair<string, object>> FixedPlacements { get { return Fixed; } }
            public ICyMappedDesign Design { get { return this; } }
            public ICyBacktrackingPlacementRules Rules { get { return this; } }

            public bool IsIo(string blockType) { return blockType == "IO"; }
            public string GetLocationDisplayName(ICyBacktrackingBlock block) { return block.Location.ToString(); }
            /// <summary>
            /// The mustExist argument is ignored. Single throws when no block, or more than one,
            /// has the location.
            /// </summary>
            public ICyBacktrackingBlock GetBlock(object location, bool mustExist) { return Blocks.Single(b => b.Location.Equals(location)); }

            public IEnumerable<ICyBacktrackingPlacerCell> GetCells() { return Cells; }
            public ICyBacktrackingPlacerCell GetCell(string name) { return Cells.Single(c => c.Name == name); }
            public IEnumerable<CyDocLoc> CreateDocLocsForPin(string cellName) { return new CyDocLoc[0]; }

            public override CyRsltOrErr<CyPlacementData> CreateStartData(ICyPlacerInputData inputData, TextWriter rptFile, bool verboseLogging)
            {
                // Each cell's options are all blocks of its type, disabled ones included. The test
                // expects the placer itself to skip FF0.
                var options = Cells.ToDictionary(c => (ICyBacktrackingPlacerCell)c, c => (IList<ICyBacktrackingBlock>)Blocks.Where(b => b.BlockType == c.BlockType).Cast<ICyBacktrackingBlock>().ToList());
                // Fixed placements are applied to the start data before it is returned.
                return ApplyFixedPlacements(new CyPlacementData(options, this), inputData, rptFile, verboseLogging);
            }
        }

        // The placer puts each cell on an enabled block of its type and keeps the user's fixed
        // placement; a cell with no block left fails the placement.
        [Fact]
        public void PlacerPutsEachCellOnAFreeBlockOfItsType()
        {
            var input = new PlacerInput();
            input.Blocks.AddRange(new[]
            {
                new Block { BlockType = "IO", Location = "P0[0]", IsEnabled = true },
                new Block { BlockType = "IO", Location = "P0[1]", IsEnabled = true },
                new Block { BlockType = "FF", Location = "FF0", IsEnabled = false },
                new Block { BlockType = "FF", Location = "FF1", IsEnabled = true },
            });
            input.Cells.AddRange(new[]
            {
                new Cell { Name = "Led", BlockType = "IO" },
                new Cell { Name = "Button", BlockType = "IO" },
                new Cell { Name = "Sync", BlockType = "FF" },
            });
            // The user pins Button to P0[0].
            input.Fixed.Add(new KeyValuePair<string, object>("Button", "P0[0]"));

            var report = new StringWriter();
            // The report writer collects the placer's log, which is shown if placement fails.
            CyRsltOrErr<CyPlacementData> placed = CyBacktrackingPlacer.Place(input, report, 100, true);
            Assert.True(placed.IsOk, report.ToString());
            Dictionary<string, object> at = placed.Value.CurrentPlacements.ToDictionary(p => p.Key.Name, p => p.Value.Location);
            Assert.Equal("P0[0]", at["Button"]);
            // Button has taken P0[0], so Led gets the other IO block. Sync gets FF1, because FF0
            // is disabled.
            Assert.Equal("P0[1]", at["Led"]);
            Assert.Equal("FF1", at["Sync"]);

            // A third IO cell has no block left.
            input.Cells.Add(new Cell { Name = "Extra", BlockType = "IO" });
            // Three IO cells and only two IO blocks, so placement fails.
            Assert.False(CyBacktrackingPlacer.Place(input, new StringWriter(), 100).IsOk);
        }

        // A new project's design: its elaborated top schematic as Verilog, with the device's
        // defines, and the fitter header of the project's device and design-wide resources.
        [Fact]
        public void HdlAndHeaderAreGeneratedForTheProjectDesign()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4014SXI-28", "Hdl");
            try
            {
                m_shell.Run(() =>
                {
                    string dir = project.VirtualDirectoryName;
                    string schematic = Directory.GetFiles(dir, "TopDesign.cysch", SearchOption.AllDirectories).Single();
                    // The options use the project's device, a message manager at level 9 for all
                    // types, the schematic and the fitter database. The .ctl, .v and .sdc output
                    // paths are all in the project directory.
                    var options = new CyHdlOptions(project.SelectedDevice, project, new CyStsMsgMgr(CyStsMsgLevel.LEVEL_9, CyStsMsgType.ALL), dir, schematic, project.GetFitterDBCanonicalName(),
                        Path.Combine(dir, "Hdl.ctl"), Path.Combine(dir, "Hdl.v"), Path.Combine(dir, "Hdl.sdc"));
                    // The elaboration result carries its error text, which the assertion message
                    // shows.
                    CyRsltOrErr<NorleNo.Common.Db.GarreTec.CyFullDesign> design = CyHdlGenerator.ElaborateDesign(options);
                    Assert.True(design.IsOk, design.ToString());
                    var verilog = new StringWriter();
                    Assert.True(CyHdlGenerator.GenerateVerilogFromSchematic(design.Value, options, null, verilog).IsOk);
                    // The lines are trimmed so whole lines can be matched exactly.
                    string[] lines = verilog.ToString().Split('\n').Select(l => l.Trim()).ToArray();
                    Assert.Contains("`define CYDEV_CHIP_FAMILY_USED 1", lines);
                    // The chip-family and revision defines come from the project's selected
                    // device.
                    Assert.Contains("`define CYDEV_CHIP_REVISION_USED 17", lines);
                    Assert.Contains("module top ;", lines);
                    Assert.Contains("endmodule", lines);

                    // The header is read as a map from macro name to its text value. A string
                    // value keeps its quotes, as in "\"Hdl\"".
                    var header = CyHeaderGen.GenerateFitterHeader(project);
                    Assert.Equal("\"Hdl\"", header["CY_PROJECT_NAME"]);
                    Assert.Equal("0x04C81193u", header["CYDEV_CHIP_JTAG_ID"]);
                    Assert.Equal("CYDEV_CHIP_MEMBER_PRIVONO4A", header["CYDEV_CHIP_MEMBER_USED"]);
                    // The supply voltage is given in millivolts.
                    Assert.Equal("3300", header["CYDEV_VDD_MV"]);
                });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // Close Workspace with the Resource Meter open, just after an elaboration: the background
        // elaborator's pass holds the elaboration's refresh back, and the end of the pass, on its
        // own thread, posts the delivery to the UI thread, which the close may come before. The
        // close then delivers it, and the meter must not read the project the close disposed.
        [Fact]
        public void ClosingTheWorkspaceRightAfterAnElaborationLeavesTheResourceMeterEmpty()
        {
            // There is no try/finally here. The test closes the workspace itself and then checks
            // the result.
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4014SXI-28", "Closing");
            // Opens the Resource Meter tool window on the UI thread.
            m_shell.Run(() => Assert.True(m_shell.Framework.RaiseCommand(CyResourceWindowHardware.ResourceMeterId)));
            m_shell.RunAcceptingQuestions(() =>
            {
                string top = Directory.GetFiles(project.VirtualDirectoryName, "TopDesign.cysch", SearchOption.AllDirectories).Single();
                // Holds refresh tickets back the way a background elaborator pass does, until pass
                // is disposed.
                IDisposable pass = m_shell.App.RfrMgr.SuspendDistributeTkts("elaborator pass");
                CyErr err;
                Assert.NotNull(CyBGElaborator.GetAppPlugin().DoFullElaborationAndNotifyClients(project, top, out err));
                // The dispose runs on another thread, so its delivery is posted to the UI thread.
                // The UI thread is still inside this lambda, so the close on the next line comes
                // first.
                Task.Run(() => pass.Dispose()).Wait();
                m_shell.Framework.RaiseCommand(CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameCloseWksp));
            });
            m_shell.Run(() =>
            {
                // The close has taken effect, so there is no current workspace.
                Assert.Null(CyPrjMgr.GetAppPlugin().CurrentWrkspc);
                var meter = m_shell.Framework.ToolWindows.OfType<CyResourceWindowHardware>().Single();
                // The meter's table must be empty, because the delivered refresh does not show the
                // closed project's resources.
                Assert.Empty(meter.Controls.OfType<CyTableViewBase>().Single().Rows.Cast<CyTableViewRow>());
            });
        }
    }
}
