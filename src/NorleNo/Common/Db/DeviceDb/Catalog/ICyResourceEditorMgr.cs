/*
 * A resource manager that also reports the selected device and can navigate to one or many
 * document locations.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using NorleNo.Common.Base;
namespace NorleNo.Common.Db.DeviceDb.Catalog{
	public interface ICyResourceEditorMgr : ICyResourceMgr, ICySelectedDeviceQuery {
		void GoToDocLoc(CyDocLoc loc);
		void GoToDocLocs(IEnumerable<CyDocLoc> locs);
	}
}
