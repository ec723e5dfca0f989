using NorleNo.Extensions.Common;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The parameter editor of an instance as the design editor sees it: the customizer's
    /// editor, and whether it is shown.
    /// </summary>
    public interface ICyExtendedParamEditor : ICyParamEditor
    {
        bool Visible { get; }
    }
}
