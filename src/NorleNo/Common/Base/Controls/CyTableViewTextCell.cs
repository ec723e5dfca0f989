/*
 * Provides a table-view cell that shows text, drawing an italic cue text when the cell is empty
 * and ellipsis-trimmed text otherwise, and that edits through an embedded text box. Drawing goes
 * through the nested CyTextInfo, and so does preferred-size calculation. It turns null text into
 * the style's null value, applies padding, measures the text and builds the StringFormat and
 * TextFormatFlags. Each paint records whether the measured text overflowed its bounds, and in that
 * case the tooltip falls back to the full text. Editing is exposed through explicit interface
 * members that forward to protected virtual Impl methods, so subclasses can replace the editing
 * control or its behavior.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
	[DebuggerDisplay("Text={Text}")]
	public class CyTableViewTextCell : CyTableViewCell, ICyTableViewEditingCell
	{
		public CyTableViewTextCell() : this(false)
		{
		}

		public CyTableViewTextCell(bool spansAllColumns)
			: base(spansAllColumns)
		{
			CueTextForeColor = SystemColors.GrayText;
		}

		public CyTableViewTextCell(bool spansAllColumns, string text) : this(spansAllColumns)
		{
			Text = text;
		}

		#region Public Interface

		/// <summary>
		/// Set by the last DrawContents call. It is true only when normal text overflowed its
		/// bounds and false after cue text is drawn, so it reflects the most recent paint.
		/// </summary>
		public bool EllipsisDisplayed
		{
			get
			{
				return m_ellipsisDisplayed;
			}
		}

		/// <summary>
		/// Stored in the base Value. Reading returns Value.ToString(), so a non-string value comes
		/// back in its text form and null stays null.
		/// </summary>
		public virtual string Text
		{
			get
			{
				if (Value == null)
				{
					return null;
				}
				return Value.ToString();
			}
			set
			{
				Value = value;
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

		public Color CueTextForeColor { get; set; }

		/// <summary>
		/// An explicit tooltip always wins. Only when it is empty and the last paint clipped the
		/// text does the cell's own text become the tooltip.
		/// </summary>
		public override string ToolTipText
		{
			get
			{
				string toolTip = base.ToolTipText;
				if (EllipsisDisplayed && string.IsNullOrEmpty(toolTip))
				{
					return Text;
				}
				return toolTip;
			}
			set
			{
				base.ToolTipText = value;
			}
		}
		#endregion

		private string m_cueText;

		/// <summary>
		/// Cue text is drawn only when a cue is set and the text is null or empty. It uses a copied
		/// style whose foreground colors are all set to the cue color, so selection, focus or
		/// disabled states do not recolor it.
		/// </summary>
		protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
		{
			if (!string.IsNullOrEmpty(CueText) && string.IsNullOrEmpty(Text))
			{
				CyTableViewStyle myStyle = new CyTableViewStyle(style);
				myStyle.ForeColor = CueTextForeColor;
				myStyle.DisabledForeColor = CueTextForeColor;
				myStyle.UnfocusedSelectionForeColor = CueTextForeColor;
				myStyle.SelectionForeColor = CueTextForeColor;
				// This font is disposed once the cue text is drawn.
				myStyle.Font = new Font(myStyle.Font, FontStyle.Italic);
				CyTextInfo formattedTextInfo = new CyTextInfo(g, CueText, myStyle, contentBounds);
				Color color = GetForeColor(myStyle);

				using (SolidBrush myBrush = new SolidBrush(color))
				{
					g.DrawString(formattedTextInfo.FormattedText, myStyle.Font, myBrush, formattedTextInfo.FormattedBounds, formattedTextInfo.Format);
				}
				// The StringFormat made by CyTextInfo and the italic font made above belong to
				// this method, so both are disposed after drawing.
				formattedTextInfo.Format.Dispose();
				myStyle.Font.Dispose();
				m_ellipsisDisplayed = false;
				return;
			}

			CyTextInfo textInfo = new CyTextInfo(g, Text, style, contentBounds);

			Color foreColor = GetForeColor(style);

			using(SolidBrush brush = new SolidBrush(foreColor))
			{
				_drawContents(g, textInfo.FormattedText, style.Font, brush,
					textInfo.FormattedBounds, textInfo.Format);
			}
			textInfo.Format.Dispose();

			// Overflow is judged from the measured size against the padded bounds. For example,
			// text measuring 120 wide in 100-wide bounds sets the flag.
			m_ellipsisDisplayed =
				textInfo.TextSize.Width > textInfo.FormattedBounds.Width ||
				textInfo.TextSize.Height > textInfo.FormattedBounds.Height;
		}

		/// <summary>
		/// Drawing hook for subclasses. The caller disposes the brush and format right after this
		/// returns.
		/// </summary>
		protected virtual void _drawContents(Graphics g, string text, Font font, SolidBrush brush,
			Rectangle bounds, StringFormat fmt)
		{
			g.DrawString(text, font, brush, bounds, fmt);
		}

		private bool m_ellipsisDisplayed;

		public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
		{
			return GetPrefferedContentSizeForText(g, widthRestriction, heightRestriction, style, Text);
		}

		/// <summary>
		/// While the cell is being edited, moving the cell bounds also repositions the editing
		/// panel so it follows the cell.
		/// </summary>
		protected internal override void SetContentBounds(int x, int y, int width, int height)
		{
			base.SetContentBounds(x, y, width, height);

			if(IsInEditMode)
			{
				((ICyTableViewEditingCell)this).PositionEditingControl();
			}
		}

		#region ICyTableViewEditingCell Members

		ICyTabelViewEditingControl ICyTableViewEditingCell.CreateEditingControl()
		{
			return CreateEditingControlImpl();
		}

		protected virtual ICyTabelViewEditingControl CreateEditingControlImpl()
		{
			CyEditingTextBox editBox = new CyEditingTextBox(OwningTable, Text);
			return editBox;
		}

		bool ICyTableViewEditingCell.KeyEntersEditMode(KeyEventArgs e)
		{
			return KeyEntersEditModeImpl(e);
		}

		/// <summary>
		/// Delete does not start editing, and every other key does.
		/// </summary>
		protected virtual bool KeyEntersEditModeImpl(KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Delete)
			{
				return false;
			}
			return true;
		}

		void ICyTableViewEditingCell.PositionEditingControl()
		{
			PositionEditingControlImpl();
		}

		/// <summary>
		/// Converts EditBounds to the table's client coordinates and sizes the editing panel to
		/// match. When the style has a border, the panel shrinks by the system border size, so a
		/// 100x20 rect with a 1x1 border gives 99x19. Single-line cells are aligned vertically,
		/// while wrapping cells fill the panel.
		/// </summary>
		protected virtual void PositionEditingControlImpl()
		{
			Rectangle rect = OwningTable.RectangleToClient(EditBounds, CoordinateSystem);

			if (InheritedStyle.BorderStyle != ButtonBorderStyle.None)
			{
				OwningTable.EditingPanel.Bounds =
					new Rectangle(rect.X, rect.Y, rect.Width - SystemInformation.BorderSize.Width, rect.Height - SystemInformation.BorderSize.Height);
			}
			else
			{
				OwningTable.EditingPanel.Bounds = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
			}

			if (!InheritedStyle.LineWrap)
			{
				VerticalAlignEditControl();
			}
			else
			{
				OwningTable.EditingControl.EditingControl.Dock = DockStyle.Fill;
			}
		}
		
		object ICyTableViewEditingCell.CellEditValue
		{
			get
			{
				return GetCellEditValueImpl();
			}
			set
			{
				SetCellEditValueImpl(value);
			}
		}

		/// <summary>
		/// Edit values pass through the table's current editing control formatted value, not
		/// through the cell's Value.
		/// </summary>
		protected virtual void SetCellEditValueImpl(object value)
		{
			OwningTable.EditingControl.EditingControlFormattedValue = value;
		}

		protected virtual object GetCellEditValueImpl()
		{
			return OwningTable.EditingControl.EditingControlFormattedValue;
		}

		bool ICyTableViewEditingCell.EditingControlWantsKey(Keys keyData)
		{
			return EditingControlWantsKeyImpl();
		}

		/// <summary>
		/// The editing control is given every key, whatever keyData is.
		/// </summary>
		protected virtual bool EditingControlWantsKeyImpl()
		{
			return true;
		}

		void ICyTableViewEditingCell.EditingControlShowing()
		{
			EditingControlShowingImpl();
		}

		protected virtual void EditingControlShowingImpl()
		{
		}

		#endregion //ICyTableViewEditingCell

		/// <summary>
		/// Measurement and formatting results for one text draw. The caller owns Format and
		/// disposes it after drawing.
		/// </summary>
		public class CyTextInfo
		{
			#region Public Interface

			public string FormattedText
			{
				get{ return m_formattedText; }
			}

			public StringFormat Format
			{
				get{ return m_fmt; }
			}

			public TextFormatFlags FormatFlags
			{
				get{ return m_flags; }
			}

			public Size TextSize
			{
				get{ return m_textSize; }
			}

			public Rectangle FormattedBounds
			{
				get{ return m_formattedBounds; }
			}
			#endregion

			private const string LARGE_TEXT_REPLACEMENT = @"[Too large to display.]";

			private string m_formattedText;
			private TextFormatFlags m_flags;
			private Size m_textSize;
			private Rectangle m_formattedBounds;
			private StringFormat m_fmt;

			/// <summary>
			/// Measures with trailing spaces counted. When wrapping, only the width is constrained;
			/// otherwise only the height is. A trailing newline gets an extra space so the empty
			/// last line is measured. If MeasureString throws, the text becomes a fixed notice and
			/// is measured again. Afterwards the format switches to word ellipsis and stops
			/// counting trailing spaces, ready for drawing.
			/// </summary>
			public CyTextInfo(Graphics g, string text, CyTableViewStyle style, Rectangle contentBounds)
			{
				// NOTE: Null values are turned into the style's null value.
				m_formattedText = (text == null) ? 
					((style.NullValue == null) ? string.Empty : style.NullValue.ToString())
					: text;

				int x = contentBounds.X + style.Padding.Left;
				int y = contentBounds.Y + style.Padding.Top;
				int w = contentBounds.Width - (style.Padding.Left + style.Padding.Right);
				int h = contentBounds.Height - (style.Padding.Top + style.Padding.Bottom);
				m_formattedBounds = new Rectangle(x, y, w, h);

				m_fmt = new StringFormat();

				if (!style.LineWrap)
				{
					m_fmt.FormatFlags |= StringFormatFlags.NoWrap;
				}
				m_fmt.LineAlignment = style.LineAlignment;
				m_fmt.Alignment = style.Alignment;
				m_fmt.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				string measuredText = m_formattedText != null && m_formattedText.EndsWith(Environment.NewLine) ? (m_formattedText + " ") : m_formattedText;
				Size constrainingBox = new Size(style.LineWrap ? m_formattedBounds.Width : int.MaxValue, style.LineWrap ? int.MaxValue : m_formattedBounds.Height);
				try
				{
					m_textSize = Size.Ceiling(g.MeasureString(measuredText, style.Font, constrainingBox, m_fmt));
				}
				catch(Exception)
				{
					m_formattedText = measuredText = LARGE_TEXT_REPLACEMENT;
					m_textSize = Size.Ceiling(g.MeasureString(measuredText, style.Font, constrainingBox, m_fmt));
				}
				m_fmt.Trimming = StringTrimming.EllipsisWord;
				m_fmt.FormatFlags &= ~StringFormatFlags.MeasureTrailingSpaces;

				// TextRenderer flags that mirror the style's alignment and wrap setting, using
				// single-line mode when not wrapping.
				TextFormatFlags flags =
					TextFormatFlags.ExpandTabs |
					TextFormatFlags.TextBoxControl |
					GetFormattingFlagFromAlignment(style.Alignment) |
					GetFormattingFlagFromLineAlignment(style.LineAlignment) |
					TextFormatFlags.EndEllipsis |
					TextFormatFlags.PreserveGraphicsClipping |
					(style.LineWrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);

				m_flags = flags;
			}
			
			/// <summary>
			/// Follows the same null, padding and measuring steps as the constructor, but
			/// constrains both directions to the padded bounds size and adds padding back to the
			/// result. For example, text measuring 50x14 with 2-pixel padding on every side returns
			/// 54x18.
			/// </summary>
			public static Size CalculatePreferredSize(Graphics g, string text, CyTableViewStyle style, Rectangle contentBounds)
			{
				// NOTE: Null values are turned into the style's null value.
				string formattedText = (text == null) ? 
					((style.NullValue == null) ? string.Empty : style.NullValue.ToString())
					: text;

				int x = contentBounds.X + style.Padding.Left;
				int y = contentBounds.Y + style.Padding.Top;
				int w = contentBounds.Width - (style.Padding.Left + style.Padding.Right);
				int h = contentBounds.Height - (style.Padding.Top + style.Padding.Bottom);
				Rectangle formattedBounds = new Rectangle(x, y, w, h);

				StringFormat myFormat = new StringFormat();

				if (!style.LineWrap)
				{
					myFormat.FormatFlags |= StringFormatFlags.NoWrap;
				}
				myFormat.LineAlignment = style.LineAlignment;
				myFormat.Alignment = style.Alignment;
				myFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				string measuredText = formattedText != null && formattedText.EndsWith(Environment.NewLine) ? (formattedText + " ") : formattedText;

				Size textSize;
				try
				{
					textSize = Size.Ceiling(g.MeasureString(measuredText, style.Font, formattedBounds.Size, myFormat));
				}
				catch (Exception)
				{
					measuredText = LARGE_TEXT_REPLACEMENT;
					textSize = Size.Ceiling(g.MeasureString(measuredText, style.Font, formattedBounds.Size, myFormat));
				}

				textSize = new Size(textSize.Width + style.Padding.Left + style.Padding.Right,
					textSize.Height + style.Padding.Top + style.Padding.Bottom);

				return textSize;
			}

			/// <summary>
			/// Near maps to the default flag, and any value not listed fails a debug assertion.
			/// </summary>
			private static TextFormatFlags GetFormattingFlagFromAlignment(StringAlignment alignment)
			{
				switch (alignment)
				{
					case StringAlignment.Center:
						return TextFormatFlags.HorizontalCenter;
					case StringAlignment.Far:
						return TextFormatFlags.Right;
					case StringAlignment.Near:
						return TextFormatFlags.Default;
					default:
						System.Diagnostics.Debug.Fail("");
						return TextFormatFlags.Default;
				}
			}

			/// <summary>
			/// Values not listed assert in debug builds and fall back to vertical centering.
			/// </summary>
			private static TextFormatFlags GetFormattingFlagFromLineAlignment(StringAlignment lineAlignment)
			{
				switch (lineAlignment)
				{
					case StringAlignment.Center:
						return TextFormatFlags.VerticalCenter;
					case StringAlignment.Far:
						return TextFormatFlags.Bottom;
					case StringAlignment.Near:
						return TextFormatFlags.Default;
					default:
						System.Diagnostics.Debug.Fail("");
						return TextFormatFlags.VerticalCenter;
				}
			}
		}

		/// <summary>
		/// Text box used as the editing control. It keeps the table view so it can report dirty
		/// state and end or cancel edits, and it keeps the starting text for Escape.
		/// </summary>
		protected class CyEditingTextBox : TextBox, ICyTabelViewEditingControl
		{
			#region Perm Protected Interface

			public virtual void ApplyCellStyleToEditingControl(CyTableViewStyle style)
			{
				this.BackColor = style.BackColor;
				this.ForeColor = style.ForeColor;
				this.Font = style.Font;
				// Wrap and multiline both follow the style's line wrap, which also changes key
				// handling in IsInputKey and commit behavior in OnTextChanged.
				this.WordWrap = this.Multiline = style.LineWrap;
				TextAlign = CyTabelViewEditingControl.GetHorizontalAlignment(style.Alignment);
				// We do not rely on the border on the actual text box control as this does
				// not always align text (specifically multiline text) to the top of the edit control.
				this.BorderStyle = BorderStyle.None;
			}

			public void PrepareEditingControlForEdit(bool selectAll)
			{
				if(selectAll)
				{
					this.SelectAll();
				}
			}

			public object EditingControlFormattedValue
			{
				get
				{
					return this.Text;
				}
				set
				{
					this.Text = value.ToString();
				}
			}
			#endregion

			private const int WM_PASTE = 0x0302;

			private CyTableViewBase m_tableView;
			private readonly string m_initialValue;
			/// <summary>
			/// True only while the constructor sets the initial text, so that assignment does not
			/// mark the cell dirty.
			/// </summary>
			private readonly bool m_initializing = true;

			public CyEditingTextBox(CyTableViewBase tableView, string initialValue)
			{
				m_tableView = tableView;
				m_initialValue = this.Text = initialValue;
				m_initializing = false;
			}

			public bool CanCopy
			{
				get
				{
					return true;
				}
			}

			public bool CanCut
			{
				get
				{
					return true;
				}
			}

			public bool CanPaste
			{
				get
				{
					return true;
				}
			}

			public Control EditingControl
			{
				get
				{
					return this;
				}
			}
			
			protected override void WndProc(ref Message m)
			{
				// Paste messages are dropped when the clipboard holds no text.
				if(m.Msg == WM_PASTE && !Clipboard.ContainsText())
				{
					return;
				}
				base.WndProc (ref m);
			}

			protected override void OnTextChanged(EventArgs e)
			{
				// Changes made while visible mark the cell dirty, and multiline boxes also commit
				// on every change.
				if (!m_initializing && Visible)
				{
					m_tableView.NotifyCurrentCellDirty(true);
					if (this.Multiline)
					{
						m_tableView.CommitEdit();
					}
				}
				base.OnTextChanged (e);
			}

			/// <summary>
			/// These are the 1-based column and line of the caret, and LastLine is the line that
			/// holds the end of the text.
			/// </summary>
			public int CurrentColumn
			{
				get
				{
					return this.SelectionStart - this.GetFirstCharIndexOfCurrentLine() + 1;
				}
			}

			public int CurrentLine
			{
				get
				{
					return this.GetLineFromCharIndex(this.SelectionStart) + 1;
				}
			}

			public int LastLine
			{
				get
				{
					return this.GetLineFromCharIndex(this.Text.Length) + 1;
				}
			}

			/// <summary>
			/// Up, Down and Shift+Enter stay in the box only when it is multiline, so in a
			/// single-line box the table handles them.
			/// </summary>
			protected override bool IsInputKey(Keys keyData)
			{
				switch(keyData)
				{
					case Keys.Up:
					case Keys.Down:
					case Keys.Enter | Keys.Shift:
						return this.Multiline;
				}
				return base.IsInputKey(keyData);
			}

			/// <summary>
			/// Return ends the edit unless the box accepts returns. Escape restores the starting
			/// text and commits it, then cancels the edit and returns focus to the table.
			/// </summary>
			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				switch(keyData)
				{
					case Keys.Return:
						if(!AcceptsReturn)
						{
							m_tableView.EndEdit();
							return true;
						}
						break;
					case Keys.Escape:
						this.Text = m_initialValue;
						m_tableView.CommitEdit();
						m_tableView.CancelEdit();
						m_tableView.Focus();
						return true;
					default:
						break;
				}

				return base.ProcessCmdKey(ref msg, keyData);
			}

			void ICyTabelViewEditingControl.SelectAll()
			{
				SelectAll();
			}

			void ICyTabelViewEditingControl.Copy()
			{
				Copy();
			}

			void ICyTabelViewEditingControl.Cut()
			{
				Cut();
			}

			void ICyTabelViewEditingControl.Paste()
			{
				 base.Paste();
			}
		}
	}
}
