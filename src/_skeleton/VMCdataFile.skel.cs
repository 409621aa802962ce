// SKELETON generated from gaps.md: replace with the real class
namespace galneTra
{
	public partial class VMCdataFile
	{
		// contract used by VMCdataFile.Web.cs (TMON): settings from/to a parsed .da2 document
		internal void readFromDA2(DA2Parser p0) { throw new System.NotImplementedException("SKELETON"); }
		internal DA2Parser writeToDA2() { throw new System.NotImplementedException("SKELETON"); }
		public VMCdataFile() { }
		public void aggiornaRicetteDopoLetturaParzialeDaFile(galneTra.VMCdataFile.ConvFactorP[] p0, galneTra.VMCdataFile.ConvFactorVH[] p1, galneTra.VMCdataFile.DataFileReadInfo p2) { throw new System.NotImplementedException("SKELETON"); }
		public byte[] Alarm_EventArray_backup;
		public void BacklightForceOn() { throw new System.NotImplementedException("SKELETON"); }
		public void BacklightHandler() { throw new System.NotImplementedException("SKELETON"); }
		public bool bestsellerUpdate;
		public ushort calcTimeNeededToEmitGrammi(galneTra.VMCdataFile.ConvFactorP p0, decimal p1) { throw new System.NotImplementedException("SKELETON"); }
		public ushort calcTimeNeededToEmitMl(galneTra.VMCdataFile.SingleConvFactorVH p0, decimal p1) { throw new System.NotImplementedException("SKELETON"); }
		public galneTra.eUnitaMisuraAccensione determinaUnitaMisuraParametroAccensione(int p0, int p1, galneTra.eParametroAccensione p2) { throw new System.NotImplementedException("SKELETON"); }
		public byte fromDeviceIDToProdottoNum(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public byte fromDeviceIDToValveNum(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public string fromDeviceToProductName(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public galneTra.MessageWithTimer generalMessage;
		public string getCurrentDa2FilePathAndName() { throw new System.NotImplementedException("SKELETON"); }
		public byte getDeviceIDByIndex(int p0) { throw new System.NotImplementedException("SKELETON"); }
		public decimal[] getDeviceIDList() { throw new System.NotImplementedException("SKELETON"); }
		public string[] getDeviceStingList() { throw new System.NotImplementedException("SKELETON"); }
		public string getDeviceStringByIndex(int p0) { throw new System.NotImplementedException("SKELETON"); }
		public galneTra.eVMCDeviceType getDeviceType(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public int getLastLoadErrorCode() { throw new System.NotImplementedException("SKELETON"); }
		public galneTra.VMCdataFile.ConvFactorP[] getListaFattoriDiConversioneProd() { throw new System.NotImplementedException("SKELETON"); }
		public galneTra.VMCdataFile.ConvFactorVH[] getListaFattoriDiConversioneValveH() { throw new System.NotImplementedException("SKELETON"); }
		public string GetMoneyWithDecimalString(uint p0) { throw new System.NotImplementedException("SKELETON"); }
		public byte getNumDevices() { throw new System.NotImplementedException("SKELETON"); }
		public byte GetPriceListInUse() { throw new System.NotImplementedException("SKELETON"); }
		public string GetSelectionDisplayName(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public ushort GetSelectionPrice(byte p0, byte p1) { throw new System.NotImplementedException("SKELETON"); }
		public ushort getTotalDurationDevice(byte p0, byte p1) { throw new System.NotImplementedException("SKELETON"); }
		public int GetTotalTimeSelection(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public byte GetTouchButton(int p0, int p1) { throw new System.NotImplementedException("SKELETON"); }
		public bool hasBagBoxes() { throw new System.NotImplementedException("SKELETON"); }
		public string[] IgnitionAdjust;
		public string[] IgnitionMarkers;
		public void impostaNuoviFattoriDiConversioneERicalcolaTempiRicette(galneTra.VMCdataFile.ConvFactorP[] p0, galneTra.VMCdataFile.ConvFactorVH[] p1) { throw new System.NotImplementedException("SKELETON"); }
		public void InitCurrentSelIgnitions(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public bool isIgnition_Espresso(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public bool IsIgnition_EVCold(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public bool IsIgnition_EVhot(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public bool isIgnition_MixerHot(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public bool isNowHappyHour;
		public bool isNowWithinHappyHourFunction() { throw new System.NotImplementedException("SKELETON"); }
		public void isSelectionWith_Cold_Fbt_BB(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public byte isSelectionWithEspress(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public bool isSelectionWithSnack(byte p0, ref byte p1, ref byte p2) { throw new System.NotImplementedException("SKELETON"); }
		public bool isSelectionWithTeaBag(byte p0) { throw new System.NotImplementedException("SKELETON"); }
		public bool isSelWithBB1;
		public bool isSelWithBB2;
		public bool isSelWithCold;
		public bool isSelWithFbt;
		public bool isTherePreSel_CupCover;
		public bool isTherePreSel_NoCup;
		public byte isTherePreSel_NoCup_SelNum;
		public bool isThereSel_BigCup;
		public bool isThereSel_Cold;
		public bool isThereSel_Cover;
		public int isThereSelSnackNum;
		public bool isThereVariflex;
		public bool isVMCModelCode_LuceZeroIH() { throw new System.NotImplementedException("SKELETON"); }
		public int load(string p0, galneTra.VMCdataFile.eReadOption p1) { throw new System.NotImplementedException("SKELETON"); }
		public int load(string p0, galneTra.VMCdataFile.eReadOption p1, ref galneTra.VMCdataFile.DataFileReadInfo p2) { throw new System.NotImplementedException("SKELETON"); }
		public int loadFirstDA2FromCalvivelDataFolder(galneTra.VMCdataFile.eReadOption p0) { throw new System.NotImplementedException("SKELETON"); }
		public void loadLockingAndSelEnable() { throw new System.NotImplementedException("SKELETON"); }
		public bool noCup;
		public bool noSugar;
		public int NumContainerFbt;
		public byte PrepareInitialParameters_a(byte[] p0) { throw new System.NotImplementedException("SKELETON"); }
		public byte PrepareInitialParameters_P(byte[] p0) { throw new System.NotImplementedException("SKELETON"); }
		public byte PrepareInitialParameters_p(byte[] p0) { throw new System.NotImplementedException("SKELETON"); }
		public byte PrepareSelTiming(byte[] p0, byte p1, byte p2) { throw new System.NotImplementedException("SKELETON"); }
		public byte PrepareSelTimingTestSel(byte[] p0) { throw new System.NotImplementedException("SKELETON"); }
		public void save() { throw new System.NotImplementedException("SKELETON"); }
		public void saveAs(string p0) { throw new System.NotImplementedException("SKELETON"); }
		public void saveLockingAndSelEnable() { throw new System.NotImplementedException("SKELETON"); }
		public bool SelectionEnable(int p0, bool p1 = false) { throw new System.NotImplementedException("SKELETON"); }
		public byte[] SelectionWarmupBuffer() { throw new System.NotImplementedException("SKELETON"); }
		public bool SelectionWarmupBySelection(byte p0, bool p1) { throw new System.NotImplementedException("SKELETON"); }
		public bool SelectionWarmupCommandTimeoutIsExpired() { throw new System.NotImplementedException("SKELETON"); }
		public void SelectionWarmupCommandTimeoutSet() { throw new System.NotImplementedException("SKELETON"); }
		public bool SelectionWarmupDirect(byte p0, int p1) { throw new System.NotImplementedException("SKELETON"); }
		public void SelectionWarmupEspressoGet(ref ushort p0, ref byte p1) { throw new System.NotImplementedException("SKELETON"); }
		public void SelectionWarmupEspressoSet(int p0, int p1) { throw new System.NotImplementedException("SKELETON"); }
		public void SelectionWarmupEvHotGet(ref ushort p0, ref byte p1) { throw new System.NotImplementedException("SKELETON"); }
		public void SelectionWarmupEvHotSet(int p0, int p1) { throw new System.NotImplementedException("SKELETON"); }
		public void SelectionWarmupReset() { throw new System.NotImplementedException("SKELETON"); }
		public byte SelectionWarmupState;
		public string sPellarelMachineName;
		public galneTra.LockMode VMC_lockMode;
		public galneTra.VMCdataFile.VMCAdvType VMCAdv;
		public galneTra.VMCdataFile.VMCGenType VMCGen;
		public galneTra.VMCdataFile.VMCPayType VMCPay;
		public galneTra.VMCdataFile.VMCPwrType VMCPwr;
		public galneTra.VMCdataFile.VMCSelectionType[] VMCSelections;
		public galneTra.VMCdataFile.VMCTouchType VMCTouch;
		public galneTra.VMCdataFile.VMCxxxType VMCxxx;
		public bool withCupCover;
		public class ConvFactorP
		{
			public decimal calcQuantitaInGrammiProdotta_time_dsec(ushort p0) { throw new System.NotImplementedException("SKELETON"); }
			public decimal calcQuantitaInGrammiProdotta_time_sec(decimal p0) { throw new System.NotImplementedException("SKELETON"); }
		}
		public class ConvFactorVH
		{
			public galneTra.VMCdataFile.SingleConvFactorVH getSingleFactor(galneTra.eValveSpeed p0) { throw new System.NotImplementedException("SKELETON"); }
			public void setSingleFactor(galneTra.eValveSpeed p0, galneTra.VMCdataFile.SingleConvFactorVH p1) { throw new System.NotImplementedException("SKELETON"); }
		}
		public class DataFileReadInfo
		{
			public DataFileReadInfo() { }
		}
		public class SelDuration
		{
			public SelDuration() { }
			public SelDuration(ushort p0) { }
			public void setTimeDSec(ushort p0) { throw new System.NotImplementedException("SKELETON"); }
			public void setTimeSec(decimal p0) { throw new System.NotImplementedException("SKELETON"); }
			public ushort viewAs_dsec() { throw new System.NotImplementedException("SKELETON"); }
			public ushort viewAs_raw() { throw new System.NotImplementedException("SKELETON"); }
			public decimal viewAs_sec() { throw new System.NotImplementedException("SKELETON"); }
		}
		public class SelParam1
		{
			public SelParam1() { }
			public SelParam1(byte p0) { }
			public void setTimeDSec(ushort p0) { throw new System.NotImplementedException("SKELETON"); }
			public void setTimeSec(decimal p0) { throw new System.NotImplementedException("SKELETON"); }
			public ushort viewAs_dsec() { throw new System.NotImplementedException("SKELETON"); }
			public byte viewAs_raw() { throw new System.NotImplementedException("SKELETON"); }
			public decimal viewAs_sec() { throw new System.NotImplementedException("SKELETON"); }
			public galneTra.eValveSpeed viewAs_valveSpeed() { throw new System.NotImplementedException("SKELETON"); }
		}
		public class SingleConvFactorVH
		{
			public decimal calcQuantitaInMlProdotta_time_dsec(ushort p0) { throw new System.NotImplementedException("SKELETON"); }
			public decimal calcQuantitaInMlProdotta_time_sec(decimal p0) { throw new System.NotImplementedException("SKELETON"); }
			public int internal_get_ml_sec_per_10() { throw new System.NotImplementedException("SKELETON"); }
		}
		public class VMCAdvType
		{
			public ushort BingoCounter;
			public ushort BingoMode;
			public byte DaylightSavingON;
			public int[] Decounter;
			public byte DefaultSugarLevel;
			public byte EspressoGrinderType;
			public byte EspressoGroupType;
			public byte FanTime;
			public byte FreevendKeyHW;
			public byte GrinderAutoAdjustEnable;
			public byte GuiOption_A;
			public int ID_A;
			public int ID_B;
			public int ID_C;
			public int ID_D;
			public byte InstallationFlag;
			public galneTra.eLangCode langCode;
			public int PinCode;
			public byte SensorCupDisableFallCheck;
			public byte SensorCupTh;
			public byte SensorPersonTh;
			public byte SugarRelease;
			public byte TabletDissolvingTm;
			public byte TemperatureAirbreak;
			public byte TemperatureCoffeeRoom;
			public byte TemperatureCold;
			public byte TemperatureEspresso;
			public byte TemperatureSoluble;
			public byte Tm24H;
			public byte Varigrind_NumSelAverage_A;
			public byte Varigrind_NumSelAverage_B;
			public byte Varigrind_SelReference_Grinder_A;
			public byte Varigrind_SelReference_Grinder_B;
		}
		public class VMCGenType
		{
			public galneTra.VMCdataFile.ConvFactorP calcConversionFactorProd(decimal p0, decimal p1) { throw new System.NotImplementedException("SKELETON"); }
			public galneTra.VMCdataFile.SingleConvFactorVH calcSingleConversionFactorVH(decimal p0, decimal p1) { throw new System.NotImplementedException("SKELETON"); }
			public int FileVersion;
			public galneTra.VMCdataFile.ConvFactorP getConversionFactorP(int p0) { throw new System.NotImplementedException("SKELETON"); }
			public galneTra.VMCdataFile.SingleConvFactorVH getSingleConversionFactorVH(galneTra.eValveSpeed p0, int p1) { throw new System.NotImplementedException("SKELETON"); }
			public galneTra.eVMCType getVMCType() { throw new System.NotImplementedException("SKELETON"); }
			public void internal_clearConversionFactor() { throw new System.NotImplementedException("SKELETON"); }
			public byte NumMixers;
			public byte NumProducts;
			public byte NumSelections;
			public byte NumValvesCold;
			public byte NumValvesHot;
			public string[] ProductsName;
			public string VMCModelName;
		}
		public class VMCPayType
		{
			public byte AlgoTubes;
			public byte BanknoteAcceptance;
			public byte CashlessRechargeDisabled;
			public ushort CurrencySymbol;
			public int[] EVADTS_Param;
			public byte[] MDBAcceptedNoKey;
			public byte[] MDBAcceptedWithKey;
			public byte MDBChangeDisabled;
			public ushort MDBMaxChange;
			public ushort MDBMaxCredit;
			public ushort MDBOffsetSel;
			public ushort MDBOffsetSelSnack;
			public ushort MDBTokenValue;
			public byte MDBVendingType;
			public byte NumCifreDecimali;
			public byte OffsetCashSaleNumber;
			public ushort[] ParallelCoin;
			public galneTra.eVMCPaymentMode paymentMode;
			public byte PriceListCashExecToken;
			public byte PriceListCashless1;
			public byte PriceListCashless2;
			public byte PriceListHappyHour;
			public byte PriceListRFID;
			public byte RFID_SL;
			public byte[] TubeMin;
			public ushort[] TubeVal;
		}
		public class VMCPwrType
		{
			public byte[] Happy_OffHour;
			public byte[] Happy_OffMinute;
			public byte[] Happy_OnHour;
			public byte[] Happy_OnMinute;
			public byte[] VMC_OffHour;
			public byte[] VMC_OffMinute;
			public byte[] VMC_OnHour;
			public byte[] VMC_OnMinute;
			public byte VMC_TempE_Standby;
			public byte VMC_TempH_Standby;
			public byte Washing_1_Hour;
			public byte Washing_1_Minute;
			public byte Washing_2_Hour;
			public byte Washing_2_Minute;
			public int YearDiscountBandNum;
			public string[] YearDiscountStrings;
		}
		public class VMCSelectionType
		{
			public byte AddEspresso;
			public void addIgnitionAtPos(int p0) { throw new System.NotImplementedException("SKELETON"); }
			public byte ArmDelay;
			public int[] DelayTime;
			public byte[] DeviceID;
			public byte FlagCoffeeAfter;
			public byte FlagCupSize;
			public byte FlagReleaseCupCover;
			public int FlagReleaseTea;
			public byte FlagSpade;
			public byte FlagSpadeAfter;
			public int FlagSpadeNoSugar;
			public byte FlagSpare1;
			public byte FlagSpare2;
			public galneTra.VMCdataFile.SelDuration getIgnitionDuration(int p0) { throw new System.NotImplementedException("SKELETON"); }
			public galneTra.VMCdataFile.SelParam1 getIgnitionParam1(int p0) { throw new System.NotImplementedException("SKELETON"); }
			public galneTra.eVMCSelectionType getSelectionType() { throw new System.NotImplementedException("SKELETON"); }
			public galneTra.eVMCSelectionType getSelectionTypeAndEnable() { throw new System.NotImplementedException("SKELETON"); }
			public int[] ignitionParam2;
			public void internal_setIgnitionDuration(int p0, galneTra.VMCdataFile.SelDuration p1) { throw new System.NotImplementedException("SKELETON"); }
			public void internal_setIgnitionParam1(int p0, galneTra.VMCdataFile.SelParam1 p1) { throw new System.NotImplementedException("SKELETON"); }
			public byte NumAccensioni;
			public byte NumRepJugRFID;
			public byte PreinfusionTime;
			public int PreSelDeltaSign;
			public string PreSelP1;
			public byte PreSelType;
			public ushort[] Prices;
			public int[] ProductVar;
			public void removeIgnitionAtPos(int p0) { throw new System.NotImplementedException("SKELETON"); }
			public string SelDisplayName;
			public string SelFriendlyName;
			public byte SelSpare1;
			public byte SelSpare2;
			public void setSelectionType(galneTra.eVMCSelectionType p0) { throw new System.NotImplementedException("SKELETON"); }
			public sbyte Varigrind_DeltaGrinder;
			public byte Varitherm_Temperature;
		}
		public class VMCTouchType
		{
			public ushort ButtonH;
			public ushort ButtonW;
			public int TimeTh;
		}
		public class VMCxxxType
		{
			public byte AutoRestart;
			public sbyte CalibEspressoPump;
			public sbyte[] CalibP;
			public sbyte[] CalibVC;
			public sbyte[] CalibVH;
			public int ComPortNumber;
			public byte DB1_CalibrationTime;
			public byte DB2_CalibrationTime;
			public byte DisplayDebug;
			public byte enableFastDispensing;
			public int GrinderCalibrationFactor_1;
			public int GrinderCalibrationFactor_2;
			public byte MachineTypeIdentifier;
			public string MachineUniqueStringIdentifier;
			public byte pushNotificationMode;
			public ushort Varigrind_FlowDefault_A;
			public ushort Varigrind_FlowDefault_B;
			public ushort Varigrind_Rotation_Grinder_A;
			public ushort Varigrind_Rotation_Grinder_B;
		}
		public enum eReadOption
		{
			full,
			partial,
		}
	}
}
