/*
 * Keeps audit counters for a vending controller and saves and loads them as a binary file. The
 * counters are running totals plus partials that can be cleared separately, grouped by sale kind
 * (normal, freevend, happy hour, test), by payment kind and by selection, along with general
 * machine values and 64 decounters. writeToFileTwice builds the whole record in memory, puts a
 * checksum in its first word and passes it to BufferUtils with two file names. readFromFile clears
 * everything, then reads the current format 3 after checking the checksum, or maps the older
 * formats 1 and 2 onto the current fields. CheckBestSeller ranks selections by combined normal and
 * freevend totals and sends a ranking command only when it differs from the last one sent.
 */
using System;
using System.Windows.Forms;
using System.IO;

using System.Xml.Serialization;
using System.Management;
using System.Net.Sockets;

namespace galneTra
{
    public class VMCAuditContatoreDAv1
    {
        // v24 cambiata - parziali divisi su 2 struct distinte - nuovi campi aggiunti!
        private const uint VERSIONE = 3;  // doppio file
        /// <summary>
        /// Sizes the decounter array, the on-disk decounter block and the ranking buffer in
        /// CheckBestSeller; changing it changes the version 3 file layout.
        /// </summary>
        private const uint NUM_DECOUNTERS = 64;

        // cash e dati generali
        public uint numEspressoWashings;
        public uint varigrind_data_A;
        public uint varigrind_data_B;
        public uint dateFirstInstall;
        public uint timeFirstInstall;
        public uint dateLastResetPC;
        public uint timeLastResetPC;
        public uint totValueEjectedChangeGiver;
        public uint partValueEjectedChangeGiver;

        // doppi contatori generici
        public ContatoriSelezioni selezioniPL1 = new ContatoriSelezioni();
        public ContatoriSelezioni selezioniPL2 = new ContatoriSelezioni();
        public ContatoriSelezioni selezioniPL3 = new ContatoriSelezioni();
        public ContatoriSelezioni selezioniPL4 = new ContatoriSelezioni();
        public ContatoriSelezioni selezioniCA = new ContatoriSelezioni();
        public ContatoriSelezioni selezioniDA = new ContatoriSelezioni();
        public ContatoriSelezioni selezioniDB = new ContatoriSelezioni();
        /// <summary>
        /// Last ranking command sent by CheckBestSeller. It starts empty, and every command begins
        /// with "SC=", so the first check always counts as a change.
        /// </summary>
        public String bestseller_last = "";
        /// <summary>
        /// Holds the ranking, not sales: for each rank, totale is the sale count and parziale is
        /// the 1-based selection number, or 0 when no selection holds that rank.
        /// </summary>
        public ContatoriSelezioni bestseller = new ContatoriSelezioni();

        // TOTALI CLASSICI
        public ContatoriSelezioni selezioniNormali = new ContatoriSelezioni();
        // TOTALI FREEVEND
        public ContatoriSelezioni selezioniFreevend = new ContatoriSelezioni();
        // TOTALI HAPPYHOUR.
        public ContatoriSelezioni selezioniHappyhour = new ContatoriSelezioni();
        // TOTALI DI TEST
        public TotaleParziale selezioniDiTest = new TotaleParziale();
        // decounters
        public uint[] decounters = new uint[NUM_DECOUNTERS];
        // fine v24

        public VMCAuditContatoreDAv1()
        {
            reset();
        }

        /// <summary>
        /// Clears totals and partials of the four serialized groups and every general value. The
        /// per-line groups and bestseller are never cleared here, and they are neither written nor
        /// read.
        /// </summary>
        public void reset()
        {
            selezioniNormali.reset(true);
            selezioniFreevend.reset(true);
            selezioniHappyhour.reset(true);
            selezioniDiTest.reset(true);

            // cash e dati generali
            numEspressoWashings = 0;
            varigrind_data_A = 0;
            varigrind_data_B = 0;
            dateFirstInstall = 0;
            timeFirstInstall = 0;
            dateLastResetPC = 0;
            timeLastResetPC = 0;
            totValueEjectedChangeGiver = 0;
            partValueEjectedChangeGiver = 0;
            // decounters
            for (int i = 0; i < NUM_DECOUNTERS; i++)
                decounters[i] = 0;
        }

