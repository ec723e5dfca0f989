using System;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The result of elaborating the top schematic of one project: the project, the schematic
    /// file, the elaborated design (null when there is none), the error, and whether design rule
    /// errors were found.
    /// </summary>
    public class CyElabInfo
    {
        public CyElabInfo(CyPrjMgmtProjectPrivoNoExe project, CyFullDesign design, string fileName, CyErr err, bool drcErrorsFound)
        {
            Project = project;
            Design = design;
            FileName = fileName;
            Err = err ?? CyErr.Ok;
            DRCErrorsFound = drcErrorsFound;
        }

        public CyPrjMgmtProjectPrivoNoExe Project { get; private set; }
        public CyFullDesign Design { get; private set; }
        public string FileName { get; private set; }
        public CyErr Err { get; private set; }
        public bool DRCErrorsFound { get; private set; }

        /// <summary>The id of the info's project, for notices (null without a project).</summary>
        public static Guid? GetProjectId(CyElabInfo info)
        {
            return info == null || info.Project == null ? null : info.Project.ProjectID;
        }
    }
}
