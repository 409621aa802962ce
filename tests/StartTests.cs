using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace galneTra.Tests
{
    // The start as Form00Main.runOnce and Form01Start run it, with the shipped files (src/root laid out as <root>, the
    // parent of the exe folder) and the stand-ins (WMI through MONO_PATH, the controller board on ./COM1 and ./COM2).
    public class StartTests
    {
        [Fact]
        public void Start_ShippedFilesAndBoard_InitReturnsZeroAndBoardInitChainCompletes()
        {
            string exeDir = Path.GetDirectoryName(typeof(Globals).Assembly.Location);
            string repo = Path.GetFullPath(Path.Combine(exeDir, "../../../.."));
            CopyTree(Path.Combine(repo, "src/root"), Path.GetDirectoryName(exeDir));
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = exeDir;   // Mono opens "COM1" as ./COM1
            var board = Process.Start(new ProcessStartInfo("python3", repo + "/stubs/board/board.py --dir . --cpu COM1 --touch COM2")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            board.BeginErrorReadLine();   // its exchange log
            try
            {
                Assert.Equal("ready", board.StandardOutput.ReadLine());

                Assert.Equal(0, Globals.init());

                // Form01Start asks for the initial parameters on every 250 ms tick until the chain reaches 7
                var sw = Stopwatch.StartNew();
                while (Globals.getVMCCom().getRequestInitialParameterStatus() < 7 && sw.ElapsedMilliseconds < 20000)
                {
                    Globals.getVMCCom().requestInitialParameter();
                    for (int i = 0; i < 25; i++) { Application.DoEvents(); Thread.Sleep(10); }
                }
                Assert.Equal(7, Globals.getVMCCom().getRequestInitialParameterStatus());
            }
            finally
            {
                VMCcom com = Globals.getVMCCom();
                if (com != null)
                {   // later tests replace the globals its timer reads
                    ((System.Windows.Forms.Timer)typeof(VMCcom).GetField("myInterruptTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(com)).Enabled = false;
                    com.DisableCommCPU();
                    com.serialTouch.Close();
                }
                board.Kill();
                Environment.CurrentDirectory = cwd;
            }
        }

        static void CopyTree(string from, string to)
        {
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(to + dir.Substring(from.Length));
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, to + file.Substring(from.Length), true);
        }
    }
}