        /// <summary>
        /// Clears only the partials of the four serialized groups, keeping totals, then stamps when
        /// this happened.
        /// </summary>
        public void resetParziali()
        {
            selezioniNormali.reset(false);
            selezioniFreevend.reset(false);
            selezioniHappyhour.reset(false);
            selezioniDiTest.reset(false);

            DateTime dt = DateTime.Now;
            // Packs the year minus 2000 in the low byte, the month in the second byte and the day
            // in the third. Month 3 contributes 768, and day 15 contributes 983040.
            dateLastResetPC = (uint)(dt.Year - 2000 + (dt.Month * 256) + (dt.Day * 65536));
            // Packs hour, minute and second the same way, one per byte. For example, 10:30:45
            // gives 10 + 30*256 + 45*65536 = 2956810.
            timeLastResetPC = (uint)(dt.Hour + (dt.Minute * 256) + (dt.Second * 65536));
        }

        /// <summary>
        /// Returns true only when the file exists and deserialize reports success. A missing file,
        /// an exception or a rejected version or checksum gives false. Because reset runs first,
        /// fields not read stay at zero.
        /// </summary>
        public bool readFromFile(String filename)
        {
            reset();

            if (!File.Exists(filename))
                return false;
            FileStream fs = null;
            BinaryReader br = null;
            try
            {
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                br = new BinaryReader(fs);

                // arrivo fino in fondo?
                bool res = deserialize(br);

                br.Close();
                fs.Close();

                if (res)
                    return true;
            }
            catch (Exception)
            {
                // The streams are closed on the failure path as well, so a failed read does not
                // keep the file open.
                if (br != null) br.Close();
                if (fs != null) fs.Close();
                br = null;
                fs = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            return false;
        }

        /// <summary>
        /// The first two words are the checksum and the format version. Versions 1 and 2 go
        /// straight to the legacy mapper with no checksum comparison. Any other version except
        /// VERSIONE is rejected, and version 3 must pass the checksum before its fields are read.
        /// </summary>
        private bool deserialize(BinaryReader fs)
        {
            uint checksum = BufferUtils.readUINT(fs);
            uint fileVersion = BufferUtils.readUINT(fs);
            if (fileVersion == 1 || fileVersion == 2)
                return deserializeV1(fs, fileVersion);
            if (fileVersion != VERSIONE || !checksumValido(fs, checksum))
                return false;

            return deserializeV3(fs);
        }

        /// <summary>
        /// Recomputes the checksum over the whole file with the first four bytes zeroed. This
        /// matches writeToFileTwice, which computed it while that slot still held 0. The stream
        /// position is restored so reading resumes right after the header.
        /// </summary>
        private static bool checksumValido(BinaryReader fs, uint checksum)
        {
            Stream st = fs.BaseStream;
            long pos = st.Position;
            st.Position = 0;
            byte[] buf = fs.ReadBytes((int)st.Length);
            st.Position = pos;
            buf[0] = buf[1] = buf[2] = buf[3] = 0;
            return BufferUtils.calcChecksumAsUInt(buf, buf.Length) == checksum;
        }

        /// <summary>
        /// Reads in exactly the order writeToFileTwice writes. That is 3 selection groups of 141
        /// words each, 2 test words, 9 general words and 64 decounters. With the 2 header words,
        /// the record is 500 words.
        /// </summary>
        private bool deserializeV3(BinaryReader fs)
        {
            selezioniNormali.read(fs);
            selezioniFreevend.read(fs);
            selezioniHappyhour.read(fs);
            selezioniDiTest.read(fs);

            numEspressoWashings = BufferUtils.readUINT(fs);
            varigrind_data_A = BufferUtils.readUINT(fs);
            varigrind_data_B = BufferUtils.readUINT(fs);
            dateFirstInstall = BufferUtils.readUINT(fs);
            timeFirstInstall = BufferUtils.readUINT(fs);
            dateLastResetPC = BufferUtils.readUINT(fs);
            timeLastResetPC = BufferUtils.readUINT(fs);
            totValueEjectedChangeGiver = BufferUtils.readUINT(fs);
            partValueEjectedChangeGiver = BufferUtils.readUINT(fs);

            BufferUtils.readUINTArray(fs, NUM_DECOUNTERS, ref decounters);

            return true;
        }

        /// <summary>
        /// Reads the older flat layout into locals, then copies it into the current structure. Only
        /// normal sales get full detail, freevend gets only its total count, test gets only its
        /// total, and happy hour stays cleared.
        /// </summary>
        private bool deserializeV1(BinaryReader fs, uint fileVersion)
        {
            // versione 24 con campi diversi
            uint tEsprWash = 0;
            uint tVARIGRIND_DATA_A = 0; uint tVARIGRIND_DATA_B = 0;
            uint tNSels = 0, partialsSinceHour = 0;
            uint tCoinEuro = 0, tCoinEuro_m = 0, cSinceHour = 0, cSinceHour_m = 0;
            uint tCashEuro = 0, tCashEuro_a = 0, tRFIDEuro = 0, tRFIDEuro_a = 0;
            uint tOtherEuro = 0, tOtherEuro_a = 0;
            uint tFreevendNSels = 0;
            uint testNSels = 0;
            uint[] coinNSelsPerSel = new uint[NUM_DECOUNTERS];
            uint[] coinNSels_mPerSel = new uint[NUM_DECOUNTERS];
            uint[] cpsph = new uint[20];
            int decounterMaxIndex;
            uint tDATE_FIRST_INSTALL_DA_PC = 0, tTIME_FIRST_INSTALL_DA_PC = 0, tDATE_LAST_RESET_PC = 0, tTIME_LAST_RESET_PC = 0;
            uint tTOT_VALUE_EJECTED_CHANGE_GIVER = 0, tPART_VALUE_EJECTED_CHANGE_GIVER = 0;


            for (int i = 0; i < NUM_DECOUNTERS; i++)
                coinNSelsPerSel[i] = coinNSels_mPerSel[i] = 0;
            for (int i = 0; i < 20; i++)
                cpsph[i] = 0;

            // These two words follow the header that deserialize already consumed, and they are
            // discarded.
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs); // non va controllata - vecchio formato V1 per compatibilità
            tEsprWash = BufferUtils.readUINT(fs);
            tVARIGRIND_DATA_A = BufferUtils.readUINT(fs);
            tVARIGRIND_DATA_B = BufferUtils.readUINT(fs);
            // Each readUINT whose result is not stored skips a word of the old layout. The count
            // of these skips must stay exact, or every later field shifts.
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            tNSels = BufferUtils.readUINT(fs);
            partialsSinceHour = BufferUtils.readUINT(fs);
            tCoinEuro = BufferUtils.readUINT(fs);
            cSinceHour = BufferUtils.readUINT(fs);
            tCoinEuro_m = BufferUtils.readUINT(fs);
            cSinceHour_m = BufferUtils.readUINT(fs);
            tCashEuro = BufferUtils.readUINT(fs);
            tCashEuro_a = BufferUtils.readUINT(fs);
            tRFIDEuro = BufferUtils.readUINT(fs);
            tRFIDEuro_a = BufferUtils.readUINT(fs);
            tOtherEuro = BufferUtils.readUINT(fs);
            tOtherEuro_a = BufferUtils.readUINT(fs);
            tFreevendNSels = BufferUtils.readUINT(fs);
            testNSels = BufferUtils.readUINT(fs);
            tDATE_FIRST_INSTALL_DA_PC = BufferUtils.readUINT(fs);
            tTIME_FIRST_INSTALL_DA_PC = BufferUtils.readUINT(fs);
            tDATE_LAST_RESET_PC = BufferUtils.readUINT(fs);
            tTIME_LAST_RESET_PC = BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            tTOT_VALUE_EJECTED_CHANGE_GIVER = BufferUtils.readUINT(fs);
            tPART_VALUE_EJECTED_CHANGE_GIVER = BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            BufferUtils.readUINT(fs);
            // counters per selection
            if (fileVersion == 1)
            {
                decounterMaxIndex = 50;
                BufferUtils.readUINTArray(fs, 50, ref coinNSelsPerSel);
                BufferUtils.readUINTArray(fs, 50, ref coinNSels_mPerSel);
                BufferUtils.readUINTArray(fs, 20, ref cpsph);
            }
            else
            {
                decounterMaxIndex = (int)NUM_DECOUNTERS;
                BufferUtils.readUINTArray(fs, NUM_DECOUNTERS, ref coinNSelsPerSel);
                BufferUtils.readUINTArray(fs, NUM_DECOUNTERS, ref coinNSels_mPerSel);
                BufferUtils.readUINTArray(fs, 20, ref cpsph);
            }

            numEspressoWashings = tEsprWash;
            varigrind_data_A = tVARIGRIND_DATA_A;
            varigrind_data_B = tVARIGRIND_DATA_B;
            dateFirstInstall = tDATE_FIRST_INSTALL_DA_PC;
            timeFirstInstall = tTIME_FIRST_INSTALL_DA_PC;
            dateLastResetPC = tDATE_LAST_RESET_PC;
            timeLastResetPC = tTIME_LAST_RESET_PC;
            totValueEjectedChangeGiver = tTOT_VALUE_EJECTED_CHANGE_GIVER;
            partValueEjectedChangeGiver = tPART_VALUE_EJECTED_CHANGE_GIVER;
            // Only decounters 0 to 19 come from the old file; the rest keep the zero set by reset.
            for (int i = 0; i < 20; i++)
                decounters[i] = cpsph[i];

            // classici
            selezioniNormali.numSelezioni.totale = tNSels;
            selezioniNormali.numSelezioni.parziale = partialsSinceHour;
            selezioniNormali.euro.totale = tCoinEuro;
            selezioniNormali.euro.parziale = cSinceHour;

            selezioniNormali.euroCashless.totale = tCashEuro;
            selezioniNormali.euroCashless.parziale = tCashEuro_a;
            selezioniNormali.euroCoin.totale = tCoinEuro_m;
            selezioniNormali.euroCoin.parziale = cSinceHour_m;
            selezioniNormali.euroRFID.totale = tRFIDEuro;
            selezioniNormali.euroRFID.parziale = tRFIDEuro_a;
            selezioniNormali.euroOther.totale = tOtherEuro;
            selezioniNormali.euroOther.parziale = tOtherEuro_a;
            // decounterMaxIndex limits the copy to the counters the old file actually had, so
            // selections 50 to 63 stay zero for version 1.
            for (int i = 0; i < decounterMaxIndex; i++)
            {
                selezioniNormali.dettaglioPerSelezione[i].totale = coinNSelsPerSel[i];
                selezioniNormali.dettaglioPerSelezione[i].parziale = coinNSels_mPerSel[i];
            }


            // di test
            selezioniDiTest.totale = testNSels;
            // The old format has no partials for test or freevend sales, so they start at zero.
            selezioniDiTest.parziale = 0;

            // freevend
            selezioniFreevend.numSelezioni.totale = tFreevendNSels;
            selezioniFreevend.numSelezioni.parziale = 0;

            // Runs the ranking right after loading a legacy file, so the bestseller data and the
            // ranking command reflect the mapped counters.
            CheckBestSeller();
            return true;
        }


