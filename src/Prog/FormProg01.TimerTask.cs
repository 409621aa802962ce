using System;
using System.Windows.Forms;

namespace galneTra.Prog
{
    public partial class FormProg01 : FormWithReturnCode
    {

        // Il tempo indicato su ogni primo carico del macinino è di 25 secondi ... 
        // anche se il tempo teorico di completo riempimento è circa 28/30 sec.
        // Questo fa si che quando la macchina parte subito a fare una distribuzione, il primo caffè
        // venga sempre pochissimo, perchè la macchina non ha il tempo di riempire bene i recipienti e calcolare
        // il valore corretto dei grammi di macinato.
        // Se il cliente per esempio calibra 15, 20, 25 il macinino partirà sempre da 25 anche se poi la macinata completa
        // non è ancora terminata e quindi il contenitore del caffè è quasi vuoto.
        // Applico una riduzione del 20% su questo tempo per evitare questo problema.

        // 07/08/2019 abbassata la soglia di correzione da 20% a 10%

        // Fattore di abbassamento del tempo di calibrazione del macinino grande
        static readonly decimal FATTORE_CONVP_TEMPO_CALIBRAZIONE_MACININO_SEC = 0.10m;  

        // Il tempo indicato su ogni calibrazione del tempo di riscaldamento
        // Peso in grammi della calibrazione valvola hot 
        // Il caffè si distribuisce per un tempo di X secondi, il peso che si ottiene va
        // moltiplicato per il fattore di conversione che è volontariamente minore di 1 (per non far si che
        // il cliente possa misurare il prodotto 1:1) 
        static readonly decimal FATTORE_CONV_TEMPO_CALIBRAZIONE_VALVE_HOT_SEC = 0.10m;

        #region Definizioni interne
        
        // Struttura per Timer e Task da eseguire
        private class TimerTask {
            public enum eTask 
            {
               None=0,
               DateTime=1,
               FreeVend=2,
               DeviceTest=3,
               Washing=4,
               VMCTouch_Calib=5,
               Printer_Test=6,
               /// <summary>
               /// From here the values are implicit: Printer_DataAudit is 7, and so on up to
               /// GrinderCalibrationIntegrated at 19. Inserting a member in the middle renumbers
               /// all those that follow it.
               /// </summary>
               Printer_DataAudit,
               Printer_ErrorLog,
               Printer_Barcode,
               FullMachineTest,         // Aggiornato dal Timer in corso
               LavaggioSanitario,
               XtraMenuProgramming,     // Aggiornato dal timer in corso
               GrinderCalibration,
               Varigrind_SetRotation,
               ModemTest,
               fetchMDBTubeStatus,
               DescalingActivation,
               SelectioWarmupActivation,
               GrinderCalibrationIntegrated, // Aggiornato dal Timer in corso

               EndProg=99,
               debugMessage=100,
               /// <summary>
               /// This is an alias with the same value 0 as None, so both names compare equal.
               /// </summary>
               none = None,
            };

            private eTask whatToDo;
            private int counter;    // Contatore che si puo' utilizzare dentro un Task (default 0)
            private long timeStarted; // Millisecondi di avvio per questo task

            public TimerTask()
            {
                setWhat(eTask.None);
            }

            /// <summary>
            /// This always restarts counter and start time, even if the same task is set again.
            /// </summary>
            public void setWhat(eTask what) {
                whatToDo = what;
                counter = 0;
                timeStarted = Globals.getTimeNowMSec();
            }

            public void incCounter() {
                counter++;
            }
            public void zeroCounter() {
                counter = 0;
            }

            public eTask what() {
                return whatToDo;
            }

            public int getCounter() {
                return counter;
            }

            public long getTimeStarted() {
                return timeStarted;
            }
        }

        /// <summary>
        /// This holds the state of a multi-step machine test. status selects the current step and
        /// moves up by one after each successful measurement.
        /// </summary>
        private class FullMachineTestStatus 
        {
            public int status;
            public byte sugarRelease_old;
            public byte curMixerInTest;
            public int retcode;
            public long user_spare1;

            private string msgInit, msgInProgress, msgFinished;
            private bool bCallEndSelectionAtEnd, bBevandaInPreparazione;
            private DateTime timeStarted;
            private double timeoutInSec;
            
            /// <summary>
            /// Necessario per inizializzare il taskTest.
            /// Da chiamare quando si esegue NEWTEST
            /// </summary>
            /// <param name="startingStatus">Stato +1 da cui iniziare il test (usualmente 1). Le memorie legate</param>
            public void begin(int startingStatus) {
                // retcode and timeoutInSec are not reset here. test_start must be called before
                // test_update for each step.
                status = startingStatus;
                sugarRelease_old = 0;
                curMixerInTest = 0;
                // non tocco il campo user_spare1 perchè lo uso per contare quante bevande leggo nel modo assistito!
                msgInit= msgInProgress= msgFinished= "";
            }
            
