/*
 * Draws package diagrams for pin assignment: a chip body shape, round pins for grid-style packages
 * and the part caption. CyDWRCircPin links a physical pin to an optional logical pin. It derives
 * its label colour, fill, border and drag-and-drop overlay from the pad kinds, reserved text,
 * error and lock state, and the current drop-target state. Setters for reserved text, logical pin,
 * drop state and drag flags trigger a refresh, so the next draw reflects them. Tooltip and
 * power-pin voltage text are obtained from the parent package object.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.GdeGfxlib;
using System.Drawing;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.DeviceDb;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Device.FitLib.DesignWideResources.Interrupts;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    #region Base classes

    // Represents a single composite shape for the package diagram
    // This base class contains shapes that are common to all packages
    internal abstract class CyPkChipPkgShape : CyCompositeShape
    {
        /// <summary>
        /// Exposed read-only so derived packages and callers can reach the body shape added as the
        /// first child.
        /// </summary>
        public readonly CyRectangleShape ChipBody;

        protected CyPkChipPkgShape(Rectangle bodyBounds)
        {
            ChipBody = new CyRectangleShape(bodyBounds);
            CyStyle bodyStyle = new CyStyle(null, Brushes.White);
            // The same white-filled, borderless style is applied to every entry of the style set,
            // so the body looks the same in all states.
            ChipBody.SetAllStyles(new CyStyle[] { bodyStyle, bodyStyle, bodyStyle, bodyStyle, bodyStyle });
            Add(ChipBody);
        }
    }

    // Represents a single DWR package diagram
    // This base class contains shapes that are common to all packages
    internal abstract class CyDWRPkChipPkg
    {
        protected CyRectangleShape m_chipBorder;

        /// <summary>
        /// Each concrete package supplies its pins, pin lookup by ID and the voltage text shown on
        /// power pins.
        /// </summary>
        public abstract IEnumerable<ICyDWRPin> DWRPins { get; }
        public abstract ICyDWRPin GetDWRPin(int pinId);
        public abstract string PowerPinDisplayVoltage(CyPin pin);

        protected virtual void AddToCanvas(CyCanvas pinEdCanvas)
        {
            // Derived packages can override this to add more shapes; the base adds only the
            // border, passing 1 as the first argument.
            pinEdCanvas.Add(1, m_chipBorder);
        }
    }

    // Represents a single pin on the Grid, SBR and TQFP packages
    // This base class contains logic/gfx that is common to Grid, SBR, ans TQFP packages
    internal class CyDWRCircPin : CyLabledEllipseShape, ICyDWRPin
    {
        /// <summary>
        /// Starts empty, so a new pin counts as not reserved until ReservedText is set.
        /// </summary>
        private string m_reservedText = string.Empty;
        private CyLogicalPin m_termInfo;
        /// <summary>
        /// Used for power-pin voltage text and for the device passed to tooltip generation.
        /// </summary>
        private readonly CyDWRGridChipPkg m_parentShape;

        private bool m_isBeingUnassigned;
        private bool m_isDraggingSource;

        private CyDropTargetState m_dropState;

        /// <summary>
        /// The pin name is upper-cased and possibly split onto two lines before becoming the label;
        /// pin must be non-null because its Name is read here.
        /// </summary>
        public CyDWRCircPin(CyDWRGridChipPkg parent, float x, float y, CyPin pin, float emSize,
                            FontFamily family, FontStyle style)
            : base(new PointF(x, y), new SizeF(28f, 28f),
                   FormatForLabel(pin.Name.ToUpper()), emSize, family, CyDWRRectPin.Fmt, style)
        {
            // PhysicalPin must be set before UpdateLabelColor, since the colour depends on the pad
            // properties read through it.
            PhysicalPin = pin;
            m_parentShape = parent;

            UpdateLabelColor();

            pvt_SetBoundsAndRefresh();
        }

        public bool IsPortPin
        {
            get
            {
                if (PhysicalPin != null)
                {
                    // True if any pad of the pin is a port pin; a pin with no pads yields false.
                    return PhysicalPin.Pads.Any((CyPad pad) => { return pad.IsPortPin; });
                }

                return false;
            }
        }

        public bool IsPowerPin
        {
            get
            {
                if (PhysicalPin != null)
                {
                    return PhysicalPin.Pads.Any((CyPad pad) => { return pad.IsPowerPad; });
                }

                return false;
            }
        }

        public bool IsDedicatedPin
        {
            get
            {
                // Port pins are never reported as dedicated, even if one of their pads is a
                // dedicated pad.
                if (!IsPortPin && PhysicalPin != null)
                {
                    return PhysicalPin.Pads.Any((CyPad pad) => { return pad.IsDedicatedPad; });
                }

                return false;
            }
        }

        public bool IsTrueTouchPin
        {
            get
            {
                if (PhysicalPin != null)
                {
                    return PhysicalPin.Pads.Any((CyPad pad) => { return pad.IsSenseIO; });
                }

                return false;
            }
        }

        public bool IsNCPin
        {
            // Unlike the pad-based checks, this reads PhysicalPin without a null test.
            get { return PhysicalPin.IsNCPin; }
        }

        public CyPin PhysicalPin { get; private set; }

        public string PinName
        {
            get
            {
                if (PhysicalPin == null)
                {
                    return String.Empty;
                }

                return PhysicalPin.Name;
            }
        }

        public bool IsReservedPin
        {
            get
            {
                return String.IsNullOrEmpty(ReservedText) == false;
            }
        }

        public string ReservedText
        {
            get { return m_reservedText; }
            set
            {
                // Reserved state changes the label colour as well as the text, so both are updated
                // before the refresh.
                m_reservedText = value;
                UpdateLabelColor();
                pvt_SetBoundsAndRefresh();
            }
        }

        public string DisplayText
        {
            get
            {
                // Precedence: power voltage first, then reserved text, then the logical pin's
                // display name, else empty.
                if(IsPowerPin)
                {
                    return m_parentShape.PowerPinDisplayVoltage(PhysicalPin);
                }
                else if (IsReservedPin)
                {
                    return ReservedText;
                }
                else if (LogicalPin == null)
                {
                    return string.Empty;
                }

                return LogicalPin.DisplayName;
            }
        }

        public CyLogicalPin LogicalPin
        {
            get { return m_termInfo; }
            set
            {
                // Label colour does not depend on the logical pin, so only bounds and redraw are
                // refreshed here.
                m_termInfo = value;
                pvt_SetBoundsAndRefresh();
            }
        }

        private void UpdateLabelColor()
        {
            // White labels go on the special pin kinds whose fills differ from standard port pins;
            // other pins get black.
            LabelColor = (IsReservedPin || IsPowerPin || IsDedicatedPin || IsNCPin || IsTrueTouchPin) ? Color.White : Color.Black;
        }

        private bool IsInErrorState
        {
            get
            {
                // Error state comes from the logical pin's segment; an unassigned pin is never in
                // error.
                return LogicalPin != null && LogicalPin.Segment.Err.IsNotOk;
            }
        }

        /// <summary>
        /// Splits a label at its first slash when the slash is not the first character and the
        /// label is longer than four characters; for example "AB/CD" becomes "AB", a newline, then
        /// "/CD", while "A/B" and "/ABCD" stay unchanged.
        /// </summary>
        private static string FormatForLabel(string label)
        {
            string text = label;
            int slash = label.IndexOf('/');
            if (slash > 0 && label.Length > 4)
            {
                text = label.Substring(0, slash);
                text += Environment.NewLine;
                text += label.Substring(slash);
            }

            return text;
        }

        public string PinId
        {
            get
            {
                return PhysicalPin.Number.ToString();
            }
        }

        private static CyStyle GetErrorStyle()
        {
            return new CyStyle(CyDWRRectPin.AssignedPinBorder, Brushes.Red);
        }

        public CyDropTargetState DropTargetState
        {
            get
            {
                return m_dropState;
            }

            set
            {
                m_dropState = value;
                pvt_Refresh(CyGfxMethods.IdentityMatrix);
            }
        }

        public bool IsBeingUnassigned
        {
            get
            {
                return m_isBeingUnassigned;
            }

            set
            {
                m_isBeingUnassigned = value;
                pvt_Refresh(CyGfxMethods.IdentityMatrix);
            }
        }

        public bool IsDraggingSource
        {
            get
            {
                return m_isDraggingSource;
            }

            set
            {
                m_isDraggingSource = value;
                pvt_Refresh(CyGfxMethods.IdentityMatrix);
            }
        }

        private CyStyle GetStyle()
        {
            // Assigned pins get the assigned border; unassigned pins get no border while a drop
            // state is shown.
            Pen border = LogicalPin == null ? null : CyDWRRectPin.AssignedPinBorder;

            switch (DropTargetState)
            {
                case CyDropTargetState.Valid:
                    return new CyStyle(border, Brushes.LawnGreen);
                case CyDropTargetState.NotPreferred:
                    return new CyStyle(border, Brushes.Yellow);
                case CyDropTargetState.SiliconContrained:
                // Both constraint states share the same dark gray fill.
                case CyDropTargetState.DesignContrained:
                    return new CyStyle(border, Brushes.DarkGray);
                case CyDropTargetState.Unset:
                    // Unset means no drag is in progress, so the normal pin-kind styling applies.
                    return GetDropTargetUnsetStyle();
                default:
                    Debug.Assert(false, "Someone added an enumeration to the enum and didn't update the switch statement");
                    return GetDropTargetUnsetStyle();
            }
        }

        /// <summary>
        /// Order decides the winner when a pin has several traits: error, then no-connect, then
        /// power or dedicated, then touch sense, then reserved, and finally the standard port
        /// style.
        /// </summary>
        private CyStyle GetDropTargetUnsetStyle()
        {
            // Transient object state Error_ state
            if (IsInErrorState)
            {
                return GetErrorStyle();
            }
            else if (IsNCPin)
            {
                return CyDWRRectPin.NCPinStyle;
            }
            else if (IsPowerPin || IsDedicatedPin)
            {
                return CyDWRRectPin.PowerPinStyle;
            }
            else if (IsTrueTouchPin)
            {
                return CyDWRRectPin.TrueTouchPinStyle;
            }
            else if (this.IsReservedPin)
            {
                return CyDWRRectPin.DebugPinStyle;
            }
            else
            {
                // Outside drag feedback, unassigned pins use the unassigned border rather than
                // none.
                Pen border = (LogicalPin == null) ? CyDWRRectPin.UnassignedPinBorder : CyDWRRectPin.AssignedPinBorder;
                return GetStdPortPinStyle(border);
            }
        }

        private CyStyle GetStdPortPinStyle(Pen border)
        {
            if (IsInErrorState)
            {
                return GetErrorStyle();
            }

            // Determine interior brush
            Brush unset;
            if (LogicalPin != null)
            {
                // An assigned pin is filled with the locked or unlocked colour depending on its
                // segment's lock state.
                unset = LogicalPin.Segment.AssignmentIsLocked == true ? new SolidBrush(
                            CyPinEditor.LockedPinColor) : new SolidBrush(CyPinEditor.UnlockedPinColor);
                return new CyStyle(border, unset);
            }
            else
            {
                unset = new SolidBrush(CyPinEditor.UnassignedPinColor);
                return new CyStyle(border, unset);
            }
        }

        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            // The style argument is ignored; the fill always comes from the pin's own state
            // through GetStyle.
            base.pvt_Draw(e, GetStyle());

            // && binds tighter than ||: the X is drawn when an unassign is pending on a pin that
            // is not the drag source, or when the drag source is over anything but a valid target.
            if (IsDraggingSource == false && IsBeingUnassigned == true ||
                IsDraggingSource == true && DropTargetState != CyDropTargetState.Valid)
            {
                // A zero-width GDI+ pen draws the thinnest line regardless of the current
                // transform.
                using (Pen p = new Pen(Color.Black, 0))
                {
                    RectangleF r = EditBounds;
                    // Draw X over the circle
                    e.Graphics.DrawLine(p, r.Left, r.Top, r.Right, r.Bottom);
                    e.Graphics.DrawLine(p, r.Right, r.Top, r.Left, r.Bottom);
                }
            }
        }
        
        public override string ToolTipText
        {
            get
            {
                // Passes the physical pin, the current logical pin (which may be null) and the
                // device from the parent's model.
                return CyPinEditor.GenerateTooltipText(PhysicalPin, m_termInfo, m_parentShape.Model.PinPackage.Device);
            }
        }
    }
    #endregion

    #region Circular Pkg shapes

    // Represents a single package for Grid packages
    internal sealed class CyGridChipPkgShape : CyPkChipPkgShape
    {
        const float TextSize = 14;

        public CyGridChipPkgShape(Rectangle bodyBounds, string partNumber, string package)
            : base(bodyBounds)
        {
            // Horizontal centre of the body, used with centre alignment to centre the caption
            // under the chip.
            float partX = bodyBounds.X + bodyBounds.Width / 2f;
            // The text's Y is the body's bottom edge, so the text sits below the body.
            float partY = (bodyBounds.Y + bodyBounds.Height);

            StringFormat fmt = new StringFormat()
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Near
            };

            CyStyle textStyle = new CyStyle(null, Brushes.Black);
            CyStyle[] styles = { textStyle, textStyle, textStyle, textStyle, textStyle };
            // Three caption lines: part number, package, then the bottom-view note.
            string text = partNumber + "\n" + package + "\n" + "(bottom view)";
            CyTextShape partText = new CyTextShape(text, new PointF(partX, partY), TextSize,
                                                     FontFamily.GenericSansSerif, FontStyle.Regular, fmt);
            partText.SetAllStyles(styles);
            Add(partText);
        }
    }

    
    #endregion
}
