/*
 * Looks up a device's hardware IP blocks by type string and reads nullable integer parameter
 * values for each instance.
 */
using System.Collections.Generic;


namespace NorleNo.Common.Db.DeviceDb.Catalog {
	public interface ICyDcIPBlockInfo {
		ICyHardwareIPBlock GetIPBlockInfo(string ipType);
		IEnumerable<string> IPBlockTypes { get; }
		int? GetIPBlockParamValue(string ipType, int inst, string param);
		int? GetIPBlockParamValueDie(string ipType, int inst, string param);
	}
}
