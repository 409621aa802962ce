/*
 * Records raw bytes from a serial port (38400 baud, 8N1) into binary ".sniff" files in a folder.
 * The constructor opens the port and starts a background thread that keeps reading the port into
 * one shared 16 KB buffer. Each non-empty read is appended to the current file and flushed. A
 * timestamped file is created on the first data and again once the current one is older than 300
 * seconds.
 */
using System;
using System.IO.Ports;
using System.IO;
using System.Threading;

namespace galneTra
{
    class VMCSerialPortLogger
    {
        SerialPort port;
        string folder;
        string filenamePostfix;
        FileStream fs;
        BinaryWriter bw;
        DateTime timeBWStarted;
        private static int BUFFER_SIZE = 16384;
        int maxNumFileToKeep;
        byte[] buffer = new byte[BUFFER_SIZE];


        public VMCSerialPortLogger(string comPortIN, string folderIN, string filenameIN, int numFilesToKeepIN)
        {
            folder = folderIN;
            // The trailing slash is trimmed because the file path adds its own "/". The folder
            // must be non-empty or indexing throws.
            if (folder[folder.Length - 1] == '\\' || folder[folder.Length - 1] == '/') {
                folder = folder.Substring(0, folder.Length - 1);
            }
            filenamePostfix = filenameIN;
            maxNumFileToKeep = numFilesToKeepIN;
            port = new SerialPort(comPortIN, 38400, Parity.None, 8, StopBits.One);
            port.ReadTimeout = 500;
            port.Open();
            new Thread(readPort) { IsBackground = true }.Start(); // Mono never raises DataReceived: a thread reads the port
        }

        ~VMCSerialPortLogger()
        {
            closeFile();
            if (port != null)
            {
                port.Close();
                port = null;
            }
        }


        private void port_DataReceived(object sender, SerialDataReceivedEventArgs e) {
	        int numBytes = port.Read(buffer,0,BUFFER_SIZE);
            if (numBytes > 0) {
                writeToFile(numBytes);
            }
        }

        private void readPort() {
            try {
                while (port.IsOpen) {
                    // A read that gets no data within 500 ms throws TimeoutException, which is
                    // swallowed so the loop checks IsOpen again. Any other exception ends the
                    // thread.
                    try { port_DataReceived(port, null); } catch (TimeoutException) { }
                }
            } catch { } // port closed
        }

        private void closeFile() {
            if (bw != null) {
                bw.Close();
                fs.Close();
                bw = null;
                fs = null;
            }
        }

        private void openNewFile() {
	        closeFile();
            // Elimino eventuali file troppo vecchi
            string[] filesToBeChecked = Directory.GetFiles(folder, "*" + filenamePostfix + ".sniff");
            if (filesToBeChecked.Length >= maxNumFileToKeep) {
                // Names begin with "[yyyy-MM-dd-HH-mm-ss]", so ascending order puts the oldest
                // first. Only one file is deleted per new file.
                Array.Sort(filesToBeChecked, StringComparer.InvariantCulture);
                File.Delete(filesToBeChecked[0]);
            }
	        // Creo file di log
	        timeBWStarted = DateTime.Now;
	        String fn = folder + "/[" + timeBWStarted.ToString("yyyy-MM-dd-HH-mm-ss") + "] " + filenamePostfix + ".sniff";
	        fs = new FileStream(fn, FileMode.Create);
	        bw = new BinaryWriter(fs);
        }

        private void writeToFile(int numBytesToWrite) {
            if (numBytesToWrite <= 0) return;
            if (bw == null) {
                openNewFile();
            }
	        // Check se apro un nuovo file
	        else if ((DateTime.Now - timeBWStarted).TotalSeconds > 300)	{
                openNewFile();
	        }
	        // Scrivo
	        bw.Write(buffer, 0, numBytesToWrite);
	        bw.Flush();
	        fs.Flush();
        }
    }
}
