/*
 * A fixed dialog whose buttons run touchscreen firmware batch files through cmd.exe. The UCNANO
 * handler picks a folder by Windows version, searches drives D: then C: if the file is missing,
 * runs it hidden with output captured, and reports stderr or success. The ZCC handler runs its
 * batch in a visible console. Both disable the form and block the UI thread until the process
 * exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using galneTra;

namespace galneTra
{
    public class FormDrivers : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnUCNANO236;
        private System.Windows.Forms.Button btnZCC236sx; 

        public FormDrivers()
        {
            InitializeComponent();
        }

        private void btnUCNANO236_Click(object sender, EventArgs e)
        {
            String file = String.Empty;
            String pathDir = String.Empty;
            String fileName = String.Empty;            
            String driverFullPath = String.Empty;

            try
            {
                // The folder is chosen by Windows version; both choices are absolute paths on
                // drive D:.
                if (VersionInfo.isWin10())
                {
                    pathDir = @"D:/Touch_firmware/ucnano_23.6_win10/ucnano_23.6_win10_OK";
                }
                else
                {
                    pathDir = @"D:/Touch_firmware/ucnano_23.6_XP";
                }

                fileName = "Burn 4+1+X NonStopBatch.bat";

                file = Path.Combine(pathDir, fileName);
                Globals.DEBUGMSG("driverFullPath = " + file);
                // Fallback search: only when the expected path is missing, D: is searched and then
                // C:, and the first entry of a non-null result replaces the path.
                if (!File.Exists(file))
                {
                    string[] pathArray = Utils.FindFile("D:", fileName);
                    if (pathArray != null)
                        file = pathArray[0];
                }

                if (!File.Exists(file))
                {
                    string[] pathArray = Utils.FindFile("C:", fileName);
                    if (pathArray != null)
                        file = pathArray[0];
                }


                if (File.Exists(file))
                {
                    // Disabled so no button can be pressed while the batch runs; the line after
                    // the run and the catch both re-enable it.
                    this.Enabled = false;

                    ProcessStartInfo processstartinfo = new ProcessStartInfo("cmd.exe", "/c \"" + file + "\"");
                    processstartinfo.CreateNoWindow = true;
                    processstartinfo.UseShellExecute = false;
                    processstartinfo.RedirectStandardError = true;
                    processstartinfo.RedirectStandardOutput = true;
                    // Runs from the batch file's own folder, so relative paths inside the batch
                    // resolve there.
                    processstartinfo.WorkingDirectory = Path.GetDirectoryName(file);
                    Process p = Process.Start(processstartinfo);
                    string strOutput = "";
                    string strError = "";
                    System.Text.StringBuilder sbError = new System.Text.StringBuilder();
                    // stderr is collected asynchronously while stdout is read synchronously below;
                    // reading both pipes synchronously one after the other could deadlock once the
                    // unread pipe's buffer fills.
                    p.ErrorDataReceived += (s, ev) => { if (ev.Data != null) sbError.AppendLine(ev.Data); };
                    p.BeginErrorReadLine();
                    strOutput = p.StandardOutput.ReadToEnd();
                    // The parameterless WaitForExit also waits for the asynchronous stderr reads
                    // to end, so sbError is complete on the next lines.
                    p.WaitForExit();
                    strError = sbError.ToString();
                    p.Close();
                    this.Enabled = true;

                    // Success is judged only by stderr: any line written there is shown instead of
                    // the success text, whatever the exit code.
                    if (strError != string.Empty)
                        MessageBox.Show(strError);
                    else
                        MessageBox.Show("Calibration done");
                }
                else
                    MessageBox.Show("File not found: " + file);
            }
            catch (Exception ex)
            {
                // The exception may come after the form was disabled, so enabling it here keeps it
                // from staying locked.
                this.Enabled = true;
                MessageBox.Show(ex.Message);
            }
        }

        private void btnZCC236sx_Click(object sender, EventArgs e)
        {
            string sPath = Path.Combine(Globals.getDirectories().parentRoot, "Touch_firmware/ZCC-23.6-90sx");
            string sFile = "One_Button_Update_FW.bat";
            if (File.Exists(Path.Combine(sPath, sFile)))
            {
                this.Enabled = false;
                // The bare file name resolves because WorkingDirectory is set to sPath.
                ProcessStartInfo processstartinfo = new ProcessStartInfo("cmd.exe", "/c " + sFile);
                processstartinfo.CreateNoWindow = false;
                processstartinfo.UseShellExecute = false;
                processstartinfo.RedirectStandardError = false;
                processstartinfo.RedirectStandardOutput = false;
                processstartinfo.WorkingDirectory = sPath;
                Process p = Process.Start(processstartinfo);
                // Blocks the UI thread until the batch exits, with the form disabled the whole
                // time.
                p.WaitForExit();
                p.Close();
                this.Enabled = true;
            }
            else
                MessageBox.Show("File not found: " + Path.Combine(sPath, sFile));
        }

        private void btnClose_Click(object sender, EventArgs e)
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
            this.btnClose = new System.Windows.Forms.Button();
            this.btnUCNANO236 = new System.Windows.Forms.Button();
            this.btnZCC236sx = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(412, 391);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(186, 40);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "CLOSE";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnUCNANO236
            // 
            this.btnUCNANO236.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUCNANO236.Location = new System.Drawing.Point(12, 29);
            this.btnUCNANO236.Name = "btnUCNANO236";
            this.btnUCNANO236.Size = new System.Drawing.Size(586, 40);
            this.btnUCNANO236.TabIndex = 3;
            this.btnUCNANO236.Text = "Install driver for touchscreen: UCNANO 23.6";
            this.btnUCNANO236.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUCNANO236.UseVisualStyleBackColor = true;
            this.btnUCNANO236.Click += new System.EventHandler(this.btnUCNANO236_Click);
            // 
            // btnZCC236sx
            // 
            this.btnZCC236sx.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnZCC236sx.Location = new System.Drawing.Point(12, 113);
            this.btnZCC236sx.Name = "btnZCC236sx";
            this.btnZCC236sx.Size = new System.Drawing.Size(586, 40);
            this.btnZCC236sx.TabIndex = 4;
            this.btnZCC236sx.Text = "Install driver for touchscreen: ZCC 23.6 sx rotated";
            this.btnZCC236sx.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnZCC236sx.UseVisualStyleBackColor = true;
            this.btnZCC236sx.Click += new System.EventHandler(this.btnZCC236sx_Click);
            // 
            // FormDrivers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(610, 443);
            this.ControlBox = false;
            this.Controls.Add(this.btnZCC236sx);
            this.Controls.Add(this.btnUCNANO236);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FormDrivers";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Drivers";
            this.ResumeLayout(false);
        }            
 
   
    }
}
