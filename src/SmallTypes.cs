namespace galneTra
{
    // voce di una combo (lingue, valute, valori di un parametro)
    public class ComboItem
    {
        /// <summary>
        /// Text is shown in the combo, Value is the code behind it (language code, currency code, 0
        /// for the default currency entry)
        /// </summary>
        public string Text;
        public int Value;
    }

    public static class CpuCom
    {
        // valori di VMCcom.ComStatus con cui la comunicazione con la CPU e' di nuovo in ordine
        public static class ivaloaderCOMSTATUS
        {
            public const byte ok = VMCcom.ComStatusInit;                                  // libera, nessuna richiesta in corso
            /// <summary>
            /// same constant as StatusGPU.PaymentReady
            /// </summary>
            public const byte communicationNow = VMCcom.ComStatusSelRequestCheckOK;       // CPU risponde, richiesta accettata
        }
    }

    public static class DataAudit
    {
        // ricarica bag-in-box: device di test bag-in-box 1 e 2 (VMCdataFile DEVICE_ID_BAG_BOX_1/2)
        public enum eType
        {
            /// <summary>
            /// same numbers as the bag-in-box test devices, so the audit type and the device id
            /// coincide
            /// </summary>
            BagBox1_refill = 91,
            BagBox2_refill = 92,
        }
    }

    // controllo connessione (FormBoot.internetCheck)
    public interface IComm
    {
    }

    // elementi del canale RSS (FileStorageWebService)
    public class RssItems
    {
    }
}
