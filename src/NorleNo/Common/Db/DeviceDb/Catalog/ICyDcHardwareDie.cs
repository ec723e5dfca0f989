using System.Collections.Generic;
using NorleNo.Common.Base;


namespace NorleNo.Common.Db.DeviceDb.Catalog {
	/// <summary>
	/// A die groups every device built on it, across all its silicon revisions.
	/// </summary>
	public interface ICyDcHardwareDie : ICyDcContainer {
		string MemberName { get; }
		string ArchMemberName { get; }
		/// <summary>
		/// All the processors that are in *any* device on the die. Again this is really useful for XML generation in the db so we don't
		/// have to traverse every device.
		/// </summary>
		IList<CyDcProcessor> AllProcessors { get; }
		ICyDcHardwareArchitecture HardwareArchitecture { get; }
		IEnumerable<CyDcSiliconRev> SiliconRevisions { get; }
		CyDcSiliconRev DefaultSiliconRevision { get; }
		/// <summary>
		/// Converts a real revision to the zero-based index used by interfaces;
		/// GetReverseSiliconRevMapping goes the other way and should round-trip.
		/// </summary>
		int GetSiliconRevMapping(CyDcSiliconRev rev);
		CyDcSiliconRev GetReverseSiliconRevMapping(int rev);
	}
}
