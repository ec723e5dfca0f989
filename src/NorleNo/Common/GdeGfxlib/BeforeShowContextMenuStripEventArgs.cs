using System;
using System.Windows.Forms;

namespace NorleNo.Common.GdeGfxlib {
	/// <summary>
	/// Provides a way of populating a Context menu before it is shown.
	/// </summary>
	public class BeforeShowContextMenuStripEventArgs : EventArgs {
		/// <summary>
		/// Handlers may add items to this strip before it is shown.
		/// </summary>
		private ContextMenuStrip m_strip;
		public BeforeShowContextMenuStripEventArgs(ContextMenuStrip strip)
		{
			m_strip = strip;
		}

		/// <summary>
		/// <para>
		/// SRS: 50276:SB0150  Specifies the shortcut menu associated with the registered control.
		/// </para>
		/// </summary>
		public ContextMenuStrip ContextMenuStrip {
			get {
				return m_strip;
			}
		}
	}
}
