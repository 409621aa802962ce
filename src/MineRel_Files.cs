/*
 * Receives a file from the device in numbered packets, writes it to a temporary file, and once it
 * is complete swaps it in and schedules an upgrade. DataReceiveHeader opens the temporary file for
 * the announced type and records the expected total length. Each DataReceiveChunk then checks CRC,
 * packet index and size before appending, and a zero-length chunk closes the transfer. Any
 * rejected chunk calls DataReceiveReset, which closes and deletes the temporary file, so the
 * sender must start again with a header. UpgradeProcedure, polled afterwards, acts once the
 * completion deadline has passed and either launches the updater for GPU firmware or asks for a
 * restart.
 */
namespace galneTra
{
    using System;
    using System.Diagnostics;
    using System.IO;

    // This class contains file primitives used with CALVIVEL device
    public class MineRel_Files
    {
        /// <summary>
        /// Suffix added to the target file name while a transfer is in progress; the file takes its
        /// final name only after the closing chunk checks out.
        /// </summary>
        private const string FILENAMETEMPEXT = ".temp";

        /// <summary>
        /// Largest payload per chunk; it is sent back in every header reply and enforced on each
        /// chunk.
        /// </summary>
        ushort packetPayloadMaxLen;
        /// <summary>
        /// Index the next chunk must carry. A header resets it to 0, and only a successful write
        /// advances it, so a repeated or skipped chunk is rejected.
        /// </summary>
        ushort packetCurr;
        /// <summary>
        /// Length announced in the header; on the final empty chunk the written file must be
        /// exactly this long.
        /// </summary>
        uint totalPayloadLen;
        /// <summary>
        /// Set when a file has been fully received and moved into place; cleared by
        /// UpgradeProcedure once it acts.
        /// </summary>
        bool updateIsNeeded;
        /// <summary>
        /// Type of the transfer in progress, which selects the target file name; UNDEFINED means no
        /// file is expected.
        /// </summary>
        eFileType fileType = eFileType.UNDEFINED;
        /// <summary>
        /// Deadline after which UpgradeProcedure may act; it starts at DateTime.MinValue, so the
        /// first UpgradeUpdateTime call always sets it.
        /// </summary>
        DateTime upgradeTimeout;
        int upgradeIntervalSecs;
        /// <summary>
        /// Handle of the temporary file, non-null while a transfer is open; chunks are refused
        /// while it is null.
        /// </summary>
        FileStream fd;


        // constructor
        public MineRel_Files()
        {
            fileType = eFileType.UNDEFINED;
            packetPayloadMaxLen = 512;
            packetCurr = 0;
            totalPayloadLen = 0;
            updateIsNeeded = false;
            upgradeIntervalSecs = 30;
            fd = null;
        }


        // insert into byte buffer a 2byte or 4byte unsigned value
        private int LsbMsbToBytes(ushort value, ref byte[] buffer, int start, int len = 4)
        {
            // Writes low byte first and stops early at the end of the buffer, returning the count
            // written; e.g. 0x0200 with len 2 becomes 0x00, 0x02. Because value is a ushort, bytes
            // three and four of a 4-byte write are zero.
            int i = 0;
            while (i < len  &&  start < buffer.Length)
            {
                buffer[start] = (byte)(value & 0xff);
                value >>= 8;
                start++;
                i++;
            }
            return i;
        }

        // extracts an unsigned of 32 bits from buffer starting from specified array position
        public uint BytesToLsbMsb(ref byte[] buffer, int start, int len = 4)
        {
            // Reads up to four bytes low byte first, stopping at the end of the buffer; 0x03, 0x00
            // gives 3 and 0x00, 0x02 gives 512. Calls with an int literal length such as 2 or 4
            // resolve to this overload rather than the byte one.
            int sh;
            uint value;

            if (len > 4)
                len = 4;
            for (value = 0, sh = 0; len > 0  &&  start < buffer.Length; start++, len--, sh += 8)
                value += (((uint)buffer[start]) << sh);
        
            return value;
        }
        private uint BytesToLsbMsb(ref byte[] buffer, int start = 0, byte numBytes = 4)
        {
            uint value = 0;
            if (numBytes > 4)
                numBytes = 4;
            for (int i = 0; i < numBytes  &&  start < buffer.Length; i++)
                value += buffer[i] + (value << 8);
            return value;
        }


