using System.Windows.Forms;
using NorleNo.Extensions.Common;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The parameter editor of an instance as the design editor sees it: the customizer's
    /// editor, whether it is shown, and its Apply and Datasheet buttons.
    /// </summary>
    public interface ICyExtendedParamEditor : ICyParamEditor
    {
        bool Visible { get; }
        MethodInvoker ApplyButtonPressedDelegate { get; set; }
        MethodInvoker ViewDataSheetPressedDelegate { get; set; }
        void ParamDataChanged(bool anyDataDiffFromOriginal);
    }
}
