namespace NorleNo.Extensions.Gde
{
    using NorleNo.Extensions.Common;

    /// <summary>
    /// Enumerations that are specific to the Device Editor
    /// </summary>
    public enum CyCompDevParamEditorMode { NONE, DEFAULT, COMPLETE }
}
