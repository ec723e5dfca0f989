/*
 * Expression functions are looked up by name, then invoked with arguments and a type converter.
 */
namespace NorleNo.Extensions.Gde
{
    public delegate object CyExprEvalFunc(string exprFuncName, object[] args, ICyExprTypeConverter typeConverter);

    public interface ICyExprEval_v1
    {
        CyExprEvalFunc GetFunction(string exprFuncName);
    }
}
