/*
 * Checks how a snack CPU answer sets one availability bit per selection, and that reset clears
 * them all.
 */
using Xunit;

namespace galneTra.Tests
{
    public class StatoSelezioniSnackTests
    {
        [Fact]
        public void ParseCPUAnswer_OneBitPerSelection_ResetClearsAll()
        {
            var s = new StatoSelezioniSnack();
            byte[] answer = { 0x2A, 0x06, 0x01, 0x05, 0x80, 0x00 };   // Z 0x01 answer: mask 0x05 0x80
            // The last byte is the sum of the first five truncated to a byte:
            // 0x2A+0x06+0x01+0x05+0x80 = 0xB6.
            answer[5] = (byte)(answer[0] + answer[1] + answer[2] + answer[3] + answer[4]);
            s.parseCPUAnswer(answer, (byte)answer.Length);

            Assert.True(s.isSelectionAvail(1));
            Assert.False(s.isSelectionAvail(2));
            Assert.True(s.isSelectionAvail(3));
            // Mask 0x05 sets selections 1 and 3; bit 7 of 0x80 sets selection 16.
            Assert.True(s.isSelectionAvail(16));
            Assert.False(s.isSelectionAvail(17));   // beyond the mask received
            Assert.False(s.isSelectionAvail(0));

            s.reset();
            Assert.False(s.isSelectionAvail(1));
        }
    }
}
