/*
 * Shows a selectable value in a table cell, drawing the text and a drop-down button by hand, and
 * hosts a real ComboBox only while the cell is edited. The cell keeps its choices in Items and its
 * selection in Value; ValueAsString turns the selection into text, optionally through a property
 * named by DisplayMember. Mouse events track whether the pointer is over or pressing the painted
 * button, which drives its look and lets a press on it open the list as soon as editing starts.
 * CreateEditingControl builds the inner CyEditingComboBox from the cell's settings and
 * PositionEditingControl places it over the cell. That combo box reports dirty state and commits,
 * ends or cancels the edit through the table.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace NorleNo.Common.Base.Controls {

    [System.Diagnostics.DebuggerDisplay("ValueAsString={ValueAsString}")]
    public class CyTableViewComboBoxCell<T> : CyTableViewCell, ICyTableViewEditingCell where T : class {
        #region MEMBERS

        /// <summary>
        /// Choices offered in the editor. A copy is taken when editing starts, so later changes
        /// reach an open editor only through UpdateItemsOnEditingControl.
        /// </summary>
        private System.Collections.Generic.List<T> m_items;
        /// <summary>
        /// Set by each DrawContents when the measured text did not fit; read by ToolTipText.
        /// </summary>
        private bool m_ellipsisDisplayed;
        /// <summary>
        /// Color.Empty means the style's fore color is used for the text.
        /// </summary>
        private Color m_selectedItemForecolor;

        // hot/pressed state
        private bool m_buttonHot;
        /// <summary>
        /// Set by a left press while the button is hot and cleared on release or leave; it draws
        /// the button pressed and lets EditingControlShowing open the list.
        /// </summary>
        private bool m_leftMouseDownOnButton;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Defaults: the drop-down button is drawn and the editor is a list-only combo box 100
        /// pixels wide showing 10 items. Auto-complete is off, and a selection change commits
        /// without ending the edit.
        /// </summary>
        public CyTableViewComboBoxCell(bool spansAllColumns) : base(spansAllColumns) {
            m_items = new System.Collections.Generic.List<T>();
            DisplayMember = System.String.Empty;
            m_selectedItemForecolor = Color.Empty;
            DisplayStyle = CyTableViewComboBoxDisplayStyle.DropDown;
            DropDownWidth = 100;
            MaxDropDownItems = 10;
            DropDownStyle = ComboBoxStyle.DropDownList;
            AutoCompleteMode = AutoCompleteMode.None;
            AutoCompleteSource = AutoCompleteSource.None;
            AutoCompleteCustomSource = null;
            AutoEndEditOnUserChangedSelection = false;
        }

        #endregion

        #region PROPERTIES

        public String DisplayMember { get; set; }

        public CyTableViewComboBoxDisplayStyle DisplayStyle { get; set; }

        public Int32 DropDownWidth { get; set; }
        public Int32 MaxDropDownItems { get; set; }

        public ComboBoxStyle DropDownStyle { get; set; }

        public AutoCompleteSource AutoCompleteSource { get; set; }
        public AutoCompleteMode AutoCompleteMode { get; set; }
        public AutoCompleteStringCollection AutoCompleteCustomSource { get; set; }
        public Boolean AutoEndEditOnUserChangedSelection { get; set; }

        /// <summary>
        /// Reflects the last draw only, so it is false before the cell has been painted.
        /// </summary>
        public Boolean EllipsisDisplayed { get { return m_ellipsisDisplayed; } }

        public Color SelectedItemForeColor {
            get { return m_selectedItemForecolor; }
            set { m_selectedItemForecolor = value; }
        }

        /// <summary>
        /// Falls back to the full display text when the text was cut off and no tool tip was set.
        /// </summary>
        public override string ToolTipText {
            get {
                String s = base.ToolTipText;
                if(EllipsisDisplayed && String.IsNullOrEmpty(s)) {
                    return ValueAsString;
                }
                return s;
            }
            set { base.ToolTipText = value; }
        }

        public System.Collections.Generic.List<T> Items { get { return m_items; } }

        #endregion

        #region METHODS

        /// <summary>
        /// Rebuilds the open editor's list from Items and re-selects the item that was selected
        /// before; does nothing outside edit mode.
        /// </summary>
        public void UpdateItemsOnEditingControl() {
            if(IsInEditMode) {
                CyEditingComboBox editingControl = OwningTable.EditingControl as CyEditingComboBox;
                Object selectedItem = editingControl.SelectedItem;
                editingControl.Items.Clear();
                foreach(T tmp in Items) {
                    Object obj = tmp;
                    editingControl.Items.Add(obj);
                }
                editingControl.SelectedItem = selectedItem;
                editingControl.ForceItemRefresh();
            }
        }
        public void ForceItemsRefresh() {
            if(IsInEditMode) {
                CyEditingComboBox editingControl = OwningTable.EditingControl as CyEditingComboBox;
                editingControl.ForceItemRefresh();
            }
        }

        /// <summary>
        /// Pushes the current inherited style onto the open editor; does nothing outside edit mode.
        /// </summary>
        public void UpdateStyleOnEditingControl() {
            if(IsInEditMode) {
                CyEditingComboBox editingControl = OwningTable.EditingControl as CyEditingComboBox;
                editingControl.ApplyCellStyleToEditingControl(InheritedStyle);
            }
        }

        /// <summary>
        /// Without DisplayMember the value's own ToString is used; with it, the public property of
        /// that name is read by reflection from the value's runtime type. A null value, or a type
        /// without that property, yields null. Example: DisplayMember "Name" and a value whose Name
        /// is "Alpha" give "Alpha".
        /// </summary>
        public String ValueAsString {
            get {
                Object val = null;
                if(String.IsNullOrEmpty(DisplayMember)) {
                    val = Value;
                }
                else {
                    if(Value != null) {
                        System.Type t = Value.GetType();
                        PropertyInfo p = t.GetProperty(DisplayMember);
                        val = (p == null ? null : p.GetValue(Value, null));
                    }
                }
                if(val != null) {
                    return val.ToString();
                }
                return null;
            }
        }

        /// <summary>
        /// Null when Value is not a T.
        /// </summary>
        public T SelectedItem {
            get { return Value as T; }
            set { Value = value; }
        }

        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style) {
            Rectangle drawBounds = contentBounds;
            Rectangle pseudoComboBoxButtonsRect;
            ComboBoxState pseudoComboBoxButtonsState;
            ButtonState pseudocomboBoxButtonsStateX;
            switch(DisplayStyle) {
                case CyTableViewComboBoxDisplayStyle.ComboBox:
                case CyTableViewComboBoxDisplayStyle.DropDown:
                    // In the ComboBox and DropDown styles the button takes the right end of the
                    // content, clipped to it, and the text area shrinks by its width; other styles
                    // give the full width to the text.
                    pseudoComboBoxButtonsRect = CalcButtonBounds(contentBounds);
                    pseudoComboBoxButtonsRect = Rectangle.Intersect(pseudoComboBoxButtonsRect, contentBounds);
                    drawBounds.Width -= pseudoComboBoxButtonsRect.Width;
                    // Visual-style rendering is used when available; otherwise the classic
                    // ControlPaint button is drawn.
                    if(ComboBoxRenderer.IsSupported) {
                        pseudoComboBoxButtonsState = GetComboBoxState(style);
                        ComboBoxRenderer.DrawDropDownButton(g, pseudoComboBoxButtonsRect, pseudoComboBoxButtonsState);
                    }
                    else {
                        pseudocomboBoxButtonsStateX = GetButtonState(style);
                        ControlPaint.DrawComboButton(g, pseudoComboBoxButtonsRect, pseudocomboBoxButtonsStateX);
                    }
                    break;
            }
            String text = ValueAsString;
            // CyTextInfo is built for the narrowed area, and its formatted text, bounds and format
            // drive the drawing.
            CyTableViewTextCell.CyTextInfo ti = new CyTableViewTextCell.CyTextInfo(g, text, style, drawBounds);
            Color textColor;
            if(SelectedItemForeColor != Color.Empty) {
                textColor = SelectedItemForeColor;
            }
            else {
                textColor = GetForeColor(style);
            }
            using(SolidBrush sb = new SolidBrush(textColor)) {
                g.DrawString(ti.FormattedText, style.Font, sb, ti.FormattedBounds, ti.Format);
            }
            // Compares the measured size with the text area, so the tool tip fallback appears only
            // after a draw in which the text overflowed.
            m_ellipsisDisplayed = (ti.TextSize.Width > drawBounds.Width || ti.TextSize.Height > drawBounds.Height);
        }

        /// <summary>
        /// Read-only cells look disabled only when the style says so; hover and press show only on
        /// writable cells.
        /// </summary>
        private ComboBoxState GetComboBoxState(CyTableViewStyle style) {
            ComboBoxState pseudoComboBoxButtonsState;
            if(style.ShowDisabledOnReadonly && Readonly) {
                pseudoComboBoxButtonsState = ComboBoxState.Disabled;
            }
            else if(!Readonly && m_buttonHot) {
                if(m_leftMouseDownOnButton) {
                    pseudoComboBoxButtonsState = ComboBoxState.Pressed;
                }
                else {
                    pseudoComboBoxButtonsState = ComboBoxState.Hot;
                }
            }
            else {
                pseudoComboBoxButtonsState = ComboBoxState.Normal;
            }
            return pseudoComboBoxButtonsState;
        }
        /// <summary>
        /// Classic counterpart of GetComboBoxState; ButtonState has no hot look, so hover without a
        /// press draws as Normal.
        /// </summary>
        private ButtonState GetButtonState(CyTableViewStyle style) {
            ButtonState pseudocomboBoxButtonsStateX;
            if(style.ShowDisabledOnReadonly && Readonly) {
                pseudocomboBoxButtonsStateX = ButtonState.Inactive;
            }
            else if(!Readonly && m_buttonHot) {
                if(m_leftMouseDownOnButton) {
                    pseudocomboBoxButtonsStateX = ButtonState.Pushed;
                }
                else {
                    pseudocomboBoxButtonsStateX = ButtonState.Normal;
                }
            }
            else {
                pseudocomboBoxButtonsStateX = ButtonState.Normal;
            }
            return pseudocomboBoxButtonsStateX;
        }

        /// <summary>
        /// Adds the button width plus one pixel to the text size. The button width comes from the
        /// current ContentBounds, and the restrictions are passed on for the text only.
        /// </summary>
        public override Size GetPrefferedContentSize(Graphics g, Int32 widthRestriction, Int32 heightRestriction, CyTableViewStyle style) {
            Size sz = GetPrefferedContentSizeForText(g, widthRestriction, heightRestriction, style, ValueAsString);
            switch(DisplayStyle) {
                case CyTableViewComboBoxDisplayStyle.ComboBox:
                case CyTableViewComboBoxDisplayStyle.DropDown:
                    Rectangle comboBoxButtons = CalcButtonBounds(ContentBounds);
                    sz.Width += comboBoxButtons.Width + 1;
                    break;
            }
            return sz;
        }
        /// <summary>
        /// Content bounds can change while editing, so the hosted editor is moved with them.
        /// </summary>
        protected internal override void SetContentBounds(Int32 x, Int32 y, Int32 width, Int32 height) {
            base.SetContentBounds(x, y, width, height);
            if(IsInEditMode) {
                ((ICyTableViewEditingCell)this).PositionEditingControl();
            }
        }

        #endregion

        #region ICYTABLEVIEWEDITINGCELL

        /// <summary>
        /// Items is copied to an array here, so the editor holds its own list; Value and its
        /// display text set the initial selection and text.
        /// </summary>
        public virtual ICyTabelViewEditingControl CreateEditingControl() {
            return new CyEditingComboBox(OwningTable, Items.ToArray(), Value, ValueAsString) {
                DisplayMember = this.DisplayMember,
                DropDownWidth = this.DropDownWidth,
                MaxDropDownItems = this.MaxDropDownItems,
                DropDownStyle = DropDownStyle,
                AutoCompleteMode = AutoCompleteMode,
                AutoCompleteSource = AutoCompleteSource,
                AutoCompleteCustomSource = AutoCompleteCustomSource,
                AutoEndEditOnUserChangedSelection = AutoEndEditOnUserChangedSelection
            };
        }

        bool ICyTableViewEditingCell.KeyEntersEditMode(KeyEventArgs e) {
            return true;
        }
        /// <summary>
        /// EditBounds is converted to table client coordinates. With a cell border the panel is
        /// made one system border narrower and shorter, and the combo box fills the panel.
        /// </summary>
        void ICyTableViewEditingCell.PositionEditingControl() {
            Rectangle editingBounds = OwningTable.RectangleToClient(EditBounds, CoordinateSystem);
            if(InheritedStyle.BorderStyle != ButtonBorderStyle.None) {
                OwningTable.EditingPanel.Bounds = new Rectangle(editingBounds.X, editingBounds.Y, editingBounds.Width - SystemInformation.BorderSize.Width, editingBounds.Height - SystemInformation.BorderSize.Height);
            }
            else {
                OwningTable.EditingPanel.Bounds = new Rectangle(editingBounds.X, editingBounds.Y, editingBounds.Width, editingBounds.Height);
            }
            OwningTable.EditingControl.EditingControl.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Passes straight through to the hosted editor, so it is usable only while an editor
        /// exists.
        /// </summary>
        object ICyTableViewEditingCell.CellEditValue {
            get { return OwningTable.EditingControl.EditingControlFormattedValue; }
            set { OwningTable.EditingControl.EditingControlFormattedValue = value; }
        }

        /// <summary>
        /// Editable styles keep every key for their text, and the list-only style lets Delete go to
        /// the table; any other style claims no keys.
        /// </summary>
        bool ICyTableViewEditingCell.EditingControlWantsKey(Keys keyData) {
            switch(DropDownStyle) {
                case ComboBoxStyle.Simple:
                case ComboBoxStyle.DropDown:
                    return true;
                case ComboBoxStyle.DropDownList:
                    if(keyData == Keys.Delete) {
                        return false;
                    }
                    return true;
                default:
                    return false;
            }
        }
        void ICyTableViewEditingCell.EditingControlShowing() {
            EditingControlShowing();
        }
        /// <summary>
        /// When editing began with a left press on the painted button, the list opens at once, so
        /// one press acts like a press on a real combo box.
        /// </summary>
        protected virtual void EditingControlShowing() {
            if(m_leftMouseDownOnButton && OwningTable.EditingControl != null) {
                CyEditingComboBox _cyCBox = OwningTable.EditingControl.EditingControl as CyEditingComboBox;
                if(_cyCBox != null) {
                    _cyCBox.DroppedDown = true;
                }
            }
        }

        #endregion
        #region U T I L I T I E S

        /// <summary>
        /// Example: with content right edge R and DefaultHeight H, the button starts at R-(H-1) and
        /// is H-2 wide. It therefore ends one pixel inside the right edge and is one pixel shorter
        /// than the content. Other styles have no button.
        /// </summary>
        private Rectangle CalcButtonBounds(Rectangle contentBounds) {
            Rectangle result;
            switch(DisplayStyle) {
                case CyTableViewComboBoxDisplayStyle.Nothing:
                    result = Rectangle.Empty;
                    break;
                case CyTableViewComboBoxDisplayStyle.ComboBox:
                case CyTableViewComboBoxDisplayStyle.DropDown:
                    result = new Rectangle(contentBounds.Right - (CyTableViewRow.DefaultHeight - 1), contentBounds.Y, CyTableViewRow.DefaultHeight - 2, contentBounds.Height - 1);
                    break;
                default:
                    result = Rectangle.Empty;
                    break;
            }
            return result;
        }

        #endregion

        #region ELEMENT EVENTS

        /// <summary>
        /// The pointer is converted with the cell's CoordinateSystem and tested against the clipped
        /// button; only a change in hover repaints.
        /// </summary>
        protected override void OnMouseMove(CyTableViewMouseEventArgs e) {
            Point screenPoint = OwningTable.PointFromClient(e.Location, CoordinateSystem);
            Rectangle buttonBounds = CalcButtonBounds(ContentBounds);
            buttonBounds = Rectangle.Intersect(buttonBounds, ContentBounds);
            Boolean buttonHot = buttonBounds.Contains(screenPoint);
            if(buttonHot != m_buttonHot) {
                m_buttonHot = buttonHot;
                OwningTable.Invalidate(this);
            }

            base.OnMouseMove(e);
        }
        /// <summary>
        /// A press counts only when it starts on the button.
        /// </summary>
        protected override void OnMouseDown(CyTableViewMouseEventArgs e) {
            if(m_buttonHot && e.Button == MouseButtons.Left) {
                m_leftMouseDownOnButton = true;
                OwningTable.Invalidate(this);
            }
            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(CyTableViewMouseEventArgs e) {
            if(m_leftMouseDownOnButton) {
                m_leftMouseDownOnButton = false;
                OwningTable.Invalidate(this);
            }

            base.OnMouseUp(e);
        }
        /// <summary>
        /// Leaving the cell drops both hover and press, so the button does not stay highlighted.
        /// </summary>
        protected override void OnMouseLeave() {
            if(m_buttonHot || m_leftMouseDownOnButton) {
                m_buttonHot = false;
                m_leftMouseDownOnButton = false;
                if(OwningTable != null) {
                    OwningTable.Invalidate(this);
                }
            }

            base.OnMouseLeave();
        }

        #endregion

        #region INNER CLASS 

        /// <summary>
        /// ComboBox hosted by the table while the cell is edited. User changes report the cell
        /// dirty through the owning table, and a committed selection commits or ends the edit;
        /// Escape cancels and Return ends it.
        /// </summary>
        protected class CyEditingComboBox : ComboBox, ICyTabelViewEditingControl {
            protected CyTableViewBase m_tableView;

            public Boolean AutoCommitOnUserChangedSelection { get; set; }
            public Boolean AutoEndEditOnUserChangedSelection { get; set; }

            /// <summary>
            /// Baselines for spotting real changes: the text for OnTextChanged and the index for
            /// the Return key.
            /// </summary>
            private String m_prevText;
            private Int32 m_prevIndex;

            /// <summary>
            /// True only inside the constructor, so filling the items and setting the initial
            /// selection and text do not mark the cell dirty; readonly still allows the one reset
            /// at the end of the constructor.
            /// </summary>
            private readonly Boolean m_initializing = true;

            /// <summary>
            /// Order matters here: the items must be present before SelectedItem can pick one, and
            /// the baselines are taken only after the initial text is set.
            /// </summary>
            public CyEditingComboBox(CyTableViewBase tableView, Object[] items, Object initialSelectedItem, String initialText) {
                m_tableView = tableView;
                Items.AddRange(items);
                SelectedItem = initialSelectedItem;
                Text = initialText;
                AutoCommitOnUserChangedSelection = true;
                m_prevText = Text;
                m_prevIndex = SelectedIndex;
                m_initializing = false;
            }

            #region ICYTABLEVIEWEDITINGCONTROL

            /// <summary>
            /// Clipboard commands do nothing in this editor, and each Can property reports false.
            /// </summary>
            public void Copy() {
            }
            public Boolean CanCopy {
                get { return false; }
            }
            public void Cut() {
            }
            public Boolean CanCut {
                get { return false; }
            }
            public void Paste() {
            }
            public Boolean CanPaste {
                get { return false; }
            }
            public Control EditingControl {
                get { return this; }
            }
            public virtual void ApplyCellStyleToEditingControl(CyTableViewStyle style) {
                BackColor = style.BackColor;
                ForeColor = style.ForeColor;
                Font = style.Font;
            }

            public void PrepareEditingControlForEdit(Boolean selectAll) {
                if(selectAll) {
                    SelectAll();
                }
            }
            /// <summary>
            /// Returns the selected item, or the typed text when no list item is selected;
            /// assigning changes only the selection.
            /// </summary>
            public Object EditingControlFormattedValue {
                get {
                    if(SelectedItem != null) {
                        return SelectedItem;
                    }
                    return Text;
                }
                set {
                    SelectedItem = value;
                }
            }

            public void ForceItemRefresh() {
                RefreshItems();
            }

            #endregion

            #region COMBOBOX EVENTS

            /// <summary>
            /// Raised for a user selection. It marks the cell dirty and, with auto commit on,
            /// either ends the edit or only commits, as AutoEndEditOnUserChangedSelection decides.
            /// The index baseline is updated afterwards, so Return does not report the same change
            /// again.
            /// </summary>
            protected override void OnSelectionChangeCommitted(EventArgs e) {
                if(!m_initializing && Visible) {
                    m_tableView.NotifyCurrentCellDirty(true);
                    if(AutoCommitOnUserChangedSelection) {
                        if(AutoEndEditOnUserChangedSelection) {
                            m_tableView.EndEdit();
                        }
                        else {
                            m_tableView.CommitEdit();
                        }
                    }
                }
                base.OnSelectionChangeCommitted(e);
                m_prevIndex = SelectedIndex;
            }

            /// <summary>
            /// Only text that differs from the last text seen marks the cell dirty, and a hidden
            /// editor never does.
            /// </summary>
            protected override void OnTextChanged(EventArgs e) {
                if(!m_initializing && m_prevText != Text && Visible) {
                    m_tableView.NotifyCurrentCellDirty(true);
                }
                m_prevText = Text;
                base.OnTextChanged(e);
            }

            /// <summary>
            /// Up and Down count as input keys while the editor is visible, so the combo box
            /// receives them to move through its items.
            /// </summary>
            protected override Boolean IsInputKey(Keys keyData) {
                if(keyData == Keys.Down) {
                    return Visible;
                }
                if(keyData == Keys.Up) {
                    return Visible;
                }
                return base.IsInputKey(keyData);
            }

            /// <summary>
            /// Escape discards the edit and gives focus back to the table. Return marks the cell
            /// dirty if the selection moved since the last committed selection, ends the edit and
            /// closes the list. Both keys are consumed.
            /// </summary>
            protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData) {
                switch(keyData) {
                    case Keys.Escape:
                        m_tableView.CancelEdit();
                        m_tableView.Focus();
                        return true;
                    case Keys.Return:
                        if(m_prevIndex != SelectedIndex) {
                            m_tableView.NotifyCurrentCellDirty(true);
                        }
                        m_tableView.EndEdit();
                        DroppedDown = false;
                        return true;
                }
                return base.ProcessCmdKey(ref msg, keyData);
            }

            #endregion

            #region ICyTabelViewEditingControl

            /// <summary>
            /// Explicit interface member that forwards to ComboBox.SelectAll, which selects the
            /// editable text.
            /// </summary>
            void ICyTabelViewEditingControl.SelectAll() {
                SelectAll();
            }

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Fixes the item type to Object, so any object can be added to Items.
    /// </summary>
    public class CyTableViewComboBoxCell : CyTableViewComboBoxCell<Object> {
        public CyTableViewComboBoxCell(Boolean spansAllColumns) : base(spansAllColumns) { }
    }
}
