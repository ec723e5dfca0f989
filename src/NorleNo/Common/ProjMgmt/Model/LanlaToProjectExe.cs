using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;

using NorleNo.Common.ProjMgmt.Toolchains;



namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Describes a project of format "exe"
    /// </summary>
    public class CyPrjMgmtProjectExe : CyPrjMgmtProject
    {
        #region Break Point IDs
        /// <summary>
        /// This is used for debugging. It is the guid of the break point that will be
        /// true if we are in an auto developer select situation.
        /// </summary>
        public const String BP_AutoDevSelectMode = "CyPrjMgmtProjectExe__AutoDevSelectMode";

        /// <summary>
        /// This is just to double-check we are passing in the correct setting
        /// </summary>
        public const String BP_AutoDevSelectModeFull = "Full";
        #endregion

        /// <summary>
        /// key for dependency info 
        /// currently, only used for cmodule to compile into objs distroed to other projects.
        /// Not for other projects to compile into cmodule, this is handled by dds
        /// </summary>
        private const string DEP_COMPILE_KEY = "cmpl_deps";

        /// <summary>
        /// key for dependency info
        /// </summary>
        protected const string DEP_LINK_KEY = "link_deps";

        #region Customizers
        /// <summary>
        /// This is a static constructor/factory which is used to restore a project from internal state.
        /// This is necessary because CyPrjMgmt_Project can not implement both IXmlSerializable and ISerializable.
        /// It must implement IXmlSerializable because of its inheritance tree.  Consequently, serialization
        /// must be performed via a serialization helper object (CyPrjMgmt_ProjectSerialize).  Because constructor require
        /// that restored fields be readOnly, a helper constructor method is needed.  This is it.
        /// </summary>
        /// <param name="parent">
        /// This must either be a CyPrjMgmt_Application or CyPrjMgmt_Workspace depending on what this project is
        /// </param>
        /// <param name="serializedData">
        /// This is the most specbialized version of restored data.  Data is stored/retrieved based on (projType) types in order to make it possible to 
        /// serialize arbitrary project types, but still have enough information to restore to exact type.  You can't serialize a 
        /// CyPrjMgmt_DesignProject as just a CyPrjMgmt_ExeProject, for instance (though you can serialize a CyPrjMgmt_ExeProject as a
        /// CyPrjMgmt_DesignProject).  This param is used to restore this project only.
        /// </param>
        /// <returns>
        /// An error, if any occurred, otherwise the newly restored project
        /// </returns>
        public static CyRsltOrErr<CyPrjMgmtProjectExe> Restore(ICyBaseContainer parent, CyPrjMgmtProjectExeSerialize serializedData)
        {
            var retVal = new CyPrjMgmtProjectExe(serializedData);

            CyErr err = retVal.DeserializationCleanup(parent, serializedData);
            if (err.IsNotOk)
            {
                // The partly restored project is disposed before the error is returned, so a
                // failed restore leaves no live instance behind.
                retVal.Dispose();
                return new CyRsltOrErr<CyPrjMgmtProjectExe>(err);
            }

            return new CyRsltOrErr<CyPrjMgmtProjectExe>(retVal);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Restore from serialized state
        /// </summary>
        /// <param name="serializedData">
        /// The serialzied data.
        /// </param>
        protected CyPrjMgmtProjectExe(CyPrjMgmtProjectExeSerialize serializedData)
            : base(serializedData)
        {
        }

        /// <summary>
        /// Initialize with Canonical Name
        /// </summary>
        /// <param name="canonicalName">The canonical file name of the project file.</param>
        public CyPrjMgmtProjectExe(CyAbsPath canonicalName)
            : base(canonicalName)
        {
        }

        #endregion

        #region Public/Protected
        /// <summary>
        /// NotePROG: Overriden for ICyPrjMgmtProjectExe  derived files
        /// This method should not call BuildOrRebuild
        /// Since it is called from other code
        /// </summary>
        /// <param name="context">The Build Context</param>
        /// <param name="progressMonitor">param from BuildOrRebuild </param>
        /// <returns>Indicates212 the success or if the build was slightly interrupted in some way. </returns>
        protected virtual CyBuildStatus CompileStep(CyBuildContext context, ICyBuildProgressMonitor progressMonitor)
        {
            progressMonitor.StartingPhase(CyBuildPhaseData.COMPILE);

            var cachedDeps = m_deps.GetDependencyInfo(DEP_COMPILE_KEY, context);
            CyFileDeps filteredDeps;
            var retVal = Compile(this, context, cachedDeps, out filteredDeps);

            // The filtered deps from Compile replace the cached compile deps for this context.
            // IsTargetUpToDate reads them back under DEP_COMPILE_KEY.
            m_deps.AddDependencyInfo(DEP_COMPILE_KEY, context, filteredDeps);

            return retVal;
        }

        /// <summary>
        /// The Link Step
        /// </summary>
        /// <param name="context">The Context</param>
        /// <param name="progressMonitor">param from BuildOrRebuild </param>
        /// <returns></returns>
        protected virtual CyBuildStatus LinkStep(CyBuildContext context, ICyBuildProgressMonitor progressMonitor)
        {
            CyBuildStatus retVal = CyBuildStatus.Succeeded;
            
            progressMonitor.StartingPhase(CyBuildPhaseData.LINK);
            ICyToolChain tc = GetToolchain(context.ToolchainID);
            CyFileDeps cachedDeps = m_deps.GetDependencyInfo(DEP_LINK_KEY, context);
            if (!LinkUpToDate(context, cachedDeps))
            {
                CyFileDeps newDeps;
                // The link dependencies and the command line are recorded after every link
                // attempt, even when retVal is not Succeeded. LinkUpToDate later compares against
                // exactly these stored values.
                retVal = tc.Link(this, context, out newDeps);
                m_deps.AddDependencyInfo(DEP_LINK_KEY, context, newDeps);
                // The command line is read again after the link and stored under the hex target
                // file. IsCmdLineUpToDate looks it up with the same context and hex target key.
                string cmdLine = tc.GetLinkCmdLine(this, context);
                string hexTargetFile = tc.GetHexTargetFile(this, context);
                m_cmdLineData.SetCmdLine(context, hexTargetFile, cmdLine);

                // If no link data has been registered yet, a new one is made here. Registering it
                // again below stores the updated time under the same type GUID.
                CyLinkCustomData linkData = GetCustomData(typeof(CyLinkCustomData).GUID) as CyLinkCustomData;
                if (linkData == null)
                    linkData = new CyLinkCustomData();

                // make sure the last time we were linked is set for the context
                linkData.LastLinkTime[context] = DateTime.UtcNow;

                RegisterCustomData(linkData.GetType().GUID, linkData);
            }
            else
            {
                // message the link is uptodate
                CyPrjMgr.BuildStsMsgWriter.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, CyPrjMgmtResource.StepUptoDate, CyPrjMgmtResource.Link));
            }
            return retVal;
        }
        #endregion

        #region ICyPrjMgmtProjectExe Specialization Implementation
        /// <summary>
        /// Creates the serialization object
        /// </summary>
        /// <returns>cloned serialization object for this project</returns>
        internal override IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtProjectExeSerialize(this);
        }

        public override int SortPriority
        {
            get { return 0; }
        }

        public override CyPrjType ProjType
        {
            get { return CyPrjType.DESIGN; }
        }

        /// <summary>
        /// Gets the fullpath of the target output file.
        /// </summary>
        /// <param name="buildContext">The current build context.</param>
        /// <returns>The fullpath of the target output file.</returns>
        public override string GetOutputFile(CyBuildContext buildContext)
        {
            ICyToolChain tc = GetToolchain(buildContext.ToolchainID);
            string relativeOutputFile = tc.GetHexTargetFile(this, buildContext);
            IEnumerable<KeyValuePair<string, string>> macros = tc.GetMacros(this, buildContext, string.Empty);

            // Macros come from the toolchain for this context and are expanded in the relative hex
            // target. The slashes are then made uniform so paths compare equally elsewhere.
            string retVal = CyMacro.ReplaceMacros(macros, relativeOutputFile);
            return CyPathUtil.MakeSlashesUniform(retVal);
        }

        /// <param name="settings">A toolChain settings object</param>
        protected override IEnumerable<JalvaLorettings> GetInterestingToolSettings(CyToolChainSettings settings)
        {
            // One clone is made per enumeration, and each yielded settings object belongs to that
            // clone, so changes to them do not affect the caller's settings.
            CyToolChainSettings clone = settings.Clone();
            yield return clone.GeneralSettings;
            yield return clone.AsmSettings;
            yield return clone.CompileSettings;
            yield return clone.LinkSettings;
            yield return clone.UserCommandsSettings;
        }

        /// <summary>
        /// Returns true or false based on newness of timestamps and settings 
        /// used to build this project vs referencing projects
        /// </summary>
        public override CyPrjMgmtBuildStatus IsTargetUpToDate(CyBuildContext buildContext)
        {
            bool seenFutureTimeStamp = false;
            
            // Is the compile up to date?
            CyFileDeps oldDeps = m_deps.GetDependencyInfo(DEP_COMPILE_KEY, buildContext);
            // Compile is checked before link, and link before dependent projects. The first
            // out-of-date result returns at once, so later checks are not run.
            if (!IsCompileUpToDate(oldDeps, buildContext))
                return CyPrjMgmtBuildStatus.OutOfDate;

            // Is the link up to date?
            oldDeps = m_deps.GetDependencyInfo(DEP_LINK_KEY, buildContext);
            if (!LinkUpToDate(buildContext, oldDeps))
                return CyPrjMgmtBuildStatus.OutOfDate;

            // Are all the 'tied up with us' projects up to date?
            CyErr err;
            List<CyPrjMgmtProject> intendedProjs = ParentWrkspc.GetCodeDependencyProjects(this, CyPrjMgmtDependencySetFlags.User, out err);
            // If the dependency lookup fails, the target is reported as out of date, so a build
            // runs instead of trusting data that is not complete.
            if (err.IsNotOk)
                return CyPrjMgmtBuildStatus.OutOfDate;

            foreach(var depProj in intendedProjs)
            {
                // Projects that have no workspace are skipped and do not make this target out of
                // date.
                if (depProj.Workspace == null) // not linked because it was missing...
                    continue;

                // IsTargetUpToDate is called twice on each dependent project, and each call
                // repeats that project's whole check, including its own dependent projects.
                if (depProj.IsTargetUpToDate(buildContext) == CyPrjMgmtBuildStatus.OutOfDate)
                    return CyPrjMgmtBuildStatus.OutOfDate;
                if (depProj.IsTargetUpToDate(buildContext) == CyPrjMgmtBuildStatus.TimeStampFromFuture)
                    seenFutureTimeStamp = true;
            }

            // A future timestamp is reported only after every dependent project has been checked
            // and none was out of date, because OutOfDate takes precedence.
            if (seenFutureTimeStamp)
                return CyPrjMgmtBuildStatus.TimeStampFromFuture;

            return CyPrjMgmtBuildStatus.UpToDate;
        }

        /// <summary>
        /// Does the Link step need to be run?
        /// </summary>
        /// <param name="buildContext">The build context</param>
        /// <param name="oldDeps">
        /// Dictionary mapping the output file of this build step to the input
        /// files that affect that output file.</param>
        /// <returns>true/false based on if this project requires a re-link</returns>
        protected virtual bool LinkUpToDate(CyBuildContext buildContext, CyFileDeps oldDeps)
        {
            // The checks run from cheapest to most costly and stop at the first failure. Any
            // missing or failed data counts as out of date, so a wrong answer can only cause an
            // extra link and never skip a needed one.
            if (!DepsUpToDate(oldDeps))
                return false;

            // Check to see if the object file list is the same
            if (!IsObjListUpToDate(buildContext, oldDeps))
                return false;

            if (!IsLibListCorrect(buildContext))
                return false;

            // Check to see if the command line makes sense, if it doesn't then
            // something is out of date.
            if (!IsCmdLineUpToDate(buildContext))
                return false;

            return true;
        }

        /// <summary>
        /// Determines if the list of object files in the oldDeps link step still
        /// matches up with what is acutally on disk (should we link those files, any
        /// new files, or any deleted files).
        /// </summary>
        /// <param name="buildContext">The active build context</param>
        /// <param name="oldDeps">The old list of dependencies..</param>
        /// <returns>true if the list is correct and no relinking is required</returns>
        private bool IsObjListUpToDate(CyBuildContext buildContext, CyFileDeps oldDeps)
        {
            ICyToolChain tc = GetToolchain(buildContext.ToolchainID);
            CyApp app = CyApp.GetCurrentApp();
            CyPathUtil pu = app.PathUtil;
            CyErr err;

            // Get the list of expected object files
            List<CyPrjMgmtFile> objects = GetFilesByAction(buildContext, CyFileType.SOURCE_ASM, CyFileType.SOURCE_C);
            string objFileExt = tc.ObjectFileExt;
            List<string> expectedObjFiles = new List<string>();
            string expandOutputDir = tc.GetExpandedOutputDir(this, buildContext, string.Empty);

            foreach (CyPrjMgmtFile po in objects)
            {
                string objFile = tc.GetOutputFile(po, buildContext);
                expectedObjFiles.Add(objFile);
            }

            // Get the list of object files that were linked against the last time
            // link was called.
            string hexTargetFile = tc.GetHexTargetFile(this, buildContext);
            List<string> linkedAgainstObjs = oldDeps.GetDependencies(hexTargetFile);
            // With no recorded dependencies for the hex target, for example before the first link,
            // the object list counts as changed.
            if (linkedAgainstObjs == null)
                return false;
            List<string> linkedAgainstObjFilesCanonical = new List<string>();

            foreach (string file in linkedAgainstObjs)
            {
                // Recorded paths are made canonical against the expanded output dir. Any path that
                // fails to convert forces a relink.
                string canonicalFile = pu.CreateCanonical(file, expandOutputDir, out err);
                if (err.IsNotOk)
                    return false;
                linkedAgainstObjFilesCanonical.Add(canonicalFile);
            }

            // Some of the link info may have been linker scripts or library files
            List<string> linkedAgainstObjFilesCanonicalFiltered = new List<string>();
            foreach (string file in linkedAgainstObjFilesCanonical)
            {
                // Only files with the toolchain's object extension are compared. Linker scripts
                // and libraries in the same dependency list are dropped here, and IsLibListCorrect
                // checks the libraries.
                if (CyBasic.StringEqual(objFileExt, Path.GetExtension(file)))
                    linkedAgainstObjFilesCanonicalFiltered.Add(file);
            }

            // Make sure we have the same number of files in both lists.
            if (expectedObjFiles.Count != linkedAgainstObjFilesCanonicalFiltered.Count)
                return false;

            // Now compare the file names (be wary of case insensitive)
            foreach (string expectedObj in expectedObjFiles)
            {
                bool isFound = false;
                foreach (string linkedAgainstObj in linkedAgainstObjFilesCanonicalFiltered)
                {
                    // Each expected object only has to appear somewhere in the list. Together with
                    // the equal counts, this treats the two lists as the same set when neither
                    // holds duplicates.
                    if (CyPathUtil.ArePathsTheSame(expectedObj, linkedAgainstObj))
                    {
                        isFound = true;
                        break;
                    }
                }

                // If this object wasn't List in the linked against list of files - we need to relink...
                if (!isFound)
                    return false;
            }

            // Everything worked okay - the object file list is unchanged and we don't need to do anything
            return true;
        }

        /// <summary>
        /// Checks to see if the current command line we are about to execute in link
        /// is the same command line used in the past.  If it is, we do not need to
        /// relink - otherwise we do.
        /// </summary>
        /// <param name="buildContext">The active build context</param>
        /// <returns>true if the command line is identical</returns>
        private bool IsCmdLineUpToDate(CyBuildContext buildContext)
        {
            ICyToolChain tc = GetToolchain(buildContext.ToolchainID);
            string newCmdLine = tc.GetLinkCmdLine(this, buildContext);
            string hexTargetFile = tc.GetHexTargetFile(this, buildContext);
            string cmdLine = m_cmdLineData.GetCmdLine(buildContext, hexTargetFile);

            // An ordinal string comparison is used, so a stored null, as before the first link,
            // never matches a real command line.
            return cmdLine == newCmdLine;
        }

        /// <summary>
        /// Decides whether the set of library files to link against still matches the last link.
        /// Returns false, meaning relink, on any lookup or path error.
        /// </summary>
        private bool IsLibListCorrect(CyBuildContext buildContext)
        {
            ICyToolChain tc = GetToolchain(buildContext.ToolchainID);
            CyApp app = CyApp.GetCurrentApp();
            CyPathUtil pu = app.PathUtil;
            CyErr err;

            // First we need to check the list of library files that we need to link against
            //   and compare them to the old stuff we have
            // ----------------------------------------
            List<CyPrjMgmtProject> libDeps = ParentWrkspc.GetCodeDependencyProjects(this, CyPrjMgmtDependencySetFlags.All, out err);
            if (!err.IsOk)
                return false;

            // Filter out to make sure we only have library files
            string libExt = tc.LibraryExtension;

            string targetHexFile = tc.GetHexTargetFile(this, buildContext);
            // The hex target is made canonical against VirtualDirectoryName, while
            // IsObjListUpToDate anchors at the output dir. The stored targets are matched against
            // this form.
            targetHexFile = pu.CreateCanonical(targetHexFile, VirtualDirectoryName, out err);
            if (!err.IsOk)
                return false;

            // my convert on false must not be working here to remove the forward slashes
            targetHexFile = CyPathUtil.MakeSlashesUniform(targetHexFile);
            // This repeats the check of err from CreateCanonical above, because MakeSlashesUniform
            // does not set err.
            if (!err.IsOk)
                return false;

            // Calculate *every* library file we should be linking against
            List<string> linkLibList = GetExpectedLibraryDependencies(buildContext, libDeps);

            // Now get what we've already linked against in the past.
            CyFileDeps fileDeps = m_deps.GetDependencyInfo(DEP_LINK_KEY, buildContext);
            List<string> linkedAgainstFiles = null;
            // The stored targets are searched one by one instead of looked up by key, because the
            // key may differ in case or slash style from targetHexFile.
            foreach (string target in fileDeps.Targets)
            {
                var formattedTarget = CyPathUtil.MakeSlashesUniform(target);

                if (targetHexFile.Equals(formattedTarget, StringComparison.OrdinalIgnoreCase))
                {
                    linkedAgainstFiles = fileDeps.GetDependencies(target);
                    break;
                }
            }

            if (linkedAgainstFiles == null)
                return false;

            // Make sure we have a canonical name for everything in this list
            List<string> linkedAgainstFilesCanonical = new List<string>();
            foreach (string filename in linkedAgainstFiles)
            {
                string canonFile = pu.CreateCanonical(filename, VirtualDirectoryName, out err);
                if (!err.IsOk)
                    return false;
                linkedAgainstFilesCanonical.Add(canonFile);
            }

            // Get rid of link scripts - there is no way of determining whether or not this has changed anyway..
            List<string> linkedAgainstLibFilesCanonical = new List<string>();
            foreach (string file in linkedAgainstFilesCanonical)
            {
                // Only files with the library extension are kept, so link scripts and objects in
                // the same list do not affect the count check.
                if (CyBasic.StringEqual(libExt, Path.GetExtension(file)))
                    linkedAgainstLibFilesCanonical.Add(file);
            }

            // Make sure we have the same number of files in both lists.
            if (linkLibList.Count != linkedAgainstLibFilesCanonical.Count)
                return false;

            // Now compare the file names (be wary of case insensitive)
            foreach (string linkLib in linkLibList)
            {
                bool isFound = false;
                foreach (string linkedAgainstLib in linkedAgainstLibFilesCanonical)
                {
                    if (CyPathUtil.ArePathsTheSame(linkLib, linkedAgainstLib))
                    {
                        isFound = true;
                        break;
                    }
                }

                // If this lib wasn't in the linked against list of files - we need to relink...
                if (!isFound)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets a list of the expected library dependencies for a given project/build context.
        /// </summary>
        /// <param name="buildContext">The build context used to make the dependency list.</param>
        /// <param name="libDeps">
        /// The list of project library dependencies (CyPrjMgmtProject is just used as a means
        /// of specifying a project output) that this project has.
        /// </param>
        /// <returns>
        /// The list of expected library dependencies.
        /// </returns>
        /// <remarks>
        /// Internal for unit testing.
        /// </remarks>
        internal virtual List<string> GetExpectedLibraryDependencies(CyBuildContext buildContext, List<CyPrjMgmtProject> libDeps)
        {
            List<string> result = new List<string>();

            foreach(var lib in libDeps)
            {
                var libFile = lib.GetOutputFile(buildContext);
                libFile = CyPathUtil.MakeSlashesUniform(libFile);

                // Don't add if the file is a system library deps and it doesn't exist in the
                // file system.
                if (CyPrjMgr.GetDependencySet(lib.VirtualName) == CyPrjMgmtDependencySet.System &&
                    !File.Exists(libFile))
                {
                    continue; // don't add
                }

                // The linker has trouble if we have hex files listed here - this must 
                // link against the compiled library instead...
                if (libFile.EndsWith(".hex"))
                    continue;

                result.Add(libFile);
            }

            return result;
        }

        /// <summary>
        /// Gets a list of additional libraries to link against
        /// </summary>
        /// <param name="context">The Active Build Context</param>
        /// <returns></returns>
        public virtual string[] AdditionalLinkLibraries(CyBuildContext context)
        {
            return new string[0];
        }
        #endregion // ICyPrjMgmtProjectExe Specialization Implementation

        #region CyPrjMgmtProject Overrides

        /// <summary>
        /// The processors selected for this project.  
        /// </summary>
        public override IEnumerable<CyDcProcessor> SelectedProcessors
        {
            // Returns a new empty array on each call, and the setter ignores the value, so this
            // project type never reports selected processors.
            get { return new CyDcProcessor[]{}; }
            set { }
        }

        /// <summary>
        /// The processors supported for this project.
        /// </summary>
        public override IEnumerable<CyDcProcessor> SupportedProcessors
        {
            get { return new CyDcProcessor[] {}; }
        }

        #endregion // CyPrjMgmtProject Overrides
    }

    /// <summary>
    /// This is the custom data associated with an exe project and will contain
    /// things like a list of libraries we linked against.
    /// </summary>
    [Guid("769D31EA-68B1-4f0c-B90A-7C10A43EE563")]
    [CyTypeMapper]
    public class CyLinkCustomData : ICyCustomData, IXmlSerializable, ICyCloneable<ICyCustomData>, ICloneable
    {
        /// <summary>
        /// Current Version of this data
        /// </summary>
        private int Version
        {
            get;
            set;
        }

        /// <summary>
        /// This is a map between build contexts and the time link was last called for that
        /// build context.
        /// </summary>
        public Dictionary<CyBuildContext, DateTime> LastLinkTime { get; set; }

        /// <summary>
        /// Initializes a new instance of the CyLinkCustomData class.
        /// </summary>
        public CyLinkCustomData()
        {
            Version = 1;
            m_miscSerializer = new CyXmlMiscSerializer();
            LastLinkTime = new Dictionary<CyBuildContext, DateTime>();
        }

        /// <summary>
        /// Initializes a new instance of the CyLinkCustomData class.
        /// From a given model
        /// </summary>
        /// <param name="orig">the model to copy</param>
        private CyLinkCustomData(CyLinkCustomData orig)
        {
            Version = orig.Version;
            CanonicalAnchor = orig.CanonicalAnchor;
            // The misc serializer is shared with the original and not copied, so unknown data kept
            // by a clone and by its source is the same object. LastLinkTime below is a new
            // dictionary, so editing one copy's times does not change the other's.
            m_miscSerializer = orig.m_miscSerializer;

            LastLinkTime = new Dictionary<CyBuildContext, DateTime>();
            foreach (var kvp in orig.LastLinkTime)
            {
                LastLinkTime.Add(kvp.Key, kvp.Value);
            }
        }

        #region ICyCustomData Members

        /// <summary>
        /// Tells us how this data will be serialized
        /// </summary>
        public CySerializationMode DataType
        {
            // OutputOnly is returned as the serialization mode for this data.
            get { return CySerializationMode.OutputOnly; }
        }

        /// <summary>
        /// The canonical anchor for this data.
        /// </summary>
        public string CanonicalAnchor { get; set; }

        /// <summary>
        /// Allows data to do any fix-ups necessary after deserialization is complete.
        /// </summary>
        public CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
        {
            // Nothing to do at this time.
            return CyErr.Ok;
        }

        #endregion

        #region IXmlSerializable Members - NEW

        /// <summary>
        /// No schema is provided.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Read this back in from serialization
        /// </summary>
        /// <param name="reader">reader to read the type start element</param>
        public void ReadXml(XmlReader reader)
        {
            // read start element
            int version;
            string typeName;
            CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyLinkCustomData), out typeName, out version);

            switch (version)
            {
                case 1:
                    Deserialize(reader);
                    break;

                default:
                    // Only version 1 is understood. Any other version throws, and CheckEndElement
                    // below is never reached.
                    throw new CyXmlUnknownVersion(typeof(CyPrjMgmtProject).ToString(), version, reader.Depth);
            }

            CyXmlSerializableTools.CheckEndElement(reader, typeName);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        /// <summary>
        /// Does the actual deserialization
        /// </summary>
        /// <param name="reader">reader to read the serialization xml</param>
        private void Deserialize(XmlReader reader)
        {
            CyXmlSerializableTools.ReadToContent(reader);

            // setup the marks - used for subtree things
            CyXmlSubtreeMarker subtreeMarker = new CyXmlSubtreeMarker(reader);
            while (!subtreeMarker.IsDone())
            {
                switch (reader.LocalName)
                {
                    case "link_deps_times":
                        DeserializeLastLinkTimes(reader);
                        // After the name/value list the reader is moved to the next content node,
                        // so the loop sees the next element's LocalName and not whitespace.
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;

                    default:
                        // Elements this version does not know are handed to m_miscSerializer
                        // rather than skipped. The subtree marker only finishes if something moves
                        // the reader past each element.
                        m_miscSerializer.AddData(reader);
                        break;
                }
            }
        }

        /// <summary>
        /// Since this is a name/value pair list we need to do our own manual deserialization here.
        /// </summary>
        private void DeserializeLastLinkTimes(XmlReader reader)
        {
            // The map is replaced before parsing starts. If the read throws partway, whatever
            // entries were parsed before the failure are kept and the rest are lost, and no
            // exception reaches the caller.
            LastLinkTime = new Dictionary<CyBuildContext, DateTime>();
            try
            {
                var kvps = CyXmlSerializableTools.ReadNameValList(reader);
                foreach (var kvp in kvps)
                {
                    var context = CyBuildContext.DeSerialize(kvp.Key);
                    long time;
                    // An entry is dropped when its context fails to deserialize or its time is not
                    // a whole number. The other entries are still kept, so one bad pair does not
                    // lose the rest.
                    if (context.IsOk && long.TryParse(kvp.Value, out time))
                    {
                        // Times are stored as UTC file times. For example, a value written by
                        // ToFileTimeUtc in WriteXml comes back here as the same UTC instant, so
                        // the round trip keeps the time and its kind.
                        LastLinkTime[context.Value] = DateTime.FromFileTimeUtc(time);
                    }
                }
            }
            catch (Exception)
            {
                // Out of date data - no worries.
            }
        }

        /// <summary>
        /// Write this classes state out
        /// </summary>
        /// <param name="writer">writer to write the xml</param>
        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyLinkCustomData), Version);

            // note we have to do this manually
            writer.WriteStartElement("link_deps_times");
            CyXmlSerializableTools.WriteNameValPairList(writer, LastLinkTime, context => context.Serialize(), time => time.ToFileTimeUtc().ToString());
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// The item used to serialize the actual unknown data.
        /// </summary>
        private CyXmlMiscSerializer m_miscSerializer;

        public ICyCustomData Clone()
        {
            return new CyLinkCustomData(this);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
