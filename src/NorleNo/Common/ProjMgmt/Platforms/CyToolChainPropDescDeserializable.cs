using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Platforms {
    /// <summary>
    /// This class was created do to the complications arising from creating
    /// a CyToolChainPropDesc that can be deserialized. We were seeing a conversion problem
    /// where the compiler wants to convert this class from CyToolChainPropDesc
    /// to CyToolChainPropBag for some reason
    /// </summary>
    [CyTypeMapper]
    [Guid("AD76E28B-A398-41e6-874A-C8EC3364E13A")]
    public class CyToolChainPropDescDeserializable : CyPropDescriptor {

    }
}
