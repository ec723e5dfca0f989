/*
 * Renders a cell's value as text and lets the user edit it in a text box. DrawContents measures
 * through CyTextInfo, which applies the style's padding, alignment and wrapping, and records
 * whether the text overflowed; ToolTipText then falls back to the full text for truncated cells. A
 * placeholder cell with no text and a cue shows the cue in italics in CueTextForeColor instead.
 * During editing the cell creates a CyEditingTextBox, re-places it over EditBounds whenever
 * content bounds change, and moves values through the table's current editing control. The text
 * box marks the cell dirty on typing and ends or cancels the edit on Return and Escape.
 */
using System;
using System.Diagnostics;
using Drawing = System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;
using Windows = System.Windows.Forms;

namespace NorleNo.Toolkit.TableView_v1
{
	[DebuggerDisplay("Text={Text}")]
	public class CyTableViewTextCell : CyTableViewCell, ICyTableViewEditingCell
	{
		#region Fields

		private string m_cueText;
		/// <summary>
		/// Set only by DrawContents, so it describes the last paint rather than the current text.
		/// </summary>
		private bool m_ellipsisDisplayed;

		#endregion

		#region Constructors

		public CyTableViewTextCell(bool spansAllColumns)
			: base(spansAllColumns)
		{
			// Grey system text colour unless the caller sets another.
			this.CueTextForeColor = Drawing.SystemColors.GrayText;
		}

		public CyTableViewTextCell(bool spansAllColumns, string text)
			: this(spansAllColumns)
		{
			this.Text = text;
		}

		#endregion

		#region Public Properties

		public bool EllipsisDisplayed
		{
			get { return m_ellipsisDisplayed; }
		}

		public virtual string Text
		{
			get
			{
				// A null Value gives null rather than an empty string; CyTextInfo then shows the
				// style's NullValue.
				if (this.Value == null)
					return null;

				return this.Value.ToString();
			}

			set
			{
				// Goes through the Value setter, so the table is notified and an open editor
				// receives the string.
				this.Value = value;
			}
		}

		public string CueText
		{
			get
			{
				return m_cueText;
			}
			set
			{
				m_cueText = value;
			}
		}

		public Drawing.Color CueTextForeColor { get; set; }

		public override string ToolTipText
		{
			get
			{
				string toolTipText = base.ToolTipText;
				// An explicit tooltip always wins; without one, a cell whose text was truncated at
				// the last paint shows its full text.
				if (EllipsisDisplayed && string.IsNullOrEmpty(toolTipText))
					return Text;
				return toolTipText;
			}
			set
			{
				base.ToolTipText = value;
			}
		}

		#endregion

		#region Protected Methods

		protected override void DrawContents(Drawing.Graphics g, Drawing.Rectangle clipBounds, Drawing.Rectangle contentBounds, CyTableViewStyle style)
		{
			// Cue text appears only when the cell is a placeholder, its text is empty and the cue
			// is non-empty.
			if (!String.IsNullOrEmpty(this.CueText) && String.IsNullOrEmpty(this.Text) && this.IsPlaceholder)
			{
				// The style is copied so the overrides below do not alter the inherited style
				// shared with normal drawing.
				var cueTextStyle = new CyTableViewStyle(style);
				// Every fore colour variant is replaced so GetForeColor returns the cue colour
				// whether the cell is selected, unfocused or disabled.
				cueTextStyle.ForeColor = CueTextForeColor;
				cueTextStyle.DisabledForeColor = CueTextForeColor;
				cueTextStyle.UnfocusedSelectionForeColor = CueTextForeColor;
				cueTextStyle.SelectionForeColor = CueTextForeColor;
				cueTextStyle.Font = new Drawing.Font(cueTextStyle.Font, Drawing.FontStyle.Italic);

				var cueTextInfo = new CyTextInfo(g, CueText, cueTextStyle, contentBounds);
				var fore = this.GetForeColor(cueTextStyle);

				using (var brush = new Drawing.SolidBrush(fore))
				{
					g.DrawString(cueTextInfo.FormattedText, cueTextStyle.Font, brush, cueTextInfo.FormattedBounds, cueTextInfo.Format);
				}
				// The StringFormat and the italic Font created for this paint are disposed here,
				// after drawing.
				cueTextInfo.Format.Dispose();
				cueTextStyle.Font.Dispose();

				// Cue text never counts as truncated, so the tooltip does not fall back to it.
				this.m_ellipsisDisplayed = false;
			}
			else
			{
				var info = new CyTextInfo(g, Text, style, contentBounds);

				var fore = this.GetForeColor(style);
				using (var brush = new Drawing.SolidBrush(fore))
				{
					// Drawing goes through _drawContents so subclasses can change how text is
					// drawn while keeping the measuring.
					this._drawContents(g, info.FormattedText, style.Font, brush, info.FormattedBounds, info.Format);
				}
				info.Format.Dispose();

				// Truncated when the measured size exceeds the padded bounds in either direction;
				// e.g. text 120 pixels wide in 80-pixel bounds sets the flag.
				this.m_ellipsisDisplayed = (info.TextSize.Width > info.FormattedBounds.Width ||
				                            info.TextSize.Height > info.FormattedBounds.Height);
			}
		}

