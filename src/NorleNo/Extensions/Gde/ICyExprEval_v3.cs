/*
 * Extends the version 2 lookup with a listing of custom function data.
 */
namespace NorleNo.Extensions.Gde
{
    using System.Collections.Generic;

    public interface ICyExprEval_v3 : ICyExprEval_v2
    {
        IEnumerable<CyExprEvalCustomFunctionData> GetCustomFunctionData();
    }
}
