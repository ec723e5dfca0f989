/*
 * Generic contract that configures a shape from an editor of type T and reports a CyErr.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public interface IValleRixConfigableShape<T>
    {
        CyErr Configure(T shapeEditor);
    }
}
