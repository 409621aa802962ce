using System;
using System.Linq;
using System.Windows.Forms;
using galneTra.Prog;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The machine with the programming menu as the program opens it
    sealed class ProgMachine : Machine
    {
        public ProgMachine() : base(boardPastPowerUp: true) { }

        // the user screen, then the PROG key: the full menu as Form00Main.showFormProg(true) opens it
        public FormProg01 OpenMenu(Action onUserScreen = null)
        {
            // The user screen must close by itself with FORCE_SHOW_FORM_PROG after the PROG key.
            // It is closed in finally either way, so a failed assertion leaves no form open.
            Form38LuceY2 user = Show(new Form38LuceY2(), eFormID.user);
            try
            {
                // This runs while the user screen is up, before the PROG key.
                onUserScreen?.Invoke();
                Tell("prog");
                Assert.True(Pump(() => user.IsDisposed), "the user screen did not close");
                Assert.Equal(eFormRetCode.FORCE_SHOW_FORM_PROG, user.getRetCode());
            }
            finally { Close(user); }
            return Show(new FormProg01(FormProg01.PROG_MENU_FULL), eFormID.prog);
        }

        public static ProgEl Element(FormProg01 menu, string key, int arrayIndex = 0, int selNum = 0)
        {
            // This takes the first non-null entry that matches key, array index and selection
            // number. First throws when none matches, so a misspelled key fails the test here.
            return Field<ProgEl[]>(menu, "myProgEl").First(p => p != null && p.ParamKey == key && p.ArrayIndex == arrayIndex && p.SelNum == selNum);
        }

        // a touch on the menu entry
        public static void Select(FormProg01 menu, string key, int arrayIndex = 0, int selNum = 0)
        {
            // Setting SelectedNode runs the same handling as a touch on the node.
            Field<TreeView>(menu, "treeViewProg").SelectedNode = Element(menu, key, arrayIndex, selNum).pNode;
        }

        public static void SetValue(FormProg01 menu, string key, int value, int arrayIndex = 0)
        {
            Select(menu, key, arrayIndex);
            // Selecting first puts the numeric editor on this entry.
            menu.paramNumeric.Value = value;
        }

        // the entry's button (Test, Start, Reset, Print...), then the job runs to its end
        public static string Run(FormProg01 menu, string key, int arrayIndex = 0, int selNum = 0)
        {
            Select(menu, key, arrayIndex, selNum);
            Button button = Field<Button>(menu, "paramButton");
            Assert.True(button.Visible, key);
            button.PerformClick();
            // The job is over when OperationActive clears, and the description label then holds
            // its result message.
            Assert.True(Pump(() => !menu.OperationActive), key);
            return Field<Label>(menu, "labelParamDesc").Text;
        }
    }

    // The programming menu (FormProg01, full menu) as the program opens it, on the board stand-in
    public class ProgrammingMenuTests
    {
        // PROG key in the full menu: a changed value is saved, the board reset, the menu closes with FORCE_RESTART; the
        // program started again reads the value from the .da2 and sends it to the board in the init chain
        [Fact]
        public void ProgKey_SavesChangedValue_ClosesWithForceRestart_RestartSendsValueToBoard()
        {
            using (ProgMachine m = new ProgMachine())
            {
                // Adding 2 makes the value differ from the saved one, so saving has something to
                // write.
                int temperature = Globals.getVMCDataFile().VMCAdv.TemperatureSoluble + 2;
                FormProg01 menu = m.OpenMenu();
                try
                {
                    ProgMachine.SetValue(menu, "VMCAdv_TemperatureSoluble", temperature);
                    m.Tell("prog");
                    Assert.True(Pump(() => menu.IsDisposed), "the menu did not close");
                    Assert.Equal(eFormRetCode.FORCE_RESTART, menu.getRetCode());
                    m.AssertLogged("reset requested");
                }
                finally { Close(menu); }

                // the program started again (Form00Main: Globals.RestartBoot), then Form01Start asks for the init chain
                Stop(Globals.getVMCCom());
                // Only frames from here on are checked, so the P frame comes from the new init
                // chain and not from the first start.
                int from = m.LogCount;
                Assert.Equal(0, Globals.init());
                // The request is repeated on each pump step. A status of 7 or more means the init
                // chain is done.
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
                    // The error is raised, then cleared while waiting for the machine to be ready.
                    // The jobs below then run on a ready machine with one error logged.
                    int errors = 0;
                    m.Tell("error on 12 A");
                    Assert.True(Pump(() => { audit.readLastEvents_Errors(1, ref errors); return errors > 0; }));
                    m.Tell("error off");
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
                    // Reading into a new object checks the file, not memory.
                    VMCAuditContatoreDAv1 saved = new VMCAuditContatoreDAv1();
                    Assert.True(saved.readFromFile(Globals.getDirectories().dataAuditDirectoryPath + "/counter1.dc1"));
                    Assert.Equal(0u, saved.decounters[d]);

                    // data audit node: totals from the board's EVA-DTS (the test vend above)
                    TreeNode auditNode = Field<TreeNode>(menu, "nodeDataAudit");
                    Field<TreeView>(menu, "treeViewProg").SelectedNode = auditNode;
                    Func<TreeNode> testVends = () => auditNode.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text.StartsWith("TOTAL Test Vend"));
                    Assert.True(Pump(() => testVends() != null), "no audit totals");
                    // The count sits in columns 20 to 29 of the node text, and Trim drops its
                    // padding. The expected 1 is the single test vend above.
                    Assert.Equal("1", testVends().Text.Substring(20, 10).Trim());

                    // date and time: the clock is set (the stand-in records it), then the board's clock from it
                    int[] when = { 31, 2, 3, 4, 5, 6 };
                    string[] keys = { "DateTime_Year", "DateTime_Month", "DateTime_Day", "DateTime_Hour", "DateTime_Minute", "DateTime_Second" };
                    for (int i = 0; i < keys.Length; i++)
                        ProgMachine.SetValue(menu, keys[i], when[i]);
                    // Selecting the entry starts the save by itself, with no button, so the wait
                    // is done here.
                    ProgMachine.Select(menu, "DateTime_Save");
                    Assert.True(Pump(() => !menu.OperationActive));
                    Assert.StartsWith(Msg(eMsgProg.DateTimeFinished), Field<Label>(menu, "labelParamDesc").Text);
                    m.AssertLogged("date set to ");
                    Assert.Contains("SetLocalTime(2031-02-03 04:05:06", m.StandInLog());

                    // printer test: a ticket of the last sale (1.10, 10 % VAT included) printed by the board's printer
                    st.SelPriceCPU = 110;
                    Assert.Equal(Msg(eMsgProg.PrinterFinished), ProgMachine.Run(menu, "Printer_Test"));
                    m.AssertLogged("printer: ");
                    m.AssertLogged("Dont TVA : " + Globals.getVMCDataFile().GetMoneyWithDecimalString(10));

                    // error log: the error is listed, the reset empties the list
                    Func<TreeNode> errorLog = () => ProgMachine.Element(menu, "EventLog_Reset").pNode.Parent;
                    Assert.Contains(errorLog().Nodes.Cast<TreeNode>(), n => n.Text.EndsWith(" - VMC:12A"));
                    Assert.Equal(Msg(eMsgProg.ErrorsLogResetFinished), ProgMachine.Run(menu, "EventLog_Reset"));
                    // The reset entry is itself a child of the log node, so one node remains.
                    Assert.Equal(1, errorLog().Nodes.Count);

                    // language: Italian chosen and refreshed, the menu is rebuilt in Italian
                    ProgMachine.Select(menu, "VMCAdv_LanguageCode");
                    ComboBox combo = Field<ComboBox>(menu, "paramCombo");
                    // The index comes from the entry's ComboValues, so the order of the languages
                    // does not matter.
                    combo.SelectedIndex = Array.IndexOf(ProgMachine.Element(menu, "VMCAdv_LanguageCode").ComboValues, (decimal)eLangCode.Italian);
                    // The description comes back in Italian, which shows the menu was rebuilt.
                    Assert.Equal("Lingua dei messaggi", ProgMachine.Run(menu, "VMCAdv_LanguageCode"));
                    Assert.Equal(eLangCode.Italian, Globals.getVMCDataFile().VMCAdv.langCode);
                    Assert.Equal("Programmazione", Field<TreeView>(menu, "treeViewProg").Nodes[0].Text);
                }
                finally { Close(menu); }
            }
        }
    }
}
