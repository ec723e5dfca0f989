/*
 * Groups a type manager, a parameter definition and a document property set so the definition's
 * validators can be edited through one object. Validators reads and writes straight through to the
 * definition, while ValidatorsClone builds a new vector on each call.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Symbol {
    public class CySymParamVldEditProxy : ICloneable {

        private CyExprTypeMgr m_typemgr;
        private CyParamDef m_paramDef;
        private CyDocPropSet m_docProps;

        public CySymParamVldEditProxy(CyExprTypeMgr typemgr, CyParamDef paramDef, CyDocPropSet docProps) {
            m_typemgr = typemgr;
            m_paramDef = paramDef;
            m_docProps = docProps;
        }

        public CyExprTypeMgr TypeMgr {
            get { return m_typemgr; }
        }

        public CyParamDef ParamDef {
            get { return m_paramDef; }
        }

        public CyDocPropSet DocProps {
            get { return m_docProps; }
        }

        public CyVector<CyParamValidator> Validators {
            get { return m_paramDef.Validators; }
            set { m_paramDef.pvt_SetValidators(value); }
        }

        public CyVector<CyParamValidator> ValidatorsClone {
            get {
                CyVector<CyParamValidator> ret = new CyVector<CyParamValidator>();
                foreach (CyParamValidator validator in m_paramDef.Validators) {
                    // The constructor is applied twice, first to the original validator and then
                    // to that result, and only the outer object is added to the vector.
                    ret.Add(new CyParamValidator(new CyParamValidator(validator)));
                }

                return ret;
            }
        }

        public CyParamDefSet ParamDefs {
            get { return m_paramDef.ParamDefSet; }
        }

        public bool IsFormalParam {
            get { return m_paramDef.IsFormal; }
        }

        #region ICloneable Members

        /// <summary>
        /// The new proxy refers to the same type manager, definition and property set, so assigning
        /// Validators through either proxy changes the same definition.
        /// </summary>
        object ICloneable.Clone() {
            return new CySymParamVldEditProxy(TypeMgr, ParamDef, DocProps);
        }

        #endregion
    }
}
