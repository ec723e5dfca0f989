using System.Collections.Generic;
using NorleNo.Common.Base;


namespace NorleNo.Common.Db.DeviceDb.Catalog {
	/// <summary>
	/// One orderable part at one silicon revision; two revisions of the same die are separate
	/// devices.
	/// </summary>
	public interface ICyDcDevice {
		CyPdlType PdlType { get; }
		string PartNumber { get; }
		CyDcSiliconRev Revision { get; }
		/// <summary>
		/// Ordered list of Processors that can be changed the "Selected Processor" on a device by device basis. 
		/// </summary>
		IList<CyDcProcessor> UsableProcessors { get; }
		/// <summary>
		/// Links back up the hardware tree; MarketingSeries links up the marketing tree.
		/// </summary>
		ICyDcHardwareDie HardwareDie { get; }
		ICyDcMarketingSeries MarketingSeries { get; }
		/// <summary>The name of the device's marketing family.</summary>
		string DeviceFamily { get; }
		/// <summary>The architecture users choose the device by: its die.</summary>
		ICyDcMarketingArchitecture MarketingArchitecture { get; }
		/// <summary>True when every container of the hierarchy holds this device.</summary>
		bool InHierarchy(IEnumerable<ICyDcContainer> hierarchy);
		/// <summary>
		/// The architecture of the device's die.
		/// </summary>
		ICyDcHardwareArchitecture HardwareArchitecture { get; }
		/// <summary>
		/// The catalog level the device is shown under (its series, or its family when the family
		/// does not show its series).
		/// </summary>
		ICyDcContainer PrimaryContainer { get; }
		/// <summary>
		/// Register map and pin package are per device, since parts on one die can differ in
		/// package.
		/// </summary>
		CyBlockRegMap RegisterMap { get; }
		CyDcDeviceParams DeviceParams { get; }
		CyPinPackage PinPackage { get; }
		/// <summary>
		/// Since sharing between PrivoNo3 and PrivoNo4 Legacy, The SiliconIDs have been packed together into a single value.
		/// </summary>
		uint GetSiliconID();
		/// <summary>
		/// Gets a mapping between a "Real" silicon rev like '0x1B' and '0 through N' typical of what the interfaces use.
		/// There are a couple of parts that overlap so use the mask to determine which is the correct mapping
		/// </summary>
		int GetSiliconRevMapping();
		/// <summary>
		/// This is used for Customizer Wizards to determine how protected a customizer is when moving from device to device. 
		/// Normally what happens is that when the Part changes, the "protectedness" of the tab is removed and the customizer wizard has to take care
		/// of scrubbing invalid data. This method is used disover how easy it is to layer the two devices and how protected we actually need to be.
		/// </summary>
		CyIdMatchType CheckResourceCompatability(ICyDcDevice targetDevice);
		/// <summary>
		/// Gets a list of resources on the device
		/// </summary>
		IEnumerable<CyDevCatRsc> GetResources();
		/// <summary>
		/// Convenience method of for seeing if a particular resource exists on the device
		/// </summary>
		bool HasResource(CyDevCatRsc rscType);
		/// <summary>
		/// Gets the Resource count of a particuler resource.
		/// </summary>
		CyDcResource GetResource(CyDevCatRsc rscType);
		/// <summary>
		/// Gets the pass along IP Block info for  the device. It is possible to query this information from other places but this is the
		/// standard way of doing it
		/// </summary>
		ICyDcIPBlockInfo IpBlocks { get; }
		/// <summary>
		/// Determines how this is supported depending on Marketing Series
		/// </summary>
		bool IsLegalComponentForPart(CyCompName name, bool isAnnotation);
	}
}
