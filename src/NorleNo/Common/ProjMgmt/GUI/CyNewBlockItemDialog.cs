/*
 * Shows a modal dialog where the user picks an item template, component and item names, a target
 * (generic, or architecture, family and device) and a destination project or component, then
 * creates or adds that item when closed with OK. Each UI handler ends in UpdateAll, which
 * recomputes enabled states and default names from shared fields such as m_selectedProject,
 * m_selectedBlock and the user-typed flags. ShowDialog must set the allow flags and destination
 * before the form shows. OnFormClosing builds an info object and calls AddItem, which checks the
 * source file and hands off to SharedBlockCreation; that builds the folders and item and calls
 * CleanUpBlock on failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Common.ProjMgmt.GUI;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public partial class CyNewBlockItemDialog : CyDialog
    {
        #region Members

        /// <summary>
        /// Sentinel compared with ReferenceEquals, so only this exact string instance counts as
        /// "none"; a combo item holding equal text would not match.
        /// </summary>
        private static readonly string m_NoneSelected = "none";
        /// <summary>
        /// Stays null when no device catalog plugin exists, in which case the architecture list
        /// holds only its empty entry.
        /// </summary>
        private ICyDcCatalog m_catalog = null;
        /// <summary>
        /// These allow flags are set on each ShowDialog call and read by UpdateAll when deciding
        /// which target and destination controls are enabled.
        /// </summary>
        private bool m_allowArchitectureSelection = false;
        private bool m_allowFamilySelection = false;
        private bool m_allowDeviceSelection = false;
        private bool m_allowGenericSelection = false;
        private bool m_allowDestinationSelection = false;
        /// <summary>
        /// Created in the constructor and placed where the designer placeholder panel was.
        /// </summary>
        private CyTemplateListView<ICyBlockItemListViewItem> m_listView;
        /// <summary>
        /// Becomes true once the user edits the focused text box; while false, UpdateAll may
        /// overwrite the box with a generated default.
        /// </summary>
        private bool m_userTypedBlockName = false;
        private bool m_userTypedItemName = false;
        private WellaTo m_framework;
        private CyPrjMgmtProject m_selectedProject = null;
        private CyPrjMgmtBlock m_selectedBlock = null;
        /// <summary>
        /// Last destination handled, so re-committing the same combo item does not reset names or
        /// recompute anything.
        /// </summary>
        private Object m_prevDestination = null;
        /// <summary>
        /// Last text the user typed, kept so it can be restored after the destination or template
        /// changes.
        /// </summary>
        private string m_userItemName;
        private string m_userBlockName;
        /// <summary>
        /// Set from the selected template; the property setters keep it and m_mustNotBeGeneric from
        /// both being true.
        /// </summary>
        private bool m_mustBeGeneric;
        /// <summary>
        /// The user's checkbox state saved before a template forced it, restored once the template
        /// stops forcing it.
        /// </summary>
        private bool m_prevGenericCheck = false;
        private bool m_mustNotBeGeneric;
        /// <summary>
        /// True while the generic checkbox holds a forced value, so the user's own value is saved
        /// only on the first forcing.
        /// </summary>
        private bool m_setBecauseMustBeSet = false;
        /// <summary>
        /// Built-in text file template; GetSpecificName also compares the selected template against
        /// it by reference.
        /// </summary>
        private CyBlockItemListViewItem m_textFile;

        #endregion

        #region Construction

        /// <summary>
        /// The group names are handed to the template list view before any template is added.
        /// </summary>
        public CyNewBlockItemDialog(WellaTo framework, params string[] groups)
        {
            InitializeComponent();
            // A help provider is created only when the documentation plugin is present.
            if (null != CyDocumentationPlugin.GetAppPlugin())
            {
                m_helpProvider = CyApp.GetCurrentApp().CreateHelpProvider(this,CyDocumentationPlugin.GetAppPlugin().Topics.NewBlockItem);
            }
            // Only the item name box is hooked here; the component name box gets its Validating
            // handler in InitializeComponent.
            m_itemNameTextBox.Validating += m_itemTextBox_Validating;


            m_framework = framework;
            m_listView = new CyTemplateListView<ICyBlockItemListViewItem>();
            m_listView.AddGroups(groups);
            
            // The list view copies the placeholder's bounds, anchor and tab index so it fills the
            // same slot and resizes the same way.
            m_listView.Bounds = m_placeHolder.Bounds;
            m_listView.Anchor = m_placeHolder.Anchor;
            m_listView.TabIndex = m_placeHolder.TabIndex;
            m_listView.TabStop = true;
            m_configCtrlPanel.Controls.Add(m_listView);
            Controls.Remove(m_placeHolder);
            // Disposed only after its layout values have been copied to the list view.
            m_placeHolder.Dispose();

            // Path entry stays disabled until the split button switches to the add-existing
            // choice, which ItemClicked handles.
            m_pathTextBox.Enabled = false;
            m_cyEllipsisFileBrowseButton.Enabled = false;

            // The split button starts in create-new mode; its Text is checked later in
            // OnFormClosing to decide between creating and adding.
            m_itemTypeSplitButton.Text = CyPrjMgmtResource.CreateNew;
            m_itemTypeSplitButton.Items = new List<string>(new string[]
                {
                    CyPrjMgmtResource.CreateNew,
                    CyPrjMgmtResource.AddExistingBlock
                });
            m_itemTypeSplitButton.ItemChanged = ItemClicked;
            // Pressing the split button or Enter closes the form with DialogResult.OK, the only
            // result for which OnFormClosing does any work.
            this.AcceptButton = m_itemTypeSplitButton;
            m_itemTypeSplitButton.DialogResult = DialogResult.OK;

            // Starts generic, and m_prevGenericCheck mirrors it so a later forced state has a
            // consistent value to restore.
            m_genericDeviceCheckBox.Checked = true;
            m_prevGenericCheck = true;
            // The empty first entry stands for no architecture; the architecture handler fills no
            // families for it.
            m_architectureComboBox.Items.Add(string.Empty);
            CyDcPlugin plugin = CyDcPlugin.GetAppPlugin();
            if (null != plugin)
            {
                m_catalog = plugin.DeviceCatalog;

                CyVector<string> names = new CyVector<string>();
                // Only the architecture names go into the combo box; handlers look the objects up
                // again through m_catalog by name.
                foreach (ICyDcHardwareArchitecture hwa in m_catalog.HardwareArchitectures)
                {
                    names.Add(hwa.Name);
                }
                m_architectureComboBox.Items.AddRange(names.ToArray());
            }
            // SelectionChangeCommitted fires only for user selections, which is why ShowDialog
            // calls these handlers directly after setting values in code.
            m_architectureComboBox.SelectionChangeCommitted += m_architectureComboBox_SelectionChangeCommitted;
            m_familyComboBox.SelectionChangeCommitted += m_familyComboBox_SelectionChangeCommitted;
            // No template is selected yet, so this pass leaves the target group, names and
            // destination disabled.
            UpdateAll();

            // Resetting both flags keeps later passes free to fill in generated default names.
            m_userTypedBlockName = false;
            m_userTypedItemName = false;

            // The text template passes CreateTextFileOnDisk for new items and CopyExistingTextFile
            // for existing ones; its single empty name template makes GetSpecificName fall back to
            // the component name.
            m_textFile = new CyBlockItemListViewItem(
                CyPrjMgmtResource.TextIcon,
                CyPrjMgmtResource.MiscFile,
                new CyVector<string> { string.Empty },
                CyPrjMgmtResource.MiscDescription,
                CyBlockItemGroups.Misc,
                CreateTextFileOnDisk,
                CopyExistingTextFile,
                CyBlockItemListViewItem.AlwaysAddable,
                false,
                true,
                false,
                null,
                CyPrjMgmtResource.AlreadyExists,
                CyAutoPmTplType.MISC);
            this.AddTemplate(m_textFile);
            m_selectedProject = null;
            m_selectedBlock = null;
            // These handlers are attached only after the built-in template is added; Activated
            // reruns UpdateAll each time the form regains focus.
            m_listView.SelectedTemplateChanged += m_listView_SelectedTemplateChanged;
            this.Activated += this.SomethingChanged;
            m_itemNameTextBox.TextChanged += m_itemTextBox_TextChanged;
            m_compNameTextBox.TextChanged += m_blockTextBox_TextChanged;
            m_cyEllipsisFileBrowseButton.Selected += m_cyEllipsisFileBrowseButton_Selected;
        }
        #endregion

        #region Accessors

        /// <summary>
        /// Setting true also clears MustNotBeGeneric, so at most one of the two is true; setting
        /// false leaves the other untouched.
        /// </summary>
        bool MustBeGeneric
        {
            get
            {
                return m_mustBeGeneric;
            }

            set
            {
                m_mustBeGeneric = value;
                if (m_mustBeGeneric)
                {
                    m_mustNotBeGeneric = false;
                }
            }
        }

        /// <summary>
        /// Mirror of MustBeGeneric: setting true clears MustBeGeneric.
        /// </summary>
        bool MustNotBeGeneric
        {
            get
            {
                return m_mustNotBeGeneric;
            }

            set
            {
                m_mustNotBeGeneric = value;
                if (m_mustNotBeGeneric)
                {
                    m_mustBeGeneric = false;
                }
            }
        }

        /// <summary>
        /// Passed to AddItem on close, where the first template whose type matches the info object
        /// is chosen.
        /// </summary>
        internal IEnumerable<ICyBlockItemListViewItem> Templates
        {
            get { return m_listView.Templates; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Validates both names and the extension, finds or creates the component block and then
        /// the architecture, family and device folders, and creates or adds the item in the deepest
        /// folder reached. It first records which directories are missing on disk, so every failure
        /// path can pass those flags to CleanUpBlock and only those directories are removed.
        /// Returns Ok with item null when the user declines an overwrite.
        /// </summary>
        private static CyErr SharedBlockCreation(bool isAddExisting, WellaTo fwk, CyPrjMgmtBaseContainer container, CyAutoPmNewComponentItemInfo info, ICyBlockItemListViewItem selectedTpl, out CyPrjMgmtItem item)
        {
            item = null;
            CyErr err;
            CyApp app = CyApp.GetCurrentApp();

            Trace.Assert(null != app, "CyApp is null");
            // IsValidName reports its own message, so these errors only need to be returned.
            if (!IsValidName(app, info.ComponentName))
            {
                return new CyErr("Invalid component name: {0}", info.ComponentName);
            }

            if (!IsValidName(app, info.ItemName))
            {
                return new CyErr("Invalid file name: {0}", info.ItemName);
            }
            
            // Items with a fixed name skip this check; all others are refused the .v, .cysch and
            // .cysym extensions, which are matched through CyBasic.StringEqual.
            if (!info.HasFixedName)
            {
                string ext = Path.GetExtension(info.ItemName);
                if (CyBasic.StringEqual(ext, ".v") ||
                    CyBasic.StringEqual(ext, ".cysch") ||
                    CyBasic.StringEqual(ext, ".cysym"))
                {
                    prj.ComponentExtensionRestricted(CyApp.CurrentMsgMgr, info.ItemName, ext);
                    return new CyErr("The item name {0} is using a restricted extension.", info.ItemName);
                }
            }
            // Null unless the caller passed a block; it is replaced below by the found or created
            // block in either branch.
            CyPrjMgmtBlock block = container as CyPrjMgmtBlock;

            CyPrjMgmtProject project = container.Project;
            string itemPath = null;

            // These stay null until found or created; CleanUpBlock removes a folder from the
            // project model only when it and its parent are both non-null.
            CyPrjMgmtPhyFolder deviceFolder = null;
            CyPrjMgmtPhyFolder familyFolder = null;
            CyPrjMgmtPhyFolder architectureFolder = null;

            bool deviceFolderCreated = false;
            bool blockFolderCreated = false;
            bool architectureFolderCreated = false;
            bool familyFolderCreated = false;

            // Make phantom docs/folders
            string blockPath = Path.Combine(project.CanonicalDir, info.ComponentName);
            string architecturePath = null;
            string familyPath = null;
            string devicePath = null;

            // With project dir Prj, component Comp01, architecture A, family F and part P:
            // blockPath Prj\Comp01, architecturePath Prj\Comp01\A, familyPath Prj\Comp01\A\F,
            // devicePath Prj\Comp01\A\P. Family and device are siblings under the architecture,
            // and neither is used without an architecture.
            if (null != info.Architecture)
            {
                architecturePath = Path.Combine(blockPath, info.Architecture);
                if (null != info.Family)
                {
                    familyPath = Path.Combine(architecturePath, info.Family);
                }
                if (null != info.PartNumber)
                {
                    devicePath = Path.Combine(architecturePath, info.PartNumber);
                }
            }

            // These flags are taken before anything is created, so they mean the directory was
            // absent when the call began.
            if (!String.IsNullOrEmpty(blockPath) && !Directory.Exists(blockPath))
            {
                blockFolderCreated = true;
            }
            if (!String.IsNullOrEmpty(architecturePath) && !Directory.Exists(architecturePath))
            {
                architectureFolderCreated = true;
            }
            if (!String.IsNullOrEmpty(familyPath) && !Directory.Exists(familyPath))
            {
                familyFolderCreated = true;
            }
            if (!String.IsNullOrEmpty(devicePath) && !Directory.Exists(devicePath))
            {
                deviceFolderCreated = true;
            }
            // Null for projects that do not implement ICyBlockManager; such projects can still
            // take items in an existing block.
            ICyBlockManager blockManager = project as ICyBlockManager;

            // An existing block owned by the project is reused instead of being created.
            bool addToExisting = AddingToExisitingBlock(project, blockPath);
            if (addToExisting)
            {
                block = project.FindItemByCanonicalName<CyPrjMgmtBlock>(blockPath);
                container = block;

            }
            else
            {
                if (blockManager == null)
                {
                    return new CyErr("Project {0} does not support components.", project.Name);
                }

                // If creation fails, block may be null, and CleanUpBlock then skips removing it
                // from the model but can still delete the directory.
                block = blockManager.CreateBlock(blockPath, out err);
                container = block;

                if (err.IsNotOk)
                {
                    prj.CannotAdd(app.MessageManager, blockPath, err.Message);
                    CleanUpBlock(fwk,
                                deviceFolderCreated,
                                familyFolderCreated,
                                architectureFolderCreated,
                                blockFolderCreated,
                                devicePath,
                                familyPath,
                                architecturePath,
                                blockPath,
                                deviceFolder,
                                familyFolder,
                                architectureFolder,
                                block,
                                blockManager,
                                itemPath);
                    return err;
                }
            }

            // container narrows step by step, from block to architecture folder to family or
            // device folder, so the item lands in the deepest folder built. When both family and
            // device are given, the device folder wins because it is handled last.
            if (!String.IsNullOrEmpty(architecturePath))
            {
                // Existing folders are looked up through the block first; a folder is created only
                // when this lookup fails.
                architectureFolder = block.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(architecturePath);
                container = architectureFolder;
                if (null == architectureFolder)
                {
                    architectureFolder = block.CreatePhyFolder(architecturePath, out err);
                    container = architectureFolder;
                    if (err.IsNotOk)
                    {
                        prj.CannotAdd(app.MessageManager, architecturePath, err.Message);
                        CleanUpBlock(
                            fwk,
                            deviceFolderCreated,
                            familyFolderCreated,
                            architectureFolderCreated,
                            blockFolderCreated,
                            devicePath,
                            familyPath,
                            architecturePath,
                            blockPath,
                            deviceFolder,
                            familyFolder,
                            architectureFolder,
                            block,
                            blockManager,
                            itemPath);
                        return err;
                    }
                }
            }
            // Family and device folders are handled only when an architecture folder was found or
            // created, since both are made inside it.
            if (!String.IsNullOrEmpty(familyPath) && null != architectureFolder)
            {
                familyFolder = block.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(familyPath);
                container = familyFolder;
                if (null == familyFolder)
                {
                    familyFolder = architectureFolder.CreatePhyFolder(familyPath, out err);
                    container = familyFolder;
                    if (err.IsNotOk)
                    {
                        prj.CannotAdd(app.MessageManager, familyPath, err.Message);
                        CleanUpBlock(
                            fwk,
                            deviceFolderCreated,
                            familyFolderCreated,
                            architectureFolderCreated,
                            blockFolderCreated,
                            devicePath,
                            familyPath,
                            architecturePath,
                            blockPath,
                            deviceFolder,
                            familyFolder,
                            architectureFolder,
                            block,
                            blockManager,
                            itemPath);
                        return err;
                    }
                }
            }
            if (!String.IsNullOrEmpty(devicePath) && null != architectureFolder)
            {
                deviceFolder = block.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(devicePath);
                container = deviceFolder;
                if (null == deviceFolder)
                {
                    deviceFolder = architectureFolder.CreatePhyFolder(devicePath, out err);
                    container = deviceFolder;
                    if (err.IsNotOk)
                    {
                        prj.CannotAdd(app.MessageManager, devicePath, err.Message);
                        CleanUpBlock(
                            fwk,
                            deviceFolderCreated,
                            familyFolderCreated,
                            architectureFolderCreated,
                            blockFolderCreated,
                            devicePath,
                            familyPath,
                            architecturePath,
                            blockPath,
                            deviceFolder,
                            familyFolder,
                            architectureFolder,
                            block,
                            blockManager,
                            itemPath);
                        return err;
                    }
                }
            }

            // The item path is the chosen container's directory plus the item name, made canonical
            // against the install location.
            itemPath = app.PathUtil.CreateCanonical(Path.Combine(container.CanonicalDir, info.ItemName), app.InstallLocation, out err);
            CyPrjMgmtItem existingItem = container.FindItemByCanonicalName<CyPrjMgmtItem>(itemPath);


            // These three flags pick the path below: whether a source was given, whether the
            // destination file already exists, and whether source and destination are the same
            // path.
            bool provideSource = !String.IsNullOrEmpty(info.SourceLocation);
            bool destFileExists = File.Exists(itemPath);
            bool srcIsDest = CyBasic.StringEqual(itemPath, info.SourceLocation);
            // Adding an existing item with no source path needs the file to already sit at the
            // destination.
            if (isAddExisting && !provideSource && !destFileExists)
            {
                prj.ExistingFilePathRequired(CyApp.CurrentMsgMgr);
                return new CyErr("No existing file path is specified.");
            }

            // When the file is already in place, nothing is copied: it is only registered with
            // build type NONE, or refused if the container already holds it.
            if (isAddExisting && (((provideSource && srcIsDest))||(!provideSource &&destFileExists)))
            {
                //Item exists in project, and nothing is being added no more work to be done
                if (null != existingItem)
                {
                    prj.AddSameExistComponent(CyApp.CurrentMsgMgr, info.ItemName, itemPath);
                    return new CyErr("File '{0}' is already a part of component {1}.", info.SourceLocation, info.ComponentName);
                }
                CyPrjMgmtFile file = new CyPrjMgmtFile(itemPath, CyBuildTypeMgr.NONE);
                err = container.AddFile(file);
                return err;
                
            }

            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            if (isAddExisting)
            {
                // Replacing a different file at the destination asks the user first; on OK it
                // closes open documents for the item, removes it from the container and deletes
                // the file from disk.
                if (destFileExists && !srcIsDest)
                {
                    //Destination File Exists in Project Folder
                    CyStsMsgDisp.CyDialogResult yesno = prj.FileAlreadyExistsOverwrite(CyApp.CurrentMsgMgr, info.ItemName, itemPath);
                    // Despite its name, this flag becomes true when a step fails, and it then
                    // triggers the cleanup below.
                    bool succeded = false;

                    if (yesno == CyStsMsgDisp.CyDialogResult.OK)
                    {                        
                        CyPrjMgmtItem item2 = container.FindItemByCanonicalName<CyPrjMgmtItem>(itemPath);
                        if (null != item2)
                        {
                            IEnumerable<ICyLoadedFile>toClose = prjMgr.GetDocsToClose(item2);
                            fwk.DocumentManager.Close(toClose);
                            // Remove the existing item
                            err = container.RemoveItem(item2);
                            if (err.IsNotOK)
                            {
                                prj.PermissionDenied(CyApp.CurrentMsgMgr, info.ItemName, err.Message);
                                succeded = true;
                            }
                        }
                        // The file is deleted from disk only when removing the project item did
                        // not fail first.
                        if (!succeded)
                        {
                            // Delete the file from disk
                            err = CyFile.Delete(itemPath);
                            if (err.IsNotOK)
                            {
                                prj.PermissionDenied(CyApp.CurrentMsgMgr, info.ItemName, err.Message);
                                succeded = true;
                            }
                        }
                    }
                    else
                    {
                        // Declining the overwrite ends the call with Ok and item still null;
                        // nothing is added.
                        return CyErr.Ok;
                    }
                    if (succeded)
                    {
                        // A failure happened
                        CleanUpBlock(
                            fwk,
                            deviceFolderCreated,
                            familyFolderCreated,
                            architectureFolderCreated,
                            blockFolderCreated,
                            devicePath,
                            familyPath,
                            architecturePath,
                            blockPath,
                            deviceFolder,
                            familyFolder,
                            architectureFolder,
                            block,
                            blockManager,
                            itemPath);
                        return new CyErr("Unable to replace file '{0}' in component {1}.", itemPath, info.ComponentName);
                    }
                }

            }
            //Adding a source from disk
            if (isAddExisting && provideSource)
            {
                // The template callback copies the source into itemPath and registers it. On
                // failure, cleanup is skipped when source and destination are the same path, which
                // leaves the user's file in place.
                if (!selectedTpl.AddExistingBlockItem(itemPath, info.SourceLocation, blockManager, container))
                {
                    if (!CyBasic.StringEqual(itemPath, info.SourceLocation))
                    {
                        //Failed Delete the block with all the rest of its contents
                        CleanUpBlock(
                            fwk,
                            deviceFolderCreated,
                            familyFolderCreated,
                            architectureFolderCreated,
                            blockFolderCreated,
                            devicePath,
                            familyPath,
                            architecturePath,
                            blockPath,
                            deviceFolder,
                            familyFolder,
                            architectureFolder,
                            block,
                            blockManager,
                            itemPath);
                    }
                    return new CyErr("Unable to add file '{0}' to component {1}.", info.SourceLocation, info.ComponentName);
                }
            }
            else
            {
                // Create-new path: the template callback writes the new file at itemPath and adds
                // it to the container.
                if (!selectedTpl.CreateNewBlockItem(itemPath, blockManager, container))
                {
                    //Failed Delete the block with all the rest of its contents
                    CleanUpBlock(
                            fwk,
                            deviceFolderCreated,
                            familyFolderCreated,
                            architectureFolderCreated,
                            blockFolderCreated,
                            devicePath,
                            familyPath,
                            architecturePath,
                            blockPath,
                            deviceFolder,
                            familyFolder,
                            architectureFolder,
                            block,
                            blockManager,
                            itemPath);
                    return new CyErr("Unable create new file '{0}' in component {1}.", itemPath, info.ComponentName);
                }
            }

            // The explorer view is refreshed before the new item is looked up in the container and
            // returned.
            if (null != prjMgr)
            {
                prjMgr.ExplorerWindow.UpdateView();
            }
            item = container.FindItemByCanonicalName<CyPrjMgmtItem>(itemPath);
            return CyErr.Ok;
        }

        /// <summary>
        /// Undoes SharedBlockCreation from the inside out: the item file if it is open as a
        /// document, then device, family, architecture and block. Each level is touched only if its
        /// directory was absent at the start, and is dropped from the project model only when both
        /// it and its parent are known. The project's modified flag is cleared at the end.
        /// </summary>
        static private void CleanUpBlock(WellaTo fwk,
            bool deviceFolderCreated, bool familyFolderCreated, bool architectureFolderCreated, bool blockFolderCreated,
            string devicePath, string familyPath, string architecturePath, string blockPath,
            CyPrjMgmtPhyFolder deviceFolder, CyPrjMgmtPhyFolder familyFolder, CyPrjMgmtPhyFolder architectureFolder,
            CyPrjMgmtBlock block, ICyBlockManager blockManager, string itemPath)
        {
            ICyDocument doc;
            // The item file is deleted only when it is open as a document; its document is closed
            // first.
            if (!String.IsNullOrEmpty(itemPath) && fwk.DocumentManager.TryGetDocument(itemPath, out doc))
            {
                fwk.DocumentManager.Close(new ICyLoadedFile[] { doc });
                CyFile.Delete(itemPath);
            }
            if (deviceFolderCreated)
            {
                if (null != architectureFolder && null != deviceFolder)
                {
                    architectureFolder.RemoveItem(deviceFolder);
                }
                CyDirectory.Delete(devicePath);
            }
            if (familyFolderCreated)
            {
                if (null != architectureFolder && null != familyFolder)
                {
                    architectureFolder.RemoveItem(familyFolder);
                }
                CyDirectory.Delete(familyPath);
            }
            if (architectureFolderCreated)
            {
                if (null != block && null != architectureFolder)
                {
                    block.RemoveItem(architectureFolder);
                }
                CyDirectory.Delete(architecturePath);
            }

            if (blockFolderCreated)
            {
                if (null != blockManager && null != block)
                {
                    blockManager.RemoveBlock(block);
                }
                CyDirectory.Delete(blockPath);
            }
            // The project is reached through the block manager, since the project is what
            // implements that interface.
            CyPrjMgmtProject proj = blockManager as CyPrjMgmtProject;
            proj.pvt_SetModFlag = false;
        }

        /// <summary>
        /// Recomputes enabled states and fills in default names. The forced generic state is
        /// applied first because the architecture, family and device enables all depend on the
        /// checkbox.
        /// </summary>
        private void UpdateAll()
        {
            SuspendLayout();

            // The target group is disabled with no template selected, or when the template
            // requires a generic target.
            m_targetGroupBox.Enabled = (null != m_listView.SelectedTemplate && !MustBeGeneric);
            m_genericDeviceCheckBox.Enabled = (null != m_listView.SelectedTemplate && m_allowGenericSelection && !MustBeGeneric && !MustNotBeGeneric);

            // On the first forced pass the user's choice is saved and the box is set to
            // MustBeGeneric (true for must, false for must-not). Once neither flag is set, the
            // saved choice is restored a single time.
            if (MustBeGeneric || MustNotBeGeneric)
            {
                if (!m_setBecauseMustBeSet)
                {
                    m_prevGenericCheck = m_genericDeviceCheckBox.Checked;
                    m_setBecauseMustBeSet = true;
                }
                m_genericDeviceCheckBox.Checked = MustBeGeneric;
            }
            else if (m_setBecauseMustBeSet)
            {
                m_setBecauseMustBeSet = false;
                m_genericDeviceCheckBox.Checked = m_prevGenericCheck;
            }

            // Enabling cascades: architecture needs generic unchecked; family also needs a real
            // architecture; device also needs a real family. An empty entry or the sentinel counts
            // as no selection.
            m_deviceLabel.Enabled = m_deviceComboBox.Enabled = m_allowDeviceSelection &&
                 null != m_familyComboBox.SelectedItem &&
                 !ReferenceEquals(m_familyComboBox.SelectedItem, m_NoneSelected) &&
                 !string.IsNullOrEmpty(m_familyComboBox.SelectedItem.ToString()) &&
                 !m_genericDeviceCheckBox.Checked;

            m_familyLabel.Enabled = m_familyComboBox.Enabled = m_allowFamilySelection &&
                null != m_architectureComboBox.SelectedItem &&
                !ReferenceEquals(m_architectureComboBox.SelectedItem, m_NoneSelected) &&
                !string.IsNullOrEmpty(m_architectureComboBox.SelectedItem.ToString()) &&
                !m_genericDeviceCheckBox.Checked;

            m_architectureLabel.Enabled = m_architectureComboBox.Enabled = m_allowArchitectureSelection &&
                !m_genericDeviceCheckBox.Checked;

            // The destination can change only with a template selected and when ShowDialog allowed
            // it.
            m_destinationLabel.Enabled = m_destinationComboBox.Enabled = m_listView.SelectedTemplate != null && m_allowDestinationSelection;
            
            string s;
            CyPrjMgmtProject project;
            int i;
            // With a project destination and no name typed, the first free "Component" name is
            // picked by checking for a directory: if ...01 and ...02 exist it uses ...03. Numbers
            // below 10 get a leading zero, 10 and up do not.
            if (null == m_selectedBlock && null != m_selectedProject)
            {

                if (!m_userTypedBlockName) // Create a dummy name
                {
                    project = m_selectedProject as CyPrjMgmtProject;
                    // The loop ends only when a number with no matching directory is found.
                    for (i = 1; ; i++)
                    {
                        s = CyPrjMgmtResource.Component;
                        s += (i >= 10) ? i.ToString() : '0' + i.ToString();
                        if (!Directory.Exists(Path.Combine(project.CanonicalDir, s)))
                        {
                            m_compNameTextBox.Text = s;
                            break;
                        }
                    }
                }
            
            }
            else if(null != m_selectedProject)
            {
                // With a component selected the name is fixed to that component's name, and the
                // box is disabled just below.
                m_compNameTextBox.Text = m_selectedBlock.Name;
            }

            m_compNameTextBox.Enabled = null != m_listView.SelectedTemplate && null == m_selectedBlock;

            m_blockLabel.Enabled = m_compNameTextBox.Enabled;

            
            if (null != m_listView.SelectedTemplate)
            {

                // Schematic macro items are always renamable once a template is chosen; others
                // only when the template allows user naming.
                CyBlockRepTypeEnum repType = CyBlockRepTypeInfo.GetRepType(Path.GetExtension(m_listView.SelectedTemplate.NameTemplate));
                if (repType == CyBlockRepTypeEnum.SCHEMATIC_MACRO)
                {
                    m_itemNameTextBox.Enabled = !(m_listView.SelectedTemplate == null);
                }
                else
                {
                    m_itemNameTextBox.Enabled = m_listView.SelectedTemplate != null && m_listView.SelectedTemplate.UserCanName;
                }

            }

            m_itemLabel.Enabled = m_itemNameTextBox.Enabled;

            // Default item names are generated only while the component name is a valid partial
            // path, since some defaults are built from it.
            CyErr err = CyDirectory.IsValidPartialPath(m_compNameTextBox.Text);
            if (err.IsOk)
            { 
                // Each name template is run through GetSpecificName, and each result overwrites
                // the previous, so the last template's name is what remains.
                if (m_itemNameTextBox.Enabled && !m_userTypedItemName && null != m_listView.SelectedTemplate)
                {
                    m_itemNameTextBox.Clear();
                    ICyEnumerable<string> tplNames = m_listView.SelectedTemplate.NameTemplates;
                    foreach (string template in tplNames)
                    {
                        m_itemNameTextBox.Text = GetSpecificName(template);
                    }
                }
                else if (!m_itemNameTextBox.Enabled && null != m_listView.SelectedTemplate &&
                    !m_listView.SelectedTemplate.MustUseTemplateName)
                {
                    // When the item name is not editable and the template does not force its own
                    // name, the component name takes the template's last dotted suffix: Comp01
                    // with template x.c gives Comp01.c.
                    string[] parts = m_listView.SelectedTemplate.NameTemplate.Split('.');
                    m_itemNameTextBox.Text = m_compNameTextBox.Text + '.' + parts[parts.Length - 1];
                }
            }
            ResumeLayout();
        }

        /// <summary>
        /// An empty template returns the component name, and a template without '#' (or with no
        /// project chosen) is returned unchanged. Otherwise '#' becomes the first two-digit counter
        /// whose file name is not yet used in the selected project.
        /// </summary>
        private string GetSpecificName(string nameTemplate)
        {
            if (string.IsNullOrEmpty(nameTemplate)) return m_compNameTextBox.Text;
            if (null == m_selectedProject || !nameTemplate.Contains("#")) return nameTemplate;


            // Get a selector
            bool validArch = !m_genericDeviceCheckBox.Checked && null != m_architectureComboBox.SelectedItem &&
                !string.IsNullOrEmpty(m_architectureComboBox.SelectedItem.ToString());
            // Each level counts only if the level above it is valid, and a checked generic box
            // invalidates all three.
            bool validFam = validArch && null != m_familyComboBox.SelectedItem &&
                !string.IsNullOrEmpty(m_familyComboBox.SelectedItem.ToString());
            bool validDev = validFam && null != m_deviceComboBox.SelectedItem &&
                !string.IsNullOrEmpty(m_deviceComboBox.SelectedItem.ToString());

            // The most specific valid level decides the selector: device, then family, then
            // architecture; with none valid, EXIST_SELECTOR is used.
            CyBlockSelector selector = CyBlockSelector.INVALID_SELECTOR;
            if (validDev)
            {
                selector = new CyBlockSelector(m_catalog.GetDevice(m_deviceComboBox.SelectedItem.ToString()));
            }
            else if (validFam)
            {
                // The family's architecture is found by scanning all architectures and taking the
                // first whose family list contains the name.
                string devFam = m_familyComboBox.SelectedItem.ToString();
                foreach (ICyDcHardwareArchitecture hwa in m_catalog.HardwareArchitectures)
                {
                    if (hwa.DeviceFamilies.Contains(devFam))
                    {
                        selector = new CyBlockSelector(devFam, hwa);
                        break;
                    }
                }
            }
            else if (validArch)
            {
                selector = new CyBlockSelector(m_catalog.GetHardwareArchitecture(m_architectureComboBox.SelectedItem.ToString()));
            }
            else
            {
                selector = CyBlockSelector.EXIST_SELECTOR;
            }

            string extension = Path.GetExtension(nameTemplate);
            CyBlockRepTypeEnum repType = CyBlockRepTypeInfo.GetRepType(extension);
            // Templates with no rep type for their extension are treated as API items, except the
            // built-in text template.
            if ((repType == CyBlockRepTypeEnum.NONE) && !ReferenceEquals(m_textFile, m_listView.SelectedTemplate))
            {
                // .h file is different for some reason. It gets the api tag.
                repType = CyBlockRepTypeInfo.GetRepType(CyPrjMgmtResource.Api);
            }
            string dirName = CyLibrary.GetFileDir(m_compNameTextBox.Text, repType, selector, m_selectedProject as ICyBlockManager);
            // Splitting on '#' gives a prefix and suffix: name_#.c gives name_ and .c, so i = 1
            // yields name_01.c. Schematic macro and documentation items use the component name
            // plus "_" as the prefix instead, giving Comp01_01 plus the suffix.
            string[] parts = nameTemplate.Split(new char[] { '#' });

            for (int i = 1; true; i++)
            {
                string nameWithCount;
                if (repType == CyBlockRepTypeEnum.SCHEMATIC_MACRO || repType == CyBlockRepTypeEnum.DOCUMENTATION)
                {
                    nameWithCount = m_compNameTextBox.Text + "_";
                }
                else
                {
                    nameWithCount = parts[0];
                }

                // Counters below 10 are padded to two digits; 10 and above are used as they are.
                nameWithCount = (i < 10) ? nameWithCount + '0' + i.ToString() + parts[parts.Length - 1] : nameWithCount + i.ToString() + parts[parts.Length - 1];
                string filePath = Path.Combine(dirName, nameWithCount);
                // Uniqueness is checked by file name across the whole selected project, and the
                // loop only returns once a free name is found.
                if (null == m_selectedProject.FindItemByName<CyPrjMgmtFile>(nameWithCount))
                {
                    return nameWithCount;
                }
            }
        }

        /// <summary>
        /// Create callback for the built-in text template: makes a new document, saves it, adds it
        /// with the build type DocumentManager assigns, then opens it. Returns false at the first
        /// failed step, and the caller then runs CleanUpBlock.
        /// </summary>
        private bool CreateTextFileOnDisk(string canonicalName, string templateFile, ICyBlockManager manager, ICyFileContainer container)
        {
            CyErr err;
            ICyDocument newDoc = m_framework.DocumentManager.NewFile(Path.GetFileName(canonicalName), canonicalName, out err);
            if (null != newDoc)
            {
                newDoc.Save();
            }
            else
            {
                return false;
            }
            CyPrjMgmtFile file = new CyPrjMgmtFile(canonicalName, m_framework.DocumentManager.GetBuildType(canonicalName));
            err = container.AddFile(file);
            if (err.IsNotOK)
            {
                return false;
            }
            m_framework.DocumentManager.OpenFile(canonicalName, out err);
            if (err.IsNotOk)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Add-existing callback for the text template: copies the user's file to the canonical
        /// path and registers it with build type NONE. AddOrReplaceFile means an entry already at
        /// that path is replaced instead of causing an error.
        /// </summary>
        private bool CopyExistingTextFile(string canonicalName, string userCanonicalName, ICyBlockManager manager, ICyFileContainer container)
        {
            CyErr err;
            err = CyFile.Copy(userCanonicalName, canonicalName);
            if (err.IsNotOk)
            {
                prj.CopyFailed(CyApp.CurrentMsgMgr, userCanonicalName, err.Message);
                return false;
            }
            CyPrjMgmtFile file = new CyPrjMgmtFile(canonicalName, CyBuildTypeMgr.NONE);
            err = container.AddOrReplaceFile(file);
            if (err.IsNotOk)
            {
                prj.CannotAdd(CyApp.CurrentMsgMgr, canonicalName, err.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the destination list: each project implementing ICyBlockManager, followed by
        /// its blocks. A single focused project is preselected, and a previous selection that is
        /// still listed takes priority over it.
        /// </summary>
        private void InitializeDestination()
        {
            Object selected = m_destinationComboBox.SelectedItem;

            m_destinationComboBox.Items.Clear();
            CyPrjMgr mgr = CyPrjMgr.GetAppPlugin();
            if (null != mgr && null != mgr.CurrentWrkspc)
            {
                List<CyPrjMgmtProject> allList = mgr.CurrentWrkspc.AllProjects;
                foreach (CyPrjMgmtProject p in allList)
                {
                    if (p is ICyBlockManager)
                    {
                        m_destinationComboBox.Items.Add(p);

                        List<CyPrjMgmtBlock> blocks = p.AllSubItems<CyPrjMgmtBlock>();
                        foreach (CyPrjMgmtBlock b in blocks)
                        {
                            m_destinationComboBox.Items.Add(b);
                        }                   
                    }
                }

                List<CyPrjMgmtProject> projs = mgr.GetFocusedProjects();
                if (projs.Count == 1 && m_destinationComboBox.Items.Contains(projs[0]))
                {
                    m_destinationComboBox.SelectedItem = projs[0];
                }

            }
            if (null != selected && m_destinationComboBox.Items.Contains(selected))
            {
                m_destinationComboBox.SelectedItem = selected;
            }
        }

        /// <summary>
        /// True only when the project itself owns a block at this canonical path; a null project
        /// gives false.
        /// </summary>
        private static bool AddingToExisitingBlock(CyPrjMgmtProject project, string path)
        {
            return (null != project &&
                null != project.FindOwnedItemByCanonicalName<CyPrjMgmtBlock>(path));
        }

        /// <summary>
        /// Runs the name through a chain of checks, reporting the first failure: empty, contains a
        /// directory separator after slashes are made uniform, invalid as a file name, invalid as a
        /// project item name, and finally unusable on disk.
        /// </summary>
        private static bool IsValidName(CyApp app, string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                prj.EmptyName(CyApp.CurrentMsgMgr);
                return false;
            }

            string canonPath = CyPathUtil.MakeSlashesUniform(path);
            if (0 <= canonPath.IndexOf(CyPathUtil.PathDirSeperator))
            {
                prj.InvalidName(app.MessageManager, path, CyPrjMgmtResource.BlockPathContainsSep);
                return false;
            }
            CyErr err = CyFile.IsValidName(path);
            if (err.IsNotOK)
            {
                prj.InvalidName(app.MessageManager, path, err.Message);
                return false;
            }
            err = CyPrjMgmtItem.IsValidName(path);
            if (err.IsNotOK)
            {
                prj.InvalidName(app.MessageManager, path, err.Message);
                return false;
            }
            try
            {
                // A real file with this name is created and deleted in the temp directory, so any
                // name the file system refuses ends up in the catch with its message.
                string tempFile = Path.Combine(Path.GetTempPath(), path);
                using (File.Create(tempFile))
                {
                    // Don't do anything
                }
                File.Delete(tempFile);
            }
            catch (Exception ex)
            {
                prj.InvalidName(app.MessageManager, path, ex.Message);
                return false;
            }

            return true;
        }

        public void AddTemplate(ICyBlockItemListViewItem template)
        {
            m_listView.AddTemplate(template);
        }

        /// <summary>
        /// Resets the per-show state, applies the allow flags, fills destinations and picks the
        /// given one, or else the first. Architecture, then family, are selected and their handlers
        /// called directly to fill the dependent lists; that order is needed because each handler
        /// fills the next list. Handlers are detached and reattached so repeated calls never add
        /// them twice.
        /// </summary>
        public void ShowDialog(ICyDcHardwareArchitecture selectedArchitecture, bool allowArchitectureSelection, string selectedDeviceFamily, bool allowFamilySelection, ICyDcDevice selectedDevice, bool allowDeviceSelection, bool genericDeviceChecked, bool allowGenericSelection, ICyPrjMgmtItem destination, bool allowDestinationSelection)
        {
            m_userTypedBlockName = false;
            m_userTypedItemName = false;
            
            m_userBlockName = string.Empty;
            m_userItemName = string.Empty;
            m_setBecauseMustBeSet = false;
            m_pathTextBox.Text = string.Empty;

            m_allowDeviceSelection = allowDeviceSelection;
            m_allowFamilySelection = allowFamilySelection;
            m_allowArchitectureSelection = allowArchitectureSelection;
            m_allowGenericSelection = allowGenericSelection;
            m_allowDestinationSelection = allowDestinationSelection;

            // Applied before the destination and target lists are filled, so the UpdateAll passes
            // they trigger see the requested state.
            m_genericDeviceCheckBox.Checked = genericDeviceChecked;

            InitializeDestination();
            if (null != destination && m_destinationComboBox.Items.Contains(destination))
            {
                m_destinationComboBox.SelectedItem = destination;
            }
            else if (m_destinationComboBox.Items.Count > 0)
            {
                m_destinationComboBox.SelectedItem = m_destinationComboBox.Items[0];
            }

            if (null != selectedArchitecture)
            {
                m_architectureComboBox.SelectedItem = selectedArchitecture.Name;
                m_architectureComboBox_SelectionChangeCommitted(null, EventArgs.Empty);
            }
            if (null != selectedDeviceFamily && selectedDeviceFamily != string.Empty)
            {
                m_familyComboBox.SelectedItem = selectedDeviceFamily;
                m_familyComboBox_SelectionChangeCommitted(null, EventArgs.Empty);
            }
            if (null != selectedDevice)
            {
                // The device must already be in the list filled by the family handler, so a family
                // must be passed along with a device.
                Trace.Assert(m_deviceComboBox.Items.Contains(selectedDevice.PartNumber), "Cannot select device, it is not part of the specified architecture");
                m_deviceComboBox.SelectedItem = selectedDevice.PartNumber;
            }

            m_destinationComboBox.SelectionChangeCommitted -= m_destinationComboBox_SelectionChangeCommitted;
            m_destinationComboBox.SelectionChangeCommitted += m_destinationComboBox_SelectionChangeCommitted;
            // Called directly so m_selectedProject and m_selectedBlock match the preselected
            // destination.
            m_destinationComboBox_SelectionChangeCommitted(null, EventArgs.Empty);

            
            m_genericDeviceCheckBox.CheckedChanged -= this.SomethingChanged;
            m_genericDeviceCheckBox.CheckedChanged += this.SomethingChanged;

            // The final pass runs after every selection is in place, then the form is shown
            // modally.
            UpdateAll();

            base.ShowDialog();
        }

        /// <summary>
        /// Same as the full overload but keeps the generic checkbox's current state.
        /// </summary>
        public void ShowDialog(ICyDcHardwareArchitecture selectedArchitecture, bool allowArchitectureSelection, string selectedDeviceFamily, bool allowFamilySelection, ICyDcDevice selectedDevice, bool allowDeviceSelection, bool allowGenericSelection, ICyPrjMgmtItem destination, bool allowDestinationSelection)
        {
            ShowDialog(selectedArchitecture, allowArchitectureSelection, selectedDeviceFamily, allowFamilySelection, selectedDevice, allowDeviceSelection, m_genericDeviceCheckBox.Checked, allowGenericSelection, destination, allowDestinationSelection);
        }

        // Gui events
        private void m_itemTextBox_TextChanged(object sender, EventArgs e)
        {
            // Only perform this if the user did it!
            if (m_itemNameTextBox.Focused)
            {
                // The Focused check separates user typing from text set in code by UpdateAll,
                // which would otherwise mark generated names as user-typed.
                m_userTypedItemName = true;
                m_userItemName = m_itemNameTextBox.Text;
                UpdateAll();
            }
        }

        private void m_blockTextBox_TextChanged(object sender, EventArgs e)
        {
            // Only perform this if the user did it!
            if (m_compNameTextBox.Focused)
            {
                m_userTypedBlockName = true;
                m_userBlockName = m_compNameTextBox.Text;
                UpdateAll();
            }
        }

        /// <summary>
        /// Acts only when the selected object changed. A user-typed component name is restored when
        /// moving to a project; selecting a component walks its parents to find its project.
        /// </summary>
        private void m_destinationComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {

            if (!ReferenceEquals(m_prevDestination, m_destinationComboBox.SelectedItem))
            {
                if ((null != m_destinationComboBox.SelectedItem)
                    && !(m_destinationComboBox.SelectedItem is CyPrjMgmtBlock)
                    && !string.IsNullOrEmpty(m_userBlockName))
                {
                    m_userTypedBlockName = true;
                    m_compNameTextBox.Text = m_userBlockName;
                }
                else
                {
                    m_userTypedBlockName = false;
                }

                if (m_destinationComboBox.SelectedItem is CyPrjMgmtBlock)
                {
                    m_selectedBlock = (CyPrjMgmtBlock)m_destinationComboBox.SelectedItem;

                    ICyBaseContainer container = m_selectedBlock.Parent;
                    while (null != container && !(container is CyPrjMgmtProject))
                    {
                        container = container.Parent;
                    }
                    m_selectedProject = container as CyPrjMgmtProject;
                }
                else if (m_destinationComboBox.SelectedItem is CyPrjMgmtProject)
                {
                    m_selectedProject = (CyPrjMgmtProject)m_destinationComboBox.SelectedItem;
                    m_selectedBlock = null;
                }
                m_prevDestination = m_destinationComboBox.SelectedItem;

                UpdateAll();
            }
        }

        /// <summary>
        /// The sentinel is ignored. Otherwise both dependent lists are cleared, families are
        /// refilled for a non-empty architecture, and the previous family is kept when the new list
        /// still contains it.
        /// </summary>
        private void m_architectureComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Handle special case of None
            if (!ReferenceEquals(m_architectureComboBox.SelectedItem, m_NoneSelected))
            {
                object lastDevFamily = m_familyComboBox.SelectedItem;
                m_familyComboBox.Items.Clear();
                m_deviceComboBox.Items.Clear();
                // The empty architecture entry leaves both the family and device lists empty.
                if (!m_architectureComboBox.SelectedItem.ToString().Equals(string.Empty))
                {
                    // Populate families based on architecture
                    ICyDcHardwareArchitecture architecture = m_catalog.GetHardwareArchitecture(m_architectureComboBox.SelectedItem.ToString());
                    // Each family list starts with an empty entry meaning no family.
                    m_familyComboBox.Items.Add(string.Empty);
                    foreach (string family in architecture.DeviceFamilies)
                    {
                        m_familyComboBox.Items.Add(family);
                    }

                    if (null == lastDevFamily || !m_familyComboBox.Items.Contains(lastDevFamily))
                    {
                        m_familyComboBox.SelectedItem = m_NoneSelected;
                        // Do not populate the devices again...
                        // Otherwise your last device selection will disappear
                    }
                    else
                    {
                        m_familyComboBox.SelectedItem = lastDevFamily;
                    }
                }
            }
            UpdateAll();
        }

        /// <summary>
        /// Mirrors the architecture handler for devices, using the selected architecture's family
        /// devices by part number and keeping the previous device when still listed.
        /// </summary>
        private void m_familyComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Handle special case of None
            if (!ReferenceEquals(m_familyComboBox.SelectedItem, m_NoneSelected))
            {
                object lastDeviceName = m_deviceComboBox.SelectedItem;
                m_deviceComboBox.Items.Clear();

                if (!string.Empty.Equals(m_familyComboBox.SelectedItem.ToString()))
                {
                    m_deviceComboBox.Items.Clear();

                    ICyDcHardwareArchitecture architecture = m_catalog.GetHardwareArchitecture(m_architectureComboBox.SelectedItem.ToString());
                    string familyName = m_familyComboBox.SelectedItem as string;
                    CyVector<string> devices = new CyVector<string>();
                    foreach (ICyDcDevice device in architecture.GetFamilyDevices(familyName))
                    {
                        devices.Add(device.PartNumber);
                    }
                    m_deviceComboBox.Items.Add(string.Empty);
                    m_deviceComboBox.Items.AddRange(devices.ToArray());

                    if (null == lastDeviceName || !m_deviceComboBox.Items.Contains(lastDeviceName))
                    {
                        m_deviceComboBox.SelectedItem = m_NoneSelected;
                    }
                    else
                    {
                        m_deviceComboBox.SelectedItem = lastDeviceName;
                    }
                }
            }
            UpdateAll();
        }

        /// <summary>
        /// Applies the template's rules when it changes. MustBeGeneric is set before
        /// MustNotBeGeneric, so a template flagged both ways ends as must-not. With no template,
        /// the split button is disabled.
        /// </summary>
        private void m_listView_SelectedTemplateChanged(object sender, EventArgs e)
        {
            ICyBlockItemListViewItem tpl = m_listView.SelectedTemplate;

            // Populate the text boxes with the defaults
            if (null != tpl)
            {
                m_itemTypeSplitButton.Enabled = true;
                MustBeGeneric = tpl.MustTargetGeneric;
                MustNotBeGeneric = tpl.MustNotTargetGeneric;
                // A forced name replaces the box text and clears the typed flag so UpdateAll
                // treats it as generated.
                if (tpl.MustUseTemplateName)
                {
                    // If not ignore anyway, pretend they didn't type it
                    m_userTypedItemName = false;
                    // Use the template name
                    m_itemNameTextBox.Text = tpl.NameTemplate;
                }
                else if (tpl.UserCanName && !string.IsNullOrEmpty(m_userItemName))
                {
                    // User can name item
                    // If the user has typed a name for a previous item, use that one at least for the first extension
                    m_userTypedItemName = true;
                    // A name the user typed earlier keeps its base name with the new template's
                    // extension: mycode.c under a .h template becomes mycode.h.
                    string extension = Path.GetExtension(tpl.NameTemplate);
                    m_itemNameTextBox.Text = Path.GetFileNameWithoutExtension(m_userItemName) + extension;
                }
                else
                {
                    // Not important if the user has typed a name in the past, I will use their name template
                    m_userTypedItemName = false;
                }

                if (tpl.MustUseTemplateName)
                {
                    // A fixed-name template filters the file browser for that exact name; other
                    // templates filter by the extensions of all their name templates.
                    m_cyEllipsisFileBrowseButton.Filter = tpl.DisplayName + "|" + tpl.NameTemplate;
                }
                else
                {
                    List<String> extensions = new List<string>(tpl.NameTemplates);
                    string[] filters = extensions.ToArray();
                    for (int i = 0; i < filters.Length; ++i)
                    {
                        filters[i] = Path.GetExtension(filters[i]);
                    }
                    m_cyEllipsisFileBrowseButton.Filter = CyBasic.CreateFilter(tpl.DisplayName, filters);
                }
            }
            else
            {
                m_itemTypeSplitButton.Enabled = false;
            }
            UpdateAll();
        }

        private void SomethingChanged(object sender, EventArgs e)
        {
            UpdateAll();
        }

        /// <summary>
        /// Cancelling keeps focus in the box until the name is valid.
        /// </summary>
        private void m_itemTextBox_Validating(object sender, CancelEventArgs e)
        {
            CyErr err = CyPrjMgmtItem.IsValidName(m_itemNameTextBox.Text);
            if (err.IsNotOk)
            {
                // Cancel the event and select the text to be corrected by the user.
                e.Cancel = true;
                prj.InvalidName(CyApp.CurrentMsgMgr, m_itemNameTextBox.Text, err.Message);
            }
        }

        private void m_blockTextBox_Validating(object sender, CancelEventArgs e)
        {
            string val;
            // The component name must be a valid identifier; val holds the detail shown in the
            // message.
            if (!CyBasic.IsValidIdentifierName(m_compNameTextBox.Text, out val))
            {
                e.Cancel = true;
                bse.InvalidIdentifierName(CyApp.CurrentMsgMgr, CyPrjMgmtResource.ComponentName, m_compNameTextBox.Text, val);
            }
        }

        /// <summary>
        /// Only the path controls follow this choice; the mode is read again from the split
        /// button's Text when the form closes.
        /// </summary>
        private void ItemClicked(string text)
        {
            bool addingExists = text == CyPrjMgmtResource.AddExistingBlock;
            m_cyEllipsisFileBrowseButton.Enabled = addingExists;
            m_pathTextBox.Enabled = addingExists;
        }

        private void m_cyEllipsisFileBrowseButton_Selected(object sender, CySelectedEventArgs e)
        {
            m_pathTextBox.Text = e.Selected;
        }

        /// <summary>
        /// Runs only for an OK result. A checked generic box leaves architecture, family and device
        /// null, so no target folders are made. An AddItem failure cancels the close so the user
        /// can fix the input.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                CyAutoPmNewComponentItemInfo info = null;
                string architecture = null;
                string family = null;
                string device = null;
                string componentName = m_compNameTextBox.Text;
                string itemName = m_itemNameTextBox.Text;
                if (CheckState.Unchecked == m_genericDeviceCheckBox.CheckState)
                {
                    architecture = m_architectureComboBox.Text;
                    family = m_familyComboBox.Text;
                    device = m_deviceComboBox.Text;
                }
                string sourcePath = null;
                bool addingItems = false;
                // Add-existing mode is chosen by comparing the split button's Text with the
                // AddExistingBlock resource string.
                if (m_itemTypeSplitButton.Text == CyPrjMgmtResource.AddExistingBlock)
                {
                    sourcePath = m_pathTextBox.Text;
                    addingItems = true;
                }
                // The template type picks the info class. Some types take no item name, target or
                // source, and INVALID, PMTPL_COUNT and unknown types leave info null, so nothing
                // is added and the form closes.
                switch (m_listView.SelectedTemplate.TemplateType)
                {
                    case CyAutoPmTplType.SYMBOL_MACRO:
                        info = new CySymbolWizardInfo(componentName, itemName);
                        break;
                    case CyAutoPmTplType.KEIL_ASM:
                        info = new CyAutoPmNew8051KeilAsmInfo(componentName, itemName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.GNU_ARM_AS:
                        info = new CyAutoPmNewGnuArmAsmInfo(componentName, itemName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.RVCT_ARM_AS:
                        info = new CyAutoPmNewRvArmAsmInfo(componentName, itemName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.API_C:
                        info = new CyAutoPmNewApiCInfo(componentName, itemName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.API_H:
                        info = new CyAutoPmNewApiHInfo(componentName, itemName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.CS_DESIGNER:
                        info = new CyAutoPmNewCSharpInfo(componentName, itemName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.CS_RESX_DESIGNER:
                        info = new CyAutoPmNewResxInfo(componentName, itemName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.VERILOG:
                        info = new CyAutoPmNewVerilogInfo(componentName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.DOC_CHM:
                        info = new CyAutoPmNewDocInfo(componentName, itemName, sourcePath);
                        break;
                    case CyAutoPmTplType.FRMWR_CTRL:
                        info = new CyAutoPmNewControlInfo(componentName, sourcePath);
                        break;
                    case CyAutoPmTplType.FRMWR_EXCL:
                        info = new CyAutoPmNewExcludeInfo(componentName, architecture, family, device);
                        break;
                    case CyAutoPmTplType.DMA_CAP:
                        info = new CyAutoPmNewDmaCapInfo(componentName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.TUNER_DLL:
                        info = new CyAutoPmNewTunerDllInfo(componentName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.SCH_MODE:
                        info = new CyAutoPmNewSchInfo(componentName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.SYMBOL:
                        info = new CyAutoPmNewSymbolInfo(componentName, sourcePath);
                        break;
                    case CyAutoPmTplType.MISC:
                        info = new CyAutoPmNewMiscInfo(componentName, itemName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.SCHEMATIC_MACRO:
                        info = new CyAutoPmNewSchMacroInfo(componentName, itemName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.LAYOUT:
                        info = new CyAutoPmNewDbgXmlInfo(componentName, architecture, family, device, sourcePath);
                        break;
                    case CyAutoPmTplType.INVALID:
                    case CyAutoPmTplType.PMTPL_COUNT:
                    default:
                        break;
                }
                CyPrjMgmtBaseContainer theContainer;
                // A selected component is the container; otherwise the item goes into the selected
                // project.
                if (null != this.m_selectedBlock)
                {
                    theContainer = this.m_selectedBlock;
                }
                else
                {
                    theContainer = this.m_selectedProject;
                }

                if (null != info && null != itemName)
                {
                    //Don't present the user with reporting an inability to hide the form, they know if they can continue or not.
                    CyPrjMgmtItem item;
                    CyErr err = AddItem(this.m_framework, theContainer, info, m_listView.Templates, addingItems, out item);
                    e.Cancel = err.IsNotOK;
                    if (err.IsOK)
                    {
                        // After a successful add, CheckedChanged is detached; ShowDialog attaches
                        // it again on the next show.
                        m_genericDeviceCheckBox.CheckedChanged -= this.SomethingChanged;

                    }

                }
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Uses the first template whose type matches info, refuses a must-not-be-generic template
        /// without an architecture, and checks any source path and its extension before
        /// SharedBlockCreation does the work. Being static, it needs only a framework, container
        /// and template list, not a dialog instance.
        /// </summary>
        internal static CyErr AddItem(WellaTo fwk, CyPrjMgmtBaseContainer container, CyAutoPmNewComponentItemInfo info, IEnumerable<ICyBlockItemListViewItem> templates, bool isAddExisting, out CyPrjMgmtItem item)
        {
            CyErr err = CyErr.Ok;
            item = null;
            ICyBlockItemListViewItem selectedTpl = null;
            // Find the correct template to be used
            foreach (ICyBlockItemListViewItem tpl in templates)
            {
                if(tpl.TemplateType == info.TemplateType)
                {
                    selectedTpl = tpl;
                    break;
                }
            }
            if (null == selectedTpl)
            {
                return new CyErr("Invalid or unsupported component item template type '{0}'", info.TemplateType);
            }
            if (selectedTpl.MustNotTargetGeneric && string.IsNullOrEmpty(info.Architecture))
            {
                string error = "Item cannot be generic. Choose an architecture and/or family and/or device to place this file.";
                prj.InvalidName(CyApp.CurrentMsgMgr, info.ItemName, error);
                return new CyErr(error);
            }
            if (null != info.SourceLocation)
            {
                // Validation
                string sourceLocation = info.SourceLocation;
                err = CyPrjMgmtItem.IsValidName(sourceLocation);
                if (err.IsNotOk)
                {
                    prj.InvalidPath(CyApp.CurrentMsgMgr, sourceLocation, err.Message);
                    return new CyErr("Unable to find file {0} : {1}", sourceLocation, err.Message);
                }
                else
                {
                    err = CyDirectory.IsValidPath(sourceLocation);
                    if (err.IsNotOk)
                    {
                        prj.InvalidPath(CyApp.CurrentMsgMgr, sourceLocation, err.Message);
                        return new CyErr("Invalid path '{0}' : {1}", sourceLocation, err.Message);
                    }
                }
                
                // A template name with no extension accepts any source. Otherwise the extensions
                // must be equal: with templates x.c and x.h, source a.h matches, while a.txt fails
                // and the message lists ".c | .h".
                bool found = false;
                // empty extension always matches, so support this case
                string ext = Path.GetExtension(sourceLocation);
                
                foreach(string tpl in selectedTpl.NameTemplates)
                {
                    string aExt = Path.GetExtension(tpl);
                    if (string.IsNullOrEmpty(aExt) || aExt == ext)
                    {
                        found = true;
                        
                    }
                }
                if (!found)
                {
                    StringBuilder tplExtension =  new StringBuilder();
                    bool first = true;
                    foreach (string templateExtensions in selectedTpl.NameTemplates)
                    {
                        if (!first)
                        {
                            tplExtension.Append(" | ");
                        }
                        tplExtension.Append(Path.GetExtension(templateExtensions));
                        first = false;
                    }
                    // A source with no extension is shown as "No Extension" in the message.
                    string currentExt = Path.GetExtension(sourceLocation);
                    if (string.IsNullOrEmpty(currentExt))
                    {
                        currentExt = "No Extension";
                    }
                    prj.IncompatibleFileType(CyApp.CurrentMsgMgr, currentExt, selectedTpl.DisplayName, tplExtension.ToString());
                    return new CyErr("Invalid extension '{0}' for item type '{1}'.", ext, info.TemplateType);
                }
            }
            
            // The item found after creation is returned through the out parameter; it stays null
            // on error or a declined overwrite.
            err = SharedBlockCreation(isAddExisting, fwk, container, info, selectedTpl, out item);
            return err;
        }
        #endregion
    }
}
