using System;

namespace NorleNo.Common.Base.Controls {
    /// <summary>
    /// Describes how the CyTableView is handled in edit mode.
    /// </summary>
    [Flags]
	public enum CyTableViewEditMode {
        /// <summary>When enters a cell, automatically begins edit mode.</summary>
        OnEnter = 0x1,
        /// <summary>Pressing the F2 key begins edit mode</summary>
        OnF2 = 0x2,
        /// <summary>Double-clicking the mouse on a cell begins edit mode.</summary>
        OnDoubleClick = 0x4,
        /// <summary>
        /// Any key press that generates a character begins edit mode. For example, pressing 0, 9, #, +, or the letter P 
        /// would all begin edit mode. If none, just navigates up, down, left, right, without allowing editing.
        /// </summary>
        OnKeyStroke = 0x8,
        /// <summary>Edit mode can be started and stopped programmatically, but not by user action.</summary>
        Programmatically = 0x10
    }
}
