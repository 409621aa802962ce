namespace galneTra.Prog
{
	partial class FormProg01Wait
	{
		/// <summary>
		/// Components
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label WaitString;
		private System.Windows.Forms.Timer timerHide;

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
			this.components = new System.ComponentModel.Container();
			this.WaitString = new System.Windows.Forms.Label();
			this.timerHide = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// WaitString
			// 
			this.WaitString.Dock = System.Windows.Forms.DockStyle.Fill;
			this.WaitString.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.WaitString.ForeColor = System.Drawing.Color.Red;
			this.WaitString.Location = new System.Drawing.Point(0, 0);
			this.WaitString.Name = "WaitString";
			this.WaitString.Size = new System.Drawing.Size(360, 120);
			this.WaitString.TabIndex = 0;
			this.WaitString.Text = "Please wait...";
			this.WaitString.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// timerHide
			// 
			this.timerHide.Tick += new System.EventHandler(this.timerHide_Tick);
			// 
			// FormProg01Wait
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.LightYellow;
			this.ClientSize = new System.Drawing.Size(360, 120);
			this.ControlBox = false;
			this.Controls.Add(this.WaitString);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormProg01Wait";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
