/*
 * Checks that the bus logger, started from its settings file, copies every byte arriving on its
 * serial port unchanged into the sniff file. A Python helper creates a pseudo-terminal and links
 * its name to the configured port path. It then turns each hex line sent on its stdin into raw
 * bytes on the master side. The test points the directories global at a temporary folder and
 * builds VMCdataAudit. It polls the single sniff file until the seven bytes appear, then restores
 * the global and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // The serial bus logger (VMCSerialPortLogger) as VMCdataAudit starts it from <root>/calvivelDataAudit/sniffer.xml:
    // what comes in on the logged port goes into <root>/calvivelDataAudit/[yyyy-MM-dd-HH-mm-ss] cpu_bus_rs485.sniff.
    // The port is a pseudo-terminal made by python3; <root> a temporary folder.
    public class SerialPortLoggerTests
    {
        [Fact]
        public void BytesOnTheLoggedPort_ReachTheSniffFile()
        {
            // A fresh GUID-named root keeps parallel or repeated runs from sharing a sniff folder
            // or port link.
            string root = Path.Combine(Path.GetTempPath(), "sniffer_" + Guid.NewGuid().ToString("N"));
            string audit = Path.Combine(root, "calvivelDataAudit"), tty = Path.Combine(root, "ttyBus");
            Directory.CreateDirectory(audit);
            File.WriteAllText(Path.Combine(audit, "sniffer.xml"),
                "<sniffer><CPU_BUS_SNIFFER enabled=\"1\" portaSeriale=\"" + tty + "\" numFilesToKeep=\"4\"/></sniffer>");
            // Raw mode on the slave turns off line-discipline processing, so line-ending bytes
            // reach the logger untranslated and the file can be compared byte for byte.
            Process pty = Process.Start(new ProcessStartInfo("python3", "-c \"import os,pty,sys,tty; m,s=pty.openpty(); tty.setraw(s); " +
                "os.symlink(os.ttyname(s), sys.argv[1]); print('ready', flush=True); [os.write(m, bytes.fromhex(l)) for l in sys.stdin]\" \"" + tty + "\"")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // Waiting for "ready" guarantees the symlink exists before VMCdataAudit tries to open
            // the port.
            Assert.Equal("ready", pty.StandardOutput.ReadLine());
            // TempDirectories leaves dataAuditDirectoryPath unset, so it is filled in before the
            // global is replaced.
            Directories oldDirs = Global<Directories>("directories"), d = TempDirectories(root);
            d.dataAuditDirectoryPath = audit;
            SetGlobal("directories", d);
            SerialPort port = null;
            try
            {
                // Constructing VMCdataAudit is what starts the logger; its port is fetched by
                // reflection only so that it can be closed in the cleanup.
                port = Field<SerialPort>(Field<object>(new VMCdataAudit(), "cpuBusSniffer"), "port");
                pty.StandardInput.WriteLine("23 01 00 ff 0d 0a 41");
                pty.StandardInput.Flush();
                // Pump keeps polling, because Sniffed reports an empty array until exactly one
                // sniff file exists.
                Assert.True(Pump(() => Sniffed(audit).Length == 7));
                Assert.Equal(new byte[] { 0x23, 0x01, 0x00, 0xff, 0x0d, 0x0a, 0x41 }, Sniffed(audit));
            }
            finally
            {
                if (port != null) port.Close();   // the logger's thread ends with its port
                pty.Kill();
                SetGlobal("directories", oldDirs);
                Directory.Delete(root, true);
            }
        }

        static byte[] Sniffed(string audit)
        {
            string[] files = Directory.GetFiles(audit, "*cpu_bus_rs485.sniff");
            if (files.Length != 1) return new byte[0];
            // FileShare.ReadWrite lets this open succeed while the logger still holds the file
            // open for writing.
            using (FileStream fs = new FileStream(files[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (MemoryStream ms = new MemoryStream())
            {
                fs.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