        /// <summary>
        /// Ranks the first NumSelections selections by normal plus freevend totals. Each pass takes
        /// the largest remaining nonzero count and then zeroes it. Ties go to the higher selection
        /// because of the &gt;= test. For counts 5,0,5,2 the ranks come out as selection 3 (5),
        /// selection 1 (5), selection 4 (2), then none (0, 0).
        /// </summary>
        public void CheckBestSeller( )
        {
            uint[] sortVect = new uint[NUM_DECOUNTERS];
            byte numSels = Globals.getVMCDataFile().VMCGen.NumSelections;
            for( int i=0; i<numSels; i++ )
                sortVect[i] = selezioniNormali.dettaglioPerSelezione[i].totale + selezioniFreevend.dettaglioPerSelezione[i].totale;

            for (int i = 0; i < numSels; i++)
            {
                uint itmp = 0;
                uint selOrdered = 0;
                uint j;
                for (j = 0; j < numSels; j++ )
                {
                    // Zero counts are never chosen, so once all sold selections are ranked, the
                    // later ranks get selection 0 and count 0.
                    if (sortVect[j] != 0 && sortVect[j] >= itmp)
                    {
                        itmp = sortVect[j];
                        selOrdered = j+1;
                    }
                }

                // Zeroing the chosen entry removes it from later passes. selOrdered is 1-based, so
                // 0 means nothing was found.
                if (selOrdered > 0)
                    sortVect[selOrdered-1] = 0;
                bestseller.dettaglioPerSelezione[i].totale = itmp;
                bestseller.dettaglioPerSelezione[i].parziale = selOrdered;
            }

            // Builds one "selection>count@" entry per ranked product or menu selection. The
            // example above gives "SC=3>5@1>5@4>2@" when all three are such types.
            String command = "SC=";
            for (byte i = 0; i < numSels; i++)
            {
                uint sel = bestseller.dettaglioPerSelezione[i].parziale;    // la selezione in classifica a questo posto (0: nessuna)
                eVMCSelectionType tp = sel > 0 ? Globals.getVMCDataFile().VMCSelections[sel - 1].getSelectionType() : eVMCSelectionType.notActive;
                if (tp == eVMCSelectionType.product || tp == eVMCSelectionType.menu)
                    command += sel.ToString() + ">" + bestseller.dettaglioPerSelezione[i].totale.ToString() + "@";
            }
            Globals.DEBUGMSG("CheckBestSeller(): " + command);

            // The command is sent only when the data file enables bestseller updates and the text
            // changed. bestseller_last is updated only after a send.
            if( Globals.getVMCDataFile().bestsellerUpdate && command != bestseller_last )
            {
                Globals.form38LuceY2.calvivel_BestSellerUpdate( command);
                bestseller_last = command;
            }
        }


