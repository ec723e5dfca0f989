/*
 * An abstract base for toolchain properties whose value is a CyNameValueList, wiring in the list
 * editor and type converter.
 */
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Common;

namespace NorleNo.Common.ProjMgmt.Platforms {
    public abstract class CyNameValueListPropDesc : CyToolChainPropDesc {
        public CyNameValueListPropDesc(CyNameValueListPropDesc orig) : base(orig) {

        }

        /// <summary>
        /// allowEmptyValues reaches only the editor; the other arguments pass straight to the base.
        /// </summary>
        public CyNameValueListPropDesc(CyGetCompileOptions getOptionsDel, object defaultValue,
            bool allowEmptyValues, CyPropValidator validator, string insensitiveName)
            : base(typeof(CyNameValueList), defaultValue, getOptionsDel,
                new CyNameValueListEditor(allowEmptyValues), new CyNameValueListTypeConverter(), validator, false, insensitiveName) {
        }
    }
}
