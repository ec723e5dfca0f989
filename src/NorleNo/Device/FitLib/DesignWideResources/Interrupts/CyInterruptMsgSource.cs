namespace NorleNo.Device.FitLib.DesignWideResources.Interrupts
{
    /// <summary>What part of an interrupt's settings a notice is about.</summary>
    public enum CyInterruptMsgSource
    {
        PRIORITY,
        VECTOR,
        OTHER,
    }
}
