/*
 * CyPropValidator has ValidateValue's exact signature, so one method can back either the delegate
 * or the interface.
 */
using System.ComponentModel;

namespace NorleNo.Common.Base {
    internal interface ICyMetaPropDescriptorFriend {
        CyPropDescriptor GetRepresentitive();
    }

    internal interface ICyPropDescriptorValidate {
        bool ValidateValue( PropertyDescriptor pd, object value, out string msg );
    }

    public delegate bool CyPropValidator( PropertyDescriptor pd, object value, out string msg );
}
