/*
 * Shows a borderless, topmost, centred loading window; ShowSplash keeps the instance in
 * MainForm.mySplashScreen, and HideSplash closes it and clears that field.
 */
using System;
using System.Windows.Forms;

namespace PJAppSrv
{
    public class SplashScreen : Form
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbProduct = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbProduct
            // 
            this.lbProduct.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
            this.lbProduct.Name = "lbProduct";
            this.lbProduct.Text = "PJAppSrv - rel 3.1\nloading...";
            this.lbProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SplashScreen
            // 
            this.ClientSize = new System.Drawing.Size(300, 120);
            this.Controls.Add(this.lbProduct);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SplashScreen";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lbProduct;

        public SplashScreen()
        {
            InitializeComponent();
        }

        public static void ShowSplash()
        {
            MainForm.mySplashScreen = new SplashScreen();
            MainForm.mySplashScreen.Show();
            // Processes pending window messages so the splash paints before loading continues on
            // this thread.
            Application.DoEvents();
        }

        public static void HideSplash()
        {
            // Makes HideSplash do nothing if it is called twice or before ShowSplash.
            if (MainForm.mySplashScreen != null)
            {
                MainForm.mySplashScreen.Close();
                MainForm.mySplashScreen = null;
            }
        }
    }
}
