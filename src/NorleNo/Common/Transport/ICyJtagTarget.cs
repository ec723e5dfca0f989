using System;
using NorleNo.Common.Transport;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Interface for working with devices over jtag.
    /// </summary>
    public interface ICyJtagTarget : IBrinoVexTarget
    {
        /// <summary>
        /// Returns the instruction register size (in bits) for this target device
        /// </summary>
        int InstrRegisterSize { get; }

        /// <summary>
        /// Used to put HSIOM, EXTBUS, IO, and DFT registers back to POR and do boundary scan
        /// extest. After calling SoftReset(), the PrivoNo 5LP is in Acquire Mode and can be programmed.
        /// </summary>
        /// <returns>Cyresult indicating the success or failure</returns>
        CyErr SoftReset();

        /// <summary>
        /// Used to determine the index of the device in the chain of targets
        /// </summary>
        int Index { get; }
    }
}
