/*
 * A dialog for creating or editing a file/line breakpoint. The constructor that takes an existing
 * breakpoint pre-fills both text boxes and keeps the breakpoint, so that OK can pass it to the
 * backend along with its condition, hit count, temporary and enabled settings. On OK the line and
 * the path are checked first, then `CyBackendWrapper.AddFileLineBreakpoint` is called. The dialog
 * closes with `DialogResult.OK` only when the backend reports success; any failure shows an error
 * and leaves the dialog open.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    public partial class CyBreakpointFileLineForm : CyDialog
    {
        /// <summary>
        /// Stays null when the dialog is opened for a new breakpoint; `m_btnOk_Click` uses this to
        /// choose default settings or copied ones.
        /// </summary>
        CyBackendWrapper m_backendWrapper;
        CyFileLineBreakpoint m_bpt;

        public CyBreakpointFileLineForm(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
            InitializeComponent();
            ExternalizeStrings();
            AddHelp("Debugger/File_Line_Breakpoint.htm");
        }

        /// <summary>
        /// Chains to the other constructor so the controls exist and their texts are set before the
        /// text boxes are filled from `bpt`.
        /// </summary>
        public CyBreakpointFileLineForm(CyFileLineBreakpoint bpt, CyBackendWrapper backendWrapper)
            : this(backendWrapper)
        {
            m_bpt = bpt;
            m_txtFile.Text = bpt.Filename;
            m_txtLine.Text = bpt.Line.ToString();
        }

        /// <summary>
        /// Replaces the texts set in `InitializeComponent` with strings from the message resources,
        /// so it must run after that call.
        /// </summary>
        void ExternalizeStrings()
        {
            Text = zalroviomsg.breakpoint_file_title;
            m_lblDesc.Text = zalroviomsg.breakpoint_file_desc;
            m_lblFile.Text = zalroviomsg.breakpoint_file_file;
            m_lblLine.Text = zalroviomsg.breakpoint_file_line;
            m_btnCancel.Text = zalrovioviewmsg.generic_menu_cancel;
            m_btnOk.Text = zalrovioviewmsg.generic_menu_ok;
        }

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            int lineNumber;
            // The KeyPress filter does not cover pasted text, so the line is parsed again here;
            // for example "0" or an empty box is rejected.
            if (!int.TryParse(m_txtLine.Text, out lineNumber) || lineNumber < 1)
            {
                // must be a positive, non-zero number
                dbg.BreakpointCreationError(CyApp.CurrentMsgMgr, zalroviomsg.breakpoint_file_invalid_line);
                return;
            }

            // Both failed checks return without closing, so the user can correct the input.
            if (!CyPathUtil.IsCanonical(m_txtFile.Text))
            {
                // must be a canonical name
                dbg.BreakpointCreationError(CyApp.CurrentMsgMgr, zalroviomsg.breakpoint_file_invalid_file);
                return;
            }

            CyAutoDbgFileBrkPtInfo fileBrkPtInfo = null;

            // An edit keeps the old breakpoint's condition, hit count, temporary and enabled
            // flags; only the file and line come from the text boxes.
            if (m_bpt != null)
            {
                // If there is a previous breakpoint, use its settings for conditions, etc.

                fileBrkPtInfo = new CyAutoDbgFileBrkPtInfo(m_txtFile.Text, (uint)lineNumber,
                    true,
                    m_bpt.Temporary, m_bpt.HitCount, m_bpt.Condition, m_bpt.Enabled);
            }
            else
            {
                // A new breakpoint is not temporary, has hit count 0 and an empty condition, and
                // starts enabled.
                fileBrkPtInfo = new CyAutoDbgFileBrkPtInfo(m_txtFile.Text, (uint)lineNumber,
                    true, false, 0u, string.Empty, true);
            }

            CyFileLineBreakpoint newbpt;
            // The old breakpoint (or null) goes to the backend together with the new settings.
            CyErr err = m_backendWrapper.AddFileLineBreakpoint(fileBrkPtInfo, m_bpt, out newbpt);
            if (err.IsNotOk)
            {
                // Backend errors are reported through the plugin's debug message manager, not
                // through `CyApp.CurrentMsgMgr` as the input errors are.
                dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, 
                    err.Message);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Blocks printable ASCII outside '0' to '9': for example '-' (0x2D) and 'a' are dropped,
        /// while '7' and control keys such as Backspace (0x08) pass through.
        /// </summary>
        private void m_txtLine_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only allow numbers in the line textbox
            if ((e.KeyChar >= ' ' && e.KeyChar <= '/') || (e.KeyChar >= ':' && e.KeyChar <= '~'))
            {
                e.Handled = true;
            }
        }

    }
}
