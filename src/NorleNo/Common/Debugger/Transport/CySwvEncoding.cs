/*
 * Encoding choice passed to ICySwvChannel.ConfigureSwvSettings with the clock.
 */
namespace NorleNo.Common.Debugger.Transport
{
    public enum CySwvEncoding { MANCHESTER, UART_NRZI };
}
