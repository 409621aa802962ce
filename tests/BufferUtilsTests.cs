/*
 * Checks BufferUtils through the two audit stores that use it: the counter record, written to two
 * files with a 4-byte sum in front, and the event log, whose 16-byte records each end in a
 * one-byte sum. It checks that a damaged copy is refused or restored from the other copy, and that
 * the wash list is read newest first. Each test works in a temporary folder of its own.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // BufferUtils through the audit classes that use it: counter file pair and event log pair
    public class BufferUtilsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder and sees no
        /// files from another.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "bufutils_" + Guid.NewGuid().ToString("N"));

        public BufferUtilsTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void CounterFile_WrittenTwiceWithChecksum_ReadBack_TruncatedOrChangedCopyFallsBackToSecond()
        {
            string f1 = Path.Combine(dir, "counter1.dc1"), f2 = Path.Combine(dir, "counter2.dc1");
            var c = new VMCAuditContatoreDAv1();
            c.selezioniNormali.numSelezioni.add(7);
            c.selezioniNormali.dettaglioPerSelezione[2].add(300);
            c.numEspressoWashings = 0x01020304;
            c.decounters[63] = 99;
            c.writeToFileTwice(f1, f2);

            byte[] b = File.ReadAllBytes(f1);
            Assert.Equal(b, File.ReadAllBytes(f2));
            // Both copies are the same fixed 2000 bytes, whatever values the counters hold.
            Assert.Equal(2000, b.Length);
            Assert.Equal(new byte[] { 3, 0, 0, 0 }, b.Skip(4).Take(4).ToArray());          // version 3, little endian
            uint sum = (uint)b.Skip(4).Sum(x => (int)x);                                    // computed with 0 in place
            // Bytes 0..3 hold the sum of every byte from 4 on, as a little-endian uint.
            Assert.Equal(sum, BitConverter.ToUInt32(b, 0));

            // Only the first 1000 of the 2000 bytes are left.
            File.WriteAllBytes(f1, b.Take(1000).ToArray());                                 // first copy damaged
            var r = new VMCAuditContatoreDAv1();
            Assert.False(r.readFromFile(f1));
            // The second copy still loads, and the checks below show that add reached both totale
            // and parziale.
            Assert.True(r.readFromFile(f2));
            Assert.Equal(7u, r.selezioniNormali.numSelezioni.totale);
            Assert.Equal(300u, r.selezioniNormali.dettaglioPerSelezione[2].parziale);
            Assert.Equal(0x01020304u, r.numEspressoWashings);
            Assert.Equal(99u, r.decounters[63]);

            // b is still the full 2000 bytes; flipping the lowest bit of one byte changes the sum
            // by 1.
            b[100] ^= 1;                                                                    // a changed byte: the checksum no longer matches
            File.WriteAllBytes(f1, b);
            Assert.False(r.readFromFile(f1));
        }

        [Fact]
        public void EventLog_AppendedToBothFiles_RecordChecksum_CorruptedCopyRestored()
        {
            string f1 = Path.Combine(dir, "event1.de1"), f2 = Path.Combine(dir, "event2.de1");
            var ev = new VMCAuditEvent(VMCAuditEvent.EventCode.WashingStart);
            ev.addByte(2);
            BufferUtils.writeToFileTwice(ev.end(), ev.getBufferSize(), f1, f2, FileMode.Append);
            ev = new VMCAuditEvent(VMCAuditEvent.EventCode.Error);
            ev.addBytes(1, 8, (byte)'A');
            BufferUtils.writeToFileTwice(ev.end(), ev.getBufferSize(), f1, f2, FileMode.Append);

            byte[] b = File.ReadAllBytes(f1);
            // Two events of 16 bytes each, appended to both files.
            Assert.Equal(32, b.Length);
            Assert.Equal(b, File.ReadAllBytes(f2));
            for (int rec = 0; rec < 2; rec++)
                Assert.Equal((byte)b.Skip(rec * 16).Take(15).Sum(x => (int)x), b[rec * 16 + 15]);
            // Byte 20 lies inside the second record, which spans bytes 16..31.
            b[20] ^= 0xFF;                                                                  // a changed byte breaks the record checksum
            Assert.NotEqual(BufferUtils.calcChecksumAsByte(b.Skip(16).ToArray(), 15), b[31]);

            // The file grows to 35 bytes, which is not a whole number of 16-byte records.
            File.AppendAllText(f1, "xyz");                                                  // half-written record in the first copy
            // Afterwards the first copy matches the second again.
            Assert.Equal(3, VMCAuditEvent.checkIntegrityFile(f1, f2));
            Assert.Equal(File.ReadAllBytes(f2), File.ReadAllBytes(f1));
        }

        [Fact]
        public void EventLog_WashList_NewestFirst_OnlyTheMaximumWhenThereAreMore()
        {
            string f1 = Path.Combine(dir, "event1.de1"), f2 = Path.Combine(dir, "event2.de1");
            // Each pass writes a WashingStart with its type, then a WashingEnd.
            foreach (byte type in new byte[] { 0, 1, 3 })   // automatic, mixer, group
            {
                var ev = new VMCAuditEvent(VMCAuditEvent.EventCode.WashingStart);
                ev.addByte(type);
                BufferUtils.writeToFileTwice(ev.end(), ev.getBufferSize(), f1, f2, FileMode.Append);
                BufferUtils.writeToFileTwice(new VMCAuditEvent(VMCAuditEvent.EventCode.WashingEnd).end(), ev.getBufferSize(), f1, f2, FileMode.Append);
            }
            // The list text comes from Globals' settings and locale, so both are swapped for test
            // objects and restored in finally for the tests that follow.
            object oldData = Global<object>("vmcDataFile"), oldLocale = Global<object>("vmcLocale");
            try
            {
                VMCdataFile df = new VMCdataFile();
                Assert.Equal(0, df.load(Path.Combine(Repo, "src/root/calvivelData/VMCSettings.da2"), VMCdataFile.eReadOption.full));
                SetGlobal("vmcDataFile", df);
                SetGlobal("vmcLocale", new VMClocale(df));
                int n = 0;
                // With a maximum of 2 out of 3 washes, n is 2 and the newest come first: group
                // (3), then mixer (1); the automatic wash (0) is left out.
                string[] list = VMCAuditEvent.readLavaggiFromFiles(f1, 2, ref n);
                Assert.Equal(2, n);
                Assert.EndsWith(Globals.getLocale().msg(eMsgSta.WashManualGruppo), list[0]);
                Assert.EndsWith(Globals.getLocale().msg(eMsgSta.WashManualMixer), list[1]);
            }
            finally
            {
                SetGlobal("vmcDataFile", oldData);
                SetGlobal("vmcLocale", oldLocale);
            }
        }
    }
}
