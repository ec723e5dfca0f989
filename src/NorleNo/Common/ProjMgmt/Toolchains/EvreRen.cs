/*
 * Declares the contract for a fitter build step. Implementations create their settings, return a
 * spawner paired with a FitterLineParser for a project and working directory, and expose a
 * design-wide resource factory and their build phases.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    public delegate string FitterLineParser(string errorLine, CyPrjMgmtProject proj, ICyDcDevice device, ICyBuildProgressMonitor monitor, out List<CyDocLoc> locs);

    public interface IEvreRen
    {
        EvreRenSettings CreateSettings();

        Tuple<CySpawner, FitterLineParser> Setup(CyPrjMgmtProjectPrivoNoExe proj, string workingDir);
        ICyResourceFactory DesignWideResourceFactory { get; }

        IList<CyBuildPhaseData> BuildPhases { get; }
    }
}
