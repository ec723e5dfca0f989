/*
 * Declares shared table view options: flag sets for borders, cell states and edit triggers, plus
 * single choices for sizing, selection and sorting.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Toolkit.TableView_v1
{
    /// <summary>
    /// Sides combine bitwise, so Right | Bottom gives 6; no member uses the value 1.
    /// </summary>
    [Flags]
    public enum CyTableViewBorderSides
    {
        None = 0,
        Right = 2,
        Bottom = 4,
    }

    public enum CyErrorIconAlignment
    {
        Left,
        Right,
    }

    /// <summary>
    /// Each state is its own bit, so Selected | Visible is 0x30; None means no bit is set.
    /// </summary>
    [Flags]
    public enum CyTableViewStates
    {
        None = 0x0,
        AncestorCollapsed = 0x1,
        Displayed = 0x2,
        Frozen = 0x4,
        Readonly = 0x8,
        Selected = 0x10,
        Visible = 0x20,
        Resizable = 0x40,
        Reorderable = 0x80,
        Selectable = 0x100,
        IsPlaceholder = 0x200,
    }

    /// <summary>
    /// No member is zero, so a default value matches no named mode; OnEnter | OnF2 is 3.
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

    public enum CyTableViewSizeMode
    {
        AutoSizeAllCells,
        AutoSizeAllCellsExceptHeader,
        Fill,
        Fixed,
        AutoSizeAllCellsOrFill,
        AutoSizeAllCellsExceptHeaderOrFill,
    }

    public enum CyTableViewSelectionMode
    {
        Cell,
        Row,
        Column,
    }

    public enum CyTableViewSortDirection
    {
        None,
        Ascending,
        Descending,
    }
}
