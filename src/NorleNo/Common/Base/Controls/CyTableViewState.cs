using System;

namespace NorleNo.Common.Base.Controls {
    [Flags]
	public enum CyTableViewState {
        /// <summary>
        /// None has no bits, so HasFlag(None) is always true; test for it with equality instead.
        /// </summary>
        None = 0,
		Readonly = 0x08,
		Selected = 0x10,
		Visible = 0x20,
        Resizable = 0x40,
        Reorderable = 0x80,
        Selectable = 0x100,
        IsPlaceholder = 0x200,

        /// <summary>Ancestor is collapsed.</summary>
		AncestorCollapsed = 0x1,

        /// <summary>Row is fully displayed (not scrolled up or down).</summary>
		Displayed = 0x2,

        /// <summary>Row is frozen and won't scroll.</summary>
		Frozen = 0x4,
	}
}
