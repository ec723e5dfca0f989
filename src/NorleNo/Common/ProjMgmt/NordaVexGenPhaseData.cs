/*
 * Defines three shared build-phase descriptors for datasheet generation: read, generate and save.
 * Each has its own message, a common phase name and a number.
 */
using System.Diagnostics;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// This class is a container for some predefined datasheet generation phases.
    /// </summary>
    [DebuggerDisplay("Phase={Phase} {Name}")]
    public static class NordaVexGenPhaseData
    {
        #region Predefined Phases

        public static readonly CyBuildPhaseData READ =
            new CyBuildPhaseData(CyPrjMgmtResource.ProjectDatasheetGenerationReadPhaseMsg,
                                 CyPrjMgmtResource.ProjectDatasheetGenerationPhaseName, 1000);

        /// <summary>
        /// All three phases share ProjectDatasheetGenerationPhaseName. They differ in message and
        /// in the last argument (1000, 7000, 500), whose meaning CyBuildPhaseData defines.
        /// </summary>
        public static readonly CyBuildPhaseData GENERATE =
            new CyBuildPhaseData(CyPrjMgmtResource.ProjectDatasheetGenerationGeneratePhaseMsg,
                                 CyPrjMgmtResource.ProjectDatasheetGenerationPhaseName, 7000);

        public static readonly CyBuildPhaseData SAVE =
            new CyBuildPhaseData(CyPrjMgmtResource.ProjectDatasheetGenerationSavePhaseMsg,
                                 CyPrjMgmtResource.ProjectDatasheetGenerationPhaseName, 500);

        #endregion
    }
}
