/*
 * The four USB pipe types: control, interrupt, bulk and isochronous.
 */
namespace NorleNo.Common.Debugger.Transport
{
    public enum CyUsbPipe { CONTROL, INTERRUPT, BULK, ISOCHRONOUS};
}
