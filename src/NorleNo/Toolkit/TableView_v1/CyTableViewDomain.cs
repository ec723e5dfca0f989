/*
 * Two bit-flag enums: one lists the ways editing of a table view can begin, the other lists state
 * bits a table view element can carry in any combination.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using NorleNo.Extensions.Gde;
using NorleNo.Extensions.Common;

namespace NorleNo.Toolkit.TableView_v1
{
    #region CyTableViewEditMode

    /// <summary>
    /// Each trigger is its own bit, so OnEnter | OnF2 gives 3 and turns on both.
    /// </summary>
    [Flags]
    public enum CyTableViewEditMode
    {
        OnEnter = 1,
        OnF2 = 2,
        OnDoubleClick = 4,
        OnKeyStroke = 8,
        Programmatically = 16
    }

    #endregion

    #region CyTableViewState

    [Flags]
    public enum CyTableViewState
    {
        /// <summary>
        /// None is zero and sets no bit, so it means no state is present.
        /// </summary>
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
        IsPlaceholder = 512,
    }

    #endregion
}
