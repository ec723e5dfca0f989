/*
 * Dialog that edits a breakpoint's condition expression as free text and exposes the result
 * through Condition after OK.
 */
#region Using directives

using System;

using NorleNo.Common.Base.Controls;
#endregion

namespace NorleNo.Common.Debugger
{
    public partial class CyBreakpointConditionForm : CyDialog
    {
        #region Member Variables
        string m_condition;
        #endregion

        #region Public Methods
        #region Constructors
        public CyBreakpointConditionForm(string condition)
        {
            InitializeComponent();
            ExternalizeStrings();
            AddHelp("Debugger/Breakpoint_Condition.htm");
            // Seeding m_condition here means Condition returns the original text if the dialog is
            // cancelled, since only OK overwrites it.
            m_txtCondition.Text = m_condition = condition;
        }
        #endregion

        public string Condition
        {
            get { return m_condition; }
        }
        #endregion

        #region Private Methods

        #region Event Handlers
        private void ExternalizeStrings()
        {
            Text = zalroviomsg.breakpoint_condition_title;
            m_lblDesc.Text = zalroviomsg.breakpoint_condition_desc;
            m_btnCancel.Text = zalrovioviewmsg.generic_menu_cancel;
            m_btnOk.Text = zalrovioviewmsg.generic_menu_ok;
        }

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            // Stores the trimmed text, so "  x > 3 " becomes "x > 3" and all-blank input becomes
            // an empty string.
            m_condition = m_txtCondition.Text.Trim();
            DialogResult = System.Windows.Forms.DialogResult.OK;
            base.Close();
        }
        #endregion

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
