using System;
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Gives the background elaborator the projects to elaborate (the changed executable ones)
    /// and every project of the workspace (to drop results of projects no longer there).
    /// </summary>
    public delegate Tuple<IEnumerable<CyPrjMgmtProjectPrivoNoExe>, IEnumerable<CyPrjMgmtProject>> CyProjectProvider();
}
