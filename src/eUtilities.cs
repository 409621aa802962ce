/*
 * Enumerations of codes for selection modes, dispensing units, device and machine types, payment
 * modes and types, selection errors and machine state. Several members reuse another member's
 * value under a second name, so those names compare equal.
 */
namespace galneTra
{
    public enum eParametroAccensione
    {
        duration,
        param1,
        /// <summary>
        /// Alias of duration at value 0, so ToString on 0 may return either name.
        /// </summary>
        durataImpulso = duration
    }
    public enum eSelectionMode
    {
        Normal = 0x00,
        FreeVend = 0xA,     //ATTENZIONE: passato come stringa lunga 2 -> "0A"
        DeviceTest = 0x0B,  //ATTENZIONE: passato come stringa lunga 2 -> "0B"
        TestVend= 0x0C,     //ATTENZIONE: passato come stringa lunga 2 -> "0C"
        Menu = 0x0D,     //ATTENZIONE: passato come stringa lunga 2 -> "0D"
        WashingManual=0xFE,  //ATTENZIONE: passato come stringa lunga 2 -> "FE"
        /// <summary>
        /// The explicit 0x0E keeps this value from continuing after WashingManual, where it would
        /// become 0xFF.
        /// </summary>
        StepSelezione = 0x0E
    }
    public enum eUnitaMisuraAccensione
    {
        secondi,
        grammi,
        millilitri,
        nessuna, /*Nessuna unita di misura*/
        /// <summary>
        /// nessuna is implicitly 3, so cc at 4 is a separate fifth value, not an alias.
        /// </summary>
        cc=4
    }
    public enum eVMCDeviceType
    {
        espresso,
        solubile,
        EVHot,
        EVCold,
        mixerHot,
        /// <summary>
        /// 255 lies outside the implicit run 0 to 4.
        /// </summary>
        unknown = 255
    }
    public enum eVMCPaymentMode
    {
        ParallelSingle = 0,
        ParallelMultiple,
        ExecutiveNormal,
        ExecutivePriceHolding,
        MDB,
        ParallelCalvivelSingle,
        ParallelCalvivelMultiple,
        CalvivelCardParallel,
        CalvivelCardParallelCalvivel
    }
    public enum eVMCPaymentTypeUsed
    {
        None = 0,
        Coin,
        Cashless1,
        Cashless2,
        BillReader,
        Token,
        RFID,
        FreeVend
    }
    public enum eVMCSelectionAvailError
    {
        None = 0,
        VMCNotReady,
        MissingEspressoCoffee12,
        MissingEspressoCoffee1,
        MissingEspressoCoffee2,
        EspressoGroupFailure,
        NoSmallCup,
        NoBigCup,
        TeaBagNotReady,
        RemoveCup,
        NoColdDrinks,
        UseYourCup,
        FBTgroupNotAvail,
        BB1Empty,
        BB2Empty,
        DecountersLimit,
        FMOutOfOrder,
        Disabled,
        Locked,
        PlaceJug,
        SnackNotReady,
        unknown = 255
    }
    public enum eVMCSelectionType
    {
        active,
        notActive,
        presel,         //preselection
        /// <summary>
        /// presel is 2, so 3 and 4 have no name in this enum.
        /// </summary>
        menu=5,     
        snackSide = 6,
        washing = 7,
        /// <summary>
        /// normal and product both alias active at 0, so ToString on 0 may return any of the three
        /// names.
        /// </summary>
        normal = active,
        product = active,
        freevend = 8
    }
    public enum eVMCState
    {
        ComError = 0,
        Disponibile = 2,
        PreparazioneBevanda,
        Programmazione,
        InitialCheck,
        Errore,
        LavaggioManualeMixer,
        LavaggioAuto,
        RicaricaAcqua,
        AttesaTemperatura,
        LoadCPUFirmware,
        FirstInstall,
        Uninstall,
        FirstInstallOK,
        UninstallOK,
        EnergySaving,
        LavaggioSanitario,
        DataAuditInProgress,
        CheckPaymentsInProgress,
        WaitReboot,
        DescalingInProgress,
        /// <summary>
        /// DescalingInProgress above is implicitly 21, and this initializer moves the count on to
        /// 22.
        /// </summary>
        SelWarmupInProgress=22,
        SelectionAlmostFinished=24,
        LavaggioManualeGruppo = 25,
        unknown = 255,
        /// <summary>
        /// Alias of Errore at value 6.
        /// </summary>
        ErroreVMC = Errore
    }
    public enum eVMCType
    {
        soluble,
        espresso1,
        espresso2,
        Undefined,
        LF,
        PasabanconotaNoFiscal,
    }
}
