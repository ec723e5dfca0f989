using System;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [CyTypeMapper]
    [CySerializable(Version = 1u)]
    [System.Runtime.InteropServices.Guid("CCBCAFA9-5576-43f6-B13E-5459BEBF52E5")]
    public partial class CyCompEqn : CyComp
    {
        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="ar">Archive.</param>
        protected CyCompEqn(CyArchiver ar) : base(ar) { }
    }
}
