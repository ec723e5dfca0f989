/*
 * Declares a serializable vector of CySignal values, with empty, archive, sized and copy
 * constructors that all defer to CyVector.
 */
using System;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch {
	[CyTypeMapper]
	[CySerializable(Version = 1)]
	[Guid("B479F540-74CC-4e05-823A-BD993665A5E1")]
	public class CySignalVec : CyVector<CySignal> {
		protected CySignalVec(CyArchiver ar) : base(ar) {}

		public CySignalVec() {}
		public CySignalVec(Int32 size) : base(size) { }
		public CySignalVec(CySignalVec other) : base(other) {}
	}
}
