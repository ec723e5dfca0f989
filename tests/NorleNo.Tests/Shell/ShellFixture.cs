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
[assembly: TestCollectionOrderer("NorleNo.Tests.Shell.AutomationFirst", "NorleNo.Tests")]
[assembly: NorleNo.Tests.Shell.EmptyOutputFirst]

namespace NorleNo.Tests.Shell
{
    /// <summary>
    /// The automation tests start the program once more in this process: they run before the
    /// shared program starts, so that two programs never share the display's connection.
    /// </summary>
    public class AutomationFirst : ITestCollectionOrderer
    {
        public System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(
            System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName == "Automation" ? 0 : 1);
        }
    }

    /// <summary>
    /// Each test starts with the Output emptied (Output > Clear All). Mono's text box measures every
    /// line it holds at each size change (every layout change, every debug start and stop) and reads
    /// its whole text at each line written: with the lines the tests before had left there, one step
    /// took minutes on a slow machine (the project's CI stopped in a Reset Layout).
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class EmptyOutputFirst : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void Before(System.Reflection.MethodInfo methodUnderTest)
        {
            ShellFixture shell = ShellFixture.Current;
            if (shell != null)
                shell.Run(() => shell.Framework.RaiseCommand(CyCommandID.ObtainID("Output", "ClearAll")));
        }
    }

    /// <summary>
    /// The program as its start builds it (NorleNoProgram.StartFramework with the repo's plugin
    /// list), on a UI thread of its own with a message loop; tests run their steps on it.
    /// </summary>
    public sealed class ShellFixture : IDisposable
    {
        private readonly Thread m_ui;

        public ShellFixture()
        {
            Root = FindRoot();
            // The test runner runs a shadow copy of the program: the native Windows-API stand-in
            // must lie beside it.
            string exeDir = Path.GetDirectoryName(typeof(CyApp).Assembly.Location);
            string native = Path.Combine(Path.GetDirectoryName(typeof(ShellFixture).Assembly.Location), "libnorlenowin32.so");
            if (File.Exists(native) && !File.Exists(Path.Combine(exeDir, "libnorlenowin32.so")))
                File.Copy(native, Path.Combine(exeDir, "libnorlenowin32.so"));
            Exception failure = null;
            var ready = new ManualResetEvent(false);
            m_ui = new Thread(() =>
            {
                try
                {
                    App = new CyApp(new[] { "-f", Path.Combine(Root, "install", "conf", "NorleNo.exe.plugins") }, true);
                    PrepareInstall(App.InstallLocation, typeof(CyApp).Assembly.Location, Root);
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
            Current = this;
            // xdotool's keys go through the display's server: a key held past the server's repeat delay
            // by a stalled machine (between xdotool's press and release) was typed again and again.
            IntPtr display = XOpenDisplay(null);
            XAutoRepeatOff(display);
            XCloseDisplay(display);
        }

        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern int XAutoRepeatOff(IntPtr display);
        [System.Runtime.InteropServices.DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);

        /// <summary>The repository: the folder above the tests that holds install/.</summary>
        public static string FindRoot()
        {
            string root = Path.GetDirectoryName(typeof(ShellFixture).Assembly.Location);
            while (!File.Exists(Path.Combine(root, "install", "conf", "NorleNo.exe.plugins")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            return root;
        }

        /// <summary>
        /// What the program reads beside its bin folder when it runs from the tests' output: the
        /// install layout, and the program in bin/ where the plugin list names it.
        /// </summary>
        public static void PrepareInstall(string installLocation, string exe, string root)
        {
            // The install layout as the build copies it beside out/bin (conf, dtd, dev, templates ...).
            string install = Path.Combine(root, "install");
            foreach (string file in Directory.GetFiles(install, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(installLocation, file.Substring(install.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            string bin = Path.Combine(installLocation, "bin");
            Directory.CreateDirectory(bin);
            string exeCopy = Path.Combine(bin, "NorleNo.exe");
            if (!string.Equals(Path.GetFullPath(exe), Path.GetFullPath(exeCopy)) && File.GetLastWriteTimeUtc(exe) > File.GetLastWriteTimeUtc(exeCopy))
                File.Copy(exe, exeCopy, true);
            // The update manager (its stand-in) that Help > Check for Updates starts from bin/.
            foreach (string name in new[] { "update_manager.exe", "update_manager.exe.config", "cylaunch.exe" })
            {
                string source = Path.Combine(Path.GetDirectoryName(exe), name);
                if (File.Exists(source) && !string.Equals(Path.GetFullPath(source), Path.GetFullPath(Path.Combine(bin, name))))
                    File.Copy(source, Path.Combine(bin, name), true);
            }
        }

        /// <summary>Runs xdotool on the program's X display and gives back what it printed.</summary>
        public static string Xdo(params string[] args)
        {
            var info = new System.Diagnostics.ProcessStartInfo("xdotool", string.Join(" ", args)) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = System.Diagnostics.Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(20000));
                return output.Trim();
            }
        }

        /// <summary>
        /// Presses keys as xdotool names them ("x", "Return", "ctrl+End"), a key with modifiers while they are held
        /// until the program has handled the key. Mono takes a key's press and release into its state of the
        /// modifiers as it reads them off the display, and it reads ahead while it waits (for the clipboard's
        /// answer, for a window to show): the Ctrl of xdotool's quick Ctrl+End was read as let go before the End
        /// was handled, and the End came alone (in CI: Ctrl+End as End, Ctrl+Z as Z).
        /// </summary>
        public static void Key(params string[] keys)
        {
            foreach (string key in keys)
            {
                int plus = key.LastIndexOf('+');
                if (plus <= 0)
                {
                    Xdo("key", key);
                    continue;
                }
                string modifiers = key.Substring(0, plus), name = key.Substring(plus + 1);
                int vkey = (int)KeyOf(name) & 0xFF, pressed = Volatile.Read(ref s_pressed.Count[vkey]);
                Xdo("keydown", modifiers, "key", name);
                // The check runs on the UI thread: once it sees the press taken from the queue, the UI thread is done with it.
                Editor.EditorDocumentTests.WaitFor(Current, () => s_pressed.Count[vkey] != pressed);
                Xdo("keyup", modifiers);
            }
        }

        /// <summary>Types text as xdotool does, a character made with Shift (US keyboard) as a key with Shift held (see Key).</summary>
        public static void Type(string text)
        {
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i < text.Length && !char.IsUpper(text[i]) && Shifted.IndexOf(text[i]) < 0)
                    continue;
                if (i > start)
                    Xdo("type", "--delay", "60", "\"" + text.Substring(start, i - start) + "\"");
                if (i < text.Length)
                    Key("shift+" + (char.IsUpper(text[i]) ? char.ToLowerInvariant(text[i]).ToString() : Unshifted[Shifted.IndexOf(text[i])]));
                start = i + 1;
            }
        }

        private const string Shifted = "~!@#$%^&*()_+{}|:\"<>?";
        private static readonly string[] Unshifted = { "grave", "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "minus", "equal",
            "bracketleft", "bracketright", "backslash", "semicolon", "apostrophe", "comma", "period", "slash" };
        private static readonly Keys[] UnshiftedKeys = { Keys.Oemtilde, Keys.D1, Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9, Keys.D0,
            Keys.OemMinus, Keys.Oemplus, Keys.OemOpenBrackets, Keys.OemCloseBrackets, Keys.OemPipe, Keys.OemSemicolon, Keys.OemQuotes, Keys.Oemcomma, Keys.OemPeriod, Keys.OemQuestion };

        /// <summary>The virtual key of a key as xdotool names it.</summary>
        private static Keys KeyOf(string name)
        {
            int i = Array.IndexOf(Unshifted, name);
            return i >= 0 ? UnshiftedKeys[i] : (Keys)Enum.Parse(typeof(Keys), name, true);
        }

        /// <summary>The key presses the program has taken from its queue, by virtual key.</summary>
        private sealed class KeyPresses : IMessageFilter
        {
            public readonly int[] Count = new int[256];

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == 0x100 || m.Msg == 0x104) // WM_KEYDOWN, WM_SYSKEYDOWN
                    Interlocked.Increment(ref Count[(int)m.WParam & 0xFF]);
                return false;
            }
        }

        private static readonly KeyPresses s_pressed = new KeyPresses();

        static ShellFixture()
        {
            Application.AddMessageFilter(s_pressed);
        }

        /// <summary>Every control below c, depth first.</summary>
        public static System.Collections.Generic.IEnumerable<Control> Descendants(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in Descendants(child)) yield return d;
            }
        }

        /// <summary>A new file with the given text, alone in a new folder of the temp folder.</summary>
        public static string TempFile(string name, string text)
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-shell-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>The repository (install/ holds the plugin list and schemas).</summary>
        public string Root { get; private set; }
        public CyApp App { get; private set; }
        public WellaTo Framework { get; private set; }
        /// <summary>The shared program, once started.</summary>
        public static ShellFixture Current { get; private set; }

        public T Run<T>(Func<T> step) { return (T)RunStep(step, false); }
        public void Run(Action step) { RunStep(step, false); }

        /// <summary>
        /// Runs a step and answers each question it asks with the dialog's default button (as
        /// Enter does).
        /// </summary>
        public void RunAcceptingQuestions(Action step) { RunStep(step, true); }

        private int m_dialogsExpected;

        /// <summary>
        /// Runs a step on the UI thread. A question the step leaves open (a modal dialog open for
        /// 20 s, outside WithDialog) would hang the tests: it is closed, and the step fails.
        /// </summary>
        private object RunStep(Delegate step, bool accept)
        {
            if (m_dialogsExpected > 0 || !Framework.Form.InvokeRequired)
                return Framework.Form.Invoke(step);
            IAsyncResult done = Framework.Form.BeginInvoke(step);
            string unanswered = null;
            Form open = null;
            DateTime seen = DateTime.MaxValue;
            while (!done.AsyncWaitHandle.WaitOne(250))
            {
                Form modal = (Form)Framework.Form.Invoke(new Func<Form>(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal)));
                if (modal != null && accept)
                    Framework.Form.Invoke(new Action(() => { if (modal.AcceptButton != null) modal.AcceptButton.PerformClick(); else modal.Close(); }));
                else if (modal != open)
                {
                    open = modal;
                    seen = DateTime.UtcNow;
                }
                else if (modal != null && DateTime.UtcNow - seen > TimeSpan.FromSeconds(20))
                {
                    unanswered = unanswered ?? (string)Framework.Form.Invoke(new Func<string>(() => modal.Text));
                    Framework.Form.Invoke(new Action(modal.Close));
                }
            }
            object result = Framework.Form.EndInvoke(done);
            if (unanswered != null)
                throw new Xunit.Sdk.XunitException("The step left a dialog unanswered: " + unanswered);
            return result;
        }

        /// <summary>
        /// Runs a step that opens a modal dialog of type T, then (on the UI thread, inside the
        /// dialog's loop) the given use of that dialog, which must close it.
        /// </summary>
        public void WithDialog<T>(Action open, Action<T> use) where T : Form
        {
            WithDialog(open, f => f is T, f => use((T)f));
        }

        /// <summary>The same for the first other visible form that matches.</summary>
        public void WithDialog(Action open, Func<Form, bool> match, Action<Form> use)
        {
            m_dialogsExpected++;
            try
            {
                WithExpectedDialog(open, match, use);
            }
            finally
            {
                m_dialogsExpected--;
            }
        }

        private void WithExpectedDialog(Action open, Func<Form, bool> match, Action<Form> use)
        {
            IAsyncResult opened = Framework.Form.BeginInvoke(open);
            Form dialog = null;
            for (int i = 0; i < 200 && dialog == null; i++)
            {
                Thread.Sleep(50);
                dialog = Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f != Framework.Form && match(f)));
            }
            try
            {
                Assert.NotNull(dialog);
                Run(() => use(dialog));
            }
            finally
            {
                // A dialog the step closed (OK, Cancel) lets the opening call go on first with the
                // windows as the step left them: the cleanup below also closes floating tool windows.
                if (Run(() => dialog != null && dialog.DialogResult != DialogResult.None))
                    opened.AsyncWaitHandle.WaitOne(10000);
                // Whatever the step left open is closed, so the opening call returns.
                try
                {
                    Run(() =>
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                            if (f != Framework.Form && f.Visible) f.Close();
                    });
                }
                finally
                {
                    // A dialog that failed while closing leaves the main window disabled for the
                    // steps of the tests that follow.
                    Run(() => Framework.Form.Enabled = true);
                }
                if (opened.AsyncWaitHandle.WaitOne(10000))
                    Framework.Form.EndInvoke(opened);
            }
        }

        /// <summary>
        /// Lets the UI thread handle what is queued (posted calls, idle passes). From the test's
        /// thread the program's own loop does it, as for a user: keys handed on by
        /// Application.DoEvents skip the command-key pass (ProcessCmdKey), so under load a Return
        /// was typed as a plain new line and a shortcut was lost; and a modal dialog that input
        /// opened inside the step made the step wait on it.
        /// </summary>
        public void Pump()
        {
            if (!Framework.Form.InvokeRequired)
            {
                Application.DoEvents();
                return;
            }
            Thread.Sleep(50);
            Run(() => { });
        }

        public void Dispose()
        {
            Current = null;
            // The program asks about changed files as it ends; they are saved, so that it really ends
            // before another program starts in this process.
            try
            {
                RunStep(new MethodInvoker(Application.ExitThread), true);
            }
            catch (InvalidOperationException)
            {
                // The form's handle is gone while the step ends: the program is closing.
            }
            m_ui.Join(30000);
        }
    }

    [CollectionDefinition("Shell")]
    public class ShellCollection : ICollectionFixture<ShellFixture> { }
}
