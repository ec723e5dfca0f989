using System;
using NorleNo.Common.GdeGfxlib;
using System.Drawing;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins {
	/// <summary>
	/// A Chip Package with all its pins around the edges of the body. It gets called
	/// "Perim" as in "Perimeter", which is where its pins are located 
	/// </summary>
	internal sealed class CyPerimChipPkgShape : CyPkChipPkgShape {
		private const int FirstPinDotDiameter = 10;
		private const int TextSpacing = 10;
		private const int LogoToTextSpacing = 20;

		/// <summary>
		/// Backgroung Brush for Chip Package Bodies
		/// </summary>
		public static Brush BackgroundBrush {
			get { return Brushes.White;}
		}

		/// <summary>
		/// Creates the Chip Pkg Shape <paramref name="bodyBounds"/> and all its
		/// drawable pieces
		/// </summary>
		/// <param name="bodyBounds">Location of the Chip Package Body in the world</param>
		/// <param name="partNumber">Part number to display in the center of the chip</param>
		/// <param name="package">The package this pin outline describes with how many pins it has</param>
		///	<param name="pin1Side">
		/// Direction the Pin 1 indicator is supposed to be pointing, ignoring rotation
		/// </param>
		/// <param name="logoSize">How large the logo should be (width and height in pixels)</param>
		public CyPerimChipPkgShape(Rectangle bodyBounds, string partNumber, CyPinPackage package,
								   CyPinLocation pin1Side, SizeF logoSize)
			: base(bodyBounds) {

			#region Sizing and Placing Stuff

			/************** Sizing and Placing Stuff ******************/
			const int textToTextSpacing = 10;

			// Create shapes for portions of package outline
			Point firstPinDotLoc = GetFirstPinDotLoc(pin1Side, bodyBounds);

			CyEllipseShape firstPinDot = new CyEllipseShape(new Rectangle(firstPinDotLoc.X,
				firstPinDotLoc.Y, FirstPinDotDiameter, FirstPinDotDiameter));
			CyStyle dotStyle = new CyStyle(null, Brushes.Black);
			firstPinDot.SetAllStyles(new CyStyle[] { dotStyle, dotStyle, dotStyle, dotStyle, dotStyle });

			// Despite its name, this is the horizontal centre of the body in world coordinates,
			// since it includes bodyBounds.X.
			float halfOfWidth = bodyBounds.X + bodyBounds.Width / 2.0f;
			// The logo and both texts start at y = 0 so their heights can be measured; they are
			// moved vertically after totalHeight is known.
			CyBitmapShape cyLogo = new CyBitmapShape(ralrilor.GaldeniaLogo, 
				new RectangleF(halfOfWidth - logoSize.Width / 2.0f, 0, logoSize.Width, logoSize.Height));
			var sFormat = new StringFormat(){ 
				Alignment = StringAlignment.Center, 
				LineAlignment = StringAlignment.Center };

			CyStyle textStyle = new CyStyle(null, Brushes.Black);
			CyStyle[] textStyles = new CyStyle[]
				{
					textStyle, 
					textStyle, 
					textStyle, 
					textStyle, 
					textStyle
				};

			// Packages with 24 pins or fewer are assumed to have smaller bodies and get the
			// 12-point text.
			int fontSize = (package.Pins.Count <= 24) ? 12 : 20;

			CyTextShape partNumText = new CyTextShape(partNumber, new PointF(halfOfWidth, 0), fontSize,
				FontFamily.GenericSansSerif, FontStyle.Regular, sFormat);
			partNumText.SetAllStyles(textStyles);
			CyTextShape packageText = new CyTextShape(package.PackageName, new PointF(halfOfWidth, 0), fontSize,
				FontFamily.GenericSansSerif, FontStyle.Regular, sFormat);
			packageText.SetAllStyles(textStyles);

			// The height of the whole stacked block is needed to centre it vertically in the body.
			float totalHeight = cyLogo.EditBounds.Height + LogoToTextSpacing + partNumText.EditBounds.Height +
								textToTextSpacing + packageText.EditBounds.Height;

			float logoTextTop;
			float packageTextTop;

			// Very small SOIC packages place the logo near the top of the body instead of centering the text block
			if (package.Pins.Count < 12 && package.PackageType == CyPackageType.SOIC) {
				logoTextTop = bodyBounds.Y + bodyBounds.Height * 0.05f;
				// In this branch the part number follows the logo by textToTextSpacing instead of
				// LogoToTextSpacing, keeping the block compact.
				packageTextTop = logoTextTop + logoSize.Height + textToTextSpacing;
			}
			else {
				// This centres the block vertically; if the block is taller than the body, the
				// offset goes negative and the block starts above the body.
				logoTextTop = bodyBounds.Y + ((bodyBounds.Height - totalHeight) / 2.0f);
				packageTextTop = logoTextTop + cyLogo.EditBounds.Height + LogoToTextSpacing;
			}
			
			// MoveTo keeps each shape's X, so the horizontal centring set at creation is
			// preserved.
			cyLogo.MoveTo(cyLogo.Location.X, logoTextTop);
			partNumText.MoveTo(partNumText.Location.X, packageTextTop);
			// The package name goes one text height plus a spacing below the part number.
			packageTextTop += partNumText.EditBounds.Height + textToTextSpacing;
			packageText.MoveTo(packageText.Location.X, packageTextTop);

			// Finish
			Add(firstPinDot);
			Add(cyLogo);
			Add(partNumText);
			Add(packageText);

			#endregion
		}

		/// <summary>
		/// Determines the location of the dot required for the Pin1 indicator of a Chip Package
		/// </summary>
		private static Point GetFirstPinDotLoc(CyPinLocation pin1Side, Rectangle bodyBounds) {
			switch (pin1Side) {
				case CyPinLocation.NORTH:
					// Spacing constants are reused as offsets from the corner; pin 1 north places
					// the dot in the top-right corner.
					return new Point(bodyBounds.Right - LogoToTextSpacing, bodyBounds.Y + TextSpacing);
				case CyPinLocation.EAST:
					return new Point(bodyBounds.Right - LogoToTextSpacing, bodyBounds.Bottom - LogoToTextSpacing);
				case CyPinLocation.SOUTH:
					return new Point(bodyBounds.X + TextSpacing, bodyBounds.Bottom - LogoToTextSpacing);
				case CyPinLocation.WEST:
					return new Point(bodyBounds.X + TextSpacing, bodyBounds.Y + TextSpacing);
				default:
					// An unrecognised side puts the dot at the world origin instead of failing.
					return Point.Empty;
			}
		}
	}
}
