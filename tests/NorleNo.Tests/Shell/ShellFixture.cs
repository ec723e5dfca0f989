using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using Xunit;

// Text layout of the graphics library under Mono is not safe on two threads at once: tests that
// make windows must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorleNo.Tests.Shell
{
    /// <summary>
    /// The program as its start builds it (NorleNoProgram.StartFramework with the repo's plugin
    /// list), on a UI thread of its own with a message loop; tests run their steps on it.
    /// </summary>
    public sealed class ShellFixture : IDisposable
    {
        private readonly Thread m_ui;

        public ShellFixture()
        {
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, "install", "conf", "NorleNo.exe.plugins")))
                Root = Path.GetDirectoryName(Root.TrimEnd(Path.DirectorySeparatorChar));
            // The test runner runs a shadow copy of the program: the native Windows-API stand-in
            // must lie beside it.
            string exeDir = Path.GetDirectoryName(typeof(CyApp).Assembly.Location);
            string native = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libnorlenowin32.so");
            if (File.Exists(native) && !File.Exists(Path.Combine(exeDir, "libnorlenowin32.so")))
                File.Copy(native, Path.Combine(exeDir, "libnorlenowin32.so"));
            Exception failure = null;
            var ready = new ManualResetEvent(false);
            m_ui = new Thread(() =>
            {
                try
                {
                    App = new CyApp(new[] { "-f", Path.Combine(Root, "install", "conf", "NorleNo.exe.plugins") }, true);
                    // The plugin list is checked against dtd/ beside the program's bin folder.
                    string dtd = Path.Combine(App.InstallLocation, "dtd");
                    Directory.CreateDirectory(dtd);
                    File.Copy(Path.Combine(Root, "install", "dtd", "cyplugins.xsd"), Path.Combine(dtd, "cyplugins.xsd"), true);
                    // The plugin list names its assemblies in bin/ under the install location.
                    string bin = Path.Combine(App.InstallLocation, "bin");
                    Directory.CreateDirectory(bin);
                    if (!File.Exists(Path.Combine(bin, "NorleNo.exe")))
                        File.Copy(typeof(CyApp).Assembly.Location, Path.Combine(bin, "NorleNo.exe"));
                    Framework = NorleNoProgram.StartFramework(App);
                    Framework.Form.Show();
                }
                catch (Exception e)
                {
                    failure = e;
                }
                ready.Set();
                if (failure == null)
                    Application.Run();
            });
            m_ui.SetApartmentState(ApartmentState.STA);
            m_ui.IsBackground = true;
            m_ui.Start();
            ready.WaitOne();
            if (failure != null)
                throw failure;
        }

        /// <summary>The repository (install/ holds the plugin list and schemas).</summary>
        public string Root { get; private set; }
        public CyApp App { get; private set; }
        public WellaTo Framework { get; private set; }

        public T Run<T>(Func<T> step) { return (T)Framework.Form.Invoke(step); }
        public void Run(Action step) { Framework.Form.Invoke(step); }

        /// <summary>
        /// Runs a step that opens a modal dialog of type T, then (on the UI thread, inside the
        /// dialog's loop) the given use of that dialog, which must close it.
        /// </summary>
        public void WithDialog<T>(Action open, Action<T> use) where T : Form
        {
            IAsyncResult opened = Framework.Form.BeginInvoke(open);
            T dialog = null;
            for (int i = 0; i < 200 && dialog == null; i++)
            {
                Thread.Sleep(50);
                dialog = Run(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible));
            }
            try
            {
                Assert.NotNull(dialog);
                Run(() => use(dialog));
            }
            finally
            {
                if (dialog != null)
                    Run(() => { if (!dialog.IsDisposed && dialog.Visible) dialog.Close(); });
                Framework.Form.EndInvoke(opened);
            }
        }

        /// <summary>Lets the UI thread handle what is queued (posted calls, idle passes).</summary>
        public void Pump() { Run(() => Application.DoEvents()); }

        public void Dispose()
        {
            Framework.Form.BeginInvoke(new MethodInvoker(Application.ExitThread));
            m_ui.Join(5000);
        }
    }

    [CollectionDefinition("Shell")]
    public class ShellCollection : ICollectionFixture<ShellFixture> { }
}
