/*
 * Machine states numbered like eVMCState: 1, 21 and 23 have no name, Ready is 2, the implicit run
 * ends at WaitReboot 20, and 6 is Off where eVMCState has Errore.
 */
namespace galneTra
{
    public enum eMsgSta
    {
        ComErr,            //0 - NO COM
        Ready = 2,
        PrepDrinkStatus,
        Prog,
        InitialCheck,
        Off,
        WashManualMixer,
        WashAuto,
        RefillWater,
        WaitTemperature,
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
        SelWarmupInProgress = 22,
        SelectionAlmostFinished=24,
        WashManualGruppo=25
    }
}
