/*
 * Drives the panel's server buttons through their private click handlers and checks the processes,
 * flags and buttons that result. Each test takes a loaded panel from Panel.Start. Any modal dialog
 * is answered by a Panel.OnNextDialog timer that is set up before the call that shows it, because
 * the handler blocks until the dialog closes. Servers the panel started are killed in a finally,
 * so the next test begins with none running.
 */
using System.Windows.Forms;
using Xunit;

namespace PJAppSrv.Tests
{
    public class ServerTests
    {
        /// <summary>
        /// Apache and MySql name the handlers, flags and buttons; pjapache and pjmysqld name the
        /// processes.
        /// </summary>
        [Theory]
        [InlineData("Apache", "pjapache")]
        [InlineData("MySql", "pjmysqld")]
        public void StartAndStopTurnTheStatusAndButtons(string server, string process)
        {
            using (MainForm panel = Panel.Start())
                try
                {
                    Panel.Call(panel, "btStart" + server + "_Click");
                    // WaitFor polls up to 100 times, 100 ms apart, so the server has about ten
                    // seconds to appear.
                    Assert.True(Panel.WaitFor(() => Panel.Running(process)));
                    // The tick is called by hand so the flag and buttons are refreshed right after
                    // the process changed.
                    Panel.Call(panel, "timer1_Tick");
                    // flagApache and flagMySql are public fields, so GetField needs no binding
                    // flags here.
                    Assert.True((bool)typeof(MainForm).GetField("flag" + server).GetValue(panel));
                    Assert.False(Panel.Field<Button>(panel, "btStart" + server).Enabled);
                    Assert.True(Panel.Field<Button>(panel, "btStop" + server).Enabled);

                    Panel.Call(panel, "btStop" + server + "_Click");
                    Assert.True(Panel.WaitFor(() => !Panel.Running(process)));
                    Panel.Call(panel, "timer1_Tick");
                    Assert.False((bool)typeof(MainForm).GetField("flag" + server).GetValue(panel));
                    Assert.True(Panel.Field<Button>(panel, "btStart" + server).Enabled);
                    Assert.False(Panel.Field<Button>(panel, "btStop" + server).Enabled);
                }
                finally
                {
                    Panel.Kill(panel);
                }
        }

        [Theory]
        [InlineData("btStopApache_Click")]
        [InlineData("btStopMySql_Click")]
        public void StopWithNothingRunningWarns(string handler)
        {
            using (MainForm panel = Panel.Start())
            using (var warning = Panel.OnNextDialog(f => f.DialogResult = DialogResult.OK))
            {
                Panel.Call(panel, handler);
                // Tag stays null when no modal window opened before the timer is disposed, so this
                // fails if the handler shows no warning.
                Assert.Equal("Warning", warning.Tag);
            }
        }

        [Fact]
        public void MySqlStartTellsTheRootPasswordTheFirstTime()
        {
            using (MainForm panel = Panel.Start())
                try
                {
                    MainForm.setRegValue("MySQLPassPopupShowed", "0");
                    using (var notice = Panel.OnNextDialog(f => f.DialogResult = DialogResult.OK))
                    {
                        Panel.Call(panel, "btStartMySql_Click");
                        Assert.Equal("MYSQL ROOT PASSWORD", notice.Tag);
                    }
                    Assert.Equal("1", MainForm.getRegValue("MySQLPassPopupShowed", null));
                    Assert.True(Panel.WaitFor(() => Panel.Running("pjmysqld")));
                }
                finally
                {
                    Panel.Kill(panel);
                }
        }

        [Theory]
        [InlineData("btConsole_Click", "started with: -u root -p")]
        [InlineData("btGUIAdmin_Click", "HeidiSQL (stand-in) started")]
        public void ConsoleAndGuiAdminStartTheirPrograms(string handler, string printed)
        {
            using (MainForm panel = Panel.Start())
            using (Panel.OnNextDialog(f => f.DialogResult = DialogResult.OK))
                Assert.True(Panel.Prints(() => Panel.Call(panel, handler), printed));
        }
    }
}
