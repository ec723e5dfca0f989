/*
 * Declares a serializable set of CySignal values that is constructed either empty or from an
 * archive through CySet.
 */
using System;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch {
	[CyTypeMapper]
	[CySerializable(Version = 1)]
	[Guid("CBE2BE41-D4BF-4cbf-9352-DADE32090619")]
	public class CySignalSet : CySet<CySignal> {
		public CySignalSet() {}
		protected CySignalSet(CyArchiver ar) : base(ar) {}
	}
}
