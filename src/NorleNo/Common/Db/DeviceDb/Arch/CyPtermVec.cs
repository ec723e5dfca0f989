/*
 * Declares a serializable vector of CyPterm values that is constructed empty, from an archive,
 * with a given size or as a copy of another.
 */
using System;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch {
	[CyTypeMapper]
	[CySerializable(Version=1)]
	[Guid("4A723840-D5D4-4664-8BCC-3FD3B12D6686")]
	public class CyPtermVec : CyVector<CyPterm> {
		protected CyPtermVec(CyArchiver ar) : base(ar) {}
		
		public CyPtermVec() {}
		public CyPtermVec(Int32 size) : base(size) {}
		public CyPtermVec(CyPtermVec other) : base(other) {}
	}
}
