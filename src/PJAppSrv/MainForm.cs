/*
 * Runs a tray-resident control panel that starts, stops and monitors two bundled server
 * executables: an Apache web server and a MySQL database server, both under one home directory. On
 * load it finds the home folder by climbing from the executable's folder toward one that contains
 * "webapps". It stores that folder in the registry, points both launcher processes at it, checks
 * the stored manual and admin-tool paths, and rebuilds config files from templates. A one-second
 * timer polls running processes by name and drives the status LEDs, the Start/Stop button states,
 * the tray icon and the two public flags that the closing logic reads. Once the form is shown, it
 * either auto-opens a URL named in a file or, if enabled, asks an online endpoint whether an
 * update exists.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace PJAppSrv
{
    /// <summary>
    /// The form has no control box and is hidden from the taskbar, so the tray icon, the Hide
    /// button (also bound to Esc through CancelButton) and Exit are the only ways to move between
    /// shown, hidden and closed.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Sent as the ver query parameter of both the update check and the details page, so the
        /// remote side compares it with its latest release.
        /// </summary>
        private const string PRODUCT_VER_FOR_UPDATES = "31";
        /// <summary>
        /// Replaces the designer's title in the constructor, after InitializeComponent has run.
        /// </summary>
        private const string PRODUCT_NAME = "PJAppSrv - rel 3.1";
        /// <summary>
        /// Subkey under HKEY_LOCAL_MACHINE; both registry helpers open only this key, so every
        /// setting read or written by this form lives here.
        /// </summary>
        private const string REGISTRY_SETTINGS_KEY = "SOFTWARE\\Brirolin\\PJAppSrv_v3";

        /// <summary>
        /// Recomputed on every timer tick: true when at least one process exists whose name matches
        /// the web launcher's. MainForm_FormClosing reads it, so its value can be up to one tick
        /// old.
        /// </summary>
        public bool flagApache = false;

        /// <summary>
        /// Recomputed on every timer tick the same way for the database launcher. It also decides
        /// whether the Console button is enabled.
        /// </summary>
        public bool flagMySql = false;

        /// <summary>
        /// The splash in this class is driven through the static SplashScreen.ShowSplash and
        /// HideSplash calls, not through this field.
        /// </summary>
        public static SplashScreen mySplashScreen = null;

        /// <summary>
        /// Disposes the components container, which owns the timer and the tray icon, before
        /// letting the base form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.apacheLauncher = new System.Diagnostics.Process();
            this.groupBoxApache = new System.Windows.Forms.GroupBox();
            this.btPhpManual = new System.Windows.Forms.Button();
            this.btRunBrowser = new System.Windows.Forms.Button();
            this.btApacheRoot = new System.Windows.Forms.Button();
            this.ledApache = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.btStopApache = new System.Windows.Forms.Button();
            this.btStartApache = new System.Windows.Forms.Button();
            this.groupBoxMySql = new System.Windows.Forms.GroupBox();
            this.btConsole = new System.Windows.Forms.Button();
            this.btMySqlDocs = new System.Windows.Forms.Button();
            this.btGUIAdmin = new System.Windows.Forms.Button();
            this.ledMySql = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.btStopMySql = new System.Windows.Forms.Button();
            this.btStartMySql = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.btHide = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btAbout = new System.Windows.Forms.Button();
            this.btExit = new System.Windows.Forms.Button();
            this.btSettings = new System.Windows.Forms.Button();
            this.mysqlLauncher = new System.Diagnostics.Process();
            this.btOnlineHelp = new Button();
            this.groupBoxApache.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ledApache)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.groupBoxMySql.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ledMySql)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // apacheLauncher
            // 
            this.apacheLauncher.StartInfo.CreateNoWindow = true;
            this.apacheLauncher.StartInfo.Domain = "";
            this.apacheLauncher.StartInfo.LoadUserProfile = false;
            this.apacheLauncher.StartInfo.Password = null;
            this.apacheLauncher.StartInfo.StandardErrorEncoding = null;
            this.apacheLauncher.StartInfo.StandardOutputEncoding = null;
            this.apacheLauncher.StartInfo.UserName = "";
            this.apacheLauncher.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            this.apacheLauncher.SynchronizingObject = this;
            // 
            // groupBoxApache
            // 
            this.groupBoxApache.Controls.Add(this.btPhpManual);
            this.groupBoxApache.Controls.Add(this.btRunBrowser);
            this.groupBoxApache.Controls.Add(this.btApacheRoot);
            this.groupBoxApache.Controls.Add(this.ledApache);
            this.groupBoxApache.Controls.Add(this.pictureBox2);
            this.groupBoxApache.Controls.Add(this.btStopApache);
            this.groupBoxApache.Controls.Add(this.btStartApache);
            this.groupBoxApache.Location = new System.Drawing.Point(12, 6);
            this.groupBoxApache.Name = "groupBoxApache";
            this.groupBoxApache.Size = new System.Drawing.Size(112, 263);
            this.groupBoxApache.TabIndex = 8;
            this.groupBoxApache.TabStop = false;
            // 
            // btPhpManual
            // 
            this.btPhpManual.Enabled = false;
            this.btPhpManual.Location = new System.Drawing.Point(15, 223);
            this.btPhpManual.Name = "btPhpManual";
            this.btPhpManual.Size = new System.Drawing.Size(81, 23);
            this.btPhpManual.TabIndex = 10;
            this.btPhpManual.Text = "PHP Manual";
            this.btPhpManual.UseVisualStyleBackColor = true;
            this.btPhpManual.Click += new System.EventHandler(this.btPhpManual_Click);
            // 
            // btRunBrowser
            // 
            this.btRunBrowser.Location = new System.Drawing.Point(15, 194);
            this.btRunBrowser.Name = "btRunBrowser";
            this.btRunBrowser.Size = new System.Drawing.Size(81, 23);
            this.btRunBrowser.TabIndex = 9;
            this.btRunBrowser.Text = "Run Browser";
            this.btRunBrowser.UseVisualStyleBackColor = true;
            this.btRunBrowser.Click += new System.EventHandler(this.btRunBrowser_Click);
            // 
            // btApacheRoot
            // 
            this.btApacheRoot.Location = new System.Drawing.Point(15, 165);
            this.btApacheRoot.Name = "btApacheRoot";
            this.btApacheRoot.Size = new System.Drawing.Size(81, 23);
            this.btApacheRoot.TabIndex = 8;
            this.btApacheRoot.Text = "Root Folder";
            this.btApacheRoot.UseVisualStyleBackColor = true;
            this.btApacheRoot.Click += new System.EventHandler(this.btApacheRoot_Click);
            // 
            // ledApache
            // 
            this.ledApache.Image = ((System.Drawing.Image)(resources.GetObject("ledApache.Image")));
            this.ledApache.InitialImage = ((System.Drawing.Image)(resources.GetObject("ledApache.InitialImage")));
            this.ledApache.Location = new System.Drawing.Point(39, 19);
            this.ledApache.Name = "ledApache";
            this.ledApache.Size = new System.Drawing.Size(32, 32);
            this.ledApache.TabIndex = 6;
            this.ledApache.TabStop = false;
            this.ledApache.WaitOnLoad = true;
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(15, 52);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(81, 31);
            this.pictureBox2.TabIndex = 7;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.WaitOnLoad = true;
            // 
            // btStopApache
            // 
            this.btStopApache.Location = new System.Drawing.Point(15, 118);
            this.btStopApache.Name = "btStopApache";
            this.btStopApache.Size = new System.Drawing.Size(81, 23);
            this.btStopApache.TabIndex = 5;
            this.btStopApache.Text = "Stop";
            this.btStopApache.UseVisualStyleBackColor = true;
            this.btStopApache.Click += new System.EventHandler(this.btStopApache_Click);
            // 
            // btStartApache
            // 
            this.btStartApache.Location = new System.Drawing.Point(15, 89);
            this.btStartApache.Name = "btStartApache";
            this.btStartApache.Size = new System.Drawing.Size(81, 23);
            this.btStartApache.TabIndex = 4;
            this.btStartApache.Text = "Start";
            this.btStartApache.UseVisualStyleBackColor = true;
            this.btStartApache.Click += new System.EventHandler(this.btStartApache_Click);
            // 
            // groupBoxMySql
            // 
            this.groupBoxMySql.Controls.Add(this.btConsole);
            this.groupBoxMySql.Controls.Add(this.btMySqlDocs);
            this.groupBoxMySql.Controls.Add(this.btGUIAdmin);
            this.groupBoxMySql.Controls.Add(this.ledMySql);
            this.groupBoxMySql.Controls.Add(this.pictureBox3);
            this.groupBoxMySql.Controls.Add(this.btStopMySql);
            this.groupBoxMySql.Controls.Add(this.btStartMySql);
            this.groupBoxMySql.Location = new System.Drawing.Point(136, 6);
            this.groupBoxMySql.Name = "groupBoxMySql";
            this.groupBoxMySql.Size = new System.Drawing.Size(112, 263);
            this.groupBoxMySql.TabIndex = 9;
            this.groupBoxMySql.TabStop = false;
            // 
            // btConsole
            // 
            this.btConsole.Location = new System.Drawing.Point(16, 194);
            this.btConsole.Name = "btConsole";
            this.btConsole.Size = new System.Drawing.Size(81, 23);
            this.btConsole.TabIndex = 14;
            this.btConsole.Text = "Console";
            this.btConsole.UseVisualStyleBackColor = true;
            this.btConsole.Click += new System.EventHandler(this.btConsole_Click);
            // 
            // btMySqlDocs
            // 
            this.btMySqlDocs.Enabled = false;
            this.btMySqlDocs.Location = new System.Drawing.Point(16, 223);
            this.btMySqlDocs.Name = "btMySqlDocs";
            this.btMySqlDocs.Size = new System.Drawing.Size(81, 23);
            this.btMySqlDocs.TabIndex = 13;
            this.btMySqlDocs.Text = "MySql Man.";
            this.btMySqlDocs.UseVisualStyleBackColor = true;
            this.btMySqlDocs.Click += new System.EventHandler(this.btMySqlDocs_Click);
            // 
            // btGUIAdmin
            // 
            this.btGUIAdmin.Enabled = false;
            this.btGUIAdmin.Location = new System.Drawing.Point(16, 165);
            this.btGUIAdmin.Name = "btGUIAdmin";
            this.btGUIAdmin.Size = new System.Drawing.Size(81, 23);
            this.btGUIAdmin.TabIndex = 12;
            this.btGUIAdmin.Text = "GUI Admin";
            this.btGUIAdmin.UseVisualStyleBackColor = true;
            this.btGUIAdmin.Click += new System.EventHandler(this.btGUIAdmin_Click);
            // 
            // ledMySql
            // 
            this.ledMySql.Image = ((System.Drawing.Image)(resources.GetObject("ledMySql.Image")));
            this.ledMySql.InitialImage = ((System.Drawing.Image)(resources.GetObject("ledMySql.InitialImage")));
            this.ledMySql.Location = new System.Drawing.Point(40, 20);
            this.ledMySql.Name = "ledMySql";
            this.ledMySql.Size = new System.Drawing.Size(32, 32);
            this.ledMySql.TabIndex = 9;
            this.ledMySql.TabStop = false;
            this.ledMySql.WaitOnLoad = true;
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new System.Drawing.Point(16, 53);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(81, 28);
            this.pictureBox3.TabIndex = 8;
            this.pictureBox3.TabStop = false;
            this.pictureBox3.WaitOnLoad = true;
            // 
            // btStopMySql
            // 
            this.btStopMySql.Location = new System.Drawing.Point(16, 118);
            this.btStopMySql.Name = "btStopMySql";
            this.btStopMySql.Size = new System.Drawing.Size(81, 23);
            this.btStopMySql.TabIndex = 11;
            this.btStopMySql.Text = "Stop";
            this.btStopMySql.UseVisualStyleBackColor = true;
            this.btStopMySql.Click += new System.EventHandler(this.btStopMySql_Click);
            // 
            // btStartMySql
            // 
            this.btStartMySql.Location = new System.Drawing.Point(16, 89);
            this.btStartMySql.Name = "btStartMySql";
            this.btStartMySql.Size = new System.Drawing.Size(81, 23);
            this.btStartMySql.TabIndex = 10;
            this.btStartMySql.Text = "Start";
            this.btStartMySql.UseVisualStyleBackColor = true;
            this.btStartMySql.Click += new System.EventHandler(this.btStartMySql_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Text = "PJAppSrv v.3";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.Click += new System.EventHandler(this.notifyIcon1_Click);
            // 
            // btHide
            // 
            this.btHide.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btHide.Location = new System.Drawing.Point(319, 6);
            this.btHide.Name = "btHide";
            this.btHide.Size = new System.Drawing.Size(96, 45);
            this.btHide.TabIndex = 10;
            this.btHide.Text = "Hide";
            this.btHide.UseVisualStyleBackColor = true;
            this.btHide.Click += new System.EventHandler(this.btHide_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(258, 243);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(167, 37);
            this.pictureBox1.TabIndex = 11;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.WaitOnLoad = true;
            // 
            // btAbout
            // 
            this.btAbout.Location = new System.Drawing.Point(319, 86);
            this.btAbout.Name = "btAbout";
            this.btAbout.Size = new System.Drawing.Size(96, 23);
            this.btAbout.TabIndex = 12;
            this.btAbout.Text = "About";
            this.btAbout.UseVisualStyleBackColor = true;
            this.btAbout.Click += new System.EventHandler(this.btAbout_Click);
            // 
            // btExit
            // 
            this.btExit.Location = new System.Drawing.Point(319, 144);
            this.btExit.Name = "btExit";
            this.btExit.Size = new System.Drawing.Size(96, 23);
            this.btExit.TabIndex = 13;
            this.btExit.Text = "Exit";
            this.btExit.UseVisualStyleBackColor = true;
            this.btExit.Click += new System.EventHandler(this.btExit_Click);
            // 
            // btSettings
            // 
            this.btSettings.Location = new System.Drawing.Point(319, 57);
            this.btSettings.Name = "btSettings";
            this.btSettings.Size = new System.Drawing.Size(96, 23);
            this.btSettings.TabIndex = 14;
            this.btSettings.Text = "Settings";
            this.btSettings.UseVisualStyleBackColor = true;
            this.btSettings.Click += new System.EventHandler(this.btSettings_Click);
            // 
            // mysqlLauncher
            // 
            this.mysqlLauncher.StartInfo.CreateNoWindow = true;
            this.mysqlLauncher.StartInfo.Domain = "";
            this.mysqlLauncher.StartInfo.LoadUserProfile = false;
            this.mysqlLauncher.StartInfo.Password = null;
            this.mysqlLauncher.StartInfo.StandardErrorEncoding = null;
            this.mysqlLauncher.StartInfo.StandardOutputEncoding = null;
            this.mysqlLauncher.StartInfo.UserName = "";
            this.mysqlLauncher.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            this.mysqlLauncher.SynchronizingObject = this;
            // 
            // btOnlineHelp
            // 
            this.btOnlineHelp.Location = new System.Drawing.Point(319, 115);
            this.btOnlineHelp.Name = "btOnlineHelp";
            this.btOnlineHelp.Size = new System.Drawing.Size(96, 23);
            this.btOnlineHelp.TabIndex = 15;
            this.btOnlineHelp.Text = "Help";
            this.btOnlineHelp.UseVisualStyleBackColor = true;
            this.btOnlineHelp.Click += new System.EventHandler(this.btOnlineHelp_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btHide;
            this.ClientSize = new System.Drawing.Size(424, 277);
            this.ControlBox = false;
            this.Controls.Add(this.btOnlineHelp);
            this.Controls.Add(this.btSettings);
            this.Controls.Add(this.btExit);
            this.Controls.Add(this.btAbout);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btHide);
            this.Controls.Add(this.groupBoxMySql);
            this.Controls.Add(this.groupBoxApache);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "PJAppSrv - v.3";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new EventHandler(this.MainForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.groupBoxApache.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ledApache)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.groupBoxMySql.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ledMySql)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Private properties

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Launches the web server hidden and without a window. Its FileName is set only in
        /// MainForm_Load, so Start relies on the load handler having run.
        /// </summary>
        private Process apacheLauncher;
        private System.Windows.Forms.GroupBox groupBoxApache;
        private System.Windows.Forms.PictureBox ledApache;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Button btStopApache;
        private System.Windows.Forms.Button btStartApache;
        private System.Windows.Forms.GroupBox groupBoxMySql;
        private System.Windows.Forms.PictureBox ledMySql;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Button btStopMySql;
        private System.Windows.Forms.Button btStartMySql;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.Button btHide;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btExit;
        private System.Windows.Forms.Button btAbout;
        private System.Windows.Forms.Button btApacheRoot;
        private System.Windows.Forms.Button btRunBrowser;
        private System.Windows.Forms.Button btSettings;
        /// <summary>
        /// Same hidden launch setup as apacheLauncher, for the database server, with its FileName
        /// also set in MainForm_Load.
        /// </summary>
        private Process mysqlLauncher;
        private System.Windows.Forms.Button btConsole;
        /// <summary>
        /// Public, unlike most controls. MainForm_Load enables it only when the resolved PHP manual
        /// file exists.
        /// </summary>
        public System.Windows.Forms.Button btPhpManual;
        public System.Windows.Forms.Button btMySqlDocs;
        public System.Windows.Forms.Button btGUIAdmin;
        private System.Windows.Forms.Button btOnlineHelp;
        /// <summary>
        /// True until the first Hide shows the balloon tip, so the "click this icon" hint appears
        /// once per run.
        /// </summary>
        private bool flagUniqueBallon = true;
        /// <summary>
        /// Dialog instances are created with the form and reused on every click, so their state
        /// persists between openings.
        /// </summary>
        private Settings mySetting = new Settings();
        private About myAbout = new About();
        private HelpForm myHelpForm = new HelpForm();

        #endregion

        /// <summary>
        /// Looks for autorunurl.ini under the stored RootPath before building the controls. The
        /// splash is shown only without that file, because in autorun mode the form hides itself
        /// right after launching. On a first run the default path is used.
        /// </summary>
        public MainForm()
        {
            if(!File.Exists(getRegValue("RootPath", @"C:\Programs\PJAppSrv_v3") + "\\autorunurl.ini"))
                SplashScreen.ShowSplash();

            InitializeComponent();
            this.Text = PRODUCT_NAME;            
        }

        /* 
             * Events
        */
        private void btStartApache_Click(object sender, EventArgs e)
        {
            // No running check happens here. The timer disables this button while a matching
            // process exists, and OpenAutorunUrl calls it directly.
            apacheLauncher.Start();
        }

        private void btStopApache_Click(object sender, EventArgs e)
        {
            string processName;
            try
            {
                // Process.ProcessName throws when the launcher was never started in this run or
                // its process has exited, so the executable's base name is used as a fallback.
                processName = apacheLauncher.ProcessName;
            }
            catch (Exception)
            {
                processName = "pjapache";
            }
            // Matches every process with that name on the machine, including ones started outside
            // this application.
            Process[] apacheProcess = Process.GetProcessesByName(processName);
            if (apacheProcess.Length == 0)
            {
                MessageBox.Show("Unable to found running Apache instance.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            try
            {
                // Kills each match in turn; the first exception ends the loop and shows one
                // message.
                foreach (Process p in apacheProcess)
                {
                    p.Kill();
                }
            }
            catch (System.InvalidOperationException)
            {
                MessageBox.Show("Apache running instance ignores kill command.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception)
            {
                MessageBox.Show("Problem stopping Apache server.", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Order matters: the home directory is found and saved to RootPath first, because the
        /// config templates, button handlers and the next start read it back from the registry. The
        /// initial poll and the splash hiding come last.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // All-off icon until the first poll below picks the real one.
            notifyIcon1.Icon = PJAppSrv.Properties.Resources.PJAS_00;

            // find home directory
            string executablePath = new DirectoryInfo(Application.ExecutablePath).Parent.FullName; //path from executable directory
            try
            {
                // Example: the executable sits in H\a\b. H\a\b has no webapps, so it moves to H\a;
                // that has none either, so it moves to H and stops if webapps is found there.
                // After a third unsuccessful check it moves up once more without checking.
                if (Directory.GetDirectories(executablePath, "webapps").Length == 0)
                {
                    executablePath = Directory.GetParent(executablePath).FullName;
                    if (Directory.GetDirectories(executablePath, "webapps").Length == 0)
                    {
                        executablePath = Directory.GetParent(executablePath).FullName;
                        if (Directory.GetDirectories(executablePath, "webapps").Length == 0)
                            executablePath = Directory.GetParent(executablePath).FullName;
                    }
                }
            }
            catch (Exception) {
                // Reached when, for example, Directory.GetParent returns null at a drive root and
                // reading FullName throws.
                MessageBox.Show("Unable to find PJAppSrv HOME DIRECTORY, application will be terminated.", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Application.Exit();
            }

            setRegValue("RootPath", executablePath);

            // Both server executables are resolved relative to the discovered home folder, not the
            // registry default.
            apacheLauncher.StartInfo.FileName = executablePath + "\\Apache2\\bin\\pjapache.exe";
            mysqlLauncher.StartInfo.FileName = executablePath + "\\Mysql50\\bin\\pjmysqld.exe";


            // check manual files
            string phpManualPath = getRegValue("PhpManual", "");
            // An empty value means no manual is configured yet. The default location is probed,
            // saved if present, and the button enabled only when that file exists.
            if (phpManualPath.Length == 0)
            {
                // check for stable manual file
                if (File.Exists(executablePath + "\\Manuals\\Php52.chm"))
                    setRegValue("PhpManual", executablePath + "\\Manuals\\Php52.chm");
                btPhpManual.Enabled = File.Exists(executablePath + "\\Manuals\\Php52.chm");
            }
            else
            {
                // A stored path that no longer exists is reported and cleared, so the next start
                // falls back to probing the default location; the button stays disabled for this
                // run.
                if (!File.Exists(phpManualPath))
                {
                    MessageBox.Show("Unable to find PHP Manual file stored in settings.\n(" + phpManualPath + ")", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    setRegValue("PhpManual", "");
                }
                btPhpManual.Enabled = File.Exists(phpManualPath);
            }
            // Same probe, validate and clear sequence as the PHP manual, for the MySQL manual.
            string mySQLManualPath = getRegValue("MySqlManual", "");
            if (mySQLManualPath.Length == 0)
            {
                // check for stable manual file
                if (File.Exists(executablePath + "\\Manuals\\Mysql50.chm"))
                    setRegValue("MySqlManual", executablePath + "\\Manuals\\Mysql50.chm");
                btMySqlDocs.Enabled = File.Exists(executablePath + "\\Manuals\\Mysql50.chm");
            }
            else
            {
                if (!File.Exists(mySQLManualPath))
                {
                    MessageBox.Show("Unable to find MySQL Manual file stored in settings.\n(" + mySQLManualPath + ")", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    setRegValue("MySqlManual", "");
                }
                btMySqlDocs.Enabled = File.Exists(mySQLManualPath);
            }
            // Same sequence for the GUI admin executable, which decides whether GUI Admin is
            // enabled.
            string mySQLGUIManagerPath = getRegValue("MySqlGuiAdmin", "");
            if (mySQLGUIManagerPath.Length == 0)
            {
                // check for stable GUI manager executable
                if (File.Exists(executablePath + "\\HeidiSQL32\\heidisql.exe"))
                    setRegValue("MySqlGuiAdmin", executablePath + "\\HeidiSQL32\\heidisql.exe");
                btGUIAdmin.Enabled = File.Exists(executablePath + "\\HeidiSQL32\\heidisql.exe");
            }
            else
            {
                if (!File.Exists(mySQLGUIManagerPath))
                {
                    MessageBox.Show("Unable to find MySQL GUI Manager application as stored in settings.\n(" + mySQLGUIManagerPath + ")", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    setRegValue("MySqlGuiAdmin", "");
                }
                btGUIAdmin.Enabled = File.Exists(mySQLGUIManagerPath);
            }

            // Each config file is generated from its sibling .template with the home path filled
            // in. Each call may ask the user, so up to three prompts can appear during load.
            replaceRootPathInFile(executablePath + "\\Php52\\php.ini");
            replaceRootPathInFile(executablePath + "\\Apache2\\conf\\httpd.conf");
            replaceRootPathInFile(executablePath + "\\Mysql50\\my.ini");

            // Polls once immediately so the LEDs and buttons are correct before the first 1000 ms
            // tick. The handler ignores its arguments, so nulls are fine.
            timer1_Tick(null, null);

            // Uses the X/Y saved by Exit, or else places the form near the bottom-right of the
            // primary screen. Example: a 1920x1080 screen and a 430x310 form give Left =
            // 1920-5-430 = 1485 and Top = 1080-5-60-310 = 705.
            this.Left = Convert.ToInt32(getRegValue("X", Convert.ToString(Screen.PrimaryScreen.Bounds.Width - 5 - this.Bounds.Width)));
            this.Top = Convert.ToInt32(getRegValue("Y", Convert.ToString(Screen.PrimaryScreen.Bounds.Height - 5 - 60 - this.Bounds.Height)));

            SplashScreen.HideSplash();
        }

        /// <summary>
        /// Flags are reset at the start so they reflect only this poll.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            flagApache = false;
            flagMySql = false;
            string processName;

            try
            {
                processName = apacheLauncher.ProcessName;
            }
            catch (Exception)
            {
                processName = "pjapache";
            }
            // Any process with the web server's name counts as running.
            Process[] serverProcess = Process.GetProcessesByName(processName);
            if (serverProcess.Length > 0)
            {
                flagApache = true;
            }
            try
            {
                processName = mysqlLauncher.ProcessName;
            }
            catch (Exception)
            {
                processName = "pjmysqld";
            }
            serverProcess = Process.GetProcessesByName(processName);
            if (serverProcess.Length > 0)
            {
                flagMySql = true;
            }
            if (flagApache)
            {
                ledApache.Image = PJAppSrv.Properties.Resources.green;
            }
            else
            {
                ledApache.Image = PJAppSrv.Properties.Resources.red;
            }
            // Refresh repaints the LED now, rather than waiting for the next paint.
            ledApache.Refresh();
            // Start and Stop are mutually exclusive, based on the poll result.
            btStartApache.Enabled = !flagApache;
            btStopApache.Enabled = flagApache;
            if (flagMySql)
            {
                ledMySql.Image = PJAppSrv.Properties.Resources.green;
            }
            else
            {
                ledMySql.Image = PJAppSrv.Properties.Resources.red;
            }
            ledMySql.Refresh();
            btStartMySql.Enabled = !flagMySql;
            btStopMySql.Enabled = flagMySql;
            btConsole.Enabled = flagMySql;
            // Picks one of four tray icons from the two flags; the suffix reads web then database,
            // so web running alone gives PJAS_10.
            if (flagApache && flagMySql)
            {
                notifyIcon1.Icon = PJAppSrv.Properties.Resources.PJAS_11;
            }
            else if (flagApache && !flagMySql)
            {
                notifyIcon1.Icon = PJAppSrv.Properties.Resources.PJAS_10;
            }
            else if (!flagApache && flagMySql)
            {
                notifyIcon1.Icon = PJAppSrv.Properties.Resources.PJAS_01;
            }
            else
            {
                notifyIcon1.Icon = PJAppSrv.Properties.Resources.PJAS_00;
            }
        }

        /// <summary>
        /// Toggles visibility. Restoring also resets a minimized state and brings the form to the
        /// front.
        /// </summary>
        private void notifyIcon1_Click(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                this.Visible = false;
            }
            else
            {
                this.Visible = true;
                WindowState = FormWindowState.Normal;
                Activate();
            }
        }

        /// <summary>
        /// Also reached through Esc, because btHide is the form's CancelButton, and through
        /// MainForm_Shown when an update is found.
        /// </summary>
        private void btHide_Click(object sender, EventArgs e)
        {
            this.Visible = false;
            if (flagUniqueBallon)
            {
                notifyIcon1.BalloonTipIcon = ToolTipIcon.Info;
                notifyIcon1.BalloonTipTitle = "PJAppSrv v.3";
                notifyIcon1.BalloonTipText = "Click this icon to restore the application.";
                // The balloon is asked to stay for 3000 ms.
                notifyIcon1.ShowBalloonTip(3000);
                flagUniqueBallon = false;
            }
        }

        private void btExit_Click(object sender, EventArgs e)
        {
            // The position is saved only on this path, so closing any other way keeps the previous
            // X/Y.
            setRegValue("X", Convert.ToString(this.Left));
            setRegValue("Y", Convert.ToString(this.Top));

            // Application.Exit raises FormClosing, so the running-server prompt can still cancel
            // the exit after the position has been saved.
            Application.Exit();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only asks for confirmation. Servers started from here are not stopped and keep
            // running after the panel closes.
            if (flagApache || flagMySql)
                if (MessageBox.Show("Some server are running, do you really want to close the control interface?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    e.Cancel = true;

            // Cleared even when the close is cancelled; the next timer tick sets the icon again.
            notifyIcon1.Icon = null;
        }

        /*
                 * Methods
        */
        public void replaceRootPathInFile(String filePath)
        {
            // With no existing file, it is built from filePath + ".template" by replacing every
            // ###PJAPPSRV_HOME### marker with the stored RootPath.
            if (!File.Exists(filePath))
            {
                String text = File.ReadAllText(filePath + ".template");
                String reg = getRegValue("RootPath", @"C:\Programs\PJAppSrv_v3");
                String newText = Regex.Replace(text, "###PJAPPSRV_HOME###", reg);
                File.WriteAllText(filePath, newText);
            }
            else
            {
                // Rebuilds only when the template is newer than the generated file. Answering No
                // leaves both timestamps as they are, so the same question returns on the next
                // start.
                if (File.GetLastWriteTime(filePath + ".template").Ticks > File.GetLastWriteTime(filePath).Ticks)
                    if (MessageBox.Show("A configuration template has been updated, do you want to rebuild the\ncorresponding file: " + filePath + "?\n(the old file will saved as *.bak)", "Configuration update",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // File.Move fails if the destination exists, so the old backup is deleted
                        // first; only one .bak generation is kept.
                        if (File.Exists(filePath + ".bak")) File.Delete(filePath + ".bak");
                        File.Move(filePath, filePath + ".bak");

                        String text = File.ReadAllText(filePath + ".template");
                        String reg = getRegValue("RootPath", @"C:\Programs\PJAppSrv_v3");
                        String newText = Regex.Replace(text, "###PJAPPSRV_HOME###", reg);
                        File.WriteAllText(filePath, newText);
                    }
            }
        }

        /*
                 * Registry functions (on HKLM)
        */
        public static void setRegValue(string name, string value)
        {
            // CreateSubKey opens the key or creates it, writable. Values are written as strings,
            // which getRegValue casts back.
            RegistryKey regKey = Registry.LocalMachine.CreateSubKey(REGISTRY_SETTINGS_KEY);
            if (regKey == null)
            {
                MessageBox.Show("Problem writing setting into Registry, the software will not run properly. To trick this error please contact support@pjappsrv.example", "Errore!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Application.Exit();
                return;
            }
            regKey.SetValue(name, value);
            regKey.Close();
        }

        /// <summary>
        /// Opens the key read-only. GetValue returns defValue only when the name is absent. A
        /// missing key shows a message and leaves the result null.
        /// </summary>
        public static string getRegValue(string name, string defValue)
        {
            string v = null;
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(REGISTRY_SETTINGS_KEY);
            if (regKey == null)
            {
                MessageBox.Show("Problem writing setting into Registry, the software will not run properly. To trick this error please contact support@pjappsrv.example", "Errore!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Application.Exit();
            }
            else
            {
                v = (string)regKey.GetValue(name, defValue);
                regKey.Close();
            }
            return v;
        }

        private void btApacheRoot_Click(object sender, EventArgs e)
        {
            // The webapps folder opens through the shell, and the panel hides so the opened window
            // is not covered by this topmost form.
            Process.Start(getRegValue("RootPath", @"C:\Programs\PJAppSrv_v3") + @"\webapps");
            this.Hide();
        }

        private void btRunBrowser_Click(object sender, EventArgs e)
        {
            openWebPage("http://localhost/");
            this.Hide();
        }

        private void btAbout_Click(object sender, EventArgs e)
        {
            this.myAbout.ShowDialog(this);
        }

        private void btSettings_Click(object sender, EventArgs e)
        {
            this.mySetting.ShowDialog(this);
        }

        private void btStartMySql_Click(object sender, EventArgs e)
        {
            // A one-time notice before the first database start, remembered through the
            // MySQLPassPopupShowed registry value.
            if (getRegValue("MySQLPassPopupShowed", "0") == "0")
            {
                MessageBox.Show("You will not see this message again:\n\nMySQL root password is \"pj\" (without quotes).", "MYSQL ROOT PASSWORD", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                setRegValue("MySQLPassPopupShowed", "1");
            }
            mysqlLauncher.Start();
        }

        /// <summary>
        /// Mirrors btStopApache_Click for the database process name, including the pjmysqld
        /// fallback.
        /// </summary>
        private void btStopMySql_Click(object sender, EventArgs e)
        {
            string processName;
            try
            {
                processName = mysqlLauncher.ProcessName;
            }
            catch (Exception)
            {
                processName = "pjmysqld";
            }
            Process[] mysqlProcess = Process.GetProcessesByName(processName);
            if (mysqlProcess.Length == 0)
            {
                MessageBox.Show("Unable to found running MySql instance.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            try
            {
                foreach (Process p in mysqlProcess)
                {
                    p.Kill();
                }
            }
            catch (System.InvalidOperationException)
            {
                MessageBox.Show("MySql running instance ignores kill command.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception)
            {
                MessageBox.Show("Problem stopping MySql server.", "Errore", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void btGUIAdmin_Click(object sender, EventArgs e)
        {
            // The default is built from RootPath every time, even when a stored MySqlGuiAdmin
            // value is used instead.
            Process.Start(
                getRegValue("MySqlGuiAdmin", getRegValue("RootPath", @"C:\Programs\PJAppSrv_v3") + @"\HeidiSQL32\heidisql.exe")
            );
            this.Hide();
        }

        private void btMySqlDocs_Click(object sender, EventArgs e)
        {
            Process.Start(
                getRegValue("MySqlManual", getRegValue("RootPath", @"C:\Programs\PJAppSrv_v3") + @"\Manuals\Mysql50.chm")
            );
            this.Hide();
        }

        private void btPhpManual_Click(object sender, EventArgs e)
        {
            Process.Start(
                getRegValue("PhpManual", getRegValue("RootPath", @"C:\Programs\PJAppSrv_v3") + @"\Manuals\Php52.chm")
            );
            this.Hide();
        }

        private void btConsole_Click(object sender, EventArgs e)
        {
            // The client is started with "-u root -p", so it prompts for the password in its own
            // console window.
            MessageBox.Show("To login you have to insert your root password.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            Process.Start(
                getRegValue("RootPath", @"C:\Programs\PJAppSrv_v3") + @"\Mysql50\bin\mysql.exe", "-u root -p"
            );
            this.Hide();
        }

        private void btOnlineHelp_Click(object sender, EventArgs e)
        {
            // Modeless and reused, so repeated clicks show the same help window.
            this.myHelpForm.Show();
            this.Hide();
        }

        /*
         * Static methods
         */
        public static void openWebPage(String url)
        {
            // UseShellExecute hands the URL to the system's default handler. Any failure is
            // swallowed with no feedback to the user.
            try
            {
                ProcessStartInfo PSInfo = new ProcessStartInfo();
                PSInfo.FileName = url;
                PSInfo.UseShellExecute = true;
                Process.Start(PSInfo);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true when the server answered with a non-blank body, whatever the user chooses
        /// in the dialog. A network or read failure returns false.
        /// </summary>
        public static Boolean checkForUpdates()
        {
            Boolean updateAvailable = false;

            try
            {
                WebClient client = new WebClient();
                // The response body, when not blank, is the release description shown in the
                // dialog.
                Stream updateResponse = client.OpenRead("http://www.updates.example/PJAppSrv/updates.php?mode=CHK&ver=" + PRODUCT_VER_FOR_UPDATES);
                StreamReader r = new StreamReader(updateResponse);
                string versionFeaturesStr = r.ReadToEnd();
                if (versionFeaturesStr.Trim().Length > 0) // RESPONSE EMPTY => NO UPDATES
                {
                    if (MessageBox.Show("There are a new release of PJAppSrv available online;\n\n" + versionFeaturesStr.Trim() + "\n\nDo you want to know new features?",
                        "Software update is available", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                    {
                        openWebPage("http://www.updates.example/PJAppSrv/updates.php?mode=DET&ver=" + PRODUCT_VER_FOR_UPDATES);
                    }
                    updateAvailable = true;
                }
            }
            catch (Exception) // NO INTERNET CONNECTION
            {
            }
            return updateAvailable;
        }

        /*
         * Autostart contained URL in "autorunurl.ini"
         */
        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Short-circuits: a successful autorun skips the update check. The check runs only
            // when CheckForUpdates is "1", which is also the default, and a found update hides the
            // form through btHide_Click.
            if (!OpenAutorunUrl() && getRegValue("CheckForUpdates", "1") == "1" && checkForUpdates())
            {
                btHide_Click(null, null);
            }
        }

        /// <summary>
        /// Starts the web server, waits until the URL from autorunurl.ini answers, then starts the
        /// database, opens the URL and hides the form. It returns true only when all of that
        /// completes.
        /// </summary>
        private Boolean OpenAutorunUrl()
        {
            Boolean retVal = false;
            if (File.Exists(getRegValue("RootPath", @"C:\Programs\PJAppSrv_v3") + "\\autorunurl.ini"))
            {
                String url = File.ReadAllText(getRegValue("RootPath", @"C:\Programs\PJAppSrv_v3") + "\\autorunurl.ini");
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.Timeout = 20000; //20s
                try
                {
                    btStartApache_Click(null, null);
                    // The deadline is 20 s after the web server is started. Each attempt also has
                    // its own 20 s request timeout.
                    DateTime timeoutTime = DateTime.Now.AddMilliseconds(request.Timeout);
                    while (true)
                    {
                        try
                        {
                            // Success is any response without an exception. An error status such
                            // as 404 skips the retry filter and goes straight to the outer catch.
                            request.GetResponse(); // VERIFY TO SUCCESS GET ELSE GO TO CATCH FOR STOP APACHE
                            break;
                        }
                        catch (WebException ex) when (ex.Status == WebExceptionStatus.ConnectFailure && DateTime.Now < timeoutTime) // APACHE NOT YET LISTENING
                        {
                            // Retries every 250 ms only while the connection is refused and the
                            // deadline has not passed. A new request is built because a
                            // HttpWebRequest cannot be sent again after GetResponse.
                            System.Threading.Thread.Sleep(250);
                            request = (HttpWebRequest)HttpWebRequest.Create(url);
                            request.Timeout = 20000; //20s
                        }
                    }
                    // The database is started only after the web server has answered.
                    btStartMySql_Click(null, null);
                    // Line breaks from the file are stripped only for the browser call; the polled
                    // request used the raw file text.
                    openWebPage(url.Replace("\n", "").Replace("\r", ""));
                    this.Hide();

                    retVal = true;
                }
                catch (WebException)
                {
                    // Stops the just-started web server so a failed autorun does not leave it
                    // running.
                    btStopApache_Click(null, null);
                    MessageBox.Show("Founded an [autorunurl.ini] file but opening \nthe URL with Apache server reach timeout of 20 seconds.\n(May be the URL is on a different port compared to the Apache settings?)", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }

            return retVal;
        }
    }
}
