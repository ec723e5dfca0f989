using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Transport
{
    /// <summary>
    /// Should only ever be handed out by the providing channel. The statusChanged event may or may not be executed on
    /// the GUI thread, so take caution if using it as such
    /// </summary>
    public interface ICyProgrammer
    {
        /// <summary>
        /// cb receives the final CyErr of the run. The returned CyErr only reports whether Start
        /// itself succeeded.
        /// </summary>
        CyErr Start(ICyUsableTarget device, string file, CyProgrammingDoneCallback cb);

        /// <summary>
        /// Stops a run started by Start.
        /// </summary>
        CyErr Abort();

        /// <summary>
        /// Called whenever the current progress towards done (IsProgramming == false) has increased. Handlers for this
        /// event pass a CyProgramStatusEventArgs structure with Min and Max properties
        /// </summary>
        event EventHandler<CyProgramStatusEventArgs> StatusChanged;

        /// <summary>
        /// Represents the min value of the status
        /// </summary>
        int MinProgress { get; }

        /// <summary>
        /// Represents the max value of the status
        /// </summary>
        int MaxProgress { get; }

        /// <summary>
        /// Returns true if the programmer is currently programming, false otherwise
        /// </summary>
        bool IsProgramming { get; }
    }
}
