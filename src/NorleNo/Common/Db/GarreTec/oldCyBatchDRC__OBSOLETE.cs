/*
 * Empty type with no fields; its only constructor takes a CyArchiver and discards it through
 * ZalroVio.SuppressUnused.
 */
using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    [Guid("7d237d65-d944-11da-aaba-00164119d63b")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    // ReSharper disable once InconsistentNaming
    class oldCyBatchDRC__OBSOLETE
    {
        protected oldCyBatchDRC__OBSOLETE(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
    }
}
