/*
 * Adds a check when focus leaves the box. If IsTextValid fails, prj.InvalidName reports the error
 * through the current message manager, and the Validating event is cancelled so focus stays in the
 * box.
 */
using System.ComponentModel;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyValidatingUserEnteredTextTrackedTextBox : CyUserEnteredTextTrackedTextBox
    {
        protected override void OnValidating(CancelEventArgs e)
        {
            CyErr err;
            if (!IsTextValid(out err))
            {
                prj.InvalidName(CyApp.CurrentMsgMgr, Text, err.Message);
                e.Cancel = true;
            }

            base.OnValidating(e);
        }
    }
}
