/*
 * Checks one design rule on a symbol: its catalog visibility expression must evaluate as a boolean
 * without error. Check needs the symbol to have a notice set and does nothing without one.
 * Otherwise it first purges the notices filed under this checker's agent, so repeated checks
 * replace old results rather than adding to them. A failure is passed to
 * sdb.ErrorInDocPropExpression with the agent, the property's display name, the file location and
 * the evaluator's error message. Dispose purges the agent's notices one last time.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The design rule checks of a symbol: its catalog visibility expression must evaluate. The
    /// checker owns the agent of the notices it raises, so Check and Dispose remove only those.
    /// </summary>
    internal class CySymbolDRC : IDisposable
    {
        private readonly CySymbol m_symbol;
        /// <summary>
        /// This object has no other job than to serve as an identity. Notices are filed under it,
        /// and Purge is given it to select them.
        /// </summary>
        private readonly object m_agent = new object();
        private ICyExprEval m_exprEval;

        public CySymbolDRC(CySymbol symbol)
        {
            m_symbol = symbol;
        }

        public void Check()
        {
            if (m_symbol.NoticeSet == null)
            {
                return;
            }
            m_symbol.NoticeSet.Purge(null, m_agent, null);
            if (m_exprEval == null)
            {
                // The evaluator is built on the first Check that gets this far and is reused by
                // later checks.
                m_exprEval = CyExprEval.Create(new CyExprTypeMgr(""));
            }
            ICyExprContext exprContext = new CyCatalogExpressionChain(new CySymExprEvalBindContext(m_symbol), "");
            // A null expression is evaluated as the empty string rather than skipped.
            CyExprItem item = m_exprEval.Evaluate(m_exprEval.TypeMgr.BoolType, m_symbol.CatalogVisibilityExpression ?? "", exprContext);
            if (item.ValueType.IsErrorType)
            {
                ICyDocProp docProp = m_symbol.DocProps.Lookup(CySymbol.CatalogVisibilityExpressionKey);
                // When the property has no DocProps entry, the raw key names it in the notice.
                string docPropName = docProp != null ? docProp.DisplayName : CySymbol.CatalogVisibilityExpressionKey;
                sdb.ErrorInDocPropExpression(m_symbol.NoticeSet, CySsModel.GetProjectId(m_symbol), m_agent,
                    new CyDocLoc[] { new CyDocLoc(m_symbol.FileName) }, docPropName, m_symbol.FileName,
                    item.GetValueAsError().Message);
            }
        }

        public void Dispose()
        {
            if (m_symbol.NoticeSet != null)
            {
                m_symbol.NoticeSet.Purge(null, m_agent, null);
            }
        }
    }
}
