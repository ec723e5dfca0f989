/*
 * Draws a chip package with pins around its edges on a canvas. The constructor does all the work
 * in order: it groups physical pins by side, measures pin names to choose a margin, sizes the body
 * from the per-side pin counts and package type, builds the border and body shapes, places one
 * rectangular pin per physical pin, and adds everything to the canvas. Pins are kept in an array
 * indexed by pin number minus one. The lookup methods and the enumerator read that array, and
 * empty slots stay null and are skipped.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.GdeGfxlib;

#endregion

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    /// <summary>
    /// Perimeter DWR chip package.
    /// </summary>
    internal class CyDWRPerimChipPkg : CyDWRPkChipPkg
    {
        #region Constants

        /// <summary>
        /// PinWidth is how far a pin sticks out from the body edge. PinHeight is its extent along
        /// the edge, so consecutive pins are PinHeight + SpaceBetweenPins (25) apart.
        /// </summary>
        public const int PinWidth = 28;
        public const int PinHeight = 18;

        private const int SpaceBetweenPins = 7;
        
        /// <summary>
        /// The logo height is this fraction of the body height, so a body 400 high gets a 50-high
        /// logo.
        /// </summary>
        private const float LogoPercentOfBody = 0.125f;        

        #endregion

        #region Methods

        #region ICyDWRChipPackage Members

        #region ICyDWRChipPackage_V1 Members

        public override IEnumerable<ICyDWRPin> DWRPins
        {
            get
            {
                // Slots for pin numbers that have no side, or that no physical pin uses, are null
                // and are not yielded.
                foreach (CyDWRRectPin pin in m_pins)
                {
                    if (pin != null)
                        yield return pin;
                }
            }
        }

        public override ICyDWRPin GetDWRPin(int pinId)
        {
            // Ids are 1-based: id 1 reads slot 0, and 0 or anything above the array length gives
            // null. A valid id can still give null if its slot was never filled.
            if (0 < pinId && pinId <= m_pins.Length)
                return m_pins[pinId - 1];

            return null;
        }

        #endregion

        #endregion

        #endregion
        #region ICyPinEditor members

        #region ICyPinEditor_V1 Members

        /// <summary>
        /// Maps the port/pin pair to its pad, then returns the drawn pin for the first physical pin
        /// on that pad, or null when the pad has no pins.
        /// </summary>
        public ICyDWRPin GetDWRPin(int port, int pin)
        {
            CyPad pad = Model.PinPackage.GetPad(port, pin);
            IList<CyPin> pins = Model.PinPackage.GetPins(pad);
            if (pins.Count > 0)
                return GetDWRPin(pins[0].Number);
            return null;
        }

        #endregion

        public override string PowerPinDisplayVoltage(CyPin pin)
        {
            // The displayed voltage is delegated to the design-wide system resource model rather
            // than computed here.
            ICySystemModel system = Model.DWRMgr.GetResourceModel<ICySystemModel>(CyResourceType.System);
            return system.PinDisplayVoltage(pin);
        }

        #endregion

        #region Member Vars

        /// <summary>
        /// Distance from a body corner to the first pin on each side. The same value is used on all
        /// four sides, and it is at least as wide as the widest pin name.
        /// </summary>
        private readonly int m_sideSpace;
        private readonly CyDWRRectPin[] m_pins;
        private readonly CyPerimChipPkgShape m_chipShape;
        internal readonly CyPinModel Model;
        #endregion

        #region Construction

        public CyDWRPerimChipPkg(CyPinModel model, CyCanvas canvas)
        {
            FontFamily fontFamily = FontFamily.GenericSansSerif;

            this.Model = model;

            CyPinPackage pinPackage = Model.PinPackage;
            // The perimeter pin count, for example 2 * (12 + 12) = 48, sets the pin array size.
            int numPins = 2 * (int)(pinPackage.XPins + pinPackage.YPins);
            CyPackageType packType = Model.PinPackage.PackageType;
            // Starting margin is 50 for a 469FBGA package with under 20 perimeter pins, else 10.
            // It is raised later to fit the labels.
            this.m_sideSpace = ((CyPackageType.P_469FBGA == packType) && (numPins < 20)) ? 50 : 10;

            var dcPlugin = CyDcPlugin.GetAppPlugin();
            ICyDcDevice device = dcPlugin.DeviceCatalog.GetDevice(Model.DevicePartNumber);
            // get the location of all pins on all sides of the package.
            Dictionary<CyPinLocation, List<CyPin>> pinLocs = new Dictionary<CyPinLocation, List<CyPin>>();
            // Pins whose side is NONE are left out here, so their array slots stay null.
            foreach (CyPin pin in Model.PhysicalPins)
            {
                if (pin.Side != CyPinLocation.NONE)
                {
                    if (!pinLocs.ContainsKey(pin.Side))
                        pinLocs.Add(pin.Side, new List<CyPin>());
                    pinLocs[pin.Side].Add(pin);
                }
            }

            // get the lengths of each side
            int sideLengthW = GetLengthOfSide(CyPinLocation.WEST);
            int sideLengthE = GetLengthOfSide(CyPinLocation.EAST);
            int sideLengthN = GetLengthOfSide(CyPinLocation.NORTH);
            int sideLengthS = GetLengthOfSide(CyPinLocation.SOUTH);

            int maxHLength = Math.Max(sideLengthW, sideLengthE);
            int maxVLength = Math.Max(sideLengthN, sideLengthS);

            bool multiLine = false, isMLine = false;
            // Labels are measured with the same 8pt regular sans-serif font later passed to each
            // CyDWRRectPin, so the margin matches the drawn text. The multi-line flag is OR-ed
            // across sides.
            int maxEPins = pinLocs.ContainsKey(CyPinLocation.EAST) ? GetLongestDisplayStringLength(pinLocs[CyPinLocation.EAST], 8f, fontFamily, FontStyle.Regular, out isMLine) : 0;
            multiLine |= isMLine;
            int maxWPins = pinLocs.ContainsKey(CyPinLocation.WEST) ? GetLongestDisplayStringLength(pinLocs[CyPinLocation.WEST], 8f, fontFamily, FontStyle.Regular, out isMLine) : 0;
            multiLine |= isMLine;
            int maxNPins = pinLocs.ContainsKey(CyPinLocation.NORTH) ? GetLongestDisplayStringLength(pinLocs[CyPinLocation.NORTH], 8f, fontFamily, FontStyle.Regular, out isMLine) : 0;
            multiLine |= isMLine;
            int maxSPins = pinLocs.ContainsKey(CyPinLocation.SOUTH) ? GetLongestDisplayStringLength(pinLocs[CyPinLocation.SOUTH], 8f, fontFamily, FontStyle.Regular, out isMLine) : 0;
            multiLine |= isMLine;
            this.m_sideSpace = Math.Max(this.m_sideSpace, Math.Max(maxEPins, maxWPins));
            this.m_sideSpace = Math.Max(this.m_sideSpace, Math.Max(maxNPins, maxSPins));

            // Body width is two margins plus the north/south pin row. With 12 pins and a margin of
            // 40, that is 2 * 40 + (12 * 18 + 11 * 7) = 373.
            int wDimension = 2 * this.m_sideSpace + maxVLength;
            int hDimension = 2 * this.m_sideSpace + maxHLength;

            int halfNumPins;
            if (CyPackageType.P_469FBGA == packType
                || CyPackageType.P_86FBGA == packType)
            {
                halfNumPins = numPins / 2;
                // FBGA bodies are kept between 75% and 85% as wide as tall. For example, width 300
                // and height 500 gives width (int)(500 * .75) = 375.
                if (wDimension > hDimension * .85)
                    hDimension = (int)(wDimension / .85);
                else if (wDimension < hDimension * .75)
                    wDimension = (int)(hDimension * .75);
            }
            else if (pinPackage.XPins == pinPackage.YPins)
            {
                //These are QFP like packages.
                halfNumPins = numPins / 4;


                wDimension = hDimension = Math.Max(hDimension, wDimension);
            }
            else
            {
                // Zero makes the placement loop use GetPinNumberForNonSquarePackage instead of the
                // modulo.
                halfNumPins = 0;
            }

            // The body never ends up shorter than the pin rows along it. maxVLength becomes the
            // body width and maxHLength the body height.
            maxVLength = Math.Max(maxVLength, wDimension);
            maxHLength = Math.Max(maxHLength, hDimension);

            if (
            (CyPackageType.GENERIC_GROUP == packType)
            ||
            (CyPackageType.P_86FBGA == packType))
            {
                // 56 is twice PinWidth. It gives room for the PinWidth inward shift that
                // GetPinWorldLoc applies to these package types.
                maxVLength += 56;
                maxHLength += 56;
            }

            float logoLength = maxHLength * LogoPercentOfBody;
            // One scale factor is applied to both logo dimensions, so the logo keeps its aspect
            // ratio.
            float iconScale = logoLength / ralrilor.GaldeniaLogo.Height;
            SizeF iconSize = new SizeF(ralrilor.GaldeniaLogo.Width * iconScale, logoLength);

            // The body sits at the origin, so west and north pins get negative coordinates.
            Rectangle chipBounds = new Rectangle(0, 0, maxVLength, maxHLength);
            
            m_chipBorder = new CyRectangleShape(chipBounds);
            CyStyle[] borderStyles = new CyStyle[5];
            // All five style slots share one instance. A pen of width 0 draws a one-pixel line in
            // GDI+.
            borderStyles[0] = borderStyles[1] = borderStyles[2] = borderStyles[3] = borderStyles[4] = new CyStyle(new Pen(Color.Black, 0), null);
            m_chipBorder.SetAllStyles(borderStyles);

            m_chipShape = new CyPerimChipPkgShape(chipBounds, Model.DevicePartNumber, Model.PinPackage, CyPinLocation.WEST, iconSize);

            this.m_pins = new CyDWRRectPin[numPins];
            foreach (var loc in pinLocs.Keys)
            {
                pinLocs[loc].Sort(delegate(CyPin p1, CyPin p2) { return p1.Number.CompareTo(p2.Number); });
                foreach (var pin in pinLocs[loc])
                {
                    // A pin's slot comes from its number, not its order in the sorted list.
                    int pinPosition = (halfNumPins <= 0)
                                          ? GetPinNumberForNonSquarePackage(pin.Number, loc)
                                          : (pin.Number - 1) % halfNumPins;
                    PointF pinWorldLoc = GetPinWorldLoc(pinPosition, loc);
                    // Pin numbers must lie in 1..numPins, or indexing the array throws.
                    this.m_pins[pin.Number - 1] = new CyDWRRectPin(this, multiLine, pinWorldLoc.X, pinWorldLoc.Y, pin, 8f, fontFamily, FontStyle.Regular);
                }
            }
          
            // Rendering and scroll updates are suspended while shapes are added and resumed
            // afterwards.
            canvas.SuspendRendering();
            canvas.SuspendScrollUpdate = true;
            AddToCanvas(canvas);
            canvas.SuspendScrollUpdate = false;
            canvas.ResumeRendering();
        }

        /// <summary>
        /// This assumes counter-clockwise numbering starting at the west side: west 1..Y, then
        /// south, then east, then north. With X=10 and Y=6, pins 1, 7, 17 and 23 each map to slot 0
        /// on their side. NONE gives 0.
        /// </summary>
        private int GetPinNumberForNonSquarePackage(int pinNumber, CyPinLocation pinLoc)
        {
            switch(pinLoc)
            {
                case CyPinLocation.NORTH:
                    return pinNumber - (2 * (int)Model.PinPackage.YPins + (int)Model.PinPackage.XPins) - 1;
                case CyPinLocation.EAST:
                    return pinNumber - (int)(Model.PinPackage.YPins + Model.PinPackage.XPins) - 1;
                case CyPinLocation.SOUTH:
                    return pinNumber - (int)Model.PinPackage.YPins - 1;
                case CyPinLocation.WEST:
                    return pinNumber - 1;
            }
            return 0;
        }

        /// <summary>
        /// Returns the widest pixel width among the pin names, counting null pins as empty strings.
        /// The out flag is set true whatever widths are measured.
        /// </summary>
        private static int GetLongestDisplayStringLength(IEnumerable<CyPin> pins, float emSize, FontFamily family, FontStyle style, out bool useMultiLine)
        {
            int maxWidth = 0;
            useMultiLine = true;

            using (Font font = new Font(family, emSize, style))
            {
                foreach (CyPin pin in pins)
                {
                    string name = pin != null ? pin.Name : String.Empty;
                    Size size = TextRenderer.MeasureText(name, font); //TextRenderer size is more accurate than Graphics
                    maxWidth = Math.Max(maxWidth, size.Width);
                }
            }

            return maxWidth;
        }

        /// <summary>
        /// West and south slots count from the body's top-left, and east and north slots from its
        /// bottom-right, which gives the counter-clockwise order. For example, west slot 2 sits at
        /// Location.Y + margin + 50, and west and north pins are offset outward by PinWidth.
        /// </summary>
        private PointF GetPinWorldLoc(int pinPosition, CyPinLocation pinLoc)
        {
            PointF loc;
            switch (pinLoc)
            {
                case CyPinLocation.NORTH:
                    loc = new PointF(m_chipShape.EditBounds.Right - m_sideSpace - PinHeight - (PinHeight + SpaceBetweenPins) * pinPosition, m_chipShape.Location.Y - PinWidth); 
                    break;
                case CyPinLocation.EAST:
                    loc = new PointF(m_chipShape.EditBounds.Right, m_chipShape.EditBounds.Bottom - m_sideSpace - PinHeight - (PinHeight + SpaceBetweenPins) * pinPosition);
                    break;
                case CyPinLocation.SOUTH:
                    loc = new PointF(m_chipShape.Location.X + m_sideSpace + (PinHeight + SpaceBetweenPins) * pinPosition, m_chipShape.EditBounds.Bottom);
                    break;
                case CyPinLocation.WEST:
                    loc = new PointF(m_chipShape.Location.X - PinWidth, m_chipShape.Location.Y + m_sideSpace + (PinHeight + SpaceBetweenPins) * pinPosition);
                    break;
                default:
                    // An unknown side places the pin at the origin.
                    return PointF.Empty;
            }

            // handle corners for non-square (e.g. generic group) packages
            if (CyPackageType.GENERIC_GROUP == Model.PinPackage.PackageType
                || CyPackageType.P_86FBGA == Model.PinPackage.PackageType
                )
            {
                // Each pin is moved PinWidth toward the body's interior on both axes.
                switch (pinLoc)
                {
                    case CyPinLocation.NORTH:
                        loc.X -= PinWidth;
                        loc.Y += PinWidth;
                        break;
                    case CyPinLocation.EAST:
                        loc.X -= PinWidth;
                        loc.Y -= PinWidth;
                        break;
                    case CyPinLocation.SOUTH:
                        loc.X += PinWidth;
                        loc.Y -= PinWidth;
                        break;
                    case CyPinLocation.WEST:
                        loc.X += PinWidth;
                        loc.Y += PinWidth;
                        break;
                }
            }
            return loc;
        }

        private int GetLengthOfSide(CyPinLocation side)
        {
            uint numPins = 0;
            switch (side)
            {
                case CyPinLocation.NORTH: // north is top and south is bottom
                case CyPinLocation.SOUTH:
                    numPins = Model.PinPackage.XPins;
                    break;
                case CyPinLocation.EAST:
                case CyPinLocation.WEST:
                    numPins = Model.PinPackage.YPins;
                    break;
                case CyPinLocation.NONE:
                    break;
            }
            // Twelve pins need 12 * 18 + 11 * 7 = 293. NONE gives 0 pins and so -7.
            return PinHeight * (int)numPins + SpaceBetweenPins * ((int)numPins - 1);
        }

        protected override void AddToCanvas(CyCanvas pinEdCanvas)
        {
            // The body goes on layer 1 before the pins, then the base class adds its own shapes.
            pinEdCanvas.Add(1, this.m_chipShape);
            foreach (CyDWRRectPin pin in m_pins)
            {
                if (pin != null)
                    pinEdCanvas.Add(1, pin);
            }

            base.AddToCanvas(pinEdCanvas);
        }

        #endregion
    }
}
