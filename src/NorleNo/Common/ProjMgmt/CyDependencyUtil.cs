using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Helpers for the default (system) dependencies of projects.
    /// </summary>
    internal static class CyDependencyUtil
    {
        /// <summary>
        /// The default dependencies the project does not use now in the open workspace.
        /// </summary>
        internal static IEnumerable<string> GetUnusedDependenciesForProject(string project)
        {
            IEnumerable<string> defaults = CyPrjMgr.GetDefaultDependencies(project, CyPrjMgmtDependencySet.System, CyPrjMgmtDependencyTypeFlags.All)
                ?? new string[0];
            CyPrjMgmtWrkspc wrkspc = CyPrjMgr.GetAppPlugin() != null ? CyPrjMgr.GetAppPlugin().CurrentWrkspc : null;
            HashSet<string> used = new HashSet<string>(CyStringComparer.OrdinalIgnoreCase);
            if (wrkspc != null)
            {
                CyErr err;
                IEnumerable<string> deps = wrkspc.GetCodeDependencies(project, CyPrjMgmtDependencySetFlags.All, out err);
                if (err.IsOk && deps != null)
                    used.UnionWith(deps);
            }
            return defaults.Where(dependency => !used.Contains(dependency)).ToList();
        }

        /// <summary>
        /// The library path a dependency name stands for: a name with the installer registry
        /// macro becomes the path of the installed library (the name itself when it has none).
        /// </summary>
        internal static string expandInstalledDependency(string dependency)
        {
            CyErr err;
            string expanded = CyPrjMgr.GetCanonicalDependencyNames(dependency, string.Empty, out err).FirstOrDefault();
            return err.IsOk && !string.IsNullOrEmpty(expanded) ? expanded : dependency;
        }
    }
}
