/*
 * Provides read-only automation access to text shown in an Actipro SyntaxEditor that a derived
 * class supplies through GetSyntaxEditor. Line numbers are 1-based on this interface and shifted
 * by one to and from the editor's 0-based lines, while character offsets pass through unchanged.
 * Most members run inside SafeCall or SafeCallCustom and return values through locals copied to
 * out parameters, which hold -1 or null unless the editor read completes.
 */
using System;
using NorleNo.JalneMex;
using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Framework
{
    public abstract class CyAutoFwkReadOnlyTextDoc : CyAutoFwkBase, ICyAutoFwkReadOnlyTextDoc
    {
        /// <summary>
        /// Derived classes supply the editor; it is fetched on every call and never cached here.
        /// </summary>
        protected abstract SyntaxEditor GetSyntaxEditor();

        protected CyAutoFwkReadOnlyTextDoc(WellaTo fwk)
            : base(fwk)
        {
        }

        public Int32 LineCount
        {
            get
            {
                SyntaxEditor editor = GetSyntaxEditor();
                return editor.Document.Lines.Count;
            }
        }

        public CyAutoErr GetCharCount(Int32 line, out Int32 count)
        {
            Int32 _count = -1;
            CyAutoErr err = SafeCall(() =>
                                {
                                    SyntaxEditor editor = GetSyntaxEditor();
                                    _count = editor.Document.Lines[line - 1].TextRange.Length;
                                    return CyAutoErr.OK;
                                });
            count = _count;
            return err;
        }

        public CyAutoErr GetText(Int32 line, out String text)
        {
            String _text = null;
            CyAutoErr err = SafeCall(() =>
                                {
                                    SyntaxEditor editor = GetSyntaxEditor();
                                    _text = editor.Document.Lines[line - 1].Text;
                                    return CyAutoErr.OK;
                                });
            text = _text;
            return err;
        }

        public CyAutoErr GetAllText(out String text)
        {
            String _text = null;
            var err = SafeCall(() =>
            {
                SyntaxEditor editor = GetSyntaxEditor();
                _text = editor.Document.Text;
                return CyAutoErr.OK;
            });
            text = _text;
            return err;
        }

        public CyAutoErr SelectText(Int32 startLine, Int32 startOffset, Int32 endLine, Int32 endOffset)
        {
            return SafeCall(() =>
                        {
                            SyntaxEditor editor = GetSyntaxEditor();
                            // Lines are shifted to 0-based but offsets are used as given, so
                            // SelectText(1, 0, 1, 5) selects the first five characters of the
                            // first line.
                            editor.SelectedView.Selection.SelectRange(new EditPosition(startLine - 1, startOffset), new EditPosition(endLine - 1, endOffset));
                            return CyAutoErr.OK;
                        });
        }

        public String SelectedText
        {
            get
            {
                return SafeCallCustom(() =>
                            {
                                SyntaxEditor editor = GetSyntaxEditor();
                                return editor.SelectedView.SelectedText;
                            });
            }
        }

        public CyAutoErr CopySelectedTextToClipboard()
        {
            return SafeCall<CyAutoErr>(() =>
                        {
                            SyntaxEditor editor = GetSyntaxEditor();
                            editor.SelectedView.CopyToClipboard();
                            return CyAutoErr.OK;
                        });
        }

        public CyAutoErr SetCursorPosition(Int32 line, Int32 offset)
        {
            return SafeCall<CyAutoErr>(() =>
                                {
                                    SyntaxEditor editor = GetSyntaxEditor();
                                    // The caret is set by absolute offset, so the line/character
                                    // position is first converted to an offset within the whole
                                    // document.
                                    DocumentPosition pos = new DocumentPosition(line - 1, offset);
                                    editor.Caret.Offset = editor.Document.PositionToOffset(pos);
                                    return CyAutoErr.OK;
                                });
        }

        public CyAutoErr GetCursorPosition(out Int32 line, out Int32 offset)
        {
            Int32 _line = -1;
            Int32 _offset = -1;
            CyAutoErr err = SafeCall(() =>
                        {
                            SyntaxEditor editor = GetSyntaxEditor();
                            EditPosition pos = editor.Caret.EditPosition;
                            // Adds one back so the result matches the 1-based line that
                            // SetCursorPosition takes; the character is returned unshifted.
                            _line = pos.Line + 1;
                            _offset = pos.Character;
                            return CyAutoErr.OK;
                        });
            line = _line;
            offset = _offset;
            return err;
        }
    }
}
