/*
 * Container of projects: counts and lists loaded and unloaded projects, adds existing ones,
 * creates design or library projects, and unloads or reloads one. The create methods share their
 * signatures with ICyAutoPmPrjMgr.CreateNewDsnPrj and CreateNewLibPrj.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmPrjContainer : ICyAutoPmItemContainer
    {
        int                         ProjectCount            { get; }
        IEnumerable<ICyAutoPmPrj>   Projects                { get; }
        IEnumerable<ICyAutoPmPrj>   UnloadedProjects        { get; }

        CyAutoErr                   AddExistingPrj          (string canonicalPrjName, out ICyAutoPmPrj prj);

        CyAutoErr                   CreateNewDsnPrj         (CyAutoPmNewDsnPrjInfo prjInfo, out ICyAutoPmDsnPrj prj);
        CyAutoErr                   CreateNewLibPrj         (CyAutoPmNewLibPrjInfo prjInfo, out ICyAutoPmLibPrj prj);

        CyAutoErr                   UnloadReloadPrj         (ICyAutoPmPrj prj);
    }
}
