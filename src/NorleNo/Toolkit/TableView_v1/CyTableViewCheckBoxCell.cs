/*
 * Table cell that draws one check box glyph and stores its state as a boxed bool in Value. Drawing
 * picks a visual-style state from the readonly, hover, pressed and indeterminate flags. It also
 * records the glyph rectangle, which mouse hit-testing and preferred sizing reuse. Editing works
 * on a separate pending value: CreateEditingControl copies Checked into it without marking the
 * cell dirty and returns no control. Clicks on the glyph and the Enter key then flip that pending
 * value and commit it through the owning table.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using NorleNo.Common.Base;

namespace NorleNo.Toolkit.TableView_v1
{
	[DebuggerDisplay("Checked={Checked}")]
	public class CyTableViewCheckBoxCell : CyTableViewCell, ICyTableViewEditingCell
	{
		#region Constructors

		public CyTableViewCheckBoxCell(bool spansAllColumns)
			: this(spansAllColumns, false)
		{
		}

		/// <summary>
		/// Value receives a bool here, and Checked and DrawChecked unbox it, so Value must keep
		/// holding a bool for the life of the cell.
		/// </summary>
		public CyTableViewCheckBoxCell(bool spansAllColumns, bool isChecked)
			: base(spansAllColumns)
		{
			Value = isChecked;
			AutoCommitOnUserClick = true;
		}

		#endregion
		#region Properties

		/// <summary>
		/// Defaults to true from the constructor; when true, a click that toggles the pending value
		/// calls CommitEdit straight away, while Enter commits whether or not this is set.
		/// </summary>
		public bool AutoCommitOnUserClick
		{ get; set; }

		public bool CheckStateIndeterminate
		{
			get
			{
				return m_checkStateIndeterminate;
			}
			set
			{
				if (m_checkStateIndeterminate != value)
				{
					m_checkStateIndeterminate = value;
					// Only the switch into the indeterminate state writes Value (to true) and
					// repaints; clearing the flag here changes neither, which is why the Checked
					// setter clears it first and then assigns and invalidates itself.
					if (m_checkStateIndeterminate)
					{
						this.Value = value;
						if (OwningTable != null)
						{
							/// If we are just starting to display the check box in an indeterminate
							/// state, then invalidate the cell.
							OwningTable.Invalidate(this);
						}
					}
				}
			}
		}

		public bool Checked
		{
			get
			{
				// Unboxing throws if Value holds null or anything other than a bool.
				return ((Boolean)(this.Value));
			}
			set
			{
				// Clearing the mixed state first makes the assigned value visible instead of the
				// indeterminate glyph.
				this.CheckStateIndeterminate = false;
				Value = value;
				if (OwningTable != null)
				{
					/// If we are just starting to display the check box in an unchecked state, then
					/// invalidate the cell.
					OwningTable.Invalidate(this);
				}
			}
		}

		#endregion
		#region Drawing

		protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
		{
			CheckBoxState state;

			// Priority: readonly with ShowDisabledOnReadonly draws disabled; an editable cell
			// under the pointer draws pressed if the left press began on the glyph, else hot;
			// everything else, including readonly cells when the style does not show them
			// disabled, draws normal.
			if (style.ShowDisabledOnReadonly && Readonly)
			{
				state = GetDisabledState();
			}
			else if (!Readonly && m_hot)
			{
				if (m_mouseDownOn)
				{
					state = GetPressedState();
				}
				else
				{
					state = GetHotState();
				}
			}
			else
			{
				state = GetNormalState();
			}

			using (Graphics graphics = OwningTable.CreateGraphics())
			{
				// The glyph is centred in contentBounds, and the stored rectangle is what
				// UpdateCheckBoxHot hit-tests and GetPrefferedContentSize returns.
				Size glyphSize = CheckBoxRenderer.GetGlyphSize(graphics, state);
				m_glyphBounds = CyBasic.CenterRectOnRect(new Rectangle(Point.Empty, glyphSize), contentBounds);

				bool isCurrentCell = OwningTable != null ? OwningTable.CurrentCell == this : false;

				// The glyph is rendered into an off-screen bitmap, then copied unscaled into the
				// glyph rectangle clipped to contentBounds, so a cell narrower than the glyph
				// shows only the overlapping part; the current cell gets the focus cue.
				using (Bitmap checkImage = new Bitmap(glyphSize.Width, glyphSize.Height))
				{
					using (Graphics templateGraphics = Graphics.FromImage(checkImage))
					{
						CheckBoxRenderer.DrawCheckBox(templateGraphics, new Point(0, 0), Rectangle.Empty, string.Empty, style.Font, isCurrentCell, state);

						g.DrawImageUnscaledAndClipped(checkImage, Rectangle.Intersect(m_glyphBounds, contentBounds));
					}
				}
			}
		}

		private CheckBoxState GetNormalState()
		{
			CheckBoxState state;

			// Indeterminate outranks checked in all four state helpers; DrawChecked only decides
			// between checked and unchecked.
			if (CheckStateIndeterminate)
			{
				state = CheckBoxState.MixedNormal;
			}
			else if (DrawChecked)
			{
				state = CheckBoxState.CheckedNormal;
			}
			else
			{
				state = CheckBoxState.UncheckedNormal;
			}

			return state;
		}

		private CheckBoxState GetHotState()
		{
			CheckBoxState state;
			if (CheckStateIndeterminate)
			{
				state = CheckBoxState.MixedHot;
			}
			else if (DrawChecked)
			{
				state = CheckBoxState.CheckedHot;
			}
			else
			{
				state = CheckBoxState.UncheckedHot;
			}

			return state;
		}

		private CheckBoxState GetPressedState()
		{
			CheckBoxState state;
			if (CheckStateIndeterminate)
			{
				state = CheckBoxState.MixedPressed;
			}
			else if (DrawChecked)
			{
				state = CheckBoxState.CheckedPressed;
			}
			else
			{
				state = CheckBoxState.UncheckedPressed;
			}

			return state;
		}

		private CheckBoxState GetDisabledState()
		{
			CheckBoxState state;
			if (CheckStateIndeterminate)
			{
				state = CheckBoxState.MixedDisabled;
			}
			else if (DrawChecked)
			{
				state = CheckBoxState.CheckedDisabled;
			}
			else
			{
				state = CheckBoxState.UncheckedDisabled;
			}

			return state;
		}

		private bool DrawChecked
		{
			get
			{
				// While editing, the pending value is drawn, so a toggle shows before it is
				// committed.
				if (IsInEditMode)
					return (bool)(this as ICyTableViewEditingCell).CellEditValue;
				else
					return (bool)Value;
			}
		}

		#endregion
		#region Content Sizing

		public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
		{
			// Before the first draw the glyph rectangle is empty, so this returns 0 x 0.
			Size prefferedSize = m_glyphBounds.Size;

			return prefferedSize;
		}

		#endregion
		#region Mouse Support

		protected override void OnMouseEnter()
		{
			UpdateCheckBoxHot();
			base.OnMouseEnter();
		}

		protected override void OnMouseMove(CyTableViewMouseEventArgs e)
		{
			UpdateCheckBoxHot();
			base.OnMouseMove(e);
		}

		private void UpdateCheckBoxHot()
		{
			// Hit-testing uses the live screen mouse position rather than event arguments, after
			// converting the glyph rectangle to screen coordinates.
			Rectangle cellCheckBounds = OwningTable.RectangleToScreen(m_glyphBounds, this.CoordinateSystem);

			bool isMouseOverCheckBox = cellCheckBounds.Contains(Control.MousePosition);
			if (m_hot != isMouseOverCheckBox)
			{
				m_hot = isMouseOverCheckBox;
				/// Hot state changed, redraw the cell.
				if (Control.MouseButtons != MouseButtons.Left)
				{
					m_mouseDownOn = false;
				}

				OwningTable.Invalidate(this);
			}
		}

		protected override void OnMouseLeave()
		{
			if (m_hot == true)
			{
				m_hot = false;
				if (OwningTable != null)
				{
					/// Hot state changed, redraw the cell.
					OwningTable.Invalidate(this);
				}
			}

			base.OnMouseLeave();
		}

		protected override void OnMouseDown(CyTableViewMouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (m_mouseDownOn != m_hot)
				{
					// Records whether the left press began on the glyph; ProcessEnterKey ignores
					// this flag, but a click toggles only when it is set.
					m_mouseDownOn = m_hot;
					OwningTable.Invalidate(this);
				}
			}

			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(CyTableViewMouseEventArgs e)
		{
			if (m_mouseDownOn)
			{
				m_mouseDownOn = false;
				OwningTable.Invalidate(this);
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseClick(CyTableViewMouseEventArgs e)
		{
			if (IsInEditMode)
			{
				/// Toggle the value if the user has ended on the checkbox itself.
				if (m_hot && m_mouseDownOn)
				{
					m_mouseDownOn = false;
					EditValue = !EditValue;

					if (AutoCommitOnUserClick)
					{
						OwningTable.CommitEdit();
					}
				}
			}

			base.OnMouseClick(e);
		}

		protected internal override bool ProcessEnterKey(Keys keyData)
		{
			// Enter always toggles and commits during editing, regardless of
			// AutoCommitOnUserClick, and reports the key as handled.
			if (IsInEditMode)
			{
				EditValue = !EditValue;
				OwningTable.CommitEdit();

				return true;
			}

			return base.ProcessEnterKey(keyData);
		}

		/// <summary>
		/// Unboxes the pending value, which CreateEditingControl has set from Checked before any
		/// toggle can happen.
		/// </summary>
		private bool EditValue
		{
			get
			{
				return (bool)(this as ICyTableViewEditingCell).CellEditValue;
			}
			set
			{
				(this as ICyTableViewEditingCell).CellEditValue = value;
			}
		}

		#endregion
		#region ICyTableViewEditingCell Members

		/// <summary>
		/// The flag keeps the CellEditValue setter from reporting the cell dirty for this copy;
		/// null is returned because the check box is edited in place.
		/// </summary>
		ICyTabelViewEditingControl ICyTableViewEditingCell.CreateEditingControl()
		{
			/// This selects the current edit value to be the actual value.
			m_initializingEditing = true;
			EditValue = Checked;
			m_initializingEditing = false;
			return null;
		}

		bool ICyTableViewEditingCell.KeyEntersEditMode(KeyEventArgs e)
		{
			// Delete does not start editing; every other key does.
			if (e.KeyCode == Keys.Delete)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		void ICyTableViewEditingCell.PositionEditingControl()
		{
		}

		object ICyTableViewEditingCell.CellEditValue
		{
			get
			{
				return m_editingValue;
			}
			set
			{
				// Every assignment repaints when a table is attached, but only a non-initializing
				// assignment on a visible cell marks the current cell dirty.
				m_editingValue = value;
				if (OwningTable != null)
				{
					if (!this.m_initializingEditing && this.Visible)
					{
						OwningTable.NotifyCurrentCellDirty(true);
					}
					OwningTable.Invalidate(this);
				}
			}
		}

		bool ICyTableViewEditingCell.EditingControlWantsKey(Keys keyData)
		{
			// Only Return is claimed, matching the toggle in ProcessEnterKey.
			switch (keyData)
			{
				case Keys.Return:
					return true;
				default:
					return false;
			}
		}

		void ICyTableViewEditingCell.EditingControlShowing()
		{
			
		}

		#endregion
		#region Check Support

		/// <summary>
		/// m_glyphBounds is rewritten on each draw; m_hot tracks the pointer over the glyph;
		/// m_mouseDownOn marks a left press that began on it; m_editingValue is the pending boxed
		/// bool.
		/// </summary>
		private Rectangle m_glyphBounds;
		private bool m_hot;
		private object m_editingValue;
		private bool m_initializingEditing;
		private bool m_checkStateIndeterminate;
		private bool m_mouseDownOn;

		#endregion
	}
}
