/*
 * Lookup may return a different context through newCtx for names resolved in another scope.
 */
using System.Linq;

namespace NorleNo.Common.Base
{
    public interface ICyExprContext
    {
        CyExprItem Lookup(string name, CyExprTypeMgr typeMgr, out ICyExprContext newCtx);
        CyExprItem CallFunction(string name, CyExprTypeMgr typeMgr, params CyExprItem[] args);
        string GetEnumName(string enumType, int enumValue);
    }
}
