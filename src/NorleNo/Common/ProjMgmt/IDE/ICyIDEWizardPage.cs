using ActiproSoftware.Wizard;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// Callbacks a page of the IDE export wizard gets as the user moves through it.
    /// </summary>
    internal interface ICyIDEWizardPage
    {
        /**
         * Callback called by the CyIDEWizard object for each
         * Dockable tool window, when the wizard first starts.
         */
        void OnPageEntering(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data);

        /**
         * Callback called by the CyIDEWizard object when a page
         * is entered.
         */
        void OnPageEnter(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data);
        
        /**
         * Callback called by the CyIDEWizard object when the
         * Next button is clicked.
         * @return CyErr init with CyWizardErrEnums.MSG_ERROR and
         * a message if it needs to display it, otherwise
         * OkErr must return in the case of a success.
         */
        CyErr OnNext(CyIDEData data, WizardPageCancelEventArgs e);

        /**
         * Callback called by the CyIDEWizard object when the
         * back button is clicked.
         */
        void OnBack(CyIDEData data);
        
        /**
         * Callback called by the CyIDEWizard object when the
         * finish is clicked.
         */
        void OnFinish(CyIDEData data);
    }
}
