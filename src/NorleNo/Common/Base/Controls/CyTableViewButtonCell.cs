using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Cell that shows a button
    /// 
    /// Implementation note: Uses only the Image that is assigned to the Image property.
    /// </summary>
    [DebuggerDisplay("Text={Text}")]
    public class CyTableViewButtonCell : CyTableViewCell
    {
        #region Pulbic Properties
        /// <summary>
        /// Gets or sets the <see cref="CyTableViewButtonClickedDelegate"/> that should be notified when the button is clicked
        /// </summary>
        public CyTableViewButtonClickedDelegate ClickedHandler
        {
            [DebuggerStepThrough]
            get
            {
                return m_clickedHandler;
            }
            [DebuggerStepThrough]
            set
            {
                m_clickedHandler = value;
            }
        }

        /// <summary>
        /// Like <see cref="Value"/> but as String
        /// </summary>
        protected virtual string ValueAsString
        {
            [DebuggerStepThrough]
            get
            {
                if (Value != null)
                    return Value.ToString();
                // A null Value gives null text, which the button renders without a caption.
                return null;
            }
        }

        /// <summary>
        /// The text that should be displayed on the button.
        /// 
        /// Implementation: Use this if you need the representation of the text of this button cell
        /// </summary>
        [Browsable(false), Description("The text that should be displayed on the button.")]
        public string Text
        {
            [DebuggerStepThrough]
            get
            {
                return ValueAsString;
            }
            [DebuggerStepThrough]
            set
            {
                Value = value;
            }
        }

        /// <summary>
        /// The image that is displayed on this button
        /// </summary>
        [Browsable(false), Description("The image that should be displayed on the button.")]
        public Image Image
        {
            [DebuggerStepThrough]
            get
            {
                return m_image;
            }
            [DebuggerStepThrough]
            set
            {
                m_image = value;
                // A cell that is not in a table yet just stores the image; the table is notified
                // once the cell belongs to one.
                if (OwningTable != null)
                    OwningTable.RaiseCellValueChange(new CyTableViewCellEventArgs(this));
            }
        }

        /// <summary>
        /// Determines how the image is aligned on this button
        /// </summary>
        [Description("Determines how the image is aligned on this button.")]
        public System.Drawing.ContentAlignment ImageAlignment
        {
            [DebuggerStepThrough]
            get
            {
                return m_imageAlignment;
            }
            [DebuggerStepThrough]
            set
            {
                m_imageAlignment = value;
                if (OwningTable != null)
                    OwningTable.RaiseCellValueChange(new CyTableViewCellEventArgs(this));
            }
        }

        /// <summary>
        /// Determines the relation between the image and the text on this item
        /// </summary>
        [Description("Determines the relation between the image and the text on this item.")]
        public TextImageRelation TextImageRelation
        {
            [DebuggerStepThrough]
            get
            {
                // Always overlay; this has no setter, and it is what the shared sizing button
                // uses.
                return TextImageRelation.Overlay;
            }
        }
        #endregion
    	
        /// <summary>
        /// Creates the cell
        /// </summary>
        /// <param name="spansAllColumns">Determines if this cell will be spans all columns</param>
        public CyTableViewButtonCell(bool spansAllColumns) : base(spansAllColumns)
        {
        }

        #region Overrides of CyTableViewCell
        #region Overrides of mouse events
        /// <summary>
        /// Gets called when the mouse has entered the cell
        /// </summary>
        protected override void OnMouseEnter()
        {
            // m_hot drives the Hot and Pressed looks in GetButtonState; repainting is needed so
            // the change shows.
            m_hot = true;
            if (OwningTable != null)
                OwningTable.Invalidate(this);
            base.OnMouseEnter();
        }

        /// <summary>
        /// Gets called when the mouse has left the cell
        /// </summary>
        protected override void OnMouseLeave()
        {
            m_hot = false;
            if (OwningTable != null)
                OwningTable.Invalidate(this);
            base.OnMouseLeave();
        }

        /// <summary>
        /// Gets called when the mouse button has been pressed
        /// </summary>
        protected override void OnMouseDown(CyTableViewMouseEventArgs e)
        {
            // Down and up only repaint; the pressed look comes from the live mouse button state
            // while painting.
            if (OwningTable != null)
                OwningTable.Invalidate(this);
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Gets called when the pressed mouse button has been released
        /// </summary>
        protected override void OnMouseUp(CyTableViewMouseEventArgs e)
        {
            if (OwningTable != null) 
                OwningTable.Invalidate(this);
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Gets called when the mouse Button has been clicked on the cell
        /// </summary>
        protected override void OnMouseClick(CyTableViewMouseEventArgs e)
        {
            OnClicked();
            base.OnMouseClick(e);
        }
        #endregion

        /// <summary>
        /// Wird vor der Weiterverarbeitung eines Enter Keypresses aufgerufen.
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected internal override bool ProcessEnterKey(Keys keyData)
        {
            // Enter acts as a click only on an editable cell; read-only cells hand Enter back to
            // the base handling.
            if (Readonly == false)
            {
                OnClicked();
                return true;
            }
            else
                return base.ProcessEnterKey(keyData);
        }

        /// <summary>
        /// Gets called when the button has been clicked
        /// </summary>
        protected virtual void OnClicked()
        {
            // Read-only is checked here as well, so mouse clicks on a read-only cell do nothing.
            if ((ClickedHandler != null) && !Readonly)
            {
                ClickedHandler.Invoke(this);
            }
        }

        /// <summary>
        /// Gibt das Rechteck des Images, in dem man das Image platzieren muss, damit es mit der ImageAlignment übereinstimmt, 
        /// unter Berücksichtigung des übergebenen contentBounds zurück.
        /// </summary>
        /// <param name="contentBounds"></param>
        /// <returns></returns>
        private Rectangle GetImageBounds(Rectangle contentBounds)
        {
            // Uses Image.Size, so the caller must ensure Image is not null.
            Rectangle imageBounds = CyBasic.AlignRectOnRect(new Rectangle(Point.Empty, Image.Size), 
                                                            contentBounds, 
                                                            ImageAlignment);
            return imageBounds;
        }

        /// <summary>
        /// Draws the cell content within the given bounds and using the given style 
        /// if the cell should be painted.
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="clipBounds">Clipping bounds</param>
        /// <param name="contentBounds">Content bounds</param>
        /// <param name="style">Style</param>
        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            // Berechne den Zeichentext
            String value = ValueAsString;
            PushButtonState state = GetButtonState(style);

            CyTableViewTextCell.CyTextInfo info = new CyTableViewTextCell.CyTextInfo(g, value, style, contentBounds);

            // A separate overload is used without an image, since the image overload needs image
            // bounds.
            if (Image == null)
                ButtonRenderer.DrawButton(g, contentBounds, value, style.Font, info.FormatFlags, false, state);
            else
                ButtonRenderer.DrawButton(g, contentBounds, value, style.Font, info.FormatFlags, Image, GetImageBounds(contentBounds), false, state);

        }

        /// <summary>
        /// Gets the state of the button
        /// </summary>
        /// <param name="style">Style</param>
        /// <returns>Returns the current button state</returns>
        protected virtual PushButtonState GetButtonState(CyTableViewStyle style)
        {
            PushButtonState state;
            // Disabled takes priority; a read-only cell without ShowDisabledOnReadonly draws as
            // Normal and never as hot.
            if (style.ShowDisabledOnReadonly && Readonly)
                state = PushButtonState.Disabled;
            else if (!Readonly && m_hot)
            {
                // Pressed is read from the global mouse state at paint time, so the left button
                // held anywhere while over the cell shows as pressed.
                if (Control.MouseButtons == MouseButtons.Left)
                    state = PushButtonState.Pressed;
                else
                    state = PushButtonState.Hot;
            }
            else
                state = PushButtonState.Normal;
            return state;
        }

        /// <summary>
        /// Draws the focus rectangle and has to considere the margin of the Button 
        /// because the CyTableViewButtonCell has no margin parameter
        /// </summary>
        /// <param name="g"></param>
        /// <param name="clipBounds"></param>
        /// <param name="style"></param>
        /// <param name="focusBounds"></param>
        protected override void DrawFocusRectangle(Graphics g, Rectangle clipBounds, CyTableViewStyle style, Rectangle focusBounds)
        {
            // Uses the cell Bounds rather than the focusBounds passed in, inset by the Button's
            // default margin to match where the button face sits.
            Rectangle buttonFocusBounds = Bounds;
            buttonFocusBounds.X += m_button.Margin.Left; 
            buttonFocusBounds.Y += m_button.Margin.Top;
            buttonFocusBounds.Width -= m_button.Margin.Left + m_button.Margin.Right;
            buttonFocusBounds.Height -= m_button.Margin.Top + m_button.Margin.Bottom;
            base.DrawFocusRectangle(g, clipBounds, style, buttonFocusBounds);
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
            // -1 means no limit, so int.MaxValue is used as the available space when measuring.
            int width = (widthRestriction == -1) ? int.MaxValue : widthRestriction;
            int height = (heightRestriction == -1) ? int.MaxValue : heightRestriction;
            Size size = new Size(width, height);
            Rectangle contentBounds = new Rectangle(ContentBounds.Location, size);
            String value = ValueAsString;

            CyTableViewTextCell.CyTextInfo info = new CyTableViewTextCell.CyTextInfo(g, value, style, contentBounds);

            // The shared button is reset and filled on every call because it is static and shared
            // by all cells; the size is read right after, before another cell can change it.
            m_button.Size = Size.Empty;
            m_button.Font = style.Font;
            m_button.Text = info.FormattedText;
            m_button.Image = Image;
            m_button.ImageAlign = ImageAlignment;
            m_button.TextImageRelation = TextImageRelation;

            // The preferred size includes the button's own padding and image, not just the text.
            Size prefSize = m_button.GetPreferredSize(size);
            return prefSize;
        }
        #endregion
        
        #region Private Members
        /// <summary>
        /// Statischer Globaler Button der für die Berechnung der PrefferedContentSize und des FocusKreises benutzt wird
        /// </summary>
        private static Button m_button = new Button();
        private bool m_hot;
        private CyTableViewButtonClickedDelegate m_clickedHandler; 
        private Image m_image;
        private System.Drawing.ContentAlignment m_imageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
        #endregion
    }
}
