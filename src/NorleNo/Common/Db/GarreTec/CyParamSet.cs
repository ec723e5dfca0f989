using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Extensions.Tuner;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The parameters of an instance or of a document, by canonical name (case-insensitive),
    /// kept in definition order.
    /// </summary>
    [Guid("6E1A4D83-2F7B-4C59-B0E6-9D3C5A8F1B27")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyParamSet : IEnumerable<CyParam>
    {
        public IEnumerator<CyParam> GetEnumerator()
        {
            return Params.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private CyVector<CyParam> m_params;

        public CyParamSet()
        {
            m_params = new CyVector<CyParam>();
        }

        protected CyParamSet(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// A copy with copies of the parameters.
        /// </summary>
        public CyParamSet DeepCopy()
        {
            CyParamSet copy = new CyParamSet();
            foreach (CyParam p in m_params) copy.m_params.Add(new CyParam(p));
            return copy;
        }

        public IEnumerable<CyParam> Params
        {
            get { return m_params; }
        }

        public IEnumerable<string> ParamNames
        {
            get
            {
                foreach (CyParam p in m_params) yield return p.CanonicalName;
            }
        }

        public int Count
        {
            get { return m_params.Count; }
        }

        public CyParam this[string name]
        {
            get
            {
                CyParam p;
                TryGetParam(name, out p);
                return p;
            }
        }

        public bool TryGetParam(string name, out CyParam param)
        {
            foreach (CyParam p in m_params)
            {
                if (string.Equals(p.CanonicalName, name, StringComparison.OrdinalIgnoreCase))
                {
                    param = p;
                    return true;
                }
            }
            param = null;
            return false;
        }

        public bool ContainsParam(string name)
        {
            CyParam p;
            return TryGetParam(name, out p);
        }

        /// <summary>
        /// Adds the parameter, or replaces the one of the same name.
        /// </summary>
        public CyErr Add(CyParam param)
        {
            if (param == null || string.IsNullOrEmpty(param.CanonicalName)) return new CyErr("A parameter needs a name.");
            CyParam existing;
            if (TryGetParam(param.CanonicalName, out existing)) m_params[m_params.IndexOf(existing)] = param;
            else m_params.Add(param);
            return CyErr.Ok;
        }

        public bool Remove(string name)
        {
            CyParam p;
            if (!TryGetParam(name, out p)) return false;
            m_params.Remove(p);
            return true;
        }

        public void ClearParams()
        {
            m_params.Clear();
        }

        /// <summary>
        /// The value of a parameter (null when there is none); one not evaluated yet comes as its expression, which the
        /// evaluator evaluates where it is named. Each lookup gives a new item: the evaluator works in place on what it
        /// is given, so handing out the parameter's own value let `$P < 10` make P true.
        /// </summary>
        public CyExprItem Lookup(string name)
        {
            CyParam p;
            if (!TryGetParam(name, out p)) return null;
            if (p.Value != null)
            {
                CyExprItem value = new CyExprItem(p.Value.ValueType, p.Expression ?? string.Empty);
                value.SetValue(p.Value.GetValueAsObject());
                return value;
            }
            CyExprType type = p.Definition == null ? null : p.Definition.ExprType;
            return new CyExprItem(type, p.Expression ?? string.Empty, type != null && type.IsStringType);
        }

        /// <summary>
        /// Whether a parameter uses the name (the names are HDL names of the document).
        /// </summary>
        public bool IsNameInUse(string name, out CyErr err)
        {
            if (ContainsParam(name))
            {
                err = new CyErr("The name '{0}' is already in use as a parameter name.", name);
                return true;
            }
            err = CyErr.Ok;
            return false;
        }

        /// <summary>
        /// Takes the values a tuner gave for the parameters the definitions know.
        /// </summary>
        public void Import(CyTunerParams_v1 values, CyParamDefSet defs, string instName)
        {
            ZalroVio.SuppressUnused(instName);
            foreach (CyParamDef def in defs.ParamDefs)
            {
                if (values.ParamExists(def.CanonicalName))
                {
                    Add(new CyParam(def, values.GetParameter(def.CanonicalName)));
                }
            }
        }

        /// <summary>
        /// Gives each parameter its definition and evaluates the set: formal parameters in the
        /// formal context, the others in the local one.
        /// </summary>
        public void EvaluateParams(ICyExprContext localContext, ICyExprContext formalContext, CyParamDefSet defs, CyInstBindContext bindContext)
        {
            EvaluateParams(localContext, formalContext, defs, bindContext, null, bindContext);
        }

        public void EvaluateParams(ICyExprContext localContext, ICyExprContext formalContext, CyParamDefSet defs,
            CyInstBindContext bindContext, CyInstCustomizerProvider customizerProvider, CyInstBindContext typeContext)
        {
            ZalroVio.SuppressUnused(customizerProvider);
            CyExprTypeMgr typeMgr = typeContext != null ? typeContext.AggTypeMgr
                : (defs != null && defs.Document != null && defs.Document.Project != null ? defs.Document.Project.AggTypeMgr : null);
            if (typeMgr == null) typeMgr = new CyExprTypeMgr(string.Empty);
            ICyExprEval eval = CyExprEval.Create(typeMgr);
            ZalroVio.SuppressUnused(bindContext);
            // Twice: a value or validator naming a parameter evaluated after it (INSTANCE_NAME's
            // validator names CY_INSTANCE_SHORT_NAME, which follows from INSTANCE_NAME) sees it
            // as the current expressions give it, not as it was.
            for (int pass = 0; pass < 2; pass++)
            foreach (CyParam p in m_params)
            {
                if (defs != null && defs.ContainsParamDef(p.CanonicalName)) p.pvt_SetDefinition(defs[p.CanonicalName]);
                p.Evaluate(eval, p.IsFormal ? formalContext : localContext, localContext);
            }
        }
    }
}
