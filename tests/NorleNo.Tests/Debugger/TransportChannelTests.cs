using System.IO.Ports;
using System.Linq;
using NorleNo.Common.Transport;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Debugger
{
    // J52: the transports list their channels: every serial port of the machine is a serial
    // channel, and the programmer's probe is a channel beside them.
    [Collection("Shell")]
    public class TransportChannelTests
    {
        private readonly ShellFixture m_shell;
        public TransportChannelTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void SerialPortsAndTheProbeAreListedAsChannels()
        {
            string[] channels = m_shell.Run(() => BrinoVexPlugin.GetAppPlugin().TransportManager.ChannelManagers
                .SelectMany(m => m.Channels).Select(c => c.Serialize).ToArray());
            foreach (string port in SerialPort.GetPortNames())
                Assert.Contains("SERIAL:" + port, channels);
            Assert.Contains("PPIO:SIM-PROBE-1", channels);
        }
    }
}
