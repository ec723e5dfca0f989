/*
 * Exposes a text editor document through automation calls that return CyAutoErr codes. Editing
 * commands run in delegates passed to SafeCall, and each fetches the CyFileEditor from the base
 * document and calls one of its methods. Read-only queries such as line text, selection and cursor
 * position go to a nested helper. That helper holds only a weak reference to the editor's syntax
 * control, which it captured when this object was built.
 */
namespace NorleNo.Common
{
    using System;
    using NorleNo.Framework;
    using NorleNo.Framework.CyAutoBase;
    using NorleNo.Common.Base;
    using NorleNo.JalneMex;
    #region CyAutoFwkTextDoc
    /// <summary>
    /// C# warps the underlying CyFileEditor in a CyAutoFwkTextDoc.  This object provides
    /// an IDL-friendly implementation sitting atop the .Net-native CyFileEditor.
    /// </summary>
    public class CyAutoFwkTextDoc : CyAutoFwkDoc, ICyAutoFwkTextDoc
    {
        /// <summary>
        /// Created once in the constructor, so it keeps pointing at the syntax editor the document
        /// had at that moment. The read-only members rely on it being non-null.
        /// </summary>
        private CyAutoFwkReadOnlyTextDocHelper m_readOnlyTextDocHelper;

        /// <summary>
        /// Creates the object, taking a reference to the underlying CyFileEditor.
        /// </summary>
        /// <param name="fwk"></param>
        /// <param name="doc"></param>
        public CyAutoFwkTextDoc(WellaTo fwk, ICyDocument doc)
            :base(fwk, doc)
        {
            // Requires the document to be a CyFileEditor. If it is not, GetFileEditor returns null
            // and reading pvt_SyntaxEditor throws, so construction fails.
            m_readOnlyTextDocHelper = new CyAutoFwkReadOnlyTextDocHelper(fwk, GetFileEditor().pvt_SyntaxEditor);
        }

        /// <summary>
        /// Sheesh.  Using null for "default print info" fails (more than likely overridden
        /// in the subclasses).
        /// </summary>
        /// <param name="info"></param>
        public override CyAutoErr Print(CyAutoFwkDocPrintInfo info)
        {
            // The info argument is ignored, and both flags passed to PrintFile are false. This
            // call is not wrapped in SafeCall, so any exception from printing reaches the caller.
            CyFileEditor fe = GetFileEditor();
            fe.PrintFile(false, false);
            return CyAutoErr.Ok;
        }

        #region ICyAutoFwkTextDoc Members

        public CyAutoErr CutSelectedTextToClipboard()
        {
            // The delegate itself can only return OK, so any other code the caller sees has to
            // come from SafeCall.
            return SafeCall(delegate
                {
                    CyFileEditor fe = GetFileEditor();
                    fe.Cut();
                    return CyAutoErr.OK;
                });
        }

        public CyAutoErr PasteFromClipboard()
        {
            return SafeCall(delegate
                {
                    CyFileEditor fe = GetFileEditor();
                    fe.Paste();
                    return CyAutoErr.OK;
                });
        }

        /// <summary>
        /// The text goes in at the caret's absolute offset, and the current selection plays no
        /// part.
        /// </summary>
        public CyAutoErr InsertTextAtCursor(string text)
        {
            return SafeCall(delegate
                {
                    CyFileEditor fe = GetFileEditor();
                    int offset = fe.pvt_SyntaxEditor.Document.PositionToOffset(fe.pvt_SyntaxEditor.Caret.DocumentPosition);
                    // The insert is marked as a programmatic view-side modification rather than
                    // typed input.
                    fe.pvt_SyntaxEditor.Document.InsertText(ActiproSoftware.SyntaxEditor.DocumentModificationType.ProgrammaticViewSide, offset, text);         
                    return CyAutoErr.OK;
                });
        }

        public CyAutoErr DeleteText()
        {
            return SafeCall(delegate
                {
                    CyFileEditor fe = GetFileEditor();
                    fe.Delete();
                    return CyAutoErr.OK;
                });
        }

