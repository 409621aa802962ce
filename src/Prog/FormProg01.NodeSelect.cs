/*
 * Copies the values edited in the programming tree (myProgEl, indexed by tag number) back into the
 * VMC data file. It also reacts to tree selection by setting up the editing controls, and builds
 * the descriptions shown for ignition parameters and calibration factors. SaveNodesVal walks
 * myProgEl with the shared cursor pIndex. At the start of each section it jumps to a fixed
 * TAGINDEX_ anchor; inside a section it only advances. A field that is read or skipped under a
 * machine condition (soluble type, Variflex, LuceZeroIH, Varigrind) therefore shifts every later
 * position until the next anchor. Selection changes go through treeViewEvent, which sets
 * IndexSelected and then calls InitProgControls.
 */
using System;
using System.Windows.Forms;

namespace galneTra.Prog
{
    /// <summary>
    /// Finestra per la programmazione dei prodotti del VMC.
    /// </summary>
    public partial class FormProg01 : FormWithReturnCode
    {
        #region CONTROL REACTION

        /// <summary>
        /// Prende i valori dai nodi.
        /// </summary>
        private void SaveNodesVal()
        {
            // The cursor starts at 0, where the product count and the selection count sit.
            // NumSelections, stored here, later bounds the selection loop, and NumProducts bounds
            // the product calibration loop.
            pIndex = 0;
            getVMCDataFile().VMCGen.NumProducts = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCGen.NumSelections = (byte)myProgEl[pIndex++].value;

            // From this anchor up to the payment anchor, each field's position depends on which
            // conditional blocks ran. For example, a soluble machine that is not LuceZeroIH reads
            // TemperatureCold at TAGINDEX_OPZIONI_AVANZATE+1, while a non-soluble LuceZeroIH
            // machine reads it at +4.
            pIndex = TAGINDEX_OPZIONI_AVANZATE;
            getVMCDataFile().VMCAdv.TemperatureSoluble = (byte)myProgEl[pIndex++].value;
            // Non-soluble machines have two extra temperature entries, so every later advanced
            // field moves forward by two.
            if (getVMCDataFile().VMCGen.getVMCType() != eVMCType.soluble)
            {
                // CASO "ALTA GAMMA/ESPRESSIONE/ECCELLENZA"
                getVMCDataFile().VMCAdv.TemperatureEspresso = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCAdv.TemperatureCoffeeRoom = (byte)myProgEl[pIndex++].value;
            }

            if (getVMCDataFile().isVMCModelCode_LuceZeroIH())
            {
                // CASO "LUCE ZERO IH"
                getVMCDataFile().VMCAdv.TemperatureAirbreak = (byte)myProgEl[pIndex++].value;
            }

            getVMCDataFile().VMCAdv.TemperatureCold = (byte)myProgEl[pIndex++].value;
            // The four ID values are cast to int rather than byte, so their full element value is
            // kept.
            getVMCDataFile().VMCAdv.ID_A = (int)myProgEl[pIndex++].value;
            getVMCDataFile().VMCAdv.ID_B = (int)myProgEl[pIndex++].value;
            getVMCDataFile().VMCAdv.ID_C = (int)myProgEl[pIndex++].value;
            getVMCDataFile().VMCAdv.ID_D = (int)myProgEl[pIndex++].value;
            getVMCDataFile().VMCAdv.FanTime = (byte)myProgEl[pIndex++].value;

            getVMCDataFile().VMCAdv.EspressoGroupType = (byte)myProgEl[pIndex++].value;

            getVMCDataFile().VMCAdv.SensorPersonTh = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCAdv.SensorCupTh = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCAdv.SensorCupDisableFallCheck = (byte)myProgEl[pIndex++].value;

            getVMCDataFile().VMCAdv.InstallationFlag = (byte)myProgEl[pIndex++].value;

            if (getVMCDataFile().VMCGen.getVMCType() != eVMCType.soluble)
            {
                // CASO "ALTA GAMMA/ESPRESSIONE/ECCELLENZA"
                getVMCDataFile().VMCAdv.EspressoGrinderType = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCAdv.TabletDissolvingTm = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCAdv.Tm24H = (byte)myProgEl[pIndex++].value;
            }

            // The Bingo mode and counter are 16-bit, so values up to 65535 pass the cast
            // unchanged.
            getVMCDataFile().VMCAdv.BingoMode = (UInt16)myProgEl[pIndex++].value;
            getVMCDataFile().VMCAdv.BingoCounter = (UInt16)myProgEl[pIndex++].value;

            getVMCDataFile().VMCAdv.GuiOption_A = (byte)myProgEl[pIndex++].value;

            getVMCDataFile().VMCAdv.FreevendKeyHW = (byte)myProgEl[pIndex++].value;

            getVMCDataFile().VMCAdv.DefaultSugarLevel = (byte)myProgEl[pIndex++].value;

            // The numeric value is cast straight to eLangCode; the cast does not check that it is
            // a defined member of the enum.
            getVMCDataFile().VMCAdv.langCode = (eLangCode)myProgEl[pIndex++].value;

            // Each warm-up is read as a temperature-then-time pair and handed to its setter
            // together. The espresso pair exists only on non-soluble machines, so on soluble ones
            // the hot-valve pair comes right after langCode.
            Int32 iTemperature;
            Int32 iTime;
            if (getVMCDataFile().VMCGen.getVMCType() != eVMCType.soluble)
            {
                // CASO "ALTA GAMMA/ESPRESSIONE/ECCELLENZA"
                iTemperature = (Int32)myProgEl[pIndex++].value;
                iTime = (Int32)myProgEl[pIndex++].value;
                getVMCDataFile().SelectionWarmupEspressoSet(iTemperature, iTime);
            }
            iTemperature = (Int32)myProgEl[pIndex++].value;
            iTime = (Int32)myProgEl[pIndex++].value;
            getVMCDataFile().SelectionWarmupEvHotSet(iTemperature, iTime);

            // Payment mode, decimal digits and currency each jump to their own anchor, so their
            // positions do not depend on how many advanced options were read.
            pIndex = TAGINDEX_PAYMENT_SYSTEM;
            getVMCDataFile().VMCPay.paymentMode = (eVMCPaymentMode)myProgEl[pIndex++].value;

            pIndex = TAGINDEX_NUM_CIFRE_DECIMALI;
            getVMCDataFile().VMCPay.NumCifreDecimali = (byte)myProgEl[pIndex++].value;

            pIndex = TAGINDEX_PAYMENT_CURRENCY;
            getVMCDataFile().VMCPay.CurrencySymbol = (UInt16)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.BanknoteAcceptance = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.PriceListCashExecToken = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.PriceListCashless1 = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.PriceListCashless2 = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.PriceListRFID = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.PriceListHappyHour = (byte)myProgEl[pIndex++].value;
            // The ten parallel coin values occupy ten consecutive elements.
            for (L3 = 0; L3 < 10; L3++)
            {
                getVMCDataFile().VMCPay.ParallelCoin[L3] = (UInt16)myProgEl[pIndex++].value;
            }
            getVMCDataFile().VMCPay.MDBChangeDisabled = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.MDBMaxCredit = (UInt16)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.MDBMaxChange = (UInt16)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.MDBVendingType = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.MDBTokenValue = (UInt16)myProgEl[pIndex++].value;
            // The 16 MDB acceptance pairs are interleaved, with-key then no-key, for 32 elements.
            // Entry k with-key sits at base+2k and no-key at base+2k+1.
            for (L4 = 0; L4 < 16; L4++)
            {
                getVMCDataFile().VMCPay.MDBAcceptedWithKey[L4] = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCPay.MDBAcceptedNoKey[L4] = (byte)myProgEl[pIndex++].value;
            }
            // Two elements are passed over without being read before the MDB selection offsets.
            pIndex++;
            pIndex++;
            getVMCDataFile().VMCPay.MDBOffsetSelSnack = (UInt16)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.MDBOffsetSel = (UInt16)myProgEl[pIndex++].value;

            // Four elements are passed over without being read before AlgoTubes.
            pIndex++;
            pIndex++;
            pIndex++;
            pIndex++;
            getVMCDataFile().VMCPay.AlgoTubes = (byte)myProgEl[pIndex++].value;

            // Six consecutive tube minimum values follow, one per index 0 to 5.
            for (L2 = 0; L2 < 6; L2++)
            {
                getVMCDataFile().VMCPay.TubeMin[L2] = (byte)myProgEl[pIndex++].value;
            }
            getVMCDataFile().VMCPay.CashlessRechargeDisabled = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.RFID_SL = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.OffsetCashSaleNumber = (byte)myProgEl[pIndex++].value;
            // The five EVADTS parameters are stored as Int32 in array order 0 to 4.
            getVMCDataFile().VMCPay.EVADTS_Param[0] = (Int32)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.EVADTS_Param[1] = (Int32)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.EVADTS_Param[2] = (Int32)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.EVADTS_Param[3] = (Int32)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPay.EVADTS_Param[4] = (Int32)myProgEl[pIndex++].value;

            // Each selection takes a variable number of elements. There are 7 fixed entries, then
            // optional Variflex entries (2, plus 1 on LuceZeroIH), an optional Varigrind delta,
            // NumRepJugRFID, 4 prices, NumAccensioni, 2 header entries, and then 5 entries per
            // ignition. For example, with no optional entries and 3 ignitions: 7+1+4+1+2+15 = 30
            // elements.
            pIndex = TAGINDEX_INIZIO_SELEZIONI;
            // The bound is the NumSelections value stored at the top of this method, so the
            // element at position 1 decides how many selection blocks are consumed.
            for (L2 = 0; L2 < getVMCDataFile().VMCGen.NumSelections; L2++)
            {
                getVMCDataFile().VMCSelections[L2].setSelectionType((eVMCSelectionType)myProgEl[pIndex++].value);
                getVMCDataFile().VMCSelections[L2].FlagCupSize = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCSelections[L2].FlagSpade = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCSelections[L2].FlagSpadeAfter = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCSelections[L2].FlagReleaseCupCover = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCSelections[L2].ArmDelay = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCSelections[L2].FlagCoffeeAfter = (byte)myProgEl[pIndex++].value;
                if (getVMCDataFile().isThereVariflex)
                {
                    getVMCDataFile().VMCSelections[L2].PreinfusionTime = (byte)myProgEl[pIndex++].value;
                    getVMCDataFile().VMCSelections[L2].AddEspresso = (byte)myProgEl[pIndex++].value;
                    if (getVMCDataFile().isVMCModelCode_LuceZeroIH())
                    {
                        getVMCDataFile().VMCSelections[L2].Varitherm_Temperature = (byte)myProgEl[pIndex++].value;
                    }
                }
                // The Varigrind delta needs both LuceZeroIH and VarigrindPresent. It is signed, so
                // negative adjustments survive the cast.
                if (getVMCDataFile().isVMCModelCode_LuceZeroIH() && VarigrindPresent)
                {
                    getVMCDataFile().VMCSelections[L2].Varigrind_DeltaGrinder = (sbyte)myProgEl[pIndex++].value;
                }
                getVMCDataFile().VMCSelections[L2].NumRepJugRFID = (byte)myProgEl[pIndex++].value;
                // Four prices per selection, one per price list index 0 to 3.
                for (L4 = 0; L4 < 4; L4++)
                {
                    getVMCDataFile().VMCSelections[L2].Prices[L4] = (UInt16)myProgEl[pIndex++].value;
                }
                // This selection's own ignition count is stored before the inner loop and bounds
                // how many 5-element rows are read.
                getVMCDataFile().VMCSelections[L2].NumAccensioni = (byte)myProgEl[pIndex++].value;
                pIndex++;        // Salto intestazione tabella
                pIndex++;        // Salto intestazione tabella
                for (L4 = 0; L4 < getVMCDataFile().VMCSelections[L2].NumAccensioni; L4++)
                {
                    // Each row holds device ID, description, delay, seconds column and extra
                    // parameter. Only the device ID, the delay and, when the device uses it, the
                    // extra parameter are stored.
                    byte did = (byte)myProgEl[pIndex++].value;
                    getVMCDataFile().VMCSelections[L2].DeviceID[L4] = did;
                    pIndex++; // Salto descrizione accensione
                    getVMCDataFile().VMCSelections[L2].DelayTime[L4] = (UInt16)myProgEl[pIndex++].value;
                    pIndex++; // Salto colonna secondi
                    // The extra parameter is stored only when the device has a second parameter.
                    // The cursor still advances past that column on the next line, so every row
                    // stays 5 elements wide whatever the device.
                    if (device_hasParam2(did))
                    {
                        // This read deliberately does not advance the cursor; the increment below
                        // covers this column in both branches.
                        getVMCDataFile().VMCSelections[L2].ignitionParam2[L4] = (byte)myProgEl[pIndex].value; 
                    }
                    pIndex++; // Salto colonna Extra-Param
                }
            }

            // Daylight saving has its own anchor, so it does not depend on how many elements the
            // selections took.
            pIndex = TAGINDEX_DAYLIGHT_SAVING_ON;
            getVMCDataFile().VMCAdv.DaylightSavingON = (byte)myProgEl[pIndex++].value;

            // Twenty decounters, each spanning NumDecounterItemTree elements, of which only the
            // first is read. If that count were 3, values would come from offsets 0, 3, 6 … 57.
            pIndex = TAGINDEX_DECOUNTER;
            for (L2 = 0; L2 < 20; L2++)
            {
                getVMCDataFile().VMCAdv.Decounter[L2] = (Int32)myProgEl[pIndex].value;
                pIndex += NumDecounterItemTree;
            }
            pIndex++; // Salto intestazione tabella

            // Seven days of four values each (on hour, on minute, off hour, off minute), 28
            // elements, followed directly by the two standby temperatures.
            pIndex = TAGINDEX_ORARI_ENERGYSAVINGS;
            for (L2 = 0; L2 < 7; L2++)
            {
                getVMCDataFile().VMCPwr.VMC_OnHour[L2] = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCPwr.VMC_OnMinute[L2] = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCPwr.VMC_OffHour[L2] = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCPwr.VMC_OffMinute[L2] = (byte)myProgEl[pIndex++].value;
            }
            getVMCDataFile().VMCPwr.VMC_TempE_Standby = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPwr.VMC_TempH_Standby = (byte)myProgEl[pIndex++].value;

            // Two washing times, each stored as an hour element followed by a minute element.
            pIndex = TAGINDEX_ORARI_LAVAGGI;
            getVMCDataFile().VMCPwr.Washing_1_Hour = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPwr.Washing_1_Minute = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPwr.Washing_2_Hour = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCPwr.Washing_2_Minute = (byte)myProgEl[pIndex++].value;

            // One element between DisplayDebug and AutoRestart is passed over without being read.
            pIndex = TAGINDEX_VARIE;
            getVMCDataFile().VMCxxx.DisplayDebug = (byte)myProgEl[pIndex++].value;
            pIndex++;
            getVMCDataFile().VMCxxx.AutoRestart = (byte)myProgEl[pIndex++].value;

            // The machine UID is the only field here read from valueString rather than the numeric
            // value. The type identifier is then taken from the element right after the UID
            // anchor.
            pIndex = TAGINDEX_MACHINE_UID;
            getVMCDataFile().VMCxxx.MachineUniqueStringIdentifier = myProgEl[pIndex++].valueString;
            pIndex = TAGINDEX_MACHINE_UID + 1;
            getVMCDataFile().VMCxxx.MachineTypeIdentifier = (byte)myProgEl[pIndex++].value;

            // Calibration values are laid out as NumProducts product entries, then NumValvesHot
            // hot-valve entries, then NumValvesCold cold-valve entries, all signed bytes.
            pIndex = TAGINDEX_CALIB_MOTORI;
            for (L2 = 0; L2 < getVMCDataFile().VMCGen.NumProducts; L2++)
            {
                getVMCDataFile().VMCxxx.CalibP[L2] = (sbyte)myProgEl[pIndex++].value;
            }
            for (L2 = 0; L2 < getVMCDataFile().VMCGen.NumValvesHot; L2++)
            {
                getVMCDataFile().VMCxxx.CalibVH[L2] = (sbyte)myProgEl[pIndex++].value;
            }
            for (L2 = 0; L2 < getVMCDataFile().VMCGen.NumValvesCold; L2++)
            {
                getVMCDataFile().VMCxxx.CalibVC[L2] = (sbyte)myProgEl[pIndex++].value;
            }
            // For non-soluble LuceZeroIH machines, each grinder (A then B) has one element passed
            // over, then a reference selection, an average count and a 16-bit default flow.
            if (getVMCDataFile().VMCGen.getVMCType() != eVMCType.soluble && getVMCDataFile().isVMCModelCode_LuceZeroIH())
            {
                pIndex++;
                getVMCDataFile().VMCAdv.Varigrind_SelReference_Grinder_A = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCAdv.Varigrind_NumSelAverage_A = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCxxx.Varigrind_FlowDefault_A = (UInt16)myProgEl[pIndex++].value;
                pIndex++;
                getVMCDataFile().VMCAdv.Varigrind_SelReference_Grinder_B = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCAdv.Varigrind_NumSelAverage_B = (byte)myProgEl[pIndex++].value;
                getVMCDataFile().VMCxxx.Varigrind_FlowDefault_B = (UInt16)myProgEl[pIndex++].value;
            }
            // DB1 and DB2 times come wherever the preceding conditional reads left the cursor, so
            // their positions move with machine type.
            getVMCDataFile().VMCxxx.DB1_CalibrationTime = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCxxx.DB2_CalibrationTime = (byte)myProgEl[pIndex++].value;
            if (getVMCDataFile().VMCGen.getVMCType() != eVMCType.soluble)
            {
                getVMCDataFile().VMCxxx.CalibEspressoPump = (sbyte)myProgEl[pIndex++].value;
            }
            if (getVMCDataFile().isThereVariflex)
            {
                getVMCDataFile().VMCAdv.GrinderAutoAdjustEnable = (byte)myProgEl[pIndex++].value;
            }

            // Fast dispensing and push notification mode are read from their own anchor,
            // independent of the calibration block's length.
            pIndex = TAGINDEX_FAST_DISPENSING;
            getVMCDataFile().VMCxxx.enableFastDispensing = (byte)myProgEl[pIndex++].value;
            getVMCDataFile().VMCxxx.pushNotificationMode = (byte)myProgEl[pIndex++].value;
        }

