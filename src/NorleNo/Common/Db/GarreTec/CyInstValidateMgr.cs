/*
 * Exposes an instance's parameter set through ICyInstValidate_v1, so validation code can read
 * parameters and attach errors, warnings and info messages to them. Each message-adding call
 * passes on only the Message text of the CyCustErr to the named parameter, and drops it without
 * notice when the set has no parameter of that name. Committed-parameter lookups pair the stored
 * parameter with the definition of the same name from the instance's master before building a
 * CyCompDevParam. Enum range checks ask the local expression context for a name.
 */
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;


namespace NorleNo.Common.Db.GarreTec
{
    public class CyInstValidateMgr : CyInstQuery , ICyInstValidate_v1
    {
        private CyInst m_inst;
        private CyExprTypeMgr m_mgr;
        private CyParamSet m_paramSet;
        private ICyExprContext m_localCtx;

        public CyInstValidateMgr(CyInst inst, CyParamSet paramSet, ICyExprContext localCtx, CyInstBindContext bindContext)
            : base(inst, bindContext)
        {
            m_inst = inst;
            m_mgr = bindContext.AggTypeMgr;
            m_paramSet = paramSet;
            m_localCtx = localCtx;
        }

        /// <summary>
        /// Only err.Message is kept, wrapped as a one-element array, so any other data on the error
        /// object is lost; AddWarning and AddInfo follow the same pattern.
        /// </summary>
        void ICyInstValidate_v1.AddError(string paramName, CyCustErr err)
        {
            if (m_paramSet.ContainsParam(paramName))
            {
                m_paramSet[paramName].pvt_AddError(new string[] { err.Message });
            }
        }

        void ICyInstValidate_v1.AddWarning(string paramName, CyCustErr warning)
        {
            if (m_paramSet.ContainsParam(paramName))
            {
                m_paramSet[paramName].pvt_AddWarning(new string[] { warning.Message });
            }
        }

        void ICyInstValidate_v1.AddInfo(string paramName, CyCustErr info)
        {
            if (m_paramSet.ContainsParam(paramName))
            {
                m_paramSet[paramName].pvt_AddInfo(new string[] { info.Message });
            }
        }

        int ICyInstValidate_v1.ParamCount
        {
            get 
            {
                return m_paramSet.Count;
            }
        }

        IEnumerable<string> ICyInstValidate_v1.GetParamNames()
        {
            return  m_paramSet.ParamNames;
        }

        /// <summary>
        /// Returns null when the set's indexer yields null for the name; otherwise the parameter is
        /// combined with the master's definition of that name.
        /// </summary>
        CyCompDevParam ICyInstValidate_v1.GetCommittedParam(string paramName)
        {
            CyCompDevParam param = null;
            CyParam iParam = m_paramSet[paramName];
            if (iParam != null)
            {
                CyParamDef paramDef = m_inst.Master.ParamDefSet[paramName];
                param = CyInstCustomizer.CreateCompDevParam(iParam, paramDef);
            }
            return param;
        }

        bool ICyInstValidate_v1.ContainsParam(string paramName)
        {
            return m_paramSet.ContainsParam(paramName);
        }

        IEnumerable<string> ICyInstValidate_v1.GetPossibleEnumValuesFromType(string enumType)
        {
            return CyInstCustomizer.GetPossibleEnumValuesFromType(m_inst, enumType);
        }

        /// <summary>
        /// A value counts as within range when the local context maps the type and value to a
        /// non-empty name; null or empty both mean out of range.
        /// </summary>
        bool ICyInstValidate_v1.EnumValueWithinRange(string enumType, int enumValue)
        {
            string resultName = m_localCtx.GetEnumName(enumType, enumValue);
            return !string.IsNullOrEmpty(resultName);
        }
    }
}
