namespace NorleNo.Common.Debugger
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Represents the hit information of a breakpoint.
    /// 
    /// This class is immutable.
    /// </summary>
    [DebuggerDisplay("HitTimes={HitTimes}, IgnoreCount={IgnoreCount}, BackendTag={BackendTag}")]
    public class CyBreakpointHitInfo
    {

        /// <summary>
        /// The backend tag of the breakpoint.
        /// </summary>
        public readonly System.Object BackendTag;

        /// <summary>
        /// Number of times this breakpoint has been hit.
        /// </summary>
        public readonly uint HitTimes;

        /// <summary>
        /// Number ignored on this breakpoint.
        /// </summary>
        public readonly uint IgnoreCount;

        /// <summary>
        /// Construct a breakpoint (this is immutable).
        /// </summary>       
        /// <param name="backendTag">The backend tag of the breakpoint.</param>
        /// <param name="hitTimes">The number of times this breakpoint has been hit.</param>
        /// <param name="ignoreCount">The number this breapoint can be ignored.</param>
        public CyBreakpointHitInfo(object backendTag, uint hitTimes, uint ignoreCount)
        {
            // Fields are readonly, so these assignments in the constructor are the only place the
            // values are ever set.
            this.BackendTag = backendTag;
            this.IgnoreCount = ignoreCount;
            this.HitTimes = hitTimes;
        }
    }
}