        // CRC16 method
        public ushort Crc16(ref byte[] buffer, int len)
        {
            // MSB-first CRC-16 with initial value 0, polynomial 0x589 and no final XOR: each byte
            // is XORed into the high byte and shifted out bit by bit. Only the first len bytes
            // count, so callers pass the length up to the CRC field.
            int i, j;
            ushort crc = 0;

            for (i = 0; i < len; i++)
            {
                crc ^= (ushort)(buffer[i] << 8);

                for (j = 0; j < 8; j++)
                    if ((crc & 0x8000) == 0x8000)
                        crc = (ushort)((crc << 1) ^ 0x589);
                    else
                        crc <<= 1;
            }
            return crc;
        }


        // reset data receive routine
        public bool DataReceiveReset()
        {
            bool retVal;

            // Only an open transfer has anything to undo, and the return value says whether one
            // was aborted. The temporary name comes from the current fileType, which is left
            // unchanged.
            if (fd != null)
            {
                string fn = DataFileName(fileType) + FILENAMETEMPEXT;
                fd.Close();
                fd = null;
                if (File.Exists(fn))
                    File.Delete(fn);
                retVal = true;
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }


        // get specified data file name
        private string DataFileName(eFileType fileType)
        {
            // Maps each file type to its target path from the global Directories object; a type
            // without a case gets an empty name.
            string fn;
            if (eFileType.CPU_FIRMWARE == fileType)
            {
                fn = Globals.getDirectories().AutoUpgradeCpuFileName();
            }
            else if (eFileType.GPU_FIRMWARE == fileType)
            {
                fn = Globals.getDirectories().AutoUpgradeGpuFileName();
            }
            else if (eFileType.GUI_SOFTWARE == fileType)
            {
                fn = Globals.getDirectories().AutoUpgradeGuiFileName();
            }
            else if (eFileType.SETTINGS_DATAFILE == fileType)
            {
                fn = Globals.getDirectories().AutoUpdateSettingsFileName();
            }
            else
            {
                fn = "";
            }
            return fn;
        }

        // data receive header to start a file receipt
        public byte[] DataReceiveHeader(ref byte[] buffer, int start)
        {
            // The header at start must hold at least the type byte, 4-byte total length and 2 more
            // bytes. Whatever the outcome, a reply is built below.
            eErrCode retCode;

            // Datafile header is  type(1byte), total length(4bytes), max_packet_len(2byte), crc16(2bytes)
            if (buffer.Length < start + 1 + 4 + 2)
                retCode = eErrCode.ERROR_BLOCK_LEN;
            else if (Enum.IsDefined(typeof(eFileType), buffer[start]))
            {
                // fileType is stored before the UNDEFINED check, so an UNDEFINED header also
                // clears any expected type.
                fileType = (eFileType)buffer[start];
                if ((byte)eFileType.UNDEFINED != buffer[start])
                {
                    try
                    {
                        string fn = DataFileName(fileType) + FILENAMETEMPEXT;
                        // A header arriving mid-transfer closes the previous handle and reopens
                        // the temporary file, restarting the transfer from packet 0.
                        if (fd != null)
                            fd.Close();
                        fd = File.Open(fn, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
                        // The total length is the four bytes right after the type byte.
                        totalPayloadLen = BytesToLsbMsb(ref buffer, start + 1, 4);
                        packetCurr = 0;
                        retCode = eErrCode.OK;
                    }
                    catch
                    {
                        // After an open failure there is no handle, so following chunks get a
                        // generic error.
                        fd = null;
                        retCode = eErrCode.ERROR_GENERIC;
                    }
                }
                else
                    retCode = eErrCode.ERROR_FILE_TYPE;
            }
            else
                retCode = eErrCode.ERROR_FILE_TYPE;

            // Return always with max packet payload
            byte[] retBuf = new byte[start + 1 + 4];
            // The reply starts with the caller's first start bytes unchanged, then the result
            // code, the max payload and a CRC. With start 3 it is 8 bytes: prefix 0–2, code 3, max
            // length 4–5 (0x00, 0x02 for 512), and the CRC of bytes 0–5 at 6–7.
            Array.Copy(buffer, retBuf, start);
            retBuf[start] = (byte)retCode;
            LsbMsbToBytes(packetPayloadMaxLen, ref retBuf, start + 1, 2);
            LsbMsbToBytes(Crc16(ref retBuf, start + 1 + 2), ref retBuf, start + 1 + 2, 2);
            return retBuf;
        }


        // data receive chunk
        // Return buffer: total len(3byte-type+total length), return code(1byte), crc16(2bytes)
        public byte[] DataReceiveChunk(ref byte[] buffer, ref int bytesUsed)
        {
            byte[] retBuf;
            // Chunk layout after the 3-byte prefix: packet index (2 bytes) at 3, payload length
            // (2) at 5, payload from 7, then a CRC16 (2) over everything before it. With no
            // payload that is 9 bytes, the minimum.
            int datafileStart = 3;
            int checkForPayload = datafileStart + 2 + 2 + 2;   // packet index(2bytes), payload length(2bytes), crc16(2bytes)

            // payload length should be determined
            if (bytesUsed >= checkForPayload)
            {
                ushort payloadLen = (ushort)BytesToLsbMsb(ref buffer, datafileStart + 2, 2);
                checkForPayload += payloadLen;
            }
            
            // packet termination should be right
            if (bytesUsed >= checkForPayload)
            {
                eErrCode retCode = eErrCode.OK;
                retBuf = new byte[datafileStart + 1 + 2];
                // bytesUsed is rewritten to this packet's own length, so the caller can drop
                // exactly those bytes when more follow in its buffer.
                bytesUsed = checkForPayload;
                // Now points at the CRC field: the CRC covers bytes 0 to checkForPayload-1, which
                // is 10 bytes in the 12-byte example.
                checkForPayload -= 2;   // crc16 
                
                // read from packet
                ushort pktCnt = (ushort)BytesToLsbMsb(ref buffer, datafileStart, 2);
                ushort payLoadLen = (ushort)BytesToLsbMsb(ref buffer, datafileStart + 2, 2);

                // check packet terminator
                if (Crc16(ref buffer, checkForPayload) != BytesToLsbMsb(ref buffer, checkForPayload, 2))
                    retCode = eErrCode.ERROR_CRC;
                // check packet index
                else if (packetCurr != pktCnt)
                    retCode = eErrCode.ERROR_BLOCK_NUM;
                // check packet len
                else if (payLoadLen > packetPayloadMaxLen)
                    retCode = eErrCode.ERROR_BLOCK_LEN;
                // check if device has configured corrently
                else if (eFileType.UNDEFINED == fileType  ||  null == fd)
                    retCode = eErrCode.ERROR_GENERIC;
                else
                {
                    // A non-empty payload is appended, and a zero-length one marks the end of the
                    // file. packetCurr is a ushort, like the index it is compared with, so both
                    // wrap after 65535.
                    if (payLoadLen >0)
                    {
                        try
                        {
                            fd.Write(buffer, datafileStart + 2 + 2, payLoadLen);
                            packetCurr++;
                        }
                        catch
                        {
                            retCode = eErrCode.ERROR_GENERIC;
                        }
                    }
                    else
                    {
                        // The end packet is accepted only if the bytes written match the header's
                        // total; otherwise the reset below discards the transfer.
                        if (fd.Length != totalPayloadLen)
                            retCode = eErrCode.ERROR_GENERIC;
                        else
                        {
                            // close current file
                            fd.Close();
                            fd = null;

                            // rename temp. file to final name
                            string fn = DataFileName(fileType);
                            // Any earlier file of this type is replaced by the received one.
                            if (File.Exists(fn))
                                File.Delete(fn);
                            File.Move(fn + FILENAMETEMPEXT, fn);

                            // max time to wait for a device reset but not less than a specified minimum time
                            UpgradeUpdateTime();

                            // set update pending flag
                            updateIsNeeded = true;
                            fileType = eFileType.UNDEFINED;
                        }
                    }
                }
                // if an error occurred then reset the firmware receive
                if (retCode != eErrCode.OK  &&  retCode != eErrCode.WAIT)
                    DataReceiveReset();

                // to serial number
                Array.Copy(buffer, retBuf, datafileStart);
                retBuf[datafileStart] = (byte)retCode;
                datafileStart++;

                // crc16
                LsbMsbToBytes(Crc16(ref retBuf, datafileStart), ref retBuf, datafileStart, 2);
            }
            else
            {
                // An incomplete packet yields an empty reply and bytesUsed 0, telling the caller
                // to wait for more bytes.
                retBuf = new byte[0];
                bytesUsed = 0;
            }
            return retBuf;
        }


        // upgrade procedure
        public bool UpgradeProcedure()
        {
            bool retVal;
            // Acts at most once per completed transfer, and only after the deadline set by
            // UpgradeUpdateTime has passed.
            if (true == updateIsNeeded  &&  DateTime.Now > upgradeTimeout)
            {
                string separateData;
                eFormRetCode retCode;
                Directories dirs = Globals.getDirectories();
                // A GPU firmware file still in place means the updater must run; otherwise only a
                // restart is requested.
                if (File.Exists(dirs.AutoUpgradeGpuFileName()))
                {
                    // before to start a new instance of calvivel pc application we have to delete the old folder
                    int separator;
                    string oldPath = Process.GetCurrentProcess().MainModule.FileName;
                    // Cuts at the last backslash, or at the last slash if there is none, and adds
                    // "_old" to the program's folder; e.g. C:\app\prog.exe gives C:\app_old, which
                    // is removed before the updater runs.
                    if (-1 != (separator = oldPath.LastIndexOf('\\'))  ||  -1 != (separator = oldPath.LastIndexOf('/')))
                    {
                        oldPath = oldPath.Substring(0, separator) + "_old";
                        if (Directory.Exists(oldPath))
                            Directory.Delete(oldPath, true);
                    }

                    // Must run before the command line is built, because it unpacks the archive,
                    // may replace the updater program and returns the extra arguments, possibly
                    // empty.
                    separateData = UpgradeGpuFirmware();
                    using (Process updaterProc = new Process())
                    {
                        string updaterProg = dirs.UpgraderFileNameWithPath();

                        // The boot program and the auto-update folder go in as quoted arguments;
                        // the extra arguments begin with a space, so plain concatenation keeps
                        // them apart.
                        string cmdLine = "-l -w 5 -e \"" + Globals.BootProgramFileName() + "\" -wd \"" + dirs.autoUpdatePath + "\"";
                        if (separateData.Length > 0)
                            cmdLine += separateData;

                        Directory.SetCurrentDirectory(dirs.parentRoot);
                        updaterProc.StartInfo.FileName = updaterProg;
                        updaterProc.StartInfo.Arguments = cmdLine;
                        updaterProc.StartInfo.UseShellExecute = false;
                        updaterProc.StartInfo.RedirectStandardOutput = false;
                        updaterProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        updaterProc.StartInfo.CreateNoWindow = true;
                        updaterProc.StartInfo.WorkingDirectory = dirs.autoUpdatePath;
                        // The updater is started but not waited for, and disposing the Process
                        // object at the end of the using block does not stop it.
                        updaterProc.Start();
                    }
                    retCode = eFormRetCode.FORCE_QUIT;
                }
                else
                {
                    retCode = eFormRetCode.FORCE_RESTART;
                }
                // The code tells the current form how to close: FORCE_QUIT after the updater was
                // launched, FORCE_RESTART otherwise.
                Globals.CloseCurrentFormWithCode(retCode);
                updateIsNeeded = false;
                retVal = true;
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Sets a new deadline upgradeIntervalSecs (30) seconds from now and returns true only if
        /// the previous deadline has passed; while one is pending it does nothing and returns
        /// false.
        /// </summary>
        public bool UpgradeUpdateTime()
        {
            if (upgradeTimeout < DateTime.Now)
            {
                upgradeTimeout = DateTime.Now.AddSeconds(upgradeIntervalSecs);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recreates autoUpdatePath/Temp empty, unpacks the received GPU archive into it and
        /// returns the updater's extra arguments, or "" when there is no file or it could not be
        /// extracted. If the file existed it is deleted either way, so a later UpgradeProcedure
        /// finds no GPU firmware.
        /// </summary>
        private string UpgradeGpuFirmware()
        {
            string rarContent;
            string retCmdLine = "";
            string fileName = DataFileName(eFileType.GPU_FIRMWARE);
            bool unzip;

            if (File.Exists(fileName))
            {
                Directories dirs = Globals.getDirectories();

                // to start a new unpacking process, script folder will be delete at this point
                string scriptPath = dirs.autoUpdatePath + "/Temp";
                if (Directory.Exists(scriptPath))
                    Directory.Delete(scriptPath, true);
                Directory.CreateDirectory(scriptPath);

                try
                {
                    // An exception from extraction counts as a failure, giving an empty argument
                    // string.
                    unzip = dirs.ExtractZipContent(DataFileName(eFileType.GPU_FIRMWARE), null, scriptPath);
                }
                catch
                {
                    unzip = false;
                }
                if (unzip == true)
                {
                    // if file driver_updater.exe exists then rename it
                    rarContent = scriptPath + "/driver" + dirs.UpgraderFileName();
                    // An updater shipped in the archive under "driver" plus the updater's file
                    // name replaces the installed one before it is launched.
                    if (File.Exists(rarContent))
                    {
                        string fn = rarContent;
                        rarContent = dirs.UpgraderFileNameWithPath();
                        if (File.Exists(rarContent))
                            File.Delete(rarContent);
                        File.Move(fn, rarContent);
                    }

                    // driver_updater exe needs -rS switch, -m for script file folder and the working dir
                    retCmdLine = " -rS -m \"" + scriptPath + "\" \"" + dirs.WorkingDir + "\"";
                    unzip = true;
                }
                File.Delete(fileName);
            }
            else
                unzip = false;

            return retCmdLine;
        }
    }
}
