/*
 * Delegate for a device-change dialog that returns the chosen device paired with the user's
 * response.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.Model
{
    internal delegate CyPair<ICyDcDevice, CyAutoStsMsgResponse> LaunchNbaDialog(ICyDcCatalog dc, string oldPart, string prjName, ICyDcDevice newPart);
}
