using System;

namespace NorleNo.Common.Db.DeviceDb.Catalog {
    /// <summary>
    /// Die whose devices are matched by the revision byte inside the silicon ID.
    /// </summary>
    internal class CyDcM0S8BaseDie : CyDcBaseDie {
        internal CyDcM0S8BaseDie(String name, String displayName, String memberName, String archMemberName, CyDcArchitecture parent, CyDcMiscArch miscArch, String defaultDeviceName)
            : base(name, displayName, memberName, archMemberName, parent, miscArch, defaultDeviceName) {

        }

        public override ICyDcDevice GetDevice(uint siliconId) {
            //Decode the silicon ID to figure out if the silicon Id exactly matches this device or if we
            //need to find the closest matching revision
            CyDcSiliconRev rev = GetReverseSiliconRevMapping((int)((siliconId & 0x0000ff00) >> 8));
            return GetDevice(siliconId, rev);
        }
    }
}
