/*
 * Handles the programming form's action button. The selected tree node's tag, or else the ParamKey
 * of the selected programming element, picks one action: rename a selection, start a free or test
 * vend, run a device test, wash, calibrate or print, or reset counters and logs. Each branch works
 * on the objects returned by getVMCDataFile, getVMCStatus and getVMCCom, and on the myProgEl array
 * indexed by IndexSelected. OperationActive is raised on entry. Branches that finish at once lower
 * it again, while branches that hand a longer job to timerTask through setWhat leave it raised.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;

namespace galneTra.Prog
{
	public partial class FormProg01 : FormWithReturnCode
	{
		#region declaration


        #endregion

        #region paramButton_Click
        /// <summary>
        /// Entry point for the button. The first matching branch runs: tag ranges are checked
        /// first, then ParamKey values in order. Any early return that follows a failed
        /// precondition writes a message to labelParamDesc and lowers OperationActive.
        /// </summary>
        private void paramButton_Click(object sender, EventArgs e)
		{
			// A disabled button exits here, before OperationActive is raised, so the flag keeps
			// whatever value it already had.
			if (paramButton.Enabled == false)
				return;
			OperationActive = true;
            
			// A node with no Tag is treated as tag 0, which falls outside both tag ranges below,
			// so the ParamKey branches decide.
			int tagIndex = 0;
			if (treeViewProg.SelectedNode.Tag != null)
			{
				tagIndex = (System.Int32)treeViewProg.SelectedNode.Tag;
			}

			// Both range bounds are exclusive. A tag strictly between the audit-field bounds is a
			// read-only node, so nothing happens.
			if ((tagIndex > TAGINDEX_NODE_AUDITFIELD) && (tagIndex < TAGINDEX_NODE_AUDITFIELD_MAX))
			{
				OperationActive = false;
				return;
			}
            else if ((tagIndex > TAGINDEX_NODE_SELNAME) && (tagIndex < TAGINDEX_NODE_SELNAME_MAX))
			{
                // Finds which selection this node starts by matching the tag against
                // TAGINDEX_INIZIO_SELEZIONE. Position s stands for selection number s+1, so s = 0
                // is selection 1.
                for (int s = 0; s < TAGINDEX_INIZIO_SELEZIONE.Length; s++)
				{
					if (tagIndex == TAGINDEX_INIZIO_SELEZIONE[s])
					{
						string newText = paramCombo.SelectedItem.ToString();
						// The data file is touched only when the combo text differs from the
						// current display name. Picking the same name leaves the node colour and
						// text unchanged.
						if (newText != getVMCDataFile().GetSelectionDisplayName((byte)(s + 1)))
						{
							showPleaseWait(1);
							this.SuspendLayout();

							getVMCDataFile().VMCSelections[s].SelDisplayName = newText;

							// Blue marks the node as edited, and its text is rebuilt through
							// TRANSLATE with the 1-based selection number and the new name.
							treeViewProg.SelectedNode.ForeColor = Color.Blue;
							treeViewProg.SelectedNode.Text = TRANSLATE(eMsgProg.SelNameTitle,s + 1,newText);

							this.ResumeLayout();
							hidePleaseWait();
							this.Refresh();
						}
						break;
					}
				}
				OperationActive = false;
				return; 
            }
            #region free vend
            else if (myProgEl[IndexSelected].ParamKey == "FreeVend" ||
                myProgEl[IndexSelected].ParamKey == "FreeVend_AccLess")
            {
                // SelNum is 1-based, so it is reduced by one wherever it indexes VMCSelections.
                byte sel_num = myProgEl[IndexSelected].SelNum;

				if (getVMCDataFile().VMCSelections[sel_num - 1].getSelectionType() == eVMCSelectionType.notActive)
				{
					labelParamDesc.Text = TRANSLATE(eMsgProg.SelType_1NotActive);
					OperationActive = false;
					return;
				}
                
				// The availability check returns an error code. None and UseYourCup both let the
				// vend go ahead, and every other code is translated into the description label.
				eVMCSelectionAvailError retErr = getVMCStatus().isSelectionAvailableEx(sel_num, false, eLockMode.UNLOCK);
				switch(retErr)
				{
					case eVMCSelectionAvailError.None:
					case eVMCSelectionAvailError.UseYourCup:
						{
							if (getVMCStatus().isVMCReady() == false)
							{
								labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);
								OperationActive = false;
								return;
							
							}
                            // The accessory-less variant prepares its own selection overrides. The
                            // normal free vend instead refuses to start while the cup sensor still
                            // detects a cup.
                            if (myProgEl[IndexSelected].ParamKey == "FreeVend_AccLess")
                                FreeVend_AccLess_Init();
                            else
                            {
                                if (getVMCStatus().isSensorCupDetecting())
                                {
                                    labelParamDesc.Text = TRANSLATE(eMsgUsr.SelNotAvailable_RemoveCup);
                                    OperationActive = false;
                                    return;
                                }
                            }

                            // FreeVend_AccLess_Init has just set DeltaSug to -3. Resetting to the
                            // default only for the other key keeps that value in place.
                            if (myProgEl[IndexSelected].ParamKey != "FreeVend_AccLess")
                                getVMCStatus().DeltaSug = getVMCStatus().DeltaSugDefault;
                            // Prepares the status as a zero-price TestVend for sel_num and then
                            // raises the request to the CPU. SelectionPressed is set only after
                            // the request is raised.
                            getVMCStatus().InitializeSel(sel_num);
                            getVMCStatus().SelPriceGPU = 0;
                            getVMCStatus().selectionMode = eSelectionMode.TestVend;
                            getVMCStatus().SetSelectionRequestToCPU();
                            getVMCStatus().SelectionPressed = sel_num;

                            if (getVMCDataFile().VMCPay.paymentMode == eVMCPaymentMode.ExecutivePriceHolding)
						    {
                                getVMCCom().ComStatus = (byte)StatusGPU.PaymentReady; //per avviare la selezione devo avere il gett=>5
						    }

							// fms is restarted and given 60 plus the three translated messages for
							// init, in progress and finished. timerTask then drives the free vend
							// until it ends.
							fms.begin(0);

                            fms.test_start(60, false, labelParamDesc,
                                                      TRANSLATE(eMsgProg.FreeVendSelInit, sel_num),
                                                      TRANSLATE(eMsgProg.FreeVendSelInProgress, sel_num),
                                                      TRANSLATE(eMsgProg.FreeVendSelFinished, sel_num),
                                                      "");
                            this.Refresh();
							timerTask.setWhat(TimerTask.eTask.FreeVend);
							break;

						}
					default:
						{
							labelParamDesc.Text = getVMCStatus().translateSelectionAvailError(retErr);
							OperationActive = false;
							return;
						}
				}

			} 
			else if (myProgEl[IndexSelected].ParamKey == "FreeVendStartEvent") 
			{
				// Writes a free-vend start event carrying the element's value, then rescans the
				// events so FreeVendStartEvent_Nhours is updated before it is read.
				getVMCDataAudit().WriteEvent_FreeVendStart((int)myProgEl[IndexSelected].value);
				getVMCDataAudit().scanEventsForFreevendStart();
				if (getVMCStatus().FreeVendStartEvent_Nhours == 0)
				{
					labelParamDesc.Text = TRANSLATE(eMsgProg.FreevendHoursActionDisabled);
				} 
				else 
				{
					// The enabled message shows the hour count, the current time, and the current
					// time plus that many hours. For example, 4 hours at 10:00 gives 14:00.
					labelParamDesc.Text = TRANSLATE(eMsgProg.FreevendHoursActionEnabled, getVMCStatus().FreeVendStartEvent_Nhours, DateTime.Now, DateTime.Now.AddHours((double)getVMCStatus().FreeVendStartEvent_Nhours));
				}
				OperationActive = false;
            }
            #region calibrazione prodotto
            else if (myProgEl[IndexSelected].ParamKey == "VMCGen_ConvFactor_Prod")
            {
                // For DeviceID 0x15 or 0x16 the calibration needs fc_presenza_gruppo. Without it
                // the method returns without writing any message.
                if (getVMCStatus().DeviceID == 0x15 || getVMCStatus().DeviceID == 0x16)
                {
                    if (!getVMCStatus().fc_presenza_gruppo)
                    {
                        OperationActive = false;
                        return;
                    }
                }
                if (getVMCStatus().isVMCReady() == false)
                {
                    labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);
                    OperationActive = false;
                    return;
                }
                if (getVMCStatus().GroupEspressoCode == 8)
                {
                    //integrata 
                    labelParamDesc.Text = Globals.getLocale().getOFFDescription("8");
                    OperationActive = false;
                    return;
                }

                // carica in conv la lista dei fattori di conversione dalla struttura IN PROG
                VMCdataFile.ConvFactorP[] conv = getVMCDataFile().getListaFattoriDiConversioneProd();
                int indArray = myProgEl[IndexSelected].ArrayIndex;
                decimal mlInputati = myProgEl[IndexSelected].value;

                // Derives a product conversion factor from the millilitres entered, with 10.0 as
                // the second argument. Only when it differs from the stored one is it written back
                // and recipe times recalculated, and that call takes both the product and valve
                // lists.
                VMCdataFile.ConvFactorP newConvFactor = getVMCDataFile().VMCGen.calcConversionFactorProd(mlInputati, 10.0M);
                if (newConvFactor != conv[indArray])
                {
                    conv[indArray] = newConvFactor;
                    VMCdataFile.ConvFactorVH[] con_vh = getVMCDataFile().getListaFattoriDiConversioneValveH();
                    getVMCDataFile().impostaNuoviFattoriDiConversioneERicalcolaTempiRicette(conv, con_vh);
                }

                // The device id is pgIntegrato1 offset by the array index, so index 1 addresses
                // the device after pgIntegrato1. Both test parameters are 0x3c when
                // EspressoGroupType is 3 and 0x28 otherwise.
                byte devid = (byte)(eDeviceId.pgIntegrato1 + myProgEl[IndexSelected].ArrayIndex);
                byte param1 = getVMCDataFile().VMCAdv.EspressoGroupType == 3 ? (byte)0x3c : (byte)0x28;
                ushort param2 = getVMCDataFile().VMCAdv.EspressoGroupType == 3 ? (ushort)0x3c : (ushort)0x28;
                // The flag is raised and the timer task set before the test command is sent.
                integratedCalibrationInProgress = true; 
				timerTask.setWhat(TimerTask.eTask.GrinderCalibrationIntegrated);
                getVMCCom().runDeviceTest(devid, param2, param1, 0);
                string labstr = String.Empty;
                // Spins on the UI thread, refreshing the wait indicator and label, until
                // integratedCalibrationInProgress turns false. Nothing inside the loop clears the
                // flag. The result is then read from integratedCalibrationKO.
                while (integratedCalibrationInProgress)
                {
                    showPleaseWait(1);
                    labstr = TRANSLATE(eMsgProg.Calibration_In_Progress);
                    if (labelParamDesc.Text != labstr)
                    {
                        labelParamDesc.Text = labstr;
                    }
                }
                if (integratedCalibrationKO)
                {
                    labelParamDesc.Text = TRANSLATE(eMsgProg.Calibration_Failed);
                }
                else
                {
                    labelParamDesc.Text = getIntegratedCalibrationResultDesc(indArray);
                }
                OperationActive = false;
                hidePleaseWait();
            }
            #endregion
            #region calibrazione dosi
            else if (myProgEl[IndexSelected].ParamKey == "VMCGen_ConvFactor_ValveH")
            {
                showPleaseWait(1);
                VMCdataFile.ConvFactorVH[] conv = getVMCDataFile().getListaFattoriDiConversioneValveH();
                int indArray = myProgEl[IndexSelected].ArrayIndex;
                decimal mlInputati = myProgEl[IndexSelected].value;
                // The valve speed comes from the element's first additional parameter, parsed as
                // an int. Non-numeric text makes int.Parse throw.
                eValveSpeed speed = (eValveSpeed)int.Parse(myProgEl[IndexSelected].getAdditionalParam1());

                VMCdataFile.SingleConvFactorVH newConvFactor = getVMCDataFile().VMCGen.calcSingleConversionFactorVH(mlInputati, 10.0M);
                Globals.DEBUGMSG("VH_CALIB: mlInputati=" + mlInputati.ToString());
                Globals.DEBUGMSG("VH_CALIB: fh internal=" + newConvFactor.internal_get_ml_sec_per_10().ToString());
                // Compares only the factor stored for this valve and speed. If it differs, only
                // that speed's factor is replaced, and recipe times are recalculated with the
                // unchanged product list.
                if (newConvFactor != conv[indArray].getSingleFactor(speed))
                {
                    conv[indArray].setSingleFactor(speed, newConvFactor);
                    VMCdataFile.ConvFactorP[] con_vp = getVMCDataFile().getListaFattoriDiConversioneProd();
                    getVMCDataFile().impostaNuoviFattoriDiConversioneERicalcolaTempiRicette(con_vp, conv);
                    Globals.DEBUGMSG("VH_CALIB: fh internal (post conv)=" + newConvFactor.internal_get_ml_sec_per_10().ToString());
                }
                OperationActive = false;
                labelParamDesc.Text = priv_getDescrizioneFattoreCalibrazioneVH(speed, indArray);
                hidePleaseWait();
            }
            #endregion
            else if (myProgEl[IndexSelected].ParamKey == "DeviceTest" ||
						myProgEl[IndexSelected].ParamKey == "VMCSelections_DurationTime" ||
                        myProgEl[IndexSelected].ParamKey == "VMCSelections_SelParam1")
			{
				if (getVMCStatus().isVMCReady() == false)
				{
					labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);
					OperationActive = false;
					return;
				}

				labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestInitializing);
				// myDeviceID starts at 0 and dur at 0. An array index of 32 or more therefore
				// keeps device id 0 unless a later branch assigns one.
				myDeviceID = 0;
				ushort dur = 0;

				byte ndevices = getVMCDataFile().getNumDevices();

				if (myProgEl[IndexSelected].ParamKey == "DeviceTest")
				{
					if (myProgEl[IndexSelected].ArrayIndex < 32)
					{
						myDeviceID = getVMCDataFile().getDeviceIDByIndex((byte)myProgEl[IndexSelected].ArrayIndex);
					}
					dur = (ushort)paramNumeric.Value;
                    //il parametro 2 è in configurazione se devic id diverso double speed
                    byte param2 = (byte)myProgEl[TAGINDEX_DEVICE_TEST_PARAM1].value;

					// Array indices below ndevices test a real device. The next three indices
					// after ndevices map to extra LED-based tests: a plain LED test, a cup-cover
					// test and a tea-bag test.
					if (myProgEl[IndexSelected].ArrayIndex < ndevices)
					{
						getVMCCom().runDeviceTest(myDeviceID, dur, param2, 0);
					}
					else if (myProgEl[IndexSelected].ArrayIndex == ndevices)
					{
						myDeviceID = (byte)eDeviceId.led;    //led	
						getVMCCom().runDeviceTest(myDeviceID, 2, 0, 0, true, false, false);
					}
					else if (myProgEl[IndexSelected].ArrayIndex == ndevices + 1)
					{
						// Index NumSelections is the zero-based slot just after the last
						// configured selection. It is filled as a one-ignition selection on device
						// 31 and then vended as selection number sel+1.
						byte sel = getVMCDataFile().VMCGen.NumSelections;
                    
						getVMCDataFile().VMCSelections[sel].setSelectionType(eVMCSelectionType.active);
						getVMCDataFile().VMCSelections[sel].FlagCupSize = 0x02;
						getVMCDataFile().VMCSelections[sel].FlagSpade = 0x00;
						getVMCDataFile().VMCSelections[sel].FlagReleaseTea = 0x01;
						getVMCDataFile().VMCSelections[sel].FlagReleaseCupCover = 0x00;
						getVMCDataFile().VMCSelections[sel].ArmDelay = (byte)0;
						getVMCDataFile().VMCSelections[sel].NumAccensioni = (byte)1;
						getVMCDataFile().VMCSelections[sel].DeviceID[0] = 31;
						getVMCDataFile().VMCSelections[sel].internal_setIgnitionDuration(0, new VMCdataFile.SelDuration((ushort)0x02));
						getVMCDataFile().VMCSelections[sel].DelayTime[0] = (byte)0;
						getVMCDataFile().VMCSelections[sel].ProductVar[0] = (byte)0;
						getVMCDataFile().VMCSelections[sel].internal_setIgnitionParam1(0, new VMCdataFile.SelParam1((byte)0x0f));
						getVMCDataFile().VMCSelections[sel].ignitionParam2[0] = (byte)0;
      
						getVMCStatus().InitializeSel((byte)(sel + 1));
						getVMCStatus().SelPriceGPU = 0;
						getVMCStatus().selectionMode = eSelectionMode.TestVend;
						getVMCStatus().SetSelectionRequestToCPU();
						timerTask.setWhat(TimerTask.eTask.DeviceTest);
						return;
					}
					else if (myProgEl[IndexSelected].ArrayIndex == ndevices + 2)
					{
						// The cup-cover test runs only when CoverState is exactly 100. Otherwise
						// the current state value is shown in the message.
						if (getVMCStatus().CoverState != 100)
						{
							labelParamDesc.Text = String.Format(TRANSLATE(eMsgProg.DeviceTestCupCoverNotReady), getVMCStatus().CoverState);
							OperationActive = false;
							return;
						}
						myDeviceID = (byte)eDeviceId.led;    //led	
						getVMCCom().runDeviceTest(myDeviceID, 140, 0, 0, false, false, true);
					}
					else if (myProgEl[IndexSelected].ArrayIndex == ndevices + 3)
					{
						// The tea-bag test likewise needs TeaBagState equal to 100.
						if (getVMCStatus().TeaBagState != 100)
						{
							labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestTeaBagNotReady , getVMCStatus().TeaBagState);
							OperationActive = false;
							return;
						}
						myDeviceID = (byte)eDeviceId.led;
						getVMCCom().runDeviceTest(myDeviceID, 110, 0, 0, false, true, false);
					}
				}
				else
				{
					if (getVMCStatus().isSensorCupDetecting())
					{
						labelParamDesc.Text = TRANSLATE(eMsgUsr.SelNotAvailable_RemoveCup);
						OperationActive = false;
						return;
					}

					// Tests one ignition of a selection using the device, duration and param1
					// stored for it. For VMCSelections_SelParam1 the duration is forced to 0, so
					// only param1 is sent with a real value.
					int selIndex = myProgEl[IndexSelected].SelNum-1;
					int ignIndex = myProgEl[IndexSelected].ArrayIndex;
					myDeviceID = getVMCDataFile().VMCSelections[selIndex].DeviceID[ignIndex];
					dur = getVMCDataFile().VMCSelections[selIndex].getIgnitionDuration(ignIndex).viewAs_raw();
                    if (myProgEl[IndexSelected].ParamKey == "VMCSelections_SelParam1")
                        dur = 0;
                    byte param2 = getVMCDataFile().VMCSelections[selIndex].getIgnitionParam1(ignIndex).viewAs_raw();
					getVMCCom().runDeviceTest(myDeviceID, dur, param2, 0);
				}
				timerTask.setWhat(TimerTask.eTask.DeviceTest);
			}
			else if (myProgEl[IndexSelected].ParamKey == "VMCSelections_AddAccensione")
			{
				// Pending node values are saved first, because the tree is rebuilt from the data
				// file after the ignition is inserted.
				SaveNodesVal();
				int savedIndexSelected = IndexSelected;

				int indSel = myProgEl[IndexSelected].SelNum - 1;
				int indIgn = (int)myProgEl[IndexSelected].value;
                // Clamps the requested 1-based position to 1..NumAccensioni+1 and then makes it
                // zero-based. With 3 ignitions, an entry of 9 becomes 4, which is index 3 and
                // appends at the end.
                if (indIgn < 1)
                    indIgn = 1;
				if (indIgn > getVMCDataFile().VMCSelections[indSel].NumAccensioni + 1)
					indIgn = getVMCDataFile().VMCSelections[indSel].NumAccensioni + 1;
				indIgn--;
				Globals.DEBUGMSG("add accensione. Sel=" + (indSel+1).ToString() + ", accensione=" + indIgn.ToString());

				showPleaseWait(1);
				this.SuspendLayout();

				getVMCDataFile().VMCSelections[indSel].addIgnitionAtPos(indIgn);
            
				treeViewProg.Nodes.Clear();
				BuildProgTree();
				// After the rebuild, selection moves to the element 2 + 5*indIgn past the saved
				// index. For index 1 that is seven elements further on.
				treeViewProg.SelectedNode = myProgEl[savedIndexSelected + (2 + 5 * indIgn)].pNode;
            
				this.ResumeLayout();
				hidePleaseWaitNow();
				OperationActive = false;
				treeViewProg.Focus();
                treeViewEvent();
			}
			else if (myProgEl[IndexSelected].ParamKey == "VMCSelections_RemoveAccensione")
			{
				int indSel = myProgEl[IndexSelected].SelNum - 1;
				int indIgn = (int)myProgEl[IndexSelected].value;
                // Removal clamps to 1..NumAccensioni, so an entry of 0 removes the first ignition
                // (index 0).
                if (indIgn < 1)
                    indIgn = 1;
				if (indIgn > getVMCDataFile().VMCSelections[indSel].NumAccensioni)
					indIgn = getVMCDataFile().VMCSelections[indSel].NumAccensioni;
				indIgn--;
				Globals.DEBUGMSG("Remove accensione. Sel=" + (indSel+1).ToString() + ", accensione=" + indIgn.ToString());

				int savedIndexSelected = IndexSelected;

				showPleaseWait(1);
				this.SuspendLayout();

				getVMCDataFile().VMCSelections[indSel].removeIgnitionAtPos(indIgn);

				treeViewProg.Nodes.Clear();
				BuildProgTree();
				// The node after the saved index is selected while layout is suspended. Once
				// layout resumes, the saved index itself is reselected before focus returns to the
				// tree.
				treeViewProg.SelectedNode = myProgEl[savedIndexSelected+1].pNode;
            
				this.ResumeLayout();
				hidePleaseWaitNow();
				OperationActive = false;
				treeViewProg.SelectedNode = myProgEl[savedIndexSelected].pNode;
				treeViewProg.Focus();
                treeViewEvent();
			}
			else if (myProgEl[IndexSelected].ParamKey == "Washing")
			{
				if (getVMCStatus().isVMCReady() == false)
				{
					labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);
					OperationActive = false;
					return;
				}
                // noCup is set before the wash starts. NUM_EVENTS_TO_DISPLAY is passed as the
                // duration of the device test.
                getVMCDataFile().noCup = true;
                labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestInitializing);
                // Indices below NumMixers wash mixer miscela0+index and also log a washing-start
                // event. Higher indices map to device 91 + index − NumMixers; with 4 mixers, index
                // 5 gives device 92.
                if (myProgEl[IndexSelected].ArrayIndex < getVMCDataFile().VMCGen.NumMixers)
                {
                    byte flag = myProgEl[IndexSelected].ArrayIndex;
                    getVMCCom().runDeviceTest((byte)(eDeviceId.miscela0 + flag), (ushort)NUM_EVENTS_TO_DISPLAY, 0, 0);
                    getVMCDataAudit().WriteEvent_WashingStart(1);
                }
				else if (myProgEl[IndexSelected].ArrayIndex >= getVMCDataFile().VMCGen.NumMixers )
				{
					byte deviceId_flag = (byte)(91 + myProgEl[IndexSelected].ArrayIndex - getVMCDataFile().VMCGen.NumMixers);
					getVMCCom().runDeviceTest(deviceId_flag, (ushort)NUM_EVENTS_TO_DISPLAY, 0, 0);
				}
				  timerTask.setWhat(TimerTask.eTask.Washing);
			}
			else if (myProgEl[IndexSelected].ParamKey == "LavaggioSanitario")
			{
				// LavaggioSanitario_state drives a two-step flow. From state 0 the VMC must be
				// ready, the command and the numeric value are queued, and the state becomes 1. In
				// any other state the next press sets state 3 and raises the request again.
				if (getVMCCom().LavaggioSanitario_state == 0)
				{
					if (getVMCStatus().isVMCReady() == false)
					{
						labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);
						OperationActive = false;
						return;
					}
					paramButton.Visible = false;
					paramNumeric.Visible = false;
					labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestInitializing);
					getVMCCom().CommandCPUGettType = 0x0A;
					getVMCCom().CommandCPUGettParam = (ushort)paramNumeric.Value;
					getVMCCom().LavaggioSanitario_state = 1;
					getVMCCom().RequestCPUGett = 1;
					timerTask.setWhat(TimerTask.eTask.LavaggioSanitario);
				} else {
					paramButton.Visible = false;
					labelParamDesc.Text = "starting washing...";
					getVMCCom().LavaggioSanitario_state = 3;
					getVMCCom().RequestCPUGett = 1;
				}
			}
			else if (myProgEl[IndexSelected].ParamKey == "Printer_Test")
			{
				// Each printer action runs only when PrinterState equals 160. Otherwise the raw
				// state number is appended to the not-ready message.
				if (getVMCStatus().PrinterState != 160)
				{
					labelParamDesc.Text = TRANSLATE(eMsgProg.PrinterNotReady) + " " +  getVMCStatus().PrinterState.ToString();
					OperationActive = false;
					return;
				}
				labelParamDesc.Text = TRANSLATE(eMsgProg.PrinterPrinting);
				getVMCCom().PreparePrintStringTicket();
				getVMCCom().RequestPrinter = 1;
				timerTask.setWhat(TimerTask.eTask.Printer_Test);

			}
			else if (myProgEl[IndexSelected].ParamKey == "Printer_DataAudit")
			{
				// PrintDAticketStatus is cleared before the readiness check, so it is reset even
				// when the printer is not ready.
				PrintDAticketStatus = 0;

				if (getVMCStatus().PrinterState != 160)
				{
					labelParamDesc.Text = TRANSLATE(eMsgProg.PrinterNotReady) + " " +  getVMCStatus().PrinterState.ToString();
					OperationActive = false;
					return;
				}
				labelParamDesc.Text = TRANSLATE(eMsgProg.PrinterPrinting);
                getVMCCom().CommandCPUGettType = 0x05;
               	getVMCCom().RequestCPUGett = 1;
				timerTask.setWhat(TimerTask.eTask.Printer_DataAudit);
			}
			else if (myProgEl[IndexSelected].ParamKey == "Printer_ErrorLog")
			{
				if (getVMCStatus().PrinterState != 160)
				{
					labelParamDesc.Text = TRANSLATE(eMsgProg.PrinterNotReady) + " " +  getVMCStatus().PrinterState.ToString();
					OperationActive = false;
					return;
				}
				labelParamDesc.Text = TRANSLATE(eMsgProg.PrinterPrinting);
				// Builds the ticket as a dated header followed by each returned error line, every
				// one ended with a carriage return. Only the first difNumEventi entries of the
				// array are used.
				getVMCCom().PrinterString = "Error List " + String.Format("{0:dd/MM/yyyy HH:mm}",DateTime.Now) + "\r";

				int difNumEventi = 0;
				string[] ret = getVMCDataAudit().readLastEvents_Errors(NUM_EVENTS_TO_DISPLAY, ref difNumEventi);
				for (int i = 0; i < difNumEventi; i++)
				{
					getVMCCom().PrinterString += ret[i] + "\r";
				}
				// PrintBufferIndex is rewound to the start of the new string before printing is
				// requested.
				getVMCCom().PrintBufferIndex = 0;
				getVMCCom().RequestPrinter = 1;
				timerTask.setWhat(TimerTask.eTask.Printer_ErrorLog);

			}
			else if (myProgEl[IndexSelected].ParamKey == "Printer_Barcode")
			{
				if (getVMCStatus().PrinterState != 160)
				{
					labelParamDesc.Text = TRANSLATE(eMsgProg.PrinterNotReady) + " " + getVMCStatus().PrinterState.ToString();
					OperationActive = false;
					return;
				}
				labelParamDesc.Text = TRANSLATE(eMsgProg.PrinterPrinting);
                getVMCCom().PreparePrintStringBarcode("3342880017561");
                getVMCCom().RequestPrinter = 1;
				timerTask.setWhat(TimerTask.eTask.Printer_Barcode);
			}
			else if (myProgEl[IndexSelected].ParamKey == "DecounterReset")
			{
				int adI = myProgEl[IndexSelected].ArrayIndex;
                // Zeroes the decounter at this array index and persists the counter file. The
                // element just before this one in the tree is zeroed to match.
                getVMCDataAudit().DACounter.decounters[adI] = 0;

                //imposta uguale la precedente. non è precisissimo
                myProgEl[IndexSelected-1].value = 0;
                
				getVMCDataAudit().counterFile_serializeAndWrite();
				labelParamDesc.Text = TRANSLATE(eMsgProg.DecounterFinished);
                OperationActive = false;
			}
			else if (myProgEl[IndexSelected].ParamKey == "DA_PartialReset")
			{
				// Writes the reset event, sends command 0x08 with parameter 1 to the CPU, clears
				// the partial counters in the file, then rebuilds the tree so it shows zeroed
				// values.
				getVMCDataAudit().WriteEvent_ResetPartialMan();
				showPleaseWait(1);

				// invoca reset processore per i parziali
                getVMCCom().CommandCPUGettType = 0x08;
                getVMCCom().CommandCPUGettParam = 1;
				getVMCCom().RequestCPUGett = 1;

                getVMCDataAudit().counterFile_resetPartialCountersAndWriteFile();

				SaveNodesVal();
				treeViewProg.Nodes.Clear();
				buildTree();

				labelParamDesc.Text = TRANSLATE(eMsgProg.DA_ResetPartialFinished);
				hidePleaseWait();
				this.Refresh();
				Thread.Sleep(100);
				OperationActive = false;
			}
			else if (myProgEl[IndexSelected].ParamKey == "DA_FullReset")
			{
				// invoca reset processore per i totali
                getVMCCom().CommandCPUGettType = 0x08;
                getVMCCom().CommandCPUGettParam = 2;
				getVMCCom().RequestCPUGett = 1;

                Globals.fullResetDataAuditFiles();

				treeViewProg.Nodes.Clear();
				BuildProgTree();

				labelParamDesc.Text = TRANSLATE(eMsgProg.DA_ResetFullFinished);
				OperationActive = false;
			}
       		else if (myProgEl[IndexSelected].ParamKey == "EventLog_Reset")
			{
				getVMCDataAudit().WriteEvent_ResetErrorLog();
				showPleaseWait(1);
				SaveNodesVal();
				buildTree();
				labelParamDesc.Text = TRANSLATE(eMsgProg.ErrorsLogResetFinished);
				hidePleaseWait();
				this.Refresh();
				Thread.Sleep(100);
				OperationActive = false;
			}
			else if (myProgEl[IndexSelected].ParamKey == "LogLavaggi_Reset")
			{
				getVMCDataAudit().WriteEvent_ResetLogLavaggi();
				showPleaseWait(1);
				SaveNodesVal();
				buildTree();
				labelParamDesc.Text = "done";
				hidePleaseWait();
				this.Refresh();
				Thread.Sleep(100);
				OperationActive = false;
			}
			else if (myProgEl[IndexSelected].ParamKey == "VMCPay_MDBCoinEject")
			{				
                labelParamDesc.Text = TRANSLATE(eMsgProg.PaymentMDBCoinEjectFinished);
				// The numeric control is 1-based: a value of 1 ejects from tube index 0. That
				// tube's value is added to both the partial and the total change-giver ejected
				// counters.
				int index = Convert.ToInt32(paramNumeric.Value) - 1;

				getVMCCom().CommandCPUGettType = 0x02;
				getVMCCom().CommandCPUGettParam = (ushort)index;
				getVMCCom().RequestCPUGett = 1;

                ushort v = getVMCDataFile().VMCPay.TubeVal[index];
                getVMCDataAudit().DACounter.partValueEjectedChangeGiver += v;
                getVMCDataAudit().DACounter.totValueEjectedChangeGiver += v;

				this.Refresh();
				Thread.Sleep(200);
				OperationActive = false;
			}
			else if (myProgEl[IndexSelected].ParamKey == "VMCPay_MassSetPrice")
			{
				// Scans myProgEl from the start and writes the numeric value into each
				// VMCSelections_Prices element whose ArrayIndex matches. It stops once
				// NumSelections matches have been found.
				byte arrIdx = myProgEl[IndexSelected].ArrayIndex;
				int ind = 0;
				//conto le selezioni, quando so di averle fatte tutte esco e non faccio infiniti cicli
				int numSelectionTrovate = 0;
				while (numSelectionTrovate < getVMCDataFile().VMCGen.NumSelections)
				{
					if (myProgEl[ind].ParamKey == "VMCSelections_Prices")
					{
						if (myProgEl[ind].ArrayIndex == arrIdx)
						{
							myProgEl[ind].value = paramNumeric.Value;
							numSelectionTrovate++;
						}
					}
					ind++;
				}
				labelParamDesc.Text = "All prices are set";
				OperationActive = false;
			}
			else if (myProgEl[IndexSelected].ParamKey == "GrinderCalibration")
			{
				if (getVMCStatus().isVMCReady() == false)
				{
					labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);
					OperationActive = false;
					return;					
				}
				byte deviceID = (byte)(eDeviceId.pgIntegrato1 + myProgEl[IndexSelected].ArrayIndex);
				// The same 0x3c/0x28 choice on EspressoGroupType as in product calibration. The
				// numeric control supplies the second parameter.
				ushort dur = getVMCDataFile().VMCAdv.EspressoGroupType == 3 ? (ushort)0x3c : (ushort)0x28;		//solo significativo con ret espressi

				getVMCCom().runDeviceTest(deviceID, dur, (byte)paramNumeric.Value, 0);
				showPleaseWait(1);
				timerTask.setWhat(TimerTask.eTask.GrinderCalibration);
			}
			else if (myProgEl[IndexSelected].ParamKey == "VMCxxx_Varigrind_Rotation_Grinder")
			{
				if (getVMCStatus().isVMCReady() == false)
				{
					labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);
					OperationActive = false;
					return;					
				}
				getVMCCom().CommandCPUGettType = 0x14;
				getVMCCom().RequestCPUGett = 1;
				// The array index is sent as the command parameter and picks which grinder's
				// rotation value, A for 0 and B otherwise, is stored in VMCxxx.
				getVMCCom().CommandCPUGettParam = myProgEl[IndexSelected].ArrayIndex;
				if (myProgEl[IndexSelected].ArrayIndex == 0)
					getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_A = (ushort)myProgEl[IndexSelected].value;
				else
					getVMCDataFile().VMCxxx.Varigrind_Rotation_Grinder_B = (ushort)myProgEl[IndexSelected].value;

				timerTask.setWhat(TimerTask.eTask.Varigrind_SetRotation);
				showPleaseWait(1);
				labelParamDesc.Text = "initializing...";
			}
			else if (myProgEl[IndexSelected].ParamKey == "DA_ClearFC")
			{
				getVMCDataAudit().WriteEvent_ClearFC();
				showPleaseWait(1);
				// Clears all conversion factors, then saves and rebuilds the tree so the cleared
				// values appear.
				getVMCDataFile().VMCGen.internal_clearConversionFactor();
				SaveNodesVal();
                buildTree();
                labelParamDesc.Text = "Clear Calibration Factors DONE";
                hidePleaseWait();
                this.Refresh();
                Thread.Sleep(100);
                OperationActive = false;
            }
			else if (myProgEl[IndexSelected].ParamKey == "ModemTest")
			{
				if (getVMCStatus().isVMCReady() == false)
				{
					labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);
					OperationActive = false;
					return;					
				}
				getVMCCom().CommandCPUGettType = 0x13;
				getVMCCom().RequestCPUGett = 1;
				timerTask.setWhat(TimerTask.eTask.ModemTest);
				labelParamDesc.Text = "initializing...";
				paramButton.Visible = false;
			}
			else if (myProgEl[IndexSelected].ParamKey == "VMCAdv_LanguageCode")
			{
				showPleaseWait(1);
				// The language code is stored before the locale is reloaded, and the tree is
				// rebuilt afterwards so its texts use the new language.
				getVMCDataFile().VMCAdv.langCode =	(eLangCode)(int)myProgEl[IndexSelected].value;
				SaveNodesVal();
				Globals.reloadLocale();
				buildTree();
				labelParamDesc.Text = TRANSLATE(eMsgProg.Language_Desc);
				hidePleaseWait();
				this.Refresh();
				OperationActive = false;
			}
			else if ("VMCAdv_Descaling" == myProgEl[IndexSelected].ParamKey)
			{
				paramButton.Visible = false;
				getVMCCom().RequestDescaling = 0;

				OperationActive = false;
			}
			else if ("VMCAdv_SelEspressoWarmupDuration" == myProgEl[IndexSelected].ParamKey)
			{
				// A zero duration skips the warmup. Warmup is called with mask 1, and a false
				// result from SelectionWarmupStart also leaves OperationActive lowered.
				if ((myProgEl[IndexSelected].value != Decimal.Zero) &&
					(getVMCStatus().SelectionWarmupStart(1, (int)myProgEl[IndexSelected].value)))
				{
					OperationActive = true;
					timerTask.setWhat(TimerTask.eTask.SelectioWarmupActivation); 
					showPleaseWait(1);
					this.Refresh();
				}
				else
					OperationActive = false;
			}
			else if ("VMCAdv_SelEvHotWarmupTest" == myProgEl[IndexSelected].ParamKey)
			{
				// The duration comes from the element just before the selected one. The selected
				// element's value n picks the EV mask 2^n, so 1 gives 2 and 3 gives 8. From 8
				// upward the byte wraps to 0. The debug line prints half the mask.
				byte duration = (byte)myProgEl[IndexSelected - 1].value;
				OperationActive = false;
				if ((duration > 0) && (myProgEl[IndexSelected].value > 0M))
				{
					byte evHotMask = 2;
					for (int i = 0; i < (myProgEl[IndexSelected].value - 1M); i++)
					{
						evHotMask *= 2;
					}
					Globals.DEBUGMSG(String.Format("SelectionWarmupTest on EVHotMask=0x{0:x2} duration {1}dsec", evHotMask / 2, duration));
					if (getVMCStatus().SelectionWarmupStart(evHotMask, duration))
					{
						OperationActive = true;
						timerTask.setWhat(TimerTask.eTask.SelectioWarmupActivation);
						showPleaseWait(1);
						this.Refresh();
					}
				}
			}
            #endregion
        }
        #endregion

        /// <summary>
        /// Applies the accessory-less free-vend overrides only when the selected key is
        /// FreeVend_AccLess. The current cup-size flag, spade flag and isTherePreSel_NoCup are
        /// copied into the backup fields before they are overwritten with 2, 0 and false, and
        /// DeltaSug is set to -3.
        /// </summary>
        private void FreeVend_AccLess_Init()
        {
            if (myProgEl[IndexSelected].ParamKey == "FreeVend_AccLess")
            {
                getVMCStatus().DeltaSug = -3;
                FreeVend_AccLess_FlagCupSize_backup = getVMCDataFile().VMCSelections[myProgEl[IndexSelected].SelNum - 1].FlagCupSize;
                FreeVend_AccLess_FlagSpade_backup = getVMCDataFile().VMCSelections[myProgEl[IndexSelected].SelNum - 1].FlagSpade;
                FreeVend_AccLess_isTherePreSel_NoCup_backup = getVMCDataFile().isTherePreSel_NoCup;                    
                getVMCDataFile().VMCSelections[myProgEl[IndexSelected].SelNum - 1].FlagCupSize = 2;
                getVMCDataFile().VMCSelections[myProgEl[IndexSelected].SelNum - 1].FlagSpade = 0;
                getVMCDataFile().isTherePreSel_NoCup = false;
            }
        }
    }
}
