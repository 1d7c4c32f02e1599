/*
 * Shows the panel's help text in a window that a user's close only hides, so one instance is
 * reused.
 */
using System;
using System.Windows.Forms;

namespace PJAppSrv
{
    public class HelpForm : Form
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbHelp = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbHelp
            // 
            this.lbHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbHelp.Name = "lbHelp";
            this.lbHelp.Padding = new System.Windows.Forms.Padding(8);
            this.lbHelp.Text = "Apache / MySQL: the LED is green while the server runs.\r\n" +
                "Start, Stop: start or stop the server.\r\n" +
                "Root Folder: opens the webapps folder, the site's root.\r\n" +
                "Run Browser: opens http://localhost/.\r\n" +
                "PHP Manual, MySql Man.: open the manuals.\r\n" +
                "GUI Admin: starts HeidiSQL.\r\n" +
                "Console: the MySQL console (root password needed).\r\n" +
                "Hide (Esc): to the tray; click the tray icon to show or hide the panel.\r\n" +
                "Settings: manuals, GUI admin and the update check.\r\n" +
                "Exit: closes the panel (stored where it stands).";
            // 
            // HelpForm
            // 
            this.ClientSize = new System.Drawing.Size(440, 180);
            this.Controls.Add(this.lbHelp);
            this.Name = "HelpForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PJAppSrv - Help";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HelpForm_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lbHelp;

        public HelpForm()
        {
            InitializeComponent();
        }

        private void HelpForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Other close reasons, such as the application exiting, let the form close and be
            // disposed.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
