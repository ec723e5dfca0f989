using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.DeviceSelector;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.GUI.Properties;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Projects
{
    /// <summary>
    /// What the project tests do as a user does: menus, commands, the wizard and the device
    /// selector, on the program the shared fixture runs.
    /// </summary>
    public abstract class ProjectSteps
    {
        protected readonly ShellFixture Shell;

        protected ProjectSteps(ShellFixture shell) { Shell = shell; }

        protected WellaTo Fwk { get { return Shell.Framework; } }
        protected CyPrjMgr PrjMgr { get { return CyPrjMgr.GetAppPlugin(); } }

        protected static string NewFolder(string tag)
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-projects-" + tag + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Starts a step (one that opens a modal form) without waiting for it.</summary>
        protected void Post(Action step) { Fwk.Form.BeginInvoke(step); }

        /// <summary>The first visible form besides the main one that matches, once it shows.</summary>
        protected Form WaitForForm(Func<Form, bool> match)
        {
            for (int i = 0; i < 300; i++)
            {
                Form form = Shell.Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f != Fwk.Form && match(f)));
                if (form != null)
                    return form;
                Thread.Sleep(50);
            }
            throw new Xunit.Sdk.XunitException("No such form showed");
        }

        protected void WaitUntil(Func<bool> done)
        {
            for (int i = 0; i < 400 && !Shell.Run(done); i++)
                Thread.Sleep(50);
            Assert.True(Shell.Run(done), Shell.Run(() => string.Join(", ", Application.OpenForms.Cast<Form>().Where(f => f.Visible).Select(f => f.GetType().Name + " " + f.Text))));
        }

        protected void WaitClosed(Form form) { WaitUntil(() => form.IsDisposed || !form.Visible); }

        protected static IEnumerable<Control> AllControls(Control parent)
        {
            return NorleNo.Tests.Shell.ShellFixture.Descendants(parent);
        }

        protected static Button ButtonOf(Control root, string text)
        {
            return AllControls(root).OfType<Button>().First(b => b.Visible && b.Text.Replace("&", "") == text);
        }

        /// <summary>Opens a menu of the main menu bar (and its submenus) and gives the item.</summary>
        protected ToolStripMenuItem MenuItem(params string[] path)
        {
            ToolStripItemCollection items = Fwk.Form.MainMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == text);
                item.ShowDropDown();
                items = item.DropDownItems;
            }
            return item;
        }

        /// <summary>
        /// File > New > Project: the wizard's first page, Select Device... and the device chosen in
        /// the device selector, then Next to the template page (the empty schematic) and to the last
        /// page, whose location is the Projects location of the options; names and Finish.
        /// </summary>
        protected CyPrjMgmtProjectPrivoNoExe NewDesignProject(string dir, string name, string partNumber = "NRL4014SXI-28")
        {
            Shell.Run(() => CyApp.AquireSettings<CyNewProjectDialogSettings>().DefaultLocation = dir);
            // New Project is disabled while a build (the code generation of an earlier step) ends.
            WaitUntil(() => PrjMgr.IsValid(CyPrjMgr.NewProjectId));
            Post(() => Fwk.RaiseCommand(CyPrjMgr.NewProjectId));
            Form wizard = WaitForForm(f => f is CyWizard<CyNewPrjWizardData>);
            Post(() => ButtonOf(wizard, "Select Device...").PerformClick());
            ChooseDevice(partNumber);
            Shell.Run(() =>
            {
                Assert.Contains(AllControls(wizard).OfType<TextBox>(), t => t.Visible && t.Text == partNumber);
                ButtonOf(wizard, "Next >").PerformClick();
            });
            Shell.Run(() => ButtonOf(wizard, "Next >").PerformClick());
            Shell.Run(() =>
            {
                TextBox[] boxes = AllControls(wizard).OfType<TextBox>().Where(t => t.Visible).OrderBy(t => t.PointToScreen(System.Drawing.Point.Empty).Y).ToArray();
                Assert.Equal(dir, boxes[1].Text);
                boxes[0].Text = name;
                boxes[2].Text = name;
                ButtonOf(wizard, "Finish").PerformClick();
            });
            WaitClosed(wizard);
            WaitUntil(() => PrjMgr.CurrentWrkspc != null && PrjMgr.CurrentWrkspc.CurrentProject != null);
            return Shell.Run(() => (CyPrjMgmtProjectPrivoNoExe)PrjMgr.CurrentWrkspc.CurrentProject);
        }

        /// <summary>
        /// In the device selector that shows, a click on the device's row, then OK.
        /// </summary>
        protected void ChooseDevice(string partNumber)
        {
            var selector = (CyDeviceSelector)WaitForForm(f => f is CyDeviceSelector);
            Shell.Run(() =>
            {
                CyTableViewBase table = AllControls(selector).OfType<CyTableViewBase>().First(t => t.Rows.Cast<CyTableViewRow>().Any(r => r.Tag is ICyDcDevice));
                CyTableViewRow row = table.Rows.Cast<CyTableViewRow>().First(r => r.Tag is ICyDcDevice && ((ICyDcDevice)r.Tag).PartNumber == partNumber);
                table.CurrentCell = row.Cells[0];
            });
            WaitUntil(() => selector.SelectedDevice != null && selector.SelectedDevice.PartNumber == partNumber);
            Shell.Run(() => ButtonOf(selector, "OK").PerformClick());
            WaitClosed(selector);
        }

        /// <summary>View > Workspace Explorer, and the item selected in its tree.</summary>
        protected void Select(CyPrjMgmtItem item)
        {
            Shell.Run(() =>
            {
                Fwk.RaiseCommand(CyCommandID.ObtainID(CyPrjMgmtResource.ViewCategory, CyPrjMgmtResource.CmdNameWkspExp));
                CyExplorerWindow explorer = PrjMgr.ExplorerWindow;
                explorer.SelectedTree.SelectedNode = explorer.FindNodeForItem(item);
                explorer.SelectedTree.Focus();
                Assert.Same(item, explorer.SelectedItem);
            });
            // As a click on the node does, the explorer keeps the focus over what opens meanwhile.
            WaitUntil(() => PrjMgr.ExplorerWindow.SelectedTree.Focus() && PrjMgr.ExplorerWindow.SelectedTree.ContainsFocus);
        }

        /// <summary>File > Recent Projects, the entry of the workspace.</summary>
        protected CyPrjMgmtWrkspc OpenRecent(string wrkspc)
        {
            return Shell.Run(() =>
            {
                ToolStripMenuItem recent = MenuItem("File", "Recent Projects");
                recent.DropDownItems.Cast<ToolStripItem>().First(i => i.Text.EndsWith(wrkspc)).PerformClick();
                return PrjMgr.CurrentWrkspc;
            });
        }

        protected void CloseWorkspace()
        {
            Shell.RunAcceptingQuestions(() => PrjMgr.CloseWorkspace());
        }
    }
}
