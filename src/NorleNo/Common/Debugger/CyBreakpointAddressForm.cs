/*
 * Dialog that takes a breakpoint address as text, blank for a new breakpoint or prefilled from an
 * existing one. On OK it parses the text and asks the backend wrapper to add the breakpoint. Key
 * presses are screened by CyNumericTextValidation, and Enter runs the same OK path. The dialog
 * closes with DialogResult.OK only after the backend reports success; a parse or backend error
 * leaves it open.
 */
#region Using directives

using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;
using NorleNo.Common.Base;

#endregion

namespace NorleNo.Common.Debugger
{
    public partial class CyBreakpointAddressForm : CyDialog
    {
        #region Member Variables

        private CyBackendWrapper m_backendWrapper;
        /// <summary>
        /// Null when creating a new breakpoint; only the editing constructor sets it, and it is
        /// passed to the backend alongside the new info.
        /// </summary>
        private CyAddressBreakpoint m_bpt;
        #endregion

        #region Public Methods
        public CyBreakpointAddressForm(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;

            InitializeComponent();
            ExternalizeStrings();
            // Removes the border the designer gives the message label.
            m_badchar.BorderStyle = System.Windows.Forms.BorderStyle.None;
            AddHelp("Debugger/Address_Breakpoint.htm");
            m_txtAddress.KeyPress += Address_KeyPress;
        }

        public CyBreakpointAddressForm(CyAddressBreakpoint bpt, CyBackendWrapper backendWrapper)
            : this(backendWrapper)
        {
            m_bpt = bpt;
            // Shows the current address as lowercase hex with a 0x prefix; for example, 4096
            // becomes 0x1000.
            m_txtAddress.Text = "0x" + bpt.Address.ToString("x");
        }
        #endregion

        #region Private Methods

        #region Event Handlers
        private void ExternalizeStrings()
        {
            Text = zalroviomsg.breakpoint_address_title;
            m_lblDesc.Text = zalroviomsg.breakpoint_address_desc;
            m_lblAddress.Text = zalroviomsg.breakpoint_address_addr;
            m_ok_button.Text = zalrovioviewmsg.generic_menu_ok;
            m_cancel_button.Text = zalrovioviewmsg.generic_menu_cancel;

        }

        private void Address_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs args)
        {
            string retVal = CyNumericTextValidation.ValidateKey(args.KeyChar, m_txtAddress.Text, m_txtAddress.SelectionStart);
            // A non-empty result is an error message: the key is swallowed and the message shown
            // in the label below the box. Otherwise, Enter submits as the OK button would.
            if (retVal != string.Empty)
            {
                args.Handled = true;
                m_badchar.Text = retVal;
            }
            else if (args.KeyChar == '\r' || args.KeyChar == '\n')
            {
                m_ok_button_Click(this, System.EventArgs.Empty);
            }
        }

        private void m_ok_button_Click(object sender, System.EventArgs e)
        {
            ulong address;
            string strAddress = m_txtAddress.Text;
            bool parseAddress = CyNumericTextValidation.ParseNumericString(strAddress, out address);

            if (!parseAddress)
            {
                System.Windows.Forms.MessageBox.Show(zalroviomsg.breakpoint_address_invalid_value, zalroviomsg.breakpoint_error, 
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }
            else
            {
                CyAutoDbgAddrBrkPtInfo newInfo = null;

                // Editing keeps the old breakpoint's temporary flag, hit count, condition and
                // enabled state; a new breakpoint gets false, 0, an empty condition and enabled.
                if (m_bpt != null)
                {
                    newInfo = new CyAutoDbgAddrBrkPtInfo(
                            address,
                            true,
                            m_bpt.Temporary,
                            m_bpt.HitCount,
                            m_bpt.Condition,
                            m_bpt.Enabled);
                }
                else
                {
                    newInfo = new CyAutoDbgAddrBrkPtInfo(address, true, false, 0, string.Empty, true);
                }

                CyAddressBreakpoint newBpt;
                CyErr error = m_backendWrapper.AddAddressBreakpoint(newInfo, m_bpt, out newBpt);
                if (error.IsNotOk)
                {
                    // On failure the error is reported through the application's debug message
                    // manager, and the dialog stays open so the address can be corrected.
                    dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, error.Message);
                    return;
                }
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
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
                    // The Click handler is unhooked only when the designer container exists.
                    m_ok_button.Click -= m_ok_button_Click;
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
