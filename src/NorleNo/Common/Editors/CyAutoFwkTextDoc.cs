using System;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;
using NorleNo.Framework;

using Attribute = System.Attribute;

namespace NorleNo.Common.Editors
{
    //! AutoFwkTextDoc subclass of CyAutoFwkDoc class
    public class CyAutoFwkTextDoc : CyAutoFwkDoc,
        ICyAutoFwkTextDoc
    {
        CyAutoFwkReadOnlyTextDocHelper m_readOnlyTextDocHelper;

        public CyAutoFwkTextDoc(WellaTo fwk, ICyDocument doc) : base(fwk, doc)
        {
            // GetFileEditor is called here in the constructor, so the document must already be a
            // CyFileEditor; otherwise the cast yields null and reading SyntaxEditor throws.
            m_readOnlyTextDocHelper = new CyAutoFwkReadOnlyTextDocHelper(fwk, GetFileEditor().SyntaxEditor);
        }

        //! Return the file editor for the document
        CyFileEditor GetFileEditor()
        {
            CyFileEditor fileEditor;
            ICyDocument doc = base.GetDocument();
            // The "as" cast gives null rather than throwing when the document is not a
            // CyFileEditor, so every caller dereferences a possible null.
            fileEditor = doc as CyFileEditor;
            return fileEditor;
        }

        #region ICyAutoFwkDoc
        /// <summary>
        /// Unlike the editing commands, this is not wrapped in SafeCall, so an exception from
        /// printing reaches the caller instead of becoming an error code. The print info argument
        /// is not used.
        /// </summary>
        public override CyAutoErr Print(CyAutoFwkDocPrintInfo info)
        {
            CyFileEditor fileEditor = GetFileEditor();

            fileEditor.PrintFile(false, false);
            return CyAutoErr.Ok;
        }

        #endregion

        #region ICyAutoFwkTextDoc Members

        public CyAutoErr CutSelectedTextToClipboard()
        {
            // SafeCall runs the editor command and supplies the result code, so each command here
            // only returns OK on normal completion.
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.Cut();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr PasteFromClipboard()
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.Paste();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr InsertTextAtCursor(string text)
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();
                SyntaxEditor editor = fileEditor.SyntaxEditor;

                // The caret position is a line and column; InsertText needs a flat character
                // offset into the document, so it is converted first.
                int offset = editor.Document.PositionToOffset(editor.Caret.DocumentPosition);

                // The text goes in at the caret regardless of any current selection; a selection
                // is not replaced.
                editor.Document.InsertText(DocumentModificationType.Default, offset, text);

                return CyAutoErr.OK;
                
            });
        }

        public CyAutoErr DeleteText()
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.Delete();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr Undo()
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.Undo();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr Redo()
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.Redo();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr TabifySelectedText()
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.TabifySelectedLines();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr UnTabifySelectedText()
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.UntabifySelectedLines();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr MakeSelectedTextUppercase()
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.MakeSelectedTextUppercase();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr MakeSelectedTextLowercase()
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.MakeSelectedTextLowercase();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr CommentSelectedText()
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.CommentSelectedText();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr UncommentSelectedText()
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.UncommentSelectedText();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr IncreaseLineIndent()
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.IncreaseLineIndent();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr DecreaseLineIndent()
        {
            return SafeCall(() =>
            {
                CyFileEditor fileEditor = GetFileEditor();

                fileEditor.DecreaseLineIndent();
                return CyAutoErr.OK;
            });
        }
        #endregion
        #region ICyAutoFwkReadOnlyTextDoc Members

        //! Gets the number of lines in a (text) document.
        public int LineCount
        {
            // Delegated to the helper so this class and the read-only document type share one
            // implementation of the read-only queries.
            get { return m_readOnlyTextDocHelper.LineCount; }
        }

        //! Gets the length of a line of text in a text file.
        /*!
           \param line Line number.
           \param count Reference to hold character count.
		 */
        public CyAutoErr GetCharCount(int line, out int count)
        {
            return m_readOnlyTextDocHelper.GetCharCount(line, out count);
        }

        //! Get the text of a line of a (text) document.
        /*!
           \param line Line number.
           \param text Reference to hold text.
		 */
        public CyAutoErr GetText(int line, out string text)
        {
            return m_readOnlyTextDocHelper.GetText(line, out text);
        }

        //! Get the text of the entire document.
        /*!
           \param text Reference to hold text.
		 */
        public CyAutoErr GetAllText(out string text)
        {
            return m_readOnlyTextDocHelper.GetAllText(out text);
        }

        //! Select the specified (fwk) text range of a document.
        /*!
           \param startLine Line number. 1-based.
           \param startOffset  character length of non-white-space before start of text. 0-based.
           \param endLine Line number.  1-based.
           \param endOffset character length of non-white-space text on the line before the selected text 0-based.
		 */
        public CyAutoErr SelectText(int startLine, int startOffset, int endLine, int endOffset)
        {
            // Lines are 1-based here, and the offsets count in the framework's own measure
            // described above rather than raw editor columns, so conversion happens inside the
            // helper.
            return m_readOnlyTextDocHelper.SelectText(startLine, startOffset, endLine, endOffset);
        }

        //! Gets the text currently selected in a document.
        public string SelectedText
        {
            get { return m_readOnlyTextDocHelper.SelectedText; }
        }

        //! Copy the text currently selected in a document (if any) to the clipboard.
        public CyAutoErr CopySelectedTextToClipboard()
        {
            return m_readOnlyTextDocHelper.CopySelectedTextToClipboard();
        }

        //! Move the text cursor position to the specified (fwk) text position.
        /*!
           \param line Line number.  1-based.
           \param offset character length of non-white-space text on the line in front of the insertion position. 0-based.
		 */
        public CyAutoErr SetCursorPosition(int line, int offset)
        {
            // Uses the same 1-based line and framework offset convention as SelectText;
            // GetCursorPosition reports in that convention too, so its results can be passed
            // straight back here.
            return m_readOnlyTextDocHelper.SetCursorPosition(line, offset);
        }

        //! Gets the current text cursor position.
        /*!
           \param line Reference to hold line number.  1-based.
           \param offset Reference to hold character length of non-white-space text on the line in front of the insertion position. 0-based.
		 */
        public CyAutoErr GetCursorPosition(out int line, out int offset)
        {
            return m_readOnlyTextDocHelper.GetCursorPosition(out line, out offset);
        }

        #endregion

        /// <summary>
        /// Read-only queries (line count, text, selection, cursor) go through this helper, which
        /// reads from the SyntaxEditor of the file editor the document had when constructed.
        /// </summary>
        class CyAutoFwkReadOnlyTextDocHelper:CyAutoFwkReadOnlyTextDoc
        {
            WeakReference m_syntaxEditor;

            public CyAutoFwkReadOnlyTextDocHelper(WellaTo fwk, SyntaxEditor editor)
                : base(fwk)
            {
                // Held weakly so this automation object does not keep the editor control alive
                // after the IDE tears it down.
                m_syntaxEditor = new WeakReference(editor);
            }

            protected override SyntaxEditor GetSyntaxEditor()
            {
                // Strong turns the weak reference back into the editor; the message is what
                // surfaces if the editor has already been collected.
                return Strong<SyntaxEditor>(m_syntaxEditor, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
            }
        }
    }
}
