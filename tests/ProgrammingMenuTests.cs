using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using galneTra.Prog;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The machine as the program has it when the programming menu opens: the shipped <root> (src/root) in a temporary
    // folder that Directories points to, the languages imported by FormLoadTranslations, Globals.init with the board
    // stand-in on ./COM1 and ./COM2 of the working folder (<root>/galneTra), and the init chain run to the end.
    sealed class ProgMachine : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "progmenu_" + Guid.NewGuid().ToString("N"));
        public readonly string Cwd;
        public readonly Process Board;
        readonly List<string> boardLog = new List<string>();
        readonly string oldCwd = Environment.CurrentDirectory;
        bool started;

        public ProgMachine()
        {
            Cwd = Path.Combine(Root, "galneTra");
            Directory.CreateDirectory(Cwd);
            Stopwatch boardUp = Stopwatch.StartNew();
            Board = StartBoard(Cwd);
            Board.ErrorDataReceived += (o, e) => { lock (boardLog) boardLog.Add(e.Data); };
            try
            {
                CopyTree(Path.Combine(Repo, "src/root"), Root);
                string exeDir = Path.GetDirectoryName(typeof(Globals).Assembly.Location);
                foreach (string name in new[] { "Translations.json", "ResetTranslations.json", "Currencies.json" })
                    File.Copy(Path.Combine(exeDir, name), Path.Combine(Cwd, name));
                Utils.TranslationsFileName = Path.Combine(Cwd, "Translations.json");
                Utils.ResetTranslationsFileName = Path.Combine(Cwd, "ResetTranslations.json");
                Utils.CurrenciesFileName = Path.Combine(Cwd, "Currencies.json");
                Utils.LocalMsgFilePath = Path.Combine(Root, "bridaLor");
                using (FormLoadTranslations f = new FormLoadTranslations())
                    Assert.Equal(DialogResult.OK, f.ShowDialog());

                Directories dirs = new Directories();
                string shipped = dirs.parentRoot;
                foreach (FieldInfo f in typeof(Directories).GetFields())
                    if (f.GetValue(dirs) is string s && s.StartsWith(shipped))
                        f.SetValue(dirs, Root + s.Substring(shipped.Length));
                SetGlobal("directories", dirs);

                // as on the machine, the program starts when the board is past its power-up check (2 s), then Form01Start asks for the init chain
                Thread.Sleep((int)Math.Max(0, 2500 - boardUp.ElapsedMilliseconds));
                Environment.CurrentDirectory = Cwd;
                started = true;
                Assert.Equal(0, Globals.init());
                Assert.True(Pump(() => { Globals.getVMCCom().requestInitialParameter(); return Globals.getVMCCom().getRequestInitialParameterStatus() == 7 && Globals.getVMCStatus().isVMCReady(); }));
            }
            catch (Exception) { Dispose(); throw; }
        }

        public void Dispose()
        {
            if (started)
                Stop(Globals.getVMCCom());
            Board.Kill();
            Board.WaitForExit();
            Environment.CurrentDirectory = oldCwd;
            Translator.Instance.SetLanguage((int)eLangCode.English);
            SetGlobal("directories", null);
            Globals.form38LuceY2 = null;
            Directory.Delete(Root, true);
        }

        static void SetGlobal(string name, object value)
        {
            typeof(Globals).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        public int LogCount { get { lock (boardLog) return boardLog.Count; } }

        // what the board did, from its exchange log
        public void AssertLogged(string text)
        {
            lock (boardLog)
                Assert.True(boardLog.Any(l => l != null && l.Contains(text)), "board log without \"" + text + "\":\n" + string.Join("\n", boardLog.Skip(boardLog.Count - 20)));
        }

        // the frames the board received with this command, from the board's exchange log
        public List<byte[]> Frames(char cmd, int from = 0)
        {
            lock (boardLog)
                return boardLog.Skip(from).Where(l => l != null && l.Contains("board: <- 23 " + ((byte)cmd).ToString("X2")))
                    .Select(l => l.Substring(l.IndexOf("<- ") + 3).Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray()).ToList();
        }

        // the user screen, then the PROG key: the full menu as Form00Main.showFormProg(true) opens it
        public FormProg01 OpenMenu(Action onUserScreen = null)
        {
            Form38LuceY2 user = new Form38LuceY2();
            Globals.pushForm(user, eFormID.user);
            user.Show();
            try
            {
                onUserScreen?.Invoke();
                Tell(Board, "prog");
                Assert.True(Pump(() => user.IsDisposed), "the user screen did not close");
                Assert.Equal(eFormRetCode.FORCE_SHOW_FORM_PROG, user.getRetCode());
            }
            finally
            {
                Globals.popCurrentFormID();
                user.Dispose();
            }
            FormProg01 menu = new FormProg01(FormProg01.PROG_MENU_FULL);
            Globals.pushForm(menu, eFormID.prog);
            menu.Show();
            return menu;
        }

        // the program stops the menu's timer before it closes it (a disposed menu's timer would go on reading the keys)
        public static void CloseMenu(FormProg01 menu)
        {
            Field<System.Windows.Forms.Timer>(menu, "myTimer").Enabled = false;
            Globals.popCurrentFormID();
            menu.Dispose();
        }

        public static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static ProgEl Element(FormProg01 menu, string key, int arrayIndex = 0, int selNum = 0)
        {
            return Field<ProgEl[]>(menu, "myProgEl").First(p => p != null && p.ParamKey == key && p.ArrayIndex == arrayIndex && p.SelNum == selNum);
        }

        // a touch on the menu entry
        public static void Select(FormProg01 menu, string key, int arrayIndex = 0, int selNum = 0)
        {
            Field<TreeView>(menu, "treeViewProg").SelectedNode = Element(menu, key, arrayIndex, selNum).pNode;
        }

        public static void SetValue(FormProg01 menu, string key, int value, int arrayIndex = 0)
        {
            Select(menu, key, arrayIndex);
            menu.paramNumeric.Value = value;
        }

        // the entry's button (Test, Start, Reset, Print...), then the job runs to its end
        public static string Run(FormProg01 menu, string key, int arrayIndex = 0, int selNum = 0)
        {
            Select(menu, key, arrayIndex, selNum);
            Button button = Field<Button>(menu, "paramButton");
            Assert.True(button.Visible, key);
            button.PerformClick();
            Assert.True(Pump(() => !menu.OperationActive), key);
            return Field<Label>(menu, "labelParamDesc").Text;
        }
    }

    // The programming menu (FormProg01, full menu) as the program opens it, on the board stand-in
    public class ProgrammingMenuTests
    {
        static string Msg(eMsgProg m) { return Globals.getLocale().msg(m); }

        // PROG key in the full menu: a changed value is saved, the board reset, the menu closes with FORCE_RESTART; the
        // program started again reads the value from the .da2 and sends it to the board in the init chain
        [Fact]
        public void ProgKey_SavesChangedValue_ClosesWithForceRestart_RestartSendsValueToBoard()
        {
            using (ProgMachine m = new ProgMachine())
            {
                int temperature = Globals.getVMCDataFile().VMCAdv.TemperatureSoluble + 2;
                FormProg01 menu = m.OpenMenu();
                try
                {
                    ProgMachine.SetValue(menu, "VMCAdv_TemperatureSoluble", temperature);
                    Tell(m.Board, "prog");
                    Assert.True(Pump(() => menu.IsDisposed), "the menu did not close");
                    Assert.Equal(eFormRetCode.FORCE_RESTART, menu.getRetCode());
                    m.AssertLogged("reset requested");
                }
                finally { ProgMachine.CloseMenu(menu); }

                // the program started again (Form00Main: Globals.RestartBoot), then Form01Start asks for the init chain
                Stop(Globals.getVMCCom());
                int from = m.LogCount;
                Assert.Equal(0, Globals.init());
                Assert.True(Pump(() => { Globals.getVMCCom().requestInitialParameter(); return Globals.getVMCCom().getRequestInitialParameterStatus() >= 7; }));
                Assert.Equal(temperature, Globals.getVMCDataFile().VMCAdv.TemperatureSoluble);
                Assert.Equal(temperature, m.Frames('P', from)[0][10]);      // P [10]: TemperatureSoluble
            }
        }

        [Fact]
        public void MenuJobs_DeviceTest_FreeVend_DecounterReset_AuditTotals_DateTime_Printer_ErrorLog_Language()
        {
            using (ProgMachine m = new ProgMachine())
            {
                VMCstatus st = Globals.getVMCStatus();
                VMCdataAudit audit = Globals.getVMCDataAudit();
                // an error the board reports while the user screen is up goes in the error log
                FormProg01 menu = m.OpenMenu(() =>
                {
                    int errors = 0;
                    Tell(m.Board, "error on 12 A");
                    Assert.True(Pump(() => { audit.readLastEvents_Errors(1, ref errors); return errors > 0; }));
                    Tell(m.Board, "error off");
                    Assert.True(Pump(() => st.isVMCReady()));
                });
                try
                {
                    // test of the first device: the board runs it (S, device test mode) to its end
                    Assert.StartsWith(Msg(eMsgProg.DeviceTestFinished), ProgMachine.Run(menu, "DeviceTest"));
                    m.AssertLogged("device test start");

                    // free vend of selection 1: the board serves it, the GPU counts it as free vend
                    uint freeVends = audit.DACounter.selezioniFreevend.dettaglioPerSelezione[0].totale;
                    Assert.Equal(Globals.getLocale().msg(eMsgProg.FreeVendSelFinished, 1), ProgMachine.Run(menu, "FreeVend", 0, 1));
                    m.AssertLogged("test vend of selection 1");
                    Assert.Equal(freeVends + 1, audit.DACounter.selezioniFreevend.dettaglioPerSelezione[0].totale);

                    // a decounter the vend moved is reset, in memory and in the counter file
                    int d = Array.FindIndex(audit.DACounter.decounters, v => v > 0);
                    Assert.True(d >= 0, "no decounter moved");
                    Assert.Equal(Msg(eMsgProg.DecounterFinished), ProgMachine.Run(menu, "DecounterReset", d));
                    Assert.Equal(0u, audit.DACounter.decounters[d]);
                    VMCAuditContatoreDAv1 saved = new VMCAuditContatoreDAv1();
                    Assert.True(saved.readFromFile(Globals.getDirectories().dataAuditDirectoryPath + "/counter1.dc1"));
                    Assert.Equal(0u, saved.decounters[d]);

                    // data audit node: totals from the board's EVA-DTS (the test vend above)
                    TreeNode auditNode = ProgMachine.Field<TreeNode>(menu, "nodeDataAudit");
                    ProgMachine.Field<TreeView>(menu, "treeViewProg").SelectedNode = auditNode;
                    Func<TreeNode> testVends = () => auditNode.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text.StartsWith("TOTAL Test Vend"));
                    Assert.True(Pump(() => testVends() != null), "no audit totals");
                    Assert.Equal("1", testVends().Text.Substring(20, 10).Trim());

                    // date and time: the clock is set (the stand-in records it), then the board's clock from it
                    int[] when = { 31, 2, 3, 4, 5, 6 };
                    string[] keys = { "DateTime_Year", "DateTime_Month", "DateTime_Day", "DateTime_Hour", "DateTime_Minute", "DateTime_Second" };
                    for (int i = 0; i < keys.Length; i++)
                        ProgMachine.SetValue(menu, keys[i], when[i]);
                    ProgMachine.Select(menu, "DateTime_Save");
                    Assert.True(Pump(() => !menu.OperationActive));
                    Assert.StartsWith(Msg(eMsgProg.DateTimeFinished), ProgMachine.Field<Label>(menu, "labelParamDesc").Text);
                    m.AssertLogged("date set to ");
                    string standin = Environment.GetEnvironmentVariable("STANDIN_LOG");
                    Assert.Contains("SetLocalTime(2031-02-03 04:05:06", File.ReadAllText(string.IsNullOrEmpty(standin) ? Path.Combine(m.Cwd, "standin.log") : standin));

                    // printer test: a ticket printed by the board's printer
                    Assert.Equal(Msg(eMsgProg.PrinterFinished), ProgMachine.Run(menu, "Printer_Test"));
                    m.AssertLogged("printer: ");

                    // error log: the error is listed, the reset empties the list
                    Func<TreeNode> errorLog = () => ProgMachine.Element(menu, "EventLog_Reset").pNode.Parent;
                    Assert.Contains(errorLog().Nodes.Cast<TreeNode>(), n => n.Text.EndsWith(" - VMC:12A"));
                    Assert.Equal(Msg(eMsgProg.ErrorsLogResetFinished), ProgMachine.Run(menu, "EventLog_Reset"));
                    Assert.Equal(1, errorLog().Nodes.Count);

                    // language: Italian chosen and refreshed, the menu is rebuilt in Italian
                    ProgMachine.Select(menu, "VMCAdv_LanguageCode");
                    ComboBox combo = ProgMachine.Field<ComboBox>(menu, "paramCombo");
                    combo.SelectedIndex = Array.IndexOf(ProgMachine.Element(menu, "VMCAdv_LanguageCode").ComboValues, (decimal)eLangCode.Italian);
                    Assert.Equal("Lingua dei messaggi", ProgMachine.Run(menu, "VMCAdv_LanguageCode"));
                    Assert.Equal(eLangCode.Italian, Globals.getVMCDataFile().VMCAdv.langCode);
                    Assert.Equal("Programmazione", ProgMachine.Field<TreeView>(menu, "treeViewProg").Nodes[0].Text);
                }
                finally { ProgMachine.CloseMenu(menu); }
            }
        }
    }
}
