using System;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// An item a file cache keeps (a loaded document or its header).
    /// </summary>
    public interface ICyCachedItem : IDisposable
    {
        /// <summary>
        /// Whether the item belongs to the project, so closing the project flushes it.
        /// </summary>
        bool IsUsingProject(ICyComponentManager project);

        /// <summary>
        /// Drops the links between the item's parts once it is loaded and no longer shared.
        /// </summary>
        void Disentangle();
    }
}
