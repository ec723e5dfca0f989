using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins {
	// This displays a chip pkg in the PinEd GUI.
	// This shape provides the basic shapes common to all chip pkgs and derived classes will
	// furnish the specific GUI shapes for the specific chip pkg
	internal class CyDWRGridChipPkg: CyDWRPkChipPkg {
		// Size in screen pix of a pin.
		public const int PinDiameter = 28;
		// Leave at least this amount of space between the side of the body and the edge of the body
		private const int SideSpace = 10;
		// Leave at least a little bit of space between each pin (setup with SideSpace in mind)
		private const int SpaceBetweenPins = 7;
		// Font size in Screen pix of the labels above each row and next to each column.
		private const int ExteriorLabelFontSize = 18;

		// List of pins in this package
		private CyDWRCircPin[] m_pins;
		// List of Labels next to each column and along the top of the chip package
		private List<CyTextShape> m_columnLabels;
		// List of Labels next to each row and along the side of the chip package
		private List<CyTextShape> m_rowLabels;

		private CyGridChipPkgShape m_chipShape;

		internal readonly CyPinModel Model;
		
		private readonly string m_pkgType;

		// Constructor
		public CyDWRGridChipPkg(CyPinModel model, CyCanvas canvas)
		{
			Model = model;
			m_pkgType = Model.PinPackage.PackageName;

			SetupChipShape();
			SetupPins();
			SetupLabels();

			// Rendering and scroll updates are suspended while every shape is added, so the canvas
			// does not redraw or recompute scroll extents once per shape.
			canvas.SuspendRendering();
			canvas.SuspendScrollUpdate = true;
			AddToCanvas(canvas);
			canvas.SuspendScrollUpdate = false;
			canvas.ResumeRendering();
		}

		// Setup the the chip outline and body.
		private void SetupChipShape(){
			// Height comes from YPins (rows) and width from XPins (columns); the bool passed
			// selects the axis.
			int height = GetLengthOfSide(false);
			int width = GetLengthOfSide(true);
			Rectangle chipRect = new Rectangle(0, 0, width, height);
			m_chipBorder = new CyRectangleShape(chipRect);
			CyStyle borderStyle = new CyStyle(new Pen(Color.Black, 0.0f), null);
			m_chipBorder.SetAllStyles(new CyStyle[] { borderStyle, borderStyle, borderStyle, borderStyle, borderStyle });
			m_chipShape = new CyGridChipPkgShape(chipRect, Model.DevicePartNumber, m_pkgType);
		}

		// Setup and Place the pins in the body.
		private void SetupPins() {
			// Pin names should use generic sans serif fonts...always (problem otherwise on Macs)
			FontFamily fontFamily = FontFamily.GenericSansSerif;
			// The array holds one slot per grid position; a pin is stored at index Number - 1, so
			// a pin number above XPins*YPins would throw.
			uint numPins = Model.PinPackage.XPins * Model.PinPackage.YPins;
			m_pins = new CyDWRCircPin[numPins];
			//Loop over pins in the model.
			foreach (CyPin pin in Model.PhysicalPins) {
				string pos = Model.PinPackage.GetGridPositionFromPinNumber(pin);
				// The first character of the grid position is the row tag; its index in
				// GridChipRowTags is the row, and -1 if the tag is not in the list.
				int row = Array.IndexOf(CyPinPackage.GridChipRowTags, pos[0]);
				// The rest of the position string is parsed as the column number; a non-numeric
				// remainder makes Int32.Parse throw.
				int posInRow = Int32.Parse(pos.Substring(1)) - 1;
				PointF worldLoc = GetPinWorldLoc(posInRow, row);
				// Names longer than 6 characters get a smaller font so they fit inside the pin
				// circle.
				float fontSize = (pin.Name.Length > 6) ? 4.2f : 5.0f;
				m_pins[pin.Number - 1] = new CyDWRCircPin(this, worldLoc.X, worldLoc.Y, pin, fontSize, fontFamily, FontStyle.Regular);
			}
		}

		// Create all labels for row and column numbers and place the labels on the
		// internal lists.
		private void SetupLabels() {
			// First, create and store the string format for all labels
			StringFormat sFormat = new StringFormat(){ 
				Alignment = StringAlignment.Center, 
				LineAlignment = StringAlignment.Center };

			// Gfx layers for row and column labels
			CyStyle labelLayerStyle = new CyStyle(null, Brushes.Black);
			CyStyle[] LabelStyle = new CyStyle[] { labelLayerStyle, 
						   labelLayerStyle, 
						   labelLayerStyle, 
						   labelLayerStyle, 
						   labelLayerStyle
			};

			// Create and position labels down the left for each row.
            m_rowLabels = new List<CyTextShape>();
			for (int i = 0; i < Model.PinPackage.YPins; ++i) {
				string labelString = CyPinPackage.GridChipRowTags[i].ToString();
				// Row labels take the row letter from the same GridChipRowTags table used to place
				// pins, so labels and pins stay aligned.
				PointF loc = GetPinWorldLoc(-1, i); // -1 returns a point in the middle of the border to the left of the package
				// Half a pin diameter is added because GetPinWorldLoc returns a corner-based
				// offset, not the label's centre.
				PointF labelLoc = new PointF(loc.X+PinDiameter/2,loc.Y + PinDiameter/2);
				CyTextShape labelText = new CyTextShape(labelString, labelLoc,
						ExteriorLabelFontSize, FontFamily.GenericSansSerif, FontStyle.Regular, sFormat);
				labelText.SetAllStyles(LabelStyle);
				m_rowLabels.Add(labelText);
			}

			// Create and position labels across the top for each column.
            m_columnLabels = new List<CyTextShape>();
			for (int i = 0; i < Model.PinPackage.XPins; ++i)
			{
				// Column labels are 1-based, while positions passed to GetPinWorldLoc are 0-based.
				string labelString = (i+1).ToString();
				PointF loc = GetPinWorldLoc(i, -1); // -1 returns a point in the middle of the border above the package
				PointF labelLoc = new PointF(loc.X + PinDiameter / 2, loc.Y + PinDiameter / 2);
				CyTextShape labelText = new CyTextShape(labelString, labelLoc,
						ExteriorLabelFontSize, FontFamily.GenericSansSerif, FontStyle.Regular, sFormat);
				labelText.SetAllStyles(LabelStyle);
				m_columnLabels.Add(labelText);
			}
				
		}

		// Override so we can add in listing the pins and labels on the canvas.
		protected override void AddToCanvas(CyCanvas pinEdCanvas)
		{
			pinEdCanvas.SuspendLayout();
            pinEdCanvas.SuspendRendering();

			// Add in the chip body and the pins first so they go in the bottom layer
			pinEdCanvas.Add(1, m_chipShape);
			// DWRPins skips empty grid slots, so positions with no physical pin add nothing.
			foreach (CyDWRCircPin pin in DWRPins) {
				pinEdCanvas.Add(1, pin);
			}

			// Add in the labels on the bottom layer also
			pinEdCanvas.Add(1, m_columnLabels.ToArray());
			pinEdCanvas.Add(1, m_rowLabels.ToArray());

			// Now Add the rest of the shapes on top
			base.AddToCanvas(pinEdCanvas);

            pinEdCanvas.ResumeRendering();
			pinEdCanvas.ResumeLayout();
		}

		// Determine the world location of the pin.  X and Y are in Gfx Space (y points down)
		// The location returned is the center of the pin
		private PointF GetPinWorldLoc(int pinPosition, int row) {
			// Left most pin is position 0
			float x,y;

			// These equations TEST whether pos -1 and row -1 work to get a world point on the border of the
			// package...which is handy for labels
			RectangleF chipBounds = m_chipShape.ChipBody.EditBounds;
			// Columns are counted from the left edge: position 0 sits SideSpace in from Left, and
			// each later position steps 35 pixels (28 + 7) right. Position -1 lands 25 pixels left
			// of Left, which is used for the row labels.
			x = chipBounds.Left + SideSpace + pinPosition * (PinDiameter + SpaceBetweenPins);
			// Rows are counted down from Top. Row -1 lands 25 pixels above Top (10 - 35), which
			// places the row labels.
			y = m_chipShape.ChipBody.EditBounds.Top + SideSpace +  row * (PinDiameter + SpaceBetweenPins);
			return new PointF(x, y);
		}

		// Gives the length, in pix, of a side of the chip package.
		// Include all pins and the space on each side of the pins and before the edge of the chip body
		private static int GetLengthOfSide( int numPinsOnSide){
			// Example: 3 pins give 28*3 + 7*2 + 10*2 = 118 pixels. Zero pins would give 13.
			return PinDiameter * numPinsOnSide + SpaceBetweenPins * (numPinsOnSide - 1) + SideSpace * 2;
		}
		private int GetLengthOfSide(bool xNy) {
			return GetLengthOfSide((int) (xNy ? Model.PinPackage.XPins : Model.PinPackage.YPins));
		}
		#region ICyDWRPkChipPkg Members

		// Returns all DWRPins in the shape.
		public override IEnumerable<ICyDWRPin> DWRPins {
			get {
				foreach (CyDWRCircPin pin in m_pins) {
					if (pin != null) {
						yield return pin;
					}
				}
			}
		}
		public override ICyDWRPin GetDWRPin(int pinId) {
			// Pin ids are 1-based; 0, negatives and ids beyond the array return null, and so do
			// ids for empty grid slots.
			if (0 < pinId && pinId <= m_pins.Length ) {
				return m_pins[pinId-1];
			}
			return null;
		}

		// Return the voltage associated with this pin for the package, bank, and voltage selection.  Use 
		// this when the setting selected in pinedit is not the default.  Otherwise, you can use pin.GetPkgVoltageAsString()
		public override string PowerPinDisplayVoltage(CyPin pin)
		{
			// The voltage comes from the system resource model, not from the pin, so it reflects
			// the current voltage selection.
			ICySystemModel systemModel = Model.DWRMgr.GetResourceModel<ICySystemModel>(CyResourceType.System);
			return systemModel.PinDisplayVoltage(pin);
								
		}
		#endregion
	}
}
