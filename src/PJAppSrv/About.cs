/*
 * Shows the product name in a fixed dialog. Its OK button is also the accept button, so it closes
 * the dialog with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace PJAppSrv
{
    public class About : Form
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbProduct = new System.Windows.Forms.Label();
            this.btOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbProduct
            // 
            this.lbProduct.Location = new System.Drawing.Point(12, 12);
            this.lbProduct.Name = "lbProduct";
            this.lbProduct.Size = new System.Drawing.Size(260, 40);
            this.lbProduct.Text = "PJAppSrv - rel 3.1\nApache, PHP and MySQL control panel";
            // 
            // btOk
            // 
            this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOk.Location = new System.Drawing.Point(197, 60);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(75, 23);
            this.btOk.Text = "OK";
            this.btOk.UseVisualStyleBackColor = true;
            // 
            // About
            // 
            this.AcceptButton = this.btOk;
            this.ClientSize = new System.Drawing.Size(284, 95);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.lbProduct);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lbProduct;
        private System.Windows.Forms.Button btOk;

        public About()
        {
            InitializeComponent();
        }
    }
}
