/*
 * Defines the fixed command identifiers the project manager uses for its menus, context menus,
 * toolbars and build commands, plus a few helpers that share them. The helpers are a notice logger
 * that echoes new status messages to the output window, a crawler that walks the installed library
 * folders, reads each component's symbol file and loads each library's assembly, and two lazy
 * iterators that produce default dependency names from the project management settings. All of it
 * is static or nested, so the only state it shares is what it reads from the current app and the
 * settings object.
 */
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
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.IDE;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

using ICSharpCode.SharpZipLib.Zip;

namespace NorleNo.Common.ProjMgmt
{
    public partial class CyPrjMgr : ICyPlugin, ICyCommandTarget, ICyRfrReceivingClient, ICyAutoArchiverTester, ICyPdlDocumentationPathProvider
    {
        /// <summary>
        /// Each identifier is built from a category and a command name, mostly taken from resource
        /// strings, and is created once when the type is first initialized.
        /// </summary>
        private static readonly CyCommandID m_menuProjectId = CyCommandID.ObtainID(CyPrjMgmtResource.MenuCategory, CyPrjMgmtResource.CmdNamePrj);
        private static readonly CyCommandID m_menuBuildId = CyCommandID.ObtainID(CyPrjMgmtResource.MenuCategory, CyPrjMgmtResource.CmdNameBuild);
        /// <summary>
        /// The toolbar identifiers combine the class name, a GUID literal and a resource caption,
        /// so the GUID part stays the same from one run to the next.
        /// </summary>
        public static readonly CyUniqueID BuildToolbarID = new CyUniqueID(typeof(CyPrjMgr).Name, new Guid("3AB05E16-06E5-4379-AC83-4F389E4E6554"), CyPrjMgmtResource.BuildToolBar);
        public static readonly CyUniqueID CustomizerToolBarID = new CyUniqueID(typeof(CyPrjMgr).Name, new Guid("8083410B-1FC5-44f6-A74C-6604473A2ED7"), CyPrjMgmtResource.CustomizerBuildToolBar);

