/*
 * Cache pairing CyUdbModel objects with plain CySsModelHeader headers; its override returns true
 * for RequiresRfrMgrBasedFlush, unlike the symbol cache.
 */
#pragma warning disable 1591

// ****************************************************************************
// CySs3Model.cs
// ****************************************************************************


using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyUdbModelCache : CyFileSystemCache<CyUdbModel, CySsModelHeader>
    {
        protected override bool RequiresRfrMgrBasedFlush
        {
            get { return true; }
        }
    }
}
