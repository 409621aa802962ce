namespace galneTra.Prog
{
	partial class FormProg00PinCode
	{
		/// <summary>
		/// Components
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label lbTitle;
		private System.Windows.Forms.TextBox tbPinCode;
		private System.Windows.Forms.Button btnEnter;
		private System.Windows.Forms.Label lbMessage;
		private System.Windows.Forms.Timer timerClose;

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
			this.lbTitle = new System.Windows.Forms.Label();
			this.tbPinCode = new System.Windows.Forms.TextBox();
			this.btnEnter = new System.Windows.Forms.Button();
			this.lbMessage = new System.Windows.Forms.Label();
			this.timerClose = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// lbTitle
			// 
			this.lbTitle.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbTitle.Location = new System.Drawing.Point(154, 150);
			this.lbTitle.Name = "lbTitle";
			this.lbTitle.Size = new System.Drawing.Size(700, 40);
			this.lbTitle.TabIndex = 0;
			this.lbTitle.Text = "PinCodePleaseEnterPinCode";
			this.lbTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// tbPinCode
			// 
			this.tbPinCode.Font = new System.Drawing.Font("Tahoma", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbPinCode.Location = new System.Drawing.Point(379, 240);
			this.tbPinCode.MaxLength = 9;
			this.tbPinCode.Name = "tbPinCode";
			this.tbPinCode.PasswordChar = '*';
			this.tbPinCode.Size = new System.Drawing.Size(250, 46);
			this.tbPinCode.TabIndex = 1;
			this.tbPinCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// btnEnter
			// 
			this.btnEnter.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnEnter.Location = new System.Drawing.Point(410, 330);
			this.btnEnter.Name = "btnEnter";
			this.btnEnter.Size = new System.Drawing.Size(188, 71);
			this.btnEnter.TabIndex = 2;
			this.btnEnter.Text = "PinCodeEnter";
			this.btnEnter.UseVisualStyleBackColor = true;
			this.btnEnter.Click += new System.EventHandler(this.btnEnter_Click);
			// 
			// lbMessage
			// 
			this.lbMessage.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbMessage.ForeColor = System.Drawing.Color.Red;
			this.lbMessage.Location = new System.Drawing.Point(154, 440);
			this.lbMessage.Name = "lbMessage";
			this.lbMessage.Size = new System.Drawing.Size(700, 40);
			this.lbMessage.TabIndex = 3;
			this.lbMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// timerClose
			// 
			this.timerClose.Tick += new System.EventHandler(this.timerClose_Tick);
			// 
			// FormProg00PinCode
			// 
			this.AcceptButton = this.btnEnter;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(1008, 729);
			this.ControlBox = false;
			this.Controls.Add(this.lbMessage);
			this.Controls.Add(this.btnEnter);
			this.Controls.Add(this.tbPinCode);
			this.Controls.Add(this.lbTitle);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormProg00PinCode";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
