using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Gde.ComponentUpdateTool
{
    /// <summary>
    /// The instances to update, by project and document, each with the version it changes to.
    /// </summary>
    public interface ICyCutOutputDataInstanceInfo
    {
        IEnumerable<ICyComponentManager> CompMgrs { get; }
        IEnumerable<CyCutDocument> GetDocumentsFor(ICyComponentManager mgr);
        ICyEnumerable<KeyValuePair<ICyCutInst, CyCompName>> GetUpdateInfoFor(ICyComponentManager mgr, CyCutDocument doc);
    }
}
