/*
 * The contract for a new-project dialog controller. It exposes its control and action, builds a
 * verifier and an info object for a template, reacts to template changes and closing, and accepts
 * SetReadOnlyAction.
 */
using System.Windows.Forms;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public interface ICyNewPrjController
    {
        Control Control
        {
            get;
        }

        CyWkspAction Action
        {
            get;
        }

        ICyNewPrjWksVerify CreateVerifyObj();
        CyAutoPmNewPrjWksInfo CreateAutoInfo(WellaTo fwk, ICyPrjListViewItem template);
        void OnClosed();
        void SelectedTemplateChanged(ICyPrjListViewItem template);

        void SetReadOnlyAction(CyWkspAction action);
    }
}
