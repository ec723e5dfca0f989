using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common;
using NorleNo.Common.Debugger;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Debugger
{
    /// <summary>
    /// A small C program built with arm-none-eabi-gcc for the probe stand-in's Cortex-M0 (flash at
    /// 0, RAM at 0x20000000), and the hex file the programmer writes into it.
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
            "__attribute__((section(\".vectors\"), used)) static const void *vectors[] = { (void *)0x20001000, (void *)main };\n";

        private static string s_dir;

        /// <summary>The folder with main.c and the fw.elf and fw.hex built from it (once).</summary>
        public static string Dir
        {
            get
            {
                if (s_dir == null)
                {
                    string dir = Path.Combine(Path.GetTempPath(), "norleno-fw-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(dir);
                    File.WriteAllText(Path.Combine(dir, "main.c"), SOURCE);
                    Tool(dir, "arm-none-eabi-gcc", "-mcpu=cortex-m0 -mthumb -g -O0 -nostdlib -Wl,--section-start=.vectors=0 " +
                        "-Wl,-Ttext=0x40 -Wl,-Tbss=0x20000000 -Wl,-e,main -o fw.elf main.c");
                    Tool(dir, "arm-none-eabi-objcopy", "-O ihex fw.elf fw.hex");
                    s_dir = dir;
                }
                return s_dir;
            }
        }

        public static string Source { get { return Path.Combine(Dir, "main.c"); } }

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

        /// <summary>Programs the firmware and attaches to it with Debug > Attach to Target.</summary>
        public Session(ShellFixture shell)
        {
            m_shell = shell;
            // The fixture's install holds a copy of the program in bin/ without the GDB stub's start
            // beside it: that start runs the one the build placed beside the tests' program.
            string stub = Path.Combine(shell.App.InstallLocation, "bin", "NorleNoGdbStub");
            string built = Path.Combine(Path.GetDirectoryName(typeof(GarneZaPlugin).Assembly.Location), "NorleNoGdbStub");
            if (stub != built)
            {
                File.WriteAllText(stub, "#!/bin/sh\nexec \"" + built + "\" \"$@\"\n");
                Process.Start("chmod", "+x \"" + stub + "\"").WaitForExit();
            }
            ProgrammerTests.Program(shell, Path.Combine(Firmware.Dir, "fw.hex"));
            shell.Run(() => GarneZaPlugin.GetAppPlugin().HardwareManager.ReleaseTarget());
            Backend.OnDebugStateChanged += Halted;
            shell.WithDialog<CyAttachDebugForm>(() => shell.Framework.RaiseCommand(Attach), form =>
            {
                form.Controls.Find("m_txtDebug", true).Single().Text = Path.Combine(Firmware.Dir, "fw.elf");
                ((Button)form.Controls.Find("m_btnOk", true).Single()).PerformClick();
            });
            WaitForHalt();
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
                Assert.Equal(Firmware.Source, doc.CanonicalName);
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
            Backend.OnDebugStateChanged -= Halted;
        }
    }

    // J46/J49: Debug > Attach to Target on the probe's target with the firmware's ELF stops at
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
    }
}
