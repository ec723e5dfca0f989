/*
 * Drives the running program through the shared shell fixture as a user would, covering IDE
 * export, pack output, component export and import, the example browser, bundle archiving, option
 * pages, templates and the output window. A step that opens a modal form is started with Post,
 * which leaves the test thread free to find that form with WaitForForm and work on it inside
 * Shell.Run. Each test that makes a project makes it in a fresh temp folder and closes the
 * workspace in finally. Tests that switch the explorer to Components view switch it back to Source
 * there as well. The Export and AddComponentItem helpers wrap the export wizard and the Add
 * Component Item dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.IDE.CmsisPack;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Projects
{
    // The project's tools and the output window's build pane: export to an IDE, the example browser, the
    // project manager's options pages.
    [Collection("Shell")]
    public class ProjectToolTests : ProjectSteps
    {
        public ProjectToolTests(ShellFixture shell) : base(shell) { }

        // Project > Export to IDE to each target, from the IDE data the build writes
        // behind its expiry check: a Makefile, an Eclipse project, the IAR connection file;
        // uVision, which this computer lacks, is said to be missing.
        [Fact]
        public void ExportToIdeWritesEachTarget()
        {
            // A uniquely named temp folder, so runs and tests never share project files.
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
                    // Every build context's IDE data file must generate with Succeeded, so a
                    // failure here shows up before any export is tried.
                    foreach (CyBuildContext context in project.GetBuildContexts())
                        Assert.Equal(CyBuildStatus.Succeeded, CyIdeLibProjectBuildMgr.GenerateIdeXmlFile(project, context));
                });
                // Export returns the text of the last row in the wizard's result table, so the
                // first three targets must each end on this exact message.
                const string done = "The export has successfully completed.";
                Assert.Equal(done, Export("Makefile"));
                Assert.True(File.Exists(Shell.Run(() => NorleNo.Common.ProjMgmt.IDE.Make.CyMakefileWriter.GetMakeFile(project))));
                Assert.Equal(done, Export("Eclipse"));
                // The .cproject target is checked through the export listing file, which must name
                // .cproject with an UNKNOWN build type and an empty toolchain.
                Assert.Contains("<File BuildType=\"UNKNOWN\" Toolchain=\"\">.cproject</File>", File.ReadAllText(Path.Combine(prjDir, "Export", "PrivoNoCreatorExportIDE.xml")));
                Assert.Equal(done, Export("IAR Embedded Workbench"));
                // This target must leave at least one .ipcf connection file in the Export folder.
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(prjDir, "Export"), "*.ipcf"));
                Assert.Equal("The export has failed. \u00b5Vision was not found on this computer.", Export("\u00b5Vision"));
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // Export to IDE, CMSIS pack: a device pack of two examples names each condition once, and the
        // flash algorithm list of flm.ini skips a trailing ';' and keeps an SFLASH algorithm of a
        // device without that block.
        [Fact]
        public void CmsisPackListsEachConditionAndAlgorithmOnce()
        {
            string dir = NewFolder("pack");
            try
            {
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(dir, "Pack");
                var pdsc = new StringWriter();
                Shell.Run(() =>
                {
                    // Disposing the XmlWriter flushes it, so the whole pdsc is in the StringWriter
                    // before it is read.
                    using (var xml = System.Xml.XmlWriter.Create(pdsc))
                        CyPackXmlGenerator.GeneratePdsc(xml, new CyPackName("Galdenia", "Dfp", 1, 0, 0),
                            new[] { "ExA", "ExB" }.Select(n => new CyReadOnlyPair<string, CyPackName>(project.VirtualName, new CyPackName("Galdenia", n, 1, 0, 0))).ToList(),
                            new CyDfpKit[0]);
                });
                // Two example packs are generated from the same project, which is the case where a
                // condition could be written twice.
                string[] ids = System.Xml.Linq.XDocument.Parse(pdsc.ToString()).Descendants("condition").Select(c => (string)c.Attribute("id")).ToArray();
                Assert.Contains("ARM GCC Generic", ids);
                // The ids are distinct only if every id appears once. For example, [a, b, a] gives
                // 3 against 2 and fails.
                Assert.Equal(ids.Length, ids.Distinct().Count());

                // From "A.FLM; B.FLM[SFLASH];", the trailing ';' must add no empty entry, and the
                // bracketed SFLASH tag must be dropped from the path. That leaves exactly A.FLM
                // then B.FLM.
                string[] flms = Shell.Run(() => CyFlmFile.ParseFlmEntry("PrivoNo 4", project.SelectedDevice, "A.FLM; B.FLM[SFLASH];", null).Select(f => f.FilePath).ToArray());
                Assert.Equal(new[] { "A.FLM", "B.FLM" }, flms);
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // The default filters' [MPU] and [FPU] templates follow the device's own MPU and FPU
        // settings, here a device with an MPU and no FPU.
        [Fact]
        public void PackFiltersFollowTheDevicesMpuAndFpu()
        {
            Shell.Run(() =>
            {
                var device = NorleNo.Common.Db.DeviceDb.Catalog.CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice("NRL4014SXI-28");
                // MemoryProtection is set through reflection on the shared catalog device. The
                // finally block sets it back to false, so later tests see that device without an
                // MPU.
                var mpu = typeof(NorleNo.Common.Db.DeviceDb.Catalog.CyDcDeviceParams).GetProperty("MemoryProtection");
                // A precondition: the device has no FPU, so the [FPU] template is expected to
                // resolve to NO_FPU.
                Assert.Equal("none", device.DeviceParams.FloatingPoint);
                mpu.SetValue(device.DeviceParams, true);
                try
                {
                    var filters = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>
                    {
                        new System.Collections.Generic.KeyValuePair<string, string>("Dmpu", "[MPU]"),
                        new System.Collections.Generic.KeyValuePair<string, string>("Dfpu", "[FPU]"),
                    };
                    // ApprovedFilters is keyed by filter name and holds what each template
                    // resolved to for this device.
                    var approved = new NorleNo.Common.ProjMgmt.PDL.CyPdscApprovedItems(filters, new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>(), device, null, null);
                    Assert.Equal(new[] { "MPU" }, approved.ApprovedFilters["Dmpu"]);
                    Assert.Equal(new[] { "NO_FPU" }, approved.ApprovedFilters["Dfpu"]);
                }
                finally
                {
                    mpu.SetValue(device.DeviceParams, false);
                }
            });
        }

        // A pack project's target keeps its FPU, endian and MPU settings when it is written out.
        [Fact]
        public void PackTargetWritesItsFpuEndianAndMpu()
        {
            // Everything but the part number and the three enums is null. Only the written
            // attributes are checked.
            var target = new NorleNo.Common.ProjMgmt.PDL.ObnoVik.TargetType(null, null, null, null, null, "NRL4014SXI-28", null,
                NorleNo.Common.ProjMgmt.PDL.ObnoVik.DfpuEnum.NO_FPU, NorleNo.Common.ProjMgmt.PDL.ObnoVik.DendianEnum.LITTLE, NorleNo.Common.ProjMgmt.PDL.ObnoVik.DmpuEnum.MPU);
            var xml = new StringWriter();
            using (var writer = System.Xml.XmlWriter.Create(xml))
                target.GenerateXml("target", writer);
            var element = System.Xml.Linq.XElement.Parse(xml.ToString());
            // LITTLE is written as "Little-endian", while NO_FPU and MPU keep their enum names.
            Assert.Equal(new[] { "NO_FPU", "Little-endian", "MPU" }, new[] { "Dfpu", "Dendian", "Dmpu" }.Select(a => (string)element.Attribute(a)).ToArray());
        }

        // Add Component Item makes a component whose schematic places And2 from the
        // catalog; its context menu's Export Component > To New Archive writes a .cycomp;
        // Import Component from that archive puts the component, schematic and all, into the
        // project of another workspace.
        [Fact]
        public void ComponentIsExportedAndImported()
        {
            string dir = NewFolder("component");
            // The archive goes into the test's own temp folder, which outlives both workspaces in
            // this test.
            string archive = Path.Combine(dir, "Counter.cycomp");
            try
            {
                CyPrjMgmtProjectPrivoNoExe source = NewDesignProject(dir, "Source");
                // Components view is chosen before any selection. The finally block restores
                // Source view for later tests.
                Shell.Run(() => PrjMgr.ExplorerWindow.SelectedWrkspcViewMode = NorleNo.Common.ProjMgmt.GUI.CyWrkspcViewMode.Components);
                Select(source);
                // Project > Add Component Item (its context menu twin exists once a menu is built).
                AddComponentItem("Schematic");
                // Single also proves that the Add Component Item step made exactly one
                // Component01.
                CyPrjMgmtComponent component = Shell.Run(() => source.AllItems<CyPrjMgmtComponent>(SearchOption.AllDirectories).Single(c => c.DisplayName == "Component01"));
                var ui = new Design.DesignUi(Shell);
                // The new component's schematic is the one open document whose name ends in
                // Component01.cysch.
                var schematic = Shell.Run(() => (NorleNo.Gde.Schematic.CySchematicDocument)Fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName.EndsWith("Component01.cysch")));
                // The drop point is given in the canvas's client coordinates, (300, 200), and
                // converted to screen coordinates.
                ui.DropFromCatalog("And2", ui.ScreenOfClient(ui.CanvasOf(schematic), new System.Drawing.Point(300, 200)));
                // Save All runs before export so the placed And2 is written to disk.
                Shell.Run(() => Fwk.RaiseCommand(CyCommandIDs.FileSaveAll));
                Select(component);
                // The export command's popup must offer exactly these two subcommands, in this
                // order.
                Assert.Equal(new[] { "To New Archive...", "To Existing Archive..." },
                    Shell.Run(() => ((ActiproSoftware.UIStudio.Bar.BarPopupButtonLink)Fwk.GetCommand(CyPrjMgr.ExportComponentCmdId).CreateCommandLink()).CommandLinks.Cast<ActiproSoftware.UIStudio.Bar.BarCommandLink>().Select(l => l.Text).ToArray()));
                Post(() => Fwk.RaiseCommand(CyPrjMgr.ExportNewComponentCmdId));
                // The save dialog is recognised as any modal form with a visible Save button.
                Form save = WaitForForm(f => f.Modal && AllControls(f).OfType<Button>().Any(b => b.Visible && b.Text.Replace("&", "") == "Save"));
                Shell.Run(() =>
                {
                    // The archive path is typed into the dialog's editable (DropDown style) combo
                    // box.
                    AllControls(save).OfType<ComboBox>().First(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = archive;
                    ButtonOf(save, "Save").PerformClick();
                });
                WaitUntil(() => File.Exists(archive));
                // The source workspace is closed first, so Target is made in a workspace of its
                // own.
                CloseWorkspace();

                CyPrjMgmtProjectPrivoNoExe target = NewDesignProject(dir, "Target");
                Select(target);
                Post(() => Fwk.RaiseCommand(CyPrjMgr.ImportComponentId));
                Form import = WaitForForm(f => f is NorleNo.Common.ProjMgmt.GUI.CyImportComponentDialog);
                Shell.Run(() =>
                {
                    AllControls(import).OfType<RadioButton>().Single(r => r.Text == CyPrjMgmtResource.ImportFromArchiveText).Checked = true;
                    // Once the archive option is checked, the path goes into the one enabled,
                    // visible text box.
                    AllControls(import).OfType<TextBox>().Single(t => t.Enabled && t.Visible).Text = archive;
                    ButtonOf(import, "OK").PerformClick();
                });
                // The import finishes asynchronously, so the test waits for the component to
                // appear before reading it.
                WaitUntil(() => target.AllItems<CyPrjMgmtComponent>(SearchOption.AllDirectories).Any(c => c.DisplayName == "Component01"));
                // The .cysch file's VirtualName is a file path, which File.ReadAllText reads
                // below.
                string imported = Shell.Run(() => target.AllItems<CyPrjMgmtComponent>(SearchOption.AllDirectories).Single(c => c.DisplayName == "Component01")
                    .AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories).Single(f => f.VirtualName.EndsWith(".cysch")).VirtualName);
                // The imported schematic must still name And2_v1_0, showing the placed instance
                // came through the archive.
                Assert.Contains("And2_v1_0", File.ReadAllText(imported));
            }
            finally
            {
                Design.DesignUi.Park();
                CloseWorkspace();
                Shell.Run(() => PrjMgr.ExplorerWindow.SelectedWrkspcViewMode = NorleNo.Common.ProjMgmt.GUI.CyWrkspcViewMode.Source);
            }
        }

        // Project > Add Component Item, Symbol Wizard, Create new, then Cancel in the wizard:
        // no error shows, and no component is left in the project or on disk.
        [Fact]
        public void CancelledSymbolWizardLeavesNoComponent()
        {
            string dir = NewFolder("wizard");
            try
            {
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(dir, "Wizard");
                Shell.Run(() => PrjMgr.ExplorerWindow.SelectedWrkspcViewMode = NorleNo.Common.ProjMgmt.GUI.CyWrkspcViewMode.Components);
                Select(project);
                // done becomes true only when the posted menu click returns, and that happens only
                // after every modal form it opened has closed.
                bool done = false;
                Post(() => { MenuItem("Project", CyPrjMgmtResource.CmdTextAddBlockItem).PerformClick(); done = true; });
                Form add = WaitForForm(f => f is NorleNo.Common.ProjMgmt.GUI.CyNewComponentItemDialog);
                Shell.Run(() =>
                {
                    CyTableViewBase rows = AllControls(add).OfType<CyTableViewBase>().First();
                    rows.CurrentCell = rows.GetAllRows(CyTableViewStates.None, CyTableViewStates.None)
                        .SelectMany(r => r.Cells.Cast<CyTableViewCell>()).First(c => (c.Value as string) == "Symbol Wizard");
                    ButtonOf(add, "Create new").PerformClick();
                });
                Form wizard = WaitForForm(f => f is NorleNo.Gde.Symbol.Symbolwizard.CySymbolWizard);
                // done is still false here, so the symbol wizard is running inside the posted
                // click, on top of the Add dialog.
                Assert.False(done);
                Shell.Run(() => ButtonOf(wizard, "Cancel").PerformClick());
                Form shown = null;
                // The wait ends either when the click returns (done) or when some other visible
                // form shows up. That form is captured in shown. Once done is true, the ||
                // short-circuits and shown stays null.
                WaitUntil(() => done || (shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f != Fwk.Form && f != add && f != wizard)) != null);
                // The form's text is taken before it is closed, so a failing assertion can report
                // what the form said.
                string text = shown == null ? null : Shell.Run(() => string.Join(" ", AllControls(shown).Select(c => c.Text)));
                if (shown != null)
                    Shell.Run(() => shown.Close());
                // The assertion comes after the form is closed, so a failure does not leave that
                // form open for later tests.
                Assert.Null(text);
                Assert.DoesNotContain("Component01", Shell.Run(() => project.AllItems<CyPrjMgmtComponent>(SearchOption.AllDirectories).Select(c => c.DisplayName).ToList()));
                // The component must be absent both from the project model and, as a folder, from
                // the disk.
                Assert.False(Directory.Exists(Path.Combine(Shell.Run(() => project.VirtualDirectoryName), "Component01")));
            }
            finally
            {
                CloseWorkspace();
                Shell.Run(() => PrjMgr.ExplorerWindow.SelectedWrkspcViewMode = NorleNo.Common.ProjMgmt.GUI.CyWrkspcViewMode.Source);
            }
        }

        // A component's C# Customizer File (Project > Add Component Item) is compiled with
        // Mono's compiler when the workspace opens again and its source is trusted.
        [Fact]
        public void CustomizerSourceIsBuiltWhenTheWorkspaceOpens()
        {
            string dir = NewFolder("customizer");
            try
            {
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(dir, "Custom");
                // The workspace's name is kept so its Recent Projects entry can be found after
                // closing.
                string wrkspc = Shell.Run(() => PrjMgr.CurrentWrkspc.CanonicalName.ToString());
                Shell.Run(() => PrjMgr.ExplorerWindow.SelectedWrkspcViewMode = NorleNo.Common.ProjMgmt.GUI.CyWrkspcViewMode.Components);
                Select(project);
                // With null, no cell is picked and Create new uses whatever the dialog has
                // selected.
                AddComponentItem(null);
                // Selecting the new component makes the next Add Component Item add the customizer
                // file inside it.
                Select(Shell.Run(() => project.AllItems<CyPrjMgmtComponent>(SearchOption.AllDirectories).Single(c => c.DisplayName == "Component01")));
                AddComponentItem("C# Customizer File");
                Shell.Run(() => Fwk.RaiseCommand(CyCommandIDs.FileSaveAll));
                Shell.RunAcceptingQuestions(() => Fwk.RaiseCommand(CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameCloseWksp)));

                // File > Recent Projects; where it asks whether to trust the project's code: Yes.
                Post(() => MenuItem("File", "Recent Projects").DropDownItems.Cast<ToolStripItem>().First(i => i.Text.EndsWith(wrkspc)).PerformClick());
                // WaitUntil runs this lambda on the UI thread on each poll, every 50 ms for up to
                // 400 polls. Each poll clicks Yes on any modal question it finds, then checks the
                // output window for the customizer's build result.
                WaitUntil(() =>
                {
                    Form trust = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && AllControls(f).OfType<Button>().Any(b => b.Visible && b.Text.Replace("&", "") == "Yes"));
                    if (trust != null)
                        ButtonOf(trust, "Yes").PerformClick();
                    string text;
                    Fwk.AutomationApp.OutputWindow.GetAllText(out text);
                    return text.Contains("Customizer build status: Custom, Build status succeeded.");
                });
            }
            finally
            {
                CloseWorkspace();
                Shell.Run(() => PrjMgr.ExplorerWindow.SelectedWrkspcViewMode = NorleNo.Common.ProjMgmt.GUI.CyWrkspcViewMode.Source);
            }
        }

        /// <summary>Project > Add Component Item: the template of that caption (else the first), Create new.</summary>
        private void AddComponentItem(string template)
        {
            // The menu click opens the modal Add dialog, so it is posted rather than run with
            // Shell.Run.
            Post(() => MenuItem("Project", CyPrjMgmtResource.CmdTextAddBlockItem).PerformClick());
            Form add = WaitForForm(f => f is NorleNo.Common.ProjMgmt.GUI.CyNewComponentItemDialog);
            Shell.Run(() =>
            {
                if (template != null)
                {
                    CyTableViewBase rows = AllControls(add).OfType<CyTableViewBase>().First();
                    // The cell is searched across every row by caption. First throws if no
                    // template has that caption.
                    rows.CurrentCell = rows.GetAllRows(CyTableViewStates.None, CyTableViewStates.None)
                        .SelectMany(r => r.Cells.Cast<CyTableViewCell>()).First(c => (c.Value as string) == template);
                }
                ButtonOf(add, "Create new").PerformClick();
            });
            // Waiting for the dialog to close lets callers look for the new item straight away.
            WaitClosed(add);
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
                    // Next is clicked until an Export button is visible, for at most 8 pages. If
                    // Export never shows, ButtonOf below throws because no button matches.
                    for (int page = 0; page < 8 && !AllControls(wizard).OfType<Button>().Any(b => b.Visible && b.Text.Replace("&", "") == "Export"); page++)
                    {
                        // The pack is made, not installed into uVision (which this computer lacks).
                        foreach (CheckBox install in AllControls(wizard).OfType<CheckBox>().Where(c => c.Visible && c.Text.StartsWith("Install")))
                            install.Checked = false;
                        ButtonOf(wizard, "Next >").PerformClick();
                    }
                    ButtonOf(wizard, "Export").PerformClick();
                });
                // After Export, the result table is the one visible table in the wizard.
                CyTableViewBase results = Shell.Run(() => AllControls(wizard).OfType<CyTableViewBase>().Single(t => t.Visible));
                // last gives the first cell of the table's last row, or "" when the table has no
                // rows or the value is not a string.
                Func<string> last = () => results.Rows.Count == 0 ? "" : results.Rows[results.Rows.Count - 1].Cells[0].Value as string ?? "";
                // The success and failure messages both start with "The export has", so either one
                // ends the wait.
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
                // If an assertion or a wait failed above, the wizard may still be showing. Closing
                // it here keeps later tests from meeting it.
                Shell.Run(() => { if (!wizard.IsDisposed && wizard.Visible) wizard.Close(); });
            }
        }

        // File > Example Project lists the example shipped in examples/sampleprojects; a
        // Create Project on it goes through the new project wizard and makes a project of it.
        [Fact]
        public void ExampleProjectOpensFromTheBrowser()
        {
            string dir = NewFolder("example");
            try
            {
                // The new-project default location is set to the test folder, which the StartsWith
                // check below relies on.
                Shell.Run(() => CyApp.AquireSettings<NorleNo.Common.ProjMgmt.GUI.Properties.CyNewProjectDialogSettings>().DefaultLocation = dir);
                Post(() => Fwk.RaiseCommand(CyPrjMgr.ExampleDesignId));
                Form browser = WaitForForm(f => f.GetType().Name == "CyExamplePrjBrowser");
                Shell.Run(() =>
                {
                    TreeView list = AllControls(browser).OfType<TreeView>().Single();
                    TreeNode example = list.Nodes.Cast<TreeNode>().Single(n => n.Text == "EmptyDesign");
                    // Under the filter box, not covered by it.
                    Assert.True(AllControls(browser).OfType<TextBox>().All(t => !t.Bounds.IntersectsWith(list.Bounds) || t.Parent != list.Parent));
                    // Its buttons show inside the browser, below the list's panel.
                    Button create = ButtonOf(browser, "Create Project");
                    // The Create Project button must lie fully inside the browser's client area.
                    Assert.True(browser.ClientRectangle.Contains(create.Bounds), create.Bounds + " outside " + browser.ClientRectangle);
                    // Among the browser's direct children, only other buttons may overlap the
                    // Create Project button.
                    Assert.True(browser.Controls.Cast<Control>().Where(c => c != create && c.Bounds.IntersectsWith(create.Bounds)).All(c => c is Button), "the button is covered");
                    list.SelectedNode = example;
                });
                // Create Project opens the modal wizard, so the click is posted.
                Post(() => ButtonOf(browser, "Create Project").PerformClick());
                Form wizard = WaitForForm(f => f is NorleNo.Common.Base.Dialogs.CyWizard<NorleNo.Common.ProjMgmt.GUI.CyNewPrjWizardData>);
                // The wizard opens on the names and location; its example page before, on the
                // example chosen in the browser.
                Shell.Run(() => ButtonOf(wizard, "< Back").PerformClick());
                Shell.Run(() =>
                {
                    // If no node is selected, SelectedNode?.Text is null and the equality fails.
                    Assert.Equal("EmptyDesign", AllControls(wizard).OfType<TreeView>().Single(t => t.Visible).SelectedNode?.Text);
                    ButtonOf(wizard, "Next >").PerformClick();
                });
                Shell.Run(() => ButtonOf(wizard, "Finish").PerformClick());
                WaitClosed(wizard);
                WaitUntil(() => PrjMgr.CurrentWrkspc != null && PrjMgr.CurrentWrkspc.CurrentProject != null);
                Shell.Run(() =>
                {
                    var project = (CyPrjMgmtProjectPrivoNoExe)PrjMgr.CurrentWrkspc.CurrentProject;
                    // No device is picked in this test, so the part number checked here comes from
                    // the example itself.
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

        // Project > Archive at Bundle level of a project that uses a library of its
        // workspace, compressed and as a folder: the source workspace's file stays as it was; the
        // archive's workspace file is named after the archive, lists the project and reads its
        // dependency inside the archive.
        [Fact]
        public void BundleArchiveLeavesTheSourceWorkspaceAndNamesItsOwn()
        {
            string dir = NewFolder("bundle");
            try
            {
                // This project uses a different part number from the other tests.
                CyPrjMgmtProjectPrivoNoExe project = NewDesignProject(dir, "PrjA", "NRL4025SXI-28");
                // File > New > Project: a library project added to the current workspace.
                Post(() => Fwk.RaiseCommand(CyPrjMgr.NewProjectId));
                Form newPrj = WaitForForm(f => f is NorleNo.Common.Base.Dialogs.CyWizard<NorleNo.Common.ProjMgmt.GUI.CyNewPrjWizardData>);
                // This caption is matched with its '&' left in, unlike the captions ButtonOf
                // matches.
                Shell.Run(() => AllControls(newPrj).OfType<RadioButton>().Single(r => r.Text == "&Library project").Checked = true);
                Shell.Run(() => ButtonOf(newPrj, "Next >").PerformClick());
                Shell.Run(() => ButtonOf(newPrj, "Next >").PerformClick());
                Shell.Run(() =>
                {
                    // The library is added to the current workspace. Its name goes into the lowest
                    // visible text box on screen.
                    AllControls(newPrj).OfType<ComboBox>().Single(c => c.Visible).SelectedItem = CyWkspAction.AddToCurrentWksp;
                    AllControls(newPrj).OfType<TextBox>().Where(t => t.Visible).OrderBy(t => t.PointToScreen(System.Drawing.Point.Empty).Y).Last().Text = "LibA3";
                    ButtonOf(newPrj, "Finish").PerformClick();
                });
                WaitClosed(newPrj);
                CyPrjMgmtWrkspc wrkspc = Shell.Run(() => PrjMgr.CurrentWrkspc);
                // The workspace must list both projects before the dependency between them can be
                // added.
                WaitUntil(() => wrkspc.AllProjects.Count() == 2);
                Shell.Run(() =>
                {
                    // The dependency runs from PrjA to LibA3, and Save All writes it into the
                    // workspace file.
                    Assert.True(wrkspc.AddCodeDependency(project.VirtualName, wrkspc.AllProjects.Single(p => p.DisplayName == "LibA3").VirtualName).IsOk);
                    Fwk.RaiseCommand(CyCommandIDs.FileSaveAll);
                });
                // The source workspace's text is captured after saving. It is compared after each
                // archive run to show that archiving left that file unchanged.
                string source = File.ReadAllText(wrkspc.VirtualName);
                string archives = Path.Combine(dir, "PrjA", "Archive");
                // The first run makes a zip and the second makes a folder, each at Bundle level.
                foreach (bool compress in new[] { true, false })
                {
                    Select(project);
                    Post(() => Fwk.RaiseCommand(CyPrjMgr.ArchiveProjectId));
                    Form wizard = WaitForForm(f => f is NorleNo.Common.ProjMgmt.GUI.CyArchivingWizard);
                    Shell.Run(() =>
                    {
                        AllControls(wizard).OfType<RadioButton>().Single(r => r.Text.Replace("&", "") == "Bundle").Checked = true;
                        AllControls(wizard).OfType<CheckBox>().Single(c => c.Text.Replace("&", "") == "Compress Archive (zip)").Checked = compress;
                        ButtonOf(wizard, "Archive").PerformClick();
                    });
                    // The OK button showing signals that archiving has finished.
                    WaitUntil(() => AllControls(wizard).OfType<Button>().Any(b => b.Visible && b.Text == "OK"));
                    Shell.Run(() =>
                    {
                        string result = AllControls(wizard).OfType<RichTextBox>().Single().Text;
                        Assert.True(result.StartsWith(CyPrjMgmtResource.Archiver_ResultsSucceeded), result);
                        ButtonOf(wizard, "OK").PerformClick();
                    });
                    WaitClosed(wizard);
                    Assert.Equal(source, File.ReadAllText(wrkspc.VirtualName));
                }
                // Both take the first free name, the zip's and the folder's.
                const string name = "PrjA.Bundle01";
                string zipped;
                // The workspace file is read from the entry name/name.cywrk inside the zip.
                using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(archives, name + ".zip")))
                using (var reader = new StreamReader(zip.GetInputStream(zip.GetEntry(name + "/" + name + ".cywrk"))))
                    zipped = reader.ReadToEnd();
                foreach (string archive in new[] { zipped, File.ReadAllText(Path.Combine(archives, name, name + ".cywrk")) })
                {
                    // Both copies, including the one inside the zip, must give the archive's name
                    // and the folder archive's .cywrk path as persistent.
                    Assert.Contains(string.Format("name=\"{0}\" persistent=\"{1}\"", name, Path.Combine(archives, name, name + ".cywrk")), archive);
                    // Carriage returns are removed so the check holds whatever line endings were
                    // written. The project is listed by its relative path.
                    Assert.Contains("<projects>\n<v>PrjA.cydsn/PrjA.cyprj</v>\n</projects>", archive.Replace("\r", ""));
                    // The dependency must be recorded with paths relative to the archive.
                    Assert.Contains("<wrkspc_dependency project=\"PrjA.cydsn/PrjA.cyprj\" dependency=\"LibA3.cylib/LibA3.cyprj\" />", archive);
                }
            }
            finally
            {
                CloseWorkspace();
            }
        }

        // Tools > Options > Project Manager > ARM has one row for each generic ARM toolchain.
        [Fact]
        public void ArmOptionsPageNamesEachToolchainOnce()
        {
            // WithDialog opens the options dialog through the Tools Options command and runs the
            // checks on it.
            Shell.WithDialog<CyOptionsDialog>(() => Fwk.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
            {
                TreeView tree = AllControls(dialog).OfType<TreeView>().Single();
                TreeNode projects = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == CyPrjMgmtResource.PrjMgmtPluginName);
                tree.SelectedNode = projects.Nodes.Cast<TreeNode>().Single(n => n.Text == "ARM");
                string[] labels = AllControls(dialog).OfType<Label>().Where(l => l.Visible && l.Text.StartsWith("ARM ")).Select(l => l.Text).ToArray();
                // This overload requires exactly one label equal to the given text.
                Assert.Single(labels, "ARM MDK Generic:");
                // Each label beginning with "ARM " must appear once.
                Assert.Equal(labels.Length, labels.Distinct().Count());
                ButtonOf(dialog, "Cancel").PerformClick();
            });
        }

        // CyMyTemplatesLocationSettings: File > New > Project lists a template of the
        // My Templates location whose name holds a dot, "Blinky.v2.cydsn" with "Blinky.v2.cyprj".
        [Fact]
        public void TemplateWithADotInItsNameIsListed()
        {
            string dir = NewFolder("templates");
            // The template folder and its .cyprj carry a dot inside the name, which the test
            // expects to be kept whole.
            string template = Path.Combine(dir, "Blinky.v2.cydsn");
            Directory.CreateDirectory(template);
            File.WriteAllText(Path.Combine(template, "Blinky.v2.cyprj"), string.Empty);
            // The current My Templates location is saved so the finally block can restore it.
            string location = Shell.Run(() => CyApp.AquireSettings<CyMyTemplatesLocationSettings>().MyTemplatesLocation);
            try
            {
                Shell.Run(() => CyApp.AquireSettings<CyMyTemplatesLocationSettings>().MyTemplatesLocation = dir);
                WaitUntil(() => PrjMgr.IsValid(CyPrjMgr.NewProjectId));
                Post(() => Fwk.RaiseCommand(CyPrjMgr.NewProjectId));
                Form wizard = WaitForForm(f => f is NorleNo.Common.Base.Dialogs.CyWizard<NorleNo.Common.ProjMgmt.GUI.CyNewPrjWizardData>);
                Post(() => ButtonOf(wizard, "Select Device...").PerformClick());
                ChooseDevice("NRL4014SXI-28");
                Shell.Run(() => ButtonOf(wizard, "Next >").PerformClick());
                string listed = Shell.Run(() =>
                {
                    RadioButton mine = AllControls(wizard).OfType<RadioButton>().Single(r => r.Visible && r.Text.Replace("&", "") == "My template");
                    // If the option is disabled, null is returned, and the final equality then
                    // fails after the wizard has been cancelled.
                    if (!mine.Enabled)
                        return null;
                    mine.Checked = true;
                    ButtonOf(wizard, "Next >").PerformClick();
                    var list = AllControls(wizard).OfType<NorleNo.Common.ProjMgmt.GUI.CyMyTemplatesPrjBrowserControl>().Single(c => c.Visible);
                    // The browser must report the whole name before the extension, "Blinky.v2",
                    // not a name cut at its first dot.
                    return list.SelectedProj?.PrjName;
                });
                // The wizard is cancelled before the assertion so it closes whether or not the
                // check passes.
                Shell.Run(() => ButtonOf(wizard, "Cancel").PerformClick());
                WaitClosed(wizard);
                Assert.Equal("Blinky.v2", listed);
            }
            finally
            {
                Shell.Run(() => CyApp.AquireSettings<CyMyTemplatesLocationSettings>().MyTemplatesLocation = location);
            }
        }

        // A uVision project of an 8051 device is given the 8051 debug driver, an ARM device's
        // the ARM one.
        [Fact]
        public void UVisionDriverFollowsTheProcessor()
        {
            Shell.Run(() =>
            {
                // Each processor type must map to its own driver file, with the debugger name in
                // parentheses.
                Assert.EndsWith("cyuvdriver_8051.dll(MiniProg Debugger)", CyUVisionUtils.GetDriverPath(NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessorType.DP8051));
                Assert.EndsWith("cyuvdriver_arm.dll(MiniProg Debugger)", CyUVisionUtils.GetDriverPath(NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessorType.CortexM0));
            });
        }

        // The workspace choices, listed in their drop-down with no workspace open, each show a
        // label of their own.
        [Fact]
        public void WorkspaceChoicesShowDistinctLabels()
        {
            Shell.Run(() =>
            {
                using (var box = new NorleNo.Common.ProjMgmt.Templates.CyWkspActionComboBox())
                {
                    // AddToNewWksp with a null workspace is the no-workspace-open case. The box
                    // must then list exactly two choices with distinct labels.
                    box.SelectedTemplateChangedUpdate(CyWkspAction.AddToNewWksp, null);
                    string[] labels = box.Items.Cast<object>().Select(box.GetItemText).ToArray();
                    Assert.Equal(2, labels.Length);
                    Assert.Equal(labels.Length, labels.Distinct().Count());
                }
            });
        }

        // Output's "Show output from" shows the build pane when Build is chosen.
        [Fact]
        public void OutputShowsTheBuildPane()
        {
            Shell.Run(() =>
            {
                CyCommandID category = CyCommandID.ObtainID("Output", "Category");
                var choice = (CyComboBoxCommand)Fwk.GetCommand(category);
                // IndexOf gives -1 when there is no "Build" entry, which the next assertion
                // rejects.
                int build = choice.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf("Build");
                Assert.True(build >= 0);
                // The selected pane is saved and set back before the assertion, so a failure still
                // leaves the output window as it was.
                int shown = choice.SelectedIndex;
                choice.SelectedIndex = build;
                Assert.True(Fwk.RaiseCommand(category));
                CyPrjMgr.BuildStsMsgWriter.WriteLine("Build pane test line");
                string text;
                // The window's text is read while the Build pane is shown, so it should contain
                // the line just written through the build message writer.
                Fwk.AutomationApp.OutputWindow.GetAllText(out text);
                choice.SelectedIndex = shown;
                Fwk.RaiseCommand(category);
                Assert.Contains("Build pane test line", text);
            });
        }
    }
}
