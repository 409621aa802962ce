namespace galneTra
{
    /// <summary>
    /// Disponibilità delle selezioni snack (modulo Xtra), chiesta alla CPU con il comando Z 0x01.
    /// Risposta CPU: 2A LEN 01 mask[0..n-1] CK, un bit per selezione snack:
    /// selezione s (1-based) disponibile se il bit (s-1)%8 di mask[(s-1)/8] vale 1.
    /// </summary>
    public class StatoSelezioniSnack
    {
        public const int NUM_MAX_SELEZIONI_SNACK = 64;
        /// <summary>
        /// throttle for sendRequestToCPUIfNeeded: a call at 5000 ms sends, further calls before
        /// 6000 ms return without sending
        /// </summary>
        const long INTERVALLO_RICHIESTA_MSec = 1000;

        bool[] selAvail = new bool[NUM_MAX_SELEZIONI_SNACK];
        long nextTimeRequestMSec;

        public StatoSelezioniSnack()
        {
            reset();
        }

        // nessuna selezione snack disponibile finché la CPU non risponde di nuovo
        public void reset()
        {
            for (int i = 0; i < NUM_MAX_SELEZIONI_SNACK; i++)
                selAvail[i] = false;
            // zero lets the next sendRequestToCPUIfNeeded send at once
            nextTimeRequestMSec = 0;
        }

        public bool isSelectionAvail(int selNum1Based)
        {
            // 0, negative or above 64 report not available instead of indexing outside the array
            if (selNum1Based < 1 || selNum1Based > NUM_MAX_SELEZIONI_SNACK)
                return false;
            return selAvail[selNum1Based - 1];
        }

        // la richiesta parte al piu' una volta ogni INTERVALLO_RICHIESTA_MSec
        public void sendRequestToCPUIfNeeded(VMCcom vmcCom)
        {
            if (Globals.getTimeNowMSec() < nextTimeRequestMSec)
                return;
            // the next time is set before the command is prepared, so even a request without
            // answer waits the full interval
            nextTimeRequestMSec = Globals.getTimeNowMSec() + INTERVALLO_RICHIESTA_MSec;
            vmcCom.prepareCommandZ(VMCcom.eZCommand.z0x01_snackGetSelAvailability, null);
        }

        // rxBuf = frame intero ricevuto (2A LEN 01 mask... CK), rxLen = numero di byte ricevuti
        public void parseCPUAnswer(byte[] rxBuf, byte rxLen)
        {
            // 4 framing bytes (2A, LEN, 01, CK); mask starts at index 3, e.g. rxLen 12 gives 8
            // mask bytes, enough for all 64 selections
            int numMaskBytes = rxLen - 4;
            for (int i = 0; i < NUM_MAX_SELEZIONI_SNACK; i++)
            {
                int iByte = i / 8;
                // selections beyond the received mask bytes are set not available; rxLen below 5
                // clears them all. E.g. selection 10: i = 9, byte 1, bit 1
                selAvail[i] = (iByte < numMaskBytes) && ((rxBuf[3 + iByte] & (1 << (i % 8))) != 0);
            }
        }
    }
}
