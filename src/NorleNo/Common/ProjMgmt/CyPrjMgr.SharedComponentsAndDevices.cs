/*
 * Creates component items inside a project's component, architecture, and family or device folder
 * hierarchy, and removes any folders it newly made if a step fails. It also opens the device
 * selector dialog for PrivoNo executable projects. A closing handler on that dialog can veto a
 * device change across architectures, or one that leaves files with build properties invalid for
 * the new device. Finally it gathers (buildable, build contexts) pairs for a project or a whole
 * workspace according to the build action, and saves modified files before builds. The methods
 * share the instance's prj message object, ExplorerWindow, CurrentWrkspc and m_buildStsMsgWriter.
 */
#region Using directives

using NorleNo.Extensions.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Gde;
using NorleNo.Common.ProjMgmt.DeviceSelector;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.JalneMex;
using ICSharpCode.SharpZipLib.Zip;
#endregion

namespace NorleNo.Common.ProjMgmt
{
    public partial class CyPrjMgr : ICyPlugin, ICyCommandTarget, ICyRfrReceivingClient,
                                   ICyAutoArchiverTester, ICyPdlDocumentationPathProvider
    {
        #region Shared Component Methods

        /// <summary>
        /// Validates both names, then rejects a restricted extension unless the name is fixed, and
        /// works out the folder paths. It records which directories do not yet exist on disk. It
        /// then finds or creates, in order, the component, the architecture folder and the family
        /// or device folder, and each one becomes the container for the next. The selected template
        /// then adds an existing file or creates a new one in the deepest container. Every failure
        /// after the paths are known goes through CleanUpComponent before returning its error.
        /// </summary>
        private CyErr SharedComponentCreation(bool isAddExisting, CyPrjMgmtBaseContainer container, CyAutoPmNewComponentItemInfo info, ICyComponentItemListViewItem selectedTpl, out CyPrjMgmtItem item)
        {
            // Set first so every early return, including the cancel path, leaves the out parameter
            // null.
            item = null;
            CyErr err;

            //check if the name for the new item is valid
            CyApp app = CyApp.GetCurrentApp();
            Trace.Assert(app != null, "CyApp is null");
            if (!IsValidName(app, info.ComponentName))
            {
                return new CyErr(String.Format("Invalid component name: {0}", info.ComponentName));
            }
            if (!IsValidName(app, info.ItemName))
            {
                return new CyErr(String.Format("Invalid file name: {0}", info.ItemName));
            }

            //Before creating the component item check if the item name has a conflicting
            //extension. In this case we do not allow the user adding files with extension
            // ".v", ".cysch" and ".cysym" because these are reserved names.
            if (!info.HasFixedName)
            {
                // Path.GetExtension keeps the leading dot, so "top.cysch" gives ".cysch". A name
                // without an extension gives an empty string, which matches none of the three.
                string extension = Path.GetExtension(info.ItemName);
                if (CyBasic.StringEqual(extension, ".v") ||
                    CyBasic.StringEqual(extension, ".cysch") ||
                    CyBasic.StringEqual(extension, ".cysym"))
                {
                    prj.ComponentExtensionRestricted(CyApp.CurrentMsgMgr, info.ItemName, extension);

                    return new CyErr(String.Format("The item name {0} is using a restricted extension.", info.ItemName));
                }
            }

            // container is project if device paths are null, else container is device path project
            // Container can be the device path project, since the paths can be null
            CyPrjMgmtComponent comp;
            CyPrjMgmtProject project = container.Project;
            CyPrjMgmtPhyFolder arch = null;
            CyPrjMgmtPhyFolder fam = null;
            CyPrjMgmtPhyFolder dp = null;
            bool deviceFolderCreated = false;
            bool familyFolderCreated = false;
            bool architectureFolderCreated = false;
            bool componentFolderCreated = false;

            // The folder structure of the new component item
            string componentPath = Path.Combine(project.VirtualDirectoryName, info.ComponentName);
            string architecturePath = null;
            string familyPath = null;
            string devicePath = null;
            if (info.Architecture != null)
            {
                architecturePath = Path.Combine(componentPath, info.Architecture);
                if (info.Family != null && info.PartNumber == null)
                {
                    familyPath = Path.Combine(architecturePath, info.Family);
                }
                if (info.PartNumber != null)
                {
                    devicePath = Path.Combine(architecturePath, info.PartNumber);
                }
            }

            // Determine which folders have to be created
            if (!String.IsNullOrEmpty(componentPath) 
                && !Directory.Exists(componentPath))
            {
                // These flags are taken before anything is created, so they mark only the
                // directories missing beforehand. CleanUpComponent deletes just those and leaves
                // folders that already existed on disk.
                componentFolderCreated = true;
            }
            if (!String.IsNullOrEmpty(architecturePath) 
                && !Directory.Exists(architecturePath))
            {
                architectureFolderCreated = true;
            }
            if (!String.IsNullOrEmpty(familyPath) 
                && !Directory.Exists(familyPath))
            {
                familyFolderCreated = true;
            }
            if (!String.IsNullOrEmpty(devicePath) 
                && !Directory.Exists(devicePath))
            {
                deviceFolderCreated = true;
            }
            // Null when the project does not implement ICyComponentManager; this is checked only
            // when a new component has to be created.
            ICyComponentManager compManager = project as ICyComponentManager;

            // Determine which existing folder we need to refer to
            bool addingToExistingComponent = AddingToExisitingComponent(project, componentPath);
            // An existing component with this canonical name is reused as the container, so items
            // from several calls share one component folder.
            if (addingToExistingComponent)
            {
                container = comp = project.FindItemByCanonicalName
                    <CyPrjMgmtComponent>(CyAbsPath.Convert(componentPath).Value, false);
            }
            else //create a new component container
            {
                if (compManager == null)
                {
                    return new CyErr(String.Format("Project {0} does not support components.",
                        project.DisplayName));
                }
                // The container and comp are assigned together, so the architecture lookup below
                // runs inside the new component.
                container = comp = compManager.CreateComponent(componentPath, out err);
                if (err.IsNotOk)
                {
                    prj.CannotAdd(app.MessageManager, componentPath, err.Message);
                    // No folder objects exist yet at this point, so only the flags and paths drive
                    // the rollback.
                    CleanUpComponent(deviceFolderCreated, familyFolderCreated, architectureFolderCreated,
                                 componentFolderCreated, devicePath, familyPath, architecturePath,
                                 componentPath, null, null, null, comp, compManager);
                    return err;
                }
            }

            // Create architecture folder
            if (!String.IsNullOrEmpty(architecturePath))
            {
                // An architecture folder already known to the component is reused; a new one is
                // created under the component only when the lookup returns null.
                container = arch = comp.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(CyAbsPath.Convert(architecturePath).Value, true);
                if (container == null)
                {
                    container = arch = comp.CreatePhyFolder(architecturePath, out err);
                    if (err.IsNotOk)
                    {
                        prj.CannotAdd(app.MessageManager, architecturePath, err.Message);
                        CleanUpComponent(deviceFolderCreated, familyFolderCreated, architectureFolderCreated,
                                 componentFolderCreated, devicePath, familyPath, architecturePath,
                                 componentPath, null, fam, arch, comp, compManager);
                        return err;
                    }
                }
            }

            // Create family folder
            if (!String.IsNullOrEmpty(familyPath) && arch != null)
            {
                container = fam = comp.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(CyAbsPath.Convert(familyPath).Value, true);
                if (container == null)
                {
                    // The family folder is created under the architecture folder, mirroring how
                    // familyPath was built from architecturePath.
                    container = fam = arch.CreatePhyFolder(familyPath, out err);
                    if (err.IsNotOk)
                    {
                        prj.CannotAdd(app.MessageManager, familyPath, err.Message);
                        CleanUpComponent(deviceFolderCreated, familyFolderCreated, architectureFolderCreated,
                                 componentFolderCreated, devicePath, familyPath, architecturePath,
                                 componentPath, null, fam, arch, comp, compManager);
                        return err;
                    }
                }
            }

            // Create device folder
            if (!String.IsNullOrEmpty(devicePath) && arch != null)
            {
                container = dp = comp.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(CyAbsPath.Convert(devicePath).Value, true);
                if (container == null)
                {
                    // The device folder also hangs off the architecture folder, because devicePath
                    // is the architecture path plus the part number.
                    container = dp = arch.CreatePhyFolder(devicePath, out err);
                    if (err.IsNotOk)
                    {
                        prj.CannotAdd(app.MessageManager, devicePath, err.Message);
                        CleanUpComponent(deviceFolderCreated, familyFolderCreated, architectureFolderCreated,
                                 componentFolderCreated, devicePath, familyPath, architecturePath,
                                 componentPath, dp, fam, arch, comp, compManager);
                        return err;
                    }
                }
            }

            // Get Canonical name of component item
            string componentItemCanonicalName = app.PathUtil.CreateCanonical(
                Path.Combine(container.VirtualDirectoryName, info.ItemName),
                app.InstallLocation, out err);

            // Create the component item
            if (isAddExisting)
            {
                // Adding an existing file needs a source path. This return happens after the
                // folders were made, so CleanUpComponent removes the new folders first.
                if (String.IsNullOrEmpty(info.SourceLocation))
                {
                    prj.ExistingFilePathRequired(CyApp.CurrentMsgMgr);
                    CleanUpComponent(deviceFolderCreated, familyFolderCreated, architectureFolderCreated,
                                 componentFolderCreated, devicePath, familyPath, architecturePath,
                                 componentPath, dp, fam, arch, comp, compManager);
                    return new CyErr("No existing file path is specified.");
                }
                // The template adds the file found at SourceLocation under the computed canonical
                // name. A false result rolls back the folders made above.
                bool addedComponent = selectedTpl.AddExistingComponentItem(componentItemCanonicalName, info.SourceLocation, compManager, container, info.Config);
                if (!addedComponent)
                {
                    CleanUpComponent(deviceFolderCreated, familyFolderCreated, architectureFolderCreated,
                                 componentFolderCreated, devicePath, familyPath, architecturePath,
                                 componentPath, dp, fam, arch, comp, compManager);
                    return new CyErr(String.Format("Unable to add file '{0}' to component {1}.",
                        componentItemCanonicalName, info.ComponentName));
                }
            }
            else
            {
                // Reset before the call so a flag left over from an earlier creation cannot turn
                // this failure into a silent cancel. The template sets it when the user backs out.
                Common.CyPrjMgmtCommon.LastCreateCancelled = false;
                bool createdComponent = selectedTpl.CreateNewComponentItem(componentItemCanonicalName, compManager, container, info);
                
                if (!createdComponent)
                {
                    CleanUpComponent(deviceFolderCreated, familyFolderCreated, architectureFolderCreated,
                                     componentFolderCreated, devicePath, familyPath, architecturePath,
                                     componentPath, dp, fam, arch, comp, compManager);
                    // The user cancelled (the symbol wizard, an overwrite): no item and no error.
                    if (Common.CyPrjMgmtCommon.LastCreateCancelled)
                        return CyErr.Ok;
                    return new CyErr(String.Format("Unable create new file '{0}' in component {1}.",
                        componentItemCanonicalName, info.ComponentName));
                }
            }
            // The explorer is refreshed before the new item is looked up from the container.
            ExplorerWindow.UpdateView();

            //Get the actual design item
            item = container.FindItemByCanonicalName<CyPrjMgmtItem>(CyAbsPath.Convert(componentItemCanonicalName).Value, true);
            return CyErr.Ok;
        }

        /// <summary>
        /// Undoes creation from the deepest level upward: device, family, architecture, then
        /// component. For each level whose created flag is set, it detaches the model object from
        /// its parent when both are known, then deletes the directory. Levels whose flag is false
        /// are left alone, even when their objects are passed in.
        /// </summary>
        private static void CleanUpComponent(bool deviceFolderCreated, bool familyFolderCreated,
                                    bool architectureFolderCreated, bool componentFolderCreated,
                                    string devicePath, string familyPath, string architecturePath, string componentPath,
                                    CyPrjMgmtPhyFolder deviceFolder, CyPrjMgmtPhyFolder familyFolder, CyPrjMgmtPhyFolder architectureFolder,
                                    CyPrjMgmtComponent component, ICyComponentManager componentManager)
        {
            if (deviceFolderCreated)
            {
                if (architectureFolder != null && deviceFolder != null)
                {
                    architectureFolder.RemoveItem(deviceFolder);
                }
                CyDirectory.Delete(devicePath);
            }
            if (familyFolderCreated)
            {
                if (architectureFolder != null && familyFolder != null)
                {
                    architectureFolder.RemoveItem(familyFolder);
                }
                CyDirectory.Delete(familyPath);
            }
            if (architectureFolderCreated)
            {
                if (component != null && architectureFolder != null)
                {
                    component.RemoveItem(architectureFolder);
                }
                CyDirectory.Delete(architecturePath);
            }
            if (componentFolderCreated)
            {
                if (componentManager != null && component != null)
                {
                    componentManager.RemoveComponent(component);
                }
                CyDirectory.Delete(componentPath);
            }
            CyPrjMgmtProject proj = componentManager as CyPrjMgmtProject;
            // Clearing the modified flag keeps a rolled-back attempt from leaving the project
            // marked as changed.
            proj.pvt_SetModFlag = false;
            CyPrjMgr prjMgr = GetAppPlugin();
            if (prjMgr != null)
            {
                // Refreshes the explorer of the running plugin instance, because this method is
                // static and has no ExplorerWindow of its own.
                prjMgr.ExplorerWindow.UpdateView();
            }
        }

        /// <summary>
        /// True only when a project is given and a component with this canonical name is found,
        /// using the same non-recursive lookup that SharedComponentCreation uses to fetch that
        /// component.
        /// </summary>
        private static bool AddingToExisitingComponent(CyPrjMgmtProject project, string path)
        {
            return project != null &&
                   project.FindItemByCanonicalName<CyPrjMgmtComponent>
                          (CyAbsPath.Convert(path).Value, false) != null;
        }

        #endregion

        #region Device Selector

        /// <summary>
        /// Context-menu handler for the device selector.
        /// </summary>
        void DeviceSelectorFromContextMenu(object sender, 
           CyCommandClickedEventArgs e)
        {

            // The project focused in the workspace explorer is preferred. If it is not a PrivoNo
            // executable project, the current project is used. If neither is one,
            // OpenDeviceSelector receives null and does nothing.
            CyPrjMgmtProjectPrivoNoExe affectedPrj =
                (FocusedProjectInWkspExp as CyPrjMgmtProjectPrivoNoExe)
                ??
                (CurrentWrkspc.CurrentProject as CyPrjMgmtProjectPrivoNoExe);

            OpenDeviceSelector(affectedPrj);
        }

        /// <summary>
        /// Project-menu handler: it uses only the current project and ignores which project is
        /// focused in the explorer.
        /// </summary>
        void DeviceSelectorFromProjectMenu(object sender, 
            CyCommandClickedEventArgs e)
        {
            OpenDeviceSelector(CurrentWrkspc.CurrentProject as
                CyPrjMgmtProjectPrivoNoExe);
        }

        /// <summary>
        /// Opens the device selector dialog. This method will be called by
        /// NBA directly.
        /// </summary>
        /// <param name="projName">The name of the current project</param>
        /// <param name="nbaDevice">Preselected device</param>
        /// <returns>Selected device if ok was chosen.</returns>
        public ICyDcDevice SelectNewDeviceForProject(String projName, ICyDcDevice nbaDevice)
        {
            CyDeviceSelectorState state = null;
            return OpenDeviceSelector(null, projName, nbaDevice, false, ref state);
        }

        /// <summary>
        /// Open the device selector in case the selected project is a PrivoNo project.
        /// </summary>
        private void OpenDeviceSelector(CyPrjMgmtProjectPrivoNoExe affectedPrj)
        {

            // A null project, such as one that is not a PrivoNo executable, means no dialog is
            // shown.
            if (affectedPrj != null)
            {
                // The selector state saved earlier is stored as custom data keyed by the GUID of
                // the CyDeviceSelectorState type. It is passed by ref so the dialog can replace
                // it.
                CyDeviceSelectorState devSelState = (CyDeviceSelectorState)affectedPrj.GetCustomData(typeof(CyDeviceSelectorState).GUID);
                ICyDcDevice selectedDevice = OpenDeviceSelector(affectedPrj,
                                                       affectedPrj.VirtualName,
                                                       affectedPrj.SelectedDevice,
                                                       true, ref devSelState);

                // The project changes only when OK returns a different device. Choosing the same
                // device leaves the project, its stored state and its modified flag untouched.
                if (selectedDevice != null && selectedDevice != affectedPrj.SelectedDevice)
                {
                    affectedPrj.SelectedDevice = selectedDevice;
                    affectedPrj.RegisterCustomData(typeof(CyDeviceSelectorState).GUID, devSelState);
                    affectedPrj.OnModified();
                }
            }
        }

        /// <summary>
        /// Returns the device chosen with OK, or null when the selector plugin is unavailable or
        /// the dialog closes any other way. The state is replaced only on OK.
        /// </summary>
        private ICyDcDevice OpenDeviceSelector(CyPrjMgmtProjectPrivoNoExe affectedProj, String projName,
                                                     ICyDcDevice currentDevice,
                                                     bool enableAutoDevSel,
                                                     ref CyDeviceSelectorState state)
        {
            ICyDcDevice selectedDevice = null;
            CyDeviceSelectorPlugin devSel = CyDeviceSelectorPlugin.GetAppPlugin();
            if (devSel != null)
            {
                //Add additional form close handling to check if the
                //device selection and the selected project can be
                //migrated.
                FormClosingEventHandler fch = delegate(object sender, FormClosingEventArgs e)
                {
                    CyDeviceSelector ds = (CyDeviceSelector)sender;
                    if (ds.DialogResult != DialogResult.OK)
                    {
                        return;
                    }

                    ICyDcDevice newDevice = ds.SelectedDevice;
                    // Checks run only when a device was already set and the user picked a
                    // different one.
                    if (currentDevice != newDevice && currentDevice != null)
                    {
                        // Device migration across Architectures is not supported
                        // The available devices are truncated based on the active project at designtime and proper
                        // warning messages are shown at runtime
                        if (currentDevice.HardwareDie.HardwareArchitecture != newDevice.HardwareDie.HardwareArchitecture)
                        {
                            using (CyFamilyMigrationDialog dlg = new CyFamilyMigrationDialog(currentDevice, newDevice, projName, true))
                            {
                                e.Cancel = dlg.ShowDialog() == DialogResult.Cancel;
                            }
                        }
                        // Otherwise, if we are changing devices within the same architecture, run multicore validation
                        else if (affectedProj != null)
                        {
                            // When the architecture stays the same, these are the project files
                            // whose build properties do not fit the new device.
                            List<string> InvalidFileList = affectedProj.FindFilesWithInvalidBuildProperties(newDevice);
                            CyPrjMgr prjMgr = GetAppPlugin();
                            string CPCompilationIncompatibilityReport = String.Empty; // Report validation problems and give user option to abort device change
                            string ErrorMessage = null;
                            StringBuilder message = new StringBuilder();
                            // Example: invalid files a.c and b.c give the summary formatted with
                            // "a.c, b.c", then a blank line, then the conclusion text.
                            // ErrorMessage starts null, and += on null yields just the formatted
                            // string.
                            if (InvalidFileList.Count > 0)
                            {
                                ErrorMessage += String.Format(CyPrjMgmtResource.MulticoreInvalidFilesSummary, String.Join(", ", InvalidFileList));
                                message = message.AppendLine(ErrorMessage);
                                message = message.AppendLine(""); // Blank line between error message and what to do
                            }

                            if (InvalidFileList.Count > 0)
                            {
                                message = message.AppendLine(CyPrjMgmtResource.MulticoreMissingInvalidConclusion);
                                CPCompilationIncompatibilityReport = message.ToString();
                            }
                            // An empty report means no prompt. If the user answers Cancel, the
                            // selector stays open.
                            if (!String.IsNullOrEmpty(CPCompilationIncompatibilityReport))
                            {
                                CyStsMsgDisp.CyDialogResult result = prj.MissingOrInvalidMulticoreFiles(CyApp.CurrentMsgMgr, CPCompilationIncompatibilityReport);
                                e.Cancel = result == CyStsMsgDisp.CyDialogResult.CANCEL;
                            }
                        }
                    }
                };

                // Example: projName "work/Blink.prj" with part "X" gives "Blink - X", and the
                // dialog title becomes the default title followed by " - [Blink - X]". Without a
                // current device the title is just "Blink".
                string title = currentDevice == null ? Path.GetFileNameWithoutExtension(projName) : String.Format("{0} - {1}", Path.GetFileNameWithoutExtension(projName), currentDevice.PartNumber);

                devSel.DeviceSelectorTitleText = String.Format("{0} - [{1}]",
                                                                devSel.DefaultTitleText, title);			

                // Preselects the current device so the dialog opens on it.
                devSel.SelectedDevice = currentDevice;

                if (DialogResult.OK == devSel.ShowDevSel(DesignerFramework.Form, fch, projName, enableAutoDevSel, state))
                {
                    selectedDevice = devSel.SelectedDevice;
                    //the last selected device will be stored only if the
                    // dialog is closed by the ok button.
                    devSel.StoreLastSelectedDevice(selectedDevice);
                    // The state is taken only after OK; otherwise the ref argument keeps the value
                    // passed in.
                    state = devSel.GetDevSelState();
                }
            }
            return selectedDevice;
        }
        #endregion

        #region Project Processing

        private void NewProjectClicked(object sender,
                                  CyCommandClickedEventArgs e)
        {
            ShowNewPrjDialog(null);
        }

        private void ExampleDesignClicked(object sender, CyCommandClickedEventArgs e)
        {
            LaunchExampleProjectDialog(null);
        }

        public void LaunchExampleProjectDialog(IEnumerable<string> compNames)
        {
            ExamplePrjMgr.ExamplePrjDialogHandler(compNames, DesignerFramework);
        }

        /// <summary>
        /// Saves every modified file in the current workspace. It returns false, and writes a build
        /// failure line, if any of them could not be saved.
        /// </summary>
        internal bool SaveBuildRelatedFiles()
        {
            ICyEnumerable<ICyLoadedFile> modifiedFiles = GetModifiedFilesInContainer(CurrentWrkspc);
            bool allSaved = SaveModifiedFiles(modifiedFiles);

            // Display a message to indicate that the build has failed if the save
            // failed.
            if (!allSaved)
            {
                m_buildStsMsgWriter.WriteLine("Build failed - one or more files could not be saved.");
            }

            return allSaved;
        }

        /// <summary>
        /// Saves only modified .cs and .resx files that belong to the given container. A file still
        /// marked modified after Save counts as a failure, which makes the result false.
        /// </summary>
        private bool SaveCustomizerBuildRelatedFiles(ICyBaseContainer container)
        {
            bool allSaved = true;
            CyDocumentManager docMgr = DesignerFramework.DocumentManager;
            ICollection<ICyLoadedFile> modifiedFiles = docMgr.GetModifiedFiles();

            string canonicalName;
            foreach (ICyLoadedFile modifiedFile in modifiedFiles)
            {
                canonicalName = modifiedFile.CanonicalName;
                if (IsCustomizerSrcFile(canonicalName))
                {
                    // Modified customizer files outside this container are skipped and do not
                    // affect the result.
                    if (container.FindItemByCanonicalName
                        <CyPrjMgmtFile>(CyAbsPath.Convert(canonicalName).Value, false) == null)
                    {
                        continue;
                    }
                    else
                    {
                        modifiedFile.Save();
                        allSaved &= !modifiedFile.IsModified;
                    }
                }
            }

            // Display a message to indicate that the build has failed if the save
            // failed.
            if (!allSaved)
            {
                m_buildStsMsgWriter.WriteLine("Customizer build failed - one or more files could not be saved.");
            }

            return allSaved;
        }

        private static bool IsCustomizerSrcFile(string canonicalName)
        {
            // Compares the extension through CyBasic.StringEqual, the same comparison used for the
            // restricted extensions above.
            bool isCs = CyBasic.StringEqual(Path.GetExtension(canonicalName), ".cs");
            bool isResx = CyBasic.StringEqual(Path.GetExtension(canonicalName), ".resx");
           
            return isCs || isResx;
        }

        void CancelBuild(object sender, CyCommandClickedEventArgs e)
        {
            CancelBuild();
        }

        /// <summary>
        /// Dispatches on the action. BUILD, REBUILD and CLEAN share one path, and any other action
        /// yields an empty list with Ok.
        /// </summary>
        public static CyErr GetBuildItems(CyPrjMgmtProject project, CyBuildAction action,
            out List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> buildItems)
        {
            CyErr err = CyErr.Ok;
            switch (action)
            {
                case CyBuildAction.GENERATE_API:
                    err = GetGenerateAPIItems(project, out buildItems);
                    break;
                case CyBuildAction.BUILD:
                case CyBuildAction.REBUILD:
                case CyBuildAction.CLEAN:
                    err = GetStandardBuildActionItems(project, out buildItems);
                    break;
                default:
                    buildItems = new List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>>();
                    break;
            }
            return err;
        }

        /// <summary>
        /// API generation uses one pair: the project with all of its build contexts, and no
        /// dependency projects.
        /// </summary>
        private static CyErr GetGenerateAPIItems(CyPrjMgmtProject project, 
            out List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> buildItems)
        {
            buildItems = new List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>>();
            buildItems.Add(new CyPair<ICyBuildable, IEnumerable<CyBuildContext>>(project, project.GetBuildContexts()));
            return CyErr.Ok;
        }

        /// <summary>
        /// The SortedSet orders the contexts for the given configuration by CyBuildContext's
        /// comparison and drops duplicates.
        /// </summary>
        public static SortedSet<CyBuildContext> GetSortedBuildOrder(CyPrjMgmtProject project, string config)
        {
            SortedSet<CyBuildContext> buildContexts = new SortedSet<CyBuildContext>(project.GetBuildContexts(config));
            return buildContexts;
        }

        private static CyErr GetStandardBuildActionItems(CyPrjMgmtProject project,
            out List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> buildItems)
        {
            CyErr err = CyErr.Ok;
            buildItems = new List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>>();
            if (project != null)
            {
                // Without a workspace, the configuration falls back to "Release" and the build
                // chain is just the project itself.
                string config = project.Workspace != null ? project.Workspace.CurrentConfig : "Release";

                //get the build order of the project chain to this project
                List<string> prjNames = project.Workspace != null ? project.Workspace.GetBuildOrder(project) : new List<string>(){project.VirtualName};
                // The names come from the project's build order within its workspace and are
                // turned into project instances in that order.
                List<CyPrjMgmtProject> prjList = CyPrjMgmtPrjFactory.GetProjInstList(prjNames);

                //now make sure all the build targets in the projects are included in the
                //return buildTargets
                SortedSet<CyBuildContext> buildContext;
                foreach(CyPrjMgmtProject prj in prjList)
                {
                    buildContext = GetSortedBuildOrder(prj, config);

                    // For library projects, any file in the library project could be
                    // part of any configuration of the project that is including the library.
                    if (prj is CyPrjMgmtProjectLib)
                    {
                        // config has been already set to the configuration of the main project
                        // within this function. Get the build contexts for the library project
                        foreach(CyBuildContext bCon in project.GetBuildContexts(config))
                        {
                            // Adding to the SortedSet merges contexts the library already has, so
                            // only the main project's new contexts grow the set.
                            buildContext.Add(bCon);
                        }
                    }
                    buildItems.Add(new CyPair<ICyBuildable,IEnumerable<CyBuildContext>>(prj, buildContext));
                }
            }
            else
            {
                err = new CyErr("Unable to get build items, project is null");
            }
            return err;
        }

        /// <summary>
        /// Builds the per-project lists in workspace build order and merges pairs that refer to the
        /// same buildable object. This collapses a library or dependency that several projects
        /// include into one entry. A pair is added the first time its buildable appears, so the
        /// list order follows first appearance.
        /// </summary>
        public static CyErr GetBuildItems(CyPrjMgmtWrkspc wrkspc, CyBuildAction action,
            out List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> buildItems)
        {
            CyErr err = CyErr.Ok;
            // Get the files to be built in each project in a tuple with the main build
            // target
            buildItems = new List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>>();
            if (wrkspc != null)
            {            
                List<string> prjs = wrkspc.GetBuildOrder();
                List<CyPrjMgmtProject> prjInsts = CyPrjMgmtPrjFactory.GetProjInstList(prjs);
                List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>> prjItems;
                foreach (CyPrjMgmtProject proj in prjInsts)
                {
                    prjItems = new List<CyPair<ICyBuildable, IEnumerable<CyBuildContext>>>();
                    // A project whose lookup fails adds nothing. err keeps the result of the most
                    // recent project, so that is what the method returns.
                    err = GetBuildItems(proj, action, out prjItems);
                    if (err.IsOk)
                    {
                        foreach (CyPair<ICyBuildable, IEnumerable<CyBuildContext>> item in prjItems)
                        {
                            bool alreadyContains = false;
                            foreach (CyPair<ICyBuildable, IEnumerable<CyBuildContext>> buildItem in buildItems)
                            {
                                if (buildItem.First == item.First)
                                {
                                    if (buildItem.First is CyPrjMgmtProjectLib)
                                    {
                                        //The processors list of the items need to be changed to
                                        //generic processor
                                        SortedSet<CyBuildContext> buildContexts = new SortedSet<CyBuildContext>();
                                        foreach (CyBuildContext context in item.Second)
                                        {
                                            // For a library seen again, each new context's
                                            // processor is replaced by the generic processor of
                                            // the same type before merging; the contexts already
                                            // held keep their processors.
                                            buildContexts.Add(new CyBuildContext(context.ToolchainID, 
                                                CyDcProcessor.GetGenericProcessorForType(context.Processor.Type),
                                                context.Configuration));
                                        }
                                        // Enumerable.Union removes duplicates by equality and is
                                        // evaluated lazily, so Second becomes a deferred sequence
                                        // rather than a SortedSet.
                                        buildItem.Second = buildContexts.Union(buildItem.Second);
                                    }
                                    else
                                    {
                                        // Other buildables simply merge the new contexts into the
                                        // existing ones, without duplicates.
                                        buildItem.Second = buildItem.Second.Union(item.Second);
                                    }
                                    alreadyContains = true;
                                    break;
                                }
                            }
                            if (!alreadyContains)
                            {
                                buildItems.Add(item);
                            }
                        }
                    }
                }
            }
            else
            {
                err = new CyErr("Unable to get build items, workspace is null.");
            }
            return err;
        }
        #endregion
    }
}