        public CyAutoErr Undo()
        {
            return SafeCall(delegate
            {
                CyFileEditor fe = GetFileEditor();
                fe.Undo();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr Redo()
        {
            return SafeCall(delegate
            {
                CyFileEditor fe = GetFileEditor();
                fe.Redo();
                return CyAutoErr.OK;
            });
        }

        /// <summary>
        /// Works on whole selected lines through the editor's line-based tabify, not just on the
        /// selected characters.
        /// </summary>
        public CyAutoErr TabifySelectedText()
        {
            return SafeCall(delegate
            {
                CyFileEditor fe = GetFileEditor();
                fe.TabifySelectedLines();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr UnTabifySelectedText()
        {
            return SafeCall(delegate
            {
                CyFileEditor fe = GetFileEditor();
                fe.UntabifySelectedLines();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr MakeSelectedTextUppercase()
        {
            return SafeCall(delegate
            {
                CyFileEditor fe = GetFileEditor();
                fe.MakeSelectedTextUppercase();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr MakeSelectedTextLowercase()
        {
            return SafeCall(delegate
            {
                CyFileEditor fe = GetFileEditor();
                fe.MakeSelectedTextLowercase();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr CommentSelectedText()
        {
            return SafeCall(delegate
            {
                CyFileEditor fe = GetFileEditor();
                fe.CommentSelectedText();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr UncommentSelectedText()
        {
            return SafeCall(delegate
            {
                CyFileEditor fe = GetFileEditor();
                fe.UncommentSelectedText();
                return CyAutoErr.OK;
            });
        }

        /// <summary>
        /// Like the other commands in this region, this adds nothing beyond the editor call, so its
        /// behaviour is whatever CyFileEditor does with the current selection or caret.
        /// </summary>
        public CyAutoErr IncreaseLineIndent()
        {
            return SafeCall(delegate
            {
                CyFileEditor fe = GetFileEditor();
                fe.IncreaseLineIndent();
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr DecreaseLineIndent()
        {
            return SafeCall(delegate
            {
                CyFileEditor fe = GetFileEditor();
                fe.DecreaseLineIndent();
                return CyAutoErr.OK;
            });
        }

        /// <summary>
        /// Gives the shared read-only text logic access to an editor that the enclosing document
        /// owns. The only thing it supplies is GetSyntaxEditor.
        /// </summary>
        private class CyAutoFwkReadOnlyTextDocHelper : CyAutoFwkReadOnlyTextDoc
        {
            /// <summary>
            /// Held weakly so this helper does not keep the editor alive after the application has
            /// released it.
            /// </summary>
            private System.WeakReference m_syntaxEditor;
            
            /// <summary>
            /// Creates the object, taking a reference to the underlying syntax editor.
            /// </summary>
            /// <param name="fwk">The framework object</param>
            /// <param name="editor">The underlying editor object</param>
            public CyAutoFwkReadOnlyTextDocHelper(WellaTo fwk, ActiproSoftware.SyntaxEditor.SyntaxEditor editor)
                :base(fwk)
            {
                m_syntaxEditor = new System.WeakReference(editor);
            }

            protected override ActiproSoftware.SyntaxEditor.SyntaxEditor GetSyntaxEditor()
            {
                // Hands the weak reference to Strong along with an internal-error message, for the
                // case where the editor is no longer available.
                return Strong<ActiproSoftware.SyntaxEditor.SyntaxEditor>(m_syntaxEditor, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
            }
        }

        /// <summary>
        /// Uses as, so a document of any other type gives null. The commands above then fail when
        /// they call into it inside their delegates.
        /// </summary>
        private CyFileEditor GetFileEditor()
        {
            ICyDocument doc = GetDocument();
            return doc as CyFileEditor;
        }

        #endregion

        #region Implementation of ICyAutoFwkReadOnlyTextDoc
        /// <summary>
        /// These members forward unchanged to the helper. They therefore act on the syntax editor
        /// captured at construction, not on a fresh lookup of the document.
        /// </summary>
        public int LineCount
        {
            get
            {
                return m_readOnlyTextDocHelper.LineCount;
            }
        }

        public CyAutoErr GetCharCount(int line, out int count)
        {
            return m_readOnlyTextDocHelper.GetCharCount(line, out count);
        }

        public CyAutoErr GetText(int line, out string text)
        {
            return m_readOnlyTextDocHelper.GetText(line, out text);
        }

        public CyAutoErr GetAllText(out string text)
        {
            return m_readOnlyTextDocHelper.GetAllText(out text);
        }

        /// <summary>
        /// Lines and offsets are passed through as given, so their range checks and base are
        /// decided by the helper.
        /// </summary>
        public CyAutoErr SelectText(int startLine, int startOffset, int endLine, int endOffset)
        {
            return m_readOnlyTextDocHelper.SelectText(startLine, startOffset, endLine, endOffset);
        }

        public string SelectedText
        {
            get
            {
                return m_readOnlyTextDocHelper.SelectedText;
            }
        }

        public CyAutoErr CopySelectedTextToClipboard()
        {
            return m_readOnlyTextDocHelper.CopySelectedTextToClipboard();
        }

        /// <summary>
        /// Moves the caret that InsertTextAtCursor later reads its insert point from.
        /// </summary>
        public CyAutoErr SetCursorPosition(int line, int offset)
        {
            return m_readOnlyTextDocHelper.SetCursorPosition(line, offset);
        }

        public CyAutoErr GetCursorPosition(out int line, out int offset)
        {
            return m_readOnlyTextDocHelper.GetCursorPosition(out line, out offset);
        }

        #endregion
    }
    #endregion
}
