using System;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A named document property (title, author, catalog placement...) shown in the property
    /// grid and usable in expressions.
    /// </summary>
    [Guid("71E3B5C9-0A2D-4F68-B4E1-9C6D2A8F5B37")]
    [CyTypeMapper]
    public interface ICyDocProp
    {
        string Name { get; }
        string DisplayName { get; set; }
        string Description { get; }
        string Catagory { get; }
        bool ReadOnly { get; }
        object Value { get; set; }
        object ExpressionValue { get; }
        CyPropValidator Validator { get; set; }
        UITypeEditor TypeEditor { get; }
        CyExprType GetExpressionType(CyExprTypeMgr mgr);
        ICyDocProp Clone();
        event EventHandler PropertyChanged;
        event EventHandler PropertyChanging;
        event EventHandler ValidatorChanged;
    }
}
