using System;
using System.Collections.Generic;
using System.IO;

using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Templates;
using NorleNo.Common.ProjMgmt.PDL;
using NorleNo.Common.ProjMgmt.DeviceSelector;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt
{
    public partial class CyPrjMgr : ICyPlugin, ICyCommandTarget, ICyRfrReceivingClient, ICyAutoArchiverTester, ICyPdlDocumentationPathProvider
    {
        /// <summary>
        /// Creates the project and then shows it. The creation is logged as a timed action, but the
        /// finish is logged only on success; a failure returns early without it. proj is null after
        /// a failure.
        /// </summary>
        public static void PerformNewProjCreationAndOpenInCreator(CyNewPrjCreationData data, out CyPrjMgmtProject proj) {
            
            // PR 17234 - Log the performance timing of this api
            CyApp.Current.LogMgr.Starting(CyLogAction.CreateProject);
            
            CyPrjMgr mgr = GetAppPlugin();
            CyPrjMgmtWrkspc wksp;
            CyErr err = PerformNewProjCreation(data, out wksp, out proj);
            
            if (err.IsNotOk) {
                proj = null;
                CleaupFailedPrjCreation(data);
                CyApp.CurrentMsgMgr.NewPrjCreationFailed(err.Message);
                return;
            }

            // A different workspace object means a new workspace was created, so it is opened and
            // recorded as recently used. Otherwise the project was added to the open workspace and
            // only the explorer view is refreshed.
            if (!ReferenceEquals(mgr.CurrentWrkspc,wksp)) {
                // switch over to opening the new workspace first
                mgr.OpenWorkspace(wksp);
                AddRecentlyUsedProjectEntry(wksp.VirtualName);
                mgr.Settings.LastLoadedWkspOrPrj = wksp.VirtualName;
            } else if (mgr.ExplorerWindow != null) {
                mgr.ExplorerWindow.UpdateView();
            }

            // Store the selected device in case its user selected.
            // PR: 13985 - Device Selection Tool Still appears pinned in default Explorer layout after
            // opening new project with device selection tool
            if (data.UserSelectedDevice) {
                var devSelPlugin = CyDeviceSelectorPlugin.GetAppPlugin();
                devSelPlugin.StoreLastSelectedDevice(data.Device);
            }

            // Open the new projects composite schematic automatically
            string schemPath = FindTopCompSch(proj);
            if (!String.IsNullOrEmpty(schemPath))
            {
                // An error from opening the schematic is not reported; the project is already
                // created.
                mgr.DesignerFramework.DocumentManager.OpenFile(schemPath, out err);
            }

            // PR 17234 - Finished logging the performance timing of this api
            CyApp.Current.LogMgr.Finished(CyLogAction.CreateProject);

        }

        // NOTE: additionalFilesToOpen can either be absolute or project-relative paths.
        public static void PerformNewProjCreationOnDiskOnly(CyNewPrjCreationData data, IEnumerable<string> additionalFilesToOpen) {
            // Does nothing unless a new workspace is requested. The workspace is saved together
            // with the files to open next time, then closed if it is not the current one.
            if (data.AddToNewWksp) {
                // Create the workspace on disk and save it and then close it
               
                CyPrjMgr mgr = GetAppPlugin();
                CyPrjMgmtWrkspc wksp;
                CyPrjMgmtProject newCreatedProj;
                CyErr err = PerformNewProjCreation(data, out wksp, out newCreatedProj);

                if (err.IsNotOk) {
                    CleaupFailedPrjCreation(data);
                    CyApp.CurrentMsgMgr.NewPrjCreationFailed(err.Message);
                    return;
                }

                // Save only the top-level composite schematic path in the list of files to open.
                var filesToOpen = new List<string>();
                string schemPath = FindTopCompSch(newCreatedProj);
                if (!String.IsNullOrEmpty(schemPath)) {
                    filesToOpen.Add(schemPath);
                }
                
                // additionalFilesToOpen must not be null, because AddRange throws on null.
                filesToOpen.AddRange(additionalFilesToOpen);
                
                // save only the top-level composite schematic path in the list of files to open
                wksp.SaveOpenDocs(filesToOpen);

                // Close if its not the current workpsace
                if (!ReferenceEquals(mgr.CurrentWrkspc, wksp)) {
                    mgr.DesignerFramework.DocumentManager.Close(wksp);
                }
            }
        }

        /// <summary>
        /// Closes whatever a failed creation left behind. The project is closed through the
        /// document manager if it is open; otherwise only a factory instance is released, and only
        /// if the factory knows the project.
        /// </summary>
        private static void CleaupFailedPrjCreation(CyNewPrjCreationData data) { 

            // close anything that was opened
            CyPrjMgr mgr = GetAppPlugin();
            var designer = mgr.DesignerFramework;
            var docMgr = (designer != null) ? designer.DocumentManager : null;

            // see if we need to close a newly created workspace
            ICyDocument existingDocument;
            if (data.AddToNewWksp && (docMgr != null) && docMgr.TryGetDocument(data.WorkspaceCanonicalName, out existingDocument)) {
                docMgr.Close( existingDocument);
            }

            // close the new project
            if (!String.IsNullOrEmpty(data.ProjectCanonicalName)) {
                ICyDocument existingProject;
                if ((docMgr != null) && docMgr.TryGetDocument(data.ProjectCanonicalName, out existingProject)) {
                    // close the document
                    docMgr.Close(existingProject);
                } else {
                    // otherwise just release the instance
                    CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
                    if (factory.IsKnownProject(data.ProjectCanonicalName)) {
                        factory.ReleaseProjectInstance(data.ProjectCanonicalName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for anything other than a PrivoNo executable project with a top component, and
        /// for null proj.
        /// </summary>
        private static string FindTopCompSch(CyPrjMgmtProject proj)
        {
            string schemPath = null;
            CyPrjMgmtProjectPrivoNoExe privonoPrj = proj as CyPrjMgmtProjectPrivoNoExe;
            if (privonoPrj != null && privonoPrj.TopComponent != null)
            {
                schemPath = privonoPrj.GetBestFitFileForTopComponent(CyComponentRepTypeEnums.SCHEMATIC);
            }

            return schemPath;
        }

        
        internal void ShowNewPrjDialog(ICyProjectContainer requiredParentContainer = null) {
            ShowNewPrjDialog(requiredParentContainer, null, null, null);
        }

        internal void ShowNewPrjDialog(CyExamplePrjInfo examplePrjInfo, string examplePrjWksp, string keywordFilterText) {
            ShowNewPrjDialog(null, examplePrjInfo, examplePrjWksp, keywordFilterText);
        }
        
        private void ShowNewPrjDialog(ICyProjectContainer requiredParentContainer, CyExamplePrjInfo examplePrjInfo, string examplePrjWksp, string keywordFilterText) {
            using (GUI.CyNewPrjWizard wizard = new GUI.CyNewPrjWizard(requiredParentContainer, examplePrjInfo, examplePrjWksp, keywordFilterText)) {
                if (wizard.ShowDialog() == DialogResult.OK) {
                    CyRsltOrErr<CyNewPrjCreationData> result = wizard.GetData();

                    // A wizard result without data means the example path was chosen, so
                    // GetExampleData is checked next.
                    if (result != null && result.Value != null) {
                        var validData = result.Value;
                        PerformNewProjCreationAndOpenInCreator(validData);
                        // PR # 14224 : CreatorIDE should be throwing an achievement when a device project is created
                        if (validData.CreateEmptyProject && (validData.Device != null))
                        {
                            WellaTo.LogAchievement(CyAchievement.CY_ACHIEVEMENT_CREATED_NEW_PROJECT);
                        }
                        else if (validData.CreateProjectFromArchive)
                        {
                            WellaTo.LogAchievement(CyAchievement.CY_ACHIEVEMENT_CREATED_NEW_PROJ_FROM_ARCHIVE);
                        }
                    } else {
                        CyRsltOrErr<GUI.CyNewExamplePrjCreationData> expResult = wizard.GetExampleData();
                        if (expResult != null)
                        {
                            PerformNewExampleProjCreation(expResult.Value);
                            // PR # 14224 : CreatorIDE should be throwing an achievement when an example project is created
                            WellaTo.LogAchievement(CyAchievement.CY_ACHIEVEMENT_CREATED_NEW_PROJ_FROM_ARCHIVE);
                        }
                    }
                }
            }
        }      

        private void PerformNewExampleProjCreation(GUI.CyNewExamplePrjCreationData data)
        {
            // A selected single project takes precedence over a path to a whole set; if neither is
            // set, nothing is created.
            if (data.Info.SelectedProject != null)
            {
                // a single project
                CyExamplePrjMgr.CreateExampleProject(data.Info, data.ProposedPrjName, data.ProposedWkspName,
                                                      data.ProposedContainer, data.TargetIDEs);
            }
            else if (data.Path != null)
            {
                // the entire set
                ExamplePrjMgr.CreateExampleProjectWrkspc(data.Info, data.Path, data.ProposedWkspName, data.TargetIDEs);
            }
        }

        /// <summary>
        /// Creates the workspace and/or project described by data without touching editor windows.
        /// On failure both out values are null and the error is returned; callers must still call
        /// CleaupFailedPrjCreation, because a workspace document created here may already be
        /// registered with the document manager.
        /// </summary>
        private static CyErr PerformNewProjCreation(CyNewPrjCreationData data, out CyPrjMgmtWrkspc wksp, out CyPrjMgmtProject createdProj) {
            // A fresh object serves as the suspend token, so the resume in the finally block
            // matches exactly this request and no other.
            object suspender = new object();
            var rfrMgr = CyApp.Current.RfrMgr;
            rfrMgr.HandShake.RequestSuspend(suspender);
            // Resume is only requested when the suspend was acknowledged; a failed wait leaves
            // success false and nothing is resumed.
            bool success = rfrMgr.HandShake.WaitUntilSuspendRequestProcessed();

            try
            {
                // Ticket distribution is held back for the whole creation so that partially built
                // projects are not processed; the using block releases it even when an error
                // return or exception leaves early.
                using (CyApp.Current.RfrMgr.SuspendDistributeTkts("CyPrjMgr.HandleNewProjCreation"))
                {
                    var appPlugin = CyPrjMgr.GetAppPlugin();
                    var prjFactory = CyPrjMgmtPrjFactory.GetAppPlugin();

                    // With AddToCurrentWksp the current workspace is reused, so callers compare
                    // wksp with CurrentWrkspc by reference to decide whether to open or close it.
                    if (data.AddToCurrentWksp) {
                        wksp = appPlugin.CurrentWrkspc;
                    } else {
                        string fileName = Path.GetFileName(data.WorkspaceCanonicalName);
                        CyErr err;
                        ICyDocument newDoc = appPlugin.DesignerFramework.DocumentManager.NewFile(fileName, data.WorkspaceCanonicalName, out err);
                        if (err.IsNotOk) {
                            wksp = null;
                            createdProj = null;
                            return err;
                        }
                        // The cast assumes the document manager builds a workspace document for
                        // the workspace file name; any other type throws, and the catch below
                        // turns that into an error.
                        wksp = (CyPrjMgmtWrkspc)newDoc;
                    }

                    if (data.CreateEmptyProject)
                    {
                        var num = appPlugin.DesignerFramework.DocumentManager.Count;
                        var result = prjFactory.CreateEmptyProject(data.ProjectCanonicalName, data.Device, data.NewSchematicSheetTemplateName, data.Processors);
                        // Called before the IsOk check; SetTargetIdeData does nothing itself when
                        // the result failed.
                        SetTargetIdeData(data, result);

                        if (result.IsOk)
                        {
                            // An explicit owning container takes precedence; otherwise the project
                            // goes directly into the workspace.
                            var container = data.OwningContainer ?? wksp;
                            var err = container.AddProject(result.Value);
                            if (err.IsNotOk) {
                                wksp = null;
                                createdProj = null;
                                return err;
                            }
                            wksp.Save();
                        }
                        else
                        {
                            wksp = null;
                            createdProj = null;
                            return result.Error;
                        }

                        // handle the case where the creation of a project creates a new dependency
                        var chkErr = UpdateProjectDependencyOf(data.DependentProjectCanonicalName, wksp, result.Value);
                        // The project is already in the saved workspace, so a failure is
                        // reported and the creation goes on.
                        if (chkErr.IsNotOk) {
                            CyApp.CurrentMsgMgr.WriteLine(chkErr.Message);
                        }
                        createdProj = result.Value;
                    }
                    else if (data.CreateProjectFromArchive)
                    {
                        CyErr err;
                        // The archive is expanded into a temporary directory first. Every failure
                        // path from here up to the copy below must delete that directory before
                        // returning.
                        string tempDirPath = CyDirectory.CreateTempDirectory(out err);
                        if (err.IsNotOk) {
                            wksp = null;
                            createdProj = null;
                            return err;
                        }
                        
                        // handle copying the archived path
                        string pdlFormatFromPath = null; // This will be populated only if the archive being copied happened to be of .cy_pdl
                        // pdlFormatFromPath is only set when the archive is a .cy_pdl; it stays
                        // null for every other source.
                        CyRsltOrErr<string> rslt = data.ArchivedPrjPath.CopyTo(tempDirPath, out pdlFormatFromPath);
                        if (rslt.IsNotOk) {
                            wksp = null;
                            createdProj = null;
                            CyDirectory.Delete(tempDirPath, true);
                            return rslt.Error;
                        }
                        
                        string tempCanonicalPath = rslt.Value;
                        // The temporary copy is loaded so that device, toolchain, rename and save
                        // can be applied to it before it is copied to the real location.
                        var rslt2 = prjFactory.GetProjectInstance(tempCanonicalPath, false);
                        if (rslt2.IsNotOk) {
                            wksp = null;
                            createdProj = null;
                            CyDirectory.Delete(tempDirPath, true);
                            return rslt2.Error;
                        }

                        SetTargetIdeData(data, rslt2);
                        
                        var newCopiedProj = rslt2.Value;

                        //First set the device then tool chain ID for the new project.
                        var newCopiedPsocestProj = newCopiedProj as CyPrjMgmtProjectPrivoNoExe;
                        if (newCopiedPsocestProj != null) {
                            // The device is set before the toolchain because the toolchain default
                            // is chosen from the device's first usable processor. A device with no
                            // usable processors would throw here at index 0.
                            if (data.Device != null)
                            {
                                newCopiedPsocestProj.SelectedDevice = data.Device;
                                var tcMgr = CyToolchainMgr.GetAppPlugin();
                                newCopiedProj.ToolchainID = tcMgr.GetDefaultToolchainForProcessor(data.Device.UsableProcessors[0].Type).Guid;
                            }
                            // Only a project without a DWR file gets one added; an existing DWR is
                            // instead saved with the current component data so that edits made in
                            // the temporary copy are carried over.
                            if (!newCopiedPsocestProj.Contains(newCopiedPsocestProj.DWRMgr.CanonicalName))
                            {
                                // PR 19084 - a PDL project may or may not already have a DWR file, an old
                                // PrivoNo Creator project may not have a DWR file.
                                // Needless to say, we should check to see if its present before attempting to add it
                                var err2 = CyPrjTemplates.AddDwrFile(newCopiedPsocestProj);
                                if (err2.IsNotOk)
                                {
                                    wksp = null;
                                    createdProj = null;
                                    CyDirectory.Delete(tempDirPath, true);
                                    return err2;
                                }
                            }
                            else
                            {
                                // PR 21299 - Deleting top design from example projects should save DWR file in project folder on Create.
                                // because the deleted component only updated the DWR in Temp folder.
                                var compModel = newCopiedPsocestProj.DWRMgr.GetResourceModel<IDralaZaModel>(CyResourceType.Component);
                                compModel.SaveAllDataInDWRMgr();
                                newCopiedPsocestProj.DWRMgr.Save();
                            }
                        }
                        
                        // make sure the archived project has the "cyapicallbacks.h" file - If it does, then we don't need to overwrite it because its either the blank do nothing version or has been modified 
                        if (newCopiedProj.ProjType != CyPrjType.LIBRARY && 
                            !File.Exists(Path.Combine(newCopiedProj.VirtualDirectoryName, "cyapicallbacks.h")) && 
                            !CyDcUtils.IsFM(newCopiedPsocestProj.SelectedDevice))
                        {
                            var err2 = CyPrjTemplates.AddAPICallbacksFile(newCopiedProj, newCopiedProj.SupportedProcessors);
                            if (err2.IsNotOk)
                            {
                                wksp = null;
                                createdProj = null;
                                CyDirectory.Delete(tempDirPath, true);
                                return err2;
                            }
                        }

                        // NO_RENAME changes only the project name, not the files; the name is
                        // taken from the target file name without its extension.
                        var err4 = newCopiedProj.Rename(Path.GetFileNameWithoutExtension(data.ProjectCanonicalName), CyPrjMgmtItem.CyRenameOptionFilesBehavior.NO_RENAME);
                        if (err4.IsNotOk) {
                            wksp = null;
                            createdProj = null;
                            CyDirectory.Delete(tempDirPath, true);
                            return err4;
                        }

                        // These values are read before Dispose, because the project instance
                        // cannot be used after it is released.
                        string newPrjVirtDirAfterRename = newCopiedProj.VirtualDirectoryName;
                        var sourceVirtualName = newCopiedProj.VirtualName;
                        var prjLibProj = newCopiedProj as CyPrjMgmtProjectLib;
                        if (prjLibProj != null) {
                            // configure the new library
                            newCopiedProj.SelectedProcessors = data.Processors ?? new CyDcProcessor[0];
                        }

                        // write and release our copy
                        newCopiedProj.Save();
                        // The temporary instance is saved and released before its directory is
                        // copied and deleted, so no open instance refers to the temporary files.
                        newCopiedProj.Dispose();

                        // copy to new location
                        string newPrjExclNewItemVirtDir = Path.GetDirectoryName(data.ProjectCanonicalName);
                        var rslt3 = CyDirectory.Copy(newPrjVirtDirAfterRename, newPrjExclNewItemVirtDir);

                        string pdlDestCanonicalPath = null;
                        if (rslt3.IsOk && !String.IsNullOrEmpty(pdlFormatFromPath)) {
                            // PrivoNo Creator 3.1 - "[CY_PDL]/ProjectName.cypdlx" - In this case copy the cypdl.in the project directory next to the cypdlx file
                            pdlDestCanonicalPath = Path.Combine(Path.GetDirectoryName(newPrjExclNewItemVirtDir),
                                Path.GetFileName(pdlFormatFromPath));
                            // rslt3 is overwritten here; a failed existence check still counts as
                            // "not found", and the copy's result then decides success.
                            bool doesFileExists = CyFile.Exists(pdlDestCanonicalPath, out rslt3);
                            if (!doesFileExists)
                            {
                                // Copy only if the file does not exist yet
                                rslt3 = CyFile.Copy(pdlFormatFromPath, pdlDestCanonicalPath);
                            }
                        }
                        

                        // The temporary directory is removed before the copy result is checked, so
                        // it is cleaned up on both success and failure.
                        CyDirectory.Delete(tempDirPath, true);

                        if (rslt3.IsNotOk) {
                            wksp = null;
                            createdProj = null;
                            return rslt3;
                        }

                        // load the copied project
                        var rslt5 = prjFactory.GetProjectInstance(data.ProjectCanonicalName, true);
                        if (rslt5.IsNotOk) {
                            wksp = null;
                            createdProj = null;
                            return rslt5.Error;
                        }

                        // add to workspace
                        var newProj = rslt5.Value;

                        var container = data.OwningContainer ?? wksp;
                        var err6 = container.AddProject(newProj);
                        if (err6.IsNotOk) {
                            wksp = null;
                            createdProj = null;
                            return err6;
                        }
                        
                        // If the project contains the pdl file then make sure in newly created example project the cypdl.in file stays in parallel
                        // to the .cypdlx file
                        if (!String.IsNullOrEmpty(pdlDestCanonicalPath)) {
                            CyAbsPath destCanonicalPath = CyAbsPath.Convert(pdlDestCanonicalPath).Value;
                            CyPrjMgmtFile destCanonicalPathFile = wksp.FindItemByCanonicalName<CyPrjMgmtFile>(destCanonicalPath, false);
                            // Add the .cypdl file in the example project contents
                            if (destCanonicalPathFile == null)
                                wksp.AddFile(new CyPrjMgmtFile(destCanonicalPath, CyBuildType.NONE, false));
                        }

                        wksp.Save();

                        // cleanup any references created by the project load
                        data.ArchivedPrjPath.Cleanup(newProj);

                        // Copy all the demo data to the respective device under examples folder
                        var copyMgr = CyAddinManager.GetAppPlugin();
                        // Errors from preparing each example file are ignored, so one bad file
                        // does not stop the rest.
                        foreach (var file in newProj.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, false)) {
                            var err7 = copyMgr.PrepExampleFile(file.VirtualName);
                        }

                        createdProj = newProj;
                    }
                    else {
                        // just generate empty workspace
                        var err = CyDirectory.CreateDirectory(wksp.VirtualDirectoryName);
                        if (err.IsNotOk) {
                            wksp = null;
                            createdProj = null;
                            return err;
                        }
                        wksp.Save();
                        createdProj = null;
                    }

                    // The device selector filtering state is stored only when both a device and a
                    // project exist.
                    if (data.Device != null && createdProj != null)
                    {
                        createdProj.RegisterCustomData(typeof(CyDeviceSelectorState).GUID, DeviceSelector.CyDevSelTV.GenerateFilteringStateForFamily(data.Device));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a returned error, so callers handle exceptions and
                // ordinary errors the same way.
                wksp = null;
                createdProj = null;
                return new CyErr(ex);
            }
            finally
            {
                if (success)
                    rfrMgr.HandShake.RequestResume(suspender);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Writes the selected target IDE export settings into the project's general global
        /// settings. It does nothing when the result failed or TargetIDEs is null. Each entry
        /// stores the integer value of its Setting, and the list is saved under "Target IDEs". For
        /// example, two selected settings with values 3 and 5 are stored as the list "3", "5".
        /// </summary>
        private static void SetTargetIdeData(CyNewPrjCreationData data,
            CyRsltOrErr<CyPrjMgmtProject> result)
        {
            if (result.IsOk)
            {
                if (data.TargetIDEs != null)
                {
                    var ideList = new List<string>();
                    var ideCategory =
                        CyToolChainSettings.ConvertCategory(CyToolChainSetting.Group
                            .GENERAL);
                    foreach (var ide in data.TargetIDEs)
                    {
                        ideList.Add(((int)ide.Item2).ToString());

                        //create the necessary entries in the project's gloal settings
                        if (ide.Item1 == CyAutomation.CyAutoPmInternalExport.TargetIde.PRIVONO_CREATOR &&
                            ide.Item2 == CyAutomation.CyAutoPmInternalExport.Setting.USE_CMSIS_PACK)
                        {
                            var defPackName = IDE.CmsisPack.CyPackUtils.GetDefaultPackName(
                                Path.GetFileNameWithoutExtension(data.ProjectCanonicalName));
                            result.Value.GlobalSettings.SetProperty(
                                CyPropertyPagesEnums.TargetIdes,
                                ideCategory, "CMSIS Pack Vendor",
                                defPackName.Vendor);
                            result.Value.GlobalSettings.SetProperty(
                                CyPropertyPagesEnums.TargetIdes,
                                ideCategory, "CMSIS Pack Name",
                                defPackName.UserPackName);
                            result.Value.GlobalSettings.SetProperty(
                                CyPropertyPagesEnums.TargetIdes,
                                ideCategory, "CMSIS Pack Major",
                                string.Format("{0}", defPackName.Major));
                            result.Value.GlobalSettings.SetProperty(
                                CyPropertyPagesEnums.TargetIdes,
                                ideCategory, "CMSIS Pack Minor",
                                string.Format("{0}", defPackName.Minor));
                            result.Value.GlobalSettings.SetProperty(
                                CyPropertyPagesEnums.TargetIdes,
                                ideCategory, "CMSIS Pack Revision",
                                string.Format("{0}", defPackName.Revision));
                        }

                    }

                    //save the settings in the project's global settings
                    var tgtIdeStr = CyBasic.ConvertStrListToString(ideList);
                    result.Value.GlobalSettings.SetProperty(CyPropertyPagesEnums.TargetIdes, ideCategory,
                        "Target IDEs", tgtIdeStr);
                }
            }
        }

        /// <summary>
        /// Makes the project named dependentProjectCanonicalName depend on newProj, both as a user
        /// component dependency and as a code dependency in the workspace map. A null or empty name
        /// means there is nothing to do. Only the first matching project is updated. If no project
        /// matches, Ok is returned.
        /// </summary>
        private static CyErr UpdateProjectDependencyOf(string dependentProjectCanonicalName, CyPrjMgmtWrkspc wksp, CyPrjMgmtProject newProj) {
            if (String.IsNullOrEmpty(dependentProjectCanonicalName))
                return CyErr.Ok;

            CyErr err = CyErr.Ok;
            foreach (var proj in wksp.AllProjects) {
                if (CyPathUtil.ArePathsTheSame(dependentProjectCanonicalName, proj.VirtualName)) {
                    var compMgr = proj as ICyComponentManager;
                    if (compMgr != null)
                    {
                        var compDeps = new List<string>(compMgr.GetComponentDependencies(CyPrjMgmtDependencySetFlags.User));
                        compDeps.Add(newProj.VirtualName);
                        err = compMgr.SetComponentDependencies(CyPrjMgmtDependencySet.User, compDeps, true);
                        if (err.IsNotOk) {
                            return err;
                        }
                    }

                    // The map is changed on a copy and written back only when AddDependency
                    // succeeds, so a failure leaves the workspace's dependencies unchanged.
                    var depMap = wksp.GetDependencyMapCopy(CyPrjMgmtDependencyType.Code);
                    err = depMap.AddDependency(proj.VirtualName, newProj.VirtualName);
                    if (err.IsNotOk) {
                        return err;
                    }
                    wksp.SetDependenciesFromMap(depMap);
                    break;
                }
            }
            return err;
        }

        // Required to avoid the OpenFileDlgHook code from using WellaTo, which isn't
        // loaded when that file is loaded.
        // We also need to know what projects are in the CyPrjMgmtPrjFactory but don't want to load
        // any possibly inward references.
        // So we resort to holding the component update delegate from the PrjMgmt package.
        // Pluging initialzation triggers this assignment.
        public Func<WellaTo, IEnumerable<CyPrjMgmtProject>, Func
            <ICyComponentManager, List<CyCompName>, ICyCutInst, CyCompName>, string> PerformComponentUpdateDelegate { get; set; }

        public string PerformComponentUpdate(List<CyPrjMgmtProject> projectsToUpdate,
            Func<ICyComponentManager, List<CyCompName>, ICyCutInst, CyCompName> getUpdatedVersion)
        {
            return this.PerformComponentUpdateDelegate(this.DesignerFramework, projectsToUpdate, getUpdatedVersion);
        }

        /// <summary>
        /// Formats with one decimal place, for example 0.1234 gives "12.3 %" in invariant-like
        /// cultures; the symbol and spacing follow the current culture.
        /// </summary>
        public static string ConvertToPercent(double percent) {
            return String.Format("{0:p1}", percent);            
        }

        public CyAbsPath CurrentPdlDocumentation
        {
            get
            {
                CyAbsPath pdlDocPath = null;
                if (CurrentWrkspc != null && CurrentWrkspc.CurrentProject != null)
                {
                    var exePrj = CurrentWrkspc.CurrentProject as CyPrjMgmtProjectPrivoNoExe;
                    pdlDocPath = GetPdlDocumentationPath(exePrj);
                }
                return pdlDocPath;
            }
        }

        /// <summary>
        /// Returns null unless the project is a PrivoNo executable whose device uses driver-style APIs
        /// and every path step succeeds. The documentation path is the PDL path plus the default
        /// documentation path from the device's pdsc manifest.
        /// </summary>
        public static CyAbsPath GetPdlDocumentationPath(CyPrjMgmtProjectPrivoNoExe exePrj)
        {
            CyAbsPath pdlDocPath = null;
            // Only return a valid path if we have a selected device and it uses driver
            // style APIs...
            if (exePrj != null && CyDcUtils.UsesDriverStyleApis(exePrj.SelectedDevice))
            {
                CyRsltOrErr<CyAbsPath> pdlPath = CyAbsPath.Convert(exePrj.PdlPath);
                if (pdlPath.IsOk)
                {
                    CyAbsPath devCyPdl = pdlPath.Value;
                    // Look for a pdsc belonging to the <series> folder in the .cy_pdl folder.
                    string expectedPdscPath = CyPdlMgr.GetPdlManifestFile(devCyPdl.ToString());
                    // Specifically check the defaults of the pdsc file, which is what we want to be
                    // able to do in general for any devices we're handling here.
                    CyRsltOrErr<CyPdscDefaults> defaults = exePrj.SelectedDevice.DeviceParams.GetPdscDefaults(expectedPdscPath);
                    if (defaults.IsOk)
                    {
                        CyPdscDefaults pdscDefaults = defaults.Value;
                        pdlPath = devCyPdl.Append(pdscDefaults.DefaultDocumentationPath);
                        if (pdlPath.IsOk)
                        {
                            pdlDocPath = pdlPath.Value;
                        }
                    }
                }
            }
            
            return pdlDocPath;
        }
    }
}
