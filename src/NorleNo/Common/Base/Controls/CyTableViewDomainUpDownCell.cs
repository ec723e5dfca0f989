using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Cell that shows a domain up down in the cell
    /// </summary>
    [DebuggerDisplay("Value={Value}")]
    public class CyTableViewDomainUpDownCell : CyTableViewCell, ICyTableViewEditingCell
    {
        /// <summary>
        /// Creates the cell
        /// </summary>
        /// <param name="spansAllColumns">Determines if this cell will be spans all columns</param>
        public CyTableViewDomainUpDownCell(bool spansAllColumns) : base(spansAllColumns)
        {
            // Starts empty; the editor is built from a snapshot of this list, so items added while
            // editing do not appear until the next edit.
            m_items = new List<object>();
        }

        #region ValueAsString Property
        /// <summary>
        /// A string representation of <see cref="CyTableViewCell.Value"/>.
        /// 
        /// Calls <see cref="Object.ToString"/>.
        /// </summary>  
        public string ValueAsString
        {
            [DebuggerStepThrough]
            get
            {
                // Returns an empty string when Value is null, since drawing and sizing both go
                // through here.
                return Value == null ? string.Empty : Value.ToString();
            }
        }
        #endregion

        #region Items Property
        /// <summary>
        /// This list contains the possible values of the CyTableViewDomainUpDownCell
        /// </summary>
        public List<object> Items
        {
            [DebuggerStepThrough]
            get
            {
                return m_items;
            }
        }
        #endregion

        #region Overrides of CyTableViewTextCell
        /// <summary>
        /// Draws the cell content with the given graphics object for the given text
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="clipBounds">Clipping bounds</param>
        /// <param name="contentBounds">Content bounds for the text</param>
        /// <param name="style">Cell style for the drawing</param>
        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            CyTableViewTextCell.CyTextInfo info = new CyTableViewTextCell.CyTextInfo(g, ValueAsString, style, contentBounds);

            Color foreColor = this.GetForeColor(style);
            using (SolidBrush brush = new SolidBrush(foreColor))
            {
                g.DrawString(info.FormattedText, style.Font, brush, info.FormattedBounds, info.Format);
            }
        }

        /// <summary>
        /// Gets the preffered content size of this cell
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="widthRestriction">width restriction</param>
        /// <param name="heightRestriction">Height restriction</param>
        /// <param name="style">Current style</param>
        /// <returns>Current size of the cell</returns>
        /// <remarks>You can overwrite this method to change the size of the <see cref="CyTableViewCell"/></remarks>
        public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
        {
            Size textSize = GetPrefferedContentSizeForText(g, widthRestriction, heightRestriction, style, ValueAsString);
            return textSize;
        }
        #endregion

        #region Overrides of CyTableViewCell
        /// <summary>
        /// Sets the new content bounds and rearranges the internal members (e.g. editing panel) if necessary
        /// </summary>
        /// <param name="x">X position of the bounds</param>
        /// <param name="y">Y position of the bounds</param>
        /// <param name="width">Width of the bounds</param>
        /// <param name="height">Height of the bounds</param>
        protected internal override void SetContentBounds(int x, int y, int width, int height)
        {
            base.SetContentBounds(x, y, width, height);
            // The floating editor is placed over the cell in client coordinates, so it has to
            // follow the cell whenever the layout moves it during an edit.
            if (IsInEditMode) ((ICyTableViewEditingCell)this).PositionEditingControl();
        }
        #endregion

        #region ICyTableViewEditingControl Members
        ICyTabelViewEditingControl ICyTableViewEditingCell.CreateEditingControl()
        {
            // Items are copied into an array, and the current value is passed both as the selected
            // item and as text so a value not in the list still shows.
            return new CyEditingDomainUpDown(OwningTable, Items.ToArray(), Value, ValueAsString);
        }

        bool ICyTableViewEditingCell.KeyEntersEditMode(KeyEventArgs e)
        {
            // Delete does not open the editor; every other key does.
            if (e.KeyCode == Keys.Delete) return false;
            return true;
        }

        void ICyTableViewEditingCell.PositionEditingControl()
        {
            // Position the editing panel over this cell
            Rectangle bounds = OwningTable.RectangleToClient(EditBounds, CoordinateSystem);
            // Shrinks the panel by one system border so the editor sits inside the cell's grid
            // lines instead of covering them.
            OwningTable.EditingPanel.Bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width - SystemInformation.BorderSize.Width, bounds.Height - SystemInformation.BorderSize.Height);

            VerticalAlignEditControl();
        }

        object ICyTableViewEditingCell.CellEditValue
        {
            get
            {
                // Returns the selected item when one matches, otherwise the typed text, so the
                // committed value may be a string that is not in Items.
                return OwningTable.EditingControl.EditingControlFormattedValue;
            }
            set
            {
                OwningTable.EditingControl.EditingControlFormattedValue = value;
            }
        }

        bool ICyTableViewEditingCell.EditingControlWantsKey(Keys keyData)
        {
            // Every key goes to the editor while it is open, so table navigation keys do not leave
            // the cell mid-edit.
            return true;
        }

        void ICyTableViewEditingCell.EditingControlShowing()
        {
        }
        #endregion

        #region Private members
        private List<object> m_items;
        #endregion

        #region /// Nested class: CyEditingDomainUpDown ///
        /// <summary>
        /// Class that represents a DomainUpDown that is used for editing
        /// </summary>
        protected class CyEditingDomainUpDown : DomainUpDown, ICyTabelViewEditingControl
        {
            /// <summary>
            /// m_initializing stays true through these assignments so that setting the item and
            /// text does not mark the cell dirty before the user changes anything.
            /// </summary>
            public CyEditingDomainUpDown(CyTableViewBase tableView, object[] items, object initialSelectedItem, string initialText)
            {
                m_tableView = tableView;
                this.Items.AddRange(items);
                this.SelectedItem = initialSelectedItem;
                this.Text = initialText;
                m_initializing = false;
            }

            #region Overrides of UpDownBase
            /// <summary>
            /// Called when control loses focus
            /// </summary>
            /// <param name="e">Event arguments</param>
            protected override void OnLeave(EventArgs e)
            {
                base.OnLeave(e);
                // Losing focus commits the edit, the same as pressing Enter.
                m_tableView.EndEdit();
            }
            #endregion

            #region ICyTabelViewEditingControl Members

            public void Copy()
            {
                // Clipboard operations are not offered; the Can* properties return false so
                // callers should check them before calling.
                throw new NotSupportedException();
            }

            public bool CanCopy
            {
                get { return false; }
            }

            public void Cut()
            {
                throw new NotSupportedException();
            }

            public bool CanCut
            {
                get { return false; }
            }

            public void Paste()
            {
                throw new NotSupportedException();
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
                BackColor = style.BackColor;
                ForeColor = style.ForeColor;
                Font = style.Font;
                TextAlign = CyTabelViewEditingControl.GetHorizontalAlignment(style.Alignment);
                // The border is removed because the editor is drawn inside the cell, whose own
                // grid lines frame it.
                BorderStyle = BorderStyle.None;
            }

            public void PrepareEditingControlForEdit(bool selectAll)
            {
                if (selectAll) SelectAll();
            }

            public void SelectAll()
            {
                Select(0, Text.Length);
            }

            public object EditingControlFormattedValue
            {
                get 
                {
                    if (SelectedItem != null) return SelectedItem;
                    return Text;
                }
                set
                {
                    // Only the selection is set; a value not in Items leaves the previous text
                    // shown.
                    SelectedItem = value;
                }
            }
            #endregion

            #region Overrides of UpDownBase
            /// <summary>
            /// Called when the selected text is modified
            /// </summary>
            /// <param name="e">Event arguments</param>
            protected override void OnTextChanged(EventArgs e)
            {
                // Text changes count as user edits only after construction and while the control
                // is shown, so hidden or initial updates leave the cell clean.
                if (!m_initializing && Visible) m_tableView.NotifyCurrentCellDirty(true);

                base.OnTextChanged(e);
            }

            /// <summary>
            /// Called to determine if the input key should be processed or not
            /// </summary>
            /// <param name="keyData">Key data</param>
            /// <returns>True if the key should be processed further, otherwise false</returns>
            protected override bool IsInputKey(Keys keyData)
            {
                switch (keyData)
                {
                    // Remove Keys that are used for navigation in Windows Base. Handled by KeyFilter in CyTableView
                    case Keys.Up:
                    case Keys.Down:
                        // Up and Down are not taken as input, so the table can use them to change
                        // rows instead of scrolling the list.
                        return false;
                    default:
                        return base.IsInputKey(keyData);
                }
            }

            /// <summary>
            /// Called to process the command key
            /// </summary>
            /// <param name="msg">Window Message</param>
            /// <param name="keyData">Current Data</param>
            /// <returns>True for Enter and Escape, otherwise the result of the base implementation</returns>
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                switch (keyData)
                {
                    // process enter key and cancel editing on escape
                    case Keys.Return:
                        m_tableView.EndEdit();
                        return true;
                    case Keys.Escape:
                        m_tableView.CancelEdit();
                        // Focus goes back to the table after cancelling so keyboard navigation
                        // continues from the cell.
                        m_tableView.Focus();
                        return true;
                    default:
                        return base.ProcessCmdKey(ref msg, keyData);
                }
            }   
            #endregion

            #region Private Members
            private CyTableViewBase m_tableView;
            /// <summary>
            /// Initialised to true and cleared at the end of the constructor, so the dirty
            /// notifications only start once construction has finished.
            /// </summary>
            private readonly bool m_initializing = true;
            #endregion
        }
        #endregion
    }
}
