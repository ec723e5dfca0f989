/*
 * Represents one source or resource file in a project tree, holding its build type (file type,
 * core restriction, toolchains, configurations) and a list of per-build-context setting deltas.
 * Per-file toolchain settings come from a clone of the project's settings for a context, with the
 * matching deltas laid over it; SetToolChainSettings works the other way and keeps only the values
 * that differ from the project's. Changes to the build type, cores, hidden flag or deltas raise
 * OnModified. For builds, SetupBuild turns an action into deferred steps per context: compile this
 * file alone, or delete its output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyPrjMgmtFile : CyPrjMgmtItem, ICyPrjMgmtItemProperties, ICyPrjMgmtItem, ICyHideable, ICyBuildable
    {
        public const string HiddenFile = "Hidden";

        private CyBuildType m_buildType;
        /// <summary>
        /// Per-file overrides of toolchain settings, each tied to a build context; filled from
        /// serialized data or rebuilt by SetToolChainSettings, which replaces the whole list rather
        /// than editing it.
        /// </summary>
        private List<CyPropDelta> m_propDeltas;
        internal IList<CyPropDelta> PropDeltas { get { return m_propDeltas; } }

        public CyBuildType BuildType
        {
            get { return m_buildType; }
            set
            {
                // OnModified is raised only when the new build type differs from the old one by
                // CyBuildType's != operator.
                CyBuildType currentBuildType = m_buildType;
                m_buildType = value;
                if (currentBuildType != m_buildType)
                {
                    OnModified();
                }
            }
        }

        #region ICyPrjMgmtItemProperties Members

        public CyPropertyPagesEnums PropertyPage
        {
            // The page follows the file type: C source maps to Compile, assembly to Asm, and every
            // other type to None, which makes GetToolchainSetting return null.
            get
            {
                if (BuildType.FileType == CyFileType.SOURCE_C)
                {
                    return CyPropertyPagesEnums.Compile;
                }
                else if (BuildType.FileType == CyFileType.SOURCE_ASM)
                {
                    return CyPropertyPagesEnums.Asm;
                }
                else
                {
                    return CyPropertyPagesEnums.None;
                }
            }
        }

        #endregion

        public override int SortPriority
        {
            get
            {
                return 3;
            }
        }

        public override bool CanCopy
        {
            // The suffix test is case-sensitive, so a name ending in upper-case ".CYRE" can still
            // be copied; CanCut below applies the same rule.
            get { return !this.VirtualName.EndsWith(".cyre") && !this.VirtualName.EndsWith(".cydwr"); }
        }

        public override bool CanCut
        {
            get { return !this.VirtualName.EndsWith(".cyre") && !this.VirtualName.EndsWith(".cydwr"); }
        }

        #region constructors
        /// <summary>
        /// Builds the item from serialized data, then runs DeserializationCleanup against the
        /// parent; callers get either the cleaned-up file or the cleanup error, never both.
        /// </summary>
        public static CyRsltOrErr<CyPrjMgmtFile> Restore(ICyBaseContainer parent, CyPrjMgmtFileSerialize serializedData)
        {
            CyPrjMgmtFile file = new CyPrjMgmtFile(parent, serializedData);
            
            CyErr err = file.DeserializationCleanup(parent);

            if (!err.IsOk)
            {
                return new CyRsltOrErr<CyPrjMgmtFile>(err);
            }
            
            return new CyRsltOrErr<CyPrjMgmtFile>(file);
        }

        public CyPrjMgmtFile(ICyBaseContainer parent, CyPrjMgmtFileSerialize serializedData)
            : base(CalculateCanonicalName(parent, serializedData), serializedData)
        {
            // The deltas are copied into a new list, so later edits here do not change the
            // serialized object's collection.
            m_buildType = serializedData.BuildType;
            m_propDeltas = new List<CyPropDelta>(serializedData.PropDeltas);
        }

        public CyPrjMgmtFile(CyAbsPath canonicalName, CyBuildType buildType, bool addedByCodeGen = false)
            : base(canonicalName, addedByCodeGen)
        {
            // A newly created file starts with no setting overrides.
            m_propDeltas = new List<CyPropDelta>();
            
            m_buildType = buildType;
        }
        #endregion

        #region overrides

        protected override void OnNamesChanged(CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName)
        {
            base.OnNamesChanged(oldCanonicalName, newCanonicalName);
            
            if (Parent != null)
            {
                //parent changes because the canonical name is dependent on the container
                Parent.OnItemChanged(Parent, this, false);
            }            
        }

        protected override void OnRenamed(CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName)
        {           
            // The project manager is told the old and new names as strings before the base rename
            // handling runs.
            CyPrjMgr.FileNameChanged(oldCanonicalName.ToString(), newCanonicalName.ToString());
            
            base.OnRenamed(oldCanonicalName, newCanonicalName);
        }

        internal override System.Xml.Serialization.IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtFileSerialize( this );
        }

        public override CyErr IsLegalParent(ICyBaseContainer potentialParent)
        {
            return IsValidParentType(potentialParent, typeof(ICyFileContainer));
        }

        public override List<string> GetFilesToClose()
        {
            return new List<string> { this.VirtualName };
        }
        #endregion

        #region automation
        public override ICyAutoPmItem CreateAutomationPrjMgmtItemProxy()
        {
            return new CyAutoPmPrjFile(WellaTo.MainFramework, this);
        }

        #endregion

        #region Methods

        internal CyErr CreateFile()
        {
            CyErr err;

            if (!File.Exists(VirtualName))
            {
                // The using block disposes the handle at once, so only an empty file is left
                // behind; err carries whatever CyFile.Create reported.
                using (CyFile.Create(VirtualName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, out err))
                { }
            }
            else
            {
                // the file already exists
                err = new CyErr(string.Format(CyPrjMgmtResource.FileAlreadyExists, VirtualName));
            }

            return err;
        }

        /// <summary>
        /// Assigns every selected project processor to Cores; because that count equals the
        /// project's selection, the setter stores no explicit cores and the file follows the
        /// project.
        /// </summary>
        internal void SetDefaultProcessorValue()
        {
            if (Project != null)
            {
                this.Cores = this.SupportedProcessors;
            }
        }
        
        internal JalvaLorettings GetToolchainSetting(CyBuildContext context)
        {
            // The project's settings are cloned so that laying deltas over them does not change
            // the project's own values.
            CyToolChainSettings tcsettings = Project.GetToolChainSettings(context).Clone();
            JalvaLorettings fileToolSettings;

            switch (PropertyPage)
            {
                case CyPropertyPagesEnums.Asm:
                    fileToolSettings = tcsettings.AsmSettings;
                    break;
                case CyPropertyPagesEnums.Compile:
                    fileToolSettings = tcsettings.CompileSettings;
                    break;
                default:
                    fileToolSettings = null;
                    break;
            }

            if (fileToolSettings != null)
            {
                // Deltas are applied in list order, so a later delta for the same setting
                // overwrites an earlier one.
                foreach (CyPropDelta propDelta in m_propDeltas)                
                {
                    // A delta applies when its context equals the requested one, or when it was
                    // stored for a NoTarget processor with the same configuration and toolchain;
                    // e.g. a delta for (Debug, toolchain X, NoTarget) applies to (Debug, toolchain
                    // X, any processor).
                    if (propDelta.BuildContext == context ||
                        (propDelta.BuildContext.Configuration == context.Configuration &&
                         propDelta.BuildContext.ToolchainID == context.ToolchainID &&
                         propDelta.BuildContext.Processor.Type == CyDcProcessorType.NoTarget))
                    {
                        // The stored category is converted before lookup, since SetValue expects
                        // the category form used by the settings sections.
                        string category = CyToolChainSettings.ConvertCategory(propDelta.Setting.Category);
                        fileToolSettings.SetValue(category, propDelta.Setting.ID, propDelta.Setting.CurrentValue);
                    }

                }
            }

            return fileToolSettings;
        }
        #endregion

        #region ICyPrjMgmtItemProperties
        bool ICyPrjMgmtItemProperties.CanModify()
        {
            // Permission to modify is whatever OnModified returns.
            return OnModified();
        }

        IList<JalvaLorettings> ICyPrjMgmtItemProperties.GetGlobalSettings()
        {
            // A file has no global settings: the getter returns null and the setter below reports
            // false.
            return null;
        }

        bool ICyPrjMgmtItemProperties.SetGlobalSettings(IList<JalvaLorettings> settings)
        {
            return false;
        }

        /// <summary>
        /// Yields one entry per default workspace configuration and project processor that the
        /// toolchain supports; e.g. 2 configurations and 3 processors, 2 of them supported, give 4
        /// entries. Each value holds one settings object, or none for files without a property
        /// page. With no project the dictionary is empty.
        /// </summary>
        Dictionary<CyBuildContext, IList<JalvaLorettings>> ICyPrjMgmtItemProperties.GetToolchainSettings()
        {
            Dictionary<CyBuildContext, IList<JalvaLorettings>> tcSettings = new Dictionary<CyBuildContext, IList<JalvaLorettings>>();

            if (Project != null)
            {
                ICyToolChain tc = CyToolchainMgr.GetAppPlugin().GetToolchain(this.Project.ToolchainID);
                foreach (string workspaceConfiguration in CyPrjMgmtWrkspc.DefaultWorkspaceConfigurations)
                {
                    foreach (CyDcProcessor processor in Project.SupportedProcessors)
                    {
                        if (tc.SupportsProcessorType(processor.Type))
                        {
                            CyBuildContext buildContext = new CyBuildContext(Project.ToolchainID, processor, workspaceConfiguration);
                            JalvaLorettings toolSettings = GetToolchainSetting(buildContext);

                            JalvaLorettings[] toolSettingsArray = toolSettings != null ? new JalvaLorettings[] { toolSettings } : new JalvaLorettings[0];

                            // Add throws if two processors produce an equal build context.
                            tcSettings.Add(buildContext, toolSettingsArray);
                        }
                    }
                }
            }

            return tcSettings;            
        }

        /// <summary>
        /// Keeps a delta only where an incoming value differs from the project's value for the same
        /// context; settings whose project value cannot be read are skipped.
        /// </summary>
        void ICyPrjMgmtItemProperties.SetToolChainSettings(Dictionary<CyBuildContext, IList<JalvaLorettings>> tcSettings)
        {
            List<CyPropDelta> newPropDeltas = new List<CyPropDelta>();
            foreach (KeyValuePair<CyBuildContext, IList<JalvaLorettings>> buildContextSettingPair in tcSettings)
            {
                CyBuildContext context = buildContextSettingPair.Key;
                // Project must be set here; unlike the getter, this method does not check it for
                // null.
                CyToolChainSettings tcSettings2 = Project.GetToolChainSettings(context);
                foreach (JalvaLorettings toolSettings in buildContextSettingPair.Value)
                {
                    foreach (CyToolChainSetting setting in toolSettings.Settings)
                    {
                        CyRsltOrErr<string> currentValue = tcSettings2.GetPropertyAsString(toolSettings.ID, setting.ID);
                        if (currentValue.IsOk)
                        {
                            string f = currentValue.Value;
                            if (setting.CurrentValue != f)
                            {
                                // value changed
                                newPropDeltas.Add(new CyPropDelta(context, toolSettings.ID, setting));
                            }
                        }
                    }
                }
            }
            
            // The old and new lists are compared by count and then pair by pair in order, so the
            // same deltas in a different order still count as a modification.
            if (newPropDeltas.Count != m_propDeltas.Count)
            {
                OnModified();
            }
            else
            {
                for (int i = 0; i < m_propDeltas.Count; i++)
                {
                    if (!newPropDeltas[i].IsEqual(m_propDeltas[i]))
                    {
                        OnModified();
                        break;
                    }
                }
            }

            // The list is replaced whether or not anything changed.
            m_propDeltas = newPropDeltas;
        }

        void ICyPrjMgmtItemProperties.SetToolChainID(Guid id)
        {
            //Do nothing, only the project can change the toolchain id
        }
        #endregion
        
        public IEnumerable<CyDcProcessor> Cores 
        {
            get 
            {
                // An explicit, non-empty core list in the build type wins; otherwise the file
                // inherits from an unnamed MCU folder parent, and failing that from the project's
                // selected processors. Parent must not be null on this path.
                IList<CyDcProcessor> currentCores = m_buildType.Cores;
                if (currentCores != null && currentCores.Count > 0)
                {
                    return currentCores;
                }

                ICyBaseContainer parent = this.Parent;
                if (string.IsNullOrEmpty(parent.VirtualName) &&
                    parent is CyPrjMgmtMCUFolder)
                {
                    CyPrjMgmtMCUFolder mcuFolder = (CyPrjMgmtMCUFolder)parent;
                    return mcuFolder.Cores;
                }

                return this.Project.SelectedProcessors; 
            }            
            set
            {
                IList<CyDcProcessor> currentCores = m_buildType.Cores;

                // Equality is tested by membership both ways, so order and duplicates are ignored;
                // a null current list always counts as a change.
                bool notEqual = (currentCores != null) ? 
                                value.Any(s => !currentCores.Contains(s)) || currentCores.Any(s => !value.Contains(s)) :
                                true;
                if (notEqual)
                {
                    IList<CyDcProcessorType> types;
                    // Only counts are compared here: selecting as many cores as the project has
                    // selected clears the restriction to null, e.g. 2 of 2 selected gives null
                    // types and cores, so the file follows any later change to the project's
                    // selection.
                    if (this.Project != null && value.Count() == this.Project.SelectedProcessors.Count())
                    {
                        // The user has selected every available core                        
                        value = null;
                        types = null;
                    }
                    else
                    {
                        types = new List<CyDcProcessorType>();
                        foreach (CyDcProcessor core in value)
                        {
                            types.Add(core.Type);
                        }
                    }

                    // File type, toolchains and configurations carry over; only the processor
                    // types and cores are replaced.
                    m_buildType = new CyBuildType(m_buildType.FileType, 
                                                  types, 
                                                  value != null ? value.ToList() : null, 
                                                  m_buildType.Toolchains, 
                                                  m_buildType.Configurations);
                    OnModified();
                }
            }
        }

        public IEnumerable<CyDcProcessor> SupportedProcessors
        {
            get { return this.Project.SelectedProcessors; }         
        }
        #region ICyHideable Members

        public bool SetHidden
        {
            get
            {
                return m_hidden;
            }
            set
            {
                // m_hidden is held by the base class; only an actual change raises OnModified.
                if (m_hidden != value)
                {
                    m_hidden = value;
                    OnModified();
                }
            }
        }

        #endregion

        #region ICyBuildable
        /// <summary>
        /// A file is built within its project, so it writes the project's log.
        /// </summary>
        string ICyBuildable.GetBuildLogFileName(CyBuildAction action)
        {
            return Project.GetBuildLogFileName(action);
        }

        string ICyBuildable.Name 
        { 
            get 
            {
                // Builds report the file under its display name.
                return this.DisplayName; 
            } 
        }
        #endregion

        #region CyPrjMgmtFile interface
        /// <summary>
        /// Fresh output collections are always created; GENERATE_API and unknown actions return an
        /// error with both collections empty. The steps are deferred delegates, so nothing is
        /// compiled or deleted until they run.
        /// </summary>
        public CyErr SetupBuild(CyBuildAction buildAction, IEnumerable<CyBuildContext> buildContexts, out ICollection<CyBuildStep> buildSteps, out ICollection<CyBuildPhaseData> progressPoints)
        {
            CyErr err = CyErr.Ok;
            buildSteps = new List<CyBuildStep>();

            List<CyBuildPhaseData> progressPhases = new List<CyBuildPhaseData>();
            progressPoints = progressPhases;

            switch (buildAction)
            {
                case CyBuildAction.GENERATE_API:
                    err = new CyErr("Generate application is not supported for files");
                    break;
                case CyBuildAction.BUILD:
                    err = SetupBuild(buildContexts, ref buildSteps, ref progressPoints);
                    break;
                case CyBuildAction.REBUILD:
                    err = SetupRebuild(buildContexts, ref buildSteps, ref progressPoints);
                    break;
                case CyBuildAction.CLEAN:
                    err = SetupClean(buildContexts, ref buildSteps, ref progressPoints);
                    break;
                default:
                    err = new CyErr("Unhandled build action: " + buildAction);
                    break;
            }

            return err;
        }

        /// <summary>
        /// A file has no work to do once a build ends.
        /// </summary>
        public void FinishBuild(bool success)
        {

        }

        #endregion
        #region Setup build Methods
        /// <summary>
        /// The output directory is prepared for every context during setup, before any step runs.
        /// Each context gets one Compile step, but only a single COMPILE progress point is added,
        /// even when there are no contexts.
        /// </summary>
        private CyErr SetupBuild(IEnumerable<CyBuildContext> buildContexts, ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            CyErr err = CyErr.Ok;

            foreach (CyBuildContext buildContext in buildContexts)
            {
                // The local copy gives each delegate its own captured context; capturing the loop
                // variable itself would, under compilers before C# 5, leave every delegate with
                // the last context.
                CyBuildContext context = buildContext;
                Project.SetupOutputDirectory(context);
                buildSteps.Add(new CyBuildStep("Compile", delegate { return BuildStep(context); }));
            }

            progressPoints.Add(CyBuildPhaseData.COMPILE);

            return err;
        }

        /// <summary>
        /// Unlike build setup, each context adds both a Clean step and its own CLEAN progress
        /// point.
        /// </summary>
        private CyErr SetupClean(IEnumerable<CyBuildContext> buildContexts, ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            CyErr err = CyErr.Ok;

            foreach (CyBuildContext buildContext in buildContexts)
            {
                CyBuildContext context = buildContext;
                buildSteps.Add(new CyBuildStep("Clean", delegate { return CleanStep(context); }));
                progressPoints.Add(CyBuildPhaseData.CLEAN);
            }

            return err;
        }

        /// <summary>
        /// Clean steps are queued before build steps in the same collections; e.g. 2 contexts give
        /// Clean, Clean, Compile, Compile, with progress points CLEAN, CLEAN, COMPILE.
        /// </summary>
        private CyErr SetupRebuild(IEnumerable<CyBuildContext> buildContexts, ref ICollection<CyBuildStep> buildSteps, ref ICollection<CyBuildPhaseData> progressPoints)
        {
            CyErr err = SetupClean(buildContexts, ref buildSteps, ref progressPoints);

            if (err.IsOk)
            {
                err = SetupBuild(buildContexts, ref buildSteps, ref progressPoints);
            }

            return err;
        }
        #endregion

        #region Build Step
        /// <summary>
        /// Compiles this file alone as a one-element set through the context's toolchain; the
        /// dependency output is discarded.
        /// </summary>
        private CyBuildStatus BuildStep(CyBuildContext buildContext)
        {
            CySet<CyPrjMgmtFile> sourceFiles = new CySet<CyPrjMgmtFile>();
            sourceFiles.Add(this);

            CyFileDeps fileDeps;
            ICyToolChain toolchain = CyToolchainMgr.GetAppPlugin().GetToolchain(buildContext.ToolchainID);
            return toolchain.Compile(Project, buildContext, sourceFiles, out fileDeps);
        }

        /// <summary>
        /// Deletes the toolchain's output file for this file and context, then reports Succeeded
        /// once the delete call returns.
        /// </summary>
        private CyBuildStatus CleanStep(CyBuildContext buildContext)
        {
            ICyToolChain toolchain = CyToolchainMgr.GetAppPlugin().GetToolchain(buildContext.ToolchainID);
            string outputFile = toolchain.GetOutputFile(this, buildContext);
            CyFile.Delete(outputFile);

            return CyBuildStatus.Succeeded;
        }

        #endregion
    }
}
