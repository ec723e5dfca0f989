/*
 * Read-write toggles for showing USB, UART, I2C, SPI and BLE entries. USB vendor and product IDs
 * are held as strings rather than numbers.
 */
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.Settings
{
    public interface ICyProtocolFilterSetting
    {
        bool FilterShowUsb { get;set; }
        string FilterUsbVid { get;set; }
        string FilterUsbPid { get;set; }
        bool FilterShowUart { get;set; }
        bool FilterShowI2c { get;set; }
        bool FilterShowSpi { get; set; }
        bool FilterShowBle { get; set; }
    }
}
