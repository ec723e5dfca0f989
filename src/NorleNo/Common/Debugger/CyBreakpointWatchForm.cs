/*
 * Dialog that creates a variable watchpoint or replaces an existing one. The one-argument
 * constructor builds the controls, localizes their text and fills the access-type list; the
 * two-argument constructor then loads the existing watchpoint's variable and access type.
 * Keystrokes in the variable box pass through a filter. OK, or Enter, packs the inputs into a
 * watch-point info object and hands it to AddWatchpt, which removes the old watchpoint before
 * adding the new one through the backend wrapper. The dialog closes with OK only when that
 * succeeds.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    public partial class CyBreakpointWatchForm : CyDialog
    {
        /// <summary>
        /// Watchpoint being edited, or null when the dialog creates a new one. This decides how OK
        /// builds its info and whether AddWatchpt removes anything.
        /// </summary>
        CyBackendWrapper m_backendWrapper;
        CyWatchpoint m_bpt;

        #region Construction

        public CyBreakpointWatchForm(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;

            InitializeComponent();
            ExternalizeStrings();
            PopulateList();

            AddHelp("Debugger/Variable_Watchpoints.htm");

            // Hook up some validation handlers
            m_txtVariable.KeyPress += Address_KeyPress;
        }
        /// <summary>
        /// Edit mode. After the chained constructor has filled the list and selected its first
        /// item, the existing access type is selected only if the list contains it; otherwise the
        /// first item stays selected.
        /// </summary>
        public CyBreakpointWatchForm(CyWatchpoint bpt, CyBackendWrapper backendWrapper)
            : this(backendWrapper)
        {
            m_bpt = bpt;
            m_txtVariable.Text = bpt.Variable;

            if (m_cboBreakOn.Items.Contains(bpt.AccessType))
                m_cboBreakOn.SelectedItem = bpt.AccessType;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Mono names an enum value by any of its aliases, so the access types are shown in the
        /// dialog's own words.
        /// </summary>
        internal static void ShowWatchTypes(ComboBox box)
        {
            box.FormattingEnabled = true;
            // Items stay enum values, so the OK handler casts SelectedItem straight back to the
            // enum, and this handler only changes the text shown for each item. Values other than
            // the two matched cases show the access text.
            box.Format += (sender, e) =>
            {
                switch ((CyAutoDbgWatchType)e.ListItem)
                {
                    case CyAutoDbgWatchType.READ: e.Value = zalroviomsg.breakpoint_watch_read; break;
                    case CyAutoDbgWatchType.WRITE: e.Value = zalroviomsg.breakpoint_watch_write; break;
                    default: e.Value = zalroviomsg.breakpoint_watch_access; break;
                }
            };
        }

        /// <summary>
        /// The three access types are added as enum values, and the first one added, Write, is
        /// selected by default.
        /// </summary>
        private void PopulateList()
        {
            GarneZaPlugin.GetAppPlugin();
            // NOTE: These strings are not localized!

            m_cboBreakOn.Items.Add(CyAutoDbgWatchType.Write);
            m_cboBreakOn.Items.Add(CyAutoDbgWatchType.Read);
            m_cboBreakOn.Items.Add(CyAutoDbgWatchType.ReadWrite);
            ShowWatchTypes(m_cboBreakOn);

            if (m_cboBreakOn.Items.Count > 0)
                m_cboBreakOn.SelectedIndex = 0;
        }

        void ExternalizeStrings()
        {
            Text = zalroviomsg.breakpoint_watch_title;
            m_lblDesc.Text = zalroviomsg.breakpoint_watch_desc;
            m_lblVar.Text = zalroviomsg.breakpoint_watch_var;
            m_lblBreakOn.Text = zalroviomsg.breakpoint_watch_break_on;
            m_cancel_button.Text = zalrovioviewmsg.generic_menu_cancel;
            m_ok_button.Text = zalrovioviewmsg.generic_menu_ok;
        }

        /// <summary>
        /// Filters typing in the variable box. Control keys arrive as their control codes, the
        /// letter minus 64: for example 'Z' is 90, so Ctrl+Z arrives as 26. Backspace, Delete and
        /// Ctrl+Z or Ctrl+X pass unchanged, and ordinary characters are also left with Handled
        /// false.
        /// </summary>
        void Address_KeyPress(Object sender, KeyPressEventArgs args)
        {
            if ((args.KeyChar == '\b') || (args.KeyChar == 127) || (args.KeyChar == ('Z' - 64)) || (args.KeyChar == ('X' - 64)))
            {
                // Allow Backspace, Delete, Ctrl+Z, Ctrl+X
            }
            else if (args.KeyChar == ('C' - 64))
            {
                // Allow Ctrl+C
                return;
            }
            else if (args.KeyChar == ('V' - 64))
            {
                // Paste, so we do the same validation for each character.
                string oldText = m_txtVariable.Text;
                // A paste is replayed one character at a time through this same handler. If any
                // character comes back Handled, the text is reset to what it was before the paste
                // and the rest of the paste is dropped.
                string newText = CyInterfaceMgr.ClipboardGetText();
                for (int i = 0; i < newText.Length; i++)
                {
                    char newChar = newText[i];
                    KeyPressEventArgs arg = new KeyPressEventArgs(newChar);
                    Address_KeyPress(sender, arg);
                    if (arg.Handled)
                    {
                        m_txtVariable.Text = oldText;
                        break;

                    }
                    else
                    {
                        // Each accepted character replaces the current selection, and the caret is
                        // placed after it. For example, text "abcd" with SelectionStart 1,
                        // SelectionLength 2 and character 'x' gives "axd" with the caret at 2.
                        string startText = m_txtVariable.Text.Substring(0, m_txtVariable.SelectionStart) + newChar;
                        m_txtVariable.Text = startText + m_txtVariable.Text.Substring(m_txtVariable.SelectionStart + m_txtVariable.SelectionLength);
                        m_txtVariable.SelectionStart = startText.Length;
                    }
                }
                // The original Ctrl+V keystroke is marked handled because the text was already
                // inserted above.
                args.Handled = true;
                return;
            }
            else if ((args.KeyChar == '\r') || (args.KeyChar == '\n'))
            {
                // If enter is pressed, treat it like clicking OK
                m_ok_button_Click(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// When editing, the new info carries over the old watchpoint's temporary flag, hit count,
        /// condition and enabled state. A new watchpoint is built from only the variable and the
        /// access type.
        /// </summary>
        private void m_ok_button_Click(object sender, EventArgs e)
        {
            CyAutoDbgWatchType access = (CyAutoDbgWatchType)m_cboBreakOn.SelectedItem;
            
            CyAutoDbgWatchPtInfo info = null;
            if (m_bpt != null)
            {
                info = new CyAutoDbgWatchPtInfo(m_txtVariable.Text, access, true, m_bpt.Temporary, m_bpt.HitCount,
                    m_bpt.Condition, m_bpt.Enabled);
            }
            else
            {
                info = new CyAutoDbgWatchPtInfo(m_txtVariable.Text, access);
            }

            
            CyWatchpoint point;
            CyErr err = AddWatchpt(info, m_bpt, m_backendWrapper, out point);

            // On failure the error is reported and the dialog stays open with its inputs so they
            // can be corrected.
            if (err.IsNotOk)
            {
                dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, err.Message);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Does the work of removing a breakpoint (if one is given), and creating a watchpoint based on the given info
        /// </summary>
        internal static CyErr AddWatchpt(CyAutoDbgWatchPtInfo info, CyBreakpoint removeWatch, CyBackendWrapper backendWrapper, out CyWatchpoint watchPt)
        {
            // An empty or null variable name fails before anything is removed, so an edited
            // watchpoint survives a rejected entry.
            watchPt = null;
            if (string.IsNullOrEmpty(info.VariableName))
              return new CyErr(zalroviomsg.breakpoint_watch_invalid_value);

            CyErr err = CyErr.Ok;
            // Removal comes first, and if it fails the error is returned and no new watchpoint is
            // added.
            if (removeWatch != null)                // Remove if applicable
            {
                err = backendWrapper.RemoveBreakpoint(removeWatch);
                if (err.IsNotOk)
                    return err;
            }

            // watchPt is assigned before AddBreakpoint runs, so it holds the new object whatever
            // that call returns.
            watchPt = new CyWatchpoint(info);       // Add the watchpoint
            return backendWrapper.AddBreakpoint(watchPt);
        }

        #endregion
    }
}
