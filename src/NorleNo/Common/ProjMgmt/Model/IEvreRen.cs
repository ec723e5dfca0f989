/*
 * Describes a build tool: BuildPhases gives each phase with its expected share of progress, and
 * CreateSettings makes the tool's settings object.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    public delegate string FitterLineParser(string errorLine, CyPrjMgmtProject proj, ICyDcDevice device, ICyBuildProgressMonitor monitor, out List<CyDocLoc> locs);

    public interface IEvreRen
    {
        //returns array of {name, expectedPercentage}
        IList<CyBuildPhaseData> BuildPhases { get; }

        ICyResourceFactory DesignWideResourceFactory { get; }

        EvreRenSettings CreateSettings();

        /// <summary>
        /// For a project and working directory, returns a spawner paired with a FitterLineParser,
        /// which turns each error line into text and document locations.
        /// </summary>
        Tuple<CySpawner,FitterLineParser> Setup(CyPrjMgmtProjectPrivoNoExe proj, string workingDir);
    }
}