            /// <summary>
            /// Imposta il controller del test (timerTask)
            /// </summary>
            /// <param name="timeoutInSecIN">secondi di timeout...  per test a stati multipli, mettere sempre un valore per evitare condizioni senza via di uscita in caso di errori!!</param>
            /// <param name="bCallEndSelectionAtEndIN">TRUE se il task deve inviare il comando di terminazione "EndSelection" quando termina </param>
            /// <param name="labelMsg">label dove apparirà il messaggio di stato</param>
            /// <param name="msgInitIN">messaggio di stato durante la fase di approntamento (prima della misura)</param>
            /// <param name="msgInProgressIN">messaggio di stato se si rileva la preparazione della bevanda</param>
            /// <param name="msgFinishedIN">messaggio di stato alla conclusione accettabile della misura</param>
            /// <param name="msgSelectionNameIN">nome mnemonico che via via appare in abbinata ai tre messaggi sopra (usato per individuiare miscelatore o prodotto all'interno del test)</param>
            public void test_start(double timeoutInSecIN, bool bCallEndSelectionAtEndIN, Label labelMsg, string msgInitIN, string msgInProgressIN, string msgFinishedIN, string msgSelectionNameIN) {
                // This must be 0 before polling, because test_update treats any nonzero retcode as
                // a finished measurement.
                retcode = 0; // nessun risultato utile ancora raggiunto!
                timeStarted = DateTime.Now; // mi salvo il tempo di partenza del mio test!
                bBevandaInPreparazione = false;
                bCallEndSelectionAtEnd= bCallEndSelectionAtEndIN;
                timeoutInSec= timeoutInSecIN;
                msgInit= msgInitIN;
                msgInProgress= msgInProgressIN;
                msgFinished= msgFinishedIN;
                // An empty name adds no suffix. A null name is not equal to "", so it appends "
                // ()".
                if (msgSelectionNameIN != "") {
                    msgInit += " (" + msgSelectionNameIN + ")";
                    msgInProgress += " (" + msgSelectionNameIN + ")";
                    msgFinished += " (" + msgSelectionNameIN + ")";
                }
                labelMsg.Text = msgInit;
            }

            /// <summary>
            /// Verifica la parte di stato in fase di preparazione della bevanda e controlla il tempo massimo per l'erogazione
            /// Attenzione! labelMsg2 verrà utilizato per mostrare il valore della bevanda, quindi viene sovrascritto il testo!
            /// </summary>
            /// <param name="labelMsg">etichetta da utilizzare per mostrare il testo di proseguimento erogazione</param>
            /// <returns>0: nessun risultato utile ancora raggiunto!, -1 misura NON a buon fine (ERRORE), 1 la misura è a buon fine</returns>
            public int test_update(Label labelMsg) {
                // Se ho raggiunto una condizione di fine la torno subito indietro
                if (retcode != 0) {
                    // Once a result exists, timeoutInSec holds an absolute deadline in
                    // milliseconds, not seconds. Zero means that deadline has already passed, so
                    // every later call returns the result at once.
                    if (timeoutInSec == 0) return retcode;
                    else if (Globals.getTimeNowMSec() >= timeoutInSec) {
                            // Clearing the deadline means status advances only once per successful
                            // measurement, however many times this is polled afterwards.
                            timeoutInSec= 0;
                            if (retcode == 1)
                                status++; // Vado a proseguire nel secondo test
                            return retcode;
                        } else return 0;
                } 
                if (!bBevandaInPreparazione) 
                {
                    if (Globals.getVMCStatus().VMCstate == eVMCState.PreparazioneBevanda) {
                        // Sono in preparazione...
                        labelMsg.Text = msgInProgress;
                        bBevandaInPreparazione = true;
                    } else if (secondsFromStart() > timeoutInSec) {
                        // Ho superato il tempo preventivato di esecuzione... allora annullo tutto.
                        labelMsg.Text = "Timeout";
                        // 99 marks the test as aborted. The success path never increments status
                        // from here.
                        status = 99;
                        if (bCallEndSelectionAtEnd)
                        {
                            Globals.DEBUGMSG("Aborting selection => secondsFromStart() > timeoutInSec");
                            Globals.getVMCStatus().EndSelection(false);
                        }
                        retcode= -1;
                        // Voglio dare 2 secondi per reagire in modo da evitare il cambio di schermata, in questo modo altri problemi possono arrivare in tempo
                        timeoutInSec = Globals.getTimeNowMSec()+2000;
                        // The caller sees 0 for the next two seconds and gets -1 only after the
                        // deadline passes. This gives other errors time to show before the screen
                        // changes.
                        return 0;                    
                    }
                } else if (Globals.getVMCStatus().VMCstate != eVMCState.PreparazioneBevanda) {
                    // Sono uscito dalla preparazione bevanda
                    labelMsg.Text = msgFinished;
                    if (bCallEndSelectionAtEnd)
                        Globals.getVMCStatus().EndSelection(false);
                    retcode = 1;
                    // Voglio dare 2 secondi per reagire in modo da evitare il cambio di schermata, in questo modo almeno lo screenDump viene reso disponibile.
                    timeoutInSec = Globals.getTimeNowMSec()+2000;
                    // As with a timeout, the caller sees 1 only two seconds from now.
                    return 0;
                }
                return 0;
            }
            /// <summary>
            /// Indicazione dei secondi passati dall'inizializzazione del test (test_start)
            /// </summary>
            /// <returns>Secondi (frazionari)...</returns>
            private double secondsFromStart() {
                // This uses wall-clock time, so it moves if the system clock is changed during a
                // test.
                return (DateTime.Now - timeStarted).TotalSeconds;
            }
        }//class
        #endregion
    }
}
