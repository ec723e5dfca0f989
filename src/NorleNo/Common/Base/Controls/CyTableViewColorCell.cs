/*
 * Shows a color swatch, the value's text and a drop-down button in one table cell, and lets the
 * user pick a color from a popup menu instead of an in-place editing control. The constructor and
 * the Color and IsColorUsed setters store a private CyColorItem in Value, and both properties read
 * through it. Painting and preferred-size measuring share the same layout helpers, which reserve a
 * padded swatch at the left and a button at the right. A click, or the base asking for an editing
 * control, opens a ContextMenuStrip. Its handlers cancel the table's edit and then write Color and
 * IsColorUsed back into Value.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A CyTableViewCell that displays a ToStringable value in its TextAlign position on the left 
    /// and allows selection of a color.
    /// </summary>
    [DebuggerDisplay("Color={Color}")]
    public class CyTableViewColorCell : CyTableViewTextCell
    {
        /// <summary>
        /// Holds the cell's value. ToString yields text only for an item that is defined and marked
        /// unused, so a used color shows no text beside its swatch.
        /// </summary>
        private class CyColorItem
        {
            private string m_notUsedText;
           
            /// <summary>
            /// Marks the item Undefined. Color stays Color.Empty and IsColorUsed stays false, and
            /// ToString returns an empty string.
            /// </summary>
            public CyColorItem()
            {
                Undefined = true;
            }
            public CyColorItem(Color color, bool isColorUsed, string notUsedText)
            {
                Color = color;
                IsColorUsed = isColorUsed;
                m_notUsedText = notUsedText;
            }
            /// <summary>
            /// Used by the Color setter: it copies the flags and the not-used text from source and
            /// replaces only the color.
            /// </summary>
            public CyColorItem(CyColorItem source, Color newColor)
            {
                Color = newColor;
                IsColorUsed = source.IsColorUsed;
                Undefined = source.Undefined;
                m_notUsedText = source.m_notUsedText;
            }           
            public Color Color { get; set; }
            public bool IsColorUsed { get; set; }
            /// <summary>
            /// Only the constructors set this, and the copy constructor carries it over, so an
            /// undefined item stays undefined through color changes.
            /// </summary>
            public bool Undefined { get; private set; }
            public override string ToString()
            {
                // Example: IsColorUsed false with Undefined false returns the not-used text, while
                // IsColorUsed true returns "" even when that text is set.
                if (IsColorUsed || Undefined)
                {
                    return string.Empty;
                }               
                return m_notUsedText;
            }
        }

        /// <summary>
        /// The swatch is 16×16 pixels. COLOR_PADDING adds 2 on each side, so the reserved area is
        /// 20×20.
        /// </summary>
        private const int COLOR_SIZE = 16;
        private const int COLOR_PADDING = 2;
        /// <summary>
        /// True while the pointer is over the drop-down button. OnMouseMove sets it and
        /// OnMouseLeave clears it.
        /// </summary>
        bool m_buttonHot = false;
        /// <summary>
        /// True between a left press on the hot button and the release. It selects the pressed look
        /// in both state mappers.
        /// </summary>
        bool m_leftMouseDownOnButton = false;
        string m_useNoColorSelectionText = string.Empty;
        ReadOnlyCollection<Color> m_colors = JalvaLortripColorPicker.DefaultColors;        
        int m_columnCount = 8;
        /// <summary>
        /// OnMouseClick flips this on every click. The menu's Closed handler resets it, except when
        /// the menu closed because the application was clicked.
        /// </summary>
        bool m_menuDisplayed = false;

        /// <summary>
        /// Creates a CyTableViewColorCell that does not display an option to select no color.
        /// </summary>
        /// <param name="defaultColor">The starting color for this cell's value.</param>
        public CyTableViewColorCell(Color defaultColor) : this(defaultColor, string.Empty, string.Empty, false)
        { }

         /// <summary>
         /// Creates a CyTableViewColorCell with an option to select no color.
         /// </summary>
         /// <param name="defaultColor">The starting color for this cell's value</param>
         /// <param name="noColorUsedText">When no color is used, the text to display (No Color)</param>
         /// <param name="useNoColorSelectionText">The option in the combo box to select to use no color</param>
        public CyTableViewColorCell(Color defaultColor, string noColorUsedText, string useNoColorSelectionText)
            : this(defaultColor, noColorUsedText, useNoColorSelectionText, true)
        { }

        private CyTableViewColorCell(Color defaultColor, string noColorUsedText, string useNoColorSelectionText, bool showNoColorOption)
            : base(false)
        {
            // The first item is marked used, so a new cell shows its swatch even when the no-color
            // option is offered.
            Value = new CyColorItem(defaultColor, true, noColorUsedText);
            m_useNoColorSelectionText = useNoColorSelectionText;
            ShowNoColorOption = showNoColorOption;
        }

        /// <summary>
        /// The collection of selectable colors
        /// </summary>
        public ReadOnlyCollection<Color> Colors
        {
            get { return m_colors; }
            set { m_colors = value; }
        }

        /// <summary>
        /// The number of columns to display in the ToolStripColorPicker
        /// </summary>
        public int ColorsColumnCount
        {
            get { return m_columnCount; }
            set { m_columnCount = value; }
        }
        
        /// <summary>
        /// The current color the user has selected
        /// </summary>
        public Color Color
        {
            get
            {
                CyColorItem item = Value as CyColorItem;                
                return item.Color;
            }
            set 
            {
                CyColorItem current = Value as CyColorItem;
                // Builds a new item instead of changing Color on the current one. IsColorUsed,
                // Undefined and the not-used text carry over.
                Value = new CyColorItem(current, value); 
            }
        }

        /// <summary>
        /// When setting a color value, indicate whether the color should be used as actually used or should display as no color used.
        /// </summary>
        public bool IsColorUsed
        {
            get
            {
                CyColorItem item = Value as CyColorItem;
                return item.IsColorUsed;
            }
            set 
            {
                CyColorItem item = Value as CyColorItem;
                //Set IsColorUsed directly instead of using Color so that
                //Color maintains it last set value.
                item.IsColorUsed = value;
                // Reassigns the same item, now changed, so the change still passes through the
                // Value setter while Color keeps its last value.
                Value = item;
            }
        }
    
        /// <summary>
        /// True to display an option to select not to use color, false not to.
        /// </summary>
        public bool ShowNoColorOption { get; set; }

        /// <summary>
        /// Shrinks the padded area by COLOR_PADDING on each side. For example, 20×20 at (x, y)
        /// becomes 16×16 at (x+2, y+2).
        /// </summary>
        private Rectangle GetColorDrawBounds(Rectangle paddedColorBounds)
        {
            Rectangle colorDrawBounds = new Rectangle(paddedColorBounds.Location, paddedColorBounds.Size);
            colorDrawBounds.Inflate(-COLOR_PADDING, -COLOR_PADDING);
            return colorDrawBounds;
        }

        /// <summary>
        /// Builds the 20×20 padded square (a 16×16 square at the origin, inflated to -2,-2,20,20).
        /// CyBasic.CenterRectOnRect then places it within the content area minus the button width,
        /// so the swatch never overlaps the button.
        /// </summary>
        private Rectangle GetPaddedColorBounds()
        {
            Rectangle contentBounds = ContentBounds;
            Rectangle colorBounds = new Rectangle(0, 0, COLOR_SIZE, COLOR_SIZE);
            colorBounds.Inflate(COLOR_PADDING, COLOR_PADDING);
            Rectangle buttonBounds = CalcButtonBounds(contentBounds);
            Rectangle remainingBounds = new Rectangle(contentBounds.X, contentBounds.Y, contentBounds.Width - buttonBounds.Width, contentBounds.Height);
            Rectangle paddedColorBounds = CyBasic.CenterRectOnRect(colorBounds, remainingBounds);
            return paddedColorBounds;
        }

        /// <summary>
        /// Draws the swatch first and moves the text area to the swatch's right edge. It then takes
        /// the button width off that area and lets the base text cell draw into what is left.
        /// </summary>
        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            Rectangle bounds = contentBounds;

            if (IsColorUsed)
            {
                Rectangle paddedColorBounds = GetPaddedColorBounds();
                Rectangle colorBounds = GetColorDrawBounds(paddedColorBounds);
                using (SolidBrush brush = new SolidBrush(Color))
                {
                    g.FillRectangle(brush, colorBounds);
                }
                // GDI+ DrawRectangle covers width+1 by height+1 pixels, so subtracting 1 keeps the
                // black outline on the filled area.
                g.DrawRectangle(Pens.Black, colorBounds.X, colorBounds.Y, colorBounds.Width - 1, colorBounds.Height - 1);

                // Example: content X=10, Width=100 and a padded swatch ending at 32 give text
                // bounds X=32, Width=100-(32-10)=78.
                bounds = new Rectangle(paddedColorBounds.Right, contentBounds.Y, contentBounds.Width - (paddedColorBounds.Right - contentBounds.X), contentBounds.Height);
            }
            
            if (!Readonly)
            {
                Rectangle buttonBounds = CalcButtonBounds(contentBounds);
                // Clipping to the content keeps a narrow cell from drawing the button outside
                // itself, or taking more width than it has.
                buttonBounds = Rectangle.Intersect(buttonBounds, contentBounds);
                bounds.Width = bounds.Width - buttonBounds.Width;
                // ComboBoxRenderer is unsupported when visual styles are off. The classic
                // ControlPaint combo button is drawn then instead.
                if (ComboBoxRenderer.IsSupported)
                {
                    ComboBoxState state = GetComboBoxState(style);
                    ComboBoxRenderer.DrawDropDownButton(g, buttonBounds, state);
                }
                else
                {
                    ButtonState state = GetButtonState(style);
                    ControlPaint.DrawComboButton(g, buttonBounds, state);
                }
            }
            
            base.DrawContents(g, clipBounds, bounds, style);
        }

        /// <summary>
        /// A widthRestriction of -1 means unrestricted and is passed on unchanged. Otherwise the
        /// swatch and button widths are taken off before the base measures the text, then added
        /// back. Example: restriction 120, swatch 20, button 14: the base gets 86, and a 60×15 text
        /// result becomes 94×20.
        /// </summary>
        public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
        {
            Size preferedColorSize = GetPaddedColorBounds().Size;
            int minSize = widthRestriction;
            if (IsColorUsed && minSize != -1)
            {
                minSize -= preferedColorSize.Width;
            }

            Rectangle buttonBounds = CalcButtonBounds(ContentBounds);            
            if (!Readonly && minSize != -1)
            {                
                minSize -= buttonBounds.Width;
            }

            Size textSize = base.GetPrefferedContentSize(g, minSize, heightRestriction, style);

            if (!Readonly)
            {
                textSize.Width += buttonBounds.Width;
            }

            if (IsColorUsed)
            {
                textSize.Width += preferedColorSize.Width;
                // The height grows to at least the 20-pixel padded swatch, so the swatch is not
                // clipped by a short text line.
                textSize.Height = Math.Max(textSize.Height, preferedColorSize.Height);
            }
            
            return textSize;
        }

        /// <summary>
        /// Takes the button width off the base edit area, so an editing area never covers the
        /// drop-down button.
        /// </summary>
        protected override Rectangle EditBounds
        {
            get
            {
                Rectangle baseEditBounds = base.EditBounds;
                Rectangle buttonBounds = CalcButtonBounds(ContentBounds);
                return new Rectangle(baseEditBounds.X, baseEditBounds.Y, baseEditBounds.Width - buttonBounds.Width, baseEditBounds.Height);
            }
        }

        /// <summary>
        /// The checks run in order: disabled only if the style asks for it and the cell is
        /// read-only, then pressed, then hot, otherwise normal.
        /// </summary>
        private ComboBoxState GetComboBoxState(CyTableViewStyle style)
        {
            ComboBoxState state;
            if (style.ShowDisabledOnReadonly && Readonly)
            {
                state = ComboBoxState.Disabled;
            }
            else if (!Readonly && m_buttonHot)
            {
                if (m_leftMouseDownOnButton)
                {
                    state = ComboBoxState.Pressed;
                }
                else
                {
                    state = ComboBoxState.Hot;
                }
            }
            else
            {
                state = ComboBoxState.Normal;
            }

            return state;
        }

        /// <summary>
        /// Classic-style mapping. ButtonState has no hot value, so a hot, unpressed button draws as
        /// Normal.
        /// </summary>
        private ButtonState GetButtonState(CyTableViewStyle style)
        {
            ButtonState state;
            if (style.ShowDisabledOnReadonly && Readonly)
            {
                state = ButtonState.Inactive;
            }
            else if (!Readonly && m_buttonHot)
            {
                if (m_leftMouseDownOnButton)
                {
                    state = ButtonState.Pushed;
                }
                else
                {
                    state = ButtonState.Normal;
                }
            }
            else
            {
                state = ButtonState.Normal;
            }

            return state;
        }

        /// <summary>
        /// The width is the row height divided by 1.5, truncated. Example: height 24 gives 16, so
        /// the button starts at Right-15 and is 14 wide and Height-1 tall. A read-only cell gets a
        /// zero-width rectangle at the right edge, so callers subtract nothing.
        /// </summary>
        private Rectangle CalcButtonBounds(Rectangle contentBounds)
        {
            if (!Readonly)
            {
                // Falls back to the default row height when the cell is not yet in a row, so
                // layout still works before it is added.
                int rowHeight = OwningRow != null ? OwningRow.Height : CyTableViewRow.DefaultHeight;
                int buttonWidth = (int)(rowHeight / 1.5);
                Rectangle buttonBounds = new Rectangle(contentBounds.Right - (buttonWidth - 1), contentBounds.Y, buttonWidth - 2, contentBounds.Height-1);
                return buttonBounds;
            }
            return new Rectangle(contentBounds.Right, contentBounds.Y, 0, contentBounds.Height-1);
        }

        protected override void OnMouseMove(CyTableViewMouseEventArgs e)
        {
            if (!Readonly)
            {
                // Converts the mouse location into the cell's coordinate system before hit testing
                // against ContentBounds.
                Point module = OwningTable.PointFromClient(e.Location, this.CoordinateSystem);
                Rectangle buttonBounds = CalcButtonBounds(ContentBounds);
                bool isButtonHot = buttonBounds.Contains(module);
                // Repaints only when the hot state changes, not on every mouse move.
                if (isButtonHot != m_buttonHot)
                {
                    m_buttonHot = isButtonHot;
                    OwningTable.Invalidate(this);
                }
            }
            base.OnMouseMove(e);
        }
        
        /// <summary>
        /// The toggle stops a click that closes an open menu from reopening it. Clicking the cell
        /// while the menu is open closes it with AppClicked, which leaves the flag true; this click
        /// then skips the menu and sets it false.
        /// </summary>
        protected override void OnMouseClick(CyTableViewMouseEventArgs e)
        {
            if (!Readonly && !m_menuDisplayed)
            {
                DisplayColorMenu(); 
            }
            m_menuDisplayed = !m_menuDisplayed;           
            base.OnMouseClick(e);
        }
        
        /// <summary>
        /// Builds a new menu each time. All of its handlers act on this cell.
        /// </summary>
        private void DisplayColorMenu()
        {
            //Create our color options menu
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.ShowImageMargin = false;

            //Add our No Color options and Color selected buttons if we should will use them and 
            //then a separator between these options and the colors.
            Bitmap colorImage = null;
            // Offers "no color" and the current color as two checkable buttons that show the
            // current IsColorUsed state, with a separator after them.
            if (ShowNoColorOption)
            {                
                ToolStripButton noColorButton = new ToolStripButton(m_useNoColorSelectionText, null, this.UseNoColorClicked); 
                noColorButton.Checked = !IsColorUsed;
                noColorButton.CheckOnClick = true;
                menu.Items.Add(noColorButton);

                // The Closed handler disposes this bitmap together with the menu. It stays null
                // when the option is hidden.
                colorImage = JalvaLortripColorPicker.CreateColorImage(Color);
                ToolStripButton colorButton = new ToolStripButton(JalvaLortripColorPicker.ColorToString(Color), colorImage, this.ColorClicked);
                colorButton.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                colorButton.Checked = IsColorUsed;
                colorButton.CheckOnClick = true;
                menu.Items.Add(colorButton);

                menu.Items.Add(new ToolStripSeparator());
            }

            //Add our color selection
            JalvaLortripColorPicker picker = new JalvaLortripColorPicker(this.ColorPickerClicked, Colors, ColorsColumnCount);
            if (IsColorUsed)
            {
                picker.Check(Color);
            }
            menu.Items.Add(picker);

            menu.Items.Add(new ToolStripSeparator());

            //Allow the user to select a custom color.
            ToolStripButton moreButton = new ToolStripButton(MiroVikResources.MoreColors, null, this.MoreColorsClicked);
            menu.Items.Add(moreButton);

            //Show the menu under the button.
            Rectangle contentBounds = ClientBounds();
            menu.Opened += new EventHandler(menu_Opened);
            menu.Closed += delegate(object closedSender, ToolStripDropDownClosedEventArgs closedArgs)
            {
                // A click outside the menu is also seen by the cell, which toggles the flag itself.
                if (closedArgs.CloseReason != ToolStripDropDownCloseReason.AppClicked)
                {
                    m_menuDisplayed = false;
                }
                // Disposal of the menu and bitmap is posted through BeginInvoke, not done inside
                // the menu's own Closed event.
                OwningTable.BeginInvoke(new MethodInvoker(delegate
                {
                    menu.Dispose();
                    if (colorImage != null)
                    {
                        colorImage.Dispose();
                    }
                }));
            };
            menu.Show(OwningTable, new Point(contentBounds.Right, contentBounds.Bottom), ToolStripDropDownDirection.BelowLeft);
        }

        /// <summary>
        /// Detaches itself after the first opening and gives the strip focus, so keystrokes go to
        /// the menu.
        /// </summary>
        void menu_Opened(object sender, EventArgs e)
        {
            ContextMenuStrip strip = sender as ContextMenuStrip;
            strip.Opened -= menu_Opened;
            strip.Focus();
        }

        /// <summary>
        /// Cancels any table edit before changing the value. Every menu handler here follows that
        /// order.
        /// </summary>
        private void UseNoColorClicked(object sender, EventArgs e)
        {
            OwningTable.CancelEdit();
            IsColorUsed = false;            
        }
        
        private void ColorClicked(object sender, EventArgs e)
        {
            OwningTable.CancelEdit();
            IsColorUsed = true;            
        }

        /// <summary>
        /// Color is set first, so the new item keeps the old flag, and IsColorUsed then marks it
        /// used. SuspendBoundsUpdates and ResumeBoundsUpdates bracket the two Value assignments.
        /// </summary>
        private void ColorPickerClicked(object sender, CyColorEventArgs e)
        {
            OwningTable.CancelEdit();
            OwningTable.SuspendBoundsUpdates();
            Color = e.Color;
            IsColorUsed = true;
            OwningTable.ResumeBoundsUpdates();
        }

        /// <summary>
        /// Allows specification of a function to be used instead of the standard color dialog when the user clicks "More Colors".
        /// </summary>
        public Func<IWin32Window, Color, CyRsltOrErr<Color>> MoreColorsHandler { get; set; }
       
        /// <summary>
        /// A custom handler gets the table as owner and the current color, and only an IsOk result
        /// is applied. Otherwise a fully opened ColorDialog starts at the current color. Cancelling
        /// either one leaves the value unchanged and does not cancel the table edit.
        /// </summary>
        private void MoreColorsClicked(object sender, EventArgs e)
        {
                       
            if (MoreColorsHandler != null)
            {
                CyRsltOrErr<Color> result = MoreColorsHandler(OwningTable, Color);
                if (result.IsOk)
                {
                    OwningTable.CancelEdit();
                    Color = result.Value;
                    IsColorUsed = true;
                }
            }
            else
            {
                using (ColorDialog dialog = new ColorDialog())
                {
                    dialog.Color = Color;
                    dialog.FullOpen = true;
                    if (dialog.ShowDialog(OwningTable) == DialogResult.OK)
                    {
                        OwningTable.CancelEdit();
                        Color = dialog.Color;
                        IsColorUsed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the hover and press flags. It repaints only when one of them was set, and only
        /// while the cell belongs to a table.
        /// </summary>
        protected override void OnMouseLeave()
        {
            if (m_buttonHot || m_leftMouseDownOnButton)
            {
                m_buttonHot = false;
                m_leftMouseDownOnButton = false;
                if (OwningTable != null)
                {
                    OwningTable.Invalidate(this);
                }
            }
            base.OnMouseLeave();
        }

        /// <summary>
        /// A press counts as a button press only when the button is already hot and the left button
        /// is used.
        /// </summary>
        protected override void OnMouseDown(CyTableViewMouseEventArgs e)
        {
            if (m_buttonHot)
            {
                if (e.Button == MouseButtons.Left)
                {
                    m_leftMouseDownOnButton = true;
                    OwningTable.Invalidate(this);
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(CyTableViewMouseEventArgs e)
        {
            if (m_leftMouseDownOnButton)
            {
                m_leftMouseDownOnButton = false;
                OwningTable.Invalidate(this);
            }

            base.OnMouseUp(e);
        }

        protected override void EditingControlShowingImpl()
        {
            //Not used
        }

        protected override bool EditingControlWantsKeyImpl()
        {            
            return false;
        }

        /// <summary>
        /// Editing started by the base opens the same menu as a click but leaves m_menuDisplayed
        /// unchanged.
        /// </summary>
        protected override ICyTabelViewEditingControl CreateEditingControlImpl()
        {
            //After the call to CreateEditingControl, the base expects a valid editing control
            //to be set or returned.  An exception is thrown otherwise.  Since we perform our
            //own editing by setting the value, just display a menu and return null.
            DisplayColorMenu();
            return null;
        }

        /// <summary>
        /// No key press starts editing for this cell.
        /// </summary>
        protected override bool KeyEntersEditModeImpl(KeyEventArgs e)
        {
            return false;
        }

        protected override void PositionEditingControlImpl()
        {
            //Not used
        }

        /// <summary>
        /// Returns the CyColorItem itself, not a Color.
        /// </summary>
        protected override object GetCellEditValueImpl()
        {
            return Value;
        }

        protected override void SetCellEditValueImpl(object value)
        {
            //Not used
        }
    }
}
