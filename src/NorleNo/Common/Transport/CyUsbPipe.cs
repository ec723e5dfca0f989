/*
 * The four USB transfer types a pipe can use.
 */
namespace NorleNo.Common.Transport
{
    public enum CyUsbPipe
    {
        CONTROL,
        INTERRUPT,
        BULK,
        ISOCHRONOUS
    }
}
