/*
 * Two-value choice between MSB and LSB ordering of data.
 */
namespace NorleNo.Common.Debugger.Transport
{
    public enum CyDataEncoding { MSB, LSB };
}
