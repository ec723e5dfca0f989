/*
 * Enums, delegates and interfaces shared by the table-view, tree-view and filter controls. They
 * cover sizing, editing, selection and sort settings, state and hit-test flags, and the contracts
 * for an editable cell and its editing control and for filterable, groupable and bindable data.
 * Several enums give a second name to an existing value. The [Flags] enums are built from single
 * bits, so members combine with | and are tested with &.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
	public enum CyColumnType
	{
		TextBox,
		ComboBox
	}

	public enum CyFilterHeaderType
	{
		TextBox,
		ComboBox,
		None
	}

	public enum CyNodeLabelEditResult
	{
		Cancel,
		Commit,
		CancelAndResumeEditing
	}

	/// <summary>
	/// No member uses bit 1, and Right | Bottom gives 6.
	/// </summary>
	[Flags]
	public enum CyTableViewBorderSides
	{
		None = 0,
		Right = 2,
		Bottom = 4
	}

	public delegate void CyTableViewButtonClickedDelegate( CyTableViewButtonCell cellClicked );

	public enum CyTableViewComboBoxDisplayStyle
	{
		Nothing,
		ComboBox,
		DropDown,
		// Other name in use: the value shown as plain text.
		Text = Nothing
	}

	/// <summary>
	/// There is no zero member, so a value of 0 enables no edit mode. OnEnter | OnDoubleClick is 5.
	/// </summary>
	[Flags]
	public enum CyTableViewEditModes
	{
		OnEnter = 1,
		OnF2 = 2,
		OnDoubleClick = 4,
		OnKeyStroke = 8,
		Programmatically = 16
	}

	public delegate void CyTableViewRadioButtonClickedDelegate( CyTableViewRadioButtonCell cellClicked );

	public enum CyTableViewSelectionMode
	{
		Cell,
		Row,
		Column
	}

	/// <summary>
	/// Members up to FixedSize are distinct values from 0 to 7, and the rest reuse Fill or
	/// AutoSizeAllCells. Five names share 0, so Enum.ToString on that value may return any one of
	/// them. Compare values, not names.
	/// </summary>
	public enum CyTableViewSizeMode
	{
		AutoSizeAllCells,
		AutoSizeAllCellsExceptHeader,
		Fill,
		Fixed,
		AutoSizeAllCellsOrFill,
		AutoSizeAllCellsExceptHeaderOrFill,
		AutoSizeBasedOnHeaders,
		// The width its header needs, at least MinWidth, not resized by the user.
		FixedSize,
		// Other name in use: the room left, at least MinWidth.
		FillWithMinSize = Fill,
		// Other names in use for sizing to the content of all cells.
		AutoSize = AutoSizeAllCells,
		AutoFit = AutoSizeAllCells,
		AllCells = AutoSizeAllCells,
		Auto = AutoSizeAllCells
	}

	public enum CyTableViewSortDirection
	{
		None,
		Ascending,
		Descending
	}

	/// <summary>
	/// Each state is its own bit from 1 to 512. An item that is both Visible and Selectable holds
	/// 32 + 256 = 288.
	/// </summary>
	[Flags]
	public enum CyTableViewStates
	{
		None = 0,
		AncestorCollapsed = 1,
		Displayed = 2,
		Frozen = 4,
		Readonly = 8,
		Selected = 16,
		Visible = 32,
		Resizable = 64,
		Reorderable = 128,
		Selectable = 256,
		IsPlaceholder = 512
	}

	[Flags]
	public enum CyTreeNodeStates
	{
		NONE = 0,
		Checked = 1,
		Default = 2,
		Focused = 4,
		Grayed = 8,
		Hot = 16,
		Indeterminate = 32,
		Marked = 64,
		Selected = 128,
		ShowKeyboardCues = 256
	}

	public enum CyTreeViewDrawMode
	{
		Normal,
		OwnerDraw,
		OwnerDrawAll
	}

	[Flags]
	public enum CyTreeViewHitTestLocations
	{
		None = 0,
		Image = 2,
		Label = 4,
		PlusMinus = 8,
		CheckBox = 16
	}

	public interface ICyBindableList<T> : IEnumerable<T>
	{
		event EventHandler<ListChangedEventArgs> ListChanged;
	}

	public interface ICyFilterDataSource
	{
		void ReplaceFilters( CyFilter filter );
		void AddFilter( CyFilter filter );
		void ClearFilters( string propertyName );
		void ClearAllFilters();
		int UnfilteredCount { get; }
		int FilteredCount { get; }
		IEnumerable<string> GetFilterOptions( string propertyName );
	}

	public interface ICyGroupDataSource
	{
		string GroupText( object groupMember );
	}

	public interface ICyRelativePathInfoProvider
	{
		bool CreateRelativeData { get; }
		string AnchorDir { get; }
	}

	public interface ICyTabelViewEditingControl
	{
		Control EditingControl { get; }
		void ApplyCellStyleToEditingControl( CyTableViewStyle style );
		void PrepareEditingControlForEdit( bool selectAll );
		object EditingControlFormattedValue { get; set; }
		void SelectAll();
		void Copy();
		bool CanCopy { get; }
		void Cut();
		bool CanCut { get; }
		void Paste();
		bool CanPaste { get; }
	}

	/// <summary>
	/// CreateEditingControl returns the matching ICyTabelViewEditingControl. KeyEntersEditMode sees
	/// the full KeyEventArgs, while EditingControlWantsKey gets only a Keys value with its modifier
	/// bits.
	/// </summary>
	public interface ICyTableViewEditingCell
	{
		ICyTabelViewEditingControl CreateEditingControl();
		bool KeyEntersEditMode( KeyEventArgs e );
		void PositionEditingControl();
		object CellEditValue { get; set; }
		bool EditingControlWantsKey( Keys keyData );
		void EditingControlShowing();
	}
}