        #endregion

        #region SUB-ROUTINE
        #region EVENTI E DELEGATE

        /// <summary>
        /// All selection handling is delegated to treeViewEvent.
        /// </summary>
        private void treeViewProg_AfterSelect(object sender, TreeViewEventArgs e)
        {
            treeViewEvent();
        }

        private void treeViewEvent()
        {
            // While an operation is active, a selection change is ignored and the controls keep
            // showing the previous element.
            if (OperationActive)
            {
                return;
            }
            // The timer task is cleared before the controls are rebuilt for the new node.
            this.timerTask.setWhat(TimerTask.eTask.None);
            // Layout is suspended so that all visibility changes are applied in one pass. The
            // early return above happens before this call, so every path that suspends also
            // reaches ResumeLayout.
            SuspendLayout();
            if (this.treeViewProg.SelectedNode.Tag != null)
            {
                // The node tag holds the myProgEl index of the element; the unboxing cast expects
                // an int.
                IndexSelected = (int)this.treeViewProg.SelectedNode.Tag;

                Boolean bTemporaryShortCircuit = false;
                // Both ranges are exclusive at their bounds. A tag inside either one, for example
                // 3001 when it is below TAGINDEX_NODE_SELNAME_MAX, resets IndexSelected to 0 and
                // hides the value controls. InitProgControls still runs afterwards; a tag of
                // exactly 3000 does not fall in the second range.
                if (IndexSelected > TAGINDEX_NODE_AUDITFIELD && IndexSelected < TAGINDEX_NODE_AUDITFIELD_MAX)
                {
                    bTemporaryShortCircuit = true;
                }
                if (IndexSelected > 3000 && IndexSelected < TAGINDEX_NODE_SELNAME_MAX)
                {
                    bTemporaryShortCircuit = true;
                }
                if (bTemporaryShortCircuit)
                {
                    IndexSelected = 0;
                    paramNumeric.Visible = false;
                    panelSpareUnoEDue.Visible = false;
                    paramString.Visible = false;
                    labelUnitaMisura.Visible = false;
                }

                // SaveEnabled is false only while InitProgControls runs and is always true
                // afterwards, even if it was false before the selection.
                SaveEnabled = false;
                InitProgControls();
                SaveEnabled = true;
            }
            else
            {
                // A node without a tag has no element, so every editing control is hidden and the
                // description is cleared.
                IndexSelected = 0;
                paramNumeric.Visible = false;
                panelSpareUnoEDue.Visible = false;
                panelHHMMInizioFine.Visible = false;
                pictureBoxParamUp.Visible = false;
                pictureBoxParamDown.Visible = false;
                pictureBoxParamUp_x10.Visible = false;
                pictureBoxParamDown_x10.Visible = false;
                pictureBoxParamUp_x100.Visible = false;
                pictureBoxParamDown_x100.Visible = false;
                paramCombo.Visible = false;
                paramButton.Visible = false;
                paramString.Visible = false;
                labelParamDesc.Text = "";
                labelUnitaMisura.Visible = false;
            }
            ResumeLayout();
        }
                
