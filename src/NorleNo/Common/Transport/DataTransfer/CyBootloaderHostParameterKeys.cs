/*
 * String keys that name bootloader host parameters, grouped into BLE, UART and I2C settings. The
 * key text does not always match the constant name. For example, KEY_BLE_SET_PAIRING_DEVICE is
 * "bleTargetDevice", and the serial keys begin with "uart". Code looking up a parameter must use
 * the string values, not the constant names.
 */
namespace NorleNo.Common.Transport.DataTransfer
{
    public static class CyBootloaderHostParameterKeys
    {
        public const string KEY_BLE_SCAN = "bleScan";
        public const string KEY_BLE_SET_PAIRING_DEVICE = "bleTargetDevice";
        public const string KEY_BLE_SET_PASSKEY = "blePasskey";
        public const string KEY_BLE_SET_SECURITY_LEVEL = "bleSecurityLevel";
        public const string KEY_BLE_SET_IO_CAPABILITIES = "bleIOCapabilities";
        public const string KEY_SERIAL_BAUD = "uartBaud";
        public const string KEY_SERIAL_DATA_BIT = "uartDataBits";
        public const string KEY_SERIAL_STOP_BIT = "uartStopBits";
        public const string KEY_SERIAL_PARITY = "uartParity";
        public const string KEY_I2C_ADDRESS = "i2cAddress";
        public const string KEY_I2C_SUB_ADDRESS_SIZE = "i2cSubAddressSize";
    }
}
