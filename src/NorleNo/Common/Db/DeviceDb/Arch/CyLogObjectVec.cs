/*
 * Serializable vector of CyLogObject; the CyArchiver constructor leaves the deserialization work
 * to the CyVector base.
 */
using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [CySerializable]
    [CyTypeMapper]
    [Guid("7EDAA331-E236-4d16-8ACA-9479470D4CBA")]
    public class CyLogObjectVec : CyVector<CyLogObject>
    {
        public CyLogObjectVec()
        {
        }

        protected CyLogObjectVec(CyArchiver ar) : base(ar) {}
    }
}
