using System.Collections.Generic;

using NorleNo.Common.Base ;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.Model
{
    /**
     * Provides read only access to global project settings
     * ex. if proj X has a global setting called Y, and it's
     * set to Z, then ICyReadonlyGlobalProjectSettings::GetPropertyAsString(X, Y) returns "Z"
     */
    public interface ICyReadonlyGlobalProjectSettings
    {
        /// <summary>
        /// Failure comes back as an error rather than an exception.
        /// </summary>
        CyRsltOrErr<string> GetPropertyAsString(CyPropertyPagesEnums toolID, string settingID);
        /// <summary>
        /// Returns the option strings for one settings page of the project.
        /// </summary>
        IEnumerable<string> GetOptionString(CyPrjMgmtProject proj, CyPropertyPagesEnums type);
    };
}
