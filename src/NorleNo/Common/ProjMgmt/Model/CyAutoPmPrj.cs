/*
 * Exposes a project-management project to automation callers and forwards each request to the
 * underlying project, its workspace, the project manager or the toolchain manager. Every public
 * member first gets the project through GetProject, then does its work inside SafeCall or
 * SafeCallCustom, and turns internal CyErr results into CyAutoErr with CyAutoHost.CreateAutoErr.
 * C# does not allow an out parameter to be assigned inside a lambda, so methods with out
 * parameters fill a local inside the lambda and copy it out after the wrapper returns. Internal
 * items are never handed out directly: each is wrapped with CreateAutomationPrjMgmtItemProxy. For
 * dependencies, the workspace's code map and the project's component list are merged into one
 * flagged list, and setting them splits that list back apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using System.IO;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.Db.DeviceDb.Catalog;


namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Declares no fields; all state is reached through the container given to the base
    /// constructor, which GetProject casts back to a project.
    /// </summary>
    public class CyAutoPmPrj : CyAutoPmItemContainer, ICyAutoPmPrj
    {
        #region constructors
        /// <summary>
        /// The project passed here becomes the base container, and GetProject recovers it by cast.
        /// </summary>
        public CyAutoPmPrj(WellaTo fwk, CyPrjMgmtProject prj)
        : base(fwk, prj)
        {
        }
        #endregion

        #region Framework Interface Impl Methods
        internal CyPrjMgmtProject GetProject()
        {
            // The as-cast yields null when the container is not a CyPrjMgmtProject rather than
            // throwing.
            return GetContainer() as CyPrjMgmtProject;
        }
        #endregion

        #region properties and helpers
        private CyToolchainMgr ToolchainMgr
        {
            // Looks up the application's toolchain manager plugin on every access instead of
            // caching it.
            get { return CyToolchainMgr.GetAppPlugin(); }
        }

        public bool IsPmDsnPrj
        {
            // True only for subclasses that implement the design-project interface; AsPmDsnPrj
            // returns null in every other case.
            get { return this is ICyAutoPmDsnPrj; }
        }
        public ICyAutoPmDsnPrj AsPmDsnPrj
        {
            get { return this as ICyAutoPmDsnPrj; }
        }
        public bool IsPmLibPrj
        {
            // Same pattern for the library-project interface; AsPmLibPrj is null when this test is
            // false.
            get { return this is ICyAutoPmLibPrj; }
        }
        public ICyAutoPmLibPrj AsPmLibPrj
        {
            get { return this as ICyAutoPmLibPrj; }
        }
        #endregion
        #region Interface Impl
        /// <summary>
        /// Configurations defined in the workspace
        /// </summary>
        public IEnumerable<String> Configurations
        {
            get
            {
                // The workspace configurations are copied into a new list, so later changes to the
                // workspace collection do not show up in the returned sequence.
                List<String> _configs = null;
                return SafeCallCustom(
                    () =>
                    {
                        CyPrjMgmtProject prj = GetProject();
                        _configs = new List<String>(prj.Workspace.WorkspaceConfigurations);
                        return _configs;
                    }
                    );
            }
        }

        /// <summary>
        /// Components in the project
        /// </summary>
        public IEnumerable<ICyAutoPmComponentFolder> Components
        {
            get
            {
                List<ICyAutoPmComponentFolder> _components = new List<ICyAutoPmComponentFolder>();

                return SafeCallCustom(
                    () =>
                    {
                        CyPrjMgmtProject prj = GetProject();
                        // Searches every nested folder of the project, not just the top level, for
                        // component items.
                        foreach (CyPrjMgmtComponent comp in prj.AllItems<CyPrjMgmtComponent>(
                            System.IO.SearchOption.AllDirectories,
                            false))
                        {
                            // The proxy is added through an as-cast, so a proxy that is not a
                            // component folder would be added as null.
                            _components.Add(comp.CreateAutomationPrjMgmtItemProxy() as ICyAutoPmComponentFolder);
                        }
                        return _components;
                    });
            }
        }

        /// <summary>
        /// Name of the active toolchain.
        /// </summary>
        public String CurrentToolchainName
        {
            get
            {
                return SafeCallCustom(
                    () =>
                    {
                        CyPrjMgmtProject prj = GetProject();

                        // The toolchain is resolved from the GUID stored on the project, then its
                        // display name is read.
                        Guid guid = prj.ToolchainID;
                        return ToolchainMgr.GetToolchain(guid).Name;
                    }
                    );
            }
        }

        #region project actions
        public CyAutoErr AddNewFolder(String folderName, out ICyAutoPmFilterFolder folder)
        {
            ICyAutoPmFilterFolder _folder = null;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyPrjMgmtProject prj = GetProject();
                    ICyFolder icyFolder;
                    // Creation is delegated to the project manager; on error the method returns
                    // early and the out folder stays null.
                    CyErr cyErr = PrjMgr.CreateNewFolder(prj, folderName, out icyFolder);
                    if (cyErr.IsNotOk)
                        return CyAutoHost.CreateAutoErr(cyErr);
                    // The created ICyFolder is treated as a CyPrjMgmtFolder so that it can be
                    // wrapped as an automation filter-folder proxy.
                    _folder = (icyFolder as CyPrjMgmtFolder).CreateAutomationPrjMgmtItemProxy() as ICyAutoPmFilterFolder;
                    return CyAutoErr.OK;
                }
                );
            folder = _folder;
            return err;
        }

        public CyAutoErr GetBuildOrder(out IEnumerable<String> buildOrder)
        {
            List<String> _buildOrder = null;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyPrjMgmtProject prj = GetProject();
                    // The workspace works out the build order for this project; the out parameter
                    // stays null if anything before the assignment throws.
                    _buildOrder = prj.Workspace.GetBuildOrder(prj);
                    return CyAutoErr.OK;
                }
                );
            buildOrder = _buildOrder;
            return err;
        }

        public CyAutoErr GetGeneratedFiles(out IEnumerable<ICyAutoPmItem> genFiles)
        {
            IEnumerable<ICyAutoPmItem> _genFiles = null;
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyPrjMgmtProject prj = GetProject();
                    List<ICyAutoPmItem> generatedFiles = new List<ICyAutoPmItem>();
                    // Only PrivoNo executable projects have generated files. Any other project type
                    // returns an empty list with Ok.
                    CyPrjMgmtProjectPrivoNoExe privonoExe = prj as CyPrjMgmtProjectPrivoNoExe;
                    if (privonoExe != null)
                    {
                        foreach (CyPrjMgmtFile file in privonoExe.GetGeneratedFiles())
                        {
                            // Hidden generated files are left out, so the returned list can be
                            // shorter than what GetGeneratedFiles yields.
                            if (file.Hidden == false)
                                generatedFiles.Add(file.CreateAutomationPrjMgmtItemProxy());
                        }
                    }
                    _genFiles = generatedFiles;
                    return CyAutoErr.Ok;
                }
                );
            genFiles = _genFiles;
            return err;
        }

        public CyAutoErr ShowAllFiles()
        {
            return SafeCall(
                () =>
                {
                    CyPrjMgmtProject prj = GetProject();
                    // The result of this call is not checked; the method reports OK whenever it
                    // returns normally.
                    PrjMgr.ShowAllFiles(prj);
                    return CyAutoErr.OK;
                }
                );
        }

        public CyAutoErr Archive(CyAutoPmArchiveInfo archiveInfo)
        {
            return SafeCall(
                () =>
                {
                    // Packs the caller's archive settings together with this project into
                    // archiving data; the internal result is translated as is, success included.
                    CyErr cyErr = CyPrjMgmtArchivingCommon.CreateArchive(new CyArchivingData(archiveInfo, GetProject()), null);
                    return CyAutoHost.CreateAutoErr(cyErr);
                }
                );
        }

        public CyAutoErr SetToolchain(String toolchainID)
        {
            return SafeCall(
                () =>
                {
                    CyPrjMgmtProject prj = GetProject();
                    // new Guid throws on a null or badly formatted string, and that happens inside
                    // SafeCall before the project's toolchain is changed.
                    prj.ToolchainID = new Guid(toolchainID);
                    return CyAutoErr.OK;
                }
                );
        }

        public CyAutoErr GetSystemDependencies(out ICyAutoPmSysDepCollection deps)
        {
            CyAutoPmSysDepCollection _deps = null;
            CyAutoErr err = SafeCall(
                () =>
                {
                    List<CyAutoPmPrjDep> all;
                    // Asks only for the System set; the merged list is wrapped in a
                    // system-dependency collection even when GetDeps returns an error, and that
                    // error is passed through unchanged.
                    CyAutoErr retErr = GetDeps(CyPrjMgmtDependencySetFlags.System, out all);
                    _deps = new CyAutoPmSysDepCollection(all);
                    return retErr;
                }
                );
            deps = _deps;
            return err;
        }
        public CyAutoErr SetSystemDependencies(ICyAutoPmSysDepCollection deps)
        {
            // A null collection is rejected before SafeCall with a message telling the caller to
            // obtain the collection from GetSystemDependencies.
            if (deps == null)
                return new CyAutoErr("Invalid dependency collection. Not retrieved via GetSystemDependencies!");
            return SafeCall(
                () =>
                {
                    return SetDeps(CyPrjMgmtDependencySetFlags.System, deps);
                }
                );
        }

        public CyAutoErr GetUserDependencies(out List<CyAutoPmPrjDep> deps)
        {
            List<CyAutoPmPrjDep> _deps = null;
            CyAutoErr err = SafeCall(
                () =>
                {
                    // Unlike the system getter, the raw list is returned here with no wrapper
                    // collection.
                    return GetDeps(CyPrjMgmtDependencySetFlags.User, out _deps);
                }
                );
            deps = _deps;
            return err;
        }
        public CyAutoErr SetUserDependencies(List<CyAutoPmPrjDep> deps)
        {
            return SafeCall(
                () =>
                {
                    // The same SetDeps path as the system setter, limited to the User set.
                    return SetDeps(CyPrjMgmtDependencySetFlags.User, deps);
                }
                );
        }

        /// <summary>
        /// get system or user
        /// </summary>
        private CyAutoErr GetDeps(
            CyPrjMgmtDependencySetFlags sysOrUser, out List<CyAutoPmPrjDep> _deps)
        {
            // Cleared first so that an early error return leaves the caller with null rather than
            // a partial list.
            _deps = null;
            CyPrjMgmtProject prj = GetProject();
            ICyComponentManager iCompForProj = prj as ICyComponentManager;
            CyPrjMgmtWrkspc ws = prj.Workspace;
            // Maps each dependency path to the kinds that reference it, so a path found both as
            // code and as component gets a single entry.
            Dictionary<String, CyPrjMgmtDependencyTypeFlags> d = new Dictionary<String, CyPrjMgmtDependencyTypeFlags>();

            // Get code dependencies first
            CyErr err; // declare outside to get err out
            // Code dependencies come from the workspace and are keyed by the project's virtual
            // name, not by its file path.
            IEnumerable<String> codes = ws.GetCodeDependencies(
                prj.VirtualName, sysOrUser, out err);
            if (err.IsNotOk)
                return CyAutoHost.CreateAutoErr(err);
            foreach (String codeDep in codes)
            {
                // Plain assignment means a code path listed twice still ends up as one entry.
                d[codeDep] = CyPrjMgmtDependencyTypeFlags.Code;
            }

            // Now component dependencies from project
            foreach (String compDep in iCompForProj.GetComponentDependencies(sysOrUser))
            {
                // Adds the Component flag to a path already seen as code; for example, code {a, b}
                // and components {b, c} give a=Code, b=Code|Component and c=Component.
                if (d.ContainsKey(compDep))
                    d[compDep] |= CyPrjMgmtDependencyTypeFlags.Component;
                else
                    d[compDep] = CyPrjMgmtDependencyTypeFlags.Component;
            }

            // now, convert this into a list of CyAutoPmPrjDep's.
            _deps = new List<CyAutoPmPrjDep>();
            // Dictionary enumeration order is not specified, so callers should not depend on the
            // order of the returned entries.
            foreach (String path in d.Keys)
            {
                Boolean isC = (d[path] & CyPrjMgmtDependencyTypeFlags.Code) != 0 ? true : false;
                Boolean isCp = (d[path] & CyPrjMgmtDependencyTypeFlags.Component) != 0 ? true : false;
                // Continuing the example: the entries are (a, true, false), (b, true, true) and
                // (c, false, true).
                _deps.Add(new CyAutoPmPrjDep(path, isC, isCp));
            }
            return CyAutoErr.Ok;
        }

        private CyAutoErr SetDeps(
            CyPrjMgmtDependencySetFlags sysOrUser,
            IEnumerable<CyAutoPmPrjDep> deps)
        {
            // The edits go onto copies of the workspace dependency maps; the workspace itself
            // changes only at the end.
            CyErr err;
            CyPrjMgmtProject prj = GetProject();
            CyPrjMgmtWrkspc ws = prj.Workspace;
            String vPrjName = prj.VirtualName;

            // Get a copy of the current code dep db
            CyProjectDependencyMap codeMapCopy = ws.GetDependencyMapCopy(
                CyPrjMgmtDependencyType.Code);

            // take the depenendcies in this and remove the ones
            // marked for code from them into a separate set of deps
            // that we can then directly set into the workspace dep map
            List<String> codeDeps = new List<string>();
            // Any entry flagged as code goes into codeDeps; an entry flagged both ways also lands
            // in compDeps in the second pass.
            foreach (CyAutoPmPrjDep autoDep in deps)
            {
                if (autoDep.IsCode)
                    codeDeps.Add(autoDep.PathAndName);
            }

            // system?
            if ((sysOrUser & CyPrjMgmtDependencySetFlags.System) ==
                    CyPrjMgmtDependencySetFlags.System)
            {
                // sysOrUser is a flags value, so when both System and User are set the same code
                // list is written to both sets.
                err = codeMapCopy.SetDependencies(vPrjName,
                    CyPrjMgmtDependencySet.System, codeDeps);
                if (err.IsNotOk)
                    return CyAutoHost.CreateAutoErr(err);
            }

            // user?
            if ((sysOrUser & CyPrjMgmtDependencySetFlags.User) ==
                    CyPrjMgmtDependencySetFlags.User)
            {
                // The User set of the code map gets the same filtered list when the User flag is
                // present.
                err = codeMapCopy.SetDependencies(vPrjName,
                    CyPrjMgmtDependencySet.User, codeDeps);
                if (err.IsNotOk)
                    return CyAutoHost.CreateAutoErr(err);
            }

            // Get a copy of the current component dep db
            CyProjectDependencyMap compMapCopy = ws.GetDependencyMapCopy(
                CyPrjMgmtDependencyType.Component);

            // take the depenendcies in this and remove the ones
            // marked for Component from them into a separate set of deps
            // that we can then directly set into the workspace dep map
            List<String> compDeps = new List<string>();
            // Second pass over the same input: for example, (x, code, comp) and (y, code) give
            // codeDeps [x, y] and compDeps [x].
            foreach (CyAutoPmPrjDep autoDep in deps)
            {
                if (autoDep.IsComponent)
                    compDeps.Add(autoDep.PathAndName);
            }

            // system?
            if ((sysOrUser & CyPrjMgmtDependencySetFlags.System) ==
                    CyPrjMgmtDependencySetFlags.System)
            {
                // The component map is filled in the same way as the code map, for System when
                // that flag is present.
                err = compMapCopy.SetDependencies(vPrjName,
                    CyPrjMgmtDependencySet.System, compDeps);
                if (err.IsNotOk)
                    return CyAutoHost.CreateAutoErr(err);
            }

            // user?
            if ((sysOrUser & CyPrjMgmtDependencySetFlags.User) ==
                    CyPrjMgmtDependencySetFlags.User)
            {
                // The User set of the component map is written last, and an error here still
                // returns before either map is applied.
                err = compMapCopy.SetDependencies(vPrjName,
                    CyPrjMgmtDependencySet.User, compDeps);
                if (err.IsNotOk)
                    return CyAutoHost.CreateAutoErr(err);
            }

            // Both maps are applied only after every SetDependencies call has succeeded, code map
            // first and then component map.
            ws.SetDependenciesFromMap(codeMapCopy);
            ws.SetDependenciesFromMap(compMapCopy);
            return CyAutoErr.Ok;
        }
        #endregion

        #region component folder actions
        /// <summary>
        /// Creates a new component folder and adds it to the project
        /// </summary>
        /// <param name="info">component to create</param>
        /// <param name="item">new component</param>
        /// <returns>error code</returns>
        public CyAutoErr CreateNewCompItem(CyAutoPmNewComponentItemInfo info, out ICyAutoPmItem item)
        {
            ICyAutoPmItem _item = null;
            CyAutoErr err = SafeCall(
                () =>
                {
                    // The container is used directly here rather than through GetProject, because
                    // AddItem takes the base container type.
                    CyPrjMgmtBaseContainer container = GetContainer();
                    CyPrjMgmtProjectPrivoNoExe exe = container as CyPrjMgmtProjectPrivoNoExe;
                    CyErr cyErr;
                    // Component creation is refused only for PrivoNo executable projects whose device
                    // series does not allow user customization, unless non-commercial use is
                    // enabled. Other container types always go on to AddItem.
                    if((exe != null) && !(exe.SelectedDevice.MarketingSeries.AllowUserCustomization)&&CyApp.Current.IsFeatureCfgSet(CyAppFeatureCfg.AllowNonCommercialUse) == false)
                    {
                        cyErr = new CyErr(CyPrjMgmtResource.ComponentDevelopmentNotAvailable);
                    }
                    else
                    {
                       // The valid component-item templates from the project manager plugin are
                       // copied into a list and passed on to AddItem.
                       List<ICyComponentItemListViewItem>  templates = new 
                           List<ICyComponentItemListViewItem>(CyPrjMgr.GetAppPlugin().GetValidComponentItemTemplates());
                       CyPrjMgmtItem itemToAdd;
                       // The fourth argument is true exactly when info.SourceLocation is neither
                       // null nor empty.
                       cyErr=CyPrjMgr.AddItem(container, info, templates, string.IsNullOrEmpty(info.SourceLocation) == false, out itemToAdd);
                       // A proxy is made only when the add succeeded and actually produced an
                       // item; otherwise the out item stays null.
                       if(cyErr.IsOk && (itemToAdd != null))
                           _item = itemToAdd.CreateAutomationPrjMgmtItemProxy();
                    }
                    // Both branches end here, so the refusal error and the AddItem result are
                    // translated the same way.
                    return CyAutoHost.CreateAutoErr(cyErr);
                }
                );

            item = _item;

            return err;
        }

        /// <summary>
        /// Imports a component folder in to this project from another project
        /// that exists on disk
        /// </summary>
        /// <param name="canonicalPathToSrcProject">path to source project</param>
        /// <param name="canonicalCompItemName">name of component folder in source</param>
        /// <param name="item">component folder proxy of the item added. null if the operation failed.</param>
        /// <returns>error</returns>
        public CyAutoErr ImportCompItem(String canonicalPathToSrcProject, String canonicalCompItemName, out ICyAutoPmItem item)
        {
            ICyAutoPmItem _item = null;
            CyAutoErr err = SafeCall(
                () =>
                {
                    // destination
                    ICyComponentManager iCompManDst = GetProject() as ICyComponentManager;
                    // The destination must implement ICyComponentManager; other project kinds are
                    // rejected before the source is even opened.
                    if (iCompManDst == null)
                    {
                        return new CyAutoErr("Destination project does not support components.");
                    }

                    //-----------------------
                    // source
                    CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
                    // The source project is loaded from disk by the project factory using the
                    // canonical path given.
                    CyRsltOrErr<CyPrjMgmtProject> rslt =
                        factory.GetProjectInstanceFromPath(canonicalPathToSrcProject);
                    if (rslt.IsNotOk)
                        return CyAutoHost.CreateAutoErr(rslt.Error);

                    // The source project also has to manage components, or there is nothing to
                    // import from.
                    ICyComponentManager iCompManSrc = rslt.Value as ICyComponentManager;
                    if (iCompManSrc == null)
                    {
                        return new CyAutoErr("Source project does not support components.");
                    }

                    CyPrjMgmtComponent compToAdd;
                    // The copy itself is done by the import dialog's static helper, with no dialog
                    // shown, between the two component managers.
                    CyErr cyErr = CyImportComponentDialog.ImportFromProject(
                        iCompManSrc,
                        canonicalCompItemName,
                        iCompManDst,
                        out compToAdd);

                    // Same rule as creation: a proxy is made only on success with a non-null
                    // component.
                    if (cyErr.IsOk && (compToAdd != null))
                        _item = compToAdd.CreateAutomationPrjMgmtItemProxy();
                    return CyAutoHost.CreateAutoErr(cyErr);
                }
                );

            item = _item;

            return err;
        }

        /// <summary>
        /// Import all component folders from an archive file and add them to this project
        /// </summary>
        /// <param name="canonicalPathToCompArchive">path to archive with 1 or more components</param>
        /// <param name="items">list of component folder items added</param>
        /// <returns>error</returns>
        public CyAutoErr ImportCompItemFromArchive(String canonicalPathToCompArchive, out List<ICyAutoPmItem> items)
        {
            // Starts out as an empty list, so the out parameter is never null even when the import
            // fails early.
            List<ICyAutoPmItem> _items = new List<ICyAutoPmItem>();
            CyAutoErr err = SafeCall(
                () =>
                {
                    //-----------------------
                    // destination
                    ICyComponentManager iCompManDst = GetProject() as ICyComponentManager;
                    if (iCompManDst == null)
                    {
                        return new CyAutoErr("Destination project does not support components.");
                    }

                    //-----------------------
                    // check arch exists
                    CyErr cyErr;
                    // Fails when the archive is missing, and also when the existence check
                    // succeeds but reports an error through cyErr.
                    if (CyFile.Exists(canonicalPathToCompArchive, out cyErr) == false)
                        return CyAutoHost.CreateAutoErr(cyErr);

                    if (cyErr.IsNotOk)
                        return CyAutoHost.CreateAutoErr(cyErr);

                    //-----------------------
                    // import the found components into the destination
                    List<CyPrjMgmtComponent> compsToAdd;
                    // Every component the helper returns gets a proxy, and the helper's error is
                    // returned after that list is built.
                    cyErr = CyImportComponentDialog.ImportFromArchive(
                        canonicalPathToCompArchive, iCompManDst, out compsToAdd);

                    foreach (CyPrjMgmtComponent comp in compsToAdd)
                    {
                        _items.Add(comp.CreateAutomationPrjMgmtItemProxy());
                    }

                    return CyAutoHost.CreateAutoErr(cyErr);
                }
                );

            items = _items;
            return err;
        }

        /// <summary>
        /// Export a single component from a project
        /// </summary>
        /// <param name="componentToExport">name of component folder to export</param>
        /// <param name="canonicalExportFileName">path to the component archive</param>
        /// <param name="createNewArchive">true for new, false to open existing and add component</param>
        /// <returns>error</returns>
        public CyAutoErr ExportCompItem(String componentToExport, String canonicalExportFileName, Boolean createNewArchive)
        {
            CyAutoErr err = SafeCall(
                () =>
                {
                    // Starts as Ok so that the check after the existence test passes when a new
                    // archive is being created and no check ran.
                    CyErr cyErr = CyErr.Ok; // error to be returned

                    // Get source manager
                    ICyComponentManager iSrcCompMan =
                        GetProject() as ICyComponentManager;
                    if (iSrcCompMan == null)
                    {
                        return new CyAutoErr("Source project does not support components.");
                    }

                    if (String.IsNullOrEmpty(componentToExport))
                    {
                        return new CyAutoErr("Component name cannot be null or empty.");
                    }

                    // Adding to an existing archive requires that it exists
                    if (createNewArchive == false)
                    {
                        // Only appending to an existing archive needs the file to exist already;
                        // creating a new one skips this check.
                        if (CyFile.Exists(canonicalExportFileName, out cyErr) == false)
                        {
                            return new CyAutoErr("Component archive does not exist on disk but add to existing archive option has been chosen.");
                        }
                    }

                    if (cyErr.IsNotOk)
                        return CyAutoHost.CreateAutoErr(cyErr);

                    // find the component item now!
                    CyPrjMgmtComponent compItemToExport = iSrcCompMan.FindItemByDisplayName<CyPrjMgmtComponent>(
                        componentToExport,
                        System.IO.SearchOption.AllDirectories,
                        false);

                    if (compItemToExport == null)
                        return new CyAutoErr("Source project does not contain the specified component.");

                    // Do the export
                    cyErr = PrjMgr.ExportComponent(
                        compItemToExport, canonicalExportFileName, createNewArchive);

                    return CyAutoHost.CreateAutoErr(cyErr);
                }
                );

            return err;
        }
        #endregion

        public String OutputDirectory
        {
            get
            {
                return SafeCallCustom(
                    () =>
                    {
                        CyPrjMgmtProject prj = GetProject();
                        CyToolchainMgr tcMgr = CyToolchainMgr.GetAppPlugin();
                        // Takes the project's current toolchain object, not the stored
                        // ToolchainID, and then resolves it through the manager.
                        ICyToolChain tc = tcMgr.GetToolchain(prj.GetCurrentToolchain().Guid);
                        // Uses only the last build context; LINQ's Last throws when the project
                        // reports no build contexts.
                        return tc.GetExpandedOutputDir(prj, prj.GetBuildContexts().Last(), String.Empty);
                    }
                );
            }
        }

        public IEnumerable<String> OutputDirectories
        {
            get
            {
                return SafeCallCustom(
                    () =>
                    {
                        CyPrjMgmtProject prj = GetProject();
                        CyToolchainMgr tcMgr = CyToolchainMgr.GetAppPlugin();
                        ICyToolChain tc = tcMgr.GetToolchain(prj.GetCurrentToolchain().Guid);

                        List<String> dirs = new List<string>();
                        // Gives one expanded directory for each build context, in the order
                        // GetBuildContexts returns them.
                        foreach (CyBuildContext ctx in prj.GetBuildContexts())
                        {
                            dirs.Add(tc.GetExpandedOutputDir(prj, ctx, String.Empty));
                        }
                        return dirs;
                    }
                );
            }
        }

        public String OutputDirectoryForContext(
            Guid toolchainID,
            String processorName,
            String config)
        {
            return SafeCallCustom(
                () =>
                {
                    // Builds the context from the arguments; the processor is looked up by name
                    // and its result's Value is used without a check.
                    CyBuildContext ctxToFind = new CyBuildContext(
                        toolchainID,
                        CyDcProcessor.CreateFromName(processorName).Value,
                        config);

                    CyPrjMgmtProject prj = GetProject();
                    CyToolchainMgr tcMgr = CyToolchainMgr.GetAppPlugin();
                    // The toolchain object is still the project's current one, so toolchainID only
                    // shapes the context passed to it.
                    ICyToolChain tc = tcMgr.GetToolchain(prj.GetCurrentToolchain().Guid);
                    return tc.GetExpandedOutputDir(prj, ctxToFind, String.Empty);
                }
            );
        }

        public Boolean GenerateDescriptionFiles
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    // Reads the project's flag directly; SafeCallCustom wraps the read just as it
                    // does for the other getters.
                    return GetProject().GenerateDescriptionFiles;
                });
            }
        }

        public CyAutoErr SetGenerateDescriptionFiles(bool enabled)
        {
            CyAutoErr err = SafeCall(
                () =>
                {
                    CyPrjMgmtProject prj = GetProject();
                    // The project's own setter decides whether the change is accepted, and its
                    // CyErr is translated into the returned CyAutoErr.
                    CyAutoErr errSet = CyAutoHost.CreateAutoErr(prj.SetGenerateDescriptionFiles(enabled));
                    return errSet;
                });

            return err;
        }
        #endregion
    }
}
