using System;
using System.IO;

namespace galneTra
{
    /// <summary>
    /// Lettura/scrittura binaria dei file di data audit (contatori ed eventi) e relativi checksum.
    /// I valori uint sono little endian (come BinaryReader.ReadUInt32).
    /// </summary>
    public static class BufferUtils
    {
        // somma dei primi len byte, troncata a byte (come VMCcom.EvalChecksum)
        public static byte calcChecksumAsByte(byte[] buffer, byte len)
        {
            byte chksum = 0;
            for (int i = 0; i < len; i++)
                chksum += buffer[i];
            return chksum;
        }

        // somma dei primi len byte su 32 bit
        public static uint calcChecksumAsUInt(byte[] buffer, int len)
        {
            uint chksum = 0;
            for (int i = 0; i < len; i++)
                chksum += buffer[i];
            return chksum;
        }

        public static void zeroBuffer(byte[] buffer, byte len)
        {
            for (int i = 0; i < len; i++)
                buffer[i] = 0;
        }

        public static uint readUINT(BinaryReader br)
        {
            return br.ReadUInt32();
        }

        public static void readUINTArray(BinaryReader br, long numElem, ref uint[] array)
        {
            for (long i = 0; i < numElem; i++)
                array[i] = br.ReadUInt32();
        }

        // scrive value in buffer a partire da pos e avanza pos
        public static void writeUInt(byte[] buffer, ref int pos, uint value)
        {
            buffer[pos++] = (byte)value;
            buffer[pos++] = (byte)(value >> 8);
            buffer[pos++] = (byte)(value >> 16);
            buffer[pos++] = (byte)(value >> 24);
        }

        public static void writeUINTtoMs(MemoryStream ms, uint value)
        {
            byte[] b = new byte[4];
            int pos = 0;
            writeUInt(b, ref pos, value);
            ms.Write(b, 0, 4);
        }

        public static void writeUINTArraytoMs(MemoryStream ms, uint[] array, uint numElem)
        {
            for (uint i = 0; i < numElem; i++)
                writeUINTtoMs(ms, array[i]);
        }

        // i file di data audit sono tenuti in coppia: stesso contenuto scritto prima sul primo e poi sul secondo
        // (FileMode.Create riscrive tutto, FileMode.Append accoda l'evento); se il primo non si scrive si tenta
        // comunque il secondo, che resta la copia buona, poi si segnala l'errore
        public static void writeToFileTwice(byte[] buffer, int len, string filename1, string filename2, FileMode mode)
        {
            Exception error = null;
            try
            {
                writeToFile(buffer, len, filename1, mode);
            }
            catch (Exception e)
            {
                error = e;
            }
            writeToFile(buffer, len, filename2, mode);
            if (error != null)
                throw error;
        }

        private static void writeToFile(byte[] buffer, int len, string filename, FileMode mode)
        {
            using (FileStream fs = new FileStream(filename, mode, FileAccess.Write))
            {
                fs.Write(buffer, 0, len);
                fs.Flush(true);
            }
        }
    }
}
