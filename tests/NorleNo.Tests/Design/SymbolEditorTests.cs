using System.Drawing;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Symbol;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Tests.Design
{
    // J32: a new empty symbol of a library component opens in the symbol editor; the key I (digital
    // input terminal) and a click place a pin, kept with its offered name, and the symbol saved
    // holds the pins; reopened, each pin's label is drawn above it.
    [Collection("Shell")]
    public class SymbolEditorTests
    {
        private readonly Shell.ShellFixture m_shell;
        public SymbolEditorTests(Shell.ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void PinPlacedWithTheInputKeyIsSavedWithTheSymbol()
        {
            string dir = DesignUi.NewFolder();
            WellaTo fwk = m_shell.Framework;
            string file = Path.Combine(dir, "Wks", "Lib.cylib", "Comp", "Comp.cysym");
            DesignUi.RunApproving(m_shell, () =>
            {
                ICyAutoPmLibPrj prj;
                CyAutoErr err = fwk.AutomationApp.ProjectManager.CreateNewLibPrj(CyAutoPmNewLibPrjInfo.CreateInNewWks("Wks", "Lib", dir), out prj);
                Assert.True(err.IsOk, err.Message);
                ICyAutoPmItem item;
                err = ((ICyAutoPmPrj)prj).CreateNewCompItem(new CyAutoPmNewSymbolInfo("Comp"), out item);
                Assert.True(err.IsOk, err.Message);
            });
            try
            {
                var ui = new DesignUi(m_shell);
                var doc = m_shell.Run(() => (CySymbolDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file));
                CyCanvas canvas = m_shell.Run(() => doc.ActiveEditor.DisplayControl.Controls.OfType<CyCanvas>().First());

                foreach (int y in new[] { 200, 250 })
                {
                    ui.Click(ui.ScreenOfClient(canvas, new Point(300, y)));
                    ui.Key("i");
                    ui.Click(ui.ScreenOfClient(canvas, new Point(300, y)));
                    ui.Key("Return");
                }
                CySymbolTerminal[] pins = m_shell.Run(() => doc.Model.Terminals.ToArray());
                Assert.Equal(2, pins.Length);
                Assert.All(pins, pin => Assert.Equal(CyTermDir.INPUT, m_shell.Run(() => pin.Direction)));

                ui.Click(ui.ScreenOfClient(canvas, new Point(500, 350)));
                ui.Key("ctrl+s");
                Assert.False(m_shell.Run(() => doc.IsModified));
                Assert.True(File.Exists(file));

                // Reopened, each pin's name label is drawn just above its pin (not under the
                // shapes read before it).
                m_shell.Run(() => fwk.DocumentManager.Close(doc));
                CyErr openErr = null;
                Assert.True(m_shell.Run(() => fwk.DocumentManager.OpenFile(file, out openErr)), openErr?.Message);
                var reopened = m_shell.Run(() => (CySymbolDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file));
                foreach (CyTermShape shape in m_shell.Run(() => reopened.Model.Terminals.Select(t => t.TermShape).ToArray()))
                {
                    Assert.Same(m_shell.Run(() => shape.Layer), m_shell.Run(() => shape.Annotation.Layer));
                    Assert.Equal(m_shell.Run(() => shape.Zorder) + 1, m_shell.Run(() => shape.Annotation.Zorder));
                }
            }
            finally
            {
                DesignUi.Park();
                DesignUi.RunApproving(m_shell, () =>
                {
                    fwk.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments);
                    NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace();
                }, f =>
                {
                    // Leave unsaved work unsaved.
                    var no = f.Controls.Find("m_noButton", true).OfType<System.Windows.Forms.Button>().FirstOrDefault();
                    if (no == null) return false;
                    no.PerformClick();
                    return true;
                });
            }
        }
    }
}
