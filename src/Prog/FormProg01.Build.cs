/*
 * Builds the machine programming menu in treeViewProg and fills the parallel myProgEl array with
 * one ProgEl for each editable setting, action or read-only entry. Current values come from
 * getVMCDataFile(), getVMCStatus() and the data audit. BuildProgTree walks the sections in a fixed
 * order. While it does, the cursor fields L0 to L4 hold the index path of the node being filled
 * and pIndex counts the ProgEl entries. Section headers and log lines are plain TreeNodes that use
 * no myProgEl slot, while each ProgEl supplies its own node through pNode. Along the way the
 * TAGINDEX_* fields, NumDecounterItemTree, nodeDataAudit and numTotNodes record where sections
 * start and end in myProgEl, and many entries depend on machine type, model and connected
 * hardware, so these indexes differ from one machine to another.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Media;
using System.Windows.Forms;



namespace galneTra.Prog
{
    public partial class FormProg01 : FormWithReturnCode
    {
        #region    ---------------------------------------------------------------- BuildProgTree
        /// <summary>
        /// Create the tree structure to show from the programming data model
        /// </summary>
        private void BuildProgTree()
        {
            // Product and hot valve counts are read once here and reused by the conversion factor
            // and calibration loops near the end. The selection loops instead re-read
            // NumSelections from the data file on every pass.
            int num_products = getVMCDataFile().VMCGen.NumProducts;
            int num_valves_hot = getVMCDataFile().VMCGen.NumValvesHot;
            // One-byte buffer that Globals.textEnconding turns into a single-letter label. The
            // coin loops set it to 'A' and increment it after each entry, so successive coins are
            // labelled A, B, C and so on.
            byte[] string_array = new byte[1];

            //---- 0 ------------------------------- Programming ----------------------------
            L0 = 0;
            // pIndex is the next free slot in myProgEl and is also passed to each ProgEl as its
            // last constructor argument. It only ever grows, so at the end it equals the number of
            // elements built. myProgEl must have room for all of them. Roots are addressed by
            // position starting at 0, so the tree is expected to be empty when this runs.
            pIndex = 0;
            // This is root 0. Later roots are appended in order and L0 is advanced after each one,
            // so Nodes[L0] always names the root currently being filled.
            treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.Programming));

            //---- 0 -> 0 --------------------- Options -----------------------------------
            L1 = 0;
            // Section headers are plain text nodes, not ProgEl entries. They take no myProgEl slot
            // and leave pIndex unchanged.
            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.GeneralOptionsTitle));

            // Every ProgEl is built with the same argument order: current value, key string, two
            // index bytes, label, description, minimum, maximum, display mode, a flag and its own
            // pIndex. The two index bytes tell apart elements that share a key, for example the
            // selection number and the price or ignition slot further down.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCGen.NumProducts, "VMCGen_NumProducts", 0, 0, TRANSLATE(eMsgProg.NumProd), TRANSLATE(eMsgProg.NumProd_Desc), 1, 10, ProgEl.eShow.numericUpDown , true, pIndex);
            // Construct-then-add with a post-increment. The element is stored in myProgEl[pIndex],
            // its node is read from that same slot, and only then does pIndex move on. Doing the
            // increment before the Add would insert the node of an unfilled slot.
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCGen.NumSelections, "VMCGen_NumSelections", 0, 0, TRANSLATE(eMsgProg.NumSel), TRANSLATE(eMsgProg.NumSel_Desc), 1, 64, ProgEl.eShow.numericUpDown, true, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            // L1 moves to the position the next header will take. The header Add that follows must
            // come before any child is addressed through Nodes[L0].Nodes[L1].
            L1++;

            //---- 0 -> 1 --------------------- Advanced Options --------------------------
            TAGINDEX_OPZIONI_AVANZATE = pIndex;
            // TAGINDEX_OPZIONI_AVANZATE was recorded just before this header. Because headers take
            // no slot, it equals the index of the first advanced option element.
            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.AdvancedOptionsTitle));

            // Soluble temperature is shown for every machine type, limited to 0..95.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.TemperatureSoluble, "VMCAdv_TemperatureSoluble", 0, 0, TRANSLATE(eMsgProg.TempSoluble), TRANSLATE(eMsgProg.TempSoluble_Desc), 0, 95, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            // Espresso and coffee room temperatures are skipped for the soluble machine type. On
            // such machines every later element sits two slots lower in myProgEl.
            if (getVMCDataFile().VMCGen.getVMCType() != eVMCType.soluble)
            {
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.TemperatureEspresso, "VMCAdv_TemperatureEspresso", 0, 0, TRANSLATE(eMsgProg.TempEspresso), TRANSLATE(eMsgProg.TempEspresso_Desc), 0, 120, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.TemperatureCoffeeRoom, "VMCAdv_TemperatureCoffeeRoom", 0, 0, TRANSLATE(eMsgProg.TempCoffeeRoom), TRANSLATE(eMsgProg.TempCoffeeRoom_Desc), 0, 110, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }
            // Airbreak temperature is only built when isVMCModelCode_LuceZeroIH() is true. This is
            // another model-dependent shift of every later index.
            if (getVMCDataFile().isVMCModelCode_LuceZeroIH())
            {
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.TemperatureAirbreak, "VMCAdv_TemperatureAirbreak", 0, 0, TRANSLATE(eMsgProg.TempAirbreak), TRANSLATE(eMsgProg.TempAirbreak_Desc), 0, 40, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.TemperatureCold, "VMCAdv_TemperatureCold", 0, 0, TRANSLATE(eMsgProg.TempCold), TRANSLATE(eMsgProg.TempCold_Desc), 0, 35, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            // The four ID values are passed without an int cast and may go up to int.MaxValue. The
            // letter is passed to TRANSLATE as an extra argument, so one description message
            // serves all four.
            myProgEl[pIndex] = new ProgEl(getVMCDataFile().VMCAdv.ID_A, "VMCAdv_ID_A", 0, 0, "ID A", TRANSLATE(eMsgProg.ID_Desc, "A"), 0, int.MaxValue, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl(getVMCDataFile().VMCAdv.ID_B, "VMCAdv_ID_B", 0, 0, "ID B", TRANSLATE(eMsgProg.ID_Desc, "B"), 0, int.MaxValue, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl(getVMCDataFile().VMCAdv.ID_C, "VMCAdv_ID_C", 0, 0, "ID C", TRANSLATE(eMsgProg.ID_Desc, "C"), 0, int.MaxValue, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl(getVMCDataFile().VMCAdv.ID_D, "VMCAdv_ID_D", 0, 0, "ID D", TRANSLATE(eMsgProg.ID_Desc, "D"), 0, int.MaxValue, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.FanTime, "VMCAdv_FanTime", 0, 0, TRANSLATE(eMsgProg.FanTime), TRANSLATE(eMsgProg.FanTime_Desc), 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.EspressoGroupType, "VMCAdv_EspressoGroupType", 0, 0, TRANSLATE(eMsgProg.VariflexGroupDiameter), TRANSLATE(eMsgProg.VariflexGroupDiameter_Desc), 0, 2, ProgEl.eShow.combo, false, pIndex);
            // setComboValues takes the display labels, the stored value for each label and the
            // entry count. Choosing "45mm" stores 3 and choosing "36mm" stores 4.
            myProgEl[pIndex].setComboValues(new string[] { "45mm", "36mm" }, new decimal[] { 3, 4 }, 2);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.SensorPersonTh, "VMCAdv_SensorPersonTh", 0, 0, TRANSLATE(eMsgProg.SensorPersonTh), TRANSLATE(eMsgProg.SensorPersonTh_Desc), 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.SensorCupTh, "VMCAdv_SensorCupTh", 0, 0, TRANSLATE(eMsgProg.SensorCupTh), TRANSLATE(eMsgProg.SensorCupTh_Desc), 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.SensorCupDisableFallCheck, "VMCAdv_SensorCupDisableFallCheck", 0, 0, TRANSLATE(eMsgProg.SensorCupDisableFallCheck), TRANSLATE(eMsgProg.SensorCupDisableFallCheck_Desc), 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.InstallationFlag, "VMCAdv_InstallationFlag", 0, 0, TRANSLATE(eMsgProg.InstallationFlag), TRANSLATE(eMsgProg.InstallationFlag_Desc), 0, 2, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            // Grinder type, tablet dissolving time and the downtime rinse entry all exist only
            // when the machine type is not soluble.
            if (getVMCDataFile().VMCGen.getVMCType() != eVMCType.soluble)
            {
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.EspressoGrinderType, "VMCAdv_EspressoGrinderType", 0, 0, TRANSLATE(eMsgProg.EspressoGrinderType), TRANSLATE(eMsgProg.EspressoGrinderType_Desc), 0, 7, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.TabletDissolvingTm, "VMCAdv_TabletDissolvingTime", 0, 0, TRANSLATE(eMsgProg.TabletDissolvingTime), TRANSLATE(eMsgProg.TabletDissolvingTime_Desc), 0, 15, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

                // Label and description are fixed English text rather than TRANSLATE messages, so
                // they do not follow the selected language.
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.Tm24H, "VMCAdv_Tm24H", 0, 0, "24/h small rinse after downtime", "Choose after how much downtime a small rinse will be performed", 0, 3, ProgEl.eShow.combo, false, pIndex);
                // Each label maps to a stored number of hours, or 0 when disabled. Picking "12h"
                // stores 12.
                myProgEl[pIndex].setComboValues(new string[] { "Disabled", "6h", "12h", "24h" }, new decimal[] { 0, 6, 12, 24 }, 4);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }
            // Bingo mode is a 0..1 switch and the counter ranges 0..9999.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.BingoMode, "VMCAdv_Bingo_Mode", 0, 0, TRANSLATE(eMsgProg.BingoMode), TRANSLATE(eMsgProg.BingoMode_Desc), 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.BingoCounter, "VMCAdv_Bingo_Counter", 0, 0, TRANSLATE(eMsgProg.BingoCounter), TRANSLATE(eMsgProg.BingoCounter_Desc), 0, 9999, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            // GUI option A is allowed the full byte range 0..0xFF.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.GuiOption_A, "VMCAdv_GuiOption_A", 0, 0, TRANSLATE(eMsgProg.GuiOption_A), TRANSLATE(eMsgProg.GuiOption_A_Desc), 0, 0xFF, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.FreevendKeyHW, "VMCAdv_FreevendKeyHW", 0, 0, TRANSLATE(eMsgProg.FreevendKeyHW), TRANSLATE(eMsgProg.FreevendKeyHW_Desc), 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.DefaultSugarLevel, "VMCAdv_DefaultSugarLevel", 0, 0, TRANSLATE(eMsgProg.DefaultSugarLevel), TRANSLATE(eMsgProg.DefaultSugarLevel_Desc), 0, 6, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            // The language list comes from Translator.Instance.
            List<ComboItem> languages = Translator.Instance.GetAvailableLanguages();
            // The language entry is built only when at least one language is available. With a
            // null or empty list the entry is absent, not an empty combo. Its maximum is the
            // number of languages.
            if (languages != null && languages.Count > 0)
            {
                myProgEl[pIndex] = new ProgEl((byte)getVMCDataFile().VMCAdv.langCode, "VMCAdv_LanguageCode", 0, 0, TRANSLATE(eMsgProg.Language), TRANSLATE(eMsgProg.Language_Desc), 0, languages.Count, ProgEl.eShow.combo, false, pIndex);
                // This overload of setComboValues takes the ComboItem list directly instead of
                // separate label and value arrays.
                myProgEl[pIndex].setComboValues(languages);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }

            // These two locals are filled by reference by the warmup getters. They are then reused
            // for the EvHot pair further down.
            ushort time_1_2 = 0;
            byte time_3 = 0;
            // Espresso warmup values are read for every machine type but only turned into entries
            // when the type is not soluble.
            getVMCDataFile().SelectionWarmupEspressoGet(ref time_1_2, ref time_3);
            if (getVMCDataFile().VMCGen.getVMCType() != eVMCType.soluble)
            {
                // The interval range 0..65535 fits the ushort local, and the duration range 0..255
                // below fits the byte local.
                myProgEl[pIndex] = new ProgEl((int)time_1_2, "VMCAdv_SelEspressoWarmupInterval", 0, 0, TRANSLATE(eMsgProg.SelWarmupEspressoInterval), TRANSLATE(eMsgProg.SelWarmupEspressoInterval_Desc), 0, 65535, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
                myProgEl[pIndex] = new ProgEl((int)time_3, "VMCAdv_SelEspressoWarmupDuration", 0, 0, TRANSLATE(eMsgProg.SelWarmupEspressoDuration), TRANSLATE(eMsgProg.SelWarmupEspressoDuration_Desc), 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }

            // The same two locals are overwritten here with the EvHot warmup values, so the
            // espresso values read above are no longer held after this call.
            getVMCDataFile().SelectionWarmupEvHotGet(ref time_1_2, ref time_3);
            myProgEl[pIndex] = new ProgEl((int)time_1_2, "VMCAdv_SelEvHotWarmupInterval", 0, 0, TRANSLATE(eMsgProg.SelWarmupEvHotInterval), TRANSLATE(eMsgProg.SelWarmupEvHotInterval_Desc), 0, 65535, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl((int)time_3, "VMCAdv_SelEvHotWarmupDuration", 0, 0, TRANSLATE(eMsgProg.SelWarmupEvHotDuration), TRANSLATE(eMsgProg.SelWarmupEvHotDuration_Desc), 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            // This entry is not backed by the data file. It always starts at 1 and is limited to
            // 1..5.
            myProgEl[pIndex] = new ProgEl(1, "VMCAdv_SelEvHotWarmupTest", 0, 0, TRANSLATE(eMsgProg.SelWarmupEvHotTest), TRANSLATE(eMsgProg.SelWarmupEvHotTest_Desc), 1, 5, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            // Advanced options end here. L1 now names the payment system header added next.
            L1++;

            //---- 0 -> 2 ----------------------------------------------------------------- Payment System
            TAGINDEX_PAYMENT_SYSTEM = pIndex;
            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.PaymentSystemTitle));

            // payment_node counts the children already under the payment header, so that the
            // parallel and MDB sub-headers can later be addressed by position. It is incremented
            // after each element. After the nine elements below it equals 9, which is exactly the
            // index the parallel header takes.
            byte payment_node = 0;

            //---- 0 -> 2 -> 0
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.paymentMode, "VMCPay_PaymentType", 0, 0, TRANSLATE(eMsgProg.PaymentType), TRANSLATE(eMsgProg.PaymentType_Desc), 0, 9, ProgEl.eShow.combo, false, pIndex);
            // Ten translated payment types are stored as 0..9 in list order.
            myProgEl[pIndex].setComboValues(new string[] { TRANSLATE(eMsgProg.PaymentType_0ParallelSingle), TRANSLATE(eMsgProg.PaymentType_1ParallelMultiple), TRANSLATE(eMsgProg.PaymentType_2ExecutiveNormal), TRANSLATE(eMsgProg.PaymentType_3ExecutivePriceHolding), TRANSLATE(eMsgProg.PaymentType_4MDB), TRANSLATE(eMsgProg.PaymentType_5ParallelCalvivelSingle), TRANSLATE(eMsgProg.PaymentType_6ParallelCalvivelMultiple), TRANSLATE(eMsgProg.PaymentType_7CalvivelCardParallel), TRANSLATE(eMsgProg.PaymentType_8CalvivelCardParallelCalvivel), TRANSLATE(eMsgProg.PaymentType_9MDBVendSuccessBefore)} , new decimal[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, 10);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            payment_node++;

            //---- 0 -> 2 -> 1
            TAGINDEX_NUM_CIFRE_DECIMALI = pIndex;
            // TAGINDEX_NUM_CIFRE_DECIMALI records this element's slot. The number of decimal
            // digits is limited to 0..3.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.NumCifreDecimali, "VMCPay_NumCifreDecimali", 0, 0, TRANSLATE(eMsgProg.NumCifreDecimali), TRANSLATE(eMsgProg.NumCifreDecimali_Desc), 0, 3, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            payment_node++;

            //---- 0 -> 2 -> 2
            TAGINDEX_PAYMENT_CURRENCY = pIndex;
            // The currency element is created as a combo before the currency list is known. Its
            // translated symbol text is used as both label and description.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.CurrencySymbol, "VMCPay_PaymentCurrency", 0, 0, TRANSLATE(eMsgProg.PaymentCurrencySymbol), TRANSLATE(eMsgProg.PaymentCurrencySymbol), 0, 1000, ProgEl.eShow.combo, false, pIndex);
            string default_currency = TRANSLATE(eMsgProg.PaymentCurrencySymbol_Default);
            // The translated default currency symbol is passed to GetAvailableCurrencies.
            List<ComboItem> currencies = Translator.Instance.GetAvailableCurrencies(default_currency);
            // The ComboItem list is only attached when it is non-empty, so with no currencies the
            // element keeps the combo display mode but gets no choices.
            if (currencies != null && currencies.Count > 0)
            {
                myProgEl[pIndex].setComboValues(currencies);
            }
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            payment_node++;

            //---- 0 -> 2 -> 3
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.BanknoteAcceptance, "VMCPay_BanknoteAcceptance", 0, 0, TRANSLATE(eMsgProg.BanknoteAcceptance), TRANSLATE(eMsgProg.BanknoteAcceptance_Desc), 0, 2, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            payment_node++;

            //---- 0 -> 2 -> 4
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.PriceListCashExecToken, "VMCPay_PriceListCashExecToken", 0, 0, TRANSLATE(eMsgProg.PriceList1_Title), TRANSLATE(eMsgProg.PriceList1_Title), 0, 4, ProgEl.eShow.combo, false, pIndex);
            myProgEl[pIndex].setComboValues(new string[] { TRANSLATE(eMsgProg.NotUsed), TRANSLATE(eMsgProg.PriceList) + " 1", TRANSLATE(eMsgProg.PriceList) + " 2", TRANSLATE(eMsgProg.PriceList) + " 3", TRANSLATE(eMsgProg.PriceList) + " 4" }, new decimal[] { 0, 1, 2, 3, 4 }, 5);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            payment_node++;

            //---- 0 -> 2 -> 5
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.PriceListCashless1, "VMCPay_PriceListCashless1", 0, 0, TRANSLATE(eMsgProg.PriceList2_Title), TRANSLATE(eMsgProg.PriceList2_Title), 0, 4, ProgEl.eShow.combo, false, pIndex);
            myProgEl[pIndex].setComboValues(new string[] { TRANSLATE(eMsgProg.NotUsed), TRANSLATE(eMsgProg.PriceList) + " 1", TRANSLATE(eMsgProg.PriceList) + " 2", TRANSLATE(eMsgProg.PriceList) + " 3", TRANSLATE(eMsgProg.PriceList) + " 4" }, new decimal[] { 0, 1, 2, 3, 4 }, 5);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            payment_node++;

            //---- 0 -> 2 -> 6
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.PriceListCashless2, "VMCPay_PriceListCashless2", 0, 0, TRANSLATE(eMsgProg.PriceList3_Title), TRANSLATE(eMsgProg.PriceList3_Title), 0, 4, ProgEl.eShow.combo, false, pIndex);
            myProgEl[pIndex].setComboValues(new string[] { TRANSLATE(eMsgProg.NotUsed), TRANSLATE(eMsgProg.PriceList) + " 1", TRANSLATE(eMsgProg.PriceList) + " 2", TRANSLATE(eMsgProg.PriceList) + " 3", TRANSLATE(eMsgProg.PriceList) + " 4" }, new decimal[] { 0, 1, 2, 3, 4 }, 5);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            payment_node++;

            //---- 0 -> 2 -> 7
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.PriceListRFID, "VMCPay_PriceListRFID", 0, 0, TRANSLATE(eMsgProg.PriceList4_Title), TRANSLATE(eMsgProg.PriceList4_Title), 0, 4, ProgEl.eShow.combo, false, pIndex);
            myProgEl[pIndex].setComboValues(new string[] { TRANSLATE(eMsgProg.NotUsed), TRANSLATE(eMsgProg.PriceList) + " 1", TRANSLATE(eMsgProg.PriceList) + " 2", TRANSLATE(eMsgProg.PriceList) + " 3", TRANSLATE(eMsgProg.PriceList) + " 4" }, new decimal[] { 0, 1, 2, 3, 4 }, 5);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            payment_node++;

            //---- 0 -> 2 -> 8
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.PriceListHappyHour, "VMCPay_PriceListHappyHour", 0, 0, TRANSLATE(eMsgProg.PriceList5_Title), TRANSLATE(eMsgProg.PriceList5_Title), 0, 4, ProgEl.eShow.combo, false, pIndex);
            myProgEl[pIndex].setComboValues(new string[] { TRANSLATE(eMsgProg.NotUsed), TRANSLATE(eMsgProg.PriceList) + " 1", TRANSLATE(eMsgProg.PriceList) + " 2", TRANSLATE(eMsgProg.PriceList) + " 3", TRANSLATE(eMsgProg.PriceList) + " 4" }, new decimal[] { 0, 1, 2, 3, 4 }, 5);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            payment_node++;

            //---- 0 -> 2 -> 9
            // Port parallelo
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(TRANSLATE(eMsgProg.PaymentParallelTitle));

            // The letter is reset to 'A' before the parallel coin loop.
            string_array[0] = (byte)'A';
            // Ten parallel coin values go under the parallel header at Nodes[payment_node]. L3 is
            // both the ParallelCoin array index and the second index byte, and together with the
            // letter buffer the coins are labelled A to J.
            for (L3 = 0; L3 < 10; L3++)
            {
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.ParallelCoin[L3], "VMCPay_ParallelCoin", 0, (byte)L3, TRANSLATE(eMsgProg.PaymentParallelCoin, Globals.textEnconding.GetString(string_array, 0, 1)), TRANSLATE(eMsgProg.PaymentParallelCoin_Desc, Globals.textEnconding.GetString(string_array, 0, 1)), 0, 65535, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);
                // Incrementing the byte moves the label to the next letter.
                string_array[0]++;
            }

            //---- 0 -> 2 -> 10
            // MDB
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(TRANSLATE(eMsgProg.PaymentMDBTitle));

            // payment_node becomes 10, the index of the MDB header just added after the ten direct
            // payment children.
            payment_node++;

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.MDBChangeDisabled, "VMCPay_MDBChangeDisabled", 0, 0, TRANSLATE(eMsgProg.PaymentMDBChangeDisabled), TRANSLATE(eMsgProg.PaymentMDBChangeDisabled_Desc), 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.MDBMaxCredit, "VMCPay_MaxCredit", 0, 0, TRANSLATE(eMsgProg.PaymentMDBMaxCredit), TRANSLATE(eMsgProg.PaymentMDBMaxCredit_Desc), 0, 65535, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.MDBMaxChange, "VMCPay_MaxChange", 0, 0, TRANSLATE(eMsgProg.PaymentMDBMaxChange), TRANSLATE(eMsgProg.PaymentMDBMaxChange_Desc), 0, 65535, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.MDBVendingType, "VMCPay_MDBVendingType", 0, 0, TRANSLATE(eMsgProg.PaymentMDBVendingType), TRANSLATE(eMsgProg.PaymentMDBVendingType_Desc), 0, 3, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.MDBTokenValue, "VMCPay_MDBTokenValue", 0, 0, TRANSLATE(eMsgProg.PaymentMDBTokenValue), TRANSLATE(eMsgProg.PaymentMDBTokenValue_Desc), 0, 65535, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);

            // The coin enable table header becomes the sixth child of the MDB header.
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(TRANSLATE(eMsgProg.PaymentMDBCoinEnableTableTitle));

            // 5 is the table header's position under the MDB header. MDBChangeDisabled, MaxCredit,
            // MaxChange, VendingType and TokenValue occupy 0..4. Adding or removing an MDB element
            // before the header changes this position.
            L3 = 5;

            string_array[0] = (byte)'A';
            // Sixteen coin types, lettered A to P, each get two 0..1 entries, one for acceptance
            // with a key and one without. L4 indexes both arrays and is the second index byte.
            for (L4 = 0; L4 < 16; L4++)
            {
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.MDBAcceptedWithKey[L4], "VMCPay_MDBAcceptedWithKey", 0, (byte)L4, TRANSLATE(eMsgProg.PaymentMDBAcceptedWithKey, Globals.textEnconding.GetString(string_array, 0, 1)), TRANSLATE(eMsgProg.PaymentMDBAcceptedWithKey_Desc), 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes[L3].Nodes.Add(myProgEl[pIndex++].pNode);
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.MDBAcceptedNoKey[L4], "VMCPay_MDBAcceptedNoKey", 0, (byte)L4, TRANSLATE(eMsgProg.PaymentMDBAcceptedNoKey, Globals.textEnconding.GetString(string_array, 0, 1)), TRANSLATE(eMsgProg.PaymentMDBAcceptedNoKey_Desc), 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes[L3].Nodes.Add(myProgEl[pIndex++].pNode);
                string_array[0]++;
            }

            // Coin eject is an action that starts at 1 with range 1..6.
            myProgEl[pIndex] = new ProgEl((int)1, "VMCPay_MDBCoinEject", 0, 0, TRANSLATE(eMsgProg.PaymentMDBCoinEject), TRANSLATE(eMsgProg.PaymentMDBCoinEject_Desc), 1, 6, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);

            // The description is produced once here by Get_MDB_TubesStatusString. It therefore
            // shows tube state at build time until the tree is built again.
            myProgEl[pIndex] = new ProgEl(0, "VMCPay_MDBTubesStatus", 0, 0, "Tubes status", Get_MDB_TubesStatusString(), 0, 0, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.MDBOffsetSelSnack, "VMCPay_MDBOffsetSelSnack", 0, 0, TRANSLATE(eMsgProg.PaymentMDBOffsetSelSnack), TRANSLATE(eMsgProg.PaymentMDBOffsetSelSnack_Desc), 0, 1000, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.MDBOffsetSel, "VMCPay_MDBOffsetSel", 0, 0, TRANSLATE(eMsgProg.PaymentMDBOffsetSel), TRANSLATE(eMsgProg.PaymentMDBOffsetSel_Desc), 0, 100, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);

            // The four mass price actions share the key "VMCPay_MassSetPrice" and differ only in
            // the second index byte, 0..3. They hang directly under the payment header, after the
            // MDB header.
            myProgEl[pIndex] = new ProgEl(0, "VMCPay_MassSetPrice", 0, 0, TRANSLATE(eMsgProg.MassSetPrice), TRANSLATE(eMsgProg.MassSetPrice_Desc), 0, 65535, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            // The labels for lists 2 to 4 come from the first by Replace, which changes every '1'
            // in the translated text, not only the list number.
            myProgEl[pIndex] = new ProgEl(0, "VMCPay_MassSetPrice", 0, 1, TRANSLATE(eMsgProg.MassSetPrice).Replace("1", "2"), TRANSLATE(eMsgProg.MassSetPrice_Desc).Replace("1", "2"), 0, 65535, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl(0, "VMCPay_MassSetPrice", 0, 2, TRANSLATE(eMsgProg.MassSetPrice).Replace("1", "3"), TRANSLATE(eMsgProg.MassSetPrice_Desc).Replace("1", "3"), 0, 65535, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl(0, "VMCPay_MassSetPrice", 0, 3, TRANSLATE(eMsgProg.MassSetPrice).Replace("1", "4"), TRANSLATE(eMsgProg.MassSetPrice_Desc).Replace("1", "4"), 0, 65535, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            // AlgoTubes and the six TubeMin values are also added at payment level, not under MDB.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.AlgoTubes, "VMCPay_AlgoTubes", 0, 0, TRANSLATE(eMsgProg.PaymentMDBAlgoTubes), TRANSLATE(eMsgProg.PaymentMDBAlgoTubes_Desc), 0, 28, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            for (L2 = 0; L2 < 6; L2++)
            {
                // string.Format receives L2 + 1, so tubes are labelled 1..6 while TubeMin is
                // indexed 0..5.
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.TubeMin[L2], "VMCPay_TubeMin", 0, (byte)L2, string.Format(TRANSLATE(eMsgProg.PaymentMDBTubeMin), (L2 + 1)), string.Format(TRANSLATE(eMsgProg.PaymentMDBTubeMin_Desc), (L2 + 1)), 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }

            // Through payment_node these three go back under the MDB sub-header, after the coin
            // eject, tube status and offset entries. The last two have empty descriptions.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.CashlessRechargeDisabled, "VMCPay_CashlessRechargeDisabled", 0, 0, "Cashless Recharge Disable", "0=Cashless recharge enabled, 1=Cashless recharge disabled", 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.RFID_SL, "VMCPay_RFID_SL", 0, 0, "RFID Security Level", "", 0, 4, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPay.OffsetCashSaleNumber, "VMCPay_OffsetCashSaleNumber", 0, 0, "Offset Cash Sale Number", "", 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[payment_node].Nodes.Add(myProgEl[pIndex++].pNode);


            //---- 0 -> 2 -> 11
            // EVA-DTS
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(TRANSLATE(eMsgProg.PaymentEvaDtsTitle));

            // The EVA-DTS header's position is taken from the child count. Count - 1 is the header
            // just added, however many payment-level elements came before it. The result is cast
            // to byte because L2 is a byte cursor.
            L2 = (byte)(treeViewProg.Nodes[L0].Nodes[L1].Nodes.Count - 1);

            // The first three EVA-DTS parameters use their field code as both label and
            // description and may go up to int.MaxValue. Address is limited to 0..255 and port to
            // 0..6.
            myProgEl[pIndex] = new ProgEl(getVMCDataFile().VMCPay.EVADTS_Param[0], "VMCPay_EVADTS_Param_0", 0, 0, "ID101", "ID101", 0, int.MaxValue, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl(getVMCDataFile().VMCPay.EVADTS_Param[1], "VMCPay_EVADTS_Param_1", 0, 0, "ID104", "ID104", 0, int.MaxValue, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl(getVMCDataFile().VMCPay.EVADTS_Param[2], "VMCPay_EVADTS_Param_2", 0, 0, "ID106", "ID106", 0, int.MaxValue, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl(getVMCDataFile().VMCPay.EVADTS_Param[3], "VMCPay_EVADTS_Param_3", 0, 0, TRANSLATE(eMsgProg.PaymentEvaDtsAddress), TRANSLATE(eMsgProg.PaymentEvaDtsAddress_Desc), 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl(getVMCDataFile().VMCPay.EVADTS_Param[4], "VMCPay_EVADTS_Param_4", 0, 0, TRANSLATE(eMsgProg.PaymentEvaDtsPort), TRANSLATE(eMsgProg.PaymentEvaDtsPort_Desc), 0, 6, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

            // Payment ends here. L1 now names the selections header.
            L1++;

            //---- 0 -> 3 -------------------------------------------------------------------- Selection Options
            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.SelTitle));
            // TAGINDEX_INIZIO_SELEZIONI and TAGINDEX_FINE_SELEZIONI at the end bracket every
            // element built for selections.
            TAGINDEX_INIZIO_SELEZIONI = pIndex;

            // One subtree is built per selection. L2 is the zero-based selection index, while
            // ProgEl receives L2 + 1 as its first index byte.
            for (L2 = 0; L2 < getVMCDataFile().VMCGen.NumSelections; L2++)
            {
                // Each selection's element count varies with its ignitions and with optional
                // items. This array is how the first element of a given selection is found.
                TAGINDEX_INIZIO_SINGOLA_SELEZIONE[L2] = pIndex;
                System.Windows.Forms.TreeNode node_tmp;

                // The selection node is a plain TreeNode built here rather than a ProgEl, so it
                // carries its own tag and colour.
                node_tmp = new System.Windows.Forms.TreeNode(TRANSLATE(eMsgProg.SelNameTitle, (L2 + 1), TRANSLATE_SELECTION(L2)));
                // Salvo l'"anchor tag" che è la posizione del nodo nella struttura
                int tag_tmp = 3000 + L2 + 1;
                // The anchor tag is 3000 plus the one-based selection number, so selection index 4
                // gets 3005. It is stored both in TAGINDEX_INIZIO_SELEZIONE and on the node.
                TAGINDEX_INIZIO_SELEZIONE[L2] = tag_tmp;
                node_tmp.Tag = tag_tmp;
                node_tmp.ForeColor = Color.Orange;

                // The node is added as child L2 of the selections header, so
                // Nodes[L0].Nodes[L1].Nodes[L2] below resolves to it.
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(node_tmp);

                // This local copy is only read for AddEspresso. The other fields are read through
                // getVMCDataFile() each time.
                VMCdataFile.VMCSelectionType VMCSelTmp = getVMCDataFile().VMCSelections[L2];

                // L3 tracks the child index of the node most recently added under the current
                // selection. The first element goes in at 0 without an increment, and every later
                // Add is preceded by L3++. L3 therefore always matches the last child, which is
                // how the price and ignition headers are found again. Any new child must keep its
                // L3++.
                L3 = 0;

                eVMCSelectionType sel_type = getVMCDataFile().VMCSelections[L2].getSelectionType();
                // The selection type from getSelectionType is cast to int. Its combo stores values
                // 0..7 matching the eight labels.
                myProgEl[pIndex] = new ProgEl((int)sel_type, "VMCSelections_SelType", (byte)(L2 + 1), 0, TRANSLATE(eMsgProg.SelType), TRANSLATE(eMsgProg.SelType_Desc), 0, 5, ProgEl.eShow.combo, false, pIndex);
                myProgEl[pIndex].setComboValues(new string[] { TRANSLATE(eMsgProg.SelType_0Active), TRANSLATE(eMsgProg.SelType_1NotActive), "---", "---", "---", "Menù", "Snack side Sel", "Washing" }, new decimal[] { 0, 1, 2, 3, 4, 5, 6, 7 }, 8);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                L3++;
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[L2].FlagCupSize, "VMCSelections_FlagCupSize", (byte)(L2 + 1), 0, TRANSLATE(eMsgProg.SelFlagCupSize), TRANSLATE(eMsgProg.SelFlagCupSize), 0, 4, ProgEl.eShow.combo, false, pIndex);
                myProgEl[pIndex].setComboValues(new string[] { TRANSLATE(eMsgProg.SelFlagCupSize_0Cup1), TRANSLATE(eMsgProg.SelFlagCupSize_1Cup2), TRANSLATE(eMsgProg.SelFlagCupSize_2NoCup), TRANSLATE(eMsgProg.SelFlagCupSize_3Cup1OrCup2), TRANSLATE(eMsgProg.SelFlagCupSize_4Cup2OrCup1) }, new decimal[] { 0, 1, 2, 3, 4 }, 5);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                L3++;
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[L2].FlagSpade, "VMCSelections_FlagSpade", (byte)(L2 + 1), 0, TRANSLATE(eMsgProg.SelFlagSpade), TRANSLATE(eMsgProg.SelFlagSpade_Desc), 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                L3++;
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[L2].FlagSpadeAfter, "VMCSelections_FlagSpadeAfter", (byte)(L2 + 1), 0, TRANSLATE(eMsgProg.SelFlagSpadeAfter), TRANSLATE(eMsgProg.SelFlagSpadeAfter_Desc), 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                L3++;
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[L2].FlagReleaseCupCover, "VMCSelections_FlagReleaseCupCover", (byte)(L2 + 1), 0, TRANSLATE(eMsgProg.FlagReleaseCupCover), TRANSLATE(eMsgProg.FlagReleaseCupCover_Desc), 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                L3++;
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[L2].ArmDelay, "VMCSelections_ArmDelay", (byte)(L2 + 1), 0, TRANSLATE(eMsgProg.ArmDelay), TRANSLATE(eMsgProg.ArmDelay_Desc), 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                L3++;
                // Fixed English label. The description lists the three meanings 0, 1 and 2.
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[L2].FlagCoffeeAfter, "VMCSelections_FlagCoffeeAfter", (byte)(L2 + 1), 0, "Espresso before/after", "Espresso preparation VS soluble products: 0=espresso before; 1=after; 2=together", 0, 2, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                // isThereVariflex gates preinfusion time and additional espresso, and inside it
                // LuceZeroIH gates the temperature. Each added entry does its own L3++, so
                // positions stay in step when some are skipped.
                if (getVMCDataFile().isThereVariflex)
                {
                    L3++;
                    myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[L2].PreinfusionTime, "VMCSelections_PreinfusionTime", (byte)(L2 + 1), 0, TRANSLATE(eMsgProg.PreinfusionTime), TRANSLATE(eMsgProg.PreinfusionTime_Desc), 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                    L3++;
                    myProgEl[pIndex] = new ProgEl((int)VMCSelTmp.AddEspresso, "VMCSelections_AddEspresso", (byte)(L2 + 1), 0, "Additional Espresso", "Additional Espresso", 0, 2, ProgEl.eShow.numericUpDown, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                    if (getVMCDataFile().isVMCModelCode_LuceZeroIH())
                    {
                        L3++;
                        myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[L2].Varitherm_Temperature, "VMCSelections_Varitherm_Temperature", (byte)(L2 + 1), 0, "Varitherm espresso temperature", "Temperature of the espresso water in this selection [°C]", 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
                        treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);
                    }
                }

                // The grinder delta appears only on the LuceZeroIH model when the two reference
                // selections add up to non-zero. For example, A = 0 and B = 3 gives 3, so it is
                // shown. VarigrindPresent is set to true here and never cleared in this method.
                if (getVMCDataFile().isVMCModelCode_LuceZeroIH() && (getVMCDataFile().VMCAdv.Varigrind_SelReference_Grinder_A + getVMCDataFile().VMCAdv.Varigrind_SelReference_Grinder_B) != 0)
                {
                    VarigrindPresent = true;
                    L3++;
                    // The range -128..127 allows negative adjustments, as the description says.
                    myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[L2].Varigrind_DeltaGrinder, "VMCSelections_Varigrind_DeltaGrinder", (byte)(L2 + 1), 0, "Grinder Adjustment (varigrind)", "Grinder rotation adjustment [°] - could be negative", -128, 127, ProgEl.eShow.numericUpDown, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);
                }

                L3++;
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[L2].NumRepJugRFID, "VMCSelections_NumRepJugRFID", (byte)(L2 + 1), 0, TRANSLATE(eMsgProg.Rfid_Jug_Repeat_Nr), TRANSLATE(eMsgProg.Rfid_Jug_Repeat_Nr_Desc), 0, 6, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                L3++;
                // The price header takes position L3, and the loop below adds the four prices
                // under Nodes[L3].
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(TRANSLATE(eMsgProg.SelPriceTitle));

                for (L4 = 0; L4 < 4; L4++)
                {
                    // Prices[L4] has L4 as its second index byte. The label shows L4 + 1, and the
                    // description also carries the selection number.
                    myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[L2].Prices[L4], "VMCSelections_Prices", (byte)(L2 + 1), (byte)L4, TRANSLATE(eMsgProg.SelPrice, (L4 + 1)), TRANSLATE(eMsgProg.SelPrice_Desc, (L4 + 1), (L2 + 1)), 0, 65535, ProgEl.eShow.numericUpDown, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes[L3].Nodes.Add(myProgEl[pIndex++].pNode);
                }

                // Ignizioni
                byte num_accensioni_esistenti = getVMCDataFile().VMCSelections[L2].NumAccensioni;

                L3++;
                // The count entry holds the current number of ignitions, limited to 0..13.
                myProgEl[pIndex] = new ProgEl((int)num_accensioni_esistenti, "VMCSelections_NumAccensioni", (byte)(L2 + 1), 0, TRANSLATE(eMsgProg.SelNumAcc), TRANSLATE(eMsgProg.SelNumAcc_Desc), 0, 13, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                L3++;
                // The add entry starts at count + 1 with range 1..count + 1. The remove entry
                // starts at count with range 1..count. With 3 ignitions, add shows 4 in 1..4 and
                // remove shows 3 in 1..3.
                myProgEl[pIndex] = new ProgEl((int)(num_accensioni_esistenti + 1), "VMCSelections_AddAccensione", (byte)(L2 + 1), 0, INDENTAZIONE_4 + TRANSLATE(eMsgProg.SelIgnAdd), TRANSLATE(eMsgProg.SelIgnAdd_Desc), 1, (num_accensioni_esistenti + 1), ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                L3++;
                myProgEl[pIndex] = new ProgEl((int)(getVMCDataFile().VMCSelections[L2].NumAccensioni), "VMCSelections_RemoveAccensione", (byte)(L2 + 1), 0, INDENTAZIONE_4 + TRANSLATE(eMsgProg.SelIgnRemove), TRANSLATE(eMsgProg.SelIgnRemove_Desc), 1, num_accensioni_esistenti, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);

                L3++;
                // The ignition header takes position L3. Each ignition adds five elements beneath
                // it.
                treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(TRANSLATE(eMsgProg.SelIgnTitle));
                // tmp is the zero-based ignition slot and also the second index byte of all five
                // elements. The bound is read from NumAccensioni on every pass.
                for (byte tmp = 0; tmp < getVMCDataFile().VMCSelections[L2].NumAccensioni; tmp++)
                {
                    // tmp: indice riferito all'accensione "attuale"
                    byte indx_sel = L2;
                    byte id_sel = (byte)(indx_sel + 1);
                    // The device ID stored in this slot drives the label, the combo choice and the
                    // parameter labels below.
                    byte dev_id = getVMCDataFile().VMCSelections[indx_sel].DeviceID[tmp];
                    // label_dev_string first holds the device label for the DeviceID entry. The
                    // two parameter helpers overwrite it later.
                    string label_dev_string = device_getDeviceNodeLabelName(dev_id, tmp);

                    // The device combo offers every known device, with IDs from getDeviceIDList
                    // and names from getDeviceStingList.
                    myProgEl[pIndex] = new ProgEl((int)dev_id, "VMCSelections_DeviceID", id_sel, tmp, label_dev_string, TRANSLATE(eMsgProg.SelIgnDeviceID_Desc, (tmp + 1)), 0, 20, ProgEl.eShow.combo, false, pIndex);
                    myProgEl[pIndex].setComboValues(getVMCDataFile().getDeviceStingList(), getVMCDataFile().getDeviceIDList(), getVMCDataFile().getNumDevices());
                    treeViewProg.Nodes[L0].Nodes[L1].Nodes[indx_sel].Nodes[L3].Nodes.Add(myProgEl[pIndex++].pNode);
                    // DurationTime starts at 0 with an empty description. DelayTime starts from
                    // DelayTime[tmp]. Both are limited to 0..4095.
                    myProgEl[pIndex] = new ProgEl(0, "VMCSelections_DurationTime", id_sel, tmp, INDENTAZIONE_4 + TRANSLATE(eMsgProg.SelIgnDurationTime), "", 0, 4095, ProgEl.eShow.numericUpDown, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes[L1].Nodes[indx_sel].Nodes[L3].Nodes.Add(myProgEl[pIndex++].pNode);
                    myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[indx_sel].DelayTime[tmp], "VMCSelections_DelayTime", id_sel, tmp, INDENTAZIONE_4 + TRANSLATE(eMsgProg.SelIgnDelayTime), TRANSLATE(eMsgProg.SelIgnDelayTime_Desc), 0, 4095, ProgEl.eShow.numericUpDown, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes[L1].Nodes[indx_sel].Nodes[L3].Nodes.Add(myProgEl[pIndex++].pNode);

                    // nome parametro 1 & 2
                    string param_2_ptr = string.Empty;

                    // These locals set the display mode and range of the SelParam1 entry. The mode
                    // stays none unless the helper assigns one.
                    ProgEl.eShow param2_show = ProgEl.eShow.none; // messaggio o numero
                    int param2_min = 0;
                    int param2_max = 255;

                    // For a device of type solubile, parameter 1 is limited to 0..3. Every other
                    // device allows 0..255.
                    if (getVMCDataFile().getDeviceType(dev_id) == eVMCDeviceType.solubile)
                    {
                        param2_max = 3;
                    }
                    // The helper fills label, description and display mode for parameter 1 by
                    // reference, based on the device ID.
                    device_getParam1LabelDescriptionAndAction(dev_id, ref label_dev_string, ref param_2_ptr, ref param2_show);

                    // SelParam1 starts at 0 rather than at a stored value.
                    myProgEl[pIndex] = new ProgEl(0, "VMCSelections_SelParam1", id_sel, tmp, INDENTAZIONE_4 + label_dev_string, param_2_ptr, param2_min, param2_max, param2_show, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes[L1].Nodes[indx_sel].Nodes[L3].Nodes.Add(myProgEl[pIndex++].pNode);


                    // The second helper call overwrites the same three variables for parameter 2.
                    // SelParam2 starts from ignitionParam2[tmp] with a fixed 0..255 range, so
                    // param2_min and param2_max only affect SelParam1.
                    device_getParam2LabelDescriptionAndAction(dev_id, ref label_dev_string, ref param_2_ptr, ref param2_show);
                    myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCSelections[indx_sel].ignitionParam2[tmp], "VMCSelections_SelParam2", id_sel, tmp, INDENTAZIONE_4 + label_dev_string, param_2_ptr, 0, 255, param2_show, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes[L1].Nodes[indx_sel].Nodes[L3].Nodes.Add(myProgEl[pIndex++].pNode);
                }
            }

            // One past the last selection element, closing the range opened by
            // TAGINDEX_INIZIO_SELEZIONI.
            TAGINDEX_FINE_SELEZIONI = pIndex;
            // The programming root is finished, and L0 now names the free vend root added next.
            L0++;

            //---- 1 -------------------------------- Free Vend ----------------------------
            treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.FreeVendTitle));

            // L1 is reused as the selection counter. Each selection gets two actions directly
            // under the root: FreeVend and FreeVend_AccLess, with the one-based selection number
            // in the first byte and the zero-based index in the second.
            for (L1 = 0; L1 < getVMCDataFile().VMCGen.NumSelections; L1++)
            {
                myProgEl[pIndex] = new ProgEl(0, "FreeVend", (byte)(L1 + 1), L1, TRANSLATE(eMsgProg.FreeVendSel, (L1 + 1), TRANSLATE_SELECTION(L1)), TRANSLATE(eMsgProg.FreeVendSel_Desc, (L1 + 1), TRANSLATE_SELECTION(L1)), 0, 0, ProgEl.eShow.action, false, pIndex);
                treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
                myProgEl[pIndex] = new ProgEl(0, "FreeVend_AccLess", (byte)(L1 + 1), L1, TRANSLATE(eMsgProg.FreeVendSel, (L1 + 1), TRANSLATE_SELECTION(L1)) + " * " + TRANSLATE(eMsgProg.FreeVendSelWithoutAcc), TRANSLATE(eMsgProg.FreeVendSel, (L1 + 1), TRANSLATE_SELECTION(L1)) + " * " + TRANSLATE(eMsgProg.FreeVendSelWithoutAcc), 0, 0, ProgEl.eShow.action, false, pIndex);
                treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            }

            // The occurrence text is fixed at build time. When the start event is present it shows
            // the window from now to now plus FreeVendStartEvent_Nhours.
            string occurrence_events = "";
            if (getVMCStatus().FreeVendStartEvent_isPresent)
            {
                occurrence_events = ". - " + TRANSLATE(eMsgProg.Freevend_NextOccurrence, DateTime.Now, DateTime.Now.AddHours(getVMCStatus().FreeVendStartEvent_Nhours));
            }
            else
            {
                occurrence_events = ". - " + TRANSLATE(eMsgProg.FreevendHoursNotActive);
            }
            // After the loop L1 equals NumSelections, so this element gets NumSelections + 1 and
            // NumSelections as index bytes, one past the last selection. It starts at 1 with range
            // 0..0xFFFF.
            myProgEl[pIndex] = new ProgEl(1, "FreeVendStartEvent", (byte)(L1 + 1), L1, TRANSLATE(eMsgProg.FreeVendStartEvent), TRANSLATE(eMsgProg.FreeVendStartEvent_Desc) + occurrence_events, 0, 0xFFFF, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            L0++;

            //---- 2 -------------------------------- Device Tests ----------------------------
            treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.DeviceTestTitle));
            // The devices list is the only sub-header in this root. Device entries go under
            // Nodes[L1], while DeviceTest_P1 is added later directly under the root.
            L1 = 0;

            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.DeviceTestDevicesTitle));

            // One test action is built per configured device. L2 is the device index and second
            // index byte, and the label becomes name plus "[ID: n]".
            for (L2 = 0; L2 < getVMCDataFile().getNumDevices(); L2++)
            {
                byte dev_id = getVMCDataFile().getDeviceIDByIndex(L2);
                string dev_string = getVMCDataFile().getDeviceStringByIndex(L2);

                dev_string = dev_string + "[ID: " + dev_id.ToString() + "]";

                // Every device test starts at 20 with range 0..0xFFF.
                myProgEl[pIndex] = new ProgEl(20, "DeviceTest", 0, L2, dev_string, TRANSLATE(eMsgProg.DeviceTest_Desc, dev_string), 0, 0xFFF, ProgEl.eShow.action, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }
            // The extra tests continue numbering after the last device index. With 10 devices,
            // palette gets 10, pipe movement 11, cup cover 12 and tea bag 13. They all share the
            // key "DeviceTest", so only this byte tells them apart.
            L2 = getVMCDataFile().getNumDevices();
            myProgEl[pIndex] = new ProgEl(20, "DeviceTest", 0, L2, TRANSLATE(eMsgProg.DeviceTestPalette), TRANSLATE(eMsgProg.DeviceTestPalette_Desc), 0, 0xFFF, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            L2++;

            myProgEl[pIndex] = new ProgEl(20, "DeviceTest", 0, L2, TRANSLATE(eMsgProg.PipeMovementTest), TRANSLATE(eMsgProg.PipeMovementTest_Desc), 0, 0xFFF, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            L2++;

            // Cup Cover Engine
            myProgEl[pIndex] = new ProgEl(20, "DeviceTest", 0, L2, TRANSLATE(eMsgProg.DeviceTestCupCover), TRANSLATE(eMsgProg.DeviceTest_Desc, TRANSLATE(eMsgProg.DeviceTestCupCover)), 0, 0xFFF, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            L2++;

            // Tea Bag
            myProgEl[pIndex] = new ProgEl(20, "DeviceTest", 0, L2, TRANSLATE(eMsgProg.DeviceTestTeaBag), TRANSLATE(eMsgProg.DeviceTest_Desc, TRANSLATE(eMsgProg.DeviceTestTeaBag)), 0, 0xFFF, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            // TAGINDEX_DEVICE_TEST_PARAM1 records the shared parameter entry. It sits at root
            // level after the devices list.
            TAGINDEX_DEVICE_TEST_PARAM1 = pIndex;
            myProgEl[pIndex] = new ProgEl(0, "DeviceTest_P1", 0, 0, TRANSLATE(eMsgProg.SelIgnParam1, TRANSLATE(eMsgProg.DeviceTestTitle)), TRANSLATE(eMsgProg.SelIgnParam1_Desc, TRANSLATE(eMsgProg.DeviceTestTitle)), 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            L0++;

            //---- 3 -------------------------------- Washing ----------------------------
            treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.WashingTitle));

            // Descaling is a single action with value 1 and range 0..0.
            myProgEl[pIndex] = new ProgEl(1, "VMCAdv_Descaling", 0, 0, TRANSLATE(eMsgProg.Descaling), TRANSLATE(eMsgProg.Descaling_desc), 0, 0, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            int Tot = 0;
            int Tot_10ml = 0;
            int Tot_sanit_r1_r2 = 0;
            int Tot_sanit_r1_r2_int_long = 0;

            // countTotNumLavaggiFromFile fills all four totals by reference, but only
            // Tot_sanit_r1_r2 is used. It appears both as the value and inside the description
            // text.
            Globals.getVMCDataAudit().countTotNumLavaggiFromFile(ref Tot, ref Tot_10ml, ref Tot_sanit_r1_r2, ref Tot_sanit_r1_r2_int_long);
            string infoSanitariProgramming = "Num " + TRANSLATE(eMsgProg.GroupWashing) + ": " + Tot_sanit_r1_r2.ToString();
            myProgEl[pIndex] = new ProgEl(Tot_sanit_r1_r2, "NumLavaggiSanitari", 0, 0, TRANSLATE(eMsgProg.GroupWashing), infoSanitariProgramming, 0, 0, ProgEl.eShow.none, true, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            L0++;

            //---- 4 -------------------------------- Date & Time ----------------------------
            treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.DateTimeTitle));

            // Date and time entries are seeded from DateTime.Now when the tree is built and do not
            // follow the clock afterwards.
            TAGINDEX_DATA_ORA = pIndex;

            // The year is stored as an offset from 2000 and limited to 1..99.
            myProgEl[pIndex] = new ProgEl((DateTime.Now.Year - 2000), "DateTime_Year", 0, 0, TRANSLATE(eMsgProg.DateTimeYear), TRANSLATE(eMsgProg.DateTimeYear_Desc), 1, 99, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl(DateTime.Now.Month, "DateTime_Month", 0, 0, TRANSLATE(eMsgProg.DateTimeMonth), TRANSLATE(eMsgProg.DateTimeMonth_Desc), 1, 12, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl(DateTime.Now.Day, "DateTime_Day", 0, 0, TRANSLATE(eMsgProg.DateTimeDay), TRANSLATE(eMsgProg.DateTimeDay_Desc), 1, 31, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl(DateTime.Now.Hour, "DateTime_Hour", 0, 0, TRANSLATE(eMsgProg.DateTimeHour), TRANSLATE(eMsgProg.DateTimeHour_Desc), 0, 23, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl(DateTime.Now.Minute, "DateTime_Minute", 0, 0, TRANSLATE(eMsgProg.DateTimeMinute), TRANSLATE(eMsgProg.DateTimeMinute_Desc), 0, 59, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            // Seconds start at 0 rather than the current second.
            myProgEl[pIndex] = new ProgEl(0, "DateTime_Second", 0, 0, TRANSLATE(eMsgProg.DateTimeSecond), TRANSLATE(eMsgProg.DateTimeSecond_Desc), 0, 59, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            TAGINDEX_DAYLIGHT_SAVING_ON = pIndex;
            // TAGINDEX_DAYLIGHT_SAVING_ON records this 0..1 switch.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.DaylightSavingON, "DateTime_DaylightSavingON", 0, 0, TRANSLATE(eMsgProg.DaylightSavingON), TRANSLATE(eMsgProg.DaylightSavingON_Desc), 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            // The save action comes after the seven values.
            myProgEl[pIndex] = new ProgEl(0, "DateTime_Save", 0, 0, TRANSLATE(eMsgProg.DateTimeSave), TRANSLATE(eMsgProg.DateTimeSave_Desc), 0, 0, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            L0++;

            //---- 5 --------------------------------- Decounters ----------------------------
            treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.DecounterTitle));
            // TAGINDEX_DECOUNTER records the first decounter element and is the base for
            // NumDecounterItemTree below.
            TAGINDEX_DECOUNTER = pIndex;

            // Twenty decounters each get three elements added flat under the root: a limit from
            // VMCAdv.Decounter, the current value from the audit, and a reset action.
            // INDENTAZIONE_4 indents the second and third labels under the first.
            for (L1 = 0; L1 < 20; L1++)
            {
                // eMsgProg.Product + L1 picks consecutive message IDs, so the twenty product names
                // must be consecutive members of the enum.
                string tmp_string = TRANSLATE(eMsgProg.Product + L1);

                // Limit and current value both allow 0..2000000000.
                myProgEl[pIndex] = new ProgEl(getVMCDataFile().VMCAdv.Decounter[L1], "DecounterLimit", 0, L1, TRANSLATE(eMsgProg.DecounterLimit, (L1 + 1)) + tmp_string, TRANSLATE(eMsgProg.DecounterLimit_Desc, (L1 + 1)) + tmp_string, 0, 2000000000, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
                myProgEl[pIndex] = new ProgEl((int)getVMCDataAudit().DACounter.decounters[L1], "DecounterValue", 0, L1, INDENTAZIONE_4 + TRANSLATE(eMsgProg.DecounterValue, (L1 + 1)), TRANSLATE(eMsgProg.DecounterValue_Desc, (L1 + 1)) + tmp_string, 0, 2000000000, ProgEl.eShow.numericUpDown, true, pIndex);
                treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
                myProgEl[pIndex] = new ProgEl(0, "DecounterReset", 0, L1, INDENTAZIONE_4 + TRANSLATE(eMsgProg.DecounterReset, (L1 + 1)), TRANSLATE(eMsgProg.DecounterReset_Desc, (L1 + 1)) + tmp_string, 0, 0, ProgEl.eShow.action, false, pIndex);
                treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

                if (L1 == 0)
                {
                    // After the first pass pIndex - TAGINDEX_DECOUNTER equals the number of
                    // elements per decounter, which is 3 here. Taking it from the first iteration
                    // keeps it right if an element is added to the loop body.
                    NumDecounterItemTree = (byte)(pIndex - TAGINDEX_DECOUNTER);
                }
            }
            // Data audit number
            System.Windows.Forms.TreeNode node = treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.DA_Title));

            // L0 still named the decounter root when the data audit root was added, so it is
            // advanced here to name the new root.
            L0++;
            // nodeDataAudit keeps a direct reference to the data audit root. The local node is
            // reused later for log lines and grinder nodes.
            nodeDataAudit = node;

            myProgEl[pIndex] = new ProgEl(0, "DA_PartialReset", 0, 0, TRANSLATE(eMsgProg.DA_ResetPartial), TRANSLATE(eMsgProg.DA_ResetPartial_Desc), 0, 0, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            // The data audit root is finished, and L0 now names the timetables root.
            L0++;

            //---- 7 ---------------------- Energy savings & happy hour --------------------
            treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.TimetablesTitle));

            // TAGINDEX_ORARI_ENERGYSAVINGS records the first energy saving element, since the
            // header takes no slot.
            TAGINDEX_ORARI_ENERGYSAVINGS = pIndex;

            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.EnergySavingTitle));

            L1 = 0;
            // Seven days, each with on hour, on minute, off hour and off minute. The day index L2
            // is passed as the first index byte.
            for (L2 = 0; L2 < 7; L2++)
            {
                // WeekDayMon + L2 relies on the seven weekday messages being consecutive enum
                // members starting at Monday.
                string wd_name = TRANSLATE(eMsgProg.WeekDayMon + L2);

                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPwr.VMC_OnHour[L2], "VMCPwr.VMC_OnHour", L2, 0, TRANSLATE(eMsgProg.EnergySavingOnHour) + wd_name, TRANSLATE(eMsgProg.EnergySavingOnHour) + wd_name, 0, 23, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPwr.VMC_OnMinute[L2], "VMCPwr.VMC_OnMinute", L2, 0, TRANSLATE(eMsgProg.EnergySavingOnMinute) + wd_name, TRANSLATE(eMsgProg.EnergySavingOnMinute) + wd_name, 0, 59, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPwr.VMC_OffHour[L2], "VMCPwr.VMC_OffHour", L2, 0, TRANSLATE(eMsgProg.EnergySavingOffHour) + wd_name, TRANSLATE(eMsgProg.EnergySavingOffHour) + wd_name, 0, 23, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPwr.VMC_OffMinute[L2], "VMCPwr.VMC_OffMinute", L2, 0, TRANSLATE(eMsgProg.EnergySavingOffMinute) + wd_name, TRANSLATE(eMsgProg.EnergySavingOffMinute) + wd_name, 0, 59, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }
            // The two standby temperatures follow the days, each limited to 0..100.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPwr.VMC_TempE_Standby, "VMCPwr.VMC_TempE_Standby", 0, 0, TRANSLATE(eMsgProg.EnergySavingTempE_Standby), TRANSLATE(eMsgProg.EnergySavingTempE_Standby_Desc), 0, 100, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPwr.VMC_TempH_Standby, "VMCPwr.VMC_TempH_Standby", 0, 0, TRANSLATE(eMsgProg.EnergySavingTempH_Standby), TRANSLATE(eMsgProg.EnergySavingTempH_Standby_Desc), 0, 100, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            // TAGINDEX_ORARI_HAPPYHOUR equals the first band element's index.
            TAGINDEX_ORARI_HAPPYHOUR = pIndex;
            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.HappyHourTitle));
            // The header was added as child 1, so L1 is incremented after the Add to point at it.
            L1++;
            for (L2 = 0; L2 < 3; L2++)
            {
                string happy = "HappyHour_fascia" + L2.ToString();

                // Each band has its own key, HappyHour_fascia0 to HappyHour_fascia2, plus L2 as
                // the second byte. The value is 0, the range is 0..0 and the display mode is none.
                myProgEl[pIndex] = new ProgEl(0, happy, 0, L2, TRANSLATE(eMsgProg.HappyHour_Band, L2 + 1), TRANSLATE(eMsgProg.HappyHour_Band_Desc), 0, 0, ProgEl.eShow.none, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }

            //---- 7 -> 2 ------------------------------- Washing ----------------------------
            TAGINDEX_ORARI_LAVAGGI = pIndex;
            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.WashingTitle));

            // L1 becomes 2, the washing header just added.
            L1++;

            // Two washing times, each an hour in 0..23 and a minute in 0..59.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPwr.Washing_1_Hour, "VMCPwr.Washing_1_Hour", 0, 0, TRANSLATE(eMsgProg.Washing_1_Hour), TRANSLATE(eMsgProg.Washing_1_Hour), 0, 23, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPwr.Washing_1_Minute, "VMCPwr.Washing_1_Minute", 0, 0, TRANSLATE(eMsgProg.Washing_1_Minute), TRANSLATE(eMsgProg.Washing_1_Minute), 0, 59, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPwr.Washing_2_Hour, "VMCPwr.Washing_2_Hour", 0, 0, TRANSLATE(eMsgProg.Washing_2_Hour), TRANSLATE(eMsgProg.Washing_2_Hour), 0, 23, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCPwr.Washing_2_Minute, "VMCPwr.Washing_2_Minute", 0, 0, TRANSLATE(eMsgProg.Washing_2_Minute), TRANSLATE(eMsgProg.Washing_2_Minute), 0, 59, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

            L0++;

            //---- 8 -------------------------------- Error log ----------------------------
            treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.ErrorsLogTitle));
            // TAGINDEX_REGISTRAZIONE_GUASTI records the reset action, the only ProgEl in this
            // root.
            TAGINDEX_REGISTRAZIONE_GUASTI = pIndex;

            myProgEl[pIndex] = new ProgEl(0, "EventLog_Reset", 0, 0, TRANSLATE(eMsgProg.ErrorsLogReset), TRANSLATE(eMsgProg.ErrorsLogReset_Desc), 0, 0, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            // The reader below fills num_rec by reference with the number of usable records.
            int num_rec = 0;

            // **********************************************************************************
            // Ultimi eventi occorsi (avarie)
            string[] values = getVMCDataAudit().readLastEvents_Errors(NUM_EVENTS_TO_DISPLAY, ref num_rec);
            // Only the first num_rec strings are used. Each becomes a plain text node in the
            // fixed-size font, so log lines take no myProgEl slot and pIndex is unchanged.
            for (L1 = 0; L1 < num_rec; L1++)
            {
                node = treeViewProg.Nodes[L0].Nodes.Add(values[L1]);
                node.NodeFont = fontFixedSize;
            }

            L0++;

            //---- 9 -------------------------------- Log lavaggi ----------------------------
            treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.WashingTitle) + " - LOG");
            // TAGINDEX_LOG_LAVAGGI records the washing log reset action.
            TAGINDEX_LOG_LAVAGGI = pIndex;

            myProgEl[pIndex] = new ProgEl(0, "LogLavaggi_Reset", 0, 0, "Reset log", "", 0, 0, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            // Ultimi eventi occorsi
            num_rec = 0;
            // Same pattern for the washing log. num_rec is reset to 0 first and the values array
            // is replaced.
            values = getVMCDataAudit().readLastEvents_Lavaggi(NUM_EVENTS_TO_DISPLAY, ref num_rec);
            for (L1 = 0; L1 < num_rec; L1++)
            {
                node = treeViewProg.Nodes[L0].Nodes.Add(values[L1]);
                node.NodeFont = fontFixedSize;
            }

            L0++;

            //---- 10 -------------------------------- Printer ----------------------------
            treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.PrinterTitle));

            // Four printer actions, each using the same message as label and description.
            myProgEl[pIndex] = new ProgEl(0, "Printer_Test", 0, 0, TRANSLATE(eMsgProg.PrinterPrintTest), TRANSLATE(eMsgProg.PrinterPrintTest), 0, 0, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl(0, "Printer_DataAudit", 0, 0, TRANSLATE(eMsgProg.PrinterPrintDA), TRANSLATE(eMsgProg.PrinterPrintDA), 0, 0, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl(0, "Printer_ErrorLog", 0, 0, TRANSLATE(eMsgProg.PrinterPrintErrorLog), TRANSLATE(eMsgProg.PrinterPrintErrorLog), 0, 0, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl(0, "Printer_Barcode", 0, 0, TRANSLATE(eMsgProg.PrinterPrintBarCode), TRANSLATE(eMsgProg.PrinterPrintBarCode), 0, 0, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            L0++;

            //---- 11 -------------------------------- Varie ----------------------------
            treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.VariousTitle));
            // In this section L1 counts the direct children of the root and is incremented after
            // each one. This lets the conversion factor header be reached later as Nodes[L1].
            L1 = 0;

            TAGINDEX_VARIE = pIndex;
            // TAGINDEX_VARIE records the first element, display debug, limited to 0..250.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.DisplayDebug, "VMCxxx_DisplayDebug", 0, 0, TRANSLATE(eMsgProg.VariousDisplayDebug), TRANSLATE(eMsgProg.VariousDisplayDebug_Desc), 0, 250, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            L1++;

            // The firmware text starts with the GPU version. If CPUVersionModules is non-empty it
            // is appended whole. Otherwise each module version is appended with its prefix only
            // when non-empty. For example, only CPU and Esp set gives "<gpu> - CPU:x - Esp:y".
            string fw_ver = VersionInfo.getGPU_FW_Ver_AsString();
            if (getVMCStatus().CPUVersionModules != string.Empty)
            {
                fw_ver += getVMCStatus().CPUVersionModules;
            }
            else
            {
                if (getVMCStatus().VersionModuleCPU != string.Empty)
                {
                    fw_ver += " - CPU:" + getVMCStatus().VersionModuleCPU;
                }
                if (getVMCStatus().VersionModulePow != string.Empty)
                {
                    fw_ver += " - Pow:" + getVMCStatus().VersionModulePow;
                }
                if (getVMCStatus().VersionModuleEsp != string.Empty)
                {
                    fw_ver += " - Esp:" + getVMCStatus().VersionModuleEsp;
                }
                if (getVMCStatus().VersionModuleIce != string.Empty)
                {
                    fw_ver += " - Ice:" + getVMCStatus().VersionModuleIce;
                }
            }

            // A second line adds screen and GUI sizes from VMCConfig.
            fw_ver = fw_ver + '\n' + "Screen: " + VMCConfig.getScreenW() + "x" + VMCConfig.getScreenH() + "  GUI:  " + VMCConfig.getGUIW() + "x" + VMCConfig.getGUIH();

            // The collected version text is passed as the description of an action entry.
            myProgEl[pIndex] = new ProgEl(0, "ShowVersionInfo", 0, 0, TRANSLATE(eMsgProg.VariousFirmwareVersions), fw_ver, 0, 1, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            L1++;

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.AutoRestart, "VMCxxx_AutoRestart", 0, 0, "Auto Restart", "Auto Restart: 0=Disabled, 1=Enabled", 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            L1++;

            TAGINDEX_MACHINE_UID = pIndex;
            // TAGINDEX_MACHINE_UID records this entry. The identifier is passed as the value
            // itself, shown in message mode with a maximum of 20.
            myProgEl[pIndex] = new ProgEl(getVMCDataFile().VMCxxx.MachineUniqueStringIdentifier, "VMCxxx_MachineUniqueStringIdentifier", 0, 0, TRANSLATE(eMsgProg.MachineUniqueStringIdentifier), TRANSLATE(eMsgProg.MachineUniqueStringIdentifier_Desc), 0, 20, ProgEl.eShow.message, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            L1++;

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.MachineTypeIdentifier, "VMCxxx_MachineTypeIdentifier", 0, 0, "Machine type code", "Machine type code", 0, NUM_EVENTS_TO_DISPLAY, ProgEl.eShow.combo, false, pIndex);
            // Twenty-five labels map to stored codes 0..24, with 25 given as the entry count.
            myProgEl[pIndex].setComboValues(new string[] { "* default *", "RES82 - SaronnoV1", "OES82 - SaronnoV1 refurbished",
            "RES83 - SaronnoV1 new", "OES83 - SaronnoV1 new refurbished", "RES84 - SaronnoV2",
            "OES84 - SaronnoV2 Refurbished", "RES85 - SaronnoV2", "OES85 - SaronnoV2 Refurbished",
            "RES86 - SaronnoV2", "OES86 - SaronnoV2 Refurbished", "REB83 - Saronno GP1", "OEB83 - Saronno GP1 Refurbished",
            "REB14 - Saronno GP2 (espresso)", "OEB14 - Saronno GP2 (espresso) Refurbished", "RPB14 - Saronno GP2 (soluble)", "OPB14 - Saronno GP2 (soluble) Refurbished",
            "RES77 - LuceX2 touch", "OEB87 - spare", "RES88 - spare", "OEB88 - spare", "RES89 - spare", "OEB89 - spare", "RES90 - spare", "OEB90 - spare" }, new decimal[] { 0,
            1, 2, 3, 4, 5, 6, 7, 8, 9,10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 }, 25);

            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            // After five direct children (display debug, versions, auto restart, UID and type) L1
            // becomes 5, the position of the conversion factor header added next.
            L1++;
            // TAGINDEX_FCONVP_START and TAGINDEX_FCONVP_END bracket the product conversion factor
            // elements.
            TAGINDEX_FCONVP_START = pIndex;
            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.ConvFactor_Prod_Title));
            // One entry per product, starting at 0 with range 0..65535. The chosen device ID is
            // stored as text with setAdditionalParam1.
            for (L2 = 0; L2 < num_products; L2++)
            {
                byte dev_id;    // Device ID del prodotto
                // Voce extra portagruppo solubile
                if ((L2 == 0) && (getVMCDataFile().VMCGen.getVMCType() != eVMCType.soluble))
                {
                    dev_id = 21;
                }
                else if ((L2 == 1) && (getVMCDataFile().VMCGen.getVMCType() == eVMCType.espresso2))
                {
                    dev_id = 22;
                }
                else
                {
                    dev_id = (byte)(1 + L2);
                }

                string prod_nameLabel = TRANSLATE(eMsgProg.DeviceNameProduct) + " " + (L2 + 1);
                byte num_prod = getVMCDataFile().fromDeviceIDToProdottoNum(dev_id);
                // 255 from fromDeviceIDToProdottoNum means no match, and the generic "Product n"
                // label is kept. Otherwise the device name at that index replaces it.
                if (num_prod != 255)  prod_nameLabel = getVMCDataFile().getDeviceStringByIndex(num_prod);

                string prod_description = string.Empty;

                myProgEl[pIndex] = new ProgEl(0, "VMCGen_ConvFactor_Prod", 0, L2, prod_nameLabel, prod_description, 0, 65535, ProgEl.eShow.numericUpDown, false, pIndex);
                myProgEl[pIndex].setAdditionalParam1(dev_id.ToString());
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }
            TAGINDEX_FCONVP_END = pIndex;

            L1++;
            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.ConvFactor_ValveH_Title));
            // TAGINDEX_FCONVVH_START is taken after the header, so it is the first valve title
            // element.
            TAGINDEX_FCONVVH_START = pIndex;
            // Each hot valve adds exactly one direct child, a title element with display mode
            // none. That makes Nodes[L2] this valve's title, and its three speed entries are
            // nested under it.
            for (L2 = 0; L2 < num_valves_hot; L2++)
            {
                string val_caption = TRANSLATE(eMsgProg.DeviceNameValveHot) + " " + (L2 + 1);
                myProgEl[pIndex] = new ProgEl(0, "VMCGen_ConvFactor_ValveH_titolo", 0, L2, val_caption, "", 0, 0, ProgEl.eShow.none, true, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);

                string[] temp_ValveSpeedCaption = new string[] {TRANSLATE(eMsgProg.ValveAtSlowSpeed), 
                    TRANSLATE(eMsgProg.ValveAtNormalSpeed), TRANSLATE(eMsgProg.ValveAtFastSpeed)};

                for (L3 = 0; L3 < 3; L3++)
                {
                    string val_description = "";
                    myProgEl[pIndex] = new ProgEl(0, "VMCGen_ConvFactor_ValveH", 0, L2, temp_ValveSpeedCaption[L3], val_description, 0, 65535, ProgEl.eShow.numericUpDown, false, pIndex);
                    // The speed is stored as "0", "1" or "2", for slow, normal and fast, in the
                    // additional parameter. All three share the valve index L2 as second byte.
                    myProgEl[pIndex].setAdditionalParam1(L3.ToString());
                    treeViewProg.Nodes[L0].Nodes[L1].Nodes[L2].Nodes.Add(myProgEl[pIndex++].pNode);
                }
            }
            TAGINDEX_FCONVVH_END = pIndex;

            L1++;
            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.VariousCalibProductTitle));
            TAGINDEX_CALIB_MOTORI = pIndex;
            // Product calibration offsets are limited to -80..80. The description adds the product
            // name from ProductsName.
            for (L2 = 0; L2 < num_products; L2++)
            {
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.CalibP[L2], "VMCxxx_CalibP", 0, L2, TRANSLATE(eMsgProg.VariousCalibProduct, (L2 + 1)), TRANSLATE(eMsgProg.VariousCalibProduct_Desc, (L2 + 1)) + " - " + getVMCDataFile().VMCGen.ProductsName[L2], -80, 80, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }

            L1++;
            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.VariousCalibValveHotTitle));
            for (L2 = 0; L2 < num_valves_hot; L2++)
            {
                // Hot valve calibration uses the same -80..80 range.
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.CalibVH[L2], "VMCxxx_CalibVH", 0, L2, TRANSLATE(eMsgProg.VariousCalibValveHot, (L2 + 1)), TRANSLATE(eMsgProg.VariousCalibValveHot_Desc, (L2 + 1)), -80, 80, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }

            L1++;
            treeViewProg.Nodes[L0].Nodes.Add(TRANSLATE(eMsgProg.VariousCalibValveColdTitle));
            // The cold valve count is read inline rather than cached at the start like products
            // and hot valves.
            for (L2 = 0; L2 < getVMCDataFile().VMCGen.NumValvesCold; L2++)
            {
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.CalibVC[L2], "VMCxxx_CalibVC", 0, L2, TRANSLATE(eMsgProg.VariousCalibValveCold, (L2 + 1)), TRANSLATE(eMsgProg.VariousCalibValveCold_Desc, (L2 + 1)), -80, 80, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes[L1].Nodes.Add(myProgEl[pIndex++].pNode);
            }

            // The grinder subtree exists only for non-soluble machines on the LuceZeroIH model. It
            // is built through the TreeNode references returned by Add, so L1 is not advanced and
            // later entries attach directly to the root.
            if ((getVMCDataFile().VMCGen.getVMCType() != eVMCType.soluble) && getVMCDataFile().isVMCModelCode_LuceZeroIH())
            {
                System.Windows.Forms.TreeNode varigrinderNode = treeViewProg.Nodes[L0].Nodes.Add("Varigrind");

                node = varigrinderNode.Nodes.Add("Grinder 1");
                TAGINDEX_VARIGRIND_1 = pIndex;
                // Rotation is an action with range 100..500. The grinder 1 and grinder 2 entries
                // share keys and differ in the second index byte, 0 or 1.
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_A, "VMCxxx_Varigrind_Rotation_Grinder", 0, 0, "Rotation", "Set Grinder 1 rotation [°]", 100, 500, ProgEl.eShow.action, false, pIndex);
                node.Nodes.Add(myProgEl[pIndex++].pNode);
                // The reference selection may be 0..NumSelections.
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.Varigrind_SelReference_Grinder_A, "VMCAdv_Varigrind_SelReference_Grinder", 0, 0, "Selection of ref.", "This selection will be the one used as reference for the default flow and for the adjustment", 0, getVMCDataFile().VMCGen.NumSelections,ProgEl.eShow.numericUpDown, false, pIndex);
                node.Nodes.Add(myProgEl[pIndex++].pNode);
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.Varigrind_NumSelAverage_A, "VMCAdv_Varigrind_NumSelAverage_A", 0, 0, "Number of selection for the average", "Number of selections used to evaluate the average of the flow, for the reference selections", 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
                node.Nodes.Add(myProgEl[pIndex++].pNode);
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.Varigrind_FlowDefault_A, "VMCxxx_Varigrind_FlowDefault", 0, 0, "Default flow", "This will be the default flow for grinder 1 [CC*100/sec], for the reference selection", 0, 65535, ProgEl.eShow.numericUpDown, false, pIndex);
                node.Nodes.Add(myProgEl[pIndex++].pNode);

                node = varigrinderNode.Nodes.Add("Grinder 2");
                TAGINDEX_VARIGRIND_2 = pIndex;
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_B, "VMCxxx_Varigrind_Rotation_Grinder", 0, 1, "Rotation", "Set Grinder 2 rotation [°]", 100, 500, ProgEl.eShow.action, false, pIndex);
                node.Nodes.Add(myProgEl[pIndex++].pNode);
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.Varigrind_SelReference_Grinder_B, "VMCAdv_Varigrind_SelReference_Grinder", 0, 1, "Delection of ref.", "This selection will be the one used as reference for the default flow and for the adjustment", 0, getVMCDataFile().VMCGen.NumSelections, ProgEl.eShow.numericUpDown, false, pIndex);
                node.Nodes.Add(myProgEl[pIndex++].pNode);
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.Varigrind_NumSelAverage_B, "VMCAdv_Varigrind_NumSelAverage_B", 0, 0, "Number of selection for the average", "Number of selections used to evaluate the average of the flow, for the reference selections", 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
                node.Nodes.Add(myProgEl[pIndex++].pNode);
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.Varigrind_FlowDefault_B, "VMCxxx_Varigrind_FlowDefault", 0, 1, "Default flow", "This will be the default flow for grinder 2 [CC*100/sec], for the reference selection", 0, 65535, ProgEl.eShow.numericUpDown, false, pIndex);
                node.Nodes.Add(myProgEl[pIndex++].pNode);
            }

            // The DB2 calibration time reuses the DB1 messages, with every '1' replaced by '2'.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.DB1_CalibrationTime, "VMCxxx_DB1_CalibrationTime", 0, 0, TRANSLATE(eMsgProg.DB1_CalibrationTime), TRANSLATE(eMsgProg.DB1_CalibrationTime_Desc), 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.DB2_CalibrationTime, "VMCxxx_DB2_CalibrationTime", 0, 0, TRANSLATE(eMsgProg.DB1_CalibrationTime).Replace("1", "2"), TRANSLATE(eMsgProg.DB1_CalibrationTime_Desc).Replace("1", "2"), 0, 255, ProgEl.eShow.numericUpDown, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);


            // Espresso pump calibration is omitted for soluble machines.
            if (getVMCDataFile().VMCGen.getVMCType() != eVMCType.soluble)
            {
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.CalibEspressoPump, "VMCxxx_CalibEspressoPump", 0, 0, TRANSLATE(eMsgProg.VariousCalibEspressoPump), TRANSLATE(eMsgProg.VariousCalibEspressoPump_Desc), -80, 80, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
            }

            // Auto adjust requires isThereVariflex. Grinder 1 calibration also requires a
            // non-soluble type, and grinder 2 only exists on espresso2. When an entry is skipped
            // its TAGINDEX_GRINDER_CALIB_FACTOR field is not assigned in this run.
            if (getVMCDataFile().isThereVariflex)
            {
                myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCAdv.GrinderAutoAdjustEnable, "VMCAdv_GrinderAutoAdjustEnable", 0, 0, TRANSLATE(eMsgProg.GrinderAutoAdjustEnable), TRANSLATE(eMsgProg.GrinderAutoAdjustEnable_Desc), 0, 1, ProgEl.eShow.numericUpDown, false, pIndex);
                treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

                if (getVMCDataFile().VMCGen.getVMCType() != eVMCType.soluble)
                {
                    TAGINDEX_GRINDER_CALIB_FACTOR1 = pIndex;
                    // The current calibration factor is appended to the description text at build
                    // time.
                    myProgEl[pIndex] = new ProgEl(20, "GrinderCalibration", 0, 0, TRANSLATE(eMsgProg.GrinderCalibration), TRANSLATE(eMsgProg.GrinderCalibration_Desc) + getVMCDataFile().VMCxxx.GrinderCalibrationFactor_1.ToString(), 0, 0xFF, ProgEl.eShow.action, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
                }
                if (getVMCDataFile().VMCGen.getVMCType() == eVMCType.espresso2)
                {
                    TAGINDEX_GRINDER_CALIB_FACTOR2 = pIndex;
                    myProgEl[pIndex] = new ProgEl(20, "GrinderCalibration", 0, 1, TRANSLATE(eMsgProg.GrinderCalibration).Replace("1", "2"), TRANSLATE(eMsgProg.GrinderCalibration_Desc).Replace("1", "2") + getVMCDataFile().VMCxxx.GrinderCalibrationFactor_2.ToString(), 0, 0xFF, ProgEl.eShow.action, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
                }
            }

            // Modem test and clearing calibration factors are plain actions.
            myProgEl[pIndex] = new ProgEl(0, "ModemTest", 0, 0, "Modem test", "Start the modem test", 0, 0xFF, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            // clear cal factor
            myProgEl[pIndex] = new ProgEl(0, "DA_ClearFC", 0, 0, "Clear Calibration Factors", "Clear Calibration Factors", 0, 0, ProgEl.eShow.action, false, pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            TAGINDEX_FAST_DISPENSING = pIndex;
            // TAGINDEX_FAST_DISPENSING records this combo, which stores 0 for disabled and 1 for
            // enabled.
            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.enableFastDispensing, "FastDispensing", 0, 0, "Fast dispensing", "Enable/Disable fast dispensing", 0, 1, ProgEl.eShow.combo, false, pIndex);
            myProgEl[pIndex].setComboValues(new string[] { "Disabled", "Enabled" }, new decimal[] { 0, 1 }, 2);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            myProgEl[pIndex] = new ProgEl((int)getVMCDataFile().VMCxxx.pushNotificationMode, "pushNotMode", 0, 0, "Push notification mode", "Set the push notification mode", 0, 1, ProgEl.eShow.combo, false, pIndex);
            // The three push notification choices map to stored values 0..2.
            myProgEl[pIndex].setComboValues(new string[] { "Disabled", "Enabled DDCMP", "Enabled MDB/FTL" }, new decimal[] { 0, 1, 2 }, 3);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);

            //----------------- Programmazione XTRA ---------------------
            if (getVMCStatus().XtraStatus != (byte)eXtraStatus.eXtraNotPresent)
            {
                // L0 is advanced only inside this block, so the XTRA root exists only when
                // XtraStatus is not eXtraNotPresent.
                L0++;
                treeViewProg.Nodes.Add("XTRA (snack)");

                // Each set bit of XtraConnectedMask adds an enter and exit pair, checked as 0x04,
                // 0x02 and 0x01 in that order. Mask 0x05 therefore gives pairs 1 and 3 only. Enter
                // actions carry distinct initial values, and labels for 2 and 3 come from Replace
                // on '1'.
                if ((getVMCStatus().XtraConnectedMask & 0x04) != 0)
                {
                    myProgEl[pIndex] = new ProgEl(66, "Xtra_EnterProg", 0, 0, TRANSLATE(eMsgProg.XtraProgEnter), "", 0, 0, ProgEl.eShow.action, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
                    myProgEl[pIndex] = new ProgEl(0, "Xtra_ExitProg", 0, 0, TRANSLATE(eMsgProg.XtraProgExit), "", 0, 0, ProgEl.eShow.action, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
                }
                if ((getVMCStatus().XtraConnectedMask & 0x02) != 0)
                {
                    myProgEl[pIndex] = new ProgEl(34, "Xtra_EnterProg", 0, 0, TRANSLATE(eMsgProg.XtraProgEnter).Replace("1", "2"), "", 0, 0, ProgEl.eShow.action, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
                    myProgEl[pIndex] = new ProgEl(0, "Xtra_ExitProg", 0, 0, TRANSLATE(eMsgProg.XtraProgExit).Replace("1", "2"), "", 0, 0, ProgEl.eShow.action, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
                }
                if ((getVMCStatus().XtraConnectedMask & 0x01) != 0)
                {
                    myProgEl[pIndex] = new ProgEl(18, "Xtra_EnterProg", 0, 0, TRANSLATE(eMsgProg.XtraProgEnter).Replace("1", "3"), "", 0, 0, ProgEl.eShow.action, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
                    myProgEl[pIndex] = new ProgEl(0, "Xtra_ExitProg", 0, 0, TRANSLATE(eMsgProg.XtraProgExit).Replace("1", "3"), "", 0, 0, ProgEl.eShow.action, false, pIndex);
                    treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex++].pNode);
                }
            }

            // After building, the tree takes focus and the first root is selected.
            treeViewProg.Focus();
            treeViewProg.SelectedNode = treeViewProg.Nodes[0];

            // numTotNodes is the number of ProgEl elements, not of tree nodes, since headers and
            // log lines are not counted.
            numTotNodes = pIndex;
        }
        #endregion Build
    }
}
