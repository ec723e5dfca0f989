using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Debugger
{
    /// <summary>
    /// A small C program built with arm-none-eabi-gcc for the probe stand-in's Cortex-M0 (flash at
    /// 0, 2 KB of RAM at 0x20000000), and the hex file the programmer writes into it.
    /// </summary>
    internal static class Firmware
    {
        private const string SOURCE =
            "volatile int counter;\n" +                     // 1
            "\n" +                                          // 2
            "static int add(int a, int b)\n" +              // 3
            "{\n" +                                         // 4
            "    int sum = a + b;\n" +                      // 5
            "    return sum;\n" +                           // 6
            "}\n" +                                         // 7
            "\n" +                                          // 8
            "int main(void)\n" +                            // 9
            "{\n" +                                         // 10
            "    int total = 0;\n" +                        // 11
            "    for (;;)\n" +                              // 12
            "    {\n" +                                     // 13
            "        total = add(total, 3);\n" +            // 14
            "        counter++;\n" +                        // 15
            "    }\n" +                                     // 16
            "}\n" +                                         // 17
            "\n" +
            "__attribute__((section(\".vectors\"), used)) static const void *vectors[] = { (void *)0x20000800, (void *)main };\n";

        /// <summary>Writes main.c into dir and builds fw.elf and fw.hex there.</summary>
        public static void Build(string dir)
        {
            File.WriteAllText(Path.Combine(dir, "main.c"), SOURCE);
            Tool(dir, "arm-none-eabi-gcc", "-mcpu=cortex-m0 -mthumb -g -O0 -nostdlib -Wl,--section-start=.vectors=0 " +
                "-Wl,-Ttext=0x40 -Wl,-Tbss=0x20000000 -Wl,-e,main -o fw.elf main.c");
            Tool(dir, "arm-none-eabi-objcopy", "-O ihex fw.elf fw.hex");
        }

        private static void Tool(string dir, string exe, string args)
        {
            var psi = new ProcessStartInfo(exe, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, exe + ": " + err);
            }
        }
    }

    /// <summary>A debug session on the firmware, driven through the program's commands.</summary>
    internal sealed class Session : IDisposable
    {
        public static readonly CyCommandID Attach = CyCommandID.ObtainID("Debug", "Attach Target");
        public static readonly CyCommandID Continue = CyCommandID.ObtainID("Debug", "Continue");
        public static readonly CyCommandID StepOver = CyCommandID.ObtainID("Debug", "Step Over");

        private readonly ShellFixture m_shell;
        private readonly AutoResetEvent m_halted = new AutoResetEvent(false);

        /// <summary>
        /// Programs the firmware and attaches to it with Debug > Attach to Target; with a project
        /// (File > New > Project for the target's device), the breakpoint commands are offered;
        /// projectFile keeps the project file the dialog proposes, with the ELF in the project's output.
        /// </summary>
        public Session(ShellFixture shell, bool withProject = false, bool projectFile = false)
        {
            m_shell = shell;
            Dir = Path.Combine(Path.GetTempPath(), "norleno-debug-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            try
            {
                if (withProject)
                {
                    Dir = NewProject(shell, Dir);
                    m_project = true;
                }
                Firmware.Build(Dir);
                if (projectFile)
                    shell.Run(() =>
                    {
                        var prj = (CyPrjMgmtProjectPrivoNoExe)CyPrjMgr.GetAppPlugin().CurrentWrkspc.CurrentProject;
                        string elf = prj.GetCurrentToolchain().GetDebugTargetFile(prj, prj.GetBuildContexts().Last());
                        Directory.CreateDirectory(Path.GetDirectoryName(elf));
                        File.Copy(Path.Combine(Dir, "fw.elf"), elf);
                    });
                // The fixture's install holds a copy of the program in bin/ without the GDB stub's
                // start beside it: that start runs the one the build placed beside the tests' program.
                string stub = Path.Combine(shell.App.InstallLocation, "bin", "NorleNoGdbStub");
                string built = Path.Combine(Path.GetDirectoryName(typeof(GarneZaPlugin).Assembly.Location), "NorleNoGdbStub");
                if (stub != built)
                {
                    File.WriteAllText(stub, "#!/bin/sh\nexec \"" + built + "\" \"$@\"\n");
                    Process.Start("chmod", "+x \"" + stub + "\"").WaitForExit();
                }
                ProgrammerTests.Program(shell, Path.Combine(Dir, "fw.hex"));
                shell.Run(() => GarneZaPlugin.GetAppPlugin().HardwareManager.ReleaseTarget());
                Backend.OnDebugStateChanged += Halted;
                shell.WithDialog<CyAttachDebugForm>(() => shell.Framework.RaiseCommand(Attach), form =>
                {
                    Control file = form.Controls.Find("m_txtDebug", true).Single();
                    if (projectFile)
                        Assert.EndsWith(".cyprj", file.Text);
                    else
                        file.Text = Path.Combine(Dir, "fw.elf");
                    ((Button)form.Controls.Find("m_btnOk", true).Single()).PerformClick();
                });
                WaitForHalt();
            }
            catch
            {
                // A session that failed to start leaves no debugger, project or handler behind.
                Dispose();
                throw;
            }
        }

        /// <summary>The folder of main.c and the firmware built from it.</summary>
        public string Dir { get; private set; }

        public string Source { get { return Path.Combine(Dir, "main.c"); } }

        /// <summary>Makes the project in dir and returns its folder, which holds its main.c.</summary>
        public static string NewProject(ShellFixture shell, string dir, string part = "NRL4014SXI-28")
        {
            ICyDcDevice device = shell.Run(() => CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevices().First(d => d.PartNumber == part));
            shell.WithDialog<CyWizard<CyNewPrjWizardData>>(() => shell.Framework.RaiseCommand(CyPrjMgr.NewProjectId), wizard =>
            {
                CyNewPrjWizardOutputData output = wizard.Data.OutputData;
                output.TargetTypeChosen = CyNewPrjWizardOutputData.TargetType.TARGET_DEVICE;
                output.TargetDevice = device;
                output.ProjectContentChosen = CyNewPrjWizardOutputData.ProjectContent.DEFAULT_SCHEMATIC;
                output.WkspAction = CyWkspAction.AddToNewWksp;
                output.Location = dir;
                output.WorkspaceFileName = "Debug";
                output.ProjectFileName = "Debug";
                wizard.DialogResult = DialogResult.OK;
            });
            return shell.Run(() => GarneZaPlugin.GetAppPlugin().ProjectData.ProjectDir);
        }

        private bool m_project;

        /// <summary>Finds the control of type T in the program's windows.</summary>
        public T Find<T>() where T : Control
        {
            return m_shell.Run(() => Application.OpenForms.Cast<Form>().SelectMany(f => All(f)).OfType<T>().First());
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in All(child)) yield return d;
            }
        }

        public static CyBackendWrapper Backend { get { return GarneZaPlugin.GetAppPlugin().BackendWrapper; } }

        private void Halted(object sender, ZalroVioStateEventArgs e)
        {
            if (e.State == ZalroVioState.HALTED)
                m_halted.Set();
        }

        public void WaitForHalt()
        {
            Assert.True(m_halted.WaitOne(30000), "the target did not stop");
            m_shell.Pump();
        }

        /// <summary>Raises a Debug menu command that runs the target and waits for its stop.</summary>
        public void Run(CyCommandID command)
        {
            Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(command)), command.ToString());
            WaitForHalt();
        }

        /// <summary>The line the current-line marker stands on, in the source document shown.</summary>
        public int StopLine()
        {
            return m_shell.Run(() =>
            {
                CyFileEditor doc = Assert.IsType<CyFileEditor>(m_shell.Framework.SelectedDocument);
                Assert.Equal(Source, doc.CanonicalName);
                var marker = doc.SyntaxEditor.Document.SpanIndicatorLayers.Cast<ActiproSoftware.SyntaxEditor.SpanIndicatorLayer>()
                    .Single(l => l.Key == "CurrentLine");
                Assert.Equal(1, marker.Count);
                return doc.SyntaxEditor.Document.Lines.IndexOf(marker[0].TextRange.FirstOffset) + 1;
            });
        }

        public void Dispose()
        {
            if (m_shell.Run(() => Backend.RunStatus != CyAutoDbgRunState.READY))
                m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Debug", "Stop Debugging")));
            // On the UI thread: a failed start may hold the backend's lock there behind a message.
            m_shell.Run(() => Backend.OnDebugStateChanged -= Halted);
            if (m_project)
                // The new project's schematic is left modified: its question is answered.
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
        }
    }

    // Debug > Attach to Target on the probe's target with the firmware's ELF stops at
    // main, with main.c opened at that line; the Debug menu steps over, into and out, continues,
    // breaks and stops the session.
    [Collection("Shell")]
    public class DebugSessionTests
    {
        private readonly ShellFixture m_shell;
        public DebugSessionTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void AttachStopsAtMainAndTheDebugMenuStepsRunsAndStops()
        {
            using (var session = new Session(m_shell))
            {
                Assert.Equal(10, session.StopLine());
                session.Run(Session.StepOver);
                Assert.Equal(11, session.StopLine());
                session.Run(Session.StepOver);
                Assert.Equal(14, session.StopLine());
                // add() is called with a 32-bit Thumb-2 "bl": gdb's breakpoint of kind 3 there.
                session.Run(CyCommandID.ObtainID("Debug", "Step Into"));
                Assert.Equal(5, session.StopLine());
                session.Run(CyCommandID.ObtainID("Debug", "Step Out"));
                Assert.Equal(14, session.StopLine());

                Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(Session.Continue)));
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => Session.Backend.RunStatus == CyAutoDbgRunState.RUNNING));
                session.Run(CyCommandID.ObtainID("Debug", "Break"));
                Assert.InRange(session.StopLine(), 4, 16);

                m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Debug", "Stop Debugging")));
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => Session.Backend.RunStatus == CyAutoDbgRunState.READY));
            }
        }

        // The Disassembly window floated in a session; at the next start, with the
        // workspace reloaded, the first Alt+F5 shows it floating where it was and Escape there closes
        // it. Its saved state was applied while its base constructor ran: it took the focus before
        // its control was set and the program ended, asking about the running debugger.
        [Fact]
        public void ADebugStartAfterARestartShowsTheFloatingDisassemblyWithTheKeys()
        {
            CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
            CyRecentlyUsedList before = m_shell.Run(() => settings.RecentPrjs);
            Process program = null;
            try
            {
                using (new Session(m_shell, true, true))
                {
                    Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Debug", "Disassembly"))));
                    m_shell.Run(() => Application.OpenForms.Cast<Form>().Single(f => f.Text == "Disassembly").Location = new System.Drawing.Point(640, 320));
                    // The saved debug layout has it floating; closed, and the keys given to another window,
                    // it is not shown again in the shared program's sessions (where F10 would step an instruction).
                    m_shell.Run(() =>
                    {
                        m_shell.Framework.UnitTestForceSaveOfLayoutInfo();
                        Application.OpenForms.Cast<Form>().Single(f => f.Text == "Disassembly").Controls.OfType<ActiproSoftware.UIStudio.Dock.ToolWindow>().Single().Close();
                        ((ActiproSoftware.UIStudio.Dock.DockManager)m_shell.Framework.DockManager).ToolWindows.Cast<ActiproSoftware.UIStudio.Dock.ToolWindow>().First(w => w.TabText == "Output").Activate(true);
                    });
                }
                m_shell.Run(() => { settings.ReloadWrkspc = true; settings.Save(); });
                program = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -f \"{1}\"",
                    Path.Combine(Path.GetDirectoryName(typeof(ShellFixture).Assembly.Location), "NorleNo.exe"),
                    Path.Combine(m_shell.Root, "install", "conf", "NorleNo.exe.plugins"))) { UseShellExecute = false });
                Func<string, string> find = name => ShellFixture.Xdo("search", "--onlyvisible", "--name", "\"" + name + "\"").Split('\n')[0];
                Func<Func<bool>, bool> waitFor = done =>
                {
                    for (DateTime end = DateTime.Now.AddSeconds(120); !done() && !program.HasExited; System.Threading.Thread.Sleep(500))
                        if (DateTime.Now > end) return false;
                    return !program.HasExited;
                };
                Assert.True(waitFor(() => find("^Debug - PrivoNo Creator") != ""), "no program with the workspace");
                // Alt+F5 again until the session starts: the command is offered once the workspace is in.
                Assert.True(waitFor(() =>
                {
                    ShellFixture.Xdo("windowfocus", "--sync", find("^Debug - PrivoNo Creator"), "key", "alt+F5");
                    System.Threading.Thread.Sleep(3000);
                    return find("^Debug - PrivoNo Creator.*Debugging") != "";
                }), "no debug session");
                Assert.True(waitFor(() => find("^Disassembly$") != ""), "no Disassembly window");
                Assert.Contains("Position: 640,320", ShellFixture.Xdo("getwindowgeometry", find("^Disassembly$")));
                ShellFixture.Xdo("key", "Escape");
                Assert.True(waitFor(() => find("^Disassembly$") == ""), "Escape left the Disassembly window open");
                Assert.Equal("", find("^NorleNo$"));
            }
            finally
            {
                if (program != null && !program.HasExited) { program.Kill(); program.WaitForExit(); }
                m_shell.Run(() => { settings.ReloadWrkspc = false; settings.RecentPrjs = before; settings.Save(); });
            }
        }

        // With the floating Disassembly window opened from the Debug menu, each Step Over steps
        // one instruction. At a stop the program shows the source line and gives the focus back to the
        // window it had as focused, which was the source file from the second stop on: the dock stand-in
        // reported no focus coming back into a form from another (no Enter), and whole lines were stepped.
        [Fact]
        public void StepOverInTheFloatingDisassemblyWindowStepsOneInstructionEachTime()
        {
            using (var session = new Session(m_shell))
            {
                Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Debug", "Disassembly"))));
                try
                {
                    foreach (ulong pc in new ulong[] { 0x5e, 0x60, 0x62, 0x64 })
                    {
                        session.Run(Session.StepOver);
                        Assert.Equal(pc, m_shell.Run(() => Session.Backend.StoppedLocation.Address));
                    }
                }
                finally
                {
                    // Closed, and the keys given to another window, as the shared program's other sessions expect.
                    m_shell.Run(() =>
                    {
                        Application.OpenForms.Cast<Form>().Single(f => f.Text == "Disassembly").Controls.OfType<ActiproSoftware.UIStudio.Dock.ToolWindow>().Single().Close();
                        ((ActiproSoftware.UIStudio.Dock.DockManager)m_shell.Framework.DockManager).ToolWindows.Cast<ActiproSoftware.UIStudio.Dock.ToolWindow>().First(w => w.TabText == "Output").Activate(true);
                    });
                }
            }
        }

        // The blocking register read of the testers' API: the second read of pc, answered from the
        // cache, set nothing that its wait was for and hung its caller.
        [Fact]
        public void ABlockingRegisterReadAnsweredFromTheCacheReturns()
        {
            using (var session = new Session(m_shell))
            {
                uint first = 0, second = 1;
                var reads = new Thread(() =>
                {
                    Session.Backend.Sync.GetRegisterData("pc", out first);
                    Session.Backend.Sync.GetRegisterData("pc", out second);
                }) { IsBackground = true };
                reads.Start();
                Assert.True(reads.Join(30000), "the second read did not return");
                Assert.Equal(m_shell.Run(() => Session.Backend.StoppedLocation.Address), (ulong)first);
                Assert.Equal(first, second);
            }
        }

        // Two byte cells selected in the Memory window, Add Watchpoint > Read watches both bytes
        // from the lower one (it left out the last cell, or wrapped to a huge size selected upward).
        [Fact]
        public void AWatchpointOnTwoMemoryCellsCoversBoth()
        {
            using (var session = new Session(m_shell))
            {
                Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("MemoryMenu", "1"))));
                CyMemoryView view = session.Find<CyMemoryView>();
                CyMemoryWatchpoint wpt = m_shell.Run(() =>
                {
                    DataGridView grid = view.Controls.Find("m_grid", true).OfType<DataGridView>().Single();
                    grid.ClearSelection();
                    grid.Rows[0].Cells[2].Selected = true;
                    grid.Rows[0].Cells[1].Selected = true;
                    ToolStripMenuItem add = grid.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Last();
                    add.DropDownItems[0].PerformClick();
                    return Session.Backend.Breakpoints.OfType<CyMemoryWatchpoint>().Single();
                });
                m_shell.Run(() => Session.Backend.RemoveBreakpoint(wpt));
                Assert.Equal(0UL, wpt.HardwareAddress);
                Assert.Equal(1, wpt.IgnoreBits);
            }
        }

        // A project on a device that the probe's target does not match: Attach to Target lists no
        // target and offers no OK (OK on the empty list ended the program).
        [Fact]
        public void AttachWithNoTargetOfTheProjectsDeviceOffersNoOk()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-attach-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Session.NewProject(m_shell, dir, "NRL4025SXI-28");
                m_shell.WithDialog<CyAttachDebugForm>(() => m_shell.Framework.RaiseCommand(Session.Attach),
                    form => Assert.False(form.Controls.Find("m_btnOk", true).Single().Enabled));
            }
            finally
            {
                m_shell.RunAcceptingQuestions(() => CyPrjMgr.GetAppPlugin().CloseWorkspace());
                Directory.Delete(dir, true);
            }
        }

        // With a project open, the dialog proposes the project file: kept, the project's own ELF
        // is debugged (the .cyprj was read as the ELF) and the attach stops at main in main.c.
        [Fact]
        public void AttachWithTheProposedProjectFileStopsAtMain()
        {
            using (var session = new Session(m_shell, true, true))
                Assert.Equal(10, session.StopLine());
        }
    }

    // With the target's project open, Debug > New Breakpoint > File Line puts a
    // breakpoint on add()'s return; the Breakpoints window gives it a condition; Continue stops
    // there only when the condition holds, and the Locals and Registers windows show that frame.
    [Collection("Shell")]
    public class BreakpointTests
    {
        private readonly ShellFixture m_shell;
        public BreakpointTests(ShellFixture shell) { m_shell = shell; }

        /// <summary>The text of the cell after the one that reads name, in the table's rows.</summary>
        internal static string ValueOf(CyTableViewBase table, string name)
        {
            var cells = table.Rows.Cast<CyTableViewRow>().SelectMany(r => r.Cells.Cast<CyTableViewCell>()).Select(c => c.Value == null ? null : c.Value.ToString()).ToList();
            return cells[cells.IndexOf(name) + 1];
        }

        [Fact]
        public void ConditionalBreakpointStopsWhenItHoldsAndTheWindowsShowThatFrame()
        {
            using (var session = new Session(m_shell, true))
            {
                m_shell.WithDialog<CyBreakpointFileLineForm>(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Debug", "Bpt File Line")), form =>
                {
                    form.Controls.Find("m_txtFile", true).Single().Text = session.Source;
                    form.Controls.Find("m_txtLine", true).Single().Text = "6";
                    ((Button)form.Controls.Find("m_btnOk", true).Single()).PerformClick();
                });
                Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Debug", "Breakpoints"))));
                CyBreakpointMgrView view = session.Find<CyBreakpointMgrView>();
                ListView list = view.Controls.Find("m_listview", true).OfType<ListView>().Single();
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                var menu = (ActiproSoftware.UIStudio.Bar.PopupMenu)typeof(CyBreakpointMgrView).GetField("m_menu", flags).GetValue(view);
                m_shell.WithDialog<CyBreakpointConditionForm>(() =>
                {
                    // A right click on the breakpoint opens its menu; Condition... is chosen there.
                    list.Items[0].Selected = true;
                    typeof(Control).GetMethod("OnMouseClick", flags).Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
                    menu.Close();
                    m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Breakpoint", "Condition"));
                }, form =>
                {
                    form.Controls.Find("m_txtCondition", true).Single().Text = "sum == 9";
                    ((Button)form.Controls.Find("m_btnOk", true).Single()).PerformClick();
                });

                session.Run(Session.Continue);
                Assert.Equal(6, session.StopLine());
                Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Debug", "Locals"))));
                CyLocalsView locals = session.Find<CyLocalsView>();
                Assert.Equal("0x00000009", m_shell.Run(() => ValueOf(locals.Controls.OfType<CyTableViewBase>().First(), "sum")));
                Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Debug", "Registers"))));
                CyRegistersView registers = session.Find<CyRegistersView>();
                Assert.Equal("0x00000052", m_shell.Run(() => ValueOf(registers.Controls.OfType<CyTableViewBase>().First(), "pc=")));
            }
        }

        // A value typed into r0's cell of the Registers window is written to r0 (every change
        // was refused as one to a read-only field).
        [Fact]
        public void AValueTypedIntoTheRegistersWindowIsWrittenToTheRegister()
        {
            using (var session = new Session(m_shell))
            {
                Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Debug", "Registers"))));
                CyTableViewBase table = session.Find<CyRegistersView>().Controls.OfType<CyTableViewBase>().First();
                m_shell.Run(() =>
                {
                    table.CurrentCell = table.Rows.Cast<CyTableViewRow>().SelectMany(r => r.Cells.Cast<CyTableViewCell>())
                        .SkipWhile(c => !"r0=".Equals(c.Value)).ElementAt(1);
                    table.BeginEdit(true);
                    table.EditingControl.EditingControlFormattedValue = "0x00001234";
                    table.NotifyCurrentCellDirty(true);
                    table.EndEdit();
                });
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => ValueOf(table, "r0=") == "0x00001234"), m_shell.Run(() => ValueOf(table, "r0=")));
            }
        }
    }

    // In Debug > Windows > Watch 1, a click on the blank row starts an expression there (that
    // click killed the program: the blank row has no value cell); "counter" typed there shows the
    // global's value.
    [Collection("Shell")]
    public class WatchTests
    {
        private readonly ShellFixture m_shell;
        public WatchTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void ExpressionTypedInTheWatchWindowsBlankRowShowsItsValue()
        {
            using (var session = new Session(m_shell))
            {
                Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("WatchMenu", "1"))));
                CyWatchView watch = session.Find<CyWatchView>();
                m_shell.Run(() =>
                {
                    CyTableViewBase table = watch.Controls.OfType<CyTableViewBase>().First();
                    var blank = Enumerable.Range(0, 200).Select(y => new System.Drawing.Point(20, y))
                        .First(p => table.HitTest(p, CyTableViewBase.CyHitTestSource.Mouse).Row != null);
                    var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                    typeof(Control).GetMethod("OnMouseClick", flags).Invoke(table, new object[] { new MouseEventArgs(MouseButtons.Left, 1, blank.X, blank.Y, 0) });
                    // Typed, then Enter.
                    table.EditingControl.EditingControlFormattedValue = "counter";
                    table.NotifyCurrentCellDirty(true);
                    table.EndEdit();
                });
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () =>
                    BreakpointTests.ValueOf(watch.Controls.OfType<CyTableViewBase>().First(), "counter") == "0x00000000"));
            }
        }
    }

    // An expression watch shows its expression's value at each stop (it kept its first value).
    [Collection("Shell")]
    public class ExpressionWatchTests
    {
        private readonly ShellFixture m_shell;
        public ExpressionWatchTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void ExpressionWatchFollowsEachStop()
        {
            using (var session = new Session(m_shell))
            {
                session.Run(Session.StepOver);
                session.Run(Session.StepOver);
                Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("WatchMenu", "1"))));
                CyWatchView watch = session.Find<CyWatchView>();
                Func<CyTableViewBase> table = () => watch.Controls.OfType<CyTableViewBase>().First();
                m_shell.Run(() => watch.AddWatch("total + 1"));
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => BreakpointTests.ValueOf(table(), "total+1") == "0x00000001"),
                    m_shell.Run(() => BreakpointTests.ValueOf(table(), "total+1")));
                session.Run(Session.StepOver);
                Assert.Equal(15, session.StopLine());
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => BreakpointTests.ValueOf(table(), "total+1") == "0x00000004"),
                    m_shell.Run(() => BreakpointTests.ValueOf(table(), "total+1")));
                // Watch > Clear All: the session's end keeps no watch for the next session.
                m_shell.Run(() => watch.DoClearAll());
            }
        }
    }

    // With the target stopped in main, the mouse resting on a local in main.c shows the local
    // in a pop-up whose columns hold its value whole (they took their headers' width alone).
    [Collection("Shell")]
    public class HoverTests
    {
        private readonly ShellFixture m_shell;
        public HoverTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void MouseRestingOnALocalShowsItsWholeValue()
        {
            using (var session = new Session(m_shell))
            {
                CyFileEditor ed = m_shell.Run(() => (CyFileEditor)m_shell.Framework.SelectedDocument);
                var at = m_shell.Run(() =>
                {
                    RichTextBox box = ShellFixture.Descendants(ed.SyntaxEditor).OfType<RichTextBox>().Single();
                    System.Drawing.Point p = box.PointToScreen(box.GetPositionFromCharIndex(ed.SyntaxEditor.Document.Text.IndexOf("total = 0") + 2));
                    return new { X = p.X, Y = p.Y + box.Font.Height / 2 };
                });
                foreach (int x in new[] { at.X - 4, at.X })
                    using (Process p = Process.Start(new ProcessStartInfo("xdotool", "mousemove " + x + " " + at.Y) { UseShellExecute = false }))
                        Assert.True(p.WaitForExit(10000));
                Func<CyTableViewBase> table = () => ed.Controls.OfType<ZalroVioIntelliPromptDisplay>().SelectMany(c => c.Controls.OfType<CyTableViewBase>()).FirstOrDefault();
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => table() != null && BreakpointTests.ValueOf(table(), "total") == "0x00000000"));
                m_shell.Run(() =>
                {
                    CyTableViewCell cell = table().Rows.Cast<CyTableViewRow>().SelectMany(r => r.Cells.Cast<CyTableViewCell>()).First(c => "0x00000000".Equals(c.Value));
                    Assert.InRange(TextRenderer.MeasureText("0x00000000", table().Font).Width, 1, cell.Bounds.Width);
                });
            }
        }
    }

    // In the source editor of the stopped session, Insert Breakpoint on the caret's line
    // makes Continue stop there, and Run to Cursor runs to the caret's line.
    [Collection("Shell")]
    public class EditorDebugActionTests
    {
        private readonly ShellFixture m_shell;
        public EditorDebugActionTests(ShellFixture shell) { m_shell = shell; }

        private void AtLine(int line, string command)
        {
            Assert.True(m_shell.Run(() =>
            {
                var editor = ((CyFileEditor)m_shell.Framework.SelectedDocument).SyntaxEditor;
                editor.SelectedView.GoToLine(line - 1);
                // The editor's commands are offered to the control that has the focus.
                editor.Focus();
                Application.DoEvents();
                return m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("FileEdit", command));
            }), command);
        }

        [Fact]
        public void InsertBreakpointAndRunToCursorStopAtTheCaretsLine()
        {
            using (var session = new Session(m_shell, true))
            {
                AtLine(15, "InsertBreakpoint");
                session.Run(Session.Continue);
                Assert.Equal(15, session.StopLine());
                AtLine(6, "RunToCursor");
                session.WaitForHalt();
                Assert.Equal(6, session.StopLine());
            }
        }

        // The probe's breakpoint unit has four comparators: with four breakpoints set, Step Out
        // (which needs a fifth at the return address) fails in gdb after its ^running, with no
        // *stopped to follow; the program reports that and stays stopped where it was.
        [Fact]
        public void StepNeedingAFifthHardwareBreakpointReportsItAndStaysStopped()
        {
            using (var session = new Session(m_shell, true))
            {
                foreach (int line in new[] { 5, 6, 11, 15 })
                    AtLine(line, "InsertBreakpoint");
                session.Run(Session.Continue);
                Assert.Equal(11, session.StopLine());
                session.Run(Session.Continue);
                Assert.Equal(5, session.StopLine());
                session.Run(CyCommandID.ObtainID("Debug", "Step Out"));
                Assert.Equal(5, session.StopLine());
                Assert.Equal(CyAutoDbgRunState.HALTED, m_shell.Run(() => Session.Backend.RunStatus));
            }
        }
    }

    // GDB's detach through the stub, started as README says: the stub answers the "D" packet
    // (sent for "detach" and MI's -target-detach alike) with OK and GDB leaves the target ("Remote
    // doesn't know how to detach" when the stub answered with the empty "not supported" packet).
    [Collection("Shell")]
    public class GdbStubTests
    {
        [Fact]
        public void DetachLeavesTheTarget()
        {
            string stub = Path.Combine(Path.GetDirectoryName(typeof(GarneZaPlugin).Assembly.Location), "NorleNoGdbStub");
            var psi = new ProcessStartInfo("gdb-multiarch", "-nx -batch -ex \"set remotetimeout 30\" -ex \"target remote | " + stub +
                " -t PPIO:SIM-PROBE-1:1\" -ex detach") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process gdb = Process.Start(psi))
            {
                Assert.True(gdb.WaitForExit(60000), "gdb did not end");
                Assert.Contains("[Inferior 1 (Remote target) detached]", gdb.StandardOutput.ReadToEnd() + gdb.StandardError.ReadToEnd());
            }
        }

        private static string Reply(NorleNo.Common.Debugger.GDB.Stub.CyStubCmd cmd)
        {
            string reply = null;
            cmd.Execute(null, null, (c, err) => reply = System.Text.Encoding.ASCII.GetString(c.Result.Payload));
            return reply;
        }

        private static NorleNo.Common.Debugger.GDB.Stub.CyGdbRspPacket Packet(string payload)
        {
            return NorleNo.Common.Debugger.GDB.Stub.CyGdbRspPacket.CreateNewPacket(System.Text.Encoding.ASCII.GetBytes(payload));
        }

        // The thread id that "qC" gives (the stub's process id, in hex) is accepted back in "Hg".
        [Fact]
        public void ThreadSelectOfTheStubsOwnProcessIdIsAccepted()
        {
            string pid = Process.GetCurrentProcess().Id.ToString("x");
            Assert.Equal("OK", Reply(new NorleNo.Common.Debugger.GDB.Stub.Private.CySetThreadStubCmd(Packet("Hg" + pid))));
        }

        // "monitor foo", which the stub doesn't know, is answered with an error, not left waiting.
        [Fact]
        public void AnUnknownMonitorCommandGetsAnErrorReply()
        {
            Assert.Equal("E01", Reply(new NorleNo.Common.Debugger.GDB.Stub.Private.CyQueryRcmdStubCmd(Packet("qRcmd,666f6f"))));
        }
    }

    // The call stack's arguments as GDB lists them with simple values: an aggregate argument
    // comes with a name and type but no value.
    public class StackArgumentsTests
    {
        [Fact]
        public void AnArgumentWithoutAValueGetsNoneRatherThanThePreviousArguments()
        {
            var frames = new NorleNo.Common.Debugger.GDB.MI.CyGdbGetCallStackCommand<object>(1, null, null);
            frames.ParseResult("stack=[frame={level=\"0\",addr=\"0x00000040\",func=\"add\"}]", new string[0]);
            CyReturnedCallStack stack = null;
            var args = new NorleNo.Common.Debugger.GDB.MI.CyGdbGetStackArgsCommand<object>(1, 0, (err, client, data) => stack = data, null) { StackCommand = frames };
            args.ParseResult("stack-args=[frame={level=\"0\",args=[{name=\"a\",type=\"int\",value=\"3\"},{name=\"s\",type=\"struct pair\"}]}]", new string[0]);
            Assert.Equal("s", stack.CallStack[0].Arguments[1].Expression);
            Assert.Equal("", stack.CallStack[0].Arguments[1].Value);
        }
    }
}
