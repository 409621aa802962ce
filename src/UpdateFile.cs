using System.Windows.Forms;

namespace galneTra
{
    /// <summary>
    /// Values from 128 up are errors; OK and WAIT sit below, so a value under 128 means the file
    /// was accepted.
    /// </summary>
    internal enum eErrCode : byte
    {
        OK = 0,
        WAIT = 1,                               // File OK, ma ci sono ancora blocchi Firmware non presenti

        ERROR_GENERIC = 128,                    // Errore generico
        ERROR_FILE_TYPE = 129,                  // Il file non è del tipo atteso
        ERROR_BLOCK_NUM = 130,                  // Il file ha numero di blocchi errato
        ERROR_BLOCK_LEN = 131,                  // Il file ha lunghezza blocchi errata
        ERROR_CRC = 132,                        // Il file non ha il CRC corretto
    };

    internal enum eFileType : byte
    {
        CPU_FIRMWARE = 0,           // File .HEX Firmware CPU
        GPU_FIRMWARE = 1,           // File .HEX Firmware GPU
        GUI_SOFTWARE = 2,           // File .DLL con il software per la GUI
        SETTINGS_DATAFILE = 3,      // Datafile CPU (file testuale format JSON)

        /// <summary>
        /// Sits at the top of the byte range, apart from the real types 0 to 3.
        /// </summary>
        UNDEFINED = 255,            // Tipo file non definito
    }
}
