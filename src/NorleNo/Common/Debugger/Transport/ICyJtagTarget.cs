namespace NorleNo.Common.Debugger.Transport
{
    /// <summary>
    /// Register sizes describe one device in a JTAG chain.
    /// </summary>
    public interface ICyJtagTarget : IBrinoVexTarget
    {
        /// <summary>
        /// Returns the size of the instruction register of the target
        /// </summary>
        int InstrRegisterSize { get; }

        /// <summary>
        /// Returns the size of the data register of the target, not currently implemented in any of the functional
        /// channels
        /// </summary>
        int DataRegisterSize { get; }
    }
}