        #endregion

        /// <summary>
        /// Setup controlli numerici per la gestione di interi.
        /// </summary>
        private void priv_setupComboParamNumericAsInt()
        {
            // Integer mode: no decimals and a step of 1.
            paramNumeric.DecimalPlaces = 0;
            paramNumeric.Increment = (Decimal)1;
        }

        /// <summary>
        /// Setup controlli numerici per la gestione di valori float.
        /// </summary>
        private void priv_setupComboParamNumericAsFloat()
        {
            // One decimal and a step of 0.1, used for grams, seconds and millilitres.
            paramNumeric.DecimalPlaces = 1;
            paramNumeric.Increment = (Decimal)(new Decimal(0.1));
        }

        /// <summary>
        /// The range comes from the currently selected element, so IndexSelected must already point
        /// at it. The unit picks the display: cc is integer, grams, seconds and ml use one decimal,
        /// and any other value hides the unit label and uses integer mode.
        /// </summary>
        private void priv_setupParanNumericAndShowHideUnitaMisura(eUnitaMisuraAccensione what)
        {
            paramNumeric.Maximum = myProgEl[IndexSelected].MaxVal;
            paramNumeric.Minimum = myProgEl[IndexSelected].MinVal;
            switch (what)
            {
                case eUnitaMisuraAccensione.cc:
                    labelUnitaMisura.Text = "cc";
                    labelUnitaMisura.Visible = true;
                    priv_setupComboParamNumericAsInt();
                    break;
                case eUnitaMisuraAccensione.grammi:
                    labelUnitaMisura.Text = "g";
                    labelUnitaMisura.Visible = true;
                    priv_setupComboParamNumericAsFloat();
                    break;
                case eUnitaMisuraAccensione.secondi:
                    labelUnitaMisura.Text = "sec";
                    labelUnitaMisura.Visible = true;
                    priv_setupComboParamNumericAsFloat();
                    break;
                case eUnitaMisuraAccensione.millilitri:
                    labelUnitaMisura.Text = "ml";
                    labelUnitaMisura.Visible = true;
                    priv_setupComboParamNumericAsFloat();
                    break;
                default:
                    labelUnitaMisura.Text = "";
                    labelUnitaMisura.Visible = false;
                    priv_setupComboParamNumericAsInt();
                    break;
            }
        }
        /// <summary>
        /// A negative left or a width of zero or less keeps the current value. The unit label is
        /// then placed just right of the control and centred vertically; for example, a control 20
        /// high and a label 14 high put the label 3 below the control's top.
        /// </summary>
        private void priv_setParamNumericPosAndSize(Int32 left, Int32 width)
        {
            if (left >= 0)
            {
                paramNumeric.Left = left;
            }
            if (width > 0)
            {
                paramNumeric.Width = width;
            }
            labelUnitaMisura.Left = paramNumeric.Left + paramNumeric.Width;
            labelUnitaMisura.Top = paramNumeric.Top + ((paramNumeric.Height - labelUnitaMisura.Height) / 2);
        }

