/*
 * Workspace: a project container that also counts and lists all projects, adds workspace folders,
 * reports its build order as a List and archives itself.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmWks : ICyAutoPmPrjContainer
    {
        int                         AllProjectsCount        { get; }
        IEnumerable<ICyAutoPmPrj>   AllProjects             { get; }

        CyAutoErr                   AddNewFolder            (string folderName, out ICyAutoPmWksFolder folder);

        CyAutoErr                   GetBuildOrder           (out List<string> buildOrder);

        CyAutoErr                   Archive                 (CyAutoPmArchiveInfo archiveInfo);
    }
}
