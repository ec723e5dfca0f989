using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A function that expressions can call in a context chain link (see CyFunction).
    /// </summary>
    public interface ICyFunction
    {
        string Name { get; }
        CyExprOption Option { get; }
        CyExprItem CallFunction(CyExprTypeMgr typeMgr, params CyExprItem[] args);
    }
}
