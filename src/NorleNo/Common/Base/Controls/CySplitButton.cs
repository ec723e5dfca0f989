/*
 * Turns a button into a split button whose right-hand strip opens a drop-down menu of the items in
 * Items. The button owns the drop-down menu. It creates the menu, keeps the menu's minimum width
 * equal to its own width, and disposes of it. Pressing inside the right strip shows the menu under
 * the button. While the menu is open the button is drawn flat and reports Pressed, and Click is
 * suppressed. Painting draws a turned arrow glyph in the strip and a separator line at its left
 * edge when hot, pressed or always-on. The designer class and the menu subclass support the
 * sizing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Design;


namespace NorleNo.Common.Base.Controls
{
    [Designer(typeof(CySplitButtonDesigner))]
    public class CySplitButton : Button
    {
        /// <summary>
        /// ARROW_SIZE is the side of the square arrow glyph; PADDED_ARROW_SIZE is the width of the
        /// right-hand strip holding it.
        /// </summary>
        private const int ARROW_SIZE = 12;
        private const int PADDED_ARROW_SIZE = 18;

        public CySplitButton()
        {
            Text = string.Empty;
            this.Size = CyButton.ButtonSize;

            this.AutoSize = true;
            FlatStyle = FlatStyle.Standard;

            this.AlwaysDisplayButtonSeperator = false;

            this.DropDownMenu = new CySplitButtonDropDown();
            this.DropDownMenu.VisibleChanged += new EventHandler(DropDownMenu_VisibleChanged);
            // Makes the menu at least as wide as the button; OnResize keeps this in step
            // afterwards.
            this.DropDownMenu.MinimumSize = new Size(Width, 0);
            this.DropDownMenu.Renderer = new ToolStripSystemRenderer();
            this.DropDownMenu.ShowCheckMargin = false;
            this.DropDownMenu.ShowImageMargin = false;
            this.DropDownMenu.ShowItemToolTips = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The button created the menu, so it unhooks the handler and disposes of the menu
                // itself.
                DropDownMenu.VisibleChanged -= new EventHandler(DropDownMenu_VisibleChanged);
                DropDownMenu.Dispose();
            }
            base.Dispose(disposing);
        }

        public bool ShowImageMargin
        {
            get { return DropDownMenu.ShowImageMargin; }
            set { DropDownMenu.ShowImageMargin = value; }
        }

        public ToolStripItemCollection Items
        {
            get { return DropDownMenu.Items; }
        }

        private CySplitButtonDropDown DropDownMenu { get; set; }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            DropDownMenu.MinimumSize = new Size(Width, 0);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Rectangle arrowRect = GetDropDownButtonHitBounds();

            // The menu opens at the button's bottom-left corner before base handling runs, so
            // Visible is already true when Click is decided.
            if (arrowRect.Contains(e.Location))
                DropDownMenu.Show(this, ClientRectangle.Left, ClientRectangle.Bottom);

            base.OnMouseDown(e);
        }

        protected override void OnClick(EventArgs e)
        {
            // A press that opened the menu does not also raise Click while the menu is showing; a
            // press on the text area, which opens no menu, clicks as usual.
            if (!DropDownMenu.Visible)
                base.OnClick(e);
        }

        [DefaultValue(false)]
        public bool AlwaysDisplayButtonSeperator { get; set; }

        protected override Size DefaultSize
        {
            get { return CyButton.ButtonSize; }
        }

        private void DropDownMenu_VisibleChanged(object sender, EventArgs e)
        {
            // A flat style while the menu is open makes the button look held down for as long as
            // the menu is showing.
            FlatStyle = DropDownMenu.Visible ? FlatStyle.Flat : FlatStyle.Standard;
        }

        protected override Padding DefaultPadding
        {
            get
            {
                Padding p = base.DefaultPadding;
                // Reserves 12 pixels on the right so the button text does not run into the arrow
                // strip.
                p.Right += ARROW_SIZE;
                return p;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle rArrow = GetDropDownArrowBounds();
            PointF pArrowCenter = CyRectangleF.GetCenterCenter(rArrow);

            // The transform is saved before the rotation and restored after the glyph, so the
            // separator and any later drawing are not rotated.
            GraphicsState g = e.Graphics.Save();

            using (Matrix m = e.Graphics.Transform)
            using (Matrix rotate = CyMath.GetMatrixRotateAt(90, pArrowCenter))
            {
                // Prepend applies the matrix built from 90 and the arrow centre before the
                // existing transform, turning the glyph in place within the arrow bounds.
                m.Multiply(rotate, MatrixOrder.Prepend);
                e.Graphics.Transform = m;
            }

            ControlPaint.DrawMenuGlyph(e.Graphics, rArrow, MenuGlyph.Arrow,
                ForeColor, Color.Transparent);

            e.Graphics.Restore(g);

            if (AlwaysDisplayButtonSeperator)
                DrawButtonSerperator(e);
            else
            {
                // Without the always-on flag, the separator appears only when the button reports
                // Hot or Pressed, including while the menu is open.
                switch (GetState())
                {
                    case PushButtonState.Normal:
                    case PushButtonState.Disabled:
                    case PushButtonState.Default:
                        break;

                    case PushButtonState.Hot:
                    case PushButtonState.Pressed:
                        DrawButtonSerperator(e);
                        break;
                }
            }
        }

        private void DrawButtonSerperator(PaintEventArgs e)
        {
            Rectangle r = GetDropDownButtonDrawBounds();
            // Shrinks the strip by 6 pixels at top and bottom; a 28-pixel-high button gets a
            // 16-pixel line starting 6 pixels down. Only the left border is drawn, giving one
            // vertical line.
            r.Inflate(0, -6);
            ControlPaint.DrawBorder(e.Graphics, r, SystemColors.ActiveBorder, 1,
                ButtonBorderStyle.Solid, Color.Transparent, 0, ButtonBorderStyle.None,
                Color.Transparent, 0, ButtonBorderStyle.None, Color.Transparent, 0,
                ButtonBorderStyle.None);
        }

        /// <summary>
        /// Checks run in priority order: open menu, then disabled, then whether the screen cursor
        /// is over the button. A held left button gives Pressed, no button gives Hot, and the
        /// cursor outside gives Normal.
        /// </summary>
        private PushButtonState GetState()
        {
            if (DropDownMenu.Visible)
                return PushButtonState.Pressed;

            if (!Enabled)
                return PushButtonState.Disabled;

            if (RectangleToScreen(ClientRectangle).Contains(Control.MousePosition))
                return Control.MouseButtons == MouseButtons.Left ?
                    PushButtonState.Pressed : PushButtonState.Hot;

            return PushButtonState.Normal;
        }

        /// <summary>
        /// Covers the 18-pixel strip at the right, minus 2 pixels. On a 100-pixel-wide button it
        /// spans x 82 to 98, while the hit bounds below span 82 to 100.
        /// </summary>
        private Rectangle GetDropDownButtonDrawBounds()
        {
            Rectangle r = new Rectangle(
                ClientRectangle.Right - PADDED_ARROW_SIZE,
                ClientRectangle.Y,
                PADDED_ARROW_SIZE - 2,
                ClientRectangle.Height);

            return r;
        }

        private Rectangle GetDropDownButtonHitBounds()
        {
            Rectangle r = new Rectangle(
                ClientRectangle.Right - PADDED_ARROW_SIZE,
                ClientRectangle.Y,
                PADDED_ARROW_SIZE,
                ClientRectangle.Height);

            return r;
        }

        private Rectangle GetDropDownArrowBounds()
        {
            Rectangle r = new Rectangle(0, 0, ARROW_SIZE, ARROW_SIZE);
            Rectangle disR = GetDropDownButtonDrawBounds();
            // The 12 by 12 square is placed using the draw bounds, not the hit bounds, so the
            // glyph keeps clear of the rightmost 2 pixels.
            r = CyBasic.CenterRectOnRect(r, disR);
            return r;
        }
    }

    public class CySplitButtonDesigner : ControlDesigner
    {
        public override void InitializeNewComponent(System.Collections.IDictionary defaultValues)
        {
            base.InitializeNewComponent(defaultValues);

            // Clears the text the designer gives a newly dropped component and applies the shared
            // button size.
            Control.Text = string.Empty;
            Control.Size = CyButton.ButtonSize;
        }
    }

    class CySplitButtonDropDown : ToolStripDropDownMenu
    {
        /// <summary>
        /// Item width is raised to the menu's minimum width, which the owning button sets to its
        /// own width. Items then span the whole menu, even when their text is narrower.
        /// </summary>
        protected override Size MaxItemSize
        {
            get
            {
                Size s = base.MaxItemSize;
                int width = Math.Max(s.Width, MinimumSize.Width);
                return new Size(width, s.Height);
            }
        }
    }
}
