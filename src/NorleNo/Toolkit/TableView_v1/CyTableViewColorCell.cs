/*
 * Draws a table cell as a colour swatch, a drop-down button and base-cell text, and lets the user
 * pick the colour from a popup menu. The cell's Value holds a CyColorItem, and the Color and
 * IsColorUsed properties read and write through it. Mouse events set hot and pressed flags that
 * choose how the button is drawn. A click, or entering edit mode, builds a ContextMenuStrip with
 * optional no-colour and current-colour toggles, a palette picker and a "more colors" dialog, and
 * each choice writes back through Color and IsColorUsed. m_menuDisplayed makes the click that
 * dismisses an open menu not reopen it.
 */
using System;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Linq;

using NorleNo.Common.Base;
using JalvaLortripColorPicker = NorleNo.Common.Base.Controls.JalvaLortripColorPicker;
using CyColorEventArgs = NorleNo.Common.Base.Controls.CyColorEventArgs;

namespace NorleNo.Toolkit.TableView_v1
{
	[DebuggerDisplay( "Color={Color}" )]
	public class CyTableViewColorCell : CyTableViewTextCell
	{
		#region CyColorItem class

		/// <summary>
		/// Holds the cell's colour and whether it is in use. ToString returns an empty string while
		/// the colour is used or the item is Undefined, and the not-used text otherwise.
		/// </summary>
		class CyColorItem
		{
			public CyColorItem()
			{
				// Only this constructor sets Undefined; the three-argument constructor leaves it
				// false.
				Undefined = true;
			}
			public CyColorItem( Color color, bool isColorUsed, string notUsedText )
			{
				Color = color;
				IsColorUsed = isColorUsed;
				m_notUsedText = notUsedText;
			}
			private string m_notUsedText;
			public Color Color
			{
				get;
				set;
			}
			public bool IsColorUsed
			{
				get;
				set;
			}
			public bool Undefined
			{
				get;
				private set;
			}
			public override string ToString()
			{
				if ( IsColorUsed || Undefined )
					return string.Empty;
				else
					return m_notUsedText;
			}
		}
		#endregion

		/// <summary>
		/// The swatch is COLOR_SIZE square, with COLOR_PADDING added on every side for layout, so
		/// it takes a 20x20 slot.
		/// </summary>
		const int COLOR_SIZE = 16;
		const int COLOR_PADDING = 2;

		bool m_buttonHot = false;
		/// <summary>
		/// Set only by a left press while the button is hot, and cleared on mouse up or leave;
		/// together with m_buttonHot it selects the pressed look.
		/// </summary>
		bool m_leftMouseDownOnButton = false;
		string m_useNoColorSelectionText;
		/// <summary>
		/// Flips on every click. The menu's Closed handler clears it, except when an outside click
		/// closed the menu, because that click also reaches this cell and flips the flag itself.
		/// </summary>
		bool m_menuDisplayed = false;

		public CyTableViewColorCell( Color defaultColor )
			: this( defaultColor, string.Empty, string.Empty, false )
		{ }

		public CyTableViewColorCell( Color defaultColor, string noColorUsedText, string useNoColorSelectionText )
			: this( defaultColor, noColorUsedText, useNoColorSelectionText, true )
		{ }

		/// <summary>
		/// The public constructors differ only in showNoColorOption. The single-colour form passes
		/// empty texts and hides the no-colour items, and every cell starts with its colour in use.
		/// </summary>
		private CyTableViewColorCell( Color defaultColor, string noColorUsedText, string useNoColorSelectionText, bool showNoColorOption )
			: base( false )
		{
			Value = new CyColorItem( defaultColor, true, noColorUsedText );
			m_useNoColorSelectionText = useNoColorSelectionText;
			ShowNoColorOption = showNoColorOption;
		}

		System.Drawing.Color[] m_colors = JalvaLortripColorPicker.DefaultColors.ToArray();
		public System.Drawing.Color[] Colors
		{
			get { return m_colors; }
			set { m_colors = value; }
		}
		int m_columnCount = 8;
		public int ColorsColumnCount
		{
			get { return m_columnCount; }
			set { m_columnCount = value; }
		}

		/// <summary>
		/// Both this property and IsColorUsed require Value to be a CyColorItem, as the constructor
		/// sets it; any other Value makes val null. The setter writes the changed item back so the
		/// change goes through the Value setter.
		/// </summary>
		public Color Color
		{
			get
			{
				var val = Value as CyColorItem;
				return val.Color;
			}
			set
			{
				var val = Value as CyColorItem;
				val.Color = value;
				Value = val;
			}
		}
		public bool IsColorUsed
		{
			get
			{
				var val = Value as CyColorItem;
				return val.IsColorUsed;
			}
			set
			{
				var val = Value as CyColorItem;
				val.IsColorUsed = value;
				Value = val;
			}
		}
		public bool ShowNoColorOption
		{
			get;
			set;
		}