		protected virtual void _drawContents(Drawing.Graphics g, string text, Drawing.Font font,
			Drawing.SolidBrush brush, Drawing.Rectangle bounds, Drawing.StringFormat fmt)
		{
			g.DrawString(text, font, brush, bounds, fmt);
		}

		public override Drawing.Size GetPrefferedContentSize(Drawing.Graphics g, 
			int widthRestriction,int heightRestriction, CyTableViewStyle style)
		{
			// -1 means no limit and becomes int.MaxValue; e.g. (150, -1) measures within 150 wide
			// and unlimited height.
			int x = (widthRestriction == -1) ? int.MaxValue : widthRestriction;
			int y = (heightRestriction == -1) ? int.MaxValue : heightRestriction;
			Drawing.Size prefferedSize = new Drawing.Size(x, y);
			Drawing.Rectangle prefferedBounds = new Drawing.Rectangle(ContentBounds.Location, prefferedSize);

			CyTextInfo info = new CyTextInfo(g, this.Text, style, prefferedBounds);

			// PrefferedSize already includes the style's padding on both axes.
			Drawing.Size size = info.PrefferedSize;
			info.Format.Dispose();

			return size;
		}

		#endregion

		#region Events Handling

		protected internal override void SetContentBounds(int x, int y, int width, int height)
		{
			base.SetContentBounds(x, y, width, height);
			// Re-placing the editor here keeps it aligned when layout moves the cell during an
			// edit.
			if (this.IsInEditMode)
			{
				((ICyTableViewEditingCell)this).PositionEditingControl();
			}
		}

		#endregion

		#region ICyTableViewEditingCell Members

		ICyTabelViewEditingControl ICyTableViewEditingCell.CreateEditingControl()
		{
			return CreateEditingControlImpl();
		}

		protected virtual ICyTabelViewEditingControl CreateEditingControlImpl()
		{
			var box = new CyEditingTextBox(this.OwningTable, this.Text);
			return box;
		}

		bool ICyTableViewEditingCell.KeyEntersEditMode(Windows.KeyEventArgs e)
		{
			return KeyEntersEditModeImpl(e);
		}

		protected virtual bool KeyEntersEditModeImpl(Windows.KeyEventArgs e)
		{
			// Delete does not open the editor; every other key does.
			if (e.KeyCode == Windows.Keys.Delete)
			{
				return false;
			}

			return true;
		}

		void ICyTableViewEditingCell.PositionEditingControl()
		{
			PositionEditingControlImpl();
		}

		protected virtual void PositionEditingControlImpl()
		{
			// EditBounds is mapped into client coordinates through the cell's frozen or scrolling
			// coordinate system.
			var viewportBounds = this.OwningTable.RectangleToClient(this.EditBounds, CoordinateSystem);
			
			
			// With any border style other than None the panel is shrunk by the system border size;
			// e.g. a 1x1 border turns a 120x22 area into 119x21.
			if (InheritedStyle.BorderStyle != 0)
				this.OwningTable.EditingPanel.Bounds = new Drawing.Rectangle(viewportBounds.X, viewportBounds.Y,
															 viewportBounds.Width - Windows.SystemInformation.BorderSize.Width,
															 viewportBounds.Height - Windows.SystemInformation.BorderSize.Height);
			else
				this.OwningTable.EditingPanel.Bounds = new Drawing.Rectangle(viewportBounds.X, viewportBounds.Y,
				                                                             viewportBounds.Width,
				                                                             viewportBounds.Height);
			// Add a small offset of the text in the cell
			this.OwningTable.EditingPanel.Padding = new Windows.Padding(3, 3, 0, 0);

			// It is necessary to set this after positioning the panel.
			// The docking panel should enalrge the control to fill the area
			// When text boxes are FixedSingle they have a standard height of 20 pixels and their text is
			// internally aligned vertically so the above calculations are irrelevant
			// When text boxes are None they are the same height as the text inside the box which they set when the font is set
			this.OwningTable.EditingControl.EditingControl.Dock = Windows.DockStyle.Fill;
		}

		object ICyTableViewEditingCell.CellEditValue
		{
			// Values pass through the table's current editing control, not the cell's stored
			// Value.
			get { return GetCellEditValueImpl(); }
			set { SetCellEditValueImpl(value); }
		}

