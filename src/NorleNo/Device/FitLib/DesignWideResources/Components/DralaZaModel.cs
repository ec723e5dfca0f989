/*
 * Tracks which design-wide components a project selects, which versions it pins, and which of them
 * the design actually needs. Selected versions come from three places in priority order: the
 * stored component entries, the project's saved boot version for cy_boot, and the newest version
 * in the library. Each candidate is kept only if its design-wide customizer reports support for
 * the selected device, and those answers are cached app-wide by part number, component name and
 * directory. Save, header-model and explorer-tree events trigger a check that writes newly found
 * latest versions into the stored data. Design reloads record instance component names and name
 * collisions, which UpdateErrors then reports as notices.
 */
#region Using Directives

using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Device.FitLib.Models;
using NorleNo.Device.FitLib.Tools;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using NorleNo.Framework;
using System;
using System.Collections.Generic;
using System.Globalization;

#endregion

namespace NorleNo.Device.FitLib.DesignWideResources.Components
{
    public class DralaZaModel : CyResourceModel, IDralaZaModel, ICyRfrReceivingClient
    {
        #region Constants

        /// <summary>
        /// Command-line argument that makes every component with a design-wide customizer count as
        /// supported, skipping the device check in GetIsSupported.
        /// </summary>
        public const string SHOW_ALL_DW_COMPS = "-.showalldwcomps";

        /// <summary>
        /// Key of the support cache in the application-wide data repository, so the cache outlives
        /// any one instance of this model.
        /// </summary>
        private const string CACHE_GUID = "91196B42-AA2D-453D-B294-CF88DD7189B9";

        #endregion

        #region Enums

        /// <summary>
        /// Records where GetSelectedVersion found a version; components found under LATEST are the
        /// ones CheckForNewDesignWideComps treats as new.
        /// </summary>
        private enum CyDataSource
        {
            DWR,
            PROJ,
            LATEST,
        }

        #endregion

        #region Fields

        /// <summary>
        /// Component names of the instances in the last reloaded design; UpdateErrors passes them
        /// to the validity check.
        /// </summary>
        private ISet<CyCompName> m_instCompNames = new HashSet<CyCompName>();

        /// <summary>
        /// Instances from the last reloaded design whose hierarchical name equals a design-wide
        /// component's instance name; each one gets a collision notice in UpdateErrors.
        /// </summary>
        private List<CyInst> m_invalidInstNames = new List<CyInst>();

        #endregion

        #region Constructors

        /// <summary>
        /// Event hookup runs here, so every instance must be disposed with wasUser true to detach
        /// from the refresh manager and the explorer window.
        /// </summary>
        public DralaZaModel(ICyResourceModelMgr dwrMgr, WellaTo framework) 
            : base(dwrMgr, framework)
        {
            HookupEvents();
        }

        #endregion

        #region Methods

        #region RfrMgr

        /// <summary>
        /// Read from the current application on every access rather than stored, so registration
        /// and unregistration both reach the same application-wide manager.
        /// </summary>
        private CyRfrMgr RfrMgr
        {
            get { return CyApp.Current.RfrMgr; }
        }

        #endregion

        #region Caching

        /// <summary>
        /// Creates and registers an empty dictionary on first use, so callers always get a usable
        /// cache; values are true for supported and false for unsupported or not design-wide.
        /// </summary>
        private Dictionary<string, bool> GetCache()
        {
            object resultObj;
            if (!CyApp.Current.DataRepository.TryGetValue(CACHE_GUID, out resultObj))
            {
                resultObj = new Dictionary<string, bool>();
                CyApp.Current.DataRepository.Add(CACHE_GUID, resultObj);
            }

            return (Dictionary<string, bool>)resultObj;
        }

        /// <summary>
        /// Dropping the whole entry makes the next GetCache start empty, forcing every support
        /// answer to be recomputed.
        /// </summary>
        private void ClearCache()
        {
            CyApp.Current.DataRepository.Remove(CACHE_GUID);
        }

        #endregion

