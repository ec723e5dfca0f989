/*
 * Supplies the project-manager behaviour for workspace folders: which files and items a folder may
 * take, the file-dialog filter, the tree node it shows as, its right-click menu and how it is
 * deleted. One shared controller is fetched from the current application's data repository through
 * Instance. The context menu depends on the workspace view mode: Source and Components each get
 * their own command list, and any other mode gets no menu. Both menu builders fetch commands from
 * the framework and link them into the same popup menu object they are given.
 */
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    #region CyCtrlrWrkSpcFolder  Class

    /// <summary>
    /// Represents a Controller Class responsible for the command behavior of the workspace folders
    /// </summary>
    internal class CyCtrlrWrkSpcFolder : CyCtrlr
    {
        /// <summary>
        /// Controller name
        /// </summary>
        const string CONTROLLER = "C330B3D0-3C07-4f9f-AE5E-9FFDDDA433D7";

        public static CyCtrlrWrkSpcFolder Instance
        {
            get
            {
                // The lambda is the only place in this file where a controller is built, and it is
                // passed to the repository together with the key.
                return CyApp.GetCurrentApp().GetFromDataRepository(CONTROLLER, () => new CyCtrlrWrkSpcFolder());
            }
        }

        /// <summary>
        /// Every file name is accepted under every parent, so adding by file name is never refused
        /// here.
        /// </summary>
        public override bool CanAdopt(CyPrjMgmtItem parentItem, string filename)
        {
            return true;
        }

        /// <summary>
        /// Moving items is stricter than adding by file name: some files are refused before the
        /// base rules are checked.
        /// </summary>
        public override bool CanAdopt(CyPrjMgmtItem destinationItem, CyPrjMgmtItem movingItem)
        {
            // Only files are checked by extension; folders and other item kinds go straight to the
            // base check.
            if (movingItem is CyPrjMgmtFile)
            {
                string fileExt = System.IO.Path.GetExtension(movingItem.VirtualName);

                // A file whose extension maps to any component representation type other than NONE
                // is refused, whatever the base class would say. A file whose extension maps to
                // NONE falls through to the base check.
                if (Library.CyComponentRepTypeInfo.GetRepType(fileExt) != Library.CyComponentRepTypeEnums.NONE)
                    return false;
            }
            return base.CanAdopt(destinationItem, movingItem);
        }

        #region CyCtrlr Members

        public override string Filter
        {
            // The filter is rebuilt on every read, so it always reflects the extensions the plugin
            // has registered at that moment.
            get
            {
                Dictionary<string, IEnumerable<string>> filtersText = new Dictionary<string, IEnumerable<string>>();
                var selectionArray = CyPrjMgr.GetAppPlugin().RegisteredExtensions;
                // Project files are listed under the plugin's registered extensions, and the
                // second entry adds a catch-all ".*" pattern.
                filtersText.Add(CyPrjMgmtResource.ProjectFiles, selectionArray);
                filtersText.Add(CyPrjMgmtResource.AllFiles, new List<string> { ".*" });

                string filter = CyBasic.CreateFilter(filtersText);
                return filter;
            }
        }

        public override string AddExistingFilter
        {
            // Adding existing files uses exactly the same filter as Filter.
            get { return Filter; }
        }

        /// <summary>
        /// The view mode and font are not used, so a workspace folder shows as the same folder node
        /// in every view.
        /// </summary>
        public override CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item, CyWrkspcViewMode mode, Font baseFont)
        {
            CyPrjMgmtTreeNode tn = new CyTreeFolderNode(item);

            return tn;
        }

        public override CyPopupMenu GetCtrlContextMenu(
            WellaTo framework, CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            // Each call builds a new menu object with the same fixed menu ID.
            CyUniqueID menuID = new CyUniqueID("workspace folder", new System.Guid("{AD005CCB-3201-47e9-94E6-FD119B6D1680}"),
                                               "workspace folder popup menu");
            CyPopupMenu menu = new CyPopupMenu(framework, menuID);

            switch (mode)
            {
                case CyWrkspcViewMode.Source:
                    menu = SoureMenu(framework, menu);
                    break;
                case CyWrkspcViewMode.Components:
                    menu = ComponentMenu(framework, menu);
                    break;
                // For any mode other than Source or Components the menu is null, so callers must
                // be ready for no context menu.
                default:
                    menu = null;
                    break;
            }

            return menu;
        }

        /// <summary>
        /// Builds the Components-view menu: an Add popup with new project, existing project and new
        /// workspace folder, then the edit, exclude, rename, build-settings and properties
        /// commands. Each command ID must resolve to the type it is cast to, because the results
        /// are used without a null check.
        /// </summary>
        private CyPopupMenu ComponentMenu(WellaTo framework, CyPopupMenu menu)
        {
            var cutCmd = framework.GetCommand(CyCommandIDs.EditCut) as CyButtonCommand;
            var copyCmd = framework.GetCommand(CyCommandIDs.EditCopy) as CyButtonCommand;
            var pasteCmd = framework.GetCommand(CyCommandIDs.EditPaste) as CyButtonCommand;
            var deleteCmd = framework.GetCommand(CyCommandIDs.EditDelete) as CyButtonCommand;
            var excludeCmd = framework.GetCommand(CyPrjMgr.ExcludeId) as CyExcludeButtonCommand;
            var renameCmd = framework.GetCommand(CyPrjMgr.RenameId) as CyButtonCommand;
            var buildSettingsCmd = framework.GetCommand(CyPrjMgr.BuildSettingsContextMenuId) as CyButtonCommand;
            var propertiesCmd = framework.GetCommand(CyPrjMgr.PropertiesContextMenuId) as CyButtonCommand;

            var addNewPrjCmd = framework.GetCommand(CyPrjMgr.AddNewPrjId) as CyButtonCommand;
            var addExistingPrjCmd = framework.GetCommand(CyPrjMgr.AddExistingPrjId) as CyButtonCommand;
            var newFolderCmd = framework.GetCommand(CyPrjMgr.NewFolderId) as CyButtonCommand;

            var menuAddLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink
                (framework.GetCommand(CyPrjMgr.MenuAddId) as ActiproSoftware.UIStudio.Bar.BarPopupButtonCommand);

            // The new-folder link is given the workspace-folder text in place of the command's
            // default text.
            menuAddLink.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
                addNewPrjCmd.CreateCommandLink(),
                addExistingPrjCmd.CreateCommandLink(),
                newFolderCmd.CreateCommandLink(true, CyPrjMgmtResource.CmdTextNewWrkspcFolder)
            });

            // Links appear in the order of this array, with the Add popup first.
            menu.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
                menuAddLink,
                cutCmd.CreateCommandLink(true),
                copyCmd.CreateCommandLink(),
                pasteCmd.CreateCommandLink(),
                deleteCmd.CreateCommandLink(),
                excludeCmd.CreateCommandLink(),
                renameCmd.CreateCommandLink(),
                buildSettingsCmd.CreateCommandLink(true),
                propertiesCmd.CreateCommandLink()
                });

            return menu;
        }

        /// <summary>
        /// Builds the Source-view menu. It matches the Components menu except that its Add popup
        /// also offers adding a new item and an existing item, placed between the project entries
        /// and the new-folder entry.
        /// </summary>
        private CyPopupMenu SoureMenu(WellaTo framework, CyPopupMenu menu)
        {
            var cutCmd = framework.GetCommand(CyCommandIDs.EditCut) as CyButtonCommand;
            var copyCmd = framework.GetCommand(CyCommandIDs.EditCopy) as CyButtonCommand;
            var pasteCmd = framework.GetCommand(CyCommandIDs.EditPaste) as CyButtonCommand;
            var deleteCmd = framework.GetCommand(CyCommandIDs.EditDelete) as CyButtonCommand;
            var excludeCmd = framework.GetCommand(CyPrjMgr.ExcludeId) as CyExcludeButtonCommand;
            var renameCmd = framework.GetCommand(CyPrjMgr.RenameId) as CyButtonCommand;
            var buildSettingsCmd = framework.GetCommand(CyPrjMgr.BuildSettingsContextMenuId) as CyButtonCommand;
            var propertiesCmd = framework.GetCommand(CyPrjMgr.PropertiesContextMenuId) as CyButtonCommand;

            var addNewPrjCmd = framework.GetCommand(CyPrjMgr.AddNewPrjId) as CyButtonCommand;
            var addExistingPrjCmd = framework.GetCommand(CyPrjMgr.AddExistingPrjId) as CyButtonCommand;
            var addNewItemCmd = framework.GetCommand(CyPrjMgr.AddNewItemId) as CyButtonCommand;
            var addExistingItemCmd = framework.GetCommand(CyPrjMgr.AddExistingItemId) as CyButtonCommand;
            var newFolderCmd = framework.GetCommand(CyPrjMgr.NewFolderId) as CyButtonCommand;

            var menuAddLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink
                (framework.GetCommand(CyPrjMgr.MenuAddId) as ActiproSoftware.UIStudio.Bar.BarPopupButtonCommand);

            menuAddLink.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
                addNewPrjCmd.CreateCommandLink(),
                addExistingPrjCmd.CreateCommandLink(),
                addNewItemCmd.CreateCommandLink(true),
                addExistingItemCmd.CreateCommandLink(),
                newFolderCmd.CreateCommandLink(true, CyPrjMgmtResource.CmdTextNewWrkspcFolder)
            });

            menu.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] {
                menuAddLink,
                cutCmd.CreateCommandLink(true),
                copyCmd.CreateCommandLink(),
                pasteCmd.CreateCommandLink(),
                deleteCmd.CreateCommandLink(),
                excludeCmd.CreateCommandLink(),
                renameCmd.CreateCommandLink(),
                buildSettingsCmd.CreateCommandLink(true),
                propertiesCmd.CreateCommandLink()
                });

            return menu;
        }
        
        /// <summary>
        /// Returns false for every command ID, whatever the command is.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            return false;
        }

        public override CyStsMsgDisp.CyDialogResult DeleteItem(
            CyPrjMgmtItem item)
        {
            // The folder is deleted by its display name, not by the item object. The current
            // message manager is passed so the project can report to the user, and its dialog
            // result is returned unchanged.
            return prj.DeleteFolder(CyApp.CurrentMsgMgr, item.DisplayName);
        }

        #endregion
    }

    #endregion
}
