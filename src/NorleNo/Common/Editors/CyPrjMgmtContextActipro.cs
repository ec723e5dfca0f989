/*
 * Builds a project-aware context for C# files. The constructor computes the context once and
 * stores three lists. User include paths hold the built-in CyAssemblies followed by the project's
 * assembly references. System include paths hold DotNetAssemblies. Linked files hold every .cs
 * file in the project. The getters return these stored lists, and every other member returns an
 * empty or negative answer. Because nothing is recomputed, a context goes stale after project
 * edits; the provider's OnContextChanged is what tells consumers to request a new one.
 */
using Galdenia.CE ;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.Base;
using System;
using System.Collections.Generic;
using System.IO;
using Model = NorleNo.Common.ProjMgmt.Model;
using Customizer = NorleNo.Common.ProjMgmt.Customizer;

namespace NorleNo.Common.Editors
{
    class CyPrjMgmtContextActipro : IDralaLixContext
    {
        private string m_filename;
        private string m_indexKey;
        private List<string> m_userIncludePaths;
        private List<string> m_systemIncludePaths;
        private List<string> m_linkedFiles;

        public CyPrjMgmtContextActipro(string filename, Model.CyPrjMgmtProject project)
        {
            // The filename is stored as given, and the provider passes null through unchanged.
            // Filename can therefore return null here, unlike CyNoContextClang.
            m_filename = filename;
            // With a project, every file in it shares the project's VirtualName as its key.
            // Without one, each file is keyed by its own name.
            m_indexKey = project != null ? project.VirtualName : m_filename;

            // These three initializers run only here and fill the fields that the interface
            // getters later return directly.
            InitUserIncludePaths(project);
            InitSystemIncludePaths();
            InitLinkedFiles(project);
        }

        private void InitLinkedFiles(Model.CyPrjMgmtProject project)
        {
            m_linkedFiles = new List<string>();

            if (project != null)
            {
                // SearchOption.AllDirectories walks nested folders as well as the project's top
                // level.
                var cyPrjFiles = project.AllItems<Model.CyPrjMgmtFile>(SearchOption.AllDirectories, false);
                foreach (var prjFile in cyPrjFiles)
                {
                    // The comparison ignores case, so "Foo.CS" is linked. "Foo.cs.bak" has the
                    // extension ".bak" and is skipped, and a name with no extension gives "",
                    // which never matches.
                    string ext = Path.GetExtension(prjFile.VirtualName);
                    if (".cs".Equals(ext, StringComparison.OrdinalIgnoreCase))
                    {
                        m_linkedFiles.Add(prjFile.VirtualName);
                    }
                }
            }
        }

        private void InitSystemIncludePaths()
        {
            m_systemIncludePaths = new List<string>();
            foreach (string dotNetAssembly in Customizer.CyCustomizerBuilder.DotNetAssemblies)
            {
                m_systemIncludePaths.Add(dotNetAssembly);
            }
        }

        /// <summary>
        /// Order is kept: the built-in CyAssemblies come first and project references are appended
        /// after them, so a duplicate reference shows up twice.
        /// </summary>
        private void InitUserIncludePaths(Model.CyPrjMgmtProject project)
        {
            m_userIncludePaths = new List<string>();
            foreach (string cyAssembly in Customizer.CyCustomizerBuilder.CyAssemblies)
            {
                m_userIncludePaths.Add(cyAssembly);
            }

            // Without a project, the list holds only the built-in CyAssemblies.
            if (project != null)
            {
                IEnumerable<string> assemblyReferences;
                // The references come back through the out parameter and are computed from the
                // project's read-only global settings at construction time.
                Customizer.CyCustomizerBuilder.GetAssemblyReferenceOptions(project as Model.ICyComponentManager, project.ReadonlyGlobalSettings, out assemblyReferences);
                foreach (string assemblyReference in assemblyReferences)
                {
                    m_userIncludePaths.Add(assemblyReference);
                }
            }
        }

        string IDralaLixContext.Filename
        {
            get {  return m_filename; }
        }

        string IDralaLixContext.IndexKey
        {
            get
            {  return m_indexKey; }
        }

        IList<string> IDralaLixContext.GetUserIncludePaths()
        {
            // The stored list itself is returned, not a copy. A caller that changes it changes
            // what every later call on this context sees.
            return m_userIncludePaths;
        }

        IList<string> IDralaLixContext.GetSystemIncludePaths()
        {
            return m_systemIncludePaths;
        }

        IEnumerable<string> IDralaLixContext.GetLinkedFiles()
        {
            return m_linkedFiles;
        }

        IDictionary<string, string> IDralaLixContext.GetCustomDefines()
        {
            return new Dictionary<string, string>();
        }

        IList<string> IDralaLixContext.GetCustomUndefines()
        {
            return new List<string>();
        }

        IList<string> IDralaLixContext.GetCustomKeywordsForCodeComplete()
        {
            // Unlike CyNoContextClang, no extra code-completion keywords are supplied here.
            return new string[0];
        }

        bool IDralaLixContext.CutstomDefineIsAMacro(string custDefineName)
        {
            return false;
        }

        IEnumerable<string> IDralaLixContext.GetClangCpuCmdLineArgs()
        {
            return new string[0];
        }

        IEnumerable<string> IDralaLixContext.GetClangToolchainCmdLineArgs()
        {
            return new string[0];
        }

        bool IDralaLixContext.ShouldExcludeIdentifierFromCodeCompletion(string identifier)
        {
            return false;
        }
    }
}
