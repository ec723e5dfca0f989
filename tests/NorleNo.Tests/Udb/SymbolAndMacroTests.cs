/*
 * Builds a library project in a new workspace through the automation API and handles the sheet
 * template picker by its accept button. On the component's schematic it places an input pin with
 * keys and clicks, then opens the canvas's context menu with a right click through xdotool. It
 * locates the "Generate symbol" item among the drop-downs on screen, which ToolStripDropDowns
 * finds by reflection, and clicks it. The symbol's single terminal must match the schematic's. The
 * same project object then makes a macro item, whose document must open, and cleanup closes all
 * documents before the workspace.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;
using NorleNo.Gde.SchMacros;
using NorleNo.Gde.Symbol;
using NorleNo.JalneMex;
using NorleNo.Tests.Design;
using Xunit;

namespace NorleNo.Tests.Udb
{
    // A component schematic made on the sheet template chosen in its picker, with one input
    // pin (key I, a click, Enter); Generate Symbol makes and opens the component's symbol with that
    // terminal; a macro item of the library opens in the macro editor.
    [Collection("Shell")]
    public class SymbolAndMacroTests
    {
        /// <summary>
        /// The one instance shared through the "Shell" collection.
        /// </summary>
        private readonly Shell.ShellFixture m_shell;
        public SymbolAndMacroTests(Shell.ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void GenerateSymbolFromSchematicAndNewMacro()
        {
            string dir = DesignUi.NewFolder();
            WellaTo fwk = m_shell.Framework;
            // The component's folder inside the library; Comp.cysch and Comp.cysym are expected in
            // it.
            string comp = Path.Combine(dir, "Wks", "Lib.cylib", "Comp");
            // Set inside the lambda below and used again later to add the macro item.
            ICyAutoPmPrj prj = null;
            DesignUi.RunApproving(m_shell, () =>
            {
                ICyAutoPmLibPrj lib;
                CyAutoErr err = fwk.AutomationApp.ProjectManager.CreateNewLibPrj(CyAutoPmNewLibPrjInfo.CreateInNewWks("Wks", "Lib", dir), out lib);
                Assert.True(err.IsOk, err.Message);
                prj = (ICyAutoPmPrj)lib;
                ICyAutoPmItem item;
                err = prj.CreateNewCompItem(new CyAutoPmNewSchInfo("Comp"), out item);
                Assert.True(err.IsOk, err.Message);
            }, f =>
            {
                // Forms other than the picker get false; the picker is accepted with its own
                // AcceptButton.
                if (!(f is CySheetTemplatePicker)) return false;
                f.AcceptButton.PerformClick();
                return true;
            });
            try
            {
                var ui = new DesignUi(m_shell);
                var sch = m_shell.Run(() => (CySchematicDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == Path.Combine(comp, "Comp.cysch")));
                CyCanvas canvas = m_shell.Run(() => sch.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());
                // Click, I, click on the same point, Return: the key picks the pin tool, the
                // second click places the pin and Return ends the tool.
                ui.Click(ui.ScreenOfClient(canvas, new Point(200, 200)));
                ui.Key("i");
                ui.Click(ui.ScreenOfClient(canvas, new Point(200, 200)));
                ui.Key("Return");
                Assert.Equal(1, m_shell.Run(() => sch.Model.TerminalCount));

                // The canvas's menu (a right click on empty canvas): Generate symbol.
                Point empty = ui.ScreenOfClient(canvas, new Point(500, 400));
                ui.MoveTo(empty);
                // Button 3 is xdotool's right button, which opens the canvas's context menu.
                Shell.ShellFixture.Xdo("click", "3");
                ui.Settle();
                // First throws when no visible drop-down shows the item, which fails the test at
                // once.
                ToolStripItem generate = m_shell.Run(() => ToolStripDropDowns()
                    .SelectMany(t => t.Items.Cast<ToolStripItem>()).First(i => i.Visible && i.Text == "Generate symbol"));
                // Item bounds are relative to the owning strip, so its PointToScreen maps the
                // item's centre.
                Point at = m_shell.Run(() => generate.Owner.PointToScreen(new Point(generate.Bounds.X + generate.Bounds.Width / 2, generate.Bounds.Y + generate.Bounds.Height / 2)));
                ui.MoveTo(at);
                Shell.ShellFixture.Xdo("click", "1");
                // Wrapped in RunApproving so a question the command raises while messages are
                // pumped is answered.
                DesignUi.RunApproving(m_shell, () => Application.DoEvents());
                ui.Settle();
                var sym = m_shell.Run(() => fwk.DocumentManager.GetOpenDocuments().OfType<CySymbolDocument>().Single(d => d.CanonicalName == Path.Combine(comp, "Comp.cysym")));
                // Both sides are single terminals, so this checks that the symbol got exactly the
                // schematic's one pin under its name.
                Assert.Equal(m_shell.Run(() => sch.Model.Terminals.Single().CanonicalName),
                    m_shell.Run(() => sym.Model.Terminals.Single().CanonicalName));

                // A design-wide clock of the symbol has no message for a name: an empty string.
                var mgr = new CyExprTypeMgr("test");
                // A string-typed expression item named "name" holding "Clock_2", passed as the
                // function's argument.
                var name = new CyExprItem(mgr.StringType, "name");
                name.SetValue("Clock_2");
                // A link for "Clock_1" with an empty dictionary on the new symbol's model; the
                // expected result is an empty string.
                Assert.Equal(string.Empty, m_shell.Run(() => new DralaLixWideClockInstLink("Clock_1", new System.Collections.Generic.Dictionary<string, string>(), sym.Model)
                    .CallFunction("UnAssignableNameErrorMsg", mgr, name).GetValueAsString()));

                DesignUi.RunApproving(m_shell, () =>
                {
                    ICyAutoPmItem item;
                    // The macro item "Mac" is expected as Mac/Mac.cymacro beside the component's
                    // folder in the library.
                    CyAutoErr err = prj.CreateNewCompItem(new CyAutoPmNewSchMacroInfo("Mac"), out item);
                    Assert.True(err.IsOk, err.Message);
                });
                Assert.True(m_shell.Run(() => fwk.DocumentManager.GetOpenDocuments().OfType<CySchMacroDocument>()
                    .Any(d => d.CanonicalName == Path.Combine(dir, "Wks", "Lib.cylib", "Mac", "Mac.cymacro"))));
            }
            finally
            {
                DesignUi.Park();
                m_shell.RunAcceptingQuestions(() =>
                {
                    // Documents are closed before the workspace, and any questions on closing are
                    // accepted.
                    fwk.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments);
                    NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace();
                });
            }
        }

        /// <summary>The drop-downs (menus) open on the screen.</summary>
        static System.Collections.Generic.IEnumerable<ToolStrip> ToolStripDropDowns()
        {
            // Private static field of ToolStripManager; when it is absent, field is null and the
            // method returns an empty sequence.
            var field = typeof(ToolStripManager).GetField("toolstrips", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            var all = field == null ? null : field.GetValue(null) as System.Collections.IEnumerable;
            // Entries may be WeakReferences whose Target is null once collected; OfType drops
            // those nulls along with non-drop-downs, and ToList takes a snapshot.
            return all == null ? Enumerable.Empty<ToolStrip>() : all.Cast<object>().Select(o => o is System.WeakReference ? ((System.WeakReference)o).Target : o)
                .OfType<ToolStripDropDown>().Where(d => d.Visible).Cast<ToolStrip>().ToList();
        }
    }
}
