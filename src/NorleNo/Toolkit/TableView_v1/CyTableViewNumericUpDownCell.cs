/*
 * Shows a decimal cell value as text and edits it in place with a numeric up-down control. Drawing
 * measures the text, paints it and records whether it was clipped, and the tooltip uses that
 * record. The ICyTableViewEditingCell members are explicit, and each forwards to a protected
 * virtual hook, so subclasses change editing by overriding the hooks. The nested editor is built
 * from the cell's range, increment and format settings, and it reads and writes its value as a
 * boxed decimal. It marks the table's current cell dirty on text changes and ends or cancels the
 * edit on Enter or Escape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using CyNumericUpDown = NorleNo.Common.Base.Controls.CyNumericUpDown;

namespace NorleNo.Toolkit.TableView_v1
{
	[DebuggerDisplay(@"Value={Value}")]
	public class CyTableViewNumericUpDownCell : CyTableViewCell, ICyTableViewEditingCell
	{
		/// <summary>
		/// The range starts at the decimal limits, which leaves it unbounded until callers narrow
		/// it.
		/// </summary>
		public CyTableViewNumericUpDownCell(bool spansAllColumns, decimal value)
			: base(spansAllColumns)
		{
			MinValue = decimal.MinValue;
			MaxValue = decimal.MaxValue;
			ValueAsDecimal = value;
		}

		/// <summary>
		/// Reflects the most recent DrawContents call; it stays false until the cell has been
		/// drawn.
		/// </summary>
		public bool EllipsisDisplayed
		{
			get
			{
				return m_ellipsisDisplayed;
			}
		}

		/// <summary>
		/// Convert.ToDecimal turns a null Value into 0 and throws for values it cannot convert.
		/// </summary>
		public decimal ValueAsDecimal
		{
			get
			{
				return Convert.ToDecimal(Value);
			}
			set
			{
				Value = value;
			}
		}

		public virtual string ValueAsString
		{
			get
			{
				return Value.ToString();
			}
		}

		public decimal MinValue
		{
			get;
			set;
		}

		public decimal MaxValue
		{
			get;
			set;
		}

		public bool UseThousandsSeperator
		{
			get;
			set;
		}

		public bool Hexadecimal
		{
			get;
			set;
		}

		public decimal Increment
		{
			get
			{
				return m_increment;
			}
			set
			{
				m_increment = value;
			}
		}

		public int DecimalPlaces
		{
			get;
			set;
		}

		/// <summary>
		/// An explicit tooltip wins. Otherwise, when the last drawing clipped the text, the full
		/// value string is shown; for example, 12345.678 drawn in a cell too narrow for it becomes
		/// the tooltip.
		/// </summary>
		public override string ToolTipText
		{
			get
			{
				string tt = base.ToolTipText;
				if (EllipsisDisplayed && string.IsNullOrEmpty(tt))
				{
					return ValueAsString;
				}
				else
				{
					return tt;
				}
			}
			set
			{
				base.ToolTipText = value;
			}
		}

		protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
		{
			CyTableViewTextCell.CyTextInfo ti = new CyTableViewTextCell.CyTextInfo(g, ValueAsString, style, contentBounds);
			Color fclr = GetForeColor(style);
			using (SolidBrush brush = new SolidBrush(fclr))
			{
				_drawContents(g, ti.FormattedText, style.Font, brush, ti.FormattedBounds, ti.Format);
			}
			// The text counts as clipped when the measured text exceeds the formatted area in
			// either dimension; for example, text 80 wide in bounds 60 wide sets the flag.
			m_ellipsisDisplayed = ti.TextSize.Width > ti.FormattedBounds.Width || ti.TextSize.Height > ti.FormattedBounds.Height;
		}

		/// <summary>
		/// Hook for subclasses to change how the prepared text is painted.
		/// </summary>
		protected virtual void _drawContents(Graphics g, string text, Font font, SolidBrush brush, Rectangle bounds, StringFormat fmt)
		{
			g.DrawString(text, font, brush, bounds, fmt);
		}

		/// <summary>
		/// A value of -1 in either restriction means unlimited and becomes int.MaxValue before
		/// measuring.
		/// </summary>
		public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
		{
			int cWidth = widthRestriction == -1 ? int.MaxValue : widthRestriction;
			int cHeight = heightRestriction == -1 ? int.MaxValue : heightRestriction;
			Size availSize = new Size(cWidth, cHeight);
			Rectangle bounds = new Rectangle(ContentBounds.Location, availSize);
			CyTableViewTextCell.CyTextInfo ti = new CyTableViewTextCell.CyTextInfo(g, ValueAsString, style, bounds);
			return ti.PrefferedSize;
		}

		/// <summary>
		/// Keeps an open editor over the cell when the table lays out its cells again.
		/// </summary>
		protected internal override void SetContentBounds(int x, int y, int width, int height)
		{
			base.SetContentBounds(x, y, width, height);
			if (IsInEditMode)
			{
				((ICyTableViewEditingCell)this).PositionEditingControl();
			}
		}

		ICyTabelViewEditingControl ICyTableViewEditingCell.CreateEditingControl()
		{
			return CreateEditingControlImpl();
		}

		/// <summary>
		/// The editor gets the current value, range, increment and display options, and it fills
		/// its panel.
		/// </summary>
		protected virtual ICyTabelViewEditingControl CreateEditingControlImpl()
		{
			return new CyEditingNumericUpDown(OwningTable, ValueAsDecimal, MinValue, MaxValue, Increment)
			{
				ThousandsSeparator = UseThousandsSeperator,
				DecimalPlaces = DecimalPlaces,
				Hexadecimal = Hexadecimal,
				Dock = System.Windows.Forms.DockStyle.Fill
			};
		}

		bool ICyTableViewEditingCell.KeyEntersEditMode(KeyEventArgs e)
		{
			return KeyEntersEditModeImpl(e);
		}

		/// <summary>
		/// Delete does not open the editor; every other key does.
		/// </summary>
		protected virtual bool KeyEntersEditModeImpl(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
				return false;
			return true;
		}

		void ICyTableViewEditingCell.PositionEditingControl()
		{
			PositionEditingControlImpl();
		}

		/// <summary>
		/// The edit bounds are converted to table client coordinates and trimmed by the system
		/// border size. For example, (10, 20, 100, 24) with a 1x1 border gives a panel at (10, 20)
		/// that is 99x23. The 3-pixel left and top padding offsets the docked editor inside the
		/// panel.
		/// </summary>
		protected virtual void PositionEditingControlImpl()
		{
			Rectangle eBounds = OwningTable.RectangleToClient(EditBounds, CoordinateSystem);
			OwningTable.EditingPanel.Bounds = new Rectangle(
				eBounds.X,
				eBounds.Y,
				eBounds.Width - SystemInformation.BorderSize.Width,
				eBounds.Height - SystemInformation.BorderSize.Height
				);
			OwningTable.EditingPanel.Padding = new Padding(3, 3, 0, 0);
			OwningTable.EditingControl.EditingControl.Dock = DockStyle.Fill;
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
		/// Writes straight to the editor; its EditingControlFormattedValue setter decides which
		/// types it accepts.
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
		/// The editor claims every key, whatever keyData holds.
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

		protected class CyEditingNumericUpDown : CyNumericUpDown, ICyTabelViewEditingControl
		{
			/// <summary>
			/// Minimum and Maximum are set before Value so the initial value is checked against the
			/// cell's range; NumericUpDown throws when a value lies outside it. m_initializing
			/// stays true until the end, so these assignments do not mark the cell dirty.
			/// </summary>
			public CyEditingNumericUpDown(CyTableViewBase tableView, decimal initialValue, decimal minValue, decimal maxValue, decimal inc)
			{
				m_tableView = tableView;
				Minimum = minValue;
				Maximum = maxValue;
				UserMinimum = minValue;
				UserMaximum = maxValue;
				Increment = inc;
				Value = initialValue;
				m_initializing = false;
			}

			#region ICyTabelViewEditingControl Members

			public Control EditingControl
			{
				get
				{
					return this;
				}
			}

			/// <summary>
			/// No border, so the editor blends into the cell. Near and unknown alignments map to
			/// Left, Center to Center and Far to Right.
			/// </summary>
			public virtual void ApplyCellStyleToEditingControl(CyTableViewStyle style)
			{
				this.BackColor = style.BackColor;
				this.ForeColor = style.ForeColor;
				this.Font = style.Font;
				this.TextAlign = GetHorizontalAlignment(style.Alignment);
				this.BorderStyle = BorderStyle.None;
			}

			private HorizontalAlignment GetHorizontalAlignment(StringAlignment alignment)
			{
				switch (alignment)
				{
					case StringAlignment.Center:
						return HorizontalAlignment.Center;
					case StringAlignment.Far:
						return HorizontalAlignment.Right;
					case StringAlignment.Near:
					default:
						return HorizontalAlignment.Left;
				}

			}

			public void SelectAll()
			{
				this.Select(0, Text.Length);
			}

			public void PrepareEditingControlForEdit(bool selectAll)
			{
				if (selectAll)
				{
					SelectAll();
				}
			}

			public object EditingControlFormattedValue
			{
				get
				{
					return Value;
				}
				set
				{
					// The cast unboxes the value, so only a boxed decimal is accepted; any other
					// type, even a boxed int, throws InvalidCastException.
					Value = (decimal)value;
				}
			}

			#endregion

			/// <summary>
			/// Marks the current cell dirty only after construction and while the control is
			/// visible, so neither the initial value nor changes while hidden count as edits.
			/// </summary>
			protected override void OnTextChanged(EventArgs e)
			{
				if (!m_initializing && this.Visible)
				{
					m_tableView.NotifyCurrentCellDirty(true);
				}
				base.OnTextChanged(e);
			}

			/// <summary>
			/// Up and Down are not treated as input keys here; all other keys keep the base
			/// decision.
			/// </summary>
			protected override bool IsInputKey(Keys keyData)
			{
				switch (keyData)
				{
					case System.Windows.Forms.Keys.Up:
					case System.Windows.Forms.Keys.Down:
						return false;
					default:
						return base.IsInputKey(keyData);
				}
			}

			/// <summary>
			/// Return commits through the table's EndEdit, and Escape cancels and puts focus back
			/// on the table. Returning true stops further processing of those keys.
			/// </summary>
			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				switch (keyData)
				{
					case System.Windows.Forms.Keys.Return:
						m_tableView.EndEdit();
						return true;
					case System.Windows.Forms.Keys.Escape:
						m_tableView.CancelEdit();
						m_tableView.Focus();
						return true;
					default:
						return base.ProcessCmdKey(ref msg, keyData);
				}
			}

			private CyTableViewBase m_tableView;
			/// <summary>
			/// True from field initialization until the constructor finishes, which covers the base
			/// constructor and the range and value setup.
			/// </summary>
			private readonly bool m_initializing = true;
		}

		private bool m_ellipsisDisplayed;
		/// <summary>
		/// Step used by the editor's arrows; it defaults to 1.
		/// </summary>
		private decimal m_increment = 1;
	}
}
