using System.Collections.Generic;


namespace NorleNo.Common.Db.DeviceDb.Catalog {
	/// <summary>
	/// Common base for every grouping in the catalog (architecture, die, marketing family and
	/// series), so a UI can walk any level the same way.
	/// </summary>
	public interface ICyDcContainer {
		/// <summary>
		/// The name of the Container family (i.e PrivoNo3.N and PrivoNo4.BL)
		/// </summary>
		string Name { get; }
		/// <summary>The name shown to the user.</summary>
		string DisplayName { get; }
		/// <summary>
		/// The name of the "Default Device" i.e. CY8C4245AXI-482
		/// </summary>
		ICyDcDevice DefaultDevice { get; }
		/// <summary>
		/// Mimics the old deprecated "GetCompatibleDevice(eSiliconRev.rev_last)" that's in the IPchip
		/// </summary>
		ICyDcDevice LargestDevice { get; }
		/// <summary>
		/// Mimics the old deprecated "GetCompatibleDevice(silconRev)" that's in the IPchip
		/// </summary>
		ICyDcDevice GetLargestDevice(CyDcSiliconRev rev);
		/// <summary>
		/// Gets the available Farm Devices or the available database devices depending on configuration
		/// </summary>
		IEnumerable<ICyDcDevice> GetDevices();
		/// <summary>
		/// This flag determines if this family has any devices that are available to the user depending on if fab is gated or not. For instance
		/// the PrivoNo4.AL is disabled and has no device valid available to it so it HasValidDevices will be false.
		///
		/// The purpose of this is to allow the UIs to ignore structures that have no real devices in them as
		/// is the case currently with AL parts which are gated.
		/// </summary>
		bool HasValidDevices { get; }
		/// <summary>
		/// Gets a specific device based on its silicon ID and revision
		/// </summary>
		ICyDcDevice GetDevice(uint siliconId, CyDcSiliconRev rev);
		/// <summary>
		/// Gets the specific device based on the silicon ID and the latest revision
		/// </summary>
		ICyDcDevice GetDevice(uint siliconId);
		/// <summary>
		/// This uses the version of a part number with an optional '-revision' part of it
		/// </summary>
		ICyDcDevice GetDevice(string part);
	}
}
