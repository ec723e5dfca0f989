/*
 * Installs downloaded components into a library project tied to the application version, decides
 * whether a component is an upgrade, and registers the project manager's commands, menus, toolbar
 * links and click handlers with the designer framework. IsCompAnUpgrade scans the projects
 * returned by LookInProjectsForComponents and compares the candidate's version with what their
 * libraries hold. ComponentInstall finds the installed-components project through
 * GetCurrentInstalledComponentsPath, replaces any earlier copy of the component, imports the
 * extracted one and saves, with customizer builds turned off meanwhile.
 * BuildDownloadComponentCustomizer opens that same project to build its customizer. File creators
 * are kept per extension in m_prjMgmtFileCreators and looked up by CreatePrjMgmtFile.
 * InitNewProjectMenu adds image strips, creates commands, has the InitMenu helpers build the
 * menus, and then binds handlers.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Security.Cryptography;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using ICSharpCode.SharpZipLib.Zip;
using ActiproSoftware.UIStudio;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Customizer;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Common;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt
{
  public partial class CyPrjMgr : ICyPlugin, ICyCommandTarget, ICyRfrReceivingClient, ICyAutoArchiverTester, ICyPdlDocumentationPathProvider
  {

    //------------------------------------*** CyPrjMgr BEGIN ***------------------------------------

    #region Methods
    public static bool IsCompAnUpgrade(CyWcdComponent candidate, ICyComponentManager cmpMgrIn = null)
    {
        CyPrjMgmtPrjFactory prjFactory = CyPrjMgmtPrjFactory.GetAppPlugin();

        // Two running maxima are kept across all scanned projects. latestVersionFound is the
        // highest latest version any library reports for the name. patchFoundFor1_20 is the
        // highest patch among masters whose major and minor equal the candidate's. The patch tally
        // starts at 0, so a master with patch 0 leaves it unchanged.
        CyVersion latestVersionFound = new CyVersion(-1);
        int patchFoundFor1_20 = 0;
        // When a manager is passed in, only its own project is searched. Otherwise
        // LookInProjectsForComponents returns the system, user and kit dependency projects.
        CyAbsPath compareAgainstManager = cmpMgrIn != null ? cmpMgrIn.CanonicalName : null;
        foreach (CyAbsPath componentsInFolder in LookInProjectsForComponents(compareAgainstManager))
        {
            CyRsltOrErr<CyPrjMgmtProject> rslt = prjFactory.GetProjectInstanceFromPath(componentsInFolder.ToString());
            // A path that fails to load as a project, or that loads as something other than a
            // component manager, is skipped instead of failing the whole check.
            if (rslt.IsOk == false) continue;

            ICyComponentManager manager = rslt.Value as ICyComponentManager;
            if (manager == null) continue;

            CyComponentMaster master = manager.Library.GetComponentMaster(candidate.Name, DralaZaelector.EXIST_SELECTOR);
            if (master != null)
            {
                CyVersion version = GetVersionFromMaster(master);
                // Only masters in the candidate's own major.minor line add a patch number. For
                // example, a 1.19 master is ignored when checking a 1.20 candidate.
                if (version.Major == candidate.Version.Major && version.Minor == candidate.Version.Minor)
                {
                    if (version.Patch > patchFoundFor1_20)
                    {
                        patchFoundFor1_20 = version.Patch;
                    }
                }
            }

            CyCompName highestVersionFoundInRepo = manager.Library.GetLastestComponent(candidate.Name);
            if (highestVersionFoundInRepo != null && highestVersionFoundInRepo.Version > latestVersionFound)
            {
                latestVersionFound = highestVersionFoundInRepo.Version;
            }
        }

        // The candidate is an upgrade when its patch is higher than every same-line patch found,
        // or when no library holds a version as high as the candidate's major.minor. Example: a
        // 1.20 patch 3 candidate and one library holding 1.20 patch 2 gives 2 < 3, so the result
        // is true. A candidate with patch 0 can pass only through the second test, because the
        // patch tally never drops below 0.
        bool isUpgrade = patchFoundFor1_20 < candidate.Version.Patch;
        isUpgrade = isUpgrade || latestVersionFound < new CyVersion(candidate.Version.Major, candidate.Version.Minor);
        return isUpgrade;
    }

    // -- save off components in a separate project
    public static CyRsltOrErr<CyAbsPath> GetCurrentInstalledComponentsPath()
    {
        // The installed-components project lives under the install base directory. If that lookup
        // fails, its error is returned and nothing else is attempted.
        CyRsltOrErr<CyAbsPath> containersRslt = CyWcdMgr.InstallBaseDir;
        var err = containersRslt.Error;
        var canonicalName = string.Empty;
        if (err.IsOk)
        {
            // The project name includes the running application's major and minor version, so each
            // application major.minor gets its own installed-components library project.
            var installedComponentName = string.Format("{0}{1}.{2}{3}", InstalledComponentProjectPrefix,
                CyApp.Current.AppVersion.Major, CyApp.Current.AppVersion.Minor, ")");

            // MakeProjectName reports failure through err, not through its return value. That is
            // why err is checked again before the name is converted.
            canonicalName = CyPrjMgmtPrjFactory.MakeProjectName(containersRslt.ToString(), installedComponentName,
                CyPrjType.LIBRARY, out err);
        }

        if (!err.IsOk) return new CyRsltOrErr<CyAbsPath>(err);
        return CyAbsPath.Convert(canonicalName);
    }

    // --------------------------------------------------------------------------------
    CyErr ComponentInstall(CyWcdComponent component, CyAbsPath parcelDir)
    {
        // disable customizer compiles so we can do a single run once we are done
        var prevent_custom_compiles = GetAppPlugin().EnableCustomizerBuild;
        // Despite its name, prevent_custom_compiles holds the previous value of
        // EnableCustomizerBuild. The finally block restores it, so the caller's setting survives
        // both success and exceptions.
        GetAppPlugin().EnableCustomizerBuild = false;

        // Every later step is guarded by err.IsOk, so the first failure skips the rest and becomes
        // the return value. Exceptions are also turned into err by the catch.
        var err = CyErr.Ok;
        try
        {
            var prjFactory = CyPrjMgmtPrjFactory.GetAppPlugin();
            CyAbsPath installedCompsPath = null;

            if (err.IsOk)
            {
                var rslt = GetCurrentInstalledComponentsPath();
                err = rslt.Error;
                if (err.IsOk)
                {
                    installedCompsPath = rslt.Value;
                }
            }

            CyPrjMgmtProject project = null;
            ICyComponentManager manager = null;
            if (err.IsOk)
            {
                // Loads the installed-components library project and casts it to
                // ICyComponentManager. The lookup, removal and import below all go through that
                // manager.
                var rslt = prjFactory.GetProjectInstanceFromPath(installedCompsPath.ToString());
                err = rslt.Error;
                if (err.IsOk)
                {
                    project = rslt.Value;
                    manager = project as ICyComponentManager;
                }
            }

            CyPrjMgmtComponent installedCmp = null;
            if (err.IsOk)
            {
                // -- remove the currently installed component, if any: component == (cyComponent(versionless)_cyVersion(major.minor))
                var rslt = installedCompsPath.DirectoryName.Append(component.Name.ComponentName);
                CyAbsPath canonical = rslt.Value;
                // The lookup is called with false as its second argument. A null result here just
                // means there is no installed copy to replace.
                installedCmp = manager.FindItemByCanonicalName<CyPrjMgmtComponent>(canonical, false);
                // try again if the name didn't match (finds stuff with older versioning - such as 0.0 + 1.20.0.X new format)
                if (installedCmp == null && component.Version.Major == 0 && component.Version.Minor == 0)
                {
                    rslt = installedCompsPath.DirectoryName.Append(component.Name.BaseName);  // versionless component canonical
                    canonical = rslt.Value;
                    installedCmp = manager.FindItemByCanonicalName<CyPrjMgmtComponent>(canonical, false);
                }
            }

            if (err.IsOk && installedCmp != null)
            {
                // The older copy is removed before the new one is imported. If removal fails, the
                // import and the save are both skipped.
                err = manager.RemoveComponent(installedCmp);
            }

            CySysPath newCmpDir = null;
            if (err.IsOk)
            {
                // -- add component to installed project
                newCmpDir = parcelDir.Append(component.Path.ToString()).Value;  // blk dir == x\y  (directory up 1)
                newCmpDir = newCmpDir.Append(component.Name.ToString()).Value;  // version/blk
            }

            if (err.IsOk)
            {
                var newItems = new List<CyPrjMgmtComponent>();
                // The import reads from the folder the parcel was extracted to, built as
                // parcelDir, then component.Path, then component.Name. For example, parcel P, path
                // x\y and name N give P\x\y\N. New items are collected into a local list that is
                // not used afterwards.
                err = CyImportComponentDialog.ImportComponentFromExtractedArchive(manager, newItems, newCmpDir.ToString());
            }

            if (err.IsOk)
            {
                // The project is saved only after both removal and import succeed.
                project.Save();
            }
        }
        catch (Exception ex)
        {
            err = new CyErr(ex);
        }
        finally
        {
            // Runs on every exit path, including exceptions. It clears the component customizer
            // assembly cache and restores the customizer build flag.
            CyCustomizerLoader.GetAppPlugin().ClearComponentCustomizerAssemblyCache();

            GetAppPlugin().EnableCustomizerBuild = prevent_custom_compiles;
        }

        return err;
    }

    /// <summary>
    /// This function will search for components in all projects
    /// </summary>
    /// <param name="prjPath">Absolute path to specify specific project. If null, the entire workspace is searched</param>
    static IEnumerable<CyAbsPath> LookInProjectsForComponents(CyAbsPath prjPath = null)
    {
        // Paths are returned in a fixed order: system defaults, then user defaults, then
        // kit-installed dependencies. Duplicates across these sources are kept.
        List<CyAbsPath> lPathList = new List<CyAbsPath>();

        // if explicit request, then only look there
        if (prjPath != null)
        {
            lPathList.Add(prjPath);
            return lPathList;
        }

        // The Component type flag limits each default dependency set to component projects. Each
        // returned string is converted to an absolute path before being added.
        var componentDependencySys = CyPrjMgr.GetDefaultDependencies("", CyPrjMgmtDependencySet.System, CyPrjMgmtDependencyTypeFlags.Component);
        foreach (var path in componentDependencySys)
        {
            lPathList.Add(CyAbsPath.Convert(path).Value);
        }

        var componentDependencyUser = CyPrjMgr.GetDefaultDependencies("", CyPrjMgmtDependencySet.User, CyPrjMgmtDependencyTypeFlags.Component);
        foreach (var path in componentDependencyUser)
        {
            lPathList.Add(CyAbsPath.Convert(path).Value);
        }

        var addinManager = CyAddinManager.GetAppPlugin();
        // Only the keys of KitInstalledDependencies are used, as project paths; the values are not
        // read here.
        foreach (var addinDepPath in addinManager.KitInstalledDependencies.Keys)
        {
            lPathList.Add(CyAbsPath.Convert(addinDepPath).Value);
        }
        return lPathList;
    }

    static CyErr BuildDownloadComponentCustomizer()
    {
        CyErr err;
        
        // -- open the installed components path
        var rslt = GetCurrentInstalledComponentsPath();
        err = rslt.Error;
        CyRsltOrErr<CyPrjMgmtProject> rslt1 = null;
        if (err.IsOk)
        {
            // Opens the same installed-components project that ComponentInstall writes into. A
            // failure to find or load it is returned as the error.
            rslt1 = CyPrjMgmtPrjFactory.GetAppPlugin().GetProjectInstanceFromPath(rslt.Value.ToString());
            err = rslt1.Error;
        }

        if (err.IsOk)
        {
            string targetFilePath;
            // BuildIfNeeded decides whether a build is needed. The output path it reports is
            // discarded, and only the error is returned.
            err = CyCustomizerBuilder.BuildIfNeeded(rslt1.Value as ICyComponentManager, out targetFilePath);
        }

        return err;
    }

    private bool CreateTextFileOnDisk(String canonicalName, String templateFile,
                                     ICyComponentManager manager, ICyFileContainer container,
                                     CyAutoPmNewComponentItemInfo info)
    {
      // Returns true when CreateOnDisk gives a non-null result. Only the canonical name, the
      // container and the framework are passed on.
      var result = CyPrjMgmtCommon.CreateOnDisk(canonicalName, container,
                                              DesignerFramework, null);
      return (result != null);
    }

    private bool CopyExistingTextFile(String dstCanonicalName, String srcCanonicalName,
                                      ICyComponentManager manager, ICyFileContainer container,
                                      CyAutoPmLibTplConfig config)
    {
      // Copies the source item to the destination name inside the container. Returns true when
      // CopyExistingOnDisk gives a non-null result.
      var result = CyPrjMgmtCommon.CopyExistingOnDisk(dstCanonicalName, srcCanonicalName, container, DesignerFramework);
      return (result != null);
    }

    public CyErr AddFileCreator(string extension, CreatePrjMgmtFileDelegate creationDelegate)
    {
      // The first creator registered for an extension wins. A later registration for the same key
      // is refused with an error and does not replace the first.
      if (!m_prjMgmtFileCreators.ContainsKey(extension))
      {
        m_prjMgmtFileCreators.Add(extension, creationDelegate);
        return CyErr.Ok;
      }
      else
      {
        return new CyErr("Cannot add file creator. Someone has already registered for the specified extension");
      }
    }

    public CyPrjMgmtFile CreatePrjMgmtFile(string canonicalName, CyBuildType buildType, ICyFileContainer container, out CyErr err)
    {
      // Path.GetExtension includes the leading dot, so "main.c" gives ".c". Creators must
      // therefore be registered with the dot to match. A name without an extension gives an empty
      // string.
      string ext = Path.GetExtension(canonicalName);
      if (m_prjMgmtFileCreators.ContainsKey(ext))
      {
        return m_prjMgmtFileCreators[ext](canonicalName, buildType, container, out err);  
      }
      else
      {
        // When no creator is registered, a plain CyPrjMgmtFile is built for the converted path and
        // err is always Ok.
        err = CyErr.Ok;
        var path = CyAbsPath.Convert(canonicalName).Value;
        return new CyPrjMgmtFile(path, buildType, false);
      }
    }

    #endregion Methods

    //------------------------------------*** CyPrjMgr END ***-------------------------------------

    public CyPluginInfo PluginInfo { get; private set; }

    #region New code
    /// <summary>
    /// PluginInfo must be set before this runs, because its Name and Guid form the image strip ids
    /// that every command here refers to. The order matters: strips are added first, then commands
    /// are obtained, then the InitMenu helpers build the menus, and finally handlers are bound to
    /// ids.
    /// </summary>
    void InitNewProjectMenu()
    {
      #region Setup Basic Commands
      // Register images
      CyUniqueID imageStrip1Id = new CyUniqueID(PluginInfo.Name, PluginInfo.Guid, "Command Images");
      // Each strip is registered under its own id. The integer passed when obtaining a command
      // picks an image within that strip; for example, Open Workspace uses image 2 of the command
      // strip.
      DesignerFramework.ImageStrips.Add(imageStrip1Id, CyPrjMgmtResource.CommandImages);
      CyUniqueID imageStrip2Id = new CyUniqueID(PluginInfo.Name, PluginInfo.Guid, "View Images");
      DesignerFramework.ImageStrips.Add(imageStrip2Id, CyPrjMgmtResource.ViewImages);
      CyUniqueID imageStrip3Id = new CyUniqueID(PluginInfo.Name, PluginInfo.Guid, "Prj Mgmt Images");
      DesignerFramework.ImageStrips.Add(imageStrip3Id, CyPrjMgmtResource.prj_mgmt_strip);
      // Create RegisterCommand objects
      var newProjectCmd = CyButtonCommand.Obtain(DesignerFramework, NewProjectId,
                                                     CyPrjMgmtResource.CmdTextNewProject,
                                                      0, imageStrip1Id);
      var viewWkspExplorerCmd = CyButtonCommand.Obtain(DesignerFramework, m_viewWkspExplorerCommandId,
                                                      CyPrjMgmtResource.CmdTextViewWkspExp,
                                                      0, imageStrip2Id);
      //Project open tool
      var openWkspCmd = CyButtonCommand.Obtain(DesignerFramework, OpenWkspId,
                                                     CyPrjMgmtResource.CmdTextOpenWksp,
                                                      2, imageStrip1Id);

      //Resources image
      CyUniqueID imageStripResourceId = new CyUniqueID(PluginInfo.Name, PluginInfo.Guid, "Resource Image");
      DesignerFramework.ImageStrips.Add(imageStripResourceId, CyPrjMgmtResource.ResourceImage);
      m_openDWRCmd = CyPrjButtonCommand.Obtain(DesignerFramework, m_openDWRCmdId,
                                                   String.Format(CyPrjMgmtResource.CmdTextOpenDWR, CyPrjMgmtResource.Project),
                                                    0, imageStripResourceId);

      //Do not need an EMPTY toolbar
      m_openDWRCmd.CanCustomizeCreate = false;
      // The displayed text is already formatted with the Project resource. BaseFormatText keeps
      // the unformatted template on the command as well.
      m_openDWRCmd.BaseFormatText = CyPrjMgmtResource.CmdTextOpenDWR;

      //Open DWR from context menu
      m_openDWRCtxCmd = CyButtonCommand.Obtain(DesignerFramework, OpenDWRContextCmdId,
        String.Format(CyPrjMgmtResource.CmdTextOpenDWR, CyPrjMgmtResource.Project), 
        0, imageStripResourceId);
      m_openDWRCtxCmd.CanCustomizeCreate = false;

      // These helpers run after the commands exist, because they receive them to place links in
      // the File menu and the toolbar.
      InitMenuFile(imageStrip3Id, newProjectCmd, openWkspCmd);
      InitMenuTools();
      InitMenuProject(imageStrip3Id, imageStrip1Id);
      InitMenuView(viewWkspExplorerCmd);
      InitMenuToolbar(newProjectCmd, openWkspCmd);
      InitMenuContext();

      // Register command handlers
      DesignerFramework.RegisterCommandHandler(MenuAddId, this, null);
      DesignerFramework.RegisterCommandHandler(m_menuProjectId, this, null);
      DesignerFramework.RegisterCommandHandler(NewProjectId, this,        new EventHandler<CyCommandClickedEventArgs>(NewProjectClicked));
      DesignerFramework.RegisterCommandHandler(ExampleDesignId, this,     new EventHandler<CyCommandClickedEventArgs>(ExampleDesignClicked));
      DesignerFramework.RegisterCommandHandler(m_addComponentItemCommandId, this,     new EventHandler<CyCommandClickedEventArgs>(AddComponentItemMenuClicked));
      DesignerFramework.RegisterCommandHandler(DeviceSelectorPrjMenuCommandId, this, new EventHandler<CyCommandClickedEventArgs>(DeviceSelectorFromProjectMenu));
      DesignerFramework.RegisterCommandHandler(IdeExportProjectMenuCommandId, this, new EventHandler<CyCommandClickedEventArgs>(IdeExportClicked));
      DesignerFramework.RegisterCommandHandler(IdeExportContextMenuCommandId, this, new EventHandler<CyCommandClickedEventArgs>(IdeExportClicked));
      DesignerFramework.RegisterCommandHandler(m_toolsUvInstaller, this,  new EventHandler<CyCommandClickedEventArgs>(InstallUvDriversClicked));
      DesignerFramework.RegisterCommandHandler(ToolsDatapath, this, new EventHandler<CyCommandClickedEventArgs>(DataPathConfigClicked));
      DesignerFramework.RegisterCommandHandler(DeviceSelectorContextMenuCommandId, this, new EventHandler<CyCommandClickedEventArgs>(DeviceSelectorFromContextMenu));
      DesignerFramework.RegisterCommandHandler(m_viewWkspExplorerCommandId, this,     new EventHandler<CyCommandClickedEventArgs>(ViewWkspExplorerClicked));
      DesignerFramework.RegisterCommandHandler(OpenWkspId, this,          new EventHandler<CyCommandClickedEventArgs>(OpenWkspClicked));
      DesignerFramework.RegisterCommandHandler(AddNewPrjId, this,         new EventHandler<CyCommandClickedEventArgs>(AddNewPrjClicked));
      DesignerFramework.RegisterCommandHandler(AddExistingPrjId, this,    new EventHandler<CyCommandClickedEventArgs>(AddExistingPrjClicked));
      DesignerFramework.RegisterCommandHandler(m_closeWkspId, this,       new EventHandler<CyCommandClickedEventArgs>(CloseWorkspaceClicked));
      DesignerFramework.RegisterCommandHandler(m_openDWRCmdId, this, new EventHandler<CyCommandClickedEventArgs>(OpenDWRClicked));
      DesignerFramework.RegisterCommandHandler(OpenDWRContextCmdId, this, new EventHandler<CyCommandClickedEventArgs>(OpenDWRContextClicked));
      DesignerFramework.RegisterCommandHandler(CreateWkspBundleCmdID, this, new EventHandler<CyCommandClickedEventArgs>(CreateWkspBundleClicked));
      DesignerFramework.RegisterCommandHandler(ExcludeId, this, new EventHandler<CyCommandClickedEventArgs>(ExcludeClicked));
      DesignerFramework.RegisterCommandHandler(AddNewItemId, this, new EventHandler<CyCommandClickedEventArgs>(AddNewItemClicked));
      DesignerFramework.RegisterCommandHandler(AddExistingItemId, this, new EventHandler<CyCommandClickedEventArgs>(AddExistingItemClicked));
      DesignerFramework.RegisterCommandHandler(NewFolderId, this, new EventHandler<CyCommandClickedEventArgs>(NewFolderClicked));
      DesignerFramework.RegisterCommandHandler(NewPhyFolderId, this, new EventHandler<CyCommandClickedEventArgs>(NewPhyFolderClicked));
      DesignerFramework.RegisterCommandHandler(m_showAllFilesId, this, new EventHandler<CyCommandClickedEventArgs>(ShowAllFilesClicked));
      DesignerFramework.RegisterCommandHandler(UnReLoadPrjId, this, new EventHandler<CyCommandClickedEventArgs>(UnReLoadProjectClicked));
      // Unload and reload share UnReLoadProjectClicked, just as the two IDE export ids share
      // IdeExportClicked.
      DesignerFramework.RegisterCommandHandler(UnLoadPrjId, this, new EventHandler<CyCommandClickedEventArgs>(UnReLoadProjectClicked));
      DesignerFramework.RegisterCommandHandler(SetAsActivePrjId, this, new EventHandler<CyCommandClickedEventArgs>(SetAsActiveClicked));
      DesignerFramework.RegisterCommandHandler(SetAsTopComponentId, this, new EventHandler<CyCommandClickedEventArgs>(SetAsTopComponentClicked));
      DesignerFramework.RegisterCommandHandler(ArchiveProjectId, this, new EventHandler<CyCommandClickedEventArgs>(ArchiveProjectClicked));
      DesignerFramework.RegisterCommandHandler(ProjectDependenciesProjectMenuId, this, new EventHandler<CyCommandClickedEventArgs>(ProjectDependanciesProjectMenuClicked));
      // The project menu and context menu versions of the same action have separate ids and
      // separate handlers.
      DesignerFramework.RegisterCommandHandler(ProjectDependenciesContextMenuId, this, new EventHandler<CyCommandClickedEventArgs>(ProjectDependanciesContextMenuClicked));
      DesignerFramework.RegisterCommandHandler(BuildOrderId, this, new EventHandler<CyCommandClickedEventArgs>(BuildOrderClicked));
      DesignerFramework.RegisterCommandHandler(BuildSettingsProjectMenuId, this, new EventHandler<CyCommandClickedEventArgs>(BuildSettingsFromProjectMenu));
      DesignerFramework.RegisterCommandHandler(BuildSettingsContextMenuId, this, new EventHandler<CyCommandClickedEventArgs>(BuildSettingsFromContextMenu));
      DesignerFramework.RegisterCommandHandler(PropertiesProjectMenuId, this, new EventHandler<CyCommandClickedEventArgs>(PropertiesProjectMenuClicked));
      DesignerFramework.RegisterCommandHandler(PropertiesContextMenuId, this, new EventHandler<CyCommandClickedEventArgs>(PropertiesContextMenuClicked));
      DesignerFramework.RegisterCommandHandler(RenameId, this, new EventHandler<CyCommandClickedEventArgs>(RenameClicked));
      DesignerFramework.RegisterCommandHandler(AddNewComponentItemId, this, new EventHandler<CyCommandClickedEventArgs>(AddComponentItemContextClicked));
      DesignerFramework.RegisterCommandHandler(ImportComponentId, this, new EventHandler<CyCommandClickedEventArgs>(ImportComponentClicked));
      DesignerFramework.RegisterCommandHandler(ExportNewComponentCmdId, this, new EventHandler<CyCommandClickedEventArgs>(ExportComponentToNewClicked));
      DesignerFramework.RegisterCommandHandler(ExportExistingComponentCmdId, this, new EventHandler<CyCommandClickedEventArgs>(ExportComponentToExistingClicked));
      DesignerFramework.RegisterCommandHandler(CopyToMyTemplatesContextMenuCommandId, this, new EventHandler<CyCommandClickedEventArgs>(CopyToMyTemplatesContextMenuClicked));
      DesignerFramework.RegisterCommandHandler(CopyToMyTemplatesProjectMenuCommandId, this, new EventHandler<CyCommandClickedEventArgs>(CopyToMyTemplatesMenuClicked));
      #endregion
    }

    private void InitMenuToolbar(CyButtonCommand newProjectCmd, CyButtonCommand openWkspCmd)
    {
      // Add new project, workspace/project commands link to toolbars
      var newFileIdx = DesignerFramework.StandardToolbar.CommandLinks.
                       IndexOf(CyCommandIDs.FileNew.FullName, false);
      DesignerFramework.StandardToolbar.CommandLinks.
        Insert(newFileIdx, newProjectCmd.CreateCommandLink(CyPrjMgmtResource.TooltipCreateProj));
      var openFileIdx = DesignerFramework.StandardToolbar.CommandLinks.
                       IndexOf(CyCommandIDs.FileOpen.FullName, false);
      DesignerFramework.StandardToolbar.CommandLinks.
        Insert(openFileIdx, openWkspCmd.CreateCommandLink(CyPrjMgmtResource.TooltipOpenWrkspcPrj));

      // Initialize toolbar default command links
      DesignerFramework.StandardToolbar.DefaultCommandLinks.Clear();
      // The defaults are rebuilt from a clone of the current links, after both insertions. This
      // way, resetting the toolbar keeps the project commands.
      DesignerFramework.StandardToolbar.DefaultCommandLinks.
        AddRange(DesignerFramework.StandardToolbar.CommandLinks.CloneToArray());
    }

    private void InitMenuContext()
    {
      //Do not need icons because these commands are used as children of other commands
      CyButtonCommand.Obtain(DesignerFramework, OpenFile, CyPrjMgmtResource.OpenFile);
      CyButtonCommand.Obtain(DesignerFramework, OpenFileWith, CyPrjMgmtResource.OpenFileWith);
      // Rename and the two export sub-commands are created here, but their handlers are bound in
      // InitNewProjectMenu, which calls this method before its own registrations.
      CyButtonCommand debugCmd = CyButtonCommand.Obtain(DesignerFramework, ProjectDebugId, CyPrjMgmtResource.PrjDebugCmdText);
      CyButtonCommand renameCmd = CyButtonCommand.Obtain(DesignerFramework, RenameId, CyPrjMgmtResource.RenameCmdTxt);

      //Component Item
      CyButtonCommand importCmd = CyButtonCommand.Obtain(DesignerFramework, ImportComponentItemId, CyPrjMgmtResource.CmdTextImportBlockItem);

      //Component export menus
      CyButtonCommand newComponentCmd = CyButtonCommand.Obtain(DesignerFramework, ExportNewComponentCmdId, CyPrjMgmtResource.CmdComponentExportNew);
      CyButtonCommand replaceComponentCmd = CyButtonCommand.Obtain(DesignerFramework, ExportExistingComponentCmdId, CyPrjMgmtResource.CmdComponentExportExisting);
      CyPopupButtonCommand exportComponentCmd = CyPopupButtonCommand.Obtain(DesignerFramework, ExportComponentCmdId, CyPrjMgmtResource.CmdComponentExport);
      // The popup link starts a new group and holds two children: export as new and export to
      // existing. The popup's DefaultCommandLinks gets a clone of them so its default layout
      // matches.
      BarPopupButtonLink exportComponentLink = new BarPopupButtonLink(exportComponentCmd) { BeginAGroup = true };
      exportComponentLink.CommandLinks.AddRange(new BarCommandLink[] { newComponentCmd.CreateCommandLink(),
                                                          replaceComponentCmd.CreateCommandLink() });
      exportComponentCmd.DefaultCommandLinks.AddRange(exportComponentLink.CommandLinks.CloneToArray());

      // Antipasto #387: Make the F2/Rename shortcut available and operational in the context menu as well
      renameCmd.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.None, Keys.F2));

      // -- handlers
      DesignerFramework.RegisterCommandHandler(OpenFile, this,       new EventHandler<CyCommandClickedEventArgs>(OpenFileClicked));
      DesignerFramework.RegisterCommandHandler(OpenFileWith, this,   new EventHandler<CyCommandClickedEventArgs>(OpenFileWithClicked));
      DesignerFramework.RegisterCommandHandler(ProjectDebugId, this, new EventHandler<CyCommandClickedEventArgs>(DebugProjectClicked));
      // The export popup is registered with no click handler; only its two children act.
      DesignerFramework.RegisterCommandHandler(ExportComponentCmdId, this, null);
    }

    #endregion
  }

}
