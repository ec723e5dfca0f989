/*
 * Checks the notice window as driven through the shared shell fixture: each test publishes notices
 * through a notice set and then displays them for the Build reason. The tests then work the Error
 * List's Errors and GoTo commands and the status bar's error count. Every step runs on the
 * program's UI thread through the fixture's Run. Each test clears its set and displays again
 * before it ends, so the next test in the shared program starts with an empty list.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.NoticeWindow;
using Xunit;

namespace NorleNo.Tests.Shell
{
    // Published notices fill the error list and the status bar counts; the Errors button
    // filters them out; Go To opens the notice's file at its location.
    [Collection("Shell")]
    public class NoticeWindowTests
    {
        /// <summary>
        /// The shell collection's single program, shared with the other test classes of the
        /// collection and handed in by xUnit.
        /// </summary>
        private readonly ShellFixture m_shell;
        public NoticeWindowTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void NoticesAreListedFilteredAndGoToOpensTheirLocation()
        {
            string file = ShellFixture.TempFile("notice.c", "int one;\nint two;\n");
            m_shell.Run(() =>
            {
                WellaTo fwk = m_shell.Framework;
                CyNoticeWindow window = fwk.ToolWindows.OfType<CyNoticeWindow>().Single();
                CyStsMsgMgr msgMgr = CyApp.CurrentMsgMgr;
                CyDocLoc loc = new CyDocLoc(file, string.Empty, "2", "notice.c line 2");
                using (CyStsMsgNoticeSet set = new CyStsMsgNoticeSet(msgMgr))
                {
                    // Only this error carries a location, so it is the one row Go To can open.
                    msgMgr.ShowNotice(set, null, "Test", "E1", "An error", "", new[] { loc }, this, CyStsMsgLevel.LEVEL_1, CyStsMsgType.ERROR);
                    msgMgr.ShowNotice(set, null, "Test", "W1", "A warning", "", null, this, CyStsMsgLevel.LEVEL_1, CyStsMsgType.WARNING);
                    msgMgr.ShowNotice(set, null, "Test", "N1", "A note", "", null, this, CyStsMsgLevel.LEVEL_1, CyStsMsgType.INFORMATION);
                    set.Publish(CyStsMsgNoticeReasons.Build);
                    // The window's list is checked only after both Publish and Display for the
                    // same Build reason.
                    set.NoticeMgr.Display(CyStsMsgNoticeReasons.Build, false);

                    Assert.Equal(3, window.DisplayedNotices.Count());
                    CyCommandID errors = CyCommandID.ObtainID("Error List", "Errors");
                    // The counts show on the status bar.
                    CyStatusBar statusBar = fwk.Form.Controls.OfType<CyStatusBar>().Single();
                    // One error among the three notices gives the text "1 Errors" on a panel.
                    Assert.Contains(statusBar.Panels.Cast<ActiproSoftware.UIStudio.Bar.StatusBarPanel>(), p => p.Text == "1 Errors");

                    // Errors acts as a toggle: the first press hides the error and leaves the
                    // warning and the note in their order, and the second press brings all three
                    // back.
                    Assert.True(fwk.RaiseCommand(errors));
                    Assert.Equal(new[] { "A warning", "A note" }, window.DisplayedNotices.Select(n => n.MsgSummary).ToArray());
                    Assert.True(fwk.RaiseCommand(errors));
                    Assert.Equal(3, window.DisplayedNotices.Count());

                    ListView list = ShellFixture.Descendants(window).OfType<ListView>().Single();
                    // Each row's Tag holds its notice; Go To acts on the selected row, here the
                    // error's.
                    list.Items.Cast<ListViewItem>().Single(i => ((CyStsMsg)i.Tag).MsgSummary == "An error").Selected = true;
                    Assert.True(fwk.RaiseCommand(CyCommandID.ObtainID("Error List", "GoTo")));
                    CyFileEditor doc = Assert.IsType<CyFileEditor>(fwk.DocumentManager.GetSelectedDocument());
                    Assert.Equal(file, doc.CanonicalName);
                    Assert.Equal(1, doc.SyntaxEditor.Caret.DocumentPosition.Line);

                    // Clear alone does not empty the window; a further Display for the same reason
                    // does, and this is checked after the set is disposed.
                    set.Clear();
                    set.NoticeMgr.Display(CyStsMsgNoticeReasons.Build, false);
                }
                Assert.Empty(window.DisplayedNotices);
                // Closes the editor that Go To opened, so later tests in the shared program start
                // with no documents.
                Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowCloseAllDocuments));
            });
        }

        // A click on the status bar's error count shows the errors again and checks the Errors
        // button, so the button's next press hides them.
        [Fact]
        public void TheErrorCountTurnsTheErrorsButtonBackOn()
        {
            m_shell.Run(() =>
            {
                WellaTo fwk = m_shell.Framework;
                CyNoticeWindow window = fwk.ToolWindows.OfType<CyNoticeWindow>().Single();
                CyStsMsgMgr msgMgr = CyApp.CurrentMsgMgr;
                using (CyStsMsgNoticeSet set = new CyStsMsgNoticeSet(msgMgr))
                {
                    msgMgr.ShowNotice(set, null, "Test", "E1", "An error", "", null, this, CyStsMsgLevel.LEVEL_1, CyStsMsgType.ERROR);
                    set.Publish(CyStsMsgNoticeReasons.Build);
                    set.NoticeMgr.Display(CyStsMsgNoticeReasons.Build, false);
                    CyCommandID errors = CyCommandID.ObtainID("Error List", "Errors");
                    Assert.True(fwk.RaiseCommand(errors));
                    Assert.Empty(window.DisplayedNotices);
                    CyStatusBar statusBar = fwk.Form.Controls.OfType<CyStatusBar>().Single();
                    Control panel = statusBar.Panels.Cast<ActiproSoftware.UIStudio.Bar.StatusBarPanel>().Single(p => p.Text == "1 Errors");
                    // OnMouseClick is protected on Control, so reflection calls it to stand in for
                    // a left click on the status panel.
                    typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                    // The click brings the hidden error back.
                    Assert.Single(window.DisplayedNotices);
                    Assert.True(fwk.RaiseCommand(errors));
                    // The result is kept rather than asserted at once, so that a failure still
                    // restores the Errors button and clears the set before it is reported.
                    bool hidden = !window.DisplayedNotices.Any();
                    if (hidden)
                        fwk.RaiseCommand(errors);
                    set.Clear();
                    set.NoticeMgr.Display(CyStsMsgNoticeReasons.Build, false);
                    Assert.True(hidden);
                }
            });
        }
    }
}
