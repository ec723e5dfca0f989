/*
 * Edits a table cell's text in a single-line syntax editor with a case-insensitive completion
 * list. CreateEditingControlImpl builds the nested CyEditingSyntaxEditor from the cell's Text. It
 * applies the cell's Language, member items and image list when they are set. While visible, the
 * editor reports text changes to the table as a dirty cell and opens or aborts the member list as
 * the current word matches an item. Return, Tab and Escape either act on the list or end or cancel
 * the table's edit. Copy, cut and paste through the editing-control interface do nothing and
 * report themselves unavailable.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>    
    /// A CyTableViewSyntaxEditorCell is a CyTableViewTextCell that supports text editing
    /// with an editing control that is set via the CreateEditingControlImpl method.
    /// </summary>
    [DebuggerDisplay("Text={Text}")]
    public class CyTableViewSyntaxEditorCell : CyTableViewTextCell
    {
        public CyTableViewSyntaxEditorCell()
            : base(false)
        { }

        public CyTableViewSyntaxEditorCell(string text)
            : base(false, text)
        { }

        public CyTableViewSyntaxEditorCell(bool spansAllCells)
            : base(spansAllCells)
        { }

        public CyTableViewSyntaxEditorCell(bool spansAllCells, string text)
            : base(spansAllCells, text)
        {
        }
      
        /// <summary>
        /// When left null, the editor keeps its own default language.
        /// </summary>
        public DynamicSyntaxLanguage Language { get; set; }
        
        public IntelliPromptMemberListItem[] MemberListItems { get;set;}
        
        public ImageList MemberImageList{get;set;}             

        /// <summary>
        /// Returns a CyEditingSyntaxEditor that is set as this cell's CreatingEditingControl 
        /// after CreateEditingControl is called.
        /// </summary>
        /// <returns>A new CyEditingSyntaxEditor for this cell</returns>
        protected override ICyTabelViewEditingControl CreateEditingControlImpl()
        {
            // A new editor is created for each edit, so the member list starts empty and gets
            // MemberListItems added again each time.
            CyEditingSyntaxEditor editingControl = new CyEditingSyntaxEditor(OwningTable, Text);
            if (Language != null)
            {
                editingControl.Document.Language = Language;
            }
            // Matching ignores case, a single click completes, and the list hides when the parent
            // form is deactivated.
            editingControl.IntelliPrompt.MemberList.CaseSensitiveMatch = false;
            editingControl.IntelliPrompt.MemberList.CompleteOnSingleClickEnabled = true;
            editingControl.IntelliPrompt.MemberList.HideOnParentFormDeactivate = true;
            if (MemberListItems != null)
            {
                editingControl.IntelliPrompt.MemberList.AddRange(MemberListItems);
            }
            if (MemberImageList != null)
            {
                editingControl.IntelliPrompt.MemberList.ImageList = MemberImageList;
            }
            return editingControl;
        }

        protected class CyEditingSyntaxEditor : CySingleLineSyntaxEditor, ICyTabelViewEditingControl
        {
            /// <summary>
            /// A border that draws nothing, has zero width and a transparent color, so the editor
            /// sits flush inside the cell. Clone returns a new instance because the border has no
            /// state.
            /// </summary>
            private class CyEmptyBorder : ActiproSoftware.Drawing.Border
            {                
                public CyEmptyBorder()
                {                    
                }

                public override ActiproSoftware.Drawing.Border Clone()
                {
                    return new CyEmptyBorder();
                }

                public override void Draw(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, ActiproSoftware.Drawing.Sides sides)
                {
                }

                public override int GetBorderWidth()
                {
                    return 0;
                }

                public override Color GetPrimaryColor()
                {
                    return Color.Transparent;
                }
            }

            private CyTableViewBase m_tableView;
            /// <summary>
            /// True while the constructor sets the initial Text, so that assignment is not reported
            /// to the table as a user change.
            /// </summary>
            private readonly bool m_initializing = true;

            public CyEditingSyntaxEditor(CyTableViewBase tableView, string initialValue)
            {
                m_tableView = tableView;
                Text = initialValue;
                Dock = DockStyle.Fill;
                VisualStudio2005SyntaxEditorRenderer renderer = new VisualStudio2005SyntaxEditorRenderer();
                renderer.Border = new CyEmptyBorder();
                Renderer = renderer;
                // Cleared last, after Text and the renderer are set. Only text changes after this
                // point mark the cell dirty.
                m_initializing = false;
               
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                // Ctrl+Space completes the word at the caret when it is non-empty and otherwise
                // shows the whole list. The key is still passed to the base afterwards.
                if (e.KeyData == (Keys.Space | Keys.Control))
                {
                    TextRange textRange = this.SelectedView.GetCurrentWordTextRange();
                    if (textRange.Length > 0)
                    {
                        this.IntelliPrompt.MemberList.CompleteWord(textRange.StartOffset, textRange.Length);
                    }
                    else
                    {
                        this.IntelliPrompt.MemberList.Show();
                    }
                }
                base.OnKeyDown(e);
            }

            /// <summary>
            /// Copy, Cut and Paste do nothing, and their Can properties return false.
            /// </summary>
            public void Copy()
            {
            }

            public bool CanCopy
            {
                get { return false; }
            }

            public void Cut()
            {
            }

            public bool CanCut
            {
                get { return false; }
            }

            public void Paste()
            {
            }

            public bool CanPaste
            {
                get { return false; }
            }

            public Control EditingControl
            {
                get { return this; }
            }

            public virtual void ApplyCellStyleToEditingControl(CyTableViewStyle style)
            {
                this.Font = style.Font;
                // The style's LineWrap setting decides whether the document is multiline.
                this.Document.Multiline = style.LineWrap;
            }

            public void PrepareEditingControlForEdit(bool selectAll)
            {
                if (selectAll)
                {
                    SelectAll();
                }                
            }

            public object EditingControlFormattedValue
            {
                get { return this.Text; }
                set { this.Text = value.ToString(); }
            }

            public void SelectAll()
            {
                this.SelectedView.Selection.SelectAll();
            }

            protected override void OnTextChanged(EventArgs e)
            {
                if (!m_initializing && this.Visible)
                {
                    m_tableView.NotifyCurrentCellDirty(true);

                    // Shows the list over the current word only when some item extends it.
                    // Example: "se" matches item "select" and shows the list. "select", with no
                    // longer item, aborts it.
                    if (MemberListItemStartsWith(this.SelectedView.GetCurrentWordText()))
                    {
                        TextRange textRange = this.SelectedView.GetCurrentWordTextRange();
                        this.IntelliPrompt.MemberList.Show(textRange.StartOffset, textRange.Length);
                    }
                    else
                    {
                        this.IntelliPrompt.MemberList.Abort();
                    }
                }
                base.OnTextChanged(e);
            }

            /// <summary>
            /// Returns false for empty text. It is true only for an item that starts with text,
            /// ignoring case, and is strictly longer than it.
            /// </summary>
            private bool MemberListItemStartsWith(string text)
            {
                if (text.Length > 0)
                {
                    foreach (IntelliPromptMemberListItem item in this.IntelliPrompt.MemberList)
                    {
                        if (item.Text.StartsWith(text, StringComparison.OrdinalIgnoreCase) && item.Text.Length > text.Length)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Closes the member list when focus leaves, so it does not stay open over the table.
            /// </summary>
            protected override void OnLeave(EventArgs e)
            {
                if (IntelliPrompt != null)
                {
                    IntelliPrompt.MemberList.Abort();  
                }
                base.OnLeave(e);                
            }

            /// <summary>
            /// Up and Down count as input keys only while the list is visible. Otherwise the base
            /// decides.
            /// </summary>
            protected override bool IsInputKey(Keys keyData)
            {
                switch (keyData)
                {
                    case Keys.Up:
                    case Keys.Down:
                        return this.IntelliPrompt.MemberList.Visible;                        
                    default:
                        return base.IsInputKey(keyData);
                }
            }

            /// <summary>
            /// Masking with Keys.KeyCode drops the modifiers, so Shift+Return is treated like
            /// Return. Return and Tab complete a visible, non-virtual list selection first.
            /// Otherwise Return ends the edit, and Tab goes to default processing.
            /// </summary>
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                Keys keyCode = keyData & Keys.KeyCode;
                switch (keyCode)
                {
                    case Keys.Return:
                        if (IntelliPrompt.MemberList.Visible && !IntelliPrompt.MemberList.IsSelectionVirtual)
                        {
                            IntelliPrompt.MemberList.Complete();
                            return true;
                        }
                        m_tableView.EndEdit();
                        return true;
                    case Keys.Tab:
                        if (IntelliPrompt.MemberList.Visible && !IntelliPrompt.MemberList.IsSelectionVirtual)
                        {
                            IntelliPrompt.MemberList.Complete();
                            return true;
                        }
                        break;                    
                    case Keys.Escape:
                    {
                        // The first Escape only closes an open list. With no list showing, Escape
                        // cancels the edit and returns focus to the table.
                        if (IntelliPrompt.MemberList.Visible)
                        {
                            IntelliPrompt.MemberList.Abort();
                            return true;
                        }
                        m_tableView.CancelEdit(); 
                        m_tableView.Focus();
                        return true;
                    }
                }

                return base.ProcessCmdKey(ref msg, keyData);
            }
        }
    }
}
