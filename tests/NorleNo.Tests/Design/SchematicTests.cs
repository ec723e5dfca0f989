using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Tests.Design
{
    // J30: a new schematic in a library project; a terminal placed with the keyboard and mouse on
    // the canvas, undone and redone, saved, closed and found again on reopening.
    [Collection("Shell")]
    public class SchematicTests
    {
        private readonly Shell.ShellFixture m_shell;
        public SchematicTests(Shell.ShellFixture shell) { m_shell = shell; }

        static void Raise(Control c, string method, EventArgs e)
        {
            c.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }

        [Fact]
        public void NewSchematicDrawUndoRedoSaveReopen()
        {
            string dir = DesignInstall.NewFolder();
            DesignInstall.Ensure(m_shell);
            WellaTo fwk = m_shell.Framework;
            string file = Path.Combine(dir, "Wks", "Lib.cylib", "Comp", "Comp.cysch");
            DesignInstall.RunApproving(m_shell, () =>
            {
                ICyAutoPmPrjMgr pm = fwk.AutomationApp.ProjectManager;
                ICyAutoPmLibPrj prj;
                CyAutoErr err = pm.CreateNewLibPrj(CyAutoPmNewLibPrjInfo.CreateInNewWks("Wks", "Lib", dir), out prj);
                Assert.True(err.IsOk, err.Message);
                ICyAutoPmItem item;
                err = ((ICyAutoPmPrj)prj).CreateNewCompItem(new CyAutoPmNewSchInfo("Comp"), out item);
                Assert.True(err.IsOk, err.Message);
            }, f =>
            {
                if (!(f is CySheetTemplatePicker)) return false;
                f.AcceptButton.PerformClick();
                return true;
            });
            try
            {
                DesignInstall.RunApproving(m_shell, () =>
                {
                    var doc = (CySchematicDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file);
                    Control canvas = doc.ActiveEditor.DisplayControl.Controls.OfType<NorleNo.Common.GdeGfxlib.CyCanvas>().First();
                    int before = doc.Model.Terminals.Count();

                    // Hover the sheet, press I (digital input terminal), click to place it.
                    Raise(canvas, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 100, 100, 0));
                    Raise(canvas, "OnKeyDown", new KeyEventArgs(Keys.I));
                    Raise(canvas, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 120, 110, 0));
                    Raise(canvas, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 120, 110, 0));
                    Raise(canvas, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 120, 110, 0));
                    // The name of the new terminal opens for editing: Enter keeps it.
                    foreach (var box in canvas.Controls.OfType<NorleNo.Common.GdeGfxlib.CyTextShapeEditBox>().ToArray())
                        Raise(box, "OnEnterPressed", new NorleNo.Common.GdeGfxlib.CyHandlableEventArgs());
                    Assert.Equal(before + 1, doc.Model.Terminals.Count());

                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditUndo));
                    Assert.Equal(before, doc.Model.Terminals.Count());
                    Assert.True(fwk.RaiseCommand(CyCommandIDs.EditRedo));
                    Assert.Equal(before + 1, doc.Model.Terminals.Count());

                    doc.Save();
                    Assert.True(File.Exists(file));
                    Assert.False(doc.IsModified);
                    fwk.DocumentManager.Close(doc);
                    Assert.False(fwk.DocumentManager.IsOpen(file));

                    CyErr openErr;
                    Assert.True(fwk.DocumentManager.OpenFile(file, out openErr), openErr.Message);
                    var reopened = (CySchematicDocument)fwk.DocumentManager.GetOpenDocuments().Single(d => d.CanonicalName == file);
                    Assert.Equal(before + 1, reopened.Model.Terminals.Count());
                }, f =>
                {
                    // The name of the new terminal is taken as offered.
                    if (f.AcceptButton == null) return false;
                    f.AcceptButton.PerformClick();
                    return true;
                });
            }
            finally
            {
                DesignInstall.RunApproving(m_shell, () =>
                {
                    fwk.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments);
                    NorleNo.Common.ProjMgmt.CyPrjMgr.GetAppPlugin().CloseWorkspace();
                }, f =>
                {
                    // Leave unsaved work unsaved.
                    Button no = f.Controls.Find("m_noButton", true).OfType<Button>().FirstOrDefault();
                    if (no == null) return false;
                    no.PerformClick();
                    return true;
                });
            }
        }
    }
}
