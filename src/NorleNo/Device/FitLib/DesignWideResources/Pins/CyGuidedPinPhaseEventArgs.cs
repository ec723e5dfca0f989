using System;

namespace NorleNo.Device.FitLib.DesignWideResources.Pins
{
    /// <summary>
    /// Event args to indicate which guided routing phase is currently in progress
    /// </summary>
    public class CyGuidedPinPhaseEventArgs : EventArgs
    {
        /// <summary>
        /// Phase and flag are fixed at construction, so a handler sees the same values however many
        /// listeners run.
        /// </summary>
        public readonly CyGuidedPinPhase Phase;
        public readonly bool IsCallback;

        public CyGuidedPinPhaseEventArgs(CyGuidedPinPhase phase, bool isCallback)
        {
            Phase = phase;
            IsCallback = isCallback;
        }
    }
}
