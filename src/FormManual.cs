/*
 * A borderless, topmost form that shows the HTML manual in a web browser control sized to the
 * screen, with a Back button that closes it. When index.html is missing, the constructor flags it
 * and returns before any sizing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;


namespace galneTra
{
    public class FormManual : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.Button buttonQuitManual;

        /// <summary>
        /// Cleared when index.html is missing, so whoever created the form can tell there is
        /// nothing to show.
        /// </summary>
        public bool isManualPresent = true; 
        public FormManual()
        {
            InitializeComponent();

            string pathManual = Globals.getDirectories().ManualDirPath + "/index.html";
            if (!File.Exists(pathManual))
            {
                isManualPresent = false;
                Close();
                return;
            }


            ClientSize = new System.Drawing.Size(VMCConfig.getScreenW(), VMCConfig.getScreenH());

            // The browser keeps equal margins: with a screen 1024 wide and Left 64, Width becomes
            // 1024 - 128 = 896.
            webBrowser1.Width = VMCConfig.getScreenW() - webBrowser1.Left * 2;
            webBrowser1.Height = VMCConfig.getScreenH() - webBrowser1.Top * 2;

            Utils.mySetWebBroser(webBrowser1, pathManual, "");
        }

        private void buttonQuitManual_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.buttonQuitManual = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.AllowWebBrowserDrop = false;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new System.Drawing.Point(64, 124);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.Size = new System.Drawing.Size(250, 250);
            this.webBrowser1.TabIndex = 4;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            // 
            // buttonQuitManual
            // 
            this.buttonQuitManual.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonQuitManual.Location = new System.Drawing.Point(64, 31);
            this.buttonQuitManual.Name = "buttonQuitManual";
            this.buttonQuitManual.Size = new System.Drawing.Size(133, 56);
            this.buttonQuitManual.TabIndex = 13;
            this.buttonQuitManual.Text = "Back";
            this.buttonQuitManual.UseVisualStyleBackColor = true;
            this.buttonQuitManual.Click += new System.EventHandler(this.buttonQuitManual_Click);
            // 
            // FormManual
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1050, 768);
            this.ControlBox = false;
            this.Controls.Add(this.buttonQuitManual);
            this.Controls.Add(this.webBrowser1);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormManual";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
