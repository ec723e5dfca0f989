using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// What the background elaborator keeps (under its lock): the workspace, the projects changed
    /// since their last elaboration, the latest result of each project, the registered clients,
    /// and whether the model caches must be flushed before the next pass.
    /// </summary>
    internal class CyElabState
    {
        public CyElabState()
        {
            ChangedPrjNames = new HashSet<string>();
            ElabResults = new List<CyElabInfo>();
            Clients = new List<ICyBGElabClient>();
        }

        public CyPrjMgmtWrkspc Workspace { get; set; }
        public HashSet<string> ChangedPrjNames { get; private set; }
        public List<CyElabInfo> ElabResults { get; set; }
        public List<ICyBGElabClient> Clients { get; private set; }
        public bool FlushCaches { get; set; }
    }
}
