using System;
using System.IO;
using System.Linq;
using NorleNo.Device.FitLib.Tools.TimingAnalyzer;
using NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Devices
{
    // J43: the timing analyzer's netlist model, called directly (the build that runs it stops at
    // the expiry check): a gate-level netlist with its SDF loads, and its gate instances join the
    // built-in gate definitions (CyS40CompDefs), output first, so that each net has its driver.
    [Collection("Shell")]
    public class FitterToolTests
    {
        private readonly ShellFixture m_shell;
        public FitterToolTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void GateNetlistLoadsIntoTheTimingModel()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-devices-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string netlist = Path.Combine(dir, "top.v");
                File.WriteAllText(netlist,
                    "module top (a, b, c, y);\n input a, b, c;\n output y;\n wire n1;\n" +
                    " and g1 (n1, a, b);\n or g2 (y, n1, c);\nendmodule\n");
                string sdf = Path.Combine(dir, "top.sdf");
                File.WriteAllText(sdf, "(DELAYFILE (SDFVERSION \"3.0\") (DESIGN \"top\") (TIMESCALE 1ns))\n");

                var model = new CyVerilogModel(netlist, sdf, "top", "");
                Assert.True(model.Load(new CyStaFileCache()).IsOk);
                Assert.Equal(new[] { "a[0]", "b[0]", "c[0]" }, model.TopInputs.Keys.OrderBy(k => k));
                Assert.Equal(new[] { "y[0]" }, model.TopOutputs.Keys);

                // Each gate drives the net on its first connection and reads the others.
                CyStaSignal n1 = model.Design.SigMgr.GetSignal("n1[0]");
                Assert.NotNull(n1.Source);
                Assert.Single(n1.Targets);
                Assert.NotNull(model.Design.SigMgr.GetSignal("y[0]").Source);
                Assert.Single(model.Design.SigMgr.GetSignal("c[0]").Targets);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
