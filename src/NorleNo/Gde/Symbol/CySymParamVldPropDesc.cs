/*
 * Decides serialization from the validators its held value carries. When the stored value is a
 * validator edit proxy, the property is serialized only if that proxy's definition has at least
 * one validator. For any other value, including null, the base descriptor decides.
 */
using System;
using System.ComponentModel;
using NorleNo.Common.Base;

namespace NorleNo.Gde.Symbol {
    public class CySymParamVldPropDesc : CyPropDescriptor {
        public CySymParamVldPropDesc(Type propType, string name, Object defValue, string descr, string category,
            object editor, TypeConverter converter, string insenName)
            : base(propType, name, defValue, descr, category, editor, converter, null, false, null, CySerializationMode.Both, insenName, false) {
        }

        public override bool ShouldSerializeValue(object component) {
            CySymParamVldEditProxy vldProxy = m_value as CySymParamVldEditProxy;
            if (vldProxy == null) {
                return base.ShouldSerializeValue(component);
            }

            if (vldProxy.Validators.Count == 0) {
                return false;
            }

            return true;
        }
    }    
}
