/*
 * Recognizes a fixed sequence of keys typed while Ctrl and Alt are both held. ct counts how many
 * keys of seq have matched so far, and onKeyPressed returns true once on the final key, then
 * starts over. A key that comes less than 300 ms after the last accepted key is ignored. A gap
 * over 3 seconds, or a wrong key, sends the count back to zero.
 */
using System;
using System.Windows.Forms;

namespace galneTra
{
    public class HotKeySequence
    {
        private const long MAX_TIME_BETWEEN_2_KEYS_MSec = 3000; // 3 sec is the max delay between 2 keys
        Keys[] seq;
        byte ct;

        private DateTime lastTimePressed;

        public HotKeySequence(params Keys[] sequenzaIN)
        {
            this.ct = 0;
            this.lastTimePressed = DateTime.Now;

            // The keys are copied, so later changes to the caller's array do not change the
            // sequence.
            this.seq = new Keys[sequenzaIN.Length];
            for (int n = 0; n < sequenzaIN.Length; n++)
            {
                this.seq[n] = sequenzaIN[n];
            }
        }

        public bool onKeyPressed(System.Windows.Forms.KeyEventArgs e)
        {
            return onKeyPressed(e.Control, e.Alt, e.KeyCode);
        }

        public bool onKeyPressed(bool bisCTRLPressed, bool bIsALTPressed, Keys keyCode)
        {
            DateTime now = DateTime.Now;

            // Keys pressed without both Ctrl and Alt leave the count and the timer untouched.
            if (bisCTRLPressed && bIsALTPressed)
            {
                switch (keyCode)
                {
                    // Modifier-only codes are ignored, so pressing Ctrl or Alt itself does not
                    // break a sequence in progress.
                    case Keys.None:
                    case Keys.Control:
                    case Keys.Alt:
                    case Keys.Menu:
                    case Keys.ControlKey: return false;
                }

                if ((now - lastTimePressed).TotalMilliseconds < 300)
                    return false;
                if ((now - lastTimePressed).TotalMilliseconds > MAX_TIME_BETWEEN_2_KEYS_MSec)
                {
                    ct = 0;
                }
                lastTimePressed = now;

                if (keyCode == seq[ct])
                {
                    ct++;
                    if (ct >= seq.Length)
                    {
                        ct = 0;
                        return true;
                    }
                }
                else
                {
                    // A wrong key is not checked against seq[0], so it cannot start a new sequence
                    // itself.
                    ct = 0;
                }
            }
            return false;
        }

    }
}
