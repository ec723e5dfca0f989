/*
 * Draws a boolean glyph inside a table cell and lets the user toggle it with the mouse, or with
 * Enter or Space, while the cell is in edit mode. CyTableViewCheckCell tracks hot and pressed
 * state from mouse events. It keeps the uncommitted value in its own field instead of hosting a
 * child control, and it repaints through the owning table. Subclasses supply only the glyph size
 * and its painting. CyTableViewCheckBoxCell paints that glyph with CheckBoxRenderer and adds a
 * mixed look. Editing starts with CreateEditingControl, which seeds the edit value from Checked;
 * each toggle then changes that value and, with AutoCommitOnUserClick, commits it to the table at
 * once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace NorleNo.Common.Base.Controls {

    [System.Diagnostics.DebuggerDisplay("Checked={Checked}")]
    public abstract class CyTableViewCheckCell : CyTableViewCell, ICyTableViewEditingCell {

        #region MEMBERS

        /// <summary>
        /// Glyph rectangle from the last DrawContents, in the cell's coordinate system; used for
        /// hit testing and preferred size, so it stays empty until the cell has been drawn once.
        /// </summary>
        private Rectangle m_glyphBounds;
        /// <summary>
        /// True while the pointer is over the glyph, or over the whole cell when RelaxedHitTest is
        /// set; drives the hot and pressed look and gates clicks.
        /// </summary>
        private Boolean m_hot;

        /// <summary>
        /// Uncommitted value while editing, reached through CellEditValue and EditValue; holds a
        /// boxed Boolean once editing has started.
        /// </summary>
        private Object m_editingValue;
        /// <summary>
        /// Set only while CreateEditingControl seeds the edit value, so that seeding does not mark
        /// the current cell dirty.
        /// </summary>
        private Boolean m_initializingEditing;


        /// <summary>
        /// True when the left button went down while the pointer was hot; a click toggles only with
        /// this and m_hot both set, and it selects the pressed look.
        /// </summary>
        private Boolean m_mouseDownOn;

        #endregion

        #region CONSTRUCTORS

        protected CyTableViewCheckCell(Boolean spansAllColumns)
            : this(spansAllColumns, false) {

        }
        /// <summary>
        /// Value must hold a Boolean from here on, because Checked and EditValue unbox it directly.
        /// </summary>
        protected CyTableViewCheckCell(Boolean spansAllColumns, Boolean isChecked)
            : base(spansAllColumns) {
            Value = isChecked;
            AutoCommitOnUserClick = true;
            GlyphAlignement = System.Drawing.ContentAlignment.MiddleCenter;
        }
        #endregion

        #region PROPERTIES

        public Boolean AutoCommitOnUserClick { get; set; }

        public System.Drawing.ContentAlignment GlyphAlignement { get; set; }

        /// <summary>
        /// Reads and writes the committed Value; the setter repaints the cell when it belongs to a
        /// table.
        /// </summary>
        public virtual Boolean Checked {
            get { return (Boolean)Value; }
            set {
                Value = value;
                if(OwningTable != null) {
                    OwningTable.Invalidate(this);
                }
            }
        }
        /// <summary>
        /// When true, the whole cell Bounds counts as the glyph for hover and click, not just the
        /// drawn glyph rectangle.
        /// </summary>
        public Boolean RelaxedHitTest { get; set; }

        #endregion

        #region CONTENT ELEMENT EVENTS

        protected override void OnMouseEnter() {
            UpdateHotState();
            base.OnMouseEnter();
        }
        protected override void OnMouseMove(CyTableViewMouseEventArgs e) {
            UpdateHotState();
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Control.MousePosition is in screen coordinates, so the hit rectangle is converted to the
        /// screen first. Only a change in hot state repaints. If the left button is not held at
        /// that moment, the pressed flag is dropped, so a press is forgotten once the pointer
        /// crosses the glyph edge with the button released.
        /// </summary>
        private void UpdateHotState() {
            Rectangle bounds = OwningTable.RectangleToScreen(RelaxedHitTest ? Bounds : m_glyphBounds, CoordinateSystem);
            Boolean hot = bounds.Contains(Control.MousePosition);
            if(m_hot != hot) {
                m_hot = hot;
                if(Control.MouseButtons != MouseButtons.Left) {
                    m_mouseDownOn = false;
                }
                OwningTable.Invalidate(this);
            }
        }

        protected override void OnMouseLeave() {
            if(m_hot) {
                m_hot = false;
                if(OwningTable != null) {
                    OwningTable.Invalidate(this);
                }
            }
            base.OnMouseLeave();
        }

        /// <summary>
        /// A left press records whether it landed on the glyph; a press outside clears an earlier
        /// pressed flag.
        /// </summary>
        protected override void OnMouseDown(CyTableViewMouseEventArgs e) {
            if(e.Button == MouseButtons.Left && m_mouseDownOn != m_hot) {
                m_mouseDownOn = m_hot;
                OwningTable.Invalidate(this);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(CyTableViewMouseEventArgs e) {
            if(m_mouseDownOn) {
                m_mouseDownOn = false;
                OwningTable.Invalidate(this);
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Toggles only in edit mode, and only when the pointer is still over the glyph and the
        /// press began there.
        /// </summary>
        protected override void OnMouseClick(CyTableViewMouseEventArgs e) {
            if(IsInEditMode && m_hot && m_mouseDownOn) {
                m_mouseDownOn = false;
                HandleUserToggledValue();
            }
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Flips the edit value and commits at once when AutoCommitOnUserClick is set; returns whether the key or click was used.
        /// </summary>
        private Boolean HandleUserToggledValue() {
            // CanUserToggleValue sees the value before the flip; a false result leaves the value
            // unchanged and reports the input as unused.
            if(CanUserToggleValue(EditValue)) {
                EditValue = !EditValue;
                if(AutoCommitOnUserClick) {
                    OwningTable.CommitEdit();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Receives the current edit value, so an override can refuse a toggle in one direction;
        /// the base always allows it.
        /// </summary>
        protected virtual Boolean CanUserToggleValue(Boolean currentValue) {
            return true;
        }

        #endregion

        #region DRAWING

        /// <summary>
        /// Visual state chosen in DrawContents and handed to the subclass glyph methods.
        /// </summary>
        protected enum CyState {
            DISABLED, PRESSED, HOT, NORMAL
        }

        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style) {
            CyState state;
            // Read-only cells look disabled only when the style asks for it; otherwise they draw
            // normal, and hover or press show only on writable cells.
            if(style.ShowDisabledOnReadonly && Readonly) {
                state = CyState.DISABLED;
            }
            else if(!Readonly && m_hot) {
                if(m_mouseDownOn) {
                    state = CyState.PRESSED;
                }
                else {
                    state = CyState.HOT;
                }
            }
            else {
                state = CyState.NORMAL;
            }

            // In edit mode the uncommitted value is drawn, so a click shows before it is
            // committed.
            Boolean drawChecked = (IsInEditMode ? EditValue : Checked);
            // Example: content (10,20,40,18) with padding 2 on each side gives (12,22,36,14), the
            // area in which the glyph is aligned.
            Rectangle paddedContent = new Rectangle(contentBounds.X + InheritedStyle.Padding.Left,
                contentBounds.Y + InheritedStyle.Padding.Top,
                contentBounds.Width - InheritedStyle.Padding.Left - InheritedStyle.Padding.Right,
                contentBounds.Height - InheritedStyle.Padding.Top - InheritedStyle.Padding.Bottom);

            // The glyph size is measured on a Graphics created from the owning table and disposed
            // after the block. The aligned result is cached in m_glyphBounds for hit testing and
            // GetPrefferedContentSize.
            using(Graphics gr = OwningTable.CreateGraphics()) {
                Size glyphSize = GetGlyphSize(gr, state, drawChecked);
                m_glyphBounds = CyBasic.AlignRectOnRect(new Rectangle(Point.Empty, glyphSize), paddedContent, GlyphAlignement);


                Boolean focused = (OwningTable != null && ReferenceEquals(OwningTable.CurrentCell, this));
                RectangleF clipBoundsBackup = g.ClipBounds;
                // Clipping to the glyph within the content keeps a glyph larger than the cell from
                // painting over its neighbours; the previous clip is restored afterwards.
                g.SetClip(Rectangle.Intersect(m_glyphBounds, contentBounds));
                DrawGlyph(g, m_glyphBounds, style, state, focused, drawChecked);
                g.SetClip(clipBoundsBackup);
            }
        }

        /// <summary>
        /// Returns the glyph size from the last draw and ignores the restrictions; before the first
        /// draw this is an empty size.
        /// </summary>
        public override Size GetPrefferedContentSize(Graphics g, Int32 widthRestriction, Int32 heightRestriction, CyTableViewStyle style) {
            Size sz = m_glyphBounds.Size;
            return sz;
        }

        protected abstract Size GetGlyphSize(Graphics g, CyState state, Boolean drawChecked);
        protected abstract void DrawGlyph(Graphics g, Rectangle bounds, CyTableViewStyle style, CyState state, Boolean focused, Boolean drawChecked);

        #endregion

        #region ICYTABLEVIEWEDITINGCELL

        /// <summary>
        /// No separate control is hosted. The edit value is copied from Checked with
        /// m_initializingEditing set, so the table is not told the cell is dirty, and null is
        /// returned.
        /// </summary>
        ICyTabelViewEditingControl ICyTableViewEditingCell.CreateEditingControl() {
            m_initializingEditing = true;
            EditValue = Checked;
            m_initializingEditing = false;
            return null;
        }

        /// <summary>
        /// Any key except Delete starts editing.
        /// </summary>
        bool ICyTableViewEditingCell.KeyEntersEditMode(KeyEventArgs e) {
            if(e.KeyCode == Keys.Delete) {
                return false;
            }
            return true;
        }
        void ICyTableViewEditingCell.PositionEditingControl() {
        }

        /// <summary>
        /// Each user change marks the current cell dirty, except the initial seed and changes on a
        /// hidden cell; every change repaints.
        /// </summary>
        Object ICyTableViewEditingCell.CellEditValue {
            get { return m_editingValue; }
            set {
                m_editingValue = value;
                if(OwningTable != null) {
                    if(!m_initializingEditing && Visible) {
                        OwningTable.NotifyCurrentCellDirty(true);
                    }
                    OwningTable.Invalidate(this);
                }
            }
        }

        /// <summary>
        /// Only Return is reported as wanted while editing; all other keys are left to the table.
        /// </summary>
        bool ICyTableViewEditingCell.EditingControlWantsKey(Keys keyData) {
            switch(keyData) {
                case Keys.Return:
                    return true;
                default:
                    return false;
            }
        }

        void ICyTableViewEditingCell.EditingControlShowing() {
        }

        #endregion

        #region KEYBOARD

        /// <summary>
        /// In edit mode Enter and Space both toggle, and the result says whether the toggle
        /// happened; outside edit mode the base handling applies.
        /// </summary>
        protected internal override Boolean ProcessEnterKey(Keys keyData) {
            if(IsInEditMode) {
                return HandleUserToggledValue();
            }
            return base.ProcessEnterKey(keyData);
        }

        protected internal override Boolean ProcessSpaceKey(Keys keyData) {
            if(IsInEditMode) {
                return HandleUserToggledValue();
            }
            return base.ProcessSpaceKey(keyData);
        }

        #endregion

        #region SPECIALS

        /// <summary>
        /// Unboxes the edit value to Boolean; it can be read only after CreateEditingControl has
        /// seeded a value, since a null cannot be unboxed.
        /// </summary>
        private Boolean EditValue {
            get { return (Boolean)((ICyTableViewEditingCell)this).CellEditValue; }
            set { ((ICyTableViewEditingCell)this).CellEditValue = value; }
        }

        #endregion
    }

    [System.Diagnostics.DebuggerDisplay("Checked={Checked}")]
    public class CyTableViewCheckBoxCell : CyTableViewCheckCell {
        #region Members
        /// <summary>
        /// When true, the glyph draws the mixed state whatever the checked value is.
        /// </summary>
        private Boolean m_checkStateIndeterminate;
        #endregion

        #region Properties
        /// <summary>
        /// Turning the flag on also sets Value to true and repaints; turning it off only clears the
        /// flag and leaves Value as it is.
        /// </summary>
        public Boolean CheckStateIndeterminate {
            get { return m_checkStateIndeterminate; }
            set {
                if(m_checkStateIndeterminate != value) {
                    m_checkStateIndeterminate = value;
                    if(m_checkStateIndeterminate) {
                        Value = value;
                        if(OwningTable != null) {
                            OwningTable.Invalidate(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assigning Checked always leaves the mixed state before the new value is stored.
        /// </summary>
        public override Boolean Checked {
            get {
                return base.Checked;
            }
            set {
                CheckStateIndeterminate = false;
                base.Checked = value;
            }
        }
        #endregion

        #region Constructors
        public CyTableViewCheckBoxCell(Boolean spansAllColumns) : base(spansAllColumns, false) { }
        public CyTableViewCheckBoxCell(Boolean spansAllColumns, Boolean isChecked) : base(spansAllColumns, isChecked) { }
        #endregion

        #region GlyphMethods
        /// <summary>
        /// The size comes from CheckBoxRenderer for the exact state that will be drawn.
        /// </summary>
        protected override Size GetGlyphSize(Graphics g, CyState state, Boolean drawChecked) {
            Size glyphSize = CheckBoxRenderer.GetGlyphSize(g, GetState(state, drawChecked, CheckStateIndeterminate));
            return glyphSize;
        }
        protected override void DrawGlyph(Graphics g, Rectangle bounds, CyTableViewStyle style, CyState state, Boolean focused, Boolean drawChecked) {
            // With an empty text and text rectangle, CheckBoxRenderer draws only the box at
            // bounds.Location; the focus flag is passed on from DrawContents.
            CheckBoxRenderer.DrawCheckBox(g, bounds.Location, Rectangle.Empty, System.String.Empty, style.Font, focused, GetState(state, drawChecked, CheckStateIndeterminate));
        }

        /// <summary>
        /// Maps the cell state plus the checked and mixed flags to one of twelve CheckBoxState
        /// values, and mixed outranks checked. Example: PRESSED, checked and not mixed gives
        /// CheckedPressed; PRESSED with mixed set gives MixedPressed whatever drawChecked is. An
        /// unknown state falls back to normal.
        /// </summary>
        private static CheckBoxState GetState(CyState state, Boolean drawChecked, Boolean checkStateIndeterminate) {
            switch(state) {
                case CyState.DISABLED:
                    return GetDisabledState(drawChecked, checkStateIndeterminate);
                case CyState.PRESSED:
                    return GetPressedState(drawChecked, checkStateIndeterminate);
                case CyState.HOT:
                    return GetHotState(drawChecked, checkStateIndeterminate);
                case CyState.NORMAL:
                    return GetNormalState(drawChecked, checkStateIndeterminate);
                default:
                    return GetNormalState(drawChecked, checkStateIndeterminate);
            }
        }

        private static CheckBoxState GetNormalState(Boolean drawChecked, Boolean checkStateIndeterminate) {
            CheckBoxState cyCheckState;
            if(checkStateIndeterminate) {
                cyCheckState = CheckBoxState.MixedNormal;
            }
            else if(drawChecked) {
                cyCheckState = CheckBoxState.CheckedNormal;
            }
            else {
                cyCheckState = CheckBoxState.UncheckedNormal;
            }
            return cyCheckState;
        }
        private static CheckBoxState GetHotState(Boolean drawChecked, Boolean checkStateIndeterminate) {
            CheckBoxState cyCheckState;
            if(checkStateIndeterminate) {
                cyCheckState = CheckBoxState.MixedHot;
            }
            else if(drawChecked) {
                cyCheckState = CheckBoxState.CheckedHot;
            }
            else {
                cyCheckState = CheckBoxState.UncheckedHot;
            }
            return cyCheckState;
        }
        private static CheckBoxState GetPressedState(Boolean drawChecked, Boolean checkStateIndeterminate) {
            CheckBoxState cyCheckState;
            if(checkStateIndeterminate) {
                cyCheckState = CheckBoxState.MixedPressed;
            }
            else if(drawChecked) {
                cyCheckState = CheckBoxState.CheckedPressed;
            }
            else {
                cyCheckState = CheckBoxState.UncheckedPressed;
            }
            return cyCheckState;
        }
        private static CheckBoxState GetDisabledState(Boolean drawChecked, Boolean checkStateIndeterminate) {
            CheckBoxState cyCheckState;
            if(checkStateIndeterminate) {
                cyCheckState = CheckBoxState.MixedDisabled;
            }
            else if(drawChecked) {
                cyCheckState = CheckBoxState.CheckedDisabled;
            }
            else {
                cyCheckState = CheckBoxState.UncheckedDisabled;
            }
            return cyCheckState;
        }
        #endregion
    }
}
