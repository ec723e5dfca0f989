using System.Collections.Generic;


namespace NorleNo.Common.Db.DeviceDb.Catalog {
	/// <summary>
	/// Root of the device catalog, reached either through hardware architectures or through
	/// marketing families; both views lead to the same devices.
	/// </summary>
	public interface ICyDcCatalog : ICyDcContainer {
		IEnumerable<ICyDcHardwareArchitecture> HardwareArchitectures { get; }
		IEnumerable<ICyDcMarketingFamily> MarketingFamilies { get; }
		ICyDcHardwareArchitecture GetHardwareArchitecture(string architectureName);
		/// <summary>The dies of every architecture, as users choose them.</summary>
		IEnumerable<ICyDcMarketingArchitecture> MarketingArchitectures { get; }
		ICyDcMarketingArchitecture GetMarketingArchitecture(string displayName);
		/// <summary>
		/// Lookup by name; the other getters here take display or series names, so pass the
		/// matching kind of string.
		/// </summary>
		ICyDcMarketingFamily GetMarketingFamily(string familyName);
		/// <summary>
		/// Register an auto device selection algorithm. This will be used by the project explorer.
		/// </summary>
		void RegisterAutoDeviceSelector(CyAutoDeviceSelectorCreator d);
		ICyAutoDevSelector CreateAutoDeviceSelector();
		/// <summary>
		/// Returns false for a part not in the catalog; on success the out value carries the part
		/// number in the catalog's own form.
		/// </summary>
		bool DeviceIsValid(string part, out string nbaPartNumber);
		string LookupDeviceDisplayName(uint siliconID, bool includeInvalidDevices);
		/// <summary>
		/// Overload that pins the revision instead of resolving it from the silicon ID alone.
		/// </summary>
		string LookupDeviceDisplayName(uint siliconID, CyDcSiliconRev rev, bool includeInvalidDevices);
	}
}
