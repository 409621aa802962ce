/*
 * Handles the editor events of the programming form. The numeric box, combo, text box, arrow
 * picture boxes and buttons carry the edited value of the selected tree element,
 * myProgEl[IndexSelected], into the configuration object returned by getVMCDataFile. Most handlers
 * first check readOnly and SaveEnabled, then switch on the element's ParamKey to write the
 * matching field, converting grams or millilitres into dsec send times through conversion factors.
 * Changing the ignition count rebuilds the whole tree behind a please-wait window, and a new
 * DeviceID relabels the two parameter elements that follow it. Here save is called only from
 * buttonSave_Click and btnPCRestart_Click, while the varigrind branch writes the audit counter
 * file at once.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;



namespace galneTra.Prog
{
    public partial class FormProg01 : FormWithReturnCode
    {
        /////////////////////////
        private void paramNumeric_ValueChanged(object sender, EventArgs e)
        {
            if ( myProgEl [ IndexSelected ].readOnly ) { // se è read-only, metto il valore salvato
                // Pushing the stored value back undoes any edit, and the early return keeps the
                // data file unchanged.
                priv_numericUpDown_setValue(paramNumeric, myProgEl [ IndexSelected ].value);
                return;
            }
            else { //... altrimenti leggo dall'oggetto
                // When SaveEnabled is false the element's value keeps its old content, yet the
                // switch below still runs and writes that older value into the data file.
                if ( SaveEnabled ) {
                    myProgEl [ IndexSelected ].value = paramNumeric.Value;
                }
            }

            switch ( myProgEl [ IndexSelected ].ParamKey )
            {
                case "VMCSelections_DurationTime":
                    {
                        // SelNum is one-based, so index is the zero-based selection, and
                        // ArrayIndex picks the ignition inside it. The unit found for this
                        // ignition's duration decides how the entered number becomes a
                        // SelDuration.
                        int index = myProgEl[IndexSelected].SelNum-1;
                        int nAccensione = myProgEl [ IndexSelected ].ArrayIndex;
                        byte DeviceID = getVMCDataFile().VMCSelections[index].DeviceID[nAccensione];
                        byte numProdotto = getVMCDataFile().fromDeviceIDToProdottoNum(DeviceID);
                        byte numValvola = getVMCDataFile().fromDeviceIDToValveNum(DeviceID);

                        eUnitaMisuraAccensione umAccensione = getVMCDataFile().determinaUnitaMisuraParametroAccensione(index, nAccensione, eParametroAccensione.duration);

                        switch (umAccensione)
                        {
                            case eUnitaMisuraAccensione.cc:
                                {
                                    // For cc the entered number is truncated to ushort and becomes
                                    // the new duration directly.
                                    VMCdataFile.SelDuration newDuration = new VMCdataFile.SelDuration((ushort)myProgEl [ IndexSelected ].value);
                                    getVMCDataFile().VMCSelections[index].internal_setIgnitionDuration(nAccensione, newDuration);
                                    break;
                                }
                            case eUnitaMisuraAccensione.secondi:
                                {
                                    // For seconds a fresh SelDuration is filled through setTimeSec
                                    // and replaces the stored duration.
                                    VMCdataFile.SelDuration newDuration = new VMCdataFile.SelDuration();
                                    newDuration.setTimeSec(myProgEl[IndexSelected].value);
                                    getVMCDataFile().VMCSelections[index].internal_setIgnitionDuration(nAccensione, newDuration);
                                    break;
                                }
                            case eUnitaMisuraAccensione.grammi:
                                {
                                    // For grams the stored duration is read as a send time in
                                    // dsec. The grams it yields now are computed with the
                                    // product's ConvFactorP so the request can be compared against
                                    // them.
                                    VMCdataFile.SelDuration duration = getVMCDataFile().VMCSelections[index].getIgnitionDuration(nAccensione);
                                    ushort sendTime = duration.viewAs_dsec();

                                    VMCdataFile.ConvFactorP cf = getVMCDataFile().VMCGen.getConversionFactorP(numProdotto);
                                    decimal grInSendTime = cf.calcQuantitaInGrammiProdotta_time_dsec(sendTime);

                                    decimal newGrInSendTime = myProgEl[IndexSelected].value;
                                    // The requested grams are turned back into a whole dsec count,
                                    // so a small step in grams can round to the same time as
                                    // before.
                                    ushort newSendTime = getVMCDataFile().calcTimeNeededToEmitGrammi(cf, newGrInSendTime);
                                    // When rounding returns the old time although the grams
                                    // differ, the time is nudged one dsec toward the request.
                                    // Example: 20 dsec give 10.0 g and the user steps to 10.1 g;
                                    // if the calculation returns 20 again, newSendTime becomes 21.
                                    // The newSendTime > 0 test stops the ushort from going below
                                    // zero.
                                    if (newSendTime == sendTime)
                                    { // should be quite difficult. Not sure that works.
                                        if (newGrInSendTime > grInSendTime)
                                        {
                                            newSendTime++;
                                        }
                                        else if (newGrInSendTime < grInSendTime && newSendTime > 0)
                                        {
                                            newSendTime--;
                                        }
                                    }
                                    // Only a changed time is stored. The element value and the box
                                    // then get the grams the new time really yields, so the shown
                                    // quantity snaps to one the send time can deliver.
                                    if (newSendTime != sendTime)
                                    {
                                        duration.setTimeDSec(newSendTime);
                                        getVMCDataFile().VMCSelections[index].internal_setIgnitionDuration(nAccensione, duration);
                                        decimal grInNewSendTime = cf.calcQuantitaInGrammiProdotta_time_dsec(newSendTime);
                                        myProgEl[IndexSelected].value = grInNewSendTime;
                                        priv_numericUpDown_setValue(paramNumeric, grInNewSendTime);
                                    }
                                    break;
                                }
                            case eUnitaMisuraAccensione.millilitri:
                                {
                                    // Millilitres follow the grams scheme, but the factor depends
                                    // on the valve number and on the valve speed read from this
                                    // ignition's param1. A param1 change therefore alters how
                                    // millilitres map to time.
                                    VMCdataFile.SelDuration duration = getVMCDataFile().VMCSelections[index].getIgnitionDuration(nAccensione);
                                    eValveSpeed velValvola = getVMCDataFile().VMCSelections[index].getIgnitionParam1(nAccensione).viewAs_valveSpeed();
                                    ushort sendTime = duration.viewAs_dsec();

                                    VMCdataFile.SingleConvFactorVH cf = getVMCDataFile().VMCGen.getSingleConversionFactorVH(velValvola, numValvola);
                                    decimal mlInSendTime = cf.calcQuantitaInMlProdotta_time_dsec(sendTime);

                                    decimal newMlInSendTime = myProgEl[IndexSelected].value;
                                    ushort newSendTime = getVMCDataFile().calcTimeNeededToEmitMl(cf, newMlInSendTime);
                                    // This is the same one-dsec nudge as in the grams case,
                                    // applied to millilitres.
                                    if(newSendTime == sendTime) { // should be quite difficult. Not sure that works.
                                        if(newMlInSendTime > mlInSendTime) {
                                            newSendTime++;
                                        }else if(newMlInSendTime < mlInSendTime && newSendTime > 0) {
                                            newSendTime--;
                                        }
                                    }
                                    if(newSendTime != sendTime) {
                                        duration.setTimeDSec(newSendTime);
                                        getVMCDataFile().VMCSelections[index].internal_setIgnitionDuration(nAccensione, duration);
                                        decimal mlInNewSendTime = cf.calcQuantitaInMlProdotta_time_dsec(newSendTime);
                                        myProgEl[IndexSelected].value = mlInNewSendTime;
                                        priv_numericUpDown_setValue(paramNumeric, mlInNewSendTime);
                                    }
                                    break;
                                }
                        }
                        // The ignition's description is refreshed after every duration edit,
                        // whatever the unit.
                        priv_setDescriptionForAccensione(index, nAccensione, eParametroAccensione.duration);
                    } break;
                case "VMCSelections_DelayTime":
                    // DelayTime and ProductVar are stored per ignition. The explicit conversions
                    // from decimal drop any fractional part.
                    getVMCDataFile().VMCSelections[ myProgEl [ IndexSelected ].SelNum - 1].DelayTime[ myProgEl [ IndexSelected ].ArrayIndex ] = (UInt16)myProgEl [ IndexSelected ].value;
                    break;
                case "VMCSelections_ProductVar":
                    getVMCDataFile().VMCSelections[ myProgEl [ IndexSelected ].SelNum - 1].ProductVar [ myProgEl [ IndexSelected ].ArrayIndex ] = (byte)myProgEl [ IndexSelected ].value;
                    break;
                // The meaning of param1 depends on the kind of device found through this
                // ignition's DeviceID.
                case "VMCSelections_SelParam1":
                    {
                        int index = myProgEl[IndexSelected].SelNum - 1;
                        int nAccensione = myProgEl[IndexSelected].ArrayIndex;
                        myDeviceID = getVMCDataFile().VMCSelections[myProgEl[IndexSelected].SelNum - 1].DeviceID[myProgEl[IndexSelected].ArrayIndex]; // in globale, x priv_mykeyEventArgsTreeView

                        {
                            // For hot or cold valves some values are skipped by remapping.
                            // Stepping up from 8 gives 9, which becomes 11; down from 11 gives 10,
                            // which returns to 8. 11 to 12 becomes 15 and 15 to 14 becomes 11. 0,
                            // 1 and 7 become 8, and 16 becomes 15. Unlisted values are kept,
                            // pushed back to the box, then stored as a raw byte after this chain.
                            if (getVMCDataFile().IsIgnition_EVhot(myDeviceID) || getVMCDataFile().IsIgnition_EVCold(myDeviceID))
                            {
                                int currVal = (int)myProgEl[IndexSelected].value;
                                switch (currVal)
                                {
                                    case 0: case 1: case 7: myProgEl[IndexSelected].value = new decimal(8);
                                        break;
                                    case 9: myProgEl[IndexSelected].value = new decimal(11);
                                        break;
                                    case 10: myProgEl[IndexSelected].value = new decimal(8);
                                        break;
                                    case 12: myProgEl[IndexSelected].value = new decimal(15);
                                        break;
                                    case 14: myProgEl[IndexSelected].value = new decimal(11);
                                        break;
                                    case 16: myProgEl[IndexSelected].value = new decimal(15);
                                        break;
                                }
                                priv_numericUpDown_setValue(paramNumeric, myProgEl[IndexSelected].value);
                            }
                            else if (getVMCDataFile().isIgnition_MixerHot(myDeviceID))
                            {
                                int currVal = (int)myProgEl[IndexSelected].value;
                                switch (currVal)
                                {
                                    // For the hot mixer, 0, 1 and 5 become 6, 9 and 16 become 15,
                                    // and 14 becomes 8.
                                    case 0: case 1: case 5:
                                        myProgEl[IndexSelected].value = new decimal(6);
                                        break;
                                    case 7:
                                        // 7 is resolved by direction. The stored param1 has not
                                        // been overwritten yet, so stepping up from 6 gives 8 and
                                        // stepping down from 8 gives 6.
                                        if (getVMCDataFile().VMCSelections[myProgEl[IndexSelected].SelNum - 1].getIgnitionParam1(myProgEl[IndexSelected].ArrayIndex).viewAs_raw() == 6)
                                        {
                                            myProgEl[IndexSelected].value = new decimal(8);
                                        }
                                        else
                                        {
                                            myProgEl[IndexSelected].value = new decimal(6);
                                        }
                                        break;
                                    case 9:
                                        myProgEl[IndexSelected].value = new decimal(15);
                                        break;
                                    case 14:
                                        myProgEl[IndexSelected].value = new decimal(8);
                                        break;
                                    case 16:
                                        myProgEl[IndexSelected].value = new decimal(15);
                                        break;
                                }
                                priv_numericUpDown_setValue(paramNumeric, myProgEl[IndexSelected].value);
                            }
                            else if (getVMCDataFile().isIgnition_Espresso(myDeviceID)) {
                                byte prodDeviceID = getVMCDataFile().VMCSelections[index].DeviceID[nAccensione];
                                byte numProdotto = getVMCDataFile().fromDeviceIDToProdottoNum(prodDeviceID);

                                eUnitaMisuraAccensione umAccensione = getVMCDataFile().determinaUnitaMisuraParametroAccensione(index, nAccensione, eParametroAccensione.param1);
                                // For a unit other than seconds or grams nothing is written in
                                // this branch.
                                switch (umAccensione) {
                                    case eUnitaMisuraAccensione.secondi: {
                                        VMCdataFile.SelParam1 param = new VMCdataFile.SelParam1();
                                        param.setTimeSec(myProgEl [ IndexSelected ].value);
                                        getVMCDataFile().VMCSelections[index].internal_setIgnitionParam1(nAccensione, param);
                                    } break;
                                    case eUnitaMisuraAccensione.grammi:
                                        // Grams use the same nudge-and-snap scheme as the
                                        // duration, applied to param1's own dsec send time.
                                        VMCdataFile.SelParam1 param1 = getVMCDataFile().VMCSelections[index].getIgnitionParam1(nAccensione);
                                        ushort sendTime = param1.viewAs_dsec();
                                        
                                        VMCdataFile.ConvFactorP cf = getVMCDataFile().VMCGen.getConversionFactorP(numProdotto);
                                        decimal grInSendTime = cf.calcQuantitaInGrammiProdotta_time_dsec(sendTime);

                                        decimal newGrInSendTime = myProgEl[IndexSelected].value;
                                        ushort newSendTime = getVMCDataFile().calcTimeNeededToEmitGrammi(cf, newGrInSendTime);
                                        if (newSendTime == sendTime) { // should be quite difficult. Not sure that works.
                                            if (newGrInSendTime > grInSendTime) {
                                                newSendTime++;
                                            } else if (newGrInSendTime < grInSendTime && newSendTime > 0) {
                                                newSendTime--;
                                            }
                                        }
                                        if (newSendTime != sendTime) {
                                            param1.setTimeDSec(newSendTime);
                                            getVMCDataFile().VMCSelections[index].internal_setIgnitionParam1(nAccensione, param1);
                                            decimal grInNewSendTime = cf.calcQuantitaInGrammiProdotta_time_dsec(newSendTime);
                                            myProgEl[IndexSelected].value = grInNewSendTime;
                                            priv_numericUpDown_setValue(paramNumeric, grInNewSendTime);
                                        }
                                        break;
                                }
                                priv_setDescriptionForAccensione(index, nAccensione, eParametroAccensione.param1);
                                break;
                            }
                            // EV and mixer values after remapping, and every other device kind,
                            // are stored as a raw byte param1.
                            getVMCDataFile().VMCSelections[index].internal_setIgnitionParam1(nAccensione, new VMCdataFile.SelParam1((byte)myProgEl[IndexSelected].value));
                        }
                        break;
                    }

                case "VMCxxx_CalibP":
                    // Calibration offsets are signed bytes indexed by ArrayIndex. The explicit
                    // decimal-to-SByte conversion throws OverflowException outside -128..127.
                    getVMCDataFile().VMCxxx.CalibP [ myProgEl [ IndexSelected ].ArrayIndex ] = (SByte)myProgEl [ IndexSelected ].value;
                    break;
                case "VMCxxx_CalibVH":
                    getVMCDataFile().VMCxxx.CalibVH [ myProgEl [ IndexSelected ].ArrayIndex ] = (SByte)myProgEl [ IndexSelected ].value;
                    break;
                case "VMCxxx_CalibVC":
                    getVMCDataFile().VMCxxx.CalibVC [ myProgEl [ IndexSelected ].ArrayIndex ] = (SByte)myProgEl [ IndexSelected ].value;
                    break;
                case "VMCxxx_CalibEspressoPump":
                    getVMCDataFile().VMCxxx.CalibEspressoPump = (SByte)myProgEl [ IndexSelected ].value;
                    break;
                case "VMCxxx_DisplayDebug":
                    getVMCDataFile().VMCxxx.DisplayDebug = (byte)myProgEl [ IndexSelected ].value;
                    break;
                case "VMCTouch.ButtonW":
                    getVMCDataFile().VMCTouch.ButtonW = (UInt16)myProgEl [ IndexSelected ].value;
                    break;
                case "VMCTouch.ButtonH":
                    getVMCDataFile().VMCTouch.ButtonH = (UInt16)myProgEl [ IndexSelected ].value;
                    break;
                case "VMCAdv_Varigrind_SelReference_Grinder":
                    // ArrayIndex 0 selects grinder A; any other index selects grinder B.
                    if ( myProgEl [ IndexSelected ].ArrayIndex == 0 ) {
                        getVMCDataFile().VMCAdv.Varigrind_SelReference_Grinder_A = (byte)myProgEl [ IndexSelected ].value;
                    }
                    else {
                        getVMCDataFile().VMCAdv.Varigrind_SelReference_Grinder_B = (byte)myProgEl [ IndexSelected ].value;
                    }
                    break;
                case "VMCxxx_Varigrind_FlowDefault":
                    // Changing a grinder's default flow also zeroes that grinder's varigrind audit
                    // counter. The counter file is written at once, independent of the Save
                    // button.
                    if ( myProgEl [ IndexSelected ].ArrayIndex == 0 ) {
                        getVMCDataFile().VMCxxx.Varigrind_FlowDefault_A = (UInt16)myProgEl [ IndexSelected ].value;
                        getVMCDataAudit().DACounter.varigrind_data_A = 0;
                        getVMCDataAudit().counterFile_serializeAndWrite();
                    }
                    else {
                        getVMCDataFile().VMCxxx.Varigrind_FlowDefault_B = (UInt16)myProgEl [ IndexSelected ].value;
                        getVMCDataAudit().DACounter.varigrind_data_B = 0;
                        getVMCDataAudit().counterFile_serializeAndWrite();
                    }
                    break;
                case "VMCSelections_NumAccensioni":
                    {
                        // The whole count change is skipped while OperationActive is set.
                        if (!OperationActive) {
                            int index = myProgEl[IndexSelected].SelNum - 1;
                            byte newNumAcc = (byte)myProgEl [ IndexSelected ].value;
                            byte oldNumAcc = getVMCDataFile().VMCSelections[index].NumAccensioni;
                            Globals.DEBUGMSG("new=" + newNumAcc.ToString() + ", old=" + oldNumAcc.ToString());
                            if ( newNumAcc > oldNumAcc ) {
                                // The timer is disabled for the rebuild and enabled again at the
                                // end of this path.
                                myTimer.Enabled = false;
                                // SaveNodesVal runs while the element still holds the old count,
                                // which matches the current selection and tree. The new count is
                                // put back straight after.
                                myProgEl [ IndexSelected ].value = oldNumAcc;
                                SaveNodesVal();
                                myProgEl [ IndexSelected ].value = newNumAcc;

                                int nOldAcc = getVMCDataFile().VMCSelections[index].NumAccensioni;
                                Globals.DEBUGMSG("add accensione. Sel=" + (index + 1).ToString() + ", accensione=" + nOldAcc.ToString());
                                int selIndex = IndexSelected;

                                showPleaseWait(1);
                                this.SuspendLayout();
                                // One addIgnitionAtPos call adds at position nOldAcc, just past
                                // the existing ignitions. The tree is then cleared and rebuilt
                                // from the data.
                                getVMCDataFile().VMCSelections[index].addIgnitionAtPos(nOldAcc);
                                treeViewProg.Nodes.Clear();
                                BuildProgTree();
                                // The node to select is found by element position: 3 past the
                                // count element plus 5 per existing ignition. Example: with 2
                                // ignitions it is selIndex + 13. This arithmetic is tied to the
                                // element order BuildProgTree produces.
                                treeViewProg.SelectedNode = myProgEl[selIndex + 3 + 5 * nOldAcc] .pNode;
                                this.ResumeLayout();
                                hidePleaseWaitNow();

                                // After clearing OperationActive and restarting the timer,
                                // treeViewEvent is run again for the newly selected node.
                                OperationActive = false;
                                myTimer.Enabled = true;
                                treeViewProg.Focus();
                                treeViewEvent();
                            }
                            else if ( newNumAcc < oldNumAcc ) {
                                // When shrinking, one removeIgnitionAtPos call is made with the
                                // current count. Unlike the growing path, it calls no SaveNodesVal
                                // and leaves the timer alone.
                                int nOldAcc = getVMCDataFile().VMCSelections[index].NumAccensioni;
                                Globals.DEBUGMSG("Remove accensione. Sel=" + (index + 1).ToString() + ", accensione=" + nOldAcc.ToString());
                                int selIndex = IndexSelected;

                                showPleaseWait(1);
                                this.SuspendLayout();
                                getVMCDataFile().VMCSelections[index].removeIgnitionAtPos(nOldAcc);
                                treeViewProg.Nodes.Clear();
                                BuildProgTree();
                                // Selection moves to selIndex + 3 in the rebuilt tree, then back
                                // to selIndex before the tree takes focus.
                                treeViewProg.SelectedNode = myProgEl[selIndex + 3] .pNode;
                                this.ResumeLayout();
                                hidePleaseWaitNow();

                                OperationActive = false;
                                treeViewProg.SelectedNode = myProgEl[selIndex] .pNode;
                                treeViewProg.Focus();
                                treeViewEvent();
                            }
                        }
                    }
                    break;
            }
        }
        /////////////////////////
        private void paramCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The Tag is read as an int; a node with no Tag counts as 0.
            int tagValue = 0;
            if ( treeViewProg.SelectedNode.Tag != null ) {
                tagValue = (int)treeViewProg.SelectedNode.Tag;
            }
            // Nodes whose tag falls in the name or audit-field ranges are not combo-backed, so the
            // handler leaves at once.
            if ( tagValue > 3000 && tagValue < TAGINDEX_NODE_SELNAME_MAX ) {
                return; // il nome personalizzato, è una short-string input, diversa dalle combo; qua non devo fare nulla
            }
            if ( tagValue > TAGINDEX_NODE_AUDITFIELD && tagValue < TAGINDEX_NODE_AUDITFIELD_MAX ) {
                return;
            }
            
            // The generic store of the chosen combo value skips SelType, whose checks must pass
            // before anything is stored.
            if ( SaveEnabled && myProgEl [ IndexSelected ].ParamKey != "VMCSelections_SelType" ) {
                myProgEl [ IndexSelected ].value = myProgEl [ IndexSelected ].ComboValues [ paramCombo.SelectedIndex ];
            }

            switch ( myProgEl [ IndexSelected ].ParamKey )
            {
                case "VMCSelections_SelType":
                {
                    int newVal = (int)myProgEl [ IndexSelected ].ComboValues [ paramCombo.SelectedIndex ];

                    int selInApp = myProgEl[IndexSelected].SelNum;
                    // SelNum is clamped to the number of selections and made zero-based. Example:
                    // with 50 selections a SelNum of 60 reads index 49, and 0 stays 0.
                    if ( selInApp > getVMCDataFile().VMCSelections.Length ) {
                        selInApp = getVMCDataFile().VMCSelections.Length;
                    }
                    if ( selInApp > 0 ) {
                        selInApp--;
                    }
                    // A selection that is already presel cannot change type, and no selection can
                    // become presel. Both cases return before the value is stored.
                    if( getVMCDataFile().VMCSelections[selInApp].getSelectionType() == eVMCSelectionType.presel ) {
                        return;
                    }

                    if(newVal == (int)eVMCSelectionType.presel) { // non posso scegliere presel
                        return;
                    }

                    if ( SaveEnabled ) {
                        myProgEl [ IndexSelected ].value = (decimal)newVal;
                    }
                        
                    // The spare panel is shown or hidden to match the new type.
                    priv_onSelectionTypeChanged();
                }
                    break;

                case "VMCSelections_DeviceID":
                    byte selSelezione = myProgEl[IndexSelected].SelNum;
                    byte arrIndex = myProgEl[IndexSelected].ArrayIndex;
                    // The new device ID is taken from value, which the generic store above has
                    // already set when SaveEnabled is true.
                    byte newDeviceID = (byte)myProgEl[IndexSelected].value;

                    // Only a real change is applied. The DeviceID is written, then the elements at
                    // IndexSelected + 3 and + 4 get the labels, descriptions and show modes for
                    // the new device.
                    if (getVMCDataFile().VMCSelections[selSelezione - 1].DeviceID[arrIndex] != newDeviceID) {
                        getVMCDataFile().VMCSelections[selSelezione - 1].DeviceID[arrIndex] = newDeviceID;

                        this.SuspendLayout();
                        myProgEl[IndexSelected].setLabelNode(device_getDeviceNodeLabelName(newDeviceID, arrIndex)); // deve venire per primo!! device_getParam1Description e gli altri lo usano
                        myProgEl[IndexSelected].setValueP(newDeviceID); // per rilettura rapida, devo mettere il value col nuovo deviceID
                        int idx = IndexSelected + 3;
                        string label = "";
                        string description = "";
                        ProgEl.eShow action = ProgEl.eShow.none;
                        // label, description and action are reused; the param2 call overwrites
                        // what the param1 call wrote, after the param1 values have been applied.
                        device_getParam1LabelDescriptionAndAction(newDeviceID, ref label, ref description, ref action);
                        myProgEl[idx].setLabelNode(INDENTAZIONE_4 + label);
                        myProgEl[idx].setDescription(description);
                        myProgEl[idx].setWhatToShow(action);
                        device_getParam2LabelDescriptionAndAction(newDeviceID, ref label, ref description, ref action);
                        idx++;
                        myProgEl[idx].setLabelNode(INDENTAZIONE_4 + label);
                        myProgEl[idx].setDescription(description);
                        myProgEl[idx].setWhatToShow(action);
                        this.ResumeLayout();
                    }
                    break;
            }
        }
        /////////////////////////
        private void paramString_TextChanged(object sender, EventArgs e)
        {
            if ( myProgEl [ IndexSelected ].readOnly ) { // se è read-only, metto il valore salvato
                // As in the numeric handler, a read-only element gets its saved string back over
                // any edit. The text is copied into the element only while SaveEnabled is true.
                paramString.Text = myProgEl [ IndexSelected ].valueString;
            }
            else { //... altrimenti leggo dall'oggetto
                if ( SaveEnabled ) {
                    myProgEl [ IndexSelected ].valueString = paramString.Text;
                }
            }
        }
        /////////////////////////
        private void pictureBoxParam_MouseDown(object sender, MouseEventArgs e)
        {
            // With the numeric box visible, the arrow boxes step by 1, 10 or 100, clamped by
            // priv_numericUpDown_setValue to the box's range.
            if ( paramNumeric.Visible ) {
                if ( sender == pictureBoxParamUp ) {
                    priv_numericUpDown_addValue(paramNumeric, 1.0m);
                }
                else if ( sender == pictureBoxParamDown ) {
                    priv_numericUpDown_addValue(paramNumeric, -1.0m);
                }
                else if ( sender == pictureBoxParamUp_x10 ) {
                    priv_numericUpDown_addValue(paramNumeric, 10m);
                }
                else if ( sender == pictureBoxParamDown_x10 ) {
                    priv_numericUpDown_addValue(paramNumeric, -10m);
                }
                else if ( sender == pictureBoxParamUp_x100 ) {
                    priv_numericUpDown_addValue(paramNumeric, 100m);
                }
                else if ( sender == pictureBoxParamDown_x100 ) {
                    priv_numericUpDown_addValue(paramNumeric, -100m);
                }
            }
            else if ( paramCombo.Visible && paramCombo.Enabled ) {
                // In the combo, Down moves to the next item. Past the last item the SelectedIndex
                // setter throws ArgumentOutOfRangeException, which is swallowed, so the index
                // stays where it was.
                if ( sender == pictureBoxParamDown ) {
                    try {
                        paramCombo.SelectedIndex ++;
                    }
                    catch {}
                }
                else if( sender == pictureBoxParamUp && paramCombo.SelectedIndex > 0 ) {
                    paramCombo.SelectedIndex --;
                }
            }
        }
        /////////////////////////
        private void pictureBoxGoTop_MouseDown(object sender, MouseEventArgs e)
        {
            // The tree is focused first, so the PageUp key synthesized through keybd_event goes to
            // it and moves its selection.
            treeViewProg.Focus();
            keybd_event( (byte)Keys.PageUp, (byte)0, 0, 0);
        }
        /////////////////////////
        private void pictureBoxGoBottom_MouseDown(object sender, MouseEventArgs e)
        {
            // Same as the top button, but synthesizing PageDown.
            treeViewProg.Focus();
            keybd_event( (byte)Keys.PageDown, (byte)0, 0, 0);
        }
        /////////////////////////
        private void pictureBox_Cursor_MouseDown(object sender, MouseEventArgs e)
        {
            // Each cursor picture box focuses the tree, then synthesizes the matching arrow key
            // for it.
            treeViewProg.Focus();
            if(sender == pictureBox_Cursor_Down) {
                keybd_event( (byte)Keys.Down, (byte)0, 0, 0);
            }
            else if(sender == pictureBox_Cursor_Up) {
                keybd_event( (byte)Keys.Up, (byte)0, 0, 0);
            }
            else if(sender == pictureBox_Cursor_Left) {
                keybd_event( (byte)Keys.Left, (byte)0, 0, 0);
            }
            else if(sender == pictureBox_Cursor_Right) {
                keybd_event( (byte)Keys.Right, (byte)0, 0, 0);
            }
        }
        /////////////////////////
        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Pending tree values are pushed into the data file before it is saved. After saving,
            // the locale is reloaded if the language code differs from oldLangCode, and the
            // currency is updated if its symbol changed.
            SaveNodesVal();
            getVMCDataFile().save();
            if ( getVMCDataFile().VMCAdv.langCode != this.oldLangCode ) { // anche se uso variabile in appglobals, cn logica simile cambia app lingua!!
                Globals.reloadLocale();
            }
            if ( getVMCDataFile().VMCPay.CurrencySymbol != oldCurrencySymbol ) {
                Translator.Instance.SetCurrency(getVMCDataFile().VMCPay.CurrencySymbol);
            }
        }
        /////////////////////////
        private void priv_onKeyDown(KeyEventArgs e) {
            // Only the quit code and the two forced-form codes close this form, and the code is
            // passed on. Every other result is ignored.
            eFormRetCode retCode = Globals.checkHotkeysSequences(e);
            if ( retCode == eFormRetCode.FORCE_QUIT || retCode == eFormRetCode.FORCE_SHOW_FORM_LIV3 || retCode == eFormRetCode.FORCE_SHOW_FORM_MENU ) {
                closeWithRetCode(retCode);
            }
        }

        private void FormProg01_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            priv_onKeyDown(e);
        }

        private void showPleaseWait(int min_time_sec_to_let_this_win_visible) {
            // The form is disabled while busy. The wait window is created on first use and reused
            // afterwards, and DoEvents lets it paint before the caller's blocking work. The
            // argument is handed to showMe as a minimum time in seconds.
            this.Enabled = false;
            if ( winPleaseWait == null ) {
                winPleaseWait = new FormProg01Wait();
            }
            winPleaseWait.showMe(this, min_time_sec_to_let_this_win_visible);
            Application.DoEvents();
        }
        private void hidePleaseWait() {
            // This passes false to hideMe, while hidePleaseWaitNow passes true. Both re-enable and
            // refocus the form.
            winPleaseWait.hideMe(false);
            this.Enabled = true;
            this.Focus();
            Application.DoEvents();
        }
        private void hidePleaseWaitNow() {
            // The null check lets this run even if the wait window was never shown.
            if ( winPleaseWait != null ) {
                winPleaseWait.hideMe(true);
            }
            this.Enabled = true;
            this.Focus();
            Application.DoEvents();
        }

        private void treeViewProg_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {

             // A MouseDown at the same X and Y as the last one handled returns at once. Otherwise
             // the coordinates are stored and a left click is synthesized with mouse_event.
             if (this.Cursor_X == e.X && this.Cursor_Y == e.Y)
             { return; }
            //position cursor where we want
            this.Cursor_X = e.X;
            this.Cursor_Y = e.Y;

            // left button down
            mouse_event(0x0002, this.Cursor_X, this.Cursor_Y, 0, 0);

            // left button up
            mouse_event(0x0004, this.Cursor_X, this.Cursor_Y, 0, 0);
        }

        private void numericSpare1_ValueChanged(object sender, EventArgs e) {
            // The type is read from the combo's current item, so this assumes the combo is showing
            // this selection's type.
            eVMCSelectionType selType = (eVMCSelectionType)(int)myProgEl [ IndexSelected ].ComboValues [ paramCombo.SelectedIndex ];
            switch ( selType ) {
                case eVMCSelectionType.active:
                    // For active, the accepted values are 0 or 65..192. Stepping up from 0 to 1
                    // jumps to 65, stepping down from 65 to 64 drops to 0, and values above 192
                    // are capped. Setting Value raises ValueChanged again; that nested call does
                    // the store, which is why the jump returns.
                    if ( numericSpare1.Value == 1 ) {
                        numericSpare1.Value = 65;
                        return;
                    }
                    else if ( numericSpare1.Value < 65 ) {
                        numericSpare1.Value = 0;
                    }
                    if ( numericSpare1.Value > 192 ) {
                        numericSpare1.Value = 192;
                    }
                    break;
                case eVMCSelectionType.menu:
                    // For menu the value is capped at 64. Any other type stores the value
                    // unchanged.
                    if ( numericSpare1.Value >= 65 ) {
                        numericSpare1.Value = 64;
                    }
                    break;
            }
            int selInApp = myProgEl[IndexSelected].SelNum; // 1..50
            // SelNum is one-based, hence the - 1.
            getVMCDataFile().VMCSelections[selInApp - 1].SelSpare1 = (byte)numericSpare1.Value;
        }
        private void numericPrezzoSpare1_ValueChanged(object sender, EventArgs e) {
            int selInApp = myProgEl[IndexSelected].SelNum; // 1..50
            // The first spare price goes to slot 4 of Prices.
            getVMCDataFile().VMCSelections[selInApp - 1].Prices[4] = (ushort)numericPrezzoSpare1.Value;
        }
        private void numericSpare2_ValueChanged(object sender, EventArgs e) {
            eVMCSelectionType selType = (eVMCSelectionType)(int)myProgEl [ IndexSelected ].ComboValues [ paramCombo.SelectedIndex ];
            // Spare2 applies the 0-or-65..192 rule for both active and menu selections.
            if ( selType == eVMCSelectionType.active || selType == eVMCSelectionType.menu ) {
                if ( numericSpare2.Value == 1 ) {
                    numericSpare2.Value = 65;
                    return;
                }
                else if ( numericSpare2.Value < 65 ) {
                    numericSpare2.Value = 0;
                }
                if ( numericSpare2.Value > 192 ) {
                    numericSpare2.Value = 192;
                }
            }
            int selInApp = myProgEl[IndexSelected].SelNum; // 1..50
            // The same nested ValueChanged store happens here as for Spare1.
            getVMCDataFile().VMCSelections[selInApp - 1].SelSpare2 = (byte)numericSpare2.Value;
        }
        private void numericPrezzoSpare2_ValueChanged(object sender, EventArgs e) {
            int selInApp = myProgEl[IndexSelected].SelNum; // 1..50
            // The second spare price goes to slot 5 of Prices.
            getVMCDataFile().VMCSelections[selInApp - 1].Prices[5] = (ushort)numericPrezzoSpare2.Value;
        }

        private void priv_onSelectionTypeChanged() {
            eVMCSelectionType selType = eVMCSelectionType.notActive;
            // If the combo has no usable item, the lookup throws and selType stays notActive,
            // which hides the panel.
            try {
                selType = (eVMCSelectionType)(int)myProgEl [ IndexSelected ].ComboValues [ paramCombo.SelectedIndex ];
            }
            catch { }
            switch ( selType ) {
                case eVMCSelectionType.active:
                    panelSpareUnoEDue.Visible = true;
                    labelNumericSpare1.Text = "Snack 1";
                    labelNumericSpare2.Text = "Snack 2";
                    break;
                case eVMCSelectionType.menu:
                    panelSpareUnoEDue.Visible = true;
                    labelNumericSpare1.Text = "Selezione num";
                    labelNumericSpare2.Text = "Snack";
                    break;
                default:
                    panelSpareUnoEDue.Visible = false;
                    break;
            }
        }

        private void priv_numericUpDown_addValue(NumericUpDown obj, decimal d) {
            // The step is added to the current value, and the sum goes through the clamping
            // setter.
            priv_numericUpDown_setValue(obj, obj.Value + d);
        }

        /// <summary>
        /// NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, and the
        /// catch clamps. Example: with Maximum 999, 995 plus 10 gives 1005, so the box shows 999.
        /// Anything else that fails lands on Minimum.
        /// </summary>
        private void priv_numericUpDown_setValue(NumericUpDown obj, decimal d) {
            try {
                obj.Value = d;
            }
            catch(Exception) {
                if ( d > obj.Maximum ) {
                    obj.Value = obj.Maximum;
                }
                else {
                    obj.Value = obj.Minimum;
                }
            }
        }

        private void priv_movePanelToBottomPage(Panel panel) {
            // The panel is placed 10 pixels above the form's bottom edge and aligned with the
            // tree's left edge.
            panel.Top = this.Height - 10 - panel.Height;
            panel.Left = treeViewProg.Left;
        }
        /////////////////////////
        private void numericHHStart_ValueChanged(object sender, EventArgs e) {
            // Only the three happy-hour band elements use this box. ArrayIndex picks the band
            // whose start hour is stored; any other element ignores the change.
            switch ( myProgEl [ IndexSelected ].ParamKey ) {
                case "HappyHour_fascia0":
                case "HappyHour_fascia1":
                case "HappyHour_fascia2": {
                        int arrIndex = myProgEl [ IndexSelected ].ArrayIndex;
                        getVMCDataFile().VMCPwr.Happy_OnHour[arrIndex] = (byte)numericHHStart.Value;
                    }
                    break;
            }
        }
        private void numericMMStart_ValueChanged(object sender, EventArgs e) {
            // As for the start hour, but storing the band's start minute.
            switch ( myProgEl [ IndexSelected ].ParamKey ) {
                case "HappyHour_fascia0":
                case "HappyHour_fascia1":
                case "HappyHour_fascia2": {
                        int arrIndex = myProgEl [ IndexSelected ].ArrayIndex;
                        getVMCDataFile().VMCPwr.Happy_OnMinute[arrIndex] = (byte)numericMMStart.Value;
                    }
                    break;
            }
        }
        private void numericHHEnd_ValueChanged(object sender, EventArgs e) {
            // As for the start hour, but storing the band's end hour.
            switch ( myProgEl [ IndexSelected ].ParamKey ) {
                case "HappyHour_fascia0":
                case "HappyHour_fascia1":
                case "HappyHour_fascia2": {
                        int arrIndex = myProgEl [ IndexSelected ].ArrayIndex;
                        getVMCDataFile().VMCPwr.Happy_OffHour[arrIndex] = (byte)numericHHEnd.Value;
                    }
                    break;
            }
        }
        private void numericMMEnd_ValueChanged(object sender, EventArgs e) {
            // As for the start hour, but storing the band's end minute.
            switch ( myProgEl [ IndexSelected ].ParamKey ) {
                case "HappyHour_fascia0":
                case "HappyHour_fascia1":
                case "HappyHour_fascia2": {
                        int arrIndex = myProgEl [ IndexSelected ].ArrayIndex;
                        getVMCDataFile().VMCPwr.Happy_OffMinute[arrIndex] = (byte)numericMMEnd.Value;
                    }
                    break;
            }
        }

        /// <summary>
        /// Each TRANSLATE overload fetches the locale through Globals on every call, so a
        /// reloadLocale takes effect on the next lookup.
        /// </summary>
        private string TRANSLATE(eMsgProg i) { return Globals.getLocale().msg(i); }
        private string TRANSLATE(eMsgProg i, object p1) { return Globals.getLocale().msg(i, p1); }
        private string TRANSLATE(eMsgProg i, object p1, object p2) { return Globals.getLocale().msg(i, p1, p2); }
        private string TRANSLATE(eMsgProg i, object p1, object p2, object p3) { return Globals.getLocale().msg(i, p1, p2, p3); }
        private string TRANSLATE(eMsgProg i, object p1, object p2, object p3, object p4) { return Globals.getLocale().msg(i, p1, p2, p3, p4); }
        private string TRANSLATE(eMsgProg i, object p1, object p2, object p3, object p4, object p5) { return Globals.getLocale().msg(i, p1, p2, p3, p4, p5); }


        private string TRANSLATE(eMsgUsr i) { return Globals.getLocale().msg(i); }
        private string TRANSLATE(eMsgUsr i, object p1) { return Globals.getLocale().msg(i, p1); }

        private string TRANSLATE(eMsgAudit i) { return Globals.getLocale().msg(i); }


        /// <summary>
        /// Selection texts come from the locale's selection table, keyed by number.
        /// </summary>
        private string TRANSLATE_SELECTION(int i) { return Globals.getLocale().GetMsgSel(i); }

        /// <summary>
        /// These accessors go through Globals on every call and keep no reference in the form.
        /// </summary>
        private VMCdataFile getVMCDataFile() { return Globals.getVMCDataFile(); }
        private VMCdataAudit getVMCDataAudit() { return Globals.getVMCDataAudit(); }

        private void btnPCRestart_Click(object sender, EventArgs e) {
                // Values are pushed and saved before the form closes with FORCE_SHOW_FORM_PROG.
                SaveNodesVal();
                getVMCDataFile().save();
                closeWithRetCode( eFormRetCode.FORCE_SHOW_FORM_PROG );
        }

        private void btnPCClose_Click(object sender, EventArgs e) {
                // This closes with FORCE_QUIT without calling SaveNodesVal or save.
                closeWithRetCode( eFormRetCode.FORCE_QUIT );
        }

        private VMCstatus getVMCStatus() { return Globals.getVMCStatus(); }
        private VMCcom getVMCCom() { return Globals.getVMCCom(); }
    }
}
