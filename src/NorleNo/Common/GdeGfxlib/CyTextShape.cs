/*
 * Draws a block of text as a glyph outline path. Point-based text is anchored at a location and
 * never wraps; box-based text wraps inside a rectangle. Position, flips, rotation and scaling are
 * all held in one transform matrix, and the edit and display bounds are derived from either the
 * box or a cached measurement of the point-based text. StartTextEdit places a rich-text edit box
 * over the canvas and records each change as an undoable snapshot. CommitTextEdit copies the font,
 * alignment and text back to the shape, while CancelTextEdit drops them; both unhook the handlers
 * that StartTextEdit attached and dispose the box. Font family, style and format are not
 * serialized directly: serialization hooks carry them in a helper object or in custom string
 * fields, and fixup methods rebuild them and refresh bounds.
 */
using System;
using System.Security.Permissions;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Version 2 is what FinishFixup treats as current; a version 1 archive also carries separate
    /// m_x and m_y fields that are turned into a move during fixup.
    /// </summary>
    [CySerializable(Version = 2)]
    [Guid("938C234E-2CC2-486c-94F3-EFBEEE8563B6")]
    [CyTypeMapper()]
    public class CyTextShape : CyShape, ICyUndoAction<CyTextShape.CyTextEditUndoObj, object>
    {
        /// <summary>
        /// Text rectangle in shape-local coordinates. The constructor moves any non-empty box to
        /// (0,0) and puts its position into the transform; an empty box marks point-based text.
        /// </summary>
        protected CyRectangleF m_box;
        /// <summary>
        /// Font size passed straight to GraphicsPath.AddString, both for drawing and for measuring
        /// point-based bounds.
        /// </summary>
        protected float m_emSize;
        protected string m_text;
        /// <summary>
        /// Starts as a pure translation to the text location; every flip, move, rotation and
        /// point-based scale is appended to it, and Location reads its offset.
        /// </summary>
        protected CyMatrix m_transform;
        /// <summary>
        /// Set to true by CtorInit; it is only read when Enter is pressed in the edit box, to
        /// decide whether NotMultilineAndEnterPressed fires.
        /// </summary>
        bool m_multiline;

        #region Edit Members

        /// <summary>
        /// Created on first use through UndoStack and cleared at the start and commit of every
        /// edit.
        /// </summary>
        [CyNonSerializable]
        CyUndoMgr<CyTextEditUndoObj> m_undoStack;
        /// <summary>
        /// Live snapshot of the edit box. It is handed to the undo manager before each change and
        /// then updated in place to match the box.
        /// </summary>
        [CyNonSerializable]
        CyTextEditUndoObj m_currentState;
        [CyNonSerializable]
        protected FontFamily m_family;
        /// <summary>
        /// Its Alignment is the committed alignment; during an edit the chosen alignment lives in
        /// m_currentAlignment until CommitTextEdit copies it here.
        /// </summary>
        [CyNonSerializable]
        protected StringFormat m_format; // Required to set max lines too
        [CyNonSerializable]
        protected FontStyle m_style;
        /// <summary>
        /// The text shape's control holder
        /// </summary>
        [CyNonSerializable]
        protected CyTextShapeEditBox m_editTextBox;
        /// <summary>
        /// Fallback text shown by StartTextEdit when EditText is null or empty.
        /// </summary>
        [CyNonSerializable]
        string m_defaultEditText;
        /// <summary>
        /// Alignment chosen during editing. HasBeenEdited compares it with StringFormat.Alignment,
        /// and it also steers how the edit box is placed and grown.
        /// </summary>
        [CyNonSerializable]
        StringAlignment m_currentAlignment;
        /// <summary>
        /// World-space anchor of the point-based edit box: set to Location when editing starts and
        /// recomputed when the edit style changes.
        /// </summary>
        [CyNonSerializable]
        PointF m_editTextLoc;
        /// <summary>
        /// True from StartTextEdit until CommitTextEdit or CancelTextEdit; CanCutTextEdit and
        /// CanCopyTextEdit follow it.
        /// </summary>
        [CyNonSerializable]
        bool m_editingText;

        /// <summary>
        /// Fires when an non-multiline <see cref="CyTextShape"/> actually gets <see cref="CyTextShape.CommitTextEdit"/> fires
        /// the <see cref="Keys.Enter"/> keystroke.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The purpose of this event is to listen to an <b>Enter</b> key that was pressed when the edit box
        /// was not multiline. This common pattern can help listeners attempt to commit on an Enter keystroke.
        /// </para>
        /// <para>
        /// This even will typically fire in the situations as described:
        /// <list type="bullet">
        ///     <item>The <see cref="CyTextShape"/> is not <see cref="MultiLine"/>.</item>
        ///     <item>The user presses the <see cref="Keys.Return"/> key.</item>
        ///     <item>However, the listener chooses to let <see cref="CyTextShape"/> <see cref="CancelTextEdit"/></item>
        ///     <item>So, this event fires on a Return key.</item>
        /// </list>
        /// </para>
        /// <para>
        /// For example, in <i>NorleNo.exe</i>, if the GDE's componet class gets an event, it determines whether
        /// it's appropriate to close the edit control. If it is, it calls <see cref="CyTextShape.CommitTextEdit()"/>
        /// </para>
        /// </remarks>
        [CyNonSerializable]
        private event EventHandler<CyHandlableEventArgs> m_notMultilineAndEnterPressed;
        /// <summary>
        /// Guards the add and remove accessors of NotMultilineAndEnterPressed.
        /// </summary>
        [CyNonSerializable] // because lock objects can never be serialized
        private readonly object m_lock = new object();

        #endregion

        #region Ctors

        /// <summary>
        /// Used when reading an archive: only the multiline flag is set here. Font family, style
        /// and format are rebuilt later by the deserialization fixup methods.
        /// </summary>
        protected CyTextShape(CyArchiver ar) : base(ar) { CtorInit(); }

        /// <summary>
        /// Shared constructor for point-based and box-based text; callers pass RectangleF.Empty for
        /// point-based text.
        /// </summary>
        protected CyTextShape(string text, PointF location, 
            RectangleF box, float size, 
            FontFamily family, FontStyle style, StringFormat format)
        {
            CtorInit();

            // A non-empty box supplies the location itself. For example, box (10,20,100,30)
            // becomes location (10,20) and box (0,0,100,30), so the transform holds the offset and
            // the box stays local.
            if (!box.IsEmpty)
            {
                location = new PointF(box.X, box.Y);
                box = new RectangleF(0, 0, box.Width, box.Height);
            }

            // raw args
            m_emSize = size;
            m_style = style;
            m_family = family;
            m_format = format;
            // Starts equal to the format's alignment so HasBeenEdited does not report a change
            // before anything is edited.
            m_currentAlignment = m_format.Alignment;

            // link arg classes with wrappers
            m_text = text;
            // Point-based bounds are measured at the origin without the transform, so they are
            // valid before the transform below is created.
            _updatePointBasedTextBounds();
            m_editingText = false;
            m_transform = new CyMatrix(GetMatrixMoveBy(location));
            // The Box setter also recomputes bounds and raises the shape-changed notification.
            Box = box;
        }

        public CyTextShape(string text, PointF location, Font font, StringFormat format) // Point based (no wrapping is possible)
            : this(text, location, font.Size, font.FontFamily, font.Style, format) { }

        /// <summary>
        /// Passes bounds.Location as the location, but the shared constructor takes the location
        /// from the box when the box is non-empty. An empty bounds gives point-based text at
        /// bounds.Location.
        /// </summary>
        public CyTextShape(string text, RectangleF bounds, Font font, StringFormat format) // Box based (wrapping is possible)
            : this(text, bounds.Location, bounds, font.Size, font.FontFamily, font.Style, format) { }

        public CyTextShape(string text, PointF location,  // Point based (no wrapping is possible)
            float size, FontFamily family, FontStyle style, StringFormat format)
            : this(text, location, RectangleF.Empty, size, family, style, format) { }

        /// <summary>
        /// With an empty bounds, this produces point-based text at (0,0).
        /// </summary>
        public CyTextShape(string text, RectangleF bounds, // Box based (wrapping is possible)
            float size, FontFamily family, FontStyle style,
            StringFormat format) : this(text, PointF.Empty, bounds, size, family, style, format) { }

        /// <summary>
        /// Every construction path, including archive and copy construction, runs this first; the
        /// copy constructor then overwrites the flag from the source.
        /// </summary>
        void CtorInit() { m_multiline = true; }

        #endregion Ctors

        #region Copy Ctor and Clone

        /// <summary>
        /// Deep-copies the transform and clones the StringFormat so the copy can be moved and
        /// reformatted on its own. The family is recreated by name, so a missing font is
        /// substituted. No edit-box or undo state is carried over.
        /// </summary>
        protected CyTextShape(CyTextShape src, ICyCloneHelper helper) : base(src, helper)
        {
            CtorInit();

            m_box = src.m_box;
            m_emSize = src.m_emSize;
            m_text = src.m_text;
            m_transform = new CyMatrix(src.m_transform);
            m_multiline = src.m_multiline;
            TryCreateFontFamily(src.m_family.Name);
            m_style = src.m_style;
            m_format = (StringFormat)src.m_format.Clone();
            _updatePointBasedTextBounds();
            // Bounds are recomputed from the copied transform and box, because the copy has no
            // cached bounds of its own.
            pvt_SetBoundsAndRefresh();
        }

        [CyClonerV2(CallFixup = false)] // bit weird here... the clone is final: no more fix-up
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        CyTextShape Cloner(ICyCloneHelper helper)
        {
            CyTextShape copy = new CyTextShape(this, helper);
            return copy;
        }

        #endregion Copy ctor and Clone

        #region Text Edit Members

        /// <summary>
        /// Lazily creates the edit box and hands it any character validator that was set while no
        /// box existed. Every read creates a fresh box when none exists, including reads from
        /// HasBeenEdited, ValidateContents and CommitTextEdit.
        /// </summary>
        CyTextShapeEditBox TextShapeEditBox
        {
            get
            {
                if (m_editTextBox == null)
                {
                    m_editTextBox = new CyTextShapeEditBox();
                    m_editTextBox.Size = new Size(100, 22); // Size must look same as the default size that pops up in the Shape Property window
                    // Moves the pending validator into the new box and clears the holding field,
                    // so the validator lives in one place at a time.
                    m_editTextBox.CharValidatorDelegate = m_tempCharValidator;
                    m_tempCharValidator = null;
                }
                return m_editTextBox;
            }
        }

        /// <summary>
        /// Created lazily, like the edit box.
        /// </summary>
        CyUndoMgr<CyTextEditUndoObj> UndoStack { get { if (m_undoStack == null) m_undoStack = new CyUndoMgr<CyTextEditUndoObj>(); return m_undoStack; } }

        /// <summary>
        /// Reads and writes go to the edit box when one exists; otherwise the validator is parked
        /// in m_tempCharValidator until TextShapeEditBox creates a box.
        /// </summary>
        protected CyTextShapeEditBox.CharValidator EditCharValidatorDelegate
        {
            get { if (m_editTextBox == null) return m_tempCharValidator; else return m_editTextBox.CharValidatorDelegate; }
            set { if (m_editTextBox != null) TextShapeEditBox.CharValidatorDelegate = value; else m_tempCharValidator = value; }
        }
        [CyNonSerializable]
        CyTextShapeEditBox.CharValidator m_tempCharValidator;

        public bool IsEditingText { get { return m_editingText; } protected set { m_editingText = value; } }

        #region ICyUndoAction members

        /// <summary>
        /// Edit snapshots are restored only through UpdateItem; this member leaves the shape
        /// unchanged.
        /// </summary>
        void ICyUndoAction<CyTextEditUndoObj, object>.RemoveItem(CyTextEditUndoObj data, object tag)
        {
            // do nothing
        }

        void ICyUndoAction<CyTextEditUndoObj, object>.InsertItem(CyTextEditUndoObj data, object tag)
        {
            // do nothing
        }

        /// <summary>
        /// Restores a snapshot into the edit box: first font, color and alignment through
        /// _updateTextEdit, then the text, then the selection. TextChanged is detached for the
        /// whole restore so that setting Text does not record a new undo step.
        /// </summary>
        void ICyUndoAction<CyTextEditUndoObj, object>.UpdateItem(CyTextEditUndoObj activeData, CyTextEditUndoObj data, object tag)
        {
            // disable text changed event first
            TextShapeEditBox.TextChanged -= m_editTextBox_TextChanged;
            // The restored snapshot becomes the current state, so later edits are recorded against
            // it.
            m_currentState = data;
            _updateTextEdit(m_currentState.FontFamily, m_currentState.EmSize,
                            m_currentState.FontStyle, m_currentState.ForeColor,
                            m_currentState.Alignment);
            TextShapeEditBox.Text = m_currentState.Text;
            // Clears the select-all left by _updateTextEdit before restoring the saved caret and
            // selection.
            TextShapeEditBox.DeselectAll();
            TextShapeEditBox.SelectionStart = m_currentState.SelectionStart;
            TextShapeEditBox.SelectionLength = m_currentState.SelectionLength;
            TextShapeEditBox.TextChanged += m_editTextBox_TextChanged;
        }

        #endregion ICyUndoAction members

        #endregion Text Edit Members

        /// <summary>
        /// Fires when an non-multiline <see cref="CyTextShape"/> actually gets <see cref="CyTextShape.CommitTextEdit"/> fires
        /// the <see cref="Keys.Enter"/> keystroke.
        /// </summary>
        /// <remarks>
        /// See <see cref="m_notMultilineAndEnterPressed"/> for an explanation.
        /// </remarks>
        public event EventHandler<CyHandlableEventArgs> NotMultilineAndEnterPressed
        {
            // Both accessors lock, so concurrent subscribe and unsubscribe calls do not lose
            // handlers.
            add { lock (m_lock) { m_notMultilineAndEnterPressed += value; } }
            remove { lock (m_lock) { m_notMultilineAndEnterPressed -= value; } }
        }

        #region Exposed edit members

        #region Undo/Redo TextEdit

        /// <summary>
        /// Do an undo for the last change made in the TextShapeEditBox
        /// </summary>
        public void UndoTextEdit() { UndoStack.Undo(); }

        /// <summary>
        /// Do an redo for the last change made in the TextShapeEditBox
        /// </summary>
        public void RedoTextEdit() { UndoStack.Redo(); }

        /// <summary>
        /// FLag that determines dynamically if Cut Text Edit
        /// can be called in the current state
        /// </summary>
        public bool CanCutTextEdit { get { return IsEditingText; } }

        /// <summary>
        /// FLag that determines dynamically if Copy Text Edit
        /// can be called in the current state
        /// </summary>
        public bool CanCopyTextEdit { get { return CanCutTextEdit; } }

        /// <summary>
        /// FLag that determines dynamically if Delete Text Edit
        /// can be called in the current state
        /// </summary>
        public bool CanDeleteTextEdit { get { return false; } }

        /// <summary>
        /// Check to see if we can call Undo based on 
        /// the current selected shapes
        /// </summary>
        public bool CanUndoEditText { get { return UndoStack.CanUndo(); } }

        /// <summary>
        /// Check to see if we can call Redo based on 
        /// the current selected shapes
        /// </summary>
        public bool CanRedoEditText { get { return UndoStack.CanRedo(); } }

        #endregion Undo/Redo TextEdit

        /// <summary>
        /// Commit a text edit to the text in the TextEditBox
        /// </summary>
        /// <returns>The foreground color of the control before the event</returns>
        public virtual Color CommitTextEdit() { return CommitTextEdit(TextShapeEditBox.Text); }

        /// <summary>
        /// Commit a text edit to the text in the TextEditBox
        /// </summary>
        /// <returns>The foreground color of the control before the event</returns>
        public virtual Color CommitTextEdit(string newText)
        {
            // Cleared first, so the shape no longer reports editing while the commit runs.
            IsEditingText = false;
            // Suspend rendering again
            Canvas.SuspendRendering();
            //moved the text set after the setting up of font
            FontSettings = TextShapeEditBox.Font;
            // Copies the edit alignment into the committed format. A changed alignment also moves
            // the anchor, because point-based text is positioned by its aligned edge.
            StringAlignment prevAlign = StringFormat.Alignment;
            StringAlignment currentAlign = m_currentAlignment;
            StringFormat.Alignment = m_currentAlignment;
            if (prevAlign != currentAlign)
            {
                // For example, with the edit box at client x=200 and width 120, a new Center
                // alignment gives client x=260, which is converted to world coordinates. Y keeps
                // Location.Y. Box-based text keeps its Location.
                PointF editLocation = GetNewTextLocation((PointF)TextShapeEditBox.Location, TextShapeEditBox.ClientSize);
                MoveTo(editLocation);
            }

            // The text is applied only when ValidateContents accepts it; the CyErr that comes back
            // is not inspected here.
            SetEditText(newText);

            // Read before the box is disposed and returned so the caller can apply it, since the
            // shape's fill is not changed here.
            Color color = TextShapeEditBox.ForeColor;

            // Teardown mirrors StartTextEdit: the box is removed from the canvas, every handler
            // StartTextEdit attached is detached, and the box is disposed. Nulling the field makes
            // the next edit build a new box.
            Canvas.Controls.Remove(TextShapeEditBox);
            TextShapeEditBox.ContentsResized -= m_editTextBox_ContentsResized;
            TextShapeEditBox.TextChanged -= m_editTextBox_TextChanged;
            TextShapeEditBox.EnterPressed -= m_editTextBox_EnterPressed;
            Canvas.ZoomScaleChanged -= Canvas_ZoomScaleChanged;
            m_editTextBox.Dispose();
            m_editTextBox = null;

            // update the text
            Update();
            //Resume rendering
            Canvas.ResumeRendering();
            // clear the undostack
            UndoStack.Clear();
            // Undo history is dropped because it describes edit-box states that no longer exist.
            return color;
        }

        /// <summary>
        /// Has text been edited.
        /// </summary>
        public bool HasBeenEdited()
        {
            // Compares the committed shape state with the edit box, field by field, and returns
            // true at the first difference. The color check casts the fill to SolidBrush, so any
            // other brush type throws InvalidCastException.
            if (!FontFamily.Equals(TextShapeEditBox.Font.FontFamily))
                return true;
            if (EmSize != TextShapeEditBox.Font.Size)
                return true;
            if (FontStyle != TextShapeEditBox.Font.Style)
                return true;
            if (StringFormat.Alignment != m_currentAlignment)
                return true;
            if (EditText != TextShapeEditBox.Text)
                return true;
            if (((SolidBrush)StyleNormal.Fill).Color != TextShapeEditBox.ForeColor)
                return true;
            return false;
        }

        /// <summary>
        /// Cancel out of text editing mode.
        /// </summary>
        public virtual void CancelTextEdit()
        {
            // Does nothing when no edit is running. The shape's text, font and alignment in
            // StringFormat are left as they were before the edit.
            if (IsEditingText)
            {
                IsEditingText = false;
                Canvas.Controls.Remove(TextShapeEditBox);
                TextShapeEditBox.ContentsResized -= m_editTextBox_ContentsResized;
                TextShapeEditBox.TextChanged -= m_editTextBox_TextChanged;
                TextShapeEditBox.EnterPressed -= m_editTextBox_EnterPressed;
                Canvas.ZoomScaleChanged -= Canvas_ZoomScaleChanged;
                m_editTextBox.Dispose();
                m_editTextBox = null;
            }
        }

        /// <summary>
        /// Call this method to cause this event to fire.
        /// </summary>
        /// <remarks>
        /// See <see cref="m_notMultilineAndEnterPressed"/> for an explanation.
        /// </remarks>
        protected virtual void OnNotMultilineAndEnterPressed(CyHandlableEventArgs e)
        {
            // Forwards the Enter-key event args to subscribers of NotMultilineAndEnterPressed.
            CyBasic.RaiseEvent(m_notMultilineAndEnterPressed, this, e);
        }

        #endregion Exposed edit members

        /// <summary>
        /// Start the text editing process.
        /// </summary>
        public void StartTextEdit(Color color, StringAlignment alignment)
        {
            // Any leftover box is disposed so the edit starts with a freshly built control and
            // default settings.
            IsEditingText = true;
            if (m_editTextBox != null)
            {
                m_editTextBox.Dispose();
                m_editTextBox = null;
            }

            TextShapeEditBox.BackColor = Color.LightYellow;
            TextShapeEditBox.ContentsResized += m_editTextBox_ContentsResized;
            TextShapeEditBox.EnterPressed += m_editTextBox_EnterPressed;
            // The edit box gets its own Font built from the shape's family, size and style.
            TextShapeEditBox.Font = new Font(FontFamily, m_emSize, FontStyle);
            TextShapeEditBox.ForeColor = color;
            // Only box-based text wraps and scrolls. Point-based text grows instead, through
            // m_editTextBox_ContentsResized.
            TextShapeEditBox.WordWrap = IsBoxBasedText;
            // Matching the canvas zoom makes the edit box show the text at its on-screen size;
            // GetEditBoxDimensions scales by the same factor.
            TextShapeEditBox.ZoomFactor = Canvas.ZoomScale;
            TextShapeEditBox.BorderStyle = BorderStyle.Fixed3D; //FixedSingle stoped the default text box from showing, problem with framework.
            TextShapeEditBox.ScrollBars = IsBoxBasedText ? RichTextBoxScrollBars.ForcedBoth : RichTextBoxScrollBars.None;
            // In case we want to start an editing process after canceling an editing process, 
            // or aborting with an error message dialog box.
            if (!string.IsNullOrEmpty(EditText))
                TextShapeEditBox.Text = EditText;
            else if (!string.IsNullOrEmpty(DefaultEditText))
                TextShapeEditBox.Text = DefaultEditText;
            else
                TextShapeEditBox.Text = EditText;

            // Selecting everything lets typing replace the whole text, and makes
            // SelectionAlignment below apply to every paragraph.
            TextShapeEditBox.SelectAll();
            m_currentAlignment = alignment;
            TextShapeEditBox.SelectionAlignment = GetAlignment(alignment);
            // The anchor starts at the shape's current location.
            m_editTextLoc = Location;
            // Computed after text, font and zoom are set, because the point-based size is measured
            // from them.
            Rectangle rect = GetEditBoxDimensions(alignment, TextShapeEditBox);
            TextShapeEditBox.ClientSize = rect.Size;
            TextShapeEditBox.Location = rect.Location;
            Canvas.Controls.Add(TextShapeEditBox);
            TextShapeEditBox.Focus();
            // Keeps the box aligned with the shape when the user zooms during editing.
            Canvas.ZoomScaleChanged += Canvas_ZoomScaleChanged;
            UndoStack.Clear(); // clear the stack (for now)
            // Baseline snapshot, so the first change can be undone back to the starting state.
            m_currentState = new CyTextEditUndoObj(TextShapeEditBox.Font.FontFamily,
                                                          TextShapeEditBox.Font.Size,
                                                          TextShapeEditBox.Font.Style,
                                                          m_currentAlignment, TextShapeEditBox.ForeColor,
                                                          TextShapeEditBox.Text,
                                                          TextShapeEditBox.SelectionStart,
                                                          TextShapeEditBox.SelectionLength);
            // Subscribed last, so the Text assignment above does not record an undo step.
            TextShapeEditBox.TextChanged += m_editTextBox_TextChanged;
        }

        /// <summary>
        /// Re-applies the zoom and recomputes the edit box rectangle with the current edit
        /// alignment.
        /// </summary>
        void Canvas_ZoomScaleChanged(object sender, EventArgs e)
        {
            TextShapeEditBox.ZoomFactor = Canvas.ZoomScale;
            Rectangle rect = GetEditBoxDimensions(m_currentAlignment, TextShapeEditBox);
            TextShapeEditBox.ClientSize = rect.Size;
            TextShapeEditBox.Location = rect.Location;
        }

        public void CopyEditText() { TextShapeEditBox.Copy(); }

        public void CutEditText() { TextShapeEditBox.Cut(); }

        public void PasteEditText() { TextShapeEditBox.Paste(); }

        /// <summary>
        /// Removes the selected text by replacing it with an empty string.
        /// </summary>
        public void DeleteEditText() { TextShapeEditBox.SelectedText = string.Empty; }

        public void FocusEditBox() { TextShapeEditBox.Focus(); }

        /// <summary>
        /// Validates the edit box text, creating an empty box first if none exists.
        /// </summary>
        public CyErr ValidateContents()
        {
            string text = TextShapeEditBox.Text;
            return ValidateContents(text);
        }

        /// <summary>
        /// Virtual so subclasses can add rules; here only null or empty text is rejected.
        /// </summary>
        public virtual CyErr ValidateContents(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new CyErr("Text cannot be empty. To remove the text shape, delete it.");

            return CyErr.Ok;
        }

        /// <summary>
        /// Start the text editing process.
        /// </summary>
        public virtual void StartTextEdit() { StartTextEdit(((SolidBrush)StyleNormal.Fill).Color, StringFormat.Alignment); }

        /// <summary>
        /// Records an undoable style change. m_currentState goes to AboutToModify while it still
        /// holds the pre-change values and is refreshed from the box afterwards; reversing the
        /// order would store the new state as the undo point.
        /// </summary>
        public void UpdateTextEdit(FontFamily fontFamily, float emSize, FontStyle style, Color foreColor, StringAlignment alignment)
        {
            UndoStack.AboutToModify(this, m_currentState);
            _updateTextEdit(fontFamily, emSize, style, foreColor, alignment);
            m_currentState.Update(TextShapeEditBox.Font.FontFamily, TextShapeEditBox.Font.Size, TextShapeEditBox.Font.Style,
                                  m_currentAlignment, TextShapeEditBox.ForeColor,
                                  TextShapeEditBox.Text, TextShapeEditBox.SelectionStart, TextShapeEditBox.SelectionLength);
        }

        /// <summary>
        /// Applies style to the whole box without losing the caret: the selection is saved,
        /// everything is selected so SelectionAlignment covers every paragraph, the style is
        /// applied, and the selection is restored.
        /// </summary>
        void _updateTextEdit(FontFamily fontFamily, float emSize, FontStyle style, Color foreColor, StringAlignment alignment)
        {
            int selectionStart = TextShapeEditBox.SelectionStart;
            int selectionLength = TextShapeEditBox.SelectionLength;
            TextShapeEditBox.SelectAll(); // select all and then...
            TextShapeEditBox.Font = new Font(fontFamily, emSize, style);
            TextShapeEditBox.ForeColor = foreColor;
            m_currentAlignment = alignment;
            TextShapeEditBox.SelectionAlignment = GetAlignment(alignment);
            // Recomputes the world anchor from the box's current client position under the new
            // alignment, so later sizing keeps the aligned edge in place.
            m_editTextLoc = GetNewTextLocation((PointF)TextShapeEditBox.Location, TextShapeEditBox.ClientSize);
            TextShapeEditBox.DeselectAll();
            TextShapeEditBox.SelectionStart = selectionStart;
            TextShapeEditBox.SelectionLength = selectionLength;
        }

        /// <summary>
        /// Changes the committed shape style directly, without the edit box or undo; Update runs
        /// once after all four values are set.
        /// </summary>
        public void UpdateText(FontFamily fontFamily, float emSize, FontStyle style, StringAlignment alignment)
        {
            m_family = fontFamily;
            m_style = style;
            m_emSize = emSize;
            m_format.Alignment = alignment;
            m_currentAlignment = alignment;
            Update();
        }

        /// <summary>
        /// Maps StringAlignment to the rich-text alignment: Near to Left, Center to Center, Far to
        /// Right. Any other value throws.
        /// </summary>
        static HorizontalAlignment GetAlignment(StringAlignment alignment)
        {
            StringAlignment a = alignment;
            switch (a)
            {
                case StringAlignment.Far:
                    return HorizontalAlignment.Right;
                case StringAlignment.Near:
                    return HorizontalAlignment.Left;
                case StringAlignment.Center:
                    return HorizontalAlignment.Center;
                default: throw new Exception("unknown enum");
            }
        }

        /// <summary>
        /// Enter is forwarded only for single-line text; for multiline text the event is not
        /// raised.
        /// </summary>
        void m_editTextBox_EnterPressed(object sender, CyHandlableEventArgs e)
        {
            // if it's not multi line...
            if (MultiLine == false)
                OnNotMultilineAndEnterPressed(e);
        }

        /// <summary>
        /// Box-based text uses its edit bounds converted to client pixels. Point-based text is
        /// measured, scaled by zoom, raised to at least MinEditSize times zoom, and placed relative
        /// to the client anchor.
        /// </summary>
        Rectangle GetEditBoxDimensions(StringAlignment alignment, CyTextShapeEditBox control)
        {
            if (IsBoxBasedText)
            {
                RectangleF editBounds;
                editBounds = Canvas.WorldToClient(EditBounds);
                return CyGfxMethods.RoundRectSides(editBounds);
            }

            // calculate size of new control
            SizeF editSize;
            PointF editLocation;
            using (Graphics g = control.CreateGraphics())
            {
                editSize = g.MeasureString(control.Text, control.Font);
                // Example: at zoom 2, a 30x10 measurement becomes 60x20. The minimum of 80x21
                // becomes 160x42, so the box size is 160x42.
                editSize = new SizeF(editSize.Width * control.ZoomFactor, editSize.Height * control.ZoomFactor);
                if (editSize.Width < MinEditSize.Width * control.ZoomFactor) editSize.Width = MinEditSize.Width * control.ZoomFactor;
                if (editSize.Height < MinEditSize.Height * control.ZoomFactor) editSize.Height = MinEditSize.Height * control.ZoomFactor;
                editLocation = Canvas.WorldToClient(m_editTextLoc);
                // Horizontal placement follows the anchor's meaning: Center shifts left by half
                // the width and Far by the whole width. Example: anchor x=400 with width 160 and
                // Center gives x=320.
                switch (alignment)
                {
                    case StringAlignment.Center:
                        editLocation = new PointF(editLocation.X - editSize.Width / 2, editLocation.Y);
                        break;
                    case StringAlignment.Far:
                        editLocation = new PointF(editLocation.X - editSize.Width, editLocation.Y);
                        break;
                    case StringAlignment.Near:
                        break;
                }
                // Vertical placement uses the committed LineAlignment, shifting up by half or the
                // full height.
                switch (StringFormat.LineAlignment)
                {
                    case StringAlignment.Center:
                        editLocation = new PointF(editLocation.X, editLocation.Y - editSize.Height / 2);
                        break;
                    case StringAlignment.Far:
                        editLocation = new PointF(editLocation.X, editLocation.Y - editSize.Height);
                        break;
                    case StringAlignment.Near:
                        break;
                }
            }
            RectangleF bounds = new RectangleF(editLocation, editSize);
            return Rectangle.Round(bounds);
        }

        /// <summary>
        /// Records an undo step only when the text really differs from the snapshot, so events
        /// fired by restores or formatting with unchanged text are ignored.
        /// </summary>
        void m_editTextBox_TextChanged(object sender, EventArgs e)
        {
            if (m_currentState == null || m_currentState.Text != TextShapeEditBox.Text)
            {
                UndoStack.AboutToModify(this, m_currentState);
                // Alignment is re-applied to the current selection after every text change.
                TextShapeEditBox.SelectionAlignment = GetAlignment(m_currentAlignment);
                m_currentState.Update(TextShapeEditBox.Font.FontFamily,
                                      TextShapeEditBox.Font.Size,
                                      TextShapeEditBox.Font.Style,
                                      m_currentAlignment,
                                      TextShapeEditBox.ForeColor,
                                      TextShapeEditBox.Text,
                                      TextShapeEditBox.SelectionStart,
                                      TextShapeEditBox.SelectionLength);
            }
        }

        /// <summary>
        /// Grows point-based edit boxes to fit their content; box-based boxes scroll instead.
        /// </summary>
        void m_editTextBox_ContentsResized(object sender, ContentsResizedEventArgs e)
        {
            if (!IsBoxBasedText)
            {
                TextShapeEditBox.SuspendLayout();

                Rectangle oldBounds = TextShapeEditBox.Bounds; // store old item to calculate delta in pos

                Size newSize = new Size();
                // Grow-only: each dimension is the larger of the current and the required size, so
                // deleting text never shrinks the box.
                newSize.Width = Math.Max(TextShapeEditBox.ClientSize.Width, e.NewRectangle.Width);
                newSize.Height = Math.Max(TextShapeEditBox.ClientSize.Height, e.NewRectangle.Height);

                TextShapeEditBox.ClientSize = newSize;

                // Shifts the box so the aligned edge stays put. Example: growing from width 160 to
                // 200 with Far moves x by -40; with Center it moves by -20.
                switch (m_currentAlignment)
                {
                    case StringAlignment.Center:
                        TextShapeEditBox.Location = new Point(TextShapeEditBox.Location.X + (oldBounds.Width - TextShapeEditBox.Width) / 2,
                                                    TextShapeEditBox.Location.Y);
                        break;
                    case StringAlignment.Far:
                        TextShapeEditBox.Location = new Point(TextShapeEditBox.Location.X + (oldBounds.Width - TextShapeEditBox.Width),
                                                    TextShapeEditBox.Location.Y);
                        break;
                    case StringAlignment.Near:
                        break;
                }
                TextShapeEditBox.ResumeLayout();
            }
        }

        /// <summary>
        /// Turns the edit box's client position into the world anchor of the aligned edge.
        /// Box-based text stays at Location.
        /// </summary>
        PointF GetNewTextLocation(PointF boxLocationInClientCood, SizeF boxSizeInClientCoord)
        {
            if (IsBoxBasedText) return Location; // stay in the same location

            // Offset from the box's left edge: 0 for Near, half the width for Center, the full
            // width for Far.
            float width = 0;
            switch (m_currentAlignment)
            {
                case StringAlignment.Center:
                    width = boxSizeInClientCoord.Width / 2;
                    break;
                case StringAlignment.Far:
                    width = boxSizeInClientCoord.Width;
                    break;
                case StringAlignment.Near:
                    width = 0;
                    break;
            }

            // The Y given here is replaced below by Location.Y, so only X is converted from client
            // coordinates.
            PointF newTextLocInClientCoord = new PointF(boxLocationInClientCood.X + width, 0);
            PointF newTextLoc = Canvas.ClientToWorld(newTextLocInClientCoord);
            // we want to give y the same const as the old text location, as yThe new location has a middle shift in y
            newTextLoc.Y = Location.Y;
            return newTextLoc;
        }

        /// <summary>
        /// This rectangle includes any width, height that can't be had from <see cref="Location"/>
        /// </summary>
        public override RectangleF AlignBounds { get { return IsBoxBasedText ? base.AlignBounds : new RectangleF(Location, SizeF.Empty); } }

        #region Members to make class concrete

        /// <summary>
        /// This user-friendly identification will be used in user-facing (visible to the
        /// user) tasks, such as undo lists, and other tasks that require a unique identifier.
        /// This identifier shouldn't change between instances of the same design.
        /// </summary>
        public override string UserFriendlyIdentification { get { return string.Format("Text [{0}]", DisplayText.Replace("\n", " ")); } }

        /// <summary>
        /// Only box text shapes are editable globally (i.e. they can move around the canvas, etc.)
        /// </summary>
        public override bool CanEditGlobally { get { return IsBoxBasedText; } }

        #region Base Parameter for drawing

        /// <summary>
        /// The manipulation methods call Multiply and Translate on this Matrix, then recompute
        /// bounds from it.
        /// </summary>
        protected Matrix Transform { get { return m_transform.Matrix; } }

        #endregion

        #endregion Members to make class concrete

        #region Abstract Members

        /// <summary>
        /// The translation part of the transform, which is where the local origin (the box's
        /// top-left, or the text anchor) ends up.
        /// </summary>
        public override PointF Location { get { return new PointF(Transform.OffsetX, Transform.OffsetY); } }

        #region Containment methods

        /// <summary>
        /// EditBounds is a RectangleF, so hit, containment and intersection tests use an
        /// axis-aligned rectangle rather than the glyph outline.
        /// </summary>
        public override bool IsHitting(PointF pt_world) { return EditBounds.Contains(pt_world); }

        public override bool ContainedIn(RectangleF rect) { return rect.Contains(EditBounds); }

        public override bool IntersectsWith(RectangleF rect) { return rect.IntersectsWith(EditBounds); }

        #endregion Containment methods

        #region Draw methods

        /// <summary>
        /// The glyph path is built for each draw and disposed right after, so no path is kept
        /// between paints.
        /// </summary>
        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            if (Visible)
            {
                _buildGPathForDrawing();
                base.pvt_Draw(e, style);
                m_gpath.Dispose(); m_gpath = null;
            }
        }

        /// <summary>
        /// Box-based text is laid out in Box, which wraps it; point-based text starts at the
        /// origin. The path is then transformed into world coordinates.
        /// </summary>
        void _buildGPathForDrawing()
        {
            // display text gets created here...
            m_gpath = new GraphicsPath();

            if (IsBoxBasedText)
                m_gpath.AddString(DisplayText, m_family, (int)m_style, m_emSize, Box, m_format);
            else m_gpath.AddString(DisplayText, m_family, (int)m_style, m_emSize, PointF.Empty, m_format);

            m_gpath.Transform(Transform);
        }

        /// <summary>
        /// Measures point-based text once, untransformed, and caches the bounds for
        /// pvt_CalcEditBounds.
        /// </summary>
        protected void _updatePointBasedTextBounds()
        {
            if (!IsBoxBasedText)
            {
                // Spaces have no outline, so each is replaced by '.' so that leading and trailing
                // spaces still add width. Empty text is measured as "." so the bounds keep a line
                // height.
                string modifiedDisplayText = DisplayText.Replace(' ', '.');
                if (string.IsNullOrEmpty(modifiedDisplayText))
                    modifiedDisplayText = ".";
                using (m_gpath = new GraphicsPath())
                {
                    m_gpath.AddString(modifiedDisplayText, m_family, (int)m_style, m_emSize, PointF.Empty, m_format);
                    m_initialPointBasedTextBounds = m_gpath.GetBounds();
                }
                // m_gpath is borrowed only for the measurement and is already disposed by the
                // using block.
                m_gpath = null;
            }
            // do nothing for box based text
        }
        /// <summary>
        /// Untransformed bounds of point-based text; unused for box-based text.
        /// </summary>
        [CyNonSerializable]
        RectangleF m_initialPointBasedTextBounds;

        #endregion Draw methods

        #region Calc bounds

        public override RectangleF pvt_CalcEditBounds()
        {
            // The local rectangle is mapped through the transform. Flips can make width or height
            // negative, for example 100 wide becoming -100, so the result is normalized
            // afterwards.
            RectangleF edit = IsBoxBasedText ? Box : m_initialPointBasedTextBounds;
            edit = CyGfxMethods.ApplyTransform(Transform, edit);
            edit = CyGfxMethods.MakeWidthHeightPositive(edit);
            return edit;
        }

        public override RectangleF pvt_CalcDisplayBounds(CyStyle style)
        {
            RectangleF displayBounds = pvt_CalcEditBounds();

            // inflate by the outline width
            CyStyle workStyle = style;
            // A missing style or outline falls back to the default style's outline width.
            if (workStyle == null || workStyle.Outline == null)
                workStyle = CyGfxMethods.DefaultStyle;
            // Inflates each side by the outline width: for example, 100x30 with width 2 becomes
            // 104x34.
            displayBounds.Inflate(workStyle.OutlineWidth, workStyle.OutlineWidth);

            return displayBounds;
        }

        #endregion Calc bounds

        #region Single manipulations

        /// <summary>
        /// Flips, moves and rotations are appended, so they act in world coordinates on top of the
        /// existing transform; bounds are then refreshed and listeners notified.
        /// </summary>
        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            Matrix change = GetMatrixFlipHorizontalAt(pt);
            Transform.Multiply(change, MatrixOrder.Append);
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        public override void pvt_SingleFlipVerticalAt(PointF pt)
        {
            Matrix change = GetMatrixFlipVerticalAt(pt);
            Transform.Multiply(change, MatrixOrder.Append);
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            Matrix change = CyShape.GetMatrixMoveBy(deltaX, deltaY);
            Transform.Multiply(change, MatrixOrder.Append);
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        public override void pvt_SingleRotateAt(float degrees, PointF fixedPt)
        {
            Matrix change = CyShape.GetMatrixRotateAt(degrees, fixedPt);
            Transform.Multiply(change, MatrixOrder.Append);
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }

        /// <summary>
        /// Point-based text scales its whole matrix, so the glyphs grow. Box-based text keeps its
        /// font size and resizes the box instead, so the text rewraps.
        /// </summary>
        public override void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            Matrix change = CyShape.GetMatrixScaleAt(scaleX, scaleY, fixedPt);
            if (IsBoxBasedText)
            {
                // The combined matrix shows where the box origin lands after scaling about
                // fixedPt; only that shift in offset is applied to the transform.
                change.Multiply(Transform, MatrixOrder.Prepend);
                float deltaX = change.OffsetX - Transform.OffsetX;
                float deltaY = change.OffsetY - Transform.OffsetY;
                Transform.Translate(deltaX, deltaY, MatrixOrder.Append);
                // The new width is the length of the box's top edge after the change. Example:
                // width 100 with scaleX 2 and no rotation gives (200,0), so the width is 200.
                PointF xVect = CyGfxMethods.ApplyTransformVector(change, new PointF(Box.Width, 0));
                float width;
                // Axis-aligned edges take the absolute component, which drops the sign a negative
                // scale gives; other edges take the Euclidean length.
                if (xVect.Y == 0) width = Math.Abs(xVect.X);
                else if (xVect.X == 0) width = Math.Abs(xVect.Y);
                else width = (float)Math.Sqrt(xVect.X * xVect.X + xVect.Y * xVect.Y);
                PointF yVect = CyGfxMethods.ApplyTransformVector(change, new PointF(0, Box.Height));
                float height;
                if (yVect.X == 0) height = Math.Abs(yVect.Y);
                else if (yVect.Y == 0) height = Math.Abs(yVect.X);
                else height = (float)Math.Sqrt(yVect.X * yVect.X + yVect.Y * yVect.Y);
                // The Box setter refreshes bounds and notifies listeners, so this branch needs no
                // explicit refresh.
                Box = new RectangleF(Box.X, Box.Y, width, height);
            }
            else
            {
                Transform.Multiply(change, MatrixOrder.Append);
                pvt_SetBoundsAndRefresh();
                pvt_OnShapeChanged();
            }
        }

        #region Animation APIs
        /// <summary>
        /// Empty override: text shapes apply nothing extra in scale edit mode.
        /// </summary>
        protected override void ApplyScaleEditMode(Graphics g)
        {
        }
        #endregion
        #endregion Single manipulations

        #region Change member params methods

        /// <summary>
        /// The order matters: the point-based cache is refreshed before the bounds that read it,
        /// and the change is announced last.
        /// </summary>
        protected void Update()
        {
            _updatePointBasedTextBounds();
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }
        #endregion Change member params methods
        #endregion Abstract Members

        #region Members

        /// <summary>
        /// This is text that should be displayed in the edit box dialog box IF <see cref="EditText"/>
        /// is null or empty <b>before</b> a call to <see cref="StartTextEdit()"/>.
        /// </summary>
        public string DefaultEditText { get { return m_defaultEditText; } set { m_defaultEditText = value; } }

        /// <summary>
        /// Setting the box refreshes bounds and raises the shape-changed notification.
        /// </summary>
        protected System.Drawing.RectangleF Box { get { return m_box.RectangleF; } set { m_box.RectangleF = value; pvt_SetBoundsAndRefresh(); pvt_OnShapeChanged(); } }
        /// <summary>
        /// Text is box-based unless Box equals RectangleF.Empty, meaning all four values are zero.
        /// </summary>
        public bool IsBoxBasedText { get { return Box != RectangleF.Empty; } }

        public FontStyle FontStyle { get { return m_style; } set { if (m_style != value) { m_style = value; Update(); } } }
        /// <summary>
        /// StringFormat is a class, so this compares references: changing a property on the current
        /// instance does not trigger Update.
        /// </summary>
        public StringFormat StringFormat { get { return m_format; } set { if (m_format != value) { m_format = value; Update(); } } }
        public FontFamily FontFamily { get { return m_family; } set { if (m_family != value) { m_family = value; Update(); } } }
        /// <summary>
        /// The getter returns a new Font on every call; the setter runs Update only when family,
        /// style or size changes.
        /// </summary>
        public Font FontSettings
        {
            get { return new Font(FontFamily, EmSize, FontStyle); }
            set
            {
                if (m_family != value.FontFamily || m_style != value.Style || m_emSize != value.Size)
                {
                    m_family = value.FontFamily; m_style = value.Style; m_emSize = value.Size; Update();
                }
            }
        }
        /// <summary>
        /// Runs Update even when the value is unchanged.
        /// </summary>
        public float EmSize { get { return m_emSize; } set { m_emSize = value; Update(); } }

        /// <summary>
        /// Returns the edit alignment, which can differ from StringFormat.Alignment while an edit
        /// is in progress.
        /// </summary>
        public StringAlignment Alignment { get { return m_currentAlignment; } }

        /// <summary>
        /// Assumes the normal style's fill is a SolidBrush; any other brush throws
        /// InvalidCastException.
        /// </summary>
        public Color Color { get { return ((SolidBrush)StyleNormal.Fill).Color; } }

        /// <summary>
        /// Only decides whether Enter raises NotMultilineAndEnterPressed; it does not configure the
        /// edit box.
        /// </summary>
        public bool MultiLine { get { return m_multiline; } set { m_multiline = value; } }

        /// <summary>
        /// Get the text that is drawn for this shape.
        /// </summary>
        public virtual string DisplayText { get { return m_text; } protected set { if (m_text != value) { m_text = value; Update(); } } }
        /// <summary>
        /// Reads the field rather than TextShapeEditBox, so no box is created. It returns false
        /// with null text when no edit box exists.
        /// </summary>
        public bool GetTextEditControlText(out string text)
        {
            if (m_editTextBox != null)
            {
                text = m_editTextBox.Text;
                return true;
            }
            else
            {
                text = null; return false;
            }
        }
        /// <summary>
        /// The text that is displayed in the shape editing dialog box. 
        /// </summary>
        public virtual string EditText { get { return this.DisplayText; } protected set { DisplayText = value; } }
        /// <summary>
        /// Validate, then set <see cref="EditText"/>
        /// </summary>
        public CyErr SetEditText(string value)
        {
            // Validation goes through the virtual ValidateContents so subclass rules apply; on
            // failure EditText is left unchanged.
            CyErr validityError = ValidateContents(value);
            if (validityError.IsNotOk) return validityError;
            EditText = value;
            return CyErr.Ok;
        }

        /// <summary>
        /// Sets the text without ValidateContents, so empty text is accepted.
        /// </summary>
        public void JamDisplayText(string value) { DisplayText = value; }
        public void JamEditText(string value) { EditText = value; }

        /// <summary>
        /// Creates the font family by name. When the font family can't be found, a generic
        /// sans-serif family is used instead and the substitution is recorded.
        /// </summary>
        public void TryCreateFontFamily(string requiredFontFamily)
        {
            // The FontFamily constructor throws when the name is not an installed family. The
            // missing name is then recorded in SubstitutedFonts and the generic sans-serif family
            // in ReplaceFont.
            try
            {
                m_family = new FontFamily(requiredFontFamily);
            }
            catch
            {
                SubstitutedFonts = requiredFontFamily;
                m_family = new FontFamily(FontFamily.GenericSansSerif.Name);
                ReplaceFont = m_family.Name;
            }
        }

        #endregion

        #region Serialization Methods

        /// <summary>
        /// Packs the non-serializable family name, style and format into m_serData for the V2
        /// archive; AfterSerializeV2 releases it.
        /// </summary>
        [CyOnBeforeSerializationV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void BeforeSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_serData = new CyTextShapeSerHelper(m_family.Name, m_style, m_format);
        }
        [CyOnAfterSerializationV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void AfterSerializeV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_serData = null;
        }

        /// <summary>
        /// Only set around V2 serialization, and during V2 deserialization until DeserializeFixupV2
        /// clears it.
        /// </summary>
        CyTextShapeSerHelper m_serData;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnDeserializationFixupV2]
        void DeserializeFixupV2(CyInstanceDesc id, CyClassDesc cd)
        {
            // Rebuilds family, style and format from the archived helper, keeps the edit alignment
            // in sync, and re-measures point-based text before the bounds refresh in FinishFixup.
            TryCreateFontFamily(m_serData.m_familyName); // possibly recreate m_family
            m_style = m_serData.m_style;
            m_format = m_serData.m_format.GetFormat();
            m_currentAlignment = m_format.Alignment;
            _updatePointBasedTextBounds();
            FinishFixup(id, cd);
            m_serData = null;
        }

        /// <summary>
        /// Older archive format: each format and style value is stored as its enum name string, and
        /// the family name as a char array.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyOnBeforeSerialization]
        void BeforeSerialize(CyInstanceDesc id, CyClassDesc cd)
        {
            id.SetCustomField(cd, "family_data", m_family.Name.ToCharArray());
            id.SetCustomField(cd, "format_data_alignment", m_format.Alignment.ToString());
            id.SetCustomField(cd, "format_data_flags", m_format.FormatFlags.ToString());
            id.SetCustomField(cd, "format_data_hotkey", m_format.HotkeyPrefix.ToString());
            id.SetCustomField(cd, "format_data_lineAlign", m_format.LineAlignment.ToString());
            id.SetCustomField(cd, "format_data_trimming", m_format.Trimming.ToString());
            id.SetCustomField(cd, "font_style", m_style.ToString());
        }

        [CyOnDeserializationFixup]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void DeserializeFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            // Enum.Parse reverses the ToString calls used when writing, including comma-separated
            // flag lists, and throws on a name it does not know.
            string familyName = new string((char[])id.GetCustomField(cd, "family_data"));
            TryCreateFontFamily(familyName);
            m_format = new StringFormat();
            string stringAlignment = (string)id.GetCustomField(cd, "format_data_alignment");
            m_format.Alignment = (StringAlignment)(Enum.Parse(typeof(StringAlignment), stringAlignment));
            m_currentAlignment = m_format.Alignment;
            // The same local variable is reused for each enum string read below.
            stringAlignment = (string)id.GetCustomField(cd, "format_data_flags");
            m_format.FormatFlags = (StringFormatFlags)(Enum.Parse(typeof(StringFormatFlags), stringAlignment));
            stringAlignment = (string)id.GetCustomField(cd, "format_data_hotkey");
            m_format.HotkeyPrefix = (System.Drawing.Text.HotkeyPrefix)(Enum.Parse(typeof(System.Drawing.Text.HotkeyPrefix), stringAlignment));
            stringAlignment = (string)id.GetCustomField(cd, "format_data_lineAlign");
            m_format.LineAlignment = (StringAlignment)(Enum.Parse(typeof(StringAlignment), stringAlignment));
            stringAlignment = (string)id.GetCustomField(cd, "format_data_trimming");
            m_format.Trimming = (StringTrimming)(Enum.Parse(typeof(StringTrimming), stringAlignment));
            stringAlignment = (string)id.GetCustomField(cd, "font_style");
            m_style = (FontStyle)(Enum.Parse(typeof(FontStyle), stringAlignment));
            FinishFixup(id, cd);
        }
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void FinishFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            // Version 1 archives stored the position as separate m_x and m_y fields; they are
            // applied as a move and then fall through to the current version's bounds refresh.
            // Other versions throw.
            switch (cd.Version)
            {
                case 1:
                    float m_x = (float)(id.GetFieldValue("m_x", cd));
                    float m_y = (float)(id.GetFieldValue("m_y", cd));
                    MoveTo(new PointF(m_x, m_y));
                    goto case 2;
                case 2: // current version
                    pvt_SetBoundsAndRefresh();
                    break;
                default: throw new Exception("Unsupported version encountered.");
            }
        }

        #region IDisposable

        /// <summary>
        /// The transform and edit box are disposed only on an explicit Dispose, not during
        /// finalization.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                if (m_transform != null) m_transform.Dispose();
                if (m_editTextBox != null) m_editTextBox.Dispose();
            }
            // call base
            base.Dispose(wasUser);
        }

        #endregion IDisposable

        #region CyTextEditUndoObj Class

        // used for stack of edit text changes
        [DebuggerDisplay("Text={Text}")]
        // ReSharper disable once RedundantExtendsListEntry
        class CyTextEditUndoObj : ICyUndoData
        {
            /// <summary>
            /// One undoable edit-box state: font, alignment, color, text and selection.
            /// </summary>
            public FontFamily FontFamily { get; private set; }
            public float EmSize { get; private set; }
            public FontStyle FontStyle { get; private set; }
            public StringAlignment Alignment { get; private set; }
            public Color ForeColor { get; private set; }
            public string Text { get; private set; }
            public int SelectionStart { get; private set; }
            public int SelectionLength { get; private set; }

            public CyTextEditUndoObj(FontFamily fontFamily, float emSize, FontStyle fontStyle, StringAlignment alignment,
                Color foreColor, string text, int selectionStart, int selectionLength)
            {
                FontFamily = fontFamily;
                EmSize = emSize;
                FontStyle = fontStyle;
                Alignment = alignment;
                ForeColor = foreColor;
                Text = text;
                SelectionStart = selectionStart;
                SelectionLength = selectionLength;
            }

            /// <summary>
            /// Used by CopyForUndo to make a separate snapshot; FontFamily is copied by reference.
            /// </summary>
            protected CyTextEditUndoObj(CyTextEditUndoObj src)
            {
                FontFamily = src.FontFamily;
                EmSize = src.EmSize;
                FontStyle = src.FontStyle;
                Alignment = src.Alignment;
                ForeColor = src.ForeColor;
                Text = src.Text;
                SelectionStart = src.SelectionStart;
                SelectionLength = src.SelectionLength;
            }

            /// <summary>
            /// Mutates the snapshot in place, which is why the undo manager gets separate copies
            /// through CopyForUndo.
            /// </summary>
            internal void Update(FontFamily fontFamily, float emSize, FontStyle fontStyle, StringAlignment alignment,
                Color foreColor, string text, int selectionStart, int selectionLength)
            {
                FontFamily = fontFamily;
                EmSize = emSize;
                FontStyle = fontStyle;
                Alignment = alignment;
                ForeColor = foreColor;
                Text = text;
                SelectionStart = selectionStart;
                SelectionLength = selectionLength;
            }

            ICyUndoData ICyUndoData.CopyForUndo() { return new CyTextEditUndoObj(this); }
        }

        #endregion CyTextEditUndoObj Class

        /// <summary>
        /// Minimum point-based edit box size in client pixels at zoom 1; GetEditBoxDimensions
        /// multiplies it by the zoom factor.
        /// </summary>
        [CyNonSerializable]
        public static readonly Size MinEditSize = new Size(80, 21);

        #endregion Serialization

    }

}
