// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public class StatoSelezioniSnack
	{
		public StatoSelezioniSnack() { }
		public bool isSelectionAvail(int p0) { throw new System.NotImplementedException("SKELETON"); }
		public void parseCPUAnswer(byte[] p0, byte p1) { throw new System.NotImplementedException("SKELETON"); }
		public void reset() { throw new System.NotImplementedException("SKELETON"); }
		public void sendRequestToCPUIfNeeded(galneTra.VMCcom p0) { throw new System.NotImplementedException("SKELETON"); }
	}
}
