using System;
using System.IO;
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

    /// <summary>An automation client: it writes to the program's output, reads it back and exits.</summary>
    public class AutomationClient : MarshalByRefObject, ICyAutoPlugin
    {
        public void Initialize(ICyAutoAppInit init) { }

        public void Execute(ICyAutoApp app)
        {
            AutomationResult result = (AutomationResult)AppDomain.CurrentDomain.GetData(CyAutoLauncher.AUTOMATION_SHARED_DATA);
            try
            {
                app.Log("Automation client was here");
                string text;
                CyAutoErr err = app.OutputWindow.GetAllText(out text);
                result.OutputText = err.IsOk ? text : err.Message;
                app.NoticeWindow.DisplayErrors = false;
                result.NoticeCount = app.NoticeWindow.DisplayedNotices.Count;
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

        public void Cleanup() { }
    }

    // J12: CyAutoLauncher starts the program with an automation client, which drives it through
    // the ICyAuto* API (output window, notice window) and makes it exit.
    [Collection("Automation")]
    public class AutomationTests
    {
        [Fact]
        public void LauncherStartsTheProgramAndTheClientDrivesIt()
        {
            string bin = Path.GetDirectoryName(typeof(ShellFixture).Assembly.Location).TrimEnd(Path.DirectorySeparatorChar);
            string root = ShellFixture.FindRoot();
            ShellFixture.PrepareInstall(Path.GetDirectoryName(bin), Path.Combine(bin, "NorleNo.exe"), root);
            AutomationResult result = new AutomationResult();
            CyAutoErr err = CyAutoLauncher.LaunchCreator(Path.Combine(bin, "NorleNo.Tests.dll"), typeof(AutomationClient), result,
                new[] { "-f", Path.Combine(root, "install", "conf", "NorleNo.exe.plugins") });
            Assert.True(err.IsOk, err.Message);
            Assert.True(result.Wait(60000));
            Assert.Null(result.Error);
            Assert.Contains("Automation client was here", result.OutputText);
            Assert.Equal(0, result.NoticeCount);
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
