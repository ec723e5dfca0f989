/*
 * An editable text document that joins the document handle with read-only text access. It adds
 * clipboard, insert, delete, undo and redo.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoFwkTextDoc : ICyAutoFwkDoc, ICyAutoFwkReadOnlyTextDoc
    {
        CyAutoErr CutSelectedTextToClipboard();
        CyAutoErr PasteFromClipboard();

        CyAutoErr InsertTextAtCursor(string text);
        CyAutoErr DeleteText();

        CyAutoErr Undo();
        CyAutoErr Redo();

        /// <summary>
        /// The tabify, case and comment commands work on the selected text, so set a selection with
        /// SelectText first.
        /// </summary>
        CyAutoErr TabifySelectedText();
        CyAutoErr UnTabifySelectedText();

        CyAutoErr MakeSelectedTextUppercase();
        CyAutoErr MakeSelectedTextLowercase();

        CyAutoErr CommentSelectedText();
        CyAutoErr UncommentSelectedText();

        CyAutoErr IncreaseLineIndent();
        CyAutoErr DecreaseLineIndent();
    }
}
