/*
 * Lets the user enter a function name for a function breakpoint, either adding a new one or
 * editing an existing one. On OK it builds breakpoint info from the text box, keeping the edited
 * breakpoint's temporary flag, hit count, condition and enabled state, and passes it with the old
 * breakpoint to the backend wrapper. A backend error is reported and leaves the dialog open;
 * success sets DialogResult.OK and closes.
 */
using System;
using System.Windows.Forms;

using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    public partial class CyBreakpointFunctionForm : CyDialog
    {
        #region Fields

        private CyBackendWrapper m_backendWrapper;
        /// <summary>
        /// Null means add mode; when editing, it is passed to AddFunctionBreakpoint as the
        /// breakpoint being replaced.
        /// </summary>
        private CyFunctionBreakpoint m_bpt = null;

        #endregion

        public CyBreakpointFunctionForm(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
            InitializeComponent();
            // Must follow InitializeComponent, because it replaces the designer's placeholder
            // texts on controls created there.
            ExternalizeStrings();
            AddHelp("Debugger/Function_Breakpoint.htm");
        }

        public CyBreakpointFunctionForm(CyFunctionBreakpoint bpt, CyBackendWrapper backendWrapper)
            : this(backendWrapper)
        {
            m_bpt = bpt;
            // The chained constructor runs first, so the text box already exists when it is
            // prefilled here.
            m_function_name.Text = bpt.Function;
        }

        private void ExternalizeStrings()
        {
            this.Text = zalroviomsg.breakpoint_function_title;
            m_lblDesc.Text = zalroviomsg.breakpoint_function_desc;
            m_lblFunction.Text = zalroviomsg.breakpoint_function_func;
            m_cancel_button.Text = zalrovioviewmsg.generic_menu_cancel;
            m_ok_button.Text = zalrovioviewmsg.generic_menu_ok;
        }

        private void m_ok_button_Click(object sender, EventArgs e)
        {
            CyAutoDbgFuncBrkPtInfo bpt;
            if (m_bpt != null)//edit
            {
                bpt = new CyAutoDbgFuncBrkPtInfo(m_function_name.Text, true, m_bpt.Temporary, m_bpt.HitCount,
                                                 m_bpt.Condition, m_bpt.Enabled);
            }
            else//add
            {
                bpt = new CyAutoDbgFuncBrkPtInfo(m_function_name.Text);
            }
            CyFunctionBreakpoint newBpt;
            CyErr err = m_backendWrapper.AddFunctionBreakpoint(bpt, m_bpt, out newBpt);
            if (err.IsNotOk)
            {
                dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, err.Message);
                // Returning without setting DialogResult keeps the dialog open so the name can be
                // corrected.
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    } // class CyBreakpointFunctionForm
} // NorleNo.Common.Debugger
