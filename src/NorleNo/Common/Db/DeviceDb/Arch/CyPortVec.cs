/*
 * Declares a serializable vector of CyPort values that is constructed either empty or from an
 * archive.
 */
using System;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch {
	[CyTypeMapper]
	[CySerializable(Version = 1)]
	[Guid("3C37B10B-D2C9-438e-A3EE-FE38AA2C1CBB")]
	public class CyPortVec : CyVector<CyPort> {
		public CyPortVec() {}
		protected CyPortVec(CyArchiver ar) : base(ar) {}
	}
}
