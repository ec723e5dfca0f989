/*
 * Pin data: assignment info for a pin ID at an index, pin-related document locations, and the
 * CyPinPackage from the device catalog.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.ProjMgmt.Model;

using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    public interface IGarreTecPinQuery
    {
        CyPinAssignmentInfo_v1          GetPinAssignmentInfo_v1(string pinID, int index);
        IEnumerable<CyDocLoc>           CreateDocLoc()         ;
        DeviceDb.Catalog.CyPinPackage   PinPackage              { get; }
    }
}
