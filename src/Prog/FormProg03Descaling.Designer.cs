namespace galneTra.Prog
{
    partial class FormProg03Descaling
    {
        /// <summary>
        /// Components
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label TitleText;
        private System.Windows.Forms.Label Progress;
        private System.Windows.Forms.Label TimeRemain;
        private System.Windows.Forms.Button ButtonLeft;
        private System.Windows.Forms.Button ButtonRight;
        private System.Windows.Forms.Label WaitString;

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
            this.TitleText = new System.Windows.Forms.Label();
            this.Progress = new System.Windows.Forms.Label();
            this.TimeRemain = new System.Windows.Forms.Label();
            this.ButtonLeft = new System.Windows.Forms.Button();
            this.ButtonRight = new System.Windows.Forms.Button();
            this.WaitString = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // TitleText
            // 
            this.TitleText.AutoSize = true;
            this.TitleText.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TitleText.Location = new System.Drawing.Point(154, 62);
            this.TitleText.Name = "TitleText";
            this.TitleText.Size = new System.Drawing.Size(72, 25);
            this.TitleText.TabIndex = 0;
            this.TitleText.Text = "Titolo";
            this.TitleText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Progress
            // 
            this.Progress.AutoSize = true;
            this.Progress.BackColor = System.Drawing.Color.Transparent;
            this.Progress.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Progress.Location = new System.Drawing.Point(155, 213);
            this.Progress.Name = "Progress";
            this.Progress.Size = new System.Drawing.Size(168, 46);
            this.Progress.TabIndex = 1;
            this.Progress.Text = "Firmware: V1.00\r\nRiga2";
            // 
            // TimeRemain
            // 
            this.TimeRemain.AutoSize = true;
            this.TimeRemain.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TimeRemain.Location = new System.Drawing.Point(155, 308);
            this.TimeRemain.Name = "TimeRemain";
            this.TimeRemain.Size = new System.Drawing.Size(129, 23);
            this.TimeRemain.TabIndex = 2;
            this.TimeRemain.Text = "TimeRemain";
            this.TimeRemain.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ButtonLeft
            // 
            this.ButtonLeft.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonLeft.Location = new System.Drawing.Point(159, 545);
            this.ButtonLeft.Name = "ButtonLeft";
            this.ButtonLeft.Size = new System.Drawing.Size(188, 71);
            this.ButtonLeft.TabIndex = 3;
            this.ButtonLeft.Text = "ButtonLeft";
            this.ButtonLeft.UseVisualStyleBackColor = true;
            this.ButtonLeft.Click += new System.EventHandler(this.ButtonLeft_Click);
            // 
            // ButtonRight
            // 
            this.ButtonRight.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonRight.Location = new System.Drawing.Point(643, 545);
            this.ButtonRight.Name = "ButtonRight";
            this.ButtonRight.Size = new System.Drawing.Size(188, 71);
            this.ButtonRight.TabIndex = 4;
            this.ButtonRight.Text = "ButtonRight";
            this.ButtonRight.UseVisualStyleBackColor = true;
            this.ButtonRight.Click += new System.EventHandler(this.ButtonRight_Click);
            this.ButtonRight.Enter += new System.EventHandler(this.ButtonRight_Enter);
            // 
            // WaitString
            // 
            this.WaitString.AutoSize = true;
            this.WaitString.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WaitString.Location = new System.Drawing.Point(444, 569);
            this.WaitString.Name = "WaitString";
            this.WaitString.Size = new System.Drawing.Size(137, 23);
            this.WaitString.TabIndex = 5;
            this.WaitString.Text = "Please wait...";
            this.WaitString.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FormProg03Descaling
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1008, 729);
            this.ControlBox = false;
            this.Controls.Add(this.WaitString);
            this.Controls.Add(this.ButtonRight);
            this.Controls.Add(this.ButtonLeft);
            this.Controls.Add(this.TimeRemain);
            this.Controls.Add(this.Progress);
            this.Controls.Add(this.TitleText);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProg03Descaling";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