		protected virtual void SetCellEditValueImpl(object value)
		{
			this.OwningTable.EditingControl.EditingControlFormattedValue = value;
		}

		protected virtual object GetCellEditValueImpl()
		{
			return this.OwningTable.EditingControl.EditingControlFormattedValue;
		}

		bool ICyTableViewEditingCell.EditingControlWantsKey(Windows.Keys keyData)
		{
			return EditingControlWantsKeyImpl();
		}

		protected virtual bool EditingControlWantsKeyImpl()
		{
			// The key is ignored, so the editor is asked to keep every key.
			return true;
		}

		void ICyTableViewEditingCell.EditingControlShowing()
		{
			EditingControlShowingImpl();
		}

		protected virtual void EditingControlShowingImpl()
		{
		}

		#endregion

		#region Protected Classes


		protected internal class CyTextInfo
		{
			private string m_formattedText;
			private Windows.TextFormatFlags m_flags;
			private Drawing.Size m_textSize;
			private Drawing.Size m_preferredSize;
			private Drawing.Rectangle m_formattedBounds;
			private Drawing.StringFormat m_fmt;

			public CyTextInfo(Drawing.Graphics g, string text, CyTableViewStyle style, Drawing.Rectangle contentBounds)
			{
				// Null text becomes the style's NullValue as a string, or an empty string when
				// NullValue is null too.
				if (text == null)
				{
					m_formattedText = (style.NullValue == null) ? string.Empty : style.NullValue.ToString();
				}
				else
				{
					m_formattedText = text;
				}

				// Padding is removed from the content rectangle; e.g. 100x20 with padding 2 on
				// each side gives a 96x16 box offset by (2,2).
				m_formattedBounds = contentBounds;
				m_formattedBounds.X += style.Padding.Left;
				m_formattedBounds.Y += style.Padding.Top;
				m_formattedBounds.Width -= style.Padding.Left + style.Padding.Right;
				m_formattedBounds.Height -= style.Padding.Top + style.Padding.Bottom;

				// These TextFormatFlags are exposed through FormatFlags; drawing in this file uses
				// the StringFormat built below instead.
				m_flags = Windows.TextFormatFlags.PreserveGraphicsClipping |
				          Windows.TextFormatFlags.PreserveGraphicsTranslateTransform |
				          GetFormattingFlagFromAlignment(style.Alignment) |
				          GetFormattingFlagFromLineAlignment(style.LineAlignment) |
				          Windows.TextFormatFlags.EndEllipsis | Windows.TextFormatFlags.TextBoxControl;
				m_flags |= (style.LineWrap) ? Windows.TextFormatFlags.WordBreak : Windows.TextFormatFlags.SingleLine;

				m_fmt = new Drawing.StringFormat();
				if (!style.LineWrap)
					m_fmt.FormatFlags |= Drawing.StringFormatFlags.NoWrap;
				m_fmt.LineAlignment = style.LineAlignment;
				m_fmt.Alignment = style.Alignment;
				m_fmt.FormatFlags |= Drawing.StringFormatFlags.MeasureTrailingSpaces;

				// We need to measure the prefered size of the text to enclose it (excluding trailing white space)
				m_preferredSize = Drawing.Size.Ceiling(g.MeasureString(m_formattedText, style.Font, m_formattedBounds.Size, m_fmt));
				m_preferredSize.Width += style.Padding.Left + style.Padding.Right;
				m_preferredSize.Height += style.Padding.Top + style.Padding.Bottom;

				// The measuring box is open in the direction text can grow, unlimited height when
				// wrapping and unlimited width when not, so TextSize can exceed FormattedBounds
				// and reveal truncation.
				Drawing.Size constraint = new Drawing.Size(style.LineWrap ? m_formattedBounds.Width : int.MaxValue, style.LineWrap ? int.MaxValue : m_formattedBounds.Height);

				// Then we need to measure it (needs wrapping etc to calcaulte height)
				m_textSize = Drawing.Size.Ceiling(g.MeasureString(m_formattedText, style.Font, constraint, m_fmt));

				// Trimming is set only after both measurements, so they reflect the full text and
				// the ellipsis appears only when drawing.
				m_fmt.Trimming = Drawing.StringTrimming.EllipsisWord;
			}

			public string FormattedText
			{
				get { return m_formattedText; }
			}

			public Drawing.StringFormat Format
			{
				get { return m_fmt; }
			}

			public Windows.TextFormatFlags FormatFlags
			{
				get { return m_flags; }
			}

			public Drawing.Size TextSize
			{
				get { return m_textSize; }
			}

			public Drawing.Size PrefferedSize
			{
				get { return m_preferredSize; }
			}

			public Drawing.Rectangle FormattedBounds
			{
				get { return m_formattedBounds; }
			}