        /// <summary>
        /// Imposta la descrizione dei parametri di accensione temporale
        /// </summary>
        /// <param name="selNum"></param>
        /// <param name="accensioneNum"></param>
        /// <param name="what"></param>
        /// <returns>valore numerico conversione grammi da aggiornare nel controllo paramNumeric</returns>
        private Decimal priv_setDescriptionForAccensione(Int32 selNum, Int32 accensioneNum, eParametroAccensione what)
        {
            Decimal dResult = 0;
            Decimal secTime;
            Decimal grams;
            Decimal ml;
            string strDesc;
            // The ignition's device ID gives both the product number used for gram conversion and
            // the valve number used for ml conversion.
            byte did = getVMCDataFile().VMCSelections[selNum].DeviceID[accensioneNum];
            byte prodNum = getVMCDataFile().fromDeviceIDToProdottoNum(did);
            byte valveNum = getVMCDataFile().fromDeviceIDToValveNum(did);

            // The pulse-duration parameter is read from the ignition duration; every other
            // parameter is read from param1. Both are converted to seconds first.
            if (what == eParametroAccensione.durataImpulso)
            {
                secTime = getVMCDataFile().VMCSelections[selNum].getIgnitionDuration(accensioneNum).viewAs_sec();
            }
            else
            {
                secTime = getVMCDataFile().VMCSelections[selNum].getIgnitionParam1(accensioneNum).viewAs_sec();
            }
            strDesc = TRANSLATE(eMsgProg.SelIgnDurationTime_Desc) + ": ";
            // The unit decides the returned value. Seconds returns the time as is. Grams converts
            // it through the product's conversion factor. Millilitres uses the valve speed held in
            // param1 together with the valve number. cc returns the raw stored value rather than
            // the seconds.
            switch (getVMCDataFile().determinaUnitaMisuraParametroAccensione(selNum, accensioneNum, what))
            {
                case eUnitaMisuraAccensione.secondi:
                    {
                        strDesc = strDesc + secTime.ToString("N2") + " sec";
                        dResult = secTime;
                        break;
                    }
                case eUnitaMisuraAccensione.grammi:
                    {
                        grams = getVMCDataFile().VMCGen.getConversionFactorP(prodNum).calcQuantitaInGrammiProdotta_time_sec(secTime);
                        strDesc = strDesc + grams.ToString("N2") + " g  -  " + secTime.ToString("N2") + " sec";
                        dResult = grams;
                        break;
                    }
                case eUnitaMisuraAccensione.millilitri:
                    {
                        eValveSpeed speed;
                        speed = getVMCDataFile().VMCSelections[selNum].getIgnitionParam1(accensioneNum).viewAs_valveSpeed();
                        ml = getVMCDataFile().VMCGen.getSingleConversionFactorVH(speed, valveNum).calcQuantitaInMlProdotta_time_sec(secTime);
                        strDesc = strDesc + ml.ToString("N2") + " ml  -  " + secTime.ToString("N2") + " sec";
                        dResult = ml;
                        break;
                    }
                case eUnitaMisuraAccensione.cc:
                    {
                        UInt16 cc = 0;
                        if (what == eParametroAccensione.durataImpulso)
                        {
                            cc = getVMCDataFile().VMCSelections[selNum].getIgnitionDuration(accensioneNum).viewAs_raw();
                        }
                        else
                        {
                            cc = getVMCDataFile().VMCSelections[selNum].getIgnitionParam1(accensioneNum).viewAs_raw();
                        }
                        strDesc = strDesc + cc.ToString() + " cc";
                        dResult = (Decimal)cc;
                        break;
                    }
                // For any other unit, the element's own description and value are used unchanged,
                // without the duration prefix.
                default:
                    {
                        labelParamDesc.Text = myProgEl[IndexSelected].labelDesc;
                        return myProgEl[IndexSelected].value;
                    }
            }

            labelParamDesc.Text = strDesc;
            return dResult;
        }


