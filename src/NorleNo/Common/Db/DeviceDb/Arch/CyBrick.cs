/*
 * Adds no members: it is an abstract level between CyCarrier and boxes, and its constructors only
 * forward to the base.
 */
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [Guid("C59617DA-3FDD-45a1-AA00-F8B88D6CF36B")]
	[CySerializable( Version=1 )]
	[CyTypeMapper]
    public abstract class CyBrick : CyCarrier
    {
		protected CyBrick( CyHod owner, CyLocation loc )
            : base( owner, loc )
		{
		}

        protected CyBrick( CyArchiver ar )
            : base( ar )
		{
		}
	}
}
