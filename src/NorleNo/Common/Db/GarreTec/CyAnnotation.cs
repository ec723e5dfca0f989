/*
 * Keeps an annotation's raw expression text apart from the evaluated text it displays, and can
 * show the raw expression in angle brackets instead. When MakeTextReadable is on, flips and
 * quarter-turn rotations keep the glyphs upright. Boxed text is transformed by the base and then
 * flipped back about its own center. Point text only moves its location and mirrors its alignment
 * or toggles vertical direction. The editor's format descriptors for alignment, URL and hover
 * color are built here and applied back. A link on a shape whose carton is on the background layer
 * is evaluated through the carton's model, then followed on left click or shown in the tooltip.
 */
#pragma warning disable 1591
#define CODE_ANALYSIS

using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using ActiproSoftware.UIStudio.Bar;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec
{
	/// <summary>
	/// A text shape that can display an evaluated expression, keeps its text readable when
	/// flipped or rotated, and may hold a hyperlink that is followed when the shape is clicked.
	/// </summary>
	[CyTypeMapper]
	[Guid("F636EAA6-F42B-4266-8AF0-282CF74BD484")]
	[CySerializable(Version = 2)]
	public class CyAnnotation : CyTextShape, IValleRixTextShape, IValleRixFormatShape, IValleRixShape, ICyPropEdit, IValleRixShapeWithToolTip
	{
		/// <summary>
		/// Command-line argument checked in pvt_Draw; when the app was started with it, no
		/// annotation draws anything.
		/// </summary>
		public const string NO_TEXT = "-.notext";

		/// <summary>
		/// The private member behind EditText. Setting it directly does not update the displayed text.
		/// </summary>
		private string m_rawText;

		/// <summary>
		/// When set, the unevaluated expression is displayed in angle brackets.
		/// </summary>
		[CyNonSerializable]
		private bool m_displayUnevaluatedExpression;

		/// <summary>
		/// The link that is followed when the annotation is clicked.
		/// </summary>
		private string m_uri = string.Empty;
		/// <summary>
		/// Internal names handed to the alignment, URL and hover-color descriptors built in
		/// FormatDescriptors; the later lookups in FormatDescriptorsChanged and
		/// ApplyFormatDescriptorsChanges search by the GarreTecResource strings instead.
		/// </summary>
		private const string m_alignmentInseName = "Alignment";
		private const string m_uriInseName = "URL";
		private const string m_uriHoverColorInseName = "Hover Color";

		/// <summary>
		/// Stored as an ARGB int; LinkHoverColor converts back on each get, and its setter also
		/// clears the cached hover style.
		/// </summary>
		private int m_linkHoverColor = Color.Purple.ToArgb ();

		/// <summary>
		/// Turns on the readability handling in the flip, rotate and draw overrides. The text
		/// constructors set it true and the version-1 fixup forces it true, while the archive
		/// constructor does not touch it.
		/// </summary>
		protected bool m_ensureReadable;
		/// <summary>
		/// Not serialized and not copied by the clone constructor, so a clone starts without a
		/// custom editor.
		/// </summary>
		[CyNonSerializable]
		private ICyAnnotationEditor m_customEditor;
		/// <summary>
		/// Built on demand by GetLinkHoverStyle and reset to null whenever LinkHoverColor changes,
		/// so the next hover rebuilds it with the new color.
		/// </summary>
		[CyNonSerializable]
		private CyStyle m_linkHoverStyle;

		/// <summary>
		/// The text that results from evaluation. This is a temporary value that is used during some drawing operations. 
		/// </summary>
		[CyNonSerializable]
		private string m_evaluatedText = string.Empty;

		/// <summary>
		/// Used by a click to go to a document location; when it is null, a link is passed to the
		/// default browser even if it parses as a location.
		/// </summary>
		[CyNonSerializable]
		private WellaTo m_framework;

		/// <summary>
		/// Only when set and allowing hyperlink editing does FormatDescriptors add the URL and
		/// hover-color entries and WriteDescription write a Hyperlink element.
		/// </summary>
		[CyNonSerializable]
		private IDrateZaupporter m_editorSupporter;

		/// <summary>
		/// Loading constructor; field values come from deserialization, and DeserializationFixup
		/// adjusts version-1 data afterwards.
		/// </summary>
		protected CyAnnotation (CyArchiver ar) : base (ar)
		{
		}

		/// <summary>
		/// Places the text at the origin with a 12-point generic monospace regular font and the
		/// default string format.
		/// </summary>
		public CyAnnotation (string editText)
			:
			this (editText, new PointF (0, 0), 12, FontFamily.GenericMonospace, FontStyle.Regular, StringFormat.GenericDefault)
		{
		}

		/// <summary>
		/// Point-based constructor; the raw text starts equal to the given text and readability
		/// handling starts on.
		/// </summary>
		public CyAnnotation (string editText, PointF location, float size, FontFamily family, FontStyle style, StringFormat format)
			: base (editText, location, size, family, style, format)
		{
			m_ensureReadable = true;
			m_rawText = editText;
		}

		public CyAnnotation (string editText, PointF location, Font font, StringFormat format)
			: this (editText, location, font.Size, font.FontFamily, font.Style, format)
		{
		}

		/// <summary>
		/// Splits the font into size, family and style and passes them to the bounds-based
		/// constructor.
		/// </summary>
		public CyAnnotation (string editText, RectangleF bounds, Font font, StringFormat format)
			: this (editText, bounds, font.Size, font.FontFamily, font.Style, format)
		{
		}

		/// <summary>
		/// Bounds-based counterpart of the point constructor, with the same raw-text and
		/// readability initialisation.
		/// </summary>
		public CyAnnotation (string editText, RectangleF bounds, float size, FontFamily family, FontStyle style, StringFormat format)
			: base (editText, bounds, size, family, style, format)
		{
			m_ensureReadable = true;
			m_rawText = editText;
		}

		/// <summary>
		/// Copies the raw text, link, hover color and readability flag. The display-unevaluated
		/// flag, cached evaluated text, editor objects and framework are not copied, so a clone
		/// gets defaults for them.
		/// </summary>
		protected CyAnnotation (CyAnnotation src, ICyCloneHelper helper)
			: base (src, helper)
		{
			m_rawText = src.m_rawText;
			m_uri = src.m_uri;
			m_linkHoverColor = src.m_linkHoverColor;
			m_ensureReadable = src.m_ensureReadable;
		}

		/// <summary>
		/// Marked for the cloning mechanism through CyClonerV2 and not called elsewhere in this
		/// class, hence the suppressed uncalled-code warning.
		/// </summary>
		[CyClonerV2]
		[SuppressMessage ("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private CyAnnotation Cloner (ICyCloneHelper helper)
		{
			CyAnnotation r = new CyAnnotation (this, helper);
			return (r);
		}

		protected override void Dispose (bool wasUser)
		{
			base.Dispose (wasUser);
		}

		/// <summary>
		/// EditText won't get updated in <code>DisplayText</code>
		/// </summary>
		public override string EditText
		{
			// Returns the raw expression, not the evaluated result shown on screen.
			get { return m_rawText; }
			protected set
			{
				// Only the raw text changes here; the displayed text is set separately through
				// DisplayText, and then the shape-changed notification runs.
				m_rawText = value;
				pvt_OnShapeChanged ();
			}
		}

		/// <summary>
		/// When unevaluated expressions are displayed, the edit text is shown in angle brackets.
		/// </summary>
		public override string DisplayText
		{
			get { return base.DisplayText; }
			protected set
			{
				// The evaluated value is always kept, even while brackets are shown, so turning
				// DisplayUnevaluatedExpression off can restore it. Example: EditText "Total"
				// evaluated to "12" displays "<Total>" while the flag is on and "12" once it is
				// off.
				m_evaluatedText = value;
				if (this.DisplayUnevaluatedExpression)
				{
					base.DisplayText = String.Format ("<{0}>", this.EditText);
				}
				else
				{
					base.DisplayText = value;
				}
			}
		}

		public bool DisplayUnevaluatedExpression
		{
			get { return m_displayUnevaluatedExpression; }
			set
			{
				// Only a real change re-runs the DisplayText setter with the stored evaluated
				// text, and that setter picks the bracketed or evaluated form.
				if (m_displayUnevaluatedExpression != value)
				{
					m_displayUnevaluatedExpression = value;
					this.DisplayText = m_evaluatedText; // this will do the work
				}
			}
		}

		public CyCarton Carton
		{
			// Null when the tag is unset or not a carton; link handling treats a missing carton as
			// no active link.
			get { return this.Tag as CyCarton; }
		}

		public bool MakeTextReadable
		{
			get { return m_ensureReadable; }
			set { m_ensureReadable = value; }
		}

		public ICyAnnotationEditor CustomEditor
		{
			get { return m_customEditor; }
			set { m_customEditor = value; }
		}

		/// <summary>
		/// With readability on, boxed text is flipped by the base and then flipped back about its
		/// own center: the box ends up mirrored in place while its glyphs stay unmirrored. Only the
		/// alignment along the flip axis is mirrored, and that is the line alignment when the
		/// transform is a quarter turn. Point text only moves its location through the flip matrix.
		/// </summary>
		public override void pvt_SingleFlipHorizontalAt(PointF pt)
		{
			if (m_ensureReadable)
			{
				StringAlignment newLineAlignment = StringFormat.LineAlignment;
				StringAlignment newAlignment = StringFormat.Alignment;
				if (IsBoxBasedText)
				{
					base.pvt_SingleFlipHorizontalAt(pt);
					// now flip the box back
					FlipBoxHorizontal();
					if (IsBoxVertical())
					{
						newLineAlignment = FlipVerticalAlignment(newLineAlignment);
					}
					else
					{
						newAlignment = FlipHorizontalAlignment(newAlignment);
					}
				}
				else
				{
					using (Matrix matrix = GetMatrixFlipHorizontalAt(pt))
					{
						PointF lp = CyGfxMethods.ApplyTransform(matrix, this.Location);
						this.pvt_SinglePointBasedMoveTo(lp);
					}

					// For horizontal text a left-right flip mirrors Alignment; for vertical text
					// the line alignment is the one that runs left to right.
					if ((StringFormat.FormatFlags & StringFormatFlags.DirectionVertical) == 0)
					{
						newAlignment = FlipHorizontalAlignment(newAlignment);
					}
					else
					{
						newLineAlignment = FlipVerticalAlignment(newLineAlignment);
					}
				}
				// The current format is copied and the copy assigned, and only when an alignment
				// actually changed.
				if (StringFormat.LineAlignment != newLineAlignment || StringFormat.Alignment != newAlignment)
				{
					StringFormat format = new StringFormat(this.StringFormat);
					format.LineAlignment = newLineAlignment;
					format.Alignment = newAlignment;
					this.StringFormat = format;
				}
			}
			else
			{
				base.pvt_SingleFlipHorizontalAt(pt);
			}
		}

		/// <summary>
		/// Mirror image of the horizontal flip: the vertical mirror goes to LineAlignment for
		/// upright text and to Alignment for quarter-turned boxes or vertical point text.
		/// </summary>
		public override void pvt_SingleFlipVerticalAt(PointF pt)
		{
			if (m_ensureReadable)
			{
				StringAlignment newLineAlignment = StringFormat.LineAlignment;
				StringAlignment newAlignment = StringFormat.Alignment;
				if (IsBoxBasedText)
				{
					base.pvt_SingleFlipVerticalAt(pt);
					// now flip the box back
					FlipBoxVertical();
					if (IsBoxVertical())
					{
						newAlignment = FlipHorizontalAlignment(newAlignment);
					}
					else
					{
						newLineAlignment = FlipVerticalAlignment(newLineAlignment);
					}
				}
				else
				{
					using (Matrix matrix = GetMatrixFlipVerticalAt(pt))
					{
						PointF lp = CyGfxMethods.ApplyTransform(matrix, this.Location);
						this.pvt_SinglePointBasedMoveTo(lp);
					}

					if ((StringFormat.FormatFlags & StringFormatFlags.DirectionVertical) == 0)
					{
						newLineAlignment = FlipVerticalAlignment(newLineAlignment);
					}
					else
					{
						newAlignment = FlipHorizontalAlignment(newAlignment);
					}
				}
				if (StringFormat.LineAlignment != newLineAlignment || StringFormat.Alignment != newAlignment)
				{
					StringFormat format = new StringFormat(this.StringFormat);
					format.LineAlignment = newLineAlignment;
					format.Alignment = newAlignment;
					this.StringFormat = format;
				}
			}
			else
			{
				base.pvt_SingleFlipVerticalAt(pt);
			}
		}

		public override void pvt_SingleRotateAt(float degrees, PointF fixedPt)
		{
			if (m_ensureReadable)
			{
				// Only exact multiples of 90 become repeated quarter turns. For example, 270 gives
				// three clockwise turns and -180 gives two counterclockwise ones. A value of 0
				// gives zero repetitions and returns without change, while angles such as 45 or
				// 90.5 fall through to the base rotation.
				if ((degrees % 90) == 0)
				{
					bool dirClockwise = degrees > 0;
					int reps = Math.Abs ((int) degrees / 90);
					for (int i = 0; i < reps; i++)
					{
						_singleRotate90At (dirClockwise, fixedPt);
					}
					return;
				}
			}

			// default behavior
			base.pvt_SingleRotateAt(degrees, fixedPt);
		}

		/// <summary>
		/// Bounds updates are suspended while the transform and format change several times, then
		/// bounds are recomputed and the shape refreshed once at the end.
		/// </summary>
		private void _singleRotate90At (bool clockwise, PointF center)
		{
			int degrees = clockwise ? 90 : -90;
			StringAlignment newLineAlignment = StringFormat.LineAlignment;
			StringAlignment newAlignment = StringFormat.Alignment;
			SuspendSetBoundsAndRefresh = true;
			// The base turns the box. If the result is a quarter-turned transform after a
			// clockwise turn, or not quarter-turned after a counterclockwise one, the box is
			// flipped both ways about its center. This amounts to a half turn in place, so the
			// text is not left upside down, and both alignments are mirrored to match.
			if (IsBoxBasedText)
			{
				base.pvt_SingleRotateAt(degrees, center);

				RectangleF bounds = pvt_CalcEditBounds ();
				PointF boundsCenter = CyGfxMethods.Center (bounds);
				if (IsBoxVertical())
				{
					if (clockwise)
					{
						FlipBoxVertical (boundsCenter);
						newLineAlignment = FlipVerticalAlignment(newLineAlignment);
						FlipBoxHorizontal (boundsCenter);
						newAlignment = FlipHorizontalAlignment(newAlignment);
					}
				}
				else
				{
					if (!clockwise)
					{
						FlipBoxVertical (boundsCenter);
						newLineAlignment = FlipVerticalAlignment(newLineAlignment);
						FlipBoxHorizontal (boundsCenter);
						newAlignment = FlipHorizontalAlignment(newAlignment);
					}
				}
				if (StringFormat.LineAlignment != newLineAlignment || StringFormat.Alignment != newAlignment)
				{
					StringFormat format = new StringFormat(this.StringFormat);
					format.LineAlignment = newLineAlignment;
					format.Alignment = newAlignment;
					this.StringFormat = format;
				}
			}
			else
			{
				// Point text: only the location is rotated. The glyphs are not transformed;
				// instead DirectionVertical is toggled and one alignment is mirrored. Example:
				// horizontal text turned clockwise becomes vertical with its line alignment
				// mirrored, so Near becomes Far.
				using (Matrix matrix = GetMatrixRotateAt(degrees, center))
				{
					PointF lp = CyGfxMethods.ApplyTransform(matrix, this.Location);
					this.pvt_SinglePointBasedMoveTo(lp);
				}

				StringFormatFlags flags = StringFormat.FormatFlags;
				if ((flags & StringFormatFlags.DirectionVertical) == 0)
				{
					flags |= StringFormatFlags.DirectionVertical;
					if (clockwise)
					{
						newLineAlignment = FlipVerticalAlignment(newLineAlignment);
					}
					else
					{
						newAlignment = FlipHorizontalAlignment(newAlignment);
					}
				}
				else
				{
					flags &= ~(StringFormatFlags.DirectionVertical);
					if (clockwise)
					{
						newAlignment = FlipHorizontalAlignment(newAlignment);
					}
					else
					{
						newLineAlignment = FlipVerticalAlignment(newLineAlignment);
					}
				}
				// Flags are compared too, because the direction toggle above changes them even
				// when no alignment changes.
				if (StringFormat.LineAlignment != newLineAlignment || StringFormat.Alignment != newAlignment || StringFormat.FormatFlags != flags)
				{
					StringFormat format = new StringFormat(this.StringFormat);
					format.LineAlignment = newLineAlignment;
					format.Alignment = newAlignment;
					format.FormatFlags = flags;
					this.StringFormat = format;
				}
			}
			// Bounds are recomputed once here, after every change above has been made.
			SuspendSetBoundsAndRefresh = false;
			pvt_SetBoundsAndRefresh();
		}

		/// <summary>
		/// Draws nothing when the shape is hidden or the NO_TEXT argument is present. Vertical
		/// point text is drawn through graphics rotated 180 degrees about the edit-bounds center.
		/// The graphics state is saved first and restored afterwards, so the rotation affects only
		/// this shape.
		/// </summary>
		public override void pvt_Draw (PaintEventArgs e, CyStyle style)
		{
			if (this.Visible && !CyApp.Current.ContainsCommandLineArg (CyAnnotation.NO_TEXT))
			{
				if (m_ensureReadable && !base.IsBoxBasedText && (base.StringFormat.FormatFlags & StringFormatFlags.DirectionVertical) > 0)
				{
					// always make text readable
					// draw on an upside down graphics
					GraphicsState state = e.Graphics.Save ();
					using (Matrix current = e.Graphics.Transform)
					using (Matrix rotate = GetMatrixRotateAt (180, CyGfxMethods.Center (this.EditBounds)))
					{
						//invert
						current.Multiply (rotate, MatrixOrder.Prepend);
						e.Graphics.Transform = current;
					}
					base.pvt_Draw (e, style);
					e.Graphics.Restore (state);
				}
				else
				{
					base.pvt_Draw (e, style);
				}
			}
		}

		/// <summary>
		/// Turns an absolute target into a delta for pvt_SingleMoveBy. Example: location (10,5) and
		/// target (4,8) give a move of (-6,3).
		/// </summary>
		protected void pvt_SinglePointBasedMoveTo(PointF value)
		{
			PointF delta = PointSubtract(value, this.Location);
			this.pvt_SingleMoveBy(delta.X,delta.Y);
		}

		/// <summary>
		/// Swaps Near and Far and keeps Center, so applying it twice returns the original value.
		/// </summary>
		private StringAlignment FlipHorizontalAlignment (StringAlignment alignment)
		{
			switch (alignment)
			{
				case StringAlignment.Center:
					// unchanged
					break;
				case StringAlignment.Far: // right
					alignment = StringAlignment.Near; // left
					break;
				case StringAlignment.Near: // left
					alignment = StringAlignment.Far; // right
					break;
			}
			return alignment;
		}

		private StringAlignment FlipVerticalAlignment (StringAlignment lineAlignment)
		{
			switch (lineAlignment)
			{
				case StringAlignment.Center:
					// unchanged
					break;
				case StringAlignment.Far: // bottom
					lineAlignment = StringAlignment.Near; // top
					break;
				case StringAlignment.Near: // top
					lineAlignment = StringAlignment.Far; // bottom
					break;
			}
			return lineAlignment;
		}

		/// <summary>
		/// Flips about the edit-bounds center so the box mirrors in place without moving; used
		/// after a base flip to undo the mirroring of the glyphs.
		/// </summary>
		private void FlipBoxHorizontal()
		{
			FlipBoxHorizontal (CyGfxMethods.Center(this.EditBounds));
		}

		private void FlipBoxHorizontal(PointF center)
		{
			base.pvt_SingleFlipHorizontalAt(center);
		}

		private void FlipBoxVertical()
		{
			FlipBoxVertical (CyGfxMethods.Center(this.EditBounds));
		}

		private void FlipBoxVertical(PointF center)
		{
			base.pvt_SingleFlipVerticalAt(center);
		}

		/// <summary>
		/// True only when the first four transform elements exactly equal a 90-degree turn in
		/// either direction. Translation, the last two elements, is ignored, and any scale or other
		/// angle gives false.
		/// </summary>
		private bool IsBoxVertical()
		{
			float[] vert = new float[] { 0, 1, -1, 0 };
			float[] horz = new float[] { 0, -1, 1, 0 };

			bool isBoxVert = _matrixMatch(vert, this.Transform.Elements);
			bool isBoxHorz = _matrixMatch(horz, this.Transform.Elements);

			return isBoxVert || isBoxHorz;
		}

		/// <summary>
		/// Compares the first target.Length entries by exact float equality; a source shorter than
		/// the target never matches.
		/// </summary>
		private bool _matrixMatch(float[] target, float[] source)
		{
			bool match = true;
			if (source.Length < target.Length)
			{
				return false;
			}
			for (int i = 0; i < target.Length; i++)
			{
				if (target[i] != source[i])
				{
					match = false;
				}
			}
			return match;
		}

		#region ICyPropEdit
		public IDrateZaupporter EditorSupporter
		{
			get { return m_editorSupporter; }
			set { m_editorSupporter = value; }
		}

		public CyPropBag Export ()
		{
			return new CyPropBag ();
		}

		public void Import(CyPropBag propBag)
		{
			
		}

		public virtual BarCommandLink[] CommandLinks
		{
			get { return null; }
		}

		public virtual WellaTo Framework
		{
			get
			{
				return m_framework;
			}
			set
			{
				m_framework = value;
			}
		}

		#endregion

		#region ICySearchableShape

		public void Evaluate(CySsModel model)
		{
			model.Evaluate(this);
		}

		#endregion
		#region IValleRixFormatShape

		public CyShape Shape
		{
			get { return this; }
		}

		public virtual bool IsBasicShape
		{
			get
			{
				return true;
			}
		}

		public bool EditorControlsFillStyle
		{
			get { return false; }
		}

		public bool EditorControlsLineStyle
		{
			get { return false; }
		}

		public GarreTecClipboardFormats RequiredFormat
		{
			get { return GarreTecClipboardFormats.GDE; }
		}

		/// <summary>
		/// Starts from the shared helper's descriptors and adds alignment, converted from the
		/// current StringFormat into one of nine ContentAlignment positions. URL and hover color
		/// are added only when an editor supporter allows hyperlink editing; the hover color is
		/// offered as a new solid brush.
		/// </summary>
		public virtual IEnumerable<CyPropDescriptor> FormatDescriptors
		{
			get
			{
				List<CyPropDescriptor> formatDescs = new List<CyPropDescriptor>(ValleRixFormatShapeHelper.FormatDescriptors(this, IsBoxBasedText, true));
				ContentAlignment alignment = CyAnnotation.GetContentAlignment(StringFormat);
				CyPropDescriptor alignPropDesc = new CyPropDescriptor(typeof(ContentAlignment), GarreTecResource.Alignment, alignment, String.Empty, GarreTecResource.FormatText, new ContentAlignmentEditor(), null, m_alignmentInseName);
				formatDescs.Add (alignPropDesc);
				if (EditorSupporter != null)
                {
					if (EditorSupporter.AllowHyperLinkEditing)
					{
						CyPropDescriptor uriPropDesc = new CyPropDescriptor(GarreTecResource.Url, URI, GarreTecResource.UriDesc,GarreTecResource.FormatLink,m_uriInseName);
						formatDescs.Add (uriPropDesc);
						CySolidBrushPropertyDescriptor hoverPropDesc = new CySolidBrushPropertyDescriptor (new SolidBrush (LinkHoverColor), GarreTecResource.HoverColor, GarreTecResource.FormatLink, GarreTecResource.UriHoverColorDesc, m_uriHoverColorInseName);
						formatDescs.Add (hoverPropDesc);
					}
                }
				return formatDescs;
			}
		}

		/// <summary>
		/// Alignment picks the column (Near left, Far right) and LineAlignment picks the row (Near
		/// top, Far bottom). Example: Far with Near gives TopRight. Any value outside the three
		/// cases returns 0.
		/// </summary>
		public static ContentAlignment GetContentAlignment (StringFormat fmt)
		{
			switch (fmt.Alignment)
			{
					case StringAlignment.Center:
					switch (fmt.LineAlignment)
					{
						case StringAlignment.Center:
							return ContentAlignment.MiddleCenter;
						case StringAlignment.Far: // bottom
							return ContentAlignment.BottomCenter;
						case StringAlignment.Near: // top
							return ContentAlignment.TopCenter;
					}
					break;
					case StringAlignment.Far:
					switch (fmt.LineAlignment)
					{
						case StringAlignment.Center:
							return ContentAlignment.MiddleRight;
						case StringAlignment.Far: // bottom
							return ContentAlignment.BottomRight;
						case StringAlignment.Near: // top
							return ContentAlignment.TopRight;
					}
					break;
					case StringAlignment.Near:
					switch (fmt.LineAlignment)
					{
						case StringAlignment.Center:
							return ContentAlignment.MiddleLeft;
						case StringAlignment.Far: // bottom
							return ContentAlignment.BottomLeft;
						case StringAlignment.Near: // top
							return ContentAlignment.TopLeft;
					}
					break;
			}

			return 0;
		}

		/// <summary>
		/// Reverses the column part of GetContentAlignment; any other value falls back to Near.
		/// </summary>
		private StringAlignment GetAlignment (ContentAlignment align)
		{
			switch (align)
			{
					case ContentAlignment.TopCenter:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.BottomCenter:
						return StringAlignment.Center;
					case ContentAlignment.TopLeft:
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.BottomLeft:
						return StringAlignment.Near;
					case ContentAlignment.TopRight:
					case ContentAlignment.MiddleRight:
					case ContentAlignment.BottomRight:
						return StringAlignment.Far;
					default:
						return StringAlignment.Near;
			}
		}

		/// <summary>
		/// Reverses the row part of GetContentAlignment; any other value falls back to Near,
		/// meaning top.
		/// </summary>
		private StringAlignment GetLineAlignment (ContentAlignment align)
		{
			switch (align)
			{
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.MiddleRight:
						return StringAlignment.Center;
					case ContentAlignment.BottomLeft:
					case ContentAlignment.BottomCenter:
					case ContentAlignment.BottomRight:
						return StringAlignment.Far;
					case ContentAlignment.TopLeft:
					case ContentAlignment.TopCenter:
					case ContentAlignment.TopRight:
						return StringAlignment.Near;
					default:
						return StringAlignment.Near;
			}
		}

		/// <summary>
		/// Checks the three properties this class adds and stops at the first whose descriptor
		/// reports a value to serialize. A descriptor that is absent, such as URL when hyperlink
		/// editing was off, is skipped. If none is set, the shared helper judges the rest.
		/// </summary>
		public virtual bool FormatDescriptorsChanged(PropertyDescriptorCollection descriptors)
		{
			string[] propertiesToCheck = new string[] {
				GarreTecResource.Alignment,
				GarreTecResource.Url,
				GarreTecResource.HoverColor
			};
			bool modified = false;
			foreach (string propName in propertiesToCheck)
			{
				PropertyDescriptor descriptor = descriptors.Find(propName, true);
				if (descriptor != null)
				{
					modified |= descriptor.ShouldSerializeValue(null);
				}
				if (modified)
				{
					return true;
				}
			}
			return ValleRixFormatShapeHelper.FormatDescriptorsChanged(descriptors);
		}

		/// <summary>
		/// Each of the three is applied only when found and reporting a value. Alignment rebuilds a
		/// copy of the StringFormat from the chosen position, and the URL goes through the URI
		/// setter, which updates interactivity and refreshes. The brush color goes through
		/// LinkHoverColor, and the helper then applies the shared descriptors.
		/// </summary>
		public virtual void ApplyFormatDescriptorsChanges(PropertyDescriptorCollection descriptors)
		{
			PropertyDescriptor descriptor = descriptors.Find(GarreTecResource.Alignment, true);
			if (descriptor != null && descriptor.ShouldSerializeValue(null))
			{
				StringFormat fmt = new StringFormat(this.StringFormat);
				ContentAlignment alignment = (ContentAlignment)descriptor.GetValue(null);
				fmt.Alignment = GetAlignment(alignment);
				fmt.LineAlignment = GetLineAlignment(alignment);
				StringFormat = fmt;
			}

			descriptor = descriptors.Find(GarreTecResource.Url, true);
			if (descriptor != null && descriptor.ShouldSerializeValue(null))
			{
				URI = (string) descriptor.GetValue (null);
			}
			descriptor = descriptors.Find(GarreTecResource.HoverColor, true);
			if (descriptor != null && descriptor.ShouldSerializeValue(null))
			{
				SolidBrush solidBrush = (SolidBrush) descriptor.GetValue(null);
				LinkHoverColor = solidBrush.Color;
			}

			ValleRixFormatShapeHelper.ApplyFormatDescriptorsChanges(this, descriptors);
		}

        #region IValleRixShapeWithToolTip

		/// <summary>
		/// URI is evaluated through the carton's model first, so the tooltip shows the resolved
		/// target. A result that parses as a document location shows its readable name; anything
		/// else shows the raw string. HasActiveUri guarantees the carton exists.
		/// </summary>
		public void UpdateToolTipText ()
		{
			if (HasActiveUri)
			{
				string documentUri = this.Carton.SsModel.Evaluate (URI);
				CyDocLoc loc = CyDocLoc.FromUri (documentUri);
				if (loc != null)
				{
					ToolTipText = "Click to go to " + loc.HumanReadable;
				}
				else
				{
					ToolTipText = "Click to follow link: " + documentUri;
				}
			}
			else
			{
				ToolTipText = string.Empty;
			}
		}

		#endregion

		public string URI
		{
			get
			{
				return m_uri;
			}
			set
			{
				m_uri = value;
				// A non-empty link makes the background respond to interaction; a null or empty
				// link turns that off.
				this.BackgroundInteractive = !String.IsNullOrEmpty (m_uri);
				Refresh ();
			}
		}

		public Color LinkHoverColor
		{
			get { return Color.FromArgb (m_linkHoverColor); }
			set { m_linkHoverColor = value.ToArgb (); m_linkHoverStyle = null; Refresh (); }
		}

		/// <summary>
		/// The brush and style are created only when no cached style exists.
		/// </summary>
		private CyStyle GetLinkHoverStyle()
		{
			if (m_linkHoverStyle == null)
			{
				SolidBrush brush = new SolidBrush(LinkHoverColor);
				m_linkHoverStyle = new CyStyle(null, brush);
			}
			return m_linkHoverStyle;
		}

		/// <summary>
		/// Repaints only the area from GetBoundsToRefresh, and only when GetReadyToRefresh allows
		/// it.
		/// </summary>
		private void Refresh ()
		{
			if (GetReadyToRefresh())
			{
				pvt_Refresh(GetBoundsToRefresh());
			}
		}

		/// <summary>
		/// While Active with an active link, the hover style in the link color replaces the normal
		/// style.
		/// </summary>
		protected override CyStyle GetCurrentStyle ()
		{
			if (Active && HasActiveUri)
			{
				return GetLinkHoverStyle();
			}
			return base.GetCurrentStyle();
		}

		/// <summary>
		/// A link counts only when it is non-empty and the shape's carton sits on the background
		/// layer, so annotations without a carton never act as links.
		/// </summary>
		public bool HasActiveUri
		{
			get
			{
				return !String.IsNullOrEmpty (URI) && Carton != null && Carton.Layer == GarreTecLayer.Background;
			}
		}

		/// <summary>
		/// A left click on an active link evaluates the URI. A location is opened through the
		/// framework's location manager when a framework is set; otherwise the string goes to the
		/// default browser, and a failure is reported through the app's message manager. The base
		/// handler runs for every click afterwards.
		/// </summary>
		public override void pvt_OnMouseClick(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && HasActiveUri)
			{
				string documentUri = this.Carton.SsModel.Evaluate (URI);
				CyDocLoc loc = CyDocLoc.FromUri (documentUri);
				if (loc != null && m_framework != null)
				{
					m_framework.DocLocMgr.GoTo (loc);
				}
				else
				{
					CyErr result = CyWinShell.OpenUrlInDefaultBrowser(documentUri);
					if (result.IsNotOk)
					{
						bse.CannotOpenWebpage(CyApp.CurrentMsgMgr, documentUri, result.Message);
					}
				}
			}
			base.pvt_OnMouseClick(e);
		}

		public virtual bool EditorControlsFontStyle
		{
			get { return true; }
		}

		public virtual bool EditorControlsFontAlignment
		{
			get { return true; }
		}

		#endregion
		#region IValleRixTextShape

		public CyTextShape TextShape
		{
			get { return this; }
		}

		#endregion

		/// <summary>
		/// When upgrading from version 1 to version 2, MakeTextReadable = true by default
		/// </summary>
		[CyOnDeserializationFixup]
		[SuppressMessage ("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private void DeserializationFixup (CyInstanceDesc id, CyClassDesc cd)
		{
			ZalroVio.SuppressUnused (id);
			// Version-1 data has the flag forced on; version 2 and later keep the deserialized
			// value.
			if (cd.Version < 2)
			{
				MakeTextReadable = true;
			}
		}

		#region IValleRixShape Members

		/// <summary>
		/// Returns the displayed text and, when hidden text is included, the edit text if it differs.
		/// </summary>
		IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
		{
			// Example: displayed "12" with edit text "Total" yields both strings when hidden text
			// is included; equal strings yield a single entry.
			List<string> text = new List<string>();
			text.Add(this.DisplayText);
			if (includeHiddenText && !String.Equals(this.DisplayText, this.EditText))
			{
				text.Add(this.EditText);
			}
			return text;
		}

		string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
		{
			return "TextShape:" + shapeName;
		}

		/// <summary>
		/// Writes an "Annotation" element with the location, a size only for boxed text, the
		/// displayed text and a vertical flag. The raw expression is written only when it differs
		/// from the displayed text, and a Hyperlink element only when hyperlink editing is allowed.
		/// </summary>
		public void WriteDescription (XmlWriter writer)
		{
			CyDescriptionFileWriter.WriteDescription(writer, this, "Annotation", () =>
			{
				//location
				CyDescriptionFileWriter.WriteLocationElement(writer, Location);
				if (IsBoxBasedText)
				{
					CyDescriptionFileWriter.WriteSizeElement(writer, EditBounds.Size);            
				}

				//text
				CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Text", DisplayText);

				//vertical
				bool isVertical = IsBoxBasedText ? IsBoxVertical() : ((StringFormat.FormatFlags & StringFormatFlags.DirectionVertical) != 0);
				// Boxed text counts as vertical when its transform is a quarter turn, point text
				// when DirectionVertical is set; the value is written as lowercase "true" or
				// "false".
				CyDescriptionFileWriter.WriteElementWithValueAttribute(writer, "Vertical", isVertical.ToString().ToLower());

				
				//expression
				if (m_rawText != DisplayText)
				{
					CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Expression", m_rawText);
				}
			
				//hyperlink
				if(EditorSupporter!=null && EditorSupporter.AllowHyperLinkEditing)
				{
					writer.WriteStartElement("Hyperlink");

					writer.WriteAttributeString("url", URI);
					writer.WriteAttributeString("linkHoverColor", CyDescriptionFileWriter.ConvertColor(LinkHoverColor));
					writer.WriteEndElement();
				}
			});
		}

		#endregion

		#region IValleRixTextShape Members

		/// <summary>
		/// CyTextShape requires bounds fixing upon setting this. Naturally this member is part of the text
		/// shape API.
		/// </summary>
		Font IValleRixTextShape.FontSettings { get { return FontSettings; } set { FontSettings = value; } }

		#endregion
	}
}
