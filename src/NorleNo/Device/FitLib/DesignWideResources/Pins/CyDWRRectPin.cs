/*
 * Draws one pin of a chip package as a small labelled rectangle that shows the pin ID. The
 * physical pin name sits on one side of it, and on the other side sits the power voltage, the
 * reserved text, the assigned signal name or the pin's I/O type. The constructor sets the label
 * colour, an info font and the bounds, then turns north and south pins upright. The setters for
 * reserved text, logical pin, drop state, unassignment, drag source and highlight each store their
 * value and refresh, so the next paint uses it. Painting picks a fill from the drop state first,
 * then from error, pin kind and assignment, and the bounds methods union in the same text
 * rectangles that are drawn.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.GdeGfxlib;
using System.Drawing.Drawing2D;

#endregion

namespace NorleNo.Device.FitLib.DesignWideResources.Pins {
    /// <summary>
    /// This represents the rectangle that makes up the PIN
    /// </summary>
    internal class CyDWRRectPin : CyLabledRectangleShape, ICyDWRPin {
        /// <summary>
        /// Passed to the base constructor as the label format, so the pin ID is centred both ways
        /// inside the rectangle.
        /// </summary>
        public static readonly StringFormat Fmt = new StringFormat {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
        };

        /// <summary>
        /// These styles have no border, only a fill, and GetDropTargetUnsetStyle picks among them
        /// when no drag is over the pin.
        /// </summary>
        public static readonly CyStyle NCPinStyle = new CyStyle(null, Brushes.Black);

        /// <summary>
        /// Shared by power pins and dedicated pins, both in the fill and in the colour of the outer
        /// text.
        /// </summary>
        public static readonly CyStyle PowerPinStyle = new CyStyle(null, Brushes.OliveDrab);

        /// <summary>
        /// Used for reserved pins, whose outer text is drawn in this same fill colour.
        /// </summary>
        public static readonly CyStyle DebugPinStyle = new CyStyle(null, Brushes.DarkOrange);

        public static readonly CyStyle TrueTouchPinStyle = new CyStyle(null, Brushes.DarkSlateBlue);

        /// <summary>
        /// Used as the border whenever a logical pin is assigned, whatever the drop state.
        /// </summary>
        internal static readonly Pen AssignedPinBorder = new Pen(Color.Black, 2);

        /// <summary>
        /// Used only in the unset-drop standard style for a pin with no logical pin; in drop states
        /// an unassigned pin gets no border at all.
        /// </summary>
        internal static readonly Pen UnassignedPinBorder = new Pen(Color.LightGray, 1);

        /// <summary>
        /// A GDI+ pen of width 0 always draws one pixel wide, whatever the transform; it borders
        /// the red error fill.
        /// </summary>
        private static readonly Pen ErrorPinBorder = new Pen(Color.Black, 0f);

        /// <summary>
        /// Gap in drawing units between the rectangle and the text placed on either side of it.
        /// </summary>
        private const int PinSpacer = 5;

        /// <summary>
        /// Info font scale in multi-line mode: a label font of size 8 gives an info font of size 6.
        /// </summary>
        internal const Single PIN_INFO_SCALE = 0.75f;

        /// <summary>
        /// Backs LogicalPin; null means no signal is assigned, which turns off the assigned border
        /// and the error state.
        /// </summary>
        private CyLogicalPin m_termInfo;
        /// <summary>
        /// Any non-empty value makes the pin reserved; the empty default means not reserved.
        /// </summary>
        private string m_reservedText = string.Empty;
        /// <summary>
        /// Owned by this shape, used for capability text and released in Dispose.
        /// </summary>
        private Font m_infoFont;
        /// <summary>
        /// Supplies the power-pin voltage text and the device that ToolTipText needs.
        /// </summary>
        private readonly CyDWRPerimChipPkg m_parentShape;
        private Boolean m_isBeingUnassigned = false;
        private Boolean m_isDraggingSource = false;
        private Boolean m_highlighted = false;
        private readonly CyPin m_pin;
        private CyDropTargetState m_dropState;
        /// <summary>
        /// Initializes a new instance of the CyDWRRectPin class.
        /// </summary>
        /// <param name="parent">The shape where this pin is shown on.</param>
        /// <param name="x">The X position of the pin.</param>
        /// <param name="y">The Y position of the pin.</param>
        /// <param name="pin">The pin object that describes the characteristics of this pin.</param>
        /// <param name="emSize">The size of the font to use for label</param>
        /// <param name="family">The font family to use for pin label</param>
        /// <param name="style">The font style to use for pin label</param>
        public CyDWRRectPin(CyDWRPerimChipPkg parent, Boolean useMultiLine, float x, float y, CyPin pin, float emSize, FontFamily family, FontStyle style)
            :
                base(new PointF(x, y), new SizeF(28, 18), pin.ID.ToString(), emSize, family, Fmt, style) {
            // Must be set before UpdateLabelColor, because every pin-kind test reads PhysicalPin;
            // pin cannot be null, since the base call already reads pin.ID.
            m_pin = pin;

            m_parentShape = parent;

            UpdateLabelColor();

            //Figure out the appropriate font used for the location and capabilities
            m_infoFont = useMultiLine
                             ? new Font(LabelFont.FontFamily, LabelFont.Size*PIN_INFO_SCALE, LabelFont.Style)
                             : new Font(LabelFont.FontFamily, LabelFont.Size, LabelFont.Style);

            // Bounds are set in the unrotated 28 by 18 layout before any rotation is applied.
            pvt_SetBoundsAndRefresh();

            // Sides without a case, such as NONE, stay unrotated.
            switch (pin.Side) {
                case CyPinLocation.WEST: //Doesn't need to be rotated
                case CyPinLocation.EAST:
                    break;

                case CyPinLocation.NORTH:
                case CyPinLocation.SOUTH:
                    // Turning -90 degrees makes the rectangle 18 wide and 28 tall; the turn is
                    // about the origin, not the shape, so MoveTo places it back at (x, y).
                    RotateAt(-90, Point.Empty);
                    MoveTo(x, y);
                    break;
            }
        }
        #region Public members

        /// <summary>
        /// NONE when there is no pin; the drawing switches then match no case, and the bounds
        /// helpers fall back to EditBounds.
        /// </summary>
        private CyPinLocation PinSide
        {
            get
            {
                return m_pin == null ? CyPinLocation.NONE : m_pin.Side;
            }
        }

        public Boolean IsPortPin {
            get {
                // Each pad test below is false when there is no physical pin and true as soon as
                // any one pad qualifies.
                return PhysicalPin != null && PhysicalPin.Pads.Any(pad => pad.IsPortPin);
            }
        }

        public Boolean IsPowerPin {
            get {
                return PhysicalPin != null && PhysicalPin.Pads.Any(pad => pad.IsPowerPad);
            }
        }

        public Boolean IsDedicatedPin {
            get {
                // A pin that has both port and dedicated pads counts as a port pin, not a
                // dedicated pin.
                return !IsPortPin && PhysicalPin != null && PhysicalPin.Pads.Any(pad => pad.IsDedicatedPad);
            }
        }

        public Boolean IsTrueTouchPin {
            get {
                return PhysicalPin != null && PhysicalPin.Pads.Any(pad => pad.IsSenseIO);
            }
        }

        public Boolean IsNCPin {
            get {
                // Unlike the tests above it, this one reads PhysicalPin without a null check.
                return PhysicalPin.IsNCPin;
            }
        }

        public CyPin PhysicalPin {
            get {
                return m_pin;
            }
        }

        public String PinName {
            get {
                return m_pin == null ? String.Empty : m_pin.Name;
            }
        }

        public Boolean IsReservedPin {
            get {
                return String.IsNullOrEmpty(ReservedText) == false;
            }
        }

        public String ReservedText {
            get {
                return m_reservedText;
            }
            // The label colour and the bounds both depend on whether the pin is reserved and on
            // its display text, so both are recomputed.
            set {
                m_reservedText = value;
                UpdateLabelColor();
                pvt_SetBoundsAndRefresh();
            }
        }

        public String DisplayText {
            get 
            {
                //If this is a power pin, we need to display the power value and not the name of the power pin
                //Otherwise the IO Pins will overlay this field.
                if (m_pin != null && IsPowerPin)
                {
                    return m_parentShape.PowerPinDisplayVoltage(m_pin);
                }
                if (IsReservedPin)
                {
                    return ReservedText;
                }

                return LogicalPin == null ? String.Empty : LogicalPin.DisplayName;
            }
        }

        /// <summary>
        /// Second is true only when the text is the physical pin's I/O type; the draw code then
        /// uses the info font and a slate-blue brush for it.
        /// </summary>
        private CyPair<String, Boolean> OuterDisplayText
        {
            get
            {
                //if there is a logical pin, then the outer text is the displaytext of the logical pin
                String text = DisplayText;

                if (String.IsNullOrEmpty(text) == false)
                {
                    return new CyPair<String, Boolean>(text, false);
                }
                //If there is no logical pin, but the parent selection, then the outer text is the
                //io type of the phyical pin
                if (m_pin != null)
                {
                    text = m_pin.GetIOTypeDisplayText();
                    if (String.IsNullOrEmpty(text) == false)
                    {
                        return new CyPair<String, Boolean>(text, true);
                    }
                }

                return new CyPair<String, Boolean>(String.Empty, false);
            }
        }

        public CyLogicalPin LogicalPin
        {
            get { return m_termInfo; }
            set
            {
                // The outer text can change width, so the bounds are recomputed as well as the
                // view refreshed.
                m_termInfo = value;
                pvt_SetBoundsAndRefresh();
            }
        }

        public String PinId
        {
            get
            {
                // Uses the pin Number, while the label drawn inside the rectangle uses pin.ID.
                return m_pin.Number.ToString();
            }
        }

        public CyDropTargetState DropTargetState
        {
            get { return m_dropState; }
            set
            {
                m_dropState = value;
                // These flags change only the fill and the cross drawn over the pin, not the text,
                // so pvt_Refresh is used without recomputing the bounds.
                pvt_Refresh(CyGfxMethods.IdentityMatrix);
            }
        }

        public bool IsBeingUnassigned
        {
            get { return m_isBeingUnassigned; }
            set
            {
                m_isBeingUnassigned = value;
                pvt_Refresh(CyGfxMethods.IdentityMatrix);
            }
        }

        public Boolean IsDraggingSource
        {
            get { return m_isDraggingSource; }
            set
            {
                m_isDraggingSource = value;
                pvt_Refresh(CyGfxMethods.IdentityMatrix);
            }
        }

        public Boolean Highlighted
        {
            get { return m_highlighted; }
            set
            {
                m_highlighted = value;
                pvt_Refresh(CyGfxMethods.IdentityMatrix);
            }
        }

        #endregion

        private void UpdateLabelColor()
        {
            // Pins with dark special fills get white label text; all others get black.
            LabelColor = IsReservedPin || IsPowerPin || IsDedicatedPin || IsNCPin || IsTrueTouchPin
                             ? Color.White
                             : Color.Black;
        }

        #region Drawing members

        private bool IsInErrorState
        {
            // Only an assigned pin can be in error, and only when its segment reports a not-OK
            // status.
            get { return LogicalPin != null && LogicalPin.Segment.Err.IsNotOk; }
        }

        private static CyStyle GetErrorStyle()
        {
            // Builds a new style on each call: red fill with a one-pixel border.
            return new CyStyle(ErrorPinBorder, Brushes.Red);
        } 

        private CyStyle GetStyle()
        {
            // While a drag is over the pin, the drop state overrides the pin kind; for example, a
            // power pin under a Valid drop shows lawn green, with no border if unassigned.
            Pen border = (LogicalPin != null) ? AssignedPinBorder : null;

            switch (DropTargetState)
            {
                case CyDropTargetState.Valid:
                    return new CyStyle(border, Brushes.LawnGreen);
                case CyDropTargetState.NotPreferred:
                    return new CyStyle(border, Brushes.Yellow);
                case CyDropTargetState.SiliconContrained:
                // Silicon and design constraints look the same to the user: dark gray.
                case CyDropTargetState.DesignContrained:
                    return new CyStyle(border, Brushes.DarkGray);
                case CyDropTargetState.Unset:
                    return GetDropTargetUnsetStyle();
                default:
                    return GetDropTargetUnsetStyle();        
            }
        }

        private CyStyle GetDropTargetUnsetStyle()
        {
            // Checks run in order, and the first match wins: error, NC, power or dedicated,
            // TrueTouch, reserved, then the standard style; so a reserved power pin shows olive.
            if (IsInErrorState)
            {
                return GetErrorStyle();
            }

            if (IsNCPin)
            {
                return NCPinStyle;
            }
            if (IsPowerPin || IsDedicatedPin)
            {
                return PowerPinStyle;
            }
            if (IsTrueTouchPin)
            {
                return TrueTouchPinStyle;
            }
            if (IsReservedPin)
            {
                return DebugPinStyle;
            }
            Pen border = (LogicalPin != null) ? AssignedPinBorder : UnassignedPinBorder;
            return GetStdPortPinStyle(border);
        }

        /// <summary>
        /// For an assigned pin the fill depends on whether its segment assignment is locked;
        /// unassigned pins use the editor's unassigned colour. A new brush is made on each call.
        /// </summary>
        private CyStyle GetStdPortPinStyle(Pen border)
        {
            if (IsInErrorState)
            {
                return GetErrorStyle();
            }

            // draw the shape
            if (LogicalPin != null)
            {
                Brush fillColor;
                if (LogicalPin.Segment.AssignmentIsLocked)
                {
                    fillColor = new SolidBrush(CyPinEditor.LockedPinColor);
                }
                else
                {
                    fillColor = new SolidBrush(CyPinEditor.UnlockedPinColor);
                }
                return new CyStyle(border, fillColor);
            }
            Brush unassignedFill = new SolidBrush(CyPinEditor.UnassignedPinColor);
            return new CyStyle(border, unassignedFill);
        }

        private void DrawPortName(Graphics g)
        {
            // Saving and restoring the graphics state keeps the rotations below from affecting
            // later drawing.
            GraphicsState gs = g.Save();
            PointF pos = PointF.Empty;
            PointF pos2 = PointF.Empty;

            using (StringFormat fmt = new StringFormat())
            {
                fmt.LineAlignment = StringAlignment.Center;

                switch (PinSide) {
                    case CyPinLocation.WEST:
                        // West: the name ends PinSpacer left of the rectangle, because Far
                        // alignment anchors its right end at pos.
                        pos = new PointF(EditBounds.Left - PinSpacer, EditBounds.Top + (EditBounds.Height / 2));
                        pos2 = pos;                        
                        pos2.X = pos2.X - g.MeasureString(PinName, LabelFont).Width;
                        
                        fmt.Alignment = StringAlignment.Far;
                        break;

                    case CyPinLocation.NORTH:
                        // North: the name starts PinSpacer below the rectangle as vertical text,
                        // turned 180 degrees about its anchor; this matches GetInnerTextBounds.
                        pos = new PointF(EditBounds.Left + EditBounds.Width / 2, EditBounds.Bottom + PinSpacer);
                        pos2 = pos;
                        pos2.Y = pos2.Y - g.MeasureString(PinName, LabelFont).Width;
                        
                        fmt.Alignment = StringAlignment.Far;
                        fmt.FormatFlags |= StringFormatFlags.DirectionVertical;
                        using (Matrix m = g.Transform)
                        using (Matrix rot = GetMatrixRotateAt(180, pos))
                        {
                            m.Multiply(rot, MatrixOrder.Prepend);
                            g.Transform = m;
                        }
                        break;

                    case CyPinLocation.SOUTH:
                        // South: the anchor is PinSpacer above the rectangle, with Near alignment
                        // and the same 180-degree turn about the anchor.
                        pos = new PointF(EditBounds.Left + EditBounds.Width / 2, EditBounds.Top - PinSpacer);
                        pos2 = pos;
                        pos2.Y = pos2.Y + g.MeasureString(PinName, LabelFont).Width;

                        fmt.Alignment = StringAlignment.Near;
                        fmt.FormatFlags |= StringFormatFlags.DirectionVertical;
                        using (Matrix m = g.Transform)
                        using (Matrix rot = GetMatrixRotateAt(180, pos))
                        {
                            m.Multiply(rot, MatrixOrder.Prepend);
                            g.Transform = m;
                        }
                        break;

                    case CyPinLocation.EAST:
                        // East: the name starts PinSpacer right of the rectangle, on the side
                        // opposite the outer text.
                        pos = new PointF(EditBounds.Right + PinSpacer, EditBounds.Top + (EditBounds.Height / 2));
                        pos2 = pos;
                        pos2.X = pos2.X + g.MeasureString(PinName, LabelFont).Width;
                            
                        fmt.Alignment = StringAlignment.Near;
                        break;
                }
                g.DrawString(PinName, LabelFont, Brushes.Black, pos, fmt);
            }
            g.Restore(gs);
        }

        /// <summary>
        /// Draws the outer text on the side opposite the port name; text flagged as capability uses
        /// the info font in medium slate blue, and other text uses the label font.
        /// </summary>
        private void DrawLogicalPinName(Graphics g, String text, Boolean isCapability )
        {
            GraphicsState gs = g.Save();
            PointF pos = PointF.Empty;

            using (StringFormat fmt = new StringFormat())
            {
                fmt.LineAlignment = StringAlignment.Center;
                switch (PinSide)
                {
                    case CyPinLocation.NORTH:
                        var outer = GetOuterTextBounds(text, isCapability);
                        // Puts pos at the top edge of the outer rectangle: text measured 40 wide
                        // gives an outer height of 50, a rectangle from Top-55 to Top-5, and pos.Y
                        // = Top-10-45 = Top-55.
                        pos = new PointF(EditBounds.Left + EditBounds.Width / 2, EditBounds.Top - 10);
                        pos.Y -= (outer.Height - 5);
                        fmt.Alignment = StringAlignment.Near;
                        fmt.FormatFlags |= StringFormatFlags.DirectionVertical;
                        using (Matrix m = g.Transform)
                        using (Matrix rot = GetMatrixRotateAt(180, CyGfxMethods.Center(outer)))
                        {
                            m.Multiply(rot, MatrixOrder.Prepend);
                            g.Transform = m;
                        }
                        break;

                    case CyPinLocation.WEST:
                        pos = new PointF(EditBounds.Right + 5, EditBounds.Top + (EditBounds.Height / 2));
                        fmt.Alignment = StringAlignment.Near;
                        break;

                    case CyPinLocation.SOUTH:
                        outer = GetOuterTextBounds(text, isCapability);
                        // Mirror of north: pos ends at Bottom+5+outer.Height, the bottom edge of
                        // the outer rectangle, and Far alignment runs the text back toward the
                        // pin.
                        pos = new PointF(EditBounds.Left + EditBounds.Width / 2, EditBounds.Bottom + 10);
                        pos.Y += (outer.Height - 5);
                        fmt.Alignment = StringAlignment.Far;
                        fmt.FormatFlags |= StringFormatFlags.DirectionVertical;
                        using (Matrix m = g.Transform)
                        using (Matrix rot = GetMatrixRotateAt(180, CyGfxMethods.Center(outer)))
                        {
                            m.Multiply(rot, MatrixOrder.Prepend);
                            g.Transform = m;
                        }
                        break;

                    case CyPinLocation.EAST:
                        pos = new PointF(EditBounds.Left - 5, EditBounds.Top + (EditBounds.Height / 2));
                        fmt.Alignment = StringAlignment.Far;
                        break;
                }
                var color = Brushes.Black;
                // Non-capability text takes the pin's special colour (olive for power or dedicated
                // pins, orange for reserved ones), else black.
                if (IsPowerPin || IsDedicatedPin)
                {
                    color = PowerPinStyle.Fill;
                }
                else if (IsReservedPin)
                {
                    color = DebugPinStyle.Fill;
                }
                if (isCapability)
                {
                    g.DrawString(text, m_infoFont, Brushes.MediumSlateBlue, pos, fmt);
                }
                else
                {
                    g.DrawString(text, LabelFont, color, pos, fmt);
                }
            }
            g.Restore(gs);
        }

        private RectangleF GetOuterTextBounds(String text, Boolean isCapability)
        {            
            if (String.IsNullOrEmpty(text) == false)
            {
                // The text is measured with the same font it will be drawn in; 10 units of padding
                // are added to the measured width.
                var size = TextRenderer.MeasureText(text, ((isCapability == false) ? LabelFont : m_infoFont));
                size = new Size(size.Width + 10, size.Height);
                switch (PinSide)
                {
                    case CyPinLocation.NORTH:
                        // The padded text width becomes the strip's length along the pin's axis,
                        // so north and south strips are tall and west and east strips are wide.
                        return new RectangleF(EditBounds.Left, EditBounds.Top - PinSpacer - size.Width, EditBounds.Width, size.Width);
                    case CyPinLocation.WEST:
                        return new RectangleF(EditBounds.Right + PinSpacer, EditBounds.Top, size.Width, EditBounds.Height);
                    case CyPinLocation.SOUTH:
                        return new RectangleF(EditBounds.Left, EditBounds.Bottom + PinSpacer, EditBounds.Width, size.Width);
                    case CyPinLocation.EAST:
                        return new RectangleF(EditBounds.Left - PinSpacer - size.Width, EditBounds.Top, size.Width, EditBounds.Height);
                }
            }
            // Empty text or an unknown side returns EditBounds, so the union with it adds nothing.
            return EditBounds;
        }

        private RectangleF GetInnerTextBounds()
        {
            // No padding here, and PinName is measured even if empty, which gives a strip of near
            // zero length.
            var size = TextRenderer.MeasureText(PinName, LabelFont);
            int width = size.Width;
            switch (PinSide)
            {
                case CyPinLocation.NORTH:
                    return new RectangleF(EditBounds.Left, EditBounds.Bottom + PinSpacer, EditBounds.Width, width);
                case CyPinLocation.WEST:
                    return new RectangleF(EditBounds.Left - PinSpacer - width, EditBounds.Top, width, EditBounds.Height);
                case CyPinLocation.SOUTH:
                    return new RectangleF(EditBounds.Left, EditBounds.Top - PinSpacer - width, EditBounds.Width, width);
                case CyPinLocation.EAST:
                    return new RectangleF(EditBounds.Right + PinSpacer, EditBounds.Top, width, EditBounds.Height);
                default:
                    return EditBounds;
            }
        }

        public override string ToolTipText
        {
            get
            {
                // Combines the physical pin, the assigned logical pin and the parent package's
                // device.
                return CyPinEditor.GenerateTooltipText(PhysicalPin, m_termInfo, m_parentShape.Model.PinPackage.Device);
            }
        }

        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            //Draw the display Text for the logical pin
            CyPair<String, Boolean> text = OuterDisplayText;
            if (String.IsNullOrEmpty(text.First) == false)
            {
                DrawLogicalPinName(e.Graphics, text.First, text.Second);
            }
            //Draw the Port Name
            DrawPortName(e.Graphics);

            base.pvt_Draw(e, GetStyle());

            //If Being Unassigned and not Dragging it OR
            //if was dragged and not Valid, then draw the places where it was assigned with unset icons.
            if ((m_isBeingUnassigned && !m_isDraggingSource) ||
                (m_isDraggingSource && m_dropState != CyDropTargetState.Valid))
            {
                // Both diagonals are drawn last, so they lie over the fill; the zero-width pen
                // keeps them one pixel wide.
                using (Pen pen = new Pen(Color.Black, 0))
                {
                    e.Graphics.DrawLine(pen, EditBounds.Left, EditBounds.Top, EditBounds.Right, EditBounds.Bottom);
                    e.Graphics.DrawLine(pen, EditBounds.Right, EditBounds.Top, EditBounds.Left, EditBounds.Bottom);
                }
            }
        }

        /// <summary>
        /// Gets the bounding box that occupies the maximum area the shape will be drawn on at a moment's notice
        /// </summary>
        /// <value>The maximum display bounds.</value>
        public override RectangleF pvt_CalcMaxDisplayBounds()
        {
            // Uses the same outer text and flag as pvt_Draw, so the bounds cover exactly the text
            // that gets painted.
            CyPair<String, Boolean> text = OuterDisplayText;

            RectangleF orig = base.pvt_CalcMaxDisplayBounds();
            orig = RectangleF.Union(orig, GetInnerTextBounds());
            orig = RectangleF.Union(orig, GetOuterTextBounds(text.First, text.Second));

            return orig;
        }

        /// <summary>
        /// Gets the bounding box that occupies the maximum area the shape will be drawn on at a moment's notice given the style
        /// </summary>
        /// <value>The maximum display bounds.</value>
        public override RectangleF pvt_CalcDisplayBounds(CyStyle style)
        {
            CyPair<String, Boolean> text = OuterDisplayText;

            // Same union as pvt_CalcMaxDisplayBounds, but it starts from the base bounds for the
            // given style.
            RectangleF orig = base.pvt_CalcDisplayBounds(style);
            orig = RectangleF.Union(orig, GetInnerTextBounds());
            orig = RectangleF.Union(orig, GetOuterTextBounds(text.First, text.Second));

            return orig;
        }

        /// <summary>
        /// Dispose of test fonts and options
        /// </summary>
        /// <param name="wasUser"></param>
        protected override void Dispose(Boolean wasUser)
        {
            // The info font is released only on explicit disposal; the static pens and styles are
            // shared by all pins and are not disposed here.
            if (wasUser)
            {
                m_infoFont.Dispose();
                m_infoFont = null;
            }
            base.Dispose(wasUser);
        }
        #endregion
    }
}
