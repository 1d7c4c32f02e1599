/*
 * Edits four stored settings: the two manual paths, the GUI admin path and the update check. The
 * fields are reloaded from the stored values each time the dialog becomes visible, so edits
 * abandoned with Cancel never show again. OK stores the values, enables each of the owner's three
 * buttons only when its file exists, and closes the dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace PJAppSrv
{
    public class Settings : Form
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbPhpManual = new System.Windows.Forms.Label();
            this.tbPhpManual = new System.Windows.Forms.TextBox();
            this.btBrowsePhpManual = new System.Windows.Forms.Button();
            this.lbMySqlManual = new System.Windows.Forms.Label();
            this.tbMySqlManual = new System.Windows.Forms.TextBox();
            this.btBrowseMySqlManual = new System.Windows.Forms.Button();
            this.lbMySqlGuiAdmin = new System.Windows.Forms.Label();
            this.tbMySqlGuiAdmin = new System.Windows.Forms.TextBox();
            this.btBrowseMySqlGuiAdmin = new System.Windows.Forms.Button();
            this.cbCheckForUpdates = new System.Windows.Forms.CheckBox();
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // lbPhpManual
            // 
            this.lbPhpManual.Location = new System.Drawing.Point(12, 12);
            this.lbPhpManual.Name = "lbPhpManual";
            this.lbPhpManual.Size = new System.Drawing.Size(100, 20);
            this.lbPhpManual.Text = "PHP Manual:";
            // 
            // tbPhpManual
            // 
            this.tbPhpManual.Location = new System.Drawing.Point(118, 12);
            this.tbPhpManual.Name = "tbPhpManual";
            this.tbPhpManual.Size = new System.Drawing.Size(260, 20);
            // 
            // btBrowsePhpManual
            // 
            this.btBrowsePhpManual.Location = new System.Drawing.Point(384, 10);
            this.btBrowsePhpManual.Name = "btBrowsePhpManual";
            this.btBrowsePhpManual.Size = new System.Drawing.Size(30, 23);
            this.btBrowsePhpManual.Text = "...";
            this.btBrowsePhpManual.UseVisualStyleBackColor = true;
            this.btBrowsePhpManual.Click += new System.EventHandler(this.btBrowsePhpManual_Click);
            // 
            // lbMySqlManual
            // 
            this.lbMySqlManual.Location = new System.Drawing.Point(12, 41);
            this.lbMySqlManual.Name = "lbMySqlManual";
            this.lbMySqlManual.Size = new System.Drawing.Size(100, 20);
            this.lbMySqlManual.Text = "MySQL Manual:";
            // 
            // tbMySqlManual
            // 
            this.tbMySqlManual.Location = new System.Drawing.Point(118, 41);
            this.tbMySqlManual.Name = "tbMySqlManual";
            this.tbMySqlManual.Size = new System.Drawing.Size(260, 20);
            // 
            // btBrowseMySqlManual
            // 
            this.btBrowseMySqlManual.Location = new System.Drawing.Point(384, 39);
            this.btBrowseMySqlManual.Name = "btBrowseMySqlManual";
            this.btBrowseMySqlManual.Size = new System.Drawing.Size(30, 23);
            this.btBrowseMySqlManual.Text = "...";
            this.btBrowseMySqlManual.UseVisualStyleBackColor = true;
            this.btBrowseMySqlManual.Click += new System.EventHandler(this.btBrowseMySqlManual_Click);
            // 
            // lbMySqlGuiAdmin
            // 
            this.lbMySqlGuiAdmin.Location = new System.Drawing.Point(12, 70);
            this.lbMySqlGuiAdmin.Name = "lbMySqlGuiAdmin";
            this.lbMySqlGuiAdmin.Size = new System.Drawing.Size(100, 20);
            this.lbMySqlGuiAdmin.Text = "GUI Admin:";
            // 
            // tbMySqlGuiAdmin
            // 
            this.tbMySqlGuiAdmin.Location = new System.Drawing.Point(118, 70);
            this.tbMySqlGuiAdmin.Name = "tbMySqlGuiAdmin";
            this.tbMySqlGuiAdmin.Size = new System.Drawing.Size(260, 20);
            // 
            // btBrowseMySqlGuiAdmin
            // 
            this.btBrowseMySqlGuiAdmin.Location = new System.Drawing.Point(384, 68);
            this.btBrowseMySqlGuiAdmin.Name = "btBrowseMySqlGuiAdmin";
            this.btBrowseMySqlGuiAdmin.Size = new System.Drawing.Size(30, 23);
            this.btBrowseMySqlGuiAdmin.Text = "...";
            this.btBrowseMySqlGuiAdmin.UseVisualStyleBackColor = true;
            this.btBrowseMySqlGuiAdmin.Click += new System.EventHandler(this.btBrowseMySqlGuiAdmin_Click);
            // 
            // cbCheckForUpdates
            // 
            this.cbCheckForUpdates.Location = new System.Drawing.Point(118, 99);
            this.cbCheckForUpdates.Name = "cbCheckForUpdates";
            this.cbCheckForUpdates.Size = new System.Drawing.Size(260, 20);
            this.cbCheckForUpdates.Text = "Check for updates at start";
            this.cbCheckForUpdates.UseVisualStyleBackColor = true;
            // 
            // btOk
            // 
            this.btOk.Location = new System.Drawing.Point(258, 130);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(75, 23);
            this.btOk.Text = "OK";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(339, 130);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // Settings
            // 
            this.AcceptButton = this.btOk;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(426, 165);
            this.Controls.Add(this.lbPhpManual);
            this.Controls.Add(this.tbPhpManual);
            this.Controls.Add(this.btBrowsePhpManual);
            this.Controls.Add(this.lbMySqlManual);
            this.Controls.Add(this.tbMySqlManual);
            this.Controls.Add(this.btBrowseMySqlManual);
            this.Controls.Add(this.lbMySqlGuiAdmin);
            this.Controls.Add(this.tbMySqlGuiAdmin);
            this.Controls.Add(this.btBrowseMySqlGuiAdmin);
            this.Controls.Add(this.cbCheckForUpdates);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Settings";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.VisibleChanged += new System.EventHandler(this.Settings_VisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lbPhpManual;
        private System.Windows.Forms.TextBox tbPhpManual;
        private System.Windows.Forms.Button btBrowsePhpManual;
        private System.Windows.Forms.Label lbMySqlManual;
        private System.Windows.Forms.TextBox tbMySqlManual;
        private System.Windows.Forms.Button btBrowseMySqlManual;
        private System.Windows.Forms.Label lbMySqlGuiAdmin;
        private System.Windows.Forms.TextBox tbMySqlGuiAdmin;
        private System.Windows.Forms.Button btBrowseMySqlGuiAdmin;
        private System.Windows.Forms.CheckBox cbCheckForUpdates;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;

        public Settings()
        {
            InitializeComponent();
        }

        private void Settings_VisibleChanged(object sender, EventArgs e)
        {
            // Hiding also raises this event; only showing reloads the fields.
            if (this.Visible)
            {
                tbPhpManual.Text = MainForm.getRegValue("PhpManual", "");
                tbMySqlManual.Text = MainForm.getRegValue("MySqlManual", "");
                tbMySqlGuiAdmin.Text = MainForm.getRegValue("MySqlGuiAdmin", "");
                // A missing value counts as on.
                cbCheckForUpdates.Checked = MainForm.getRegValue("CheckForUpdates", "1") == "1";
            }
        }

        private void browse(TextBox target)
        {
            // The file dialog opens on the current path; the text changes only when a file is
            // chosen with OK.
            openFileDialog1.FileName = target.Text;
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
                target.Text = openFileDialog1.FileName;
        }

        private void btBrowsePhpManual_Click(object sender, EventArgs e)
        {
            browse(tbPhpManual);
        }

        private void btBrowseMySqlManual_Click(object sender, EventArgs e)
        {
            browse(tbMySqlManual);
        }

        private void btBrowseMySqlGuiAdmin_Click(object sender, EventArgs e)
        {
            browse(tbMySqlGuiAdmin);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            MainForm.setRegValue("PhpManual", tbPhpManual.Text);
            MainForm.setRegValue("MySqlManual", tbMySqlManual.Text);
            MainForm.setRegValue("MySqlGuiAdmin", tbMySqlGuiAdmin.Text);
            MainForm.setRegValue("CheckForUpdates", cbCheckForUpdates.Checked ? "1" : "0");

            // The dialog must be shown with a MainForm as its owner, since these buttons belong to
            // it.
            MainForm owner = (MainForm)this.Owner;
            owner.btPhpManual.Enabled = File.Exists(tbPhpManual.Text);
            owner.btMySqlDocs.Enabled = File.Exists(tbMySqlManual.Text);
            owner.btGUIAdmin.Enabled = File.Exists(tbMySqlGuiAdmin.Text);
            // btOk has no DialogResult of its own, so setting it here is what closes the modal
            // dialog, after the values are stored.
            this.DialogResult = DialogResult.OK;
        }
    }
}
