using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// The controller for a folder object.
    /// </summary>
    class CyCtrlrFolder : CyCtrlr
    {
        #region Members and Constants

        private const string NO_FILTER = "All";
        
        private const string CONTROLLER = "A00D1B6D-AC09-457b-AD03-593765C52916";

        /// <summary>
        /// The folder whose properties are currently being edited.
        /// </summary>
        private CyPrjMgmtFolder m_curFolder;

        /// <summary>
        /// Cached represented of the Filter field.
        /// </summary>
        private CyPropDescriptor m_filterDesc;

        /// <summary>
        /// Descriptor for the Core setting.
        /// </summary>
        private CyPropDescriptor m_coreTypeDesc;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the singleton instance of the controller.
        /// </summary>
        public static CyCtrlrFolder Instance
        {
            get
            {
                // One instance per application: the repository is keyed by CONTROLLER, and the
                // factory runs only when that key has no entry yet. Every folder item therefore
                // shares this object and its m_curFolder state.
                CyCtrlrFolder singleton = CyApp.GetCurrentApp().GetFromDataRepository<CyCtrlrFolder>(CONTROLLER, () => { return new CyCtrlrFolder(); });

                return singleton;
            }
        }

        #endregion

        #region Instance Methods

        #region Business Rules
        /// <summary>
        /// Determines if the <paramref name="item"/> has an ancestor generated source folder.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool GenSourceIsAncestor(CyPrjMgmtItem item)
        {
            //Walk the parents of the moving item looking for the generated source container.
            string DirName = CyPrjMgmtResource.GeneratedFilesDirName;
            // Looks up a folder named like the generated-files directory from this item. A match
            // makes the item count as inside generated source, which the callers treat as
            // read-only for adding and renaming.
            CyPrjMgmtItem potentialParent = item.LookUp<CyPrjMgmtFolder>(DirName);

            if (potentialParent != null)  //The selected node has a parent that is the generated source container.
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if a source file <paramref name="filename"/> can be adopted by the <paramref name="parentItem"/> tree node.
        /// </summary>
        /// <param name="parentItem"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public override bool CanAdopt(CyPrjMgmtItem parentItem, string filename)
        {
            //We cannot adopt a new item if the parent resides in the generated source container.
            if (GenSourceIsAncestor(parentItem))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines if the item can be renamed to <paramref name="newName"/>
        /// </summary>
        /// <param name="item">the item being renamed</param>
        /// <param name="newName">the new name to consider</param>
        /// <returns>true if the new name is ok</returns>
        public override bool CanBeRenamedTo(CyPrjMgmtItem item, string newName, out string msg)
        {
            // Items under generated source are rejected with an empty message, so callers get
            // false and no text to show.
            if (GenSourceIsAncestor(item))
            {
                msg = string.Empty;
                return false;
            }

            return base.CanBeRenamedTo(item, newName, out msg);
        }
        #endregion

        #region GUI

        /// <summary>
        /// Gets the filter to use with an open file dialog actions associated
        /// with this item type.
        /// </summary>
        /// <value>file dialog filter shall be string in the following format user display<bar>*.file extensions<bar>...</value>
        public override string Filter
        {
            get
            {
                //Create a dictionary of our filter categories
                System.Collections.Generic.Dictionary<string, System.Collections.Generic.IEnumerable<string>> dictionary = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IEnumerable<string>>();
                // The folder's own category is added only when it has at least one pattern, so no
                // empty entry appears in the dialog. Category order is: the folder's own, then
                // registered project extensions, then the ".*" catch-all.
                if(m_curFolder.Filters.Count>0)
                    dictionary.Add(m_curFolder.DisplayName, m_curFolder.Filters);
                System.Collections.Generic.IEnumerable<string> el = CyPrjMgr.GetAppPlugin().RegisteredExtensions;
                dictionary.Add(CyPrjMgmtResource.ProjectFiles,el);
                System.Collections.Generic.List<string> extensions = new System.Collections.Generic.List<string>();
                extensions.Add(".*");
                dictionary.Add(CyPrjMgmtResource.AllFiles, extensions);
                
                //Call the shared CreateFilter
                string result = CyBasic.CreateFilter(dictionary);
                
                return result;
            }
        }

        /// <summary>
        /// Gets the filter to use with the add existing item dialog.
        /// </summary>
        public override string AddExistingFilter
        {
            get
            {
                return Filter;
            }
        }

        /// <summary>
        /// Creates the controller's tree view node.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="mode"></param>
        /// <param name="baseFont"></param>
        /// <returns></returns>
        public override CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item, CyWrkspcViewMode mode, Font baseFont)
        {
            CyTreeFolderNode node = new CyTreeFolderNode(item);
            return node;
        }

        /// <summary>
        /// Gets the context menu for the folder item.
        /// </summary>
        /// <returns>a popup menu with options for the item</returns>
        public override CyPopupMenu GetCtrlContextMenu(WellaTo framework,
                                                  CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            var guid = new System.Guid("{5AC6E4CB-3648-48aa-9924-0CBAA6B29756}");
            var menuId = new CyUniqueID("folder", guid, "folder popup menu");
            CyPopupMenu menu = new CyPopupMenu(framework, menuId);

            // Output mode has no folder menu. Any mode not listed also returns null, so callers
            // must handle a missing menu.
            switch (mode)
            {
                case CyWrkspcViewMode.Output:
                {
                    return null;
                }
                case CyWrkspcViewMode.Components:
                {
                    return ComponentMenu(framework, menu);
                }
                case CyWrkspcViewMode.Source:
                {
                    return SourceMenu(framework, menu, item);
                }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Adds commands to the source mode menu.
        /// </summary>
        /// <param name="framework"></param>
        /// <param name="menu"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private CyPopupMenu SourceMenu(WellaTo framework, CyPopupMenu menu, CyPrjMgmtItem item)
        {
            bool GeneratedFilesIsParent = this.GenSourceIsAncestor(item);

            CyButtonCommand cutcmd = CyButtonCommand.Obtain(framework, CyCommandIDs.EditCut, "Cut");
            CyButtonCommand copycmd = CyButtonCommand.Obtain(framework, CyCommandIDs.EditCopy, "Copy");
            CyButtonCommand pastecmd = CyButtonCommand.Obtain(framework, CyCommandIDs.EditPaste, "Paste");
            CyButtonCommand deletecmd = CyButtonCommand.Obtain(framework, CyCommandIDs.EditDelete, "Delete");
            CyButtonCommand rnmcmd = CyButtonCommand.Obtain(framework, CyPrjMgr.RenameId, "Rename");
            CyExcludeButtonCommand excludecmd = CyExcludeButtonCommand.Obtain(framework, CyPrjMgr.ExcludeId, "Exclude", -1, CyUniqueID.Empty);
            CyButtonCommand buildcmd = CyButtonCommand.Obtain(framework, CyPrjMgr.BuildSettingsContextMenuId, "Build Settings");
            CyButtonCommand propscmd = CyButtonCommand.Obtain(framework, CyPrjMgr.PropertiesContextMenuId, "Properties");

            //Add Command
            CyButtonCommand newItemCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.AddNewItemId, "New Item...");
            CyButtonCommand existItemCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.AddExistingItemId, "Existing Item...");
            CyButtonCommand newFolderCmd = CyButtonCommand.Obtain(framework, CyPrjMgr.NewFolderId, "New Folder");

            CyButtonCommand newClassCmd = CyButtonCommand.Obtain(framework, CyCommandID.ObtainID("Folders", "Class..."), "Class...");
            CyButtonCommand newResCmd = CyButtonCommand.Obtain(framework, CyCommandID.ObtainID("Folders", "Resource..."), "Resource...");


            ActiproSoftware.UIStudio.Bar.BarPopupButtonLink addCmdLink = new ActiproSoftware.UIStudio.Bar.BarPopupButtonLink(framework.GetCommand(CyPrjMgr.MenuAddId) as ActiproSoftware.UIStudio.Bar.BarPopupButtonCommand);
            addCmdLink.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[]{newItemCmd.CreateCommandLink(), existItemCmd.CreateCommandLink(), newFolderCmd.CreateCommandLink()});
            addCmdLink.BeginAGroup = true;            
            
            // Folders under generated source get a reduced menu with no Add, Cut, Rename or
            // Exclude entries. This matches CanAdopt and CanBeRenamedTo, which also refuse changes
            // there.
            if (GeneratedFilesIsParent)
            {
                menu.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] 
				{ 
					copycmd.CreateCommandLink(),
					pastecmd.CreateCommandLink(),
					deletecmd.CreateCommandLink(),
					buildcmd.CreateCommandLink(true),
					propscmd.CreateCommandLink()
				});

            }
            else
            {               
                menu.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] 
				{ 
					addCmdLink,
					cutcmd.CreateCommandLink(true),
					copycmd.CreateCommandLink(),
					pastecmd.CreateCommandLink(),
					deletecmd.CreateCommandLink(),
					rnmcmd.CreateCommandLink(true),			
					excludecmd.CreateCommandLink(CyPrjMgmtResource.CmdTextRemove),
					buildcmd.CreateCommandLink(true),
					propscmd.CreateCommandLink()
				});

            }

            return menu;
        }

        /// <summary>
        /// Adds commands to the component mode menu.
        /// </summary>
        /// <param name="framework"></param>
        /// <param name="menu"></param>
        /// <returns></returns>
        private CyPopupMenu ComponentMenu(WellaTo framework, CyPopupMenu menu)
        {
            CyExcludeButtonCommand excludecmd = framework.GetCommand(CyPrjMgr.ExcludeId) as CyExcludeButtonCommand;
            CyButtonCommand deletecmd = framework.GetCommand(CyCommandIDs.EditDelete) as CyButtonCommand;


            menu.CommandLinks.AddRange(new ActiproSoftware.UIStudio.Bar.BarCommandLink[] 
				{ 
					deletecmd.CreateCommandLink(),
					excludecmd.CreateCommandLink()
				});

            return menu;
        }

        /// <summary>
        /// Gets whether the command id is valid for the item or not.
        /// </summary>
        /// <param name="commandId"></param>
        /// <returns>true if the command is valid for the item</returns>
        public override bool IsValid(CyCommandID commandId)
        {
            // Reports no command as valid for folders, for every id.
            return false;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the property bag for the folder.
        /// </summary>
        /// <returns></returns>
        public override CyPropBag GetPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            if (mode == CyWrkspcViewMode.Output)
            {
                return null;
            }

            // The old descriptor's handler is removed before the bag is rebuilt. Without this,
            // setting the initial value could fire filters_ValueChanged and write the folder's
            // filters back. PopulatePropBag replaces m_filterDesc, so the -= acts on the old
            // descriptor and the += below on the new one. This keeps exactly one subscription
            // live.
            if (m_filterDesc != null)
            {
                //We have to remove the event temporarily otherwise this function will cause the prop
                //change to occur.
                m_filterDesc.ValueChanged -= new System.EventHandler<CyPropChangedEventArgs>(this.filters_ValueChanged);
            }

            CyPropBag bag = base.GetPropBag(item, mode);

            PopulatePropBag(bag, item as CyPrjMgmtFolder);

            // The handler is attached only after population, so later user edits reach
            // filters_ValueChanged but the initial value does not.
            m_filterDesc.ValueChanged += new System.EventHandler<CyPropChangedEventArgs>(this.filters_ValueChanged);

            return bag;
        }

        /// <summary>
        /// Builds a bag representing the item so that it can be displayed in the a property editor.
        /// </summary>
        /// <returns></returns>
        public override CyPropBag ExportPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            if (mode == CyWrkspcViewMode.Output)
            {
                return null;
            }

            CyPropBag bag = base.ExportPropBag(item, mode);

            PopulatePropBag(bag, item as CyPrjMgmtFolder);

            return bag;
        }

        /// <summary>
        /// Helper to get the prop bag populated with our stuff
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="folder"></param>
        private void PopulatePropBag(CyPropBag bag, CyPrjMgmtFolder folder)
        {
            // Remembers the folder for later calls. ImportPropBag, Filter and filters_ValueChanged
            // all act on this field rather than on their item argument, so a bag must be built for
            // a folder before those run for it.
            m_curFolder = folder;
                    

            string filters = CyBasic.ConvertStrListToString(m_curFolder.Filters);
            m_filterDesc = new CyPropDescriptor(typeof(string), CyPrjMgmtResource.Filters,
                                                filters,
                                                CyPrjMgmtResource.FiltersDesc,
                                                CyPrjMgmtResource.GeneralPageName, null, null,
                                                CyPrjMgmtResource.Filters);

            bag.AddProp(m_filterDesc);

            //Add Cores to builder coretype
            if (m_curFolder is CyPrjMgmtMCUFolder)
            {
                CyPrjMgmtMCUFolder folderPrivoNo = (CyPrjMgmtMCUFolder)m_curFolder;

                // NO_FILTER is always the first choice and stands for no single-core restriction.
                var cores = new System.Collections.Generic.List<object> {NO_FILTER};

                CyPrjMgmtProjectPrivoNoExe prj = m_curFolder.Project as CyPrjMgmtProjectPrivoNoExe;
                if (prj != null)
                {
                    // The choices come from the processors usable on the project's selected
                    // device. Projects of other types contribute none.
                    foreach (var core in prj.SelectedDevice.UsableProcessors)
                    {
                        cores.Add(core.ToString());
                    }
                }
                
                // Cores already assigned are appended even if the device no longer lists them, so
                // the current value stays selectable. The string Contains check keeps each name
                // only once.
                if (folderPrivoNo.Cores != null)
                {
                    foreach (var core in folderPrivoNo.Cores)
                    {
                        if (!cores.Contains(core.ToString()))
                        {
                            cores.Add(core.ToString());
                        }
                    }
                }
                
                // Exactly one assigned core shows that core. Null, empty or several cores show
                // NO_FILTER. For example, cores {A, B} display as "All".
                string currentCoreType = (folderPrivoNo.Cores != null && folderPrivoNo.Cores.Count == 1) ? folderPrivoNo.Cores[0].ToString() : NO_FILTER;
            

                m_coreTypeDesc = new CyPropDescriptor(CyPrjMgmtResource.FilterCores,
                                                        currentCoreType,
                                                        CyPrjMgmtResource.FilterCoresDescFolder,
                                                        CyPrjMgmtResource.PropGroupBuildFilters,
                                                        true, cores, CyPrjMgmtResource.FilterCores);

                bag.AddProp(m_coreTypeDesc);
            }
        }

        /// <summary>
        /// Updates the PrivoNo Item filters for this project.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="bag"></param>
        public override void ImportPropBag(CyPrjMgmtItem item, CyPropBag bag)
        {
            // The Filters entry is read back as a single string and split into a list below. It is
            // expected to be the same string format that PopulatePropBag produced.
            var filters = bag[CyPrjMgmtResource.Filters].GetValue(null);
            
            string currFilters = (string)(filters);

            m_curFolder.Filters = CyBasic.ConvertStringToList(currFilters);

            if (m_curFolder is CyPrjMgmtMCUFolder)
            {
                CyPrjMgmtMCUFolder folderPrivoNo = (CyPrjMgmtMCUFolder)m_curFolder;
                string currCoreType = (string)(bag[CyPrjMgmtResource.FilterCores].GetValue(null));
                // NO_FILTER maps to the project's currently selected processors. Any other value
                // is parsed as one processor name and becomes a one-element list.
                var newProcessorList = NO_FILTER != currCoreType ? new[] {CyDcProcessor.CreateFromName(currCoreType).Value} : m_curFolder.Project.SelectedProcessors;
                folderPrivoNo.Cores = new System.Collections.Generic.List<CyDcProcessor>(newProcessorList);
                // The new core list is pushed to direct child files and MCU folders only, not to
                // deeper descendants. All of them receive the same list instance.
                UpdateCoreValue(folderPrivoNo.Cores);
            }

            base.ImportPropBag(item, bag);
        }

        /// <summary>
        /// Handles when filter property is value is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filters_ValueChanged(object sender, CyPropChangedEventArgs e)
        {
            string filters = (string)(e.NewValue);

            // Edits arriving before any folder has been bound are dropped.
            if (m_curFolder != null)
            {
                m_curFolder.Filters = CyBasic.ConvertStringToList(filters);
            }
        }

        /// <summary>
        /// Update all mcu builders in this folder to the newList.
        /// </summary>
        /// <param name="newList"></param>
        private void UpdateCoreValue(System.Collections.Generic.IList<CyDcProcessor> newList)
        {
            if (m_curFolder != null)
            {
                // Only files and MCU folders take the cores. Other child types are left untouched.
                foreach (CyPrjMgmtItem item in m_curFolder.Items)
                {
                    if (item is CyPrjMgmtFile)
                    {
                        ((CyPrjMgmtFile)item).Cores = newList;
                    }
                    else if (item is CyPrjMgmtMCUFolder)
                    {
                        ((CyPrjMgmtMCUFolder)item).Cores = newList;
                    }
                }
            }
        }

        #endregion

        #region Add/Delete/Drag/Drop/Cut/Copy/Paste/Exclude/Remove/Rename/NewFolder/NewXXXX Item Logic

        /// <summary>
        /// Determines if <paramref name="item"/> can be deleted.
        /// </summary>
        /// <param name="item">the item to consider</param>
        /// <returns>dialog result, OK if it can be deleted</returns>
        public override CyStsMsgDisp.CyDialogResult DeleteItem(CyPrjMgmtItem item)
        {
            return prj.DeleteFolder(CyApp.CurrentMsgMgr, item.DisplayName);
        }

        /// <summary>
        /// Determines if the destination folder can adopt the moving item.
        /// </summary>
        /// <param name="destinationItem">the destination item for the adoption</param>
        /// <param name="movingItem">the item to consider adopting</param>
        /// <returns>true if parent can adopt the child</returns>
        public override bool CanAdopt(CyPrjMgmtItem destinationItem, CyPrjMgmtItem movingItem)
        {
            //We cannot adopt a new item if the parent resides in the generated source container.
            if (GenSourceIsAncestor(destinationItem))
            {
                return false;
            }

            if (movingItem is CyPrjMgmtFile)
            {
                // The extension comes from the virtual name. A rep type of NONE means the file is
                // not a component representation, and such files skip the placement rule below.
                string ext = System.IO.Path.GetExtension(movingItem.VirtualName);
                CyComponentRepTypeEnums storage = CyComponentRepTypeInfo.GetRepType(ext);

                //Do not allow a source file to be moved outside of the normal physical folder containers.
                if (storage != CyComponentRepTypeEnums.NONE && !(destinationItem is CyPrjMgmtPhyFolder))
                {
                    return false;
                }
            }
        
            return base.CanAdopt(destinationItem, movingItem);
        }

        #endregion


        #endregion
    }
}
