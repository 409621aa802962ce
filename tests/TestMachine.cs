using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace galneTra.Tests
{
    // What the tests that run the program against the controller-board stand-in share: the repository's folder, the
    // stand-in started on ./COM1 and ./COM2 of a folder, the UI message loop (VMCcom works on a WinForms timer) and
    // the shipped <root> files.
    static class TestMachine
    {
        public static readonly string Repo = findRepo();

        static string findRepo()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs/board/board.py"))) root = Path.GetDirectoryName(root);
            return root;
        }

        // Mono opens "COM1" as ./COM1: the caller makes dir its working folder
        public static Process StartBoard(string dir)
        {
            var board = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Repo, "stubs/board/board.py") + "\" --dir \"" + dir + "\" --cpu COM1 --touch COM2")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true });
            board.BeginErrorReadLine();   // its exchange log
            Assert.Equal("ready", board.StandardOutput.ReadLine());
            return board;
        }

        public static void Tell(Process board, string action)
        {
            board.StandardInput.WriteLine(action);
            board.StandardInput.Flush();
        }

        // runs the UI message loop until the condition holds or the time is up
        public static bool Pump(Func<bool> until, int msec = 20000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!until() && sw.ElapsedMilliseconds < msec) { Application.DoEvents(); Thread.Sleep(10); }
            return until();
        }

        // a VMCcom left ticking would read the globals that later tests replace
        public static void Stop(VMCcom com)
        {
            if (com == null) return;
            ((System.Windows.Forms.Timer)typeof(VMCcom).GetField("myInterruptTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(com)).Enabled = false;
            com.DisableCommCPU();
            com.serialTouch.Close();
        }

        public static void CopyTree(string from, string to)
        {
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(to + dir.Substring(from.Length));
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, to + file.Substring(from.Length), true);
        }
    }
}
