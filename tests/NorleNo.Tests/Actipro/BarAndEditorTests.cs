using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.UIStudio.Bar;
using Xunit;

namespace NorleNo.Tests.Actipro
{
    // J1/J13: the menus raise their commands through BarManager.CommandClick, and the editor's
    // Document takes edits with undo and redo (the Actipro stand-in in stubs/ActiproSoftware).
    // Mono posts every WindowsFormsSynchronizationContext callback to one control made on the first
    // thread that makes a control: this class makes controls, so it runs with the program's tests
    // (after the fixture's UI thread), or the program's posted callbacks never run.
    [Collection("Shell")]
    public class BarAndEditorTests
    {
        [Fact]
        public void MenuItemRaisesCommandClickOnlyWhileItsCommandIsEnabled()
        {
            using (var form = new Form())
            using (var manager = new BarManager())
            {
                manager.HostContainerControl = form;
                var menu = new MenuBar("Main");
                manager.DockableToolBars.Add(menu);
                var fileCmd = new BarPopupButtonCommand("Menu", "File", "&File", -1);
                var openCmd = new BarButtonCommand("File", "Open", "&Open...", -1);
                manager.Commands.Add(fileCmd);
                manager.Commands.Add(openCmd);
                var fileLink = new BarPopupButtonLink(fileCmd);
                var openLink = openCmd.CreateCommandLink();
                fileLink.CommandLinks.Add(openLink);
                menu.CommandLinks.Add(fileLink);

                BarCommandLinkEventArgs clicked = null;
                manager.CommandClick += (s, e) => clicked = e;
                var openItem = ((ToolStripMenuItem)menu.Strip.Items[0]).DropDownItems[0];
                openItem.PerformClick();
                Assert.Same(openCmd, clicked.Command);
                Assert.Same(openLink, clicked.CommandLink);

                clicked = null;
                openCmd.Enabled = false;
                Assert.False(openItem.Enabled);
                manager.RaiseCommand(openCmd);
                Assert.Null(clicked);

                openCmd.Enabled = true;
                manager.RaiseCommand(openCmd);
                Assert.Same(openCmd, clicked.Command);
                Assert.Null(clicked.CommandLink);
            }
        }

        [Fact]
        public void MergedLinksGoBeforeTheirKeyAndRevertTakesThemOut()
        {
            var manager = new BarManager();
            var main = new MenuBar("Main");
            manager.DockableToolBars.Add(main);
            var fileCmd = new BarPopupButtonCommand("Menu", "File", "&File", -1);
            var openCmd = new BarButtonCommand("File", "Open", "&Open...", -1);
            var newCmd = new BarButtonCommand("File", "New", "&New", -1);
            var fileLink = new BarPopupButtonLink(fileCmd);
            fileLink.CommandLinks.Add(openCmd.CreateCommandLink());
            main.CommandLinks.Add(fileLink);

            var plugin = new MenuBar("Plugin");
            var pluginFile = new BarPopupButtonLink(fileCmd);
            var newLink = newCmd.CreateCommandLink();
            newLink.MergeKey = openCmd.FullName;
            newLink.MergeAction = BarMergeAction.Before;
            pluginFile.CommandLinks.Add(newLink);
            plugin.CommandLinks.Add(pluginFile);

            BarManager.Merge(plugin, main, false);
            Assert.Single(main.CommandLinks);
            Assert.Same(newCmd, fileLink.CommandLinks[0].CommandCore);
            Assert.Same(openCmd, fileLink.CommandLinks[1].CommandCore);

            BarManager.RevertMerge(plugin, main);
            Assert.Single(fileLink.CommandLinks);
            Assert.Same(openCmd, fileLink.CommandLinks[0].CommandCore);
        }

        [Fact]
        public void DocumentEditsUndoAndRedoInSteps()
        {
            using (var editor = new SyntaxEditor())
            {
                var doc = editor.Document;
                doc.Text = "int a;\nint b;";
                doc.Modified = false;
                doc.UndoRedo.ClearAll();

                editor.SelectedView.Selection.SelectRange(4, 1);
                editor.SelectedView.ReplaceSelectedText(DocumentModificationType.Typing, "x");
                doc.InsertText(DocumentModificationType.Paste, doc.Length, "\nint c;");
                Assert.Equal("int x;\nint b;\nint c;", doc.Text);
                Assert.Equal(3, doc.Lines.Count);
                Assert.Equal("int c;", doc.Lines[2].Text);
                Assert.True(doc.Modified);
                Assert.Equal(doc.Text, editor.Text);

                Assert.True(doc.UndoRedo.Undo());
                Assert.Equal("int x;\nint b;", doc.Text);
                Assert.True(doc.UndoRedo.Undo());
                Assert.Equal("int a;\nint b;", doc.Text);
                Assert.False(doc.UndoRedo.CanUndo);

                Assert.True(doc.UndoRedo.Redo());
                Assert.Equal("int x;\nint b;", doc.Text);
                Assert.Equal(new DocumentPosition(1, 2), doc.OffsetToPosition(9));
            }
        }
    }
}
