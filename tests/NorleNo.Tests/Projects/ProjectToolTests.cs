using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Projects
{
    // J23-J29 and the output window's build pane: export to an IDE, the example browser, the
    // project manager's options pages.
    [Collection("Shell")]
    public class ProjectToolTests : ProjectSteps
    {
        public ProjectToolTests(ShellFixture shell) : base(shell) { }

        // J23: Project > Export to IDE to each target, from the IDE data the build writes
        // behind its expiry check: a Makefile, an Eclipse project, the IAR connection file;
        // uVision, which this computer lacks, is said to be missing.
        [Fact]
        public void ExportToIdeWritesEachTarget()
        {
            string dir = NewFolder("export");
            try
            {
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(dir, "Exported");
                string prjDir = project.VirtualDirectoryName;
                Shell.Run(() =>
                {
                    // What the build leaves behind the expiry check: the code generation folders
                    // (no generated sources here) and the IDE data file of each build context.
                    Directory.CreateDirectory(Path.Combine(prjDir, "codegentemp"));
                    Directory.CreateDirectory(project.GenArchitectureDir.ToString());
                    foreach (CyBuildContext context in project.GetBuildContexts())
                        Assert.Equal(CyBuildStatus.Succeeded, CyIdeLibProjectBuildMgr.GenerateIdeXmlFile(project, context));
                });
                const string done = "The export has successfully completed.";
                Assert.Equal(done, Export("Makefile"));
                Assert.True(File.Exists(Shell.Run(() => NorleNo.Common.ProjMgmt.IDE.Make.CyMakefileWriter.GetMakeFile(project))));
                Assert.Equal(done, Export("Eclipse"));
                Assert.Contains("<File BuildType=\"UNKNOWN\" Toolchain=\"\">.cproject</File>", File.ReadAllText(Path.Combine(prjDir, "Export", "PrivoNoCreatorExportIDE.xml")));
                Assert.Equal(done, Export("IAR Embedded Workbench"));
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(prjDir, "Export"), "*.ipcf"));
                Assert.Equal("The export has failed. \u00b5Vision was not found on this computer.", Export("\u00b5Vision"));
            }
            finally
            {
                CloseWorkspace();
            }
        }

        /// <summary>Project > Export to IDE for the active project: the result the wizard shows.</summary>
        private string Export(string ide)
        {
            Post(() => Fwk.RaiseCommand(CyPrjMgr.IdeExportProjectMenuCommandId));
            // Code generation first: it ends in the expiry notice, and the export goes on.
            Form question = WaitForForm(f => f.Modal && f.GetType().Name != "CyIDEWizard");
            Shell.Run(() => ButtonOf(question, "Yes").PerformClick());
            Form wizard = WaitForForm(f => f.GetType().Name == "CyIDEWizard");
            try
            {
                Shell.Run(() =>
                {
                    AllControls(wizard).OfType<RadioButton>().Single(b => b.Visible && b.Text == ide).Checked = true;
                    for (int page = 0; page < 8 && !AllControls(wizard).OfType<Button>().Any(b => b.Visible && b.Text.Replace("&", "") == "Export"); page++)
                    {
                        // The pack is made, not installed into uVision (which this computer lacks).
                        foreach (CheckBox install in AllControls(wizard).OfType<CheckBox>().Where(c => c.Visible && c.Text.StartsWith("Install")))
                            install.Checked = false;
                        ButtonOf(wizard, "Next >").PerformClick();
                    }
                    ButtonOf(wizard, "Export").PerformClick();
                });
                CyTableViewBase results = Shell.Run(() => AllControls(wizard).OfType<CyTableViewBase>().Single(t => t.Visible));
                Func<string> last = () => results.Rows.Count == 0 ? "" : results.Rows[results.Rows.Count - 1].Cells[0].Value as string ?? "";
                WaitUntil(() => last().StartsWith("The export has"));
                return Shell.Run(() =>
                {
                    string result = last();
                    AllControls(wizard).OfType<CheckBox>().ToList().ForEach(c => c.Checked = false);
                    ButtonOf(wizard, "Finish").PerformClick();
                    return result;
                });
            }
            finally
            {
                Shell.Run(() => { if (!wizard.IsDisposed && wizard.Visible) wizard.Close(); });
            }
        }

        // J26: File > Example Project lists the example shipped in examples/sampleprojects; a
        // Create Project on it goes through the new project wizard and makes a project of it.
        [Fact]
        public void ExampleProjectOpensFromTheBrowser()
        {
            string dir = NewFolder("example");
            try
            {
                Shell.Run(() => CyApp.AquireSettings<NorleNo.Common.ProjMgmt.GUI.Properties.CyNewProjectDialogSettings>().DefaultLocation = dir);
                Post(() => Fwk.RaiseCommand(CyPrjMgr.ExampleDesignId));
                Form browser = WaitForForm(f => f.GetType().Name == "CyExamplePrjBrowser");
                Shell.Run(() =>
                {
                    TreeView list = AllControls(browser).OfType<TreeView>().Single();
                    TreeNode example = list.Nodes.Cast<TreeNode>().Single(n => n.Text == "EmptyDesign");
                    // Under the filter box, not covered by it.
                    Assert.True(AllControls(browser).OfType<TextBox>().All(t => !t.Bounds.IntersectsWith(list.Bounds) || t.Parent != list.Parent));
                    list.SelectedNode = example;
                });
                Post(() => ButtonOf(browser, "Create Project").PerformClick());
                Form wizard = WaitForForm(f => f is NorleNo.Common.Base.Dialogs.CyWizard<NorleNo.Common.ProjMgmt.GUI.CyNewPrjWizardData>);
                Shell.Run(() => ButtonOf(wizard, "Next >").PerformClick());
                Shell.Run(() => ButtonOf(wizard, "Next >").PerformClick());
                Shell.Run(() =>
                {
                    AllControls(wizard).OfType<TreeView>().Single(t => t.Visible).SelectedNode =
                        AllControls(wizard).OfType<TreeView>().Single(t => t.Visible).Nodes.Cast<TreeNode>().Single(n => n.Text == "EmptyDesign");
                    ButtonOf(wizard, "Next >").PerformClick();
                });
                Shell.Run(() => ButtonOf(wizard, "Finish").PerformClick());
                WaitClosed(wizard);
                WaitUntil(() => PrjMgr.CurrentWrkspc != null && PrjMgr.CurrentWrkspc.CurrentProject != null);
                Shell.Run(() =>
                {
                    var project = (CyPrjMgmtProjectPrivoNoExe)PrjMgr.CurrentWrkspc.CurrentProject;
                    Assert.Equal("NRL4014SXI-28", project.SelectedDevice.PartNumber);
                    Assert.StartsWith(dir, project.VirtualDirectoryName);
                    Assert.True(File.Exists(Path.Combine(project.VirtualDirectoryName, "main.c")));
                });
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // J29: Tools > Options > Project Manager > ARM has one row for each generic ARM toolchain.
        [Fact]
        public void ArmOptionsPageNamesEachToolchainOnce()
        {
            Shell.WithDialog<CyOptionsDialog>(() => Fwk.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
            {
                TreeView tree = AllControls(dialog).OfType<TreeView>().Single();
                TreeNode projects = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == CyPrjMgmtResource.PrjMgmtPluginName);
                tree.SelectedNode = projects.Nodes.Cast<TreeNode>().Single(n => n.Text == "ARM");
                string[] labels = AllControls(dialog).OfType<Label>().Where(l => l.Visible && l.Text.StartsWith("ARM ")).Select(l => l.Text).ToArray();
                Assert.Single(labels, "ARM MDK Generic:");
                Assert.Equal(labels.Length, labels.Distinct().Count());
                ButtonOf(dialog, "Cancel").PerformClick();
            });
        }

        // J5: Output's "Show output from" shows the build pane when Build is chosen.
        [Fact]
        public void OutputShowsTheBuildPane()
        {
            Shell.Run(() =>
            {
                CyCommandID category = CyCommandID.ObtainID("Output", "Category");
                var choice = (CyComboBoxCommand)Fwk.GetCommand(category);
                int build = choice.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf("Build");
                Assert.True(build >= 0);
                int shown = choice.SelectedIndex;
                choice.SelectedIndex = build;
                Assert.True(Fwk.RaiseCommand(category));
                CyPrjMgr.BuildStsMsgWriter.WriteLine("Build pane test line");
                string text;
                Fwk.AutomationApp.OutputWindow.GetAllText(out text);
                choice.SelectedIndex = shown;
                Fwk.RaiseCommand(category);
                Assert.Contains("Build pane test line", text);
            });
        }
    }
}
