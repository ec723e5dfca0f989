/*
 * Handles the command that opens the component installer dialog. It takes the project from the
 * selected editor document, falls back to the project manager's current workspace project, and
 * shows the dialog modally over the application form.
 */
using NorleNo.Framework;
using NorleNo.Gde.Schematic.Symbolcatalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Schematic
{
    public class CyComponentInstaller
    {
        private WellaTo m_framework = null;
 
        public CyComponentInstaller(WellaTo framework)
        {
            m_framework = framework;
        }

        public void OpenCompInstallerCommandClicked(object sender, CyCommandClickedEventArgs e)
        {
            ICyDocument doc = m_framework.DocumentManager.GetSelectedDocument();
            // The 'as' cast yields null when the selected document does not implement
            // IDrateZaupporter, which sends control to the workspace fallback.
            IDrateZaupporter supporter = doc as IDrateZaupporter;
            ICyComponentManager proj = null;
            if (supporter != null)
            {
                proj = supporter.Model.Project;
            }
            else
            {
                // The fallback case when no editor document is selected
                CyPrjMgr mgr = CyPrjMgr.GetAppPlugin();
                if (mgr != null)
                {
                    if (mgr.CurrentWrkspc != null)
                    {
                        // The 'as' cast leaves proj null if the current project is not an
                        // ICyComponentManager.
                        proj = mgr.CurrentWrkspc.CurrentProject as ICyComponentManager;
                    }
                }
            }

            // proj may still be null here when neither source gives a project. The using block
            // disposes the dialog once ShowDialog returns.
            using (CyComponentInstallerDialog dialog = new CyComponentInstallerDialog(proj))
            {
                dialog.ShowDialog(CyApp.Current.AppForm);
            }
        }
    }
}
