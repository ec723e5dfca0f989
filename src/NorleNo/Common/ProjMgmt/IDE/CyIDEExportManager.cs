/*
 * Decides which export targets a device family supports, checks whether a project can be exported
 * to each IDE, and runs an IDE export as an ordered list of actions. A failed action rolls back
 * every action already run, newest first. Control starts in LaunchIDEWizard, which first makes
 * sure code generation is current and the files are saved. It then either shows the interactive
 * wizard or calls PerformExport directly with preset export info. PerformExport gets its actions
 * from GetActions and queues a usage report only when the export succeeds. The file-collection
 * helpers walk the project tree to list the application files that the wizard and exporters work
 * on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.IDE.CmsisPack;
using NorleNo.Common.ProjMgmt.IDE.Make;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.JalneMex;
using ICSharpCode.SharpZipLib.Zip;
using static NorleNo.JalneMex.CyAutoPmInternalExport;

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// Every member is static and the only fields are constants and readonly strings, so each call
    /// works only from its arguments and the shared application objects.
    /// </summary>
    public static class CyIDEExportManager
    {
        // Export action status callback
        internal delegate void CyIDEActionStartingCallback(int actionNum);
        /// <summary>
        /// PerformExport calls this with the zero-based index of the action in the list from
        /// GetActions and that action's result, after any rollback has already run.
        /// </summary>
        internal delegate void CyIDEActionFinishedCallback(int actionNum, CyErr err);
        /// <summary>
        /// PerformExport calls this once at the end with the final result, on both success and
        /// failure.
        /// </summary>
        internal delegate void CyIDEExportCompleteCallback(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data, CyErr err);

        /// <summary>
        /// Fills the first placeholder of the resource format with the micro sign to build the
        /// product name that the uVision messages use.
        /// </summary>
        readonly static public string UVisionProductName = string.Format(CyPrjMgmtResource.UVisionProductName, "µ");
        /// <summary>
        /// Appends the digit 4 directly to the product name above, with no separator.
        /// </summary>
        readonly static public string UVisionProductNameV4 = string.Format("{0}{1}", UVisionProductName, "4");

        // Check if device is valid for the internal IAR export
        internal static bool SupportsInternalExportIar(ICyDcDevice device)
        {
            // The internal IAR, CMSIS pack and makefile checks all reduce to the same MxS40 family
            // test. IsTargetIdeMatchingDev combines them.
            return CyDcUtils.IsMxS40(device);
        }

        // Check if device is valid for the internal CMSIS pack export
        internal static bool SupportsInternalExportCmsisPack(ICyDcDevice device)
        {
            return CyDcUtils.IsMxS40(device);
        }

        /// <summary>
        /// Uses the same MxS40 test as the other internal-export checks. IsTargetIdeMatchingDev
        /// calls it only when the makefile target is selected.
        /// </summary>
        internal static bool SupportsInternalExportMakefile(ICyDcDevice device)
        {
            return CyDcUtils.IsMxS40(device);
        }

        // Check if device is valid to export gpdsc file
        internal static bool SupportsGpdsc(ICyDcDevice device)
        {
            // Unlike the software pack check below, this one accepts FM devices and leaves out
            // MxS40.
            return CyDcUtils.IsFM(device) || CyDcUtils.IsM0S8(device) || CyDcUtils.IsPrivoNo5(device);
        }

        // Check if device is valid to export software pack
        internal static bool SupportsSoftwarePack(ICyDcDevice device)
        {
            return CyDcUtils.IsMxS40(device) || CyDcUtils.IsM0S8(device) || CyDcUtils.IsPrivoNo5(device);
        }

        // Check if device is valid to export makefile
        internal static bool SupportsMakefile(ICyDcDevice device)
        {
            // This is the only check here that tests driver-style API support instead of testing
            // only device families.
            return CyDcUtils.UsesDriverStyleApis(device) || CyDcUtils.IsM0S8(device) || CyDcUtils.IsPrivoNo5(device);
        }

        // Check if device is valid to export to Eclipse like IDE
        internal static bool SupportsExportEclipse(ICyDcDevice device)
        {
            return CyDcUtils.IsMxS40(device) || CyDcUtils.IsM0S8(device) || CyDcUtils.IsPrivoNo5(device);
        }

        // Check if device is valid to export to IAR
        internal static bool SupportsExportIar(ICyDcDevice device)
        {            
            return CyDcUtils.IsMxS40(device) || CyDcUtils.IsM0S8(device) || CyDcUtils.IsPrivoNo5(device);
        }

        // Check if device is valid to export to Keil uVison
        internal static bool SupportsExportUVision(ICyDcDevice device)
        {
            // uVision is the only export check here that accepts PrivoNo 3 and does not accept
            // MxS40.
            return CyDcUtils.IsM0S8(device) || CyDcUtils.IsPrivoNo3(device) || CyDcUtils.IsPrivoNo5(device);
        }

        // Check if device is valid to export to CMSIS Pack
        internal static bool SupportsExportCmsisPack(ICyDcDevice device)
        {
            return CyDcUtils.IsMxS40(device) || CyDcUtils.IsM0S8(device) || CyDcUtils.IsPrivoNo5(device);
        }

        /// <summary>
        /// Returns true only when every target in the settings whose value is anything other than
        /// DontExport passes its internal-export check. Targets set to DontExport are skipped, so
        /// all three at DontExport gives true. Example: IAR selected on a non-MxS40 device makes
        /// ret false, and the &amp;&amp; keeps it false whatever the makefile setting is.
        /// </summary>
        internal static bool IsTargetIdeMatchingDev(ICyDcDevice dev, ISettings exportSettings)
        {
            bool ret = true;

            // Check if selected device supports selected IDEs
            if (exportSettings.GetSetting(TargetIde.IAR) != Setting.DontExport)
            {
                // Short-circuit &&: once ret is false, the later support checks are not called.
                ret = ret && SupportsInternalExportIar(dev);
            }

            if (exportSettings.GetSetting(TargetIde.CmsisPack) != Setting.DontExport)
            {
                ret = ret && SupportsInternalExportCmsisPack(dev);
            }

            if (exportSettings.GetSetting(TargetIde.MAKEFILE) != Setting.DontExport)
            {
                ret = ret && SupportsInternalExportMakefile(dev);
            }

            return ret;
        }



        #region Usage data reporting

        /// <summary>
        /// Element and attribute names of the usage report that ReportCollectedData writes.
        /// Changing them changes the shape of the queued XML.
        /// </summary>
        const string ROOT_ELEMENT = "PrivoNoCreatorIdeExport";
        /// <summary>
        /// Tag passed with the report bytes to the data tool queue.
        /// </summary>
        const string QUEUE_TAG = "Creator_export_v1";
        const string XML_VERSION = "1";
        const string CREATOR_VERSION = "creator_version";
        const string SSN_ID = "session_id";
        const string PRJ_ID = "ProjectId";
        const string SEL_DEV = "PartNumber";
        const string targetIDE = "ThirdPartyIde";

        /// <summary>
        /// Builds a small XML document in memory and hands its bytes to the data tool. It returns
        /// without writing anything when the reporting level is below 2.
        /// </summary>
        private static void ReportCollectedData(CyExportData data)
        {            
            if (CyApp.ReportingLevel < 2)
            {
                return;
            }

            CyPrjMgmtProjectPrivoNoExe proj = data.Project;
            // Create the XML version of the report:
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.Indent = true;
            // Passing false leaves out the UTF-8 byte-order mark, so the queued bytes begin with
            // the XML declaration itself.
            xmlSettings.Encoding = new UTF8Encoding(false);
            MemoryStream sw = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(sw, xmlSettings);

            writer.WriteStartDocument();
            writer.WriteStartElement(ROOT_ELEMENT);                  // <PrivoNoCreatorIdeExport>
            writer.WriteAttributeString("version", XML_VERSION);

            // The session id element is written only when this environment variable is set, so the
            // report can lack it.
            string creatorSessionId = Environment.GetEnvironmentVariable("CY_PC_SESSION_ID");
            if (creatorSessionId != null)
            {
                writer.WriteElementString(SSN_ID, creatorSessionId);
            }

            // The project id and part number elements are always written, each from the project in
            // the export data.
            writer.WriteElementString(PRJ_ID, proj.DataReporterProjectID.ToString());

            writer.WriteElementString(SEL_DEV, proj.SelectedDevice.PartNumber);

            // Stays empty for IDEs with no version lookup below, or when a lookup gives nothing;
            // in that case no version attribute is written.
            string ideVersion = string.Empty;

            switch (data.Data.IDE)
            {
                case CyIDE.uVision:
                    // Picks the uVision install by the type of the first usable processor, so the
                    // device must list at least one here.
                    CyDcProcessorType type = data.Project.SelectedDevice.UsableProcessors[0].Type;
                    CyUVisionPathInfo uvInfo = CyUVisionInfo.GetUVisionInstallPath(type);
                    ideVersion = uvInfo.Version.AsNumber;
                    break;
                case CyIDE.uVisionSoftwarePack:
                    // Reads the MDK version from the tools ini path in the export data. The
                    // version is used only when the result is Ok.
                    var ver = CyPackUtils.GetMdkVersion(data.Data.PathToToolsINI);
                    if (ver.IsOk)
                    {
                        ideVersion = ver.Value.AsNumber;
                    }
                    break;
                case CyIDE.EWA:
                    // A null result from the EWARM lookup leaves the version empty.
                    CyVersion ewaVer = CyEWARMInfo.GetEWARMVersion();
                    if (ewaVer != null)
                    {
                        ideVersion = ewaVer.AsNumber;
                    }
                    break;
            }

            writer.WriteStartElement(targetIDE);
            // The name attribute is the enum member name of the target IDE, for example uVision or
            // EWA.
            writer.WriteAttributeString("name", data.Data.IDE.ToString());
            if (!String.IsNullOrEmpty(ideVersion))
            {
                writer.WriteAttributeString("version", ideVersion);
            }
            writer.WriteEndElement();

            writer.WriteEndElement(); // <PrivoNoCreatorIdeExport>
            // Closing the writer flushes buffered output into the memory stream. ToArray below
            // would otherwise see incomplete XML.
            writer.Close();

            LanmeFen.CyDataTool.Queue(sw.ToArray(), QUEUE_TAG);
        }

        #endregion

        #region Actions (Creation/Accessors)
        /// <summary>
        /// Returns a sequential list of actions to be performed (esp. when exporting
        /// to multiple IDEs in one backend export)
        /// </summary>
        /// <param name="proj">Project to export</param>
        /// <param name="data">IDE Data</param>
        /// <returns>The actions to perform, in order</returns>
        internal static IEnumerable<ICyIDEAction> GetActions(
            CyPrjMgmtProjectPrivoNoExe proj,
            CyIDEData data)
        {
            // Starts empty, so a processor type or IDE that matches no case yields no actions.
            // PerformExport then runs nothing and reports Ok.
            List<ICyIDEAction> actions = new List<ICyIDEAction>();

            // Get this project's device family
            ICyDcDevice projectDev = proj.SelectedDevice;

            // Determining the exporter depends on the selected device family
            switch (projectDev.UsableProcessors[0].Type)
            {
                // Arm7 devices export only through the legacy uVision path; any other IDE leaves
                // the list empty.
                case CyDcProcessorType.Arm7:
                    if (CyIDE.uVision == data.IDE)
                    {
                        actions = AddKeilLegacyActions(proj, data);
                    }
                    break;

                case CyDcProcessorType.CortexM0:
                case CyDcProcessorType.CortexM3:
                case CyDcProcessorType.CortexM4:
                case CyDcProcessorType.CortexM0p:
                case CyDcProcessorType.CortexM7:
                    // For Cortex-M families the IDE picks the builder. uVisionSoftwarePack,
                    // CmsisPack and Eclipse on MxS40 devices all produce the same CMSIS pack
                    // actions.
                    switch (data.IDE)
                    {
                        case CyIDE.uVision:
                            actions = AddKeilChipExportActions(proj, data);
                            break;

                        case CyIDE.uVisionSoftwarePack:
                            actions = AddCmsisPackActions(proj, data);
                            break;

                        case CyIDE.EWA:
                            actions = AddIARProjectConnectionActions(proj, data);
                            break;

                        case CyIDE.Eclipse:
                            if (CyDcUtils.IsMxS40(projectDev))
                            {
                                actions = AddCmsisPackActions(proj, data);
                            }
                            else
                            {
                                actions = AddEclipseProjectConnectionActions(proj, data);
                            }
                            break;

                        case CyIDE.CmsisPack:
                            actions = AddCmsisPackActions(proj, data);
                            break;

                        case CyIDE.Makefile:
                            actions = AddMakefileActions(proj, data);
                            break;
                    }
                    break;
            }

            // ToArray hands back a copy, so the caller cannot change the list built here.
            return actions.ToArray();
        }

        /// <summary>
        /// The pre/post build action comes first, then the IAR project export. PerformExport runs
        /// them in this order and undoes them in reverse.
        /// </summary>
        private static List<ICyIDEAction> AddIARProjectConnectionActions(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            return new List<ICyIDEAction> 
			    {
					new CyPrePostBuildAction(proj, data),
				    new CyIARExportProject(proj, data)
			    };

        }

        /// <summary>
        /// Same two-step shape as the IAR builder, with the Eclipse project export as the second
        /// action.
        /// </summary>
        private static List<ICyIDEAction> AddEclipseProjectConnectionActions(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            return new List<ICyIDEAction>
                {
                    new CyPrePostBuildAction(proj, data),
                    new CyEclipseExportProjectAction(proj, data)
                };
        }

        /// <summary>
        /// When data.Toolchain is empty, fills it with the project's current toolchain name. This
        /// writes into the shared export data, so the actions created next see the value. In a
        /// merge the toolchain is still set, but the list comes back empty.
        /// </summary>
        private static List<ICyIDEAction> AddKeilChipExportActions(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            var ret = new List<ICyIDEAction>();

            if (String.IsNullOrEmpty(data.Toolchain))
            {
                data.Toolchain = proj.GetCurrentToolchain().GenericName;
            }

            if (!data.IsMerge)
            {
                ret.Add(new CyPrePostBuildAction(proj, data));
                ret.Add(new CyUVActionExportProject(proj, data));
            }
            return ret;
        }

        /// <summary>
        /// Pack generation always follows the pre/post build action. The install action is added
        /// last, and only when the user checked pack install. A merge yields no actions.
        /// </summary>
        private static List<ICyIDEAction> AddCmsisPackActions(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            var ret = new List<ICyIDEAction>();
            if (!data.IsMerge)
            {
                ret.Add(new CyPrePostBuildAction(proj, data));
                ret.Add(new CyPackGenerateAction(proj, data));
                if (data.InstallPackChecked)
                {
                    ret.Add(new CyPackInstallAction(proj, data));
                }
            }
            return ret;
        }

        /// <summary>
        /// Follows the same pattern as the Keil chip builder: it fills in the toolchain first, then
        /// adds two actions unless the export is a merge.
        /// </summary>
        private static List<ICyIDEAction> AddMakefileActions(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            var ret = new List<ICyIDEAction>();

            if (String.IsNullOrEmpty(data.Toolchain))
            {
                data.Toolchain = proj.GetCurrentToolchain().GenericName;
            }

            if (!data.IsMerge)
            {
                ret.Add(new CyPrePostBuildAction(proj, data));
                ret.Add(new CyMakefileGenerateAction(proj, data));
            }
            return ret;
        }

        /// <summary>
        /// The only builder that produces an action for a merge: the existing application project
        /// is updated. Without a merge, it creates a wrapper batch file, a new application project
        /// and then a workspace, in that order.
        /// </summary>
        private static List<ICyIDEAction> AddKeilLegacyActions(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            var ret = new List<ICyIDEAction>();
            if (!data.IsMerge)
            {
                ret.Add(new CyExportCreateWrapperBat(proj, data));
                ret.Add(new CyUVLegacyNewAppProject(proj, data));
                ret.Add(new CyUVActionNewWorkspace(proj, data));
            }
            else
            {
                ret.Add(new CyUVLegacyUpdateAppProject(proj, data));
            }
            return ret;
        }
        #endregion Actions (Creation/Accessors)

        #region Performing actions (help UIs, PRAPI, and others)
        /// <summary>
        /// Object-typed overload, usable where a delegate takes one object argument. The as cast
        /// yields null for any argument that is not CyExportData.
        /// </summary>
        internal static void PerformExport(Object data)
        {
            PerformExport(data as CyExportData);
        }
        /// <summary>
        /// Performs a collection of defined actions, backing them out if necessary
        /// </summary>
        /// <param name="data">Export data</param>
        /// <returns>The result of the export</returns>
        internal static CyErr PerformExport(CyExportData data)
        {
            // Holder for all exporter by-product data
            Stack<ICyIDEAction> undoStack = new Stack<ICyIDEAction>();
            // Assume the export is successful until told otherwise
            CyErr err = CyErr.Ok;
            // Go through and perform each action until they're all performed,
            // or an error occurs
            int i = 0;
            // GetActions is evaluated once. The counter i gives each action the zero-based index
            // that both callbacks receive.
            foreach (ICyIDEAction item in GetActions(data.Project, data.Data))
            {
                // Notify observers that an action is about to be started
                if (data.ActionStartingCallback != null)
                {
                    data.ActionStartingCallback(i);
                }

                // Perform the next action and save it in the undo list. The export runs on a
                // worker thread: an action that throws (a file the build writes is missing) fails
                // the export instead of ending the program.
                try
                {
                    err = item.PerformAction();
                }
                catch (Exception e)
                {
                    err = new CyErr(e);
                }
                // The action is pushed even when it failed, so its own Undo runs first during
                // rollback.
                undoStack.Push(item);
                if (err.IsNotOk)
                {
                    // Undo all performed actions
                    while (undoStack.Count > 0)
                    {
                        // Stack order undoes the newest action first. Example: actions A, B and C
                        // with C failing undoes C, then B, then A.
                        ICyIDEAction downItem = undoStack.Pop();

                        downItem.Undo();
                    }
                }

                // Notify observers that an action is complete
                if (data.ActionFinishedCallback != null)
                {
                    // For a failed action this callback fires after rollback has finished, with
                    // the error that caused it.
                    data.ActionFinishedCallback(i, err);
                }

                // Advance to the next action
                ++i;

                // Don't do any more actions if we've failed
                if (err.IsNotOk)
                {
                    // Stops after the failure has been reported; later actions are never started
                    // or counted.
                    break;
                }
            }
            // Tell anyone who listens:
            if (data.ExportCompleteCallabck != null)
            {
                // Fires for both outcomes. For an empty action list it receives Ok.
                data.ExportCompleteCallabck(data.Project, data.Data, err);
            }
            // Report collected data only for successful exports
            if (err.IsOk)
            {
                // ReportCollectedData also checks the reporting level itself, so a successful
                // export may still queue nothing.
                ReportCollectedData(data);
            }
            return err;
        }
        #endregion Performing actions (help UIs, PRAPI, and others)

        #region IDE Export Wizard Launching


        /// <summary>
        /// Its signature matches _launchIDEWizard, so BeginInvoke can marshal that method onto the
        /// UI thread.
        /// </summary>
        delegate void CyExportDelegate(IWin32Window owner, CyPrjMgmtProjectPrivoNoExe project, CyAutoPmIdeExportInfo info, CyIDEExportCompleteCallback autoExportCompleteCallback);
        /// <summary>
        /// Builds an action collection and passes it off to the IDE export wizard
        /// </summary>
        internal static void LaunchIDEWizard(NorleNo.Framework.WellaTo framework, CyPrjMgmtProjectPrivoNoExe project)
        {
            LaunchIDEWizard(framework, project, null, null);
        }

        internal static void LaunchIDEWizard(NorleNo.Framework.WellaTo framework, CyPrjMgmtProjectPrivoNoExe project, CyAutoPmIdeExportInfo info, CyIDEExportCompleteCallback autoExportCompleteCallback)
        {
            // The plugin is used only later, for the unsaved-files check.
            CyPrjMgr appPlugin = CyPrjMgr.GetAppPlugin();

            var debugProvider = new CyPrjMgmtDebugBuildProvider(project.Workspace, project);
            // Code generation state is checked before unsaved files. Any state other than UpToDate
            // asks the user and then returns. In that branch the wizard opens only from the
            // generate callback or on No with future time stamps.
            var codeGenState = debugProvider.IsCodeGenUpToDate();
            if (codeGenState != CyPrjMgmtBuildStatus.UpToDate)
            {
                CyAutoStsMsgResponse result;
                if (codeGenState == CyPrjMgmtBuildStatus.TimeStampFromFuture)
                {
                    result = (CyAutoStsMsgResponse)prj.CodeGenMayNeededBeforeExport(
                        CyApp.CurrentMsgMgr,
                        string.Format(
                            "One or more project files of the project {0} have time set in the future, or a new file has been added to the project. Would you like to rebuild and continue with the export now?",
                            project.DisplayName));
                }
                else
                {
                    result = (CyAutoStsMsgResponse)prj.CodeGenNeededBeforeExport(CyApp.CurrentMsgMgr, project.DisplayName);
                }
                switch (result)
                {
                    case CyAutoStsMsgResponse.Cancel:
                        return;
                    case CyAutoStsMsgResponse.Yes:
                        // The callback runs when generation ends. It opens the wizard on success
                        // and shows the failure message otherwise.
                        debugProvider.GenerateCode(delegate(bool succeeded)
                        {
                            if (succeeded)
                            {
                                _launchIDEWizard(framework.Form, project, info, autoExportCompleteCallback);
                            }
                            else
                            {
                                prj.ExportFailureWithCodeGen(CyApp.CurrentMsgMgr);
                            }
                        });
                        // Pumps the message loop until the build ends. This keeps the UI
                        // responsive and keeps this method from returning while the callback is
                        // still pending.
                        while (debugProvider.BuildInProgress)
                        {
                            Application.DoEvents();
                        }
                        break;
                    case CyAutoStsMsgResponse.No:
                        // On No, only the future-time-stamp case goes on to export without
                        // rebuilding. For other out-of-date states, No ends without exporting.
                        if (codeGenState == CyPrjMgmtBuildStatus.TimeStampFromFuture)
                        {
                            _launchIDEWizard(framework.Form, project, info, autoExportCompleteCallback);
                        }
                        break;
                }
                return;
            }

            // With unsaved files, Yes regenerates code and then opens the wizard, while No and
            // Cancel both end without exporting.
            if (appPlugin.ContainsUnsavedFiles(project))
            {
                CyAutoStsMsgResponse result2 = (CyAutoStsMsgResponse)prj.UnsavedFilesBeforeExport(CyApp.CurrentMsgMgr, project.DisplayName);
                switch (result2)
                {
                    case CyAutoStsMsgResponse.Cancel:
                        return;
                    case CyAutoStsMsgResponse.Yes:
                        debugProvider.GenerateCode(delegate(bool succeeded)
                        {
                            if (succeeded)
                            {
                                _launchIDEWizard(framework.Form, project, info, autoExportCompleteCallback);
                            }
                            else
                            {
                                prj.ExportFailureWithCodeGen(CyApp.CurrentMsgMgr);
                            }
                        });
                        while (debugProvider.BuildInProgress)
                        {
                            Application.DoEvents();
                        }
                        break;
                    case CyAutoStsMsgResponse.No:
                        break;
                }
                return;
            }

            // A null framework gives a null owner. That routes _launchIDEWizard to the direct
            // export path, which then needs info.
            IWin32Window owner = framework != null ? framework.Form : null;
            _launchIDEWizard(owner, project, info, autoExportCompleteCallback);
        }

        /// <summary>
        /// When called off the UI thread it posts itself back through BeginInvoke with the same
        /// arguments and returns at once; the real work happens on the UI thread.
        /// </summary>
        private static void _launchIDEWizard(IWin32Window owner, CyPrjMgmtProjectPrivoNoExe project, CyAutoPmIdeExportInfo info, CyIDEExportCompleteCallback autoExportCompleteCallback)
        {
            CyApp currentApp = CyApp.GetCurrentApp();
            if (CyApp.GetCurrentApp().InvokeRequired)
            {
                currentApp.BeginInvoke(new CyExportDelegate(_launchIDEWizard), owner, project, info, autoExportCompleteCallback);
            }
            else
            {
                // The interactive wizard appears only with an owner window and no preset info.
                // Every other combination runs the export directly from info.
                if ((owner != null && info == null))
                {
                    // Build the app files collection
                    ICollection<string> appFiles = GetAppFiles(project);

                    // Shove that collection in the needed wizard
                    using (CyIDEWizard wizard = new CyIDEWizard(project, appFiles))
                    {
                        // ShowDialog blocks until the wizard closes, and the using block disposes
                        // it afterward.
                        wizard.ShowDialog(owner);
                    }
                }
                else
                {
                    // Use defined export data
                    CyExportData exportData = new CyExportData(project, info, autoExportCompleteCallback);
                    // The legacy flag is set only for a uVision export on a PrivoNo 3 device.
                    exportData.Data.IsLegacyExport = (info.IdeType == CyIDE.uVision.ToString() &&
                                                      CyDcUtils.IsPrivoNo3(project.SelectedDevice));
                    // Runs the whole export on the UI thread, and the completion callback from
                    // info fires inside this call.
                    PerformExport(exportData);
                }
            }
        }
        #endregion IDE Export Wizard Launching

        #region Utility Functions (help UIs and PRAPI)
        /// <summary>
        /// Returns the virtual names of the files that GetAppPrjItems selects, in the same order.
        /// </summary>
        internal static ICollection<string> GetAppFiles(CyPrjMgmtProjectPrivoNoExe project, ICyToolChain toolchain = null)
        {
            return new List<string>(from f in GetAppPrjItems(project, toolchain)
                                    select f.VirtualName);
        }

        internal static ICollection<string> GetAppFilesFiltered(CyPrjMgmtProjectPrivoNoExe project,
            IList<CyFileType> typesToRemove, ICyToolChain toolchain = null)
        {
            // GetAppPrjItems builds a fresh list, so removing items here leaves the project itself
            // unchanged.
            List<CyPrjMgmtFile> appItems = GetAppPrjItems(project, toolchain);

            //Get rid of ignored types
            foreach (CyFileType typeToRemove in typesToRemove)
            {
                // Each type makes one full pass over the list. Example: two types to remove scan
                // the list twice, and duplicate types cost only a wasted pass.
                appItems.RemoveAll(delegate(CyPrjMgmtFile f)
                                       {
                                           return (f.BuildType.FileType == typeToRemove);
                                       });
            }

            var names = from f in appItems
                        select f.VirtualName;
            return new List<string>(names);
        }

        /// <summary>
        /// Gets visible project files that are not part of components,
        /// excluding the files under the project's generated files directory;
        /// if a toolchain is given, only files valid for it are returned
        /// </summary>
        /// <param name="project">Project to get the files from</param>
        /// <param name="toolchain">Toolchain to filter by, or null</param>
        /// <returns>The matching project files</returns>
        internal static List<CyPrjMgmtFile> GetAppPrjItems(CyPrjMgmtProjectPrivoNoExe project, ICyToolChain toolchain = null)
        {
            // Build list of directories which must not be included
            var excludeDirs = new List<string>();

            // Exclude Dir to generate all generated files
            excludeDirs.Add(project.GenFilesDir.ToString());

            // Filled in the walk order of GetAllVisibleNonComponentFiles.
            List<CyPrjMgmtFile> ret = new List<CyPrjMgmtFile>();

            // Filter out any of the unwanted files based on the toolchain being exported for
            foreach (CyPrjMgmtFile prjFile in GetAllVisibleNonComponentFiles(project, excludeDirs))
            {
                // Parent-restricted files are left out whether or not a toolchain is given.
                if (!(prjFile is CyPrjMgmtParentRestrictedFile))
                {
                    if (toolchain != null)
                    {
                        // A file is kept only when its build type accepts the toolchain's generic
                        // name.
                        if (prjFile.BuildType.IsValidFor(toolchain.GenericName))
                        {
                            ret.Add(prjFile);
                        }
                    }
                    else
                    {
                        ret.Add(prjFile);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// A lazy, recursive, depth-first walk. Hidden items and everything under them are skipped,
        /// and component containers are never descended into. A visible item that is both a file
        /// and a container is yielded first, and then its children are visited.
        /// </summary>
        internal static IEnumerable<CyPrjMgmtFile> GetAllVisibleNonComponentFiles(
            CyPrjMgmtBaseContainer cont,
            List<string> excludeDirs)
        {
            foreach (CyPrjMgmtItem item in cont)
            {
                if (!item.Hidden)
                {
                    CyPrjMgmtFile itemT = item as CyPrjMgmtFile;

                    if (itemT != null)
                    {
                        yield return itemT;
                    }

                    if (!(item is CyPrjMgmtComponent))
                    {
                        CyPrjMgmtBaseContainer subContainer = item as CyPrjMgmtBaseContainer;
                        if (subContainer != null)
                        {
                            // Matching is by exact string equality between the container's virtual
                            // name and the excluded entries. A match skips only the descent; any
                            // file yield for that item has already happened.
                            if (excludeDirs.Contains(subContainer.VirtualName)) continue;
                            foreach (CyPrjMgmtFile subItem in GetAllVisibleNonComponentFiles(subContainer, excludeDirs))
                            {
                                yield return subItem;
                            }
                        }
                    }
                }
            }
            yield break;
        }


        /// <summary>
        /// Runs the uVision driver installer, raising privileges when UAC is enabled, and attaches
        /// the callback to the process Exited event. If the start fails, the process object is
        /// disposed and the error is returned.
        /// </summary>
        internal static CyErr LaunchUVisionMiniProgInstaller(string args, MethodInvoker callback)
        {
            string drvPath = GetUVisionMiniProgDriverPath();

            Process proc = new Process();
            proc.Exited += delegate
            {
                callback();
            };
            CyErr err = CyWinShell.RunAndElevateIfUACEnabled(proc, new ProcessStartInfo(drvPath, args));
            if (err.IsNotOk)
            {
                proc.Dispose();
                proc = null;
            }
            return err;
        }

        internal static string GetUVisionMiniProgDriverPath()
        {
            CyErr err;
            CyApp app = CyApp.GetCurrentApp();
            // Get driver installer path from the data folder
            CyPathUtil pu = app.PathUtil;
            // Resolves the installer path against the install location. The error output is not
            // checked, so the caller gets whatever path CreateCanonical returns.
            string appPath = pu.CreateCanonical(@"bin\cyuvdriverinstaller.exe", app.InstallLocation, out err);

            return appPath;
        }
        #endregion Utility Functions UIs and PRAPI)

        #region IDE export validity checking
        /// <summary>
        /// Tries every CyIDE value in enum order and stops at the first IDE whose check gives Ok.
        /// </summary>
        internal static bool IsValidToExportToAny(CyPrjMgmtProjectPrivoNoExe project)
        {
            // Assume no IDE can be exported to by project
            bool ideCompatible = false;
            // Check each possible IDE
            foreach (var ide in Enum.GetValues(typeof(CyIDE)))
            {
                CyErr isExportable = IsValidToExportTo((CyIDE)ide, project);

                if (isExportable.IsOk)
                {
                    ideCompatible = true;
                    
                    break;
                }
            }

            // Project can't be exported to any IDE
            return ideCompatible;
        }

        /// <summary>
        /// Maps each IDE to its validator. Any enum value without a case gets the unsupported-IDE
        /// error.
        /// </summary>
        internal static CyErr IsValidToExportTo(CyIDE ide, CyPrjMgmtProjectPrivoNoExe project)
        {
            CyErr isExportable;

            switch (ide)
            {
                case CyIDE.uVision:
                    isExportable = IsValidToExportToUVision(project);
                    break;

                case CyIDE.uVisionSoftwarePack:
                    isExportable = IsValidToExportToUVisionSoftwarePack(project);
                    break;

                case CyIDE.Eclipse:
                    isExportable = IsValidToExportToEclipse(project);
                    break;

                case CyIDE.EWA:
                    isExportable = IsValidToExportToEWA(project);
                    break;

                case CyIDE.Makefile:
                    isExportable = IsValidToExportToMakefile(project);
                    break;

                case CyIDE.CmsisPack:
                    isExportable = IsValidToExportToCmsisPack(project);
                    break;

                default:
                    isExportable = new CyErr("The export is invalid. Unsupported IDE type.");
                    break;
            }

            return isExportable;
        }

        /// <summary>
        /// Every usable processor must be a Cortex-M type; the first other type returns an error
        /// naming it. The FM test runs only after all processors pass.
        /// </summary>
        static CyErr IsValidToExportToEWA(CyPrjMgmtProjectPrivoNoExe project)
        {
            if (project == null)
            {
                return new CyErr("No PrivoNo Design project has been selected.");
            }

            CyErr isExportable = CyErr.Ok;

            foreach (CyDcProcessor processor in project.SelectedDevice.UsableProcessors)
            {
                switch (processor.Type)
                {
                    case CyDcProcessorType.CortexM0:
                    case CyDcProcessorType.CortexM3:
                    case CyDcProcessorType.CortexM4:
                    case CyDcProcessorType.CortexM0p:
                    case CyDcProcessorType.CortexM7:
                        break;

                    default:
                        return new CyErr(string.Format(CyPrjMgmtResource.InvalidIDEExportMsgFmt, CyPrjMgmtResource.IARProductName, processor.Type));
                }
            }

            if (CyDcUtils.IsFM(project.SelectedDevice))
            {
                return new CyErr("Export to {0} is not supported by FM projects.", CyPrjMgmtResource.IARProductName);
            }

            return isExportable;
        }

        static CyErr IsValidToExportToMakefile(CyPrjMgmtProjectPrivoNoExe project)
        {
            if (project == null)
            {
                return new CyErr("No PrivoNo Design project has been selected.");
            }

            CyErr isExportable = CyErr.Ok;

            // Only the first usable processor is checked here, unlike the EWA and Eclipse checks,
            // which test every processor.
            CyDcProcessorType type = project.SelectedDevice.UsableProcessors[0].Type;

            switch (type)
            {
                case CyDcProcessorType.CortexM0:
                case CyDcProcessorType.CortexM3:
                case CyDcProcessorType.CortexM4:
                case CyDcProcessorType.CortexM0p:
                case CyDcProcessorType.CortexM7:
                    isExportable = CyErr.Ok;
                    break;

                default:
                    string processor = CyDcUtils.GetProcessorName(type);
                    isExportable = new CyErr(CyPrjMgmtResource.InvalidIDEExportMsgFmt,
                        CyPrjMgmtResource.MakefileProductName, processor);
                    break;
            }
            return isExportable;
        }

        static CyErr IsValidToExportToUVision(CyPrjMgmtProjectPrivoNoExe project)
        {
            if (project == null)
            {
                return new CyErr("No PrivoNo Design project has been selected.");
            }

            // For PrivoNo 3 only the Standard build variation and values not listed here pass.
            // Bootloader, loadable and launcher variations are rejected.
            if (CyDcUtils.IsPrivoNo3(project.SelectedDevice))
            {
                switch (project.BuildVariation)
                {
				case DralaLixProjectVariation.Standard:
                        break;
                    case DralaLixProjectVariation.Bootloader:
                    case DralaLixProjectVariation.Loadable:
                    case DralaLixProjectVariation.MultiAppBootloader:
					case DralaLixProjectVariation.LoadableAndBootloader:
                    case DralaLixProjectVariation.Launcher:
                        return new CyErr("Export to uVision is not supported by PrivoNo 3 bootloader/bootloadable projects.");

                    default:
                        break;
                }
            }

            // FM devices are rejected after the variation check, so a PrivoNo 3 bootloader project
            // gets the bootloader message.
            if (CyDcUtils.IsFM(project.SelectedDevice))
            {
                return new CyErr("Export to {0} is not supported by FM projects.", UVisionProductName);
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Rejects PrivoNo 3 before FM, and accepts every other device family.
        /// </summary>
        static CyErr IsValidToExportToUVisionSoftwarePack(CyPrjMgmtProjectPrivoNoExe project)
        {
            if (project == null)
            {
                return new CyErr("No PrivoNo Design project has been selected.");
            }

            if (CyDcUtils.IsPrivoNo3(project.SelectedDevice))
            {
                return new CyErr("Export to {0} is not supported by PrivoNo 3 projects.", CyPrjMgmtResource.SoftwarePackProductName);
            }

            if (CyDcUtils.IsFM(project.SelectedDevice))
            {
                return new CyErr("Export to {0} is not supported by FM projects.", CyPrjMgmtResource.SoftwarePackProductName);
            }

            return CyErr.Ok;
        }

        static CyErr IsValidToExportToEclipse(CyPrjMgmtProjectPrivoNoExe project)
        {
            if (project == null)
            {
                return new CyErr("No PrivoNo Design project has been selected.");
            }

            // The checks run in order: processors, then the toolchain name, then FM. An FM device
            // with an unsupported toolchain therefore gets the toolchain message.
            foreach (CyDcProcessor processor in project.SelectedDevice.UsableProcessors)
            {
                switch (processor.Type)
                {
                    case CyDcProcessorType.CortexM0:
                    case CyDcProcessorType.CortexM3:
                    case CyDcProcessorType.CortexM4:
                    case CyDcProcessorType.CortexM0p:
                    case CyDcProcessorType.CortexM7:
                        break;

                    default:
                        return new CyErr(string.Format(CyPrjMgmtResource.UnsupportedArch, CyPrjMgmtResource.EclipseProductName, processor.Type));
                }
            }

            ICyToolChain toolchain = project.GetCurrentToolchain();

            // Only the two ARM generic toolchain names pass. The Keil 8051 toolchain gets its own
            // message, and any other name gets the generic one.
            switch (toolchain.GenericName)
            {
                case "ARM MDK Generic":
                case "ARM GCC Generic":
                    break;

                case "DP8051 Keil Generic":
                    return new CyErr("Export to {0} is not supported for the Keil PK51 toolchain. ", CyPrjMgmtResource.EclipseProductName);

                default:
                    return new CyErr("Export to {0} is not supported for the currently selected toolchain.", CyPrjMgmtResource.EclipseProductName);
            }

            if (CyDcUtils.IsFM(project.SelectedDevice))
            {
                return new CyErr("Export to {0} is not supported by FM projects.", CyPrjMgmtResource.EclipseProductName);
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Applies exactly the Eclipse rules and returns their result unchanged.
        /// </summary>
        static CyErr IsValidToExportToAtollic(CyPrjMgmtProjectPrivoNoExe project)
        {
            return IsValidToExportToEclipse(project);
        }

        static CyErr IsValidToExportToCmsisPack(CyPrjMgmtProjectPrivoNoExe project)
        {
            if (project == null)
            {
                return new CyErr("No PrivoNo Design project has been selected.");
            }

            // Check if selected devices supports CMSIS Pack
            if (!CyDcUtils.IsMxS40(project.SelectedDevice))
            {
                return new CyErr("Export to Combined CMSIS Pack is not supported for the selected device.");
            }

            // Check project does not have any uVision or to be supported ides
            if (IsValidToExportToUVisionSoftwarePack(project).IsNotOk
                || IsValidToExportToEclipse(project).IsNotOk
                || IsValidToExportToAtollic(project).IsNotOk)
            {
                return new CyErr("Export to CMSIS Pack is not supported.");
            }

            return CyErr.Ok;
        }
        #endregion IDE export validity checking
    }
}
