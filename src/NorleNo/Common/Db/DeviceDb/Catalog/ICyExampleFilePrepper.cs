/*
 * Single-method contract that preprocesses a named file and reports the outcome as a CyErr.
 */
using NorleNo.Common.Base;


namespace NorleNo.Common.Db.DeviceDb.Catalog {
	public interface ICyExampleFilePrepper {
		CyErr PreProcessFile(string fileName);
	}
}
