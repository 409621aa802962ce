using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // Files the boot screen (Form00Boot) reads from the USB key, the folder "e:" of the working folder (the exe folder):
    // the custom messages .xml (e:/rhea/rheaMessages; "Write messages" copies it into <root>/bridaLor) and IDABCD.txt
    // (e:/rhea/rheaData; asked about when the screen opens, then written into the .da2). <root> is a temporary copy of
    // src/root; the message boxes the screen shows are answered "Yes" (or OK) and their texts kept.
    public class KeyFilesTests : IDisposable
    {
        readonly Machine m = new Machine(board: false);
        readonly string key;
        readonly List<string> boxes = new List<string>();
        readonly Timer answer = new Timer();
        Form00Boot boot;

        public KeyFilesTests()
        {
            // This is the key's "rhea" folder, under the "e:" folder of the exe folder.
            key = Path.Combine(m.Exe, "e:", "rhea");
            VMCdataFile df = new VMCdataFile();
            // A result of 0 means the .da2 loaded. The globals the boot screen uses are set before
            // it opens.
            Assert.Equal(0, df.loadFirstDA2FromCalvivelDataFolder(VMCdataFile.eReadOption.full));
            SetGlobal("vmcDataFile", df);
            SetGlobal("vmcLocale", new VMClocale(df));
            SetGlobal("vmcStatus", new VMCstatus());

            // A Windows Forms timer ticks on the UI thread only while messages are pumped, that
            // is, inside a message box's own loop or during Pump.
            answer.Interval = 100;
            answer.Tick += delegate
            {
                // The open forms are copied first, because the boxes answered here close and leave
                // Application.OpenForms.
                foreach (Form f in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        boxes.Add(Field<string>(f, "msgbox_text"));
                        // Setting DialogResult ends the box's ShowDialog with Yes.
                        f.DialogResult = DialogResult.Yes;
                    }
            };
            answer.Start();
        }

        public void Dispose()
        {
            // The boot screen is closed while the timer still runs, so any box it shows then is
            // answered. The machine is disposed last.
            CloseBoot();
            answer.Dispose();
            m.Dispose();
        }

        void OpenBoot()
        {
            // The second test opens the screen twice, and only one stays open at a time.
            CloseBoot();
            boot = Show(new Form00Boot(), eFormID.boot);
        }

        void CloseBoot()
        {
            if (boot == null) return;
            Close(boot);
            boot = null;
        }

        T Get<T>(string field) { return Field<T>(boot, field); }

        string WriteMessages(string file)
        {
            Get<TabControl>("tabControl1").SelectedIndex = 3;
            Get<ListBox>("listBoxMsgfiles").SelectedItem = file;
            Get<Button>("buttonWriteMsg").PerformClick();
            // The label holds the result of the write, which is compared below with the translated
            // messages.
            return Get<Label>("labelMsg").Text;
        }

        [Fact]
        public void MessagesXml_GoodOneCopiedAndInUse_ASecondTakesOverAfterTheReload_MalformedRefused_EmptyOneDeletesThem()
        {
            string bridaLor = Utils.LocalMsgFilePath;
            Directory.CreateDirectory(Path.Combine(key, "rheaMessages"));
            // a is valid, b is cut off, c has no message, and d is valid with another title.
            File.WriteAllText(Path.Combine(key, "rheaMessages", "a.xml"), "<rheaMessages><msg key=\"eMsgProg.Boot_Title\">Our machine</msg></rheaMessages>");
            File.WriteAllText(Path.Combine(key, "rheaMessages", "b.xml"), "<rheaMessages><msg key=");
            File.WriteAllText(Path.Combine(key, "rheaMessages", "c.xml"), "<rheaMessages></rheaMessages>");
            File.WriteAllText(Path.Combine(key, "rheaMessages", "d.xml"), "<rheaMessages><msg key=\"eMsgProg.Boot_Title\">Second machine</msg></rheaMessages>");
            OpenBoot();

            Assert.Equal(Translator.Instance.Translate(eMsgProg.Boot_MSG_WriteOK), WriteMessages("a.xml"));
            Assert.True(File.Exists(Path.Combine(bridaLor, "a.xml")));
            Assert.Equal("Our machine", Translator.Instance.Translate(eMsgProg.Boot_Title));

            // the file written last is the one the next start loads
            Assert.Equal(Translator.Instance.Translate(eMsgProg.Boot_MSG_WriteOK), WriteMessages("d.xml"));
            // Writing d replaced a, so bridaLor holds one .xml only.
            Assert.Equal(new[] { Path.Combine(bridaLor, "d.xml") }, Directory.GetFiles(bridaLor, "*.xml"));
            // Showing the translations dialog is the reload of the next start.
            using (FormLoadTranslations f = new FormLoadTranslations())
                Assert.Equal(DialogResult.OK, f.ShowDialog());
            Assert.Equal("Second machine", Translator.Instance.Translate(eMsgProg.Boot_Title));

            Assert.Equal(Translator.Instance.Translate(eMsgProg.Boot_MSG_Failed), WriteMessages("b.xml"));
            // The malformed file is refused and changes neither the folder nor the texts in use.
            Assert.Equal(new[] { Path.Combine(bridaLor, "d.xml") }, Directory.GetFiles(bridaLor, "*.xml"));
            Assert.Equal("Second machine", Translator.Instance.Translate(eMsgProg.Boot_Title));

            // An empty file is accepted and removes every .xml, so the title falls back to the
            // text that isn't customized.
            Assert.Equal(Translator.Instance.Translate(eMsgProg.Boot_MSG_WriteOK), WriteMessages("c.xml"));
            Assert.Empty(Directory.GetFiles(bridaLor, "*.xml"));
            Assert.NotEqual("Second machine", Translator.Instance.Translate(eMsgProg.Boot_Title));
        }

        [Fact]
        public void IdABCD_AfterYesTheIdsAreSavedInTheDa2_AFileWithABadValueIsRefused()
        {
            string ids = Path.Combine(key, "rheaData", "IDABCD.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(ids));
            File.WriteAllText(ids, "<IDs><A>12</A><B>345</B><C>6</C><D>78</D></IDs>");
            OpenBoot();
            // On failure the message lists every box text seen.
            Assert.True(Pump(() => boxes.Contains("New IDs have been set")), string.Join(" | ", boxes));
            VMCdataFile saved = new VMCdataFile();
            Assert.Equal(0, saved.loadFirstDA2FromCalvivelDataFolder(VMCdataFile.eReadOption.full));
            Assert.Equal(new[] { 12, 345, 6, 78 }, new[] { saved.VMCAdv.ID_A, saved.VMCAdv.ID_B, saved.VMCAdv.ID_C, saved.VMCAdv.ID_D });

            boxes.Clear();
            // "two" is not a number, so the whole file is refused even though A, C and D are
            // valid. The IDs 12, 345, 6 and 78 stay.
            File.WriteAllText(ids, "<IDs><A>1</A><B>two</B><C>3</C><D>4</D></IDs>");
            OpenBoot();
            Assert.True(Pump(() => boxes.Contains("The file does not contains valid data")), string.Join(" | ", boxes));
            Assert.Equal(0, saved.loadFirstDA2FromCalvivelDataFolder(VMCdataFile.eReadOption.full));
            Assert.Equal(new[] { 12, 345, 6, 78 }, new[] { saved.VMCAdv.ID_A, saved.VMCAdv.ID_B, saved.VMCAdv.ID_C, saved.VMCAdv.ID_D });
        }
    }
}
