using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Programmer interface for a specified target
    /// </summary>
    public interface ICyProgrammer
    {
        /// <summary>
        /// Returns the minimum progress value
        /// </summary>
        int MinProgress { get; }

        /// <summary>
        /// Returns the maximum progress value
        /// </summary>
        int MaxProgress { get; }

        /// <summary>
        /// Returns if the programmer is still programming
        /// </summary>
        bool IsProgramming { get; }

        /// <summary>
        /// Raised as programming progresses; pair it with MinProgress and MaxProgress to scale the
        /// progress shown.
        /// </summary>
        event EventHandler<CyProgramStatusEventArgs> StatusChanged;

        /// <summary>
        /// Start programming.
        /// </summary>
        /// <param name="device">The device to program.</param>
        /// <param name="file">File path to the hex file.</param>
        /// <param name="cb">Callback that will be executed when programming is done.
        /// This is always executed, even in the applying or error case.
        /// </param>
        /// <returns>CyErr to indicate success or error</returns>
        CyErr Start(ICyUsableTarget device, string file, CyProgrammingDoneCallback cb);

        /// <summary>
        /// Abort an in-progress operation. This will not execute the Start method's
        /// callback.
        /// </summary>
        CyErr Abort();
    }
}
