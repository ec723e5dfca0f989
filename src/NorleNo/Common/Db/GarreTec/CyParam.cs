using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A parameter of an instance (or of a document): its definition's name and type, its
    /// expression, and, once evaluated, its value with the messages of the definition's
    /// validators.
    /// </summary>
    [Guid("3B9F6E21-8C4A-4D17-A5E3-6F1D2B8C9E40")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyParam
    {
        private string m_name;
        private string m_expression;
        private CyParamDef m_def;

        [CyNonSerializable]
        private CyExprItem m_value;
        [CyNonSerializable]
        private List<string> m_errors = new List<string>();
        [CyNonSerializable]
        private List<string> m_warnings = new List<string>();
        [CyNonSerializable]
        private List<string> m_infos = new List<string>();

        public CyParam(CyParamDef def, string expression)
        {
            m_def = def;
            m_name = def == null ? null : def.CanonicalName;
            m_expression = expression;
        }

        public CyParam(string name, string expression)
        {
            m_name = name;
            m_expression = expression;
        }

        protected CyParam(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyParam(CyParam src)
        {
            m_name = src.m_name;
            m_expression = src.m_expression;
            m_def = src.m_def;
            // The copy keeps the last evaluation's value and messages: an instance's undo copy is
            // put back evaluated as it was.
            m_value = src.m_value;
            m_errors = new List<string>(src.m_errors);
            m_warnings = new List<string>(src.m_warnings);
            m_infos = new List<string>(src.m_infos);
        }

        /// <summary>
        /// A copy of the parameter added to the set.
        /// </summary>
        public CyParam DeepCopy(CyParamSet set)
        {
            CyParam copy = new CyParam(this);
            set.Add(copy);
            return copy;
        }

        [CyOnDeserializationFixupV2]
        [CyOnDeserializationFixup]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void ParamDeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            m_errors = new List<string>();
            m_warnings = new List<string>();
            m_infos = new List<string>();
        }

        /// <summary>
        /// Adds a parameter of the definition with the expression to the set.
        /// </summary>
        public static CyErr Create(CyParamSet set, CyParamDef def, string expression)
        {
            return set.Add(new CyParam(def, expression));
        }

        #region Definition
        public CyParamDef Definition
        {
            get { return m_def; }
        }

        internal void pvt_SetDefinition(CyParamDef def)
        {
            m_def = def;
            if (def != null) m_name = def.CanonicalName;
        }

        public string CanonicalName
        {
            get { return m_name; }
        }

        public string DisplayName
        {
            get { return m_def == null || string.IsNullOrEmpty(m_def.DisplayName) ? m_name : m_def.DisplayName; }
        }

        public string Description
        {
            get { return m_def == null ? string.Empty : m_def.Description; }
        }

        public bool IsFormal
        {
            get { return m_def != null && m_def.IsFormal; }
        }
        #endregion

        #region Expression and value
        public string Expression
        {
            get { return m_expression; }
            set
            {
                m_expression = value;
                m_value = null;
            }
        }

        /// <summary>
        /// Sets the parameter from text typed by the user.
        /// </summary>
        public void SetStringValue(string value)
        {
            Expression = value;
        }

        /// <summary>
        /// The value found by the last evaluation (null before the first).
        /// </summary>
        public CyExprItem Value
        {
            get { return m_value; }
        }

        public CyExprType ValueType
        {
            get { return m_value == null ? null : m_value.ValueType; }
        }

        public object ValueAsObject
        {
            get { return m_value == null ? null : m_value.GetValueAsObject(); }
        }

        public string ValueAsString
        {
            get
            {
                if (m_value == null) return m_expression;
                try
                {
                    return m_value.GetValueAsString();
                }
                catch (Exception)
                {
                    return m_expression;
                }
            }
        }

        /// <summary>Gets the value as a bool (false when the parameter has no value).</summary>
        public bool ValueAsBool
        {
            get { return m_value != null && m_value.GetValueAsBool(); }
        }

        public int ValueAsInt
        {
            get { return m_value == null ? 0 : m_value.GetValueAsInt(); }
        }

        /// <summary>
        /// Evaluates the expression and runs the validators in the context.
        /// </summary>
        public void Evaluate(ICyExprEval eval, ICyExprContext context)
        {
            Evaluate(eval, context, context);
        }

        /// <summary>
        /// Evaluates the expression in the context and runs the validators in the validation
        /// context (which sees the other parameters, as a formal's validator may name a local).
        /// </summary>
        public void Evaluate(ICyExprEval eval, ICyExprContext context, ICyExprContext validationContext)
        {
            m_errors.Clear();
            m_warnings.Clear();
            m_infos.Clear();
            CyExprType type = m_def == null ? null : m_def.ExprType;
            bool interpolate = type != null && type.IsStringType;
            CyExprItem item = type == null
                ? new CyExprItem(null, m_expression ?? string.Empty)
                : new CyExprItem(type, m_expression ?? string.Empty, interpolate);
            try
            {
                if (type == null) item = eval.Evaluate(m_expression ?? string.Empty, context);
                else if (interpolate)
                {
                    // A string is its text with the `=...` parts evaluated.
                    CyErr err;
                    string text = eval.Interpolate(m_expression ?? string.Empty, context, out err);
                    item.SetValue(err.IsOk ? text : err);
                }
                else eval.Evaluate(item, context);
                m_value = item;
                if (m_value != null && m_value.ValueType != null && m_value.ValueType.IsErrorType)
                {
                    m_errors.Add(m_value.GetValueAsError().Message);
                }
            }
            catch (Exception e)
            {
                m_value = null;
                m_errors.Add(e.Message);
            }
            if (m_def != null && m_errors.Count == 0)
            {
                foreach (CyParamValidator validator in m_def.Validators)
                {
                    string msg = validator.Check(eval, validationContext);
                    if (msg == null) continue;
                    switch (validator.FailureType)
                    {
                        case CyParamValidatorType.ERROR:
                        case CyParamValidatorType.DRC_ERROR: m_errors.Add(msg); break;
                        case CyParamValidatorType.WARNING: m_warnings.Add(msg); break;
                        default: m_infos.Add(msg); break;
                    }
                }
            }
        }
        #endregion

        #region Messages
        /// <summary>Messages added by a customizer's validation (ICyInstValidate_v1).</summary>
        public void pvt_AddError(string[] messages) { m_errors.AddRange(messages); }
        public void pvt_AddWarning(string[] messages) { m_warnings.AddRange(messages); }
        public void pvt_AddInfo(string[] messages) { m_infos.AddRange(messages); }

        public IEnumerable<string> Errors { get { return m_errors; } }
        public int ErrorCount { get { return m_errors.Count; } }
        public IEnumerable<string> Warnings { get { return m_warnings; } }
        public int WarningCount { get { return m_warnings.Count; } }
        public IEnumerable<string> Infos { get { return m_infos; } }
        public int InfoCount { get { return m_infos.Count; } }

        public bool IsInErrorState
        {
            get { return m_errors.Count > 0; }
        }
        #endregion

        #region Text forms
        /// <summary>
        /// The value as Verilog text: strings quoted, booleans 1/0, enumerations and numbers as
        /// decimal.
        /// </summary>
        public static string GetVerilogValue(CyExprItem value, CyExprTypeMgr typeMgr)
        {
            ZalroVio.SuppressUnused(typeMgr);
            if (value == null) return "0";
            CyExprType type = value.ValueType ?? value.ExprType;
            if (type == null) return value.Expression;
            if (type.IsStringType) return "\"" + value.GetValueAsString().Replace("\"", "\\\"") + "\"";
            if (type.IsBoolType) return value.GetValueAsBool() ? "1" : "0";
            if (type.IsFloatType) return value.GetValueAsFloat().ToString(CultureInfo.InvariantCulture);
            if (type.IsEnumType) return value.GetValueAsInt().ToString(CultureInfo.InvariantCulture);
            return value.GetValueAsInt().ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The default value of a definition as Verilog text.
        /// </summary>
        public static string GetVerilogValue(CyParamDef def, CyExprTypeMgr typeMgr)
        {
            CyExprItem item = new CyExprItem(def.ExprType, def.DefaultExpr ?? string.Empty, def.ExprType != null && def.ExprType.IsStringType);
            try
            {
                CyExprEval.Create(typeMgr).Evaluate(item, new CyEmptyExprContext());
            }
            catch (Exception)
            {
                return def.DefaultExpr;
            }
            return GetVerilogValue(item, typeMgr);
        }

        /// <summary>
        /// The value as written to a control file: the text of the value.
        /// </summary>
        public static string GetControlFileValue(CyParam param, CyExprTypeMgr typeMgr)
        {
            ZalroVio.SuppressUnused(typeMgr);
            return param.ValueAsString ?? string.Empty;
        }

        /// <summary>
        /// String defaults of old files were quoted: "abc" becomes abc.
        /// </summary>
        public static string MigrateStringParam(string expression)
        {
            if (expression != null && expression.Length >= 2 && expression.StartsWith("\"") && expression.EndsWith("\""))
            {
                return expression.Substring(1, expression.Length - 2).Replace("\\\"", "\"");
            }
            return expression;
        }
        #endregion

        public override string ToString()
        {
            return m_name + " = " + m_expression;
        }
    }

    /// <summary>
    /// An expression context with nothing to look up (for constant expressions).
    /// </summary>
    internal class CyEmptyExprContext : ICyExprContext
    {
        public CyExprItem Lookup(string name, CyExprTypeMgr typeMgr, out ICyExprContext newCtx)
        {
            newCtx = this;
            return null;
        }

        public string GetEnumName(string enumType, int enumValue)
        {
            return null;
        }

        public CyExprItem CallFunction(string name, CyExprTypeMgr typeMgr, params CyExprItem[] args)
        {
            return null;
        }
    }
}
