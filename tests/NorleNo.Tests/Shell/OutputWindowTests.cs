using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // Messages of the program show in the output window; Clear All empties it.
    [Collection("Shell")]
    public class OutputWindowTests
    {
        private readonly ShellFixture m_shell;
        public OutputWindowTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void MessagesShowInTheOutputWindowUntilClearAll()
        {
            m_shell.Run(() =>
            {
                WellaTo fwk = m_shell.Framework;
                CyApp.CurrentMsgMgr.WriteLine("Output window test line");
                ICyAutoFwkOutputWindow output = fwk.AutomationApp.OutputWindow;
                string text;
                Assert.True(output.GetAllText(out text).IsOk);
                Assert.Contains("Output window test line", text);

                Assert.True(fwk.RaiseCommand(CyCommandID.ObtainID("Output", "ClearAll")));
                Assert.True(output.GetAllText(out text).IsOk);
                Assert.DoesNotContain("Output window test line", text);
            });
        }

        // Clear All with the Output's text selected (Ctrl+A) and its scroll bar down: Mono's box read the
        // old selection while it laid out the emptied text, and the program ended.
        [Fact]
        public void ClearAllWithTheTextSelectedEmptiesTheOutputAndTheProgramGoesOn()
        {
            WellaTo fwk = m_shell.Framework;
            RichTextBox box = null;
            Point[] at = m_shell.Run(() =>
            {
                for (int i = 0; i < 60; i++)
                    CyApp.CurrentMsgMgr.WriteLine("Output line " + i);
                CyOutputToolWindow output = fwk.ToolWindows.OfType<CyOutputToolWindow>().Single();
                output.Activate(true);
                box = ShellFixture.Descendants(output).OfType<RichTextBox>().Single(b => b.Visible);
                ToolStrip bar = ShellFixture.Descendants(output).OfType<ToolStrip>().Single();
                Rectangle clear = bar.Items.Cast<ToolStripItem>().Single(i => i.Text == "Clear All").Bounds;
                return new[] { box.PointToScreen(new Point(box.Width / 2, box.Height / 2)),
                    bar.PointToScreen(new Point(clear.X + clear.Width / 2, clear.Y + clear.Height / 2)) };
            });
            ShellFixture.Xdo("windowfocus", "--sync", m_shell.Run(() => fwk.Form.Handle).ToString());
            // As a window manager activates the form once a dialog has closed (the tests' display runs none).
            FileCommandTests.WindowManagerActivates(m_shell, m_shell.Run(() => fwk.Form));
            ShellFixture.Xdo("mousemove", at[0].X.ToString(), at[0].Y.ToString(), "click", "1");
            ShellFixture.Key("ctrl+a");
            Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => box.SelectionStart == 0 && box.SelectionLength >= box.TextLength));
            ShellFixture.Xdo("mousemove", at[1].X.ToString(), at[1].Y.ToString(), "click", "1");
            Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => box.TextLength == 0));
            m_shell.Run(() =>
            {
                CyApp.CurrentMsgMgr.WriteLine("Output after Clear All");
                Assert.Contains("Output after Clear All", box.Text);
            });
        }

        // An output pane past its line limit drops its oldest lines; an error line kept stays red
        // (the kept lines were written back as plain text, all black).
        [Fact]
        public void OutputCutToItsLimitKeepsTheColours()
        {
            m_shell.Run(() =>
            {
                using (var pane = new CyOutputWindowPane("General"))
                {
                    pane.MaxLineCount = 10;
                    for (int i = 0; i < 12; i++)
                        pane.WriteMethod(i == 8 ? "main.c:3: error: x" : "line " + i, null);
                    RichTextBox box = pane.Pane;
                    Assert.DoesNotContain("line 0", box.Text);
                    box.Select(box.Text.IndexOf("error"), 5);
                    Assert.Equal(Color.Red.ToArgb(), box.SelectionColor.ToArgb());
                }
            });
        }
    }
}
