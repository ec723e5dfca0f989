/*
 * Carries the inputs for creating a project from an example. The constructor sets only the info
 * and the path. The proposed names, the container and the pairs of target IDE and setting stay
 * null until a caller assigns them.
 */
using System.Collections.Generic;
using static NorleNo.JalneMex.CyAutoPmInternalExport;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewExamplePrjCreationData
    {
        public CyExamplePrjInfo Info { get; set; }
        public string Path { get; set; }
        public string ProposedPrjName { get; set; }
        public string ProposedWkspName { get; set; }
        public ICyProjectContainer ProposedContainer { get; set; }
        public IEnumerable<System.Tuple<TargetIde, Setting>> TargetIDEs { get; set; }

        public CyNewExamplePrjCreationData(CyExamplePrjInfo info, string path)
        {
            Info = info;
            Path = path;
        }
    }
}
