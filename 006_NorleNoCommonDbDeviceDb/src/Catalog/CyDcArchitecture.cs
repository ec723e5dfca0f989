using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Top-level catalogue node with no parent; its children are hardware dies, which are looked up
    /// by name.
    /// </summary>
    internal class CyDcArchitecture : CyDcElementContainer, ICyDcHardwareArchitecture
    {
        internal CyDcArchitecture(string name)
            : base(name, null, null)
        {
        }

        public IEnumerable<ICyDcHardwareDie> HardwareDies
        {
            get { return GetChildren<ICyDcHardwareDie>(); }
        }

        public ICyDcHardwareDie GetHardwareDie(string dieName)
        {
            return GetChild<ICyDcHardwareDie>(dieName);
        }
    }
}
