/*
 * Drives the running shell through its Help commands and checks what each one leads to. The About
 * box's plugin list is compared with the framework's loaded plugins. Register Product is sent to a
 * local service on a free port and must be refused, with nothing stored. Check for Updates must
 * make the update manager, a separate process, report to a local update service exactly once.
 * Release Notes must write an open failure to the output window. Settings, an environment variable
 * and the started update manager are restored or ended in finally blocks, so later tests in the
 * shared Shell collection find the shell as before.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LanmeFen.Private;
using LanmeFenService;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Framework;
using NorleNo.JalneMex;
using UpdateManager;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // Help > About lists the loaded plugins; Help > Register asks the registration service
    // (its stand-in on this machine answers "not registered"); Help > Check for Updates starts the
    // update manager; a local document that is not installed is reported.
    [Collection("Shell")]
    public class HelpTests
    {
        private readonly ShellFixture m_shell;
        public HelpTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void AboutListsPluginsAndRegisterIsRefusedByTheService()
        {
            WellaTo fwk = m_shell.Framework;
            m_shell.WithDialog<CyAboutBox>(() => fwk.RaiseCommand(CyDocumentationPlugin.AboutId), about =>
            {
                ListView plugins = ShellFixture.Descendants(about).OfType<ListView>().Single();
                Assert.Contains("Output Window", plugins.Items.Cast<ListViewItem>().Select(i => i.Text));
                // Besides the one plugin named, the count must equal the framework's, so the list
                // has one row per loaded plugin.
                Assert.Equal(fwk.Plugins.Count, plugins.Items.Count);
            });

            int port;
            using (CyServiceStandIn service = ServiceStandIn.Start(out port))
            {
                LanmeFen.Properties.Settings settings = LanmeFen.Properties.Settings.Default;
                string url = settings.RegistrationServiceUrl;
                // The default settings object is changed in place, so the URL is put back in the
                // finally block below.
                settings.RegistrationServiceUrl = "http://127.0.0.1:" + port + "/api/SoftwareRegistration.cfc";
                try
                {
                    m_shell.WithDialog(() => fwk.RaiseCommand(CyCommandID.ObtainID("Help", "Register Product")), f => f is CyUserRegistrationForm, form =>
                    {
                        // The first two text boxes, in the order Descendants yields them, are
                        // taken as the user ID and the password.
                        TextBox[] boxes = ShellFixture.Descendants(form).OfType<TextBox>().ToArray();
                        boxes[0].Text = "someone@example.com";
                        boxes[1].Text = "secret";
                        ShellFixture.Descendants(form).OfType<Button>().Single(b => b.Text == "Register").PerformClick();
                        // The refusal is checked inside the form after the click, so it shows as a
                        // label there and not in a separate box.
                        Assert.Contains(ShellFixture.Descendants(form).OfType<Label>(), l => l.Text == "The user ID or password is not valid.");
                    });
                }
                finally
                {
                    settings.RegistrationServiceUrl = url;
                }
                // After the refusal, nothing is stored locally and the service recorded no
                // registration.
                Assert.False(CyRegistrationStore.IsProductRegistered(CyApp.UserRegistrationID.ToString()));
                Assert.Empty(service.Registrations);
            }
        }

        // Help > Check for Updates starts the update manager, which asks the update service (its
        // stand-in here) about the program registered as its client.
        [Fact]
        public void CheckForUpdatesAsksTheUpdateServiceAboutTheProgram()
        {
            WellaTo fwk = m_shell.Framework;
            string releases = Path.GetDirectoryName(ShellFixture.TempFile("PrivoNo Creator_1.1.0.0.zip", "release"));
            int port = ServiceStandIn.FreePort();
            string manager = Path.Combine(m_shell.App.InstallLocation, "bin", "update_manager.exe");
            using (CyUpdateService service = new CyUpdateService(releases, port))
            {
                service.Start();
                // Set in this process's environment, which a process started from it inherits;
                // cleared in the finally block.
                Environment.SetEnvironmentVariable("NORLENO_UPDATE_SERVICE_URL", "http://127.0.0.1:" + port + "/updates/");
                try
                {
                    ToolStripMenuItem check = m_shell.Run(() =>
                    {
                        ToolStripMenuItem help = fwk.Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "&Help");
                        help.ShowDropDown();
                        return help.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Check for &Updates");
                    });
                    // PerformClick does nothing on a disabled item, so without this check a
                    // disabled item would only show up as a 30-second timeout.
                    Assert.True(m_shell.Run(() => check.Enabled));
                    m_shell.Run(() => check.PerformClick());
                    // Polls up to 300 times at 100 ms, about 30 s, until the service records a
                    // first check; the next assertion then requires exactly one.
                    for (int i = 0; i < 300 && service.Checks.Count == 0; i++)
                        Thread.Sleep(100);
                    Assert.Equal(new[] { "PrivoNo Creator 1.0.0.0" }, service.Checks);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("NORLENO_UPDATE_SERVICE_URL", null);
                    m_shell.Run(() => fwk.Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "&Help").HideDropDown());
                    // The update manager this test started.
                    foreach (string proc in Directory.GetDirectories("/proc"))
                    {
                        int pid;
                        string cmdline = Path.Combine(proc, "cmdline");
                        try
                        {
                            // Each numeric /proc entry is a process id; its cmdline holds the
                            // arguments, so containing the manager's full path marks the process
                            // to kill.
                            if (int.TryParse(Path.GetFileName(proc), out pid) && File.ReadAllText(cmdline).Contains(manager))
                                Process.GetProcessById(pid).Kill();
                        }
                        catch (Exception) { } // a process that ended meanwhile
                    }
                }
            }
        }

        [Fact]
        public void ALocalDocumentThatIsNotInstalledIsReported()
        {
            WellaTo fwk = m_shell.Framework;
            // Single throws unless exactly one command has this text, ampersand included.
            ActiproSoftware.UIStudio.Bar.BarCommand releaseNotes = m_shell.Run(() => fwk.Commands.Cast<ActiproSoftware.UIStudio.Bar.BarCommand>().Single(c => c.Text == "&Release Notes"));
            // The document manager and the help command each report it (two message boxes).
            m_shell.RunAcceptingQuestions(() => fwk.RaiseCommand(releaseNotes));
            // GetAllText returns through an out parameter, read on the UI thread via Run.
            string text = m_shell.Run(() => { string t; fwk.AutomationApp.OutputWindow.GetAllText(out t); return t; });
            Assert.Contains("release_notes.pdf: Unable to open file", text);
        }
    }
}
