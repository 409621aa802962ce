/*
 * Runs CalvivelAPI's thread against a pseudo-terminal linked as COM3 in a temporary working
 * folder. The test writes the device's bytes to the master side and reads the replies. Packet
 * builds '#'-framed requests with a byte-sum checksum, WithCrc appends the CRC that MineRel_Files
 * checks, and Answer collects the reply. The working folder, data file and status globals are
 * swapped in and restored in finally blocks. The second test calls MineRel_Files' private GPU
 * firmware unpacking by reflection against temporary Directories.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The API thread (CalvivelAPI) on a pseudo-terminal linked as ./COM3: the test plays the outside device with its own bytes
    public class CalvivelAPITests
    {
        [DllImport("libc")] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int symlink(string target, string link);
        [DllImport("libc")] static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")] static extern int close(int fd);

        /// <summary>
        /// The frame is '#', the ASCII label, the payload and one checksum byte equal to the sum of
        /// all earlier bytes modulo 256; Packet("A2") is 0x23, 0x41, 0x32, 0x96.
        /// </summary>
        static byte[] Packet(string label, params byte[] payload)
        {
            byte[] p = new byte[2 + label.Length + payload.Length];
            p[0] = (byte)'#';
            Encoding.ASCII.GetBytes(label, 0, label.Length, p, 1);
            payload.CopyTo(p, 1 + label.Length);
            for (int i = 0; i < p.Length - 1; i++) p[p.Length - 1] += p[i];
            return p;
        }

        /// <summary>
        /// Appends Crc16 of the whole array low byte first, the order DataReceiveChunk reads it in.
        /// </summary>
        static byte[] WithCrc(params byte[] p)
        {
            ushort crc = new MineRel_Files().Crc16(ref p, p.Length);
            return p.Concat(new byte[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
        }

        // what the device reads until n bytes came or the time is up
        static byte[] Answer(int fd, int n)
        {
            byte[] got = new byte[0], buf = new byte[256];
            // Polls the non-blocking master up to 2000 times, pausing 10 ms whenever nothing came
            // (about 20 seconds), and returns what arrived, so a short answer shows in the
            // assertion.
            for (int t = 0; got.Length < n && t < 2000; t++)
            {
                int r = (int)read(fd, buf, (IntPtr)buf.Length);
                if (r > 0) { Array.Resize(ref got, got.Length + r); Array.Copy(buf, 0, got, got.Length - r, r); }
                else Thread.Sleep(10);
            }
            return got;
        }

        [Fact]
        public void AnswersOnCOM3_MachineIdOfTheLoadedSettings_ErrorForAChunkBeforeAnyHeader_DropsABadPacket()
        {
            string dir = Path.Combine(Path.GetTempPath(), "api-" + Guid.NewGuid().ToString("N"));
            string oldDir = Environment.CurrentDirectory;
            object oldData = Global<object>("vmcDataFile"), oldStatus = Global<object>("vmcStatus");
            Directory.CreateDirectory(dir);
            int master = posix_openpt(0x902);   // O_RDWR | O_NOCTTY | O_NONBLOCK
            CalvivelAPI api = new CalvivelAPI();
            bool started = false;
            try
            {
                Assert.True(master >= 0 && grantpt(master) == 0 && unlockpt(master) == 0);
                // ptsname gives the slave side's path, and the symlink makes it reachable as COM3
                // in the test folder.
                Assert.Equal(0, symlink(Marshal.PtrToStringAnsi(ptsname(master)), Path.Combine(dir, "COM3")));
                // Range(4, 12) yields empty files COM4 to COM15 next to it.
                foreach (int n in Enumerable.Range(4, 12)) File.WriteAllText(Path.Combine(dir, "COM" + n), "");   // other ports: COM3 comes first by number
                string da2 = Path.Combine(dir, "VMCSettings.da2");
                // Adds EVADTS_Param=4711 to the stock settings; the expected machine id below ends
                // in those digits.
                File.WriteAllText(da2, File.ReadAllText(Path.Combine(Repo, "src/root/calvivelData/VMCSettings.da2")).Replace("<VMCPay>", "<VMCPay>EVADTS_Param=4711;"));
                VMCdataFile data = new VMCdataFile();
                Assert.Equal(0, data.load(da2, VMCdataFile.eReadOption.full));
                SetGlobal("vmcDataFile", data);
                SetGlobal("vmcStatus", new VMCstatus());
                Environment.CurrentDirectory = dir;

                started = api.ThreadStart();
                Assert.True(started);
                // the machine id, then a file chunk before any file header (the code's generic error), sent at once
                byte[] sent = Packet("A2").Concat(WithCrc((byte)'#', (byte)'X', (byte)'1', 0, 0, 3, 0, 0x41, 0x42, 0x43)).ToArray();
                write(master, sent, (IntPtr)sent.Length);
                byte[] expected = Packet("A2", Encoding.ASCII.GetBytes("RHV20000004711")).Concat(WithCrc((byte)'#', (byte)'X', (byte)'1', 128)).ToArray();
                Assert.Equal(expected, Answer(master, expected.Length));

                // a request with a wrong checksum is dropped and the next one is answered
                byte[] bad = Packet("A2");
                // Incrementing the checksum byte breaks the frame's sum without changing its
                // length.
                bad[bad.Length - 1]++;
                sent = bad.Concat(Packet("A2")).ToArray();
                write(master, sent, (IntPtr)sent.Length);
                expected = Packet("A2", Encoding.ASCII.GetBytes("RHV20000004711"));
                Assert.Equal(expected, Answer(master, expected.Length));
            }
            finally
            {
                // ThreadStop is retried for up to 5 seconds, and the private thread is joined only
                // if it succeeded.
                if (started && SpinWait.SpinUntil(api.ThreadStop, 5000))   // its loop ends within one read timeout and closes the port
                    Field<Thread>(api, "threadProcedure").Join(5000);
                if (master >= 0) close(master);
                Environment.CurrentDirectory = oldDir;
                SetGlobal("vmcDataFile", oldData);
                SetGlobal("vmcStatus", oldStatus);
                Directory.Delete(dir, true);
            }
        }

        // the GPU firmware received by the API (auto\UpdateGPU.mh4): its upgrade script goes to the updater only when the archive opened
        [Fact]
        public void GpuFirmware_UpdaterGetsTheScriptFolderOnlyForAnArchive()
        {
            string root = Path.Combine(Path.GetTempPath(), "gpufw-" + Guid.NewGuid().ToString("N")), content = Path.Combine(root, "content");
            Directories oldDirs = Global<Directories>("directories"), d = TempDirectories(root);
            // Each call gets a new instance, since the method uses no transfer state.
            Func<string> upgradeGpuFirmware = () => (string)typeof(MineRel_Files).GetMethod("UpgradeGpuFirmware", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(new MineRel_Files(), null);
            try
            {
                SetGlobal("directories", d);
                Directory.CreateDirectory(content);
                Directory.CreateDirectory(d.autoUpdatePath);
                File.WriteAllText(Path.Combine(content, "upgrade.txt"), "script");
                // Zips the content folder to the GPU firmware path, which the method reads through
                // DataFileName.
                new ICSharpCode.SharpZipLib.Zip.FastZip().CreateZip(d.AutoUpgradeGpuFileName(), content, true, null);
                Assert.StartsWith(" -rS -m ", upgradeGpuFirmware());
                Assert.True(File.Exists(Path.Combine(d.autoUpdatePath, "Temp", "upgrade.txt")));

                // The first call deleted the archive; a text file at the same path cannot be
                // extracted.
                File.WriteAllText(d.AutoUpgradeGpuFileName(), "not an archive");
                Assert.Equal("", upgradeGpuFirmware());     // the updater only restarts the program
            }
            finally
            {
                SetGlobal("directories", oldDirs);
                Directory.Delete(root, true);
            }
        }
    }
}
