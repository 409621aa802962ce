/*
 * Runs the programming form's periodic work as a polling state machine. Each tick reads the
 * hardware keypad. When no timed task is active, it handles the PROG and FREEVEND keys and steps
 * the data-audit download counted in havetoreadDataAudit. Otherwise it advances the current
 * TimerTask and polls the machine status and communication objects until that task's end condition
 * holds, then sets the task back to None, in most cases also clearing OperationActive. The helpers
 * pad or trim three text columns to given widths, and add a tree node or, in update mode, relabel
 * an existing child by index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace galneTra.Prog {
    public partial class FormProg01 : FormWithReturnCode {

        /// <summary>
        /// Called on every myTimer tick (the constructor sets 250 ms). Timed tasks measure elapsed
        /// time as getCounter() * myTimer.Interval, so for example 6 ticks * 250 ms = 1500 ms.
        /// </summary>
        private void myTimerTick(object sender, EventArgs e) {
            // The keypad is read once per tick, and the same value is passed to
            // handleBtnProgAndFreevend in the idle branch and in the fetchMDBTubeStatus task, so
            // PROG still works there.
            eBtnTastierinoInterno b = getVMCStatus().checkTastierinoHW();
            if (b != eBtnTastierinoInterno.none) {
                Globals.DEBUGMSG(String.Format("FormProg01::myTimerTick btn:{0} timer:{1}", b, timerTask.what()));
            }
            // None means no timed task: only key handling and the audit download sequence run in
            // this branch.
            if (timerTask.what() == TimerTask.eTask.None) {
                handleBtnProgAndFreevend(b);

                // Audit steps run only while the audit node is selected: 0 shows the start, 1
                // requests the download, 2..999 poll it, 1000 builds the subtree, 10000 resizes
                // the tree. Leaving the node pauses the counter where it is.
                if (nodeDataAudit != null) {
                    if (nodeDataAudit.IsSelected) {
                        switch (havetoreadDataAudit) {
                            case 1000:
                                buildDataAuditSubtree(nodeDataAudit, false);
                                // Returning here skips the increment below, so the very next tick
                                // lands exactly on case 10000.
                                havetoreadDataAudit = 10000;
                                return;
                            case 10000:
                                // Case 10000 runs only once, because the increment below moves the
                                // counter to 10001, which falls into default and is ignored there
                                // since it exceeds 1000.
                                if (treeViewProg.Size.Width != VMCConfig.getScreenW()) {
                                    // BeginUpdate/EndUpdate suppress repainting while the tree is
                                    // resized and fully expanded, so it redraws once at the end.
                                    treeViewProg.BeginUpdate();
                                    treeViewProg.Size = new Size(VMCConfig.getScreenW(), VMCConfig.getScreenH());
                                    nodeDataAudit.ExpandAll();
                                    treeViewProg.EndUpdate();
                                }
                                break;
                            case 0:
                                labelParamDesc.ForeColor = Color.Blue;
                                // At this step the appended value is 0; the counter is shown as-is
                                // on every step that prints it.
                                labelParamDesc.Text += nodeDataAudit.Text + ": " + havetoreadDataAudit + "\n";
                                break;
                            case 1:
                                labelParamDesc.Text += nodeDataAudit.Text + ": " + havetoreadDataAudit + "\n";
                                // While the machine is still in InitialCheck, the return skips the
                                // increment, so step 1 is retried on every tick until the download
                                // can be started.
                                if (getVMCStatus().VMCstate == eVMCState.InitialCheck) {
                                    labelParamDesc.Text += "Please wait, VMC not ready (" + getVMCStatus().VMCstate + ")\n";
                                    return;
                                } else {
                                    getVMCCom().Init_EvaDtsDaqFromCPU();
                                    labelParamDesc.Text += "Getting Audit...";
                                }
                                break;
                            default:
                                // The default case sees only 2..999 here, because 0, 1, 1000 and
                                // 10000 have their own cases; the counter grows by one per tick
                                // while the download runs.
                                if (havetoreadDataAudit <= 1000) {
                                    // While the download flag is set, the label is replaced (not
                                    // appended) with the tick count and the current packet
                                    // sequence number.
                                    if (getVMCCom().Flag_isDataAuditFromCpuActive) {
                                        labelParamDesc.Text = nodeDataAudit.Text + ": " + havetoreadDataAudit + "\n";
                                        labelParamDesc.Text += "Getting Audit... [packet:" + getVMCCom().EvaDtsSequenceNumber + "]";
                                    } else {
                                        // Once the flag drops, the received data is written to the
                                        // audit file and the counter jumps to 1000. The return
                                        // skips the increment, so the next tick builds the
                                        // subtree.
                                        getVMCCom().Eva_WriteFileFromArray(getVMCDataAudit().FileNameDA_EVA);
                                        havetoreadDataAudit = 1000;
                                        labelParamDesc.Text += "\nGetting Audit... SUCCESS";
                                        return;
                                    }
                                }
                                break;
                        }

                        // Reached only through the break paths above; every path that returns
                        // leaves the counter unchanged.
                        havetoreadDataAudit++;
                    }
                }
            } else {
                // A timed task is active. Its counter advances by one per tick, which the cases
                // below turn into elapsed milliseconds.
                timerTask.incCounter();
                switch (timerTask.what()) {
                    case TimerTask.eTask.EndProg:
                        // EndProg waits while the communication status is neither ok nor
                        // communicationNow, but never longer than 15000 ms after the task started.
                        // After that it closes the form with FORCE_RESTART.
                        if (getVMCCom().ComStatus != CpuCom.ivaloaderCOMSTATUS.ok && getVMCCom().ComStatus != CpuCom.ivaloaderCOMSTATUS.communicationNow && Globals.getTimeNowMSec() <= (timerTask.getTimeStarted() + 15000)) {
                            return;
                        }
                        // The timer is stopped before closing so that no further tick runs against
                        // a closing form.
                        myTimer.Enabled = false;
                        closeWithRetCode(eFormRetCode.FORCE_RESTART);
                        break;
                    case TimerTask.eTask.fetchMDBTubeStatus:
                        // Every 1000 ms (4 ticks at 250 ms) this asks for a new tube-status read
                        // and refreshes the text. Zeroing the counter restarts the interval, so
                        // the task repeats until something else replaces it.
                        if (timerTask.getCounter() * myTimer.Interval >= 1000) {
                            getVMCCom().CommandCPUGettType = (byte)ivaloaderCPUGETTanswer.MDBTUBESTATUS;
                            getVMCCom().RequestCPUGett = 1;
                            labelParamDesc.Text = Get_MDB_TubesStatusString();
                            timerTask.zeroCounter();
                        }
                        handleBtnProgAndFreevend(b);
                        break;
                    case TimerTask.eTask.DateTime:
                        // After 1500 ms the result is judged once and the task ends either way.
                        // The later checks overwrite the label, so "machine not ready" wins over
                        // the (A) flag error, which wins over the success text.
                        if (timerTask.getCounter() * myTimer.Interval >= 1500) {
                            if (getVMCCom().RequestSetDateTime == 2) {
                                labelParamDesc.Text = TRANSLATE(eMsgProg.DateTimeFinished) + string.Format(" {0:dd/MM/yyyy HH:mm}", DateTime.Now);
                                if (!getVMCStatus().LastSetDateFlag) {
                                    labelParamDesc.Text = TRANSLATE(eMsgProg.DateTimeError2) + " (A) " + string.Format(" {0:dd/MM/yyyy HH:mm}", DateTime.Now);
                                }
                                if (!getVMCStatus().isVMCReady()) {
                                    labelParamDesc.Text = TRANSLATE(eMsgProg.DateTimeError2) + " (B - machine not ready) " + string.Format(" {0:dd/MM/yyyy HH:mm}", DateTime.Now);
                                }
                            } else {
                                labelParamDesc.Text = TRANSLATE(eMsgProg.DateTimeError2);
                            }
                            OperationActive = false;
                            timerTask.setWhat(TimerTask.eTask.None);
                        }
                        break;
                    case TimerTask.eTask.FreeVend:
                        // On the first tick the selected element's selection number is set as
                        // pressed and the wait window is shown; after that test_update is polled
                        // on each tick.
                        if (timerTask.getCounter() == 1) {
                            getVMCStatus().SelectionPressed = myProgEl[IndexSelected].SelNum;
                            showPleaseWait(30);
                        }
                        int ret = fms.test_update(labelParamDesc);
                        // A nonzero result from test_update ends the free vend. A result of 1 also
                        // reports the last Varigrind flow when the selection is one of the two
                        // grinder reference selections.
                        if (ret != 0) {
                            hidePleaseWaitNow();
                            if (ret == 1) {
                                if (getVMCStatus().SelectionPressed == getVMCDataFile().VMCAdv.Varigrind_SelReference_Grinder_A || getVMCStatus().SelectionPressed == getVMCDataFile().VMCAdv.Varigrind_SelReference_Grinder_B) {
                                    labelParamDesc.Text += " - Last flow = " + getVMCStatus().Varigrind_Flow_LastSel + " [CC*100/sec]";
                                }
                            }
                            // After the test, the selection is closed as a free-of-charge free
                            // vend, and the accessory state is restored through
                            // FreeVend_AccLess_End.
                            getVMCStatus().SelPriceGPU = 0;
                            getVMCStatus().selectionMode = eSelectionMode.FreeVend;
                            getVMCStatus().EndSelection(true);
                            FreeVend_AccLess_End();
                            getVMCStatus().LastSelectionKeyPressed = 0;
                            OperationActive = false;
                            timerTask.setWhat(TimerTask.eTask.None);
                        }

                        break;
                    case TimerTask.eTask.DeviceTest: {
                        // Set-up happens only on the first tick. The device name is found by
                        // matching myDeviceID against the device list and stays empty when no
                        // index matches.
                        if (timerTask.getCounter() == 1) {
                            showPleaseWait(30);
                            string myDeviceName = "";
                            int myNumDevs = getVMCDataFile().getNumDevices();
                            for (int i = 0; i < myNumDevs; i++) {
                                if (getVMCDataFile().getDeviceIDByIndex(i) == myDeviceID) {
                                    myDeviceName = getVMCDataFile().getDeviceStringByIndex(i);
                                    break;
                                }
                            }
                            fms.begin(0);
                            fms.test_start(20, true, labelParamDesc, TRANSLATE(eMsgProg.DeviceTestInitializing), TRANSLATE(eMsgProg.DeviceTestInProgress), TRANSLATE(eMsgProg.DeviceTestFinished), myDeviceName);

                        }
                        // From the first tick on, test_update is polled; a nonzero result ends the
                        // task and hides the wait window.
                        if (fms.test_update(labelParamDesc) != 0) {
                            OperationActive = false;
                            timerTask.setWhat(TimerTask.eTask.None);
                            hidePleaseWaitNow();
                            break;
                        }
                        break;
                    }
                    case TimerTask.eTask.FullMachineTest:
                        // The timer is disabled around GestioneFullMachineTest so that no tick
                        // re-enters the dispatcher while it runs. This case does not reset the
                        // task itself.
                        myTimer.Enabled = false;
                        GestioneFullMachineTest();
                        myTimer.Enabled = true;
                        break;
                    case TimerTask.eTask.Washing:
                        // After 1500 ms, the wash counts as running while the machine is in
                        // PreparazioneBevanda. Any other state ends it, closes the selection and
                        // logs the wash-end audit event.
                        if (timerTask.getCounter() * myTimer.Interval >= 1500) {
                            if (getVMCStatus().VMCstate == eVMCState.PreparazioneBevanda) {
                                labelParamDesc.Text = TRANSLATE(eMsgProg.WashingInProgress);
                            } else {
                                labelParamDesc.Text = TRANSLATE(eMsgProg.WashingFinished);
                                getVMCStatus().EndSelection(false);
                                getVMCDataAudit().WriteEvent_WashingEnd();
                                OperationActive = false;
                                timerTask.setWhat(TimerTask.eTask.None);
                            }
                        }
                        break;
                    case TimerTask.eTask.LavaggioSanitario:
                        // The wash step lives in the communication object's
                        // LavaggioSanitario_state. In steps 1, 3 and 4, a RequestCPUGett value of
                        // 2 leads to reading the first byte of RxBufCPUcopy and then setting the
                        // request back to 1 for the next reply. Values without a case are ignored.
                        switch (getVMCCom().LavaggioSanitario_state) {
                            case 1:
                                if (getVMCCom().RequestCPUGett == 2) {
                                    labelParamDesc.Text = TRANSLATE(eMsgProg.GroupW_Positioning);
                                    // Step 1 advances to 2 only when the reply byte is 2. It then
                                    // shows the OK button and clears OperationActive so the
                                    // operator can confirm.
                                    if (getVMCCom().RxBufCPUcopy[0] == 2) {
                                        getVMCCom().LavaggioSanitario_state = getVMCCom().RxBufCPUcopy[0];
                                        labelParamDesc.Text = TRANSLATE(eMsgProg.GroupW_PutPastille);
                                        paramButton.Text = "OK";
                                        paramButton.Visible = true;
                                        OperationActive = false;
                                    }
                                    getVMCCom().RequestCPUGett = 1;
                                }
                                break;
                            case 2:
                                // In step 2, any nonzero keypad value acts like pressing the OK
                                // button.
                                if (getVMCStatus().Keypad != 0) {
                                    paramButton_Click(paramButton, null);
                                }

                                break;
                            case 3:
                                if (getVMCCom().RequestCPUGett == 2) {
                                    labelParamDesc.Text = TRANSLATE(eMsgProg.GroupW_InProgress);
                                    // Step 3 advances only on a reply byte of 4; other bytes keep
                                    // it polling.
                                    if (getVMCCom().RxBufCPUcopy[0] == 4) {
                                        getVMCCom().LavaggioSanitario_state = getVMCCom().RxBufCPUcopy[0];
                                    }
                                    getVMCCom().RequestCPUGett = 1;
                                }
                                break;
                            case 4:
                                if (getVMCCom().RequestCPUGett == 2) {
                                    // Step 4 takes whatever byte is received as the next step, so
                                    // 5 ends normally and 6 ends with the error text.
                                    getVMCCom().LavaggioSanitario_state = getVMCCom().RxBufCPUcopy[0];
                                    getVMCCom().RequestCPUGett = 1;
                                }
                                break;
                            case 5:
                                labelParamDesc.Text = TRANSLATE(eMsgProg.WashingFinished);
                                // Both end steps reset the wash step to 0 before releasing the
                                // task.
                                getVMCCom().LavaggioSanitario_state = 0;
                                OperationActive = false;
                                timerTask.setWhat(TimerTask.eTask.None);
                                break;
                            case 6:
                                labelParamDesc.Text = TRANSLATE(eMsgProg.WashingFinished) + " error";
                                getVMCCom().LavaggioSanitario_state = 0;
                                OperationActive = false;
                                timerTask.setWhat(TimerTask.eTask.None);
                                break;
                        }
                        break;
                    case TimerTask.eTask.GrinderCalibration:
                        // After 2500 ms, the test counts as running while in PreparazioneBevanda.
                        // Any other state ends it and computes the result for the element that
                        // started it.
                        if (timerTask.getCounter() * myTimer.Interval >= 2500) {
                            if (getVMCStatus().VMCstate == eVMCState.PreparazioneBevanda) {
                                labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestInProgress);
                            } else {
                                getVMCStatus().EndSelection(false);
                                if (myProgEl[IndexSelected].ParamKey == "GrinderCalibration") {
                                    // The factor is height * 1000 / SelParam1 in integer
                                    // arithmetic; for example a height of 45 and SelParam1 of 100
                                    // gives 450. A SelParam1 of 0 throws DivideByZeroException.
                                    int i = getVMCStatus().Variflex_PastilleHeightLastSel * 1000 / getVMCStatus().SelParam1;
                                    // DEV_GRIND_2 stores into factor 1 and any other device into
                                    // factor 2; the matching tree element's description is
                                    // refreshed to show the new value.
                                    if (getVMCStatus().DeviceID == (int)eSelectionDevice.DEV_GRIND_2) {
                                        getVMCDataFile().VMCxxx.GrinderCalibrationFactor_1 = i;
                                        myProgEl[TAGINDEX_GRINDER_CALIB_FACTOR1].labelDesc = TRANSLATE(eMsgProg.GrinderCalibration_Desc) + getVMCDataFile().VMCxxx.GrinderCalibrationFactor_1;
                                    } else {
                                        getVMCDataFile().VMCxxx.GrinderCalibrationFactor_2 = i;
                                        myProgEl[TAGINDEX_GRINDER_CALIB_FACTOR2].labelDesc = TRANSLATE(eMsgProg.GrinderCalibration_Desc) + getVMCDataFile().VMCxxx.GrinderCalibrationFactor_2;
                                    }
                                    labelParamDesc.Text = String.Format(TRANSLATE(eMsgProg.GrinderCalibrationResult), getVMCStatus().Variflex_PastilleHeightLastSel, i);
                                } else {
                                    if (myProgEl[IndexSelected].ParamKey == "VMCGen_ConvFactor_Prod") {
                                        int vmcGenIndex = myProgEl[IndexSelected].ArrayIndex;
                                        // For production conversion factors, grinders 2 and 5 get
                                        // a fixed description; other devices get a description
                                        // built from the element's array index.
                                        if (getVMCStatus().DeviceID == (int)eSelectionDevice.DEV_GRIND_2 || getVMCStatus().DeviceID == (int)eSelectionDevice.DEV_GRIND_5) {
                                            labelParamDesc.Text = String.Format(TRANSLATE(eMsgProg.ConvFactor_Prod_Desc_2));
                                        } else {
                                            labelParamDesc.Text = priv_getDescrizioneFattoreCalibrazioneP(vmcGenIndex);
                                        }
                                    } else {
                                        // Other keys, such as the valve conversion factor started
                                        // by handleBtnProgAndFreevend, only get " - OK" appended.
                                        labelParamDesc.Text += " - OK";
                                    }
                                }

                                OperationActive = false;
                                hidePleaseWaitNow();
                                timerTask.setWhat(TimerTask.eTask.None);
                            }
                        }
                        break;
                    case TimerTask.eTask.GrinderCalibrationIntegrated:
                        // The integrated calibration only sets flags. It ends on Disponibile, or
                        // on InitialCheck or Errore with the KO flag set, and waits in any other
                        // state. OperationActive is not changed here.
                        if (timerTask.getCounter() * myTimer.Interval >= 2500) {
                            if (getVMCStatus().VMCstate == eVMCState.PreparazioneBevanda) {
                                integratedCalibrationInProgress = true;
                            } else {
                                if (getVMCStatus().VMCstate == eVMCState.Disponibile) {
                                    integratedCalibrationInProgress = false;
                                    timerTask.setWhat(TimerTask.eTask.None);
                                } else {
                                    if (getVMCStatus().VMCstate == eVMCState.InitialCheck || getVMCStatus().VMCstate == eVMCState.Errore) {
                                        integratedCalibrationKO = true;
                                        integratedCalibrationInProgress = false;
                                        timerTask.setWhat(TimerTask.eTask.None);
                                    }
                                }
                            }
                        }
                        break;
                    case TimerTask.eTask.Varigrind_SetRotation: {
                        bool isDone = false;
                        string myText = "current rotation: ";
                        // Array index 0 compares grinder A's rotation reported by the CPU with the
                        // configured target; any other index uses grinder B.
                        if (myProgEl[IndexSelected].ArrayIndex == 0) {
                            myText += getVMCStatus().Varigrind_RotationFromCPU_Grinder_A;
                            if (getVMCStatus().Varigrind_RotationFromCPU_Grinder_A == getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_A) {
                                isDone = true;
                            }
                        } else {
                            myText += getVMCStatus().Varigrind_RotationFromCPU_Grinder_B;
                            if (getVMCStatus().Varigrind_RotationFromCPU_Grinder_B == getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_B) {
                                isDone = true;
                            }
                        }

                        // The task ends when the reported rotation matches the target or 30000 ms
                        // after it started, whichever comes first.
                        if (isDone || Globals.getTimeNowMSec() - timerTask.getTimeStarted() >= 30000) {
                            OperationActive = false;
                            timerTask.setWhat(TimerTask.eTask.None);
                            hidePleaseWaitNow();
                        }
                        break;
                    }
                    case TimerTask.eTask.ModemTest:
                        // The task ends as soon as a payment system message arrives; the message
                        // is shown and then cleared so it is not shown again.
                        if (!(getVMCStatus().PaymentSystemMsg == "")) {
                            labelParamDesc.Text = getVMCStatus().PaymentSystemMsg;
                            getVMCStatus().PaymentSystemMsg = "";
                            OperationActive = false;
                            timerTask.setWhat(TimerTask.eTask.None);
                        }
                        // After 5000 ms OperationActive is released, but the task keeps waiting
                        // for a message.
                        if (timerTask.getCounter() * myTimer.Interval >= 5000) {
                            OperationActive = false;
                        }
                        break;
                    case TimerTask.eTask.XtraMenuProgramming: {
                        string mymsg;
                        // A message of exactly 32 characters is split into two 16-character lines;
                        // any other length is shown unchanged.
                        if (getVMCStatus().PaymentSystemMsg.Length != 32) {
                            mymsg = getVMCStatus().PaymentSystemMsg;
                        } else {
                            mymsg = getVMCStatus().PaymentSystemMsg.Substring(0, 16) + "\r" + getVMCStatus().PaymentSystemMsg.Substring(16, 16);
                        }
                        mymsg += "\r\t\tXtra buttons: 1=up, 2=down, 3=enter, 6=higher level";
                        // The label is written only when its text changes, which avoids resetting
                        // the same text on every tick.
                        if (labelParamDesc.Text != mymsg) {
                            labelParamDesc.Text = mymsg;
                        }
                        // The menu ends only after 2500 ms have passed and XtraStatus is no longer
                        // 5.
                        if (timerTask.getCounter() * myTimer.Interval >= 2500 && getVMCStatus().XtraStatus != 5) {
                            labelParamDesc.Text = "End programming menu";
                            OperationActive = false;
                            timerTask.setWhat(TimerTask.eTask.None);
                        }

                        break;
                    }
                    case TimerTask.eTask.Printer_DataAudit:
                        if (timerTask.getCounter() * myTimer.Interval >= 1500) {
                            // Printing has two phases. From PrintDAticketStatus 0, with
                            // PrinterState 160, the ticket is prepared and requested and the phase
                            // moves to 1. From phase 1, the first PrinterState other than 176 ends
                            // the task. It starts only if the phase is 0 when the task begins.
                            if (PrintDAticketStatus == 0 && getVMCStatus().PrinterState == 160) {
                                getVMCCom().PreparePrintStringDataAuditTicket(1);
                                getVMCCom().RequestPrinter = 1;
                                PrintDAticketStatus = 1;
                            } else if (PrintDAticketStatus == 1 && getVMCStatus().PrinterState != 176) {
                                labelParamDesc.Text = TRANSLATE(eMsgProg.PrinterFinished);
                                timerTask.setWhat(TimerTask.eTask.None);
                                OperationActive = false;
                            }
                        }
                        break;
                    case TimerTask.eTask.Printer_Test:
                    case TimerTask.eTask.Printer_ErrorLog:
                    case TimerTask.eTask.Printer_Barcode:
                        // These three print tasks share one end condition: at least 1500 ms
                        // elapsed and PrinterState no longer 176.
                        if ((timerTask.getCounter() * myTimer.Interval >= 1500) && getVMCStatus().PrinterState != 176) {
                            labelParamDesc.Text = TRANSLATE(eMsgProg.PrinterFinished);
                            timerTask.setWhat(TimerTask.eTask.None);
                            OperationActive = false;
                        }
                        break;
                    case TimerTask.eTask.DescalingActivation:
                        myTimer.Enabled = false;
                        closeWithRetCode(eFormRetCode.FORCE_SHOW_DESCALING_FROM_PROG);
                        break;
                    case TimerTask.eTask.SelectioWarmupActivation:
                        // If a warmup command is still pending, the machine has not entered
                        // warmup, and the command timeout has expired, the warmup state is reset.
                        if ((byte)eSelectionWarmupState.SEL_WARMUP_COMMAND == getVMCDataFile().SelectionWarmupState)
                            if (eVMCState.SelWarmupInProgress != getVMCStatus().VMCstate)
                                if (getVMCDataFile().SelectionWarmupCommandTimeoutIsExpired()) {
                                    Globals.DEBUGMSG("Test selection warmup timeout expired");
                                    getVMCDataFile().SelectionWarmupReset();
                                }

                        // The task ends as soon as the warmup state reads idle, whether it got
                        // there by itself or by the reset above.
                        if ((byte)eSelectionWarmupState.SEL_WARMUP_IDLE == getVMCDataFile().SelectionWarmupState) {
                            OperationActive = false;
                            timerTask.setWhat(TimerTask.eTask.None);
                            hidePleaseWaitNow();
                        }

                        break;
                    case TimerTask.eTask.debugMessage:
                        // This is a one-shot task: it shows debugMessage in the title label and
                        // goes back to None on the same tick.
                        labelProgTree.Text = debugMessage;
                        timerTask.setWhat(TimerTask.eTask.None);
                        break;
                    case TimerTask.eTask.VMCTouch_Calib:
                        // No action is taken, so this task stays active until something else
                        // changes it.
                        break;
                }
            }
        }

        /// <summary>
        /// Each column is padded with spaces to its width (on the left when right-aligned,
        /// otherwise on the right), then cut to that width. For example, widths {4,3,5} with
        /// "Coffee" left-aligned, "7" and "12" right-aligned give "Coff  7   12". COL_W needs at
        /// least three entries.
        /// </summary>
        private string buildDataAuditSubtree_formatRiga(int[] COL_W, string col1, bool bAlignRight1, string col2, bool bAlignRight2, string col3, bool bAlignRight3) {
            string riga = "";
            string myStr;
            if (bAlignRight1) {
                myStr = col1.PadLeft(COL_W[0], ' ');
            } else {
                myStr = col1.PadRight(COL_W[0], ' ');
            }

            if (myStr.Length > COL_W[0]) {
                myStr = myStr.Substring(0, COL_W[0]);
            }

            riga += myStr;
            if (bAlignRight2) {
                myStr = col2.PadLeft(COL_W[1], ' ');
            } else {
                myStr = col2.PadRight(COL_W[1], ' ');
            }

            if (myStr.Length > COL_W[1]) {
                myStr = myStr.Substring(0, COL_W[1]);
            }

            riga += myStr;
            if (bAlignRight3) {
                myStr = col3.PadLeft(COL_W[2], ' ');
            } else {
                myStr = col3.PadRight(COL_W[2], ' ');
            }

            if (myStr.Length > COL_W[2]) {
                myStr = myStr.Substring(0, COL_W[2]);
            }

            return riga + myStr;
        }

        /// <summary>
        /// In update mode only the text of child iNode changes. Otherwise a child is added and
        /// styled by the type of selection iNode, so the node order must follow the VMCSelections
        /// order. Inactive selections are dark gray italic (bold is dropped), preselections orange,
        /// and all others blue.
        /// </summary>
        private TreeNode buildDataAuditSubtree_addNodeL2(bool bOnlyUpdateText, TreeNode root, string msg, Font font, bool isBold, int iNode) {
            TreeNode chld;
            if (bOnlyUpdateText) {
                chld = root.Nodes[iNode];
                chld.Text = msg;
            } else {
                Font font2 = font;
                chld = root.Nodes.Add(msg);

                if (isBold) {
                    font2 = new Font(font, FontStyle.Bold);
                }

                switch (getVMCDataFile().VMCSelections[iNode].getSelectionType()) {
                    case eVMCSelectionType.notActive:
                        chld.ForeColor = Color.DarkGray;
                        font2 = new Font(font, FontStyle.Italic);
                        break;
                    case eVMCSelectionType.presel:
                        chld.ForeColor = Color.Orange;
                        chld.NodeFont = font2;
                        break;
                    default:
                        chld.ForeColor = Color.Blue;
                        break;
                }

                chld.NodeFont = font2;
            }
            return chld;
        }

        /// <summary>
        /// In update mode the existing child at rootChild is relabeled and rootChild moves to the
        /// next one, so repeated calls walk the children in creation order. In add mode rootChild
        /// is left unchanged.
        /// </summary>
        private TreeNode buildDataAuditSubtree_addNode(bool bOnlyUpdateText, TreeNode root, ref int rootChild, string msg, Font font) {
            TreeNode treeNode;
            if (bOnlyUpdateText) {
                treeNode = root.Nodes[rootChild++];
                treeNode.Text = msg;
            } else {
                treeNode = root.Nodes.Add(msg);
                treeNode.NodeFont = font;
            }
            return treeNode;
        }
    }
}
