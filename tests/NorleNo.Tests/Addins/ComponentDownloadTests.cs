/*
 * Drives Tools > Find new components end to end against the local download service. It checks that
 * the served counter component is not yet installed, answers Yes to install it, then checks that
 * its symbol file is in the installed-components library and that the plugin reports it installed.
 * A second run of the command is answered with OK, and the component is then placed from the
 * catalog into a new design. The library's project file is read as bytes before the run and
 * written back in finally, and the component folder is deleted there, so the shared shell keeps
 * its earlier state for later tests in the Shell collection.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.TabStrip;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;
using NorleNo.Tests.Design;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Addins
{
    // Tools > Find new components offers the component the download service serves, downloads
    // its parcel and installs the component into the library of downloaded components; asked again,
    // it has nothing new to offer; the installed component is listed in the component catalog.
    [Collection("Shell")]
    public class ComponentDownloadTests
    {
        /// <summary>
        /// Shared program instance from the Shell collection fixture; every read of program or UI
        /// state below goes through its Run.
        /// </summary>
        private readonly ShellFixture m_shell;
        public ComponentDownloadTests(ShellFixture shell) { m_shell = shell; }

        /// <summary>
        /// Raises the command, waits for the dialog whose title matches, and clicks the button
        /// whose caption, with the '&amp;' mnemonic marker removed, equals answer. Single fails the
        /// test if there is no such button or more than one. RunCommandWithDialog then waits for
        /// the command to end.
        /// </summary>
        private void FindNewComponents(string answer)
        {
            DeviceSupportService.RunCommandWithDialog<Form>(m_shell, CyWcdSettings.FindNewComponentCmdId, f => f.Text == CyWcdSettings.FIND_NEW_COMPONENTS,
                box => ShellFixture.Descendants(box).OfType<Button>().Single(b => b.Text.Replace("&", "") == answer).PerformClick());
        }

        [Fact]
        public void FindNewComponentsInstallsTheServedComponent()
        {
            // The library folder is the parent of the installed-components path. Its project file
            // takes the folder's name with .cylib replaced by .cyprj, so a folder Downloaded.cylib
            // gives Downloaded.cyprj.
            string library = Path.GetDirectoryName(CyPrjMgr.GetCurrentInstalledComponentsPath().Value.ToString());
            string project = Path.Combine(library, Path.GetFileName(library).Replace(".cylib", ".cyprj"));
            // Snapshot of the project file, so that finally can restore it byte for byte whatever
            // the install changes in it.
            byte[] empty = File.ReadAllBytes(project);
            try
            {
                using (new DeviceSupportService(m_shell))
                {
                    CyWcdComponent counter = CyWcdMgr.GetAppPlugin().ParcelCollection.GetComponentByName("NrlCounter_v1_0");
                    Assert.NotNull(counter);
                    // Precondition: the component is not installed yet; otherwise the later check
                    // would not show that Yes installed it.
                    Assert.False(m_shell.Run(() => CyWcdMgr.GetAppPlugin().IsComponentInstalled(counter, null)));
                    FindNewComponents("Yes");
                    Assert.True(File.Exists(Path.Combine(library, "NrlCounter_v1_0", "NrlCounter_v1_0.cysym")));
                    Assert.True(m_shell.Run(() => CyWcdMgr.GetAppPlugin().IsComponentInstalled(counter, null)));
                    // The second run expects a dialog with an OK button; if there is none, the
                    // Single lookup throws and the test fails.
                    FindNewComponents("OK");

                    // A whole component (symbol and Verilog): a new design's component catalog
                    // lists it under its category, Galdenia > Digital > Counters, and it is
                    // placed from there.
                    CySchematicDocument doc = DesignUi.NewDesign(m_shell, DesignUi.NewFolder());
                    var ui = new DesignUi(m_shell);
                    // The catalog must hold exactly one TabStrip. The Galdenia tab is chosen by
                    // clicking the centre of its tab rectangle. For a rectangle at (40, 0) sized
                    // 80×24, that is client point (80, 12) before conversion to screen.
                    TabStrip tabs = m_shell.Run(() => ShellFixture.Descendants(ValleRixPlugin.GetAppPlugin().CompCatalog).OfType<TabStrip>().Single());
                    ui.Click(m_shell.Run(() =>
                    {
                        Rectangle r = tabs.GetTabRect(tabs.Pages.Cast<TabStripPage>().ToList().FindIndex(p => p.Text == "Galdenia"));
                        return tabs.PointToScreen(new Point(r.Left + r.Width / 2, r.Top + r.Height / 2));
                    }));
                    Assert.Equal("Galdenia Symbol toolbox/Digital/Counters/NrlCounter[v1.0]", m_shell.Run(() =>
                    {
                        // The visible tree view belongs to the selected tab. The path is built by
                        // putting each ancestor's text and a slash in front, so the root's text
                        // ends up first.
                        CyTreeView tree = ShellFixture.Descendants(tabs).OfType<CyTreeView>().First(t => t.Visible);
                        CyTreeNode node = tree.GetAllNodesInTree().Single(n => n.Text.StartsWith("NrlCounter["));
                        string path = node.Text;
                        for (CyTreeNode parent = node.Parent; parent != null; parent = parent.Parent)
                            path = parent.Text + "/" + path;
                        return path;
                    }));
                    // Drops the catalog entry at client point (300, 200) of the design canvas,
                    // converted to screen coordinates.
                    ui.DropFromCatalog("NrlCounter", ui.ScreenOfClient(ui.CanvasOf(doc), new Point(300, 200)));
                    DesignUi.Park();
                    // The model must hold exactly one instance, and it must be of the downloaded
                    // component.
                    Assert.Equal("NrlCounter_v1_0", m_shell.Run(() => doc.Model.Insts.Single().ComponentName));
                }
            }
            finally
            {
                // Runs even when an assertion fails: the devices project is closed, then the
                // component folder is deleted, then the project file is rewritten from the
                // snapshot.
                Devices.DevicesProject.Close(m_shell);
                if (Directory.Exists(Path.Combine(library, "NrlCounter_v1_0")))
                    Directory.Delete(Path.Combine(library, "NrlCounter_v1_0"), true);
                File.WriteAllBytes(project, empty);
            }
        }
    }
}
