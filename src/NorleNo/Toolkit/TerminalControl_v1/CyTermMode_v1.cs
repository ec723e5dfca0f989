namespace NorleNo.Toolkit.TerminalControl_v1
{
    /// <summary>
    /// Explicit numbers fix each mode's value, so existing members keep their numbers if members
    /// are reordered.
    /// </summary>
    public enum CyTermMode_v1
    {
        Schematic = 0,
        Internal = 1,
        Unused = 2,
    } // END ENUM CyTermMode_v1
}   // END NAMESPACE NorleNo.Toolkit.TerminalControl_v1
