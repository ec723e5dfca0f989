/*
 * Two delegate types for editor factories: one builds an extended parameter editor from an edited
 * instance and a control, the other builds a tabbed editor from the instance alone.
 */
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    #region Delegates
    public delegate ICyExtendedParamEditor CyGetParamEditorDelegate(ICyInstEdit_v1 editObj, ICyParamEditingControl control);
    public delegate ICyExtendedTabbedParamEditor CyGetTabbedParamEditorDelegate(ICyInstEdit_v1 editObj);
    #endregion
}
