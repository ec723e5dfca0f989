using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Tests.Design
{
    /// <summary>
    /// The shell fixture's install folder holds only bin/ and dtd/: projects need the device data,
    /// the templates and the shipped component library beside it, as the build puts them in out/.
    /// </summary>
    internal static class DesignInstall
    {
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-design-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void Ensure(Shell.ShellFixture shell)
        {
            string install = shell.App.InstallLocation;
            foreach (string folder in new[] { "dev", "templates", "lib", "dtd" })
                CopyTree(Path.Combine(shell.Root, "install", folder), Path.Combine(install, folder));
            shell.Run(() =>
            {
                CyDcPlugin devices = CyDcPlugin.GetAppPlugin();
                if (devices.DeviceCatalog == null)
                    devices.PostPluginsLoadedInit();
            });
        }

        static void CopyTree(string from, string to)
        {
            if (!Directory.Exists(from)) return;
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
            {
                string target = Path.Combine(to, Path.GetFileName(f));
                if (!File.Exists(target)) File.Copy(f, target);
            }
            foreach (string d in Directory.GetDirectories(from))
                CopyTree(d, Path.Combine(to, Path.GetFileName(d)));
        }

        static string MessageOf(Form box)
        {
            var field = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field == null ? string.Empty : (string)field.GetValue(box) ?? string.Empty;
        }

        /// <summary>
        /// Runs a step on the UI thread answering Yes to the source-control question "Make
        /// Writable these files?" that saving new project files asks without a source-control
        /// plugin (see the report: the default plugin calls every writable file checked in), and
        /// giving any other dialog that opens to <paramref name="answer"/> (true: answered).
        /// </summary>
        public static void RunApproving(Shell.ShellFixture shell, Action step, Func<Form, bool> answer = null)
        {
            shell.Run(() =>
            {
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (!f.Visible || f == shell.Framework.Form) continue;
                        if (f.GetType().Name == "MessageBoxForm" && MessageOf(f).StartsWith("Make Writable"))
                            f.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == "Yes").PerformClick();
                        else if (answer != null && answer(f))
                            timer.Stop();
                    }
                };
                timer.Start();
                try { step(); }
                finally { timer.Dispose(); }
            });
        }
    }
}
