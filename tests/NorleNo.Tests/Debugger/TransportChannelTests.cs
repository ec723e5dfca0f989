using System.IO.Ports;
using System.Linq;
using NorleNo.Common.Debugger.UsbHid;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.PPDeviceIO;
using NorleNo.Common.Transport.Win32DeviceIO.BLE;
using NorleNo.Common.Transport.Win32DeviceIO.Serial;
using NorleNo.JalneMex;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Debugger
{
    // The transports list their channels: the programmer's probe (JTAG/SWD debug port) and its
    // I2C bridge, every serial port of the machine (UART), and the USB HID and BLE dongle
    // managers, which list the devices of those kinds the host has.
    [Collection("Shell")]
    public class TransportChannelTests
    {
        private readonly ShellFixture m_shell;
        public TransportChannelTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void EachKindOfChannelIsListedWithItsProtocols()
        {
            m_shell.Run(() =>
            {
                var managers = BrinoVexPlugin.GetAppPlugin().TransportManager.ChannelManagers.ToList();
                var channels = managers.SelectMany(m => m.Channels).ToDictionary(c => c.Serialize);

                ICyChannelMgr probes = managers.OfType<CyPPIOChannelMgr>().Single();
                Assert.Equal(new[] { "PPIO:SIM-PROBE-1", "PPIO:SIM-PROBE-1-I2C" }, probes.Channels.Select(c => c.Serialize).OrderBy(n => n));
                Assert.Equal(new[] { CyAutoDbgProtocol.JTAG, CyAutoDbgProtocol.SWD }, channels["PPIO:SIM-PROBE-1"].SupportedTransferTypes.ToArray());
                Assert.Equal(new[] { CyAutoDbgProtocol.I2C }, channels["PPIO:SIM-PROBE-1-I2C"].SupportedTransferTypes.ToArray());

                ICyChannelMgr serial = managers.Single(m => m.GetType() == typeof(CySerialChannelMgr));
                Assert.Equal(SerialPort.GetPortNames().Select(p => "SERIAL:" + p).OrderBy(n => n), serial.Channels.Select(c => c.Serialize).OrderBy(n => n));
                Assert.All(serial.Channels, c => Assert.Equal(new[] { CyAutoDbgProtocol.UART }, c.SupportedTransferTypes));

                Assert.Single(managers.OfType<CyUsbHidChannelMgr>());
                Assert.Single(managers.OfType<CyBleChannelMgr>());
            });
        }
    }
}
