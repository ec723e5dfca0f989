/*
 * Generic table cell that shows a value from its Items list as text, optionally with a drop-down
 * arrow, and edits it through a nested ComboBox. The text comes from ValueAsString, which reads
 * the property named by DisplayMember by reflection or falls back to the value's ToString.
 * Drawing, preferred sizing and mouse hit-testing share CalcButtonBounds, which reserves the arrow
 * area at the right edge. The mouse handlers track hover and left-press on that area; these flags
 * choose the button's drawn state and make the list drop down when an edit starts from a press on
 * the arrow. CreateEditingControl copies the items and settings into a CyEditingComboBox. That
 * control reports dirty state, commits or ends the edit through the table, and handles Enter and
 * Escape.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Reflection;

namespace NorleNo.Toolkit.TableView_v1
{
	[DebuggerDisplay("ValueAsString={ValueAsString}")]
	public class CyTableViewComboBoxCell<T> : CyTableViewCell, ICyTableViewEditingCell
		where T : class
	{
		#region Fields

		/// <summary>
		/// The item list is exposed directly through Items; changes reach an open editor only
		/// through UpdateItemsOnEditingControl. The ellipsis flag is recomputed on every draw, and
		/// Color.Empty for the fore color means the style's color is used.
		/// </summary>
		private List<T> m_items;
		private bool m_ellipsisDisplayed;
		private Color m_selectedItemForecolor;

		#endregion
		#region Constructors

		public CyTableViewComboBoxCell(bool spansAllColumns)
			: base(spansAllColumns)
		{
			m_items = new List<T>();
			DisplayMember = String.Empty;
			m_selectedItemForecolor = Color.Empty;
			// Defaults: arrow shown, a select-only list, no autocomplete, and selecting an item
			// commits rather than ends the edit.
			DisplayStyle = CyTableViewComboBoxDisplayStyle.DropDown;
			DropDownWidth = 100;
			MaxDropDownItems = 10;
			DropDownStyle = ComboBoxStyle.DropDownList;
			AutoCompleteMode = AutoCompleteMode.None;
			AutoCompleteSource = AutoCompleteSource.None;
			AutoCompleteCustomSource = null;
			AutoEndEditOnUserChangedSelection = false;
		}

		#endregion
		#region Mapped Properties

		/// <summary>
		/// Empty means the whole value's ToString is shown; otherwise this names a public property
		/// looked up on the value's runtime type.
		/// </summary>
		public string DisplayMember
		{ get; set; }

		public CyTableViewComboBoxDisplayStyle DisplayStyle
		{ get; set; }

		public int DropDownWidth
		{ get; set; }

		public int MaxDropDownItems
		{ get; set; }

		public ComboBoxStyle DropDownStyle
		{ get; set; }

		public AutoCompleteSource AutoCompleteSource
		{ get; set; }

		public AutoCompleteMode AutoCompleteMode
		{ get; set; }

		public AutoCompleteStringCollection AutoCompleteCustomSource
		{ get; set; }

		/// <summary>
		/// Passed to the editing control; when true, a user selection ends the edit instead of only
		/// committing it.
		/// </summary>
		public bool AutoEndEditOnUserChangedSelection
		{ get; set; }

		#endregion
		#region Properties

		/// <summary>
		/// Reflects the last draw only, so it is false until the cell has been painted.
		/// </summary>
		public bool EllipsisDisplayed
		{
			get
			{
				return m_ellipsisDisplayed;
			}
		}

		public Color SelectedItemForeColor
		{
			get { return m_selectedItemForecolor; }
			set { m_selectedItemForecolor = value; }
		}

		#endregion
		#region CyTableViewCell Overrides

		public override string ToolTipText
		{
			get
			{
				string baseTip = base.ToolTipText;
				// When text was truncated and no tooltip was set explicitly, the full value text
				// is shown as the tooltip.
				if (this.EllipsisDisplayed && string.IsNullOrEmpty(baseTip))
				{
					return ValueAsString;
				}
				else
				{
					return baseTip;
				}
			}
			set
			{
				base.ToolTipText = value;
			}
		}

		#endregion
		#region Items

		/// <summary>
		/// Gets the items will will be displayed when the control is dropped down.
		/// </summary>
		public List<T> Items
		{
			get
			{
				return m_items;
			}
		}

		/// <summary>
		/// Updates the items shown when the editing control is dropped down to match with the table cell's Items collection.
		/// </summary>
		public void UpdateItemsOnEditingControl()
		{
			if (this.IsInEditMode)
			{
				// Assumes the table's current editing control is a CyEditingComboBox. The
				// selection is saved first because clearing the items loses it.
				CyEditingComboBox editingControl = (OwningTable.EditingControl as CyEditingComboBox);

				object selItem = editingControl.SelectedItem;

				/// repopulate the editing control items to have the same
				/// items as the table cells items
				editingControl.Items.Clear();
				foreach (object item in this.Items)
				{
					editingControl.Items.Add(item);
				}

				/// restore the selected item
				editingControl.SelectedItem = selItem;
			}
		}

		#endregion
		#region Style

		/// <summary>
		/// Updates the style applied to the editing control when editing.  Note, this
		/// function must be called from a single location in the derived class.  The typical
		/// location is in the overriden property called InheritedStyle.
		/// </summary>
		public void UpdateStyleOnEditingControl()
		{
			if (IsInEditMode)
			{
				// Pushes the inherited back color, fore color and font onto the open combo box;
				// nothing happens outside edit mode.
				CyEditingComboBox editingControl = (OwningTable.EditingControl as CyEditingComboBox);
				editingControl.ApplyCellStyleToEditingControl(InheritedStyle);
			}
		}

		#endregion
		#region ValueAsString

		public string ValueAsString
		{
			get
			{
				object selectedValue = null;
				// Example: with DisplayMember "Name" and a value whose Name property returns
				// "Red", the result is "Red"; a missing property or a null Value gives null rather
				// than an empty string.
				if (String.IsNullOrEmpty(DisplayMember))
				{
					// Just display the entire value
					selectedValue = Value;
				}
				else
				{
					if (Value != null)
					{
						Type itemType = Value.GetType();
						PropertyInfo propInfo = itemType.GetProperty(DisplayMember);

						selectedValue = (propInfo == null) ? null : propInfo.GetValue(Value, null);
					}
				}

				return selectedValue == null ? null : selectedValue.ToString();
			}
		}

		public T SelectedItem
		{
			// The as-cast yields null when Value holds something that is not a T.
			get { return this.Value as T; }
			set { this.Value = value; }
		}

		#endregion
		#region Drawing

		protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
		{

			Rectangle textBounds = contentBounds;

			/// Draw the arrow button and make the size of text area to fit around
			/// this button. This button is the only change between the different 
			/// styles of this control, but changing the text area, so all other
			/// functionality does not change.
			switch (DisplayStyle)
			{
				case CyTableViewComboBoxDisplayStyle.ComboBox:
				case CyTableViewComboBoxDisplayStyle.DropDown:

					// The button is clipped to the content area so a narrow cell never paints
					// outside it, and the text area shrinks by the clipped width.
					Rectangle buttonBounds = CalcButtonBounds(contentBounds);
					buttonBounds = Rectangle.Intersect(buttonBounds, contentBounds);
					textBounds.Width -= buttonBounds.Width;
					// The themed renderer is used when visual styles are available; otherwise the
					// classic ControlPaint button is drawn.
					if (ComboBoxRenderer.IsSupported)
					{
						ComboBoxState state = GetComboBoxState(style);
						ComboBoxRenderer.DrawDropDownButton(g, buttonBounds, state);
					}
					else
					{
						ButtonState state = GetButtonState(style);
						ControlPaint.DrawComboButton(g, buttonBounds, state);
					}

					break;
				case CyTableViewComboBoxDisplayStyle.Nothing:
					// do nothing
					break;
			}

			// Draw the text value.
			string valueAsString = ValueAsString;
			CyTableViewTextCell.CyTextInfo cellTextInfo = new CyTableViewTextCell.CyTextInfo(g, valueAsString, style, textBounds);

			// An explicit SelectedItemForeColor wins over the style's fore color.
			Color cellForeColor = (SelectedItemForeColor != Color.Empty) ? SelectedItemForeColor : GetForeColor(style);

			using (SolidBrush textBrush = new SolidBrush(cellForeColor))
			{
				g.DrawString(cellTextInfo.FormattedText, style.Font, textBrush, cellTextInfo.FormattedBounds, cellTextInfo.Format);
			}

			// Truncation is judged against the text area left after the button, so the arrow
			// counts toward overflow.
			m_ellipsisDisplayed = cellTextInfo.TextSize.Width > textBounds.Width || cellTextInfo.TextSize.Height > textBounds.Height;
		}

		private ComboBoxState GetComboBoxState(CyTableViewStyle style)
		{
			ComboBoxState state;

			if (style.ShowDisabledOnReadonly && this.Readonly)
			{
				state = ComboBoxState.Disabled;
			}
			else if (!this.Readonly && m_buttonHot)
			{
				if (m_leftMouseDownOnButton)
				{
					state = ComboBoxState.Pressed;
				}
				else
				{
					state = ComboBoxState.Hot;
				}
			}
			else
			{
				state = ComboBoxState.Normal;
			}

			return state;
		}

		/// <summary>
		/// The classic button has no hot look: hover without a press still draws Normal, and only a
		/// press gives Pushed.
		/// </summary>
		private ButtonState GetButtonState(CyTableViewStyle style)
		{
			ButtonState state;
			if (style.ShowDisabledOnReadonly && this.Readonly)
			{
				state = ButtonState.Inactive;
			}
			else if (!this.Readonly && m_buttonHot)
			{
				if (m_leftMouseDownOnButton)
				{
					state = ButtonState.Pushed;
				}
				else
				{
					state = ButtonState.Normal;
				}
			}
			else
			{
				state = ButtonState.Normal;
			}

			return state;
		}

		#endregion
		#region Content Sizing

		public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
		{
			// A restriction of -1 means unlimited and becomes int.MaxValue before measuring.
			int maxContentWidth = widthRestriction == -1 ? int.MaxValue : widthRestriction;
			int maxContentHeight = heightRestriction == -1 ? int.MaxValue : heightRestriction;

			Size restriction = new Size(maxContentWidth, maxContentHeight);
			Rectangle restrictBounds = new Rectangle(ContentBounds.Location, restriction);

			string valueAsString = ValueAsString;
			CyTableViewTextCell.CyTextInfo cellTextInfo = new CyTableViewTextCell.CyTextInfo(g, valueAsString, style, restrictBounds);

			Size prefferedSize = cellTextInfo.PrefferedSize;

			/// Get the width of the button.
			switch (DisplayStyle)
			{
				case CyTableViewComboBoxDisplayStyle.ComboBox:
				case CyTableViewComboBoxDisplayStyle.DropDown:

					Rectangle buttonBounds = CalcButtonBounds(ContentBounds);

					// Unlike drawing, this uses the unclipped button; with a row default height of
					// H the button is H - 2 wide, so the width grows by H - 1.
					prefferedSize.Width += buttonBounds.Width + 1;
					break;
				case CyTableViewComboBoxDisplayStyle.Nothing:
					// do nothing
					break;
			}

			return prefferedSize;
		}

		#endregion
		#region CyTableViewCell Overrides

		protected internal override void SetContentBounds(int x, int y, int width, int height)
		{
			base.SetContentBounds(x, y, width, height);
			// Keeps the open editor aligned whenever the cell is re-laid-out during editing.
			if (IsInEditMode)
			{
				(this as ICyTableViewEditingCell).PositionEditingControl();
			}
		}

		#endregion
		#region ICyTableViewEditingCell Members

		public virtual ICyTabelViewEditingControl CreateEditingControl()
		{
			// The editor receives a snapshot array of the items plus the current value and text;
			// later changes to Items need UpdateItemsOnEditingControl.
			return new CyEditingComboBox(OwningTable, this.Items.ToArray(), this.Value, this.ValueAsString)
			{
				DisplayMember = DisplayMember,
				DropDownWidth = DropDownWidth,
				MaxDropDownItems = MaxDropDownItems,
				DropDownStyle = DropDownStyle,
				AutoCompleteMode = AutoCompleteMode,
				AutoCompleteSource = AutoCompleteSource,
				AutoCompleteCustomSource = AutoCompleteCustomSource,
				AutoEndEditOnUserChangedSelection = this.AutoEndEditOnUserChangedSelection
			};
		}

		bool ICyTableViewEditingCell.KeyEntersEditMode(KeyEventArgs e)
		{
			// Any key starts editing, including Delete.
			return true;
		}

		void ICyTableViewEditingCell.PositionEditingControl()
		{
			// EditBounds is converted to table client coordinates; with a cell border, the panel
			// is shrunk by the system border size, and the combo box is docked to fill it.
			Rectangle editBounds = OwningTable.RectangleToClient(EditBounds, this.CoordinateSystem);
			/// ComboBox has no border so compensate for the border in expanding the bounds.
			if (this.InheritedStyle.BorderStyle != ButtonBorderStyle.None)
			{
				OwningTable.EditingPanel.Bounds = new Rectangle(editBounds.X, editBounds.Y,
				editBounds.Width - SystemInformation.BorderSize.Width,
				editBounds.Height - SystemInformation.BorderSize.Height);
			}
			else
			{
				OwningTable.EditingPanel.Bounds = new Rectangle(editBounds.X, editBounds.Y,
				editBounds.Width, editBounds.Height);
			}

			OwningTable.EditingControl.EditingControl.Dock = DockStyle.Fill;
		}

		object ICyTableViewEditingCell.CellEditValue
		{
			get
			{
				// Passes straight through to the editor, which yields the selected item or, when
				// nothing is selected, the typed text.
				return OwningTable.EditingControl.EditingControlFormattedValue;
			}
			set
			{
				OwningTable.EditingControl.EditingControlFormattedValue = value;
			}
		}

		bool ICyTableViewEditingCell.EditingControlWantsKey(Keys keyData)
		{
			// Editable styles keep every key; a select-only list gives up only Delete; any other
			// style keeps none.
			switch (this.DropDownStyle)
			{
				case ComboBoxStyle.Simple:
				case ComboBoxStyle.DropDown:
					return true;
				case ComboBoxStyle.DropDownList:
					if (keyData == Keys.Delete)
					{
						return false;
					}
					else
					{
						return true;
					}
				default:
					return false;
			}
		}

		void ICyTableViewEditingCell.EditingControlShowing()
		{
			EditingControlShowing();
		}

		#endregion

		protected virtual void EditingControlShowing()
		{
			/// If the edit has started because the user clicked on the dropdown button,
			/// then make the editing control drop down.															-MS8.0/1744142 
			if (this.m_leftMouseDownOnButton && OwningTable.EditingControl != null)
			{
				CyEditingComboBox editingControl = (OwningTable.EditingControl.EditingControl as CyEditingComboBox);
				if (editingControl != null)
				{
					editingControl.DroppedDown = true;
				}
			}
		}

		#region IMouseEventHandler Members

		protected override void OnMouseMove(CyTableViewMouseEventArgs e)
		{
			// The client point is converted into the cell's coordinate system and tested against
			// the button clipped to ContentBounds, as drawn; the cell repaints only when the hover
			// state flips.
			Point p = OwningTable.PointFromClient(e.Location, CoordinateSystem);

			/// Determine if mouse is over arrow button.
			Rectangle buttonBounds = CalcButtonBounds(ContentBounds);
			buttonBounds = Rectangle.Intersect(buttonBounds, ContentBounds);
			bool isOverButton = buttonBounds.Contains(p);

			if (isOverButton != m_buttonHot)
			{
				m_buttonHot = isOverButton;
				OwningTable.Invalidate(this);
			}

			base.OnMouseMove(e);
		}

		protected override void OnMouseDown(CyTableViewMouseEventArgs e)
		{
			// A press counts only when it is the left button and the pointer is already over the
			// arrow.
			if (m_buttonHot)
			{
				if (e.Button == MouseButtons.Left)
				{
					m_leftMouseDownOnButton = true;
					OwningTable.Invalidate(this);
				}
			}

			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(CyTableViewMouseEventArgs e)
		{
			if (m_leftMouseDownOnButton)
			{
				m_leftMouseDownOnButton = false;
				OwningTable.Invalidate(this);
			}

			base.OnMouseUp(e);
		}

		protected override void OnMouseLeave()
		{
			// Leaving the cell clears both hover and press, so a drag out of the cell never leaves
			// the button drawn pressed.
			if (m_buttonHot || m_leftMouseDownOnButton)
			{
				m_buttonHot = false;
				m_leftMouseDownOnButton = false;
				if (OwningTable != null)
				{
					OwningTable.Invalidate(this);
				}
			}

			base.OnMouseLeave();
		}

		#endregion
		#region Display Style


		private Rectangle CalcButtonBounds(Rectangle contentBounds)
		{
			Rectangle buttonBounds;
			switch (DisplayStyle)
			{
				case CyTableViewComboBoxDisplayStyle.Nothing:
					buttonBounds = Rectangle.Empty;
					break;
				case CyTableViewComboBoxDisplayStyle.ComboBox:
				case CyTableViewComboBoxDisplayStyle.DropDown:
					// Example: with content X 0, width 100 and row default height H, the button
					// starts at 101 - H and is H - 2 wide, so it ends at 99, one pixel inside the
					// right edge, and is one pixel shorter than the content.
					buttonBounds = new Rectangle(contentBounds.Right - (CyTableViewRow.DefaultHeight - 1),
						contentBounds.Y, CyTableViewRow.DefaultHeight - 2,
						contentBounds.Height - 1);
					break;
				default:
					buttonBounds = Rectangle.Empty;
					break;
			}

			return buttonBounds;
		}

		#endregion
		#region Button State

		private bool m_buttonHot;
		private bool m_leftMouseDownOnButton;

		#endregion

		#region EditingComboBox

		/// <summary>
		/// ComboBox used as the cell's editor. It marks the current cell dirty on user changes, and
		/// commits, ends or cancels the edit through the table it was created with.
		/// </summary>
		protected class CyEditingComboBox : ComboBox, ICyTabelViewEditingControl
		{
			private CyTableViewBase m_tableView;
			/// <summary>
			/// m_prevText is the last text seen, to filter no-op text changes; m_prevIndex is the
			/// selection after the last committed change, which Enter compares against.
			/// </summary>
			private string m_prevText;
			private int m_prevIndex;

			public bool AutoCommitOnUserChangedSelection
			{ get; set; }

			public bool AutoEndEditOnUserChangedSelection
			{
				get;
				set;
			}

			/// <summary>
			/// Stays true through the constructor so the initial SelectedItem and Text assignments
			/// do not report the cell dirty.
			/// </summary>
			private readonly bool m_initializing = true;

			public CyEditingComboBox(CyTableViewBase tableView, object[] items, object initialSelectedItem, string initialText)
			{
				m_tableView = tableView;
				this.Items.AddRange(items);

				SelectedItem = initialSelectedItem;
				this.Text = initialText;

				// Set to true here, and CreateEditingControl does not change it, so user
				// selections commit unless a caller turns this off.
				AutoCommitOnUserChangedSelection = true;

				m_prevText = this.Text;
				m_prevIndex = this.SelectedIndex;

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

			public void ApplyCellStyleToEditingControl(CyTableViewStyle style)
			{
				BackColor = style.BackColor;
				ForeColor = style.ForeColor;
				Font = style.Font;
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
					// The selected item takes precedence, and text typed without a matching item
					// is returned as a string.
					if (this.SelectedItem != null)
						return this.SelectedItem;
					else
						return this.Text;
				}
				set
				{
					// Only the selection is set; the text follows whatever the ComboBox does for
					// that item.
					SelectedItem = value;
				}
			}

			#endregion

			protected override void OnSelectionChangeCommitted(EventArgs e)
			{
				// This event fires only for user selections, so programmatic changes never mark
				// the cell dirty or commit.
				if (!m_initializing && Visible)
				{
					m_tableView.NotifyCurrentCellDirty(true);
					if (AutoCommitOnUserChangedSelection)
					{
						if (AutoEndEditOnUserChangedSelection)
						{
							m_tableView.EndEdit();
						}
						else
						{
							m_tableView.CommitEdit();
						}
					}
				}

				base.OnSelectionChangeCommitted(e);
				// Recorded after the base call so Enter can tell whether the selection moved since
				// the last user commit.
				m_prevIndex = this.SelectedIndex;
			}

			protected override void OnTextChanged(EventArgs e)
			{
				// Dirty is reported only when the text really differs from the last seen value and
				// the control is visible.
				if (!m_initializing && m_prevText != this.Text && Visible)
				{
					m_tableView.NotifyCurrentCellDirty(true);
				}

				m_prevText = this.Text;

				base.OnTextChanged(e);
			}

			protected override bool IsInputKey(Keys keyData)
			{
				// Up and Down are treated as input keys while visible, so they are delivered to
				// the combo box instead of being preprocessed as dialog keys.
				if (keyData == Keys.Down)
				{
					return this.Visible;
				}
				if (keyData == Keys.Up)
				{
					return this.Visible;
				}

				return base.IsInputKey(keyData);
			}

			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				switch (keyData)
				{
					case Keys.Enter:
						/// we always end the edit when pressing Enter (even if the droplist is open).
						/// This corresponds to the expected/accepted interpretation on the part of the user.
						/// They most likely want the edit to end and not to hide the dropdown list.
						if (m_prevIndex != this.SelectedIndex)
						{
							m_tableView.NotifyCurrentCellDirty(true);
						}

						m_tableView.EndEdit();
						this.DroppedDown = false;
						return true;
					case Keys.Escape:
						// Escape discards the edit and returns focus to the table.
						m_tableView.CancelEdit();
						m_tableView.Focus();
						return true;
				}

				return base.ProcessCmdKey(ref msg, keyData);
			}

			/// <summary>
			/// The interface member forwards to ComboBox.SelectAll, the same call
			/// PrepareEditingControlForEdit makes.
			/// </summary>
			void ICyTabelViewEditingControl.SelectAll()
			{
				SelectAll();
			}
		}

		#endregion
	}

	/// <summary>
	/// Non-generic form whose items and values are plain objects.
	/// </summary>
	public class CyTableViewComboBoxCell : CyTableViewComboBoxCell<object>
	{
		public CyTableViewComboBoxCell(bool spansAllColumns) : base(spansAllColumns)
		{
		}
	}

}
