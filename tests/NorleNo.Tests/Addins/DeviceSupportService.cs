using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Tests.Shell;
using WcdService;
using Xunit;

namespace NorleNo.Tests.Addins
{
    /// <summary>
    /// The device-support download service's stand-in on a free loopback port, serving the parcels
    /// the build put beside the tests: the program's manifest setting points at it, the manifest is
    /// read again (as at the program's start), and its parcel tool is in the install's bin/.
    /// </summary>
    internal sealed class DeviceSupportService : IDisposable
    {
        private readonly CyWcdServiceStandIn m_service;

        public DeviceSupportService(ShellFixture shell)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_service = new CyWcdServiceStandIn(port, Path.Combine(Bin, "wcd"));
            m_service.Start();
            Environment.SetEnvironmentVariable(CyWcdMgr.TopManifestUrlSetting, CyWcdServiceStandIn.ManifestUrl(port));
            File.Copy(Path.Combine(Bin, "WcdService.exe"), Path.Combine(shell.App.InstallLocation, "bin", "cymkparcel.exe"), true);

            CyWcdMgr mgr = CyWcdMgr.GetAppPlugin();
            CyErr err = null;
            EventHandler<CyValueEventArgs<CyErr>> read = (s, e) => err = e.Value;
            mgr.ManifestCheckComplete += read;
            try
            {
                // A check still running (from the start, or an earlier test's address) is not
                // started again: ask until one ends, then once more for a check of this address.
                for (int round = 0; round < 2; round++)
                {
                    err = null;
                    for (int i = 0; i < 100 && err == null; i++)
                    {
                        mgr.BeginManifestUpdate();
                        Thread.Sleep(200);
                    }
                }
            }
            finally
            {
                mgr.ManifestCheckComplete -= read;
            }
            Assert.True(err != null && err.IsOk, err == null ? "no manifest check" : err.Message);
        }

        /// <summary>The tests' output folder (the stand-in's parcels are in wcd/).</summary>
        public static string Bin
        {
            get { return Path.GetDirectoryName(typeof(DeviceSupportService).Assembly.Location); }
        }

        /// <summary>The user's installed content of this release (device data, downloaded components).</summary>
        public static string InstallBase
        {
            get { return CyWcdMgr.InstallBaseDir.Value.ToString(); }
        }

        /// <summary>
        /// Runs a command that opens a modal dialog of type T, then the use of it (on the UI thread),
        /// and waits until the command has ended: dialogs the use leads to close themselves.
        /// </summary>
        public static void RunCommandWithDialog<T>(ShellFixture shell, CyCommandID command, Func<Form, bool> match, Action<Form> use)
        {
            IAsyncResult run = shell.Framework.Form.BeginInvoke(new Action(() => shell.Framework.RaiseCommand(command)));
            try
            {
                Form dialog = null;
                for (int i = 0; i < 200 && dialog == null; i++)
                {
                    Thread.Sleep(50);
                    dialog = shell.Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f != shell.Framework.Form && match(f)));
                }
                Assert.NotNull(dialog);
                shell.Run(() => use(dialog));
                Assert.True(run.AsyncWaitHandle.WaitOne(60000), "the command did not end");
            }
            finally
            {
                if (!run.IsCompleted)
                {
                    shell.Run(() =>
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                            if (f != shell.Framework.Form && f.Visible) f.Close();
                    });
                }
                if (run.AsyncWaitHandle.WaitOne(10000))
                    shell.Framework.Form.EndInvoke(run);
                shell.Run(() => shell.Framework.Form.Enabled = true);
            }
        }

        /// <summary>
        /// Starts the program anew in a process of its own (as its next start) with the automation
        /// client of type T, and gives back what the client wrote to the file named by OutputSetting.
        /// </summary>
        public static string StartProgram<T>(ShellFixture shell) where T : ICyAutoPlugin
        {
            string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2},{3}\" -f \"{4}\"",
                Path.Combine(Bin, "NorleNo.exe"), CyAutoHost.m_autoArg, Path.Combine(Bin, "NorleNo.Tests.dll"),
                typeof(T).FullName, Path.Combine(shell.Root, "install", "conf", "NorleNo.exe.plugins")));
            start.UseShellExecute = false;
            start.EnvironmentVariables[OutputSetting] = output;
            using (Process program = Process.Start(start))
            {
                bool ended = program.WaitForExit(120000);
                if (!ended)
                    program.Kill();
                Assert.True(ended, "the program did not end");
            }
            Assert.True(File.Exists(output), "the automation client wrote nothing");
            string text = File.ReadAllText(output);
            File.Delete(output);
            return text;
        }

        /// <summary>The environment setting that names the file an automation client writes to.</summary>
        public const string OutputSetting = "NORLENO_TEST_OUTPUT";

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(CyWcdMgr.TopManifestUrlSetting, null);
            m_service.Dispose();
        }
    }
}
