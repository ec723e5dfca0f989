/*
 * Models one project in the project tree and runs its life cycle: loading from serialized data,
 * saving the project file and a separate per-user data file, renaming, gathering files for bundles
 * or Save As, and deciding what an incremental build must compile. Tool settings are cached per
 * build context (toolchain, processor, configuration) and created on demand by
 * GetToolChainSettings, which the deserializing constructor, the property-page accessors and
 * include-path lookup all share. User data (the dependency list, the last compile command lines
 * and other local-only custom data) is read lazily the first time CustomData is touched, and
 * SaveUserData writes it back after successful builds and saves. A build runs SetupBuild, then
 * steps such as Compile that compare timestamps and recorded command lines, then FinishBuild,
 * which saves and reports memory use. Event subscription is guarded by a per-instance lock, while
 * raising an event takes a single lock shared by every project.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Library.ComponentState;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.JalneMex;
using NorleNo.Extensions.Scc;
using NorleNo.Framework;
using NorleNo.Framework.SCCMgr;

namespace NorleNo.Common.ProjMgmt.Model
{
    public abstract class CyPrjMgmtProject : CyPrjMgmtBaseContainer, ICyDocument, ICyLoadedFile,
        ICyBuildable, ICyPrjFolderContainer, ICyMCUFolderContainer, ICyPrjMgmtItemProperties,
        ICyProjectMarker, ICyPrjMgmtPersister, IDisposable
    {
        #region data fields

        /// <summary>
        /// Identity of this in-memory instance, exposed as ProjectID; the setter only accepts a
        /// value while this is still Guid.Empty.
        /// </summary>
        private Guid m_uniqueTransientGuid;
        /// <summary>
        /// Last compile command line per build context and file, kept in the user data file;
        /// GetCompileFiles compares against it to force a recompile when options change, and
        /// UpdateFileCmdLines refreshes it after each compile.
        /// </summary>
        protected CyCmdLineData m_cmdLineData;
        private Guid m_toolchainID;
        /// <summary>
        /// SaveTo stamps this with the running application version before writing and puts the old
        /// value back in its finally block unless the project's own file was saved.
        /// </summary>
        private Version m_appVersionLastSavedWith;
        private string m_appVersionLastSavedWithPretty;
        /// <summary>
        /// UTC write time of the project file, taken at load and after each save of the project's
        /// own file; ReloadFile(false) reloads only when the file on disk is newer than this.
        /// </summary>
        private DateTime m_lastModifiedTime;
        /// <summary>
        /// Null until LoadCustomDataIfNotLoadedYet first runs; after that it holds the merged
        /// contents of the user data file plus anything registered since.
        /// </summary>
        private CyPrjMgmtProjectCustomData m_customData;
        /// <summary>
        /// Dependency list stored in the user data file; LoadDepInfo may replace the whole object,
        /// and OnNamesChanged clears it.
        /// </summary>
        protected CyConfDepList m_deps;
        private DralaZatateMap m_stateMap;
        private bool m_generateDescriptionFiles;
        /// <summary>
        /// Last flash and RAM figures from OnMemoryUsageChanged, kept after the build ends;
        /// FinishBuild resends them only when no report reached the current reporter.
        /// </summary>
        private Tuple<int, int> m_memoryUsage;
        /// <summary>
        /// Reset by SetupBuild and set by OnMemoryUsageChanged, so FinishBuild knows whether the
        /// reporter already received memory figures during this build.
        /// </summary>
        private bool m_memoryUsageReported;
        /// <summary>
        /// Switched on by SaveAs only while it writes the temporary copy, and read through
        /// SerializeAsCanonicalPaths.
        /// </summary>
        private bool m_serializeAsCanonicalPaths;

        #endregion

        #region events

        /// <summary>
        /// Backing delegates for the public events; the accessors below add and remove under the
        /// instance lock m_lock, while the On... methods raise under the shared m_staticLock.
        /// </summary>
        private event EventHandler m_modified;
        private event EventHandler m_disposed;
        private event EventHandler m_projectRefreshed;
        private event EventHandler m_projectTopComponentChanged;
        private event EventHandler m_saved;

        public event EventHandler Saved
        {
            add { lock (m_lock) { m_saved += value; } }
            remove { lock (m_lock) { m_saved -= value; } }
        }

        /// <summary>
        /// Raised only from SaveTo after it writes the project's own file; a copy written to
        /// another path does not raise it. Holding the static lock means at most one project raises
        /// any of these events at a time.
        /// </summary>
        protected virtual void OnSaved()
        {
            lock (m_staticLock)
            {
                CyBasic.RaiseEvent(m_saved, this, EventArgs.Empty);
            }
        }

        public event EventHandler Modified
        {
            add { lock (m_lock) { m_modified += value; } }
            remove { lock (m_lock) { m_modified -= value; } }
        }

        public event EventHandler Disposed
        {
            add { lock (m_lock) { m_disposed += value; } }
            remove { lock (m_lock) { m_disposed -= value; } }
        }

        public event EventHandler ProjectRefreshed
        {
            add { lock (m_lock) { m_projectRefreshed += value; } }
            remove { lock (m_lock) { m_projectRefreshed -= value; } }
        }

        public event EventHandler ProjectTopComponentChanged
        {
            add { lock (m_lock) { m_projectTopComponentChanged += value; } }
            remove { lock (m_lock) { m_projectTopComponentChanged -= value; } }
        }

        /// <summary>
        /// Sets IsModified before raising, so handlers already see the project as modified; the
        /// public parameterless OnModified runs the permission check and then calls this.
        /// </summary>
        protected virtual void OnModified(EventArgs e)
        {
            lock (m_staticLock)
            {
                IsModified = true;
                CyBasic.RaiseEvent(m_modified, this, e);
            }
        }

        /// <summary>
        /// Raised by ReloadFile after another instance's state has been copied in through
        /// RefreshFromOther.
        /// </summary>
        protected virtual void OnProjectRefreshed()
        {
            lock (m_staticLock)
            {
                CyBasic.RaiseEvent(m_projectRefreshed, this, EventArgs.Empty);
            }
        }

        protected virtual void OnProjectTopComponentChanged()
        {
            lock (m_staticLock)
            {
                CyBasic.RaiseEvent(m_projectTopComponentChanged, this, EventArgs.Empty);
            }
        }

        #endregion

        #region class member properties

        /// <summary>
        /// Cache of settings per build context, filled by GetToolChainSettings and by the
        /// deserializing constructor; RefreshFromOther replaces the whole dictionary with the other
        /// instance's one.
        /// </summary>
        private CyDictionary<CyBuildContext, CyToolChainSettings> m_toolchainSettings = new CyDictionary<CyBuildContext, CyToolChainSettings>();

        public Guid ToolchainID
        {
            get { return m_toolchainID; }
            // Every assignment raises TOOLSET_CHANGED, even when the value is unchanged and even
            // from the constructor; the setter does not mark the project modified, which
            // SetToolChainID does only on a real change.
            set
            {
                m_toolchainID = value;
                CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.TOOLSET_CHANGED, GetAsMarker());
            }
        }

        internal IEnumerable<KeyValuePair<CyBuildContext, CyToolChainSettings>> ToolChainSettings
        {
            get { return m_toolchainSettings; }
        }

        /// <summary>
        /// Returns the cached settings for a context or creates and caches them on first request,
        /// so edits made through the returned object stay with the project and are later
        /// serialized.
        /// </summary>
        public CyToolChainSettings GetToolChainSettings(CyBuildContext context)
        {
            CyToolChainSettings settings;
            if (!m_toolchainSettings.TryGetValue (context, out settings))
            {
                var mgr = CyToolchainMgr.GetAppPlugin();
                ICyToolChain toolchain;
                // A missing toolchain manager or an unregistered toolchain yields
                // CyUnregisteredToolChainSettings; that placeholder is cached too, so this
                // instance keeps it for the context even if the toolchain becomes available later.
                if (mgr != null && mgr.TryGetToolchain(context.ToolchainID, out toolchain))
                {
                    settings = toolchain.CreateSettings (context.Processor, context.Configuration);
                }
                else
                {
                    settings = new CyUnregisteredToolChainSettings();
                }

                m_toolchainSettings[context] = settings;
            }

            return settings;
        }

        public DralaZatateMap ComponentStateMap
        {
            get { return m_stateMap; }
        }

        /// <summary>
        /// Instance lock for event subscription and for registering, removing and saving custom
        /// data; it is separate from m_staticLock, which only guards raising events.
        /// </summary>
        protected readonly object m_lock = new object ();
        public Version AppVersionLastSavedWith
        {
            get { return m_appVersionLastSavedWith; }
        }

        public string AppVersionLastSavedWithPretty
        {
            get { return m_appVersionLastSavedWithPretty; }
        }

        public string DefaultTab
        {
            get { return m_defaultTab; }
        }

        /// <summary>
        /// Sets both version fields together so that SaveTo can stamp them and roll them back as
        /// one pair.
        /// </summary>
        void SetAppVersionLastSavedWith(Version version, string prettyVersion)
        {
            m_appVersionLastSavedWith = version;
            m_appVersionLastSavedWithPretty = prettyVersion;
        }

        /// <summary>
        /// Set by OnModified(EventArgs) and cleared by SaveTo once the project's own file is
        /// written; SetupBuild and FinishBuild test it to decide whether to save.
        /// </summary>
        public bool IsModified { get; protected internal set; }

        /// <summary>
        /// Searched again on every read rather than cached, so it follows the project if it is
        /// moved to another container.
        /// </summary>
        public CyPrjMgmtWrkspc ParentWrkspc
        {
            get
            {
                CyPrjMgmtWrkspc wrkspc = CyPrjMgmtItem.FindOwningWksp(this);
                return wrkspc;
            }
        }
        #endregion

        #region toof of class member methods

        public ICyToolChain GetCurrentToolchain()
        {
            return GetToolchain(ToolchainID);
        }
        #endregion

        #region project user data file property methods
        /// <summary>
        /// Path of the per-user side file: the project's canonical path with CyPrjMgr.UserFileExt
        /// appended to the full name, extension included.
        /// </summary>
        internal string UserDataFile
        {
            get
            {
                return CreateUserDataFile(CanonicalName);
            }
        }

        private static string CreateUserDataFile(CyAbsPath prjCanonicalName)
        {
            return prjCanonicalName.ToString() + CyPrjMgr.UserFileExt;
        }
        #endregion

        #region member fields

        /// <summary>
        /// One lock object for every project instance, so raising Saved, Modified, ProjectRefreshed
        /// or ProjectTopComponentChanged on any project waits for every other project's event
        /// raising to finish.
        /// </summary>
        protected static readonly object m_staticLock = new object ();

        /// <summary>
        /// Passed by reference to CyDocumentManager.IsFirstReloadQuery in ShouldBeReloaded, which
        /// can update it between queries; it starts at DateTime.MinValue.
        /// </summary>
        [CyNonSerializable]
        DateTime m_reloadQueryTime = DateTime.MinValue;

        /// <summary>
        /// Keys compare without regard to case; PrepForBuild replaces the whole dictionary, and
        /// SetupBuild and SaveTo test it for the automatic device selection key.
        /// </summary>
        protected IDictionary<String, String> m_buildParams = new Dictionary<String, String> (StringComparer.OrdinalIgnoreCase);

        protected string m_defaultTab = "Galdenia";

        #endregion

        #region ICyLoadFile Members

        public bool IsReloadable
        {
            get { return true; }
        }

        #endregion

        #region project identity

        /// <summary>
        /// Save As is offered only while the build manager is idle and the debugger provider is not
        /// debugging.
        /// </summary>
        public bool IsSaveAsMenuItemCurrentlyValid
        {
            get
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                return !prjMgr.BuildMgr.IsBusy && !prjMgr.DebuggerProvider.Debugging;
            }
        }

        /// <summary>
        /// Non-null only from a SetupBuild given at least one context until FinishBuild clears it;
        /// OnMemoryUsageChanged reports nothing while it is null.
        /// </summary>
        public CyBuildReporter BuildReporter { get; private set; }

        /// <summary>
        /// Null-tolerant helper for callers that pass a project which may be null, such as the
        /// build error report in Compile.
        /// </summary>
        public static Guid? GetProjectId(CyPrjMgmtProject proj)
        {
            if (proj != null)
            {
                return proj.ProjectID;
            }

            return null;
        }

        public Guid ProjectID
        {
            get { return m_uniqueTransientGuid; }
            internal set
            {
                // Write-once: the first non-empty value sticks and later assignments are ignored.
                // Assigning Guid.Empty while the field is still empty changes nothing and leaves
                // it open for a later real value.
                if (Guid.Empty == m_uniqueTransientGuid)
                {
                    m_uniqueTransientGuid = value;
                }
            }
        }

        /// <summary>
        /// Taken from the project file when loading; a new project built through the path
        /// constructor gets a fresh Guid.
        /// </summary>
        public Guid DataReporterProjectID { get; private set; }

        public override CyPrjMgmtProject Project
        {
            get { return this; }
        }

        public override int SortPriority
        {
            get { return 1; }
        }

        public override bool CanCut
        {
            get { return false; }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Rebuilds a project from its serialized form: copies identity and version fields, creates
        /// empty state objects, reads the file's write time and replays every persisted tool
        /// setting into the per-context settings cache.
        /// </summary>
        protected CyPrjMgmtProject(CyPrjMgmtProjectSerialize serializedData)
            : base(serializedData.CanonicalFileAbsPath, serializedData)
        {
            IsModified = false;
            // Uses the property, not the field, so TOOLSET_CHANGED is raised while the object is
            // still being built.
            ToolchainID = serializedData.ToolchainID;
            m_defaultTab = serializedData.DefaultTab;
            m_appVersionLastSavedWith = serializedData.AppVersionLastSavedWith;
            m_appVersionLastSavedWithPretty = serializedData.AppVersionLastSavedWithPretty;
            DataReporterProjectID = serializedData.DataReporterProjectID;
            m_generateDescriptionFiles = serializedData.GenerateDescriptionFiles;
            GlobalSettings = new CyGlobalProjectSettings();
            m_stateMap = new DralaZatateMap();
            m_deps = new CyConfDepList();
            m_cmdLineData = new CyCmdLineData();
            // Records the file's current write time so a later ReloadFile(false) can tell whether
            // the file was changed on disk after loading.
            CyFile.GetLastWriteTimeUtc(VirtualName, out m_lastModifiedTime);

            var mgr = CyToolchainMgr.GetAppPlugin();
            foreach (CyPrjMgmtToolSettingSerialize setting in serializedData.ToolchainSettings)
            {
                var context = setting.Context;
                // Generic CortexM3 is the default when the manager is missing or the toolchain is
                // unknown; a known toolchain gets CortexM3 if it supports it and CortexM0
                // otherwise, and the context is rebuilt with the same toolchain and configuration.
                if (context.Processor.Type == CyDcProcessorType.NoTarget)
                {
                    // Settings saved without a processor get the generic processor the toolchain supports
                    var processor = CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.CortexM3);
                    ICyToolChain toolchain;
                    if (mgr != null && mgr.TryGetToolchain(context.ToolchainID, out toolchain))
                    {
                        processor = toolchain.SupportsProcessorType(CyDcProcessorType.CortexM3)
                            ? CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.CortexM3)
                            : CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.CortexM0);
                    }
                    context = new CyBuildContext(context.ToolchainID, processor, context.Configuration);
                }

                // Creates and caches the settings for the adjusted context on first use, so all
                // settings that map to one context accumulate in one object.
                var settings = GetToolChainSettings(context);
                // Each persisted entry is routed by its tool key to one settings group; a key that
                // maps to none of the listed tools is skipped without error.
                switch (CyToolChainSettings.GetToolFromKey(setting.Tool))
                {
                    case CyPropertyPagesEnums.None:
                        settings.GeneralSettings.SetFromPersistedValue(setting.Category, setting.ID, setting.Value);
                        break;
                    case CyPropertyPagesEnums.Asm:
                        settings.AsmSettings.SetFromPersistedValue(setting.Category, setting.ID, setting.Value);
                        break;
                    case CyPropertyPagesEnums.Compile:
                        settings.CompileSettings.SetFromPersistedValue(setting.Category, setting.ID, setting.Value);
                        break;
                    case CyPropertyPagesEnums.LibGen:
                        settings.LibrarySettings.SetFromPersistedValue(setting.Category, setting.ID, setting.Value);
                        break;
                    case CyPropertyPagesEnums.Link:
                        settings.LinkSettings.SetFromPersistedValue(setting.Category, setting.ID, setting.Value);
                        break;
                    case CyPropertyPagesEnums.UserCommands:
                        settings.UserCommandsSettings.SetFromPersistedValue(setting.Category, setting.ID, setting.Value);
                        break;
                }
            }

            // When the base constructor dropped items during cleanup, marking the project modified
            // makes the next save write out the pruned item list.
            if (ItemsRemovedOnDeserializationCleanup)
            {
                IsModified = true;
            }
        }

        /// <summary>
        /// Creates a brand-new project: the version stamp is the running application's, the write
        /// time stays at its default so any disk time compares newer, and ToolchainID is left as
        /// Guid.Empty.
        /// </summary>
        protected CyPrjMgmtProject(CyAbsPath canonicalName)
            : base(canonicalName)
        {
            SetAppVersionLastSavedWith(CyApp.AssemblyInformationalVersionClass, CyApp.GetCurrentApp().AppVersionText.Trim());
            IsModified = false;
            m_lastModifiedTime = default(DateTime);
            m_deps = new CyConfDepList();
            m_cmdLineData = new CyCmdLineData();
            GlobalSettings = new CyGlobalProjectSettings();
            DataReporterProjectID = Guid.NewGuid();
            m_stateMap = new DralaZatateMap();
        }

        #endregion

        #region naming

        /// <summary>
        /// Uses the canonical file name without its extension, so a project stored as Design01 plus
        /// an extension displays as "Design01".
        /// </summary>
        protected override string CalcDisplayName()
        {
            return CanonicalName.FileNameWithoutExtension;
        }

        /// <summary>
        /// Turns the project rename action into the action and new canonical name pair the base
        /// rename logic expects, passing any validation or naming error through unchanged.
        /// </summary>
        protected override CyRsltOrErr<Tuple<CyPrjMgmtItem.ICyRenameAction, CyAbsPath>> CreateRenameActionForSelf(string newDisplayName)
        {
            var rslt = CyProjectRenameAction.Create(this, newDisplayName);
            if (rslt.IsNotOk)
            {
                return new CyRsltOrErr<Tuple<CyPrjMgmtItem.ICyRenameAction, CyAbsPath>>(rslt.Error);
            }

            return new CyRsltOrErr<Tuple<CyPrjMgmtItem.ICyRenameAction, CyAbsPath>>(
                Tuple.Create<CyPrjMgmtItem.ICyRenameAction, CyAbsPath>(rslt.Value, rslt.Value.NewCanonicalName));
        }

        /// <summary>
        /// Collects every rename action needed besides renaming the project file itself: items
        /// stored under the project directory, the user data file, optional look-alike files and
        /// then whatever the base class adds. Each handled item and file is recorded in the
        /// processed sets so later steps do not add it twice.
        /// </summary>
        protected override CyErr CreateAdditionalRenameActions(string newDisplayName, CyAbsPath newCanonicalName,
            List<CyPrjMgmtItem.ICyRenameAction> actions, HashSet<CyPrjMgmtItem> alreadyProcessedItems,
            HashSet<CyAbsPath> alreadyProcessedFiles, CyPrjMgmtItem.CyRenameOptionFilesBehavior renameOptionalFiles)
        {
            // Climbs to the tree root so that AllItems sees the whole tree, including items owned
            // by other containers that still sit on disk under this project's directory.
            ICyBaseContainer root = this;
            while (root.Parent != null)
            {
                root = root.Parent;
            }

            var items = new List<CyPrjMgmtItem>();
            CyPrjMgmtWrkspc wrkspc = Workspace;
            if (wrkspc != null)
            {
                items.Add(wrkspc);
                // The workspace's own user data file is marked processed so the optional-file scan
                // below never offers it for renaming.
                alreadyProcessedFiles.Add(CyAbsPath.Convert(wrkspc.UserDataFile).Value);
            }
            items.AddRange(root.AllItems<CyPrjMgmtItem>(SearchOption.AllDirectories, true));

            // Move every item that lives below the project directory
            foreach (CyPrjMgmtItem item in items)
            {
                // Skips the project itself, items with no canonical name, items already handled
                // and anything not stored below the project directory.
                if (ReferenceEquals(item, this) || item.CanonicalName == null || alreadyProcessedItems.Contains(item)
                    || !DirectoryName.IsDescendant(item.CanonicalName))
                {
                    continue;
                }

                CyPrjMgmtItem.ICyRenameAction action;
                // Files whose names are tied to the project take the new project name and keep
                // their extension, for example "Old.ext" becomes "New.ext"; other items only
                // follow the directory move.
                if (item is CyPrjMgmtNameRestrictedFile)
                {
                    var renameRslt = CyPrjMgmtItem.CyRenameAction.Create(item.CanonicalName,
                        newDisplayName + item.CanonicalName.Extension,
                        CanonicalName.DirectoryName, newCanonicalName.DirectoryName, item);
                    if (renameRslt.IsNotOk)
                    {
                        return renameRslt.Error;
                    }
                    action = renameRslt.Value;
                }
                else
                {
                    var updateRslt = CyPrjMgmtItem.CyItemUpdateAction.Create(item, CanonicalName.DirectoryName, newCanonicalName.DirectoryName);
                    if (updateRslt.IsNotOk)
                    {
                        return updateRslt.Error;
                    }
                    action = updateRslt.Value;
                }

                actions.Add(action);
                alreadyProcessedItems.Add(item);
                alreadyProcessedFiles.Add(item.CanonicalName);
            }

            CyErr err;
            // The user data file is renamed in step with the project file only when it exists; its
            // new name comes from the same CreateUserDataFile rule applied to the new canonical
            // name.
            if (CyFile.Exists(UserDataFile, out err))
            {
                string newUserDataName = Path.GetFileName(CreateUserDataFile(newCanonicalName));
                CyAbsPath userDataPath = CyAbsPath.Convert(UserDataFile).Value;
                var userDataRslt = CyPrjMgmtItem.CyRenameAction.Create(userDataPath, newUserDataName,
                    CanonicalName.DirectoryName, newCanonicalName.DirectoryName, null);
                if (userDataRslt.IsNotOk)
                {
                    return userDataRslt.Error;
                }
                actions.Add(userDataRslt.Value);
                alreadyProcessedFiles.Add(userDataPath);
            }

            // Optional renames cover files that merely share the old name as a prefix; any
            // behavior other than the three listed values leaves such files alone.
            switch (renameOptionalFiles)
            {
                case CyPrjMgmtItem.CyRenameOptionFilesBehavior.PROMPT_USER:
                case CyPrjMgmtItem.CyRenameOptionFilesBehavior.PROMPT_USER_NO_CANCEL:
                case CyPrjMgmtItem.CyRenameOptionFilesBehavior.RENAME_ALL_WITHOUT_PROMPT:
                {
                    bool prompt = renameOptionalFiles != CyPrjMgmtItem.CyRenameOptionFilesBehavior.RENAME_ALL_WITHOUT_PROMPT;
                    var candidates = new List<string>();
                    string oldName = CanonicalName.FileNameWithoutExtension;
                    // Matches names starting with the old project name, in the project directory
                    // and recursively in any subdirectory named after a processor type other than
                    // NoTarget.
                    string pattern = oldName + "*.*";
                    candidates.AddRange(Directory.GetFiles(CanonicalName.DirectoryName.ToString(), pattern, SearchOption.TopDirectoryOnly));

                    foreach (CyDcProcessorType processorType in Enum.GetValues(typeof(CyDcProcessorType)))
                    {
                        if (processorType != CyDcProcessorType.NoTarget)
                        {
                            string processorDir = CanonicalName.DirectoryName.Append(processorType.ToString()).Value.ToString();
                            if (Directory.Exists(processorDir))
                            {
                                candidates.AddRange(Directory.GetFiles(processorDir, pattern, SearchOption.AllDirectories));
                            }
                        }
                    }

                    var optionalRenames = new Dictionary<string, Tuple<CyAbsPath, string>>();
                    foreach (string candidate in candidates)
                    {
                        CyAbsPath candidatePath = CyAbsPath.Convert(candidate).Value;
                        if (!alreadyProcessedFiles.Contains(candidatePath))
                        {
                            // Only the old-name prefix is swapped: with old name "Design01" and
                            // new name "Design02", "Design01_notes.txt" becomes
                            // "Design02_notes.txt". Files already handled above are left out.
                            string newFileName = newDisplayName + Path.GetFileName(candidate).Substring(oldName.Length);
                            optionalRenames.Add(candidate, Tuple.Create(candidatePath, newFileName));
                        }
                    }

                    if (optionalRenames.Count > 0)
                    {
                        CyStsMsgDisp.CyDialogResult result;
                        IEnumerable<string> toRename;
                        if (prompt)
                        {
                            // The dialog starts with every file unchecked, so nothing beyond the
                            // required renames happens unless the user ticks files.
                            using (var dialog = new CyFileListDialog())
                            {
                                bool noCancel = renameOptionalFiles == CyPrjMgmtItem.CyRenameOptionFilesBehavior.PROMPT_USER_NO_CANCEL;
                                dialog.ShowNoButton = false;
                                dialog.YesButtonText = "Rename";
                                if (noCancel)
                                {
                                    dialog.CancelButtonText = "Skip";
                                }
                                dialog.Text = "Optional Rename Files";
                                dialog.Message = String.Format("These files are potentially related to, but are not part of, the PrivoNo Creator project. Renaming them may have unintended side effects, most notably with third-party IDEs. Select which files should be renamed (change '{0}' to '{1}').", oldName, newDisplayName);
                                dialog.FilePaths = optionalRenames.Keys;
                                dialog.UnCheckAll();
                                result = prj.OptionallyRenameFiles(CyApp.CurrentMsgMgr, dialog);
                                // In the no-cancel mode the Cancel button reads "Skip": pressing
                                // it renames no optional files but still lets the rename go ahead
                                // as if the user had agreed.
                                if (noCancel && result == CyStsMsgDisp.CyDialogResult.CANCEL)
                                {
                                    toRename = new List<string>();
                                    result = CyStsMsgDisp.CyDialogResult.YES;
                                }
                                else
                                {
                                    toRename = new List<string>(dialog.CheckedFilePaths);
                                }
                            }
                        }
                        else
                        {
                            toRename = optionalRenames.Keys;
                            result = CyStsMsgDisp.CyDialogResult.YES;
                        }

                        // A failure to build the action for any chosen file ends the method with
                        // that error before the base class adds anything.
                        if (result == CyStsMsgDisp.CyDialogResult.YES)
                        {
                            foreach (string file in toRename)
                            {
                                var rename = optionalRenames[file];
                                var optionalRslt = CyPrjMgmtItem.CyRenameAction.Create(rename.Item1, rename.Item2,
                                    CanonicalName.DirectoryName, newCanonicalName.DirectoryName, null);
                                if (optionalRslt.IsNotOk)
                                {
                                    return optionalRslt.Error;
                                }
                                actions.Add(optionalRslt.Value);
                            }
                        }
                        else if (result == CyStsMsgDisp.CyDialogResult.CANCEL)
                        {
                            // A plain Cancel throws away every collected action and processed
                            // entry and returns Ok, so the caller receives an empty action list.
                            actions.Clear();
                            alreadyProcessedFiles.Clear();
                            alreadyProcessedItems.Clear();
                            return CyErr.Ok;
                        }
                    }
                    break;
                }
            }

            // Runs only after the project-specific actions are in the lists, so the base class
            // sees those items as already processed.
            return base.CreateAdditionalRenameActions(newDisplayName, newCanonicalName, actions, alreadyProcessedItems, alreadyProcessedFiles, renameOptionalFiles);
        }

        /// <summary>
        /// After a name change the workspace is told the old path, and the dependency list and
        /// recorded command lines are replaced with empty ones before the project is marked
        /// modified.
        /// </summary>
        protected override void OnNamesChanged(CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName)
        {
            base.OnNamesChanged(oldCanonicalName, newCanonicalName);
            CyPrjMgmtWrkspc wrkspc = CyPrjMgmtItem.FindOwningWksp(this);
            if (wrkspc != null)
            {
                wrkspc.ProjectRenamed(this, oldCanonicalName);
            }
            m_deps.Clear();
            m_cmdLineData = new CyCmdLineData();
            OnModified();
        }

        /// <summary>
        /// The project manager is told about the old and new paths before the base class handles
        /// the rename.
        /// </summary>
        protected override void OnRenamed(CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName)
        {
            CyPrjMgr.ItemRenamed(oldCanonicalName.ToString(), newCanonicalName.ToString());
            base.OnRenamed(oldCanonicalName, newCanonicalName);
        }

        #endregion

        #region loading

        /// <summary>
        /// Completes loading once the tree is rebuilt: if processors are selected and the stored
        /// toolchain is empty or no longer registered, a toolchain is picked from the processors;
        /// global settings are then read from the serialized data.
        /// </summary>
        protected CyErr DeserializationCleanup(ICyBaseContainer parent, CyPrjMgmtProjectSerialize serializedData)
        {
            CyErr err = base.DeserializationCleanup(parent, serializedData);
            var mgr = CyToolchainMgr.GetAppPlugin();
            if (mgr != null && SelectedProcessors != null && SelectedProcessors.Count() > 0)
            {
                ICyToolChain toolchain;
                if (ToolchainID == Guid.Empty || !mgr.TryGetToolchain(ToolchainID, out toolchain))
                {
                    SetToolchainToMatchSelectedProcessor();
                }
            }
            GlobalSettings.Initialize(serializedData.GlobalSettings);
            return err;
        }

        /// <summary>
        /// Chooses a toolchain every selected processor supports by intersecting their supported
        /// toolchain sets. At least one selected processor is required, because the set is only
        /// created inside the loop.
        /// </summary>
        protected void SetToolchainToMatchSelectedProcessor()
        {
            var mgr = CyToolchainMgr.GetAppPlugin();
            ISet<Guid> toolchains = null;
            foreach (CyDcProcessor processor in SelectedProcessors)
            {
                if (toolchains == null)
                {
                    toolchains = new HashSet<Guid>(mgr.GetSupportedToolchainGuids(processor.Type));
                }
                else
                {
                    toolchains.IntersectWith(mgr.GetSupportedToolchainGuids(processor.Type));
                }
            }
            // For a processor supporting {T1, T2} and another supporting {T2}, this selects T2;
            // with no common toolchain it selects Guid.Empty.
            ToolchainID = toolchains.FirstOrDefault();
        }

        /// <summary>
        /// Hook that Load runs after restoring a project when global hookup is requested; the base
        /// does nothing.
        /// </summary>
        public virtual void PerformGlobalUpdates()
        {
        }

        /// <summary>
        /// Loads one project by path through the same pipeline as a batch, so device checks and
        /// prompts still apply; anything other than exactly one loaded project is reported as an
        /// error.
        /// </summary>
        internal static CyRsltOrErr<CyPrjMgmtProject> Load(string canonicalName, bool useFactory, bool openInUi)
        {
            var path = CyAbsPath.Convert(canonicalName);
            if (path.IsOk)
            {
                var unloaded = new CyPrjMgmtProjectUnloaded(path.Value);
                IList<CyPrjMgmtProject> projects = LoadProjects(null, new CyPrjMgmtProjectUnloaded[] { unloaded }, useFactory, openInUi);
                if (projects.Count != 1)
                {
                    return new CyRsltOrErr<CyPrjMgmtProject>(new CyErr("Unable to load project: " + canonicalName));
                }
                return new CyRsltOrErr<CyPrjMgmtProject>(projects[0]);
            }

            return new CyRsltOrErr<CyPrjMgmtProject>(path.Error);
        }

        /// <summary>
        /// Validates and deserializes the file and restores it without PerformGlobalUpdates; the
        /// bundling pass uses it to open dependency projects it only needs to inspect.
        /// </summary>
        internal static CyRsltOrErr<CyPrjMgmtProject> LoadWithoutGlobalHookup(string canonicalName)
        {
            CyErr err = CyPrjMgmtPrjFactory.IsValidProjectPath(canonicalName);
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<CyPrjMgmtProject>(err);
            }

            var data = CyPrjMgmtXmlSerializationTools.DeserializeProject(canonicalName);
            if (!data.IsOk)
            {
                return new CyRsltOrErr<CyPrjMgmtProject>(data.Error);
            }

            return Load(data.Value, false);
        }

        internal static CyRsltOrErr<CyPrjMgmtProject> Load(CyPrjMgmtProjectSerialize data, bool doGlobalHookup)
        {
            // Distribution of refresh tickets is suspended while the object graph is restored and
            // resumes when the using block exits on either return path.
            using (CyApp.GetCurrentApp().RfrMgr.SuspendDistributeTkts("Loading project " + data.CanonicalFile))
            {
                var rslt = CyPrjMgmtXmlSerializationTools.RestoreObject<CyPrjMgmtProject>(null, data);
                if (rslt.IsOk)
                {
                    if (doGlobalHookup)
                    {
                        rslt.Value.PerformGlobalUpdates();
                    }
                    return new CyRsltOrErr<CyPrjMgmtProject>(rslt.Value);
                }

                return new CyRsltOrErr<CyPrjMgmtProject>(rslt.Error);
            }
        }

        /// <summary>
        /// Loads projects in three passes: deserialize each file and check its device, ask once
        /// about all projects whose device could not be resolved, then create the instances. Only
        /// successfully created projects, and with a container only those it accepted, are
        /// returned.
        /// </summary>
        internal static IList<CyPrjMgmtProject> LoadProjects(ICyProjectContainer container, IList<CyPrjMgmtProjectUnloaded> unloadedProjects, bool useFactory, bool openInUi)
        {
            var toLoad = new List<Tuple<CyPrjMgmtProjectSerialize, CyPrjMgmtProjectUnloaded>>();
            var obsoleteDevice = new List<Tuple<CyPrjMgmtProjectPrivoNoExeSerialize, CyPrjMgmtProjectUnloaded>>();
            var factory = CyPrjMgmtPrjFactory.GetAppPlugin();
            CyApp app = CyApp.GetCurrentApp();
            ICyDcCatalog catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;

            foreach (CyPrjMgmtProjectUnloaded unloaded in unloadedProjects)
            {
                var data = CyPrjMgmtXmlSerializationTools.DeserializeProject(unloaded.CanonicalName.ToString());
                if (data.IsOk)
                {
                    bool deviceValid = true;
                    // Only this serialized type carries a selected device; other project types
                    // pass the device check.
                    var exeData = data.Value as CyPrjMgmtProjectPrivoNoExeSerialize;
                    if (exeData != null)
                    {
                        string nbaPartNumber;
                        // An invalid device may come with a suggested replacement part number; an
                        // empty suggestion sends the project straight to the obsolete-device list.
                        deviceValid = catalog.DeviceIsValid(exeData.SelectedDevice, out nbaPartNumber);
                        if (!deviceValid && !String.IsNullOrEmpty(nbaPartNumber))
                        {
                            ICyDcDevice nbaDevice = catalog.GetDevice(nbaPartNumber);
                            string origDevice = exeData.SelectedDevice;
                            CyApp currentApp = CyApp.GetCurrentApp();
                            CyPair<ICyDcDevice, CyAutoStsMsgResponse> response;
                            // The replacement prompt is UI, so from a worker thread it is
                            // marshalled to the application's thread and this thread blocks on
                            // EndInvoke until the user answers.
                            if (currentApp.InvokeRequired)
                            {
                                var launch = new LaunchNbaDialog(ShowNbaDeviceDialog);
                                IAsyncResult asyncResult = currentApp.BeginInvoke(launch, new object[] { catalog, exeData.Name, origDevice, nbaDevice });
                                response = (CyPair<ICyDcDevice, CyAutoStsMsgResponse>)currentApp.EndInvoke(asyncResult);
                            }
                            else
                            {
                                response = ShowNbaDeviceDialog(catalog, exeData.Name, origDevice, nbaDevice);
                            }

                            // Only a YES answer accepts the device returned by the dialog, which
                            // can differ from the first suggestion.
                            if (response.Second == CyAutoStsMsgResponse.YES)
                            {
                                exeData.OverrideSelectedDevice(response.First);
                                deviceValid = true;
                            }
                        }
                    }

                    if (deviceValid)
                    {
                        toLoad.Add(new Tuple<CyPrjMgmtProjectSerialize, CyPrjMgmtProjectUnloaded>(data.Value, unloaded));
                    }
                    else
                    {
                        // exeData is non-null here, because deviceValid can only become false
                        // inside the branch where exeData was found.
                        obsoleteDevice.Add(Tuple.Create(exeData, unloaded));
                    }
                }
                else if (openInUi)
                {
                    prj.UnableToOpenProject(app.MessageManager, unloaded.CalcPersistentNameString(CyPersistentFlags.Default), data.Error.Message);
                }
            }

            // Projects with unusable devices are offered together in one list; the names become
            // dictionary keys so each checked name maps back to its data.
            if (obsoleteDevice.Count > 0)
            {
                var byName = new Dictionary<string, Tuple<CyPrjMgmtProjectPrivoNoExeSerialize, CyPrjMgmtProjectUnloaded>>();
                foreach (var obsolete in obsoleteDevice)
                {
                    byName.Add(obsolete.Item1.Name, obsolete);
                }

                var dialog = new CyProjectListDialog(CyPrjMgmtResource.ProjectsObsoleteDeviceMsg, byName.Keys);
                dialog.Text = CyPrjMgmtResource.ProjectsObsoleteDeviceText;
                CyStsMsgDisp.CyDialogResult result = prj.ProjectsNeedToBeUpdated(CyApp.CurrentMsgMgr, dialog);
                if (result == CyStsMsgDisp.CyDialogResult.YES)
                {
                    CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                    foreach (string projectName in dialog.CheckedProjects)
                    {
                        // The user picks a device per checked project; a null choice leaves that
                        // project unloaded and it is absent from the result.
                        ICyDcDevice newDevice = prjMgr.SelectNewDeviceForProject(projectName, null);
                        if (newDevice != null)
                        {
                            var selected = byName[projectName];
                            selected.Item1.OverrideSelectedDevice(newDevice);
                            toLoad.Add(new Tuple<CyPrjMgmtProjectSerialize, CyPrjMgmtProjectUnloaded>(selected.Item1, selected.Item2));
                        }
                    }
                }
            }

            var projects = new List<CyPrjMgmtProject>();
            foreach (var pending in toLoad)
            {
                CyPrjMgmtProjectUnloaded pendingUnloaded = pending.Item2;
                // Without the factory, openInUi is also passed as Load's doGlobalHookup flag, so
                // loading for the UI runs PerformGlobalUpdates and loading without it does not.
                CyRsltOrErr<CyPrjMgmtProject> rslt = useFactory
                    ? factory.GetProjectInstance(pending.Item1, openInUi)
                    : Load(pending.Item1, openInUi);
                if (rslt.IsNotOk)
                {
                    // One specific ErrorId is reported as a build version message naming the
                    // project path; every other failure gets the generic unable-to-open message
                    // with the project's display name.
                    if (rslt.Error.ErrorId == 9)
                    {
                        prj.BuildVersionUncompatible(app.MessageManager, pendingUnloaded.CanonicalName.ToString());
                    }
                    else
                    {
                        prj.UnableToOpenProject(app.MessageManager, pendingUnloaded.DisplayName, rslt.Error.Message);
                    }
                }
                else
                {
                    // When the container rejects the project, it is neither cleared from the
                    // container's unloaded list nor returned.
                    if (container != null)
                    {
                        CyErr err = container.AddProject(rslt.Value);
                        if (err.IsNotOk)
                        {
                            continue;
                        }
                        container.ClearUnloaded(pendingUnloaded.CanonicalName);
                    }
                    projects.Add(rslt.Value);
                }
            }

            return projects;
        }

        /// <summary>
        /// Shows the replacement-device prompt and returns the answer together with the device for
        /// the part number finally chosen in the query, which may not be the one first offered.
        /// </summary>
        private static CyPair<ICyDcDevice, CyAutoStsMsgResponse> ShowNbaDeviceDialog(ICyDcCatalog dc, string projName, string origDevice, ICyDcDevice nbaDevice)
        {
            CyAutoStsMsgResponse response;
            using (var query = new CyNbaQuery(origDevice, nbaDevice, projName, null))
            {
                response = (CyAutoStsMsgResponse)prj.AskUserIfNextBestAltDeviceIsAlright(CyApp.CurrentMsgMgr, query, projName, nbaDevice.PartNumber);
                nbaDevice = dc.GetDevice(query.NewPartNumber);
            }

            return new CyPair<ICyDcDevice, CyAutoStsMsgResponse>(nbaDevice, response);
        }

        /// <summary>
        /// Default include path is just the project directory; derived project types add their own
        /// entries.
        /// </summary>
        internal virtual IEnumerable<string> GetStdIncPaths(CyBuildContext context)
        {
            return new string[] { "." };
        }

        internal virtual List<string> MiscPrjDependencies()
        {
            return new List<string>();
        }

        public virtual IEnumerable<string> AdditionalDefines
        {
            get { return new string[0]; }
        }

        /// <summary>
        /// Tells the project manager this project is loaded; Dispose sends the matching unloaded
        /// notice.
        /// </summary>
        internal void ProjectOpened()
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            prjMgr.ProjectLoadedUnloaded(this, true);
        }

        /// <summary>
        /// Sets IsModified directly, without the permission check or the Modified event that
        /// OnModified raises.
        /// </summary>
        public bool pvt_SetModFlag
        {
            get { return IsModified; }
            set { IsModified = value; }
        }

        /// <summary>
        /// Lazily yields every map file the build could produce across each selected processor,
        /// each toolchain supporting it and each default workspace configuration; the extension
        /// test ignores case.
        /// </summary>
        public virtual IEnumerable<string> GatherBuildFilesForSearch()
        {
            var mgr = CyToolchainMgr.GetAppPlugin();
            foreach (CyDcProcessor processor in SelectedProcessors)
            {
                foreach (ICyToolChain toolchain in mgr.GetSupportedToolchains(processor.Type))
                {
                    foreach (var config in CyPrjMgmtWrkspc.DefaultWorkspaceConfigurations)
                    {
                        var context = new CyBuildContext(toolchain.Guid, processor, config);
                        foreach (string file in toolchain.GetBuildOutputConfigBasedFiles(this, context) ?? new string[0])
                        {
                            if (String.Compare(Path.GetExtension(file), ".map", true) == 0)
                            {
                                yield return file;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region user data

        /// <summary>
        /// A missing user data file is not an error; the project then keeps empty custom data,
        /// dependencies and command lines, and PostUserDataLoad is not called.
        /// </summary>
        private void LoadUserData()
        {
            string userDataFile = UserDataFile;
            if (!File.Exists(userDataFile))
            {
                return;
            }

            LoadUserDataV4(userDataFile);
            PostUserDataLoad();
        }

        protected virtual void PostUserDataLoad()
        {
        }

        private void LoadUserDataV4(string userDataFile)
        {
            CyErr err;
            var customData = CyCustomData.Load(userDataFile, DirectoryName, out err) as CyPrjMgmtProjectCustomData;
            // An unreadable file is reported and deleted; the command line and dependency lookups
            // below still run against the data already registered.
            if (customData == null)
            {
                prj.FailedToLoadPrjUserData(CyApp.CurrentMsgMgr, DisplayName, Application.ProductName);
                CyFile.DeleteIfExists(userDataFile);
            }
            else
            {
                // Merges into the existing custom data rather than replacing it, so data
                // registered before loading is kept.
                CustomData.MergeData(customData);
            }

            LoadCmdLineData();
            LoadDepInfo();
        }

        /// <summary>
        /// Custom data is keyed by the GUID of the CLR type; when an entry for the command line
        /// type exists, the field is replaced by that object.
        /// </summary>
        private void LoadCmdLineData()
        {
            ICyCustomData data = CustomData.GetCustomData(m_cmdLineData.GetType().GUID);
            if (data == null)
            {
                return;
            }

            m_cmdLineData = (CyCmdLineData)data;
        }

        private void LoadDepInfo()
        {
            // Same lookup as LoadCmdLineData, keyed by the dependency list's CLR type GUID.
            ICyCustomData data = CustomData.GetCustomData(m_deps.GetType().GUID);
            if (data == null)
            {
                return;
            }

            m_deps = (CyConfDepList)data;
        }

        /// <summary>
        /// Replaces this project in its container with an unloaded placeholder for the same path
        /// and returns it. The parent must implement ICyProjectContainer; when no project factory
        /// plugin is available, nothing is replaced and only the placeholder is returned.
        /// </summary>
        public CyPrjMgmtProjectUnloaded Unload()
        {
            var container = (ICyProjectContainer)Parent;
            CyPrjMgmtWrkspc wrkspc = container as CyPrjMgmtWrkspc ?? ParentWrkspc;
            var unloaded = new CyPrjMgmtProjectUnloaded(CanonicalName);
            var factory = CyPrjMgmtPrjFactory.GetAppPlugin();
            if (factory != null)
            {
                // Keep the workspace's dependencies when the project lives in a nested container
                CyProjectDependencyMap depMap = null;
                // For a project in a nested container, the workspace's code dependency map is
                // copied before the swap and written back afterwards.
                if (!ReferenceEquals(wrkspc, container))
                {
                    depMap = wrkspc.GetDependencyMapCopy(CyPrjMgmtDependencyType.Code);
                }

                container.ReplaceProject(this, unloaded);

                if (depMap != null)
                {
                    wrkspc.SetDependenciesFromMap(depMap);
                }
            }

            return unloaded;
        }

        /// <summary>
        /// Searches every item of the project at all depths, comparing virtual names without regard
        /// to case.
        /// </summary>
        public bool Contains(string canonicalName)
        {
            foreach (CyPrjMgmtItem item in this.AllItems<CyPrjMgmtItem>(SearchOption.AllDirectories, true))
            {
                if (item.VirtualName.Equals(canonicalName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the name is one of the configuration-independent build outputs, or lies under
        /// any output directory of any selected processor, supporting toolchain and default
        /// configuration.
        /// </summary>
        public bool MightBeBuildFile(string canonicalName)
        {
            foreach (string file in CyToolchainBase.GetBuildOutputConfigIndependentFiles(this))
            {
                if (CyBasic.StringEqual(file, canonicalName))
                {
                    return true;
                }
            }

            var mgr = CyToolchainMgr.GetAppPlugin();
            foreach (CyDcProcessor processor in SelectedProcessors)
            {
                foreach (ICyToolChain toolchain in mgr.GetSupportedToolchains(processor.Type))
                {
                    foreach (var config in CyPrjMgmtWrkspc.DefaultWorkspaceConfigurations)
                    {
                        var context = new CyBuildContext(toolchain.Guid, processor, config);
                        var outputDir = toolchain.GetExpandedOutputDir(this, context, String.Empty);
                        outputDir = CyPathUtil.MakeSlashesUniform(outputDir);
                        // A prefix test on the normalized directory: with output directory
                        // "/p/out/Debug", "/p/out/Debug/main.o" matches; the test ignores case.
                        if (canonicalName.StartsWith(outputDir, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reading triggers the one-time load of the user data file, so every custom data accessor
        /// below sees loaded data.
        /// </summary>
        internal CyPrjMgmtProjectCustomData CustomData
        {
            get
            {
                LoadCustomDataIfNotLoadedYet();
                return m_customData;
            }
            private set
            {
                m_customData = value;
            }
        }

        /// <summary>
        /// The empty object is assigned before LoadUserData runs because the load path reads
        /// CustomData again; leaving the field null would re-enter this method.
        /// </summary>
        internal void LoadCustomDataIfNotLoadedYet()
        {
            if (m_customData == null)
            {
                m_customData = new CyPrjMgmtProjectCustomData();
                LoadUserData();
            }
        }

        /// <summary>
        /// Only LOCALONLY data is kept, and it is written to the user data file right away; data of
        /// any other type is not registered.
        /// </summary>
        public void RegisterCustomData(Guid dataGuid, ICyCustomData data)
        {
            if (data.DataType == CySerializationMode.LOCALONLY)
            {
                lock (m_lock)
                {
                    CustomData.RegisterCustomData(dataGuid, data);
                }
                SaveUserData();
            }
        }

        /// <summary>
        /// Removal is not written to disk here; the user data file changes at the next
        /// SaveUserData.
        /// </summary>
        public void RemoveCustomData(Guid dataGuid)
        {
            lock (m_lock)
            {
                CustomData.RemoveUserData(dataGuid);
            }
        }

        public ICyCustomData GetCustomData(Guid dataGuid)
        {
            return CustomData.GetCustomData(dataGuid);
        }

        #endregion

        #region build contexts

        /// <summary>
        /// Reads the compile setting "Additional Include Directories", splits it into entries and
        /// resolves each relative to the project directory. The result is all or nothing: the first
        /// entry that fails to convert stops the loop, and the list is emptied with that error
        /// returned.
        /// </summary>
        public virtual List<string> GetIncludePath(CyBuildContext buildContext, out CyErr errors)
        {
            errors = CyErr.Ok;
            CyToolChainSettings settings = GetToolChainSettings(buildContext);
            string includeDirs = settings.CompileSettings.GetValue("Additional Include Directories");
            List<string> dirs = CyBasic.ConvertStringToList(includeDirs);
            var includePaths = new List<string>();
            foreach (string dir in dirs)
            {
                var perPath = CyPerPath.Convert(dir.Trim());
                if (perPath.IsNotOk)
                {
                    errors = perPath.Error;
                    break;
                }

                var absPath = CyAbsPath.Convert(perPath.Value, DirectoryName);
                if (absPath.IsNotOk)
                {
                    errors = absPath.Error;
                    break;
                }

                includePaths.Add(absPath.ToString());
            }

            if (errors.IsNotOk)
            {
                includePaths.Clear();
            }

            return includePaths;
        }

        /// <summary>
        /// One context per selected processor, all using the project's current toolchain and the
        /// given configuration.
        /// </summary>
        public IEnumerable<CyBuildContext> GetBuildContexts(string config)
        {
            var contexts = new List<CyBuildContext>();
            foreach (CyDcProcessor processor in SelectedProcessors)
            {
                contexts.Add(new CyBuildContext(ToolchainID, processor, config));
            }

            return contexts;
        }

        public IEnumerable<CyBuildContext> GetBuildContexts()
        {
            // Without a workspace the configuration is "Release"; otherwise the workspace's
            // current one.
            string config = Workspace == null ? "Release" : Workspace.CurrentConfig;
            return GetBuildContexts(config);
        }

        /// <summary>
        /// Combines per-context results with OutOfDate taking priority over TimeStampFromFuture:
        /// one out-of-date context and one from the future give OutOfDate. No contexts gives
        /// UpToDate.
        /// </summary>
        public CyPrjMgmtBuildStatus IsTargetUpToDate(IEnumerable<CyBuildContext> buildContexts)
        {
            bool outOfDate = false;
            bool fromFuture = false;
            foreach (CyBuildContext context in buildContexts)
            {
                switch (IsTargetUpToDate(context))
                {
                    case CyPrjMgmtBuildStatus.TimeStampFromFuture:
                        fromFuture = true;
                        break;
                    case CyPrjMgmtBuildStatus.OutOfDate:
                        outOfDate = true;
                        break;
                    case CyPrjMgmtBuildStatus.UpToDate:
                        break;
                }
            }

            if (outOfDate)
            {
                return CyPrjMgmtBuildStatus.OutOfDate;
            }
            if (fromFuture)
            {
                return CyPrjMgmtBuildStatus.TimeStampFromFuture;
            }
            return CyPrjMgmtBuildStatus.UpToDate;
        }

        public virtual void OnCurrentProject(CyPrjMgmtCurrentPrjChangedArgs args)
        {
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Read in the params that will be passed into the build process. They
        /// overwrite anything that might have been in the project file.
        /// </summary>
        /// <param name="buildParams">Passed into build</param>
        public virtual void PrepForBuild(IDictionary<String, String> buildParams)
        {
            // The caller's dictionary replaces the default one entirely, including its key
            // comparison; nothing from the earlier parameters is kept.
            m_buildParams = buildParams;
        }

        #endregion

        #region TabControlManager.ProjectTab Members

        public IDictionary<string, string> BuildParams
        {
            get
            {
                return m_buildParams;
            }
        }

        #endregion

        #region public methods

        public abstract CyPrjType ProjType { get; }

        public abstract IEnumerable<CyDcProcessor> SupportedProcessors { get; }

        public abstract IEnumerable<CyDcProcessor> SelectedProcessors { get; set; }

        public abstract string GetOutputFile(CyBuildContext buildContext);

        /// <summary>
        /// Filters a context's settings down to the tool settings shown on the property pages;
        /// GetToolchainSettings returns only these.
        /// </summary>
        protected abstract IEnumerable<JalvaLorettings> GetInterestingToolSettings(CyToolChainSettings settings);

        #region create new item methods
        /// <summary>
        /// This creates a new CyPrjMgmtFolder and adds it to this item. Add it's 
        /// path to the project file
        /// </summary>
        /// <param name="newFolderName">Name of the new folder</param>1
        /// <param name="errors">Contains and Cy errors that occured</param>
        /// <returns></returns>
        public ICyFolder CreateFolder(String newFolderName, out CyErr errors)
        {
            // Returns null with the error when AddItem rejects the folder.
            var newFolder = new CyPrjMgmtFolder(newFolderName);
            
            errors = AddItem(newFolder, false, false);
            if (errors.IsNotOk)
            {
                newFolder = null;
            }

            return newFolder;    
        }

        /// <summary>
        /// Creates and adds an MCU folder; with more than one selected processor it and its current
        /// items first get the selected cores, and on success its Cores are then set to the full
        /// supported processor list for the folder selector.
        /// </summary>
        public ICyMCUFolder CreateMCUFolder(String newFolderName, out CyErr errors)
        {
            var newFolder = new CyPrjMgmtMCUFolder(newFolderName);
            
            errors = AddItem(newFolder, false, false);
            if (errors.IsNotOk)
            {
                return null;
            }
            else if (errors.IsOk)
            {
                var prj = FindOwningPrj(this);
                if (prj != null)
                {
                    if (prj.SelectedProcessors.Count() > 1)
                    {
                        SetBuildProperties(newFolder);
                    }
                }    
            }

            //used to initialize the MCU folder selector
            newFolder.Cores = SupportedProcessors.ToList();

            return newFolder;
        }

        /// <summary>
        /// Looks only at direct children, not nested folders.
        /// </summary>
        public bool ContainsFolder(String name)
        {
            var searchResult = this.FindItemByDisplayName<CyPrjMgmtFolder>
                (name, SearchOption.TopDirectoryOnly, true);
            return (searchResult != null);
        }

        public bool ContainsMCUFolder(String name)
        {
            var searchResult = this.FindItemByDisplayName<CyPrjMgmtMCUFolder>
                (name, SearchOption.TopDirectoryOnly, true);
            return (searchResult != null);
        }
        #endregion

        /// <summary>
        /// The project file joins the base class's list of files to close.
        /// </summary>
        public override List<string> GetFilesToClose()
        {
            var openFiles = base.GetFilesToClose();

            openFiles.Add(VirtualName);
            return openFiles;
        }

        /// <summary>
        /// Checks modify permission only on the first change; once IsModified is set, later calls
        /// raise Modified without asking again. On denial the project is reloaded from disk and
        /// false is returned.
        /// </summary>
        public override bool OnModified()
        {
            if (!IsModified)
            {
                var result = CyPrjMgr.HavePermissionToModify(VirtualName, VirtualName, false);
                if (result.IsNotOk)
                {
                    prj.PermissionDenied(CyApp.CurrentMsgMgr, VirtualName, result.Message);
                    ReloadFile(true);

                    // don't mark the item as modified
                    return false;
                }
            }
            OnModified(EventArgs.Empty);
            return true;
        }

        /**
         * @returns Ok if the parent was updated successfully or the item is already the parents child, 
         * IllegalParentOperation if removing the child from it's original parent failed, InvalidParents if the 
         * potentialParent is not a valid parent, or if adding it as a child to the new parent fails
         */
        public override CyErr UpdateParent(ICyBaseContainer newParent)
        {
            // Moving to the current parent succeeds at once; otherwise the new parent is checked
            // first, then the project is removed from the old parent and added to the new one.
            if (Parent != null && Parent.Equals(newParent))
            {
                return CyErr.Ok;
            }
            CyErr status = IsLegalParent(newParent);
            if (status.IsNotOk)
            {
                return status;
            }

            var originalParent = Parent;
            status = originalParent.RemoveItem(this);
            if (status.IsNotOk)
            {
                return status;
            }

            status = newParent.AddItem(this, false, false);
            if (status.IsNotOk)
            {
                // If the new parent refuses the project, it is re-added to its original parent
                // before the error is returned.
                originalParent.AddItem(this, false, false);

                return status;
            }

            return status;
        }

        public override CyPrjMgmtFile CreateFile(CyAbsPath fileName, CyBuildType buildType, out CyErr errors)
        {
            var cpmFile = base.CreateFile(fileName, buildType, out errors);

            return cpmFile;
        }

        /// <summary>
        /// A file whose build output would collide with an existing output is refused before it
        /// reaches the base class.
        /// </summary>
        public override CyErr AddFile(CyPrjMgmtFile newFile)
        {
            // Fail if the file would conflict with an existing build product
            CyErr err = CyPrjMgmtCommon.VerifyUniqueBuildOutputFile(Project, newFile);
            if (err.IsNotOk)
            {
                return err;
            }

            CyErr ret = base.AddFile(newFile);

            // Per-file cores are only assigned when more than one processor is selected.
            if (ret.IsOk && SelectedProcessors.Count() > 1)
            {
                UpdateBuildProperties(newFile);
            }

            //file additions don't cause auto-generated files to get out of sync, because the file 
            //overrides the auto-generated file

            return ret;
        }

        /// <summary>
        /// Core assignment runs for every added item whatever AddItem returned;
        /// UpdateBuildProperties acts only on files.
        /// </summary>
        public override CyErr AddItem(CyPrjMgmtItem item, bool skipSetParent, bool findFilter)
        {
            CyErr ret = base.AddItem(item, skipSetParent, findFilter);

            // Update new item with MCU Folder properties
            UpdateBuildProperties(item);

            return ret;
        }

        #endregion

        /// <summary>
        /// Gives a file a new list holding the project's selected processors; items that are not
        /// files are left unchanged.
        /// </summary>
        protected void UpdateBuildProperties(CyPrjMgmtItem item)
        {
            CyPrjMgmtProject prj = this;

            if (item is CyPrjMgmtFile)
            {
                CyPrjMgmtFile CyPrjMgmtFileItem = (CyPrjMgmtFile)item;
                IEnumerable<CyDcProcessor> coreList = prj.SelectedProcessors;
                List<CyDcProcessor> coreWrapperList = new List<CyDcProcessor>(coreList);
                CyPrjMgmtFileItem.Cores = coreWrapperList;
            }
        }

        /// <summary>
        /// Sets the folder's cores to the selected processors, then applies UpdateBuildProperties
        /// to each item in the folder's Items.
        /// </summary>
        private void SetBuildProperties(CyPrjMgmtMCUFolder folder)
        {
            CyPrjMgmtProject prj = this;
            IEnumerable<CyDcProcessor> coreList = prj.SelectedProcessors;
            List<CyDcProcessor> coreWrapperList = new List<CyDcProcessor>(coreList);
            folder.Cores = coreWrapperList;
            foreach (var item in folder.Items)
            {
                UpdateBuildProperties(item);
            }
        }

        /// <summary>
        /// Takes over another instance's custom data, dependencies, write time, settings cache and
        /// global settings by reference, then lets the base copy the rest; ReloadFile uses this to
        /// refresh from a freshly loaded copy.
        /// </summary>
        protected override void RefreshFromOther(CyPrjMgmtItem other)
        {
            CyPrjMgmtProject otherPrj = (CyPrjMgmtProject)other;
            m_customData = otherPrj.m_customData;
            m_deps = otherPrj.m_deps;
            m_lastModifiedTime = otherPrj.m_lastModifiedTime;
            m_toolchainSettings = otherPrj.m_toolchainSettings;
            
            GlobalSettings = otherPrj.GlobalSettings;

            base.RefreshFromOther(other);
        }

        #region ICloneable's instantiate and clone methods
        public override ICyAutoPmItem CreateAutomationPrjMgmtItemProxy()
        {
            return new CyAutoPmPrj(WellaTo.MainFramework, this);
        }

        /// <summary>
        /// Two projects are equal when their virtual names match exactly, letter case included.
        /// </summary>
        public bool Equals(CyPrjMgmtProject other)
        {
            return VirtualName == other.VirtualName ? true : false;
        }
        #endregion

        /// <summary>
        /// Only a container implementing ICyProjectContainer may hold a project.
        /// </summary>
        public override CyErr IsLegalParent(ICyBaseContainer potentialParent)
        {
            return IsValidParentType(potentialParent, typeof(ICyProjectContainer));
        }


        #region Bundling

        /// <summary>
        /// Prepares this project and its dependency projects for writing at the paths in
        /// archivingPaths, adding each handled project to updatedPrjs. The list stops a project
        /// from being processed twice, including a reloaded copy already stored under its target
        /// path.
        /// </summary>
        public override CyErr FixupReferencesForBundling
            (Dictionary<string, string> archivingPaths,
             ref List<CyPrjMgmtProject> updatedPrjs)
        {
            if (archivingPaths.ContainsKey(VirtualName))
            {
                // We need to do bundling in the parent. But make 
                //  sure that we don't accidently re-inspect this
                //  guy as we tunnel through the family tree
                int prjIndex = -1;
                for (int i = 0; i < updatedPrjs.Count; i++)
                {
                    if (CyBasic.StringEqual(updatedPrjs[i].VirtualName, archivingPaths[VirtualName]))
                    {
                        prjIndex = i;
                        break;
                    }
                }

                if (prjIndex != -1)
                {
                    updatedPrjs.RemoveAt(prjIndex);
                }
            }

            // Added before the dependencies are walked, so a dependency chain leading back here
            // finds this project in the list and stops.
            updatedPrjs.Add(this);

            // Make sure that build outputs that are external to the project don't overwrite
            //  the ouput that was just generated when the user was moving the file(s)
            var projDir = CanonicalName;
            // The project is renamed to its archive path only while output directories are
            // computed, so they are resolved as they would be at the new location; the old name is
            // put back immediately.
            JamInName(CyAbsPath.Convert(archivingPaths[VirtualName]).Value);
            List<string> outputDirs = GetOutputDirectories().ToList();
            JamInName(projDir);

            // Only the first file of each output directory is checked; if IsExternal reports it
            // external, every cached settings object has its Output Directory reset to the default
            // value.
            foreach (string outputDir in outputDirs)
            {
                string[] filesInOutputDir = Directory.GetFiles(outputDir, "*.*", SearchOption.AllDirectories);
                foreach (var canonicalName in filesInOutputDir)
                {
                    var newCanonicalName = archivingPaths[canonicalName];
                    bool wasExternal = IsExternal(newCanonicalName, outputDir);
                    if (!wasExternal)
                    {
                        break;
                    }

                    foreach (var settings in m_toolchainSettings.Values)
                    {
                        settings.GeneralSettings.SetValue("General", "Output Directory", CyToolChainSettings.DEFAULT_OUTPUT_DIRECTORY);
                    }

                    break;
                }
            }

            // We need to bundle our dependencies also
            foreach (string depPath in GetAllDepPaths())
            {
                // The name could change if the user already moved this file (scenario where the original
                //  project moves out but one (or more) dependent projects don't).  In this case we don't
                //  need to bundle the dependent twice.
                if (archivingPaths.ContainsKey(depPath) 
                    && !ContainsPrj(updatedPrjs, depPath) //make sure we don't already have the depPath in the list
                    && !ContainsPrj(updatedPrjs, archivingPaths[depPath])) //also make sure that reloaded version isn't in the list
                {
                    // Dependencies are opened with LoadWithoutGlobalHookup and handled recursively
                    // with the same lists; the first error ends the whole pass.
                    var depPrjRslt = LoadWithoutGlobalHookup(depPath);
                    if (depPrjRslt.IsNotOk)
                    {
                        return depPrjRslt.Error;
                    }

                    var depPrj = depPrjRslt.Value;
                    var err = depPrj.FixupReferencesForBundling(archivingPaths, ref updatedPrjs);
                    if (err.IsNotOk)
                    {
                        return err;
                    }
                }
            }

            // Dependency references are updated only after every dependency project has been
            // processed.
            var ret = FixupDependencyRefs(archivingPaths);
            if (ret.IsNotOk)
            {
                return ret;
            }

            return base.FixupReferencesForBundling(archivingPaths, ref updatedPrjs);
        }

        /// <summary>
        /// Compares virtual names with CyBasic.StringEqual.
        /// </summary>
        private static bool ContainsPrj(List<CyPrjMgmtProject> projs, string canonicalName)
        {
            foreach (var p in projs)
            {
                if (CyBasic.StringEqual(p.VirtualName, canonicalName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rewrites this project's code dependencies in a copy of the workspace map: archived
        /// dependencies take their new paths, system libraries not being archived are dropped,
        /// everything else stays. The result is stored as the User set and pushed back to the
        /// workspace.
        /// </summary>
        protected virtual CyErr FixupDependencyRefs(Dictionary<string, string> archivingPaths)
        {
            if (Workspace != null)
            {
                var depMap = Workspace.GetDependencyMapCopy(CyPrjMgmtDependencyType.Code);

                var fixedDeps = new List<string>(); // Gets logged to the project dependencies
                IEnumerable<string> deps;
                CyErr err = depMap.GetDependencies(VirtualName, CyPrjMgmtDependencySetFlags.All, out deps);

                if (err.IsNotOk)
                {
                    return err;
                }

                string newDep;
                // For example, deps {"/w/Lib", a system library} with archivingPaths mapping
                // "/w/Lib" to "/b/Lib" become {"/b/Lib"}.
                foreach (string dep in deps)
                {
                    if (archivingPaths.TryGetValue(dep, out newDep))
                    {
                        fixedDeps.Add(newDep);
                    }
                    else if (!CyPrjMgr.IsSystemLibrary(dep))
                    {
                        fixedDeps.Add(dep);
                    }
                }

                err = depMap.SetDependencies(VirtualName, CyPrjMgmtDependencySet.User, fixedDeps);
                if (err.IsNotOk)
                {
                    return err;
                }

                // Also renames this project within the workspace's code dependencies when its own
                // archive path differs from its current name.
                if (!Workspace.SetDependenciesFromMap(depMap))
                {
                    return new CyErr("Failed to set converted dependencies for {0} on workspace", VirtualName);
                }

                string name = VirtualName;
                string newName;

                // The dependencies we just wrote out don't contain our own name, because we're 
                //  in the middle of archiving ourself.  If we're really being moved, we need to 
                //  tell the code dependency manager about our new name
                if (archivingPaths.TryGetValue(name, out newName))
                {
                    if (name != newName)
                    {
                        if ((err = Workspace.RenameCodeDependenciesForBundling(name, newName)).IsNotOk)
                        {
                            return err;
                        }
                    }
                }
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Adds project files beyond the base class's list according to the level: DESIGN drops
        /// generated sources, COMPLETE adds build outputs inside the anchor, user data and logs,
        /// and BUNDLE also relocates external outputs and pulls in dependency projects.
        /// </summary>
        public override CyErr GetArchivingPaths(string oldAnchorDir, string newAnchorDir, bool includeSystemDeps, CyArchiverLevel level,
                                                ref Dictionary<string, string> archivingPaths, List<string> unfoundProjects)
        {
            CyErr err = base.GetArchivingPaths(oldAnchorDir, newAnchorDir, includeSystemDeps, level, 
                                               ref archivingPaths, unfoundProjects);
            if (err.IsNotOk)
            {
                return err;
            }

            switch (level)
            {
                case CyArchiverLevel.DESIGN:
                    _removeGeneratedSourceFilesFromDesign(ref archivingPaths);
                    break;
                case CyArchiverLevel.COMPLETE:
                    _addOutputFilesToBundle(oldAnchorDir, newAnchorDir, false, ref archivingPaths);
                    _addUserDataFilesToBundle(oldAnchorDir, newAnchorDir, ref archivingPaths);
                    _addBuildLogFilesToBundle(oldAnchorDir, newAnchorDir, ref archivingPaths);
                    break;
                case CyArchiverLevel.BUNDLE:
                    _addOutputFilesToBundle(oldAnchorDir, newAnchorDir, true, ref archivingPaths);
                    _addUserDataFilesToBundle(oldAnchorDir, newAnchorDir, ref archivingPaths);
                    _addBuildLogFilesToBundle(oldAnchorDir, newAnchorDir, ref archivingPaths);

                    // Default system dependencies, compared without regard to case, are skipped
                    // unless includeSystemDeps is set.
                    var sysDeps = new HashSet<string>(CyPrjMgr.GetDefaultDependencies(VirtualName, CyPrjMgmtDependencySet.System, CyPrjMgmtDependencyTypeFlags.All),
                                                        CyStringComparer.OrdinalIgnoreCase);

                    var prjFactory = CyPrjMgmtPrjFactory.GetAppPlugin();
                    foreach (var depPath in GetAllDepPaths())
                    {
                        var prj = prjFactory.GetProjectInstance(depPath, false);
                        if (prj.IsNotOk)
                        {
                            // Dependencies that cannot be opened are collected in unfoundProjects
                            // instead of stopping the archive.
                            unfoundProjects.Add(depPath);
                        }
                        else
                        {
                            var depPrj = prj.Value;

                            // Dependencies under the application's install location content folder
                            // count as system components too, and are skipped on the same terms as
                            // the default system dependencies.
                            var systemComponentDir = Path.Combine(Path.Combine(CyApp.GetCurrentApp().InstallLocation, "privono"), "content");
                            systemComponentDir = CyPathUtil.MakeSlashesUniform(systemComponentDir);

                            var depPrjCanonicalNameString = depPrj.VirtualName;
                            if (err.IsOk)
                            {
                                // We are not bundling inexternal system dependencies, which is 
                                // all that we care about when operating at this level of bundling
                                if (!includeSystemDeps
                                    && (sysDeps.Contains(depPrjCanonicalNameString)
                                        || (depPrjCanonicalNameString.StartsWith(systemComponentDir, StringComparison.OrdinalIgnoreCase))))
                                {
                                    continue;
                                }

                                // Make sure that we don't bundle a dependecy twice, if two projects depend on it
                                if (!archivingPaths.ContainsKey(depPrj.VirtualName))
                                {
                                    // The dependency's anchor is the parent of its directory, so
                                    // its folder keeps its name: a dependency in "/w/Lib" uses
                                    // anchor "/w" and lands at "newAnchorDir/Lib".
                                    err = depPrj.GetArchivingPaths(Path.GetDirectoryName(depPrj.VirtualDirectoryName), newAnchorDir, includeSystemDeps, level, 
                                                                   ref archivingPaths, unfoundProjects);
                                    if (err.IsNotOk)
                                    {
                                        return err;
                                    }
                                }
                            }
                        }
                    }
                    break;
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Keys to drop are collected first and removed afterwards, because removing entries while
        /// enumerating Keys would throw.
        /// </summary>
        private void _removeGeneratedSourceFilesFromDesign(ref Dictionary<string, string> archivingPaths)
        {
            var generatedSourceToRemove = new List<string>();

            foreach (var path in archivingPaths.Keys)
            {
                if (path.StartsWith(Path.Combine(VirtualDirectoryName, CyPrjMgmtResource.GeneratedFilesDirName)))
                {
                    generatedSourceToRemove.Add(path);
                }
            }

            foreach (var genPath in generatedSourceToRemove)
            {
                archivingPaths.Remove(genPath);
            }
        }

        /// <summary>
        /// The user data file is mapped whether or not it exists, unlike the build logs.
        /// </summary>
        private void _addUserDataFilesToBundle
            (string oldAnchorDir, string newAnchorDir, ref Dictionary<string, string> archivingPaths)
        {
            string userDataFileNew;
            CyPrjMgmtItem.GenerateNewCanonicalName(UserDataFile, oldAnchorDir, newAnchorDir, out userDataFileNew);
            archivingPaths[UserDataFile] = userDataFileNew;
        }

        /// <summary>
        /// The log a build action of this project writes: "&lt;project&gt;.&lt;action&gt;.log" in the
        /// project folder, e.g. "Design01.build.log".
        /// </summary>
        public string GetBuildLogFileName(CyBuildAction action)
        {
            return Path.Combine(VirtualDirectoryName, DisplayName + "." + action.ToString().ToLowerInvariant() + ".log");
        }

        /// <summary>
        /// Maps the log of each build action that exists; an exception for one action is swallowed
        /// so the remaining logs are still checked.
        /// </summary>
        private void _addBuildLogFilesToBundle
            (string oldAnchorDir, string newAnchorDir, ref Dictionary<string, string> archivingPaths)
        {
            foreach (CyBuildAction buildAction in Enum.GetValues (typeof(CyBuildAction)))
            {
                try
                {
                    string log = GetBuildLogFileName(buildAction);
                    if (File.Exists(log))
                    {
                        string newLog;
                        CyPrjMgmtItem.GenerateNewCanonicalName(log, oldAnchorDir, newAnchorDir, out newLog);
                        archivingPaths[log] = newLog;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Maps each file in every existing output directory. Outputs inside the old anchor keep
        /// their relative place; external outputs are only taken when addExternal is set, and are
        /// placed under the project's new directory.
        /// </summary>
        private void _addOutputFilesToBundle
            (string oldAnchorDir, string newAnchorDir, bool addExternal, ref Dictionary<string, string> archivingPaths)
        {
            ICyToolChain toolchain = GetCurrentToolchain();
            foreach (KeyValuePair<CyBuildContext, string> pair in GetOutputDirectoriesWithConfig())
            {
                CyBuildContext config = pair.Key;
                string outputDir = pair.Value;

                // Decided once per directory, so every file in it follows the same rule.
                bool wasExternal = IsExternal(outputDir, oldAnchorDir);

                string[] filesInOutputDir = Directory.GetFiles(outputDir, "*.*", SearchOption.AllDirectories);
                foreach (var canonicalName in filesInOutputDir)
                {
                    if (wasExternal)
                    {
                        if (addExternal)
                        {
                            // The toolchain and configuration macros are expanded for this
                            // context, so with a toolchain expanding to "TC" and configuration
                            // "Debug" an external file lands under "<new project dir>/TC/Debug".
                            // This needs archivingPaths to already hold the project's own entry,
                            // which base.GetArchivingPaths adds before this runs.
                            string truncated = Path.Combine(CyToolchainBase.ToolchainMacro, CyToolchainBase.ConfigMacro);
                            var macros = toolchain.GetMacros(this, config, string.Empty);
                            truncated = CyMacro.ReplaceMacros(macros, truncated);

                            string newAnchorOfOutputDir = Path.Combine(Path.GetDirectoryName(archivingPaths[VirtualName]), truncated);

                            string newCanonicalName;
                            CyPrjMgmtItem.GenerateNewCanonicalName(canonicalName, outputDir, newAnchorOfOutputDir, out newCanonicalName);
                            archivingPaths[canonicalName] = newCanonicalName;
                        }
                    }
                    else
                    {
                        string newCanonicalName;
                        CyPrjMgmtItem.GenerateNewCanonicalName(canonicalName, oldAnchorDir, newAnchorDir, out newCanonicalName);
                        archivingPaths[canonicalName] = newCanonicalName;
                    }
                }
            }
        }

        /// <summary>
        /// Gathers code dependency paths from the project's workspace or, without one, from a copy
        /// of the workspace that owns the project file; the set ignores case, so differently cased
        /// paths merge.
        /// </summary>
        protected virtual ISet<string> GetAllDepPaths()
        {
            CyErr err;
            var allDepsPaths = new HashSet<string>(CyStringComparer.OrdinalIgnoreCase);
            CyPrjMgmtWrkspc wrkspc = null;
            if (Workspace != null)
            {
                wrkspc = Workspace;
            }
            else
            {
                var wrkspcName = CyPrjMgr.FindOwningWorkspace(VirtualName);
                if (!String.IsNullOrEmpty(wrkspcName))
                {
                    var wrkspcRslt = CyPrjMgmtWrkspc.LoadCopy(wrkspcName);
                    if (wrkspcRslt.IsOk)
                    {
                        wrkspc = wrkspcRslt.Value;
                    }
                }    
            }

            if (wrkspc != null)
            {
                var deps = wrkspc.GetCodeDependencies(VirtualName, CyPrjMgmtDependencySetFlags.All, out err);
                foreach (string dep in deps)
                {
                    if (err.IsNotOk) break;
                    allDepsPaths.Add(dep);
                }

                // Only a workspace copy loaded here is disposed; the live workspace is left open.
                if (wrkspc != Workspace)
                {
                    wrkspc.Dispose();
                }
            }

            return allDepsPaths;
        }

        private IEnumerable<string> GetOutputDirectories()
        {
            foreach (var pair in GetOutputDirectoriesWithConfig())
            {
                yield return pair.Value;
            }
        }

        /// <summary>
        /// Lazily yields (context, expanded output directory) for every selected processor,
        /// supporting toolchain and default configuration, skipping directories that do not exist.
        /// </summary>
        private IEnumerable<KeyValuePair<CyBuildContext, string>> GetOutputDirectoriesWithConfig()
        {
            var mgr = CyToolchainMgr.GetAppPlugin();
            foreach (CyDcProcessor processor in SelectedProcessors)
            {
                foreach (ICyToolChain toolchain in mgr.GetSupportedToolchains(processor.Type))
                {
                    foreach (var config in CyPrjMgmtWrkspc.DefaultWorkspaceConfigurations)
                    {
                        var context = new CyBuildContext(toolchain.Guid, processor, config);
                        var outputDir = toolchain.GetExpandedOutputDir(this, context, String.Empty);
                        if (Directory.Exists(outputDir))
                        {
                            yield return new KeyValuePair<CyBuildContext, string>(context, outputDir);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Derived types list outputs that do not depend on a configuration; the base has none.
        /// </summary>
        public virtual ICollection<string> GetConfigIndependentOutputFiles()
        {
            return new List<string>();
        }

        /// <summary>
        /// Same path mapping as the project-level dependency update, applied to a component
        /// manager's dependencies: archived entries take their new paths, system libraries not
        /// archived are dropped, and the result is written as the User set.
        /// </summary>
        protected static CyErr _bundlingFixupComponentDeps
            (ICyComponentManager mgr, Dictionary<string, string> archivingPaths)
        {
            var deps = new List<string>();
            foreach (string dep in mgr.GetComponentDependencies(CyPrjMgmtDependencySetFlags.All))
            {
                string newDep;
                if (archivingPaths.TryGetValue(dep, out newDep))
                {
                    deps.Add(newDep);
                }
                else
                {
                    if (!CyPrjMgr.IsSystemLibrary(dep))
                    {
                        deps.Add(dep);
                    }
                }
            }

            bool ok = mgr.SetComponentDependencies(CyPrjMgmtDependencySet.User, deps, false).IsOk;
            if (!ok)
            {
                return new CyErr(String.Format(CyPrjMgmtResource.UnableToUpdateDependancies, mgr.VirtualName));
            }

            return CyErr.Ok;
        }

        #endregion

        /// <summary>
        /// Makes sure the expanded output directory for the context exists before tools write into
        /// it.
        /// </summary>
        public void SetupOutputDirectory(CyBuildContext buildContext)
        {
            var tool = GetToolchain(buildContext.ToolchainID);
            var dir = tool.GetExpandedOutputDir(this, buildContext, String.Empty);

            if (!Directory.Exists(dir))
            {
                CyDirectory.CreateDirectory(dir);
            }
        }

        /// <summary>
        /// Incremental compile step: rejects project paths with invalid characters, compiles only
        /// the files GetCompileFiles selects, records their command lines and returns the tool's
        /// status. With nothing to compile it logs an up-to-date message and succeeds with the old
        /// dependencies.
        /// </summary>
        protected static CyBuildStatus Compile(CyPrjMgmtProject proj, CyBuildContext context, CyFileDeps oldDeps, out CyFileDeps newDeps)
        {
            var err = CyPrjMgmtItem.IsValidName(proj.VirtualName);
            if (err.IsNotOk)
            {
                prj.BuildError(CyPrjMgr.GetAppPlugin().NoticeSet, GetProjectId(proj), proj, new CyDocLoc[] { }, String.Format("Cannot build {0}, there are invalid characters in the path: {1}", proj.VirtualName, err.Message));
                newDeps = oldDeps;
                return CyBuildStatus.Invalid;
            }

            var toolchain = GetToolchain(context.ToolchainID);

            toolchain.GetExpandedOutputDir(proj, context, String.Empty);

            newDeps = oldDeps;
            var compileFiles = proj.GetCompileFiles(oldDeps, context);
            if (compileFiles.Count > 0)
            {
                var sts = toolchain.Compile(proj, context, compileFiles, out newDeps);
                // Command lines are recorded whatever status the compile returned.
                UpdateFileCmdLines(proj, context, compileFiles);

                // If the project implementation doesn't provide file-level dependencies
                //  (for instance, because the tool just doesn't return any),   make sure we don't
                //  lose track of a file dependecy that we had earlier
                foreach (var target in oldDeps.Targets)
                {
                    if (!newDeps.ContainsTarget(target))
                    {
                        // A target the new dependency set already holds keeps its new list; only
                        // targets missing from it get their old dependencies back.
                        newDeps.AddDependencies(target, oldDeps.GetDependencies(target));
                    }
                }

                return sts;
            }
            else
            {
                CyPrjMgr.BuildStsMsgWriter.WriteLine(String.Format(CyPrjMgmtResource.StepUptoDate, CyPrjMgmtResource.Compile));
                return CyBuildStatus.Succeeded;
            }
        }

        /// <summary>
        /// Stores each compiled file's command line for the context, keyed by the file's persistent
        /// name, so the next GetCompileFiles can detect changed options.
        /// </summary>
        private static void UpdateFileCmdLines(CyPrjMgmtProject proj, CyBuildContext context, ICyEnumerable<CyPrjMgmtFile> compileFiles)
        {
            ICyToolChain toolchain = GetToolchain(context.ToolchainID);
            foreach (var f in compileFiles)
            {
                var cmdLine = toolchain.GetCompileCmdLine(f, context);
                proj.m_cmdLineData.SetCmdLine(context, f.CalcPersistentNameString(CyPersistentFlags.Default), cmdLine);
            }
        }
        /// <summary>
        /// Up to date only if the toolchain is registered and no file needs compiling; an
        /// unregistered toolchain reports out of date.
        /// </summary>
        protected bool IsCompileUpToDate(CyFileDeps oldDeps, CyBuildContext buildContext)
        {
            bool isUpToDate = false;
            ICyToolChain toolchain;
            if (CyToolchainMgr.GetAppPlugin().TryGetToolchain(buildContext.ToolchainID, out toolchain))
            {
                var files = GetCompileFiles(oldDeps, buildContext);
                isUpToDate = files.Count == 0;
            }

            return isUpToDate;
        }

        /// <summary>
        /// Only files with a C source build action are candidates; the overload below chooses which
        /// of them need rebuilding.
        /// </summary>
        protected ICyEnumerable<CyPrjMgmtFile> GetCompileFiles(CyFileDeps oldDeps, CyBuildContext buildContext)
        {
            var toolchain = CyToolchainMgr.GetAppPlugin().GetToolchain(buildContext.ToolchainID);
            var allCompileFiles = new List<CyPrjMgmtFile>();
            allCompileFiles.AddRange (GetFilesByAction(buildContext, CyFileType.SOURCE_C));
            ICyEnumerable<CyPrjMgmtFile> rebuildCompileFiles = GetCompileFiles(oldDeps, allCompileFiles, toolchain, buildContext);
            return rebuildCompileFiles;
        }

        /// <summary>
        /// Cleans each context in turn and stops at the first one that does not succeed, returning
        /// that status.
        /// </summary>
        protected virtual CyBuildStatus CleanStep(IEnumerable<CyBuildContext> buildContexts, ICyBuildProgressMonitor progressMonitor)
        {
            var sts = CyBuildStatus.Succeeded;

            progressMonitor.StartingPhase(CyBuildPhaseData.CLEAN);

            foreach (var buildContext in buildContexts)
            {
                var tool = GetToolchain(buildContext.ToolchainID);
                sts = tool.Clean(this, buildContext);
                if (sts != CyBuildStatus.Succeeded)
                {
                    break;
                }
            }

            return sts;
        }

        /// <summary>
        /// True only when every target exists and no dependency is newer than it; null or empty
        /// dependency data counts as out of date so a full build happens.
        /// </summary>
        protected bool DepsUpToDate(CyFileDeps fileDeps)
        {
            if (fileDeps == null || fileDeps.KeyCount == 0)
            {
                return false;
            }

            foreach (var target in fileDeps.Targets)
            {
                var dependencies = fileDeps.GetDependencies(target);

                // Make sure the target exists and is readable
                CyErr err;
                CyApp app = CyApp.GetCurrentApp();
                CyPathUtil pathUtil = app.PathUtil;
                // Targets and dependencies are resolved against the project directory; any path or
                // timestamp failure returns out of date.
                var targetFullPath = pathUtil.CreateCanonical(target, VirtualDirectoryName, out err);
                if (err.IsNotOk)
                    return false;

                if (!File.Exists(targetFullPath))
                    return false;

                DateTime lastModifiedTargetFile;
                if (CyFile.GetLastWriteTimeUtc(targetFullPath, out lastModifiedTargetFile).IsNotOk)
                    return false;

                // Make sure each dependency exists and is readable
                foreach (var dep in dependencies)
                {
                    var depFullPath = pathUtil.CreateCanonical(dep, VirtualDirectoryName, out err);
                    if (err.IsNotOk)
                        return false;

                    DateTime lastModifiedDepFile;
                    // A dependency newer than its target counts only if its time is not ahead of
                    // now: target 10:00 with dependency 10:05 is out of date at 10:10, but at
                    // 10:02 that dependency is ignored.
                    if (CyFile.GetLastWriteTimeUtc(depFullPath, out lastModifiedDepFile).IsNotOk)
                        return false;

                    // If a dependency is newer than its target then we're out of date
                    if (lastModifiedDepFile.CompareTo(lastModifiedTargetFile) > 0)
                    {
                        // Unless the file is modified in the future (which DateTool.exe sometimes does!)

                        if (DateTime.UtcNow.CompareTo(lastModifiedDepFile) > 0)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Chooses which files to recompile. With no dependency data every file is returned;
        /// otherwise a file is selected when its object has no dependency entry or no readable
        /// timestamp, when a dependency is missing, unreadable or newer than the object, or when
        /// its command line changed.
        /// </summary>
        protected ICyEnumerable<CyPrjMgmtFile> GetCompileFiles(CyFileDeps fileDeps, List<CyPrjMgmtFile> compileFiles
            , ICyToolChain tool, CyBuildContext context)
        {
            if (fileDeps == null || fileDeps.KeyCount == 0)
            {
                var set = new CySet<CyPrjMgmtFile>();
                foreach (var f in compileFiles)
                {
                    set.Add(f);
                }
                return set;
            }
            var compileNeeded = new CySet<CyPrjMgmtFile>();

            foreach (var f in compileFiles)
            {
                // The object path from the toolchain is also the key into the dependency data.
                var objFile = tool.GetOutputFile(f, context);

                CyApp app = CyApp.GetCurrentApp();
                CyPathUtil pathUtil = app.PathUtil;

                var objFileTruncated = objFile;
                var deps = fileDeps.GetDependencies(objFileTruncated);
                if (deps == null)
                {
                    compileNeeded.Add(f);
                    continue;
                }

                DateTime modStamp;
                if (CyFile.GetLastWriteTimeUtc(objFile, out modStamp).IsNotOk)
                {
                    compileNeeded.Add(f);
                    continue;
                }

                foreach (var dep in deps)
                {
                    CyErr err;
                    var depFullPath = pathUtil.CreateCanonical(dep, VirtualDirectoryName, out err);
                    if (err.IsNotOk || !CyFile.Exists(depFullPath, out err))
                    {
                        compileNeeded.Add(f);
                        break;
                    }
                    DateTime depModStamp;
                    if (err.IsNotOk || CyFile.GetLastWriteTimeUtc(depFullPath, out depModStamp).IsNotOk)
                    {
                        compileNeeded.Add(f);
                        break;
                    }
                    // Object 10:00 with a header edited at 10:05 selects the file; once one
                    // dependency selects it, the rest are not checked.
                    if (depModStamp.CompareTo(modStamp) > 0)
                    {
                        compileNeeded.Add(f);
                        break;
                    }
                }

                //has a compile option changed?
                var cmdLine = tool.GetCompileCmdLine(f, context);
                var oldcmdLine = m_cmdLineData.GetCmdLine(context, f.CalcPersistentNameString(CyPersistentFlags.Default));
                // Compared as strings, so any textual change in the generated command line
                // triggers a recompile, as does a file with no recorded entry whenever the
                // generated line is not null.
                if (oldcmdLine != cmdLine)
                {
                    compileNeeded.Add(f);
                }
            }
            return compileNeeded;
        }

        #region ICyBuildable members
        /// <summary>
        /// The build system identifies the project by its display name.
        /// </summary>
        string ICyBuildable.Name
        {
            get { return DisplayName; }
        }

        #region member fields

        public ICyProjectMarker GetAsMarker()
        {
            return this;
        }

        /// <summary>
        /// Null when the marker is not a project.
        /// </summary>
        public static CyPrjMgmtProject GetAsProject(ICyProjectMarker projMarker)
        {
            return projMarker as CyPrjMgmtProject;
        }

        #endregion

        #region public member functions

        /// <summary>
        /// Prepares a build: starts a reporter for the first context, and outside multi-part mode
        /// checks each context (not for CLEAN) and saves the project if it is modified. Modified
        /// files in the project are then saved only if every check passed.
        /// </summary>
        public virtual CyErr SetupBuild
            (CyBuildAction buildAction, IEnumerable<CyBuildContext> buildContexts,
             out ICollection<CyBuildStep> buildSteps,
             out ICollection<CyBuildPhaseData> progressPoints)
        {
            var first = buildContexts.FirstOrDefault();
            if (first != null)
            {
                BuildReporter = new CyBuildReporter (this, first);
                BuildReporter.Start();
                m_memoryUsageReported = false;
            }

            buildSteps = new List<CyBuildStep>();
            progressPoints = new List<CyBuildPhaseData>();

            CyErr ret = CyErr.Ok;

            // If the project is in the midst of a multi-part build process, we don't run the checks or save any changes yet.
            bool isMultipart = BuildParams.ContainsKey("CyPrjMgmtProjectExe__AutoDevSelectMode");
            if (!isMultipart)
            {
                if (buildAction != CyBuildAction.CLEAN)
                {
                    foreach (var buildContext in buildContexts)
                    {
                        ret = CheckBuild(buildContext);
                        if (ret.IsNotOk)
                        {
                            break;
                        }
                    }
                }

                // Save reports its own failures, so a project still marked modified afterwards is
                // taken as a failed save and ends the setup.
                if (IsModified)
                {
                    Save();

                    if (IsModified)
                    {
                        // Failed to save the modified .cyprj file.
                        return new CyErr("Error saving the project file.");
                    }
                }
            }

            if (ret.IsOk)
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

                IEnumerable<ICyLoadedFile> unsavedFiles = prjMgr.GetModifiedFilesInContainer(this);
                bool saveSts = prjMgr.SaveModifiedFiles(unsavedFiles);
                if (!saveSts)
                {
                    ret = new CyErr("Failed to save all modified files");
                }
            }

            return ret;
        }

        /// <summary>
        /// After a successful build the user data (dependencies, command lines) and a modified
        /// project are saved. The reporter is always finished and cleared, and BUILD_COMPLETE is
        /// raised whatever the outcome.
        /// </summary>
        public virtual void FinishBuild(bool success)
        {
            if (success)
            {
                SaveUserData();
                if (IsModified)
                {
                    Save();
                }
            }
            if (BuildReporter != null)
            {
                // Memory figures are sent here only when none reached the reporter during the
                // build; m_memoryUsage may still hold values from an earlier build.
                if (!m_memoryUsageReported && m_memoryUsage != null)
                {
                    BuildReporter.ReportMemoryUsage(m_memoryUsage.Item1, m_memoryUsage.Item2);
                }
                BuildReporter.Finish(success);
                BuildReporter.ReportCollectedData();
                BuildReporter = null;
            }
            CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.BUILD_COMPLETE, GetAsMarker());
        }

        public abstract CyPrjMgmtBuildStatus IsTargetUpToDate(CyBuildContext buildContext);

        /// <summary>
        /// Used to check a project to ensure that it's suitable for a build.
        /// </summary>
        /// <param name="buildContext"></param>
        protected virtual CyErr CheckBuild(CyBuildContext buildContext)
        {
            // Checks run in order and stop at the first failure: permission to modify the project,
            // toolchain installed and compatible, then writable build outputs.
            var err = CyPrjMgr.HavePermissionToModify(VirtualName, VirtualName, false);
            if (err.IsOk)
            {
                var tool = GetToolchain(buildContext.ToolchainID);
                err = tool != null ? tool.VerifyCompatableWithProject(this) : new CyErr("Unable to find toolchain for build context. Verify it is installed.");
            }

            if (err.IsOk)
            {
                err = CheckOutputState(buildContext);
            }

            return err;
        }

        /// <summary>
        /// Lists the context's existing build outputs that source control reports as read-only and
        /// fails naming each of them on its own tab-indented line; a null output list means an
        /// unusable output directory.
        /// </summary>
        private CyErr CheckOutputState(CyBuildContext context)
        {
            var toolchain = GetToolchain(context.ToolchainID);
            var outputFiles = toolchain.GetBuildOutputConfigBasedFiles(this, context);
            if (outputFiles == null)
            {
                return new CyErr("Output directory path is either empty or invalid.");
            }

            var sccMgr = CySCCMgr.GetAppPlugin();
            var readOnlyFiles = new List<string>();

            foreach (var filename in outputFiles)
            {
                CyErr err;
                if (File.Exists(filename))
                {
                    // Only files already on disk are checked, and a source control query error
                    // ends the check with that error.
                    CySCCItemStatus status = sccMgr.GetItemStatus(VirtualName, filename, out err);
                    if (err.IsNotOk)
                    {
                        return err;
                    }
                    if (status == CySCCItemStatus.READ_ONLY)
                    {
                        readOnlyFiles.Add(filename);
                    }
                }
            }

            if (readOnlyFiles.Count > 0)
            {
                string allFiles = String.Empty;

                foreach (var file in readOnlyFiles)
                {
                    allFiles += "\t" + file + "\n";
                }

                prj.BuildProductsReadOnly(CyApp.CurrentMsgMgr, DisplayName, allFiles);
                var description = String.Format(CyPrjMgmtResource.BuildProductsReadOnly, DisplayName, allFiles);
                return new CyErr(description);
            }

            return CyErr.Ok;
        }
        #endregion

        #region event handler functions
        public void RestrictionsUpdated(bool clearCache)
        {
        }
        #endregion
        #endregion

        /// <summary>
        /// The date and time of the last modification to the file.
        /// </summary>
        public DateTime TimeStamp
        {
            // The write time recorded at load or after the last save of the project's own file,
            // not a fresh read of the disk.
            get { return m_lastModifiedTime; }
        }

        /// <summary>
        /// Forces a reload
        /// </summary>
        public void ReloadFile()
        {
            // Reloads even if the file looks unchanged and then reports the project as loaded
            // again.
            ReloadFile (true);

            var prjMgr = CyPrjMgr.GetAppPlugin();
            prjMgr.ProjectLoadedUnloaded(this, true);
        }

        /// <summary>
        /// Only load the new project if force is true or the time stamp in the
        /// cyprj file indicates it's newer than the in memory instance.
        /// </summary>
        /// <param name="force">Indicates should we ignore the time stamp</param>
        void ReloadFile(bool force)
        {
            // Determine if they have been modified
            DateTime lastModifiedTimeStamp = DateTime.MinValue.ToUniversalTime ();
            // Without force, an unreadable timestamp skips the reload; the file is loaded again
            // only when its disk time is newer than the recorded one.
            if (!force && CyFile.GetLastWriteTimeUtc(VirtualName, out lastModifiedTimeStamp).IsNotOk)
            {
                return;
            }

            if (force || lastModifiedTimeStamp > m_lastModifiedTime)
            {
                // A fresh instance is loaded without the factory and without UI prompts, and only
                // its state is copied into this object, so references to this project stay valid.
                var result = Load(VirtualName, false, false);
                if (result.IsOk)
                {
                    RefreshFromOther(result.Value);
                    OnProjectRefreshed();
                }
            }
        }

        public void SetAsFocused()
        {
        }

        string ICyLoadedFile.CanonicalName
        {
            get { return VirtualName; }
        }

        string ICyLoadedFile.ShortName
        {
            get { return DisplayName; }
        }

        /// <summary>
        /// Empty path means the project's own user data file.
        /// </summary>
        void SaveUserData()
        {
            SaveUserData(string.Empty);
        }

        /// <summary>
        /// Writes the dependency list, command lines and other local-only custom data to the user
        /// data file. With a destination path the file goes next to that path and dependencies are
        /// anchored on its directory, which is how a copy gets its own user file.
        /// </summary>
        void SaveUserData(string projCanonicalPath)
        {
            string customDataName;
            string virtualName;
            string virtualDirectoryName;

            if (String.IsNullOrEmpty(projCanonicalPath))
            {
                customDataName = UserDataFile;
                virtualName = VirtualName;
                virtualDirectoryName = VirtualDirectoryName;
            }
            else
            {
                customDataName = projCanonicalPath + CyPrjMgr.UserFileExt;
                virtualName = projCanonicalPath;
                virtualDirectoryName = Path.GetDirectoryName(projCanonicalPath);
            }

            var prjMgr = CyPrjMgr.GetAppPlugin();

            // Source control must allow writing the file first; if not, the failure is reported
            // and nothing is written.
            var err = prjMgr.EnsureSCCFileWritable(virtualName, customDataName, false);
            if (err.IsNotOk)
            {
                prj.FailedToSavePrjUserFile(CyApp.CurrentMsgMgr, customDataName, err.Message);
                return;
            }

            // Registration and serialization share the instance lock so a concurrent
            // RegisterCustomData cannot change the data while it is written.
            lock (m_lock)
            {
                m_deps.CanonicalAnchor = virtualDirectoryName;
                CustomData.RegisterCustomData(m_deps.GetType().GUID, m_deps);
                m_deps.CanonicalAnchor = virtualDirectoryName;

                CustomData.RegisterCustomData (m_cmdLineData.GetType ().GUID, m_cmdLineData);

                // Save mode is set to LOCALONLY for the serialization and ended right after it.
                CustomData.StartSaveMode(CySerializationMode.LOCALONLY);
                err = CyXmlSerializer.Serialize(customDataName, CustomData);
                CustomData.EndSaveMode();
            }
            if (!err.IsOk)
            {
                prj.FailedToSavePrjUserFile(CyApp.GetCurrentApp().MessageManager, UserDataFile, err.Message);
            }
        }

        /// <summary>
        /// Saves the project file and its user data to the current location.
        /// </summary>
        public override void Save()
        {
            SaveTo(string.Empty, true);
        }

        public bool GenerateDescriptionFiles
        {
            get { return m_generateDescriptionFiles; }
        }

        /// <summary>
        /// Succeeds only when the value changes and the project may be modified; passing the
        /// current value also returns the cannot-be-modified error. CanModify runs OnModified, so a
        /// permitted change also marks the project modified.
        /// </summary>
        public CyErr SetGenerateDescriptionFiles(bool enabled)
        {
            CyErr err;

            if (enabled != m_generateDescriptionFiles && ((ICyPrjMgmtItemProperties)this).CanModify())
            {
                m_generateDescriptionFiles = enabled;
                err = CyErr.Ok;
            }
            else
            {
                err = new CyErr("Project cannot be modified: " + VirtualName);
            }

            return err;
        }

        /// <summary>
        /// Writes the project file to its own path or, with a non-empty argument, to another path.
        /// Only a save of the project's own file clears IsModified, records the new write time,
        /// raises Saved and keeps the new version stamp.
        /// </summary>
        public void SaveTo(string destProjCanonicalPath, bool saveUserData)
        {
            bool saved = false;

            Version existingVersion = AppVersionLastSavedWith;
            string existingPrettyVer = AppVersionLastSavedWithPretty;
            // Stamped before serializing so the written file records the running version; the
            // finally block puts the old stamp back on any early return or failure.
            SetAppVersionLastSavedWith(CyApp.AssemblyInformationalVersionClass, CyApp.GetCurrentApp().AppVersionText);
            try
            {
                // If autodevselect is running, don't save the project file.
                if (BuildParams.ContainsKey("CyPrjMgmtProjectExe__AutoDevSelectMode"))
                    return;

                string projFileName = string.Empty;
                string virtualDirectoryName = string.Empty;
                if (string.IsNullOrEmpty(destProjCanonicalPath))
                {
                    projFileName = VirtualName;
                    virtualDirectoryName = VirtualDirectoryName;
                }
                else
                {
                    projFileName = destProjCanonicalPath;
                    virtualDirectoryName = System.IO.Path.GetDirectoryName(destProjCanonicalPath);
                }

                // Decides whether this writes the project's own file, which alone gets the
                // permission check, the timestamp update and the Saved event.
                bool modifyingCurrentProject = CyBasic.StringEqual(VirtualName, projFileName);

                CyErr err;
                if (!Directory.Exists(virtualDirectoryName))
                {
                    err = CyDirectory.CreateDirectory(virtualDirectoryName);
                    if (err.IsNotOk)
                    {
                        prj.FailedToSavePrjFile(CyApp.CurrentMsgMgr, VirtualName, err.Message);
                        return;
                    }
                }

                // Denied permission reloads the project from disk, discarding in-memory changes,
                // and returns without writing.
                if (modifyingCurrentProject)
                {
                    err = CyPrjMgr.HavePermissionToModify(VirtualName, VirtualName, false);
                    if (err.IsNotOk)
                    {
                        prj.PermissionDenied(CyApp.CurrentMsgMgr, VirtualName, err.Message);
                        ReloadFile(true);
                        return;
                    }
                }

                // The file is written from CreateSerializationObject, which reflects
                // SerializeAsCanonicalPaths when SaveAs sets it.
                err = CyXmlSerializer.Serialize<IXmlSerializable>(projFileName, CreateSerializationObject());

                if (!err.IsOk)
                {
                    prj.FailedToSavePrjFile(CyApp.CurrentMsgMgr, VirtualName, err.Message);
                    if (err.StackTrace != null)
                    {
                        prj.FailedToSavePrjFile(CyApp.CurrentMsgMgr, VirtualName, err.StackTrace.ToString());
                    }
                    return;
                }

                if (modifyingCurrentProject)
                {
                    DateTime modifyTimeStamp;
                    var timeStampResult = CyFile.GetLastWriteTimeUtc(projFileName, out modifyTimeStamp);
                    if (timeStampResult.IsNotOk)
                    {
                        prj.FailedToSavePrjFile(CyApp.CurrentMsgMgr, VirtualName, timeStampResult.Message);    
                        return;
                    }

                    m_lastModifiedTime = modifyTimeStamp;
                    IsModified = false;
                }

                // User data goes next to whichever file was written, via the destination path
                // passed on.
                if (saveUserData)
                {
                    SaveUserData(destProjCanonicalPath);
                }

                if (modifyingCurrentProject)
                {
                    OnSaved();
                    saved = true;
                }
            }
            finally
            {
                if (!saved)
                {
                    SetAppVersionLastSavedWith(existingVersion, existingPrettyVer);
                }
            }
        }

        /// <summary>
        /// The project manager supplies the Save As details.
        /// </summary>
        public CyAutoFwkSaveAsInfo GetSaveAsInfo()
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            return prjMgr.ProjectSaveAs(this);
        }

        /// <summary>
        /// Builds Save As details for a given path, typed as a project file and encoded as UTF-8.
        /// </summary>
        public CyAutoFwkSaveAsInfo GetSaveAsInfo(String canonicalName)
        {
            CyAutoFwkSaveAsInfo info = new CyAutoFwkSaveAsInfo()
                        {FileName = canonicalName, 
                        FileType = CyAutoPmTplType.PROJECT, FileEncoding = System.Text.Encoding.UTF8};

            return info;
        }

        public CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info)
        {
            CyPrjMgmtProject savedProject;
            return SaveAs(info, out savedProject);
        }

        /// <summary>
        /// Save As in stages: copy the project into a temporary directory, rename that copy if the
        /// name changes, copy it again to the destination, then swap the new project into the
        /// workspace in place of this one and reopen affected documents at their new paths.
        /// Failures roll back what has been done so far and are reported through FailedSaveAs.
        /// </summary>
        private CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info, out CyPrjMgmtProject resultingProject)
        {
            resultingProject = null;

            string virtualName = info.FileName;
            var canonicalName = System.IO.Path.GetFileNameWithoutExtension(info.FileName);
            CyErr nameError;
            // Only the name check's error is used here; the generated name is discarded.
            CyPrjMgmtPrjFactory.MakeProjectName(System.IO.Path.GetDirectoryName(virtualName), canonicalName, ProjType, out nameError);
            if (nameError.IsNotOk)
            {
                prj.FailedSaveAs(CyApp.CurrentMsgMgr, virtualName, nameError.Message);
                return CyAutoHost.CreateAutoErr(nameError);
            }

            string tmpDir;
            CyErr err = CreateTempDir(out tmpDir);
            if (err.IsNotOk)
            {
                prj.FailedSaveAs(CyApp.CurrentMsgMgr, virtualName, err.Message);
                return CyAutoHost.CreateAutoErr(err);
            }

            // info1 maps each original file path to its path in the temporary copy.
            CyCopyToInfo info1 = CyCopyToInfo.CopyProjectTo(this, tmpDir);

            err = info1.Error;
            if (err.IsNotOk)
            {
                prj.FailedSaveAs(CyApp.CurrentMsgMgr, virtualName, err.Message);
                return CyAutoHost.CreateAutoErr(err);
            }

            // The copy is written with canonical paths, and the flag is set back to false when the
            // block ends.
            using (new CyDispose<bool>(_ => SerializeAsCanonicalPaths = false, SerializeAsCanonicalPaths))
            {
                SerializeAsCanonicalPaths = true;
                SaveTo(info1.CanonicalName, false);
            }

            var factory = CyPrjMgmtPrjFactory.GetAppPlugin();
            // Loading the temporary copy as its own project lets the rename and second copy run
            // without touching the open project.
            var rslt = factory.GetProjectInstance(info1.CanonicalName, false);
            if (rslt.IsNotOk)
            {
                err = rslt.Error;
                CyDirectory.Delete(tmpDir, true);
                prj.FailedSaveAs(CyApp.CurrentMsgMgr, virtualName, err.Message);
                return CyAutoHost.CreateAutoErr(err);
            }

            // Make sure to dispose the project so that we can clean things up
            //  when we close out the folder.
            CyPrjMgmtProject tempProject = rslt.Value;
            CyCopyToInfo info2 = null;

            if (!CyBasic.StringEqual(this.DisplayName, canonicalName))
            {
                Dictionary<string, string> renamed;
                // Renaming the temporary copy uses the no-cancel behavior, so the user can skip
                // optional files but not abort the Save As.
                err = tempProject.Rename(canonicalName, out renamed,
                                           CyPrjMgmtItem.CyRenameOptionFilesBehavior.PROMPT_USER_NO_CANCEL);
                if (err.IsNotOk)
                {
                    prj.FailedSaveAs(CyApp.CurrentMsgMgr, virtualName, err.Message);
                    CyDirectory.Delete(tmpDir, true);
                    tempProject.Kill();
                    return CyAutoHost.CreateAutoErr(err);
                }

                // If we're modifying the file system paths, we need to serialize the new 
                //  project out using those paths, then read it back in (so that the regular
                //  fixups will take place)
                using (new CyDispose<bool>(_ => tempProject.SerializeAsCanonicalPaths = false, tempProject.SerializeAsCanonicalPaths))
                {
                    tempProject.SerializeAsCanonicalPaths = true;
                    tempProject.Save();
                }

                // Renamed files change the temporary paths, so info1's targets are rewritten to
                // keep original-to-temporary lookups right.
                info1.UpdateTargetPaths(renamed);
            }

            // info2 maps each temporary path to its final path; combining it with info1 gives
            // original to final, for example "/a/P/main.c" to "/tmp/x/P/main.c" to
            // "/dest/Q/main.c".
            info2 = CyCopyToInfo.CopyProjectTo(tempProject, Path.GetDirectoryName(virtualName));

            err = info2.Error;
            if (err.IsNotOk)
            {
                prj.FailedSaveAs(CyApp.CurrentMsgMgr, virtualName, err.Message);
                CyDirectory.Delete(tmpDir, true);
                tempProject.Kill();
                return CyAutoHost.CreateAutoErr(err);
            }

            // The temporary directory and project are no longer needed once the final copy exists.
            CyDirectory.Delete(tmpDir, true);
            tempProject.Kill();

            // Remap the open docs to their new spots
            // Close all of the open files whose canonical names can be changed (ie. our project's files) and add them to a
            //  list of files to reopen (UCLI);
            var dm = CyPrjMgr.GetAppPlugin().DesignerFramework.DocumentManager;
            var openPaths = new List<string>();
            var toClose = new List<ICyDocument>();
            var modified = new List<ICyDocument>();
            // Documents opened from the affected files are collected for closing and reopening,
            // except the project file itself.
            foreach (var sourceFile in info1.SourcePathToTargetPaths.Keys)
            {
                ICyDocument doc;
                if (dm.TryGetDocument(sourceFile, out doc) && doc.CanonicalName != VirtualName) //if this is the file that triggered save-as, don't close it
                {
                    openPaths.Add(doc.CanonicalName);
                    toClose.Add(doc);
                    if (doc.IsModified)
                    {
                        modified.Add(doc);
                    }
                }
            }

            // First save, close any open docs whose paths were affected by the SaveAs
            // When we save the docs that don't currently have a canonical path we end updating our file system
            //  paths, causing us to lose track of all our references.
            foreach (var doc in modified)
            {
                string rooted;
                //get path relative to temp proj
                if (info1.SourcePathToTargetPaths.TryGetValue(doc.CanonicalName, out rooted))
                {
                    //makes path reference new proj
                    string final;
                    // Modified documents are saved straight to their final path through both
                    // mappings and closed, and are removed from the reopen and close lists.
                    if (info2.SourcePathToTargetPaths.TryGetValue(rooted, out final))
                    {
                        var result = doc.SaveAs(doc.GetSaveAsInfo(final));
                        if (result.IsOk)
                        {
                            dm.Close(doc);
                        }

                        openPaths.Remove(doc.CanonicalName);
                        toClose.Remove(doc);
                    }
                }
            }

            // Close the remaining files
            dm.Close (toClose.ToArray ());

            var wrkspc = this.Workspace;
            // save current project as current project will no longer exist (also need to do here as the removal of the project from the workspace can result in changing the current project)
            var origCurrentProj = (wrkspc.CurrentProject != this) ? wrkspc.CurrentProject : null;

            // The old project's dependencies are read before removal so the new project can
            // receive the same ones later.
            var dependenciesRemoved = wrkspc.GetCodeDependencies(VirtualName, CyPrjMgmtDependencySetFlags.All, out err);
            // Removing the project must come before loading the new instance; if removal fails,
            // the final copy is deleted.
            err = wrkspc.RemoveProject(this);
            if (err.IsNotOk)
            {
                CyDirectory.Delete(info2.CanonicalDir, true);
                prj.FailedSaveAs(CyApp.CurrentMsgMgr, virtualName, err.Message);
                return CyAutoHost.CreateAutoErr(err);
            }

            // Load a fresh instance of the existing project so that it won't
            //  be changed by any cache invalidations that are caused by adding
            //  the new project to it's current home.  We do this after removing the project from the workspace because of some of the
            //   nuances in loading a project into the wrkspc
            rslt = factory.GetProjectInstance(info2.CanonicalName, true);
            // If the new instance fails to load, the old project is put back in the workspace and
            // the final copy is deleted.
            if (rslt.IsNotOk)
            {
                err = rslt.Error;
                wrkspc.AddProject(this);
                CyDirectory.Delete(info2.CanonicalDir, true);
                prj.FailedSaveAs(CyApp.CurrentMsgMgr, virtualName, err.Message);
                return CyAutoHost.CreateAutoErr(err);
            }

            // Save it so that it points at the new proj files
            var newProj = rslt.Value;
            // Saved immediately so the new project file records its own location.
            newProj.Save();

            // If the workspace refuses the new project, the old one is put back and the final copy
            // is deleted.
            err = wrkspc.AddProject(newProj);
            if (err.IsNotOk)
            {
                wrkspc.AddProject(this);
                CyDirectory.Delete(info2.CanonicalDir, true);
                prj.FailedSaveAs(CyApp.CurrentMsgMgr, virtualName, err.Message);
                return CyAutoHost.CreateAutoErr(err);
            }

            resultingProject = newProj;


            // remove the dependencies for the project (so that when we add back in the code dependencies it will be just like the save as)
            var guaranteedExistingProjects = wrkspc.GetCodeDependencies(resultingProject.VirtualName, CyPrjMgmtDependencySetFlags.All, out err);
            // The new project's automatic dependencies are removed first so that it ends up with
            // exactly the old project's dependency list.
            guaranteedExistingProjects = new List<string>(guaranteedExistingProjects);
            foreach (var guaranteedDep in guaranteedExistingProjects)
            {
                err = wrkspc.RemoveCodeDependency(resultingProject.VirtualName, guaranteedDep);
            }

            foreach (var dep in dependenciesRemoved)
            {
                err = wrkspc.AddCodeDependency(resultingProject.VirtualName, dep);
            }

            if (origCurrentProj != null)
            {
                // Reset the current project because we probably just nuked it
                wrkspc.CurrentProject = origCurrentProj;
            }

            // Kill the old project, so that it doesn't hang around till the next GC
            //  cycle.
            this.Kill();

            // Open up replacements for the files that we closed that would've been dumped upon their death
            // The closed files may have never existed, solely as a result of references from our project
            var toOpenSrc = info1.MapSourcePathsToTargets(openPaths);
            // Closed documents are reopened through both mappings; paths missing from either map
            // are dropped, and open errors are ignored.
            var toOpenTgt = info2.MapSourcePathsToTargets(toOpenSrc);
            List<CyErr> openErrors;
            dm.OpenFiles(toOpenTgt, out openErrors);
            return CyAutoErr.Ok;
        }

        /// <summary>
        /// Creates a randomly named directory under the system temporary path for the intermediate
        /// copy.
        /// </summary>
        private CyErr CreateTempDir(out string tmpDir)
        {
            var dirWeActLike = Path.GetRandomFileName();

            tmpDir = Path.Combine(Path.GetTempPath(), dirWeActLike);

            var err = CyDirectory.CreateDirectory(tmpDir);
            if (err.IsNotOk)
            {
                return new CyErr("Unable to create directory '{0}' : {1}", tmpDir, err.Message);
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// A project open in the document manager is closed through it; otherwise, or when there is
        /// no project manager, it is disposed directly.
        /// </summary>
        private void Kill()
        {
            CyPrjMgr pm = CyPrjMgr.GetAppPlugin();
            if (pm != null)
            {
                if (pm.DesignerFramework != null && pm.DesignerFramework.DocumentManager.IsOpen(VirtualName))
                {
                    pm.DesignerFramework.DocumentManager.Close(this);
                }
                else
                {
                    Dispose();
                }
            }
            else
            {
                Dispose();
            }
        }

        #region private members

        /// <summary>
        /// Global tool settings, created empty in both constructors and filled from serialized data
        /// by DeserializationCleanup.
        /// </summary>
        protected internal CyGlobalProjectSettings GlobalSettings { get; private set;}

        #endregion

        /// <summary>
        /// Closing the document disposes the project.
        /// </summary>
        public virtual void CloseDoc()
        {
            Dispose();
        }

        /// <summary>
        /// Projects are never offered as recent files.
        /// </summary>
        public bool ValidAsRecentFile()
        {
            return false;
        }

        /// <summary>
        /// Tab text follows the display name; assignments are ignored.
        /// </summary>
        public string TabText
        {
            get
            {
                return DisplayName;
            }
            set
            {
            }
        }

        public string Mode
        {
            get { throw new NotSupportedException ("The method or operation is not implemented."); }
        }

        public void RenameDoc(string newName, bool canonical)
        {
        }

        public void SuspendMouseDownHandling()
        {
        }

        public void ResumeMouseDownHandling()
        {
        }

        // Copied from the Dispose patterns doc http://msdn.microsoft.com/en-us/library/b1yfkh5e.aspx
        // Implement IDisposable.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
 
        /// <summary>
        /// Only the disposing path does work: the factory releases its instance for this path, the
        /// project manager is told it unloaded, and Disposed is raised. The finalizer path does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var wrkspc = this.ParentWrkspc; //fetch before losing knowledge of prj factory
                var fac = CyPrjMgmtPrjFactory.GetAppPlugin();
                fac.ReleaseProjectInstance(VirtualName);
                var pm = CyPrjMgr.GetAppPlugin();
                pm.ProjectLoadedUnloaded(this, false);
                CyBasic.RaiseEvent(m_disposed, this, EventArgs.Empty);
            }
        }

        ~CyPrjMgmtProject()
        {
            Dispose(false);
        }

        /// <summary>
        /// Read-only view of the same global settings object.
        /// </summary>
        public ICyReadonlyGlobalProjectSettings ReadonlyGlobalSettings { get { return GlobalSettings; } }

        /// <summary>
        /// Returns null when no toolchain manager plugin is present; otherwise the manager's answer
        /// for the id.
        /// </summary>
        protected static ICyToolChain GetToolchain(Guid toolchainGuid)
        {
            var toolChainMgr = CyToolchainMgr.GetAppPlugin();
            if (toolChainMgr != null)
            {
                return toolChainMgr.GetToolchain(toolchainGuid);
            }

            return null;
        }

        #region ICyPrjMgmtItemProperties Members

        /// <summary>
        /// Asking whether the project may change runs OnModified, so a permitted answer also marks
        /// the project modified.
        /// </summary>
        bool ICyPrjMgmtItemProperties.CanModify()
        {
            return OnModified();
        }

        /// <summary>
        /// Returns the result of Clone() for each registered tool rather than the registered
        /// objects themselves.
        /// </summary>
        IList<JalvaLorettings> ICyPrjMgmtItemProperties.GetGlobalSettings()
        {
            var retVal = new List<JalvaLorettings>();
            foreach (var setting in GlobalSettings.RegisteredTools)
            {
                retVal.Add(setting.Clone());
            }

            return retVal;
        }

        /// <summary>
        /// Settings are copied in and listeners are told; the project is neither saved nor marked
        /// modified here.
        /// </summary>
        bool ICyPrjMgmtItemProperties.SetGlobalSettings(IList<JalvaLorettings> settings)
        {
            GlobalSettings.CopyFrom(settings);
            CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.TOOLSET_GLOBAL_CHANGED, GetAsMarker());
            
            //save is handled deep in the belly of the property engine, so we can't force it to save here
            return true;
        }

        /// <summary>
        /// Covers every supported processor (not only the selected ones) with each toolchain and
        /// default configuration; GetToolChainSettings creates and caches settings for any context
        /// not seen before.
        /// </summary>
        Dictionary<CyBuildContext, IList<JalvaLorettings>> ICyPrjMgmtItemProperties.GetToolchainSettings()
        {
            Dictionary<CyBuildContext, IList<JalvaLorettings>> retVal = new Dictionary<CyBuildContext, IList<JalvaLorettings>>();
            var mgr = CyToolchainMgr.GetAppPlugin();
            foreach (CyDcProcessor processor in SupportedProcessors)
            {
                foreach (ICyToolChain toolchain in mgr.GetSupportedToolchains(processor.Type))
                {
                    foreach (var config in CyPrjMgmtWrkspc.DefaultWorkspaceConfigurations)
                    {
                        var context = new CyBuildContext(toolchain.Guid, processor, config);
                        var settings = GetToolChainSettings(context);
                        var retSettings = new List<JalvaLorettings>(GetInterestingToolSettings(settings));
                        retVal.Add(context, retSettings);    
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Each value is applied to the cached settings of its context, with the category name
        /// converted to the settings' own form; one TOOLSET_CHANGED is raised after all are
        /// applied.
        /// </summary>
        void ICyPrjMgmtItemProperties.SetToolChainSettings(Dictionary<CyBuildContext, IList<JalvaLorettings>> tcSettings)
        {
            foreach (var contextSettings in tcSettings)
            {
                var context = contextSettings.Key;
                var toolChainSettings = GetToolChainSettings(context);

                foreach(var settings in contextSettings.Value)
                {
                    foreach (var setting in settings.Settings)
                    {
                        toolChainSettings.SetProperty(settings.ID, CyToolChainSettings.ConvertCategory(setting.Category), setting.ID, setting.CurrentValue);
                    }
                }
            }
            
            CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.TOOLSET_CHANGED, GetAsMarker());

            //save is handled deep in the belly of the property engine, so we can't force it to save here
        }

        /// <summary>
        /// The setter raises TOOLSET_CHANGED on every call, but the project is marked modified only
        /// when the id really differs.
        /// </summary>
        void ICyPrjMgmtItemProperties.SetToolChainID(Guid id)
        {
            var changed = id != ToolchainID;
            ToolchainID = id;
            if (changed)
            {
                OnModified();
            }
        }

        #endregion

        #region ICyDocument Members

        public void ShowDoc(bool giveFocus)
        {
        }

        public virtual void OpenedInDocMgr()
        {
        }

        ICyAutoFwkDoc ICyDocument.CreateAutomationProxy()
        {
            return new CyAutoFwkDoc(WellaTo.MainFramework, this);
        }
        #endregion

        /// <summary>
        /// When set, decides the anchor for item paths instead of the project directory.
        /// </summary>
        public Func<CyPath, CyAbsPath> GetAnchorForOverride { get; set; }

        /// <summary>The project persists its own items, relative to its directory.</summary>
        public override ICyPrjMgmtPersister Persister { get { return this; } }

        /// <summary>
        /// Item paths are anchored at the project directory unless GetAnchorForOverride is set.
        /// </summary>
        public CyAbsPath GetAnchorFor(CyPath name)
        {
            if (GetAnchorForOverride == null)
            {
                return DirectoryName;
            }

            return GetAnchorForOverride (name);
        }

        /// <summary>
        /// Figures are forwarded only while a build reporter exists; they are also kept so
        /// FinishBuild can send them again if needed.
        /// </summary>
        public void OnMemoryUsageChanged(int flash, int ram)
        {
            if (BuildReporter != null)
            {
                BuildReporter.ReportMemoryUsage(flash, ram);
                m_memoryUsageReported = true;

                //memory changed so we need to remember the latest memory usage result to report at end
                //of build,  we set this just in case the build fails in some fashion
                m_memoryUsage = Tuple.Create (flash, ram);
            }
        }

        public bool SerializeAsCanonicalPaths
        {
            get { return m_serializeAsCanonicalPaths; }
            set { m_serializeAsCanonicalPaths = value; }
        }

        /// <summary>
        /// Asks the document manager whether this is the first reload query for the file, passing
        /// the stored query time by reference.
        /// </summary>
        public bool ShouldBeReloaded()
        {
            return CyDocumentManager.IsFirstReloadQuery(CanonicalName.ToString(), ref m_reloadQueryTime);
        }

        #region Private Class CyProjectRenameAction

        /// <summary>
        /// Rename action for the project itself: the project file and its directory both take the
        /// new name.
        /// </summary>
        protected class CyProjectRenameAction : CyPrjMgmtItem.CyRenameAction
        {
            public readonly CyPrjMgmtProject Project;

            /// <summary>
            /// Checks the new name with IsValidRename, then builds the new canonical path from the
            /// project's parent directory, project type and the new name.
            /// </summary>
            public static CyRsltOrErr<CyProjectRenameAction> Create(CyPrjMgmtProject proj, string newDisplayName)
            {
                var err = proj.IsValidRename(newDisplayName);
                if (err.IsNotOk)
                {
                    return new CyRsltOrErr<CyProjectRenameAction> (err);
                }

                var rslt = RenameProject(proj.CanonicalName, newDisplayName);
                if (rslt.IsNotOk)
                {
                    return new CyRsltOrErr<CyProjectRenameAction>(rslt.Error);
                }
                var newCanonicalName = rslt.Value;

                return new CyRsltOrErr<CyProjectRenameAction> (new CyProjectRenameAction(proj, newCanonicalName));
            }

            /// <summary>
            /// The factory finds the parent directory and project type from the current path, and
            /// MakeProjectName builds the new path from them.
            /// </summary>
            private static CyRsltOrErr<CyAbsPath> RenameProject(CyAbsPath canonicalName, string name)
            {
                CyErr err;
                var parent = CyPrjMgmtPrjFactory.GetProjectParent(canonicalName.ToString(), out err);
                if (err.IsNotOk)
                {
                    return new CyRsltOrErr<CyAbsPath>(err);
                }

                var prjType = CyPrjMgmtPrjFactory.GetPrjType(canonicalName.ToString(), out err);
                if (err.IsNotOk)
                {
                    return new CyRsltOrErr<CyAbsPath>(err);
                }

                var newFilename = CyPrjMgmtPrjFactory.MakeProjectName(parent, name, prjType, out err);
                if (err.IsNotOk)
                {
                    return new CyRsltOrErr<CyAbsPath>(err);
                }

                return CyAbsPath.Convert(newFilename);
            }

            private CyProjectRenameAction(CyPrjMgmtProject item, CyAbsPath newCanonicalName)
                : base(item, item.CanonicalName, item.CanonicalName, newCanonicalName)
            {
                Project = item;
            }

            /// <summary>
            /// Records old to new in the renamed map before renaming on disk.
            /// </summary>
            public override CyErr PerformAction(Dictionary<string, string> renamed)
            {
                renamed[OldCanonicalName.ToString()] = NewCanonicalName.ToString();
                return Rename(Project, OldCanonicalName, NewCanonicalName);
            }

            /// <summary>
            /// Renames back from the new path to the old one with the same two-step procedure.
            /// </summary>
            public override void UndoAction()
            {
                Rename(Project, NewCanonicalName, OldCanonicalName);
            }

            /// <summary>
            /// Renames on disk through source control in two steps, first the file inside the old
            /// directory and then the directory itself; only after both succeed are the names
            /// updated in memory and the rename notices sent.
            /// </summary>
            static CyErr Rename(CyPrjMgmtProject item, CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName)
            {
                var sccMgr = CySCCMgr.GetAppPlugin();

                // Strip the extension off of the directory for the filerename
                string dirRenamed = Path.GetFileName(newCanonicalName.ToString());
                // For old "/w/Old/Old.ext" and new "/w/New/New.ext", the interim name is
                // "/w/Old/New.ext", and the directory rename then moves "/w/Old" to "/w/New".
                string interimName = Path.Combine(Path.GetDirectoryName(oldCanonicalName.ToString()), dirRenamed);

                // Do the rename in two steps so we can control throwing of the status-changed event in the right place
                var rslt = sccMgr.RenameFile(oldCanonicalName.ToString(), interimName);
                if (rslt.IsNotOk)
                {
                    return rslt;
                }

                // A failed directory rename undoes the file rename, putting the project back under
                // its old file name.
                rslt = sccMgr.RenameDir(oldCanonicalName.DirectoryName.ToString(), newCanonicalName.DirectoryName.ToString());
                if (rslt.IsNotOk)
                {
                    // undo the partial rename if the whole thing didn't go through
                    sccMgr.RenameFile(interimName, oldCanonicalName.ToString());
                    return rslt;    
                }

                // We want to defer the raising of data events till after we've actually moved
                //  all the files on disk.  These get momentarily silenced by the arch utility,
                //  so we have to put them in place manually
                if (rslt.IsOk)
                {
                    var prjMgr = CyPrjMgmtPrjFactory.GetAppPlugin();
                    // Names change between Begin and End so the factory sees the whole rename as
                    // one operation.
                    prjMgr.BeginRenameProject(oldCanonicalName.ToString(), newCanonicalName.ToString());
                    item.ChangeNames(newCanonicalName);
                    item.OnRenamed(oldCanonicalName, newCanonicalName);
                    prjMgr.EndRenameProject(oldCanonicalName.ToString(), newCanonicalName.ToString());
                }

                return rslt;
            }

            /// <summary>
            /// The directory that holds the project folder is checked out first, since renaming
            /// that folder changes it.
            /// </summary>
            public override IEnumerable<CyAbsPath> GetSccFilesToCheckout()
            {
                yield return OldCanonicalName.DirectoryName.DirectoryName;

                foreach (var str in base.GetSccFilesToCheckout())
                {
                    yield return str;
                }
            }

        }
        #endregion

        #region Private Class CyCopyToInfo

        /// <summary>
        /// Result of archiving a project into a directory: the new project path, its directory, any
        /// error and the map from each source path to its copied path.
        /// </summary>
        private class CyCopyToInfo
        {
            public readonly string CanonicalName;
            public readonly string CanonicalDir;
            public readonly CyErr Error;
            public Dictionary<string, string> SourcePathToTargetPaths;

            public static CyCopyToInfo CopyProjectTo(CyPrjMgmtProject origProject, string directory)
            {
                return new CyCopyToInfo(origProject, directory);
            }

            /// <summary>
            /// Archives at COMPLETE level, so outputs inside the project, user data and build logs
            /// are copied as well.
            /// </summary>
            private CyCopyToInfo(CyPrjMgmtProject origProject, string directory)
            {
                List<string> dependencies;
                var projectPath = NorleNo.Common.ProjMgmt.Common.CyPrjWrkSpcArchiver.CreateArchive(origProject, directory, CyArchiverLevel.COMPLETE, false, null, out Error, out dependencies, out SourcePathToTargetPaths);

                CanonicalName = projectPath;
                CanonicalDir = Path.GetDirectoryName(projectPath);
            }

            /// <summary>
            /// Source paths without a mapping are dropped, so the result can be shorter than the
            /// input.
            /// </summary>
            public List<string> MapSourcePathsToTargets(IEnumerable<string> sourcePaths)
            {
                var rslt = new List<string>();
                foreach (var sourcePath in sourcePaths)
                {
                    string targetPath;
                    if (SourcePathToTargetPaths.TryGetValue(sourcePath, out targetPath))
                    {
                        rslt.Add(targetPath);
                    }
                }

                return rslt;
            }

            /// <summary>
            /// Changes are collected first and then applied, because assigning into
            /// SourcePathToTargetPaths while enumerating it would throw.
            /// </summary>
            internal void UpdateTargetPaths(Dictionary<string, string> oldTargetToNewTarget)
            {
                var changes = new Dictionary<string, string>();
                foreach (var oldSourceAndOldTarget in SourcePathToTargetPaths)
                {
                    string oldPath = oldSourceAndOldTarget.Key;
                    string oldTargetPath = oldSourceAndOldTarget.Value;
                    string newTargetPath;
                    if (oldTargetToNewTarget.TryGetValue(oldTargetPath, out newTargetPath))
                    {
                        changes[oldPath] = newTargetPath;
                    }
                }

                foreach (var sourceAndNewTarget in changes)
                {
                    SourcePathToTargetPaths[sourceAndNewTarget.Key] = sourceAndNewTarget.Value;
                }
            }
        }
        #endregion

        public delegate void CyProjectLoadDelegate(object loader, CyPrjMgmtProject loaded);
    }
}
