using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Gui version of the status message display handler.
    /// </summary>
    public class CyStsMsgDispGui : CyStsMsgDisp
    {
        /// <summary>
        /// Constructor. Sets Response Mode automatically to 'Attended'.
        /// </summary>
        public CyStsMsgDispGui()
        {
            ResponseMode = CyUserResponseModes.ATTENDED;
        }
        
        /// <summary>
        /// Abort, Ignore and None (the dialog closed without a mapped button) all become NOT_VALID.
        /// </summary>
        private static CyDialogResult MapToCyDialogResult(DialogResult r)
        {            
            switch(r)
            {
                case DialogResult.OK:
                    return CyDialogResult.OK;
                case DialogResult.Cancel:
                    return CyDialogResult.CANCEL;
                case DialogResult.Yes:
                    return CyDialogResult.YES;
                case DialogResult.No:
                    return CyDialogResult.NO;
                case DialogResult.Retry:
                    return CyDialogResult.RETRY;
                default:
                    return CyDialogResult.NOT_VALID;
            }
        }

        public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
        {
            // The message manager can veto display; this returns before any thread check or
            // dialog.
            if (!msgMgr.MsgDisplayGoAhead(msg))
            {
                return CyDialogResult.NOT_DISPLAYED;
            }

            // We cannot create a Dialog from a worker thread, so check if InvokeRequired is true, and skip display if it is
            // because we would have to do a blocking call, and we do not want that.
            if (CyApp.GetCurrentApp().InvokeRequired)
            {
                return CyDialogResult.NOT_DISPLAYED;
            }

            DialogResult result = DialogResult.OK;
            
            // The constructor sets Attended, but ResponseMode can be changed later. Unattended
            // gives USER_NOT_PROMPTED, which callers can tell apart from NOT_DISPLAYED.
            if (ResponseMode == CyUserResponseModes.ATTENDED)
            {
                var appform = CyApp.GetCurrentApp().AppForm;
                // The box shows msg.MsgSummary, not the msgSummary argument, together with the
                // msgDesc argument and any per-button override texts.
                using (var msgBox = new CyMessageBox(msg.MsgIdDisplayString, msg.MsgSummary, msgDesc, msg.MsgType, msg.MsgResult, msg.MsgOkBtnOverrideText, msg.MsgCancelBtnOverrideText, msg.MsgYesBtnOverrideText, msg.MsgNoBtnOverrideText, msg.MsgRetryBtnOverrideText, CyMessageBox.ShowDetail.OFF))
                {
                    result = msgBox.ShowDialog(appform);
                }
                // Mono gives the mouse to the control whose click showed the box (from its focus change: a Validated) once the box
                // is closed, the button long up: the next click went to that control, not where it was made (Look in of the
                // floating Find window: the keys went on to the document). A call posted behind the click lets the mouse go.
                CyApp.GetCurrentApp().BeginInvoke(new MethodInvoker(() => { if (Control.MouseButtons == MouseButtons.None) foreach (Form f in Application.OpenForms) ReleaseMouse(f); }));
            }
            else
            {
                return CyDialogResult.USER_NOT_PROMPTED;
            }

            return MapToCyDialogResult(result);
        }

        private static void ReleaseMouse(Control c)
        {
            c.Capture = false;
            foreach (Control child in c.Controls) ReleaseMouse(child);
        }

        public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        {
        }

        public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
        {
            // Nothing is shown; the text is dropped after the assertion failure.
            Trace.Fail("Write should not be called on an Attended display.");
        }

        public override IEnumerable<ICyStsMsgDisp> Displays
        {
            get
            {
                // Does not handle adding other displays to it.
                return new List<ICyStsMsgDisp>();
            }
        }
    }
}