        /// <summary>
        /// The checksum covers the full record with its own slot still at 0. It is then written
        /// into bytes 0 to 3 of the same buffer, which is the form checksumValido expects.
        /// </summary>
        public void writeToFileTwice(String filename1, String filename2)
        {
            uint checksum = 0;
            Byte[] bytebuffino = null;
            #region CALCOLO CHECKSUM SOMMA TOTALI
            // The order of these writes defines the version 3 layout and must match deserializeV3
            // field for field.
            using (MemoryStream ms1 = new MemoryStream(1024))
            {
                BufferUtils.writeUINTtoMs(ms1, checksum);
                BufferUtils.writeUINTtoMs(ms1, VERSIONE);

                selezioniNormali.write(ms1);
                selezioniFreevend.write(ms1);
                selezioniHappyhour.write(ms1);
                selezioniDiTest.write(ms1);

                BufferUtils.writeUINTtoMs(ms1, numEspressoWashings);
                BufferUtils.writeUINTtoMs(ms1, varigrind_data_A);
                BufferUtils.writeUINTtoMs(ms1, varigrind_data_B);
                BufferUtils.writeUINTtoMs(ms1, dateFirstInstall);
                BufferUtils.writeUINTtoMs(ms1, timeFirstInstall);
                BufferUtils.writeUINTtoMs(ms1, dateLastResetPC);
                BufferUtils.writeUINTtoMs(ms1, timeLastResetPC);
                BufferUtils.writeUINTtoMs(ms1, totValueEjectedChangeGiver);
                BufferUtils.writeUINTtoMs(ms1, partValueEjectedChangeGiver);
                BufferUtils.writeUINTArraytoMs(ms1, decounters, NUM_DECOUNTERS);

                // fine fine fine
                bytebuffino = ms1.ToArray();
            }
            checksum = BufferUtils.calcChecksumAsUInt(bytebuffino, bytebuffino.Length);

            int posizioneInBuffer = 0;
            BufferUtils.writeUInt(bytebuffino, ref posizioneInBuffer, checksum);
            BufferUtils.writeToFileTwice(bytebuffino, bytebuffino.Length, filename1, filename2, FileMode.Create);
#endregion
        }


