using System.Collections.Generic;


namespace NorleNo.Common.Db.DeviceDb.Catalog {
	/// <summary>
	/// Top of the hardware tree; its dies and their devices are also reachable from
	/// ICyDcCatalog.GetHardwareArchitecture.
	/// </summary>
	public interface ICyDcHardwareArchitecture : ICyDcContainer {
		IEnumerable<ICyDcHardwareDie> HardwareDies { get; }
		/// <summary>
		/// Name of the architecture as the fitter and the tools know it.
		/// </summary>
		string SystemName { get; }
		/// <summary>
		/// Type of the main processor of the architecture's dies.
		/// </summary>
		CyDcProcessorType ProcessorType { get; }
		/// <summary>
		/// This looks for the Die with the corresponding "Displayname"
		/// </summary>
		/// <param name = "dieDisplayName">Display name of the Die CY8C32 or CY8C38</param>
		ICyDcHardwareDie GetHardwareDie(string dieDisplayName);
	}
}
