namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// The five styles a shape keeps, in the order of the arrays given to CyShape.SetAllStyles
    /// and made by CyShape.MakeStyleArray.
    /// </summary>
    public enum CyStyleType
    {
        Active = 0,
        Disabled = 1,
        Editing = 2,
        Normal = 3,
        Selected = 4
    }
}