        #region CLASSI INTERNE (Totale/Parziale, ContatoriSelezioni)

        /// <summary>
        /// Pairs a running total with a partial that can be cleared on its own. Both are uint, so
        /// add wraps around on overflow.
        /// </summary>
        public class TotaleParziale
        {
            public uint totale;
            public uint parziale;

            public TotaleParziale()
            {
                reset(true);
            }

            /// <summary>
            /// With false, only the partial is cleared and the total survives; with true, both are
            /// cleared.
            /// </summary>
            public void reset(bool bResetTotale)
            {
                parziale = 0;
                if (bResetTotale)
                    totale = 0;
            }

            public void read(BinaryReader fs)
            {
                totale = BufferUtils.readUINT(fs);
                parziale = BufferUtils.readUINT(fs);
            }

            public void write(MemoryStream ms)
            {
                BufferUtils.writeUINTtoMs(ms, totale);
                BufferUtils.writeUINTtoMs(ms, parziale);
            }

            public void add(uint i)
            {
                totale += i;
                parziale += i;
            }
        }

        /// <summary>
        /// Counters for one kind of sale: number of sales, money overall and split by payment type,
        /// and a count per selection.
        /// </summary>
        public class ContatoriSelezioni
        {
            private const int NUM_SELEZIONI = 64;
            private const uint VERSIONE = 1;
            public TotaleParziale numSelezioni = new TotaleParziale();
            public TotaleParziale euro = new TotaleParziale();
            public TotaleParziale euroCoin = new TotaleParziale();
            public TotaleParziale euroCashless = new TotaleParziale();
            public TotaleParziale euroRFID = new TotaleParziale();
            public TotaleParziale euroOther = new TotaleParziale();
            public TotaleParziale[] dettaglioPerSelezione = new TotaleParziale[NUM_SELEZIONI];

