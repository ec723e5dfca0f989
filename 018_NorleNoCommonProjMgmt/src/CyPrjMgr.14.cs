using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Forms;
using NorleNo.Common.Controls.Forms;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Forms;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Controls;
using NorleNo.Framework;
using NorleNo.Framework.Model.Hardware;

using ICSharpCode.SharpZipLib.Zip;

namespace NorleNo.Common.ProjMgmt
{
    public partial class CyPrjMgr : ICyPlugin, ICyCommandTarget, ICyRfrReceivingClient, ICyAutoArchiverTester, ICyPdlDocumentationPathProvider
    {
        private static readonly CyCommandID m_menuProjectId = CyCommandID.ObtainID(LanlaToResource.MenuCategory, LanlaToResource.CmdNamePrj);
        private static readonly CyCommandID m_menuBuildId = CyCommandID.ObtainID(LanlaToResource.MenuCategory, LanlaToResource.CmdNameBuild);
        public static readonly CyUniqueID BuildToolbarID = new CyUniqueID(typeof(CyPrjMgr).Name, new Guid("3AB05E16-06E5-4379-AC83-4F389E4E6554"), LanlaToResource.BuildToolBar);
        public static readonly CyUniqueID CustomizerToolBarID = new CyUniqueID(typeof(CyPrjMgr).Name, new Guid("8083410B-1FC5-44f6-A74C-6604473A2ED7"), LanlaToResource.CustomizerBuildToolBar);