        private static readonly Guid m_guid = new Guid("99392A55-EC98-49fc-92BA-EEC97ACAAD89");
        public static readonly string ApiFolderName = CyPrjMgmtResource.Api;
        public static readonly string LibFolderName = CyPrjMgmtResource.Library;
        public static readonly string CustomizerFolderName = CyPrjMgmtResource.CustomizerFolderName;
        /// <summary>
        /// Evaluated once at type initialization, e.g. user name "builder" gives ".builder"; a
        /// later change of the environment user is not picked up.
        /// </summary>
        public static readonly string UserFileExt = "." + Environment.UserName;
        public static readonly CyCommandID ImportComponentId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameImportBlock);
        public static readonly CyCommandID ImportComponentItemId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameImportBlockItem);
        public static readonly CyCommandID AddNewComponentItemId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameAddNewBlockItem);
        public static readonly CyCommandID NewProjectId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameNewPrj);
        public static readonly CyCommandID ExampleDesignId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdTextExampleProject);

        /// <summary>
        /// This pair and the similar pairs below pass the same command name with a different
        /// category, ContextMenu versus ProjectCategory, so the project menu and the right-click
        /// menu each get their own identifier.
        /// </summary>
        public static readonly CyCommandID BuildSettingsContextMenuId = CyCommandID.ObtainID(CyPrjMgmtResource.ContextMenu, CyPrjMgmtResource.CmdNameBuildSettings);
        public static readonly CyCommandID BuildSettingsProjectMenuId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameBuildSettings);
        public static readonly CyCommandID PropertiesProjectMenuId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameProperties);
        public static readonly CyCommandID PropertiesContextMenuId = CyCommandID.ObtainID(CyPrjMgmtResource.ContextMenu, CyPrjMgmtResource.CmdNameProperties);
        public static readonly CyCommandID ExcludeId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameExclude);
        public static readonly CyCommandID RenameId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameRename);
        public static readonly CyCommandID UnReLoadPrjId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameUnloadReloadProject);
        public static readonly CyCommandID UnLoadPrjId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameUnloadProject);
        public static readonly CyCommandID SetAsActivePrjId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameSetAsActivePrj);
        public static readonly CyCommandID SetAsTopComponentId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameSetAsTopBlock);
        public static readonly CyCommandID AddNewPrjId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameAddNewPrj);
        public static readonly CyCommandID AddExistingPrjId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameAddExistingPrj);
        public static readonly CyCommandID AddNewItemId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameAddNewItem);
        public static readonly CyCommandID AddExistingItemId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameAddExistingItem);
        public static readonly CyCommandID NewFolderId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameNewFolder);
        public static readonly CyCommandID NewPhyFolderId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameNewPhyFolder);
        public static readonly CyCommandID ArchiveProjectId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.ArchiveCmd);
        public static readonly CyCommandID ProjectDependenciesProjectMenuId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNamePrjDepenencies);
        public static readonly CyCommandID ProjectDependenciesContextMenuId = CyCommandID.ObtainID(CyPrjMgmtResource.ContextMenu, CyPrjMgmtResource.CmdNamePrjDepenencies);
        public static readonly CyCommandID BuildOrderId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameBuildOrder);
        public static readonly CyCommandID MenuAddId = CyCommandID.ObtainID(CyPrjMgmtResource.MenuCategory, CyPrjMgmtResource.CmdNameAdd);
        public static readonly CyCommandID ProjectDebugId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.PrjDebugCmdText);
        public static readonly CyCommandID OpenFile = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.OpenFile);
        public static readonly CyCommandID OpenFileWith = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.OpenFileWith);
        public static readonly CyCommandID CreateWkspBundleCmdID = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameCreateWkspBundle);

        public static readonly CyCommandID DeviceSelectorPrjMenuCommandId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameDeviceSelector);
        public static readonly CyCommandID DeviceSelectorContextMenuCommandId = CyCommandID.ObtainID(CyPrjMgmtResource.ContextMenu, CyPrjMgmtResource.CmdNameDeviceSelector);

        public static readonly CyCommandID IdeExportProjectMenuCommandId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameIdeExport);
        public static readonly CyCommandID IdeExportContextMenuCommandId = CyCommandID.ObtainID(CyPrjMgmtResource.ContextMenu, CyPrjMgmtResource.CmdNameIdeExport);

        public static readonly CyCommandID CopyToMyTemplatesProjectMenuCommandId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameCopyToMyTemplates);
        public static readonly CyCommandID CopyToMyTemplatesContextMenuCommandId = CyCommandID.ObtainID(CyPrjMgmtResource.ContextMenu, CyPrjMgmtResource.CmdNameCopyToMyTemplates);

        /// <summary>
        /// These two use literal category and name strings instead of resource entries, so they do
        /// not change with the resource text.
        /// </summary>
        private static readonly CyCommandID m_toolsUvInstaller = CyCommandID.ObtainID("Tools", "UVInstaller");
        public static readonly CyCommandID ToolsDatapath = CyCommandID.ObtainID("Tools", "DataPathConfig");
        
        private static readonly CyCommandID m_addComponentItemCommandId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameAddBlockItem);
        private static readonly CyCommandID m_viewWkspExplorerCommandId = CyCommandID.ObtainID(CyPrjMgmtResource.ViewCategory, CyPrjMgmtResource.CmdNameWkspExp);
        public static readonly CyCommandID OpenWkspId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameOpenWksp);
        private static readonly CyCommandID m_closeWkspId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameCloseWksp);
        public static readonly CyCommandID LaunchCutCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdTextComponentUpdateTool);
        public static readonly CyCommandID LaunchCtxCutCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.ContextMenu, CyPrjMgmtResource.CmdTextComponentUpdateTool);
        public static readonly CyCommandID ExportComponentCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.ContextMenu, CyPrjMgmtResource.CmdComponentExport);
        public static readonly CyCommandID ExportNewComponentCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.ContextMenu, CyPrjMgmtResource.CmdComponentExportNew);
        public static readonly CyCommandID ExportExistingComponentCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.ContextMenu, CyPrjMgmtResource.CmdComponentExportExisting);
        private static readonly CyCommandID m_showAllFilesId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameShowAllFiles);

        public static readonly CyCommandID BuildWrkspcCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.CmdNameBuildWksp);
        public static readonly CyCommandID CleanWrkspcCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.CmdNameCleanWksp);
        public static readonly CyCommandID RebuildWrkspcCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.CmdNameRebuildWksp);
        public static readonly CyCommandID BuildPrjCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.CmdNameBuildPrj);
        public static readonly CyCommandID BuildPrjContextCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.CmdNameBuildPrjContext);
        public static readonly CyCommandID CompileFileCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.CompileFileCmdTxt);
        public static readonly CyCommandID GenerateAppCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.GenerateAppCmdName);
        public static readonly CyCommandID GenerateProjectDatasheetMenuCommandId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.CmdNameDatasheetGeneration);
        public static readonly CyCommandID CleanPrjCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.CmdNameCleanPrj);
        public static readonly CyCommandID CleanPrjContextCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.CmdNameCleanContextPrj);
        public static readonly CyCommandID RebuildPrjCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.CmdNameRebuildPrj);
        public static readonly CyCommandID RebuildPrjContextCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.CmdNameRebuildContextPrj);
        public static readonly CyCommandID BuildPrjCustomizerCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.Customizer, CyPrjMgmtResource.CmdNameBuildPrjCustomizer);
        public static readonly CyCommandID BuildWrkspcCustomizerCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.Customizer, CyPrjMgmtResource.CmdNameBuildWrkspcCustomizer);
        public static readonly CyCommandID BuildAttachCustomizerCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildAttachCustomizer, CyPrjMgmtResource.CmdNameBuildAttachCustomizer);
        private static readonly CyCommandID m_openDWRCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.Customizer, CyPrjMgmtResource.CmdNameOpenDWR);
        public static readonly CyCommandID OpenDWRContextCmdId = CyCommandID.ObtainID(CyPrjMgmtResource.ProjectCategory, CyPrjMgmtResource.CmdNameOpenDWRContext);
        private static readonly CyCommandID m_cancelBuildId = CyCommandID.ObtainID(CyPrjMgmtResource.BuildCategory, CyPrjMgmtResource.CmdNameCancelBuild);

        /// <summary>
        /// Uses a literal command name rather than a resource string.
        /// </summary>
        private static readonly CyCommandID m_clearRecentProjectsId = CyCommandID.ObtainID(CyPrjMgmtResource.RecentProjects, "Clear List");

        public static readonly Version PreBeta5BuildVersion = new Version(0, 0, 0, 1);

        /// <summary>
        /// Splits a macro of the form ${REGISTRY:entries}path: for "${REGISTRY:A\B}\sub" ENTRIES is
        /// "A\B" and PATH is "\sub". The pattern is not anchored, so text before "${" is allowed
        /// and left out of both groups, and because ENTRIES is greedy, "${REGISTRY:x}y}z" gives
        /// ENTRIES "x}y" and PATH "z".
        /// </summary>
        private static readonly Regex RegistryMacroRegEx = new Regex(@"\$\{REGISTRY:(?<ENTRIES>.*)\}(?<PATH>.*)", RegexOptions.Compiled);

        /// <summary>
        /// Holds a completion delegate and its tag together so both can travel as one object and
        /// the tag can be handed back to the delegate later; both fields are set only in the
        /// constructor.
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

        private class CyBuildNoticeLogger : CyStsMsgNoticeLogger
        {
            public CyBuildNoticeLogger(CyStsMsgMgr mgr)
                : base(mgr)
            {
            }

            /// <summary>
            /// Only added messages are written; the remove sequence is ignored, so text already in
            /// the output stays there.
            /// </summary>
            public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
            {
                foreach (CyStsMsg msg in add)
                {
                    // Messages marked NoLog are skipped but still count as added for the caller;
                    // only the output echo is suppressed.
                    if (msg.NoLog)
                        continue;

                    // Writes one line per message as "<localized type>: <notice text>" and passes
                    // the message level along with it.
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
            /// <summary>
            /// Runs inside one outer try, so any failure outside the per-component and per-assembly
            /// handlers ends the crawl silently; for example a missing content folder makes
            /// Directory.GetDirectories throw, and Finished is then never logged.
            /// </summary>
            public static void Crawl()
            {
                // wrnCnt counts components whose symbol file could not be read, and cmpCnt counts
                // symbol files that were found and read.
                int wrnCnt = 0;
                int cmpCnt = 0;

                try
                {
                    CyApp app = CyApp.GetCurrentApp();
                    app.LogMgr.Starting(CyLogAction.DependencyCrawl);

                    // Libraries are looked for only under <install location>\privono\content.
                    string InstallLocn = Path.Combine(app.InstallLocation, "privono");
                    string envContentPath = Path.Combine(InstallLocn, "content");

                    List<string> setPaths = new List<string>();
                    // Libraries are found at two depths only: content\a\lib1.cylib is taken
                    // directly, and content\a\v1\lib2.cylib is taken from one level further down.
                    // A folder that already ends in .cylib is not searched further, and deeper
                    // folders are never visited.
                    foreach (string subDir in Directory.GetDirectories(envContentPath))
                    {
                        foreach (string cvr in Directory.GetDirectories(subDir))
                        {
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
                        // Sorting the component folders ignoring case means they are read in the
                        // same name order on every run, whatever order the file system returns.
                        var subs = new List<string>(Directory.GetDirectories(set));
                        subs.Sort(StringComparer.OrdinalIgnoreCase);
                        foreach (string component in subs)
                        {
                            // Each component has its own try, so one unreadable symbol file adds
                            // to wrnCnt and the loop moves on to the next component instead of
                            // aborting the library.
                            try
                            {
                                // The symbol file is named after its folder: folder "Foo" gives
                                // "Foo.cysym", and because ChangeExtension replaces an existing
                                // extension, folder "Foo.v1" also gives "Foo.cysym".
                                string cysymFilename = Path.ChangeExtension(Path.GetFileName(component), ".cysym");
                                string cysymFilepath = Path.Combine(component, cysymFilename);                                
                                if (File.Exists(cysymFilepath))
                                {                                    
                                    // Opening with FileShare.ReadWrite lets the open succeed while
                                    // another process has the file open for writing; only one byte
                                    // is read, which is enough to touch the file, and the stream
                                    // is closed right after.
                                    using (FileStream cysym = new FileStream(cysymFilepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                        cysym.ReadByte();
                                    cmpCnt++;
                                }
                            }
                            catch (System.Exception) { wrnCnt++; /* don't care here; design may not have been migrated yet */}
                        }
                        // The library assembly is loaded only after all of that library's
                        // components have been read, and a failed load is ignored so the remaining
                        // libraries are still crawled.
                        try
                        {
                            // The assembly name comes from the library folder: "lib1.cylib" gives
                            // "lib1.dll" inside that same folder.
                            string dllFilename = Path.ChangeExtension(Path.GetFileName(set), ".dll");
                            string dllFilePath = Path.Combine(set, dllFilename);
                            if (File.Exists(dllFilePath))
                                Assembly.LoadFrom(dllFilePath);
                        }
                        catch (System.Exception)
                        {
                            // do nothing
                        }
                    }
                    app.LogMgr.Finished(CyLogAction.DependencyCrawl);
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// As an iterator, the body runs only when enumeration starts, so the settings are read at
        /// that time and not when the method is called. If the project appears in
        /// InstalledDefaultDependencies nothing is yielded; otherwise every entry of
        /// DefaultUnusedDependencies is yielded as stored, with no de-duplication and no exclusion
        /// of the project itself.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        IEnumerable<string> GetUnusedDependencies(string project)
        {
            CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
            foreach (string item in settings.InstalledDefaultDependencies)
            {
                if (CyBasic.StringEqual(item, project))
                    yield break;
            }

            foreach (string item in settings.DefaultUnusedDependencies)
                yield return item;
        }

        /// <summary>
        /// Like the method above, this yields nothing for a project listed in
        /// InstalledDefaultDependencies and reads the settings only when enumeration begins.
        /// Otherwise it walks the dependency type values and yields the matching default lists,
        /// skipping the project's own name and any repeated name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        IEnumerable<string> GetDefaultDependencies(string project, CyPrjMgmtDependencyTypeFlags types)
        {
            CyPrjMgmtSettings settings = CyApp.AquireSettings<CyPrjMgmtSettings>();
            foreach (string item in settings.InstalledDefaultDependencies)
            {
                if (CyBasic.StringEqual(item, project))
                    yield break;
            }

            // One set spans all the selected lists, so a name found in both the component and the
            // code defaults is yielded only once, the first time it is seen; matching uses the
            // comparer given to the set.
            HashSet<string> items = new HashSet<string>(CyStringComparer.OrdinalIgnoreCase);

            // Enum.GetValues returns the values in ascending numeric order, so with both Component
            // and Code selected, the two lists come out in the order of their enum values. A value
            // of zero never passes the mask test and is skipped.
            foreach (CyPrjMgmtDependencyType type in Enum.GetValues(typeof(CyPrjMgmtDependencyType)))
            {
                // This is a bit test: a value is used only if it shares a set bit with the types
                // flags passed in, e.g. passing only the Code flag skips Component.
                if (((int)type & (int)types) == 0)
                    continue;

                switch (type)
                {
                    case CyPrjMgmtDependencyType.Component:
                        foreach (string item in settings.DefaultComponentDependencies)
                        {
                            // The project-name check comes first, so the project itself is never
                            // added to the set, and Add both records the name and reports a repeat
                            // by returning false.
                            if (CyBasic.StringEqual(item, project) || !items.Add(item))
                                continue;

                            yield return item;
                        }
                        break;

                    case CyPrjMgmtDependencyType.Code:
                        foreach (string item in settings.DefaultCodeDependencies)
                        {
                            if (CyBasic.StringEqual(item, project) || !items.Add(item))
                                continue;

                            yield return item;
                        }
                        break;

                    // A selected value other than Component or Code ends the whole enumeration, so
                    // no values after it are visited, even ones whose bits were also selected.
                    default:
                        yield break;
                }
            }

        }
    }
}
