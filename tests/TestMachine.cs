using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // What the tests that run the program against the controller-board stand-in share: the repository's folder, the
    // stand-in started on ./COM1 and ./COM2 of a folder, the UI message loop (VMCcom works on a WinForms timer), the
    // shipped <root> files, the program's private fields and globals, and its forms shown and closed as Form00Main does.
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
            // The exchange log comes on stderr and must be drained while the board runs.
            board.BeginErrorReadLine();   // its exchange log
            Assert.Equal("ready", board.StandardOutput.ReadLine());
            return board;
        }

        public static void Tell(Process board, string action)
        {
            board.StandardInput.WriteLine(action);
            // Without Flush the line could wait in the writer's buffer and the board would act
            // late.
            board.StandardInput.Flush();
        }

        // runs the UI message loop until the condition holds or the time is up
        public static bool Pump(Func<bool> until, int msec = 20000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // DoEvents lets the WinForms timers tick, VMCcom's included. The sleep keeps the loop
            // from spinning.
            while (!until() && sw.ElapsedMilliseconds < msec) { Application.DoEvents(); Thread.Sleep(10); }
            // Checked once more, so a condition met just at the timeout still counts.
            return until();
        }

        // a VMCcom left ticking would read the globals that later tests replace
        public static void Stop(VMCcom com)
        {
            if (com == null) return;
            // The timer is stopped before communication is disabled, so no tick runs in between.
            Field<System.Windows.Forms.Timer>(com, "myInterruptTimer").Enabled = false;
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

        public static T Field<T>(object o, string name)
        {
            // Only fields declared on the object's own type are found, not private ones of a base
            // class. A wrong name gives a null FieldInfo and a NullReferenceException.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static T Global<T>(string name)
        {
            return (T)typeof(Globals).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public static void SetGlobal(string name, object value)
        {
            typeof(Globals).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        // the <root> layout of Directories, under a temp folder
        public static Directories TempDirectories(string root)
        {
            // No constructor runs, so only the paths set below have values.
            Directories d = (Directories)FormatterServices.GetUninitializedObject(typeof(Directories));
            d.parentRoot = root;
            d.GUIdirPath = Path.Combine(root, "calvivelGUI");
            d.autoUpdatePath = Path.Combine(root, "auto");
            d.dataFileDirectoryPath = Path.Combine(root, "calvivelData");
            d.WebUpdater_NetworkConfigDirectoryPath = Path.Combine(root, "calvivelNetwork");
            // Built from the directory path just above, so it must come after it.
            d.WebUpdater_NetworkConfigFileFullPath = Path.Combine(d.WebUpdater_NetworkConfigDirectoryPath, Directories.WebUpdater_NetworkConfigFileName);
            return d;
        }

        public static string Msg(eMsgProg m) { return Globals.getLocale().msg(m); }

        // a form as Form00Main shows it (here modeless: the test runs the message loop)
        public static T Show<T>(T form, eFormID id) where T : Form
        {
            // Pushed before Show and popped in Close, so the form stack stays balanced across
            // tests.
            Globals.pushForm(form, id);
            form.Show();
            return form;
        }

        // the form closed; its timers are not all the form's components: they would tick on after it is gone
        public static void Close(Form form)
        {
            foreach (FieldInfo f in form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(System.Windows.Forms.Timer)))
                ((System.Windows.Forms.Timer)f.GetValue(form))?.Stop();
            // Popped before Dispose, as the reverse of Show.
            Globals.popCurrentFormID();
            form.Dispose();
        }

        // the user screen as Form00Main.showForm38Luce shows it once the start's init chain is done: it reaches the standby page
        public static Form38LuceY2 ShowUserScreen()
        {
            Form38LuceY2 form = Show(new Form38LuceY2(), eFormID.user);
            Assert.True(Pump(() => Url(form).Contains("/pageStandby01.html")), "page: " + Url(form));
            return form;
        }

        public static string Url(Form38LuceY2 form)
        {
            Uri url = Field<WebBrowser>(form, "webBrowser1").Url;
            // Url is null until the first navigation.
            return url == null ? "" : url.ToString();
        }
    }

    // The machine as run.sh lays it out and Form00Main starts it: the shipped files (src/root) in a temporary <root>, the
    // exe folder <root>/galneTra as working folder (the USB key is its folder e:), the Windows programs the code starts
    // (stand-ins: C:/WINDOWS/system32/... of the working folder, <root>/winbin/cmd.exe on PATH, what they are asked in
    // StandInLog()), the translations imported by FormLoadTranslations, Directories pointed at <root>, the board stand-in
    // on COM1/COM2 of the working folder with its exchange log, then Globals.init() and the board's init chain to its end.
    // Dispose stops VMCcom and the board, and restores the globals, the working folder and the environment.
    public class Machine : IDisposable
    {
        /// <summary>
        /// A fresh folder per instance, so machines never share files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "machine_" + Guid.NewGuid().ToString("N"));
        public readonly string Exe;
        public readonly Process Board;
        readonly List<string> boardLog = new List<string>();
        readonly string oldDir = Environment.CurrentDirectory, oldLog = Environment.GetEnvironmentVariable("STANDIN_LOG"), oldPath = Environment.GetEnvironmentVariable("PATH");
        readonly Dictionary<FieldInfo, object> oldStatics = new Dictionary<FieldInfo, object>();

        public Machine() : this(networkSettings: true) { }

        // networkSettings false: without the web updater's network settings; initChain false: Globals.init() only (the start
        // screen asks for the chain); board false: neither the board nor Globals.init(); prepareRoot: changes to the shipped
        // files; boardPastPowerUp: as on the machine, the program starts when the board is past its power-up check (2 s)
        internal Machine(bool networkSettings = true, bool initChain = true, bool board = true, Action<Machine> prepareRoot = null, bool boardPastPowerUp = false)
        {
            Exe = Path.Combine(Root, "galneTra");
            // Snapshot of every static of these classes except consts and readonly ones, taken
            // before anything changes. Dispose writes them back.
            foreach (Type t in new[] { typeof(Globals), typeof(VMCConfig), typeof(Utils) })
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Where(f => !f.IsLiteral && !f.IsInitOnly))
                    oldStatics[f] = f.GetValue(null);
            Directory.CreateDirectory(Exe);
            try
            {
                // Started before the board, so the power-up wait counts from the board's start.
                Stopwatch boardUp = Stopwatch.StartNew();
                if (board)
                {
                    // The board starts before the files are copied, so its power-up check runs
                    // meanwhile.
                    Board = StartBoard(Exe);
                    Board.ErrorDataReceived += (s, e) => { lock (boardLog) boardLog.Add(e.Data); };
                }
                CopyTree(Path.Combine(Repo, "src/root"), Root);
                // Deleted after the copy, which would otherwise bring it back.
                if (!networkSettings) File.Delete(Path.Combine(Root, "calvivelNetwork", Directories.WebUpdater_NetworkConfigFileName));
                string bin = Path.GetDirectoryName(typeof(Globals).Assembly.Location);
                foreach (string name in new[] { "Translations.json", "ResetTranslations.json", "Currencies.json" })
                    File.Copy(Path.Combine(bin, name), Path.Combine(Exe, name));
                string sys = "galneTra/C:/WINDOWS/system32/";
                foreach (string p in new[] { sys + "uwfmgr.exe", sys + "ewfmgr.exe", sys + "shutdown.exe", sys + "rundll32.exe", "winbin/cmd.exe" })
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, p)));
                    File.Copy(Path.Combine(Repo, "stubs/winprog/bin/winprog.exe"), Path.Combine(Root, p));
                }
                Environment.SetEnvironmentVariable("STANDIN_LOG", Path.Combine(Root, "standin.log"));
                Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "winbin") + Path.PathSeparator + oldPath);
                Environment.CurrentDirectory = Exe;
                // Runs with the files in place and the working folder set, but before the
                // translations and Globals.init() read them.
                prepareRoot?.Invoke(this);
                Utils.TranslationsFileName = Path.Combine(Exe, "Translations.json");
                Utils.ResetTranslationsFileName = Path.Combine(Exe, "ResetTranslations.json");
                Utils.CurrenciesFileName = Path.Combine(Exe, "Currencies.json");
                Utils.LocalMsgFilePath = Path.Combine(Root, "bridaLor");
                // Modal: runs until the form closes itself, and it must end with OK.
                using (FormLoadTranslations f = new FormLoadTranslations())
                    Assert.Equal(DialogResult.OK, f.ShowDialog());
                // the folders the program takes from its exe folder, here the temporary one
                Directories d = new Directories();
                string oldExe = d.WorkingDir, oldRoot = d.parentRoot;
                foreach (FieldInfo f in typeof(Directories).GetFields().Where(f => f.FieldType == typeof(string) && !f.IsStatic))
                {
                    string v = (string)f.GetValue(d);
                    // The exe prefix is tested first. A path under the exe folder may also start
                    // with the root, and it must map into Exe.
                    if (v != null && v.StartsWith(oldExe)) f.SetValue(d, Exe + v.Substring(oldExe.Length));
                    else if (v != null && v.StartsWith(oldRoot)) f.SetValue(d, Root + v.Substring(oldRoot.Length));
                }
                SetGlobal("directories", d);
                VMCConfig.hasWebUpdater(true);          // a new process knows nothing yet
                if (!board) return;
                // If 800 ms have passed, it sleeps 1700. Max keeps the argument from going
                // negative, where Sleep would wait forever (-1) or throw.
                if (boardPastPowerUp) Thread.Sleep((int)Math.Max(0, 2500 - boardUp.ElapsedMilliseconds));
                Assert.Equal(0, Globals.init());
                // then Form01Start asks for the init chain
                if (initChain) Assert.True(Pump(() => { Globals.getVMCCom().requestInitialParameter(); return Globals.getVMCCom().getRequestInitialParameterStatus() >= 7 && Globals.getVMCStatus().isVMCReady(); }));
            }
            catch (Exception) { Dispose(); throw; }
        }

        public void Tell(string action) { TestMachine.Tell(Board, action); }

        public string StandInLog()
        {
            string log = Path.Combine(Root, "standin.log");
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        public bool BoardSaid(string text)
        {
            lock (boardLog) return boardLog.Any(l => l != null && l.Contains(text));
        }

        // what the board did, from its exchange log
        public void AssertLogged(string text)
        {
            // BoardSaid takes the same lock again. Monitor is reentrant, so this does not
            // deadlock.
            lock (boardLog)
                Assert.True(BoardSaid(text), "board log without \"" + text + "\":\n" + string.Join("\n", boardLog.Skip(boardLog.Count - 20)));
        }

        public int LogCount { get { lock (boardLog) return boardLog.Count; } }

        // the frames the board received with this command, from the board's exchange log
        public List<byte[]> Frames(char cmd, int from = 0)
        {
            lock (boardLog)
                return boardLog.Skip(from).Where(l => l != null && l.Contains("board: <- 23 " + ((byte)cmd).ToString("X2")))
                    .Select(l => l.Substring(l.IndexOf("<- ") + 3).Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray()).ToList();
        }

        public void Dispose()
        {
            // Only with a board did Globals.init() create a VMCcom. The finally still kills the
            // board if Stop throws.
            try { if (Board != null) Stop(Globals.getVMCCom()); }
            finally
            {
                if (Board != null && !Board.HasExited) Board.Kill();
                // Waiting for the exit frees the ports under Exe before the folder is deleted.
                Board?.WaitForExit();
                Environment.CurrentDirectory = oldDir;
                Environment.SetEnvironmentVariable("STANDIN_LOG", oldLog);
                Environment.SetEnvironmentVariable("PATH", oldPath);
                Translator.Instance.SetLanguage((int)eLangCode.English);
                Translator.Instance.DeleteCustomMessages();
                foreach (var kv in oldStatics) kv.Key.SetValue(null, kv.Value);
                // Last, after the process has exited and the working folder has been moved out of
                // Root.
                Directory.Delete(Root, true);
            }
        }
    }
}
