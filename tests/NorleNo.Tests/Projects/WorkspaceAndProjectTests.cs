using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.DeviceSelector;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Projects
{
    // Workspaces and projects from the program's start: File > New > Project with the
    // device selector, recent projects, the Workspace Explorer's commands, the build behind the
    // expiry check, the device of a project, build settings and dependencies.
    [Collection("Shell")]
    public class WorkspaceAndProjectTests : ProjectSteps
    {
        public WorkspaceAndProjectTests(ShellFixture shell) : base(shell) { }

        [Fact]
        public void NewProjectFromTheWizardHasTheChosenDevice()
        {
            string dir = NewFolder("new");
            try
            {
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(dir, "Design01", "NRL4024SXI-28");
                Shell.Run(() =>
                {
                    Assert.Equal("NRL4024SXI-28", project.SelectedDevice.PartNumber);
                    Assert.Equal(Path.Combine(dir, "Design01", "Design01.cydsn"), project.VirtualDirectoryName);
                    string main = File.ReadAllText(Path.Combine(project.VirtualDirectoryName, "main.c"));
                    Assert.Contains("int main(void)\n{\n    CyGlobalIntEnable;", main.Replace("\r\n", "\n"));
                    Assert.DoesNotContain("{{", main);
                });
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // On a dual-core device the first core's main starts the CM4; the CM4's own main does not.
        [Fact]
        public void DualCoreMainOfTheFirstCoreEnablesTheCm4()
        {
            string dir = NewFolder("dualcore");
            var arch = new CyDcArchitecture(CyDcUtils.ARCHITECTURE_NAME_MXS40);
            var cm0p = new CyDcProcessor(CyDcProcessorType.CortexM0p, 0, true);
            var cm4 = new CyDcProcessor(CyDcProcessorType.CortexM4, 1, true);
            var die = new CyDcHardwareDie("Die", "Die", "Die", new[] { cm0p, cm4 }, arch, CyDcMiscArch.EMPTY);
            var series = new CyDcMarketingSeries("Series", new CyDcMarketingFamily("Family", "Family"), "", null, false, null);
            var device = new CyDcDevice("Dual", CyDcDeviceStatus.ACTIVE, new[] { cm0p, cm4 }, new System.Collections.Generic.Dictionary<CyDevCatRsc, CyDcResource>(), die, series);
            Assert.True(NorleNo.Common.ProjMgmt.Templates.CyPrjTemplates.GenerateMainFile(cm0p, device, Path.Combine(dir, "main_cm0p.c")).IsOk);
            Assert.True(NorleNo.Common.ProjMgmt.Templates.CyPrjTemplates.GenerateMainFile(cm4, device, Path.Combine(dir, "main_cm4.c")).IsOk);
            Assert.Contains("Cy_SysEnableCM4(", File.ReadAllText(Path.Combine(dir, "main_cm0p.c")));
            Assert.DoesNotContain("Cy_SysEnableCM4(", File.ReadAllText(Path.Combine(dir, "main_cm4.c")));
        }

        // Project > Close Workspace, then File > Recent Projects opens it again, with the
        // empty folder the project was saved with.
        [Fact]
        public void ClosedWorkspaceOpensAgainFromRecentProjectsWithItsEmptyFolder()
        {
            string dir = NewFolder("open");
            try
            {
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(dir, "Blinky");
                string wrkspc = Shell.Run(() => PrjMgr.CurrentWrkspc.CanonicalName.ToString());
                Select(project);
                Shell.Run(() =>
                {
                    Assert.True(Fwk.RaiseCommand(CyPrjMgr.NewFolderId));
                    PrjMgr.ExplorerWindow.SelectedTree.SelectedNode.EndEdit(CyNodeLabelEditResult.Commit);
                });
                Shell.RunAcceptingQuestions(() => Fwk.RaiseCommand(CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameCloseWksp)));
                Shell.Run(() => Assert.Null(PrjMgr.CurrentWrkspc));
                OpenRecent(wrkspc);
                Shell.Run(() =>
                {
                    CyPrjMgmtProject reopened = PrjMgr.CurrentWrkspc.CurrentProject;
                    Assert.Equal("Blinky", reopened.DisplayName);
                    Assert.NotNull(PrjMgr.ExplorerWindow.FindNodeForItem(reopened));
                    Assert.Contains(reopened.AllItems<CyPrjMgmtFolder>(SearchOption.AllDirectories), f => f.Items.Count == 0);
                });
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // Project > Add > New Item puts a new C file into the selected project; Rename in the
        // explorer renames it on disk; Exclude takes it out of the project but leaves the file.
        [Fact]
        public void NewItemIsRenamedAndExcluded()
        {
            string dir = NewFolder("items");
            try
            {
                CyPrjMgmtProject project = NewDesignProject(dir, "Items");
                AddNewItem(project, "C File", ".c", "blink.c");
                string created = Path.Combine(project.VirtualDirectoryName, "blink.c");
                Assert.True(File.Exists(created));

                CyPrjMgmtFile file = Shell.Run(() => project.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(created).Value, false));
                Assert.NotNull(file);
                Select(file);
                Shell.Run(() =>
                {
                    CyPrjMgmtTreeView tree = PrjMgr.ExplorerWindow.SelectedTree;
                    // The new file's editor opens after the dialog and takes the focus after Select
                    // has returned; Rename is valid only for the explorer that has the focus.
                    Assert.True(tree.Focus());
                    Assert.True(Fwk.RaiseCommand(CyPrjMgr.RenameId));
                    CyTreeNode node = tree.SelectedNode;
                    CyTableViewBase rows = AllControls(tree).OfType<CyTableViewBase>().First();
                    Assert.True(node.IsEditing);
                    rows.EditingPanel.Controls.OfType<TextBox>().Single().Text = "led.c";
                    // Enter in the edit box.
                    rows.EndEdit();
                });
                string renamed = Path.Combine(project.VirtualDirectoryName, "led.c");
                WaitUntil(() => File.Exists(renamed));
                Select(file);
                Shell.Run(() =>
                {
                    Assert.False(File.Exists(created));
                    Assert.Equal("led.c", file.DisplayName);
                    Assert.Equal("Remove from Items", Fwk.GetCommand(CyPrjMgr.ExcludeId).CreateCommandLink().GetText());
                    Assert.True(Fwk.RaiseCommand(CyPrjMgr.ExcludeId));
                    Assert.Null(project.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(renamed).Value, false));
                    Assert.True(File.Exists(renamed));
                });
            }
            finally
            {
                CloseWorkspace();
            }
        }

        /// <summary>
        /// Add > New Item on the project: the template of that name (whose extension is checked)
        /// chosen, the file named, OK.
        /// </summary>
        private void AddNewItem(CyPrjMgmtProject project, string template, string extension, string name)
        {
            Select(project);
            Post(() => Fwk.RaiseCommand(CyPrjMgr.AddNewItemId));
            var dialog = (CyNewItemDialog)WaitForForm(f => f is CyNewItemDialog);
            Shell.Run(() =>
            {
                var table = AllControls(dialog).OfType<CyTemplateTableView<ICyItemListViewItem>>().Single();
                CyTableViewBase rows = AllControls(table).OfType<CyTableViewBase>().First();
                rows.CurrentCell = rows.GetAllRows(CyTableViewStates.None, CyTableViewStates.None)
                    .First(r => r.Cells.Count > 0 && (r.Cells[0].Value as string) == template).Cells[0];
                Assert.Equal(extension, table.SelectedTemplate.FileExtension);
                AllControls(dialog).OfType<TextBox>().Single().Text = name;
                dialog.AcceptButton.PerformClick();
            });
            WaitClosed(dialog);
        }

        // Add > New Item with the XML File template makes the file from its
        // template (the Reentrancy File template, registered first, shared its template type).
        [Fact]
        public void NewXmlItemComesFromItsTemplate()
        {
            string dir = NewFolder("xml");
            try
            {
                CyPrjMgmtProject project = NewDesignProject(dir, "Xml");
                AddNewItem(project, "XML File", ".xml", "xmlfile.xml");
                string created = Path.Combine(project.VirtualDirectoryName, "xmlfile.xml");
                Assert.Equal(File.ReadAllText(Path.Combine(Shell.App.InstallLocation, "templates", "files", "dummyXml.xml")), File.ReadAllText(created));
                Assert.NotNull(Shell.Run(() => project.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(created).Value, false)));
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // With Tools > Options > Source Control "Log source control actions in
        // the Output window" ticked, Project > Close Workspace writes the actions to the Output
        // window and shows no dialog for them.
        [Fact]
        public void LoggedSourceControlActionsShowNoDialog()
        {
            string dir = NewFolder("scc");
            try
            {
                NewDesignProject(dir, "Scc");
                Shell.WithDialog<CyOptionsDialog>(() => Fwk.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
                {
                    TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Source Control").Nodes[0];
                    AllControls(dialog).OfType<CheckBox>().Single(c => c.Text == "Log source control actions in the Output window").Checked = true;
                    ButtonOf(dialog, "OK").PerformClick();
                });
                Post(() => Fwk.RaiseCommand(CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameCloseWksp)));
                WaitUntil(() => PrjMgr.CurrentWrkspc == null || Application.OpenForms.Cast<Form>().Any(f => f.Visible && f != Fwk.Form));
                Shell.Run(() =>
                {
                    Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Visible && f != Fwk.Form);
                    string text;
                    Fwk.AutomationApp.OutputWindow.GetAllText(out text);
                    Assert.Contains("Finding plugin associated with item", text);
                });
            }
            finally
            {
                var settings = CyApp.AquireSettings<NorleNo.Framework.SCCMgr.CySCCSettings>();
                settings.LogSCCActions = false;
                settings.Save();
                CloseWorkspace();
            }
        }

        // Project > Add > Existing Item puts a file chosen in the file dialog into the
        // selected project; Add > Existing Project puts a project from disk into the workspace,
        // one opened from disk (Recent Projects): Save All saves it, and opened again it lists the
        // project.
        [Fact]
        public void ExistingItemAndProjectAreAdded()
        {
            string dir = NewFolder("existing");
            try
            {
                NewDesignProject(dir, "Host");
                string wrkspc = Shell.Run(() => PrjMgr.CurrentWrkspc.CanonicalName.ToString());
                CloseWorkspace();
                CyPrjMgmtProject project = OpenRecent(wrkspc).CurrentProject;
                string extra = Path.Combine(dir, "extra.c");
                File.WriteAllText(extra, "int extra;\n");
                Select(project);
                ChooseInFileDialog(CyPrjMgr.AddExistingItemId, extra);
                WaitUntil(() => project.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(extra).Value, false) != null);

                // A project from disk: the example project the install ships, copied.
                string example = Path.Combine(Shell.Run(() => CyApp.GetCurrentApp().InstallLocation), "examples", "sampleprojects", "EmptyDesign", "EmptyDesign.cydsn");
                string copy = Path.Combine(dir, "EmptyDesign.cydsn");
                Directory.CreateDirectory(Path.Combine(copy, "TopDesign"));
                foreach (string file in Directory.GetFiles(example, "*", SearchOption.AllDirectories))
                    File.Copy(file, copy + file.Substring(example.Length));
                Select(Shell.Run(() => (CyPrjMgmtItem)PrjMgr.CurrentWrkspc));
                ChooseInFileDialog(CyPrjMgr.AddExistingPrjId, Path.Combine(copy, "EmptyDesign.cyprj"));
                WaitUntil(() => PrjMgr.CurrentWrkspc.AllProjects.Any(p => p.DisplayName == "EmptyDesign"));
                Shell.Run(() => Assert.True(Fwk.RaiseCommand(CyCommandIDs.FileSaveAll)));
                // Nothing is left to ask about when the workspace closes.
                Shell.Run(() => Assert.True(PrjMgr.CloseWorkspace()));
                Assert.Contains(OpenRecent(wrkspc).AllProjects, p => p.DisplayName == "EmptyDesign");
            }
            finally
            {
                CloseWorkspace();
            }
        }

        /// <summary>Runs a command that asks for a file, and chooses that file in its dialog.</summary>
        private void ChooseInFileDialog(CyCommandID command, string path)
        {
            Post(() => Fwk.RaiseCommand(command));
            Form dialog = WaitForForm(f => f.Modal && AllControls(f).OfType<Button>().Any(b => b.Visible && b.Text.Replace("&", "") == "Open"));
            Shell.Run(() =>
            {
                AllControls(dialog).OfType<ComboBox>().First(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ButtonOf(dialog, "Open").PerformClick();
            });
            WaitClosed(dialog);
        }

        // A C file's Properties > File type lists each file type once; DOC chosen there is
        // the file's type after Save All and the workspace opened again.
        [Fact]
        public void FileTypeIsChosenOnceAndKept()
        {
            string dir = NewFolder("filetype");
            try
            {
                CyPrjMgmtProject project = NewDesignProject(dir, "Types");
                string main = Path.Combine(project.VirtualDirectoryName, "main.c");
                Select(Shell.Run(() => project.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(main).Value, false)));
                Post(() => Fwk.RaiseCommand(CyPrjMgr.PropertiesContextMenuId));
                Form dialog = WaitForForm(f => f is NorleNo.Common.Base.Dialogs.CyPropertyGridDialog);
                // The File type row: what its drop-down offers; a double click on its value goes
                // to the next one, from SOURCE_C three times to DOC.
                System.Drawing.Point value = Shell.Run(() =>
                {
                    PropertyGrid grid = AllControls(dialog).OfType<PropertyGrid>().Single();
                    GridItem root = grid.SelectedGridItem;
                    while (root.Parent != null)
                        root = root.Parent;
                    GridItem type = root.GridItems.Cast<GridItem>().SelectMany(g => g.GridItems.Cast<GridItem>()).Single(g => g.Label == "File type");
                    grid.SelectedGridItem = type;
                    var converter = type.PropertyDescriptor.Converter;
                    Assert.Equal(new[] { "HEADER", "LIBRARY", "OBJECT", "SOURCE_C", "SOURCE_ASM", "LINKER_SCRIPT", "DOC", "OTHER" },
                        converter.GetStandardValues((System.ComponentModel.ITypeDescriptorContext)type).Cast<object>().Select(v => converter.ConvertToString(v)));
                    TextBox box = AllControls(grid).OfType<TextBox>().Single(t => t.Visible);
                    return box.PointToScreen(new System.Drawing.Point(box.Width / 2, box.Height / 2));
                });
                // After each double click, the value box shows the next type before another is sent: one
                // sent sooner can reach the grid while it is being redrawn.
                foreach (string next in new[] { "SOURCE_ASM", "LINKER_SCRIPT", "DOC" })
                {
                    ShellFixture.Xdo("mousemove", value.X.ToString(), value.Y.ToString(), "click", "--repeat", "2", "--delay", "80", "1");
                    WaitUntil(() => AllControls(dialog).OfType<TextBox>().Any(t => t.Visible && t.Text == next));
                }
                Shell.Run(() => ButtonOf(dialog, "OK").PerformClick());
                WaitClosed(dialog);
                string wrkspc = Shell.Run(() => PrjMgr.CurrentWrkspc.CanonicalName.ToString());
                Shell.Run(() => Assert.True(Fwk.RaiseCommand(CyCommandIDs.FileSaveAll)));
                CloseWorkspace();
                CyPrjMgmtWrkspc reopened = OpenRecent(wrkspc);
                Shell.Run(() => Assert.Equal(CyFileType.DOC, reopened.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(main).Value, true).BuildType.FileType));
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // Breakpoints (Debug > Toggle Breakpoint), a bookmark (Edit > Toggle Bookmark)
        // in main.c and a folder collapsed in the explorer are back after Save All, Close
        // Workspace and Recent Projects (the user files kept none of them).
        [Fact]
        public void BreakpointsBookmarkAndExplorerStateAreBackWhenTheWorkspaceOpensAgain()
        {
            string dir = NewFolder("saved");
            try
            {
                CyPrjMgmtProject project = NewDesignProject(dir, "Saved");
                string main = Path.Combine(project.VirtualDirectoryName, "main.c");
                string wrkspc = Shell.Run(() => PrjMgr.CurrentWrkspc.CanonicalName.ToString());
                Func<CyPrjMgmtWrkspc, CyTreeNode> headers = w => PrjMgr.ExplorerWindow.FindNodeForItem(
                    w.CurrentProject.AllItems<CyPrjMgmtFolder>(SearchOption.AllDirectories).Single(f => f.DisplayName == "Header Files"));
                Shell.Run(() =>
                {
                    CyFileEditor ed = Editor.EditorDocumentTests.Open(Fwk, main);
                    foreach (int line in new[] { 14, 16 })
                    {
                        ed.GoTo(0, line);
                        Assert.True(Fwk.RaiseCommand(CyCommandID.ObtainID("Debug", "Bpt Toggle")));
                    }
                    ed.GoTo(0, 12);
                    Assert.True(Fwk.RaiseCommand(CyCommandIDs.EditToggleBookmarkId));
                    headers(PrjMgr.CurrentWrkspc).Collapse();
                    Assert.True(Fwk.RaiseCommand(CyCommandIDs.FileSaveAll));
                });
                Shell.RunAcceptingQuestions(() => Fwk.RaiseCommand(CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameCloseWksp)));
                CyPrjMgmtWrkspc reopened = OpenRecent(wrkspc);
                Shell.Run(() =>
                {
                    Assert.True(Fwk.RaiseCommand(CyCommandID.ObtainID("Debug", "Breakpoints")));
                    Control view = Application.OpenForms.Cast<Form>().SelectMany(f => AllControls(f)).OfType<NorleNo.Common.Debugger.CyBreakpointMgrView>().First();
                    Assert.Equal(new[] { "main.c:14", "main.c:16" }, AllControls(view).OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                    Assert.Single(Editor.EditorDocumentTests.Open(Fwk, main).GetIndicatorsAt<CyBookmark>(12));
                    Assert.False(headers(reopened).IsExpanded);
                });
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // A workspace folder copied elsewhere after it was closed, opened
        // from there (Project > Open Workspace), shows its project expanded as it was saved; the
        // saved node names held the old folder's paths, so every node stayed collapsed.
        [Fact]
        public void WorkspaceCopiedToAnotherFolderOpensWithItsExplorerAsSaved()
        {
            string dir = NewFolder("moved");
            string copy = NewFolder("moved-copy");
            try
            {
                NewDesignProject(dir, "Moved");
                CloseWorkspace();
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(copy + file.Substring(dir.Length)));
                    File.Copy(file, copy + file.Substring(dir.Length));
                }
                ChooseInFileDialog(CyPrjMgr.OpenWkspId, Path.Combine(copy, "Moved", "Moved.cywrk"));
                WaitUntil(() => PrjMgr.CurrentWrkspc != null && PrjMgr.CurrentWrkspc.CurrentProject != null);
                Shell.Run(() => Assert.True(PrjMgr.ExplorerWindow.FindNodeForItem(PrjMgr.CurrentWrkspc.CurrentProject).IsExpanded));
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // After a second project is pasted into the workspace, File > Save
        // All takes the '*' off the workspace node as off the projects' nodes. A
        // change of the workspace's own (a Code dependency) shows its '*' at once, and Save All
        // takes it off.
        [Fact]
        public void WorkspaceNodeLosesItsStarAfterSaveAll()
        {
            string dir = NewFolder("star");
            try
            {
                CyPrjMgmtProject project = NewDesignProject(dir, "Star");
                Select(project);
                Shell.Run(() => Assert.True(Fwk.RaiseCommand(CyCommandIDs.EditCopy)));
                Select(Shell.Run(() => (CyPrjMgmtItem)PrjMgr.CurrentWrkspc));
                Shell.Run(() => Assert.True(Fwk.RaiseCommand(CyCommandIDs.EditPaste)));
                Func<string> root = () => PrjMgr.ExplorerWindow.FindNodeForItem(PrjMgr.CurrentWrkspc).Text;
                Shell.Run(() => Assert.StartsWith("*", root()));
                Shell.Run(() => Assert.True(Fwk.RaiseCommand(CyCommandIDs.FileSaveAll)));
                Assert.Equal("Workspace 'Star' (2 Projects)", Shell.Run(root));

                // Project Dependencies, the other project's Code box alone ticked: only the workspace changes.
                var ui = new Design.DesignUi(Shell);
                Shell.WithDialog<CyDependenciesDialog>(() => Fwk.RaiseCommand(CyPrjMgr.ProjectDependenciesProjectMenuId), dialog =>
                {
                    CyTableViewCell code = ShellFixture.Descendants(dialog).OfType<CyTableView<CyTableViewRowSelector>>()
                        .SelectMany(t => t.Rows.Cast<CyTableViewRow>()).Single(r => new[] { "Star", "Star_Copy_01" }.Contains(((CyTableViewTextCell)r.Cells[0]).Text)).Cells[2];
                    System.Drawing.Rectangle cell = code.ClientBounds();
                    System.Drawing.Point pt = code.OwningTable.PointToScreen(new System.Drawing.Point(cell.Left + cell.Width / 2, cell.Top + cell.Height / 2));
                    ui.MoveTo(pt);
                    ui.Click(pt);
                    Assert.True(((CyTableViewCheckBoxCell)code).Checked);
                    dialog.AcceptButton.PerformClick();
                });
                Shell.Run(() => Assert.False(PrjMgr.CurrentWrkspc.AllProjects.Any(p => p.IsModified)));
                Shell.Run(() => Assert.StartsWith("*", root()));
                Shell.Run(() => Assert.True(Fwk.RaiseCommand(CyCommandIDs.FileSaveAll)));
                Assert.Equal("Workspace 'Star' (2 Projects)", Shell.Run(root));
                Assert.Contains("<wrkspc_dependency ", File.ReadAllText(Shell.Run(() => PrjMgr.CurrentWrkspc.VirtualName)));
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // Edit > Copy and Paste of a file in the explorer, Delete of the copy.
        [Fact]
        public void ExplorerCopiesPastesAndDeletesAFile()
        {
            string dir = NewFolder("edit");
            try
            {
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(dir, "Edit");
                string main = Path.Combine(project.VirtualDirectoryName, "main.c");
                CyPrjMgmtFile mainFile = Shell.Run(() => project.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(main).Value, false));
                Select(mainFile);
                Shell.Run(() => Assert.True(Fwk.RaiseCommand(CyCommandIDs.EditCopy)));
                Select((CyPrjMgmtItem)mainFile.Parent);
                Shell.Run(() => Assert.True(Fwk.RaiseCommand(CyCommandIDs.EditPaste)));
                string copy = Path.Combine(project.VirtualDirectoryName, "main_1.c");
                CyPrjMgmtFile copyFile = Shell.Run(() => project.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(copy).Value, false));
                Assert.NotNull(copyFile);
                Assert.Equal(File.ReadAllText(main), File.ReadAllText(copy));

                Select(copyFile);
                // Delete asks whether to delete the file from disk or only take it out.
                Post(() => Fwk.RaiseCommand(CyCommandIDs.EditDelete));
                WaitUntil(() => project.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(copy).Value, false) == null
                    || Application.OpenForms.Cast<Form>().Any(f => f.Visible && AllControls(f).OfType<Button>().Any(b => b.Text.Replace("&", "") == "Delete")));
                Shell.Run(() =>
                {
                    Form question = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f != Fwk.Form);
                    if (question != null)
                        ButtonOf(question, "Delete").PerformClick();
                });
                WaitUntil(() => project.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(copy).Value, false) == null);
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // Copy and Paste of a project make a second project in the workspace with its own
        // files; Set As Active Project makes it the active one; File > Save As saves it under a
        // new name.
        [Fact]
        public void ProjectIsCopiedPastedSetActiveAndSavedAs()
        {
            string dir = NewFolder("copy");
            try
            {
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(dir, "Orig");
                Select(project);
                Shell.Run(() => Assert.True(Fwk.RaiseCommand(CyCommandIDs.EditCopy)));
                Select(Shell.Run(() => (CyPrjMgmtItem)PrjMgr.CurrentWrkspc));
                Shell.Run(() => Assert.True(Fwk.RaiseCommand(CyCommandIDs.EditPaste)));
                CyPrjMgmtProject pasted = Shell.Run(() => PrjMgr.CurrentWrkspc.AllProjects.Single(p => p != project));
                Shell.Run(() =>
                {
                    Assert.Equal("Orig_Copy_01", pasted.DisplayName);
                    Assert.All(pasted.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories), f => Assert.StartsWith(pasted.VirtualDirectoryName, f.VirtualName));
                });

                Select(pasted);
                Shell.Run(() =>
                {
                    Assert.True(Fwk.RaiseCommand(CyPrjMgr.SetAsActivePrjId));
                    Assert.Same(pasted, PrjMgr.CurrentWrkspc.CurrentProject);
                });
                Select(project);
                Post(() => Fwk.RaiseCommand(CyCommandIDs.FileSaveAs));
                Form saveAs = WaitForForm(f => AllControls(f).OfType<Button>().Any(b => b.Text == "Save"));
                Shell.Run(() =>
                {
                    AllControls(saveAs).OfType<ComboBox>().First(c => c.Text == "Orig").Text = "Renamed";
                    ButtonOf(saveAs, "Save").PerformClick();
                });
                WaitUntil(() => File.Exists(Path.Combine(dir, "Orig", "Renamed.cydsn", "Renamed.cyprj")));
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // Build > Build Workspace stops at the expiry check: the build ends with the expired
        // notice and nothing is built.
        [Fact]
        public void BuildEndsInTheExpiryNotice()
        {
            string dir = NewFolder("build");
            try
            {
                NewDesignProject(dir, "Built");
                CyPrjMgr prjMgr = PrjMgr;
                Assert.True(Shell.Run(() => Fwk.RaiseCommand(CyPrjMgr.BuildWrkspcCmdId)));
                WaitUntil(() => !prjMgr.BuildMgr.IsBusy);
                Shell.Run(() =>
                {
                    Assert.Contains(prjMgr.NoticeSet.Msgs, m => m.MsgType == CyStsMsgType.ERROR && (m.MsgSummary ?? "").Contains("This build is expired"));
                    Assert.Empty(Directory.GetFiles(dir, "*.elf", SearchOption.AllDirectories));
                    Assert.Empty(Directory.GetFiles(dir, "*.hex", SearchOption.AllDirectories));
                });
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // A build asked for while another runs is refused, and the running one keeps the
        // manager busy, so a third request is refused too.
        [Fact]
        public void RefusedBuildLeavesTheRunningOneBusy()
        {
            var mgr = new CyBuildManager();
            mgr.IsBusy = true;
            var none = new System.Collections.Generic.List<CyPair<ICyBuildable, System.Collections.Generic.IEnumerable<CyBuildContext>>>();
            Assert.False(mgr.Build<object>(none, (s, t) => { }, null).IsOk);
            Assert.True(mgr.IsBusy);
            Assert.False(mgr.Build<object>(none, (s, t) => { }, null).IsOk);
        }

        // A toolchain set through the build settings marks the project modified only when it
        // changes; the memory sizes of the startup values are in KB under _KB and in bytes
        // under _BYTES.
        [Fact]
        public void ProjectMarksAToolchainChangeAndGivesMemoryInKilobytes()
        {
            string dir = NewFolder("toolchain");
            try
            {
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(dir, "Tools", "NRL4025SXI-28");
                Shell.Run(() =>
                {
                    var props = (ICyPrjMgmtItemProperties)project;
                    project.pvt_SetModFlag = false;
                    props.SetToolChainID(project.ToolchainID);
                    Assert.False(project.IsModified);
                    Assert.NotEqual(NorleNo.Common.ProjMgmt.Toolchains.CyToolchainMgr.TOOLCHAIN_GUID_ARM_IAR_GENERIC, project.ToolchainID);
                    props.SetToolChainID(NorleNo.Common.ProjMgmt.Toolchains.CyToolchainMgr.TOOLCHAIN_GUID_ARM_IAR_GENERIC);
                    Assert.True(project.IsModified);

                    var values = project.GetStartupValues();
                    Assert.Equal("16", values["FLASH_KB"]);
                    Assert.Equal("16384", values["FLASH_BYTES"]);
                    Assert.Equal("0.5", values["EEPROM_KB"]);
                    Assert.Equal("512", values["EEPROM_BYTES"]);
                });
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // Project > Device Selector changes the device of an existing project.
        [Fact]
        public void DeviceSelectorChangesTheDeviceOfAProject()
        {
            string dir = NewFolder("migrate");
            try
            {
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(dir, "Migrate", "NRL4014SXI-28");
                Post(() => Fwk.RaiseCommand(CyPrjMgr.DeviceSelectorPrjMenuCommandId));
                ChooseDevice("NRL4025SXI-28");
                WaitUntil(() => project.SelectedDevice.PartNumber == "NRL4025SXI-28");
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // Project > Build Settings shows the tree of settings with its labels, and OK, Apply
        // and Cancel inside the dialog; Project Dependencies lists the projects by name.
        [Fact]
        public void BuildSettingsAndDependenciesShowTheirItems()
        {
            string dir = NewFolder("settings");
            try
            {
                NewDesignProject(dir, "Settings");
                Post(() => Fwk.RaiseCommand(CyPrjMgr.BuildSettingsProjectMenuId));
                Form dialog = WaitForForm(f => f is CyBuildSettingsDialog);
                Shell.Run(() =>
                {
                    foreach (string text in new[] { "OK", "Apply", "Cancel" })
                        Assert.True(dialog.ClientRectangle.Contains(dialog.PointToClient(ButtonOf(dialog, text).PointToScreen(new System.Drawing.Point(1, 1)))));
                    CyTreeView tree = AllControls(dialog).OfType<CyTreeView>().First();
                    CyTreeNode root = tree.Nodes.Cast<CyTreeNode>().Single();
                    Assert.Equal("Settings", root.Text);
                    CyTreeNode[] children = root.Nodes.Cast<CyTreeNode>().ToArray();
                    Assert.Contains(children, n => n.Text == "ARM GCC Generic");
                    // Each label has its own row.
                    Assert.Equal(children.Length, children.Select(n => n.Bounds.Top).Distinct().Count());
                    ButtonOf(dialog, "Cancel").PerformClick();
                });
                WaitClosed(dialog);

                Post(() => Fwk.RaiseCommand(CyPrjMgr.ProjectDependenciesProjectMenuId));
                Form deps = WaitForForm(f => f is CyDependenciesDialog);
                Shell.Run(() =>
                {
                    Assert.Contains(AllControls(deps).OfType<ComboBox>().SelectMany(c => c.Items.Cast<object>()), i => i.ToString() == "Settings");
                    ButtonOf(deps, "Cancel").PerformClick();
                });
                WaitClosed(deps);
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // Project Dependencies opens on the first project when the focused one is not in the
        // workspace, and on an empty workspace with no project at all (its build order too).
        [Fact]
        public void DependenciesDialogOpensWithoutAProjectOfTheWorkspaceInFocus()
        {
            string dir = NewFolder("nofocus");
            try
            {
                CyPrjMgmtProject other = NewDesignProject(dir, "Other");
                CyPrjMgmtProject project = NewDesignProject(dir, "Shown");
                Shell.Run(() =>
                {
                    Assert.DoesNotContain(other, PrjMgr.CurrentWrkspc.AllProjects);
                    using (var dialog = new CyDependenciesDialog(PrjMgr.CurrentWrkspc, other))
                        Assert.Same(project, AllControls(dialog).OfType<ComboBox>().Single().SelectedItem);
                });
                Shell.RunAcceptingQuestions(() =>
                {
                    NorleNo.JalneMex.ICyAutoPmWks wks;
                    Assert.True(Fwk.AutomationApp.ProjectManager.CreateNewEmptyWks(new NorleNo.JalneMex.CyAutoPmNewWksInfo("Empty", NewFolder("emptywks")), out wks).IsOk);
                });
                Shell.Run(() =>
                {
                    Assert.Empty(PrjMgr.CurrentWrkspc.AllProjects);
                    using (var dialog = new CyDependenciesDialog(PrjMgr.CurrentWrkspc, null))
                    {
                        dialog.SelectedPage = dialog.BuildOrderPage;
                        Assert.Null(AllControls(dialog).OfType<ComboBox>().Single().SelectedItem);
                    }
                });
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // Default dependencies set twice without the built-in libraries list each of them once
        // as unused.
        [Fact]
        public void DroppedBuiltInDependencyIsListedOnceAsUnused()
        {
            Shell.Run(() =>
            {
                var settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
                string[] comp = settings.DefaultComponentDependencies, code = settings.DefaultCodeDependencies, unused = settings.DefaultUnusedDependencies,
                    builtIns = settings.InstalledDefaultDependencies;
                try
                {
                    settings.InstalledDefaultDependencies = new[] { Path.Combine(NewFolder("deps"), "Lib.cylib", "Lib.cyprj") };
                    var auto = new CyAutoPmSettings(Fwk);
                    auto.SetDefaultDependencies(new System.Collections.Generic.List<NorleNo.JalneMex.CyAutoPmPrjDep>());
                    auto.SetDefaultDependencies(new System.Collections.Generic.List<NorleNo.JalneMex.CyAutoPmPrjDep>());
                    string[] now = settings.DefaultUnusedDependencies;
                    Assert.Equal(now.Distinct(StringComparer.OrdinalIgnoreCase).Count(), now.Length);
                    Assert.Contains(settings.InstalledDefaultDependencies[0], now, StringComparer.OrdinalIgnoreCase);
                }
                finally
                {
                    settings.DefaultComponentDependencies = comp;
                    settings.DefaultCodeDependencies = code;
                    settings.DefaultUnusedDependencies = unused;
                    settings.InstalledDefaultDependencies = builtIns;
                }
            });
        }

        // A project set to depend on itself is refused (the walks of the dependency
        // map would recurse through the entry without end).
        [Fact]
        public void ProjectCannotDependOnItself()
        {
            string dir = NewFolder("selfdep");
            try
            {
                CyPrjMgmtProject project = NewDesignProject(dir, "Self");
                Shell.Run(() =>
                {
                    var auto = (NorleNo.JalneMex.ICyAutoPmPrj)project.CreateAutomationPrjMgmtItemProxy();
                    NorleNo.JalneMex.CyAutoErr err = auto.SetUserDependencies(new System.Collections.Generic.List<NorleNo.JalneMex.CyAutoPmPrjDep>
                        { new NorleNo.JalneMex.CyAutoPmPrjDep(project.VirtualName, true, false) });
                    Assert.False(err.IsOk);
                });
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // A project renamed to the name of another project in the dependency map is refused,
        // and the other project keeps its dependencies.
        [Fact]
        public void RenameOntoAnotherProjectKeepsItsDependencies()
        {
            var map = new CyProjectDependencyMap(CyPrjMgmtDependencyType.Code);
            Assert.True(map.AddProject("A", new[] { "Lib" }).IsOk);
            Assert.True(map.AddProject("B", new[] { "Other" }).IsOk);
            Assert.False(map.RenameProject("A", "B").IsOk);
            Assert.True(map.IsDependentOn("B", "Other"));
            Assert.True(map.IsDependentOn("A", "Lib"));
        }
    }
}
