/*
 * Keeps a component index for one component manager and answers lookups by name, version and
 * selector. RefreshPvt first rebuilds this project's own masters by walking component folders down
 * through family, series and device subfolders. It then rebuilds the shared table by clearing the
 * search path, reloading dependencies and taking each dependency library's local master for every
 * component it holds. GetComponentMaster and the GetSymbols methods pass stored masters through
 * GetBestFitRepresentation, which picks the most specific child for a selector. RegisterForEvents
 * pairs with Close, and RfrMgr tickets reach ProcessTkt, which refreshes, bumps Generation and
 * re-raises add/remove/rename events.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.Library
{
    /// <summary>
    /// Implements ICyRfrReceivingClient so RfrMgr can hand it batches of tickets through ProcessTkt
    /// once RegisterForEvents has run.
    /// </summary>
    public class CyLibrary : ICyRfrReceivingClient
    {
        /// <summary>
        /// The API and library folder names come from resources. GetFileDir uses them to build
        /// paths, and SetRepresentations and FindDevices use them to recognise folders, so both
        /// sides stay in step.
        /// </summary>
        public static readonly string API_FOLDER_NAME = CyPrjMgmtResource.Api;
        public static readonly string LIB_FOLDER_NAME = CyPrjMgmtResource.Library;

        /// <summary>
        /// Set by ComponentChanged. On removal, ItemRemovedFromLibrary drops a master from the
        /// table for COMPONENT and runs a full refresh for FILE and FOLDER.
        /// </summary>
        private enum CyLibItem
        {
            FILE = 0,
            FOLDER,
            COMPONENT
        }

        /// <summary>
        /// Result of GetShapeType. GENERIC means the exact name is in the table. COMP_TOO_OLD and
        /// COMP_TOO_NEW mean every other known version lies on one side of the sought one.
        /// UNKNOWN_COMP covers empty input, no versions at all, and versions on both sides.
        /// </summary>
        public enum CyShapeErrorType
        {
            NONE = 0,
            UNKNOWN_COMP,
            COMP_TOO_NEW,
            COMP_TOO_OLD,
            GENERIC
        }

        #region Events

        /// <summary>
        /// Raised by ProjRenamed. Other libraries that list this project on their search path
        /// subscribe in AddEventHandlers so they can rewrite that entry.
        /// </summary>
        public event EventHandler<CyLibProjNameChangeEvtArgs> LibProjNameChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Looked up from the current app on every access rather than held in a field.
        /// </summary>
        private CyRfrMgr RfrMgr
        {
            get { return CyApp.GetCurrentApp().RfrMgr; }
        }

        /// <summary>
        /// Incremented by ProcessTkt on a structure change while no workspace is loading, and once
        /// per layout ticket that names one of InterestingComps. SetGeneration overwrites it
        /// directly.
        /// </summary>
        public int Generation { get; private set; }
        /// <summary>
        /// ProcessTkt copies this into a List and tests it with Contains, so a ticket's component
        /// name must match an entry exactly, including case.
        /// </summary>
        public IEnumerable<string> InterestingComps { get; set; }

        /// <summary>
        /// Counts only components in this library's own project, not the remote masters gathered
        /// from the search path.
        /// </summary>
        public int LocalComponentMasterCount
        {
            get { return m_localComponentMasters.Count; }
        }

        #endregion

        #region Variables

        /// <summary>
        /// The project this library serves. Its VirtualName heads SearchPath, and
        /// GetAppropriateComponentMaster uses it to recognise its own project so it can answer from
        /// this instance.
        /// </summary>
        private readonly ICyComponentManager m_componentManager;
        /// <summary>
        /// Names of dependency projects. RefreshLibrary clears and reloads the list. A rename
        /// builds a new list and swaps it in instead of editing this one.
        /// </summary>
        private List<string> m_searchPath;
        /// <summary>
        /// Scratch value read by the MatchingBaseName predicate. MultipleVersionsExist sets it
        /// right before FindAll, so the two calls must not interleave with another search.
        /// </summary>
        private string m_searchString = string.Empty;
        /// <summary>
        /// Every master visible to this library, including this project's own, grouped by name with
        /// a list of versions per key. GetSymbols reads the first entry of each list.
        /// </summary>
        private readonly CyComponentNameAndMasterTables m_componentMasters;
        /// <summary>
        /// This project's own masters, keyed by display name with case ignored. Other libraries
        /// read it through GetLocalComponentMaster while they rebuild their tables.
        /// </summary>
        private readonly CyDictionary<string, CyComponentMaster> m_localComponentMasters;
        /// <summary>
        /// Markers for dependency projects whose LibProjNameChanged and Disposed events are hooked.
        /// ProcessTkt also checks layout tickets against them.
        /// </summary>
        private readonly List<ICyProjectMarker> m_refreshRelatedProjects = new List<ICyProjectMarker>();

        #endregion

        #region Construction

        /// <summary>
        /// Builds empty tables only. Nothing is registered or loaded until RegisterForEvents and
        /// Refresh are called, so lookups find nothing before then.
        /// </summary>
        public CyLibrary(ICyComponentManager componentManager)
        {
            m_componentManager = componentManager;
            m_localComponentMasters = new CyDictionary<string, CyComponentMaster>(CyStringComparer.OrdinalIgnoreCase);
            InterestingComps = new List<string>();
            m_searchPath = new List<string>();
            m_componentMasters = new CyComponentNameAndMasterTables();
        }

        /// <summary>
        /// All three actions arrive at ProcessTkt; Close removes the same three.
        /// </summary>
        internal void RegisterForEvents()
        {
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.COMPONENT_STRUCTURE_CHANGE, this); // refresh library 
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.PROJECT_ADD_REMOVE_RENAME_LAYOUT_CHANGE, this); // I have become a library or someone kicked off a layout op on me
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.COMPONENT_RENAME, this); // I have been renamed
        }

        /// <summary>
        /// Undoes RegisterForEvents and unhooks every dependency project's handlers, so no tickets
        /// or rename events reach this instance afterwards.
        /// </summary>
        internal void Close()
        {
            RfrMgr.UnRegisterAsReceivingClient(CyRfrMgrAction.COMPONENT_STRUCTURE_CHANGE, this);
            RfrMgr.UnRegisterAsReceivingClient(CyRfrMgrAction.PROJECT_ADD_REMOVE_RENAME_LAYOUT_CHANGE, this);
            RfrMgr.UnRegisterAsReceivingClient(CyRfrMgrAction.COMPONENT_RENAME, this);
            RemoveEventHandlers();
        }

        #endregion

        #region Instance methods

        private void OnLibProjNameChangedEvent(CyLibProjNameChangeEvtArgs e)
        {
            if (LibProjNameChanged != null)
                LibProjNameChanged(this, e);
        }

        public void SetGeneration(int generation)
        {
            Generation = generation;
        }

        /// <summary>
        /// Rebuilds both the local and the shared tables for the owning manager. The local pass
        /// comes first, as RefreshPvt requires.
        /// </summary>
        public void Refresh()
        {
            RefreshPvt(m_componentManager);
        } 

        /// <summary>
        /// Runs when a hooked dependency project is disposed. It detaches both handlers from that
        /// project and forgets it, so RemoveEventHandlers won't touch it again.
        /// </summary>
        private void OnDependencyClosed(object sender, EventArgs e)
        {
            CyPrjMgmtProject project = (CyPrjMgmtProject)sender;
            ICyComponentManager cma = project as ICyComponentManager;
            if (cma != null && cma.Library != null)
                cma.Library.LibProjNameChanged -= Library_LibProjNameChanged;

            project.Disposed -= OnDependencyClosed;
            m_refreshRelatedProjects.Remove(project);
        }

        /// <summary>
        /// Reverses AddEventHandlers for every stored project. RefreshLibrary calls it before each
        /// rebuild so handlers are not attached twice to the same project.
        /// </summary>
        private void RemoveEventHandlers()
        {
            foreach (CyPrjMgmtProject project in m_refreshRelatedProjects)
            {
                ICyComponentManager cma = project as ICyComponentManager;
                if (cma != null)
                    cma.Library.LibProjNameChanged -= Library_LibProjNameChanged;

                project.Disposed -= OnDependencyClosed;
            }
            m_refreshRelatedProjects.Clear();
        }

        /// <summary>
        /// Loads each search-path project again to hook its rename and dispose events. A project
        /// that fails to load adds its error text to errorMsgs once, unless the factory already
        /// knows it as an error project, and is then skipped.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "componentManager")]
        private void AddEventHandlers(ICyComponentManager componentManager, IEnumerable<string> searchPath, ICollection<string> errorMsgs)
        {
            /* try loading the referenced projects, but only as a side affect of setting the infos */
            CyPrjMgmtPrjFactory fact = CyPrjMgmtPrjFactory.GetAppPlugin();
            foreach (string path in searchPath)
            {
                var prjRslt = fact.GetProjectInstance(path, false);
                if (prjRslt.IsNotOk)
                {
                    // errorMsgs is the same list RefreshLibrary filled in its own loop, so a
                    // failure seen in both passes is reported once.
                    if (!errorMsgs.Contains(prjRslt.Error.Message) && !fact.IsKnownErrorProject(path))
                        errorMsgs.Add(prjRslt.Error.Message);
                    continue;
                }

                ICyComponentManager cm = prjRslt.Value as ICyComponentManager;
                if (cm != null)
                    cm.Library.LibProjNameChanged += Library_LibProjNameChanged;

                // The marker is what ProcessTkt later compares tickets against, while the Disposed
                // hook stays on the project instance itself.
                m_refreshRelatedProjects.Add(prjRslt.Value.GetAsMarker());
                prjRslt.Value.Disposed += OnDependencyClosed;
            }
        }

        /// <summary>
        /// Replaces the renamed dependency in place so search order is kept. For example, a path
        /// [A, B, C] with B renamed to D becomes [A, D, C]. The lookup ignores case. A copy is
        /// edited and then assigned, so anything still holding the old list is left unchanged.
        /// </summary>
        private void Library_LibProjNameChanged(object sender, CyLibProjNameChangeEvtArgs e)
        {
            string oldName = e.OldProjName;
            string newName = e.NewProjName;

            List<string> tempPath = new List<string>(m_searchPath);
            int index = CyBasic.ListIndexOfStringCaseInsensitive(tempPath, oldName);
            tempPath.RemoveAt(index);
            tempPath.Insert(index, newName);
            m_searchPath = tempPath;

            // After the search path is updated, the owning manager is told of the same rename.
            m_componentManager.ProjNameChanged(e.OldProjName, e.NewProjName);
        }
        
        /// <summary>
        /// Maps a selector to the subfolder below a component folder. EXIST and GENERIC give the
        /// component root (empty string). A family gives its LegacyName, a series gives
        /// LegacyName\SeriesName, and a device gives LegacyName\PartNumber. Any other type gives
        /// null.
        /// </summary>
        private static string GetSelectorFolder(DralaZaelector selector)
        {
            switch (selector.Type)
            {
                case DralaZaelectorEnum.EXIST:
                case DralaZaelectorEnum.GENERIC:
                    return string.Empty;
                case DralaZaelectorEnum.MARKETING_FAMILY:
                    return selector.DeviceFamily.LegacyName;
                case DralaZaelectorEnum.MARKETING_SERIES:
                    return Path.Combine(selector.DeviceFamily.LegacyName, selector.DeviceSeries.Name);
                case DralaZaelectorEnum.DEVICE:
                    return Path.Combine(selector.DeviceFamily.LegacyName, selector.Device.PartNumber);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the virtual path of one representation file. For example, component Foo with a
        /// family selector whose LegacyName is Fam gives VirtualDirectoryName\Foo\Fam\Foo plus the
        /// rep type's extension, with slashes made uniform. It returns null for an invalid name or
        /// a NOT_VALID selector.
        /// </summary>
        public string GetFileLocation(string componentName, CyComponentRepTypeEnums repType, DralaZaelector selector)
        {
            if (!CyCompName.IsValidName(componentName))
                return null;

            DralaZaelectorEnum selectorType = selector.Type;
            // The NOT_VALID check must come first, because GetSelectorFolder returns null for that
            // type and Path.Combine throws on a null argument.
            if (selectorType == DralaZaelectorEnum.NOT_VALID)
                return null;
            string folderLocation = GetSelectorFolder(selector);

            string fileLocation = componentName + CyComponentRepTypeInfo.GetFileExtension(repType);
            // With an empty folder (EXIST or GENERIC), Path.Combine leaves the file directly in
            // the component folder.
            fileLocation = Path.Combine(m_componentManager.VirtualDirectoryName, Path.Combine(componentName, Path.Combine(folderLocation, fileLocation)));
            return CyPathUtil.MakeSlashesUniform(fileLocation);
        }

        /// <summary>
        /// Static variant that returns the folder rather than the file. SYMBOL always lives in the
        /// component root, whatever the selector. API and LIBRARY add their resource folder under
        /// the selector folder. For example, API with a device selector gives
        /// VirtualDirectoryName\Foo\Fam\Part\ followed by the API folder name.
        /// </summary>
        public static string GetFileDir(string componentName, CyComponentRepTypeEnums repType, DralaZaelector selector, ICyComponentManager componentManager)
        {
            if (!CyCompName.IsValidName(componentName))
                return null;

            DralaZaelectorEnum selectorType = selector.Type;

            string folderLocation;
            string fileDirLocation;
            if (repType == CyComponentRepTypeEnums.SYMBOL)
            {
                fileDirLocation = Path.Combine(componentManager.VirtualDirectoryName, componentName);
            }
            else
            {
                folderLocation = GetSelectorFolder(selector);

                if (repType == CyComponentRepTypeEnums.API)
                    folderLocation = Path.Combine(folderLocation, API_FOLDER_NAME);
                if (repType == CyComponentRepTypeEnums.LIBRARY)
                    folderLocation = Path.Combine(folderLocation, LIB_FOLDER_NAME);

                fileDirLocation = Path.Combine(componentManager.VirtualDirectoryName, Path.Combine(componentName, folderLocation));
            }
            return CyPathUtil.MakeSlashesUniform(fileDirLocation);
        }

        /// <summary>
        /// Works back from a canonical file path to the component name and selector by inspecting
        /// the parent folders one level at a time. The tests run in a fixed order: file named like
        /// its folder, API or library folder, family folder, customizer folder, device or series
        /// under a family, then plain component folder. Both out values are null on error.
        /// </summary>
        public CyErr GetComponentSelector(string filename, out DralaZaelector compSel, out string componentName)
        {
            compSel = null;
            componentName = null;

            if (!CyPathUtil.IsCanonical(filename))
                return new CyErr("Filename is not canonical");
            string saveCompName = Path.GetFileNameWithoutExtension(filename);

            string saveCompExtension = Path.GetExtension(filename);
            CyComponentRepTypeEnums saveCompRepType = CyComponentRepTypeInfo.GetRepType(saveCompExtension);

            string deviceDir = Path.GetDirectoryName(filename);

            // The name of the folder directly holding the file. It is null only when the file sits
            // at a root, where GetDirectoryName gives null.
            string bottomFolder = Path.GetFileNameWithoutExtension(deviceDir);
            if (bottomFolder == null)
                return new CyErr("Invalid component, no component name: '{0}'", deviceDir);

            // if we're below the component structure, we do not want the whole component structure in the build
            if( (saveCompName == bottomFolder) && 
                (saveCompRepType != CyComponentRepTypeEnums.CUSTOMIZER_SRC) && 
                (saveCompRepType != CyComponentRepTypeEnums.CUSTOMIZER_RESX) && 
                (saveCompRepType != CyComponentRepTypeEnums.CUSTOMIZER_IMPLEMENTATION))
            {
                // Reached for Foo\Foo.ext when the file is not a customizer source, resx or
                // implementation file. The component is Foo with the EXIST selector.
                if (!CyCompName.IsValidName(bottomFolder))
                    return new CyErr("Invalid component name: {0}", bottomFolder);

                compSel = DralaZaelector.EXIST_SELECTOR;
                componentName = bottomFolder;

                return CyErr.Ok;
            }

            /* Special case the API folder and throw away the folder it refers to.
             * We need that in order to know the component name for the file the user
             * is adding to the build. */
            if (bottomFolder == CyPrjMgmtResource.Api || bottomFolder == CyPrjMgmtResource.Library)
            {
                // Steps over the API or library folder. For example, Foo\Fam\Api\x.c becomes
                // deviceDir Foo\Fam with bottomFolder Fam, and the checks below then treat it like
                // a file in Fam.
                deviceDir = Path.GetDirectoryName(deviceDir);
                bottomFolder = Path.GetFileNameWithoutExtension(deviceDir);
                if (bottomFolder == null)
                    return new CyErr("Invalid component, no component name: '{0}'", deviceDir);
            }

            // Two levels up. For Foo\Fam\Part\x.c, deviceDir is Foo\Fam\Part, bottomFolder is
            // Part, seriesDir is Foo\Fam and familyDir is Fam.
            string seriesDir = Path.GetDirectoryName(deviceDir);
            string familyDir = Path.GetFileNameWithoutExtension(seriesDir);

            ICyDcCatalog catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            // If the nearest folder is itself a family, as in Foo\Fam\x.c, then the folder one
            // level higher, held in familyDir, is the component name, here Foo.
            ICyDcMarketingFamily family = catalog.GetMarketingFamily(bottomFolder);

            if (family != null)// device directory is a device directory in a transition directory
            {
                if (!CyCompName.IsValidName(familyDir))
                    return new CyErr("Invalid component name: {0}", familyDir);

                compSel = new DralaZaelector(family);
                componentName = familyDir;
                return CyErr.Ok;
            }

            // A file under the customizer directory, as in Foo\<customizer dir>\x.cs, belongs to
            // Foo with the EXIST selector.
            if (family == null &&
                (bottomFolder == CyPrjMgmtResource.CustomizerDirectoryName )) 
            {
                if (!CyCompName.IsValidName(familyDir))
                    return new CyErr("Invalid component name: {0}", familyDir);
                compSel = DralaZaelector.EXIST_SELECTOR;
                componentName = familyDir;
                return CyErr.Ok;
            }

            // If the grandparent folder is a family, the nearest folder is a device or series name
            // and the component name is one level above the family.
            family = catalog.GetMarketingFamily(familyDir);
            if (family != null) // device directory is a device directory in a family directory
            {
                string componentDir = Path.GetDirectoryName(seriesDir);
                string componentDirName = Path.GetFileNameWithoutExtension(componentDir);
                if (!CyCompName.IsValidName(componentDirName))
                    return new CyErr("Invalid component name: {0}", componentDirName);

                // A device match is tried before a series match, so a folder name that is both
                // resolves to the device. A name that is neither is an error.
                ICyDcDevice device = family.GetDevice(bottomFolder);
                if (device != null)
                {
                    compSel = new DralaZaelector(device);
                    componentName = componentDirName;
                }
                else
                {
                    ICyDcMarketingSeries series = family.GetMarketingSeries(bottomFolder);
                    if (series == null)
                        return new CyErr("Invalid component structure: Unsupported device/series: {0}", bottomFolder);

                    compSel = new DralaZaelector(series);
                    componentName = componentDirName;
                }

                return CyErr.Ok;
            }

            // Fallback: the file sits directly in a component folder whose name differs from the
            // file name, or it is a customizer-type file in the component root.
            if (!CyCompName.IsValidName(bottomFolder))
                return new CyErr("Invalid component name: {0}", bottomFolder);
            compSel = DralaZaelector.EXIST_SELECTOR;
            componentName = bottomFolder;

            return CyErr.Ok;
        }

        /// <summary>
        /// Returns null for a name that fails CyCompName validation; otherwise it defers to the
        /// CyCompName overload.
        /// </summary>
        public CyComponentMaster GetComponentMaster(string componentName, DralaZaelector selector)
        {
            CyComponentMaster result = null;
            return CyCompName.IsValidName(componentName) ? GetComponentMaster(new CyCompName(componentName), selector) : result;
        }

        /// <summary>
        /// The component master under its older name (block master).
        /// </summary>
        public CyComponentMaster GetBlockMaster(string componentName, DralaZaelector selector)
        {
            return GetComponentMaster(componentName, selector);
        }

        /// <summary>
        /// Null when the name is not in the table, or when GetBestFitRepresentation finds no fit
        /// for the selector. Otherwise the result is a new master built from the stored one.
        /// </summary>
        public CyComponentMaster GetComponentMaster(CyCompName componentName, DralaZaelector selector)
        {
            CyComponentMaster result = null;
            if (m_componentMasters.TryGetMaster(componentName, out result))
                result = GetBestFitRepresentation(result, selector);
            return result;
        }
        
        /// <summary>
        /// Diagnoses why a name is missing by comparing it with every known version of the same
        /// base name. Suppose versions 1 and 2 are known. Seeking 0 finds only newer versions and
        /// gives COMP_TOO_OLD. Seeking 3 gives COMP_TOO_NEW. Seeking 1.5 sees both sides and gives
        /// UNKNOWN_COMP.
        /// </summary>
        public CyShapeErrorType GetShapeType(string soughtFullName)
        {
            CyShapeErrorType result;
            if (string.IsNullOrEmpty(soughtFullName))
            {
                result = CyShapeErrorType.UNKNOWN_COMP;
            }
            else if (m_componentMasters.ContainsComponentName(new CyCompName(soughtFullName)))
            {
                result = CyShapeErrorType.GENERIC;
            }
            else // more analsis for error is required
            {
                result = CyShapeErrorType.UNKNOWN_COMP;
                bool noLessVersions = false;
                bool noHigherVersions = false;

                CyCompName soughtCompName = new CyCompName(soughtFullName);
                IEnumerable<CyCompName> matchingVersions;
                m_componentMasters.GetMatchingCompNames(soughtCompName.BaseName, out matchingVersions);
                foreach (var compName in matchingVersions)
                {
                    // A negative result means the sought name sorts before this known one, which
                    // sets noLessVersions. A positive result sets noHigherVersions. Equal versions
                    // set neither flag.
                    int comparison = soughtCompName.CompareTo(compName);
                    if (comparison < 0)
                        noLessVersions = true;
                    else if (comparison != 0)
                        noHigherVersions = true;
                }

                if (noLessVersions && !noHigherVersions)
                    result = CyShapeErrorType.COMP_TOO_OLD;
                else if (noHigherVersions && !noLessVersions)
                    result = CyShapeErrorType.COMP_TOO_NEW;
            }
            return result;
        }

        /// <summary>
        /// Returns one fitted master per table key, built from the first version in that key's
        /// list. Keys whose master has no fit for the selector are left out.
        /// </summary>
        public List<CyComponentMaster> GetSymbols(DralaZaelector selector)
        {
            List<CyComponentMaster> symbols = new List<CyComponentMaster>();

            foreach (KeyValuePair<string, List<CyComponentMaster>> kv in m_componentMasters)
            {
                List<CyComponentMaster> symVersions = kv.Value;
                CyComponentMaster foundSymbol = GetBestFitRepresentation(symVersions[0], selector);
                if (foundSymbol != null)
                    symbols.Add(foundSymbol);
            }

            return symbols;
        }

        /// <summary>
        /// Same walk as the public overload. In addition, for each key holding more than one
        /// version it records a copy of that version list under the fitted master.
        /// </summary>
        private List<CyComponentMaster> GetSymbols(DralaZaelector selector, out Dictionary<CyComponentMaster, List<CyComponentMaster>> overrides)
        {
            List<CyComponentMaster> symbols = new List<CyComponentMaster>();
            overrides = new Dictionary<CyComponentMaster, List<CyComponentMaster>>();

            foreach (KeyValuePair<string, List<CyComponentMaster>> kv in m_componentMasters)
            {
                List<CyComponentMaster> symVersions = kv.Value;
                CyComponentMaster foundSymbol = GetBestFitRepresentation(symVersions[0], selector);
                if (foundSymbol != null)
                {
                    symbols.Add(foundSymbol);

                    if (symVersions.Count > 1)
                        overrides.Add(foundSymbol, new List<CyComponentMaster>(symVersions));
                }
            }

            return symbols;
        }

        /// <summary>
        /// Returns the symbols with multiple-version flags set and discards the override map.
        /// </summary>
        public List<CyComponentMaster> GetSymbolsAllVersions(DralaZaelector selector)
        {
            Dictionary<CyComponentMaster, List<CyComponentMaster>> overrides;
            List<CyComponentMaster> symbols = GetSymbolsAllVersions(selector, out overrides);
            return symbols;
        }


        public List<CyComponentMaster> GetMatchingSymbols(string baseName, DralaZaelector selector)
        {
            return m_componentMasters.RelevantCmListForBaseName(baseName, selector);
        }


        /// <summary>
        /// Every fitted symbol is kept. A symbol is flagged HasMultipleVersions when another
        /// returned symbol shares its base name, taken from Component.Name. The flag is set on the
        /// masters being returned. An empty result returns at once.
        /// </summary>
        public List<CyComponentMaster> GetSymbolsAllVersions(DralaZaelector selector, out Dictionary<CyComponentMaster, List<CyComponentMaster>> overrides)
        {
            List<CyComponentMaster> symbols = GetSymbols(selector, out overrides);
            if (symbols.Count == 0)
                return symbols;

            List<CyCompName> compNames = new List<CyCompName>();
            foreach (CyComponentMaster comp in symbols)
                compNames.Add(new CyCompName(comp.Component.Name));

            foreach (CyComponentMaster symbol in symbols)
            {
                CyCompName symName = new CyCompName(symbol.Component.Name);
                if (MultipleVersionsExist(symName.BaseName, compNames))
                    symbol.HasMultipleVersions = true;
            }

            return symbols;
        }

        /// <summary>
        /// True when more than one name in compNames has this base name. Because it works through
        /// m_searchString, it must not run alongside another search.
        /// </summary>
        private bool MultipleVersionsExist(string baseName, List<CyCompName> compNames)
        {
            m_searchString = baseName;
            List<CyCompName> result = compNames.FindAll(MatchingBaseName);
            return (result.Count > 1);
        }

        public List<CyComponentMaster> GetSymbolsLatestVersion(DralaZaelector selector)
        {
            Dictionary<CyComponentMaster, List<CyComponentMaster>> overrides;
            List<CyComponentMaster> symbols = GetSymbolsLatestVersion(selector, out overrides);
            return symbols;
        }

        /// <summary>
        /// Keeps only the newest symbol for each base name, taken from DisplayCategory and grouped
        /// with case ignored. For example, a group with three versions is sorted ascending with
        /// CyCompName.CompareTo and its last entry is returned, marked HasMultipleVersions. A base
        /// name with a single version is returned unmarked.
        /// </summary>
        public List<CyComponentMaster> GetSymbolsLatestVersion(DralaZaelector selector, out Dictionary<CyComponentMaster, List<CyComponentMaster>> overrides)
        {
            List<CyComponentMaster> availSymbols = GetSymbols(selector, out overrides);
            if (availSymbols.Count == 0)
                return availSymbols;

            List<CyComponentMaster> symbols = new List<CyComponentMaster>();
            CyDictionary<CyCompName, CyComponentMaster> storageNamesCms = new CyDictionary<CyCompName, CyComponentMaster>();
            Dictionary<string, List<CyCompName>> nameVersions = new Dictionary<string, List<CyCompName>>(CyStringComparer.OrdinalIgnoreCase);

            foreach (CyComponentMaster comp in availSymbols)
            {
                CyCompName compName = new CyCompName(comp.DisplayCategory);
                storageNamesCms.Add(compName, comp);

                List<CyCompName> versions;
                if (!nameVersions.TryGetValue(compName.BaseName, out versions))
                {
                    versions = new List<CyCompName>();
                    nameVersions[compName.BaseName] = versions;
                }
                versions.Add(compName);
            }

            foreach (KeyValuePair<string, List<CyCompName>> kv in nameVersions)
            {
                List<CyCompName> versions = kv.Value;
                if (versions.Count > 1) // I have multiple versions of a component, so I need to find the latest one and then let it be known that there are multiple
                {
                    // prepare to sort now
                    versions.Sort(CompareComponentNames);
                    // After the ascending sort, the last entry is the highest version.
                    CyCompName latestVersion = versions[versions.Count - 1];
                    // we need to check if it is already in the symbols, if so, just skip
                    if (!symbols.Contains(storageNamesCms[latestVersion]))
                    {
                        storageNamesCms[latestVersion].HasMultipleVersions = true;
                        symbols.Add(storageNamesCms[latestVersion]);
                    }
                }
                else
                {
                    // Single-version groups keep HasMultipleVersions as it was set on the master.
                    symbols.Add(storageNamesCms[versions[0]]);
                }
            }
            return symbols;
        }

        /// <summary>
        /// Null gives false. Otherwise it compares the full StorageName of every version fitting
        /// the selector with compName, so both base name and version must match.
        /// </summary>
        public bool IsKnownVersion(DralaZaelector selector, CyCompName compName)
        {
            if (compName == null) return false;
            
            IEnumerable<CyComponentMaster> knownCms = GetAllVersionsOfComponent(selector, compName.ComponentName);
            foreach (CyComponentMaster cm in knownCms)
            {
                CyCompName currCompName = new CyCompName(cm.StorageName);
                if (currCompName.Equals(compName))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Filters the selector's fitted symbols to those whose DisplayCategory base name equals
        /// the master's. Only versions that fit the selector can appear.
        /// </summary>
        public IEnumerable<CyComponentMaster> GetAllVersionsOfComponent(DralaZaelector selector, CyComponentMaster master)
        {
            // go through symbols looking for symbols whose names match the master's
            List<CyComponentMaster> cmList = new List<CyComponentMaster>();
            List<CyComponentMaster> symbols = GetSymbols(selector);

            if (symbols == null) return null;

            CyCompName soughtCompName = new CyCompName(master.DisplayCategory);
            foreach (CyComponentMaster cm in symbols)
            {
                CyCompName currCompName = new CyCompName(cm.DisplayCategory);
                if (CyBasic.StringEqual(currCompName.BaseName, soughtCompName.BaseName))
                    cmList.Add(cm);
            }

            return cmList;
        }
        
        /// <summary>
        /// Like the master overload, but it matches on StorageName base names against a plain name.
        /// </summary>
        public IEnumerable<CyComponentMaster> GetAllVersionsOfComponent(DralaZaelector selector, string compName)
        {
            // go through symbols looking for symbols whose names match the master's
            List<CyComponentMaster> cmList = new List<CyComponentMaster>();
            List<CyComponentMaster> symbols = GetSymbols(selector);

            if (symbols == null) return null;

            CyCompName soughtCompName = new CyCompName(compName);
            foreach (CyComponentMaster cm in symbols)
            {
                CyCompName currCompName = new CyCompName(cm.StorageName);
                if (CyBasic.StringEqual(currCompName.BaseName, soughtCompName.BaseName))
                    cmList.Add(cm);
            }

            return cmList;
        }

        public CyCompName GetLastestComponent(string compName)
        {
            CyCompName soughtCompName = new CyCompName(compName);
            return GetLastestComponent(soughtCompName);
        }

        /// <summary>
        /// Linear search for the greatest CyCompName sharing compName's base name. It returns null
        /// when none is known, and on ties it keeps the first found.
        /// </summary>
        public CyCompName GetLastestComponent(CyCompName compName)
        {
            CyCompName foundCompName = null;
            IEnumerable<CyCompName> matchingCompNames;
            m_componentMasters.GetMatchingCompNames(compName.BaseName, out matchingCompNames);
            foreach (CyCompName currCompName in matchingCompNames)
            {
                // the first one may be it if there's only one component name
                if (foundCompName == null)
                    foundCompName = currCompName;
                else
                {
                    // found a candidate better choice
                    if (foundCompName.CompareTo(currCompName) < 0)
                        foundCompName = currCompName;
                }
            }
            return foundCompName;
        }

        #endregion

        #region Delegates
        
        /// <summary>
        /// Ascending order for List.Sort in GetSymbolsLatestVersion, so the newest version ends up
        /// last.
        /// </summary>
        private static int CompareComponentNames(CyCompName p1, CyCompName p2)
        {
            return p1.CompareTo(p2);
        }

        /// <summary>
        /// Predicate for FindAll. It compares against m_searchString, which the caller must set
        /// first.
        /// </summary>
        private bool MatchingBaseName(CyCompName other)
        {
            return CyBasic.StringEqual(other.BaseName, m_searchString);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Null when this project has no component by that name, with case ignored. Other library
        /// instances call it from GetAppropriateComponentMaster.
        /// </summary>
        private CyComponentMaster GetLocalComponentMaster(string componentName)
        {
            CyComponentMaster result;
            m_localComponentMasters.TryGetValue(componentName, out result);
            return result;
        }

        /// <summary>
        /// Decides whether a changed project item affects the library. Components and folders
        /// always count. A file counts if its extension names a representation type or if it sits
        /// directly in the API folder. An important change triggers a refresh or removal, then two
        /// RfrMgr events.
        /// </summary>
        internal void ComponentChanged(CyPrjMgmtItem item, bool isAdd)
        {
            bool isComponent = item is CyPrjMgmtComponent;
            bool isCat = !isComponent && item is CyPrjMgmtPhyFolder;
            // Components and physical folders carry an empty virtual name in the events; other
            // items carry their own VirtualName.
            string compVirtualName = isComponent || isCat ? string.Empty : item.VirtualName;
            bool isImportant = false;
            CyLibItem libitem;
            string compName;

            if (isComponent)
            {
                compName = item.DisplayName;
                libitem = CyLibItem.COMPONENT;
                isImportant = true;
            }
            else
            {
                // Anything below a component reports the name of its nearest component ancestor,
                // so events are keyed by component rather than by file.
                CyPrjMgmtItem component = item.GetAncestorOfType<CyPrjMgmtComponent>();
                compName = component.DisplayName;
                if(Path.HasExtension(item.VirtualName))
                {
                    libitem = CyLibItem.FILE;
                    CyComponentRepTypeEnums repType = CyComponentRepTypeInfo.GetRepType(Path.GetExtension(item.VirtualName));
                    if (repType != CyComponentRepTypeEnums.NONE)
                        isImportant = true;
                    else if (item.Parent != null && item.Parent.DisplayName.Equals(API_FOLDER_NAME))
                        isImportant = true;
                }
                else
                {
                    libitem = CyLibItem.FOLDER;
                    isImportant = true;
                }
            }

            if(isImportant)
            {
                // An addition always rebuilds everything. A removal may only drop the component's
                // master; see ItemRemovedFromLibrary.
                if (isAdd)
                    UpdateLibrary(item.Project as ICyComponentManager);
                else
                    ItemRemovedFromLibrary(libitem, compName, item.Project as ICyComponentManager);
                // The layout event is tagged with the item's own project. The add/remove/rename
                // event is tagged with this library's project.
                RfrMgr.RaiseEvent(CyRfrMgrAction.PROJECT_ADD_REMOVE_RENAME_LAYOUT_CHANGE, item.Project.GetAsMarker(), compName, compVirtualName, isAdd);
                RfrMgr.RaiseEvent(CyRfrMgrAction.COMPONENT_ADD_REMOVE_RENAME, m_componentManager.Project.GetAsMarker(), compName, compVirtualName, isAdd);
            }
        }

        /// <summary>
        /// Refreshes once for the whole batch and then raises both events for every item, all
        /// marked as additions. Names are resolved as in ComponentChanged.
        /// </summary>
        internal void BatchUpdate(CyPrjMgmtProject project, IEnumerable<CyPrjMgmtItem> items)
        {
            UpdateLibrary(project as ICyComponentManager);
            foreach (CyPrjMgmtItem item in items)
            {
                string compName;
                if( item is CyPrjMgmtComponent)
                    compName = item.DisplayName;
                else
                {
                    CyPrjMgmtItem component = item.GetAncestorOfType<CyPrjMgmtComponent>();
                    compName = component.DisplayName;
                }

                string compVirtualName = item is CyPrjMgmtComponent || item is CyPrjMgmtPhyFolder ? string.Empty : item.VirtualName;
                RfrMgr.RaiseEvent(CyRfrMgrAction.PROJECT_ADD_REMOVE_RENAME_LAYOUT_CHANGE, project.GetAsMarker(), compName, compVirtualName, true);
                RfrMgr.RaiseEvent(CyRfrMgrAction.COMPONENT_ADD_REMOVE_RENAME, m_componentManager.Project.GetAsMarker(), compName, compVirtualName, true);
            }
        }

        /// <summary>
        /// Lets dependent libraries rewrite their search paths first, then announces that this
        /// project's library has changed.
        /// </summary>
        internal void ProjRenamed(string oldCanName, string newCanName)
        {
            OnLibProjNameChangedEvent(new CyLibProjNameChangeEvtArgs(oldCanName, newCanName));
            RfrMgr.RaiseEvent(CyRfrMgrAction.REFRESH_CHANGE_NOTIFICATION, m_componentManager.Project.GetAsMarker());
        }

        /// <summary>
        /// The local pass must come first. RefreshLibrary reads this project's own components
        /// through GetAppropriateComponentMaster, which answers from m_localComponentMasters.
        /// </summary>
        private void RefreshPvt(ICyComponentManager componentManager)
        {
            RefreshMyProject(componentManager);
            RefreshLibrary(componentManager);
        }

        /// <summary>
        /// Full rebuild of the shared table. It unhooks old dependencies, clears the search path
        /// and masters, reloads dependencies, adds this project's components, then adds each
        /// dependency's components after refreshing that dependency's local table. Load failures
        /// are collected and reported once each.
        /// </summary>
        private void RefreshLibrary(ICyComponentManager componentManager)
        {
            List<string> errorMsgs = new List<string>();

            // Handlers must be removed while m_refreshRelatedProjects still lists the old
            // dependencies; AddEventHandlers rebuilds it at the end.
            RemoveEventHandlers();

            m_searchPath.Clear();
            m_componentMasters.Clear();

            SetSearchPathPvt(componentManager);

            // Must run after SetSearchPathPvt. Passing the manager as a CyPrjMgmtProject assumes it
            // is one; a cast that fails gives null here.
            FindRemoteComponents(componentManager as CyPrjMgmtProject); // after search path is set so I get my remote families

            CyPrjMgmtPrjFactory fact = CyPrjMgmtPrjFactory.GetAppPlugin();
            /* iterate using for loop so that the collection may be modified while refreshing */
            for(int index = 0; index < m_searchPath.Count; index++)
            {
                string path = m_searchPath[index];
                // Same failure handling as AddEventHandlers, using the same errorMsgs list.
                var prjRslt = fact.GetProjectInstance(path, false);
                if (prjRslt.IsNotOk)
                {
                    if (!errorMsgs.Contains(prjRslt.Error.Message) && !fact.IsKnownErrorProject(path))
                        errorMsgs.Add(prjRslt.Error.Message);
                    continue; // skip this one
                }

                CyPrjMgmtProject remoteProject = prjRslt.Value;
                // refresh other libraries so that we get their searchpaths and their internal representations
                ICyComponentManager cm = remoteProject as ICyComponentManager;
                // till we get system path stuff straight, we have to ignore system libs

                if (!CyPrjMgr.IsSystemLibrary(cm.VirtualName))
                    cm.Library.RefreshMyProject(cm);
                
                // A project in the middle of a batch update contributes no remote components
                // during this pass.
                if (!cm.BatchUpdateInProgress)
                    FindRemoteComponents(remoteProject);
            }

            // do this after setting the search path
            AddEventHandlers(componentManager, m_searchPath, errorMsgs);

            // notify collected error messages
            foreach (string msg in errorMsgs)
                lib.ProjectNotFound(CyApp.CurrentMsgMgr, msg);
        }

        /// <summary>
        /// Clears and rebuilds this project's own masters from its top-level components only.
        /// </summary>
        private void RefreshMyProject(ICyComponentManager componentManager)
        {
            m_localComponentMasters.Clear();

            IEnumerable<CyPrjMgmtComponent> components = componentManager.AllItems<CyPrjMgmtComponent>(SearchOption.TopDirectoryOnly, true);
            
            foreach (CyPrjMgmtComponent c in components)
                AddLocalComponent(c);
        }

        /// <summary>
        /// Adds every top-level component of the given project to the shared table. The master
        /// comes from that project's own library.
        /// </summary>
        private void FindRemoteComponents(CyPrjMgmtProject project)
        {
            IEnumerable<CyPrjMgmtComponent> components = project.AllItems<CyPrjMgmtComponent>(SearchOption.TopDirectoryOnly, false);
            foreach (CyPrjMgmtComponent c in components)
                AddRemoteComponent(project, c);
        }

        /// <summary>
        /// Creates a master that uses the display name for both name and storage name. It records
        /// root-level representations, then adds family, series and device children. It returns Ok
        /// in every case.
        /// </summary>
        private CyErr AddLocalComponent(CyPrjMgmtComponent component)
        {
            string componentNameAndVersion = component.DisplayName;

            CyComponentMaster cm = new CyComponentMaster(componentNameAndVersion, component.VirtualName, componentNameAndVersion);

            m_localComponentMasters.Add(componentNameAndVersion, cm);
            SetRepresentations(CyLibraryHierEnum.COMPONENT, null, null, null, cm.Component, component);

            FindFamilies(component, cm.Component);

            return CyErr.Ok;
        }

        /// <summary>
        /// Looks up the component's master in the library of the project that owns it. The returned
        /// CyErr reports when none was found.
        /// </summary>
        private CyErr AddRemoteComponent(CyPrjMgmtProject project, CyPrjMgmtComponent component)
        {
            CyComponentMaster cm = GetAppropriateComponentMaster(project.VirtualName, component.DisplayName);
            CyErr result;
            if (cm == null)
                result = new CyErr("Unable to get appropriate component master");
            else
                result = CyErr.Ok;

            m_componentMasters.AddCm(new CyCompName(component.DisplayName), cm);
            return result;
        }

        /// <summary>
        /// Answers from this instance when the project name is this library's own. Otherwise it
        /// asks the factory for that project and reads its library's local table.
        /// </summary>
        private CyComponentMaster GetAppropriateComponentMaster(string projCanonicalName, string componentName)
        {
            CyLibrary lib;
            if (CyBasic.StringEqual(projCanonicalName, m_componentManager.VirtualName))
                lib = this;
            else
            {
                CyPrjMgmtPrjFactory prjFactory = CyPrjMgmtPrjFactory.GetAppPlugin();
                var proj = prjFactory.GetProjectInstance(projCanonicalName, false);
                CyPrjMgmtProject project = proj.Value;
                lib = (project as ICyComponentManager).Library;
            }
            CyComponentMaster result = lib.GetLocalComponentMaster(componentName);
            return result;
        }

        /// <summary>
        /// Only subfolders named after a catalog marketing family become child components, keyed by
        /// folder name. Series and device folders are then searched inside each one.
        /// </summary>
        private void FindFamilies(CyPrjMgmtComponent folder, CyComponent component)
        {
            IEnumerable<CyPrjMgmtPhyFolder> devFamilyFolders = folder.AllItems<CyPrjMgmtPhyFolder>(SearchOption.TopDirectoryOnly, true);
            ICyDcCatalog deviceDb = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            /* look for device families as a subdirectories of the component folder */
            foreach (CyPrjMgmtPhyFolder f in devFamilyFolders)
            {
                ICyDcMarketingFamily family = deviceDb.GetMarketingFamily(f.DisplayName);
                if (family != null)
                {
                    CyComponent comp = CreateComponentFromFolder(CyLibraryHierEnum.MARKETING_FAMILY, family, null, null, component, f);
                    component.Children.Add(f.DisplayName, comp);
                    FindDeviceSeries(f, comp, family);
                    FindDevices(f, comp, family);
                }
            }
        }

        /// <summary>
        /// Accepts only subfolders whose name equals a series name of this family, with case
        /// counted. Those folders become children of the family component.
        /// </summary>
        private void FindDeviceSeries(CyPrjMgmtPhyFolder folder, CyComponent component, ICyDcMarketingFamily family)
        {
            IEnumerable<CyPrjMgmtPhyFolder> deviceSeriesFolders = folder.AllItems<CyPrjMgmtPhyFolder>(SearchOption.TopDirectoryOnly, true);

            Dictionary<string, ICyDcMarketingSeries> possibleChildren = new Dictionary<string, ICyDcMarketingSeries>();
            foreach (ICyDcMarketingSeries series in family.MarketingSeries)
                possibleChildren.Add(series.Name, series);

            /* look for device famlies as a subdirectories of the component folder */
            foreach (CyPrjMgmtPhyFolder f in deviceSeriesFolders)
            {
                ICyDcMarketingSeries series;
                if (possibleChildren.TryGetValue(f.DisplayName, out series))
                {
                    CyComponent comp = CreateComponentFromFolder(CyLibraryHierEnum.MARKETING_SERIES, family, series, null, component, f);
                    component.Children.Add(f.DisplayName, comp);
                }

            }
        }
        /// <summary>
        /// Device folders sit beside series folders under the family. The API and customizer
        /// folders are skipped before the catalog lookup, and only names the family resolves to a
        /// device are added.
        /// </summary>
        private void FindDevices(CyPrjMgmtPhyFolder folder, CyComponent component, ICyDcMarketingFamily family)
        {
            IEnumerable<CyPrjMgmtPhyFolder> deviceFolders = folder.AllItems<CyPrjMgmtPhyFolder>(SearchOption.TopDirectoryOnly, true);

            /* look for device famlies as a subdirectories of the component folder */
            foreach (CyPrjMgmtPhyFolder deviceFolder in deviceFolders)
            {
                /* skip the API folder */
                if (deviceFolder.DisplayName == CyLibrary.API_FOLDER_NAME)
                    continue;
                /* skip the customizer folder */
                if (deviceFolder.DisplayName == CyPrjMgmtResource.Custom)
                    continue;
                ICyDcDevice device = family.GetDevice(deviceFolder.DisplayName);
                if (device != null)
                {
                    CyComponent comp = CreateComponentFromFolder(CyLibraryHierEnum.DEVICE, family, null, device, component, deviceFolder);
                    component.Children.Add(deviceFolder.DisplayName, comp);
                }
            }
        }

        /// <summary>
        /// The child starts from its parent's representations and then has this folder's own files
        /// applied, so the order of the two calls matters.
        /// </summary>
        private CyComponent CreateComponentFromFolder(CyLibraryHierEnum libHierEnum, ICyDcMarketingFamily family, ICyDcMarketingSeries series, ICyDcDevice device, CyComponent parent, CyPrjMgmtFolder folder)
        {
            CyComponent result = new CyComponent(parent.ComponentName) { Name = folder.DisplayName };
            result.SetParentRepresentations(parent);
            SetRepresentations(libHierEnum, family, series, device, result, folder);
            return result;
        }

        /// <summary>
        /// A new list on each call: this project's name first, then its dependencies in order.
        /// </summary>
        public IEnumerable<string> SearchPath
        {
            get
            {
                List<string> result = new List<string>();
                result.Add(m_componentManager.VirtualName);
                result.AddRange(m_searchPath);
                return result;
            }
        }

        /// <summary>
        /// Appends the manager's dependencies to the current list. RefreshLibrary clears the list
        /// before calling the private form.
        /// </summary>
        public void SetSearchPath()
        {
            SetSearchPathPvt(m_componentManager);
        }

        private void SetSearchPathPvt(ICyComponentManager project)
        {
            m_searchPath.AddRange(project.GetComponentDependencies(CyPrjMgmtDependencySetFlags.All));
        }

        /// <summary>
        /// Records which representation files a folder holds, with paths prefixed by the folder's
        /// level. For example, device level with family Fam and part P1 gives Fam\P1\file. It also
        /// collects schematic macros, API files, library files and customizer sources from their
        /// subfolders.
        /// </summary>
        private void SetRepresentations(CyLibraryHierEnum t, ICyDcMarketingFamily family, ICyDcMarketingSeries series, ICyDcDevice device, CyComponent b, CyPrjMgmtFolder folder)
        {
            IEnumerable<CyPrjMgmtFile> files = folder.AllItems<CyPrjMgmtFile>(SearchOption.TopDirectoryOnly, false);

            string dir = string.Empty;
            switch (t)
            {
                case CyLibraryHierEnum.COMPONENT:
                    dir = string.Empty;
                    break;
                case CyLibraryHierEnum.MARKETING_FAMILY:
                    dir = family.LegacyName;
                    break;
                case CyLibraryHierEnum.MARKETING_SERIES:
                    dir = Path.Combine(family.LegacyName, series.Name);
                    break;
                case CyLibraryHierEnum.DEVICE:
                    dir = Path.Combine(family.LegacyName, device.PartNumber);
                    break;
                default:
                    /* should never get here */
                    break;
            }

            CyDictionary<string, string> schematicMacros = new CyDictionary<string, string>(CyStringComparer.OrdinalIgnoreCase);
            foreach (CyPrjMgmtFile f in files)
            {
                CyComponentRepTypeEnums repFile = CyComponentRepTypeInfo.GetRepType(Path.GetExtension(f.DisplayName));
                switch (repFile)
                {
                    case CyComponentRepTypeEnums.SCHEMATIC_MACRO:
                        // Macros are keyed by display name but stored with the level prefix and
                        // the virtual name, unlike other representations, which store the display
                        // name.
                        schematicMacros.Add(f.DisplayName, Path.Combine(dir, f.VirtualName));
                        break;
                    case CyComponentRepTypeEnums.CUSTOMIZER_DLL:
                        {
                            string fileNameNoExt = Path.GetFileNameWithoutExtension(f.DisplayName);
                            // A customizer DLL counts only when its name without extension equals
                            // the component's name. A DLL named tuner is recorded as TUNER_DLL
                            // instead, and any other DLL is ignored.
                            if (fileNameNoExt != b.Name)
                            {
                                if (fileNameNoExt == "tuner")
                                    repFile = CyComponentRepTypeEnums.TUNER_DLL;
                                else continue;
                            }
                            b.SetRepresentation(repFile, Path.Combine(dir, f.DisplayName));
                            break;
                        }
                    case CyComponentRepTypeEnums.NONE:
                        break;
                    default:
                        b.SetRepresentation(repFile, Path.Combine(dir, f.DisplayName));
                        break;
                }
            }

            // Marks the macro representation as present with an empty path; the actual files are
            // held in SchematicMacroFiles.
            if (schematicMacros.Count > 0)
            {
                b.SetRepresentation(CyComponentRepTypeEnums.SCHEMATIC_MACRO, string.Empty);
                b.SchematicMacroFiles = schematicMacros;
            }

            CyPrjMgmtPhyFolder api = folder.FindItemByDisplayName<CyPrjMgmtPhyFolder>(API_FOLDER_NAME, SearchOption.TopDirectoryOnly, true);
            if (api != null)
            {
                IEnumerable<CyPrjMgmtFile> apiFiles = api.AllItems<CyPrjMgmtFile>(SearchOption.TopDirectoryOnly, false);
                // API entries pair the virtual name with the build type as text, while library
                // entries below keep the CyBuildType value itself.
                var apiFileNames = new List<CyPair<string, string>>();
                foreach (CyPrjMgmtFile af in apiFiles)
                    apiFileNames.Add(new CyPair<string, string>(af.VirtualName, af.BuildType.ToString()));
                b.ApiFiles = apiFileNames;
            }

            CyPrjMgmtPhyFolder lib = folder.FindItemByDisplayName<CyPrjMgmtPhyFolder>(LIB_FOLDER_NAME, SearchOption.TopDirectoryOnly, true);
            if (lib != null)
            {
                IEnumerable<CyPrjMgmtFile> libFiles = lib.AllItems<CyPrjMgmtFile>(SearchOption.TopDirectoryOnly, false);
                var libFileNames = new List<CyPair<string, CyBuildType>>();
                foreach (CyPrjMgmtFile af in libFiles)
                    libFileNames.Add(new CyPair<string, CyBuildType>(af.VirtualName, af.BuildType));
                b.LibraryFiles = libFileNames;
            }

            CyPrjMgmtPhyFolder customizer = folder.FindItemByDisplayName<CyPrjMgmtPhyFolder>(CyPrjMgmtResource.CustomizerFolderName, SearchOption.TopDirectoryOnly, true);
            if (customizer != null)
            {
                // Unlike the other subfolders, the customizer folder is searched through all
                // levels. A later file with the same display name replaces an earlier one.
                IEnumerable<CyPrjMgmtFile> custFiles = customizer.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, false);
                CyDictionary<string, string> custSrcFiles = new CyDictionary<string, string>(CyStringComparer.OrdinalIgnoreCase);
                CyDictionary<string, string> custResxFiles = new CyDictionary<string, string>(CyStringComparer.OrdinalIgnoreCase);
                foreach (CyPrjMgmtFile f in custFiles)
                {
                    string ext = Path.GetExtension(f.VirtualName);
                    if (CyBasic.StringEqual(ext, ".cs"))
                        custSrcFiles[f.DisplayName] = f.VirtualName;
                    else if (CyBasic.StringEqual(ext, ".resx"))
                        custResxFiles[f.DisplayName] = f.VirtualName;
                }

                b.CustomizerSourceFiles = custSrcFiles;
                b.CustomizerResxFiles = custResxFiles;
            }
        }

        // the selector specifies the representation we want, so pick the component master that matches
        // the selector
        internal static CyComponentMaster GetBestFitRepresentation(CyComponentMaster cm, DralaZaelector selector)
        {
            // Fallback order for a DEVICE selector: the device child with representations, then
            // the selector's series, then the family, then the base component. The SERIES and
            // FAMILY selectors use the shorter tails of that chain. EXIST always fits. GENERIC
            // fits only when the base has some representation type. A null or other selector gives
            // null.
            bool isFound = false;
            CyComponent exCmp = cm.Component;
            // A new master is built on each call, even when the result turns out to be null.
            CyComponentMaster result = new CyComponentMaster(cm);

            if (selector != null)
                switch (selector.Type)
                {                        
                    case DralaZaelectorEnum.EXIST:
                        result.Component = cm.Component;
                        isFound = true;
                        break;
                    case DralaZaelectorEnum.GENERIC:
                        if (exCmp.RepresentationTypes != CyComponentRepTypeEnums.NONE)
                        {
                            result.Component = cm.Component;
                            isFound = true;
                        }
                        break;
                    case DralaZaelectorEnum.MARKETING_FAMILY:
                        {
                            CyComponent family;
                            if (TryGetFamilyComponent(exCmp, selector.DeviceFamily, out family) && family.HasRepresentation())
                                result.Component = family;
                            else
                                result.Component = cm.Component;

                            isFound = true;

                            break;
                        }
                    case DralaZaelectorEnum.MARKETING_SERIES:
                        {
                            CyComponent family;
                            CyComponent series;
                            if (TryGetFamilyComponent(exCmp, selector.DeviceFamily, out family))
                            {
                                if (TryGetSeriesComponent(family, selector.DeviceSeries, out series) && series.HasRepresentation())
                                    result.Component = series;
                                else if (family.HasRepresentation())
                                    result.Component = family;
                                else
                                    result.Component = cm.Component;
                            }
                            else
                                result.Component = cm.Component;

                            isFound = true;
                            break;
                        }
                    case DralaZaelectorEnum.DEVICE:
                        {
                            CyComponent family;
                            CyComponent series;
                            CyComponent device;
                            if (TryGetFamilyComponent(exCmp, selector.DeviceFamily, out family))
                            {
                                if (TryGetDeviceComponent(family, selector.Device, out device) && device.HasRepresentation())
                                    result.Component = device;
                                else if (TryGetSeriesComponent(family, selector.DeviceSeries, out series) && series.HasRepresentation())
                                    result.Component = series;
                                else if (family.HasRepresentation())
                                    result.Component = family;
                                else
                                    result.Component = cm.Component;
                            }
                            else
                                result.Component = cm.Component;
                            isFound = true;
                        }
                        break;
                }

            // When a branch assigned it, the chosen component is the same object held in the
            // master's tree, so this call acts on that shared object.
            if(result.Component.IsExcluded)
                result.Component.ClearCurrLvlExcludedReps();
            
            /* if we didn't find anything, we alter the representation the cm presents */
            if (!isFound)
                return null;
            return result;
        }

        /// <summary>
        /// Any addition rebuilds both tables.
        /// </summary>
        private void UpdateLibrary(ICyComponentManager componentManager)
        {
            RefreshPvt(componentManager);
        }

        private void ItemRemovedFromLibrary(CyLibItem libItem, string componentName, ICyComponentManager componentManager)
        {
            /* I may have inadvertantly removed something from the library, update */
            switch (libItem)
            {
                // Removing a component only drops it from the shared table.
                // m_localComponentMasters keeps it until the next refresh.
                case CyLibItem.COMPONENT:
                    m_componentMasters.RemoveCm(new CyCompName(componentName));
                    break;
                case CyLibItem.FILE:
                case CyLibItem.FOLDER:
                    RefreshPvt(componentManager);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Children are keyed by folder display name, so the family's LegacyName must equal its
        /// folder's name for this lookup to find it.
        /// </summary>
        private static bool TryGetFamilyComponent(CyComponent b, ICyDcMarketingFamily family, out CyComponent a)
        {
            return b.Children.TryGetValue(family.LegacyName, out a);
        }
        private static bool TryGetSeriesComponent(CyComponent b, ICyDcMarketingSeries series, out CyComponent f)
        {
            return b.Children.TryGetValue(series.Name, out f);
        }

        /// <summary>
        /// Looks up the device child by part number, the same key FindDevices used for the device
        /// folder.
        /// </summary>
        private static bool TryGetDeviceComponent(CyComponent b, ICyDcDevice device, out CyComponent d)
        {
            return b.Children.TryGetValue(device.PartNumber, out d);
        }

        /// <summary>
        /// Refreshes, then announces the old name twice: on the add/remove/rename action with the
        /// flag true, and on the layout action with the flag false.
        /// </summary>
        internal void ComponentRenamed(string oldComponentName)
        {
            RefreshPvt(m_componentManager);
            RfrMgr.RaiseEvent(CyRfrMgrAction.COMPONENT_ADD_REMOVE_RENAME, m_componentManager.Project.GetAsMarker(), oldComponentName, string.Empty, true); // s.b. for 'add'
            RfrMgr.RaiseEvent(CyRfrMgrAction.PROJECT_ADD_REMOVE_RENAME_LAYOUT_CHANGE, m_componentManager.Project.GetAsMarker(), oldComponentName, string.Empty, false); // s.b. for 'remove'
        }
        #endregion 

        #region interface ICyRfrReceivingClient methods

        /// <summary>
        /// Expects a non-empty batch and takes its action from the first ticket. Structure changes
        /// refresh and bump Generation. Layout changes refresh when this project or a hooked
        /// dependency is named. Renames forward the tickets of known components.
        /// </summary>
        public void ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            // all tkts have the same request
            ICyRfrTkt firstInfo = rfrInfos[0];
            ICyProjectMarker sender = m_componentManager.Project.GetAsMarker();
            switch (firstInfo.RfrAction)
            {
                case CyRfrMgrAction.COMPONENT_STRUCTURE_CHANGE:
                    // Skips the whole batch unless RfrMgr reports that it concerns this library's
                    // own project.
                    if (RfrMgr.RefreshRequired(rfrInfos, sender, string.Empty) == false)
                        break;

                    ICyComponentManager cm = null;
                    if (m_componentManager.Project is ICyComponentManager)
                        cm = m_componentManager.Project as ICyComponentManager;
                    CyPrjMgr prj = CyPrjMgr.GetAppPlugin();

                    // don't do this if we are loading a workspace
                    if (!prj.LoadingWorkspace)
                        Generation++;

                    // The refresh runs after Generation has been bumped; the completion notice
                    // follows it.
                    RefreshPvt(cm);

                    /* send notification that we have completed the refresh */
                    RfrMgr.RaiseEvent(CyRfrMgrAction.REFRESH_CHANGE_NOTIFICATION, m_componentManager.Project.GetAsMarker());
                    break;
                case CyRfrMgrAction.PROJECT_ADD_REMOVE_RENAME_LAYOUT_CHANGE:
                    // A layout change in any hooked dependency also forces a refresh, because
                    // remote masters come from those projects.
                    if (RfrMgr.RefreshRequired(rfrInfos, sender, string.Empty) == false &&
                        RfrMgr.RefreshRequired(rfrInfos, m_refreshRelatedProjects) == false)
                        break;

                    RefreshPvt(m_componentManager);
                    foreach (ICyRfrTkt info in rfrInfos)
                    {
                        CyRfrMgrSubTkt tkt = CyRfrMgrSubTkt.GetAsSubPrjTkt(info);
                        RfrMgr.RaiseEvent(CyRfrMgrAction.COMPONENT_ADD_REMOVE_RENAME, sender, tkt.ComponentName, tkt.CanonicalFileName, tkt.IsActive);

                        // Generation rises once per matching ticket, so two tickets naming
                        // interesting components add two.
                        List<string> interestingComps = new List<string>(InterestingComps);
                        if (!String.IsNullOrEmpty(tkt.ComponentName) &&
                            interestingComps.Contains(tkt.ComponentName))
                        {
                            Generation++;
                        }
                    }
                    break;
                case CyRfrMgrAction.COMPONENT_RENAME:
                    // With the EXIST selector every stored master fits, so this covers every known
                    // component. A ticket is forwarded when its name equals a component's name
                    // exactly. No refresh happens here.
                    foreach (CyComponentMaster master in GetSymbols(DralaZaelector.EXIST_SELECTOR))
                    {
                        foreach (ICyRfrTkt info in rfrInfos)
                        {
                            if (info.ComponentName == master.Component.Name)
                            {
                                CyRfrMgrSubTkt tkt = CyRfrMgrSubTkt.GetAsSubPrjTkt(info);
                                RfrMgr.RaiseEvent(CyRfrMgrAction.COMPONENT_ADD_REMOVE_RENAME, sender, tkt.ComponentName, tkt.CanonicalFileName, tkt.IsActive);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
