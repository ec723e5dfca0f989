/*
 * Dialog that shows a breakpoint's current hit count from the backend and lets the user edit its
 * hit-count condition or reset the count. The edited value reaches callers only through
 * HitCountCondition after OK. Reset changes the backend at once, whether or not the dialog is
 * later accepted.
 */
#region Using directives

using System;
using NorleNo.Common.Base.Controls;
#endregion

namespace NorleNo.Common.Debugger
{
    public partial class CyBreakpointHitCountForm : CyDialog
    {
        #region Member Variables

        private CyBreakpoint            m_breakPoint;
        private uint                m_currCount;
        private CyBackendWrapper  m_backendWrapper;
        #endregion

        #region Public Methods
        public CyBreakpointHitCountForm(CyBackendWrapper backendWrapper, CyBreakpoint breakpoint)
        {
            InitializeComponent();
            ExternalizeStrings();
            AddHelp("Debugger/Breakpoint_Hit_Count.htm");

            m_backendWrapper = backendWrapper;

            m_breakPoint = breakpoint;
            m_currCount = m_backendWrapper.GetBreakpointHitCount(breakpoint);
            HitCountCondition = m_breakPoint.HitCount;

            // ExternalizeStrings has already cleared the count label, so these assignments must
            // come after it.
            m_txtCount.Text = HitCountCondition.ToString();
            m_lblCount.Text = m_currCount.ToString();
        }

        public uint HitCountCondition
        {
            get;
            private set;
        }
        #endregion

        #region Event Handlers
        private void ExternalizeStrings()
        {
            Text = zalroviomsg.breakpoint_hitcount_title;
            m_lblCount.Text = string.Empty;
            m_lblCurrent.Text = zalroviomsg.breakpoint_hitcount_current;
            m_lblDesc.Text = zalroviomsg.breakpoint_hitcount_desc;
            m_lblHit.Text = zalroviomsg.breakpoint_hitcount_hit;
            m_btnCancel.Text = zalrovioviewmsg.generic_menu_cancel;
            m_btnOk.Text = zalrovioviewmsg.generic_menu_ok;
            m_btnReset.Text = zalroviomsg.breakpoint_hitcount_reset;
        }

        private void m_btnReset_Click(object sender, EventArgs e)
        {
            if (m_lblCount.Text != "0")
            {
                m_backendWrapper.RemoveBreakpoint(m_breakPoint);
                // The backend breakpoint is swapped for a clone, and this form refers to the clone
                // from then on; the label check skips the swap when the count already shows 0.
                m_breakPoint = (CyBreakpoint)m_breakPoint.Clone();
                m_backendWrapper.AddBreakpoint(m_breakPoint);
                m_lblCount.Text = "0";
            }
        }

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            uint count;
            // TryParse rejects empty text, a sign and anything above 4294967295, which the key
            // filter cannot stop for pasted text.
            if (!uint.TryParse(m_txtCount.Text, out count))
            {
                System.Windows.Forms.MessageBox.Show(zalroviomsg.breakpoint_hitcount_invalid, zalroviomsg.breakpoint_error, 
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }
            else
            {
                uint newCount = uint.Parse(m_txtCount.Text);
                HitCountCondition = newCount;
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
                return;
            }
        }

        private void m_txtCount_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Blocks printable ASCII other than digits: '5' (0x35) passes, while '-' (0x2D) and
            // 'a' (0x61) are swallowed. Control keys such as backspace (0x08) still pass. && binds
            // tighter than ||, so the two ranges are tested separately.
            if (e.KeyChar >= 0x20 && e.KeyChar <= 0x2f || e.KeyChar >= 0X3a && e.KeyChar <= 0x7e)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Member Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
