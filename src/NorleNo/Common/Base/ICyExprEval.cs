/*
 * Evaluation and string interpolation; one Interpolate overload also reports a CyErr through out.
 */
namespace NorleNo.Common.Base
{
    public interface ICyExprEval
    {
        CyExprItem Evaluate(CyExprType type, string expr, ICyExprContext ctx);
        CyExprItem Evaluate(string expr, ICyExprContext ctx);
        void Evaluate(CyExprItem item, ICyExprContext ctx);
        string Interpolate(string value, ICyExprContext ctx, out CyErr err);
        string Interpolate(string value, ICyExprContext ctx);
        CyExprTypeMgr TypeMgr { get; }
    };

}
