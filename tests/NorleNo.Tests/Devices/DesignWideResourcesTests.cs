using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.DeviceSelector;
using NorleNo.Device.FitLib.DesignWideResources;
using NorleNo.Device.FitLib.DesignWideResources.Clocks;
using NorleNo.Device.FitLib.DesignWideResources.DMA;
using NorleNo.Device.FitLib.DesignWideResources.Pins;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Schematic;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Devices
{
    // The project's design-wide resources open in their editor from the project's Open DWR
    // command, on a device with EEPROM, for a design holding the system library's pins, interrupt
    // and DMA components placed from the component catalog; each tab takes an edit through its
    // controls, File > Save All writes them, and they are shown again after the workspace is
    // closed and opened.
    [Collection("Shell")]
    public class DesignWideResourcesTests
    {
        private readonly ShellFixture m_shell;
        public DesignWideResourcesTests(ShellFixture shell) { m_shell = shell; }

        /// <summary>Opens the editor and shows the tab of the resource; its controls.</summary>
        private List<Control> ShowTab(string resource)
        {
            WellaTo fwk = m_shell.Framework;
            CyDWREditor editor = fwk.DocumentManager.Documents.OfType<CyDWREditor>().SingleOrDefault();
            if (editor == null)
            {
                // The project's node chosen in the Workspace Explorer, then its Open DWR command.
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                prjMgr.ExplorerWindow.SelectedTree.SelectedNode = prjMgr.ExplorerWindow.FindNodeForItem(prjMgr.CurrentWrkspc.CurrentProject);
                // (RaiseCommand's answer is not asserted: commands raised while the editor opens
                // clear the framework's handled flag.)
                fwk.UpdateCommandValidity();
                Assert.True(fwk.GetCommand(CyPrjMgr.OpenDWRContextCmdId).Enabled);
                fwk.RaiseCommand(CyPrjMgr.OpenDWRContextCmdId);
                editor = fwk.DocumentManager.Documents.OfType<CyDWREditor>().Single();
            }
            editor.SelectEditor(resource);
            TabPage page = ShellFixture.Descendants(editor).OfType<TabControl>().First().SelectedTab;
            Assert.Equal(resource, page.Text);
            return ShellFixture.Descendants(page).ToList();
        }

        /// <summary>
        /// The system library's components dragged from the component catalog onto TopDesign,
        /// saved, and the design elaborated.
        /// </summary>
        private void PlaceComponents(CyPrjMgmtProjectPrivoNoExe project, params string[] names)
        {
            WellaTo fwk = m_shell.Framework;
            string top = Directory.GetFiles(project.VirtualDirectoryName, "TopDesign.cysch", SearchOption.AllDirectories).Single();
            var doc = m_shell.Run(() =>
            {
                CyErr err;
                if (!fwk.DocumentManager.IsOpen(top)) Assert.True(fwk.DocumentManager.OpenFile(top, out err), err.Message);
                return (CySchematicDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == top);
            });
            var ui = new Design.DesignUi(m_shell);
            var canvas = ui.CanvasOf(doc);
            for (int i = 0; i < names.Length; i++)
                ui.DropFromCatalog(names[i], ui.ScreenOfClient(canvas, new Point(200 + 150 * i, 200)));
            Design.DesignUi.Park();
            m_shell.Run(() =>
            {
                Assert.Equal(names.Length, doc.Model.Insts.Count());
                fwk.DocumentManager.SaveAll();
            });
            Elaborate(project);
        }

        /// <summary>
        /// The background elaborator's pass over the project, which under a test runner does not
        /// follow the workspace by itself; its clients (the resource models) take the design.
        /// </summary>
        private void Elaborate(CyPrjMgmtProjectPrivoNoExe project)
        {
            m_shell.Run(() =>
            {
                CyErr err;
                string top = Directory.GetFiles(project.VirtualDirectoryName, "TopDesign.cysch", SearchOption.AllDirectories).Single();
                Assert.NotNull(CyBGElaborator.GetAppPlugin().DoFullElaborationAndNotifyClients(project, top, out err));
            });
        }

        private static CyTableViewRow Row(CyTableViewBase table, string name)
        {
            return table.GetAllRows().Single(r => r.Cells[0].Value != null && r.Cells[0].Value.ToString() == name);
        }

        [Fact]
        public void TabsTakeEditsThatAreSavedAndShownAfterReopening()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "Dwr");
            try
            {
                PlaceComponents(project, "cy_pins", "cy_isr", "cy_dma");
                m_shell.Run(() =>
                {
                    // Pins: the pins component goes to P0[2] (typed into its Port cell).
                    CyTableViewBase pins = ShowTab("Pins").OfType<CyTableViewBase>().Single();
                    // Its name is shown: the name column is as wide as the name drawn in its font.
                    CyTableViewColumn name = pins.Columns["Signal"];
                    Assert.Equal("cy_pins_v1_0_1", pins.Rows.Single().Cells[name.Index].Value);
                    Assert.InRange(name.Bounds.Width, TextRenderer.MeasureText("cy_pins_v1_0_1", name.DefaultCellStyle.Font).Width, 2000);
                    pins.Rows.Single().Cells[pins.Columns["Port"].Index].Value = "P0[2]";

                    // Interrupts: the interrupt's priority 1.
                    CyTableViewBase irqs = ShowTab("Interrupts").OfType<CyTableViewBase>().Single();
                    Assert.Equal("cy_isr_v1_0_1", irqs.Rows.Single().Cells[0].Value.ToString());
                    irqs.Rows.Single().Cells[irqs.Columns.Single(c => c.Name.EndsWith("Priority")).Index].Value = "1";

                    // DMA lists the DMA instance (its priority: DmaPriorityChosenIsKeptAfterReopening).
                    Assert.Equal("cy_dma_v1_0_1", ShowTab("DMA").OfType<CyTableViewBase>().Single().Rows.Single().Cells[0].Value.ToString());

                    // Flash security: rows 0 to 15 fully protected.
                    List<Control> flash = ShowTab("Flash Security");
                    // "From row: 0 to 127" becomes 0 to 15.
                    flash.OfType<NumericUpDown>().Single(n => n.Value == n.Maximum).Value = 15;
                    ComboBox level = flash.OfType<ComboBox>().Single();
                    level.SelectedItem = level.Items.Cast<object>().Single(i => i.ToString() == "Full Protection");
                    flash.OfType<Button>().Single(b => b.Text == "Set").PerformClick();

                    // Directives: a new directive's name and value, as the table takes them.
                    CyTableViewBase directives = ShowTab("Directives").OfType<CyTableViewBase>().Single();
                    Assert.True(m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Directive", "Add")));
                    directives.EndEdit();
                    directives.Rows[0].Cells[0].Value = "Timer_1";
                    directives.Rows[0].Cells[2].Value = "U_1";

                    // System: the heap size.
                    CyTableViewBase system = ShowTab("System").OfType<CyTableViewBase>().Single();
                    Row(system, "Heap Size (bytes)").Cells[1].Value = "0x0200";

                    // EEPROM: its image goes into the hex file.
                    ShowTab("EEPROM").OfType<CheckBox>().Single(c => c.Text.StartsWith("Include EEPROM")).Checked = true;
                });

                // Clocks: a design-wide clock of 12 MHz from the Add button's dialog.
                m_shell.Run(() => ShowTab("Clocks"));
                m_shell.WithDialog<DralaLixWideClockDialog>(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Clock", "Add")), dialog =>
                {
                    List<TextBox> boxes = ShellFixture.Descendants(dialog).OfType<TextBox>().ToList();
                    boxes[0].Text = "MyClock";
                    boxes[1].Text = "12";
                    dialog.AcceptButton.PerformClick();
                });

                m_shell.Run(() => Assert.True(m_shell.Framework.RaiseCommand(CyCommandIDs.FileSaveAll)));
                Elaborate(DevicesProject.Reopen(m_shell));

                m_shell.Run(() =>
                {
                    CyTableViewBase pins = ShowTab("Pins").OfType<CyTableViewBase>().Single();
                    Assert.Equal("P0[2]", pins.Rows.Single().Cells[pins.Columns["Port"].Index].Value.ToString());
                    CyTableViewBase irqs = ShowTab("Interrupts").OfType<CyTableViewBase>().Single();
                    Assert.Equal("1", irqs.Rows.Single().Cells[irqs.Columns.Single(c => c.Name.EndsWith("Priority")).Index].Value.ToString());

                    CyTableViewBase clocks = ShowTab("Clocks").OfType<CyTableViewBase>().Single();
                    CyTableViewRow clock = Row(clocks, "Design Wide");
                    Assert.Equal("MyClock", clock.Cells[1].Value.ToString());
                    Assert.Equal("12 MHz", clock.Cells[2].Value.ToString());

                    CyTableViewBase rows = ShowTab("Flash Security").OfType<CyTableViewBase>().Single();
                    Assert.Equal("Full Protection", rows.Rows[0].Cells[15].Value.ToString());
                    Assert.Equal("Unprotected", rows.Rows[1].Cells[0].Value.ToString());

                    CyTableViewBase directives = ShowTab("Directives").OfType<CyTableViewBase>().Single();
                    Assert.Equal(new[] { "Timer_1", "U_1" }, new[] { directives.Rows[0].Cells[0].Value.ToString(), directives.Rows[0].Cells[2].Value.ToString() });

                    CyTableViewBase system = ShowTab("System").OfType<CyTableViewBase>().Single();
                    Assert.Equal("0x0200", Row(system, "Heap Size (bytes)").Cells[1].Value.ToString());

                    Assert.True(ShowTab("EEPROM").OfType<CheckBox>().Single(c => c.Text.StartsWith("Include EEPROM")).Checked);
                });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        [Fact]
        public void DmaPriorityChosenIsKeptAfterReopening()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "Dma");
            try
            {
                PlaceComponents(project, "cy_dma");
                // Priority 2 and then the default, each chosen in the priority drop-down (its item
                // is what the cell takes), marks the resources changed and is shown after reopening.
                foreach (string chosen in new[] { "2", "Default (" })
                {
                    m_shell.Run(() =>
                    {
                        CyTableViewBase dma = ShowTab("DMA").OfType<CyTableViewBase>().Single();
                        var cell = (CyTableViewComboBoxCell)dma.Rows.Single().Cells[dma.Columns["Priority"].Index];
                        cell.Value = cell.Items.Single(i => i.ToString().StartsWith(chosen));
                        Assert.True(m_shell.Framework.DocumentManager.Documents.OfType<CyDWREditor>().Single().IsModified);
                        Assert.True(m_shell.Framework.RaiseCommand(CyCommandIDs.FileSaveAll));
                    });
                    Elaborate(DevicesProject.Reopen(m_shell));
                    m_shell.Run(() =>
                    {
                        CyTableViewBase dma = ShowTab("DMA").OfType<CyTableViewBase>().Single();
                        Assert.StartsWith(chosen, dma.Rows.Single().Cells[dma.Columns["Priority"].Index].Value.ToString());
                    });
                }
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // New priorities given to a DMA table whose priorities are not editable (text cells)
        // leave its rows as they were.
        [Fact]
        public void PrioritiesReplacedOnAReadOnlyDmaTableLeaveItsRows()
        {
            m_shell.Run(() =>
            {
                using (var dma = new CyDMATV(false))
                {
                    dma.SetupColumns();
                    dma.UpdateOrAddRowInfo("dma", new Dictionary<string, object> { { CyDMATV.PriorityColName, "1" } });
                    dma.ReplacePriorities(new List<CyPriority>());
                    Assert.Equal("1", dma.Rows.Single().Cells[dma.Columns[CyDMATV.PriorityColName].Index].Value);
                }
            });
        }

        // A pins instance on P0[3] renamed in Configure (selected on the
        // schematic) and saved is listed on the Pins tab by its new name, once, still on P0[3]
        // and locked (the tab kept the name of an earlier elaboration's copy).
        [Fact]
        public void PinsTabListsARenamedInstanceWithItsAssignment()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "Rename");
            try
            {
                PlaceComponents(project, "cy_pins");
                m_shell.Run(() =>
                {
                    CyTableViewBase pins = ShowTab("Pins").OfType<CyTableViewBase>().Single();
                    pins.Rows.Single().Cells[pins.Columns["Port"].Index].Value = "P0[3]";
                    Assert.True(m_shell.Framework.RaiseCommand(CyCommandIDs.FileSaveAll));
                });
                string top = Directory.GetFiles(project.VirtualDirectoryName, "TopDesign.cysch", SearchOption.AllDirectories).Single();
                var doc = m_shell.Run(() =>
                {
                    CyErr err;
                    Assert.True(m_shell.Framework.DocumentManager.OpenFile(top, out err), err.Message);
                    return (CySchematicDocument)m_shell.Framework.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == top);
                });
                var ui = new Design.DesignUi(m_shell);
                RectangleF shape = m_shell.Run(() => doc.Model.Insts.Single().Shape.EditBounds);
                ui.Click(ui.ScreenOf(ui.CanvasOf(doc), new PointF(shape.X + shape.Width / 2, shape.Y + shape.Height / 2)));
                m_shell.WithDialog<CyParamEditor>(() => m_shell.Framework.RaiseCommand(CyInstShape.ConfigureId), dialog =>
                {
                    ShellFixture.Descendants(dialog).OfType<TextBox>().Single(t => t.Text == "cy_pins_v1_0_1").Text = "MyPin";
                    // OK takes the focus (the name box checks the name as it loses it), then is clicked.
                    Button ok = ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.Text == "OK");
                    Assert.True(ok.Focus());
                    ok.PerformClick();
                });
                Design.DesignUi.Park();
                Assert.Equal("MyPin", m_shell.Run(() => doc.Model.Insts.Single().GetUserGivenName()));
                m_shell.Run(() => Assert.True(m_shell.Framework.RaiseCommand(CyCommandIDs.FileSaveAll)));
                Elaborate(project);
                m_shell.Run(() =>
                {
                    CyTableViewRow row = ShowTab("Pins").OfType<CyTableViewBase>().Single().Rows.Single();
                    Assert.Equal(new[] { "MyPin", "P0[3]", "True" }, new[] { "Signal", "Port", "Locked" }.Select(c => row.Cells[c].Value.ToString()));
                });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // A pin's Port typed into its cell and taken with Return is assigned as the
        // mouse pick is (it ended the program: the Pins table ends the edit while it assigns the
        // pin, and the table then closed the ended edit again).
        [Fact]
        public void PortTypedIntoThePinsTableAndTakenWithReturnIsAssigned()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "Return");
            try
            {
                PlaceComponents(project, "cy_pins");
                CyTableViewBase pins = m_shell.Run(() => ShowTab("Pins").OfType<CyTableViewBase>().Single());
                var ui = new Design.DesignUi(m_shell);
                ui.Click(TableView.TableViewEditTests.At(m_shell, pins, m_shell.Run(() => pins.Rows.Single().Cells["Port"])));
                ShellFixture.Xdo("type", "P1[6]");
                ui.Key("Return");
                m_shell.Run(() =>
                {
                    Assert.False(pins.IsCurrentCellInEditMode);
                    CyTableViewRow row = pins.Rows.Single();
                    Assert.Equal(new[] { "P1[6]", "True" }, new[] { "Port", "Locked" }.Select(c => row.Cells[c].Value.ToString()));
                    Assert.True(m_shell.Framework.DocumentManager.Documents.OfType<CyDWREditor>().Single().IsModified);
                });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // A Port text of several entries, as the Pins table's Port cell takes it: each entry's
        // pads are kept, and an entry not on the device is refused though a later one is good.
        [Fact]
        public void PortTextOfSeveralEntriesGivesTheirPadsOrItsError()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "PortText");
            try
            {
                m_shell.Run(() =>
                {
                    var model = (CyPinModel)project.DWRMgr.GetResourceModel(CyResourceType.Pin);
                    CyErr err;
                    CyPadCollection pads = CyPadCollection.CreateFromPortPinString(model, "P1[5], P1[6]", out err);
                    Assert.True(err.IsOk, err.Message);
                    Assert.Equal("P1[5:6]", pads.ToStringPort);
                    Assert.Null(CyPadCollection.CreateFromPortPinString(model, "P9[0], P1[6]", out err));
                    Assert.True(err.IsNotOk);
                });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // Delete on a selected row of the Directives table removes its directive as
        // Remove Directive does (it removed the row only: the directive was still saved, and a
        // later edit, matched to directives by row position, went to the deleted one).
        // After Delete on the last row, the row left current is not in edit, so a second Delete
        // removes it too.
        [Fact]
        public void DeleteOnADirectiveRowRemovesThatDirective()
        {
            DevicesProject.New(m_shell, "NRL4025SXI-28", "DirDelete");
            try
            {
                CyTableViewBase directives = m_shell.Run(() => { AddDirective("A_1"); AddDirective("B_1"); return AddDirective("C_1"); });
                var ui = new Design.DesignUi(m_shell);
                ui.Click(TableView.TableViewEditTests.At(m_shell, directives, m_shell.Run(() => directives.Rows[2].Cells[2])));
                ui.Key("Escape", "Delete", "Delete");
                m_shell.Run(() =>
                {
                    directives.Rows[0].Cells[2].Value = "U_1";
                    Assert.True(m_shell.Framework.RaiseCommand(CyCommandIDs.FileSaveAll));
                });
                DevicesProject.Reopen(m_shell);
                m_shell.Run(() => Assert.Equal(new[] { "A_1 U_1" },
                    ShowTab("Directives").OfType<CyTableViewBase>().Single().Rows.Select(r => r.Cells[0].Value + " " + r.Cells[2].Value)));
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // With the editor open on its Pins tab, a device chosen in Project > Device
        // Selector is shown at once: the Pins tab stays shown, the tabs follow the device (EEPROM
        // only on NRL4025SXI-28), the Workspace Explorer's Design Wide Resources node lists the
        // same tabs, and an edit made after the change is saved.
        [Fact]
        public void OpenEditorFollowsTheDeviceChosenInTheDeviceSelector()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "Switch");
            try
            {
                m_shell.Run(() => ShowTab("Pins"));
                foreach (string part in new[] { "NRL4014SXI-28", "NRL4025SXI-28" })
                {
                    m_shell.WithDialog<CyDeviceSelector>(() => m_shell.Framework.RaiseCommand(CyPrjMgr.DeviceSelectorPrjMenuCommandId), selector =>
                    {
                        selector.SelectedDevice = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(part);
                        ShellFixture.Descendants(selector).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                    });
                    m_shell.Run(() =>
                    {
                        CyDWREditor editor = m_shell.Framework.DocumentManager.Documents.OfType<CyDWREditor>().Single();
                        TabControl tabs = ShellFixture.Descendants(editor).OfType<TabControl>().First();
                        Assert.Equal("Pins", tabs.SelectedTab.Text);
                        Assert.Equal(part == "NRL4025SXI-28", tabs.TabPages.Cast<TabPage>().Any(p => p.Text == "EEPROM"));
                        CyPrjMgmtItem dwr = project.FindItemByName<CyPrjMgmtItem>(project.DWRMgr.CanonicalName);
                        Assert.Equal(tabs.TabPages.Cast<TabPage>().Select(p => p.Text),
                            CyPrjMgr.GetAppPlugin().ExplorerWindow.FindNodeForItem(dwr).Nodes.Select(n => n.Text));
                    });
                }
                m_shell.Run(() =>
                {
                    ShowTab("EEPROM").OfType<CheckBox>().Single(c => c.Text.StartsWith("Include EEPROM")).Checked = true;
                    Assert.True(m_shell.Framework.RaiseCommand(CyCommandIDs.FileSaveAll));
                });
                DevicesProject.Reopen(m_shell);
                m_shell.Run(() => Assert.True(ShowTab("EEPROM").OfType<CheckBox>().Single(c => c.Text.StartsWith("Include EEPROM")).Checked));
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        /// <summary>A directive added on the Directives tab, its name typed into the table's cell.</summary>
        private CyTableViewBase AddDirective(string name)
        {
            CyTableViewBase table = ShowTab("Directives").OfType<CyTableViewBase>().Single();
            Assert.True(m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Directive", "Add")));
            table.EndEdit();
            table.Rows[table.Rows.Count - 1].Cells[0].Value = name;
            return table;
        }

        // A directive added, File > Close answered No: opened again, the file is
        // as on disk, unchanged (the settings live in the project's manager, which kept the
        // directive and the changed state after the window closed).
        [Fact]
        public void NoAtCloseShowsTheFileAsOnDiskWhenOpenedAgain()
        {
            DevicesProject.New(m_shell, "NRL4025SXI-28", "DirNo");
            try
            {
                m_shell.Run(() => AddDirective("Pin_A"));
                m_shell.WithDialog<CyFileListDialog>(() => m_shell.Framework.RaiseCommand(CyCommandIDs.FileClose),
                    dialog => ShellFixture.Descendants(dialog).OfType<Button>().Single(b => b.DialogResult == DialogResult.No).PerformClick());
                m_shell.Run(() =>
                {
                    Assert.Empty(ShowTab("Directives").OfType<CyTableViewBase>().Single().Rows);
                    Assert.False(m_shell.Framework.DocumentManager.Documents.OfType<CyDWREditor>().Single().IsModified);
                });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // A directive value typed into its cell, without Return, is a change:
        // File > Save is offered and Ctrl+S writes it (the editor's pending edit was not asked).
        [Fact]
        public void ValueTypedIntoACellIsSavedByCtrlS()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "DirType");
            try
            {
                CyTableViewBase directives = m_shell.Run(() =>
                {
                    CyTableViewBase table = AddDirective("Pin_A");
                    Assert.True(m_shell.Framework.RaiseCommand(CyCommandIDs.FileSaveAll));
                    return table;
                });
                var ui = new Design.DesignUi(m_shell);
                ui.Click(TableView.TableViewEditTests.At(m_shell, directives, m_shell.Run(() => directives.Rows[0].Cells[2])));
                ShellFixture.Type("UDB3");
                ui.Shortcut(CyCommandIDs.FileSave, "ctrl+s");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => File.ReadAllText(project.DWRMgr.CanonicalName).Contains("UDB3")));
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        /// <summary>The project's TopDesign.cysch opened in front, as opening an open file brings it forward.</summary>
        private void BringTopDesignToFront(CyPrjMgmtProjectPrivoNoExe project)
        {
            CyErr err;
            Assert.True(m_shell.Framework.DocumentManager.OpenFile(Directory.GetFiles(project.VirtualDirectoryName, "TopDesign.cysch", SearchOption.AllDirectories).Single(), out err), err.Message);
        }

        // Add Directive with TopDesign.cysch in front of the .cydwr on its Directives tab is off,
        // and raised it adds no directive to the document behind.
        [Fact]
        public void AddDirectiveIsOffWhileAnotherDocumentIsInFront()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "DirFront");
            try
            {
                m_shell.Run(() =>
                {
                    CyTableViewBase table = ShowTab("Directives").OfType<CyTableViewBase>().Single();
                    BringTopDesignToFront(project);
                    m_shell.Framework.UpdateCommandValidity();
                    Assert.False(m_shell.Framework.GetCommand(CyCommandID.ObtainID("Directive", "Add")).Enabled);
                    m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Directive", "Add"));
                    Assert.Empty(table.Rows);
                });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // View > Zoom In with TopDesign.cysch in front of the .cydwr on its Pins tab leaves the
        // Pins tab's zoom as it was.
        [Fact]
        public void ZoomInLeavesThePinsTabAloneWhileAnotherDocumentIsInFront()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "ZoomFront");
            try
            {
                m_shell.Run(() =>
                {
                    NorleNoCanvas canvas = ShowTab("Pins").OfType<NorleNoCanvas>().Single();
                    float scale = canvas.ZoomScale;
                    BringTopDesignToFront(project);
                    m_shell.Framework.RaiseCommand(CyCommandIDs.ViewZoomIn);
                    Assert.Equal(scale, canvas.ZoomScale);
                });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // A directive renamed on the Directives tab after a save, Ctrl+Z: the tab shows the
        // name put back and the document is unmodified; Ctrl+Y brings the rename back; saved, Ctrl+Z
        // again leaves the document modified, and Ctrl+S writes the name put back.
        [Fact]
        public void CtrlZTakesBackADirectiveEditAndCtrlYBringsItBack()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "DirUndo");
            try
            {
                CyTableViewBase directives = m_shell.Run(() =>
                {
                    CyTableViewBase table = AddDirective("Pin_A");
                    Assert.True(m_shell.Framework.RaiseCommand(CyCommandIDs.FileSaveAll));
                    table.Rows[0].Cells[0].Value = "Pin_B";
                    return table;
                });
                CyDWREditor editor = m_shell.Run(() => m_shell.Framework.DocumentManager.Documents.OfType<CyDWREditor>().Single());
                var ui = new Design.DesignUi(m_shell);
                ui.Undo();
                m_shell.Run(() => Assert.Equal(new object[] { "Pin_A", false }, new object[] { directives.Rows[0].Cells[0].Value, editor.IsModified }));
                ui.Redo();
                m_shell.Run(() => Assert.Equal("Pin_B", directives.Rows[0].Cells[0].Value));
                ui.Save(editor);
                ui.Undo();
                m_shell.Run(() => Assert.Equal(new object[] { "Pin_A", true }, new object[] { directives.Rows[0].Cells[0].Value, editor.IsModified }));
                ui.Save(editor);
                string saved = File.ReadAllText(project.DWRMgr.CanonicalName);
                Assert.True(saved.Contains("\"Pin_A\"") && !saved.Contains("Pin_B"), saved);
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // Edit > Undo with TopDesign.cysch in front leaves the .cydwr behind alone; after
        // a device change, Ctrl+Z takes back the edit made since and leaves no older step.
        [Fact]
        public void UndoLeavesTheDocumentBehindAloneAndNoStepFromBeforeADeviceChange()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "DirUndoDev");
            try
            {
                m_shell.Run(() =>
                {
                    CyTableViewBase table = AddDirective("Pin_A");
                    BringTopDesignToFront(project);
                    m_shell.Framework.RaiseCommand(CyCommandIDs.EditUndo);
                    Assert.Equal("Pin_A", table.Rows[0].Cells[0].Value);
                });
                m_shell.WithDialog<CyDeviceSelector>(() => m_shell.Framework.RaiseCommand(CyPrjMgr.DeviceSelectorPrjMenuCommandId), selector =>
                {
                    selector.SelectedDevice = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice("NRL4014SXI-28");
                    ShellFixture.Descendants(selector).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                });
                CyTableViewBase directives = m_shell.Run(() =>
                {
                    CyErr err;
                    Assert.True(m_shell.Framework.DocumentManager.OpenFile(project.DWRMgr.CanonicalName, out err), err.Message);
                    CyTableViewBase table = ShowTab("Directives").OfType<CyTableViewBase>().Single();
                    table.Rows[0].Cells[0].Value = "Pin_C";
                    return table;
                });
                // The user's click on the table below its row (the device selector leaves no window active).
                var ui = new Design.DesignUi(m_shell);
                ui.Click(ui.ScreenOfClient(directives, m_shell.Run(() => new Point(20, directives.Height - 20))));
                ui.Undo();
                m_shell.Run(() =>
                {
                    Assert.Equal("Pin_A", directives.Rows[0].Cells[0].Value);
                    m_shell.Framework.UpdateCommandValidity();
                    Assert.False(m_shell.Framework.GetCommand(CyCommandIDs.EditUndo).Enabled);
                });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // A directive named, a new name typed in its cell and not committed, Ctrl+Z: the
        // manager keeps the name and the cell its typed text, less what the cell's own undo took
        // back (the cell opened by the click is closed by Return; the x typed then opens it).
        [Fact]
        public void CtrlZWhileANameIsTypedTakesNoDocumentStep()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "DirTyping");
            try
            {
                CyTableViewBase directives = m_shell.Run(() => AddDirective("Pin_A"));
                var ui = new Design.DesignUi(m_shell);
                ui.Click(ui.ScreenOfClient(directives, new Point(40, 36)));
                ui.Key("Return", "x", "y", "z");
                ui.Key("ctrl+z");
                m_shell.Run(() => Assert.Equal(new object[] { "Pin_A", "x" }, new object[] {
                    ((NorleNo.Device.FitLib.DesignWideResources.Directives.CyPlaceDirModel)project.DWRMgr.GetResourceModel(CyResourceType.PlaceDir)).Directives.Single().Name,
                    directives.EditingPanel.Controls.OfType<TextBox>().Single().Text }));
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // The same on the EEPROM tab, whose own report of uncommitted text is false while its cell is
        // open: 12 committed in the first byte, 34 typed and not committed, Ctrl+Z: the model keeps 0x12.
        [Fact]
        public void CtrlZWhileAnEepromByteIsTypedTakesNoDocumentStep()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "EepromTyping");
            try
            {
                CyTableViewBase bytes = m_shell.Run(() =>
                {
                    List<Control> tab = ShowTab("EEPROM");
                    tab.OfType<CheckBox>().Single(c => c.Text.StartsWith("Include EEPROM")).Checked = true;
                    return tab.OfType<CyTableViewBase>().Single();
                });
                var ui = new Design.DesignUi(m_shell);
                Point first = ui.ScreenOfClient(bytes, new Point(130, 38));
                ui.Click(first);
                ui.Key("1", "2", "Return");
                ui.Click(first);
                ui.Key("3", "4", "ctrl+z");
                m_shell.Run(() => Assert.Equal(0x12, ((NorleNo.Device.FitLib.DesignWideResources.EEPROM.CyEepromModel)project.DWRMgr.GetResourceModel(CyResourceType.EEPROM)).GetStoredData().Data[0]));
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // An EEPROM byte typed into its cell, without Return, is a change: Ctrl+S writes it.
        [Fact]
        public void EepromByteTypedWithoutReturnIsSavedByCtrlS()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "EepromSave");
            try
            {
                CyTableViewBase bytes = m_shell.Run(() =>
                {
                    List<Control> tab = ShowTab("EEPROM");
                    tab.OfType<CheckBox>().Single(c => c.Text.StartsWith("Include EEPROM")).Checked = true;
                    Assert.True(m_shell.Framework.RaiseCommand(CyCommandIDs.FileSaveAll));
                    return tab.OfType<CyTableViewBase>().Single();
                });
                var ui = new Design.DesignUi(m_shell);
                ui.Click(ui.ScreenOfClient(bytes, new Point(130, 38)));
                ui.Key("1", "2");
                ui.Shortcut(CyCommandIDs.FileSave, "ctrl+s");
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => !project.DWRMgr.IsModified &&
                    ((NorleNo.Device.FitLib.DesignWideResources.EEPROM.CyEepromModel)project.DWRMgr.GetResourceModel(CyResourceType.EEPROM)).GetStoredData().Data[0] == 0x12));
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }
    }
}
