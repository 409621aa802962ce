namespace galneTra
{
	partial class FormLoadTranslations
	{
		/// <summary>
		/// Components
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label lbTitle;
		private System.Windows.Forms.Label lbFileName;
		private System.Windows.Forms.ProgressBar progressBar;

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
			this.lbTitle = new System.Windows.Forms.Label();
			this.lbFileName = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// lbTitle
			// 
			this.lbTitle.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbTitle.Location = new System.Drawing.Point(12, 20);
			this.lbTitle.Name = "lbTitle";
			this.lbTitle.Size = new System.Drawing.Size(456, 30);
			this.lbTitle.TabIndex = 0;
			this.lbTitle.Text = "Loading translations...";
			this.lbTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lbFileName
			// 
			this.lbFileName.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbFileName.Location = new System.Drawing.Point(12, 60);
			this.lbFileName.Name = "lbFileName";
			this.lbFileName.Size = new System.Drawing.Size(456, 20);
			this.lbFileName.TabIndex = 1;
			this.lbFileName.Text = "";
			this.lbFileName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(40, 95);
			this.progressBar.Maximum = 3;
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(400, 25);
			this.progressBar.TabIndex = 2;
			// 
			// FormLoadTranslations
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(480, 140);
			this.ControlBox = false;
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.lbFileName);
			this.Controls.Add(this.lbTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormLoadTranslations";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Shown += new System.EventHandler(this.FormLoadTranslations_Shown);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
