/*
 * Design-rule check for multi-processor devices: when the selected device's die has more than one
 * processor, it asks the project for files whose build properties are invalid for that device. If
 * there are any, it raises one notice listing them all. ReloadDesignInfo must run first to cache
 * the project; without a project of the expected type, UpdateErrors does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Device.FitLib.DesignWideResources.DRC
{
    internal class CyBuildPropsChecker : ICyDRCGenerator
    {
        private CyPrjMgmtProjectPrivoNoExe m_proj;

        #region ICyDRCGenerator Members

        public void ReloadDesignInfo(CyFullDesign design)
        {
            // Reset first, so a design with no elaboration root or a project of another type
            // leaves the check disabled.
            m_proj = null;
            if (design != null && design.ElabRoot != null)
            {
                m_proj = design.ElabRoot.Project as CyPrjMgmtProjectPrivoNoExe;
            }
        }

        public void UpdateErrors(ICyResourceModel model)
        {
            if (m_proj == null) { return; }
            int numProcs = m_proj.SelectedDevice.HardwareDie.AllProcessors.Count();
            if (numProcs > 1)
            {
                List<string> badFilesCore = m_proj.FindFilesWithInvalidBuildProperties(m_proj.SelectedDevice);
                string multicoreInvalidFilesErrorSummary = string.Empty;
                if (badFilesCore.Count > 0)
                {
                    // For example, files a.c and b.c are joined as "a.c, b.c" into the summary
                    // format; the notice carries no document locations.
                    multicoreInvalidFilesErrorSummary += string.Format(CyPrjMgmtResource.MulticoreInvalidFilesSummary, string.Join(", ", badFilesCore));
                    prj.MulticoreInvalidFilesToCorrect(model.NoticeSet, m_proj.ProjectID, model, new List<CyDocLoc>(), multicoreInvalidFilesErrorSummary);
                }
            }
        }
        #endregion
    }
}
