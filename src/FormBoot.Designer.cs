namespace galneTra
{
    partial class FormBoot
    {
        /// <summary>
        /// Components
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lbDateTime;
        private System.Windows.Forms.Label lbFirmwareVers;
        private System.Windows.Forms.Label lbExtMessage;
        private System.Windows.Forms.Label lbIPText;
        private System.Windows.Forms.Label lbIP;
        private System.Windows.Forms.Label lbMacText;
        private System.Windows.Forms.Label lbEspid;

        #region Codice generato da Progettazione Windows Form

        /// <summary>
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbDateTime = new System.Windows.Forms.Label();
            this.lbFirmwareVers = new System.Windows.Forms.Label();
            this.lbExtMessage = new System.Windows.Forms.Label();
            this.lbIPText = new System.Windows.Forms.Label();
            this.lbIP = new System.Windows.Forms.Label();
            this.lbMacText = new System.Windows.Forms.Label();
            this.lbEspid = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbDateTime
            // 
            this.lbDateTime.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbDateTime.Location = new System.Drawing.Point(704, 20);
            this.lbDateTime.Name = "lbDateTime";
            this.lbDateTime.Size = new System.Drawing.Size(300, 30);
            this.lbDateTime.TabIndex = 0;
            this.lbDateTime.Text = "lbDateTime";
            this.lbDateTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbFirmwareVers
            // 
            this.lbFirmwareVers.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbFirmwareVers.Location = new System.Drawing.Point(20, 20);
            this.lbFirmwareVers.Name = "lbFirmwareVers";
            this.lbFirmwareVers.Size = new System.Drawing.Size(660, 30);
            this.lbFirmwareVers.TabIndex = 1;
            this.lbFirmwareVers.Text = "lbFirmwareVers";
            this.lbFirmwareVers.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbExtMessage
            // 
            this.lbExtMessage.Font = new System.Drawing.Font("Tahoma", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbExtMessage.ForeColor = System.Drawing.Color.Red;
            this.lbExtMessage.Location = new System.Drawing.Point(20, 300);
            this.lbExtMessage.Name = "lbExtMessage";
            this.lbExtMessage.Size = new System.Drawing.Size(984, 120);
            this.lbExtMessage.TabIndex = 2;
            this.lbExtMessage.Text = "lbExtMessage";
            this.lbExtMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbIPText
            // 
            this.lbIPText.AutoSize = true;
            this.lbIPText.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbIPText.Location = new System.Drawing.Point(20, 660);
            this.lbIPText.Name = "lbIPText";
            this.lbIPText.Size = new System.Drawing.Size(110, 23);
            this.lbIPText.TabIndex = 3;
            this.lbIPText.Text = "IP address:";
            // 
            // lbIP
            // 
            this.lbIP.AutoSize = true;
            this.lbIP.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbIP.Location = new System.Drawing.Point(200, 660);
            this.lbIP.Name = "lbIP";
            this.lbIP.Size = new System.Drawing.Size(40, 23);
            this.lbIP.TabIndex = 4;
            this.lbIP.Text = "lbIP";
            // 
            // lbMacText
            // 
            this.lbMacText.AutoSize = true;
            this.lbMacText.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbMacText.Location = new System.Drawing.Point(20, 700);
            this.lbMacText.Name = "lbMacText";
            this.lbMacText.Size = new System.Drawing.Size(125, 23);
            this.lbMacText.TabIndex = 5;
            this.lbMacText.Text = "Mac address:";
            // 
            // lbEspid
            // 
            this.lbEspid.AutoSize = true;
            this.lbEspid.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbEspid.Location = new System.Drawing.Point(200, 700);
            this.lbEspid.Name = "lbEspid";
            this.lbEspid.Size = new System.Drawing.Size(70, 23);
            this.lbEspid.TabIndex = 6;
            this.lbEspid.Text = "lbEspid";
            // 
            // FormBoot
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1024, 768);
            this.ControlBox = false;
            this.Controls.Add(this.lbEspid);
            this.Controls.Add(this.lbMacText);
            this.Controls.Add(this.lbIP);
            this.Controls.Add(this.lbIPText);
            this.Controls.Add(this.lbExtMessage);
            this.Controls.Add(this.lbFirmwareVers);
            this.Controls.Add(this.lbDateTime);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormBoot";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
