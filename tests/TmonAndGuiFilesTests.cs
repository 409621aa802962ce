/*
 * Tests TMON XML parsing, TMON answers and the generated GUI files on a copy of the shipped
 * settings, with no serial ports involved. Each test gets a new temporary root, which the
 * constructor sets as the directories global. It also installs a VMCcom with only a TMON buffer as
 * a global and loads a fresh VMCdataFile. Receive fills that buffer the way incoming packets do.
 * Answer reads back what the answer methods left there. Dispose clears the globals the tests set
 * and deletes the root.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // TMON settings exchange (XML relayed by the controller board through VMCcom's TMON buffer) and the GUI's generated files,
    // on the sample settings file that ships with the program (src/root/calvivelData/VMCSettings.da2)
    public class TmonAndGuiFilesTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "tmon_" + Guid.NewGuid().ToString("N"));
        readonly string da2;
        readonly VMCcom com;
        readonly VMCdataFile df = new VMCdataFile();

        public TmonAndGuiFilesTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "calvivelGUI", "web"));
            Directory.CreateDirectory(Path.Combine(root, "calvivelData"));
            da2 = Path.Combine(root, "calvivelData", "VMCSettings.da2");
            File.Copy(Path.Combine(Repo, "src/root/calvivelData/VMCSettings.da2"), da2);
            SetGlobal("directories", TempDirectories(root));

            // VMCcom without its serial ports: only its TMON buffer is used here
            com = (VMCcom)FormatterServices.GetUninitializedObject(typeof(VMCcom));
            // An uninitialized VMCcom has no fields set, so the buffer must be allocated before
            // Receive or the answer methods touch it.
            com.TMON_File_Buffer = new byte[VMCcom.TMON_File_Buffer_MAXSIZE];
            SetGlobal("vmcCom", com);
            // A load result of 0 means the copied settings were read in full; each test starts
            // from the shipped values.
            Assert.Equal(0, df.load(da2, VMCdataFile.eReadOption.full));
        }

        public void Dispose()
        {
            // The globals are cleared so later tests do not find this class's deleted folder or
            // fake VMCcom.
            SetGlobal("directories", null);
            SetGlobal("vmcCom", null);
            SetGlobal("vmcStatus", null);
            Directory.Delete(root, true);
        }

        // as VMCcom collects the G 16 packets: bytes from index 0, then a 0
        void Receive(string xml)
        {
            byte[] b = Encoding.ASCII.GetBytes(xml);
            Array.Copy(b, com.TMON_File_Buffer, b.Length);
            // The index is set to the length because the parser presumably reads up to the index,
            // as after a real reception.
            com.TMON_File_Buffer_index = b.Length;
            com.TMON_File_Buffer[b.Length] = 0;
        }

        /// <summary>
        /// TMON_File_Buffer_size is set by the answer methods; only those bytes are decoded.
        /// </summary>
        string Answer() { return Encoding.UTF8.GetString(com.TMON_File_Buffer, 0, com.TMON_File_Buffer_size); }

        [Fact]
        public void TmonXmlChangingAPriceIsAppliedSavedAndAnswered()
        {
            // Only the first price of selection 2 changes; the name's "?" value comes back in the
            // answer filled in from the settings.
            Receive("<?xml version=\"1.0\"?>\r\n<quaradexVMCSettings><VMCSel S=\"2\">Prices=175;SelFriendlyName=?;</VMCSel></quaradexVMCSettings>");
            bool needReload = false, answer = false;

            // An empty string from the parser means no error.
            Assert.Equal("", df.TMON_parse_XML_received(ref needReload, ref answer));

            Assert.True(needReload);
            Assert.Equal(175, df.VMCSelections[1].Prices[0]);
            // The second price keeps its shipped 140, so only the listed price index was written.
            Assert.Equal(140, df.VMCSelections[1].Prices[1]);
            VMCdataFile reloaded = new VMCdataFile();
            // A fresh load of the file shows the change was saved, not only applied in memory.
            Assert.Equal(0, reloaded.load(da2, VMCdataFile.eReadOption.full));
            Assert.Equal(175, reloaded.VMCSelections[1].Prices[0]);

            Assert.True(answer);
            Assert.Contains("<VMCSel S=\"2\">", Answer());
            Assert.Contains("SelFriendlyName=\"Cappuccino\";", Answer());
        }

        [Fact]
        public void MalformedTmonXmlIsRefusedAndChangesNothing()
        {
            // The XML breaks off in its closing tag, so parsing fails.
            Receive("<?xml version=\"1.0\"?>\r\n<quaradexVMCSettings><VMCSel S=\"2\">Prices=175;</VMCS");
            bool needReload = false, answer = false;
            Assert.NotEqual("", df.TMON_parse_XML_received(ref needReload, ref answer));
            Assert.False(needReload);
            Assert.False(answer);
            // The first price is still the shipped 150.
            Assert.Equal(150, df.VMCSelections[1].Prices[0]);
        }

        [Fact]
        public void TmonReadRequestsAreAnsweredFromTheSettings()
        {
            df.TMON_answer_SELECTION(2);
            Assert.Contains("<VMCSel S=\"2\">SelFriendlyName=\"Cappuccino\";", Answer());
            // A selection request answers only that selection, with no other selection and no
            // payment section.
            Assert.DoesNotContain("<VMCSel S=\"1\">", Answer());
            Assert.DoesNotContain("<VMCPay>", Answer());

            df.TMON_answer_CONFIG();
            Assert.Contains("PriceListCashExecToken=1;", Answer());
            Assert.Contains("SelFriendlyName=\"Espresso\";", Answer());
        }

        [Fact]
        public void GeneratedJsFilesListTheSelections()
        {
            VMCstatus status = (VMCstatus)FormatterServices.GetUninitializedObject(typeof(VMCstatus));
            // Five flags give five selections; flags {true,false,true,true,true} become
            // SelAvailable[2] = 0 in the file and "1,0,1,1,1" in the URL parameter.
            status.SelectionsAvailabilityFlags = new bool[] { true, false, true, true, true };
            SetGlobal("vmcStatus", status);

            df.GenerateJsFileWithSelInfo();
            df.GenerateJsFileWithSelAvailability();

            string web = Path.Combine(root, "calvivelGUI", "web");
            string info = File.ReadAllText(Path.Combine(web, "SelInfo.js"));
            Assert.Contains("var SelNumMax = 5;", info);
            Assert.Contains("SelName[1] = \"Espresso\"; SelPrice[1] = \"1.00\";", info);
            Assert.Contains("SelName[2] = \"Cappuccino\"; SelPrice[2] = \"1.50\";", info);
            string av = File.ReadAllText(Path.Combine(web, "SelAvailability.js"));
            Assert.Contains("SelAvailable[1] = 1;", av);
            Assert.Contains("SelAvailable[2] = 0;", av);

            Assert.StartsWith("NumSel=5&SelAvailable=1,0,1,1,1&SelPrice=1.00,1.50,", df.GetConfigStringUrlParameter());
        }
    }
}
