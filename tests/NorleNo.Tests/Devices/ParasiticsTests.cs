/*
 * CyRCGraph should load an RC graph from XML, and OutputSpice should write the netlist expected
 * for it. Each test writes a small graph into a new temporary folder, loads it, writes the netlist
 * from terminal t1 beside it, then splits every line on spaces to match whole statements token by
 * token. The folder is deleted afterwards whether the test passes or fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Parasitics;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Devices
{
    // An analog routing graph with its parasitics is read from its XML and the part reached
    // from a terminal is written as a SPICE netlist.
    [Collection("Shell")]
    public class ParasiticsTests
    {
        /// <summary>
        /// Because the fixture comes through the "Shell" collection, xUnit shares one ShellFixture
        /// instance and does not run these tests in parallel with the collection's other tests.
        /// </summary>
        private readonly ShellFixture m_shell;
        public ParasiticsTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void RcGraphReachedFromATerminalIsWrittenAsSpice()
        {
            // The "N" format writes the GUID as 32 hex digits without hyphens, so each run gets
            // its own folder.
            string dir = Path.Combine(Path.GetTempPath(), "norleno-devices-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string xml = Path.Combine(dir, "rc.xml");
                // Node b's capacitor goes to the node named NULL, which the netlist is expected to
                // write as ground, 0.
                File.WriteAllText(xml,
                    "<Graph>\n" +
                    " <Wire Name=\"w1\">\n" +
                    "  <Node Name=\"a\" />\n  <Node Name=\"b\" />\n" +
                    "  <Resistor n1=\"a\" n2=\"b\" r=\"100\" />\n" +
                    "  <Capacitor n1=\"b\" n2=\"NULL\" c=\"2\" />\n" +
                    " </Wire>\n" +
                    " <Terminal Name=\"t1\" Node=\"a\" Wire=\"w1\" />\n" +
                    "</Graph>\n");
                CyErr err;
                var graph = new CyRCGraph(xml, out err);
                Assert.True(err.IsOk, err.Message);

                string spice = Path.Combine(dir, "rc.sp");
                err = graph.OutputSpice(true, 3.3, "t1", spice, new Dictionary<string, string>());
                string[] lines = File.ReadAllLines(spice);
                // The written netlist is the failure message, so the file is read before err is
                // checked.
                Assert.True(err.IsOk, string.Join("\n", lines));
                // The wire's resistor, the terminal's tie to its node, and the capacitance to ground.
                string[][] statements = lines.Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                // xUnit compares the arrays element by element. Nodes get the cy_ prefix, the
                // resistor gets a numbered Rcy_ name, and the value 100 stays as given.
                Assert.Contains(new[] { "Rcy_1", "cy_a", "cy_b", "100" }, statements);
                // Only the element letter and the two nodes of the terminal's tie are checked, not
                // its name or value.
                Assert.Contains(statements, t => t[0].StartsWith("R") && t[1] == "cy_t1" && t[2] == "cy_a");
                // The capacitance 2 gets the f suffix, SPICE's femto scale, and NULL becomes node
                // 0.
                Assert.Contains(new[] { "Ccy_1", "cy_b", "0", "2f" }, statements);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ResistanceThatRoundsToZeroIsWrittenAsASmallValue()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-devices-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string xml = Path.Combine(dir, "rc.xml");
                File.WriteAllText(xml,
                    "<Graph>\n <Wire Name=\"w1\">\n  <Node Name=\"a\" />\n  <Node Name=\"b\" />\n" +
                    "  <Resistor n1=\"a\" n2=\"b\" r=\"0.004\" />\n </Wire>\n" +
                    " <Terminal Name=\"t1\" Node=\"a\" Wire=\"w1\" />\n</Graph>\n");
                CyErr err;
                var graph = new CyRCGraph(xml, out err);
                Assert.True(err.IsOk, err.Message);

                string spice = Path.Combine(dir, "rc.sp");
                err = graph.OutputSpice(true, 3.3, "t1", spice, new Dictionary<string, string>());
                string[][] statements = File.ReadAllLines(spice).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                Assert.True(err.IsOk, err.Message);
                // The resistor given as 0.004 must appear as 1e-6, a nonzero resistance, not as
                // its own value.
                Assert.Contains(new[] { "Rcy_1", "cy_a", "cy_b", "1e-6" }, statements);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
