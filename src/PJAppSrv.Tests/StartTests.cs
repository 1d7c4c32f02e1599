/*
 * Checks the panel's load handler and its Settings dialog against the stored settings and the
 * configuration files in the home. Load is expected to do four things: store the home, write each
 * configuration from its .template with the home filled in, rebuild a file after asking when its
 * template is newer, and clear a stored manual that no longer exists.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PJAppSrv.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Configuration files that load writes, given relative to the home.
        /// </summary>
        static readonly string[] Configurations = { "Php52/php.ini", "Apache2/conf/httpd.conf", "Mysql50/my.ini" };

        [Fact]
        public void LoadStoresTheHomeAndWritesTheConfigurationsFromTheirTemplates()
        {
            // Deleted first, so the test sees them written anew rather than left over from an
            // earlier run.
            foreach (string file in Configurations)
                File.Delete(Path.Combine(Panel.Home, file));
            using (MainForm panel = Panel.Start())
            {
                Assert.Equal(Panel.Home, MainForm.getRegValue("RootPath", ""));
                foreach (string file in Configurations)
                {
                    string text = File.ReadAllText(Path.Combine(Panel.Home, file));
                    // The home followed by a slash shows the path was filled in; the placeholder
                    // must be gone everywhere.
                    Assert.Contains(Panel.Home + "/", text);
                    Assert.DoesNotContain("###PJAPPSRV_HOME###", text);
                }
                Assert.True(panel.btPhpManual.Enabled && panel.btMySqlDocs.Enabled && panel.btGUIAdmin.Enabled);
            }
        }

        [Fact]
        public void LoadReportsAndClearsAStoredManualThatIsGone()
        {
            // Settle runs first because it clears PhpManual, which is then set to a file that does
            // not exist.
            Panel.Settle();
            MainForm.setRegValue("PhpManual", "/gone/Php52.chm");
            using (MainForm panel = Panel.New())
            using (var warning = Panel.OnNextDialog(f => f.DialogResult = DialogResult.OK))
            {
                // The warning timer already runs, since this call blocks until the warning is
                // answered.
                Panel.Call(panel, "MainForm_Load");
                Assert.Equal("Warning", warning.Tag);
                Assert.Equal("", MainForm.getRegValue("PhpManual", null));
                Assert.False(panel.btPhpManual.Enabled);
            }
        }

        [Fact]
        public void ANewerTemplateRebuildsItsFileAndKeepsTheOldAsBak()
        {
            string ini = Path.Combine(Panel.Home, "Php52/php.ini");
            File.WriteAllText(ini, "old");
            // The file is made an hour older than its template, so the template counts as newer.
            File.SetLastWriteTime(ini, DateTime.Now.AddHours(-1));
            File.SetLastWriteTime(ini + ".template", DateTime.Now);
            // Set before Panel.Start because Start runs the load handler, which asks its question
            // inside that call.
            using (var question = Panel.OnNextDialog(f => f.DialogResult = DialogResult.Yes))
            using (MainForm panel = Panel.Start())
            {
                Assert.Equal("Configuration update", question.Tag);
                Assert.Equal("old", File.ReadAllText(ini + ".bak"));
                Assert.Contains(Panel.Home + "/webapps", File.ReadAllText(ini));
            }
        }

        [Fact]
        public void SettingsOkStoresTheValuesAndSetsTheButtonsCancelLeavesThem()
        {
            // manual is a file in the home expected to exist, so its button ends up enabled; the
            // PHP path does not exist.
            string manual = Path.Combine(Panel.Home, "Manuals/Mysql50.chm"), shown = null;
            using (MainForm panel = Panel.Start())
            {
                using (Panel.OnNextDialog(f =>
                {
                    f.Controls["tbPhpManual"].Text = "/gone/Php52.chm";
                    f.Controls["tbMySqlManual"].Text = manual;
                    f.Controls["tbMySqlGuiAdmin"].Text = "";
                    ((CheckBox)f.Controls["cbCheckForUpdates"]).Checked = true;
                    ((Button)f.Controls["btOk"]).PerformClick();
                }))
                    Panel.Call(panel, "btSettings_Click");
                Assert.Equal("/gone/Php52.chm", MainForm.getRegValue("PhpManual", null));
                Assert.Equal(manual, MainForm.getRegValue("MySqlManual", null));
                Assert.Equal("", MainForm.getRegValue("MySqlGuiAdmin", null));
                Assert.Equal("1", MainForm.getRegValue("CheckForUpdates", null));
                Assert.False(panel.btPhpManual.Enabled);
                Assert.True(panel.btMySqlDocs.Enabled);
                Assert.False(panel.btGUIAdmin.Enabled);

                // The dialog reloads the stored values when shown, so shown reads what OK stored,
                // and Cancel drops the new text.
                using (Panel.OnNextDialog(f =>
                {
                    shown = f.Controls["tbPhpManual"].Text;
                    f.Controls["tbPhpManual"].Text = manual;
                    ((Button)f.Controls["btCancel"]).PerformClick();
                }))
                    Panel.Call(panel, "btSettings_Click");
                Assert.Equal("/gone/Php52.chm", shown);
                Assert.Equal("/gone/Php52.chm", MainForm.getRegValue("PhpManual", null));
                Assert.False(panel.btPhpManual.Enabled);
            }
        }
    }
}
