using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Tests.Shell
{
    /// <summary>What the automation client saw, handed back across the application domains.</summary>
    public class AutomationResult : MarshalByRefObject
    {
        private readonly ManualResetEvent m_done = new ManualResetEvent(false);
        public string OutputText { get; set; }
        public int NoticeCount { get; set; } = -1;
        public string Error { get; set; }
        public void Finish() { m_done.Set(); }
        public bool Wait(int milliseconds) { return m_done.WaitOne(milliseconds); }
    }

    /// <summary>
    /// An automation client: it drives the program (here: writes to the program's output and reads
    /// it back), hands back what it saw and exits.
    /// </summary>
    public class AutomationClient : MarshalByRefObject, ICyAutoPlugin
    {
        public void Initialize(ICyAutoAppInit init) { }

        public void Execute(ICyAutoApp app)
        {
            AutomationResult result = (AutomationResult)AppDomain.CurrentDomain.GetData(CyAutoLauncher.AUTOMATION_SHARED_DATA);
            try
            {
                Drive(app, result);
            }
            catch (Exception e)
            {
                result.Error = e.ToString();
            }
            finally
            {
                result.Finish();
                app.Exit();
            }
        }

        protected virtual void Drive(ICyAutoApp app, AutomationResult result)
        {
            app.Log("Automation client was here");
            string text;
            CyAutoErr err = app.OutputWindow.GetAllText(out text);
            result.OutputText = err.IsOk ? text : err.Message;
            app.NoticeWindow.DisplayErrors = false;
            result.NoticeCount = app.NoticeWindow.DisplayedNotices.Count;
        }

        public void Cleanup() { }
    }

    /// <summary>
    /// Opens a file, saves it under another name and then saves it again: the second save goes to
    /// the new name.
    /// </summary>
    public class SaveAsClient : AutomationClient
    {
        protected override void Drive(ICyAutoApp app, AutomationResult result)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string file = Path.Combine(dir, "first.c");
            File.WriteAllText(file, "int x;\n");
            ICyAutoFwkDoc doc;
            CyAutoErr err = app.DocumentManager.Open(file, out doc);
            if (err.IsOk)
                err = doc.SaveAs(Path.Combine(dir, "second.c"));
            if (err.IsOk)
                err = doc.Save();
            result.OutputText = err.IsOk ? doc.FileName : err.Message;
        }
    }

    /// <summary>Writes "ran" to the file named by the environment's NORLENO_TEST_OUTPUT and exits.</summary>
    public class OutputFileClient : MarshalByRefObject, ICyAutoPlugin
    {
        public void Initialize(ICyAutoAppInit init) { }

        public void Execute(ICyAutoApp app)
        {
            File.WriteAllText(Environment.GetEnvironmentVariable("NORLENO_TEST_OUTPUT"), "ran");
            app.Exit();
        }

        public void Cleanup() { }
    }

    // CyAutoLauncher starts the program with an automation client, which drives it through
    // the ICyAuto* API (output window, notice window) and makes it exit.
    [Collection("Automation")]
    public class AutomationTests
    {
        /// <summary>
        /// Starts the program (with the switches given) and the client in it, and waits until the
        /// client has handed back its result without error.
        /// </summary>
        public static void Launch(Type client, AutomationResult result, params string[] switches)
        {
            string bin = Path.GetDirectoryName(typeof(ShellFixture).Assembly.Location).TrimEnd(Path.DirectorySeparatorChar);
            string root = ShellFixture.FindRoot();
            ShellFixture.PrepareInstall(Path.GetDirectoryName(bin), Path.Combine(bin, "NorleNo.exe"), root);
            // Mono ends a program on an exception in its window procedures (printed, not shown):
            // what the program prints goes to a file while it runs, to be named if it ends early.
            string printed = Path.GetTempFileName();
            int stdout = dup(1);
            using (var file = new FileStream(printed, FileMode.Create))
                dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
            bool seen = false;
            try
            {
                CyAutoErr err = CyAutoLauncher.LaunchCreator(Path.Combine(bin, "NorleNo.Tests.dll"), client, result,
                    new[] { "-f", Path.Combine(root, "install", "conf", "NorleNo.exe.plugins") }.Concat(switches).ToArray());
                Assert.True(err.IsOk, err.Message);
                // The program's first project on a machine builds the component customizers and tells
                // the user so once (prj.M0275): answered OK, as a user would.
                DateTime end = DateTime.Now.AddSeconds(120);
                while (!result.Wait(500) && DateTime.Now < end)
                {
                    // A program that has ended hands back no result any more.
                    bool running = ProgramRunning();
                    if (seen && !running)
                        break;
                    seen |= running;
                    if (ShellFixture.Xdo("search", "--onlyvisible", "--name", "^prj\\.M0275$") != "")
                        foreach (string ok in ShellFixture.Xdo("search", "--onlyvisible", "--name", "^OK$").Split('\n'))
                            ShellFixture.Xdo("mousemove", "--window", ok, "5", "5", "click", "1");
                }
                // The program ends after the client has handed its result back: the next test starts
                // a program in this process only once the launcher's thread ("PrivoNo Creator GUI")
                // is gone, so that no two programs draw in one process at once.
                for (int i = 0; i < 120 && ProgramRunning(); i++)
                    Thread.Sleep(500);
            }
            finally
            {
                dup2(stdout, 1);
                close(stdout);
            }
            string text = File.ReadAllText(printed);
            File.Delete(printed);
            Assert.True(result.Wait(0), (ProgramRunning() ? "The client handed back no result in 120 s." : "The program ended before the client handed back its result.")
                + " The program printed:\n" + text);
            Assert.Null(result.Error);
        }

        [DllImport("libc")] private static extern int dup(int fd);
        [DllImport("libc")] private static extern int dup2(int fd, int fd2);
        [DllImport("libc")] private static extern int close(int fd);

        /// <summary>Whether the launcher's thread, which runs the program, is there.</summary>
        private static bool ProgramRunning()
        {
            return Directory.GetDirectories("/proc/self/task").Any(t => ThreadName(t) == "PrivoNo Creator");
        }

        /// <summary>A thread's name as the system keeps it (15 characters); "" for one ended.</summary>
        private static string ThreadName(string task)
        {
            try { return File.ReadAllText(Path.Combine(task, "comm")).Trim(); }
            catch (IOException) { return ""; }
        }

        [Fact]
        public void LauncherStartsTheProgramAndTheClientDrivesIt()
        {
            AutomationResult result = new AutomationResult();
            Launch(typeof(AutomationClient), result);
            Assert.Contains("Automation client was here", result.OutputText);
            Assert.Equal(0, result.NoticeCount);
        }

        [Fact]
        public void ADocumentSavedUnderAnotherNameIsSavedAgainThere()
        {
            AutomationResult result = new AutomationResult();
            Launch(typeof(SaveAsClient), result);
            Assert.EndsWith("second.c", result.OutputText);
        }

        // The -.automator argument may name the client's assembly relative to the folder the
        // program starts in.
        [Fact]
        public void AClientNamedByARelativePathRuns()
        {
            string bin = Path.GetDirectoryName(typeof(ShellFixture).Assembly.Location).TrimEnd(Path.DirectorySeparatorChar);
            string root = ShellFixture.FindRoot();
            ShellFixture.PrepareInstall(Path.GetDirectoryName(bin), Path.Combine(bin, "NorleNo.exe"), root);
            string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("NorleNo.exe -.automator \"NorleNo.Tests.dll,{0}\" -f \"{1}\"",
                typeof(OutputFileClient).FullName, Path.Combine(root, "install", "conf", "NorleNo.exe.plugins")));
            start.WorkingDirectory = bin;
            start.UseShellExecute = false;
            start.EnvironmentVariables["NORLENO_TEST_OUTPUT"] = output;
            using (Process program = Process.Start(start))
            {
                bool ended = program.WaitForExit(120000);
                if (!ended)
                    program.Kill();
                Assert.True(ended, "the program did not end");
            }
            Assert.True(File.Exists(output), "the automation client did not run");
            File.Delete(output);
        }

        [Fact]
        public void ATypeThatIsNotAnAutomationClientIsRefused()
        {
            string bin = Path.GetDirectoryName(typeof(ShellFixture).Assembly.Location);
            CyAutoErr err = CyAutoLauncher.LaunchCreator(Path.Combine(bin, "NorleNo.Tests.dll"), typeof(AutomationResult));
            Assert.True(err.IsNotOk);
            Assert.Contains("ICyAutoPlugin", err.Message);
        }
    }
}
