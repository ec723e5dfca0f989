using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.IDE.Make;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// Base of the steps of an IDE export: the project, the export choices, the places the
    /// export writes to, and the backups (".undo" copies) that let a failed export be undone.
    /// </summary>
    internal abstract class CyAction
    {
        private const string UndoExt = ".undo";

        protected CyPrjMgmtProjectPrivoNoExe Project { get; private set; }
        protected CyIDEData Data { get; private set; }

        /// <summary>
        /// The IDE's project file.
        /// </summary>
        protected string AppPrjPath
        {
            get { return Data.AppPrjPath; }
        }

        /// <summary>
        /// The IDE's workspace file.
        /// </summary>
        protected string WksPath
        {
            get { return Data.WksPath; }
        }

        /// <summary>
        /// The options file beside the IDE project (same name, ".uvopt").
        /// </summary>
        protected string OptPath
        {
            get
            {
                return string.IsNullOrEmpty(AppPrjPath) ? null :
                    Path.Combine(Path.GetDirectoryName(AppPrjPath), Path.GetFileNameWithoutExtension(AppPrjPath) + ".uvopt");
            }
        }

        protected CyAction(CyPrjMgmtProjectPrivoNoExe project, CyIDEData data)
        {
            Project = project;
            Data = data;
        }

        /// <summary>
        /// The project must have a device and a design variation the export can handle.
        /// </summary>
        protected CyErr VerifyWeCanProceed()
        {
            if (Project == null || Project.SelectedDevice == null)
                return new CyErr("The project has no device.");
            switch (Project.BuildVariation)
            {
                case DralaLixProjectVariation.Bootloader:
                case DralaLixProjectVariation.MultiAppBootloader:
                    return new CyErr("IDE export does not support boot loaders.");
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Keeps a copy of the file (when it exists) so Undo can put it back.
        /// </summary>
        internal static void MakeUndoFile(string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                File.Copy(path, path + UndoExt, true);
        }

        /// <summary>
        /// Puts back the file kept by MakeUndoFile, or removes the file when there was none.
        /// </summary>
        internal static void RestoreUndoFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            string undo = path + UndoExt;
            if (File.Exists(undo))
            {
                File.Copy(undo, path, true);
                File.Delete(undo);
            }
            else if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        internal static void DeleteUndoFile(string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path + UndoExt))
                File.Delete(path + UndoExt);
        }

        internal static CyErr CreateDirectoryIfNeeded(string dir)
        {
            if (string.IsNullOrEmpty(dir) || Directory.Exists(dir))
                return CyErr.Ok;
            return CyDirectory.CreateDirectory(dir);
        }
    }

    /// <summary>
    /// What an export needs: the project, the choices, and the callbacks that report progress.
    /// </summary>
    internal class CyExportData
    {
        public CyPrjMgmtProjectPrivoNoExe Project { get; private set; }
        public CyIDEData Data { get; private set; }
        public Action<int> ActionStartingCallback { get; private set; }
        public Action<int, CyErr> ActionFinishedCallback { get; private set; }
        public CyIDEExportManager.CyIDEExportCompleteCallback ExportCompleteCallabck { get; private set; }

        /// <summary>
        /// An export asked for through automation (or a build): its files are the project's
        /// application files.
        /// </summary>
        public CyExportData(CyPrjMgmtProjectPrivoNoExe project, CyAutoPmIdeExportInfo info,
            CyIDEExportManager.CyIDEExportCompleteCallback exportComplete)
        {
            Project = project;
            var files = new CyVector<string>();
            foreach (string file in CyIDEExportManager.GetAppFiles(project))
                files.Add(file);
            Data = new CyIDEData(info, files);
            ExportCompleteCallabck = exportComplete;
        }

        public CyExportData(CyPrjMgmtProjectPrivoNoExe project, CyIDEData data, Action<int> actionStarting,
            Action<int, CyErr> actionFinished, CyIDEExportManager.CyIDEExportCompleteCallback exportComplete)
        {
            Project = project;
            Data = data;
            ActionStartingCallback = actionStarting;
            ActionFinishedCallback = actionFinished;
            ExportCompleteCallabck = exportComplete;
        }
    }

    /// <summary>
    /// Copies the tools the project's post-build step runs (the ELF tool) beside the exported
    /// project, and gives the libraries the exported build links with.
    /// </summary>
    internal class CyPrePostBuildAction : CyAction, ICyIDEAction
    {
        private readonly List<string> m_copied = new List<string>();

        public CyPrePostBuildAction(CyPrjMgmtProjectPrivoNoExe project, CyIDEData data)
            : base(project, data)
        {
        }

        public string Title
        {
            get { return "Copy post-build tools"; }
        }

        public string Description
        {
            get { return "Copies the tools the build runs after linking next to the exported project."; }
        }

        private string ExportDir
        {
            get
            {
                return !string.IsNullOrEmpty(AppPrjPath) ? Path.GetDirectoryName(AppPrjPath) : Project.VirtualDirectoryName;
            }
        }

        public CyErr PerformAction()
        {
            var files = new Dictionary<string, string>();
            foreach (var tool in CyElfToolMgr.GetElfToolPath(Project))
            {
                string folder = Path.Combine(Path.Combine(ExportDir, tool.Key.ToString().ToLower()), "elf");
                foreach (var pair in GetElftoolFilesToCopy(Project, tool, folder))
                    files[pair.Key] = pair.Value;
            }
            m_copied.Clear();
            m_copied.AddRange(files.Values.Where(f => !File.Exists(f)));
            return CopyFiles(files);
        }

        public void Undo()
        {
            foreach (string file in m_copied)
            {
                if (File.Exists(file))
                    File.Delete(file);
            }
            m_copied.Clear();
        }

        /// <summary>
        /// The files of the ELF tool of a platform (the program and what lies beside it), each
        /// with the place it goes in destFolder.
        /// </summary>
        internal static Dictionary<string, string> GetElftoolFilesToCopy(CyPrjMgmtProjectPrivoNoExe project,
            KeyValuePair<CyPdlElfHelper.CyMcuElfToolPlatform, string> tool, string destFolder)
        {
            var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string toolPath = tool.Value;
            if (string.IsNullOrEmpty(toolPath))
                return files;
            string dir = Directory.Exists(toolPath) ? toolPath : Path.GetDirectoryName(toolPath);
            if (dir == null || !Directory.Exists(dir))
                return files;
            foreach (string file in Directory.GetFiles(dir))
                files[file] = Path.Combine(destFolder, Path.GetFileName(file));
            return files;
        }

        /// <summary>
        /// Copies each file to its place (making the folders); stops at the first failure.
        /// </summary>
        internal static CyErr CopyFiles(Dictionary<string, string> files)
        {
            foreach (var pair in files)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(pair.Value));
                    File.Copy(pair.Key, pair.Value, true);
                }
                catch (Exception ex)
                {
                    return new CyErr(string.Format(CyPrjMgmtResource.FailedToCopyFile, pair.Key, ex.Message));
                }
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// The library files the project links with in this configuration (its link settings'
        /// additional libraries), for the toolchain and processor.
        /// </summary>
        internal List<string> AddLibraryDependencies(string config, ICyToolChain toolchain, CyDcProcessor processor)
        {
            var libs = new List<string>();
            var context = new CyBuildContext(toolchain.Guid, processor, config);
            CyToolChainSettings settings = Project.GetToolChainSettings(context);
            if (settings == null || settings.LinkSettings == null)
                return libs;
            var value = settings.LinkSettings.GetValue(CyToolChainSetting.ID_AddLibs);
            if (!string.IsNullOrEmpty(value))
            {
                foreach (string lib in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string trimmed = lib.Trim();
                    libs.Add(Path.IsPathRooted(trimmed) ? trimmed : Path.Combine(Project.VirtualDirectoryName, trimmed));
                }
            }
            return libs;
        }
    }

    /// <summary>
    /// Writes the makefiles of the export: the main makefile, the platform settings of the current
    /// configuration, the generated sources and the application sources.
    /// </summary>
    internal class CyMakefileGenerateAction : CyAction, ICyIDEAction
    {
        private readonly List<string> m_written = new List<string>();

        public CyMakefileGenerateAction(CyPrjMgmtProjectPrivoNoExe project, CyIDEData data)
            : base(project, data)
        {
        }

        public string Title
        {
            get { return string.Format("Generate {0}", CyPrjMgmtResource.MakefileProductName); }
        }

        public string Description
        {
            get { return "Writes the makefiles that build the project outside this program."; }
        }

        public CyErr PerformAction()
        {
            CyErr err = VerifyWeCanProceed();
            if (err.IsNotOk)
                return err;

            var writer = new CyMakefileWriter(Project);
            m_written.Clear();

            // The source lists come first: the makefile names the files they collect.
            err = Write(CyMakefileWriter.GetMakeAppSourceFile(Project), sw => writer.CreateAppSourceMake(sw, Project, Data));
            if (err.IsOk)
            {
                string genSource = CyMakefileWriter.GetMakeGenSourceFile(Project);
                MakeUndoFile(genSource);
                m_written.Add(genSource);
                err = writer.CreateGenSourceMake(Project, Data);
            }
            if (err.IsOk)
                err = Write(CyMakefileWriter.GetMakeFile(Project), sw => writer.CreateMakefile(sw, Project));
            if (err.IsOk)
                err = Write(CyMakefileWriter.GetMakeConfigFile(Project), sw => writer.CreatePlatformMake(sw, Project));
            if (err.IsOk)
            {
                foreach (string file in m_written)
                    DeleteUndoFile(file);
            }
            return err;
        }

        private CyErr Write(string path, Func<StreamWriter, CyErr> write)
        {
            MakeUndoFile(path);
            m_written.Add(path);
            try
            {
                using (var sw = new StreamWriter(path))
                    return write(sw);
            }
            catch (Exception ex)
            {
                return new CyErr(ex);
            }
        }

        public void Undo()
        {
            foreach (string file in m_written)
                RestoreUndoFile(file);
            m_written.Clear();
        }
    }
}
