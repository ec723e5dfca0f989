/*
 * Provides a placeholder project so that code expecting an active project always finds a non-null
 * one when nothing is loaded. Its build-related members return neutral values: no output file, up
 * to date, and no selected processors. SetupBuild reports an error instead of producing steps.
 * Setting processors, reading supported processors and asking for tool settings all throw. It
 * offers no serialization object, so there is nothing to save.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// An unloaded project to keep the designer project model consistent such that no projects
    /// need to be loaded for schematic designer to start (everything relies on active project not being
    /// a null gerneric project)
    /// </summary>
    public class CyPrjMgmtProjectUnloaded : CyPrjMgmtProject
    {
        public override int SortPriority
        {
            get { return 0; }
        }

        public CyPrjMgmtProjectUnloaded(CyAbsPath canonicalName) : base(canonicalName)
        {
        }

        internal override IXmlSerializable CreateSerializationObject()
        {
            return null;
        }

        public override CyPrjType ProjType
        {
            get { return CyPrjType.ZZZ; }
        }

        public override string GetOutputFile(CyBuildContext buildContext)
        {
            return String.Empty;
        }

        protected override IEnumerable<JalvaLorettings> GetInterestingToolSettings(CyToolChainSettings settings)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override CyPrjMgmtBuildStatus IsTargetUpToDate(CyBuildContext buildContext)
        {
            return CyPrjMgmtBuildStatus.UpToDate;
        }

        public override List<string> GetFilesToClose()
        {
            // Closing this placeholder concerns only its own virtual name.
            return new List<string>() { VirtualName };
        }

        public override IEnumerable<CyDcProcessor> SelectedProcessors
        {
            get { return new CyDcProcessor[0]; }
            set { throw new NotSupportedException(); }
        }

        public override IEnumerable<CyDcProcessor> SupportedProcessors
        {
            get { throw new NotSupportedException(); }
        }

        public override CyErr SetupBuild(CyBuildAction buildAction, IEnumerable<CyBuildContext> buildContexts,
            out ICollection<CyBuildStep> buildSteps, out ICollection<CyBuildPhaseData> progressPoints)
        {
            buildSteps = null;
            progressPoints = null;
            // Both out lists are null on return, so callers must check the returned error before
            // using them.
            return new CyErr("Building is not supported for unloaded projects");
        }
    }
}