		/// <summary>
		/// Removes the 2-pixel padding again, so a 20x20 padded slot gives the 16x16 area that is
		/// filled and outlined.
		/// </summary>
		Rectangle GetColorDrawBounds( Rectangle paddedColorBounds )
		{
			var colorBounds = new Rectangle( paddedColorBounds.Location, paddedColorBounds.Size );
			colorBounds.Inflate( -2, -2 );
			return colorBounds;
		}
		/// <summary>
		/// Places the padded swatch, using CyBasic.CenterRectOnRect, within the content bounds
		/// minus the button strip. For example, a 100x20 content area in a row 20 high gets a
		/// button 11 wide, so the swatch is placed in the left 89 pixels.
		/// </summary>
		Rectangle GetPaddedColorBounds()
		{
			Rectangle contentBounds = ContentBounds;

			var colorBounds = new Rectangle( 0, 0, COLOR_SIZE, COLOR_SIZE );
			colorBounds.Inflate( COLOR_PADDING, COLOR_PADDING );

			Rectangle buttonBounds = CalcButtonBounds( contentBounds );
			Rectangle availableRect = new Rectangle( contentBounds.X, contentBounds.Y, contentBounds.Width - buttonBounds.Width, contentBounds.Height );

			Rectangle paddedColorBounds = CyBasic.CenterRectOnRect( colorBounds, availableRect );
			return paddedColorBounds;
		}
		protected override void DrawContents( Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style )
		{
			// Starts with the full content area; the swatch and button each take their width from
			// it before the base class draws the text.
			Rectangle remainingBounds = contentBounds;

			if ( IsColorUsed )
			{
				Rectangle paddedColorBounds = GetPaddedColorBounds();

				Rectangle colorBounds = GetColorDrawBounds( paddedColorBounds );

				using ( SolidBrush colorBrush = new SolidBrush( this.Color ) )
					g.FillRectangle( colorBrush, colorBounds );

				// The width and height are reduced by one because DrawRectangle draws one pixel
				// beyond the given size.
				g.DrawRectangle( Pens.Black, colorBounds.X, colorBounds.Y, colorBounds.Width-1, colorBounds.Height-1 );

				// The text area starts at the right edge of the padded swatch and keeps the rest
				// of the content width.
				remainingBounds = new Rectangle( paddedColorBounds.Right, contentBounds.Y, contentBounds.Width - ( paddedColorBounds.Right - contentBounds.X ), contentBounds.Height );
			}

			if ( !Readonly )
			{
				Rectangle buttonBounds = CalcButtonBounds( contentBounds );
				// Clipping to the content keeps the button inside the cell when the content is
				// narrower than the computed button.
				buttonBounds = Rectangle.Intersect( buttonBounds, contentBounds );

				remainingBounds.Width -= buttonBounds.Width;

				if ( ComboBoxRenderer.IsSupported )
				{
					ComboBoxState draw3dState = GetComboBoxState( style );
					ComboBoxRenderer.DrawDropDownButton( g, buttonBounds, draw3dState );
				}
				else
				{
					ButtonState drawState = GetButtonState( style );
					ControlPaint.DrawComboButton( g, buttonBounds, drawState );
				}
			}

			base.DrawContents( g, clipBounds, remainingBounds, style );
		}

		/// <summary>
		/// -1 in a restriction means unlimited, so the swatch and button widths are subtracted only
		/// from a real limit. They are added back to the measured text, and the height is raised to
		/// at least the 20-pixel swatch slot.
		/// </summary>
		public override Size GetPrefferedContentSize( System.Drawing.Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style )
		{
			Size colorSize = GetPaddedColorBounds().Size;
			int availableWidth = widthRestriction;

			//we cannot ask for a width < 0, -1 means grab as much as possible
			if ( IsColorUsed && availableWidth != -1 )
				availableWidth -= colorSize.Width;

			Rectangle buttonBounds = CalcButtonBounds( ContentBounds );
			if ( !Readonly && availableWidth != -1 )
				availableWidth -= buttonBounds.Width;

			Size textSize = base.GetPrefferedContentSize( g, availableWidth, heightRestriction, style );

			if ( !Readonly )
				textSize.Width += buttonBounds.Width;

			if ( IsColorUsed )
			{
				textSize.Width += colorSize.Width;
				textSize.Height = Math.Max( textSize.Height, colorSize.Height );
			}

			return textSize;
		}
		/// <summary>
		/// Narrows the base edit area by the button width so the button stays uncovered.
		/// </summary>
		protected override Rectangle EditBounds
		{
			get
			{
				Rectangle rect = base.EditBounds;
				Rectangle buttonBounds = CalcButtonBounds( ContentBounds );
				return new Rectangle( rect.X, rect.Y, rect.Width - buttonBounds.Width, rect.Height );
			}
		}

