using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Gde.ComponentUpdateTool
{
    /// <summary>
    /// What the user chose in the component update tool: the instances to change and their new
    /// versions, the parcels to apply, the projects touched, and whether to archive them first.
    /// </summary>
    public interface ICyCutOutputData
    {
        IEnumerable<CyPrjMgmtProject> Projects { get; }
        bool ArchiveRequested { get; }
        IEnumerable<CyWcdParcel> Parcels { get; }
        int ParcelCount { get; }
        ICyCutOutputDataInstanceInfo Instances { get; }
        int InstanceCount { get; }
    }
}
