using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
	public class CyTextShapeEditBox : RichTextBox
	{
		#region Copy-Cut-Paste support
		public override ContextMenu ContextMenu
		{
			set
			{
				base.ContextMenu = value;
			}
			get
			{
				if (base.ContextMenu == null)
				{
					MenuItem miCut = new MenuItem(gfx.Cut, new EventHandler(CutClicked));
					MenuItem miCopy = new MenuItem(gfx.Copy, new EventHandler(CopyClicked));
					MenuItem miPaste = new MenuItem(gfx.Paste, new EventHandler(PasteClicked));
					ContextMenu cm = new ContextMenu();
					cm.MenuItems.Add(miCut);
					cm.MenuItems.Add(miCopy);
					cm.MenuItems.Add(miPaste);
					base.ContextMenu = cm;
				}
				return base.ContextMenu;
			}
		}

		void CutClicked(object sender, EventArgs e)
		{
			this.Cut();
		}

		void CopyClicked(object sender, EventArgs e)
		{
			this.Copy();
		}

		void PasteClicked(object sender, EventArgs e)
		{
			this.Paste();
		}
		#endregion


		public delegate bool CharValidator(char input);

		CharValidator m_charValidator;

		public CharValidator CharValidatorDelegate
		{
			get { return m_charValidator; }
			set { m_charValidator = value; }
		}

		/// <summary>
		/// The standard windows RICHTEXTBOX control will post a ding much to everyone's chagrin when it encounters a char that it doesn't 'like'.  It will
		/// likewise not input this character.  This overridden function gives us a chance to decide if we want the charCode back from the default WndProc
		/// </summary>
		protected override bool IsInputChar(char charCode)
		{
			if (m_charValidator == null)
				return base.IsInputChar(charCode);
			else
				return m_charValidator(charCode);
		}

		/// <summary>
		/// The standard windows RICHTEXTBOX control will post a ding when it encounters a char that it doesn't 'like'.  It will likewise
		/// not input this character.  This overridden function overrrides the default behavior, by returning true as if it handled the processing.
		/// This allows the third party not to fault and ding due to characters excluded by the m_charValidator that the used input.
		/// </summary>
		protected override bool ProcessDialogChar(char charCode)
		{
			if (m_charValidator == null)
				return base.ProcessDialogChar(charCode);
			else
				return true;
		}

		/// <summary>
		/// <para>
		/// SRS 50281:SB0887
		/// </para><para>
		/// 	This function, within CyTextShapeEditBox, overrides (or substitutes) the default behavior, whether handled or not.  It is invisible 
		/// to the containing form.  If the special key is supported we handle it, if not the default .NET behavior is invoked.
		/// </para>
		/// <para>
		/// At the moment, we're trying to trap a series of Non-HandleAble specified keys from being consumed, particularly the Enter key.
		/// </para>
		/// </summary>
		protected override bool ProcessCmdKey(ref Message m, Keys keyData)
		{
			switch (keyData)
			{
				// Enter goes to EnterPressed listeners first. Unless one sets Handled, the box
				// handles the key as normal.
				case (Keys.Return):
                    {
                        Debug.WriteLine("In ProcessCmdKey");
                        CyHandlableEventArgs args = new CyHandlableEventArgs();
                        OnEnterPressed(args);
                        if (args.Handled)
                            return true;
                    }
					break;

				case (System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Insert):
				case (System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control):
					// Paste keys with no text on the clipboard are consumed so nothing is
					// inserted.
					if (Clipboard.ContainsText() == false)
						// We ignore pasting if the clipboard doesn't contain anything pastable.
						return true;
					break;
			}

			return base.ProcessCmdKey(ref m, keyData);
		}

		const int WM_PASTE = 770;

		const int WM_MOUSEWHEEL = 0x20A;

		protected override void WndProc(ref Message m)
		{
			// Paste messages sent straight to the window are checked as well, since they skip
			// ProcessCmdKey.
			if (m.Msg == WM_PASTE)
			{
				if (Clipboard.ContainsText() == false)
					return;
			}
			else if (m.Msg == WM_MOUSEWHEEL && ModifierKeys == Keys.Control)
			{
				return;
			}

			base.WndProc(ref m);
		}

		private event EventHandler<CyHandlableEventArgs> m_enterPressed;
		private readonly Object m_lock = new Object();

		public event EventHandler<CyHandlableEventArgs> EnterPressed {
			add {
				lock (m_lock) {
					m_enterPressed += value;
				}
			}
			remove {
				lock (m_lock) {
					m_enterPressed -= value;
				}
			}
		}

		protected virtual void OnEnterPressed(CyHandlableEventArgs e) {
			CyBasic.RaiseEvent(this.m_enterPressed, this, e);
		}
	}
}