		private ComboBoxState GetComboBoxState( CyTableViewStyle style )
		{
			ComboBoxState draw3dState;
			if ( style.ShowDisabledOnReadonly && Readonly )
			{
				draw3dState = ComboBoxState.Disabled;
			}
			else if ( !Readonly && m_buttonHot )
			{
				if ( m_leftMouseDownOnButton )
					draw3dState = ComboBoxState.Pressed;
				else
					draw3dState = ComboBoxState.Hot;
			}
			else
			{
				draw3dState = ComboBoxState.Normal;
			}
			return draw3dState;
		}
		/// <summary>
		/// ButtonState has no hot value, so a hot button that is not pressed draws as Normal here,
		/// unlike the Hot state used with ComboBoxRenderer.
		/// </summary>
		private ButtonState GetButtonState( CyTableViewStyle style )
		{
			ButtonState drawState;
			if ( style.ShowDisabledOnReadonly && Readonly )
			{
				drawState = ButtonState.Inactive;
			}
			else if ( !Readonly && m_buttonHot )
			{
				if ( m_leftMouseDownOnButton )
					drawState = ButtonState.Pushed;
				else
					drawState = ButtonState.Normal;
			}
			else
			{
				drawState = ButtonState.Normal;
			}
			return drawState;
		}

		/// <summary>
		/// The button width is the row height divided by 1.5 and truncated: a row 20 high gives 13,
		/// and the drawn rectangle is 2 narrower (11) and starts 12 pixels left of the right edge.
		/// A read-only cell gets a zero-width rectangle at the right edge, so subtracting its width
		/// changes nothing.
		/// </summary>
		Rectangle CalcButtonBounds( Rectangle contentBounds )
		{
			if ( !Readonly )
			{
				int height = OwningRow != null ? OwningRow.Height : CyTableViewRow.DefaultHeight;
				int buttonWidth = (int)( height / 1.5 );
				Rectangle buttonBounds = new Rectangle( contentBounds.Right - ( buttonWidth - 1 ), contentBounds.Y, buttonWidth - 2, contentBounds.Height - 1 );
				return buttonBounds;
			}
			else
				return new Rectangle( contentBounds.Right, contentBounds.Y, 0, contentBounds.Height - 1 );
		}

		protected override void OnMouseMove( CyTableViewMouseEventArgs e )
		{
			if ( !Readonly )
			{
				// Mouse locations come in table client coordinates and are converted into this
				// cell's coordinate system before the test against the button rectangle.
				Point pt = OwningTable.PointFromClient( e.Location, CoordinateSystem );

				Rectangle buttonBounds = CalcButtonBounds( ContentBounds );

				bool hot = buttonBounds.Contains( pt );

				// Repaints only when the hot state actually changes, not on every move.
				if ( hot != m_buttonHot )
				{
					m_buttonHot = hot;
					OwningTable.Invalidate( this );
				}
			}
			base.OnMouseMove( e );
		}
		protected override void OnMouseClick( CyTableViewMouseEventArgs e )
		{
			if ( !Readonly && !m_menuDisplayed )
				DisplayColorMenu();
			m_menuDisplayed = !m_menuDisplayed;

			base.OnMouseClick( e );
		}
		/// <summary>
		/// Builds a new menu each time it opens. The menu and the current-colour image are disposed
		/// after it closes.
		/// </summary>
		private void DisplayColorMenu()
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.ShowImageMargin = false;

			Bitmap colorImage = null;
			// The two toggle buttons show the current no-colour and colour-used state, followed by
			// a separator before the palette.
			if ( ShowNoColorOption )
			{
				ToolStripButton useNoColorButton = new ToolStripButton( m_useNoColorSelectionText, null, UseNoColorClicked );
				useNoColorButton.Checked = !IsColorUsed;
				useNoColorButton.CheckOnClick = true;
				menu.Items.Add( useNoColorButton );

				colorImage = JalvaLortripColorPicker.CreateColorImage( Color );
				ToolStripButton useCurrentColorButton = new ToolStripButton( JalvaLortripColorPicker.ColorToString( Color ), colorImage, ColorClicked );
				useCurrentColorButton.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
				useCurrentColorButton.Checked = IsColorUsed;
				useCurrentColorButton.CheckOnClick = true;
				menu.Items.Add( useCurrentColorButton );

				menu.Items.Add( new ToolStripSeparator() );
			}

			JalvaLortripColorPicker picker = new JalvaLortripColorPicker( ColorPickerClicked, Colors, ColorsColumnCount );
			// The palette marks the current colour only while a colour is in use.
			if ( IsColorUsed )
				picker.Check( Color );
			menu.Items.Add( picker );

