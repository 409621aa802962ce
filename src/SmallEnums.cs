namespace galneTra
{
    // valore di VMCcom.ComStatus con cui la CPU accetta l'avvio della selezione
    public enum StatusGPU : byte
    {
        /// <summary>
        /// taken from VMCcom so that both always hold the same value;
        /// CpuCom.ivaloaderCOMSTATUS.communicationNow uses the same constant
        /// </summary>
        PaymentReady = VMCcom.ComStatusSelRequestCheckOK,
    }

    // ID dei device della CPU (test device, lavaggi, calibrazioni)
    public enum eDeviceId : byte
    {
        pgIntegrato1 = 21,  // gruppo espresso 1 (macina integrata), 22 = gruppo 2
        miscela0 = 51,      // miscelatore 1, poi 52.. 56 (VMCConfig.NUM_MAX_MIXER)
        led = 81,           // led di test: palette, coperchio, tea bag
    }

    public enum eInternetConnectionStatus
    {
        /// <summary>
        /// Unknown = 0 is also the value of a field of this type never assigned
        /// </summary>
        Unknown = 0,
        Connected,
        NotConnected,
        Connecting,
        Disabled,
    }

    // device macinatura (calibrazione macine, VMCstatus.DeviceID): le macine sono i device 0x15/0x16 (FormProg01.ParamButton)
    public enum eSelectionDevice : byte
    {
        /// <summary>
        /// 0x15 and 0x16 are 21 and 22, the same numbers as pgIntegrato1 and group 2 in eDeviceId
        /// </summary>
        DEV_GRIND_2 = 0x15,
        DEV_GRIND_5 = 0x16,
    }

    // VMCdataFile.SelectionWarmupState: 0 nessun warm-up, 1 da inviare (comando K), 2 comando inviato, 3 in corso
    public enum eSelectionWarmupState : byte
    {
        SEL_WARMUP_IDLE = 0,
        SEL_WARMUP_COMMAND = 2,
    }

    // VMCstatus.XtraStatus
    public enum eXtraStatus : byte
    {
        /// <summary>
        /// taken from VMCstatus so that both always hold the same value
        /// </summary>
        eXtraNotPresent = VMCstatus.XtraStatus_NotConnected,
    }

    // tipi di comando Gett (VMCcom.CommandCPUGettType)
    public enum ivaloaderCPUGETTanswer : byte
    {
        MDBTUBESTATUS = VMCcom.CommandCPUGettType_CoinMechTubes,
    }
}
