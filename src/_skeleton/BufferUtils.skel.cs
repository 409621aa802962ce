// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public static class BufferUtils
	{
		public static byte calcChecksumAsByte(byte[] p0, byte p1) { throw new System.NotImplementedException("SKELETON"); }
		public static uint calcChecksumAsUInt(byte[] p0, int p1) { throw new System.NotImplementedException("SKELETON"); }
		public static uint readUINT(System.IO.BinaryReader p0) { throw new System.NotImplementedException("SKELETON"); }
		public static void readUINTArray(System.IO.BinaryReader p0, long p1, ref uint[] p2) { throw new System.NotImplementedException("SKELETON"); }
		public static void writeToFileTwice(byte[] p0, int p1, string p2, string p3, System.IO.FileMode p4) { throw new System.NotImplementedException("SKELETON"); }
		public static void writeUInt(byte[] p0, ref int p1, uint p2) { throw new System.NotImplementedException("SKELETON"); }
		public static void writeUINTArraytoMs(System.IO.MemoryStream p0, uint[] p1, uint p2) { throw new System.NotImplementedException("SKELETON"); }
		public static void writeUINTtoMs(System.IO.MemoryStream p0, uint p1) { throw new System.NotImplementedException("SKELETON"); }
		public static void zeroBuffer(byte[] p0, byte p1) { throw new System.NotImplementedException("SKELETON"); }
	}
}
