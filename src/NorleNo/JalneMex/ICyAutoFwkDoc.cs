/*
 * A generic document handle that can save, activate, print, copy its path and close. It also has
 * Is and As pairs that test which concrete kind of document this is and expose the matching typed
 * view.
 */
using System;
using System.Text;

namespace NorleNo.JalneMex
{
    public interface ICyAutoFwkDoc
    {
        String FileName { get; }
        Encoding FileEncoding { get; }

        CyAutoErr Save();
        CyAutoErr SaveAs(String fileName);
        CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info);

        CyAutoErr Activate();
        CyAutoErr Print(CyAutoFwkDocPrintInfo info);
        CyAutoErr CopyFullPathToClipboard();

        /// <summary>
        /// Check each Is flag before reading its As property. The pairs cover text, schematic,
        /// schematic macro, symbol and DWR documents.
        /// </summary>
        Boolean IsTextDocument { get; }
        ICyAutoFwkTextDoc AsTextDocument { get; }

        Boolean IsSchematicDocument { get; }
        ICyAutoGdeSchematicDoc AsSchematicDocument { get; }

        Boolean IsSchematicMacroDocument { get; }
        ICyAutoGdeSchematicMacroDoc AsSchematicMacroDocument { get; }

        Boolean IsSymbolDocument { get; }
        ICyAutoGdeSymbolDoc AsSymbolDocument { get; }

        Boolean IsDwrDocument { get; }
        ICyAutoDwrDoc AsDwrDocument { get; }

        CyAutoErr Close();
    }
}
