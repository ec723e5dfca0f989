/*
 * Tests the source-control manager when no add-in is installed. In the first test, the program
 * starts a checkout of a read-only temp file and the message box is answered No. That cancels the
 * checkout with an error and leaves the file read-only. A user checkout through Checkout then
 * clears the flag. The second test ticks the logging option through Tools > Options, runs a
 * checkout and looks for the log line in the Output window's text. It puts the option back
 * afterwards. Click finds a button by its caption anywhere in a control tree.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.SCCMgr;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // With no source control add-in installed, the default handler owns every file: a
    // checkout the program starts on a read-only file is put to the user first, one the user
    // starts makes the file writable.
    [Collection("Shell")]
    public class SourceControlTests
    {
        private readonly ShellFixture m_shell;
        public SourceControlTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void DefaultHandlerAsksBeforeAProgramCheckoutAndMakesTheFileWritable()
        {
            string file = ShellFixture.TempFile("scc.txt", "x");
            // The read-only flag is what makes the program's checkout ask first, and it is checked
            // again after each checkout.
            File.SetAttributes(file, FileAttributes.ReadOnly);
            CySCCMgr scc = m_shell.Run(() => CySCCMgr.GetAppPlugin());
            Assert.Equal("No source control", m_shell.Run(() => scc.GetSCCPluginName(file)));

            CyErr err = null;
            bool canceled = false;
            // The box is matched by its form type's name, and answering No is what should leave
            // canceled true and err not OK.
            m_shell.WithDialog(() => err = CySCCMgr.CheckoutIfNeeded(file, out canceled), f => f.GetType().Name == "MessageBoxForm", box =>
            {
                Click(box, "No");
            });
            Assert.True(canceled);
            Assert.True(err.IsNotOk);
            Assert.True((File.GetAttributes(file) & FileAttributes.ReadOnly) != 0);

            // ToList gathers the results inside Run rather than after it returns.
            var results = m_shell.Run(() => scc.Checkout(new[] { file }, true).ToList());
            // One file goes in, so exactly one result comes back, and its Value is that file's
            // error object.
            Assert.True(results.Single().Value.IsOk);
            Assert.True((File.GetAttributes(file) & FileAttributes.ReadOnly) == 0);
        }

        // With Tools > Options > Source Control "Log source control actions in the
        // Output window" ticked, a checkout's log line names the plugin and the context each in
        // its place (the two were swapped).
        [Fact]
        public void TheCheckoutLogLineNamesThePluginAndTheContext()
        {
            string file = ShellFixture.TempFile("scclog.txt", "x");
            CySCCSettings settings = CyApp.AquireSettings<CySCCSettings>();
            // The option's earlier value is kept so the finally block can put it back for later
            // tests.
            bool before = m_shell.Run(() => settings.LogSCCActions);
            try
            {
                m_shell.WithDialog<CyOptionsDialog>(() => m_shell.Framework.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
                {
                    TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Source Control").Nodes.Cast<TreeNode>().Single(n => n.Text == "General");
                    // Descendants searches below the dialog's direct children, unlike the TreeView
                    // lookup above, which looks only at Controls.
                    ShellFixture.Descendants(dialog).OfType<CheckBox>().Single(c => c.Text == "Log source control actions in the Output window").Checked = true;
                    Click(dialog, "OK");
                });
                CySCCMgr scc = m_shell.Run(() => CySCCMgr.GetAppPlugin());
                m_shell.Run(() => scc.Checkout(new[] { file }, true).ToList());
                string text = null;
                // GetAllText hands the window's text back through its out parameter.
                m_shell.Run(() => m_shell.Framework.AutomationApp.OutputWindow.GetAllText(out text));
                // The plugin name is the one GetSCCPluginName returned above, and the context is
                // the file's full path.
                Assert.Contains("Performing \"Checkout\" action. Plugin: \"No source control\", context: \"" + file + "\"", text);
            }
            finally
            {
                m_shell.Run(() => settings.LogSCCActions = before);
            }
        }

        /// <summary>
        /// Searches depth-first, stripping ampersands so "&amp;No" matches "No". The return only
        /// leaves the level where the button was found.
        /// </summary>
        private static void Click(Control c, string text)
        {
            foreach (Control child in c.Controls)
            {
                if (child is Button && child.Text.Replace("&", "") == text)
                {
                    ((Button)child).PerformClick();
                    return;
                }
                Click(child, text);
            }
        }
    }
}
