using System.IO;
using System.Text;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Creates expression evaluators.
    /// </summary>
    public static class CyExprEval
    {
        public static ICyExprEval Create(CyExprTypeMgr typeMgr)
        {
            return new CyExprEvalOld(typeMgr);
        }

        public static ICyExprEval CreateV2(CyExprTypeMgr typeMgr)
        {
            return new CyExprEvalOld(typeMgr);
        }
    }

    /// <summary>
    /// The evaluator built on the generated parser CyExprEvalInternal. Besides whole expressions
    /// it interpolates text: each "`=expr`" in it is replaced by the value of expr as a string.
    /// </summary>
    public class CyExprEvalOld : ICyExprEval
    {
        readonly CyExprTypeMgr m_typeMgr;
        readonly CyExprEvalInternal m_parser;

        public CyExprEvalOld(CyExprTypeMgr typeMgr)
            : this(typeMgr, 0)
        {
        }

        /// <param name="depth">how deep this evaluation is nested in evaluations of named values</param>
        public CyExprEvalOld(CyExprTypeMgr typeMgr, int depth)
        {
            m_typeMgr = typeMgr;
            CyExprLexer lexer = new CyExprLexer(new StringReader(string.Empty));
            m_parser = new CyExprEvalInternal(typeMgr, lexer, lexer.getInputState(), depth);
        }

        public CyExprTypeMgr TypeMgr
        {
            get { return m_typeMgr; }
        }

        public CyExprItem Evaluate(CyExprType type, string expr, ICyExprContext ctx)
        {
            return m_parser.Evaluate(type, expr, ctx);
        }

        public CyExprItem Evaluate(string expr, ICyExprContext ctx)
        {
            return m_parser.Evaluate(expr, ctx);
        }

        public void Evaluate(CyExprItem item, ICyExprContext ctx)
        {
            m_parser.Evaluate(item, ctx);
        }

        public string Interpolate(string value, ICyExprContext ctx)
        {
            CyErr err;
            return Interpolate(value, ctx, out err);
        }

        /// <summary>
        /// Text outside the "`=...`" parts is kept as it is. A part that fails to evaluate is left
        /// in the result unchanged and err reports the first failure.
        /// </summary>
        public string Interpolate(string value, ICyExprContext ctx, out CyErr err)
        {
            err = CyErr.Ok;
            if (string.IsNullOrEmpty(value)) {
                return value;
            }
            StringBuilder sb = new StringBuilder(value.Length);
            int pos = 0;
            while (pos < value.Length) {
                int start = value.IndexOf("`=", pos, System.StringComparison.Ordinal);
                if (start < 0) {
                    break;
                }
                int end = FindClosingQuote(value, start + 2);
                if (end < 0) {
                    err = new CyErr("Missing closing '`' after offset {0} in \"{1}\".", start, value);
                    break;
                }
                sb.Append(value, pos, start - pos);
                CyExprItem item = Evaluate(value.Substring(start + 2, end - start - 2), ctx);
                if (item.ValueType.IsErrorType) {
                    if (err.IsOk) {
                        err = item.GetValueAsError();
                    }
                    sb.Append(value, start, end + 1 - start);
                }
                else {
                    sb.Append(item.GetValueAsString());
                }
                pos = end + 1;
            }
            sb.Append(value, pos, value.Length - pos);
            return sb.ToString();
        }

        /// <summary>The index of the '`' ending an expression part; backquotes in string literals don't count.</summary>
        static int FindClosingQuote(string value, int from)
        {
            bool inString = false;
            for (int i = from; i < value.Length; i++) {
                char c = value[i];
                if (inString) {
                    if (c == '\\') i++;
                    else if (c == '"') inString = false;
                }
                else if (c == '"') inString = true;
                else if (c == '`') return i;
            }
            return -1;
        }
    }
}
