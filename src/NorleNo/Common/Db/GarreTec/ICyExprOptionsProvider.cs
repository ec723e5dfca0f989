using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Offers the names, functions and enum items an expression of a type may use, for
    /// completion in expression editors.
    /// </summary>
    public interface ICyExprOptionsProvider
    {
        Dictionary<string, CyExprOption> GetExprOptions(CyExprTypeMgr mgr, CyExprType typeToGetOptionsFor);
    }
}
