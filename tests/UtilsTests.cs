using System;
using System.IO;
using Xunit;

namespace galneTra.Tests
{
    public class UtilsTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "utils_" + Guid.NewGuid().ToString("N"));

        public UtilsTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        // as Form00Boot "Write messages to VMC": xml -> LoadRheaMessagesXML -> Translator.InitCustomMessages
        [Fact]
        public void RheaMessagesXml_NumericValuesBecomeNames_CustomTextWins_BadFileIsNull()
        {
            string xml = Path.Combine(dir, "msg.xml");
            File.WriteAllText(xml, "<rheaMessages><msg key=\"eMsgProg.1\">Menu!</msg><msg key=\"eMsgProg.PinCodeEnter\">Go</msg></rheaMessages>");
            var messages = Utils.LoadRheaMessagesXML(xml);
            // The numeric key "eMsgProg.1" comes back under its name.
            Assert.Equal("Menu!", messages["eMsgProg.QuickMenu_Title"]);

            // Removed in the finally, so other tests see the standard texts.
            Translator.Instance.InitCustomMessages(messages);
            try
            {
                Assert.Equal("Menu!", Translator.Instance.Translate(eMsgProg.QuickMenu_Title));
                Assert.Equal("Go", Translator.Instance.Translate(eMsgProg.PinCodeEnter));
            }
            finally { Translator.Instance.DeleteCustomMessages(); }

            File.WriteAllText(xml, "<rheaMessages><msg");
            // Unreadable XML gives null, not an empty table.
            Assert.Null(Utils.LoadRheaMessagesXML(xml));
        }

        [Fact]
        public void FindFile_SearchesSubfolders_NullWhenAbsent()
        {
            string sub = Path.Combine(dir, "a", "b");
            Directory.CreateDirectory(sub);
            File.WriteAllText(Path.Combine(sub, "Burn.bat"), "");
            // The full path of each match, found two levels down.
            Assert.Equal(new[] { Path.Combine(sub, "Burn.bat") }, Utils.FindFile(dir, "Burn.bat"));
            Assert.Null(Utils.FindFile(dir, "missing.bat"));
        }

        [Fact]
        public void VersionAndTimeFormats()
        {
            // Two characters read from index 1.
            Assert.Equal("A7", Utils.TwoLetterVersionFromByteArray(new byte[] { 0, (byte)'A', (byte)'7' }, 1));
            // 3723004 ms = 1 h 2 min 3 s 4 ms. The milliseconds are dropped.
            Assert.Equal("01:02:03", Utils.formatTimeMSecToHHMMSS(3723004));
            // Hours are not wrapped at 24.
            Assert.Equal("27:00:00", Utils.formatTimeMSecToHHMMSS(27 * 3600 * 1000L));
        }
    }
}