        #region Events

        /// <summary>
        /// Save and header-open tickets reach ProcessTkt; tree updates reach
        /// ExplorerWindow_TreesUpdated; all of them end in CheckForNewDesignWideComps.
        /// </summary>
        private void HookupEvents()
        {
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.OPEN_HEADERMODEL, this);
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.SAVE, this, false);
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.SS_SAVE, this, false);

            var prjMgr = CyPrjMgr.GetAppPlugin();
            if (prjMgr != null && prjMgr.ExplorerWindow != null)
            {
                prjMgr.ExplorerWindow.TreesUpdated += ExplorerWindow_TreesUpdated;
            }
        }

        /// <summary>
        /// Undoes exactly what HookupEvents did, only on explicit disposal, before the base class
        /// releases its own resources.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                RfrMgr.UnRegisterAllActions(this);

                var prjMgr = CyPrjMgr.GetAppPlugin();
                if (prjMgr != null && prjMgr.ExplorerWindow != null)
                {
                    prjMgr.ExplorerWindow.TreesUpdated -= ExplorerWindow_TreesUpdated;
                }
            }

            base.Dispose(wasUser);
        }

        #endregion

        #region Utils

        /// <summary>
        /// Null when no resource manager is attached; the customizer lookups receive this project.
        /// </summary>
        private CyPrjMgmtProject OwningProject
        {
            get 
            {
                if (DWRMgr == null)
                {
                    return null;
                }

                return DWRMgr.GetOwningProject<CyPrjMgmtProject>();
            }
        }

        /// <summary>
        /// Example: part "ABC", component "comp_v1", directory "D" gives key "ABC:comp_v1:D". A
        /// component with a customizer caches its support result. Without one, the check retries
        /// once with the library's latest version, and that retry's own key caches the answer. When
        /// the latest equals the name, or retrying is off, false is cached under this key.
        /// </summary>
        private bool GetIsDesignWideComponent(
            CyPrjMgmtProjectPrivoNoExe proj, CyComponentMaster master, CyCompName compName, CyElabInstBindContext context, bool checkLatesetIfDoesNotExist = true)
        {
            bool ret;
            var cache = GetCache();
            // Including the part number keeps answers for different selected devices apart, since
            // support is judged per device.
            var key = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", proj.SelectedDevice.PartNumber, compName, master.ComponentDir);
            if (!cache.TryGetValue(key, out ret))
            {
                var cust = CyInstCustomizerProvider.GetDesignWideComponent_v1(compName, context, OwningProject);
                if (cust != null)
                {
                    var err = GetIsSupported(compName, cust, proj);
                    cache[key] = ret = err.IsOk;
                }
                else
                {
                    var latest = GetLatestVersion(proj, compName);
                    // The recursive call passes true, but for the latest version GetLatestVersion
                    // returns that same version, so the recursion stops after one level.
                    if (checkLatesetIfDoesNotExist && latest != compName)
                    {
                        ret = GetIsDesignWideComponent(proj, master, latest, context, true);
                    }
                    else
                    {
                        cache[key] = ret = false;
                    }
                }
            }

            return ret;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Looks up the merged selection case-insensitively and returns null when cy_boot is not
        /// among the supported selections.
        /// </summary>
        public CyCompName GetSelectedBootVersion()
        {
            var selected = GetSelectedSupportedComponents();
            CyCompName retVal;
            if (!selected.TryGetValue("cy_boot", out retVal))
            {
                return null;
            }

            return retVal;
        }

        /// <summary>
        /// A stored entry under "v1" and the base name always wins. The project's deserialized boot
        /// version only applies to cy_boot. Otherwise the library's latest version is used, which
        /// is null when there is no owning project.
        /// </summary>
        private CyCompName GetSelectedVersion(CyCompName compName, out CyDataSource source)
        {
            CyCompName ret = null;

            var proj = DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            string versionStr;
            if (DWRMgr.TryGetValue(CyResourceDWRKey.Component, new List<string>() { "v1", compName.BaseName }, out versionStr))
            {
                source = CyDataSource.DWR;
                ret = new CyCompName(versionStr);
            }
            else if (compName.BaseName == "cy_boot" &&
                proj != null &&
                !string.IsNullOrEmpty(proj.DeserializedBootCompVersion))
            {
                source = CyDataSource.PROJ;
                ret = new CyCompName(proj.DeserializedBootCompVersion);
            }
            else
            {
                source = CyDataSource.LATEST;
                ret = GetLatestVersion(proj, compName);
            }

            return ret;
        }

        /// <summary>
        /// Null without a project; otherwise the library picks the latest version for the given
        /// name.
        /// </summary>
        private static CyCompName GetLatestVersion(CyPrjMgmtProjectPrivoNoExe proj, CyCompName compName)
        {
            if (proj == null)
            {
                return null;
            }

            var context = new CyElabInstBindContext(proj);
            return context.Library.GetLastestComponent(compName);
        }

        /// <summary>
        /// Returns an empty list rather than null when there is no owning project, so callers can
        /// always enumerate the result.
        /// </summary>
        public List<CyCompName> GetAvailableVersions(string compBaseName)
        {
            var proj = DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            var ret = new List<CyCompName>();
            if (proj == null)
            {
                return ret;
            }

            var context = new CyElabInstBindContext(proj);
            var values = context.Library.GetAllVersionsOfComponent(context.ComponentSelector, compBaseName);
            foreach (var val in values)
            {
                var name = new CyCompName(val.StorageName);
                ret.Add(name);
            }

            return ret;
        }

        #endregion

        #region ICyResourceModel

        public override CyResourceType ResourceType
        {
            get { return CyResourceType.Component; }
        }

        public override string ResourceLocalizedName
        {
            get { return ralrilor.Components; }
        }

        protected override void InitializeDeviceInfo(ICyDcDevice device)
        {
        }

        protected override bool DoRequireReload(List<CyResourceType> resources)
        {
            return false;
        }

        protected override void ReloadDWRInfo(CyDWRChangeType changeType)
        {
        }

        public override bool UpdateInstGuidKey(string oldInstGuidPath, string newInstGuidPath)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Flattens the per-source groups into one map keyed by base name, ignoring case; if two
        /// groups hold the same base name, the group enumerated later overwrites the earlier.
        /// </summary>
        public IDictionary<string, CyCompName> GetSelectedSupportedComponents()
        {
            var dataSources = GetSelectedSupportedComponentsBySource();
            var ret = new Dictionary<string, CyCompName>(StringComparer.OrdinalIgnoreCase);
            foreach (var dataSource in dataSources.Values)
            {
                foreach (var comp in dataSource)
                {
                    ret[comp.Key] = comp.Value;
                }
            }

            return ret;
        }

        /// <summary>
        /// Starts from the latest version of each symbol in the library, swaps in the selected
        /// version, and drops those with no version or that fail the design-wide support check.
        /// </summary>
        private IDictionary<CyDataSource, IDictionary<string, CyCompName>> GetSelectedSupportedComponentsBySource()
        {
            var retVal = new Dictionary<CyDataSource, IDictionary<string, CyCompName>>();
            var prj = DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            if (prj == null)
            {
                return retVal;
            }

            var context = new CyElabInstBindContext(prj);
            var configOuts = context.Library.GetSymbolsLatestVersion(context.ComponentSelector);
            foreach (var configOut in configOuts)
            {
                var origCompCat = new CyCompName(configOut.StorageName);

                CyDataSource source;
                // The source reported here decides the group the component lands in, and callers
                // use it to spot components that still have no stored entry.
                var compCat = GetSelectedVersion(origCompCat, out source);
                if (compCat == null)
                {
                    continue;
                }

                var isDesignWide = GetIsDesignWideComponent(prj, configOut, compCat, context);
                if (!isDesignWide)
                {
                    continue;
                }

                IDictionary<string, CyCompName> group;
                if (!retVal.TryGetValue(source, out group))
                {
                    retVal[source] = group = new Dictionary<string, CyCompName>();
                }

                // Add throws if a base name repeats within one source group, so each library
                // symbol is expected to yield a distinct base name.
                group.Add(compCat.BaseName, compCat);
            }

            return retVal;
        }

        /// <summary>
        /// Keeps only the supported selections whose customizer also says they are used, given the
        /// instance names plus every supported selection; empty without a project.
        /// </summary>
        public IList<CyCompName> GetSelectedValidComponents(IEnumerable<CyCompName> instCompNames)
        {
            var retVal = new List<CyCompName>();

            var prj = DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            if (prj == null)
            {
                return retVal;
            }

            var context = new CyElabInstBindContext(prj);
            var configSels = GetSelectedSupportedComponents().Values;
            foreach (var compCat in configSels)
            {
                var component = context.Library.GetComponentMaster(compCat, context.ComponentSelector);

                // The full supported set is passed alongside the instance names, so a component's
                // validity can depend on other design-wide components being selected.
                var isValid = GetIsValid(compCat, context, prj, instCompNames, configSels).IsOk;
                if (isValid)
                {
                    retVal.Add(compCat);
                }
            }

            return retVal;
        }

        public SortedList<CyCompDoc, string> GetSortedSelectedSupportedComponentDataSheets()
        {
            return GetSortedDataSheetsFor(GetSelectedSupportedComponents().Values);
        }

        public SortedList<CyCompDoc, string> GetSortedSelectedValidComponentDataSheets(IEnumerable<CyCompName> instCompNames)
        {
            return GetSortedDataSheetsFor(GetSelectedValidComponents(instCompNames));
        }

        /// <summary>
        /// Builds one documentation entry per component that has documentation paths, using the
        /// first path; the value is the instance's shared master URL, or null.
        /// </summary>
        private SortedList<CyCompDoc, string> GetSortedDataSheetsFor(IEnumerable<CyCompName> selectedComps)
        {
            // SortedList orders entries by this comparer, and its Add throws if two entries
            // compare equal.
            var retVal = new SortedList<CyCompDoc, string>((new CyBootComesFirstCompDocComparer()));

            var prj = DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            if (prj == null)
            {
                return retVal;
            }

            var context = new CyElabInstBindContext(prj);
            foreach (var compCat in selectedComps)
            {
                CyErr err;
                // The instance is created with no parameter overrides, only so its documentation
                // paths and shared master can be read.
                var inst = CyInst.CreateInst(compCat.ComponentName, context, new Dictionary<string, string>(), out err);
                var paths = CyBGElaborator.GetDocumentationPaths(context, inst, compCat);
                if (paths.IsOk)
                {
                    var compDoc = new CyElabedCompDoc(paths.Value[0], compCat, new DralaZaelector(prj.SelectedDevice), context.ComponentManager);
                    retVal.Add(compDoc, (inst.SharedMaster != null ? inst.SharedMaster.URL : null));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Every supplied component gets an entry; without a project each one maps to an "Unknown
        /// project." error instead of being checked.
        /// </summary>
        public IDictionary<CyCompName, CyErr> CheckIsValid(ISet<CyCompName> instCompNames, IEnumerable<CyCompName> allSupportedDwComps)
        {
            var prj = DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            var context = prj != null ? new CyElabInstBindContext(prj) : null;

            var result = new Dictionary<CyCompName, CyErr>();
            foreach (var compCat in allSupportedDwComps)
            {
                if (prj != null)
                {
                    context.Library.GetComponentMaster(compCat, context.ComponentSelector);
                    result[compCat] = GetIsValid(compCat, context, prj, instCompNames, allSupportedDwComps);
                }
                else
                {
                    result[compCat] = new CyErr("Unknown project.");
                }
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the "v1" component entries from the stored data, so existing entries are kept.
        /// Current supported selections are written first and the given versions after them, so a
        /// supplied version replaces the selection with the same base name. Null items are skipped.
        /// If "v1" cannot be reached or created, the stored data is written back unchanged.
        /// </summary>
        public void UpdateComponentVersions(IEnumerable<CyCompName> updatedVersions)
        {
            var prj = DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            if (prj == null)
            {
                return;
            }

            //DevNote: Don't want to clear data (af of now we don't clear entries).
            var storedData = GetStoredData(CyResourceDWRKey.Component);
            var data = new CyDWRDataEdit(storedData);

            var err = data.GoToOrCreate("v1");
            if (err.IsOk)
            {
                // Writing every current selection turns versions that came from the project or the
                // library into stored entries, which GetSelectedVersion then reads first.
                foreach (var compCat in GetSelectedSupportedComponents().Values)
                {
                    data.SetValue(compCat.BaseName, new CyResourceEntry(compCat.ComponentName));
                }

                foreach (var updatedVersion in updatedVersions)
                {
                    if (updatedVersion != null)
                    {
                        data.SetValue(updatedVersion.BaseName, new CyResourceEntry(updatedVersion.ComponentName));
                    }
                }
            }

            //DevNote: Will not wipe out data in case DB for S3 is out of date.
            SetDataInDWRMgr(CyResourceDWRKey.Component, data.Data, new Dictionary<string, string>(), false);
        }

        /// <summary>
        /// Saving rewrites the current selections with no overrides.
        /// </summary>
        public override void SaveAllDataInDWRMgr()
        {
            UpdateComponentVersions(new CyCompName[]{});
        }

        private void ExplorerWindow_TreesUpdated(object sender, EventArgs e)
        {
            CheckForNewDesignWideComps();
        }

        /// <summary>
        /// Acts only when some selection still comes from the library's latest version: it opens
        /// the resource file, writes those versions into the stored data, and posts a notice about
        /// new design-wide components.
        /// </summary>
        private void CheckForNewDesignWideComps()
        {
            //Must be project open to check to see if a new design-wide component has been added.
            if (!IsPrjOpenedGraphically) 
            {
                return;
            }

            var dataSources = GetSelectedSupportedComponentsBySource();
            IDictionary<string, CyCompName> group;
            if (dataSources.TryGetValue(CyDataSource.LATEST, out group))
            {
                CyErr err;
                // The open error is not checked; the versions are written whether or not the file
                // opened.
                Framework.DocumentManager.OpenFile(DWRMgr.CanonicalName, out err);
                UpdateComponentVersions(new CyCompName[]{});

                fit.NewDesignWideCompsFound(CyApp.CurrentMsgMgr); 
            }
        }

        /// <summary>
        /// True only in a graphical session when the owning project belongs to the current
        /// workspace and contains this resource file.
        /// </summary>
        private bool IsPrjOpenedGraphically
        {
            get
            {
                var prj = DWRMgr.GetOwningProject<CyPrjMgmtProject>();
                var prjMgr = CyPrjMgr.GetAppPlugin();
                var ret = CyApp.Current.IsGraphical && prj != null &&
                          prjMgr.CurrentWrkspc != null && prj.Workspace == prjMgr.CurrentWrkspc &&
                          prj.Contains(DWRMgr.CanonicalName);
                return ret;
            }
        }

        /// <summary>
        /// The first ticket's action selects the branch, so the list must hold at least one ticket,
        /// and nothing happens unless the refresh manager says this project needs a refresh.
        /// </summary>
        public void ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            var prj = DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            if (prj == null)
            {
                return;
            }

            var first = rfrInfos[0];
            var prjMarker = prj.GetAsMarker();
            if (RfrMgr.RefreshRequired(rfrInfos, new List<ICyProjectMarker>() { prjMarker }))
            {
                switch (first.RfrAction)
                {
                    case CyRfrMgrAction.SAVE:
                    case CyRfrMgrAction.SS_SAVE:
                        CheckForNewDesignWideComps();
                        break;
                    case CyRfrMgrAction.OPEN_HEADERMODEL:
                        // A design change can alter support answers, so the cache is cleared
                        // before checking again; a header open without that reason leaves both
                        // alone.
                        if (CyRfrMgr.ContainsReason(rfrInfos, CySsModelRefreshReasons.DESIGN_CHANGED))
                        {
                            ClearCache();
                            CheckForNewDesignWideComps();
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        #region Version Checking

        /// <summary>
        /// Returns Ok when a customizer exists and the command-line argument is present, or when
        /// the customizer accepts the selected device. A customizer that throws is turned into an
        /// error message rather than propagating. A null customizer means the component is not
        /// design-wide.
        /// </summary>
        private static CyErr GetIsSupported(CyCompName compName, ICyDWComponent_v1 cust, CyPrjMgmtProjectPrivoNoExe proj)
        {
            if (proj == null)
            {
                return new CyErr("No project provided.");
            }

            if (cust != null)
            {
                if (CyApp.Current.ContainsCommandLineArg(SHOW_ALL_DW_COMPS))
                {
                    return CyErr.Ok;
                }

                var args = new CyDWComponentSupportedArgs_v1(proj.SelectedDevice);
                CyCustErr err;
                try
                {
                    err = cust.IsSupported(args);
                }
                catch (Exception e)
                {
                    err = new CyCustErr(CyInst.GenerateCustomizerExceptionMsg(compName.ComponentName, e, "ICyDWComponent_v1.IsSupported", false));
                }

                if (err.IsNotOk)
                {
                    return new CyErr("{0} is not supported for the current project. {1}", compName.ComponentName, err.Message);
                }

                return CyErr.Ok;
            }

            return new CyErr("{0} is not a design-wide component.", compName.ComponentName);
        }

        /// <summary>
        /// Only a supported component is asked whether the project uses it; otherwise the support
        /// error is returned as is. As in GetIsSupported, an exception from the customizer becomes
        /// an error.
        /// </summary>
        private CyErr GetIsValid(CyCompName compName, CyElabInstBindContext context, CyPrjMgmtProjectPrivoNoExe proj,
            IEnumerable<CyCompName> instCompNames, IEnumerable<CyCompName> supportedDwComps)
        {
            var cust = CyInstCustomizerProvider.GetDesignWideComponent_v1(compName, context, OwningProject);
            var ret = GetIsSupported(compName, cust, proj);
            if (ret.IsOk)
            {
                var set = new HashSet<CyCompName>(instCompNames);
                foreach (var name in supportedDwComps)
                {
                    set.Add(name);
                }

                // Fitter headers are generated for the project on every call, once per component
                // checked.
                var headers = CyHeaderGen.GenerateFitterHeader(proj);
                var args = new CyDWComponentValidArgs_v1(set, headers);
                CyCustErr err;
                try
                {
                    err = cust.IsValid(args);
                }
                catch (Exception e)
                {
                    err = new CyCustErr(CyInst.GenerateCustomizerExceptionMsg(compName.ComponentName, e, "ICyDWComponent_v1.IsValid", false));
                }

                if (err.IsNotOk)
                {
                    return new CyErr("{0} is not used by this project. {1}", compName.ComponentName, err.Message);
                }

                return CyErr.Ok;
            }

            return ret;
        }

        #endregion

        /// <summary>
        /// Pins cy_boot to the library's latest version; nothing is written when there is no
        /// project or no version is found.
        /// </summary>
        public void UpdateBootToLatest()
        {
            var prj = DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            var boot = new CyCompName("cy_boot");
            var compCat = GetLatestVersion(prj, boot);
            if (compCat != null)
            {
                UpdateComponentVersions(new CyCompName[]{ compCat });
            }
        }

        /// <summary>
        /// Reads the default instance name from the component's symbol model. Falls back to the
        /// base name when the project is not a component manager, the component or symbol cannot be
        /// loaded, or the name is empty.
        /// </summary>
        public string GetDwCompInstName(CyCompName compName)
        {
            var prj = DWRMgr.GetOwningProject<CyPrjMgmtProject>();
            var compMgr = prj as ICyComponentManager;
            if (compMgr != null)
            {
                var component = compMgr.Library.GetComponentMaster(compName, DralaZaelector.EXIST_SELECTOR);
                if (component != null)
                {
                    var url = component.GetFileName(CyComponentRepTypeEnums.SYMBOL);
                    var result = GarreTecFactory.GetAppPlugin().SymbolFactory.AcquireSharedModel(url);
                    if (result.IsOk)
                    {
                        var inst = result.Value.DefaultInstNameDocPropValue;
                        if (!string.IsNullOrEmpty(inst))
                        {
                            return inst;
                        }
                    }
                }
            }

            return compName.BaseName;
        }

        public override string GetErrorMsg(string id)
        {
            return string.Empty;
        }

        /// <summary>
        /// Notices owned by this model are purged first, so each call replaces the previous set
        /// rather than adding to it.
        /// </summary>
        protected override void UpdateErrors()
        {
            NoticeSet.Purge(null, this);

            var prj = DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
            if (prj != null)
            {
                var sel = new DralaZaelector(prj.SelectedDevice);
                // Only valid components are checked for a missing master or a missing
                // implementation, so unused selections raise no notice.
                foreach (var compCat in GetSelectedValidComponents(m_instCompNames))
                {
                    CyComponentMaster component = prj.Library.GetComponentMaster(compCat, sel);

                    if (component == null)
                    {
                        //Design-wide component not found.
                        sdb.UnableToFindComponent(
                            NoticeSet, CyPrjMgmtProject.GetProjectId(prj), this, new CyDocLoc[0], prj.DisplayName, compCat.ComponentName);
                    }
                    else if (!component.HasImplementationRep())
                    {
                        //implementation not found.
                        sdb.UnableToFindImplementationForDWComp(
                            NoticeSet, CyPrjMgmtProject.GetProjectId(prj), this, new CyDocLoc[0], compCat.ComponentName);
                    }
                }
            }

            // Uses the collision list built by the last ReloadDesignInfo; an instance without a
            // document location is reported with an empty location list.
            foreach (var inst in m_invalidInstNames)
            {
                var loc = inst.CreateDocLoc();
                IEnumerable<CyDocLoc> locs = loc != null ? new CyDocLoc[] { loc } : new CyDocLoc[] {};
                fit.DWComponentInstNameCollistion(
                    NoticeSet, CyPrjMgmtProject.GetProjectId(prj), this, locs, inst.GetUserGivenName()
                    );
            }
        }

        /// <summary>
        /// Must run before UpdateErrors for its notices to reflect this design, since both fields
        /// are read there.
        /// </summary>
        protected override void ReloadDesignInfo(CyFullDesign design)
        {
            m_instCompNames = new HashSet<CyCompName>(CyBGElaborator.GetInstCompNamesInDesign(design));
            m_invalidInstNames = GetInstsWithDesignWideCompNameCollisions(design);
        }

        /// <summary>
        /// Example: if a valid component's default instance name is "X", every elaborated instance
        /// whose hierarchical name is "X" is returned. Returns an empty list when there is no
        /// design or no elaborated root.
        /// </summary>
        private List<CyInst> GetInstsWithDesignWideCompNameCollisions(CyFullDesign design)
        {
            var retVal = new List<CyInst>();

            if (design == null || design.ElabRoot == null)
            {
                return retVal;
            }

            var analysisCompNames = CyBGElaborator.GetInstCompNamesInDesign(design);
            var validComps = GetSelectedValidComponents(analysisCompNames);

            var dwrCompNames = new Dictionary<string, CyCompName>();
            foreach (var compName in validComps)
            {
                // When two components share an instance name, the later one overwrites the
                // earlier; either way the name still counts as taken.
                dwrCompNames[GetDwCompInstName(compName)] = compName;
            }

            foreach (var inst in design.FindAllElabInsts())
            {
                if (dwrCompNames.ContainsKey(inst.HierName))
                {
                    retVal.Add(inst);
                }
            }

            return retVal;
        }

        #endregion
    }
}
