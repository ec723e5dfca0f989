/*
 * A graphical document made of named sheets, one of which is active, with undo and redo.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeDoc : ICyAutoFwkDoc
    {
        int SheetCount { get; }
        IEnumerable<ICyAutoGdeSheet> Sheets { get; }

        ICyAutoGdeSheet ActiveSheet { get; }
        CyAutoErr ActivateSheet(string sheetName);

        CyAutoErr AddSheet(out ICyAutoGdeSheet sheet);
        /// <summary>
        /// Remove, rename, enable and disable take no sheet argument and act on the active sheet.
        /// Call ActivateSheet first to target a different one.
        /// </summary>
        CyAutoErr RemoveActiveSheet();
        CyAutoErr RenameActiveSheet(string newName);
        CyAutoErr EnableActiveSheet();
        CyAutoErr DisableActiveSheet();

        CyAutoErr GetSheetByName(string sheetName, out ICyAutoGdeSheet sheet);

        CyAutoErr Undo();
        CyAutoErr Redo();
    }
}
