/*
 * Narrow access that sets one parameter's expression by name and rebinds.
 */
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyRestrictedParamAccess
    {
        void SetParamExprAndRebind(string paramName, string expr);
    }
}
