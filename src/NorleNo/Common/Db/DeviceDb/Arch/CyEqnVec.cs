/*
 * Declares a serializable vector of CyEqn values, built empty, from an archive, with a given size
 * or as a copy, each constructor passing straight to CyVector.
 */
using System;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch {
	[CyTypeMapper]
	[CySerializable(Version = 1)]
	[Guid("48C65923-2B66-44d1-B259-CF54A8E33186")]
	public class CyEqnVec : CyVector<CyEqn> {
		public CyEqnVec() {}
		protected CyEqnVec(CyArchiver ar) : base(ar) {}

		public CyEqnVec(Int32 size) : base(size) {}
		public CyEqnVec(CyEqnVec other) : base(other) {}
	}
}
