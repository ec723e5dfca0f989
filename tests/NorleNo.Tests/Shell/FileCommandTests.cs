using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Framework;
using NorleNo.Framework.Properties;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // J2: the File menu on text files (a text box document stands for the source editor of 010):
    // new from the template dialog, open, save, save as, close all but this, recent files, reload
    // of a file changed on disk, drop to open.
    [Collection("Shell")]
    public class FileCommandTests
    {
        private readonly ShellFixture m_shell;
        public FileCommandTests(ShellFixture shell) { m_shell = shell; }

        private static ToolStripMenuItem FileMenuItem(WellaTo fwk, string text)
        {
            ToolStripMenuItem file = (ToolStripMenuItem)fwk.Form.MainMenuStrip.Items[0];
            return file.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
        }

        [Fact]
        public void FileMenuOnTextFiles()
        {
            string a = TextFiles.Create("a.txt", "alpha");
            string b = TextFiles.Create("b.txt", "beta");
            string c = Path.Combine(Path.GetDirectoryName(b), "c.txt");
            WellaTo fwk = m_shell.Framework;
            CyDocumentManager docs = fwk.DocumentManager;
            m_shell.Run(() => TextFiles.Register(fwk));

            // File > New > File...: the template makes an untitled document.
            m_shell.WithDialog<CyNewFileDialog>(() => fwk.RaiseCommand(CyCommandIDs.FileNew), dialog =>
            {
                // Other plugins add their templates too: the text template's row is clicked.
                var view = dialog.Controls.OfType<CyTemplateTableView<ICyListViewItem>>().Single();
                var table = view.Controls.OfType<CyTableView<CyTableViewRowSelector>>().Single();
                table.CurrentCell = table.Rows.Single(g => "Text".Equals(g.Tag)).Rows[0].Cells[0];
                Assert.IsType<TextTemplate>(view.SelectedTemplate);
                dialog.AcceptButton.PerformClick();
            });
            m_shell.Run(() =>
            {
                TextDocument untitled = docs.GetOpenDocuments().OfType<TextDocument>().Single();
                Assert.True(string.IsNullOrEmpty(untitled.CanonicalName));
                Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments));

                CyErr err;
                Assert.True(docs.OpenFile(a, out err));
                Assert.True(docs.OpenFile(b, out err));
                TextDocument docB = (TextDocument)docs.GetSelectedDocument();
                Assert.Equal(b, docB.CanonicalName);
                docB.Content = "beta 2";
                Assert.True(fwk.RaiseCommand(CyCommandIDs.FileSave));
                Assert.Equal("beta 2", File.ReadAllText(b));

                TextDocument.NextSaveAsName = c;
                Assert.True(fwk.RaiseCommand(CyCommandIDs.FileSaveAs));
                Assert.Equal(c, docB.CanonicalName);
                Assert.Equal("beta 2", File.ReadAllText(c));

                // Close All But This is on the document tab's context menu.
                Assert.NotNull(docB.TabContextMenu);
                fwk.UpdateCommandValidity();
                Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowCloseAllButThis));
                Assert.Equal(new[] { c }, docs.GetOpenDocuments().Select(d => d.CanonicalName).ToArray());

                // File > Recent Files lists the files opened, newest first.
                ToolStripMenuItem file = (ToolStripMenuItem)fwk.Form.MainMenuStrip.Items[0];
                file.ShowDropDown();
                ToolStripMenuItem recent = FileMenuItem(fwk, "Recent &Files");
                recent.ShowDropDown();
                ToolStripItem[] items = recent.DropDownItems.Cast<ToolStripItem>().Where(i => i.Text != null && i.Text.EndsWith(".txt")).ToArray();
                Assert.True(items.Length >= 3);
                Assert.EndsWith("c.txt", items[0].Text);
                items.First(i => i.Text.EndsWith("a.txt")).PerformClick();
                file.HideDropDown();
                TextDocument docA = docs.GetOpenDocuments().OfType<TextDocument>().Single(d => d.CanonicalName == a);

                // A file changed on disk is reloaded (auto-load on).
                CyDocumentManagerSettings settings = CyApp.AquireSettings<CyDocumentManagerSettings>();
                bool autoReload = settings.AutoReloadFiles;
                settings.AutoReloadFiles = true;
                File.WriteAllText(a, "alpha 2");
                File.SetLastWriteTimeUtc(a, DateTime.UtcNow.AddMinutes(1));
                docs.CheckFileUpdates();
                settings.AutoReloadFiles = autoReload;
                Assert.Equal("alpha 2", docA.Content);

                // A file dropped on the main window opens.
                MethodInfo drop = typeof(WellaTo).GetMethod("m_form_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance);
                drop.Invoke(fwk, new object[] { fwk.Form, new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { b }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
                Assert.True(docs.IsOpen(b));

                Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments));
                Assert.Empty(docs.GetOpenDocuments());
            });
        }
    }
}
