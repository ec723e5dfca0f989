using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Tests.Design
{
    /// <summary>
    /// A user at the design editor: mouse and keys go to the X display the program runs on
    /// (xdotool), and the steps wait until the program has handled them.
    /// </summary>
    internal sealed class DesignUi
    {
        private readonly Shell.ShellFixture m_shell;

        public DesignUi(Shell.ShellFixture shell)
        {
            m_shell = shell;
            // Without a window manager the main window is placed where the test puts it.
            shell.Run(() =>
            {
                shell.Framework.Form.Bounds = new Rectangle(0, 0, 1400, 900);
                shell.Framework.Form.Activate();
            });
            Settle();
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-design-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A new design project (device NRL4014SXI-28) in a new workspace under dir, its
        /// TopDesign open in the schematic editor.
        /// </summary>
        public static CySchematicDocument NewDesign(Shell.ShellFixture shell, string dir)
        {
            WellaTo fwk = shell.Framework;
            string top = Path.Combine(dir, "Wks", "Design.cydsn", "TopDesign", "TopDesign.cysch");
            RunApproving(shell, () =>
            {
                ICyAutoPmDsnPrj design;
                CyAutoErr err = fwk.AutomationApp.ProjectManager.CreateNewDsnPrj(CyAutoPmNewDsnPrjInfo.CreateInNewWksWithPartNumber("Wks", "Design", dir,
                    CyAutoPmNewPrjProjectTemplate.EMPTY, "NRL4014SXI-28"), out design);
                Assert.True(err.IsOk, err.Message);
                CyErr openErr;
                if (!fwk.DocumentManager.IsOpen(top)) Assert.True(fwk.DocumentManager.OpenFile(top, out openErr), openErr.Message);
            });
            return shell.Run(() => (CySchematicDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == top));
        }

        /// <summary>The canvas of a document's editor.</summary>
        public CyCanvas CanvasOf(CySchematicDocument doc)
        {
            return m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
        }

        /// <summary>
        /// Drags the component whose catalog entry is the name (with its version) from the component
        /// catalog (shown beside the schematic editor) onto the screen point.
        /// </summary>
        public void DropFromCatalog(string name, Point screen)
        {
            Point from = m_shell.Run(() =>
            {
                CyTreeView tree = Shell.ShellFixture.Descendants(ValleRixPlugin.GetAppPlugin().CompCatalog).OfType<CyTreeView>().First(t => t.Visible);
                CyTreeNode node = tree.GetAllNodesInTree().First(n => n.Text.StartsWith(name + "[") || n.Text == name);
                node.EnsureVisible();
                // A node shown only in part at the tree's foot (EnsureVisible leaves it so) is
                // scrolled up, so that its middle is on the tree.
                tree.TopNode = node;
                Rectangle bounds = node.Bounds;
                return tree.PointToScreen(new Point(bounds.Left + 10, bounds.Top + bounds.Height / 2));
            });
            Click(from);
            // The drag starts after a few pixels and follows the pointer step by step.
            var steps = new System.Collections.Generic.List<string> { "mousemove", from.X.ToString(), from.Y.ToString(), "mousedown", "1" };
            for (int i = 1; i <= 12; i++)
                steps.AddRange(new[] { "sleep", "0.15", "mousemove", (from.X + (screen.X - from.X) * i / 12).ToString(), (from.Y + (screen.Y - from.Y) * i / 12).ToString() });
            steps.AddRange(new[] { "sleep", "0.5", "mouseup", "1" });
            Xdo(steps.ToArray());
            Settle();
        }

        /// <summary>The screen point of a point of the canvas's world (its drawing).</summary>
        public Point ScreenOf(CyCanvas canvas, PointF world)
        {
            return m_shell.Run(() => canvas.PointToScreen(Point.Round(canvas.WorldToClient(world))));
        }

        public Point ScreenOfClient(Control control, Point client)
        {
            return m_shell.Run(() => control.PointToScreen(client));
        }

        public void MoveTo(Point screen)
        {
            Xdo("mousemove", screen.X.ToString(), screen.Y.ToString());
            Settle();
        }

        public void Click(Point screen, int count = 1, int button = 1)
        {
            Xdo("mousemove", screen.X.ToString(), screen.Y.ToString(), "sleep", "0.2",
                "click", "--repeat", count.ToString(), "--delay", "80", button.ToString());
            Settle();
        }

        public void Drag(Point from, Point to)
        {
            Xdo("mousemove", from.X.ToString(), from.Y.ToString(), "sleep", "0.2", "mousedown", "1", "sleep", "0.2",
                "mousemove", ((from.X + to.X) / 2).ToString(), ((from.Y + to.Y) / 2).ToString(), "sleep", "0.2",
                "mousemove", to.X.ToString(), to.Y.ToString(), "sleep", "0.2", "mouseup", "1");
            Settle();
        }

        /// <summary>Clicks the item with the text in the menus open on the screen (a context menu, its submenu).</summary>
        public void ClickMenuItem(string text)
        {
            Point at = Point.Empty;
            for (int i = 0; i < 20 && at.IsEmpty; i++)
            {
                at = m_shell.Run(() =>
                {
                    var field = typeof(ToolStripManager).GetField("toolstrips", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                    ToolStripItem item = ((System.Collections.IEnumerable)field.GetValue(null)).Cast<object>().Select(o => o is WeakReference ? ((WeakReference)o).Target : o)
                        .OfType<ToolStripDropDown>().Where(d => d.Visible).SelectMany(d => d.Items.Cast<ToolStripItem>())
                        .FirstOrDefault(t => t.Visible && t.Enabled && t.Text.Replace("&", "") == text);
                    return item == null ? Point.Empty : item.Owner.PointToScreen(new Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + item.Bounds.Height / 2));
                });
                if (at.IsEmpty) Settle();
            }
            Assert.False(at.IsEmpty, "no menu item " + text);
            Click(at);
        }

        /// <summary>
        /// Puts the pointer in the screen's corner, so that it hovers over nothing the tests
        /// after this one open.
        /// </summary>
        public static void Park()
        {
            Xdo("mousemove", "1399", "899");
        }

        /// <summary>Keys as xdotool names them ("w", "Return", "ctrl+z").</summary>
        public void Key(params string[] keys)
        {
            Shell.ShellFixture.Key(keys);
            Settle();
        }

        /// <summary>
        /// Saves the document with ctrl+s and waits (at most 30 s) until the program has saved it:
        /// under load the keys reach the program later than <see cref="Settle"/> waits.
        /// </summary>
        public void Save(ICyLoadedFile doc)
        {
            Key("ctrl+s");
            for (int i = 0; i < 300 && m_shell.Run(() => doc.IsModified); i++)
            {
                Thread.Sleep(100);
                m_shell.Pump();
            }
        }

        /// <summary>
        /// Presses a command's shortcut once the program offers the command: its idle pass offers a command some
        /// time after the change, and a shortcut of a command not offered does nothing.
        /// </summary>
        public void Shortcut(CyCommandID command, string keys)
        {
            Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => Offered(command)));
            Key(keys);
        }

        /// <summary>Undoes with ctrl+z and waits until Edit > Redo is offered.</summary>
        public void Undo()
        {
            Shortcut(CyCommandIDs.EditUndo, "ctrl+z");
            Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => Offered(CyCommandIDs.EditRedo)));
        }

        /// <summary>Redoes the last undo with ctrl+y and waits until Edit > Redo is no more offered.</summary>
        public void Redo()
        {
            Shortcut(CyCommandIDs.EditRedo, "ctrl+y");
            Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => !Offered(CyCommandIDs.EditRedo)));
        }

        bool Offered(CyCommandID command)
        {
            return m_shell.Framework.GetCommand(command).Enabled;
        }

        /// <summary>Lets the program handle what the display has sent.</summary>
        public void Settle()
        {
            for (int i = 0; i < 6; i++)
            {
                Thread.Sleep(100);
                m_shell.Pump();
            }
        }

        static string MessageOf(Form box)
        {
            var field = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field == null ? string.Empty : (string)field.GetValue(box) ?? string.Empty;
        }

        /// <summary>
        /// Runs a step on the UI thread answering Yes to the source-control question "Make
        /// Writable these files?" that saving new project files asks without a source-control
        /// plugin, and giving any other dialog that opens to <paramref name="answer"/> (true:
        /// answered).
        /// </summary>
        public static void RunApproving(Shell.ShellFixture shell, Action step, Func<Form, bool> answer = null)
        {
            shell.Run(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (!f.Visible || f == shell.Framework.Form) continue;
                        if (IsMakeWritable(f))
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

        public static bool IsMakeWritable(Form f)
        {
            return f.GetType().Name == "MessageBoxForm" && MessageOf(f).StartsWith("Make Writable");
        }

        static void Xdo(params string[] args)
        {
            var info = new ProcessStartInfo("xdotool", string.Join(" ", args.Select(a => a.Contains(" ") ? "\"" + a + "\"" : a)))
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            using (Process p = Process.Start(info))
            {
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("xdotool " + string.Join(" ", args) + ": " + err);
            }
        }
    }
}
