/*
 * Single-method contract for hosts that receive a description string.
 */
namespace NorleNo.Common.Db.DeviceDb.Catalog {
	public interface ICyWcdDescriptionHost {
		void SetDescription(string desc);
	}
}
