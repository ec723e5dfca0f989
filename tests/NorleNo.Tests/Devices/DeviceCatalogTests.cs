/*
 * These tests drive the running shell through ShellFixture. Catalog and project state are read on
 * the UI thread with m_shell.Run. Projects are made with DevicesProject.New, and the Device
 * Selector dialog is opened and handled inside WithDialog's second callback. The workspace is
 * closed in finally, so the next test sharing the "Shell" fixture starts without one. One test
 * builds a device directly, with no shell. The filter test sends real mouse and key input through
 * ShellFixture.Xdo on a background task, while PumpUntil keeps the UI thread handling messages.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.DeviceSelector;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Devices
{
    // The device catalog is read from the install's dev/ folder once the plugins are loaded;
    // Project > Device Selector lists its devices, and the one chosen becomes the project's.
    [Collection("Shell")]
    public class DeviceCatalogTests
    {
        /// <summary>
        /// The ShellFixture that xUnit hands to this class; every test here acts on this one shell.
        /// </summary>
        private readonly ShellFixture m_shell;
        public DeviceCatalogTests(ShellFixture shell) { m_shell = shell; }

        /// <summary>
        /// Searches the control tree depth first for a Button whose text is "OK" and returns null
        /// if there is none. A control that is itself a Button is not searched for children.
        /// </summary>
        private static System.Windows.Forms.Button Ok(System.Windows.Forms.Control parent)
        {
            foreach (System.Windows.Forms.Control c in parent.Controls)
            {
                // A control that is not a Button is searched recursively. The recursive call
                // returns only an OK button or null, so the test on the next line covers both
                // cases.
                var button = c as System.Windows.Forms.Button ?? Ok(c);
                if (button != null && button.Text == "OK")
                    return button;
            }
            return null;
        }

        [Fact]
        public void DeviceSelectorListsTheCatalogAndTheChosenDeviceBecomesTheProjects()
        {
            // The catalog is fetched on the UI thread, because the plugin belongs to the running
            // shell.
            ICyDcCatalog catalog = m_shell.Run(() => CyDcPlugin.GetAppPlugin().DeviceCatalog);
            ICyDcDevice device = catalog.GetDevice("NRL4025SXI-28");
            Assert.Equal("PrivoNo4A", device.HardwareDie.Name);
            Assert.Equal("PrivoNo 4000", device.MarketingSeries.Name);
            // The EEPROM resource is half a kilobyte, kept as a double.
            Assert.Equal(0.5, device.GetResource(CyDevCatRsc.EEPROM_KB).DoubleValue);

            // The project starts on a different part, NRL4014SXI-28, so the check after the dialog
            // shows a real change to NRL4025SXI-28.
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4014SXI-28", "Catalog");
            try
            {
                List<string> listed = null;
                // The first lambda raises the menu command that opens the dialog. The second acts
                // on the dialog while it is shown.
                m_shell.WithDialog<CyDeviceSelector>(() => m_shell.Framework.RaiseCommand(CyPrjMgr.DeviceSelectorPrjMenuCommandId), selector =>
                {
                    // CandidateDevices holds lists of devices as its values. These are flattened
                    // into a single list of part numbers.
                    listed = ((ICyAutoDevSelClient)selector).CandidateDevices.Values.SelectMany(l => l).Select(d => d.PartNumber).ToList();
                    // Every row (the alternating ones too) is drawn in the grid's font.
                    CyDevSelTV grid = ShellFixture.Descendants(selector).OfType<CyDevSelTV>().Single();
                    // Each row's inherited font must be the grid's own Font object, not just an
                    // equal one.
                    Assert.All(grid.Rows, r => Assert.Same(grid.Font, r.InheritedStyle.Font));
                    selector.SelectedDevice = device;
                    // The OK click commits SelectedDevice, and the dialog closes.
                    Ok(selector).PerformClick();
                });
                // Both lists are sorted, so order does not count, but a device listed twice or
                // missing fails the check.
                Assert.Equal(catalog.GetDevices().Select(d => d.PartNumber).OrderBy(p => p), listed.OrderBy(p => p));
                m_shell.Run(() => Assert.Equal("NRL4025SXI-28", project.SelectedDevice.PartNumber));
            }
            finally
            {
                // The workspace is closed even when an assertion failed, so the other tests in the
                // shell collection are not affected.
                DevicesProject.Close(m_shell);
            }
        }

        // A device whose catalog entry has no silicon revision is of the unassigned revision.
        [Fact]
        public void DeviceWithoutASiliconRevisionIsUnassigned()
        {
            var series = new CyDcMarketingSeries("Series", null, null, null, false, null);
            var device = new CyDcDevice("NRL0000", CyDcDeviceStatus.ACTIVE, null,
                new Dictionary<CyDevCatRsc, CyDcResource>(), null, series);
            // The device is built with a null revision argument and an empty resource dictionary,
            // and no shell is needed.
            Assert.Equal(CyDcSiliconRev.UNASSIGNED, device.Revision);
        }

        // Automation's device catalog gives a part's flash as the catalog has it, from address 0.
        [Fact]
        public void AutomationGivesThePartsFlashSpace()
        {
            m_shell.Run(() =>
            {
                ICyDcDevice device = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice("NRL4014SXI-28");
                uint start, size;
                Assert.True(m_shell.Framework.AutomationApp.ProjectManager.DeviceCatalog.GetFlashSpace("NRL4014SXI-28", out start, out size).IsOk);
                // Flash starts at address 0.
                Assert.Equal(0u, start);
                Assert.NotEqual(0u, size);
                // The size is in bytes, from the catalog's kilobytes. For example, a 32 KB entry
                // would give 32 × 1024 = 32768.
                Assert.Equal(device.GetResource(CyDevCatRsc.FLASH_KB).UintValue * 1024, size);
            });
        }

        // Lets the selector's loop run until done (the steps below run inside it).
        private static void PumpUntil(System.Func<bool> done)
        {
            // The loop runs at most 500 rounds of DoEvents plus a 20 ms sleep, about ten seconds
            // of waiting. The assert after it turns a timeout into a test failure.
            for (int i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        // A click on a column's cell in the filter row opens its pop-up with every value in
        // sight; a value unchecked there (keys, Return) hides that value's devices.
        [Fact]
        public void UncheckingAFilterValueFiltersTheDeviceList()
        {
            DevicesProject.New(m_shell, "NRL4014SXI-28", "Filter");
            try
            {
                m_shell.WithDialog<CyDeviceSelector>(() => m_shell.Framework.RaiseCommand(CyPrjMgr.DeviceSelectorPrjMenuCommandId), selector =>
                {
                    CyDevSelTV grid = ShellFixture.Descendants(selector).OfType<CyDevSelTV>().Single();
                    // The first filter-row cell that can be filtered.
                    CyTVFilterButtonCell filter = grid.GetAllCells().OfType<CyTVFilterButtonCell>().First(c => c.Filterable);
                    // The cell bounds are mapped to screen coordinates, because xdo moves the real
                    // pointer.
                    System.Drawing.Rectangle cell = grid.RectangleToScreen(filter.ClientBounds());
                    // Xdo runs on a worker task. The UI thread has to keep pumping in PumpUntil,
                    // or the click would never be handled. The click lands at the center of the
                    // cell.
                    Task<string> click = Task.Run(() => ShellFixture.Xdo("mousemove", (cell.X + cell.Width / 2).ToString(), (cell.Y + cell.Height / 2).ToString(), "click", "1"));
                    Form popup = null;
                    // The pop-up is looked for among the application's open forms and the
                    // selector's descendant forms, by type-name prefix. The lambda assigns it to
                    // popup as a side effect.
                    PumpUntil(() => click.IsCompleted && (popup = Application.OpenForms.Cast<Form>().Concat(ShellFixture.Descendants(selector).OfType<Form>())
                        .FirstOrDefault(f => f.Visible && f.GetType().Name.StartsWith("CyCheckboxPopup"))) != null);
                    CheckedListBox values = popup.Controls.OfType<CheckedListBox>().Single();
                    // The list must be tall enough to show every item without scrolling. The
                    // message gives the height and the item count.
                    Assert.True(values.ClientSize.Height >= values.ItemHeight * values.Items.Count, values.ClientSize.Height + " for " + values.Items.Count);
                    // After a 0.5 s pause, Down moves within the list, space toggles that item's
                    // check, and Return closes the pop-up.
                    Task<string> keys = Task.Run(() => ShellFixture.Xdo("sleep", "0.5", "key", "Down", "space", "Return"));
                    PumpUntil(() => keys.IsCompleted && !popup.Visible);
                    // Exactly one value is left unchecked.
                    Assert.Equal(filter.ItemsCount - 1, filter.CheckedValuesCount);
                    // At least one device stays visible and at least one is hidden.
                    Assert.InRange(grid.VisibleDeviceCount, 1, grid.TotalDeviceCount - 1);
                    // The dialog is closed without the OK button.
                    selector.Close();
                });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }
    }
}
