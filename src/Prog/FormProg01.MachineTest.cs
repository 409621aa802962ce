/*
 * Provides machine-test helpers for the programming form. One method restores selection flags
 * saved before a free-vend test, one formats the coin-changer tube counts and total value as text,
 * and one drives the full machine test. The full test is a state machine keyed on fms.status, and
 * each call runs only the current state, so it must be called repeatedly. States either build a
 * temporary test selection in VMCSelections[NumSelections] and ask the CPU to vend it, follow a
 * running test through fms.test_update, or test mixers one at a time. States 1–10 cover product
 * motors, hot valves and mixers, states 20–25 run all hot valves together twice, and aborts or the
 * last step go to state 99.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace galneTra.Prog
{
	public partial class FormProg01 : FormWithReturnCode
	{
        /// <summary>
        /// Undoes the temporary flag changes of the free-vend test, but only when the selected
        /// programming element's key is "FreeVend_AccLess". In that case the cup-size and spade
        /// flags of its selection and the pre-selection no-cup flag are put back from the backup
        /// fields. For any other key nothing changes.
        /// </summary>
        void FreeVend_AccLess_End()
        {
            if (myProgEl[IndexSelected].ParamKey == "FreeVend_AccLess")
            {
                // SelNum is 1-based, so selection 1 lives at VMCSelections[0]. The backup fields
                // must already hold the values taken before the test changed these flags, because
                // they are written back as they are.
                getVMCDataFile().VMCSelections[myProgEl[IndexSelected].SelNum - 1].FlagCupSize = FreeVend_AccLess_FlagCupSize_backup;
                getVMCDataFile().VMCSelections[myProgEl[IndexSelected].SelNum - 1].FlagSpade = FreeVend_AccLess_FlagSpade_backup;
                getVMCDataFile().isTherePreSel_NoCup = FreeVend_AccLess_isTherePreSel_NoCup_backup;
            }
        }

        /// <summary>
        /// Builds a one-line report of the changer's tubes followed by their total value, for
        /// example "Number of coins in the tubes: T1=12 full, T2=0, ..., T16=3  - Total Value:
        /// 12.50".
        /// </summary>
        string Get_MDB_TubesStatusString()
        {
        string result;
        string txt;
        byte NumCifreDecimali;
        decimal singoloValore;
        string total;

            result = "Number of coins in the tubes: ";
            // Exactly 16 tubes are always listed, with indices 0–15 shown as T1–T16. The word
            // "full" is added only where that tube's full flag is set.
            for (int i = 0; i < 16; i++)
            {
                result += "T" + (i + 1).ToString() + "=";
                result += getVMCStatus().CoinMech_Tubes_NumCoins[i].ToString();
                if (getVMCStatus().CoinMech_Tubes_FullFlag[i] == true)
                {
                    result += " full";
                }
                // No separator is added after index 15, so the list does not end in a comma.
                if (i != 15)
                {
                    result += ", ";
                }
            }
            // The number of decimal digits comes from the programming element at
            // TAGINDEX_NUM_CIFRE_DECIMALI. The integer tube total is divided by 10^digits, so with
            // 2 digits a total of 1250 becomes 12.50.
            NumCifreDecimali = (byte)myProgEl[TAGINDEX_NUM_CIFRE_DECIMALI].value;
            singoloValore = ((decimal)getVMCStatus().CoinMech_Tubes_TotalValCoins) / (decimal)Math.Pow(10, NumCifreDecimali);
            // Builds a format string such as "{0:F2}" so exactly that many decimals are printed.
            // With 0 digits the divisor is 1 and no decimal point appears.
            total = "{0:F" + NumCifreDecimali.ToString() + "}";
            txt = "  - Total Value: " + String.Format(total, singoloValore);

            return result + txt;
        }

        /// <summary>
        /// Runs one step of the full machine test per call. Locals are rebuilt on every call, so
        /// anything that must survive from one step to the next is kept in fms.
        /// </summary>
        void GestioneFullMachineTest()
        {
        byte i;
        // The test selection uses index NumSelections, the slot after the configured selections,
        // and is passed to InitializeSel as 1-based number selnum + 1.
        byte selnum = getVMCDataFile().VMCGen.NumSelections;
        // DELAY_DURATION is the length of each staggered shot and VALVE_CADENCE the gap between
        // shots. PUMP_DURATION is used when all valves run at once.
        byte DELAY_DURATION = 25;
        byte VALVE_CADENCE = 10;
        ushort PUMP_DURATION = 3000;

            switch (fms.status)
            {
                // The current sugar-release setting is saved in fms so that state 99 can restore
                // it, then forced to 1 for the test. The timer task is set to FullMachineTest here
                // and set back to None in state 99.
                case 1:
                    fms.sugarRelease_old = getVMCDataFile().VMCAdv.SugarRelease;
                    getVMCDataFile().VMCAdv.SugarRelease = 1;
                    timerTask.setWhat(TimerTask.eTask.FullMachineTest);
                    fms.status++;
                    break;

                case 2:

                    // If the machine is not ready, the test is aborted straight to state 99, which
                    // still restores sugar release.
                    if (getVMCStatus().isVMCReady() == false)
                    {
                        labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);      // Vmc not ready [err. 71]
                        fms.status = 99;
                        break;
                    }
                    // A cup on the sensor leaves status unchanged, so this state is retried on
                    // every call until the cup is removed.
                    if (getVMCStatus().isSensorCupDetecting() == true)
                    {
                        labelParamDesc.Text = TRANSLATE(eMsgUsr.SelNotAvailable_RemoveCup);
                        break;
                    }

                    // Configures the test selection for the product-motor run: no cup size, spade,
                    // tea and cup-cover flags set to 1, and no arm delay.
                    getVMCDataFile().VMCSelections[selnum].setSelectionType(eVMCSelectionType.active);
                    getVMCDataFile().VMCSelections[selnum].FlagCupSize = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpade = (byte)1;
                    getVMCDataFile().VMCSelections[selnum].FlagReleaseTea = (byte)1;
                    getVMCDataFile().VMCSelections[selnum].FlagReleaseCupCover = (byte)1;
                    getVMCDataFile().VMCSelections[selnum].ArmDelay = 0;

                    // Soluble machines test every product starting from device 1. Other types
                    // start at device 3 and test two fewer, so with 8 products they fire devices 3
                    // to 8, which is 6 shots.
                    byte NumShots = getVMCDataFile().VMCGen.NumProducts;
                    if (getVMCDataFile().VMCGen.getVMCType() == eVMCType.soluble)
                    {
                        myDeviceID = 1;
                    }
                    else
                    {
                        myDeviceID = 3;
                        NumShots -= 2;
                    }

                    getVMCDataFile().VMCSelections[selnum].NumAccensioni = NumShots;

                    // Each shot drives the next device ID in sequence.
                    for (i = 0; i < NumShots; i++)
                    {
                        getVMCDataFile().VMCSelections[selnum].DeviceID[i] = (byte)myDeviceID;
                        getVMCDataFile().VMCSelections[selnum].internal_setIgnitionDuration(i, new VMCdataFile.SelDuration(DELAY_DURATION));

                        // Shot i starts at DELAY_DURATION*i + VALVE_CADENCE*(i+1), giving 10, 45,
                        // 80 and so on. Each 25-long shot therefore ends 10 before the next one
                        // starts, and no two devices overlap.
                        getVMCDataFile().VMCSelections[selnum].DelayTime[i] = (ushort)(((ushort)DELAY_DURATION) * i + ((ushort)VALVE_CADENCE) * (i + 1));
                        getVMCDataFile().VMCSelections[selnum].ProductVar[i] = 0;
                        getVMCDataFile().VMCSelections[selnum].internal_setIgnitionParam1(i, new VMCdataFile.SelParam1((byte)0));	//High
                        getVMCDataFile().VMCSelections[selnum].ignitionParam2[i] = 0; //Standard test
                        myDeviceID++;
                    }//for

                    // The price is zeroed and the mode set to TestVend before the request goes to
                    // the CPU. The request is raised last, after the selection data and these
                    // status fields are set.
                    getVMCStatus().InitializeSel((byte)(selnum + 1));

                    getVMCStatus().SelPriceGPU = 0;
                    getVMCStatus().selectionMode = eSelectionMode.TestVend;

                    getVMCStatus().SetSelectionRequestToCPU();

                    showPleaseWait(1);
                    // Starts the progress display on labelParamDesc. The last argument names what
                    // is under test, for example "6 product motors".
                    fms.test_start(20, true, labelParamDesc, TRANSLATE(eMsgProg.DeviceTestInitializing), TRANSLATE(eMsgProg.DeviceTestInProgress), TRANSLATE(eMsgProg.DeviceTestFinished), NumShots.ToString() + " product motors");
                    fms.status++;
                    break;

                case 3:

                    // While the vend runs, only the progress text is refreshed here, and this
                    // state does not change status itself.
                    fms.test_update(labelParamDesc);

                    break;

                case 4:

                    // The hot-valve run repeats the ready and cup checks of state 2, then rebuilds
                    // the same test selection.
                    hidePleaseWaitNow();
                    if (getVMCStatus().isVMCReady() == false)
                    {
                        labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);      // Vmc not ready [err. 71]
                        fms.status = 99;
                        break;
                    }
                    if (getVMCStatus().isSensorCupDetecting() == true)
                    {
                        labelParamDesc.Text = TRANSLATE(eMsgUsr.SelNotAvailable_RemoveCup);
                        break;
                    }
                    getVMCDataFile().VMCSelections[selnum].setSelectionType(eVMCSelectionType.active);
                    // Cup size is 1 when a big-cup selection exists and 2 otherwise. The spade,
                    // tea, cup-cover, spare, after-flags and preinfusion are all cleared so no
                    // setting from the motor run carries over.
                    if (getVMCDataFile().isThereSel_BigCup == true)
                    {
                        getVMCDataFile().VMCSelections[selnum].FlagCupSize = (byte)1;
                    }
                    else
                    {
                        getVMCDataFile().VMCSelections[selnum].FlagCupSize = (byte)2;
                    }
                    getVMCDataFile().VMCSelections[selnum].FlagSpade = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagReleaseTea = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagReleaseCupCover = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].ArmDelay = 0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpadeAfter = 0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpadeNoSugar = 0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpare1 = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpare2 = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagCoffeeAfter = 0;
                    getVMCDataFile().VMCSelections[selnum].PreinfusionTime = (byte)0;

                    // Hot valves use device IDs from 31 upward, one shot per valve. The chained
                    // assignment sets both NumAccensioni and NumShots to NumValvesHot, and the
                    // timing is staggered as for the motors.
                    myDeviceID = 31;
                    NumShots = getVMCDataFile().VMCSelections[selnum].NumAccensioni = getVMCDataFile().VMCGen.NumValvesHot;

                    for (i = 0; i < NumShots; i++)
                    {
                        getVMCDataFile().VMCSelections[selnum].DeviceID[i] = (byte)myDeviceID;
                        getVMCDataFile().VMCSelections[selnum].internal_setIgnitionDuration(i, new VMCdataFile.SelDuration(DELAY_DURATION));

                        getVMCDataFile().VMCSelections[selnum].DelayTime[i] = (ushort)(((ushort)DELAY_DURATION) * i + ((ushort)VALVE_CADENCE) * (i + 1));
                        getVMCDataFile().VMCSelections[selnum].ProductVar[i] = 0;
                        getVMCDataFile().VMCSelections[selnum].internal_setIgnitionParam1(i, new VMCdataFile.SelParam1((byte)15));	//test su caldaia
                        getVMCDataFile().VMCSelections[selnum].ignitionParam2[i] = 0; //Standard test
                        myDeviceID++;
                    }

                    getVMCStatus().InitializeSel((byte)(selnum + 1));
                    getVMCStatus().SelPriceGPU = 0;
                    getVMCStatus().selectionMode = eSelectionMode.TestVend;


                    getVMCStatus().SetSelectionRequestToCPU();


                    showPleaseWait(1);
                    fms.test_start(20, true, labelParamDesc, TRANSLATE(eMsgProg.DeviceTestInitializing), TRANSLATE(eMsgProg.DeviceTestInProgress), TRANSLATE(eMsgProg.DeviceTestFinished), NumShots.ToString() + " hot valves");
                    fms.status++;
                    break;

                case 5:

                    fms.test_update(labelParamDesc);

                    break;

                case 6:

                    hidePleaseWaitNow();
                    if (getVMCStatus().isVMCReady() == false)
                    {
                        labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);      // Vmc not ready [err. 71]
                        fms.status = 99;
                        break;
                    }
                    if (getVMCStatus().isSensorCupDetecting() == true)
                    {
                        labelParamDesc.Text = TRANSLATE(eMsgUsr.SelNotAvailable_RemoveCup);
                        break;
                    }
                    // Sets up a 2000 ms pause after the hot-valve run. The deadline is kept in
                    // fms.user_spare1 because locals do not survive between calls, and state 7
                    // waits until the clock reaches it.
                    fms.user_spare1 = Globals.getTimeNowMSec() + 2000;
                    fms.status++;

                    break;

                case 7:
                    if (Globals.getTimeNowMSec() >= fms.user_spare1)
                        fms.status++;

                    break;

                case 8:
                    // The mixer loop stops in state 99 once curMixerInTest reaches NumMixers,
                    // which happens at once when NumMixers is 0.
                    if (fms.curMixerInTest >= getVMCDataFile().VMCGen.NumMixers) //non ci sono mixer
                    {
                        fms.status = 99;
                        break;
                    }

                    Globals.DEBUGMSG("Run Device Test");
                    // Mixers are tested directly rather than through a vend: 0-based mixer n is
                    // device 61 + n, so the second mixer is device 62. It runs with duration 20
                    // and both extra parameters 0.
                    getVMCCom().runDeviceTest((byte)(61 + fms.curMixerInTest), (ushort)20, (byte)0, (byte)0);

                    showPleaseWait(1);
                    fms.test_start(20, true, labelParamDesc, TRANSLATE(eMsgProg.DeviceTestInitializing), TRANSLATE(eMsgProg.DeviceTestInProgress), TRANSLATE(eMsgProg.DeviceTestFinished), "mixer " + (fms.curMixerInTest + 1).ToString() + " / " + getVMCDataFile().VMCGen.NumMixers.ToString());
                    fms.status++;
                    break;

                case 9:
                    // Unlike the vend states, this state advances on its own: a non-zero result
                    // from test_update moves to the next mixer and back to state 8.
                    if (fms.test_update(labelParamDesc) != 0) //finita
                    {
                        fms.curMixerInTest++;
                        fms.status = 8;
                    }
                    break;

                case 10:
                    // Hides the wait message and goes to the final state.
                    hidePleaseWaitNow();
                    fms.status = 99;
                    break;

                // Starts the all-valves sequence with the same sugar-release save and timer setup
                // as state 1.
                case 20:
                    fms.sugarRelease_old = getVMCDataFile().VMCAdv.SugarRelease;
                    getVMCDataFile().VMCAdv.SugarRelease = 1;
                    timerTask.setWhat(TimerTask.eTask.FullMachineTest);
                    fms.status++;

                    break;

                case 21:

                    // The wait message is hidden before the checks, so an abort or cup message
                    // stays visible, and it is shown again while the selection is built.
                    hidePleaseWaitNow();
                    if (getVMCStatus().isVMCReady() == false)
                    {
                        labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);      // Vmc not ready [err. 71]
                        fms.status = 99;
                        break;
                    }
                    if (getVMCStatus().isSensorCupDetecting() == true)
                    {
                        labelParamDesc.Text = TRANSLATE(eMsgUsr.SelNotAvailable_RemoveCup);
                        break;
                    }


                    showPleaseWait(1);
                    getVMCDataFile().VMCSelections[selnum].setSelectionType(eVMCSelectionType.active);
                    if (getVMCDataFile().isThereSel_BigCup == true)
                    {
                        getVMCDataFile().VMCSelections[selnum].FlagCupSize = (byte)1;
                    }
                    else
                    {
                        getVMCDataFile().VMCSelections[selnum].FlagCupSize = (byte)2;
                    }
                    getVMCDataFile().VMCSelections[selnum].FlagSpade = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagReleaseTea = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagReleaseCupCover = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].ArmDelay = 0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpadeAfter = 0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpadeNoSugar = 0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpare1 = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpare2 = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagCoffeeAfter = 0;
                    getVMCDataFile().VMCSelections[selnum].PreinfusionTime = (byte)0;

                    // Every hot valve from device 31 gets PUMP_DURATION with zero delay, so all of
                    // them run together instead of staggered as in state 4. Ignition parameter 1
                    // is 8 here.
                    myDeviceID = 31;
                    getVMCDataFile().VMCSelections[selnum].NumAccensioni = getVMCDataFile().VMCGen.NumValvesHot;
                    // The loop bound is read back from NumAccensioni, which was just set to
                    // NumValvesHot.
                    for (i = 0; i < getVMCDataFile().VMCSelections[selnum].NumAccensioni; i++)
                    {

                        getVMCDataFile().VMCSelections[selnum].DeviceID[i] = (byte)myDeviceID;
                        getVMCDataFile().VMCSelections[selnum].internal_setIgnitionDuration(i, new VMCdataFile.SelDuration(PUMP_DURATION));

                        getVMCDataFile().VMCSelections[selnum].DelayTime[i] = 0;
                        getVMCDataFile().VMCSelections[selnum].ProductVar[i] = 0;
                        getVMCDataFile().VMCSelections[selnum].internal_setIgnitionParam1(i, new VMCdataFile.SelParam1((byte)8));
                        getVMCDataFile().VMCSelections[selnum].ignitionParam2[i] = 0; //Standard test
                        myDeviceID++;
                    }

                    getVMCStatus().InitializeSel((byte)(selnum + 1));
                    getVMCStatus().SelPriceGPU = 0;
                    getVMCStatus().selectionMode = eSelectionMode.TestVend;


                    getVMCStatus().SetSelectionRequestToCPU();


                    showPleaseWait(1);
                    // The label text "part 1" distinguishes this run from the identical second run
                    // started in state 23.
                    fms.test_start(20, true, labelParamDesc, TRANSLATE(eMsgProg.DeviceTestInitializing), TRANSLATE(eMsgProg.DeviceTestInProgress), TRANSLATE(eMsgProg.DeviceTestFinished), "all valves running - part 1");
                    fms.status++;
                    break;

                case 22:

                    fms.test_update(labelParamDesc);

                    break;

                case 23:

                    hidePleaseWaitNow();
                    if (getVMCStatus().isVMCReady() == false)
                    {
                        labelParamDesc.Text = TRANSLATE(eMsgProg.DeviceTestVmcNotReady);      // Vmc not ready [err. 71]
                        fms.status = 99;
                        break;
                    }
                    if (getVMCStatus().isSensorCupDetecting() == true)
                    {
                        labelParamDesc.Text = TRANSLATE(eMsgUsr.SelNotAvailable_RemoveCup);
                        break;
                    }
                    // Rebuilds the same all-valves selection for a second run, which differs from
                    // part 1 only in its progress label.
                    getVMCDataFile().VMCSelections[selnum].setSelectionType(eVMCSelectionType.active);
                    if (getVMCDataFile().isThereSel_BigCup == true)
                    {
                        getVMCDataFile().VMCSelections[selnum].FlagCupSize = (byte)1;
                    }
                    else
                    {
                        getVMCDataFile().VMCSelections[selnum].FlagCupSize = (byte)2;
                    }
                    getVMCDataFile().VMCSelections[selnum].FlagSpade = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagReleaseTea = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagReleaseCupCover = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].ArmDelay = 0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpadeAfter = 0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpadeNoSugar = 0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpare1 = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagSpare2 = (byte)0;
                    getVMCDataFile().VMCSelections[selnum].FlagCoffeeAfter = 0;
                    getVMCDataFile().VMCSelections[selnum].PreinfusionTime = (byte)0;
                    myDeviceID = 31;
                    getVMCDataFile().VMCSelections[selnum].NumAccensioni = getVMCDataFile().VMCGen.NumValvesHot;
                    for (i = 0; i < getVMCDataFile().VMCSelections[selnum].NumAccensioni; i++)
                    {
                        getVMCDataFile().VMCSelections[selnum].DeviceID[i] = (byte)myDeviceID;
                        getVMCDataFile().VMCSelections[selnum].internal_setIgnitionDuration(i, new VMCdataFile.SelDuration(PUMP_DURATION));
                        getVMCDataFile().VMCSelections[selnum].DelayTime[i] = 0;
                        getVMCDataFile().VMCSelections[selnum].ProductVar[i] = 0;
                        getVMCDataFile().VMCSelections[selnum].internal_setIgnitionParam1(i, new VMCdataFile.SelParam1((byte)8));
                        getVMCDataFile().VMCSelections[selnum].ignitionParam2[i] = 0; //Standard test
                        myDeviceID++;
                    }

                    getVMCStatus().InitializeSel((byte)(selnum + 1));
                    getVMCStatus().SelPriceGPU = 0;
                    getVMCStatus().selectionMode = eSelectionMode.TestVend;



                    getVMCStatus().SetSelectionRequestToCPU();



                    showPleaseWait(1);
                    fms.test_start(20, true, labelParamDesc, TRANSLATE(eMsgProg.DeviceTestInitializing), TRANSLATE(eMsgProg.DeviceTestInProgress), TRANSLATE(eMsgProg.DeviceTestFinished), "all valves running - part 2");
                    fms.status++;
                    break;

                case 24:

                    fms.test_update(labelParamDesc);

                    break;

                case 25:

                    // After part 2 the sequence goes straight to the final state.
                    fms.status = 99;
                    break;


                // This is the final state for both sequences and for aborts. The finished message
                // is appended to whatever the label already shows, such as an error or the last
                // progress text. Status stays 99, so another call would repeat these steps.
                case 99:
                    hidePleaseWaitNow();
                    labelParamDesc.Text = labelParamDesc.Text + " - " + TRANSLATE(eMsgProg.DeviceTestFinished);
                    // Restores the value saved in state 1 or 20. OperationActive is then cleared
                    // and the timer task is set to None.
                    getVMCDataFile().VMCAdv.SugarRelease = fms.sugarRelease_old;
                    OperationActive = false;
                    timerTask.setWhat(TimerTask.eTask.None);
                    break;
            }//switch
        }//GestioneFullMachineTest()
    }
}
