/*
 * Two tests exercise programming through the debugger's hardware manager. One raises Debug >
 * Programmer on a new project and waits for an error notice and for programming to stop, then
 * checks that no hex file was produced. The other writes a hex file, programs it through the
 * Program helper, and reads flash back. Program and FindProbeTarget are internal static helpers
 * that run their calls on the shell's thread through ShellFixture.Run.
 */
using System.IO;
using System.Linq;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.Transport;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Debugger
{
    // Debug > Program builds the project first, which ends at the build's expiry check; behind
    // that check, the probe's target (stubs/PP_PC_Wrapper, found through the registry by
    // PP_Accessor) is programmed with a hex file.
    [Collection("Shell")]
    public class ProgrammerTests
    {
        // Vector table: stack pointer 0x20000800, reset vector 0x00000009.
        private const string HEX = ":080000000008002009000000C7\n:00000001FF\n";

        private readonly ShellFixture m_shell;
        public ProgrammerTests(ShellFixture shell) { m_shell = shell; }

        internal static ICySupportedTarget FindProbeTarget(ZalroVioHardwareMgr hw)
        {
            bool changed;
            // Channels are enumerated again before searching, and the changed flag is ignored.
            hw.EnumerateAllChannels(false, out changed);
            // This takes the first supported target on any acquired channel, or null if there is
            // none.
            return hw.ChannelManagers.SelectMany(m => m.Channels).Where(c => c.IsAcquired)
                .SelectMany(c => c.Targets).OfType<ICySupportedTarget>().FirstOrDefault();
        }

        [Fact]
        public void ProgramFromTheDebugMenuEndsAtTheExpiryCheck()
        {
            // A random folder name keeps separate runs apart.
            string dir = Path.Combine(Path.GetTempPath(), "norleno-program-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            CyPrjMgr prjMgr = m_shell.Run(() => CyPrjMgr.GetAppPlugin());
            try
            {
                Session.NewProject(m_shell, dir);
                Assert.True(m_shell.Run(() => m_shell.Framework.RaiseCommand(CyCommandID.ObtainID("Debug", "Programmer"))));
                // The build's thread inserts notices under the message manager's lock.
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => { lock (prjMgr.NoticeSet.MsgMgr.Lock) return prjMgr.NoticeSet.Msgs.Any(m =>
                    m.MsgType == CyStsMsgType.ERROR && (m.MsgSummary ?? "").Contains(CyPrjMgmtResource.GenericErrorText)); }));
                // Waiting until programming stops means the hex check sees the final state.
                Assert.True(Editor.EditorDocumentTests.WaitFor(m_shell, () => !GarneZaPlugin.GetAppPlugin().DebugInterfaceMgr.IsProgramming));
                Assert.Empty(Directory.GetFiles(dir, "*.hex", SearchOption.AllDirectories));
            }
            finally
            {
                // Closing the workspace answers any prompts it raises.
                m_shell.RunAcceptingQuestions(() => prjMgr.CloseWorkspace());
            }
        }

        /// <summary>Selects the probe's target and programs the hex file into it.</summary>
        internal static ICySupportedTarget Program(ShellFixture shell, string hex)
        {
            ZalroVioHardwareMgr hw = GarneZaPlugin.GetAppPlugin().HardwareManager;
            // Start reports completion through its callback, which sets result and signals this
            // event.
            var done = new ManualResetEvent(false);
            CyErr result = null;
            ICySupportedTarget target = shell.Run(() =>
            {
                ICySupportedTarget t = FindProbeTarget(hw);
                Assert.True(hw.SelectTarget(t).IsOk);
                CyErr err = t.Channel.CreateProgrammer().Start(t, hex, e => { result = e; done.Set(); });
                Assert.True(err.IsOk, err.Message);
                return t;
            });
            // This waits up to 20 seconds for the callback; a timeout fails the test.
            Assert.True(done.WaitOne(20000));
            Assert.True(result.IsOk, result.Message);
            return target;
        }

        [Fact]
        public void HexFileIsProgrammedIntoTheTarget()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norleno-debugger-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string hex = Path.Combine(dir, "fw.hex");
            File.WriteAllText(hex, HEX);
            try
            {
                ICySupportedTarget target = Program(m_shell, hex);
                byte[] flash = m_shell.Run(() =>
                {
                    byte[] buf;
                    // Eight bytes are read starting at address 0.
                    Assert.True(target.ReadMem(0, 8, out buf).IsOk);
                    return buf;
                });
                Assert.Equal(new byte[] { 0x00, 0x08, 0x00, 0x20, 0x09, 0x00, 0x00, 0x00 }, flash);
            }
            finally
            {
                // The target is released and the temporary folder deleted, whatever the outcome.
                m_shell.Run(() => GarneZaPlugin.GetAppPlugin().HardwareManager.ReleaseTarget());
                Directory.Delete(dir, true);
            }
        }
    }
}
