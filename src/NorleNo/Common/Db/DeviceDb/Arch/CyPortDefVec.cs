/*
 * Declares a serializable vector of CyPortDef values that is constructed either empty or from an
 * archive.
 */
using System;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch {
	[CyTypeMapper]
	[CySerializable(Version = 1)]
	[Guid("ECB9F551-1012-4ef8-B92D-5C5C895737C6")]
	public class CyPortDefVec : CyVector<CyPortDef> {
		public CyPortDefVec() {}
		protected CyPortDefVec(CyArchiver ar) : base(ar) {}
	}
}
