/*
 * Holds the vending machine's settings and maps them to and from a .da2 document through
 * DA2Parser, using reflection so that each section name is a settings field name and each entry
 * name is a member field name. After every read, summary flags are recomputed from the selections.
 * The rest of the class answers queries about selections, devices, prices and happy hour, and
 * converts recipe times between time and quantity with the stored conversion factors. It also
 * builds the byte frames for the CPU board, tracks the warmup and backlight state, and keeps a
 * lock and enable side file. A full load or saveAs sets the current file path, which save and the
 * side file both depend on.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace galneTra
{
    // Impostazioni del distributore (file .da2), lette e scritte con DA2Parser.
    // Nel .da2: sezione = nome del sotto-oggetto (VMCGen, VMCAdv, ...), voce = nome del campo, array = voce ripetuta,
    // una sezione <VMCSel S="n"> per ogni selezione.
    public partial class VMCdataFile
    {
        // dimensioni: VMCConfig.NUM_MAX_...; Prices[0..3] = listini 1..4, Prices[4]/[5] = prezzi di SelSpare1/SelSpare2
        private const int NUM_PRICE_LISTS = VMCConfig.NUM_SHOWN_PRICE_PROG;
        /// <summary>
        /// Sizes the four happy-hour arrays in VMCPwrType and bounds the loops in both the
        /// happy-hour check and frame a, whose layout [37..48] assumes 3 bands of 4 bytes each.
        /// </summary>
        private const int NUM_HAPPY_HOUR_BANDS = 3;

        // device ID delle accensioni
        private const byte DEVICE_ID_PRODUCT_1 = 1;    // prodotti 1..10 (solubili)
        /// <summary>
        /// fromDeviceIDToProdottoNum maps 21 to product 0 and 22 to product 1, so the espresso
        /// grinders share the product name and conversion factor slots with the soluble products.
        /// </summary>
        private const byte DEVICE_ID_GRINDER_1 = 21;   // portagruppo/macina 1 e 2 (espresso): prodotto 1 e 2 (eDeviceId.pgIntegrato1)
        private const byte DEVICE_ID_GRINDER_2 = 22;
        /// <summary>
        /// Each device family is a base ID plus a zero-based index; getDeviceType tests the range
        /// and the naming and numbering methods subtract the base, e.g. 43 is hot valve index 2.
        /// </summary>
        private const byte DEVICE_ID_VALVE_HOT_1 = 41;  // elettrovalvole calde 1..6
        private const byte DEVICE_ID_MIXER_1 = 51;      // miscelatori 1..6 (eDeviceId.miscela0)
        private const byte DEVICE_ID_VALVE_COLD_1 = 61; // elettrovalvole fredde 1..4
        /// <summary>
        /// Bag-in-box IDs are not a range in getDeviceType, which reports them as unknown; they are
        /// recognised only by explicit comparison with these two values.
        /// </summary>
        private const byte DEVICE_ID_BAG_BOX_1 = 91;    // bag in box 1..3
        private const byte DEVICE_ID_BAG_BOX_2 = 92;

        /// <summary>
        /// Compared with VMCGen.VMCModelCode by the single model check further down.
        /// </summary>
        private const byte VMC_MODEL_CODE_LUCEZERO_IH = 3;

        /// <summary>
        /// Codes returned by load and kept in lastLoadErrorCode; zero is the only success value.
        /// </summary>
        private const int ERR_LOAD_NONE = 0;
        /// <summary>
        /// Also the initial value of lastLoadErrorCode, and what the folder loader returns when it
        /// finds no .da2 file.
        /// </summary>
        private const int ERR_LOAD_FILE_MISSING = 1;
        /// <summary>
        /// The parser reported an error but the file exists, so its content could not be parsed.
        /// </summary>
        private const int ERR_LOAD_FILE_CORRUPTED = 2;
        /// <summary>
        /// The document parsed but has no VMCGen section, so no settings are taken from it.
        /// </summary>
        private const int ERR_LOAD_NO_SETTINGS = 3;

        /// <summary>
        /// Resolved in the same directory as the current .da2 file, so it follows whichever
        /// settings file was last fully loaded or saved.
        /// </summary>
        private const string LOCK_FILE_NAME = "LockingAndSelEnable.txt";

        /// <summary>
        /// The six section fields are found by name in priv_settingsSections, so renaming one of
        /// them breaks both reading and writing of its section.
        /// </summary>
        public VMCGenType VMCGen = new VMCGenType();
        public VMCAdvType VMCAdv = new VMCAdvType();
        public VMCPayType VMCPay = new VMCPayType();
        public VMCPwrType VMCPwr = new VMCPwrType();
        /// <summary>
        /// The only section kept out of a partial load: load swaps this object out while reading
        /// and puts it back afterwards.
        /// </summary>
        public VMCxxxType VMCxxx = new VMCxxxType();
        public VMCTouchType VMCTouch = new VMCTouchType();
        /// <summary>
        /// The constructor allocates NUM_MAX_SELECTIONS + 1 entries, but reading and writing touch
        /// only the first NUM_MAX_SELECTIONS. Lookups bounded by VMCSelections.Length therefore
        /// also accept the extra selection number.
        /// </summary>
        public VMCSelectionType[] VMCSelections;        // una in più: l'ultima è la selezione di test del menu
        public LockMode VMC_lockMode = new LockMode();
        public MessageWithTimer generalMessage = new MessageWithTimer();

        // calcolati dalle selezioni a ogni lettura del file
        public bool isThereSel_BigCup;
        public bool isThereSel_Cold;
        public bool isThereSel_Cover;
        public bool isTherePreSel_NoCup;
        /// <summary>
        /// 1-based number of the first no-cup preselection; 0 when none exists.
        /// </summary>
        public byte isTherePreSel_NoCup_SelNum;
        public bool isTherePreSel_CupCover;
        /// <summary>
        /// 1-based number of the first snack-side selection; 0 when none exists.
        /// </summary>
        public int isThereSelSnackNum;
        public bool isThereVariflex;
        /// <summary>
        /// Counts selections that release tea with FBT, one per selection, not distinct containers.
        /// </summary>
        public int NumContainerFbt;

        // stato della selezione corrente
        public bool noCup;
        public bool noSugar;
        public bool withCupCover;
        public bool isSelWithCold;
        /// <summary>
        /// isSelWithCold, isSelWithFbt, isSelWithBB1 and isSelWithBB2 are written only by
        /// isSelectionWith_Cold_Fbt_BB for the selection passed to it.
        /// </summary>
        public bool isSelWithFbt;
        public bool isSelWithBB1;
        public bool isSelWithBB2;
        /// <summary>
        /// One text per ignition slot, filled by InitCurrentSelIgnitions; the constructor sets
        /// every slot to an empty string.
        /// </summary>
        public string[] IgnitionMarkers = new string[VMCConfig.NUM_MAX_ACCENSIONI];
        public string[] IgnitionAdjust = new string[VMCConfig.NUM_MAX_ACCENSIONI];

        /// <summary>
        /// Written by isNowWithinHappyHourFunction and read by GetPriceListInUse, so its value is
        /// only as fresh as the last happy-hour check.
        /// </summary>
        public bool isNowHappyHour;
        /// <summary>
        /// Derived at each read from bit 0 of VMCAdv.GuiOption_A.
        /// </summary>
        public bool bestsellerUpdate;
        public byte[] Alarm_EventArray_backup = new byte[256];
        public string sPellarelMachineName = "";
        /// <summary>
        /// Values are listed with the warmup section. SelectionWarmupDirect acts only while this is
        /// 0, and SelectionWarmupReset sets it back to 0.
        /// </summary>
        public byte SelectionWarmupState;

        /// <summary>
        /// Set by a full load, by saveAs, and by the folder loader when no file is found; save
        /// writes to this path and the lock file sits in its directory.
        /// </summary>
        private string currentDa2FilePathAndName = "";
        /// <summary>
        /// Starts as "file missing", so the error code reports a missing file until a load
        /// succeeds.
        /// </summary>
        private int lastLoadErrorCode = ERR_LOAD_FILE_MISSING;

        public VMCdataFile()
        {
            // Every element is created here because reading fills existing objects and arrays in
            // place; a null selection would make priv_readSection fail.
            VMCSelections = new VMCSelectionType[VMCConfig.NUM_MAX_SELECTIONS + 1];
            for (int i = 0; i < VMCSelections.Length; i++) VMCSelections[i] = new VMCSelectionType();
            // Chained assignment: both arrays get an empty string in the same slot.
            for (int i = 0; i < VMCConfig.NUM_MAX_ACCENSIONI; i++) IgnitionMarkers[i] = IgnitionAdjust[i] = "";
        }

        // ================================================================ lettura / scrittura .da2
        public int load(string fileName, eReadOption readOption)
        {
            // Overload for callers that do not need to know whether the file carries conversion
            // factors; the info object is discarded.
            DataFileReadInfo readInfo = new DataFileReadInfo();
            return load(fileName, readOption, ref readInfo);
        }

        // full: tutte le impostazioni del file; partial: tutte tranne quelle proprie della macchina (sezione VMCxxx),
        // per scrivere nel distributore le impostazioni di un altro (readInfo dice se il file porta i fattori di conversione).
        public int load(string fileName, eReadOption readOption, ref DataFileReadInfo readInfo)
        {
            DA2Parser p = new DA2Parser();
            // parseXMLFromFile returns an empty string on success and an error text otherwise.
            string result = p.parseXMLFromFile(fileName);
            if (result != "")
            {
                Globals.DEBUGMSG("VMCdataFile::load(" + fileName + ") => " + result);
                // The parse error alone does not tell a missing file from a bad one, so
                // File.Exists chooses between code 1 and code 2.
                lastLoadErrorCode = File.Exists(fileName) ? ERR_LOAD_FILE_CORRUPTED : ERR_LOAD_FILE_MISSING;
                return lastLoadErrorCode;
            }
            // VMCGen must be present for a document to count as settings; other sections may be
            // absent and then keep their current values.
            DA2Parser.Section gen = p.getRoot().findSubsectionByName("VMCGen", 0);
            if (gen == null)
            {
                lastLoadErrorCode = ERR_LOAD_NO_SETTINGS;
                return lastLoadErrorCode;
            }
            // Either conversion-factor entry is enough. aggiornaRicetteDopoLetturaParzialeDaFile
            // later uses this to decide whether recipe times must be converted back.
            readInfo.bHasConversionFactors = gen.getVoceByName("ConvFactor_Prod") != null || gen.getVoceByName("ConvFactor_ValveH") != null;

            if (readOption == eReadOption.partial)
            {
                // The machine's own section is set aside and a blank one takes its place, so
                // readFromDA2 writes the file's VMCxxx values into the throwaway object. The
                // original is then restored.
                VMCxxxType machineSettings = VMCxxx;
                VMCxxx = new VMCxxxType();
                readFromDA2(p);
                VMCxxx = machineSettings;
            }
            else readFromDA2(p);

            // A partial read leaves the current path untouched, so a later save still writes to
            // this machine's own file and not to the one just imported.
            if (readOption != eReadOption.partial) currentDa2FilePathAndName = fileName;
            lastLoadErrorCode = ERR_LOAD_NONE;
            return lastLoadErrorCode;
        }

        public int loadFirstDA2FromCalvivelDataFolder(eReadOption readOption)
        {
            string folder = Globals.getDirectories().dataFileDirectoryPath;
            // A missing folder is treated like an empty one.
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.da2") : new string[0];
            if (files.Length == 0)
            {
                // With no file to load, the default name is set as the current path so that a
                // later save creates the file in this folder.
                currentDa2FilePathAndName = Path.Combine(folder, "VMCSettings.da2");
                lastLoadErrorCode = ERR_LOAD_FILE_MISSING;
                return lastLoadErrorCode;
            }
            // Case-insensitive ordinal sort makes the choice repeatable: with "b.da2" and "A.da2",
            // "A.da2" is loaded.
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            return load(files[0], readOption);
        }

        public string getCurrentDa2FilePathAndName() { return currentDa2FilePathAndName; }
        public int getLastLoadErrorCode() { return lastLoadErrorCode; }

        public void save()
        {
            // Writes to whatever path was last set by load, saveAs or the folder loader.
            saveAs(currentDa2FilePathAndName);
        }

        public void saveAs(string fileName)
        {
            // il testo dichiara encoding="utf-16": va scritto in UTF-16 (con BOM) perché XmlDocument lo rilegga
            File.WriteAllText(fileName, writeToDA2().getDA2AsXMLString(true, "\r\n"), Encoding.Unicode);
            // The path is updated only after the write succeeds; if WriteAllText throws, the
            // previous path stays current.
            currentDa2FilePathAndName = fileName;
        }

        // riempie le impostazioni con quelle del documento; le voci assenti o "?" lasciano il valore com'è
        internal void readFromDA2(DA2Parser p)
        {
            // Sections are looked up by field name at index 0. A section absent from the document
            // leaves its object unchanged, so values from an earlier load can survive.
            DA2Parser.Section root = p.getRoot();
            foreach (FieldInfo f in priv_settingsSections())
            {
                DA2Parser.Section s = root.findSubsectionByName(f.Name, 0);
                if (s != null) priv_readSection(s, f.GetValue(this));
            }
            // All NUM_MAX_SELECTIONS slots are looked up whatever NumSelections says, matching the
            // i-th VMCSel section to slot i. The extra selection is never read.
            for (int i = 0; i < VMCConfig.NUM_MAX_SELECTIONS; i++)
            {
                DA2Parser.Section s = root.findSubsectionByName("VMCSel", i);
                if (s != null) priv_readSection(s, VMCSelections[i]);
            }
            // Must come after all sections are read, since the derived flags depend on VMCGen,
            // VMCAdv and every selection.
            priv_analizzaSelezioni();
        }

        // documento con tutte le impostazioni
        internal DA2Parser writeToDA2()
        {
            DA2Parser p = new DA2Parser();
            DA2Parser.Section root = p.getRoot();
            // Sections are written in the order returned by priv_settingsSections, each one at
            // index 0.
            foreach (FieldInfo f in priv_settingsSections())
                priv_writeSection(root.addSubsection(f.Name, 0), f.GetValue(this));
            // Only the first NumSelections selections (capped at NUM_MAX_SELECTIONS) are written;
            // later slots are left out of the document.
            for (int i = 0; i < VMCGen.NumSelections && i < VMCConfig.NUM_MAX_SELECTIONS; i++)
                priv_writeSection(root.addSubsection("VMCSel", i), VMCSelections[i]);
            return p;
        }

        private FieldInfo[] priv_settingsSections()
        {
            // The list fixes both which fields are persisted as sections and their order in the
            // written document.
            string[] names = { "VMCGen", "VMCAdv", "VMCPay", "VMCPwr", "VMCxxx", "VMCTouch" };
            FieldInfo[] fields = new FieldInfo[names.Length];
            // GetField without binding flags finds only public instance fields, which all six are.
            for (int i = 0; i < names.Length; i++) fields[i] = GetType().GetField(names[i]);
            return fields;
        }

        private static FieldInfo[] priv_settingsFields(object o)
        {
            // Includes internal and private instance fields and excludes [NonSerialized] ones.
            // That is how internal fields such as DurationTime are persisted while
            // VMCSelectionType.bEnabled is not.
            return Array.FindAll(o.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance), f => !f.IsNotSerialized);
        }

        private static void priv_readSection(DA2Parser.Section s, object o)
        {
            // A section whose content is all "?" is skipped entirely, leaving every field as it
            // is.
            if (s.isAllSectionAQuestion()) return;
            foreach (FieldInfo f in priv_settingsFields(o))
            {
                DA2Parser.Voce v = s.getVoceByName(f.Name);
                // Missing entries and "?" entries keep the current value, so a document may set
                // only some fields.
                if (v == null || v.isAQuestion()) continue;
                if (f.FieldType.IsArray)
                {
                    Array a = (Array)f.GetValue(o);
                    // Items are placed by position into the existing array: extra items are
                    // ignored and missing ones leave the tail unchanged. A value that splits into
                    // 2 items for a 6-element array changes only elements 0 and 1.
                    string[] items = v.getValueAsString().Split(DA2Parser.ARRAY_SEP);
                    for (int i = 0; i < a.Length && i < items.Length; i++)
                    {
                        object value = priv_fromString(items[i], f.FieldType.GetElementType());
                        // priv_fromString returns null for an unparseable item, which leaves that
                        // element as it was.
                        if (value != null) a.SetValue(value, i);
                    }
                }
                else
                {
                    object value = priv_fromString(v.getValueAsString(), f.FieldType);
                    if (value != null) f.SetValue(o, value);
                }
            }
        }

        private static void priv_writeSection(DA2Parser.Section s, object o)
        {
            foreach (FieldInfo f in priv_settingsFields(o))
            {
                if (!f.FieldType.IsArray)
                {
                    // Each scalar field becomes one entry named after the field.
                    s.addVoce(f.Name, priv_toString(f.GetValue(o)));
                    continue;
                }
                // Each array element becomes its own entry under the same name, in index order.
                Array a = (Array)f.GetValue(o);
                int n = a.Length;
                if (f.FieldType.GetElementType() == typeof(string))
                    while (n > 0 && string.IsNullOrEmpty((string)a.GetValue(n - 1))) n--;   // una stringa vuota non si rilegge: scrivo fino all'ultima piena
                for (int i = 0; i < n; i++) s.addVoce(f.Name, priv_toString(a.GetValue(i)));
            }
        }

        // i numeri del .da2 sono solo cifre: i tipi con segno vanno e vengono in complemento a 2 (es. sbyte -1 = 255)
        private static string priv_toString(object value)
        {
            // null becomes the empty string, which priv_fromString cannot parse back into any
            // non-string type.
            if (value == null) return "";
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.String: return (string)value;
                case TypeCode.Boolean: return (bool)value ? "1" : "0";
                // Signed values are reinterpreted as unsigned of the same width: sbyte -5 becomes
                // "251" and short -2 becomes "65534".
                case TypeCode.SByte: return unchecked((byte)(sbyte)value).ToString(CultureInfo.InvariantCulture);
                case TypeCode.Int16: return unchecked((ushort)(short)value).ToString(CultureInfo.InvariantCulture);
                case TypeCode.Int32: return unchecked((uint)(int)value).ToString(CultureInfo.InvariantCulture);
                case TypeCode.Int64: return unchecked((ulong)(long)value).ToString(CultureInfo.InvariantCulture);
            }
            // An enum is written through its underlying integer, so a signed underlying type also
            // goes through the two's-complement cases above.
            if (value is Enum) return priv_toString(Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())));
            // Unsigned integers and other types fall back to invariant-culture text.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object priv_fromString(string s, Type t)
        {
            // Strings pass through untouched, including empty or whitespace ones.
            if (t == typeof(string)) return s;
            ulong u;
            // NumberStyles.None accepts only digits after the trim, so signs, separators and
            // values above ulong.MaxValue all yield null and leave the target field unchanged.
            if (!ulong.TryParse(s.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out u)) return null;
            // Recursion parses the digits into the underlying integer type first; it cannot return
            // null here, since the digits were already accepted.
            if (t.IsEnum) return Enum.ToObject(t, priv_fromString(s, Enum.GetUnderlyingType(t)));
            // Narrowing keeps only the low bits: "255" to sbyte gives -1, the inverse of
            // priv_toString, while "300" to byte gives 44.
            unchecked
            {
                switch (Type.GetTypeCode(t))
                {
                    case TypeCode.Boolean: return u != 0;
                    case TypeCode.Byte: return (byte)u;
                    case TypeCode.SByte: return (sbyte)u;
                    case TypeCode.UInt16: return (ushort)u;
                    case TypeCode.Int16: return (short)u;
                    case TypeCode.UInt32: return (uint)u;
                    case TypeCode.Int32: return (int)u;
                    case TypeCode.UInt64: return u;
                    case TypeCode.Int64: return (long)u;
                }
            }
            // Types not listed, such as decimal or char, yield null and are never set from the
            // file.
            return null;
        }

        // flag "c'è almeno una selezione con ..." usati dal form utente
        private void priv_analizzaSelezioni()
        {
            // Every flag and counter is reset first, so nothing carries over from the previous
            // file.
            isThereSel_BigCup = isThereSel_Cold = isThereSel_Cover = false;
            isTherePreSel_NoCup = isTherePreSel_CupCover = false;
            isThereVariflex = VMCGen.Variflex != 0;
            bestsellerUpdate = (VMCAdv.GuiOption_A & GUI_OPTION_A_BESTSELLER) != 0;
            isTherePreSel_NoCup_SelNum = 0;
            isThereSelSnackNum = 0;
            NumContainerFbt = 0;
            for (int i = 0; i < VMCGen.NumSelections && i < VMCConfig.NUM_MAX_SELECTIONS; i++)
            {
                VMCSelectionType sel = VMCSelections[i];
                eVMCSelectionType type = sel.getSelectionType();
                // Inactive selections contribute nothing.
                if (type == eVMCSelectionType.notActive) continue;
                // Preselections only feed the two preselection flags, then continue, so they never
                // count as big-cup, cover, FBT, snack or cold selections.
                if (type == eVMCSelectionType.presel)
                {
                    // Only the first no-cup preselection is kept, with its 1-based number: a
                    // no-cup preselection at index 4 gives 5.
                    if (sel.PreSelType == PRESEL_TYPE_NO_CUP && !isTherePreSel_NoCup)
                    {
                        isTherePreSel_NoCup = true;
                        isTherePreSel_NoCup_SelNum = (byte)(i + 1);
                    }
                    if (sel.PreSelType == PRESEL_TYPE_CUP_COVER) isTherePreSel_CupCover = true;
                    continue;
                }
                if (type == eVMCSelectionType.snackSide && isThereSelSnackNum == 0) isThereSelSnackNum = i + 1;
                // Sizes 1, 3 and 4 each involve a large cup according to the FlagCupSize comment.
                if (sel.FlagCupSize == 1 || sel.FlagCupSize == 3 || sel.FlagCupSize == 4) isThereSel_BigCup = true;
                if (sel.FlagReleaseCupCover != 0) isThereSel_Cover = true;
                if (sel.FlagReleaseTea == RELEASE_TEA_FBT) NumContainerFbt++;
                // Loops over the declared ignitions, capped at the array size; a single cold-valve
                // ignition marks the whole machine as having a cold selection.
                for (int acc = 0; acc < sel.NumAccensioni && acc < VMCConfig.NUM_MAX_ACCENSIONI; acc++)
                    if (IsIgnition_EVCold(sel.DeviceID[acc])) isThereSel_Cold = true;
            }
        }

        /// <summary>
        /// Bit tested in VMCAdv.GuiOption_A to set bestsellerUpdate.
        /// </summary>
        private const int GUI_OPTION_A_BESTSELLER = 0x01;   // VMCAdv.GuiOption_A: la pagina menu mostra la classifica delle più vendute
        /// <summary>
        /// Preselection type codes compared with VMCSelectionType.PreSelType.
        /// </summary>
        private const byte PRESEL_TYPE_NO_CUP = 25;       // vedi VMCstatus.InitializeSel
        private const byte PRESEL_TYPE_CUP_COVER = 28;
        /// <summary>
        /// Values compared with VMCSelectionType.FlagReleaseTea; 0 means no tea release.
        /// </summary>
        private const int RELEASE_TEA_BAG = 1;
        private const int RELEASE_TEA_FBT = 2;

        // ================================================================ blocco macchina e abilitazione selezioni (CalvivelAPI)
        // file di testo accanto al .da2: riga 1 = eLockMode, riga 2 = un carattere '1'/'0' per selezione abilitata/disabilitata
        private string priv_lockFilePathAndName()
        {
            // The directory comes from the current .da2 path, so a full load or saveAs must come
            // first for the file to land beside the right settings.
            return Path.Combine(Path.GetDirectoryName(currentDa2FilePathAndName), LOCK_FILE_NAME);
        }

        public void loadLockingAndSelEnable()
        {
            string fileName = priv_lockFilePathAndName();
            // A missing file keeps the current lock mode and selection enables.
            if (!File.Exists(fileName)) return;
            string[] lines = File.ReadAllLines(fileName);
            int mode;
            // An unreadable first line leaves the lock mode as it was; a number is cast to
            // eLockMode as it stands.
            if (lines.Length > 0 && int.TryParse(lines[0], out mode)) VMC_lockMode.Mode = (eLockMode)mode;
            if (lines.Length > 1)
                for (int i = 0; i < lines[1].Length && i < VMCConfig.NUM_MAX_SELECTIONS; i++) VMCSelections[i].bEnabled = lines[1][i] != '0';
        }

        public void saveLockingAndSelEnable()
        {
            StringBuilder enables = new StringBuilder();
            // Writes exactly NUM_MAX_SELECTIONS characters, one per selection, so the next load
            // sets every selection.
            for (int i = 0; i < VMCConfig.NUM_MAX_SELECTIONS; i++) enables.Append(VMCSelections[i].bEnabled ? '1' : '0');
            // The mode is stored as its integer value, the form the loader parses back.
            File.WriteAllLines(priv_lockFilePathAndName(), new string[] { ((int)VMC_lockMode.Mode).ToString(), enables.ToString() });
        }

        // selIndex 0 based
        public bool SelectionEnable(int selIndex)
        {
            // Valid indices are 0..NUM_MAX_SELECTIONS-1; the extra selection is outside this range
            // and reads as disabled.
            if (selIndex < 0 || selIndex >= VMCConfig.NUM_MAX_SELECTIONS) return false;
            return VMCSelections[selIndex].bEnabled;
        }

        public bool SelectionEnable(int selIndex, bool bEnable)
        {
            // Returns false without change when the index is out of range, and true once the flag
            // is set.
            if (selIndex < 0 || selIndex >= VMCConfig.NUM_MAX_SELECTIONS) return false;
            VMCSelections[selIndex].bEnabled = bEnable;
            return true;
        }

        // ================================================================ prezzi
        // listino (1..4) del mezzo di pagamento presente ora (contanti: PriceListCashExecToken); 0xFF = nessun listino
        public byte GetPriceListInUse()
        {
            // Priority order: happy hour, RFID, cashless 2 when both cashless devices are present,
            // cashless 1, then cash. A list number of 0 means "not set" and falls through to the
            // next medium.
            if (isNowHappyHour && VMCPay.PriceListHappyHour != 0) return VMCPay.PriceListHappyHour;
            VMCstatus vmcStatus = Globals.getVMCStatus();
            // Without a status object the payment media are skipped and only the cash list
            // remains.
            if (vmcStatus != null)
            {
                if (vmcStatus.isRFIDPresent() && VMCPay.PriceListRFID != 0) return VMCPay.PriceListRFID;
                if (vmcStatus.isCashlessPresent())
                {
                    if (vmcStatus.isCashless2Present() && VMCPay.PriceListCashless2 != 0) return VMCPay.PriceListCashless2;
                    // Reached also when cashless 2 is present but has no list of its own. Example:
                    // no happy hour, no RFID, only cashless 1 present with list 2 gives 2.
                    if (VMCPay.PriceListCashless1 != 0) return VMCPay.PriceListCashless1;
                }
            }
            if (VMCPay.PriceListCashExecToken != 0) return VMCPay.PriceListCashExecToken;
            // GetSelectionPrice maps 0xFF, like any out-of-range value, to list 1.
            return 0xFF;
        }

        // selNum 1 based, priceList 1..4 (altrimenti il listino 1)
        public ushort GetSelectionPrice(byte selNum, byte priceList)
        {
            // selNum is bounded by the array length, so the extra selection's price can also be
            // read.
            if (selNum == 0 || selNum > VMCSelections.Length) return 0;
            // Maps list 3 to index 2; 0, 0xFF or anything above NUM_PRICE_LISTS falls back to
            // index 0.
            int index = (priceList >= 1 && priceList <= NUM_PRICE_LISTS) ? priceList - 1 : 0;
            return VMCSelections[selNum - 1].Prices[index];
        }

        // importo in unità minime di moneta, con VMCPay.NumCifreDecimali decimali (es. 150, 2 decimali => "1.50")
        public string GetMoneyWithDecimalString(uint value)
        {
            int decimals = VMCPay.NumCifreDecimali;
            // With no decimals, the raw amount is returned with no separator.
            if (decimals == 0) return value.ToString(CultureInfo.InvariantCulture);
            uint divisor = 1;
            // divisor is 10 to the power decimals, e.g. 100 for 2.
            for (int i = 0; i < decimals; i++) divisor *= 10;
            // The fraction is zero-padded: 5 with 2 decimals gives "0.05", and 1234 with 3 gives
            // "1.234". The separator is always '.'.
            return (value / divisor).ToString(CultureInfo.InvariantCulture) + "." + (value % divisor).ToString(CultureInfo.InvariantCulture).PadLeft(decimals, '0');
        }

        // ================================================================ happy hour
        // aggiorna isNowHappyHour: adesso è dentro una delle fasce (una fascia può scavalcare la mezzanotte; inizio == fine = fascia non usata)
        public bool isNowWithinHappyHourFunction()
        {
            DateTime now = DateTime.Now;
            // Times are compared as minutes since midnight, e.g. 13:45 is 825.
            int minuteNow = now.Hour * 60 + now.Minute;
            bool bHappy = false;
            for (int i = 0; i < NUM_HAPPY_HOUR_BANDS; i++)
            {
                int on = VMCPwr.Happy_OnHour[i] * 60 + VMCPwr.Happy_OnMinute[i];
                int off = VMCPwr.Happy_OffHour[i] * 60 + VMCPwr.Happy_OffMinute[i];
                // A band whose start equals its end is treated as unused.
                if (on == off) continue;
                // Bands are half-open. For a band starting at 22:00 (1320) and ending at 02:00
                // (120), 23:30 (1410) and 01:00 (60) are inside, 12:00 (720) is not, and 02:00 is
                // not.
                if (on < off ? (minuteNow >= on && minuteNow < off) : (minuteNow >= on || minuteNow < off)) bHappy = true;
            }
            // The field is overwritten every call, so GetPriceListInUse sees the result of the
            // latest check.
            isNowHappyHour = bHappy;
            return isNowHappyHour;
        }

        // ================================================================ selezioni
        // selNum 1 based
        public string GetSelectionDisplayName(byte selNum)
        {
            VMCSelectionType sel = VMCSelections[selNum - 1];
            // An empty display name falls back to the friendly name.
            return (sel.SelDisplayName != "") ? sel.SelDisplayName : sel.SelFriendlyName;
        }

        // somma delle durate (grezze) delle accensioni della selezione selNum (1 based) con quel device
        public ushort getTotalDurationDevice(byte selNum, byte deviceID)
        {
            if (selNum == 0 || selNum > VMCSelections.Length) return 0;
            VMCSelectionType sel = VMCSelections[selNum - 1];
            int total = 0;
            // Sums raw durations over the declared ignitions with that device: two ignitions of
            // device 41 lasting 30 and 45 give 75.
            for (int i = 0; i < sel.NumAccensioni; i++)
                if (sel.DeviceID[i] == deviceID) total += sel.DurationTime[i];
            // The int total is clamped to 65535 before narrowing.
            return (ushort)Math.Min(total, ushort.MaxValue);
        }

        // durata della selezione in msec: fine dell'ultima accensione (ritardo + durata, in dsec); mai 0 (il form utente ci divide)
        public int GetTotalTimeSelection(byte selNum)
        {
            // Returns 1 rather than 0 for an invalid number, like the other results, so callers
            // can divide by it.
            if (selNum == 0 || selNum > VMCSelections.Length) return 1;
            VMCSelectionType sel = VMCSelections[selNum - 1];
            int endDSec = 0;
            // Ignitions can overlap, so the end is the latest delay plus duration, not a sum:
            // (delay 0, duration 20) and (delay 10, duration 25) give 35 dsec.
            for (int i = 0; i < sel.NumAccensioni; i++) endDSec = Math.Max(endDSec, sel.DelayTime[i] + sel.DurationTime[i]);
            // dsec times 100 gives milliseconds, 3500 in the example; with no ignitions the floor
            // of 1 applies.
            return Math.Max(1, endDSec * 100);
        }

        // bit0 = macina 1, bit1 = macina 2
        public byte isSelectionWithEspress(byte selNum)
        {
            byte mask = 0;
            if (selNum == 0 || selNum > VMCSelections.Length) return mask;
            VMCSelectionType sel = VMCSelections[selNum - 1];
            for (int i = 0; i < sel.NumAccensioni; i++)
            {
                // A selection using both grinders gives 0x03; SelectionWarmupBySelection only
                // checks for nonzero.
                if (sel.DeviceID[i] == DEVICE_ID_GRINDER_1) mask |= 0x01;
                if (sel.DeviceID[i] == DEVICE_ID_GRINDER_2) mask |= 0x02;
            }
            return mask;
        }

        public bool isSelectionWithTeaBag(byte selNum)
        {
            return VMCSelections[selNum - 1].FlagReleaseTea == RELEASE_TEA_BAG;
        }

        // imposta isSelWithCold, isSelWithFbt, isSelWithBB1, isSelWithBB2 per la selezione selNum (1 based)
        public void isSelectionWith_Cold_Fbt_BB(byte selNum)
        {
            VMCSelectionType sel = VMCSelections[selNum - 1];
            // Cleared first so flags from the previous selection do not remain; FBT comes from the
            // tea flag, not from the ignitions.
            isSelWithCold = isSelWithBB1 = isSelWithBB2 = false;
            isSelWithFbt = sel.FlagReleaseTea == RELEASE_TEA_FBT;
            for (int i = 0; i < sel.NumAccensioni; i++)
            {
                if (IsIgnition_EVCold(sel.DeviceID[i])) isSelWithCold = true;
                if (sel.DeviceID[i] == DEVICE_ID_BAG_BOX_1) isSelWithBB1 = true;
                if (sel.DeviceID[i] == DEVICE_ID_BAG_BOX_2) isSelWithBB2 = true;
            }
        }

        // selezione lato snack: SelSpare1 e SelSpare2 sono le lettere ('A'..) delle spirali
        public bool isSelectionWithSnack(byte selNum, ref byte snackSel1, ref byte snackSel2)
        {
            VMCSelectionType sel = VMCSelections[selNum - 1];
            // The ref outputs are written only for a snack-side selection; otherwise they keep the
            // caller's values.
            if (sel.getSelectionType() != eVMCSelectionType.snackSide) return false;
            snackSel1 = sel.SelSpare1;
            snackSel2 = sel.SelSpare2;
            return true;
        }

        public bool hasBagBoxes()
        {
            // Scans the configured selections whatever their type; any use of either bag-in-box ID
            // makes priv_deviceIDs list both.
            for (int s = 0; s < VMCGen.NumSelections && s < VMCConfig.NUM_MAX_SELECTIONS; s++)
                for (int i = 0; i < VMCSelections[s].NumAccensioni; i++)
                    if (VMCSelections[s].DeviceID[i] == DEVICE_ID_BAG_BOX_1 || VMCSelections[s].DeviceID[i] == DEVICE_ID_BAG_BOX_2) return true;
            return false;
        }

        public bool isVMCModelCode_LuceZeroIH()
        {
            // Compares the raw model code from VMCGen with the constant above.
            return VMCGen.VMCModelCode == VMC_MODEL_CODE_LUCEZERO_IH;
        }

        // accensioni della selezione che parte (selNum 1 based), per il pannello di debug del form utente
        public void InitCurrentSelIgnitions(byte selNum)
        {
            VMCSelectionType sel = VMCSelections[selNum - 1];
            for (int i = 0; i < VMCConfig.NUM_MAX_ACCENSIONI; i++)
            {
                // Every slot is cleared, so slots past NumAccensioni stay empty when a shorter
                // selection follows a longer one.
                IgnitionMarkers[i] = IgnitionAdjust[i] = "";
                if (i >= sel.NumAccensioni) continue;
                IgnitionMarkers[i] = fromDeviceToProductName(sel.DeviceID[i]) + " dly=" + sel.DelayTime[i].ToString() + " dur=" + sel.DurationTime[i].ToString();
                // Shows the calibration percent from VMCxxx, the same correction PrepareSelTiming
                // applies to the duration.
                IgnitionAdjust[i] = "p1=" + sel.SelParam1[i].ToString() + " p2=" + sel.ignitionParam2[i].ToString() + " calib=" + priv_calibPercent(sel.DeviceID[i]).ToString() + "%";
            }
        }

        // tasto del pannello touch (griglia di tasti ButtonW x ButtonH su 2048 x 2048 punti) => numero della selezione, 0 = nessuna
        public byte GetTouchButton(int posX, int posY)
        {
            // A zero width or height would divide by zero below, so it is reported as "no button".
            if (VMCTouch.ButtonW == 0 || VMCTouch.ButtonH == 0) return 0;
            // Whole buttons per row; a button wider than 2048 still gives one column.
            int columns = Math.Max(1, 2048 / VMCTouch.ButtonW);
            // Buttons are numbered row by row from 1. With ButtonW 512 and ButtonH 400 there are 4
            // columns, and a touch at (1100, 450) is row 1, column 2, giving 1*4 + 2 + 1 = 7.
            int button = (posY / VMCTouch.ButtonH) * columns + (posX / VMCTouch.ButtonW) + 1;
            // Positions past the last configured selection return 0.
            if (button > VMCGen.NumSelections) return 0;
            return (byte)button;
        }

        // ================================================================ device
        // elenco dei device della macchina: prima i prodotti (indice = numero prodotto), poi valvole calde, fredde, miscelatori, bag in box
        private byte[] priv_deviceIDs()
        {
            // The list is rebuilt on every call from the VMCGen counts, so indices follow the
            // current configuration.
            System.Collections.Generic.List<byte> ids = new System.Collections.Generic.List<byte>();
            for (int p = 0; p < VMCGen.NumProducts && p < VMCConfig.NUM_MAX_PRODUCTS; p++)
            {
                // Product slot 0 is grinder 1 on any machine type other than soluble, and slot 1
                // is grinder 2 only on espresso2. An espresso2 machine with 4 products gives 21,
                // 22, 3, 4.
                if (p == 0 && VMCGen.getVMCType() != eVMCType.soluble) ids.Add(DEVICE_ID_GRINDER_1);
                else if (p == 1 && VMCGen.getVMCType() == eVMCType.espresso2) ids.Add(DEVICE_ID_GRINDER_2);
                else ids.Add((byte)(DEVICE_ID_PRODUCT_1 + p));
            }
            for (int v = 0; v < VMCGen.NumValvesHot && v < VMCConfig.NUM_MAX_VALVEHOT; v++) ids.Add((byte)(DEVICE_ID_VALVE_HOT_1 + v));
            for (int v = 0; v < VMCGen.NumValvesCold && v < VMCConfig.NUM_MAX_VALVEC; v++) ids.Add((byte)(DEVICE_ID_VALVE_COLD_1 + v));
            for (int m = 0; m < VMCGen.NumMixers && m < VMCConfig.NUM_MAX_MIXER; m++) ids.Add((byte)(DEVICE_ID_MIXER_1 + m));
            // Both bag-in-box devices are added together whenever any selection uses either one.
            if (hasBagBoxes())
            {
                ids.Add(DEVICE_ID_BAG_BOX_1);
                ids.Add(DEVICE_ID_BAG_BOX_2);
            }
            return ids.ToArray();
        }

        /// <summary>
        /// The count is narrowed to a byte.
        /// </summary>
        public byte getNumDevices() { return (byte)priv_deviceIDs().Length; }

        public byte getDeviceIDByIndex(int index)
        {
            byte[] ids = priv_deviceIDs();
            // Out-of-range indices give 0, which getDeviceType reports as unknown and the name
            // method shows as "[0]".
            return (index >= 0 && index < ids.Length) ? ids[index] : (byte)0;
        }

        public string getDeviceStringByIndex(int index) { return fromDeviceToProductName(getDeviceIDByIndex(index)); }

        /// <summary>
        /// Same IDs and order as getDeviceStingList, converted to decimal.
        /// </summary>
        public decimal[] getDeviceIDList() { return Array.ConvertAll(priv_deviceIDs(), id => (decimal)id); }

        public string[] getDeviceStingList() { return Array.ConvertAll(priv_deviceIDs(), id => fromDeviceToProductName(id)); }

        public eVMCDeviceType getDeviceType(byte deviceID)
        {
            // Grinders are checked first so that 21 and 22 are always classed as espresso.
            if (deviceID == DEVICE_ID_GRINDER_1 || deviceID == DEVICE_ID_GRINDER_2) return eVMCDeviceType.espresso;
            // Each family range is half-open from its base: products cover 1 up to 1 +
            // NUM_MAX_PRODUCTS - 1. ID 0 and the bag-in-box IDs fall through to unknown.
            if (deviceID >= DEVICE_ID_PRODUCT_1 && deviceID < DEVICE_ID_PRODUCT_1 + VMCConfig.NUM_MAX_PRODUCTS) return eVMCDeviceType.solubile;
            if (deviceID >= DEVICE_ID_VALVE_HOT_1 && deviceID < DEVICE_ID_VALVE_HOT_1 + VMCConfig.NUM_MAX_VALVEHOT) return eVMCDeviceType.EVHot;
            if (deviceID >= DEVICE_ID_VALVE_COLD_1 && deviceID < DEVICE_ID_VALVE_COLD_1 + VMCConfig.NUM_MAX_VALVEC) return eVMCDeviceType.EVCold;
            if (deviceID >= DEVICE_ID_MIXER_1 && deviceID < DEVICE_ID_MIXER_1 + VMCConfig.NUM_MAX_MIXER) return eVMCDeviceType.mixerHot;
            return eVMCDeviceType.unknown;
        }

        public bool isIgnition_Espresso(byte deviceID) { return getDeviceType(deviceID) == eVMCDeviceType.espresso; }
        public bool IsIgnition_EVhot(byte deviceID) { return getDeviceType(deviceID) == eVMCDeviceType.EVHot; }
        public bool IsIgnition_EVCold(byte deviceID) { return getDeviceType(deviceID) == eVMCDeviceType.EVCold; }
        public bool isIgnition_MixerHot(byte deviceID) { return getDeviceType(deviceID) == eVMCDeviceType.mixerHot; }

        // numero del prodotto (0 based) del device, 255 se il device non eroga un prodotto
        public byte fromDeviceIDToProdottoNum(byte deviceID)
        {
            // Grinder 1 and grinder 2 are products 0 and 1.
            if (deviceID == DEVICE_ID_GRINDER_1) return 0;
            if (deviceID == DEVICE_ID_GRINDER_2) return 1;
            // Soluble device 3 is product 2.
            if (getDeviceType(deviceID) == eVMCDeviceType.solubile) return (byte)(deviceID - DEVICE_ID_PRODUCT_1);
            return 255;
        }

        // numero della valvola (0 based) del device, 255 se non è una valvola
        public byte fromDeviceIDToValveNum(byte deviceID)
        {
            // Hot and cold valves are each numbered from 0 (43 gives 2, 62 gives 1), so the caller
            // must know which family the number belongs to.
            if (IsIgnition_EVhot(deviceID)) return (byte)(deviceID - DEVICE_ID_VALVE_HOT_1);
            if (IsIgnition_EVCold(deviceID)) return (byte)(deviceID - DEVICE_ID_VALVE_COLD_1);
            return 255;
        }

        public string fromDeviceToProductName(byte deviceID)
        {
            byte prod = fromDeviceIDToProdottoNum(deviceID);
            if (prod != 255)
            {
                // A configured product name takes precedence over the generated label.
                if (VMCGen.ProductsName[prod] != "") return VMCGen.ProductsName[prod];
                // Generated labels use the translated device word plus a 1-based number: product
                // index 2 shows as number 3.
                return Translator.Instance.Translate(eMsgProg.DeviceNameProduct) + " " + (prod + 1).ToString();
            }
            switch (getDeviceType(deviceID))
            {
                case eVMCDeviceType.EVHot: return Translator.Instance.Translate(eMsgProg.DeviceNameValveHot) + " " + (deviceID - DEVICE_ID_VALVE_HOT_1 + 1).ToString();
                case eVMCDeviceType.EVCold: return Translator.Instance.Translate(eMsgProg.DeviceNameValveCold) + " " + (deviceID - DEVICE_ID_VALVE_COLD_1 + 1).ToString();
                // Mixer 52 gets the mixer label with number 2.
                case eVMCDeviceType.mixerHot: return Translator.Instance.Translate(eMsgProg.DeviceNameMixer) + " " + (deviceID - DEVICE_ID_MIXER_1 + 1).ToString();
            }
            // Bag-in-box devices are numbered 1 and 2.
            if (deviceID == DEVICE_ID_BAG_BOX_1 || deviceID == DEVICE_ID_BAG_BOX_2)
                return Translator.Instance.Translate(eMsgProg.DeviceNameBagInBox) + " " + (deviceID - DEVICE_ID_BAG_BOX_1 + 1).ToString();
            // Any other ID, including 0, is shown as the bare number in brackets.
            return "[" + deviceID.ToString() + "]";
        }

        // correzione in % della dose del device (VMCxxx.Calib...)
        private int priv_calibPercent(byte deviceID)
        {
            // The percent is signed and is applied to durations as (100 + percent) / 100 in
            // PrepareSelTiming.
            switch (getDeviceType(deviceID))
            {
                // Both grinders use the single espresso pump calibration.
                case eVMCDeviceType.espresso: return VMCxxx.CalibEspressoPump;
                case eVMCDeviceType.solubile: return VMCxxx.CalibP[fromDeviceIDToProdottoNum(deviceID)];
                case eVMCDeviceType.EVHot:
                // Hot and cold valves share this case, and the family chooses which array the
                // valve number indexes.
                case eVMCDeviceType.EVCold: return (IsIgnition_EVhot(deviceID) ? VMCxxx.CalibVH : VMCxxx.CalibVC)[fromDeviceIDToValveNum(deviceID)];
            }
            // Mixers, bag-in-box and unknown devices get no correction.
            return 0;
        }

        // ================================================================ unità di misura e fattori di conversione
        // duration: cc per l'espresso (contatore volumetrico), grammi per i prodotti calibrati, ml per le valvole calde calibrate, altrimenti secondi;
        // param1: grammi (o secondi) di macinatura per l'espresso, per gli altri device è un valore senza unità
        public eUnitaMisuraAccensione determinaUnitaMisuraParametroAccensione(int selIndex, int nAccensione, eParametroAccensione what)
        {
            VMCSelectionType sel = VMCSelections[selIndex];
            byte deviceID = sel.DeviceID[nAccensione];
            // An empty ignition slot, device 0, has no unit.
            if (deviceID == 0) return eUnitaMisuraAccensione.nessuna;
            eVMCDeviceType type = getDeviceType(deviceID);
            if (what == eParametroAccensione.param1)
            {
                // Only espresso ignitions give param1 a unit: grams when that grinder's product
                // factor is calibrated, seconds otherwise.
                if (type != eVMCDeviceType.espresso) return eUnitaMisuraAccensione.nessuna;
                return (VMCGen.ConvFactor_Prod[fromDeviceIDToProdottoNum(deviceID)] != 0) ? eUnitaMisuraAccensione.grammi : eUnitaMisuraAccensione.secondi;
            }
            switch (type)
            {
                case eVMCDeviceType.espresso:
                    // Espresso duration is always cc, whatever the factors.
                    return eUnitaMisuraAccensione.cc;
                case eVMCDeviceType.solubile:
                    if (VMCGen.ConvFactor_Prod[fromDeviceIDToProdottoNum(deviceID)] != 0) return eUnitaMisuraAccensione.grammi;
                    break;
                case eVMCDeviceType.EVHot:
                    // The valve factor is the one for the speed stored in this ignition's param1,
                    // so the same valve can show ml at one speed and seconds at another.
                    if (VMCGen.getSingleConversionFactorVH(sel.getIgnitionParam1(nAccensione).viewAs_valveSpeed(), fromDeviceIDToValveNum(deviceID)).internal_get_ml_sec_per_10() != 0) return eUnitaMisuraAccensione.millilitri;
                    break;
            }
            // Reached by uncalibrated products and hot valves and by all other devices (cold
            // valves, mixers, bag-in-box).
            return eUnitaMisuraAccensione.secondi;
        }

        // dsec per erogare quella quantità (0 se il fattore non è calibrato)
        public ushort calcTimeNeededToEmitGrammi(ConvFactorP cf, decimal grammi)
        {
            return priv_calcTimeNeeded(cf.g_sec_per_10, grammi);
        }

        public ushort calcTimeNeededToEmitMl(SingleConvFactorVH cf, decimal ml)
        {
            return priv_calcTimeNeeded(cf.internal_get_ml_sec_per_10(), ml);
        }

        private static ushort priv_calcTimeNeeded(int perSecX10, decimal quantita)
        {
            // A zero or negative factor or quantity gives 0, so callers check the factor before
            // replacing a time.
            if (perSecX10 <= 0 || quantita <= 0) return 0;
            // dsec = quantity * 100 / factor: 10 g at factor 25 (2.5 g/s) gives 40 dsec. Results
            // are rounded half away from zero and capped at 65535.
            return (ushort)Math.Min(Math.Round(quantita * 100 / perSecX10, MidpointRounding.AwayFromZero), ushort.MaxValue);
        }

        public ConvFactorP[] getListaFattoriDiConversioneProd()
        {
            // Covers every product slot, not only the configured ones, so the snapshot can be
            // handed back unchanged.
            ConvFactorP[] list = new ConvFactorP[VMCConfig.NUM_MAX_PRODUCTS];
            for (int i = 0; i < list.Length; i++) list[i] = VMCGen.getConversionFactorP(i);
            return list;
        }

        public ConvFactorVH[] getListaFattoriDiConversioneValveH()
        {
            ConvFactorVH[] list = new ConvFactorVH[VMCConfig.NUM_MAX_VALVEHOT];
            for (int i = 0; i < list.Length; i++)
                list[i] = new ConvFactorVH(VMCGen.getSingleConversionFactorVH(eValveSpeed.slow, i), VMCGen.getSingleConversionFactorVH(eValveSpeed.normal, i), VMCGen.getSingleConversionFactorVH(eValveSpeed.fast, i));
            return list;
        }

        // nuovi fattori: i tempi delle ricette in grammi/ml sono ricalcolati perché erogino le stesse quantità
        public void impostaNuoviFattoriDiConversioneERicalcolaTempiRicette(ConvFactorP[] newFactorsP, ConvFactorVH[] newFactorsVH)
        {
            // Old quantities are computed with the factors still in VMCGen, so the recipes must be
            // converted before the new factors are stored at the end.
            for (int s = 0; s < VMCGen.NumSelections && s < VMCConfig.NUM_MAX_SELECTIONS; s++)
            {
                VMCSelectionType sel = VMCSelections[s];
                for (int i = 0; i < sel.NumAccensioni; i++)
                {
                    byte prod = fromDeviceIDToProdottoNum(sel.DeviceID[i]);
                    // The unit is decided with the old factors: only ignitions currently measured
                    // in grams or ml are converted.
                    switch (determinaUnitaMisuraParametroAccensione(s, i, eParametroAccensione.duration))
                    {
                        case eUnitaMisuraAccensione.grammi:
                            {
                                // At old factor 20, 50 dsec is 10 g; a new factor of 25 then gives
                                // 40 dsec.
                                decimal g = VMCGen.getConversionFactorP(prod).calcQuantitaInGrammiProdotta_time_dsec(sel.DurationTime[i]);
                                // A zero new factor leaves the old time in place instead of
                                // setting it to 0.
                                if (newFactorsP[prod].g_sec_per_10 != 0) sel.DurationTime[i] = calcTimeNeededToEmitGrammi(newFactorsP[prod], g);
                            }
                            break;
                        case eUnitaMisuraAccensione.millilitri:
                            {
                                byte valve = fromDeviceIDToValveNum(sel.DeviceID[i]);
                                // The speed comes from param1, which this method changes only for
                                // espresso ignitions, so it is the same before and after.
                                eValveSpeed speed = sel.getIgnitionParam1(i).viewAs_valveSpeed();
                                decimal ml = VMCGen.getSingleConversionFactorVH(speed, valve).calcQuantitaInMlProdotta_time_dsec(sel.DurationTime[i]);
                                SingleConvFactorVH newFactor = newFactorsVH[valve].getSingleFactor(speed);
                                if (newFactor.internal_get_ml_sec_per_10() != 0) sel.DurationTime[i] = calcTimeNeededToEmitMl(newFactor, ml);
                            }
                            break;
                    }
                    // Espresso grinding time in param1 is converted the same way but capped at 255
                    // to fit its byte.
                    if (determinaUnitaMisuraParametroAccensione(s, i, eParametroAccensione.param1) == eUnitaMisuraAccensione.grammi)
                    {
                        decimal g = VMCGen.getConversionFactorP(prod).calcQuantitaInGrammiProdotta_time_dsec(sel.SelParam1[i]);
                        if (newFactorsP[prod].g_sec_per_10 != 0) sel.SelParam1[i] = (byte)Math.Min(calcTimeNeededToEmitGrammi(newFactorsP[prod], g), (ushort)255);
                    }
                }
            }
            // The new factors are stored only after every recipe is converted.
            for (int i = 0; i < newFactorsP.Length && i < VMCConfig.NUM_MAX_PRODUCTS; i++) VMCGen.ConvFactor_Prod[i] = newFactorsP[i].g_sec_per_10;
            for (int i = 0; i < newFactorsVH.Length && i < VMCConfig.NUM_MAX_VALVEHOT; i++)
                for (int speed = 0; speed < 3; speed++)
                    VMCGen.ConvFactor_ValveH[i * 3 + speed] = newFactorsVH[i].getSingleFactor((eValveSpeed)speed).internal_get_ml_sec_per_10();
        }

        // dopo la lettura parziale di un file di un'altra macchina: le ricette, tempi calcolati con i fattori del file,
        // tornano ai fattori di questa macchina (letti prima) con le stesse quantità
        public void aggiornaRicetteDopoLetturaParzialeDaFile(ConvFactorP[] fattoriMacchinaP, ConvFactorVH[] fattoriMacchinaVH, DataFileReadInfo readInfo)
        {
            // If the file had no factor entries, VMCGen kept the machine's own factors during the
            // partial read and there is nothing to convert.
            if (!readInfo.bHasConversionFactors) return;
            // The caller must have taken the machine factors, with the two getLista methods,
            // before the partial load overwrote them.
            impostaNuoviFattoriDiConversioneERicalcolaTempiRicette(fattoriMacchinaP, fattoriMacchinaVH);
        }

        // ================================================================ parametri alla scheda CPU
        // Il buffer ha già '#' e il comando in [0..1]; [2] (lunghezza) e il checksum li mette VMCcom.
        // Si scrive da [3] e si ritorna l'indice dopo l'ultimo byte. Le word sono little endian.
        private static void priv_put(byte[] buf, ref byte n, int value) { buf[n++] = unchecked((byte)value); }
        /// <summary>
        /// Low byte first: 0x1234 is written as 0x34 then 0x12.
        /// </summary>
        private static void priv_put16(byte[] buf, ref byte n, int value) { buf[n++] = (byte)(value & 0xFF); buf[n++] = (byte)((value >> 8) & 0xFF); }

        // P (initial param A), generali: [3]tipo VMC [4]NumSelections [5]NumProducts [6]NumValvesHot [7]NumValvesCold [8]NumMixers
        // [9]InstallationFlag [10..14]temperature solubile, espresso, camera caffè, freddo, airbreak [15]FanTime [16]SugarRelease
        // [17]DefaultSugarLevel [18]TabletDissolvingTm [19]EspressoGroupType [20]EspressoGrinderType [21]SensorCupTh [22]SensorPersonTh
        // [23]SensorCupDisableFallCheck [24]FreevendKeyHW [25]Tm24H [26]DaylightSavingON [27..28]BingoMode [29..30]BingoCounter
        // [31..32]ID_A [33..34]ID_B [35]MachineTypeIdentifier
        public byte PrepareInitialParameters_P(byte[] buf)
        {
            // Bytes 0..2 are left for the caller; the returned index is 36 when the layout above
            // is followed.
            byte n = 3;
            priv_put(buf, ref n, VMCGen.VMCType);
            priv_put(buf, ref n, VMCGen.NumSelections);
            priv_put(buf, ref n, VMCGen.NumProducts);
            priv_put(buf, ref n, VMCGen.NumValvesHot);
            priv_put(buf, ref n, VMCGen.NumValvesCold);
            priv_put(buf, ref n, VMCGen.NumMixers);
            priv_put(buf, ref n, VMCAdv.InstallationFlag);
            priv_put(buf, ref n, VMCAdv.TemperatureSoluble);
            priv_put(buf, ref n, VMCAdv.TemperatureEspresso);
            priv_put(buf, ref n, VMCAdv.TemperatureCoffeeRoom);
            priv_put(buf, ref n, VMCAdv.TemperatureCold);
            priv_put(buf, ref n, VMCAdv.TemperatureAirbreak);
            priv_put(buf, ref n, VMCAdv.FanTime);
            priv_put(buf, ref n, VMCAdv.SugarRelease);
            priv_put(buf, ref n, VMCAdv.DefaultSugarLevel);
            priv_put(buf, ref n, VMCAdv.TabletDissolvingTm);
            priv_put(buf, ref n, VMCAdv.EspressoGroupType);
            priv_put(buf, ref n, VMCAdv.EspressoGrinderType);
            priv_put(buf, ref n, VMCAdv.SensorCupTh);
            priv_put(buf, ref n, VMCAdv.SensorPersonTh);
            priv_put(buf, ref n, VMCAdv.SensorCupDisableFallCheck);
            priv_put(buf, ref n, VMCAdv.FreevendKeyHW);
            priv_put(buf, ref n, VMCAdv.Tm24H);
            priv_put(buf, ref n, VMCAdv.DaylightSavingON);
            // Each 16-bit field takes two bytes. ID_A and ID_B are ints, so only their low 16 bits
            // are sent.
            priv_put16(buf, ref n, VMCAdv.BingoMode);
            priv_put16(buf, ref n, VMCAdv.BingoCounter);
            priv_put16(buf, ref n, VMCAdv.ID_A);
            priv_put16(buf, ref n, VMCAdv.ID_B);
            // Comes from VMCxxx, so it always carries the machine's own value, even after a
            // partial load.
            priv_put(buf, ref n, VMCxxx.MachineTypeIdentifier);
            return n;
        }

        // p (initial param B), pagamenti: [3]paymentMode [4]NumCifreDecimali [5..6]CurrencySymbol [7]BanknoteAcceptance
        // [8..12]listini cash/exec/token, cashless1, cashless2, RFID, happy hour [13..32]ParallelCoin A..J [33]MDBChangeDisabled
        // [34..35]MDBMaxCredit [36..37]MDBMaxChange [38]MDBVendingType [39..40]MDBTokenValue [41..42]MDBAcceptedWithKey (bit i = moneta i)
        // [43..44]MDBAcceptedNoKey [45..46]MDBOffsetSel [47..48]MDBOffsetSelSnack [49]AlgoTubes [50..55]TubeMin [56]CashlessRechargeDisabled
        // [57]RFID_SL [58]OffsetCashSaleNumber
        public byte PrepareInitialParameters_p(byte[] buf)
        {
            byte n = 3;
            // The enum is sent as its integer value, truncated to one byte.
            priv_put(buf, ref n, (int)VMCPay.paymentMode);
            priv_put(buf, ref n, VMCPay.NumCifreDecimali);
            priv_put16(buf, ref n, VMCPay.CurrencySymbol);
            priv_put(buf, ref n, VMCPay.BanknoteAcceptance);
            priv_put(buf, ref n, VMCPay.PriceListCashExecToken);
            priv_put(buf, ref n, VMCPay.PriceListCashless1);
            priv_put(buf, ref n, VMCPay.PriceListCashless2);
            priv_put(buf, ref n, VMCPay.PriceListRFID);
            priv_put(buf, ref n, VMCPay.PriceListHappyHour);
            // Each of the 10 coin values takes 2 bytes, filling [13..32].
            for (int i = 0; i < VMCPay.ParallelCoin.Length; i++) priv_put16(buf, ref n, VMCPay.ParallelCoin[i]);
            priv_put(buf, ref n, VMCPay.MDBChangeDisabled);
            priv_put16(buf, ref n, VMCPay.MDBMaxCredit);
            priv_put16(buf, ref n, VMCPay.MDBMaxChange);
            priv_put(buf, ref n, VMCPay.MDBVendingType);
            priv_put16(buf, ref n, VMCPay.MDBTokenValue);
            // The 16 per-coin flags are packed into one word by priv_bits.
            priv_put16(buf, ref n, priv_bits(VMCPay.MDBAcceptedWithKey));
            priv_put16(buf, ref n, priv_bits(VMCPay.MDBAcceptedNoKey));
            // The selection offset is sent before the snack offset, opposite to their declaration
            // order in VMCPayType.
            priv_put16(buf, ref n, VMCPay.MDBOffsetSel);
            priv_put16(buf, ref n, VMCPay.MDBOffsetSelSnack);
            priv_put(buf, ref n, VMCPay.AlgoTubes);
            // Only the tube minimums are sent, one byte each; TubeVal is not part of the frame.
            for (int i = 0; i < VMCPay.TubeMin.Length; i++) priv_put(buf, ref n, VMCPay.TubeMin[i]);
            priv_put(buf, ref n, VMCPay.CashlessRechargeDisabled);
            priv_put(buf, ref n, VMCPay.RFID_SL);
            priv_put(buf, ref n, VMCPay.OffsetCashSaleNumber);
            // Returns 59 with the array sizes declared in VMCPayType.
            return n;
        }

        private static int priv_bits(byte[] flags)
        {
            int bits = 0;
            // Any nonzero flag sets bit i: flags {1, 0, 3, 0, ...} give 0b101 = 5.
            for (int i = 0; i < flags.Length; i++) if (flags[i] != 0) bits |= 1 << i;
            return bits;
        }

        // a (initial param C), orari e tarature: [3..30]risparmio energetico lun..dom (ora on, minuto on, ora off, minuto off)
        // [31]VMC_TempE_Standby [32]VMC_TempH_Standby [33..36]lavaggio 1 e 2 (ora, minuto) [37..48]fasce happy hour (ora on, minuto on, ora off, minuto off)
        // [49]YearDiscountBandNum [50..89]fasce freevend per X ore: inizio e fine (aa MM gg HH mm, 0 se vuote)
        // [90..99]CalibP [100..105]CalibVH [106..109]CalibVC (% con segno) [110]CalibEspressoPump [111]DB1_CalibrationTime [112]DB2_CalibrationTime
        // [113]enableFastDispensing [114..115]Varigrind_Rotation_Grinder_A [116..117]Varigrind_Rotation_Grinder_B
        public byte PrepareInitialParameters_a(byte[] buf)
        {
            byte n = 3;
            // Seven days of four bytes each fill [3..30].
            for (int d = 0; d < 7; d++)
            {
                priv_put(buf, ref n, VMCPwr.VMC_OnHour[d]);
                priv_put(buf, ref n, VMCPwr.VMC_OnMinute[d]);
                priv_put(buf, ref n, VMCPwr.VMC_OffHour[d]);
                priv_put(buf, ref n, VMCPwr.VMC_OffMinute[d]);
            }
            priv_put(buf, ref n, VMCPwr.VMC_TempE_Standby);
            priv_put(buf, ref n, VMCPwr.VMC_TempH_Standby);
            priv_put(buf, ref n, VMCPwr.Washing_1_Hour);
            priv_put(buf, ref n, VMCPwr.Washing_1_Minute);
            priv_put(buf, ref n, VMCPwr.Washing_2_Hour);
            priv_put(buf, ref n, VMCPwr.Washing_2_Minute);
            for (int b = 0; b < NUM_HAPPY_HOUR_BANDS; b++)
            {
                priv_put(buf, ref n, VMCPwr.Happy_OnHour[b]);
                priv_put(buf, ref n, VMCPwr.Happy_OnMinute[b]);
                priv_put(buf, ref n, VMCPwr.Happy_OffHour[b]);
                priv_put(buf, ref n, VMCPwr.Happy_OffMinute[b]);
            }
            // The int count is sent as one byte.
            priv_put(buf, ref n, VMCPwr.YearDiscountBandNum);
            foreach (string s in VMCPwr.YearDiscountStrings)
                for (int i = 0; i < 10; i += 2) priv_put(buf, ref n, s.Length == 10 ? int.Parse(s.Substring(i, 2)) : 0);
            // Signed calibration percents are sent as two's-complement bytes: -5 becomes 0xFB.
            for (int i = 0; i < VMCxxx.CalibP.Length; i++) priv_put(buf, ref n, VMCxxx.CalibP[i]);
            for (int i = 0; i < VMCxxx.CalibVH.Length; i++) priv_put(buf, ref n, VMCxxx.CalibVH[i]);
            for (int i = 0; i < VMCxxx.CalibVC.Length; i++) priv_put(buf, ref n, VMCxxx.CalibVC[i]);
            priv_put(buf, ref n, VMCxxx.CalibEspressoPump);
            priv_put(buf, ref n, VMCxxx.DB1_CalibrationTime);
            priv_put(buf, ref n, VMCxxx.DB2_CalibrationTime);
            priv_put(buf, ref n, VMCxxx.enableFastDispensing);
            // The two grinder rotation values close the frame as 16-bit words.
            priv_put16(buf, ref n, VMCxxx.Varigrind_Rotation_Grinder_A);
            priv_put16(buf, ref n, VMCxxx.Varigrind_Rotation_Grinder_B);
            return n;
        }

        // S (avvio selezione): [0]'#' [1]'S' [3]modo (eSelectionMode) [4]selezione [5..6]prezzo [7]bicchiere (FlagCupSize) | zucchero 0..6 << 4
        // [8]flag: bit0 paletta, bit1 tè, bit2 coperchio, bit3 senza bicchiere, bit4 senza zucchero, bit5 caffè dopo, bit6 paletta dopo
        // [9]numero accensioni, poi 6 byte per accensione: device, ritardo lo, (durata hi << 4 | ritardo hi), durata lo, param1, param2
        // (ritardo e durata in dsec, 12 bit; la durata corretta della taratura % del device)
        public byte PrepareSelTiming(byte[] buf, byte selNum, byte priceList)
        {
            VMCstatus vmcStatus = Globals.getVMCStatus();
            VMCSelectionType sel = VMCSelections[selNum - 1];
            byte n = 0;
            // 0x23 is the '#' start byte; this frame starts from index 0, unlike the
            // initial-parameter frames.
            buf[n++] = 0x23;
            buf[n++] = (byte)'S';
            // Skips the length byte that the sending side fills in.
            n++;
            priv_put(buf, ref n, (int)vmcStatus.selectionMode);
            priv_put(buf, ref n, selNum);
            // Uses the price list passed in, not GetPriceListInUse, so the caller chooses the
            // list.
            priv_put16(buf, ref n, GetSelectionPrice(selNum, priceList));
            // The sugar delta is shifted to 0 by MinValDelta and clamped to 0..6.
            int sugar = Math.Max(0, Math.Min(6, vmcStatus.DeltaSug - VMCstatus.MinValDelta));
            // FlagCupSize 1 with sugar 3 gives 0x31.
            priv_put(buf, ref n, (sel.FlagCupSize & 0x0F) | (sugar << 4));
            int flags = 0;
            if (sel.FlagSpade != 0) flags |= 0x01;
            if (sel.FlagReleaseTea != 0) flags |= 0x02;
            // The cover bit is also set by withCupCover, the preselection state.
            if (sel.FlagReleaseCupCover != 0 || withCupCover) flags |= 0x04;
            if (noCup) flags |= 0x08;
            if (noSugar) flags |= 0x10;
            if (sel.FlagCoffeeAfter != 0) flags |= 0x20;
            if (sel.FlagSpadeAfter != 0) flags |= 0x40;
            priv_put(buf, ref n, flags);
            priv_put(buf, ref n, sel.NumAccensioni);
            for (int i = 0; i < sel.NumAccensioni; i++)
            {
                // Only the duration is corrected, with integer arithmetic: 50 dsec at -10% gives
                // 45, and 33 at +5% gives 34 (34.65 truncated).
                int duration = sel.DurationTime[i] * (100 + priv_calibPercent(sel.DeviceID[i])) / 100;
                priv_putIgnition(buf, ref n, sel.DeviceID[i], sel.DelayTime[i], duration, sel.SelParam1[i], sel.ignitionParam2[i]);
            }
            return n;
        }

        // S per test device e lavaggio manuale (VMCstatus.runDeviceTest): una accensione del device VMCstatus.DeviceID, stesso formato;
        // flag: bit0 test paletta, bit1 test tè, bit2 test coperchio
        public byte PrepareSelTimingTestSel(byte[] buf)
        {
            VMCstatus vmcStatus = Globals.getVMCStatus();
            byte n = 0;
            buf[n++] = 0x23;
            buf[n++] = (byte)'S';
            n++;
            priv_put(buf, ref n, (int)vmcStatus.selectionMode);
            // A test has no selection number, price or cup and sugar byte, so all are 0.
            priv_put(buf, ref n, 0);
            priv_put16(buf, ref n, 0);
            priv_put(buf, ref n, 0);
            int flags = 0;
            if (vmcStatus.TestPaletteON) flags |= 0x01;
            if (vmcStatus.TestTeaBagON) flags |= 0x02;
            if (vmcStatus.TestCoverON) flags |= 0x04;
            priv_put(buf, ref n, flags);
            // Always exactly one ignition, with delay 0.
            priv_put(buf, ref n, 1);
            // Device, duration and parameters all come from the status object.
            priv_putIgnition(buf, ref n, vmcStatus.DeviceID, 0, vmcStatus.DurationTime, vmcStatus.SelParam1, vmcStatus.SelParam2);
            return n;
        }

        private static void priv_putIgnition(byte[] buf, ref byte n, byte deviceID, int delay, int duration, int param1, int param2)
        {
            // Delay and duration are clamped to 0..4095 to fit their 12-bit fields.
            delay = Math.Max(0, Math.Min(delay, 0xFFF));
            duration = Math.Max(0, Math.Min(duration, 0xFFF));
            priv_put(buf, ref n, deviceID);
            priv_put(buf, ref n, delay & 0xFF);
            // The upper 4 bits of each value share one byte. Delay 700 (0x2BC) and duration 291
            // (0x123) give bytes 0xBC, 0x12, 0x23.
            priv_put(buf, ref n, ((duration >> 8) << 4) | (delay >> 8));
            priv_put(buf, ref n, duration & 0xFF);
            priv_put(buf, ref n, param1);
            priv_put(buf, ref n, param2);
        }

        // ================================================================ preriscaldo prima della selezione (comando K 0x30)
        // SelectionWarmupState: 0 nessuno, 1 da inviare, 2 inviato (attesa fine), 3 fatto/non serve
        // buffer: [0]device (bit0 espresso, bit1..6 valvole calde 1..6) [1]durata espresso dsec [2]durata valvole calde dsec [3..5]0
        private readonly byte[] selectionWarmupBuffer = new byte[6];
        /// <summary>
        /// MinValue makes the first check after start-up always count as past any interval.
        /// </summary>
        private DateTime lastEspressoSelection = DateTime.MinValue;
        private DateTime lastEvHotSelection = DateTime.MinValue;
        private DateTime selectionWarmupCommandTimeout = DateTime.MinValue;
        /// <summary>
        /// Seconds added by SelectionWarmupCommandTimeoutSet to the current time.
        /// </summary>
        private const int SEL_WARMUP_COMMAND_TIMEOUT_SEC = 10;

        public byte[] SelectionWarmupBuffer() { return selectionWarmupBuffer; }

        // bSelectionEnded = false: la selezione selNum (1 based) va preceduta da un preriscaldo? (riempie il buffer);
        // = true: la selezione è finita, da qui si contano gli intervalli
        public bool SelectionWarmupBySelection(byte selNum, bool bSelectionEnded)
        {
            // The extra selection is out of range and never triggers a warmup.
            if (selNum == 0 || selNum > VMCConfig.NUM_MAX_SELECTIONS) return false;
            VMCSelectionType sel = VMCSelections[selNum - 1];
            bool withEspresso = isSelectionWithEspress(selNum) != 0;
            byte evHotMask = 0;
            for (int i = 0; i < sel.NumAccensioni; i++)
                if (IsIgnition_EVhot(sel.DeviceID[i]) && fromDeviceIDToValveNum(sel.DeviceID[i]) < 7) evHotMask |= (byte)(2 << fromDeviceIDToValveNum(sel.DeviceID[i]));
            // The end of a selection only records times and never requests a warmup.
            if (bSelectionEnded)
            {
                if (withEspresso) lastEspressoSelection = DateTime.Now;
                if (evHotMask != 0) lastEvHotSelection = DateTime.Now;
                return false;
            }
            byte mask = 0;
            // Each family needs a nonzero duration and interval, and at least that many whole
            // minutes since its last selection.
            if (withEspresso && VMCAdv.SelEspressoWarmupDuration != 0 && VMCAdv.SelEspressoWarmupInterval != 0
                && (DateTime.Now - lastEspressoSelection).TotalMinutes >= VMCAdv.SelEspressoWarmupInterval) mask |= 0x01;
            if (evHotMask != 0 && VMCAdv.SelEvHotWarmupDuration != 0 && VMCAdv.SelEvHotWarmupInterval != 0
                && (DateTime.Now - lastEvHotSelection).TotalMinutes >= VMCAdv.SelEvHotWarmupInterval) mask |= evHotMask;
            if (mask == 0) return false;
            // This fills the buffer but leaves SelectionWarmupState unchanged; updating it is up
            // to the caller.
            priv_setWarmupBuffer(mask, VMCAdv.SelEspressoWarmupDuration, VMCAdv.SelEvHotWarmupDuration);
            return true;
        }

        // preriscaldo chiesto dal menu (deviceMask come nel buffer, durata in dsec)
        public bool SelectionWarmupDirect(byte deviceMask, int durationDSec)
        {
            // Refused while any warmup is pending or running, or when no device is selected.
            if (SelectionWarmupState != 0 || deviceMask == 0) return false;
            // The same duration is used for the espresso group and the hot valves.
            priv_setWarmupBuffer(deviceMask, durationDSec, durationDSec);
            SelectionWarmupState = 1;
            return true;
        }

        private void priv_setWarmupBuffer(byte mask, int espressoDSec, int evHotDSec)
        {
            // Cleared first, so a duration is left at 0 for a family that is not in the mask.
            Array.Clear(selectionWarmupBuffer, 0, selectionWarmupBuffer.Length);
            selectionWarmupBuffer[0] = mask;
            if ((mask & 0x01) != 0) selectionWarmupBuffer[1] = (byte)Math.Min(espressoDSec, 255);
            // Any hot-valve bit (bits 1..7) sets the hot-valve duration; both durations are capped
            // at 255 dsec.
            if ((mask & 0xFE) != 0) selectionWarmupBuffer[2] = (byte)Math.Min(evHotDSec, 255);
        }

        public void SelectionWarmupReset() { SelectionWarmupState = 0; }
        /// <summary>
        /// The deadline is 10 seconds from now.
        /// </summary>
        public void SelectionWarmupCommandTimeoutSet() { selectionWarmupCommandTimeout = DateTime.Now.AddSeconds(SEL_WARMUP_COMMAND_TIMEOUT_SEC); }
        /// <summary>
        /// Before any deadline is set, MinValue makes this report expired.
        /// </summary>
        public bool SelectionWarmupCommandTimeoutIsExpired() { return DateTime.Now >= selectionWarmupCommandTimeout; }

        // intervallo in minuti, durata in dsec
        public void SelectionWarmupEspressoGet(ref ushort interval, ref byte duration)
        {
            interval = VMCAdv.SelEspressoWarmupInterval;
            duration = VMCAdv.SelEspressoWarmupDuration;
        }
        public void SelectionWarmupEspressoSet(int interval, int duration)
        {
            // The narrowing casts keep the low bits: an interval of 70000 stores 4464, and a
            // duration of 300 stores 44.
            VMCAdv.SelEspressoWarmupInterval = (ushort)interval;
            VMCAdv.SelEspressoWarmupDuration = (byte)duration;
        }
        public void SelectionWarmupEvHotGet(ref ushort interval, ref byte duration)
        {
            interval = VMCAdv.SelEvHotWarmupInterval;
            duration = VMCAdv.SelEvHotWarmupDuration;
        }
        public void SelectionWarmupEvHotSet(int interval, int duration)
        {
            // Same truncation as the espresso setter.
            VMCAdv.SelEvHotWarmupInterval = (ushort)interval;
            VMCAdv.SelEvHotWarmupDuration = (byte)duration;
        }

        // ================================================================ retroilluminazione dello schermo
        // spenta mentre la macchina è in risparmio energetico; un tocco (BacklightForceOn) la riaccende per un minuto
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Win32 system command used to switch monitor power.
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x0112;
        private const int SC_MONITORPOWER = 0xF170;
        /// <summary>
        /// Length of the window opened by BacklightForceOn.
        /// </summary>
        private const int BACKLIGHT_FORCED_ON_SEC = 60;
        /// <summary>
        /// Starts as on, so the first handler call during energy saving sends the off command.
        /// </summary>
        private bool bBacklightOn = true;
        private DateTime backlightForcedOnUntil = DateTime.MinValue;

        public void BacklightHandler()
        {
            // The screen is on outside energy saving, and during it only within the forced-on
            // window.
            bool bOn = Globals.getVMCStatus().VMCstate != eVMCState.EnergySaving || DateTime.Now < backlightForcedOnUntil;
            // A command is posted only when the wanted state differs from the last one set.
            if (bOn != bBacklightOn) priv_setBacklight(bOn);
        }

        public void BacklightForceOn()
        {
            // Each touch extends the window to a full 60 seconds from now.
            backlightForcedOnUntil = DateTime.Now.AddSeconds(BACKLIGHT_FORCED_ON_SEC);
            if (!bBacklightOn) priv_setBacklight(true);
        }

        private void priv_setBacklight(bool bOn)
        {
            // The state is recorded before the call, so a failed post still counts as applied and
            // is not retried until the wanted state changes.
            bBacklightOn = bOn;
            Globals.DEBUGMSG("VMCdataFile: backlight " + (bOn ? "on" : "off"));
            try
            {
                // Handle 0xFFFF is the Win32 broadcast handle; for SC_MONITORPOWER, -1 turns the
                // monitor on and 2 turns it off.
                PostMessage((IntPtr)0xFFFF, WM_SYSCOMMAND, (IntPtr)SC_MONITORPOWER, (IntPtr)(bOn ? -1 : 2));
            }
            catch (Exception e)     // senza user32 (stand-in) resta solo la traccia
            {
                // Any failure, including a missing user32, is only logged.
                Globals.DEBUGMSG("VMCdataFile: backlight => " + e.Message);
            }
        }

        // ================================================================ tipi
        public enum eReadOption
        {
            /// <summary>
            /// A full read replaces all sections and sets the current file path.
            /// </summary>
            full,
            /// <summary>
            /// A partial read keeps VMCxxx and the current file path.
            /// </summary>
            partial
        }

        public class DataFileReadInfo
        {
            internal bool bHasConversionFactors;    // il file letto porta i suoi fattori di conversione (le ricette sono tempi calcolati con quelli)
        }

        public class VMCGenType
        {
            /// <summary>
            /// Field names are the .da2 entry names, and internal fields are persisted too, because
            /// reflection includes non-public fields.
            /// </summary>
            public int FileVersion;
            public string VMCModelName = "";
            internal byte VMCModelCode;
            /// <summary>
            /// Stored as a raw byte, which getVMCType casts to eVMCType.
            /// </summary>
            internal byte VMCType = (byte)eVMCType.Undefined;
            internal byte Variflex;                    // 1 = gruppo espresso con Variflex (pastiglia regolabile)
            public byte NumSelections;
            public byte NumProducts;
            public byte NumMixers;
            public byte NumValvesHot;
            public byte NumValvesCold;
            /// <summary>
            /// Filled with empty strings by the constructor, so the write trimming and the "no name
            /// set" check in fromDeviceToProductName both work.
            /// </summary>
            public string[] ProductsName = new string[VMCConfig.NUM_MAX_PRODUCTS];
            /// <summary>
            /// Products 0 and 1 are also the grinders on espresso machines.
            /// </summary>
            internal int[] ConvFactor_Prod = new int[VMCConfig.NUM_MAX_PRODUCTS];            // grammi/sec x10 di ogni prodotto (0 = non calibrato)
            /// <summary>
            /// Three consecutive entries per valve, indexed by the eValveSpeed integer value.
            /// </summary>
            internal int[] ConvFactor_ValveH = new int[VMCConfig.NUM_MAX_VALVEHOT * 3];         // ml/sec x10 di ogni valvola calda, 3 velocità (eValveSpeed)

            public VMCGenType()
            {
                for (int i = 0; i < ProductsName.Length; i++) ProductsName[i] = "";
            }

            public eVMCType getVMCType() { return (eVMCType)VMCType; }

            public ConvFactorP getConversionFactorP(int numProdotto)
            {
                // Wraps the stored value; a change to the returned object's source needs
                // impostaNuovi... to take effect.
                return new ConvFactorP(ConvFactor_Prod[numProdotto]);
            }

            public SingleConvFactorVH getSingleConversionFactorVH(eValveSpeed speed, int numValvola)
            {
                // Index is valve * 3 + the speed's integer value.
                return new SingleConvFactorVH(ConvFactor_ValveH[numValvola * 3 + (int)speed]);
            }

            // fattore dalla quantità erogata in un tempo di prova
            public ConvFactorP calcConversionFactorProd(decimal grammi, decimal secondi)
            {
                // 12.5 g in 5 s gives 12.5 * 10 / 5 = 25, i.e. 2.5 g/s.
                return new ConvFactorP(priv_calcFactor(grammi, secondi));
            }

            public SingleConvFactorVH calcSingleConversionFactorVH(decimal ml, decimal secondi)
            {
                return new SingleConvFactorVH(priv_calcFactor(ml, secondi));
            }

            public void internal_clearConversionFactor()
            {
                // With every factor at 0, all units fall back to seconds in
                // determinaUnitaMisuraParametroAccensione.
                Array.Clear(ConvFactor_Prod, 0, ConvFactor_Prod.Length);
                Array.Clear(ConvFactor_ValveH, 0, ConvFactor_ValveH.Length);
            }

            private static int priv_calcFactor(decimal quantita, decimal secondi)
            {
                // A zero or negative test time gives 0, the "not calibrated" value.
                if (secondi <= 0) return 0;
                // Rounded half away from zero: 1.25 g in 1 s is 12.5, stored as 13.
                return (int)Math.Round(quantita * 10 / secondi, MidpointRounding.AwayFromZero);
            }
        }

        public class VMCAdvType
        {
            public eLangCode langCode;
            public int PinCode;
            public byte InstallationFlag;
            /// <summary>
            /// Only the low 16 bits of ID_A and ID_B reach frame P.
            /// </summary>
            public int ID_A;
            public int ID_B;
            public int ID_C;
            public int ID_D;
            public byte TemperatureSoluble;
            public byte TemperatureEspresso;
            public byte TemperatureCoffeeRoom;
            public byte TemperatureCold;
            public byte TemperatureAirbreak;
            public byte EspressoGroupType;
            public byte EspressoGrinderType;
            public byte FanTime;
            public byte SugarRelease;
            public byte DefaultSugarLevel;
            public byte TabletDissolvingTm;
            public byte SensorCupTh;
            public byte SensorPersonTh;
            public byte SensorCupDisableFallCheck;
            public byte FreevendKeyHW;
            public byte GuiOption_A;
            public byte Tm24H;
            public byte DaylightSavingON;
            public ushort BingoMode;
            public ushort BingoCounter;
            public byte GrinderAutoAdjustEnable;
            public byte Varigrind_NumSelAverage_A;
            public byte Varigrind_NumSelAverage_B;
            public byte Varigrind_SelReference_Grinder_A;
            public byte Varigrind_SelReference_Grinder_B;
            /// <summary>
            /// A 20-element int array persisted with the rest of the section.
            /// </summary>
            public int[] Decounter = new int[20];
            /// <summary>
            /// The four warmup settings are read and set through the SelectionWarmup Get and Set
            /// methods.
            /// </summary>
            internal ushort SelEspressoWarmupInterval;   // minuti senza selezioni espresso dopo i quali si preriscalda (0 = mai)
            internal byte SelEspressoWarmupDuration;     // durata del preriscaldo in dsec
            internal ushort SelEvHotWarmupInterval;
            internal byte SelEvHotWarmupDuration;
        }

        public class VMCPayType
        {
            public eVMCPaymentMode paymentMode;
            public byte NumCifreDecimali;
            public ushort CurrencySymbol;
            public byte BanknoteAcceptance;
            public byte PriceListCashExecToken;
            public byte PriceListCashless1;
            public byte PriceListCashless2;
            public byte PriceListRFID;
            public byte PriceListHappyHour;
            /// <summary>
            /// 10 coin values, 20 bytes in frame p.
            /// </summary>
            public ushort[] ParallelCoin = new ushort[10];
            public byte MDBChangeDisabled;
            public ushort MDBMaxCredit;
            public ushort MDBMaxChange;
            public byte MDBVendingType;
            public ushort MDBTokenValue;
            /// <summary>
            /// 16 per-coin flags, packed into one word by priv_bits when sent.
            /// </summary>
            public byte[] MDBAcceptedWithKey = new byte[16];
            public byte[] MDBAcceptedNoKey = new byte[16];
            public ushort MDBOffsetSelSnack;
            public ushort MDBOffsetSel;
            public byte AlgoTubes;
            /// <summary>
            /// 6 bytes in frame p; TubeVal below is persisted but not sent.
            /// </summary>
            public byte[] TubeMin = new byte[6];
            public ushort[] TubeVal = new ushort[6];
            public byte CashlessRechargeDisabled;
            public byte RFID_SL;
            public byte OffsetCashSaleNumber;
            public int[] EVADTS_Param = new int[5];
        }

        public class VMCPwrType
        {
            /// <summary>
            /// Index 0 is Monday and 6 is Sunday; the four arrays together give 28 bytes of frame
            /// a.
            /// </summary>
            public byte[] VMC_OnHour = new byte[7];      // risparmio energetico, per giorno della settimana (lun..dom)
            public byte[] VMC_OnMinute = new byte[7];
            public byte[] VMC_OffHour = new byte[7];
            public byte[] VMC_OffMinute = new byte[7];
            public byte VMC_TempE_Standby;
            public byte VMC_TempH_Standby;
            public byte Washing_1_Hour;
            public byte Washing_1_Minute;
            public byte Washing_2_Hour;
            public byte Washing_2_Minute;
            /// <summary>
            /// Sized by NUM_HAPPY_HOUR_BANDS, indexed by band in both the happy-hour check and
            /// frame a.
            /// </summary>
            public byte[] Happy_OnHour = new byte[NUM_HAPPY_HOUR_BANDS];
            public byte[] Happy_OnMinute = new byte[NUM_HAPPY_HOUR_BANDS];
            public byte[] Happy_OffHour = new byte[NUM_HAPPY_HOUR_BANDS];
            public byte[] Happy_OffMinute = new byte[NUM_HAPPY_HOUR_BANDS];
            public int YearDiscountBandNum;
            /// <summary>
            /// Each string is sent as five two-digit numbers, or five zeros if its length is not
            /// 10.
            /// </summary>
            public string[] YearDiscountStrings = new string[8];   // inizio e fine (aaMMggHHmm) di ogni fascia

            public VMCPwrType()
            {
                // Empty strings keep the write trimming and the frame's zero fallback working.
                for (int i = 0; i < YearDiscountStrings.Length; i++) YearDiscountStrings[i] = "";
            }
        }

        /// <summary>
        /// Settings of this physical machine, excluded from partial loads.
        /// </summary>
        public class VMCxxxType
        {
            public int ComPortNumber;
            public byte DisplayDebug;
            public byte AutoRestart;
            public string MachineUniqueStringIdentifier = "";
            public byte MachineTypeIdentifier;
            /// <summary>
            /// Signed percents are stored in the file as unsigned values (-5 as 251) and sent as
            /// two's-complement bytes.
            /// </summary>
            public sbyte[] CalibP = new sbyte[VMCConfig.NUM_MAX_PRODUCTS];
            public sbyte[] CalibVH = new sbyte[VMCConfig.NUM_MAX_VALVEHOT];
            public sbyte[] CalibVC = new sbyte[VMCConfig.NUM_MAX_VALVEC];
            public sbyte CalibEspressoPump;
            public byte DB1_CalibrationTime;
            public byte DB2_CalibrationTime;
            public ushort Varigrind_Rotation_Grinder_A;
            public ushort Varigrind_Rotation_Grinder_B;
            public ushort Varigrind_FlowDefault_A;
            public ushort Varigrind_FlowDefault_B;
            public int GrinderCalibrationFactor_1;
            public int GrinderCalibrationFactor_2;
            public byte enableFastDispensing;
            public byte pushNotificationMode;
        }

        public class VMCTouchType
        {
            /// <summary>
            /// Button size in the 2048-unit touch space; 0 in either field turns GetTouchButton
            /// off.
            /// </summary>
            public ushort ButtonW;
            public ushort ButtonH;
            public int TimeTh;
        }

        public class VMCSelectionType
        {
            public string SelFriendlyName = "";
            public string SelDisplayName = "";
            /// <summary>
            /// Stored as a raw byte and read through getSelectionType; notActive is the default for
            /// a fresh slot.
            /// </summary>
            internal byte SelType = (byte)eVMCSelectionType.notActive;   // eVMCSelectionType
            /// <summary>
            /// Indexed by price list minus one in GetSelectionPrice.
            /// </summary>
            public ushort[] Prices = new ushort[VMCConfig.NUM_MAX_PRICE_LISTS];
            public byte FlagCupSize;                // 0 piccolo, 1 grande, 2 nessuno, 3 piccolo o grande, 4 grande o piccolo
            public byte FlagSpade;
            public byte FlagSpadeAfter;
            public int FlagSpadeNoSugar;
            public int FlagReleaseTea;              // 0 no, RELEASE_TEA_BAG, RELEASE_TEA_FBT
            public byte FlagReleaseCupCover;
            public byte FlagCoffeeAfter;
            public byte FlagSpare1;
            public byte FlagSpare2;
            public byte ArmDelay;
            public byte PreinfusionTime;
            public byte AddEspresso;
            public byte Varitherm_Temperature;
            /// <summary>
            /// Signed, so it is written to the file as its unsigned reinterpretation.
            /// </summary>
            public sbyte Varigrind_DeltaGrinder;
            public byte NumRepJugRFID;
            public byte SelSpare1;
            public byte SelSpare2;
            public byte PreSelType;
            public string PreSelP1 = "";
            public int PreSelDeltaSign;
            /// <summary>
            /// Number of valid entries in each per-ignition array; loops throughout the class stop
            /// here.
            /// </summary>
            public byte NumAccensioni;
            /// <summary>
            /// The six per-ignition arrays are parallel and must stay aligned, which the insert and
            /// remove methods do by shifting all of them together.
            /// </summary>
            public byte[] DeviceID = new byte[VMCConfig.NUM_MAX_ACCENSIONI];
            internal ushort[] DurationTime = new ushort[VMCConfig.NUM_MAX_ACCENSIONI];
            public int[] DelayTime = new int[VMCConfig.NUM_MAX_ACCENSIONI];
            public int[] ProductVar = new int[VMCConfig.NUM_MAX_ACCENSIONI];
            internal byte[] SelParam1 = new byte[VMCConfig.NUM_MAX_ACCENSIONI];
            public int[] ignitionParam2 = new int[VMCConfig.NUM_MAX_ACCENSIONI];
            /// <summary>
            /// [NonSerialized] keeps it out of the .da2 file. Since selection objects are reused
            /// across loads, its value survives reading a new file.
            /// </summary>
            [NonSerialized] internal bool bEnabled = true;      // abilitazione da CalvivelAPI, salvata con saveLockingAndSelEnable()

            public eVMCSelectionType getSelectionType() { return (eVMCSelectionType)SelType; }
            public void setSelectionType(eVMCSelectionType type) { SelType = (byte)type; }
            public eVMCSelectionType getSelectionTypeAndEnable()
            {
                // Disabled selections read as inactive, whatever their stored type.
                if (!bEnabled) return eVMCSelectionType.notActive;
                return getSelectionType();
            }

            /// <summary>
            /// Wraps a copy of the raw value; changes to the wrapper reach the array only through
            /// internal_setIgnitionDuration.
            /// </summary>
            public SelDuration getIgnitionDuration(int nAccensione) { return new SelDuration(DurationTime[nAccensione]); }
            public void internal_setIgnitionDuration(int nAccensione, SelDuration duration) { DurationTime[nAccensione] = duration.viewAs_raw(); }
            public SelParam1 getIgnitionParam1(int nAccensione) { return new SelParam1(SelParam1[nAccensione]); }
            public void internal_setIgnitionParam1(int nAccensione, SelParam1 param1) { SelParam1[nAccensione] = param1.viewAs_raw(); }

            // inserisce un'accensione vuota in posizione pos (0 based), spostando avanti le seguenti
            public void addIgnitionAtPos(int pos)
            {
                // When the arrays are full, nothing is inserted.
                if (NumAccensioni >= VMCConfig.NUM_MAX_ACCENSIONI) return;
                // A position past the last ignition becomes an append.
                if (pos > NumAccensioni) pos = NumAccensioni;
                foreach (Array a in priv_ignitionArrays())
                {
                    // Shifts the tail one place right and drops the last slot. With 3 ignitions
                    // and pos 1, entries 1 and 2 move to 2 and 3, and slot 1 is zeroed.
                    Array.Copy(a, pos, a, pos + 1, VMCConfig.NUM_MAX_ACCENSIONI - pos - 1);
                    Array.Clear(a, pos, 1);
                }
                NumAccensioni++;
            }

            // toglie l'accensione in posizione pos (oltre l'ultima: l'ultima)
            public void removeIgnitionAtPos(int pos)
            {
                // With no ignitions, nothing is removed.
                if (NumAccensioni == 0) return;
                if (pos >= NumAccensioni) pos = NumAccensioni - 1;
                foreach (Array a in priv_ignitionArrays())
                {
                    // Shifts the tail one place left and clears the final slot: removing pos 0 of
                    // 3 moves entries 1 and 2 to 0 and 1.
                    Array.Copy(a, pos + 1, a, pos, VMCConfig.NUM_MAX_ACCENSIONI - pos - 1);
                    Array.Clear(a, VMCConfig.NUM_MAX_ACCENSIONI - 1, 1);
                }
                NumAccensioni--;
            }

            private Array[] priv_ignitionArrays()
            {
                // Any new per-ignition array must be listed here, or inserts and removes will
                // misalign it with the others.
                return new Array[] { DeviceID, DurationTime, DelayTime, ProductVar, SelParam1, ignitionParam2 };
            }
        }

        // durata di un'accensione: grezza è in dsec (o in cc per il gruppo espresso)
        public class SelDuration
        {
            /// <summary>
            /// The raw value is read as dsec whatever the device; the cc meaning for espresso is up
            /// to the caller.
            /// </summary>
            private ushort raw;
            public SelDuration() { }
            public SelDuration(ushort raw) { this.raw = raw; }
            public void setTimeDSec(ushort dsec) { raw = dsec; }
            /// <summary>
            /// 2.45 s is 24.5 dsec, rounded half away from zero to 25.
            /// </summary>
            public void setTimeSec(decimal sec) { raw = (ushort)Math.Round(sec * 10, MidpointRounding.AwayFromZero); }
            public ushort viewAs_raw() { return raw; }
            public ushort viewAs_dsec() { return raw; }
            public decimal viewAs_sec() { return raw / 10M; }
        }

        // parametro 1 di un'accensione: tempo di macinatura in dsec (espresso), velocità (valvole, miscelatori), top/stop (solubili)
        public class SelParam1
        {
            /// <summary>
            /// Limited to one byte, so times are at most 25.5 s.
            /// </summary>
            private byte raw;
            public SelParam1() { }
            public SelParam1(byte raw) { this.raw = raw; }
            /// <summary>
            /// Values above 255 dsec are clamped: 300 gives 255.
            /// </summary>
            public void setTimeDSec(ushort dsec) { raw = (byte)Math.Min(dsec, (ushort)255); }
            public void setTimeSec(decimal sec) { setTimeDSec((ushort)Math.Round(sec * 10, MidpointRounding.AwayFromZero)); }
            public byte viewAs_raw() { return raw; }
            public ushort viewAs_dsec() { return raw; }
            public decimal viewAs_sec() { return raw / 10M; }
            /// <summary>
            /// The raw value is mapped to a speed by Globals.valveIntegerSpeedToValveSpeed.
            /// </summary>
            public eValveSpeed viewAs_valveSpeed() { return Globals.valveIntegerSpeedToValveSpeed(raw); }
        }

        // fattore di conversione di un prodotto: grammi al secondo x10
        public class ConvFactorP
        {
            /// <summary>
            /// 0 means not calibrated; every conversion then gives 0 grams.
            /// </summary>
            internal readonly int g_sec_per_10;
            internal ConvFactorP(int g_sec_per_10) { this.g_sec_per_10 = g_sec_per_10; }
            public decimal calcQuantitaInGrammiProdotta_time_sec(decimal sec) { return sec * g_sec_per_10 / 10M; }
            /// <summary>
            /// 40 dsec at factor 25 gives 40 * 25 / 100 = 10 g; the seconds form gives the same for
            /// 4 s.
            /// </summary>
            public decimal calcQuantitaInGrammiProdotta_time_dsec(ushort dsec) { return dsec * g_sec_per_10 / 100M; }
        }

        // fattore di conversione di una valvola calda a una velocità: ml al secondo x10
        public class SingleConvFactorVH
        {
            /// <summary>
            /// Same scale as ConvFactorP: 0 means not calibrated.
            /// </summary>
            private readonly int ml_sec_per_10;
            internal SingleConvFactorVH(int ml_sec_per_10) { this.ml_sec_per_10 = ml_sec_per_10; }
            public int internal_get_ml_sec_per_10() { return ml_sec_per_10; }
            public decimal calcQuantitaInMlProdotta_time_sec(decimal sec) { return sec * ml_sec_per_10 / 10M; }
            /// <summary>
            /// 30 dsec at factor 40 (4 ml/s) gives 12 ml.
            /// </summary>
            public decimal calcQuantitaInMlProdotta_time_dsec(ushort dsec) { return dsec * ml_sec_per_10 / 100M; }
        }

        // fattori di una valvola calda alle tre velocità
        public class ConvFactorVH
        {
            /// <summary>
            /// Indexed by the integer value of eValveSpeed.
            /// </summary>
            private readonly SingleConvFactorVH[] factors = new SingleConvFactorVH[3];
            internal ConvFactorVH(SingleConvFactorVH slow, SingleConvFactorVH normal, SingleConvFactorVH fast)
            {
                factors[(int)eValveSpeed.slow] = slow;
                factors[(int)eValveSpeed.normal] = normal;
                factors[(int)eValveSpeed.fast] = fast;
            }
            public SingleConvFactorVH getSingleFactor(eValveSpeed speed) { return factors[(int)speed]; }
            /// <summary>
            /// Replaces one speed's factor in this object only; VMCGen changes only through
            /// impostaNuoviFattoriDiConversioneERicalcolaTempiRicette.
            /// </summary>
            public void setSingleFactor(eValveSpeed speed, SingleConvFactorVH factor) { factors[(int)speed] = factor; }
        }
    }
}
