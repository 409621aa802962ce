using System.Windows.Forms;
using galneTra.Prog;

namespace galneTra
{
    public enum eMixerSpeed
    {
        /// <summary>
        /// default(eMixerSpeed) is slow (0), not normal.
        /// </summary>
        slow,
        normal,              // Standard
        fast,
    };

    /// <summary>
    /// Byte-backed with no member for 0, so a default value is not a named state.
    /// </summary>
    public enum eLastSelectionState : byte
    {
        //Codice 0: riservato (Prog mode).
        WAIT_PAYMENT = 1,
        DELIVERY_IN_PRGRESS_WITHOUT_STOP,
        FINISHED_OK,
        FINISHED_KO,
        DELIVERY_IN_PROGRESS_WITH_STOP,
        //Codice 101-110: riservato a note
    }
}
