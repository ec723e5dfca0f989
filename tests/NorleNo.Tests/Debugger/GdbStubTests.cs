using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.GDB.Stub;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Debugger
{
    // J51: the GDB remote stub server answers gdb for the probe's target: gdb reads the vector
    // table and the core registers through it.
    [Collection("Shell")]
    public class GdbStubTests
    {
        private readonly ShellFixture m_shell;
        public GdbStubTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void StubAnswersGdbWithTheTargetsMemoryAndRegisters()
        {
            ZalroVioHardwareMgr hw = GarneZaPlugin.GetAppPlugin().HardwareManager;
            ICySupportedTarget target = m_shell.Run(() =>
            {
                ICySupportedTarget t = ProgrammerTests.FindProbeTarget(hw);
                Assert.True(hw.SelectTarget(t).IsOk);
                return t;
            });
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var stub = new Thread(() =>
            {
                // A test that ends early stops the listener: the accept then fails, quietly.
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream s = client.GetStream())
                    {
                        CyGdbStubProgram.Run(s, s, target);
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true };
            stub.Start();
            try
            {
                byte[] vectors = m_shell.Run(() =>
                {
                    byte[] buf;
                    Assert.True(target.ReadMem(0, 8, out buf).IsOk);
                    return buf;
                });
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var psi = new ProcessStartInfo("gdb-multiarch",
                    "-nx -batch -ex \"set architecture armv6-m\" -ex \"target remote 127.0.0.1:" + port + "\" " +
                    "-ex \"x/2wx 0\" -ex \"info registers sp\" -ex detach")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                string output;
                using (Process gdb = Process.Start(psi))
                {
                    output = gdb.StandardOutput.ReadToEnd() + gdb.StandardError.ReadToEnd();
                    Assert.True(gdb.WaitForExit(30000));
                }
                Assert.Contains(string.Format("0x{0:x8}\t0x{1:x8}", System.BitConverter.ToUInt32(vectors, 0), System.BitConverter.ToUInt32(vectors, 4)), output);
                Assert.Matches(@"sp\s+0x[0-9a-f]+", output);
                Assert.True(stub.Join(10000), output);
            }
            finally
            {
                listener.Stop();
                m_shell.Run(() => hw.ReleaseTarget());
            }
        }
    }
}
