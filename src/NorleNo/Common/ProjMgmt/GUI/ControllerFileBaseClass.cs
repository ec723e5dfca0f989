using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework;
using NorleNo.Common.ProjMgmt.Toolchains;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.GUI
{
    ///////////////////////////////////////////////////////////////////
    // CyCtrlrFileBaseClass
    //
    // The controller for the CyPrjMgmtFile item.  This controller handles:
    //   properties and propbag creation
    //   context menu creation
    //
    // This class continues to handle the Components and Sources view modes
    // 
    ///////////////////////////////////////////////////////////////////

    abstract class CyCtrlrFileBaseClass : CyCtrlr
    {
        /// <summary>
        /// Shown text for "no filter". ImportPropBag compares against the same constant to turn it
        /// back into a null list, so both ends must use this value.
        /// </summary>
        private const string NO_FILTER = "All";

        #region Methods

        //////////////////////////////////////////////////////////////////
        // GetPropBag()
        //
        // Returns the propbag that is to be used in the PropertyGrid
        //
        // Parameters:
        //   item - the item to use to get the propbag from the Controlloer
        //   mode - the current view mode of the 
        //
        // Return:
        //   propbag that controls the property grid
        //
        //////////////////////////////////////////////////////////////////

        public override CyPropBag GetPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            // The base bag is built first, and the file properties are appended to it. A non-file
            // item reaches PopulatePropBag as null.
            var bag = base.GetPropBag(item, mode);
            PopulatePropBag(bag, item as CyPrjMgmtFile);
            return bag;
        }

        //////////////////////////////////////////////////////////////////
        // ExportPropBag()
        //
        // Returns the propbag that contains properties that must be saved.
        //
        // Parameters:
        //   item - the item to use to get the export propbag from the Controlloer
        //   mode - the current view mode
        //
        // Return:
        //   (static) propbag of properties that are stored to disk
        //   
        //////////////////////////////////////////////////////////////////

        public override CyPropBag ExportPropBag(CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            var bag = base.ExportPropBag(item, mode);
            PopulatePropBag(bag, item as CyPrjMgmtFile);
            return bag;
        }

        /// <summary>
        /// Fills the bag used by both the property grid and the saved export, so both always carry
        /// the same properties in the same order. The file argument must not be null, because every
        /// property reads from it.
        /// </summary>
        private void PopulatePropBag(CyPropBag bag, CyPrjMgmtFile file)
        {
            //-----------
            var fileTypes = new List<CyFileType>();
            // All CyFileType values are offered, so adding a member to that enum adds it to the
            // list here.
            foreach (CyFileType item in Enum.GetValues(typeof(CyFileType)))
            {
                fileTypes.Add(item);
            }
            var fileTypePD =
                new CyPropDescriptor(
                    CyPrjMgmtResource.FileType,
                    file.BuildType.FileType,
                    CyPrjMgmtResource.FileTypeDesc,
                    CyPrjMgmtResource.GeneralPageName, true,
                    fileTypes,
                    CyPrjMgmtResource.FileType);
            bag.AddProp(fileTypePD);

            //-----------

            var selectedProcessor = file.BuildType.Processors == null || file.BuildType.Processors.Count != 1 ? NO_FILTER : file.BuildType.Processors[0].ToString();
            var processors = new List<string> { NO_FILTER };
            // UNKNOWN is left out, so it can never be chosen. "All" always comes first in the
            // list.
            foreach (CyDcProcessorType item in Enum.GetValues(typeof(CyDcProcessorType)))
            {
                if (item != CyDcProcessorType.NoTarget)
                {
                    processors.Add(item.ToString());
                }
            }
            var processorsPD = new CyPropDescriptor(
                CyPrjMgmtResource.FilterProcessors,
                selectedProcessor,
                CyPrjMgmtResource.FilterProcessorsDesc,
                CyPrjMgmtResource.PropGroupBuildFilters, true,
                processors, CyPrjMgmtResource.FilterProcessors);
            bag.AddProp(processorsPD);

            //-----------

            var selectedCore = file.BuildType.Cores == null || file.BuildType.Cores.Count != 1 ? NO_FILTER : file.BuildType.Cores[0].ToString();
            var cores = new List<object> { NO_FILTER };
            // Only an executable project has a selected device to list usable cores from. In any
            // other project the list holds "All" plus whatever cores the file already stores.
            if (file.Project is CyPrjMgmtProjectPrivoNoExe)
            {
                var prj = file.Project as CyPrjMgmtProjectPrivoNoExe;
                foreach (var cpu in prj.SelectedDevice.UsableProcessors)
                {
                    cores.Add(cpu.ToString());
                }
            }
            // Cores already stored on the file are appended when missing, so the current value
            // stays in the choice list. This covers a core the selected device no longer offers.
            // Matching is by the ToString text, so a core the device already lists is never added
            // twice.
            if (file.BuildType.Cores != null)
            {
                foreach (var cpu in file.BuildType.Cores)
                {
                    if (!cores.Contains(cpu.ToString()))
                    {
                        cores.Add(cpu.ToString());
                    }
                }
            }
            var coresPD = new CyPropDescriptor(
                CyPrjMgmtResource.FilterCores,
                selectedCore,
                CyPrjMgmtResource.FilterCoresDesc,
                CyPrjMgmtResource.PropGroupBuildFilters, true,
                cores, CyPrjMgmtResource.FilterCores);
            bag.AddProp(coresPD);
            //-----------

            var selectedToolchains = file.BuildType.Toolchains == null ? NO_FILTER : file.BuildType.Toolchains[0];
            var toolchains = new List<string> { NO_FILTER };
            foreach (var item in CyToolchainMgr.ALL_GENERIC_TOOLCHAINS)
            {
                toolchains.Add(item.Item2);
            }
            var toolchainsPD = new CyPropDescriptor(
                CyPrjMgmtResource.FilterToolchains,
                selectedToolchains,
                CyPrjMgmtResource.FilterToolchainsDesc,
                CyPrjMgmtResource.PropGroupBuildFilters, true,
                toolchains, CyPrjMgmtResource.FilterToolchains);
            bag.AddProp(toolchainsPD);

            //-----------

            var selectedConfigs = file.BuildType.Configurations == null ? NO_FILTER : file.BuildType.Configurations[0];
            var configs = new List<string> { NO_FILTER };
            configs.AddRange(CyPrjMgmtWrkspc.DefaultWorkspaceConfigurations);
            var configsPD = new CyPropDescriptor(
                CyPrjMgmtResource.FilterConfigs,
                selectedConfigs,
                CyPrjMgmtResource.FilterConfigsDesc,
                CyPrjMgmtResource.PropGroupBuildFilters, true,
                configs, CyPrjMgmtResource.FilterConfigs);
            bag.AddProp(configsPD);


            //----------

            var fullPathPD =
                new CyPropDescriptor(
                    CyPrjMgmtResource.FullPath,
                    file.VirtualName,
                    CyPrjMgmtResource.FullPathDesc,
                    CyPrjMgmtResource.GeneralPageName, CyPrjMgmtResource.FullPath, true);
            bag.AddProp(fullPathPD);

            //----------

            var relativePathPD =
                new CyPropDescriptor(
                    CyPrjMgmtResource.RelativePath,
                    file.CalcPersistentNameString(CyPersistentFlags.QUOTE_IF_SPACE | CyPersistentFlags.OMIT_EXTENSION),
                    CyPrjMgmtResource.RelativePathDesc,
                    CyPrjMgmtResource.GeneralPageName, CyPrjMgmtResource.RelativePath, true);
            bag.AddProp(relativePathPD);
        }

        //////////////////////////////////////////////////////////////////
        // ImportPropBag()
        //
        // Applies the properties from the
        //
        // Parameters:
        //   item - the item being imported
        //   bag - the bag containing the parsed imported properties loaded from disk
        //
        //  Return:
        //   N/A
        //
        //////////////////////////////////////////////////////////////////

        public override void ImportPropBag(CyPrjMgmtItem item, CyPropBag bag)
        {
            // Every property read here must have been written by PopulatePropBag under the same
            // resource key. An indexer lookup for a missing key fails before anything is applied.
            var fileType = (CyFileType)bag[CyPrjMgmtResource.FileType].GetValue(null);

            var selectedProcessor = (string)bag[CyPrjMgmtResource.FilterProcessors].GetValue(null);
            // "All" maps back to a null list, matching how the sheet reads a null list as "All".
            // Any other text must be an exact CyDcProcessorType name, or Enum.Parse throws.
            IList<CyDcProcessorType> processors = NO_FILTER != selectedProcessor ? new[] { (CyDcProcessorType)Enum.Parse(typeof(CyDcProcessorType), selectedProcessor) } : null;

            var selectedCore = (string)bag[CyPrjMgmtResource.FilterCores].GetValue(null);
            // "All" again maps to null. Otherwise the name is turned back into a core through
            // CreateFromName, and its Value is taken.
            IList<CyDcProcessor> cores = NO_FILTER != selectedCore ? new[] { CyDcProcessor.CreateFromName(selectedCore).Value } : null;
            var selectedToolchain = (string)bag[CyPrjMgmtResource.FilterToolchains].GetValue(null);
            IList<string> toolchains = NO_FILTER != selectedToolchain ? new[] { selectedToolchain } : null;
            
            var selectedConfig = (string)bag[CyPrjMgmtResource.FilterConfigs].GetValue(null);
            IList<string> configs = NO_FILTER != selectedConfig ? new[] { selectedConfig } : null;
            var buildType = new CyBuildType(fileType, processors, cores, toolchains, configs);
            var file = item as CyPrjMgmtFile;

            // BuildType is assigned only when the new value differs. This avoids writing back an
            // unchanged filter set.
            if (null != file && file.BuildType != buildType)
            {
                file.BuildType = buildType;
            }

            // The base import runs after the build filters are applied to the file.
            base.ImportPropBag(item, bag);
        }

        //////////////////////////////////////////////////////////////////
        // CanAdopt(CyPrjMgmtItem parentItem, string filename)
        //
        // Returns true if the given parent item accepts a file with the
        // given filename
        //
        // Paramters:
        //   parentItem - the parent PrivoNo Creator project item we are attempting to nest into
        //   filename - the full path to the file
        //
        // Return:
        //   True if the file can be nested into the given item, False otherwise
        //
        //////////////////////////////////////////////////////////////////

        public override bool CanAdopt(CyPrjMgmtItem parentItem, string filename)
        {
            // A file never adopts anything, whether it is dropped as a path or as an item.
            return false;
        }

        //////////////////////////////////////////////////////////////////
        // CanAdopt(CyPrjMgmtItem destinationItem, CyPrjMgmtItem movingItem)
        //
        // Returns true if the given destination item accepts the given moving item.
        // The moving item must be a file.
        //
        // Paramters:
        //   destinationItem - the item being moved into
        //   movingItem - the item being moved into the destination item
        //
        // Return:
        //   True if the moving item can be nested into the destination item, False otherwise
        //
        // *ASSUMES* the nesting item is a file within the hierarchy
        // 
        //////////////////////////////////////////////////////////////////

        public override bool CanAdopt(CyPrjMgmtItem destinationItem, CyPrjMgmtItem movingItem)
        {
            return false;
        }

        //////////////////////////////////////////////////////////////////
        // CreateNode()
        //
        // Returns the treeNode that will store this item's info
        //
        // Parameters:
        //   item - the item to create the treeNode for
        //   mode - the view mode to create the node within
        //   baseFont - the base font that this node's will derive from
        //
        // Return:
        //   The treeNode that information will be stored in for this mode
        //
        //////////////////////////////////////////////////////////////////

        public override CyPrjMgmtTreeNode CreateNode(CyPrjMgmtItem item, CyWrkspcViewMode mode, Font baseFont)
        {
            // File nodes get the default font in every view mode. Only the top component's node is
            // bolded, and that happens in the component controller.
            var node = new CyTreeFileNode(item);
            return node;
        }

        //////////////////////////////////////////////////////////////////
        // GetCtrlContextMenu()
        //
        // Gets the context menu for the file item
        //
        // Parameters:
        //   framework - the current framework
        //   item - the item to return the
        //          context menu for
        //   mode - the current view mode of the
        //          project manager to return the menu for
        //
        // Return:
        //   The context menu to show the user
        //
        //////////////////////////////////////////////////////////////////
        public override CyPopupMenu GetCtrlContextMenu(WellaTo framework, CyPrjMgmtItem item, CyWrkspcViewMode mode)
        {
            var popupID = new Guid("{AD005CCB-3201-47e9-94E6-FD119B6D1680}");
            var uniqueID = new CyUniqueID("CyCtrlrFile", popupID, "File Context Menu");
            var menu = new CyPopupMenu(framework, uniqueID);
            // The cast throws if the item is not a CyPrjMgmtFile. This controller expects only file
            // items.
            var file = (CyPrjMgmtFile)item;

            switch (mode)
            {
                case CyWrkspcViewMode.Source:
                    menu = SourceMenu(framework, menu, file);
                    break;

                case CyWrkspcViewMode.Components:                    
                    menu = ComponentMenu(framework, menu, file);
                    break;

                // In Output mode the menu is null, so no menu is shown. Datasheet and Hierarchy
                // modes return the empty menu created above.
                case CyWrkspcViewMode.Output:
                    menu = null;
                    break;

                case CyWrkspcViewMode.Datasheet:
                    //No context menu for datasheet
                    break;
                case CyWrkspcViewMode.Hierarchy:
                    //No context menu for hierarchy
                    break;
            }
            return menu;
        }

		/// <summary>
		/// Builds the Components-view menu. Entries are added in display order, and a true argument
		/// to CreateCommandLink starts a new group.
		/// </summary>
		private static CyPopupMenu ComponentMenu(WellaTo framework, CyPopupMenu menu, CyPrjMgmtFile file)
		{
            var open = framework.GetCommand(CyPrjMgr.OpenFile) as CyButtonCommand;
            var dataPath = framework.GetCommand(CyPrjMgr.ToolsDatapath) as CyButtonCommand;
		    var cut = framework.GetCommand(CyCommandIDs.EditCut) as CyButtonCommand;
			var copy = framework.GetCommand(CyCommandIDs.EditCopy) as CyButtonCommand;
			var del = framework.GetCommand(CyCommandIDs.EditDelete) as CyButtonCommand;
			var rename = framework.GetCommand(CyPrjMgr.RenameId) as CyButtonCommand;
			var buildSettings = framework.GetCommand(CyPrjMgr.BuildSettingsContextMenuId) as CyButtonCommand;
			var props = framework.GetCommand(CyPrjMgr.PropertiesContextMenuId) as CyButtonCommand;
			List<BarCommandLink> links = new List<BarCommandLink>();
            // The menu depends on the file extension. Only Verilog files get the data-path entry,
            // and rename is left out for kinds that CyComponentRepTypeInfo treats as single files.
            string fileExtension = Path.GetExtension(file.VirtualName);
            CyComponentRepTypeEnums compType = CyComponentRepTypeInfo.GetRepType(fileExtension);
            links.Add(open.CreateCommandLink());
            if (compType == CyComponentRepTypeEnums.VERILOG)
            {
                links.Add(dataPath.CreateCommandLink());
            }
            links.Add(cut.CreateCommandLink(true));
			links.Add(copy.CreateCommandLink());
			links.Add(del.CreateCommandLink());
		    if (!CyComponentRepTypeInfo.IsSingleFile(compType))
            {
                links.Add(rename.CreateCommandLink());
            }
            var propertyMenu = (file.PropertyPage & CyPropertyPagesEnums.None) != CyPropertyPagesEnums.None;
            if (propertyMenu)
            {
                links.Add(buildSettings.CreateCommandLink(true));
            }
            // The properties entry starts a new menu group only when no build-settings entry came
            // before it.
            links.Add(props.CreateCommandLink(!propertyMenu));

            menu.CommandLinks.AddRange(links.ToArray());
			return menu;
		}

		/// <summary>
		/// Builds the Source-view menu. Compile and remove entries appear only here. The exclude
		/// command is shown with the "remove" text.
		/// </summary>
		private static CyPopupMenu SourceMenu(WellaTo framework, CyPopupMenu menu, CyPrjMgmtFile file)
		{
            var open = framework.GetCommand(CyPrjMgr.OpenFile) as CyButtonCommand;
            var compileFile = framework.GetCommand(CyPrjMgr.CompileFileCmdId) as CyButtonCommand;
			var exclude = framework.GetCommand(CyPrjMgr.ExcludeId) as CyExcludeButtonCommand;
			var cut = framework.GetCommand(CyCommandIDs.EditCut) as CyButtonCommand;
			var copy = framework.GetCommand(CyCommandIDs.EditCopy) as CyButtonCommand;
			var del = framework.GetCommand(CyCommandIDs.EditDelete) as CyButtonCommand;
			var rename = framework.GetCommand(CyPrjMgr.RenameId) as CyButtonCommand;
			var buildSettings = framework.GetCommand(CyPrjMgr.BuildSettingsContextMenuId) as CyButtonCommand;
			var props = framework.GetCommand(CyPrjMgr.PropertiesContextMenuId) as CyButtonCommand;
			List<BarCommandLink> links = new List<BarCommandLink>();
			links.Add(open.CreateCommandLink());
			links.Add(compileFile.CreateCommandLink(true));
			links.Add(cut.CreateCommandLink(true));
			links.Add(copy.CreateCommandLink());
			links.Add(del.CreateCommandLink());
			links.Add(exclude.CreateCommandLink(CyPrjMgmtResource.CmdTextRemove));
			links.Add(rename.CreateCommandLink());
            var propertyMenu = (file.PropertyPage & CyPropertyPagesEnums.None) != CyPropertyPagesEnums.None;
            if (propertyMenu)
            {
                links.Add(buildSettings.CreateCommandLink(true));
            }
            links.Add(props.CreateCommandLink(!propertyMenu));

			menu.CommandLinks.AddRange(links.ToArray());
			return menu;
		}

        #endregion Methods

        #region Command Methods

        //////////////////////////////////////////////////////////////////
        // IsValid()
        //
        // Returns true if the given command is valid in the current state
        //
        // Parameters:
        //   commandId - the command to check valid against
        //
        // Return:
        //   True if the given command is valid, False otherwise
        //
        //////////////////////////////////////////////////////////////////
        public override bool IsValid(CyCommandID commandId)
        {
            return false;
        }

        //////////////////////////////////////////////////////////////////
        // DeleteItem()
        //
        // Closes and then deletes the selected item on disk.
        //
        // DO NOT CALL DIRECTLY use RemoveItem instead to avoid bugs
        //
        // Parameters:
        //   item - the item to delete up to and including the
        //          parent PrivoNo Creator project to delete
        //
        // Return:
        //   The status of the delete - OK if deleted, Cancel if
        //   menu option was cancelled, Error if an error occurred
        //   
        //////////////////////////////////////////////////////////////////
        public override CyStsMsgDisp.CyDialogResult DeleteItem(CyPrjMgmtItem item)
        {
            return prj.RemoveFileFromDisk(CyApp.CurrentMsgMgr, item.DisplayName, item.Parent.DisplayName);
        }

        #endregion Command Methods
    }

    ///////////////////////////////////////////////////////////////////
    // CyCtrlrFile
    //
    // The controller for the CyPrjMgmtFile item.  This controller handles:
    //   properties and propbag creation
    //   context menu creation
    //
    // This class handles the Components and Sources view modes
    // 
    ///////////////////////////////////////////////////////////////////

    class CyCtrlrFile : CyCtrlrFileBaseClass
    {
        private const string CONTROLLER = "2CCA475B-8D4A-4091-8CD7-A7DCF2330805";
        /// <summary>
        /// One instance per application, kept in the app data repository under this key. The
        /// factory runs only when the key has no entry yet.
        /// </summary>
        public static CyCtrlrFile Instance
        {
            get { return CyApp.GetCurrentApp().GetFromDataRepository(CONTROLLER, () => { return new CyCtrlrFile(); }); }
        }
    }
}