			menu.Items.Add( new ToolStripSeparator() );

			ToolStripButton button = new ToolStripButton( Resource1.MoreColors, null, MoreColorsClicked );
			menu.Items.Add( button );

			Rectangle clientBounds = ClientBounds();

			//When the menu opens, the focus is usually in the child item (mouse over)
			//this causes the parent not to receive the deactivate event
			//and hence not to close.  We check for this the instant the menu is opened.
			menu.Opened += new EventHandler( menu_Opened );
			menu.Closed += delegate( object closedSender, ToolStripDropDownClosedEventArgs closedArgs )
			{
				// A click outside the menu is also seen by the cell, which flips the flag itself.
				if ( closedArgs.CloseReason != ToolStripDropDownCloseReason.AppClicked )
					m_menuDisplayed = false;
				// Disposal is posted through BeginInvoke so the menu is not disposed while it is
				// still raising its own Closed event.
				OwningTable.BeginInvoke( new MethodInvoker( delegate
				{
					menu.Dispose();
					if ( colorImage != null )
						colorImage.Dispose();
				} ) );
			};

			// Opens at the cell's bottom-right corner and extends below and to the left, so it
			// lines up with the drop-down button.
			menu.Show( OwningTable, new Point( clientBounds.Right, clientBounds.Bottom ), ToolStripDropDownDirection.BelowLeft );
		}

		void menu_Opened( object sender, EventArgs e )
		{
			//we just want to execute this logic first time opened.
			//if we wait too long the i may click and the focus might be
			//in the child item from that and again not trigger the close.
			var menuStrip = sender as ContextMenuStrip;
			// Unsubscribes itself so the focus step runs only on the first opening.
			menuStrip.Opened -= menu_Opened;

			menuStrip.Focus();
		}

		void UseNoColorClicked( object sender, EventArgs e )
		{
			// Each menu handler calls CancelEdit before changing the cell, which ends any edit
			// session started through CreateEditingControlImpl.
			OwningTable.CancelEdit();
			IsColorUsed = false;
		}

		void ColorClicked( object sender, EventArgs e )
		{
			OwningTable.CancelEdit();
			IsColorUsed = true;
		}
		void ColorPickerClicked( object sender, CyColorEventArgs e )
		{
			OwningTable.CancelEdit();
			// Wraps both property changes in one suspend and resume pair on the table's bounds
			// updates.
			OwningTable.SuspendBoundsUpdates();
			Color = e.Color;
			IsColorUsed = true;
			OwningTable.ResumeBoundsUpdates();
		}
		void MoreColorsClicked( object sender, EventArgs e )
		{
			using ( ColorDialog dlg = new ColorDialog() )
			{
				dlg.Color = Color;
				dlg.FullOpen = true;
				// Only OK applies the picked colour; Cancel leaves the cell unchanged. The dialog
				// starts at the current colour.
				if ( dlg.ShowDialog( OwningTable ) == DialogResult.OK )
				{
					OwningTable.CancelEdit();
					Color = dlg.Color;
					IsColorUsed = true;
				}
			}
		}
		protected override void OnMouseLeave()
		{
			if ( m_buttonHot ||
			m_leftMouseDownOnButton )
			{
				m_buttonHot = false;
				m_leftMouseDownOnButton = false;
				// OwningTable is checked here, unlike in the other mouse handlers.
				if ( OwningTable != null )
					OwningTable.Invalidate( this );
			}

			base.OnMouseLeave();
		}
		protected override void OnMouseDown( CyTableViewMouseEventArgs e )
		{
			if ( m_buttonHot &&
				e.Button == MouseButtons.Left )
			{
				m_leftMouseDownOnButton = true;
				OwningTable.Invalidate( this );
			}

			base.OnMouseDown( e );
		}
		protected override void OnMouseUp( CyTableViewMouseEventArgs e )
		{
			if ( m_leftMouseDownOnButton )
			{
				m_leftMouseDownOnButton = false;
				OwningTable.Invalidate( this );
			}

			base.OnMouseUp( e );
		}

		/// <summary>
		/// The cell has no editing control: CreateEditingControlImpl opens the colour menu and
		/// returns null, keys never start editing, and the edit value is just the current Value.
		/// </summary>
		protected override void EditingControlShowingImpl()
		{ }
		protected override bool EditingControlWantsKeyImpl()
		{
			return false;
		}
		protected override ICyTabelViewEditingControl CreateEditingControlImpl()
		{
			DisplayColorMenu();
			return null;
		}
		protected override bool KeyEntersEditModeImpl( KeyEventArgs e )
		{
			return false;
		}
		protected override void PositionEditingControlImpl()
		{ }
		protected override object GetCellEditValueImpl()
		{
			return Value;
		}
		protected override void SetCellEditValueImpl( object value )
		{ }
	}
}
