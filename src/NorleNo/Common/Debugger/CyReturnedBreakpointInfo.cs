namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// This represents returned breakpoint hit information,
    /// which allows for a variable number of breakpoints.
    /// </summary>    
    public class CyReturnedBreakpointInfo
    {
        /// <summary>
        /// An array of breakpoint infor.
        /// </summary>
        public readonly CyBreakpointHitInfo[] BreakpointHitInfo;

        /// <summary>
        /// Construct the array.
        /// </summary>
        /// <param name="bptHitInfo">The array of breakpoints.</param>
        public CyReturnedBreakpointInfo(CyBreakpointHitInfo[] bptHitInfo)
        {
            // Keeps the caller's array rather than a copy, so the readonly field stops
            // reassignment but not changes to the elements.
            this.BreakpointHitInfo = bptHitInfo;
        }
    }
}