        /// <summary>
        /// Returns false for an espresso ignition when there is no Variflex, and for a product
        /// whose name is empty or "Not Used"; otherwise returns true.
        /// </summary>
        private bool canConversionFactorPBeSet(byte deviceID)
        {
            if (getVMCDataFile().isIgnition_Espresso(deviceID) && ! getVMCDataFile().isThereVariflex)
            {
                return false;
            }

            // verifica se all'accensione corrisponde un prodotto realmente cosi' impostato (o non e' stato lasciato default "Not Used")
            byte prodNum = getVMCDataFile().fromDeviceIDToProdottoNum(deviceID);
            string prodName = getVMCDataFile().VMCGen.ProductsName[prodNum];
            if ((prodName == "") || (prodName == "Not Used"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Imposta la descrizione del conversion factor ingredienti
        /// </summary>
        private String priv_getDescrizioneFattoreCalibrazioneP(int indexProdotto)
        {
            // recupero la descrizione del prodotto
            String prodName = getVMCDataFile().VMCGen.ProductsName[indexProdotto];

            // The decimal built from 100 with scale 1 is 10.0, so the description shows the grams
            // produced in 10.0 seconds. The product number is shown 1-based.
            decimal answer = getVMCDataFile().VMCGen.getConversionFactorP(indexProdotto).calcQuantitaInGrammiProdotta_time_sec((decimal)(new decimal(100, 0, 0, false, 1)));

            return TRANSLATE(eMsgProg.ConvFactor_Prod_Desc,
                    indexProdotto+1,
                    prodName,
                    answer.ToString("N1"));
        }

        /// <summary>
        /// Imposta la descrizione del risultato della calibrazione integrata
        /// </summary>
        private String getIntegratedCalibrationResultDesc(int indexProdotto)
        {
            String productName = getVMCDataFile().VMCGen.ProductsName[indexProdotto];

            decimal answer = getVMCDataFile().VMCGen.getConversionFactorP(indexProdotto).calcQuantitaInGrammiProdotta_time_sec((decimal)(new decimal(100, 0, 0, false, 1)));

            // Integer division: a pastille height of 12 with SelParam1 400 gives 12*1000/400 = 30.
            // A SelParam1 of 0 throws DivideByZeroException.
            int pastillesFor100milsec = getVMCStatus().Variflex_PastilleHeightLastSel * 1000 / getVMCStatus().SelParam1;

            return TRANSLATE(eMsgProg.Calibration_Integrated_Result,
                indexProdotto + 1,
                productName,
                answer.ToString("N1"),
                getVMCStatus().Variflex_PastilleHeightLastSel,
                pastillesFor100milsec);
        }

        /// <summary>
        /// Imposta la descrizione del conversion factor VH
        /// </summary>
        private String priv_getDescrizioneFattoreCalibrazioneVH(eValveSpeed speed, int indexProdotto)
        {
            // recupero la descrizione del prodotto
            string strDesc = TRANSLATE(eMsgProg.DeviceNameValveHot) + (indexProdotto + 1).ToString() + " [" + speed.ToString() + "]";

            // As with products, the quantity shown is for 10.0 seconds, here in millilitres for
            // the given valve speed. The valve number is shown 1-based.
            decimal answer = getVMCDataFile().VMCGen.getSingleConversionFactorVH(speed, indexProdotto).calcQuantitaInMlProdotta_time_sec((decimal)(new decimal(100, 0, 0, false, 1)));
            return TRANSLATE(eMsgProg.ConvFactor_ValveH_Desc,
                    strDesc,
                    answer.ToString("N1"));
        }
       
        #endregion
    }
}
