using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;
using NorleNo.Gde.Symbol;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Tests.DesignTools
{
    // A library component Gizmo_v1_0 whose tuner is the stand-in tuner (out/bin/Tuner.dll);
    // on a schematic, its placed instance selected, Launch Tuner starts the tuner with the
    // instance's parameters; the instance name typed in the tuner's grid (OK) becomes the
    // instance's.
    [Collection("Shell")]
    public class TunerTests
    {
        private readonly Shell.ShellFixture m_shell;
        public TunerTests(Shell.ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void LaunchTunerFromAPlacedInstanceGivesItsParametersBack()
        {
            try
            {
                CyInst inst;
                Point? tuner = LaunchTuner(out inst);

                // The tuner's window (no frame without a window manager): the first row of its
                // grid is INSTANCE_NAME; its value cell, a new name, then OK.
                Thread.Sleep(500);
                Shell.ShellFixture.Xdo("mousemove", (tuner.Value.X + 310).ToString(), (tuner.Value.Y + 139).ToString(), "click", "--repeat", "2", "--delay", "100", "1");
                Shell.ShellFixture.Xdo("key", "ctrl+a", "type", "Tuned");
                Shell.ShellFixture.Xdo("key", "Return", "mousemove", (tuner.Value.X + 287).ToString(), (tuner.Value.Y + 337).ToString(), "click", "1");
                Assert.True(WaitFor(() => Name(inst) == "Tuned"), "INSTANCE_NAME: " + Name(inst));
            }
            finally
            {
                CloseTuner();
            }
        }

        // Cancel in the tuner closes it; the program launched a v2 tuner whose launch
        // gave false a second time, so the tuner came back after Cancel.
        [Fact]
        public void CancelInTheTunerClosesIt()
        {
            try
            {
                CyInst inst;
                Point? tuner = LaunchTuner(out inst);
                Thread.Sleep(500);
                Shell.ShellFixture.Xdo("mousemove", (tuner.Value.X + 372).ToString(), (tuner.Value.Y + 337).ToString(), "click", "1");
                Assert.True(WaitFor(() => TunerWindow() == null));
                Thread.Sleep(3000);
                Assert.Null(TunerWindow());
            }
            finally
            {
                CloseTuner();
            }
        }

        /// <summary>
        /// A library component Gizmo_v1_0 with the stand-in tuner, its instance placed on a
        /// schematic and selected, and Launch Tuner raised: where the tuner's window is.
        /// </summary>
        private Point? LaunchTuner(out CyInst inst)
        {
            string dir = Design.DesignUi.NewFolder();
            string tunerDll = Path.Combine(m_shell.Root, "out", "bin", "Tuner.dll");
            WellaTo fwk = m_shell.Framework;
            string comp = Path.Combine(dir, "Wks", "Lib.cylib", "Gizmo_v1_0");
            ICyAutoPmPrj prj = null;
            Func<Form, bool> defaults = f =>
            {
                // The new schematic's sheet template, and making Top the top design: the defaults.
                Button ok = f is CySheetTemplatePicker ? (Button)f.AcceptButton
                    : Shell.ShellFixture.Descendants(f).Any(c => c.Text.Contains("top design")) ? Shell.ShellFixture.Descendants(f).OfType<Button>().FirstOrDefault(b => b.Text == "OK") : null;
                if (ok != null) ok.PerformClick();
                return false;
            };
            Design.DesignUi.RunApproving(m_shell, () =>
            {
                ICyAutoPmLibPrj lib;
                CyAutoErr err = fwk.AutomationApp.ProjectManager.CreateNewLibPrj(CyAutoPmNewLibPrjInfo.CreateInNewWks("Wks", "Lib", dir, new[] { "CortexM0" }), out lib);
                Assert.True(err.IsOk, err.Message);
                prj = (ICyAutoPmPrj)lib;
                ICyAutoPmItem item;
                err = prj.CreateNewCompItem(new CyAutoPmNewSymbolInfo("Gizmo_v1_0"), out item);
                Assert.True(err.IsOk, err.Message);
            });
            // The symbol: one pin at its origin (I and a click, its name kept with Enter).
            var ui = new Design.DesignUi(m_shell);
            CyCanvas canvas = m_shell.Run(() => Doc<CySymbolDocument>(Path.Combine(comp, "Gizmo_v1_0.cysym")).ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
            Point middle = ui.ScreenOf(canvas, PointF.Empty);
            ui.Click(middle);
            ui.Key("i");
            ui.Click(middle);
            ui.Key("Return");

            CyInst placedInst = null;
            Design.DesignUi.RunApproving(m_shell, () =>
            {
                ICyAutoPmItem item;
                CyAutoErr err = prj.CreateNewCompItem(new CyAutoPmNewTunerDllInfo("Gizmo_v1_0", tunerDll), out item);
                Assert.True(err.IsOk, err.Message);
                err = prj.CreateNewCompItem(new CyAutoPmNewSchInfo("Top"), out item);
                Assert.True(err.IsOk, err.Message);
                fwk.DocumentManager.SaveAll();
                // Placed by the editor's method that a drop from the component catalog calls.
                var top = Doc<CySchematicDocument>(Path.Combine(dir, "Wks", "Lib.cylib", "Top", "Top.cysch"));
                var editor = (CySchematicEditor)top.ActiveEditor;
                canvas = top.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First();
                CyErr placed = editor.AddInst(Path.Combine(comp, "Gizmo_v1_0.cysym"), null, canvas.ClientToWorld(new PointF(300, 200)), out placedInst);
                Assert.True(placed.IsOk, placed.Message);
            }, defaults);

            // A click on the instance selects it; a right click opens its menu, which holds
            // the command.
            inst = placedInst;
            RectangleF bounds = m_shell.Run(() => placedInst.Shape.EditBounds);
            ui.Click(ui.ScreenOf(canvas, new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2)));
            Shell.ShellFixture.Xdo("click", "3", "sleep", "1", "key", "Escape");
            ui.Settle();
            Assert.True(m_shell.Run(() => fwk.GetCommand(CySchematicEditorFactory.LaunchTunerId).Enabled));
            m_shell.Run(() => fwk.RaiseCommand(CySchematicEditorFactory.LaunchTunerId));

            Point? tuner = null;
            Assert.True(WaitFor(() => (tuner = TunerWindow()) != null));
            return tuner;
        }

        private void CloseTuner()
        {
            // A tuner left open (the test failed) is cancelled.
            Point? left;
            for (int i = 0; i < 3 && (left = TunerWindow()) != null; i++)
            {
                Shell.ShellFixture.Xdo("mousemove", (left.Value.X + 372).ToString(), (left.Value.Y + 337).ToString(), "click", "1");
                Thread.Sleep(2000);
            }
            Design.DesignUi.Park();
            m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
        }

        private T Doc<T>(string file)
        {
            return (T)m_shell.Framework.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file);
        }

        // What a tuner talks through: the probe's I2C bridge, a port of its own; with no device
        // behind it a read fails with the probe's reason, and Disconnect gives the port back.
        [Fact]
        public void ATunerReadsThroughTheProbesI2cBridge()
        {
            m_shell.Run(() =>
            {
                var comm = new NorleNo.Gde.Tuner.CyTunerComm();
                string status = null;
                comm.StatusChangedEvent += message => status = message;
                string port = comm.GetPorts().Single(p => p.EndsWith(" - I2C"));
                Assert.Equal(0, comm.SelectPort(port));
                Assert.Equal(port, comm.SelectedPort);
                Assert.Equal(0, comm.Connect());
                byte[] data = new byte[1];
                Assert.Equal(-1, comm.ReadData(0, ref data, 1));
                Assert.Contains("No I2C device", status);
                comm.Disconnect();
                Assert.Equal(string.Empty, comm.SelectedPort);
            });
        }

        /// <summary>Where the tuner's window is, if it is open.</summary>
        private static Point? TunerWindow()
        {
            string window = Shell.ShellFixture.Xdo("search", "--onlyvisible", "--name", "^Tuner$");
            if (window.Length == 0) return null;
            string[] geometry = Shell.ShellFixture.Xdo("getwindowgeometry", "--shell", window.Split('\n')[0]).Split('\n');
            return new Point(int.Parse(geometry.Single(l => l.StartsWith("X=")).Substring(2)), int.Parse(geometry.Single(l => l.StartsWith("Y=")).Substring(2)));
        }

        private string Name(CyInst inst)
        {
            return m_shell.Run(() => inst.Params.Single(p => p.CanonicalName == "INSTANCE_NAME").ValueAsString);
        }

        private bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 75; i++)
            {
                if (done()) return true;
                Thread.Sleep(200);
                m_shell.Pump();
            }
            return false;
        }
    }
}