        private static readonly Guid m_guid = new Guid("99392A55-EC98-49fc-92BA-EEC97ACAAD89");
        public static readonly string ApiFolderName = LanlaToResource.Api;
        public static readonly string LibFolderName = LanlaToResource.Library;
        public static readonly string CustomizerFolderName = LanlaToResource.CustomizerFolderName;
        /// <summary>
        /// The suffix comes from the Windows user name, so each user on a shared project gets a
        /// separate settings file next to the project file.
        /// </summary>
        public static readonly string UserFileExt = "." + Environment.UserName;
        public static readonly CyCommandID ImportComponentId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameImportBlock);
        public static readonly CyCommandID ImportComponentItemId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameImportBlockItem);
        public static readonly CyCommandID AddNewComponentItemId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameAddNewBlockItem);
        public static readonly CyCommandID NewProjectId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameNewPrj);
        public static readonly CyCommandID ExampleDesignId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdTextExampleProject);

        public static readonly CyCommandID BuildSettingsContextMenuId = CyCommandID.ObtainID(LanlaToResource.ContextMenu, LanlaToResource.CmdNameBuildSettings);
        public static readonly CyCommandID BuildSettingsProjectMenuId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameBuildSettings);
        public static readonly CyCommandID PropertiesProjectMenuId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameProperties);
        public static readonly CyCommandID PropertiesContextMenuId = CyCommandID.ObtainID(LanlaToResource.ContextMenu, LanlaToResource.CmdNameProperties);
        public static readonly CyCommandID ExcludeId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameExclude);
        public static readonly CyCommandID RenameId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameRename);
        public static readonly CyCommandID UnReLoadPrjId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameUnloadReloadProject);
        public static readonly CyCommandID UnLoadPrjId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameUnloadProject);
        public static readonly CyCommandID SetAsActivePrjId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameSetAsActivePrj);
        public static readonly CyCommandID SetAsTopComponentId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameSetAsTopBlock);
        public static readonly CyCommandID AddNewPrjId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameAddNewPrj);
        public static readonly CyCommandID AddExistingPrjId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameAddExistingPrj);
        public static readonly CyCommandID AddNewItemId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameAddNewItem);
        public static readonly CyCommandID AddExistingItemId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameAddExistingItem);
        public static readonly CyCommandID NewFolderId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameNewFolder);
        public static readonly CyCommandID NewPhyFolderId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameNewPhyFolder);
        public static readonly CyCommandID ArchiveProjectId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.ArchiveCmd);
        public static readonly CyCommandID ProjectDependenciesProjectMenuId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNamePrjDepenencies);
        public static readonly CyCommandID ProjectDependenciesContextMenuId = CyCommandID.ObtainID(LanlaToResource.ContextMenu, LanlaToResource.CmdNamePrjDepenencies);
        public static readonly CyCommandID BuildOrderId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameBuildOrder);
        public static readonly CyCommandID MenuAddId = CyCommandID.ObtainID(LanlaToResource.MenuCategory, LanlaToResource.CmdNameAdd);
        public static readonly CyCommandID ProjectDebugId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.PrjDebugCmdText);
        public static readonly CyCommandID OpenFile = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.OpenFile);
        public static readonly CyCommandID OpenFileWith = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.OpenFileWith);
        public static readonly CyCommandID CreateWkspBundleCmdID = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameCreateWkspBundle);

        public static readonly CyCommandID DeviceSelectorPrjMenuCommandId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameDeviceSelector);
        public static readonly CyCommandID DeviceSelectorContextMenuCommandId = CyCommandID.ObtainID(LanlaToResource.ContextMenu, LanlaToResource.CmdNameDeviceSelector);

        public static readonly CyCommandID IdeExportProjectMenuCommandId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameIdeExport);
        public static readonly CyCommandID IdeExportContextMenuCommandId = CyCommandID.ObtainID(LanlaToResource.ContextMenu, LanlaToResource.CmdNameIdeExport);

        public static readonly CyCommandID CopyToMyTemplatesProjectMenuCommandId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameCopyToMyTemplates);
        public static readonly CyCommandID CopyToMyTemplatesContextMenuCommandId = CyCommandID.ObtainID(LanlaToResource.ContextMenu, LanlaToResource.CmdNameCopyToMyTemplates);

        private static readonly CyCommandID m_toolsUvInstaller = CyCommandID.ObtainID("Tools", "UVInstaller");
        public static readonly CyCommandID ToolsDatapath = CyCommandID.ObtainID("Tools", "DataPathConfig");
        
        private static readonly CyCommandID m_addComponentItemCommandId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameAddBlockItem);
        private static readonly CyCommandID m_viewWkspExplorerCommandId = CyCommandID.ObtainID(LanlaToResource.ViewCategory, LanlaToResource.CmdNameWkspExp);
        public static readonly CyCommandID OpenWkspId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameOpenWksp);
        private static readonly CyCommandID m_closeWkspId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameCloseWksp);
        public static readonly CyCommandID LaunchCutCmdId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdTextComponentUpdateTool);
        public static readonly CyCommandID LaunchCtxCutCmdId = CyCommandID.ObtainID(LanlaToResource.ContextMenu, LanlaToResource.CmdTextComponentUpdateTool);
        public static readonly CyCommandID ExportComponentCmdId = CyCommandID.ObtainID(LanlaToResource.ContextMenu, LanlaToResource.CmdComponentExport);
        public static readonly CyCommandID ExportNewComponentCmdId = CyCommandID.ObtainID(LanlaToResource.ContextMenu, LanlaToResource.CmdComponentExportNew);
        public static readonly CyCommandID ExportExistingComponentCmdId = CyCommandID.ObtainID(LanlaToResource.ContextMenu, LanlaToResource.CmdComponentExportExisting);
        private static readonly CyCommandID m_showAllFilesId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameShowAllFiles);

        public static readonly CyCommandID BuildWrkspcCmdId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.CmdNameBuildWksp);
        public static readonly CyCommandID CleanWrkspcCmdId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.CmdNameCleanWksp);
        public static readonly CyCommandID RebuildWrkspcCmdId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.CmdNameRebuildWksp);
        public static readonly CyCommandID BuildPrjCmdId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.CmdNameBuildPrj);
        public static readonly CyCommandID BuildPrjContextCmdId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.CmdNameBuildPrjContext);
        public static readonly CyCommandID CompileFileCmdId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.CompileFileCmdTxt);
        public static readonly CyCommandID GenerateAppCmdId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.GenerateAppCmdName);
        public static readonly CyCommandID GenerateProjectDatasheetMenuCommandId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.CmdNameDatasheetGeneration);
        public static readonly CyCommandID CleanPrjCmdId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.CmdNameCleanPrj);
        public static readonly CyCommandID CleanPrjContextCmdId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.CmdNameCleanContextPrj);
        public static readonly CyCommandID RebuildPrjCmdId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.CmdNameRebuildPrj);
        public static readonly CyCommandID RebuildPrjContextCmdId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.CmdNameRebuildContextPrj);
        public static readonly CyCommandID BuildPrjCustomizerCmdId = CyCommandID.ObtainID(LanlaToResource.Customizer, LanlaToResource.CmdNameBuildPrjCustomizer);
        public static readonly CyCommandID BuildWrkspcCustomizerCmdId = CyCommandID.ObtainID(LanlaToResource.Customizer, LanlaToResource.CmdNameBuildWrkspcCustomizer);
        public static readonly CyCommandID BuildAttachCustomizerCmdId = CyCommandID.ObtainID(LanlaToResource.BuildAttachCustomizer, LanlaToResource.CmdNameBuildAttachCustomizer);
        private static readonly CyCommandID m_openDWRCmdId = CyCommandID.ObtainID(LanlaToResource.Customizer, LanlaToResource.CmdNameOpenDWR);
        public static readonly CyCommandID OpenDWRContextCmdId = CyCommandID.ObtainID(LanlaToResource.ProjectCategory, LanlaToResource.CmdNameOpenDWRContext);
        private static readonly CyCommandID m_cancelBuildId = CyCommandID.ObtainID(LanlaToResource.BuildCategory, LanlaToResource.CmdNameCancelBuild);

        private static readonly CyCommandID m_clearRecentProjectsId = CyCommandID.ObtainID(LanlaToResource.RecentProjects, "Clear List");

        public static readonly Version PreBeta5BuildVersion = new Version(0, 0, 0, 1);

        /// <summary>
        /// ENTRIES takes everything up to the last closing brace and PATH takes the rest, for
        /// example "${REGISTRY:a}x\y" gives ENTRIES "a" and PATH "x\y". The greedy match means a
        /// brace inside the path moves text into ENTRIES.
        /// </summary>
        private static readonly Regex RegistryMacroRegEx = new Regex(@"\$\{REGISTRY:(?<ENTRIES>.*)\}(?<PATH>.*)", RegexOptions.Compiled);

        /// <summary>
        /// Keeps a build-completion callback together with the caller's tag so both can be passed
        /// on as one object and the callback later invoked with that tag.
        /// </summary>
        class BuildDoneCallbackWrapper<T>
        {
            internal readonly T Tag;
            internal readonly CyBuildManager.ActionCompleteDelegate<T> BuildDoneCb;

            internal BuildDoneCallbackWrapper(CyBuildManager.ActionCompleteDelegate<T> cb, T tag)
            {
                BuildDoneCb = cb;
                Tag = tag;
            }
        }

        /// <summary>
        /// Mirrors newly added status notices to the build output; removed notices are ignored
        /// because text already written cannot be withdrawn.
        /// </summary>
        private class CyBuildNoticeLogger : CyStsMsgNoticeLogger
        {
            public CyBuildNoticeLogger(CyStsMsgMgr mgr)
                : base(mgr)
            {
            }

            public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
            {
                foreach (CyStsMsg msg in add)
                {
                    // Notices marked NoLog stay in the status manager but never reach the output.
                    if (msg.NoLog)
                        continue;

                    // Each line has the form "<localized type>: <notice>" and is written at the
                    // notice's own level.
                    Output.WriteLine(CyStsMsg.GetLocalizedType(msg.MsgType) + ": " + msg.PrettyNotice, msg.MsgLevel);
                }
            }
        }

        /// <summary>
        /// Class to crawl the installed component libraries, touching their symbol files and loading
        /// their library assemblies.
        /// </summary>
        internal class CyDepCrawler
        {
            public static void Crawl()
            {
                int wrnCnt = 0;
                int cmpCnt = 0;

                // Any failure while listing the content folders, including a missing "content"
                // directory, ends the whole crawl silently and skips the Finished log entry.
                try
                {
                    CyApp app = CyApp.GetCurrentApp();
                    app.LogMgr.Starting(CyLogAction.Crawler);

                    // Libraries are looked for only under <install location>\privono\content.
                    string InstallLocn = Path.Combine(app.InstallLocation, "privono");
                    string envContentPath = Path.Combine(InstallLocn, "content");

                    List<string> setPaths = new List<string>();
                    // The search is exactly two levels deep under content: a .cylib folder is
                    // accepted either directly under a subdirectory or one level below it, and
                    // deeper ones are never found.
                    foreach (string subDir in Directory.GetDirectories(envContentPath))
                    {
                        foreach (string cvr in Directory.GetDirectories(subDir))
                        {
                            // A .cylib match is taken as a library and not searched further, so a
                            // .cylib nested inside another .cylib is not collected.
                            if (cvr.EndsWith(".cylib", StringComparison.OrdinalIgnoreCase))
                            {
                                setPaths.Add(cvr);
                                continue;
                            }
                            foreach (string set in Directory.GetDirectories(cvr))
                            {
                                if (set.EndsWith(".cylib", StringComparison.OrdinalIgnoreCase))
                                    setPaths.Add(set);
                            }
                        }
                    }

                    foreach (string set in setPaths)
                    {
                        // Component folders are visited in case-insensitive ordinal order, so the
                        // touch order does not depend on how the file system returns directory
                        // entries.
                        var subs = new List<string>(Directory.GetDirectories(set));
                        subs.Sort(StringComparer.OrdinalIgnoreCase);
                        foreach (string component in subs)
                        {
                            try
                            {
                                // The symbol file must be named after its folder: for a component
                                // folder "Foo_v1_0" the file looked for is "Foo_v1_0.cysym";
                                // ChangeExtension replaces any dotted suffix of the folder name.
                                string cysymFilename = Path.ChangeExtension(Path.GetFileName(component), ".cysym");
                                string cysymFilepath = Path.Combine(component, cysymFilename);                                
                                if (File.Exists(cysymFilepath))
                                {                                    
                                    // Opening with FileShare.ReadWrite lets the touch succeed
                                    // while another process has the file open for writing; one
                                    // byte is read only to pull the file through, and the content
                                    // is discarded.
                                    using (FileStream cysym = new FileStream(cysymFilepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                        cysym.ReadByte();
                                    // Only components whose symbol file exists and could be read
                                    // are counted; a folder with no .cysym is skipped without
                                    // counting a warning.
                                    cmpCnt++;
                                }
                            }
                            catch (System.Exception) { wrnCnt++; /* don't care here; design may not have been migrated yet */}
                        }
                        // The library assembly is loaded after all of its components are touched,
                        // and a load failure is ignored so the remaining libraries are still
                        // crawled.
                        try
                        {
                            // The assembly must be named after the library folder: for "Lib.cylib"
                            // the file is "Lib.dll" inside that folder.
                            string dllFilename = Path.ChangeExtension(Path.GetFileName(set), ".dll");
                            string dllFilePath = Path.Combine(set, dllFilename);
                            // Assembly.LoadFrom loads into the load-from context, so the assembly
                            // stays loaded for the life of the application domain.
                            if (File.Exists(dllFilePath))
                                Assembly.LoadFrom(dllFilePath);
                        }
                        catch (System.Exception)
                        {
                            // do nothing
                        }
                    }
                    app.LogMgr.Finished(CyLogAction.Crawler);
                }
                catch (System.Exception)
                {
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        IEnumerable<string> GetUnusedDependencies(string project)
        {
            LanlaToSettings settings = CyApp.AquireSettings<LanlaToSettings>();
            // If the project is itself one of the installed default dependencies it gets no unused
            // dependencies, which keeps a default library from listing itself.
            foreach (string item in settings.InstalledDefaultDependencies)
            {
                if (CyBasic.StringEqual(item, project))
                    yield break;
            }

            // Items are passed through as stored, without removing the project or duplicates,
            // unlike in GetDefaultDependencies.
            foreach (string item in settings.DefaultUnusedDependencies)
                yield return item;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        IEnumerable<string> GetDefaultDependencies(string project, LanlaToDependencyTypeFlags types)
        {
            LanlaToSettings settings = CyApp.AquireSettings<LanlaToSettings>();
            foreach (string item in settings.InstalledDefaultDependencies)
            {
                if (CyBasic.StringEqual(item, project))
                    yield break;
            }

            // Shared across both lists, so an item named in both the component and code defaults
            // is returned only once, on its first occurrence, ignoring case.
            HashSet<string> items = new HashSet<string>(CyStringComparer.OrdinalIgnoreCase);

            // Enum.GetValues returns values in ascending numeric order, which decides whether
            // component or code defaults come first.
            foreach (LanlaToDependencyType type in Enum.GetValues(typeof(LanlaToDependencyType)))
            {
                // Selects the members whose bits are set in the flags; a flags value of zero
                // yields nothing.
                if (((int)type & (int)types) == 0)
                    continue;

                switch (type)
                {
                    case LanlaToDependencyType.Component:
                        foreach (string item in settings.DefaultComponentDependencies)
                        {
                            // The project is never reported as a dependency of itself; Add
                            // returning false means the item was already yielded.
                            if (CyBasic.StringEqual(item, project) || !items.Add(item))
                                continue;

                            yield return item;
                        }
                        break;

                    case LanlaToDependencyType.Code:
                        foreach (string item in settings.DefaultCodeDependencies)
                        {
                            if (CyBasic.StringEqual(item, project) || !items.Add(item))
                                continue;

                            yield return item;
                        }
                        break;

                    // Any enum member other than Component and Code ends the whole enumeration, so
                    // members that sort after it are never reached even when their flags are set.
                    default:
                        yield break;
                }
            }

        }
    }
}
