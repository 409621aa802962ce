using System;
using System.IO;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // VMCdataFile on the sample settings file that ships with the program (src/root/calvivelData/VMCSettings.da2)
    public class VMCdataFileTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "vmcdata-" + Guid.NewGuid().ToString("N"));
        readonly string da2;

        public VMCdataFileTests()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "src/root/calvivelData/VMCSettings.da2"))) root = Path.GetDirectoryName(root);
            Directory.CreateDirectory(dir);
            da2 = Path.Combine(dir, "VMCSettings.da2");
            File.Copy(Path.Combine(root, "src/root/calvivelData/VMCSettings.da2"), da2);
        }

        public void Dispose() { Directory.Delete(dir, true); }

        VMCdataFile Load()
        {
            VMCdataFile data = new VMCdataFile();
            Assert.Equal(0, data.load(da2, VMCdataFile.eReadOption.full));
            Assert.Equal(0, data.getLastLoadErrorCode());
            return data;
        }

        [Fact]
        public void LoadChangeSaveLoadKeepsTheValues()
        {
            VMCdataFile data = Load();
            Assert.Equal(5, data.VMCGen.NumSelections);
            Assert.Equal("Cappuccino", data.VMCSelections[1].SelFriendlyName);
            Assert.Equal(1, data.VMCxxx.ComPortNumber);

            data.VMCAdv.TemperatureSoluble = 91;
            data.VMCAdv.Decounter[19] = 123456;
            data.VMCSelections[1].SelDisplayName = "Caffè & latte";
            data.VMCSelections[1].Prices[3] = 175;
            data.VMCSelections[1].addIgnitionAtPos(1);
            data.VMCSelections[1].DeviceID[1] = 3;
            data.VMCSelections[1].internal_setIgnitionDuration(1, new VMCdataFile.SelDuration(25));
            data.VMCxxx.CalibP[0] = -5;
            data.VMCPay.paymentMode = eVMCPaymentMode.ExecutiveNormal;
            data.save();

            VMCdataFile again = Load();
            Assert.Equal(91, again.VMCAdv.TemperatureSoluble);
            Assert.Equal(123456, again.VMCAdv.Decounter[19]);
            Assert.Equal("Caffè & latte", again.VMCSelections[1].SelDisplayName);
            Assert.Equal(175, again.VMCSelections[1].Prices[3]);
            Assert.Equal(5, again.VMCSelections[1].NumAccensioni);
            Assert.Equal(new byte[] { 21, 3, 2, 41, 51 }, new ArraySegment<byte>(again.VMCSelections[1].DeviceID, 0, 5));
            Assert.Equal(25, again.VMCSelections[1].getIgnitionDuration(1).viewAs_raw());
            Assert.Equal(30, again.VMCSelections[1].getIgnitionDuration(2).viewAs_raw());
            Assert.Equal(-5, again.VMCxxx.CalibP[0]);
            Assert.Equal(eVMCPaymentMode.ExecutiveNormal, again.VMCPay.paymentMode);
            Assert.Equal("Coffee beans", again.VMCGen.ProductsName[0]);
            Assert.Equal(2, again.VMCGen.FileVersion);
        }

        [Fact]
        public void MissingOrMalformedFileGivesALoadError()
        {
            VMCdataFile data = new VMCdataFile();
            Assert.NotEqual(0, data.load(Path.Combine(dir, "none.da2"), VMCdataFile.eReadOption.full));
            Assert.NotEqual(0, data.getLastLoadErrorCode());

            File.WriteAllText(da2, "<?xml version=\"1.0\"?>\n<quaradexVMCSettings>\n  <VMCGen>NumSelections=5;</VMCG");
            Assert.NotEqual(0, data.load(da2, VMCdataFile.eReadOption.full));
            File.WriteAllText(da2, "<?xml version=\"1.0\"?>\n<otherSettings><VMCGen>NumSelections=5;</VMCGen></otherSettings>");
            Assert.NotEqual(0, data.load(da2, VMCdataFile.eReadOption.full));
            Assert.NotEqual(0, data.getLastLoadErrorCode());
        }

        [Fact]
        public void PricesOfThePriceListsAndMoneyText()
        {
            VMCdataFile data = Load();
            Assert.Equal(150, data.GetSelectionPrice(2, 1));
            Assert.Equal(120, data.GetSelectionPrice(2, 3));
            Assert.Equal(150, data.GetSelectionPrice(2, 0));          // "not used" => price list 1
            Assert.Equal(1, data.GetPriceListInUse());                // no payment device, no happy hour: the cash list
            data.VMCPay.PriceListCashExecToken = 0;
            Assert.Equal(0xFF, data.GetPriceListInUse());             // none
            Assert.Equal("1.50", data.GetMoneyWithDecimalString(150));
            Assert.Equal("0.05", data.GetMoneyWithDecimalString(5));
            data.VMCPay.NumCifreDecimali = 0;
            Assert.Equal("150", data.GetMoneyWithDecimalString(150));
            data.VMCPay.NumCifreDecimali = 3;
            Assert.Equal("12.340", data.GetMoneyWithDecimalString(12340));
        }

        [Fact]
        public void HappyHourBandInAndOut()
        {
            VMCdataFile data = Load();
            DateTime from = DateTime.Now.AddMinutes(-30), to = DateTime.Now.AddMinutes(30);
            data.VMCPwr.Happy_OnHour[1] = (byte)from.Hour; data.VMCPwr.Happy_OnMinute[1] = (byte)from.Minute;
            data.VMCPwr.Happy_OffHour[1] = (byte)to.Hour; data.VMCPwr.Happy_OffMinute[1] = (byte)to.Minute;
            Assert.True(data.isNowWithinHappyHourFunction());
            Assert.True(data.isNowHappyHour);
            Assert.Equal(data.VMCPay.PriceListHappyHour, data.GetPriceListInUse());

            from = DateTime.Now.AddMinutes(60); to = DateTime.Now.AddMinutes(120);
            data.VMCPwr.Happy_OnHour[1] = (byte)from.Hour; data.VMCPwr.Happy_OnMinute[1] = (byte)from.Minute;
            data.VMCPwr.Happy_OffHour[1] = (byte)to.Hour; data.VMCPwr.Happy_OffMinute[1] = (byte)to.Minute;
            Assert.False(data.isNowWithinHappyHourFunction());
            Assert.Equal(data.VMCPay.PriceListCashExecToken, data.GetPriceListInUse());
        }

        [Fact]
        public void IgnitionsAndDevicesOfTheRecipes()
        {
            VMCdataFile data = Load();
            Assert.Equal(1, data.isSelectionWithEspress(2));          // cappuccino: grinder 1
            Assert.Equal(0, data.isSelectionWithEspress(3));
            Assert.Equal(40 + 80 + 90, data.getTotalDurationDevice(3, 3) + data.getTotalDurationDevice(3, 41) + data.getTotalDurationDevice(3, 51));
            Assert.Equal(13000, data.GetTotalTimeSelection(2));       // last ignition ends at 6.0 + 7.0 s

            // the device list: products first (product 1 is the grinder on an espresso machine), then hot valves and mixers
            Assert.Equal(4 + 2 + 2, data.getNumDevices());
            Assert.Equal(new decimal[] { 21, 2, 3, 4, 41, 42, 51, 52 }, data.getDeviceIDList());
            Assert.Equal("Chocolate", data.getDeviceStringByIndex(2));
            Assert.Equal(eVMCDeviceType.EVHot, data.getDeviceType(data.getDeviceIDByIndex(4)));
            Assert.True(data.isIgnition_MixerHot(52));
            Assert.Equal(0, data.fromDeviceIDToProdottoNum(21));
            Assert.Equal(1, data.fromDeviceIDToValveNum(42));
        }

        [Fact]
        public void ConversionFactorsKeepTheQuantitiesOfTheRecipes()
        {
            VMCdataFile data = Load();
            // chocolate (product 3, 2.5 g/s) for 4.0 s = 10 g; hot valve 1 at normal speed (15 ml/s) for 8.0 s = 120 ml
            Assert.Equal(eUnitaMisuraAccensione.grammi, data.determinaUnitaMisuraParametroAccensione(2, 0, eParametroAccensione.duration));
            Assert.Equal(eUnitaMisuraAccensione.millilitri, data.determinaUnitaMisuraParametroAccensione(2, 1, eParametroAccensione.duration));
            Assert.Equal(eUnitaMisuraAccensione.secondi, data.determinaUnitaMisuraParametroAccensione(2, 2, eParametroAccensione.duration));
            Assert.Equal(10M, data.VMCGen.getConversionFactorP(2).calcQuantitaInGrammiProdotta_time_dsec(40));
            Assert.Equal(120M, data.VMCGen.getSingleConversionFactorVH(eValveSpeed.normal, 0).calcQuantitaInMlProdotta_time_dsec(80));

            // new calibration: 10 s gave 50 g of chocolate and 100 ml from the valve
            VMCdataFile.ConvFactorP[] p = data.getListaFattoriDiConversioneProd();
            VMCdataFile.ConvFactorVH[] vh = data.getListaFattoriDiConversioneValveH();
            p[2] = data.VMCGen.calcConversionFactorProd(50M, 10M);
            vh[0].setSingleFactor(eValveSpeed.normal, data.VMCGen.calcSingleConversionFactorVH(100M, 10M));
            data.impostaNuoviFattoriDiConversioneERicalcolaTempiRicette(p, vh);

            Assert.Equal(20, data.VMCSelections[2].getIgnitionDuration(0).viewAs_dsec());   // 10 g at 5 g/s
            Assert.Equal(120, data.VMCSelections[2].getIgnitionDuration(1).viewAs_dsec());  // 120 ml at 10 ml/s
            Assert.Equal(90, data.VMCSelections[2].getIgnitionDuration(2).viewAs_dsec());   // the mixer keeps its time
            Assert.Equal(20, data.calcTimeNeededToEmitGrammi(data.VMCGen.getConversionFactorP(2), 10M));
        }

        [Fact]
        public void PartialReadOfAnotherMachineKeepsThisMachine()
        {
            VMCdataFile data = Load();
            data.VMCxxx.ComPortNumber = 3;
            VMCdataFile.ConvFactorP[] p = data.getListaFattoriDiConversioneProd();
            p[2] = data.VMCGen.calcConversionFactorProd(50M, 10M);     // this machine: chocolate 5 g/s
            data.impostaNuoviFattoriDiConversioneERicalcolaTempiRicette(p, data.getListaFattoriDiConversioneValveH());

            VMCdataFile.ConvFactorP[] mineP = data.getListaFattoriDiConversioneProd();
            VMCdataFile.ConvFactorVH[] mineVH = data.getListaFattoriDiConversioneValveH();
            VMCdataFile.DataFileReadInfo info = new VMCdataFile.DataFileReadInfo();
            Assert.Equal(0, data.load(da2, VMCdataFile.eReadOption.partial, ref info));   // the other machine: 2.5 g/s, 4.0 s = 10 g
            data.aggiornaRicetteDopoLetturaParzialeDaFile(mineP, mineVH, info);

            Assert.Equal(3, data.VMCxxx.ComPortNumber);
            Assert.Equal(20, data.VMCSelections[2].getIgnitionDuration(0).viewAs_dsec());   // the same 10 g at 5 g/s
            Assert.Equal(10M, data.VMCGen.getConversionFactorP(2).calcQuantitaInGrammiProdotta_time_dsec(20));
        }

        [Fact]
        public void LockAndSelectionEnableAreKeptBesideTheSettings()
        {
            VMCdataFile data = Load();
            data.VMC_lockMode.Mode = eLockMode.ONLY_API;
            Assert.True(data.SelectionEnable(1, false));
            data.saveLockingAndSelEnable();

            VMCdataFile again = Load();
            again.loadLockingAndSelEnable();
            Assert.Equal(eLockMode.ONLY_API, again.VMC_lockMode.Mode);
            Assert.False(again.SelectionEnable(1));
            Assert.True(again.SelectionEnable(0));
            Assert.Equal(eVMCSelectionType.notActive, again.VMCSelections[1].getSelectionTypeAndEnable());
            Assert.Equal(eVMCSelectionType.active, again.VMCSelections[1].getSelectionType());
        }

        [Fact]
        public void StartSelectionFrameCarriesTheRecipe()
        {
            VMCdataFile data = Load();
            VMCstatus status = (VMCstatus)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(VMCstatus));
            status.selectionMode = eSelectionMode.Normal;
            status.DeltaSug = 0;
            SetGlobal("vmcStatus", status);
            try
            {
                data.VMCxxx.CalibVH[0] = 10;                                  // hot valve 1 gives 10 % more
                byte[] buf = new byte[256];
                byte n = data.PrepareSelTiming(buf, 2, 3);
                Assert.Equal(10 + 4 * 6, n);
                Assert.Equal(new byte[] { 0x23, (byte)'S', 0, 0, 2, 120, 0, 3 << 4, 0x01, 4 }, new ArraySegment<byte>(buf, 0, 10));
                // third ignition: hot valve 1 after 6.0 s for 6.0 s + 10 %, normal speed
                Assert.Equal(new byte[] { 41, 60, 0, 66, 11, 0 }, new ArraySegment<byte>(buf, 10 + 2 * 6, 6));
            }
            finally
            {
                SetGlobal("vmcStatus", null);
            }
        }
    }
}
