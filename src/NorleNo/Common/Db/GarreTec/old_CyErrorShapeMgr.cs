#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// placeholder so that this guid doesn't get reused
    /// </summary>
    [CyTypeMapper]
    [Guid("7d237d60-d944-11da-aaba-00164119d63b")]
    [CySerializable(Version = 1)]
    internal class old_CyDRCErrorList
    {
        /// <summary>
        /// The archive constructor stays so old files naming this type still load; the stored data
        /// is never read.
        /// </summary>
        protected old_CyDRCErrorList(CyArchiver ar)
        {
            // Nothing is read from the archiver, so old data for this type is skipped.
            ZalroVio.SuppressUnused(ar);
        }
    }

    /// <summary>
    /// Placeholder so that this guid doesn't get reused.
    /// </summary>
    [CyTypeMapper]
    [Guid("7d237d61-d944-11da-aaba-00164119d63b")]
    [CySerializable(Version = 1)]
    public class old_CyErrorShapeMgr
    {
        /// <summary>
        /// Needed so archives that still name this type can be read; no state is restored.
        /// </summary>
        protected old_CyErrorShapeMgr(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
    }

    /// <summary>
    /// placeholder so that this guid doesn't get reused
    /// </summary>
    [CyTypeMapper]
    [Guid("7d237d62-d944-11da-aaba-00164119d63b")]
    [CySerializable(Version = 1)]
    public class old_CyDRCError
    {
        /// <summary>
        /// Kept only so the archiver can construct the retired type; the data is ignored.
        /// </summary>
        protected old_CyDRCError(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
    }

    /// <summary>
    /// placeholder so that this guid doesn't get reused
    /// </summary>
    [CyTypeMapper]
    [Guid("6586f353-3a8f-46db-b39d-b89f3bf47134")]
    [CySerializable(Version = 1)]
    internal class old_CyErrorShape
    {
        /// <summary>
        /// Kept only so the archiver can construct the retired type; the data is ignored.
        /// </summary>
        protected old_CyErrorShape(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
    }
}
