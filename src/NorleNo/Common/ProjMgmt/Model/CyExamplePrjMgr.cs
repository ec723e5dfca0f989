/*
 * Gathers example project descriptions from XML files under the shipped example folders, the
 * user's installed examples folder and each kit's workspaces, grouped by workspace in
 * WorkspaceDict. The constructor refreshes add-ins and fills the dictionary through InitMgr. Both
 * InitMgr and PopulateRecentlyInstalledParcel add items through Populate and then call
 * ResolveDuplicateLocalProjects, which keeps one item per project name, the one with the newest
 * version. ExamplePrjDialogHandler shows a browser form that is given this manager.
 * CreateExampleProjectWrkspc calls CreateExampleProject once for each project listed under the
 * chosen workspace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Framework;
using NorleNo.JalneMex;
using static NorleNo.JalneMex.CyAutoPmInternalExport;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyExamplePrjMgr
    {
        public CyExamplePrjMgr()
        {
            var addinManager = CyAddinManager.GetAppPlugin();
            addinManager.RefreshAddins();

            // The shipped sample and reference-component folders sit under the application's
            // install location; the user-installed folder comes from GetUserInstallDir.
            var exPrjCanonicalPath = Path.Combine(CyApp.GetCurrentApp().InstallLocation, "examples", "sampleprojects");
            var refCompPrjCanonicalPath = Path.Combine(CyApp.GetCurrentApp().InstallLocation, "examples", "RefCompSamples");
            var installedExPrjCanonicalPath = GetUserInstallDir().ToString();
            InitMgr(exPrjCanonicalPath, refCompPrjCanonicalPath, installedExPrjCanonicalPath, addinManager.Kits);
        }

        /// <summary>
        /// A single browser form is kept and reused across calls to ExamplePrjDialogHandler until
        /// it is disposed.
        /// </summary>
        private CyExamplePrjBrowser m_browser;

        /// <summary>
        /// Keyed by the workspace path built in Populate, or by an empty string for items that have
        /// no workspace name; each list holds the items found for that workspace.
        /// </summary>
        private Dictionary<String, List<CyExamplePrjItem>> m_workspaceDict = new Dictionary<string, List<CyExamplePrjItem>>();

        /// <summary>
        /// Projects in this dictionary are organized by workspaces
        /// </summary>
        internal Dictionary<String, List<CyExamplePrjItem>> WorkspaceDict
        {
            get { return m_workspaceDict; }

            private set { m_workspaceDict = value; }
        }

        public IEnumerable<CyExamplePrjItem> ExampleProjects
        {
            // The query reads the Values of the dictionary current when the getter runs and is
            // evaluated lazily. A query taken before ResolveDuplicateLocalProjects replaces the
            // dictionary still reads the old one.
            get { return from projInfoList in WorkspaceDict.Values from projInfo in projInfoList select projInfo; }
        }

        private void ResolveDuplicateLocalProjects()
        {
            // First pass: for each PrjName across all workspaces, picks the item with the highest
            // ExamplePrjVersion. The comparison is strict, so when versions are equal the item
            // enumerated first stays.
            var newestProjects = new Dictionary<String, CyExamplePrjItem>();
            foreach (var projList in WorkspaceDict.Values)
            {
                foreach (var projInfo in projList)
                {
                    CyExamplePrjItem current;
                    if (!newestProjects.TryGetValue(projInfo.PrjName, out current) ||
                        CyVersion.Create(projInfo.ExamplePrjVersion) > CyVersion.Create(current.ExamplePrjVersion))
                    {
                        newestProjects[projInfo.PrjName] = projInfo;
                    }
                }
            }

            // Second pass: rebuilds each workspace list with only the chosen items and drops
            // workspaces that end up empty. For example, "Blinky" 1.0 in workspace A and 1.2 in
            // workspace B remains only in B, and A disappears if it held nothing else.
            var newWorkspaceDict = new Dictionary<string, List<CyExamplePrjItem>>();
            foreach (var pair in WorkspaceDict)
            {
                var ws = pair.Value;
                System.Diagnostics.Debug.Assert(ws.All(proj => newestProjects.ContainsKey(proj.PrjName)));
                var keptProjects = ws.Where(proj => newestProjects[proj.PrjName] == proj).ToList();
                if (keptProjects.Count > 0)
                {
                    newWorkspaceDict[pair.Key] = keptProjects;
                }
            }

            // The dictionary is replaced rather than edited, so it is never modified while the
            // loops above enumerate it.
            WorkspaceDict = newWorkspaceDict;
        }

        internal static CyAbsPath GetUserInstallDir()
        {
            CyRsltOrErr<CyAbsPath> result = CyWcdMgr.GetInstalledExamplesPath();
            return result.Value;
        }

        /// <summary>
        /// Duplicates are resolved only once, after every source has been read; the source order
        /// matters only for which item wins on equal versions.
        /// </summary>
        private void InitMgr(string exPrjCanonicalPath, string refCompPrjCanonicalPath, string installedExPrjCanonicalPath, IEnumerable<CyKitInfo> kits)
        {
            var catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            PopulateExamplePrjList(exPrjCanonicalPath, catalog);
            PopulateExamplePrjList(refCompPrjCanonicalPath, catalog);
            PopulateExamplePrjList(installedExPrjCanonicalPath, catalog);
            PopulateKitProjectlist(catalog, kits);
            ResolveDuplicateLocalProjects();
        }

        private void PopulateKitProjectlist(ICyDcCatalog catalog, IEnumerable<CyKitInfo> kits)
        {
            foreach (var kit in kits)
            {
                foreach (var kitPrjPath in kit.Workspaces)
                {
                    // Each kit workspace entry is a file path. XML files are taken only from its
                    // own directory, not from subfolders, and a directory that cannot be listed is
                    // skipped.
                    var kitPrjXmlDscrs = GetPrjXmlFiles(Path.GetDirectoryName(kitPrjPath));
                    if (null == kitPrjXmlDscrs)
                    {
                        continue;
                    }

                    foreach (var xmlPath in kitPrjXmlDscrs)
                    {
                        CyKitExampleProject kitInfo = CyExamplePrjItem.CreateFromXmlFile<CyKitExampleProject>(xmlPath, catalog);

                        // NOTE: it's a kit project so we just assume it's present.
                        if (null != kitInfo)
                        {
                            Populate(kitInfo);
                        }
                    }
                }
            }
        }

        private void Populate(CyExamplePrjItem prjInfo)
        {
            // The key is PrjCanDir combined with WrkspcName, such as "ex/Blinky" with
            // "Blinky.cywrk"; a null WrkspcName puts the item under the empty-string key.
            var wrkspcCanPath = prjInfo.WrkspcName == null ? String.Empty : Path.Combine(prjInfo.PrjCanDir, prjInfo.WrkspcName);

            List<CyExamplePrjItem> projectList;
            if (!WorkspaceDict.TryGetValue(wrkspcCanPath, out projectList))
            {
                WorkspaceDict[wrkspcCanPath] = projectList = new List<CyExamplePrjItem>();
            }

            projectList.Add(prjInfo);
        }

        private void PopulateExamplePrjList(string prjCanonicalPath, ICyDcCatalog catalog)
        {
            var exPrjXmlDscrs = GetExampleProjectXmlFiles(prjCanonicalPath, catalog);

            foreach (var xmlPath in exPrjXmlDscrs)
            {
                CyExampleProject exampleInfo = CyExamplePrjItem.CreateFromXmlFile<CyExampleProject>(xmlPath, catalog);

                if(exampleInfo!=null)
                {
                    Populate(exampleInfo);
                }
            }
        }

        private static string[] GetPrjXmlFiles(string dir)
        {
            try
            {
                // Lists only the *.xml files directly inside dir. Any exception, including a
                // missing directory, returns null, which callers must handle.
                var xmlFiles = Directory.GetFiles(dir, "*.xml");
                return xmlFiles;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Chooses the device for a new example project. An explicit Device wins. With no device
        /// and an empty or "All" display name, it returns null. Otherwise the name is matched
        /// against marketing family names and the series names within each family.
        /// </summary>
        private static ICyDcDevice GetDeviceToSelect(CyExamplePrjInfo examplePrjInfo)
        {
            ICyDcDevice devToSelect;
            if(examplePrjInfo.Device ==null)
            {
                var catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
                var preferDefault = string.IsNullOrEmpty(examplePrjInfo.MarketingDisplayName) || examplePrjInfo.MarketingDisplayName == CyPrjMgmtResource.All;
                if (preferDefault)
                {
                    devToSelect = null;
                }
                else
                {
                    ICyDcContainer prjSelectedFamilyOrSeries = null;
                    
                    foreach(var fam in catalog.MarketingFamilies)
                    {
                        if(fam.Name == examplePrjInfo.MarketingDisplayName)
                        {
                            prjSelectedFamilyOrSeries = fam;
                            break;
                        }

                        foreach(var series in fam.MarketingSeries)
                        {
                            if(series.Name == examplePrjInfo.MarketingDisplayName)
                            {
                                prjSelectedFamilyOrSeries = series;
                                break;
                            }
                        }
                    }
                    // A matched family or series asks the selected project for its best device in
                    // that container; with no match, the catalog default is used.
                    devToSelect = 
                        prjSelectedFamilyOrSeries != null ?
                            examplePrjInfo.SelectedProject.GetBestDevice(prjSelectedFamilyOrSeries) :
                            catalog.DefaultDevice;
                }
            }
            else
            {
                devToSelect = examplePrjInfo.Device;
            }

            // If the device stored in the example project is in the same marketing series as the
            // choice, the project's own device replaces it, so a series-level choice keeps the
            // project's exact part.
            if (devToSelect != null)
            {
                var deviceFromProject = CyNewPrjWizardOutputData.GetDeviceFromExampleProject(examplePrjInfo.SelectedProject);
                if (deviceFromProject != null)
                {
                    if (deviceFromProject.MarketingSeries == devToSelect.MarketingSeries)
                    {
                        devToSelect = deviceFromProject;
                    }
                }
            }
            return devToSelect;
        }

        /// <summary>
        /// Folds the list pairwise through CommonString, feeding each joined result into the next
        /// comparison. An empty list returns null and a single entry is returned unchanged.
        /// </summary>
        internal static string FindBestStringMatch(List<string> matchedCompNames)
        {
            string matchedStr = null;

            if (matchedCompNames.Count > 0)
            {
                matchedStr = matchedCompNames[0];
            }

            if (matchedCompNames.Count > 1)
            {
                for (int i = 1; i < matchedCompNames.Count; i++)
                {
                    matchedStr = string.Join(" ", CommonString(matchedStr, matchedCompNames[i]));
                }
            }

            return matchedStr;
        }

        /// <summary>
        /// Splits both strings on whitespace and keeps words from either side that are a prefix of
        /// some word on the other side, right-side words first, without repeats. For example, left
        /// "CapSense Slider" and right "CapSense_P4 Slider" give "Slider" from the right, then
        /// "CapSense" and "Slider" from the left, so the result is ["Slider", "CapSense"].
        /// </summary>
        private static string[] CommonString(string left, string right)
        {
            var commonList = new List<string>();

            var rightArray = right.Split();
            var leftArray = left.Split();
            commonList.AddRange(rightArray.Where(r => leftArray.Any(l => l.StartsWith(r))));
            commonList.AddRange(leftArray.Where(l => rightArray.Any(r => r.StartsWith(l))));

            return commonList.Distinct().ToArray();
        }

        /// <summary>
        /// Adds examples from a newly installed folder, reading only the XML files directly inside
        /// it. It then resolves duplicates, so a newer copy replaces older ones already listed.
        /// </summary>
        internal void PopulateRecentlyInstalledParcel(CyAbsPath exampleInstalledDir)
        {
            var catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            var exPrjXmlDscrs = GetPrjXmlFiles(exampleInstalledDir.ToString());

            // GetPrjXmlFiles returns null when the directory cannot be listed; nothing is added
            // then.
            foreach (var xmlPath in exPrjXmlDscrs ?? new string[0])
            {
                CyExampleProject exampleInfo = CyExamplePrjItem.CreateFromXmlFile<CyExampleProject>(xmlPath, catalog);

                if (exampleInfo != null)
                {
                    Populate(exampleInfo);
                }
            }
            ResolveDuplicateLocalProjects();
        }

        /// <summary>
        /// A lazy iterator: directories are read only while the caller enumerates. It yields the
        /// XML files of each subdirectory and then recurses into it, so XML files directly inside
        /// prjCanonicalPath are not returned. A null, empty or missing path yields nothing, and
        /// denied access while listing is treated as having no subdirectories.
        /// </summary>
        internal static IEnumerable<string> GetExampleProjectXmlFiles(string prjCanonicalPath, ICyDcCatalog catalog)
        {
            if (!string.IsNullOrEmpty(prjCanonicalPath) && Directory.Exists(prjCanonicalPath))
            {
                string[] prjs;
                try
                {
                    prjs = Directory.GetDirectories(prjCanonicalPath);
                }
                catch (UnauthorizedAccessException)
                {
                    prjs = new string[0];
                }
                
                foreach (var prj in prjs)
                {
                    // IF we find a .cydsn or .cylib file, don't search for next level!
                    if (string.Equals(Path.GetExtension(prj), ".cydsn") || string.Equals(Path.GetExtension(prj), ".cylib"))
                    {
                        continue;
                    }

                    var prjXmlFiles = GetPrjXmlFiles(prj);

                    if (prjXmlFiles != null)
                    {
                        foreach (var prjXmlFile in prjXmlFiles)
                        {
                            yield return prjXmlFile;
                        }
                    }

                    foreach (var exPrjXml in GetExampleProjectXmlFiles(prj, catalog))
                    {
                        yield return exPrjXml;
                    }
                }
            }
        } 

        internal void ExamplePrjDialogHandler(IEnumerable<string> compNames, WellaTo framework)
        {
            // Converted to an array once so the browser gets a fixed list. For a browser that
            // already exists, null leaves its current filter unchanged.
            var filteredCompNames = compNames == null ? null : compNames.ToArray();
            if (null == m_browser || m_browser.IsDisposed)
            {
                // -- Init browser if needs -------
                m_browser = new CyExamplePrjBrowser(this, filteredCompNames);
            }
            else if (null != filteredCompNames)
            {
                m_browser.UpdateBrowser(filteredCompNames);
            }

            // -- Show Browser ----------------
            m_browser.WindowState = FormWindowState.Normal;
            // Restoring the window state first brings back a minimized browser before it is
            // centered on the main form and shown.
            m_browser.CenterForm(framework.Form).Show();
            m_browser.Focus();
            WellaTo.LogAchievement(CyAchievement.ReadExamples);
        }

        /// <summary>
        /// Returns the created project, or null if the project could not be created.
        /// </summary>
        /// <param name="examplePrjInfo">Project Example Info</param>
        /// <param name="proposedPrjName">Project name to use during this operation or if null use default.</param>
        /// <param name="proposedWkspName">Workspace name to use during this operation or if null use default.</param>
        /// <param name="proposedPrjContainer">The project container to use during this operation.</param>
        /// <param name="targetIDEs">Target IDEs paired with the settings passed on to the project creation.</param>
        internal static CyPrjMgmtProject CreateExampleProject(CyExamplePrjInfo examplePrjInfo, 
            string proposedPrjName=null, string proposedWkspName=null, ICyProjectContainer proposedPrjContainer=null,
            IEnumerable<Tuple<TargetIde, Setting>> targetIDEs = null)
        {
            var prjMgr = CyPrjMgr.GetAppPlugin();

            // The custom path wins when it is set; otherwise adding to the current workspace uses
            // that workspace's directory.
            var wkspSelectedPath = examplePrjInfo.CustomSelectedPath;
            var wrkspCreationPath = (examplePrjInfo.WkspAction == CyWkspAction.AddToCurrentWksp) ? prjMgr.CurrentWrkspc.VirtualDirectoryName : examplePrjInfo.CustomSelectedPath;
            wkspSelectedPath = string.IsNullOrEmpty(wkspSelectedPath) ? wrkspCreationPath : wkspSelectedPath;

            var projectName = proposedPrjName ??
                              CyPrjMgr.GetDefaultProjectName(examplePrjInfo.SelectedProject.PrjName + "#", examplePrjInfo.SelectedProject.PrjType, wkspSelectedPath,
                                                             examplePrjInfo.WkspAction != CyWkspAction.AddToCurrentWksp, examplePrjInfo.WkspAction);
            // A new workspace goes into a subfolder named after the workspace name, which defaults
            // to the project name. For example, path "Work" and project "Blinky01" with no
            // proposed workspace name give the folder Work/Blinky01 and the file
            // Work/Blinky01/Blinky01.cywrk. Adding to the current workspace uses the path as is
            // and passes no .cywrk path.
            var wrkspNameWithTimeIfReq = proposedWkspName ?? projectName;
            string newWrkspCanonicalDir = examplePrjInfo.WkspAction == CyWkspAction.AddToCurrentWksp
                ? wkspSelectedPath
                : Path.Combine(wkspSelectedPath, wrkspNameWithTimeIfReq);

            var newWrkspCanPath = examplePrjInfo.WkspAction == CyWkspAction.AddToCurrentWksp ? null :
                Path.Combine(newWrkspCanonicalDir,
                            wrkspNameWithTimeIfReq + ".cywrk");

            CyErr err;
            // The project is created under the name returned by MakeProjectName; on failure the
            // error is reported and nothing is created.
            var prevPrjName = CyPrjMgmtPrjFactory.MakeProjectName(newWrkspCanonicalDir, projectName, examplePrjInfo.SelectedProject.PrjType, out err);

            if (err.IsNotOk)
            {
                prj.ExampleProjDataInvalid(CyApp.CurrentMsgMgr, string.Format("{0} (Workspace directory: {1}, Project name: {2})", err.Message, newWrkspCanonicalDir, projectName));
                return null;
            }

            var devToSelect = GetDeviceToSelect(examplePrjInfo);
            var fileDsctToRecall = new List<string>();

            // The start document is checked before anything is created, and an exception here
            // aborts creation. Only .pdf and .html datasheets, matched case-sensitively, are kept
            // to open afterwards.
            if (!String.IsNullOrEmpty(examplePrjInfo.SelectedProject.PrjStartDoc))
            {
                try
                {
                    var  docPath = examplePrjInfo.SelectedProject.GetDatasheet();
                    if(!string.IsNullOrEmpty(docPath))
                    {
                        if ( (Path.GetExtension(docPath) == ".pdf") ||
                             (Path.GetExtension(docPath) == ".html") )
                        fileDsctToRecall.Add(docPath);
                    }
                }
                catch (Exception ex)
                {
                    prj.ExampleProjDataInvalid(CyApp.CurrentMsgMgr, string.Format("{0} (Project name: {1})", ex.Message, prevPrjName));
                    return null;
                }
            }

            var examplePath = new CyNewProjectPrjPath(examplePrjInfo.SelectedProject, null);
            var rslt = CyNewPrjCreationData.Create(
                    newWrkspCanPath,
                    prevPrjName,
                    devToSelect,
                    false,
                    null,
                    examplePath,
                    null,
                    proposedPrjContainer,
                    null,
                    targetIDEs);

            if (rslt.IsNotOk)
            {
                prj.ExampleProjDataInvalid(CyApp.CurrentMsgMgr, rslt.Error.Message);
                return null;
            }
            var newInfo = rslt.Value;

            CyPrjMgmtProject createdProject;
            // The created project comes back through the out parameter and is returned as is.
            CyPrjMgr.PerformNewProjCreationAndOpenInCreator(newInfo, out createdProject);

            // Opening possible code examples included with each project
            var globalExst = CyApp.AquireSettings<CyPrjMgmtSettings>();
            // Documents are opened only when the setting is on and the session is graphical. Each
            // failure is reported, and the remaining files are still opened.
            if (globalExst.OpenCodeExampleDocsOnProjectCreation && (CyApp.Current.IsGraphical))
            {
                foreach (var fileDscr in fileDsctToRecall)
                {
                    prjMgr.DesignerFramework.DocumentManager.OpenFile(fileDscr, out err);
                    if (!err.IsOk)
                    {
                        prj.M0270(CyApp.CurrentMsgMgr, string.Format("Unable to open example project file \"{0}\", {1}", fileDscr, err.Message));
                    }
                }
            }

            return createdProject;
        }

        internal void CreateExampleProjectWrkspc(CyExamplePrjInfo examplePrjInfo, string selectedWrkspc, string proposedName=null, 
            IEnumerable<Tuple<TargetIde, Setting>> targetIDEs =null)
        {
            var wkspSelectedPath = examplePrjInfo.CustomSelectedPath;
            var prjListToRecall = new List<CyExamplePrjItem>();

            // Create new workspace if needed
            var prj = CyPrjMgr.GetAppPlugin();
            // Becomes false only when the new workspace does not become the current one after
            // creation.
            bool isWorkspaceAdded = true;
            if (examplePrjInfo.WkspAction == CyWkspAction.AddToNewWksp)
            {
                // First create workspace
                var patharData = examplePrjInfo.CustomSelectedPath;
                var wrkspcName = Path.GetFileNameWithoutExtension(selectedWrkspc);
                string wkspTmpName;
                // Picks a free workspace name in the chosen folder, based on the selected
                // workspace's file name followed by "#", starting from 1. proposedName replaces it
                // when given.
                CyPathUtil.FindFirstAvailable(patharData, wrkspcName + "#", "", 1, out wkspTmpName);

                wkspTmpName = proposedName ?? wkspTmpName;

                wkspSelectedPath = Path.Combine(patharData, wkspTmpName);

                var wizData = new CyNewPrjWizardData(null, null, null, null);
                wizData.OutputData.LoadFromAutomation(new CyAutoPmNewWksInfo(wkspTmpName, patharData));
                var wizPrjCreationInfoRslt = wizData.GetData();
                
                if (wizPrjCreationInfoRslt.IsOk)
                {
                    CyPrjMgr.PerformNewProjCreationAndOpenInCreator(wizPrjCreationInfoRslt.Value);

                    // If creation did not make the new workspace current, its folder is deleted
                    // recursively and no projects are added.
                    if (prj.CurrentWrkspc.VirtualName != wizPrjCreationInfoRslt.Value.WorkspaceCanonicalName)
                    {
                        isWorkspaceAdded = false;
                        Directory.Delete(Path.GetDirectoryName(wizPrjCreationInfoRslt.Value.WorkspaceCanonicalName), true);
                    }
                }
            }

            var validPrjDevs = CyNewPrjWizardInputData.GetAllPossibleParts(Path.GetDirectoryName(selectedWrkspc));

            // With fewer than two possible parts in the example workspace, the user's device and
            // display name are passed to every project. Otherwise both are null, which
            // GetDeviceToSelect turns into a null device.
            bool useSelectedDevForCreation = validPrjDevs.Count < 2;
            var selectedDev = useSelectedDevForCreation ? examplePrjInfo.Device : null;
            var selectedPrjDisplayStr = useSelectedDevForCreation ? examplePrjInfo.MarketingDisplayName : null;

            // selectedWrkspc must match a WorkspaceDict key as built in Populate. Each listed
            // project is then created in wkspSelectedPath with AddToCurrentWksp.
            if (isWorkspaceAdded && WorkspaceDict.TryGetValue(selectedWrkspc, out prjListToRecall))
            {
                // Add other projects to workspace
                foreach (var curPrjInfo in prjListToRecall)
                {
                    var clonePrjInfo = new CyExamplePrjInfo(curPrjInfo, wkspSelectedPath, CyWkspAction.AddToCurrentWksp, selectedPrjDisplayStr, selectedDev);
                    CreateExampleProject(clonePrjInfo, targetIDEs: targetIDEs);
                }
            }
        }
    }
}
