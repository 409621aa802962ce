/*
 * Checks the timing rules of HotKeySequence with the quit sequence. A key counts only with Ctrl
 * and Alt held and in order. A key more than 3 s after the previous one restarts the sequence, and
 * one less than 300 ms after it is ignored without breaking the sequence.
 */
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace galneTra.Tests
{
    public class HotKeySequenceTests
    {
        static readonly Keys[] quit = { Keys.F2, Keys.F2, Keys.F3, Keys.F3, Keys.Q };

        /// <summary>
        /// Waits before each key, by default 320 ms, just over the 300 ms minimum gap. It sends the
        /// same flag for both Ctrl and Alt.
        /// </summary>
        static bool press(HotKeySequence seq, Keys k, int waitMs = 320, bool ctrlAlt = true)
        {
            Thread.Sleep(waitMs);
            return seq.onKeyPressed(ctrlAlt, ctrlAlt, k);
        }

        [Fact]
        public void QuitSequenceTypedInTimeIsAccepted()
        {
            var seq = new HotKeySequence(quit);
            // Every key but the last must return false; only the final Q completes the sequence.
            for (int i = 0; i < quit.Length - 1; i++)
                Assert.False(press(seq, quit[i]));
            Assert.True(press(seq, Keys.Q));
        }

        [Fact]
        public void SequenceOutOfOrderOrWithoutCtrlAltIsRefused()
        {
            var seq = new HotKeySequence(quit);
            foreach (var k in new[] { Keys.F2, Keys.F3, Keys.F2, Keys.F3, Keys.Q })
                Assert.False(press(seq, k));

            seq = new HotKeySequence(quit);
            foreach (var k in quit)
                Assert.False(press(seq, k, ctrlAlt: false));
        }

        [Fact]
        public void KeyTooLateRestartsTheSequenceAndKeyTooSoonIsIgnored()
        {
            var seq = new HotKeySequence(quit);
            press(seq, Keys.F2); press(seq, Keys.F2); press(seq, Keys.F3); press(seq, Keys.F3);
            Assert.False(press(seq, Keys.Q, 3200));     // more than 3 s after the last key

            seq = new HotKeySequence(quit);
            press(seq, Keys.F2); press(seq, Keys.F2); press(seq, Keys.F3); press(seq, Keys.F3);
            Assert.False(press(seq, Keys.Q, 50));       // less than 300 ms: ignored, the sequence goes on
            Assert.True(press(seq, Keys.Q));
        }
    }
}