			private static Windows.TextFormatFlags GetFormattingFlagFromAlignment(Drawing.StringAlignment alignment)
			{
				switch (alignment)
				{
					case Drawing.StringAlignment.Center:
						return Windows.TextFormatFlags.HorizontalCenter;
					case Drawing.StringAlignment.Far:
						return Windows.TextFormatFlags.Right;
					case Drawing.StringAlignment.Near:
						// Left is the default
						return Windows.TextFormatFlags.Default;
					default:
						return Windows.TextFormatFlags.Default;
				}
			}

			/// <summary>
			/// Unlike horizontal alignment, an unrecognised line alignment falls back to vertical
			/// centre rather than the default.
			/// </summary>
			private static Windows.TextFormatFlags GetFormattingFlagFromLineAlignment(Drawing.StringAlignment lineAlignment)
			{
				switch (lineAlignment)
				{
					case Drawing.StringAlignment.Center:
						return Windows.TextFormatFlags.VerticalCenter;
					case Drawing.StringAlignment.Far:
						return Windows.TextFormatFlags.Bottom;
					case Drawing.StringAlignment.Near:
						// Top is the default
						return Windows.TextFormatFlags.Default;
					default:
						return Windows.TextFormatFlags.VerticalCenter;
				}
			}
		}

		protected class CyEditingTextBox : Windows.TextBox, ICyTabelViewEditingControl
		{
			private CyTableViewBase m_tableView;
			/// <summary>
			/// Stays true while the constructor assigns the initial text, so that assignment does
			/// not mark the cell dirty.
			/// </summary>
			private readonly bool m_initializing = true;

			public CyEditingTextBox(CyTableViewBase tableView, string initialValue)
			{
				m_tableView = tableView;
				Text = initialValue;
				m_initializing = false;
			}

			#region ICyTableViewEditingControl Members

			public Windows.Control EditingControl
			{
				get { return this; }
			}

			public virtual void ApplyCellStyleToEditingControl(CyTableViewStyle style)
			{
				BackColor = style.BackColor;
				ForeColor = style.ForeColor;
				Font = style.Font;
				// Multiline follows LineWrap together with WordWrap, and the text box border is
				// always removed regardless of the style.
				WordWrap = Multiline = style.LineWrap;
				TextAlign = GetHorizontalAlignment(style.Alignment);
				BorderStyle = Windows.BorderStyle.None;
			}

			private Windows.HorizontalAlignment GetHorizontalAlignment(Drawing.StringAlignment alignment)
			{
				switch (alignment)
				{
					case Drawing.StringAlignment.Center:
						return Windows.HorizontalAlignment.Center;
					case Drawing.StringAlignment.Far:
						return Windows.HorizontalAlignment.Right;
					case Drawing.StringAlignment.Near:
						return Windows.HorizontalAlignment.Left;
					default:
						return Windows.HorizontalAlignment.Left;
				}
			}

			public void PrepareEditingControlForEdit(bool selectAll)
			{
				// Without selectAll the existing selection and caret are left as they are.
				if (selectAll)
				{
					SelectAll();
				}
			}

			public object EditingControlFormattedValue
			{
				get { return this.Text; }
				// Convert.ToString turns null into an empty string, so a null value clears the
				// box.
				set { this.Text = Convert.ToString(value); }
			}

			#endregion

			protected override void OnTextChanged(EventArgs e)
			{
				// Only text changes after construction while the box is visible tell the table the
				// current cell is dirty.
				if ((!m_initializing) && Visible)
				{
					m_tableView.NotifyCurrentCellDirty(true);
				}

				base.OnTextChanged(e);
			}

			// Need to forward the key so the navigation key type stuff works
			protected override bool IsInputKey(Windows.Keys keyData)
			{
				switch (keyData)
				{
					case Windows.Keys.Up:
					case Windows.Keys.Down:
						// If we don't return these keys do no get forwarded to the table view and cause it
						// to Cancel the edits. Even if you turn off the keypress forwarding option in the
						// table, pressing these keys still leads to an escape getting fired and cancels it
						return false;
				}
				return base.IsInputKey(keyData);
			}

			protected override bool ProcessCmdKey(ref Windows.Message msg, Windows.Keys keyData)
			{
				// Return commits the edit; Escape cancels it and gives focus back to the table;
				// returning true stops further processing of either key.
				switch (keyData)
				{
					case Windows.Keys.Return:
						m_tableView.EndEdit();
						return true;
					case Windows.Keys.Escape:
						m_tableView.CancelEdit();
						m_tableView.Focus();
						return true;
				}
				return base.ProcessCmdKey(ref msg, keyData);
			}

			void ICyTabelViewEditingControl.SelectAll()
			{
				SelectAll();
			}
		}

		#endregion
	}
}
