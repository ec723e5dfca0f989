using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // J5: messages of the program show in the output window; Clear All empties it.
    [Collection("Shell")]
    public class OutputWindowTests
    {
        private readonly ShellFixture m_shell;
        public OutputWindowTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void MessagesShowInTheOutputWindowUntilClearAll()
        {
            m_shell.Run(() =>
            {
                WellaTo fwk = m_shell.Framework;
                CyApp.CurrentMsgMgr.WriteLine("Output window test line");
                ICyAutoFwkOutputWindow output = fwk.AutomationApp.OutputWindow;
                string text;
                Assert.True(output.GetAllText(out text).IsOk);
                Assert.Contains("Output window test line", text);

                Assert.True(fwk.RaiseCommand(CyCommandID.ObtainID("Output", "ClearAll")));
                Assert.True(output.GetAllText(out text).IsOk);
                Assert.DoesNotContain("Output window test line", text);
            });
        }
    }
}
