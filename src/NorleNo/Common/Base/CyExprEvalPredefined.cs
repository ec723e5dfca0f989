/*
 * Supplies the fixed names an expression can look up without any other context: true and false,
 * each bound to the manager's bool type and the matching boolean value. Init fills both
 * dictionaries with the same keys, so Lookup can index m_values directly once it has found a type.
 */
using System;
using System.Collections.Generic;


namespace NorleNo.Common.Base
{
    class CyExprEvalPredefined : ICyExprContext
    {
        Dictionary<string, CyExprType> m_type;
        Dictionary<string, object> m_values;

        public CyExprEvalPredefined(CyExprTypeMgr mgr)
        {
            m_type = new Dictionary<string, CyExprType>(StringComparer.Ordinal);
            m_values = new Dictionary<string, object>(StringComparer.Ordinal);
            Init(mgr);
        }

        private void Init(CyExprTypeMgr mgr)
        {
            m_type.Add("true", mgr.BoolType);
            m_values.Add("true", true);

            m_type.Add("false", mgr.BoolType);
            m_values.Add("false", false);
        }

        #region ICyExprContext Members

        public CyExprItem Lookup(string name, CyExprTypeMgr typeMgr, out ICyExprContext ctx)
        {
            CyExprItem ret = null;
            ctx = this;
            CyExprType type;
            // Ordinal matching makes lookups case-sensitive, so "True" is not found and null is
            // returned; ctx is set to this either way.
            if (m_type.TryGetValue(name, out type))
            {
                var val = m_values[name];
                ret = new CyExprItem(type, name);
                ret.SetValue(val);
            }
            return ret;
        }

        public CyExprItem CallFunction(string name, CyExprTypeMgr mgr, params CyExprItem[] args)
        {
            return null;
        }

        public string GetEnumName(string enumType, int enumValue)
        {
            return string.Empty;
        }

        #endregion
    }
}
