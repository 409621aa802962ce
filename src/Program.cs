/*
 * Startup that reconfigures Windows before showing the main form: on Windows 10 it writes and runs
 * a batch that disables a firewall rule group and several services, then sets lock screen and
 * Internet Explorer zoom registry values. If a resolution change is reported, or any step throws,
 * including the main form's message loop, it starts rheaPcVMCboot.exe from the sibling rheaBoot
 * folder and exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace galneTra
{
    static class Program
    {
        /// <summary>
        /// Windows Forms and the WebBrowser control need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Directory of the running assembly's module; the batch file and the boot program path
            // derive from it.
            string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            try
            {
                VersionInfo.getGPU_FW_DateCompiled();
                if (VersionInfo.isWin10())
                {
                    string batchFile = exeDir + "/win10_no_popup.bat";
                    createBatch_win10_disable_popup(batchFile);
                    executeBatch(batchFile);
                }

                // NoLockScreen = 1 turns the Windows lock screen off; the next four writes pin
                // Internet Explorer zoom values.
                Utils.writeKeyLocalMachineDWORD("SOFTWARE\\Policies\\Microsoft\\Windows\\Personalization", "NoLockScreen", 1);
                Utils.writeKeyCurrenUserDWORD("Software\\Microsoft\\Internet Explorer\\Zoom", "ZoomFactor", 14820);
                Utils.writeKeyCurrenUserDWORD("Software\\Microsoft\\Internet Explorer\\Zoom", "ResetTextSizeOnStartup", 0);
                Utils.writeKeyCurrenUserDWORD("Software\\Microsoft\\Internet Explorer\\Zoom", "ResetZoomOnStartup2", 0);
                Utils.writeKeyCurrenUserDWORD("Software\\Microsoft\\Internet Explorer\\Zoom", "ZoomDisabled", 1);

                Display.setup();

                // When this returns true, the program hands over to the boot program and quits
                // without showing the main form.
                if (Utils.trySetVideoResolutionBasedOnGUI())
                {
                    // Parent of exeDir, cut at the last separator: "C:\app\bin" gives "C:\app".
                    string parentDir = exeDir.Substring(0, exeDir.LastIndexOf(Path.DirectorySeparatorChar));
                    Process boot = new Process();
                    boot.StartInfo.FileName = parentDir + "/rheaBoot/rheaPcVMCboot.exe";
                    boot.Start();
                    Application.Exit();
                    return;
                }

                Application.Run(new Form00Main());
            }
            catch
            {
                string parentDir = exeDir.Substring(0, exeDir.LastIndexOf(Path.DirectorySeparatorChar));
                Process boot = new Process();
                boot.StartInfo.FileName = parentDir + "/rheaBoot/rheaPcVMCboot.exe";
                boot.Start();
                Application.Exit();
            }
        }

        private static void createBatch_win10_disable_popup(string filename)
        {
            string commands =
                "netsh advfirewall firewall set rule group=\"Network Discovery\" new enable=No\n" +
                "sc config \"wuauserv\" start=disabled\n" +
                "sc stop \"wuauserv\"\n" +
                "sc config \"WSearch\" start=disabled\n" +
                "sc stop \"WSearch\"\n" +
                "sc config \"netprofm\" start=disabled\n" +
                "sc stop \"netprofm\"\n" +
                "sc config \"Spooler\" start=disabled\n" +
                "sc stop \"Spooler\"\n" +
                "sc config \"Themes\" start=disabled\n" +
                "sc stop \"Themes\"\n";
            // Overwrites any existing file of that name on each start.
            File.WriteAllText(filename, commands);
        }

        /// <summary>
        /// Runs a batch hidden, echoes each stdout and stderr line to the console with a prefix,
        /// and prints the exit code once it ends; the code is not returned.
        /// </summary>
        public static void executeBatch(string batchFileName)
        {
            ProcessStartInfo processstartinfo = new ProcessStartInfo("cmd.exe", "/c \"" + batchFileName + "\"");
            processstartinfo.CreateNoWindow = true;
            processstartinfo.UseShellExecute = false;
            processstartinfo.RedirectStandardError = true;
            processstartinfo.RedirectStandardOutput = true;
            Process p = Process.Start(processstartinfo);

            // At end of stream e.Data is null, so a bare "output>>" line is printed once.
            p.OutputDataReceived += (sender, e) => Console.WriteLine("output>>" + e.Data);
            p.BeginOutputReadLine();
            p.ErrorDataReceived += (sender, e) => Console.WriteLine("error>>" + e.Data);
            p.BeginErrorReadLine();

            p.WaitForExit();
            Console.WriteLine("ExitCode: {0}", p.ExitCode);
            p.Close();
        }
    }
}
