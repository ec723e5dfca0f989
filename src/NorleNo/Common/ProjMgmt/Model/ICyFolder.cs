using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// A folder of the workspace tree that the explorer can create and rename.
    /// </summary>
    public interface ICyFolder : ICyPrjMgmtItem
    {
    }

    /// <summary>
    /// A folder whose files are built for some of the processors of the device.
    /// </summary>
    public interface ICyMCUFolder : ICyFolder
    {
        IList<CyDcProcessor> Cores { get; }
    }

    /// <summary>
    /// A container of a project in which folders can be made.
    /// </summary>
    public interface ICyPrjFolderContainer : ICyFolderContainer
    {
    }

    /// <summary>
    /// The workspace or a workspace folder: it holds projects and workspace folders.
    /// </summary>
    public interface ICyWrkspcFolderContainer : ICyFolderContainer, ICyProjectContainer
    {
    }
}
