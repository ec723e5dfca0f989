using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// What the debugger needs from the project manager: the active project, its device, its
    /// debug (ELF) and hex files, its build state, and the breakpoints and watches saved with it.
    /// Without a project the debug file is the one the user picked (TempDebugFile).
    /// </summary>
    public class CyProjectDebugData : IDisposable
    {
        private readonly Action<ICyDcDevice> m_activeProjectChanged;
        private readonly CyPrjMgr m_prjMgr;

        /// <summary>
        /// activeProjectChanged gets the new active project's device (null when no design project
        /// is active). The provider is handed to the project manager.
        /// </summary>
        public CyProjectDebugData(Action<ICyDcDevice> activeProjectChanged, IGarneZaProvider provider)
        {
            m_activeProjectChanged = activeProjectChanged;
            m_prjMgr = CyPrjMgr.GetAppPlugin();
            if (m_prjMgr != null)
            {
                m_prjMgr.DebuggerProvider = provider;
                m_prjMgr.CurrentProjectChanged += PrjMgr_CurrentProjectChanged;
            }
        }

        #region Static

        /// <summary>Key of the project manager's build toolbar in the framework's toolbars.</summary>
        public static string ProjectToolBar
        {
            get { return CyPrjMgr.BuildToolbarID.Id; }
        }

        public static void ShowWorkspaceExplorer()
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            if (prjMgr != null && prjMgr.ExplorerWindow != null)
            {
                prjMgr.ExplorerWindow.Activate(true);
            }
        }

        #endregion

        #region Project

        private CyPrjMgmtProject Project
        {
            get
            {
                return (m_prjMgr != null && m_prjMgr.CurrentWrkspc != null) ? m_prjMgr.CurrentWrkspc.CurrentProject : null;
            }
        }

        private CyPrjMgmtProjectPrivoNoExe DesignProject
        {
            get { return Project as CyPrjMgmtProjectPrivoNoExe; }
        }

        private CyPrjMgmtDebugBuildProvider BuildProvider
        {
            get
            {
                CyPrjMgmtProjectPrivoNoExe prj = DesignProject;
                return prj == null ? null : new CyPrjMgmtDebugBuildProvider(prj.Workspace, prj);
            }
        }

        /// <summary>Path of the active project file; empty without a project.</summary>
        public string ProjectPath
        {
            get
            {
                CyPrjMgmtProject prj = Project;
                return prj == null ? string.Empty : prj.CanonicalName.ToString();
            }
        }

        /// <summary>Folder of the active project, or of the picked debug file without one.</summary>
        public string ProjectDir
        {
            get
            {
                CyPrjMgmtProject prj = Project;
                if (prj != null)
                {
                    return prj.CanonicalDir;
                }
                return string.IsNullOrEmpty(TempDebugFile) ? string.Empty : Path.GetDirectoryName(TempDebugFile);
            }
        }

        public Guid ActiveDataReporterProjectID
        {
            get
            {
                CyPrjMgmtProject prj = Project;
                return prj == null ? Guid.Empty : prj.DataReporterProjectID;
            }
        }

        public ICyDcDevice SelectedDevice
        {
            get
            {
                CyPrjMgmtProjectPrivoNoExe prj = DesignProject;
                return prj == null ? null : prj.SelectedDevice;
            }
        }

        public ICyResourceModel GetResourceModel(CyResourceType type)
        {
            CyPrjMgmtProjectPrivoNoExe prj = DesignProject;
            return (prj == null || prj.DWRMgr == null) ? null : prj.DWRMgr.GetResourceModel(type);
        }

        /// <summary>Opens a workspace or project file; true when a workspace is open afterwards.</summary>
        public bool OpenItem(string file)
        {
            if (m_prjMgr == null)
            {
                return false;
            }
            m_prjMgr.OpenItem(file);
            return m_prjMgr.CurrentWrkspc != null;
        }

        #endregion

        #region Build and files

        /// <summary>A debug file picked by the user; used instead of the project's output unless it is the project.</summary>
        public string TempDebugFile { get; set; }

        public bool BuildInProgress
        {
            get { return m_prjMgr != null && m_prjMgr.BuildMgr != null && m_prjMgr.BuildMgr.IsBusy; }
        }

        public bool DoesBuildFileExist
        {
            get
            {
                CyPrjMgmtDebugBuildProvider provider = BuildProvider;
                return provider != null && provider.DoesBuildFileExist();
            }
        }

        public bool IsProjectOutOfDate
        {
            get
            {
                CyPrjMgmtDebugBuildProvider provider = BuildProvider;
                return provider == null || provider.IsProjectUpToDate() != CyPrjMgmtBuildStatus.UpToDate;
            }
        }

        /// <summary>
        /// Starts building the active project; false when the build did not start (then callback
        /// is not called).
        /// </summary>
        public bool BuildProject(BuildDone callback)
        {
            CyPrjMgmtDebugBuildProvider provider = BuildProvider;
            return provider != null && provider.BuildProject(callback);
        }

        /// <summary>Running to main needs the project's own program.</summary>
        public bool CanDebugToMain
        {
            get { return DesignProject != null; }
        }

        public string HexFile
        {
            get
            {
                CyPrjMgmtProjectPrivoNoExe prj = DesignProject;
                return prj == null ? string.Empty : prj.GetCurrentToolchain().GetHexTargetFile(prj, CreateContext(prj, prj.SelectedProcessors.Last()));
            }
        }

        /// <summary>ELF file to debug for one processor of the project.</summary>
        public string GetDebugFile(CyDcProcessor processor)
        {
            CyPrjMgmtProjectPrivoNoExe prj = DesignProject;
            // The open project or its workspace picked as the file stands for the project's own.
            bool own = prj != null && (TempDebugFile == ProjectPath || TempDebugFile == m_prjMgr.CurrentWrkspc.CanonicalName.ToString());
            if (!string.IsNullOrEmpty(TempDebugFile) && !own || prj == null)
            {
                return TempDebugFile ?? string.Empty;
            }
            return prj.GetCurrentToolchain().GetDebugTargetFile(prj, CreateContext(prj, processor));
        }

        public bool DoesDebugFileExist()
        {
            CyPrjMgmtProjectPrivoNoExe prj = DesignProject;
            string file = (prj == null) ? TempDebugFile : GetDebugFile(prj.SelectedProcessors.Last());
            return !string.IsNullOrEmpty(file) && File.Exists(file);
        }

        /// <summary>Folders GDB searches for the sources of the debug file.</summary>
        public IEnumerable<string> SourcePaths(CyDcProcessor processor)
        {
            string dir = ProjectDir;
            return string.IsNullOrEmpty(dir) ? new string[0] : new[] { dir };
        }

        /// <summary>Folder of the project's compiler, where the matching GDB and binutils are.</summary>
        public string ToolchainBinDirectory
        {
            get
            {
                CyPrjMgmtProjectPrivoNoExe prj = DesignProject;
                if (prj == null)
                {
                    return string.Empty;
                }
                IList<string> dirs = prj.GetCurrentToolchain().GetToolBinDirs(CyToolChainTool.COMPILE);
                return (dirs == null || dirs.Count == 0) ? string.Empty : dirs[0];
            }
        }

        private static CyBuildContext CreateContext(CyPrjMgmtProjectPrivoNoExe prj, CyDcProcessor processor)
        {
            return new CyBuildContext(prj.ToolchainID, processor, prj.Workspace.CurrentConfig);
        }

        #endregion

        #region Saved with the project

        public CyBreakpointList Breakpoints
        {
            get { return GetCustomData<CyBreakpointList>(); }
            set { SetCustomData(value); }
        }

        /// <summary>
        /// A project with no watches kept yet gives an empty list, which the watch windows fill
        /// and set back when a debug session ends.
        /// </summary>
        public CyWatchedVariableList WatchedVariables
        {
            get { return Project == null ? null : GetCustomData<CyWatchedVariableList>() ?? new CyWatchedVariableList(); }
            set { SetCustomData(value); }
        }

        private T GetCustomData<T>() where T : class, ICyCustomData
        {
            CyPrjMgmtProject prj = Project;
            return prj == null ? null : prj.GetCustomData(typeof(T).GUID) as T;
        }

        private void SetCustomData<T>(T data) where T : class, ICyCustomData
        {
            CyPrjMgmtProject prj = Project;
            if (prj != null && data != null)
            {
                prj.RegisterCustomData(typeof(T).GUID, data);
            }
        }

        #endregion

        private void PrjMgr_CurrentProjectChanged(object sender, CyPrjMgmtWrkspcCurPrjChangeEventArgs e)
        {
            CyPrjMgmtProjectPrivoNoExe prj = e.NewProject as CyPrjMgmtProjectPrivoNoExe;
            m_activeProjectChanged(prj == null ? null : prj.SelectedDevice);
        }

        public void Dispose()
        {
            if (m_prjMgr != null)
            {
                m_prjMgr.CurrentProjectChanged -= PrjMgr_CurrentProjectChanged;
                m_prjMgr.DebuggerProvider = null;
            }
        }
    }
}
