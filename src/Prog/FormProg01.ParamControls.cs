/*
 * Configures the parameter editor area of the form for the programming element at
 * myProgEl[IndexSelected], in three passes over shared form state. The first pass hides every
 * editor control, then works out the description text, unit and current value for conversion
 * factors, ignition duration and ignition param1. The second pass switches on the element's
 * whatToShow to reveal a numeric editor, combo, panel, message or action button. Some actions run
 * at once: the date/time save and the Xtra commands raise request flags on getVMCCom() and switch
 * timerTask. Tree-node tags then override the selection-name and audit-field views, and a final
 * block places the action button.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace galneTra.Prog
{
    public partial class FormProg01 : FormWithReturnCode
    {
        /// <summary>
        /// Must run after IndexSelected points at a valid myProgEl entry and a tree node is
        /// selected. It reads only the element and the data file, except for the action cases,
        /// which write request flags, OperationActive and, for Varigrind, the stored rotation
        /// values.
        /// </summary>
        private void InitProgControls()
        {
            // Holds the selected tree node's Tag as an int. It is read in the combo case to skip
            // normal combo filling, and read again near the end to build the selection-name and
            // audit-field views.
            int SelNameIndex = 0;

            // Every editor control is hidden first, so each call starts from a blank layout and
            // later code only turns on what the current element needs.
            labelUnitaMisura.Visible = false;
            panelSpareUnoEDue.Visible = false;
            panelHHMMInizioFine.Visible = false;
            paramCombo.Visible = false;
            paramNumeric.Visible = false;
            pictureBoxParamUp.Visible = false;
            pictureBoxParamDown.Visible = false;
            pictureBoxParamUp_x10.Visible = false;
            pictureBoxParamDown_x10.Visible = false;
            pictureBoxParamUp_x100.Visible = false;
            pictureBoxParamDown_x100.Visible = false;
            paramButton.Visible = false;
            // Enabled is reset here because the FreeVend presel and MDB tube status cases disable
            // the button. Without this reset the button would stay disabled for every element
            // shown after them.
            paramButton.Enabled = true;
            paramString.Visible = false;

            // The range includes the start index and excludes the end index. Elements in it are
            // product conversion factors, and their device ID is carried as text in additional
            // param 1.
            if (IndexSelected >= TAGINDEX_FCONVP_START && IndexSelected < TAGINDEX_FCONVP_END)
            {
                int arrayIndex = myProgEl[IndexSelected].ArrayIndex;
                string prodName = getVMCDataFile().VMCGen.ProductsName[arrayIndex];
                // int.Parse throws on text that is not numeric. The unchecked cast to byte keeps
                // only the low 8 bits of the parsed number.
                byte devID = (byte)int.Parse(myProgEl[IndexSelected].getAdditionalParam1());

                // When the factor cannot be set, only an explanatory text is shown and the
                // element's value is left untouched. The numeric editor is hidden for the same
                // condition in the second pass.
                if (canConversionFactorPBeSet(devID) == false)
                {
                    if (getVMCDataFile().isIgnition_Espresso(devID))
                        labelParamDesc.Text = "You can't set calibration factor for " + prodName + " because this machine does not has Variflex";
                    else
                        labelParamDesc.Text = "You can't set calibration factor for this product because it's not used";
                }
                else
                {
                    // The unit is set up after the description and before the value, so the editor
                    // shows grams when the value is written.
                    labelParamDesc.Text = priv_getDescrizioneFattoreCalibrazioneP(arrayIndex);

                 priv_setupParanNumericAndShowHideUnitaMisura(eUnitaMisuraAccensione.grammi);

                    // The decimal constructor with low word 100 and scale 1 yields 10.0. The shown
                    // value is therefore the factor's calcQuantitaInGrammiProdotta_time_sec result
                    // for 10.0, not a stored raw number.
                    myProgEl[IndexSelected].value = (decimal)(getVMCDataFile().VMCGen.getConversionFactorP(arrayIndex).calcQuantitaInGrammiProdotta_time_sec(new decimal(100, 0, 0, false, 1)));
                }
            }
            else
                if (IndexSelected >= TAGINDEX_FCONVVH_START && IndexSelected < TAGINDEX_FCONVVH_END)
            {
                // The title node of this range sets neither description nor value. It goes
                // straight to the whatToShow switch.
                if (myProgEl[IndexSelected].ParamKey != "VMCGen_ConvFactor_ValveH_titolo")
                {
                    int arrayIndex = myProgEl[IndexSelected].ArrayIndex;
                    // Additional param 1 carries the valve speed as an integer, cast directly to
                    // eValveSpeed. Together with arrayIndex it picks one factor of the VH table.
                    eValveSpeed vs = (eValveSpeed)int.Parse(myProgEl[IndexSelected].getAdditionalParam1());

                    labelParamDesc.Text = priv_getDescrizioneFattoreCalibrazioneVH(vs, arrayIndex);

                    priv_setupParanNumericAndShowHideUnitaMisura(eUnitaMisuraAccensione.millilitri);
                    // The integer numeric setup comes after the millilitre unit setup, which is
                    // the reverse of the param1 espresso branch.
                    priv_setupComboParamNumericAsInt();

                    // The same 10.0 argument as for product factors is used, so the value is the
                    // result of calcQuantitaInMlProdotta_time_sec for 10.0.
                    myProgEl[IndexSelected].value = (decimal)(getVMCDataFile().VMCGen.getSingleConversionFactorVH(vs, arrayIndex).calcQuantitaInMlProdotta_time_sec(new decimal(100, 0, 0, false, 1)));

                    // Debug trace of the factor's internal millilitre-per-10 value, for comparison
                    // with the computed display value.
                    Globals.DEBUGMSG("VH" + arrayIndex.ToString() + ": speed=" + vs.ToString() + ", f=" + getVMCDataFile().VMCGen.getSingleConversionFactorVH(vs, arrayIndex).internal_get_ml_sec_per_10());
                }
            }
            else
                    if (myProgEl[IndexSelected].ParamKey == "VMCSelections_DurationTime")
            {
                // SelNum is 1-based, so it is turned into a 0-based index into VMCSelections.
                // ArrayIndex selects the ignition inside that selection.
                int selIndex = myProgEl[IndexSelected].SelNum - 1;
                int accIndex = myProgEl[IndexSelected].ArrayIndex;
                // The unit depends on the selection and ignition, so it is asked from the data
                // file rather than fixed.
                eUnitaMisuraAccensione umi = getVMCDataFile().determinaUnitaMisuraParametroAccensione(selIndex, accIndex, eParametroAccensione.duration);
                priv_setupParanNumericAndShowHideUnitaMisura(umi);

                // The helper returns the value to edit. The numeric editor is filled from it right
                // after, so the editor and element agree.
                myProgEl[IndexSelected].value = priv_setDescriptionForAccensione(selIndex, accIndex, eParametroAccensione.duration);
                priv_numericUpDown_setValue(paramNumeric, myProgEl[IndexSelected].value);
            }
            else
                        if (myProgEl[IndexSelected].ParamKey == "VMCSelections_SelParam1")
            {
                int selIndex = myProgEl[IndexSelected].SelNum - 1;
                int accIndex = myProgEl[IndexSelected].ArrayIndex;
                // The device fitted to this ignition decides whether param1 is shown with a unit
                // (espresso) or as a raw integer.
                byte devID = getVMCDataFile().VMCSelections[selIndex].DeviceID[accIndex];

                if (getVMCDataFile().isIgnition_Espresso(devID))
                {
                    eUnitaMisuraAccensione umi = getVMCDataFile().determinaUnitaMisuraParametroAccensione(selIndex, accIndex, eParametroAccensione.param1);
                    priv_setupParanNumericAndShowHideUnitaMisura(umi);

                    myProgEl[IndexSelected].value = priv_setDescriptionForAccensione(selIndex, accIndex, eParametroAccensione.param1);
                    // The description left in labelParamDesc after the helper call is cached into
                    // the element's labelDesc.
                    myProgEl[IndexSelected].labelDesc = labelParamDesc.Text;
                    priv_numericUpDown_setValue(paramNumeric, myProgEl[IndexSelected].value);
                }
                else
                {
                    priv_setupComboParamNumericAsInt();
                    labelParamDesc.Text = myProgEl[IndexSelected].labelDesc;

                    // Non-espresso devices show param1 unconverted, through viewAs_raw.
                    myProgEl[IndexSelected].value = getVMCDataFile().VMCSelections[selIndex].getIgnitionParam1(accIndex).viewAs_raw();

                    priv_numericUpDown_setValue(paramNumeric, myProgEl[IndexSelected].value);
                }
            }
            else
            {
                // Every other element edits an integer and shows its own stored description.
                priv_setupComboParamNumericAsInt();

                labelParamDesc.Text = myProgEl[IndexSelected].labelDesc;
            }

            // Second pass: whatToShow decides which editor is revealed. The description and value
            // prepared above are already in place.
            ProgEl.eShow show = myProgEl[IndexSelected].whatToShow;
                switch (show)
                {
                    case ProgEl.eShow.numericUpDown:
                        paramNumeric.Visible = true;
                        pictureBoxParamUp.Visible = true;
                        pictureBoxParamDown.Visible = true;
                        pictureBoxParamUp_x10.Visible = true;
                        pictureBoxParamDown_x10.Visible = true;
                        pictureBoxParamUp_x100.Visible = true;
                        pictureBoxParamDown_x100.Visible = true;
                        // Read-only and the element's range are applied before the value is
                        // written, because NumericUpDown does not accept a Value outside
                        // Minimum..Maximum.
                        paramNumeric.ReadOnly = myProgEl[IndexSelected].readOnly;
                        paramNumeric.Maximum = myProgEl[IndexSelected].MaxVal;
                        paramNumeric.Minimum = myProgEl[IndexSelected].MinVal;
                        priv_setParamNumericPosAndSize(70, 360);

                        priv_numericUpDown_setValue(paramNumeric, myProgEl[IndexSelected].value);

                        // The button widths and left positions set in these cases are replaced by
                        // the final placement block whenever the button is visible. Only the text
                        // and visibility chosen here last.
                        switch (myProgEl[IndexSelected].ParamKey)
                        {
                            case "VMCGen_ConvFactor_Prod":
                                byte devID = (byte)int.Parse(myProgEl[IndexSelected].getAdditionalParam1());
                                // Repeats the first-pass check. A product whose factor cannot be
                                // set shows only its explanatory text, with no editor and no OK
                                // button.
                                if (canConversionFactorPBeSet(devID) == false)
                                {
                                    paramButton.Visible = false;
                                    paramNumeric.Visible = false;
                                }
                                else
                                {
                                    paramButton.Width = 300;
                                    paramButton.Left = paramNumeric.Left + paramNumeric.Width + 100;
                                    paramButton.Text = "OK";
                                    paramButton.Visible = true;
                                }
                                break;
                            case "VMCGen_ConvFactor_ValveH":
                                paramButton.Width = 300;
                                paramButton.Left = paramNumeric.Left + paramNumeric.Width + 100;
                                paramButton.Text = "OK";
                                paramButton.Visible = true;
                                break;
                            case "VMCSelections_AddAccensione":
                                paramButton.Visible = true;
                                paramButton.Width = 300;
                                paramButton.Left = paramNumeric.Left + paramNumeric.Width + 100;
                                paramButton.Text = "ADD";
                                break;
                            case "VMCSelections_RemoveAccensione":
                                paramButton.Visible = true;
                                paramButton.Width = 300;
                                paramButton.Left = paramNumeric.Left + paramNumeric.Width + 100;
                                paramButton.Text = "REMOVE";
                                break;
                            case "VMCSelections_DurationTime":
                                paramButton.Visible = true;
                                paramButton.Width = 300;
                                paramButton.Left = paramNumeric.Left + paramNumeric.Width + 100;
                                // Duration editing offers a combined test / free-vend button next
                                // to the value.
                                paramButton.Text = TRANSLATE(eMsgProg.Test) + " / FREEVEND";
                                break;
                            case "VMCSelections_SelParam1":
                                byte selNum = myProgEl[IndexSelected].SelNum;
                                byte accNum = myProgEl[IndexSelected].ArrayIndex;
                                // Param1 gets the test button only for espresso devices, matching
                                // the unit-based editing chosen in the first pass.
                                if (getVMCDataFile().isIgnition_Espresso(getVMCDataFile().VMCSelections[selNum - 1].DeviceID[accNum]))
                                {
                                    paramButton.Visible = true;
                                    paramButton.Width = 300;
                                    paramButton.Left = paramNumeric.Left + paramNumeric.Width + 100;
                                    paramButton.Text = TRANSLATE(eMsgProg.Test) + " / FREEVEND";
                                }
                                break;
                            // The two warmup keys only get a visible Test button. Its position
                            // comes entirely from the final placement block.
                            case "VMCAdv_SelEspressoWarmupDuration":
                            case "VMCAdv_SelEvHotWarmupTest":
                                paramButton.Visible = true;
                                paramButton.Text = TRANSLATE(eMsgProg.Test);
                                break;
                        }
                        break;
                    case ProgEl.eShow.combo:
                        // A null Tag skips combo filling entirely, but the key-specific switch
                        // below still runs.
                        if (treeViewProg.SelectedNode.Tag != null)
                        {
                            SelNameIndex = (int)treeViewProg.SelectedNode.Tag;
                            // Tags strictly between 3000 and TAGINDEX_NODE_SELNAME_MAX are
                            // selection-name nodes, and tags strictly inside the audit range are
                            // audit fields. Both are built after this switch, so the empty
                            // branches deliberately leave the combo alone.
                            if (SelNameIndex > 3000 && SelNameIndex < TAGINDEX_NODE_SELNAME_MAX) 
                            {
                            }
                            else
                                if (SelNameIndex > TAGINDEX_NODE_AUDITFIELD && SelNameIndex < TAGINDEX_NODE_AUDITFIELD_MAX)
                            {
                            }
                            else
                            {
                                paramCombo.Top = defaultParamComboTop;
                                paramCombo.Left = defaultParamComboLeft;
                                paramCombo.Visible = true;
                                paramCombo.Enabled = !myProgEl[IndexSelected].readOnly;

                                // The list is rebuilt on each call. After Clear the combo has no
                                // selection, so it stays unselected if no ComboValues entry equals
                                // the value.
                                paramCombo.Items.Clear();
                                for (int i = 0; i < myProgEl[IndexSelected].ComboLabels.Length; i++)
                                {
                                    paramCombo.Items.Add(myProgEl[IndexSelected].ComboLabels[i]);

                                    // ComboValues is indexed in step with ComboLabels. If several
                                    // entries equal the value, the last one ends up selected.
                                    if (myProgEl[IndexSelected].value == myProgEl[IndexSelected].ComboValues[i])
                                    {
                                        paramCombo.SelectedIndex = i;
                                    }
                                }
                            }
                        }

                        switch (myProgEl[IndexSelected].ParamKey)
                        {
                            case "VMCSelections_SelType":
                                // SelNum is clamped to the number of selections and then made
                                // 0-based. For example, SelNum 5 with 3 selections becomes 3 and
                                // then index 2, while 0 stays 0.
                                int selNum = myProgEl[IndexSelected].SelNum;
                                if (selNum > getVMCDataFile().VMCSelections.Length)
                                {
                                    selNum = getVMCDataFile().VMCSelections.Length;
                                }
                                if (selNum > 0)
                                {
                                    selNum--;
                                }
                                eVMCSelectionType selType = getVMCDataFile().VMCSelections[selNum].getSelectionType();
                                // Presel, freevend and washing selections keep the plain combo,
                                // without the spare panel.
                                if (selType == eVMCSelectionType.presel || selType == eVMCSelectionType.freevend ||
                                    selType == eVMCSelectionType.washing)
                                    break;
                                priv_movePanelToBottomPage(panelSpareUnoEDue);

                                // The combo is moved to sit 10 pixels above the panel,
                                // left-aligned with it, after the panel has been moved to the
                                // bottom of the page.
                                paramCombo.Top = panelSpareUnoEDue.Top - 10 - paramCombo.Height;
                                paramCombo.Left = panelSpareUnoEDue.Left;

                                panelSpareUnoEDue.Visible = true;

                                labelPrezzoSpare1.Text = labelPrezzoSpare2.Text = TRANSLATE(eMsgProg.SelPrice);

                                numericSpare1.Value = getVMCDataFile().VMCSelections[selNum].SelSpare1;
                                // Price slots 4 and 5 belong to spare 1 and spare 2 respectively.
                                numericPrezzoSpare1.Value = getVMCDataFile().VMCSelections[selNum].Prices[4];
                                numericSpare2.Value = getVMCDataFile().VMCSelections[selNum].SelSpare2;
                                numericPrezzoSpare2.Value = getVMCDataFile().VMCSelections[selNum].Prices[5];

                                // Called only after the panel fields are filled, so the
                                // type-change handler sees the loaded spare values.
                                priv_onSelectionTypeChanged();
                                break;
                            case "VMCAdv_LanguageCode":
                                // Same tag ranges as the combo filling check. Only a plain
                                // language node gets the Refresh button beside the combo.
                                if ((SelNameIndex > 3000 && SelNameIndex < TAGINDEX_NODE_SELNAME_MAX) == false &&
                                    (SelNameIndex > TAGINDEX_NODE_AUDITFIELD && SelNameIndex < TAGINDEX_NODE_AUDITFIELD_MAX) == false)
                                {
                                    paramButton.Text = "Refresh";
                                    paramButton.Width = 300;
                                    paramButton.Top = paramCombo.Top;
                                    paramButton.Left = paramCombo.Right + 30;
                                    paramButton.Visible = true;

                                }
                                break;
                            case "VMCSelections_DeviceID":
                                // The device ID combo also shows the up and down arrows.
                                pictureBoxParamUp.Visible = true;
                                pictureBoxParamDown.Visible = true;
                                break;
                        }

                        break;
                    case ProgEl.eShow.none:
                        switch (myProgEl[IndexSelected].ParamKey)
                        {
                            case "HappyHour_fascia0":
                            case "HappyHour_fascia1":
                            case "HappyHour_fascia2":

                                // ArrayIndex picks which happy-hour band's start and end times
                                // come from the VMCPwr arrays.
                                int h = myProgEl[IndexSelected].ArrayIndex;

                                numericHHStart.Value = getVMCDataFile().VMCPwr.Happy_OnHour[h];
                                numericMMStart.Value = getVMCDataFile().VMCPwr.Happy_OnMinute[h];

                                numericHHEnd.Value = getVMCDataFile().VMCPwr.Happy_OffHour[h];
                                numericMMEnd.Value = getVMCDataFile().VMCPwr.Happy_OffMinute[h];


                                priv_movePanelToBottomPage(panelHHMMInizioFine);

                                panelHHMMInizioFine.Visible = true;
                                break;
                        }
                        break;
                    case ProgEl.eShow.message:
                        paramString.Visible = true;
                        // Any exception while reading valueString is shown as the text "x" rather
                        // than propagated.
                        try
                        {
                            paramString.Text = myProgEl[IndexSelected].valueString;
                        }
                        catch (Exception)
                        {
                            paramString.Text = "x";
                        }
                        break;
                    case ProgEl.eShow.action:
                        // OperationActive is raised for every action. Each case except a
                        // successful DateTime_Save lowers it again, and an action key with no case
                        // leaves it raised.
                        OperationActive = true;
                        paramNumeric.Maximum = myProgEl[IndexSelected].MaxVal;
                        paramNumeric.Minimum = myProgEl[IndexSelected].MinVal;

                        switch (myProgEl[IndexSelected].ParamKey)
                        {
                            case "DateTime_Save":
                                labelParamDesc.Text = TRANSLATE(eMsgProg.DateTimeSave_Desc);
                                try
                                {
                                    // The date is built from the six elements before this one,
                                    // with the element at IndexSelected-1 unused. The year element
                                    // is an offset from 2000, so a value of n gives year 2000+n.
                                    // An impossible date makes the DateTime constructor throw,
                                    // which is caught below.
                                    DateTime nuovaA = new DateTime((int)myProgEl[IndexSelected - 7].value + 2000, (int)myProgEl[IndexSelected - 6].value, (int)myProgEl[IndexSelected - 5].value,
                                        (int)myProgEl[IndexSelected - 4].value, (int)myProgEl[IndexSelected - 3].value, (int)myProgEl[IndexSelected - 2].value);

                                    // The result of setting the system date is kept in the status
                                    // as LastSetDateFlag.
                                    getVMCStatus().LastSetDateFlag = DateChange.SetmyWinCeDate(nuovaA);
                                }
                                catch (Exception)
                                {
                                    labelParamDesc.Text = TRANSLATE(eMsgProg.DateTimeError1); OperationActive = false;
                                    // On error the method returns early, skipping the tree-node
                                    // pass and the final button placement.
                                    return;
                                }
                                // OperationActive stays raised here. The request flag for the
                                // controller is set and the timer task is switched to DateTime.
                                getVMCCom().RequestSetDateTime = 1;
                                Refresh();
                                timerTask.setWhat(TimerTask.eTask.DateTime);
                                break;
                            case "FreeVend":
                            case "FreeVend_AccLess":
                                paramButton.Visible = true;
                                paramButton.Width = 300;
                                paramButton.Left = 70;
                                paramButton.Text = TRANSLATE(eMsgProg.Start);
                                // Free vend cannot be started on a presel selection, so the Start
                                // button is shown disabled.
                                if (getVMCDataFile().VMCSelections[myProgEl[IndexSelected].SelNum - 1].getSelectionType() == eVMCSelectionType.presel)
                                {
                                    paramButton.Enabled = false;
                                }
                                OperationActive = false;
                                break;
                            case "FreeVendStartEvent":
                                paramNumeric.Visible = true;
                                paramNumeric.ReadOnly = false;
                                paramButton.Visible = true;
                                priv_setParamNumericPosAndSize(300, 300);
                                paramButton.Width = 200;
                                paramButton.Left = 800;
                                paramButton.Text = TRANSLATE(eMsgProg.Start);

                                priv_numericUpDown_setValue(paramNumeric, myProgEl[IndexSelected].value);

                                OperationActive = false;
                                break;
                            case "DeviceTest":
                                paramNumeric.Visible = true;
                                paramNumeric.ReadOnly = false;
                                paramButton.Visible = true;
                                priv_setParamNumericPosAndSize(300, 300);
                                paramButton.Width = 200;
                                paramButton.Left = 800;
                                paramButton.Text = TRANSLATE(eMsgProg.Test);
                                // An ArrayIndex at or beyond the number of devices leaves only the
                                // Test button, with no numeric editor.
                                if (myProgEl[IndexSelected].ArrayIndex >= getVMCDataFile().getNumDevices())
                                    paramNumeric.Visible = false;

                                priv_numericUpDown_setValue(paramNumeric, myProgEl[IndexSelected].value);

                                OperationActive = false;
                                break;
                            case "Washing":
                                paramButton.Visible = true;
                                paramButton.Width = 200;
                                paramButton.Left = 70;
                                paramButton.Text = TRANSLATE(eMsgProg.Start);
                                OperationActive = false;
                                break;
                            case "LavaggioSanitario":
                                paramNumeric.Visible = true;
                                paramNumeric.ReadOnly = false;
                                paramButton.Visible = true;
                                priv_setParamNumericPosAndSize(300, 300);
                                paramButton.Width = 200;
                                paramButton.Left = 800;
                                paramButton.Text = TRANSLATE(eMsgProg.Start);

                                priv_numericUpDown_setValue(paramNumeric, myProgEl[IndexSelected].value);

                                OperationActive = false;
                                break;
                            case "Printer_Test":
                            case "Printer_DataAudit":
                            case "Printer_ErrorLog":
                            case "Printer_Barcode":
                                paramButton.Visible = true;
                                paramButton.Width = 200;
                                paramButton.Left = 140;
                                paramButton.Text = TRANSLATE(eMsgProg.PrinterStartPrint);
                                OperationActive = false;
                                break;
                            case "DecounterReset":
                                paramButton.Visible = true;
                                paramButton.Width = 200;
                                paramButton.Left = 400;
                                paramButton.Text = TRANSLATE(eMsgProg.Reset);
                                OperationActive = false;
                                break;
                            case "DA_PartialReset":
                            case "DA_FullReset":
                            case "EventLog_Reset":
                            case "LogLavaggi_Reset":
                                paramButton.Visible = true;
                                paramButton.Width = 200;
                                paramButton.Left = 400;
                                paramButton.Text = TRANSLATE(eMsgProg.Reset);
                                OperationActive = false;
                                break;
                            case "DA_ClearFC":
                                paramButton.Visible = true;
                                paramButton.Width = 200;
                                paramButton.Left = 400;
                                paramButton.Text = TRANSLATE(eMsgProg.Reset);
                                OperationActive = false;
                                break;
                            case "VMCPay_MDBCoinEject":
                                paramNumeric.Visible = true;
                                paramButton.Visible = true;
                                priv_setParamNumericPosAndSize(400, 200);
                                paramButton.Width = 120;
                                paramButton.Left = 600;
                                paramButton.Text = TRANSLATE(eMsgProg.Eject);

                                priv_numericUpDown_setValue(paramNumeric, myProgEl[IndexSelected].value);
                                OperationActive = false;
                                break;
                            case "VMCPay_MDBTubesStatus":
                                paramButton.Enabled = false;
                                // The button is only disabled here, not shown. The description
                                // shows the current tube status, and the timer task fetches it
                                // again.
                                labelParamDesc.Text = Get_MDB_TubesStatusString();
                                timerTask.setWhat(TimerTask.eTask.fetchMDBTubeStatus);
                                OperationActive = false;
                                break;
                            case "VMCPay_MassSetPrice":
                                pictureBoxParamUp.Visible = true;
                                pictureBoxParamDown.Visible = true;
                                pictureBoxParamUp_x10.Visible = true;
                                pictureBoxParamDown_x10.Visible = true;
                                pictureBoxParamUp_x100.Visible = true;
                                pictureBoxParamDown_x100.Visible = true;
                                paramNumeric.Visible = true;
                                paramButton.Visible = true;
                                priv_setParamNumericPosAndSize(300, 200);
                                paramButton.Width = 120;
                                paramButton.Left = 600;
                                paramButton.Text = "Set";

                                priv_numericUpDown_setValue(paramNumeric, myProgEl[IndexSelected].value);
                                OperationActive = false;
                                break;
                            case "ShowVersionInfo":
                                OperationActive = false;
                                break;
                            case "GrinderCalibration":
                                paramNumeric.Visible = true;
                                paramNumeric.ReadOnly = false;
                                paramButton.Visible = true;
                                priv_setParamNumericPosAndSize(300, 300);
                                paramButton.Width = 200;
                                paramButton.Left = 800;
                                paramButton.Text = TRANSLATE(eMsgProg.Test);

                                // The editor starts from a fixed value that is not read from the
                                // element: 60 when EspressoGroupType is 3, otherwise 40.
                                decimal val = getVMCDataFile().VMCAdv.EspressoGroupType == 3 ? 60 : 40;

                                priv_numericUpDown_setValue(paramNumeric, val);

                                OperationActive = false;
                                break;
                            case "VMCAdv_Descaling":
                                paramButton.Visible = true;
                                paramButton.Text = TRANSLATE(eMsgProg.Start);
                                OperationActive = false;
                                break;
                            case "VMCxxx_Varigrind_Rotation_Grinder":
                                paramNumeric.Visible = true;
                                paramNumeric.ReadOnly = false;
                                paramButton.Visible = true;
                                priv_setParamNumericPosAndSize(300, 300);
                                paramButton.Width = 200;
                                paramButton.Left = 800;
                                paramButton.Text = TRANSLATE(eMsgProg.Start);

                                // ArrayIndex 0 edits grinder A and any other index edits grinder
                                // B.
                                if (myProgEl[IndexSelected].ArrayIndex == 0)
                                {
                                    // A stored rotation of 0 is replaced by 300 in the data file
                                    // itself, not just in the editor.
                                    if (getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_A == 0)
                                        getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_A = 300;

                                    priv_numericUpDown_setValue(paramNumeric, getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_A);
                                }
                                else
                                {
                                    if (getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_B == 0)
                                        getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_B = 300;

                                    priv_numericUpDown_setValue(paramNumeric, getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_B);
                                }
                                OperationActive = false;
                                break;
                            case "ModemTest":
                                paramButton.Visible = true;
                                paramButton.Width = 200;
                                paramButton.Left = 400;
                                paramButton.Text = TRANSLATE(eMsgProg.Start);
                                OperationActive = false;
                                break;
                            case "Xtra_EnterProg":
                                // Entering Xtra programming sends command type 11 with the
                                // element's value as parameter. RequestCPUGett flags the request,
                                // and the timer task follows the Xtra menu.
                                getVMCCom().CommandCPUGettType = 11;
                                getVMCCom().CommandCPUGettParam = (ushort)myProgEl[IndexSelected].value;
                                getVMCCom().RequestCPUGett = 1;
                                timerTask.setWhat(TimerTask.eTask.XtraMenuProgramming);
                                OperationActive = false;
                                break;
                            case "Xtra_ExitProg":
                                // Leaving uses the same command type with parameter 3 and stops
                                // the timer task.
                                getVMCCom().CommandCPUGettType = 11;
                                getVMCCom().CommandCPUGettParam = 3;
                                getVMCCom().RequestCPUGett = 1;
                                timerTask.setWhat(TimerTask.eTask.None);
                                OperationActive = false;
                                break;
                        }
                        break;
                }
            // Third pass: tag-based nodes override whatever the second pass showed.
            if (treeViewProg.SelectedNode.Tag != null)
            {
                SelNameIndex = (int)treeViewProg.SelectedNode.Tag;
                if (SelNameIndex > 3000 && SelNameIndex < TAGINDEX_NODE_SELNAME_MAX)
                {
                    paramNumeric.Visible = false;
                    labelParamDesc.Visible = true;
                    labelParamDesc.Text = "Choose drink name and press button (7) for change";

                    // Finds which selection-start tag matches. Position i maps to selection number
                    // i+1.
                    for (int i = 0; i < TAGINDEX_INIZIO_SELEZIONE.Length; i++)
                    {
                        if (SelNameIndex == TAGINDEX_INIZIO_SELEZIONE[i])
                        {
                            string curname;
                            curname = getVMCDataFile().GetSelectionDisplayName((byte)(i + 1));

                            paramCombo.Visible = true;
                            paramCombo.Items.Clear();
                            int cIndex = 0;
                            // Translated selection names are listed until the first empty result.
                            // The entry equal to the selection's current display name is
                            // preselected.
                            while (true)
                            {
                                string s = TRANSLATE_SELECTION(cIndex);
                                if (s == string.Empty)
                                    break;
                                paramCombo.Items.Add(s);
                                if (curname == s)
                                {
                                    paramCombo.SelectedIndex = cIndex;
                                }
                                cIndex++;
                            }
                            // The Change button appears only when at least one name was listed.
                            if (paramCombo.Items.Count > 0)
                            {
                                paramButton.Text = "Change";
                                paramButton.Top = paramCombo.Top;
                                paramButton.Left = paramCombo.Right + 30;
                                paramButton.Visible = true;
                            }

                            break;
                        }
                    }
                }
                else
                    if (SelNameIndex > TAGINDEX_NODE_AUDITFIELD && SelNameIndex < TAGINDEX_NODE_AUDITFIELD_MAX)
                {
                    paramNumeric.Visible = false;
                    // The audit field index is the tag's offset past the audit base. For example,
                    // a tag 5 above TAGINDEX_NODE_AUDITFIELD shows the eMsgAudit text with value
                    // 5.
                    int auditFieldIndex = SelNameIndex - TAGINDEX_NODE_AUDITFIELD;

                    labelParamDesc.Visible = true;
                    labelParamDesc.Text = TRANSLATE((eMsgAudit)auditFieldIndex);
                }
            }
            // Final placement, applied to every visible button. It overrides earlier widths and
            // positions, giving the button the numeric editor's width.
            if (paramButton.Visible)
            {
                int buttonSpace = 30;
                paramButton.Width = paramNumeric.Width;
                if (paramNumeric.Visible)
                {
                    paramButton.Top = paramNumeric.Top;
                    // With a visible unit label the button goes 15 pixels right of the label,
                    // otherwise 30 pixels right of the numeric editor.
                    if (labelUnitaMisura.Visible)
                        paramButton.Left = labelUnitaMisura.Right + 15;
                    else
                        paramButton.Left = paramNumeric.Right + buttonSpace;
                }
                else
                    if (paramCombo.Visible)
                    {
                        paramButton.Top = paramCombo.Top;
                        paramButton.Left = paramCombo.Right + buttonSpace;
                    }
                    else
                    {
                        // With no editor visible, the button keeps the numeric editor's Top and is
                        // centred horizontally. For example, a screen width of 800 with an editor
                        // width of 200 gives Left (800-200)/2 = 300.
                        paramButton.Top = paramNumeric.Top;
                        paramButton.Left = (VMCConfig.getScreenW() - paramNumeric.Width) / 2;
                    }
            }
        }
    }
}
