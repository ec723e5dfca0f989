/*
 * Find-and-replace scope covering the current project. It yields the selected editor document
 * first, then the searchable files of the chosen project, its items and its build files, each name
 * at most once. It subscribes to project manager events in the constructor, unsubscribes on
 * dispose, and raises OnChanged when the current project or workspace changes. The static
 * container walker is shared with the workspace scope.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Common.ProjMgmt.Model
{
    internal class CyProjectFindReplaceScope : CyFindReplaceScope
    {
        public const string KEY = "Current Project";
        readonly WellaTo m_framework;

        /// <summary>
        /// The event subscriptions keep this instance reachable from the plugin until Dispose
        /// removes them.
        /// </summary>
        public CyProjectFindReplaceScope(WellaTo framework)
        {
            m_framework = framework;

            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            prjMgr.CurrentProjectChanged += prjMgr_CurrentProjectChanged;
            prjMgr.CurrentWorkspaceChanged += prjMgr_CurrentWorkspaceChanged;
        }

        protected override void Dispose(bool wasUser)
        {
            // Unsubscribes only on an explicit dispose, where wasUser is true, then lets the base
            // class finish.
            if(wasUser)
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                prjMgr.CurrentProjectChanged -= prjMgr_CurrentProjectChanged;
                prjMgr.CurrentWorkspaceChanged -= prjMgr_CurrentWorkspaceChanged;
            }

            base.Dispose(wasUser);
        }

        void prjMgr_CurrentProjectChanged(object sender, CyPrjMgmtWrkspcCurPrjChangeEventArgs e)
        {
            OnChanged(EventArgs.Empty);
        }

        void prjMgr_CurrentWorkspaceChanged(object sender, EventArgs e)
        {
            OnChanged(EventArgs.Empty);
        }

        protected override string Key
        {
            get { return KEY; }
        }

        protected override string DisplayName
        {
            get { return CyPrjMgmtResource.CurrPrjModuleName; }
        }

        /// <summary>
        /// Valid whenever at least one project is focused. The state argument is not used.
        /// </summary>
        protected override bool IsValid(CyFindReplaceState state)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            return prjMgr.GetFocusedProjects().Count > 0;
        }

        protected override bool SupportsMultiFileSearching { get { return true; } }

        /// <summary>
        /// Chooses the workspace's current project if it is among the focused ones, otherwise the
        /// first focused project. For example, with focused projects A and B and current project B,
        /// B is searched; with no workspace open, A is searched. With no focused project, null is
        /// passed and nothing is yielded.
        /// </summary>
        protected override IEnumerable<ICyFindReplaceDoc> GetDocuments()
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            CyPrjMgmtProject project = null;
            IList<CyPrjMgmtProject> projects = prjMgr.GetFocusedProjects();
            if(projects.Count >= 1)
            {
                project = projects[0];
                foreach(CyPrjMgmtProject p in projects)
                {
                    if(prjMgr.CurrentWrkspc != null &&
                       prjMgr.CurrentWrkspc.CurrentProject == p)
                    {
                        project = p;
                        break;
                    }
                }
            }
            return GetDocuments(m_framework, project);
        }

        /// <summary>
        /// An iterator, so nothing runs until the caller enumerates, and each enumeration starts
        /// with a fresh set of names. The shared set records every name already yielded, so a file
        /// reached twice is returned only once. The order is the selected document, then the
        /// container itself, then every item below it in the order AllItems returns them.
        /// </summary>
        internal static IEnumerable<ICyFindReplaceDoc> GetDocuments(WellaTo fwk,
                                                                    CyPrjMgmtBaseContainer cont)
        {
            if(cont != null)
            {
                HashSet<string> files = new HashSet<string>();

                ICyDocument doc = fwk.DocumentManager.GetSelectedDocument();
                //only process it if it's something we want to search
                if(doc != null && fwk.IsSearchableDocument(doc.CanonicalName))
                {
                    ICyFindReplaceDoc findDoc = fwk.GetFRDocFromFactory(doc.CanonicalName);
                    if(findDoc != null)
                    {
                        // The open document is recorded by canonical name, while project items are
                        // checked by virtual name. It is therefore skipped later only when the two
                        // names are equal.
                        files.Add(doc.CanonicalName);
                        yield return findDoc;
                    }
                }

                List<CyPrjMgmtItem> list = new List<CyPrjMgmtItem>();
                list.Add(cont);
                list.AddRange(cont.AllItems<CyPrjMgmtItem>(SearchOption.AllDirectories, true));

                foreach(CyPrjMgmtItem item in list)
                {
                    foreach(ICyFindReplaceDoc doc2 in GetDocuments(fwk, files, item))
                    {
                        yield return doc2;
                    }
                }
            }
        }

        /// <summary>
        /// Yields the item's own document if it is searchable and not yet seen. For a project, it
        /// then yields each build file from GatherBuildFilesForSearch under the same checks. A null
        /// from the factory is neither yielded nor recorded, so that name can be tried again for a
        /// later item.
        /// </summary>
        static IEnumerable<ICyFindReplaceDoc> GetDocuments(WellaTo fwk, ICollection<string> files,
                                                           CyPrjMgmtItem item)
        {
            if(files.Contains(item.VirtualName) == false && fwk.IsSearchableDocument(item.VirtualName))
            {
                ICyFindReplaceDoc doc = fwk.GetFRDocFromFactory(item.VirtualName);
                if(doc != null)
                {
                    files.Add(item.VirtualName);
                    yield return doc;
                }
            }
            CyPrjMgmtProject prj = item as CyPrjMgmtProject;
            if(prj != null)
            {
                IEnumerable<string> pciFiles = prj.GatherBuildFilesForSearch();
                foreach(string file in pciFiles)
                {
                    if(files.Contains(file) == false && fwk.IsSearchableDocument(file))
                    {
                        ICyFindReplaceDoc doc = fwk.GetFRDocFromFactory(file);
                        if(doc != null)
                        {
                            files.Add(file);
                            yield return doc;
                        }
                    }
                }
            }
        }
    }
}
