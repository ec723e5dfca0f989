/*
 * Defines a build handshake. SetupBuild turns an action and its contexts into steps and progress
 * points through out parameters. Each step then runs as a CyBuildStepDelegate against a progress
 * monitor, and FinishBuild receives the overall success.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    public delegate CyBuildStatus CyBuildStepDelegate(ICyBuildProgressMonitor progressMonitor);

    public interface ICyBuildProgressMonitor
    {
        void Start(CyBuildPhaseData[] stages, string tag);
        void Stop();
        void StartingPhase(CyBuildPhaseData phase);
    }

    public interface ICyBuildable
    {
        string Name { get; }

        CyErr SetupBuild(CyBuildAction buildAction, IEnumerable<CyBuildContext> buildContexts,
            out ICollection<CyBuildStep> buildSteps, out ICollection<CyBuildPhaseData> progressPoints);

        void FinishBuild(bool success);

        string GetBuildLogFileName(CyBuildAction action);
    }
}
