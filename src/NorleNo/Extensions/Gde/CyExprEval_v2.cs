/*
 * Second version of expression function lookup: the returned delegate also receives creator
 * arguments exposing the instance query, besides the calling arguments and converter.
 */
namespace NorleNo.Extensions.Gde
{
    public delegate object CyExprEvalFuncEx(string exprFuncName,
        object[] callingArgs,
        ICyExprEvalArgs_v2 creatorArgs,
        ICyExprTypeConverter typeConverter);

    public interface ICyExprEvalArgs_v2
    {
        ICyInstQuery_v1 InstQuery { get; }
    }

    public interface ICyExprEval_v2
    {
        CyExprEvalFuncEx GetFunction(string exprFuncName);
    }
}
