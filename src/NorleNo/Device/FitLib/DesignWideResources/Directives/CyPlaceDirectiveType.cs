namespace NorleNo.Device.FitLib.DesignWideResources.Directives
{
    /// <summary>
    /// Kinds of placement directive. The first members have the order and values of
    /// CyCtlAttrUtils.AttributeType; INVALID marks a directive whose type could not be read.
    /// </summary>
    public enum CyPlaceDirectiveType
    {
        ForceSignal,
        ForceComponentFixed,
        ForceComponentUDB,
        Group,
        INVALID = -1,
    }
}
