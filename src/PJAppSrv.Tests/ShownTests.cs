/*
 * Checks what the panel does once shown: the update check, answered by a local server through a
 * proxy, and the autorun that reads a URL from autorunurl.ini in the home. The autorun tests write
 * that file, build a panel without calling its load handler, then call Show. Each deletes the file
 * and kills the servers in a finally, so later panels start without autorun.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace PJAppSrv.Tests
{
    // What the panel does once shown: the update check and the autorun.
    public class ShownTests
    {
        static readonly string AutorunIni = Path.Combine(Panel.Home, "autorunurl.ini");
        /// <summary>
        /// Created empty once for the class by GetTempFileName; UpdateServer and the update test
        /// both overwrite it.
        /// </summary>
        static readonly string Releases = Path.GetTempFileName();

        [Fact]
        public void TheUpdateCheckOffersANewerReleaseThenHidesAndIsQuietWithoutOne()
        {
            // Kept so the finally can restore it and later requests go direct again.
            IWebProxy direct = WebRequest.DefaultWebProxy;
            using (Process server = UpdateServer())
            using (MainForm panel = Panel.Start())
            using (var question = Panel.OnNextDialog(f => f.DialogResult = DialogResult.No))
                try
                {
                    // With this proxy every request the panel sends, whatever its host, goes to
                    // the local server.
                    WebRequest.DefaultWebProxy = new WebProxy("http://localhost:8932");
                    MainForm.setRegValue("CheckForUpdates", "1");
                    panel.Show();
                    Assert.True(Panel.WaitFor(() => !panel.Visible));
                    Assert.Equal("Software update is available", question.Tag);

                    File.WriteAllText(Releases, "31\tRelease 3.1\n");
                    // With 31 in the releases file instead of 32, the check must find nothing
                    // newer.
                    Assert.False(MainForm.checkForUpdates());
                }
                finally
                {
                    WebRequest.DefaultWebProxy = direct;
                    server.Kill();
                }
        }

        // The URL is the Apache's, which answers only a while after the panel starts it.
        [Fact]
        public void AutorunStartsTheServersWhenTheUrlAnswersAndHides()
        {
            using (MainForm panel = Autorun("http://localhost/\r\n"))
            using (var error = Panel.OnNextDialog(f => f.DialogResult = DialogResult.OK))
                try
                {
                    Assert.Null(MainForm.mySplashScreen);
                    // Before Show nothing answers on localhost, so an answer later can only come
                    // from a server the panel started.
                    Assert.Throws<WebException>(() => WebRequest.Create("http://localhost/").GetResponse());
                    panel.Show();
                    // Stops waiting once MySQL runs or an error dialog was answered; the next line
                    // tells the two apart.
                    Assert.True(Panel.WaitFor(() => Panel.Running("pjmysqld") || error.Tag != null));
                    Assert.Null(error.Tag);
                    Assert.True(Panel.Running("pjapache"));
                    Assert.False(panel.Visible);
                }
                finally
                {
                    File.Delete(AutorunIni);
                    Panel.Kill(panel);
                }
        }

        [Fact]
        public void AutorunWithAUrlThatDoesNotAnswerStopsApacheAndSaysSo()
        {
            using (MainForm panel = Autorun("http://localhost:9/"))
            using (var error = Panel.OnNextDialog(f => f.DialogResult = DialogResult.OK))
                try
                {
                    panel.Show();
                    Assert.True(Panel.WaitFor(() => "Error".Equals(error.Tag)));
                    Assert.True(Panel.WaitFor(() => !Panel.Running("pjapache")));
                    Assert.False(Panel.Running("pjmysqld"));
                }
                finally
                {
                    File.Delete(AutorunIni);
                    Panel.Kill(panel);
                }
        }

        static MainForm Autorun(string url)
        {
            File.WriteAllText(AutorunIni, url);
            Panel.Settle();
            return Panel.New();
        }

        // The update server stand-in on port 8932, with a newer release in its releases file.
        static Process UpdateServer()
        {
            File.WriteAllText(Releases, "32\tRelease 3.2: the features\n");
            // Started with the port and the releases file as its arguments.
            Process server = Process.Start(Path.Combine(Panel.Home, "../stubs/updates"), "8932 " + Releases);
            // Waits until a TCP connection to the port succeeds, so the server listens before the
            // panel checks. The result is ignored: a server that never listens makes the test fail
            // later.
            Panel.WaitFor(() =>
            {
                try
                {
                    new TcpClient("localhost", 8932).Close();
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            });
            return server;
        }
    }
}
