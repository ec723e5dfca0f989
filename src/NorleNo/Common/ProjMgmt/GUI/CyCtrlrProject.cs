/*
 * Supplies the project-level behaviour of the project tree: property bags, drag-and-drop
 * acceptance, file dialog filters, tree nodes, context menus and deletion. GetPropBag and
 * ExportPropBag both fill the bag through PopulatePropBag. ImportPropBag reads the
 * generate-description-files flag back under the same key, so one constant links the two
 * directions. GetCtrlContextMenu picks SourceMenu or ComponentMenu by view mode, and each builds a
 * fresh list of command links from commands looked up on the framework. Subclasses can override
 * CreateNode(item) to change the node type and can post-process the menu returned here.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.Library;
using System.Diagnostics;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public abstract class CyCtrlrProject: CyCtrlr
    {
        /// <summary>
        /// Key under which the generate-description-files property is stored. PopulatePropBag
        /// writes it and ImportPropBag reads it back, so both must use this constant or the import
        /// lookup misses the property.
        /// </summary>
        private const string GENERATE_DESC_FILES_INSEN_NAME = "GenerateDescFiles";
        /// <summary>
        /// The item must be a CyPrjMgmtProject. The cast uses "as", so any other item type reaches
        /// PopulatePropBag as null and fails on the first member access.
        /// </summary>
        public override CyPropBag GetPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            CyPropBag propertyBag = base.GetPropBag(item, mode);
            PopulatePropBag(propertyBag, item as CyPrjMgmtProject);
            
            return propertyBag;
        }

        public override CyPropBag ExportPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            CyPropBag propertyBag = base.ExportPropBag(item, mode);
            // Export adds the same four properties as GetPropBag, so an exported bag carries the
            // flag that ImportPropBag expects.
            PopulatePropBag(propertyBag, item as CyPrjMgmtProject);
           
            return propertyBag;
        }

        /// <summary>
        /// Adds four properties, all on the general page: the project's display name, its virtual
        /// name as full path, a dependencies entry, and the description-files flag.
        /// </summary>
        private static void PopulatePropBag(CyPropBag bag, CyPrjMgmtProject project)
        {
            CyPropDescriptor  nameDesc = new CyPropDescriptor(CyPrjMgmtResource.Name,
                                                project.DisplayName,
                                                CyPrjMgmtResource.NameDesc,
                                                CyPrjMgmtResource.GeneralPageName,
                                                CyPrjMgmtResource.Name, true);
            bag.AddProp(nameDesc);

            CyPropDescriptor pathDesc = new CyPropDescriptor(CyPrjMgmtResource.FullPath,
                                                project.VirtualName,
                                                CyPrjMgmtResource.FullPathDesc,
                                                CyPrjMgmtResource.GeneralPageName,
                                                CyPrjMgmtResource.FullPath, true);
            bag.AddProp(pathDesc);

            // The dependencies property is shown through CyEmptyStringTypeConverter and marked
            // read-only after creation. Edits are reached through the CyProjDepDialogEditor built
            // for this project.
            CyPropDescriptor depsDesc =
                new CyDepsPropDesc(typeof(CyDependenciesDialog), CyPrjMgmtResource.ProjectDeps, string.Empty,
                    CyPrjMgmtResource.ProjectDepsDesc, CyPrjMgmtResource.GeneralPageName,
                                        new CyProjDepDialogEditor(project),  new CyEmptyStringTypeConverter(), 
                                        CyPrjMgmtResource.ProjectDeps);
            depsDesc.SetReadOnly(true);
            bag.AddProp(depsDesc);

            CyPropDescriptor descFilesDesc =
                new CyPropDescriptor(CyPrjMgmtResource.GenerateDescFilesPropName, false,
                    CyPrjMgmtResource.GenerateDescFilesDesc, CyPrjMgmtResource.GeneralPageName,
                    GENERATE_DESC_FILES_INSEN_NAME, false);
            // The descriptor is constructed with false as its value and then given the project's
            // actual flag, so the bag shows the current setting rather than that default.
            descFilesDesc.SetValue(descFilesDesc, project.GenerateDescriptionFiles);
            bag.AddProp(descFilesDesc);
        }

        public override void ImportPropBag(CyPrjMgmtItem item, CyPropBag bag)
        {
            // The direct cast throws InvalidCastException for any item that is not a
            // CyPrjMgmtProject. The lookup and unboxing below need the bag to hold a bool under
            // GENERATE_DESC_FILES_INSEN_NAME, as the bags from GetPropBag and ExportPropBag do.
            CyPrjMgmtProject project = (CyPrjMgmtProject)item;
            bool genDescFiles = (bool)bag[GENERATE_DESC_FILES_INSEN_NAME].GetValue(null);
            project.SetGenerateDescriptionFiles(genDescFiles);
            
            base.ImportPropBag(item, bag);
        }

        public override bool CanAdopt(CyPrjMgmtItem parentItem, string filename)
        {
            // Adoption by file name is not restricted at this level: every file name is accepted
            // for any parent.
            return true;
        }

        public override bool CanAdopt(CyPrjMgmtItem destinationItem, CyPrjMgmtItem movingItem)
        {
            // Files are refused when their extension maps to a component representation type, or
            // when their current parent is a physical folder whose display name matches the API or
            // customizer folder name. A physical folder named like the customizer folder is
            // refused as well. The folder checks read movingItem.Parent, the item's present
            // location, not destinationItem. Everything else falls through to the base rule, so
            // these checks can only narrow what the base allows.
            if (movingItem is CyPrjMgmtFile)
            {
                // Get file extension
                string ext = Path.GetExtension(movingItem.VirtualName);

                // Reject files that have a component representation type
                CyComponentRepTypeEnums repType = CyComponentRepTypeInfo.GetRepType(ext);
                // Any value other than NONE stops the move here, before the folder checks run.
                if (repType != CyComponentRepTypeEnums.NONE)
                {
                    return false;
                }

                // Prevent manually moving files to the Api folder
                if (movingItem.Parent is CyPrjMgmtPhyFolder && CyBasic.StringEqual(movingItem.Parent.DisplayName, CyPrjMgmtResource.Api))
                {
                    return false;
                }

                // Prevent manually moving files to the Customizer folder
                if (movingItem.Parent is CyPrjMgmtPhyFolder && CyBasic.StringEqual(movingItem.Parent.DisplayName, CyPrjMgmtResource.CustomizerFolderName))
                {
                    return false;
                }
            }
            else if (movingItem is CyPrjMgmtPhyFolder && CyBasic.StringEqual(movingItem.DisplayName, CyPrjMgmtResource.CustomizerFolderName) )
            {
                return false;
            }

            return base.CanAdopt(destinationItem, movingItem);
        }

        /// <summary>
        /// Open file filter for this controller
        /// </summary>
        /// <value>The open file filter.</value>
        public override string Filter
        {
            get
            {
                // Builds a two-entry map from label to extensions: the project files label with
                // every extension the app plugin has registered, and the all-files label with the
                // single wildcard .*. CyBasic.CreateFilter turns the map into the filter string.
                // The map is rebuilt on each get, so the current registered extensions are read
                // every time.
                Dictionary<string, IEnumerable<string>> filter = new Dictionary<string, IEnumerable<string>>();
                IEnumerable<string> extensions = CyPrjMgr.GetAppPlugin().RegisteredExtensions;
                filter.Add(CyPrjMgmtResource.ProjectFiles, extensions);
                List<string> all = new List<string>();
                all.Add(".*");
                filter.Add(CyPrjMgmtResource.AllFiles, all);
                string result = CyBasic.CreateFilter(filter);
                return result;
            }
        }

        public override string AddExistingFilter
        {
            // Adding existing items uses the same filter as opening files, so both dialogs offer
            // the same choices.
            get { return Filter; }
        }

        /// <summary>
        /// The item must be a CyPrjMgmtProject with a parent workspace, or the lookups below throw.
        /// Only the workspace's current project gets a bold font; a new Font is built from baseFont
        /// on each call.
        /// </summary>
        public override CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item, CyWrkspcViewMode mode, Font baseFont)
        {
            // Calls the protected virtual overload, so a subclass that overrides it changes the
            // node type while keeping the bold current-project rule below.
            CyPrjMgmtTreeNode node = CreateNode(item);
            CyPrjMgmtProject project = item as CyPrjMgmtProject;
            CyPrjMgmtWrkspc wrkspace = project.ParentWrkspc;
            // Reference comparison: only the exact project object held as the workspace's current
            // project qualifies.
            if (wrkspace.CurrentProject == project)
            {
                node.NodeFont = new Font(baseFont, FontStyle.Bold);
            }
            return node;
        }

        protected virtual CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item)
        {
            return new CyTreeProjectNode(item);
        }

        public override CyPopupMenu GetCtrlContextMenu(WellaTo framework, CyPrjMgmtItem item, 
            CyWrkspcViewMode mode)
        {
            // The menu ID is fixed, so every call creates a new CyPopupMenu under the same unique
            // ID and then fills it according to the mode.
            Guid menuGuid = new Guid("{3BC9DA2F-5B10-467b-986C-A553A4E9EE33}");
            CyUniqueID id = new CyUniqueID("Project", menuGuid, "Project Context Menu");
            CyPopupMenu menu = new CyPopupMenu(framework, id);
            switch (mode)
            {
                // Output and Datasheet get the same menu as Source.
                case CyWrkspcViewMode.Source:
                case CyWrkspcViewMode.Output:
                case CyWrkspcViewMode.Datasheet:
                    menu = SourceMenu(framework, menu, item);
                    break;
                case CyWrkspcViewMode.Components:
                    menu = ComponentMenu(framework, menu, item);
                    break;
                // Any other mode is reported through Trace.Fail, and the menu is returned with no
                // links.
                default:
                    Trace.Fail("Mode not supported");
                    break;
            }

            return menu;
        }

        /// <summary>
        /// The context menu setup in component mode, where only component specific
        /// actions a shown along with a few common to source mode.
        /// </summary>
        /// <param name="framework"></param>
        /// <param name="menu"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private static CyPopupMenu ComponentMenu(WellaTo framework, CyPopupMenu menu, CyPrjMgmtItem item)
        {
            // Each command is looked up on the framework by ID and cast with as. The add-component
            // command is fetched with Obtain and its resource text instead.
            CyButtonCommand buildCmd = framework.GetCommand(CyPrjMgr.BuildPrjContextCmdId) as CyButtonCommand;
            CyButtonCommand rebuildCmd = framework.GetCommand(CyPrjMgr.RebuildPrjContextCmdId) as CyButtonCommand;
            CyButtonCommand cleanCmd = framework.GetCommand(CyPrjMgr.CleanPrjContextCmdId) as CyButtonCommand;
            CyButtonCommand activePrjCmd = framework.GetCommand(CyPrjMgr.SetAsActivePrjId) as CyButtonCommand;
            CyButtonCommand copyCmd = framework.GetCommand(CyCommandIDs.EditCopy) as CyButtonCommand;
            CyButtonCommand pasteCmd = framework.GetCommand(CyCommandIDs.EditPaste) as CyButtonCommand;
            CyExcludeButtonCommand excludeCmd = framework.GetCommand(CyPrjMgr.ExcludeId) as CyExcludeButtonCommand;
            CyButtonCommand renameCmd = framework.GetCommand(CyPrjMgr.RenameId) as CyButtonCommand;
            CyButtonCommand addComponentCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.LaunchCtxCutCmdId,
                CyPrjMgmtResource.CmdTextComponentUpdateTool);
            CyButtonCommand unLoadPrjCmd = framework.GetCommand(CyPrjMgr.UnLoadPrjId) as CyButtonCommand;

            CyButtonCommand buildSettingsCmd = framework.GetCommand(CyPrjMgr.BuildSettingsContextMenuId) as CyButtonCommand;
            CyButtonCommand projPropsCmd = framework.GetCommand(CyPrjMgr.PropertiesContextMenuId) as CyButtonCommand;
            CyButtonCommand depsCmd = framework.GetCommand(CyPrjMgr.ProjectDependenciesContextMenuId) as CyButtonCommand;
            CyButtonCommand buildOrderCmd = framework.GetCommand(CyPrjMgr.BuildOrderId) as CyButtonCommand;
            CyButtonCommand archiveProjCmd = framework.GetCommand(CyPrjMgr.ArchiveProjectId) as CyButtonCommand;

            // The build, rebuild and clean links get text formatted with the project's display
            // name, so the menu names the project they act on.
            BarCommandLink buildlink = buildCmd.CreateCommandLink(true);
            buildlink.Text = string.Format(CyPrjMgmtResource.CmdTextBuildPrj, item.DisplayName);

            BarCommandLink rebuildlink = rebuildCmd.CreateCommandLink();
            rebuildlink.Text = string.Format(CyPrjMgmtResource.CmdTextRebuildPrj, item.DisplayName);

            BarCommandLink cleanlink = cleanCmd.CreateCommandLink();
            cleanlink.Text = string.Format(CyPrjMgmtResource.CmdTextCleanPrj, item.DisplayName);

            // Link order here is the on-screen order. Set-as-active comes first, though the
            // subclass finds it by command ID rather than by position. Unlike SourceMenu, this
            // menu has no Add submenu, IDE export or template entry, and the add-component link
            // sits right after set-as-active.
            menu.CommandLinks.AddRange(new[]
                                              {
                                                  activePrjCmd.CreateCommandLink(), 
                                                  addComponentCmd.CreateCommandLink(true),
                                                  buildlink, 
                                                  cleanlink,
                                                  rebuildlink, 
                                                  copyCmd.CreateCommandLink(true), 
                                                  pasteCmd.CreateCommandLink(), 
                                                  ((CyButtonCommand)framework.GetCommand(CyCommandIDs.FileSaveAs)).CreateCommandLink(),
                                                  excludeCmd.CreateCommandLink(CyPrjMgmtResource.CmdTextRemove), 
                                                  renameCmd.CreateCommandLink(), 
                                                  unLoadPrjCmd.CreateCommandLink(true),
                                                  depsCmd.CreateCommandLink(true),
                                                  buildOrderCmd.CreateCommandLink(),
                                                  archiveProjCmd.CreateCommandLink(true),
                                                  buildSettingsCmd.CreateCommandLink(true), 
                                                  projPropsCmd.CreateCommandLink()
                                              });

            return menu;
        }

        /// <summary>
        /// The context menu setup in source mode.
        /// </summary>
        /// <param name="framework"></param>
        /// <param name="menu"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private CyPopupMenu SourceMenu(WellaTo framework, CyPopupMenu menu, CyPrjMgmtItem item)
        {
            // Looks up the same commands as ComponentMenu plus IDE export, copy-to-templates, new
            // folder, and the add-new and add-existing item commands.
            CyButtonCommand buildCmd = framework.GetCommand(CyPrjMgr.BuildPrjContextCmdId) as CyButtonCommand;
            CyButtonCommand rebuildCmd = framework.GetCommand(CyPrjMgr.RebuildPrjContextCmdId) as CyButtonCommand;
            CyButtonCommand cleanCmd = framework.GetCommand(CyPrjMgr.CleanPrjContextCmdId) as CyButtonCommand;
            CyButtonCommand activePrjCmd = framework.GetCommand(CyPrjMgr.SetAsActivePrjId) as CyButtonCommand;
            CyButtonCommand copyCmd = framework.GetCommand(CyCommandIDs.EditCopy) as CyButtonCommand;
            CyButtonCommand pasteCmd = framework.GetCommand(CyCommandIDs.EditPaste) as CyButtonCommand;
            CyExcludeButtonCommand excludeCmd = framework.GetCommand(CyPrjMgr.ExcludeId) as CyExcludeButtonCommand;
            CyButtonCommand renameCmd = framework.GetCommand(CyPrjMgr.RenameId) as CyButtonCommand;
            CyButtonCommand addComponentCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.LaunchCtxCutCmdId, 
                                                CyPrjMgmtResource.CmdTextComponentUpdateTool);
            CyButtonCommand unLoadPrjCmd = framework.GetCommand(CyPrjMgr.UnLoadPrjId) as CyButtonCommand;

            CyButtonCommand buildSettingsCmd = framework.GetCommand(CyPrjMgr.BuildSettingsContextMenuId) as CyButtonCommand;
            CyButtonCommand projPropsCmd = framework.GetCommand(CyPrjMgr.PropertiesContextMenuId) as CyButtonCommand;
            CyButtonCommand depsCmd = framework.GetCommand(CyPrjMgr.ProjectDependenciesContextMenuId) as CyButtonCommand;
            CyButtonCommand buildOrderCmd = framework.GetCommand(CyPrjMgr.BuildOrderId) as CyButtonCommand;
            CyButtonCommand ideExportCmd = framework.GetCommand(CyPrjMgr.IdeExportContextMenuCommandId) as CyButtonCommand;
            CyButtonCommand archiveProjCmd = framework.GetCommand(CyPrjMgr.ArchiveProjectId) as CyButtonCommand;
            CyButtonCommand myTemplateCmd = framework.GetCommand(CyPrjMgr.CopyToMyTemplatesContextMenuCommandId) as CyButtonCommand;

            CyButtonCommand newFolderCmd = framework.GetCommand(CyPrjMgr.NewFolderId) as CyButtonCommand;

            CyButtonCommand newFileCmd = framework.GetCommand(CyPrjMgr.AddNewItemId) as CyButtonCommand;
            CyButtonCommand existingFileCmd = framework.GetCommand(CyPrjMgr.AddExistingItemId) as CyButtonCommand;

            // add new menu
            BarPopupButtonLink addMenu = new BarPopupButtonLink(framework.GetCommand(CyPrjMgr.MenuAddId)
                as BarPopupButtonCommand);
            addMenu.CommandLinks.AddRange(new[]
                                              {
                                                  newFileCmd.CreateCommandLink(), 
                                                  existingFileCmd.CreateCommandLink(),
                                                  newFolderCmd.CreateCommandLink()
                                              });
            addMenu.BeginAGroup = true;

            BarCommandLink buildlink = buildCmd.CreateCommandLink(true);
            buildlink.Text = string.Format(CyPrjMgmtResource.CmdTextBuildPrj, item.DisplayName);

            BarCommandLink rebuildlink = rebuildCmd.CreateCommandLink();
            rebuildlink.Text = string.Format(CyPrjMgmtResource.CmdTextRebuildPrj, item.DisplayName);

            BarCommandLink cleanlink = cleanCmd.CreateCommandLink();
            cleanlink.Text = string.Format(CyPrjMgmtResource.CmdTextCleanPrj, item.DisplayName);
            

            // The IDE export and copy-to-templates links also carry the project's name in their
            // text.
            BarCommandLink ideExportLink = ideExportCmd.CreateCommandLink();
            ideExportLink.Text = string.Format(CyPrjMgmtResource.CmdTextIdeExport, item.DisplayName);

            BarCommandLink myTemplateLink = myTemplateCmd.CreateCommandLink();
            myTemplateLink.Text = string.Format(CyPrjMgmtResource.CmdTextCopyToMyTemplates, item.DisplayName);

            // In this order the add-component link follows the build group. The IDE export and
            // template links sit just before build settings and properties.
            menu.CommandLinks.AddRange(new[]
                                              {
                                                  activePrjCmd.CreateCommandLink(),
                                                  addMenu,
                                                  buildlink, 
                                                  cleanlink,
                                                  rebuildlink,  
                                                  addComponentCmd.CreateCommandLink(true),
                                                  copyCmd.CreateCommandLink(true), 
                                                  pasteCmd.CreateCommandLink(), 
                                                  ((CyButtonCommand)framework.GetCommand(CyCommandIDs.FileSaveAs)).CreateCommandLink(),
                                                  excludeCmd.CreateCommandLink(CyPrjMgmtResource.CmdTextRemove), 
                                                  renameCmd.CreateCommandLink(), 
                                                  unLoadPrjCmd.CreateCommandLink(true),
                                                  depsCmd.CreateCommandLink(true),
                                                  buildOrderCmd.CreateCommandLink(),
                                                  archiveProjCmd.CreateCommandLink(true),
                                                  ideExportLink,
                                                  myTemplateLink,
                                                  buildSettingsCmd.CreateCommandLink(true), 
                                                  projPropsCmd.CreateCommandLink()
                                              });

            return menu;
        }

        public override bool IsValid(CyCommandID commandId)
        {
            // This controller reports no command ID as valid.
            return false;
        }

        public override CyStsMsgDisp.CyDialogResult DeleteItem(CyPrjMgmtItem item)
        {
            // Deletion goes by the item's display name through prj, reporting through the current
            // message manager. The dialog result from that call is returned unchanged.
            return prj.DeleteProject(CyApp.CurrentMsgMgr, item.DisplayName);
        }
    }
}
