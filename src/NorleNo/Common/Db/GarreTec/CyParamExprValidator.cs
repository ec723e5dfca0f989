/*
 * Evaluates the visible, read-only and display-on-hover boolean expressions of parameter
 * definitions against an instance's local expression context. The static CalculateBoolExpr and
 * Validate work on their own: the first evaluates one expression with a fallback, and the second
 * evaluates all three expressions of every definition and gathers the failures into one error. An
 * instance instead keeps a definition set, a bind context and an evaluator, and answers
 * per-parameter queries from three caches. UpdateContext must supply the local context before any
 * query, and it empties the caches so answers from a previous context are not reused.
 */
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec {
    /// <summary>
    /// This class combines expression validation with computation
    /// of three boolean parameter properties: visible, readonly, and
    /// display on hover.
    /// </summary>
    public class CyParamExprValidator {
        /// <summary>
        /// These fallbacks apply when an expression evaluates to an error type, so a broken
        /// expression leaves a parameter hidden, read-only and not shown on hover.
        /// </summary>
        public const bool DEFAULT_ISVISIBLE = false;
        public const bool DEFAULT_ISREADONLY = true;
        public const bool DEFAULT_ISDISPLAYONHOVER = false;

        readonly CyParamDefSet m_defSet;
        readonly CyInstBindContext m_bindContext;
        readonly ICyExprEval m_eval;
        /// <summary>
        /// The constructor does not set this, so it stays null until UpdateContext supplies it.
        /// </summary>
        ICyExprContext m_localCtx;

        /// <summary>
        /// Keyed by parameter name, these hold results computed against the current m_localCtx, and
        /// all three are cleared together whenever the context changes.
        /// </summary>
        System.Collections.Generic.Dictionary<string, bool> m_visibleCache;
        System.Collections.Generic.Dictionary<string, bool> m_readonlyCache;
        System.Collections.Generic.Dictionary<string, bool> m_displayOnHoverCache;

        /// <summary>
        /// Evaluates a boolean expression in the local context of an instance.
        /// Returns the default value if the expression cannot be evaluated.
        /// </summary>
        /// <param name="overrideSet">In flash programming, parameters may be overridden with a member of the bundle. This allows context to work with the overridden member.</param>
        public static bool CalculateBoolExpr(string expr, CyInst inst, CyInstBindContext bindContext, bool defaultValue, CyParamSet overrideSet = null) {
            // A new local context and evaluator are built on every call, so nothing is cached
            // between calls, unlike the instance queries below.
            ICyExprContext localCtx = inst.CreateLocalContext(bindContext, overrideSet);
            ICyExprEval eval = CyExprEval.CreateV2(bindContext.AggTypeMgr);
            CyExprItem arg = eval.Evaluate(bindContext.AggTypeMgr.BoolType, expr, localCtx);
            // Any error-typed result yields defaultValue instead of surfacing the error to the
            // caller.
            return arg.ValueType.IsErrorType ? defaultValue : arg.GetValueAsBool();
        }

        /// <summary>
        /// All three expressions of every definition are evaluated even after a failure, so one
        /// call reports every malformed expression, each as a line like "Parameter X: Malformed
        /// Visible expression (...). message".
        /// </summary>
        public static CyErr Validate(
            CyParamDefSet defSet, 
            CyInstBindContext bindContext, 
            ICyExprContext localCtx) {
            CyErr err;
            StringBuilder sb = new StringBuilder();
            ICyExprEval eval = CyExprEval.CreateV2(bindContext.AggTypeMgr);
            CyExprItem vt;
            foreach (var pd in defSet.ParamDefs) {
                vt = eval.Evaluate(bindContext.AggTypeMgr.BoolType, pd.IsVisibleExpr, localCtx);
                if (vt.ValueType.IsErrorType) {
                    err = vt.GetValueAsError();
                    sb.Append("Parameter ").Append(pd.CanonicalName);
                    sb.Append(": Malformed Visible expression (").Append(pd.IsVisibleExpr).Append("). ");
                    sb.AppendLine(err.Message);
                }
                vt = eval.Evaluate(bindContext.AggTypeMgr.BoolType, pd.IsReadOnlyExpr, localCtx);
                if (vt.ValueType.IsErrorType) {
                    err = vt.GetValueAsError();
                    sb.Append("Parameter ").Append(pd.CanonicalName);
                    sb.Append(": Malformed Read Only expression (").Append(pd.IsReadOnlyExpr).Append("). ");
                    sb.AppendLine(err.Message);
                }
                vt = eval.Evaluate(bindContext.AggTypeMgr.BoolType, pd.IsDisplayOnHoverExpr, localCtx);
                if (vt.ValueType.IsErrorType) {
                    err = vt.GetValueAsError();
                    sb.Append("Parameter ").Append(pd.CanonicalName);
                    sb.Append(": Malformed Display On Hover expression (").Append(pd.IsDisplayOnHoverExpr);
                    sb.Append("). ").AppendLine(err.Message);
                }
            }
            // Trim drops the final line break, and with no failures the builder is empty, so
            // CyErr.Ok is returned.
            string s = sb.ToString().Trim();
            return string.IsNullOrEmpty(s) ? CyErr.Ok : new CyErr(s);
        }


        #region Constructors

        /// <summary>
        /// A single evaluator is created here and reused for every query made through this
        /// instance.
        /// </summary>
        public CyParamExprValidator(CyParamDefSet defSet, CyInstBindContext bindContext) {
            m_defSet = defSet;
            m_bindContext = bindContext;
            m_eval = CyExprEval.CreateV2(bindContext.AggTypeMgr);

            m_visibleCache = new System.Collections.Generic.Dictionary<string, bool>();
            m_readonlyCache = new System.Collections.Generic.Dictionary<string,bool>();
            m_displayOnHoverCache = new System.Collections.Generic.Dictionary<string,bool>();
        }

        #endregion

        #region Properties

        public ICyExprContext LocalContext {
            get { return m_localCtx; }
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// Clearing is needed because cached values were computed against the old context and could
        /// differ under the new one.
        /// </summary>
        public void UpdateContext(ICyExprContext localContext) {
            m_localCtx = localContext;

            m_visibleCache.Clear();
            m_readonlyCache.Clear();
            m_displayOnHoverCache.Clear();
        }

        public bool IsVisible(string paramName) {
            bool isVisible;
            // On a cache miss the definition is looked up, its expression is evaluated and the
            // result is stored, including the DEFAULT_ISVISIBLE fallback for an error. A failing
            // expression is therefore not evaluated again until the next UpdateContext.
            if (!m_visibleCache.TryGetValue(paramName, out isVisible)) {
                CyParamDef pd = m_defSet[paramName];
                CyExprItem vt = m_eval.Evaluate(m_bindContext.AggTypeMgr.BoolType, pd.IsVisibleExpr, m_localCtx);
                isVisible = vt.ValueType.IsErrorType ? DEFAULT_ISVISIBLE : vt.GetValueAsBool();
                m_visibleCache[paramName] = isVisible;
            }

            return isVisible;
        }

        public bool IsReadonly(string paramName) {
            bool isReadonly;
            // This follows the same pattern as IsVisible, but an error result caches true, so a
            // parameter with a malformed read-only expression is treated as read-only.
            if (!m_readonlyCache.TryGetValue(paramName, out isReadonly)) {
                CyParamDef pd = m_defSet[paramName];
                CyExprItem vt = m_eval.Evaluate(m_bindContext.AggTypeMgr.BoolType, pd.IsReadOnlyExpr, m_localCtx);
                isReadonly = vt.ValueType.IsErrorType ? DEFAULT_ISREADONLY : vt.GetValueAsBool();
                m_readonlyCache[paramName] = isReadonly;
            }

            return isReadonly;
        }

        public bool IsDisplayOnHover(string paramName) {
            bool isDisplayOnHover;
            // This follows the same pattern again, falling back to false for an error result.
            if (!m_displayOnHoverCache.TryGetValue(paramName, out isDisplayOnHover)) {
                CyParamDef pd = m_defSet[paramName];
                CyExprItem vt = m_eval.Evaluate(m_bindContext.AggTypeMgr.BoolType, pd.IsDisplayOnHoverExpr, m_localCtx);
                isDisplayOnHover = vt.ValueType.IsErrorType ? DEFAULT_ISDISPLAYONHOVER : vt.GetValueAsBool();
                m_displayOnHoverCache[paramName] = isDisplayOnHover;
            }

            return isDisplayOnHover;
        }

        #endregion
    }
}
