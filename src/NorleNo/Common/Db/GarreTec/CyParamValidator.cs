/*
 * Holds one check: a predicate expression, the message shown when it fails, and its severity.
 * Check evaluates the predicate with the caller's evaluator and context and returns either null or
 * the message. The copy constructor and Clone copy the three fields one by one.
 */
using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A check of a parameter: a boolean expression that must hold, the message shown when it
    /// does not, and how severe that is.
    /// </summary>
    [Guid("A7E24C19-5B3D-4F86-9C10-2E8B6D4F7A35")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyParamValidator : ICyCloneable<CyParamValidator>
    {
        private string m_predicate;
        private string m_failureMessage;
        private CyParamValidatorType m_failureType;

        public CyParamValidator(string predicate, string failureMessage, CyParamValidatorType failureType)
        {
            m_predicate = predicate;
            m_failureMessage = failureMessage;
            m_failureType = failureType;
        }

        public CyParamValidator(CyParamValidator src)
            : this(src.m_predicate, src.m_failureMessage, src.m_failureType)
        {
        }

        protected CyParamValidator(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public string Predicate { get { return m_predicate; } set { m_predicate = value; } }
        public string FailureMessage { get { return m_failureMessage; } set { m_failureMessage = value; } }
        public CyParamValidatorType FailureType { get { return m_failureType; } set { m_failureType = value; } }

        public CyParamValidator Clone()
        {
            return new CyParamValidator(m_predicate, m_failureMessage, m_failureType);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public static string GetDisplayString(CyParamValidatorType type)
        {
            // Aliases share values with the main names, so Error maps to "Error". INFO and any
            // value not listed map to "Info".
            switch (type)
            {
                case CyParamValidatorType.ERROR: return "Error";
                case CyParamValidatorType.DRC_ERROR: return "DRC Error";
                case CyParamValidatorType.WARNING: return "Warning";
                default: return "Info";
            }
        }

        /// <summary>
        /// Evaluates the check in the context: null when it holds, else the message
        /// (interpolated).
        /// </summary>
        public string Check(ICyExprEval eval, ICyExprContext context)
        {
            CyExprItem result = eval.Evaluate(m_predicate, context);
            bool ok;
            try
            {
                // A null result, an error-typed result, or a value that throws when read as a
                // boolean all count as a failed check.
                ok = result != null && !result.ValueType.IsErrorType && result.GetValueAsBool();
            }
            catch (Exception)
            {
                ok = false;
            }
            if (ok) return null;
            CyErr err;
            // The message may contain expressions, which are interpolated in the same context; a
            // null message is treated as empty.
            string msg = eval.Interpolate(m_failureMessage ?? string.Empty, context, out err);
            // When interpolation reports an error, the raw message is returned instead.
            return err.IsOk ? msg : m_failureMessage;
        }
    }
}