            public ContatoriSelezioni()
            {
                for (int i = 0; i < NUM_SELEZIONI; i++)
                    dettaglioPerSelezione[i] = new TotaleParziale();
                reset(true);
            }

            public void reset(bool bResetTotale)
            {
                numSelezioni.reset(bResetTotale);
                euro.reset(bResetTotale);
                euroCoin.reset(bResetTotale);
                euroCashless.reset(bResetTotale);
                euroRFID.reset(bResetTotale);
                euroOther.reset(bResetTotale);
                for (int i = 0; i < NUM_SELEZIONI; i++)
                    dettaglioPerSelezione[i].reset(bResetTotale);
            }

            /// <summary>
            /// Clears itself, then skips the leading version word that write emits. That word is
            /// not checked, so any value is accepted.
            /// </summary>
            public void read(BinaryReader fs)
            {
                reset(true);
                BufferUtils.readUINT(fs); // ci sta, volendo leggo
                numSelezioni.read(fs);
                euro.read(fs);
                euroCoin.read(fs);
                euroCashless.read(fs);
                euroRFID.read(fs);
                euroOther.read(fs);

                for (int i = 0; i < NUM_SELEZIONI; i++)
                    dettaglioPerSelezione[i].read(fs);
            }

            /// <summary>
            /// Writes 141 words: a version word, 6 total/partial pairs and 64 per-selection pairs.
            /// </summary>
            public void write(MemoryStream ms)
            {
                BufferUtils.writeUINTtoMs(ms, VERSIONE);
                numSelezioni.write(ms);
                euro.write(ms);
                euroCoin.write(ms);
                euroCashless.write(ms);
                euroRFID.write(ms);
                euroOther.write(ms);
                for (int i = 0; i < NUM_SELEZIONI; i++)
                    dettaglioPerSelezione[i].write(ms);
            }

            // registra la vendita utilizzando la stringa di pagamento
            public void registra(byte selNum, eVMCPaymentTypeUsed paymentType, uint price)
            {
                // selNum is a 0-based index into the 64 per-selection counters, so values 64 and
                // above throw.
                numSelezioni.add(1);
                dettaglioPerSelezione[selNum].add(1);
                // A freevend sale counts toward the sale and its selection but adds no money.
                if (paymentType != eVMCPaymentTypeUsed.FreeVend)
                {
                    euro.add(price);
                    switch (paymentType)
                    {
                        case eVMCPaymentTypeUsed.Coin:
                            euroCoin.add(price);
                            break;
                        case eVMCPaymentTypeUsed.Cashless1:
                            euroCashless.add(price);
                            break;
                        case eVMCPaymentTypeUsed.RFID:
                            euroRFID.add(price);
                            break;
                        // Payment kinds other than Coin, Cashless1 and RFID, including any other
                        // cashless kind, are added to euroOther, so euro stays equal to the sum of
                        // the four payment buckets.
                        default:
                            euroOther.add(price);
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
