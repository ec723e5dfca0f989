using System;

namespace NorleNo.Common.Base.Controls {
    [Flags]
	public enum CyTreeNodeState {
		/// <summary>
		/// Is checked.
		/// </summary>
		Checked		 = 0x00000001,

		/// <summary>Can receive input focus (e.g, can be a controller).</summary>
		Default	     = 0x00000002,

		/// <summary>Has input focus (e.g,, is a controller).</summary>
		Focused	     = 0x00000004,

		/// <summary>Is grayed.</summary>
		Grayed	     = 0x00000008,

		/// <summary>Is hot (ready to be clicked).</summary>
		Hot		     = 0x00000010,

		/// <summary>Is indeterminate.</summary>
		Indeterminate   	 = 0x00000020,

		/// <summary>May be marked.</summary>
		Marked	     = 0x00000040,

		/// <summary>Is selected.</summary>
		Selected	     = 0x00000080,

		/// <summary>Should show keyboard cue (usually an underline).</summary>
		ShowKeyboardCues = 0x00000100,
	}
}
