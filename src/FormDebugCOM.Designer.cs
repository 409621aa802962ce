namespace galneTra
{
    partial class FormDebugCOM
    {
        private System.ComponentModel.IContainer components = null;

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
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.btnClearConsole = new System.Windows.Forms.Button();
            this.btnPROG = new System.Windows.Forms.Button();
            this.btnFREEVEND = new System.Windows.Forms.Button();
            this.labPersonSensor = new System.Windows.Forms.Label();
            this.btnToggleScrollLock = new System.Windows.Forms.Button();
            this.labCupSensor = new System.Windows.Forms.Label();
            this.labUser = new System.Windows.Forms.Label();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.laSnackSelAvail = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBox2
            // 
            this.textBox2.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox2.Location = new System.Drawing.Point(343, 1);
            this.textBox2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBox2.Multiline = true;
            this.textBox2.Name = "textBox2";
            this.textBox2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox2.Size = new System.Drawing.Size(671, 47);
            this.textBox2.TabIndex = 1;
            // 
            // btnClearConsole
            // 
            this.btnClearConsole.Location = new System.Drawing.Point(4, 1);
            this.btnClearConsole.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnClearConsole.Name = "btnClearConsole";
            this.btnClearConsole.Size = new System.Drawing.Size(72, 37);
            this.btnClearConsole.TabIndex = 3;
            this.btnClearConsole.Text = "Clear";
            this.btnClearConsole.UseVisualStyleBackColor = true;
            this.btnClearConsole.Click += new System.EventHandler(this.btnClearConsole_Click);
            // 
            // btnPROG
            // 
            this.btnPROG.Location = new System.Drawing.Point(84, 1);
            this.btnPROG.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnPROG.Name = "btnPROG";
            this.btnPROG.Size = new System.Drawing.Size(72, 37);
            this.btnPROG.TabIndex = 4;
            this.btnPROG.Text = "Prog";
            this.btnPROG.UseVisualStyleBackColor = true;
            this.btnPROG.Click += new System.EventHandler(this.btnPROG_Click);
            // 
            // btnFREEVEND
            // 
            this.btnFREEVEND.Location = new System.Drawing.Point(164, 1);
            this.btnFREEVEND.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnFREEVEND.Name = "btnFREEVEND";
            this.btnFREEVEND.Size = new System.Drawing.Size(73, 37);
            this.btnFREEVEND.TabIndex = 5;
            this.btnFREEVEND.Text = "FreeVen";
            this.btnFREEVEND.UseVisualStyleBackColor = true;
            this.btnFREEVEND.Click += new System.EventHandler(this.btnFREEVEND_Click);
            // 
            // labPersonSensor
            // 
            this.labPersonSensor.Location = new System.Drawing.Point(247, -2);
            this.labPersonSensor.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labPersonSensor.Name = "labPersonSensor";
            this.labPersonSensor.Size = new System.Drawing.Size(93, 22);
            this.labPersonSensor.TabIndex = 6;
            this.labPersonSensor.Text = "p sens: 999";
            this.labPersonSensor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnToggleScrollLock
            // 
            this.btnToggleScrollLock.Location = new System.Drawing.Point(1023, 4);
            this.btnToggleScrollLock.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnToggleScrollLock.Name = "btnToggleScrollLock";
            this.btnToggleScrollLock.Size = new System.Drawing.Size(95, 37);
            this.btnToggleScrollLock.TabIndex = 7;
            this.btnToggleScrollLock.Text = "pause";
            this.btnToggleScrollLock.UseVisualStyleBackColor = true;
            this.btnToggleScrollLock.Click += new System.EventHandler(this.btnToggleScrollLock_Click);
            // 
            // labCupSensor
            // 
            this.labCupSensor.Location = new System.Drawing.Point(233, 17);
            this.labCupSensor.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labCupSensor.Name = "labCupSensor";
            this.labCupSensor.Size = new System.Drawing.Size(107, 22);
            this.labCupSensor.TabIndex = 8;
            this.labCupSensor.Text = "cup-sens: 999";
            this.labCupSensor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labUser
            // 
            this.labUser.BackColor = System.Drawing.Color.Transparent;
            this.labUser.Location = new System.Drawing.Point(7, 42);
            this.labUser.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labUser.Name = "labUser";
            this.labUser.Size = new System.Drawing.Size(1131, 22);
            this.labUser.TabIndex = 9;
            this.labUser.Text = "labUser";
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.Color.White;
            this.richTextBox1.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox1.ForeColor = System.Drawing.SystemColors.WindowFrame;
            this.richTextBox1.HideSelection = false;
            this.richTextBox1.Location = new System.Drawing.Point(4, 90);
            this.richTextBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(1132, 191);
            this.richTextBox1.TabIndex = 10;
            this.richTextBox1.Text = "";
            // 
            // laSnackSelAvail
            // 
            this.laSnackSelAvail.BackColor = System.Drawing.Color.Transparent;
            this.laSnackSelAvail.Location = new System.Drawing.Point(7, 64);
            this.laSnackSelAvail.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.laSnackSelAvail.Name = "laSnackSelAvail";
            this.laSnackSelAvail.Size = new System.Drawing.Size(1131, 22);
            this.laSnackSelAvail.TabIndex = 11;
            this.laSnackSelAvail.Text = "laSnackSelAvail 0101010101010101010101010101010101010101010101010101010101010101";
            // 
            // FormDebugCOM
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.ClientSize = new System.Drawing.Size(1153, 294);
            this.Controls.Add(this.laSnackSelAvail);
            this.Controls.Add(this.labUser);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.btnFREEVEND);
            this.Controls.Add(this.btnToggleScrollLock);
            this.Controls.Add(this.labPersonSensor);
            this.Controls.Add(this.btnPROG);
            this.Controls.Add(this.btnClearConsole);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.labCupSensor);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "FormDebugCOM";
            this.Opacity = 0.9D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "FormDebugCOM";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDebugCOM_FormClosing);
            this.Resize += new System.EventHandler(this.FormDebugCOM_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Button btnClearConsole;
        private System.Windows.Forms.Button btnPROG;
        private System.Windows.Forms.Button btnFREEVEND;
        private System.Windows.Forms.Label labPersonSensor;
        private System.Windows.Forms.Button btnToggleScrollLock;
        private System.Windows.Forms.Label labCupSensor;
        private System.Windows.Forms.Label labUser;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.Label laSnackSelAvail;
    }
}
