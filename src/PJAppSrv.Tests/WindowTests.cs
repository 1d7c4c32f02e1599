/*
 * Checks the panel's window handlers. These are the About dialog, the help window that hides
 * instead of closing, the tray toggle after the Hide button, and the question asked when closing
 * while a server counts as running.
 */
using System.Windows.Forms;
using Xunit;

namespace PJAppSrv.Tests
{
    public class WindowTests
    {
        [Fact]
        public void AboutOpensAndHelpHidesThePanelAndShowsAgainOnceClosed()
        {
            using (MainForm panel = Panel.Start())
            using (HelpForm help = Panel.Field<HelpForm>(panel, "myHelpForm"))
            {
                using (var about = Panel.OnNextDialog(f => f.DialogResult = DialogResult.OK))
                {
                    Panel.Call(panel, "btAbout_Click");
                    Assert.Equal("About", about.Tag);
                }
                panel.Show();
                Panel.Call(panel, "btOnlineHelp_Click");
                Assert.True(help.Visible);
                Assert.False(panel.Visible);
                // HelpForm cancels a close by the user and hides instead, so the same window can
                // be shown again.
                help.Close();
                Assert.False(help.Visible || help.IsDisposed);
                Panel.Call(panel, "btOnlineHelp_Click");
                Assert.True(help.Visible);
            }
        }

        [Fact]
        public void HideGoesToTheTrayWhoseIconShowsAndHidesThePanel()
        {
            using (MainForm panel = Panel.Start())
            {
                panel.Show();
                Panel.Call(panel, "btHide_Click");
                Assert.False(panel.Visible);
                Assert.False(Panel.Field<bool>(panel, "flagUniqueBallon"));
                // Each tray icon click toggles the panel's visibility.
                Panel.Call(panel, "notifyIcon1_Click");
                Assert.True(panel.Visible);
                Panel.Call(panel, "notifyIcon1_Click");
                Assert.False(panel.Visible);
            }
        }

        [Fact]
        public void ClosingWhileAServerRunsAsksFirst()
        {
            using (MainForm panel = Panel.Start())
            using (var question = Panel.OnNextDialog(f => f.DialogResult = DialogResult.No))
            {
                // The public flag is set directly, without starting a server.
                panel.flagApache = true;
                var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                Panel.Call(panel, "MainForm_FormClosing", closing);
                Assert.Equal("Warning", question.Tag);
                // Answering No to the warning must leave the close cancelled.
                Assert.True(closing.Cancel);
            }
        }
    }
}
