/*
 * Exposes a design project to automation callers and routes each property or method through the
 * base class's SafeCall or SafeCallCustom helpers into the underlying project object returned by
 * GetDsnPrj. Export settings, CMSIS pack export details, PDL choice, device part number and output
 * file paths are read from or written to that project. Automatic device selection is driven by
 * this class acting both as caller and as the selector's client: DoAutoDeviceSelection starts the
 * selector and waits, while the selector reports each device and finally signals completion
 * through the ICyAutoDevSelClient members, which share the selection fields. A small read-only
 * collection wraps a fixed list of project dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.IDE.CmsisPack;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.JalneMex;
using static NorleNo.JalneMex.CyAutoPmInternalExport;
using NorleNo.Framework;


namespace NorleNo.Common.ProjMgmt.Model
{
    #region CyAutoPmDsnPrj

    /// <summary>
    /// Automation wrapper for a design project that also serves as the client callback object
    /// during automatic device selection.
    /// </summary>
    public class CyAutoPmDsnPrj : CyAutoPmPrj, ICyAutoPmDsnPrj, ICyAutoDevSelClient
    {
        #region CyAutoPmDsnPrj Members

        public CyAutoPmDsnPrj(WellaTo fwk, CyPrjMgmtProjectPrivoNoExe dsnPrj)
            : base(fwk, dsnPrj)
        {
            // The message manager starts unset and is created on first use by the MessageManager
            // property.
            m_autoDeviceStsMgr = null;
        }

        #endregion

        #region Properties

        private ICyDcCatalog DeviceCatalog
        {
            get
            {
                // Fetched from the application plugin on every access, so each call sees the
                // catalog the plugin currently holds.
                return CyDcPlugin.GetAppPlugin().DeviceCatalog;
            }
        }

        #endregion

        #region Helper Methods

        internal CyPrjMgmtProjectPrivoNoExe GetDsnPrj()
        {
            // Yields null if the wrapped project is not a CyPrjMgmtProjectPrivoNoExe.
            return GetProject() as CyPrjMgmtProjectPrivoNoExe;
        }

        #endregion

        #region ICyAutoPmDsnPrj Members

        public string PartNumber
        {
            get
            {
                return SafeCallCustom(
                    () =>
                    {
                        var dsnPrj = GetDsnPrj();
                        // Reads the part number of whatever device the project currently has
                        // selected.
                        return dsnPrj.SelectedDevice.PartNumber;
                    });
            }
        }

        #region Export

        /// <summary>
        /// Carries the target IDE and the export setting into the SafeCall lambdas as one object
        /// derived from CyAutoMarshalByRefObject; the lambdas read these fields rather than the
        /// method parameters.
        /// </summary>
        private class CyExportSettingArg : CyAutoMarshalByRefObject
        {
            public readonly TargetIde TargetIde;
            public readonly Setting ExportSetting;

            /// <summary>
            /// The default DontExport matters only for reads, where the setting field is ignored.
            /// </summary>
            public CyExportSettingArg(TargetIde targetIde, Setting exportSetting = Setting.DontExport)
            {
                this.TargetIde = targetIde;
                this.ExportSetting = exportSetting;
            }
        }

        private Setting GetExportSetting(TargetIde ide)
        {
            var arg = new CyExportSettingArg(ide);
            return SafeCallCustom(
                () =>
                {
                    var dsnPrj = GetDsnPrj();

                    // Looks up the stored setting for the requested IDE in the project's export
                    // settings.
                    return dsnPrj.ExportSettings.GetSetting(arg.TargetIde);
                });
        }

        private void SetExportSetting(TargetIde ide, Setting setting)
        {
            var arg = new CyExportSettingArg(ide, setting);
            SafeCall(
                () =>
                {
                    var dsnPrj = GetDsnPrj();
                    // The settings are read, changed and then assigned back through the
                    // ExportSettings setter, so any work the setter does on assignment runs after
                    // the change; skipping the assignment would leave that work undone.
                    var exportSettings = dsnPrj.ExportSettings;
                    exportSettings.SetSetting(arg.TargetIde, arg.ExportSetting);
                    dsnPrj.ExportSettings = exportSettings;

                    return CyAutoErr.Ok;
                });
        }

        /// <summary>
        /// Thin ISettings adapter whose reads and writes go straight back to the owning project
        /// wrapper, so it holds no setting values of its own.
        /// </summary>
        private class CyExportSettings : CyAutoMarshalByRefObject, ISettings
        {
            public CyExportSettings(CyAutoPmDsnPrj dsnPrj)
            {
                this.m_dsnPrj = dsnPrj;
            }

            #region ISettings Members

            public Setting GetSetting(TargetIde ide)
            {
                return m_dsnPrj.GetExportSetting(ide);
            }

            public void SetSetting(TargetIde ide, Setting setting)
            {
                m_dsnPrj.SetExportSetting(ide, setting);
            }


            #endregion
            private CyAutoPmDsnPrj m_dsnPrj;
        }

        public ISettings ExportSettings
        {
            // A new adapter is built on every access; all adapters point at the same project
            // wrapper and therefore see the same settings.
            get { return new CyExportSettings(this); }
        }

        /// <summary>
        /// Returns the CMSIS pack export details only when the selected device passes IsMxS40 and
        /// CMSIS pack export is set to Export; otherwise it returns an error and the out values are
        /// cleared.
        /// </summary>
        public CyAutoErr GetPackInternalExportSettings(out string vendor, out string packName, out int major, out int minor, out int revision)
        {
            // Stays null unless the lambda reaches the assignment below, which drives the choice
            // of out values after the call.
            CyPackName fullPackName = null;

            var result = SafeCall(
                () =>
                {
                    var dsnPrj = GetDsnPrj();

                    var exportSetting = dsnPrj.ExportSettings.GetSetting(TargetIde.CMSIS_PACK);

                    // Both conditions must hold: a device that fails IsMxS40, or any CMSIS pack
                    // setting other than Export, yields the error.
                    if (!CyDcUtils.IsMxS40(dsnPrj.SelectedDevice) || exportSetting != Setting.Export)
                    {
                        return CyAutoHost.CreateAutoErr(new CyErr("Internal export to CMSIS Pack is not set for this project or is not valid for the selected device."));
                    }

                    fullPackName = dsnPrj.PackExportSettings;
                    return CyAutoErr.Ok;
                });

            // The out parameters are filled outside SafeCall from the captured pack name, so a
            // rejected request or a null PackExportSettings gives null strings and zero version
            // numbers.
            if (fullPackName != null)
            {
                vendor = fullPackName.Vendor;
                packName = fullPackName.UserPackName;
                major = fullPackName.Major;
                minor = fullPackName.Minor;
                revision = fullPackName.Revision;
            }
            else
            {
                vendor = null;
                packName = null;
                major = 0;
                minor = 0;
                revision = 0;
            }

            return result;
        }

        /// <summary>
        /// Uses the same device and setting check as the getter, so pack details can be written
        /// only once CMSIS pack export is enabled for a qualifying device.
        /// </summary>
        public CyAutoErr SetPackInternalExportSettings(string vendor, string packName, int major, int minor, int revision)
        {
            return SafeCall(
                () =>
                {
                    var dsnPrj = GetDsnPrj();

                    var exportSetting = dsnPrj.ExportSettings.GetSetting(TargetIde.CMSIS_PACK);

                    if (!CyDcUtils.IsMxS40(dsnPrj.SelectedDevice) || exportSetting != Setting.Export)
                    {
                        return CyAutoHost.CreateAutoErr(new CyErr("Internal export to CMSIS Pack is not set for this project or is not valid for the selected device."));
                    }

                    // Replaces the whole pack name; the vendor, name and version parts are always
                    // stored together.
                    dsnPrj.PackExportSettings = new CyPackName(vendor, packName, major, minor, revision);

                    return CyAutoErr.Ok;
                });
        }

        #endregion

        public CyAutoErr SetPartNumber(string partNumber)
        {
            return SafeCall(
                () =>
                {
                    CyPrjMgmtProjectPrivoNoExe dsnPrj = GetDsnPrj();
                    // The part number is resolved through the device catalog, and the resulting
                    // device object becomes the project's selected device.
                    ICyDcDevice device = DeviceCatalog.GetDevice(partNumber);
                    dsnPrj.SelectedDevice = device;
                    return CyAutoErr.OK;
                });
        }

        public bool UseDefaultPdl
        {
            get
            {
                return SafeCallCustom(
                    () =>
                    {
                        var dsnPrj = GetDsnPrj();
                        return dsnPrj.UseDefaultPdl;
                    });
            }
            set
            {
                SafeCall(
                    () =>
                    {
                        var dsnPrj = GetDsnPrj();
                        // Goes through SetUseDefaultPdl rather than a property assignment on the
                        // project.
                        dsnPrj.SetUseDefaultPdl(value);
                        return CyAutoErr.Ok;
                    });
            }
        }

        public string PdlPath
        {
            get
            {
                return SafeCallCustom(
                    () =>
                    {
                        CyPrjMgmtProjectPrivoNoExe dsnPrj = GetDsnPrj();
                        return dsnPrj.PdlPath;
                    });
            }
            set
            {
                SafeCall(
                    () =>
                    {
                        // The custom path is stored first and default PDL use is then switched
                        // off, so assigning a path always makes the project use that custom path.
                        CyPrjMgmtProjectPrivoNoExe dsnPrj = GetDsnPrj();
                        dsnPrj.SetCustomPdlPath(value);
                        dsnPrj.SetUseDefaultPdl(false);
                        return CyAutoErr.Ok;
                    });
            }
        }

        /// <summary>
        /// Groups the given parts by preferred marketing category, runs the catalog's automatic
        /// device selector with this object as its client, and blocks until the selector reports
        /// that it has finished. legalPartNumbers is null unless the call succeeds.
        /// </summary>
        public CyAutoErr DoAutoDeviceSelection(IEnumerable<string> partNumbers, out List<string> legalPartNumbers)
        {
            legalPartNumbers = null;

            CyAutoErr result = SafeCall(
                () =>
                {
                    // Rebuilt on every call, so candidates from an earlier run do not carry over.
                    CandidateDevices = new Dictionary<ICyDcContainer, List<ICyDcDevice>>();
                    foreach (string pn in partNumbers)
                    {
                        ICyDcDevice device = DeviceCatalog.GetDevice(pn);
                        ICyDcContainer preferredMarketingCategory = CyDcUtils.GetPreferredMarketingCategory(device);

                        // A part number given twice is added twice to its category's list, since
                        // only the category key is checked for duplicates.
                        if (!CandidateDevices.ContainsKey(preferredMarketingCategory))
                        {
                            CandidateDevices.Add(preferredMarketingCategory, new List<ICyDcDevice>());
                        }
                        CandidateDevices[preferredMarketingCategory].Add(device);
                    }
                    // Cleared before the selector starts because UpdateAutoDeviceSelectionResults
                    // adds to this list while the selector runs.
                    m_autoDevSelPartNumbers = new List<string>();

                    m_autoDevSelector = DeviceCatalog.CreateAutoDeviceSelector();
                    // The flag must be set before Start, since the selector may call
                    // FinishedAutoSelection, which clears it, at any point after starting.
                    m_autoDevSelRunning = true;
                    m_autoDevSelector.Start(this);
                    // Polls every 100 ms and pumps the Windows message queue with DoEvents so the
                    // caller's thread keeps handling messages; the loop ends only when
                    // FinishedAutoSelection sets the flag to false.
                    while (m_autoDevSelRunning)
                    {
                        Thread.Sleep(100);
                        Application.DoEvents();
                    }

                    return CyAutoErr.OK;
                });
            if (result.IsOk)
            {
                // A copy is returned, so later selection runs that reset the shared list do not
                // change the caller's result.
                legalPartNumbers = new List<string>(m_autoDevSelPartNumbers);
            }

            return result;
        }

        #region Export

        public IEnumerable<string> IdeTypes
        {
            // Lists the member names of the CyIDE enumeration, in declaration order.
            get { return Enum.GetNames(typeof(CyIDE)); }
        }

        public CyAutoErr ExportPrj(CyAutoPmIdeExportInfo info)
        {
            return ExportPrj(info, false);
        }

        public CyAutoErr ExportPrj(CyAutoPmIdeExportInfo info, bool isConsoleApp)
        {
            // The pack name length is checked before any project work: 28 characters pass and 29
            // or more are rejected; a null pack name skips the check.
            if ((info.PackName != null) && (info.PackName.Length > 28))
            {
                string msg = String.Format(CyPrjMgmtResource.UVisionHardLimit, Environment.NewLine, 29, CyIDEExportManager.UVisionProductName, 48);
                return new CyAutoErr(msg);
            }

            return SafeCall(() =>
            {
                var dsnPrj = GetProject() as CyPrjMgmtProjectPrivoNoExe;
                if (dsnPrj == null)
                {
                    return new CyAutoErr("Unknown / supported design project type.");
                }

                // Starts as a failure so that, if the wizard returns without invoking the
                // callback, the caller still gets an error.
                var err = new CyErr("Export did not finish");
                // Console callers pass a null framework to the wizard; other callers pass the
                // framework from GetFramework.
                var framework = !isConsoleApp ? GetFramework() : null;
                CyIDEExportManager.LaunchIDEWizard(framework, dsnPrj, info,
                    (proj, data, exportErr) =>
                    {
                        // The callback replaces the default error with whatever error object the
                        // export reports.
                        err = exportErr;
                    });
                return CyAutoHost.CreateAutoErr(err);
            });
        }

        /// <summary>
        /// Collects the project's object and library files for the current toolchain; files is an
        /// empty array, never null, when the lookup fails.
        /// </summary>
        public CyAutoErr GetAppFilesForMakeExport(out string[] files)
        {
            var appFiles = new List<string>();
            var result = SafeCall(
                () =>
                {
                    // A direct cast, unlike GetDsnPrj, so a project of another type fails here
                    // instead of yielding null.
                    CyPrjMgmtProjectPrivoNoExe prj = (CyPrjMgmtProjectPrivoNoExe)GetProject();
                    var fileTypes = new List<CyFileType>() { CyFileType.OBJECT, CyFileType.LIBRARY };
                    appFiles.AddRange(CyIDEExportManager.GetAppFilesFiltered(prj, fileTypes, prj.GetCurrentToolchain()));
                    return CyAutoErr.Ok;
                });

            files = appFiles.ToArray();
            return result;
        }

        #endregion

        public CyAutoErr CopyToMyTemplates()
        {
            return SafeCall(
                () =>
                {
                    CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                    prjMgr.CopyToMyTemplates(GetDsnPrj());
                    return CyAutoErr.Ok;
                });
        }

        public CyAutoErr OpenPrjResource()
        {
            return SafeCall(
                () =>
                {
                    CyPrjMgmtProjectPrivoNoExe dsnPrj = GetDsnPrj();
                    CyErr err = PrjMgr.OpenDWR(dsnPrj);
                    // Copies the error id, stack trace, wrapped exception and message of the
                    // project manager's CyErr into an automation error.
                    return CyAutoErr.CreateFromCyErr(err.ErrorId, err.StackTrace, err.WrappedException, err.Message);
                });
        }

        public CyAutoErr SetAsActive()
        {
            return SafeCall(
                () =>
                {
                    CyPrjMgmtProjectPrivoNoExe dsnPrj = GetDsnPrj();
                    CyErr err = PrjMgr.SetAsActivePrj(dsnPrj);
                    return CyAutoErr.CreateFromCyErr(err.ErrorId, err.StackTrace, err.WrappedException, err.Message);
                });
        }

        public CyAutoErr SetAsTopComponent(ICyAutoPmComponentFolder comp)
        {
            return SafeCall(
                () =>
                {
                    // Only CyAutoPmComponent instances supply the component object that the
                    // project manager needs.
                    var autoComponent = comp as CyAutoPmComponent;
                    var cyComponent = autoComponent.GetComponent();
                    PrjMgr.SetAsTopComponent(cyComponent);
                    return CyAutoErr.OK;
                });
        }

        public CyAutoErr GetDevDocs(out CyAutoPmDevDocs docs)
        {
            // Captured by the lambda and copied to the out parameter afterwards, because a lambda
            // cannot assign an out parameter directly.
            CyAutoPmDevDocs _docs = null;
            var result = SafeCall(
                () =>
                {
                    var prjMgr = CyPrjMgr.GetAppPlugin();
                    CyDeviceDocSet tmpDocSet = prjMgr.ExplorerWindow.GetDeviceDatasheets(GetDsnPrj());
                    // Takes the system reference guide paths, datasheet URL and technical
                    // reference manual URL from the explorer's device document set.
                    _docs = new CyAutoPmDevDocs(tmpDocSet.SystemReferenceGuidePaths, tmpDocSet.DatasheetUrl, tmpDocSet.TechnicalReferenceManualUrl);

                    return CyAutoErr.Ok;
                });
            docs = _docs;
            return result;
        }

        public CyAutoErr GetCompDocs(out List<CyAutoPmCompDoc> docs)
        {
            List<CyAutoPmCompDoc> _docs = null;
            var result = SafeCall(
                () =>
                {
                    CyAutoErr err;

                    var prjMgr = CyPrjMgr.GetAppPlugin();
                    var prjName = GetDsnPrj().VirtualName;

                    List<CyCompDoc> compDocs;
                    // Component datasheets are looked up by the project's virtual name; a false
                    // result leaves docs null and returns an error.
                    if (prjMgr.ExplorerWindow.GetComponentDatasheets(prjName, out compDocs))
                    {
                        // Sized from the source list's Capacity, which is at least its Count, so
                        // the list never grows while the documents are added.
                        _docs = new List<CyAutoPmCompDoc>(compDocs.Capacity);
                        foreach (var compDoc in compDocs)
                        {
                            _docs.Add(new CyAutoPmCompDoc(compDoc.Name, compDoc.AllPaths()));
                        }

                        err = CyAutoErr.Ok;
                    }
                    else
                    {
                        err = new CyAutoErr("No component documents were found");
                    }

                    return err;
                });
            docs = _docs;
            return result;
        }

        public CyAutoErr GetProjectDatasheet(out CyAutoPmProjectDatasheetDoc doc)
        {
            CyAutoPmProjectDatasheetDoc _doc = null;
            var result = SafeCall(
                () =>
                {
                    CyAutoErr err;

                    var prjMgr = CyPrjMgr.GetAppPlugin();
                    var projectDatasheets = prjMgr.ExplorerWindow.GetProjectDatasheet(GetDsnPrj());

                    // Only a non-URL datasheet counts; a missing or URL datasheet is reported as
                    // not found.
                    if (projectDatasheets != null && !projectDatasheets.IsURL)
                    {
                        _doc = new CyAutoPmProjectDatasheetDoc(projectDatasheets.Name, projectDatasheets.Path);
                        err = CyAutoErr.Ok;
                    }
                    else
                    {
                        err = new CyAutoErr("No project datasheet documents were found");
                    }

                    return err;
                });
            doc = _doc;
            return result;
        }

        public string ComponentDebugFilePath
        {
            get
            {
                return SafeCallCustom(
                    () =>
                    {
                        var dsnPrj = GetDsnPrj();
                        return dsnPrj.GetComponentDebugFileName();
                    });
            }
        }

        public string ReportFilePath
        {
            get
            {
                return SafeCallCustom(
                    () =>
                    {
                        var dsnPrj = GetDsnPrj();
                        return dsnPrj.GetReportCanonicalName();
                    });
            }
        }

        public string TimingReportFilePath
        {
            get
            {
                return SafeCallCustom(
                    () =>
                    {
                        var dsnPrj = GetDsnPrj();
                        return dsnPrj.GetTimingReportName();
                    });
            }
        }

        public string HexFilePath
        {
            get
            {
                return SafeCallCustom(
                    () =>
                    {
                        var dsnPrj = GetDsnPrj();

                        var toolchain = dsnPrj.GetCurrentToolchain();

                        // The build context pairs the project's toolchain id with the last
                        // selected processor and the workspace's current configuration; for
                        // example, with two selected processors the second one decides the hex
                        // file name.
                        var buildContext = new CyBuildContext(dsnPrj.ToolchainID,
                            dsnPrj.SelectedProcessors.Last(),
                            dsnPrj.Workspace.CurrentConfig);
                        return toolchain.GetHexTargetFile(dsnPrj, buildContext);
                    });
            }
        }

        public string HexFilePathForContext(System.Guid toolchainID, string processorName, string config)
        {
            return SafeCallCustom(
                () =>
                {
                    var dsnPrj = GetDsnPrj();

                    // The toolchain object is always the project's current one, even when the
                    // toolchainID argument names another.
                    var toolchain = dsnPrj.GetCurrentToolchain();

                    var buildContext = new CyBuildContext(toolchainID,
                                                          CyDcProcessor.CreateFromName(processorName).Value,
                                                          config);
                    return toolchain.GetHexTargetFile(dsnPrj, buildContext);
                });
        }

        public string ElfFilePath
        {
            get {
                return SafeCallCustom(
                    () => {
                        var dsnPrj = GetDsnPrj();

                        var toolchain = dsnPrj.GetCurrentToolchain();

                        // Same context as HexFilePath, but the toolchain is asked for the debug
                        // target file instead of the hex file.
                        var buildContext = new CyBuildContext(dsnPrj.ToolchainID,
                            dsnPrj.SelectedProcessors.Last(),
                            dsnPrj.Workspace.CurrentConfig);
                        return toolchain.GetDebugTargetFile(dsnPrj, buildContext);
                    });
            }
        }

        public string ElfFilePathForContext(System.Guid toolchainID, string processorName, string config)
        {
            return SafeCallCustom(
                () =>
                {
                    var dsnPrj = GetDsnPrj();

                // As in HexFilePathForContext, only the build context takes the given toolchain
                // id; the toolchain object comes from the project.
                var toolchain = dsnPrj.GetCurrentToolchain();

                    var buildContext = new CyBuildContext(toolchainID,
                                                          CyDcProcessor.CreateFromName(processorName).Value,
                                                          config);
                    return toolchain.GetDebugTargetFile(dsnPrj, buildContext);
                });
        }

        #endregion
        #region ICyAutoDevSelClient Members

        string ICyAutoDevSelClient.ProjectFileName
        {
            get { return CanonicalName; }
        }

        CyStsMsgMgr ICyAutoDevSelClient.MessageManager
        {
            get
            {
                if (m_autoDeviceStsMgr == null)
                {
                    // Created lazily with all levels and all types enabled, then reused for later
                    // selection runs by this wrapper.
                    m_autoDeviceStsMgr = new CyStsMsgMgr(CyStsMsgLevel.EL_All, CyStsMsgType.ST_All, true);
                }
                return m_autoDeviceStsMgr;
            }
        }

        /// <summary>
        /// Filled by DoAutoDeviceSelection before the selector starts and read by the selector
        /// through the client interface.
        /// </summary>
        public Dictionary<ICyDcContainer, List<ICyDcDevice>> CandidateDevices { get; private set; }

        string ICyAutoDevSelClient.CurrentBuildConfig
        {
            get
            {
                // Reads the project manager's current workspace configuration rather than anything
                // stored on this project.
                return SafeCallCustom(() => CyAutoPmItem.PrjMgr.CurrentWrkspc.CurrentConfig);
            }
        }

        void ICyAutoDevSelClient.UpdateAutoDeviceSelectionResults(ICyDcDevice dev, CyAutoDevSelectorResult result)
        {
            SafeCall(
                () =>
                {
                    // Only CAN_RUN results are kept, and each part number is added once even if
                    // the selector reports the device again.
                    if (result == CyAutoDevSelectorResult.CAN_RUN)
                    {
                        if (!m_autoDevSelPartNumbers.Contains(dev.PartNumber))
                        {
                            m_autoDevSelPartNumbers.Add(dev.PartNumber);
                        }
                    }
                    return CyAutoErr.OK;
                });
        }

        void ICyAutoDevSelClient.FinishedAutoSelection()
        {
            SafeCall(
                () =>
                {
                    // Clearing the flag ends the wait loop in DoAutoDeviceSelection; the selector
                    // reference is dropped so a later run creates a new one.
                    m_autoDevSelRunning = false;
                    m_autoDevSelector = null;
                    return CyAutoErr.OK;
                });
        }

        #endregion
        #region Formerly in Global.cs
        /// <summary>
        /// The fields below are shared between DoAutoDeviceSelection and the client callbacks and
        /// hold the state of a single selection run.
        /// </summary>
        private CyStsMsgMgr m_autoDeviceStsMgr;

        private ICyAutoDevSelector m_autoDevSelector;

        private List<string> m_autoDevSelPartNumbers;

        private bool m_autoDevSelRunning;
        #endregion
    }
    #endregion

    #region CyAutoPmSysDepCollection

    [Serializable]
    public class CyAutoPmSysDepCollection : CyAutoMarshalByRefObject, ICyAutoPmSysDepCollection
    {
        /// <summary>
        /// The constructor copies the dependencies into a new list, so later changes to the source
        /// sequence do not affect this collection.
        /// </summary>
        internal CyAutoPmSysDepCollection(IEnumerable<CyAutoPmPrjDep> deps)
        {
            m_deps = new List<CyAutoPmPrjDep>(deps);
        }
        #region ICyAutoPmSysDepCollection Members

        public int Count
        {
            get { return m_deps.Count; }
        }

        /// <summary>
        /// Index rules follow List, so an index outside 0 to Count minus 1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public CyAutoPmPrjDep this[int idx]
        {
            get { return m_deps[idx]; }
        }

        #endregion

        #region IEnumerable<CyAutoPmPrjDep> Members

        public IEnumerator<CyAutoPmPrjDep> GetEnumerator()
        {
            return m_deps.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// The non-generic enumerator walks the same list as the generic one.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_deps.GetEnumerator();
        }

        #endregion

        private List<CyAutoPmPrjDep> m_deps;
    };


    #endregion
}
