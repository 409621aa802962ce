/*
 *  \version DebugVersion=1.0.9706.20297
 *   ReleaseVersion = "1.0.9706.20297";
  */
using System;

using System.Windows.Forms;

namespace galneTra
{
/// <summary>
/// Summary description for EvaDtsFile.
/// </summary>
    public class EvaDtsFile
    {
        /// <summary>
        /// Capacity of every per-selection array. The PA1 lines fill slots 0 to 127 in file order,
        /// so a 129th PA1 line indexes past the end. The exception that causes is caught by the
        /// constructor and gives a KO result.
        /// </summary>
        public const byte NumMaxSelections = 128;
        /// <summary>
        /// Size of the second dimension of the PA7 arrays. The price list index read from a PA7
        /// line is clamped so it never exceeds 3.
        /// </summary>
        public const byte NumMaxPriceList = 4;
        /// <summary>
        /// Size of the third dimension of the PA7 arrays. The pay-means text maps CA, DA, DB and TA
        /// to 0, 1, 2 and 3, and any other text also maps to 0.
        /// </summary>
        public const byte NumMaxPayType = 4;
        /// <summary>
        /// Capacity of the event arrays, which the EA1 lines fill in file order. A 101st EA1 line
        /// throws, and the constructor's catch turns that into a KO result.
        /// </summary>
        public const byte NumMaxEvents = 100;
        /// <summary>
        /// Path of the file the constructor reads. It is also repeated in the error message shown
        /// when parsing fails.
        /// </summary>
        public  string FileEvaPath;
        /// <summary>
        /// Set after a successful parse to one more than the last selection slot used. For example,
        /// three PA1 lines leave the slot index at 2 and give 3, and a file with no PA1 line gives
        /// 0. If parsing throws, this assignment is skipped and the value stays 0.
        /// </summary>
        public  short NumSelections;          // numero di Selezioni / prodotti
        /// <summary>
        /// Same rule as NumSelections, counted from EA1 lines. It stays 0 when parsing stops on an
        /// exception.
        /// </summary>
        public  short NumEvents;              // numero di Eventi
        /// <summary>
        /// Becomes true on the first PA7 line parsed, and the constructor never resets it. Only
        /// that first line decides the indexing mode held in isPA7priceListZeroIndex.
        /// </summary>
        public bool isPA7present = false;     // active PA7 if BezzReset
        /// <summary>
        /// Set to true only when the first PA7 line carries price list index 0. In that case every
        /// later index is used as it is. Otherwise all indices are treated as one-based and reduced
        /// by one before use.
        /// </summary>
        private bool isPA7priceListZeroIndex = false;

        #region structure of EVA-DTS file

        /// <summary>
        /// The DXS fields are filled in order from the elements of the header line. An element that
        /// is empty or missing leaves its field at "".
        /// </summary>
        public string DSX_01 = "";
        public string DSX_02 = "";
        public string DSX_03 = "";
        public string DSX_04 = "";
        public string DSX_05 = "";
        /// <summary>
        /// The ID1 fields are filled from ID1 elements 1 to 6 in order. A string element that is
        /// empty or missing leaves the field's current value untouched.
        /// </summary>
        public string ID101_MachineSerialNumber = "";
        public string ID102_MachineModelNumber = "";
        /// <summary>
        /// Taken from ID1 element 3 through a uint read and a ushort cast. A non-numeric element
        /// yields 3, while an empty or missing element yields 0.
        /// </summary>
        public ushort ID103_MachineBuildStandard;
        public string ID104_MachineLocation = "";
        public string ID105_UserDefined = "";
        public string ID106_MachineAssetNumber = "";
        /// <summary>
        /// Keeps 2 when the file has no ID4 line. An ID4 line whose first element is empty or
        /// non-numeric sets it to 0, because the integer reader returns 0 in both cases. A larger
        /// number keeps only its low 8 bits through the byte cast.
        /// </summary>
        public byte ID401_DecimalPointPosition = 2;
        public ushort ID402_NumericCurrencyCode;
        /// <summary>
        /// Keeps this initial text unless an ID4 line supplies a non-empty third element, because
        /// an empty or missing string element does not overwrite the target.
        /// </summary>
        public string ID403_AlphanumericCurrencyCode = "€";
        /// <summary>
        /// Remains default(DateTime) when no ID5 line is present. Otherwise it is built by
        /// ConvertToDate from the date and time elements.
        /// </summary>
        public DateTime ID501_SystemDateTime;
        public string CA101_CoinMechSerialNumber = "";
        public string CA102_CoinMechModelNumber = "";
        public string CA103_CoinMechSoftwareRevision = "";
        /// <summary>
        /// The PA1 arrays are indexed by selection slot, which is the position of the PA1 line
        /// among all PA1 lines. The later PA2, PA3, PA4 and PA7 lines write into the same slot.
        /// </summary>
        public string[] PA101_SelNum = new string[NumMaxSelections];
        public uint[] PA102_SelPrice = new uint[NumMaxSelections];
        public string[] PA103_SelName = new string[NumMaxSelections];
        public ushort[] PA104_SelMaxCapacity = new ushort[NumMaxSelections];
        /// <summary>
        /// The VA totals come from elements 1 to 4 of the VA1, VA2 and VA3 lines. A missing or
        /// non-numeric element stores 0, and a repeated line overwrites the earlier values.
        /// </summary>
        public uint VA101_Tot_Vend_F_Val;
        public uint VA102_Tot_Vend_F_Num;
        public uint VA103_Tot_Vend_P_Val;
        public uint VA104_Tot_Vend_P_Num;
        /// <summary>
        /// Filled by a PA2 line for the slot opened by the most recent PA1 line. A PA2 line that
        /// comes after a second PA1 line therefore lands in the second slot.
        /// </summary>
        public uint[] PA201_Sel_Vend_F_Num = new uint[NumMaxSelections];
        public uint[] PA202_Sel_Vend_F_Val = new uint[NumMaxSelections];
        public uint[] PA203_Sel_Vend_P_Num = new uint[NumMaxSelections];
        public uint[] PA204_Sel_Vend_P_Val = new uint[NumMaxSelections];
        public uint VA201_Tot_Test_F_Val;
        public uint VA202_Tot_Test_F_Num;
        public uint VA203_Tot_Test_P_Val;
        public uint VA204_Tot_Test_P_Num;
        public uint[] PA301_Sel_Test_F_Num = new uint[NumMaxSelections];
        public uint[] PA302_Sel_Test_F_Val = new uint[NumMaxSelections];
        public uint[] PA303_Sel_Test_P_Num = new uint[NumMaxSelections];
        public uint[] PA304_Sel_Test_P_Val = new uint[NumMaxSelections];
        public uint VA301_Tot_Free_F_Val;
        public uint VA302_Tot_Free_F_Num;
        public uint VA303_Tot_Free_P_Val;
        public uint VA304_Tot_Free_P_Num;
        public uint[] PA401_Sel_Free_F_Num = new uint[NumMaxSelections];
        public uint[] PA402_Sel_Free_F_Val = new uint[NumMaxSelections];
        public uint[] PA403_Sel_Free_P_Num = new uint[NumMaxSelections];
        public uint[] PA404_Sel_Free_P_Val = new uint[NumMaxSelections];
        /// <summary>
        /// The PA7 arrays are indexed as [selection slot, price list 0-3, pay means 0-3]. Each PA7
        /// line fills one cell in each of the five arrays.
        /// </summary>
        public uint[,,] PA704_Sel_PriceApplied = new uint[NumMaxSelections, NumMaxPriceList, NumMaxPayType];
        public uint[,,] PA705_Sel_Vend_F_Num = new uint[NumMaxSelections, NumMaxPriceList, NumMaxPayType];
        public uint[,,] PA706_Sel_Vend_F_Val = new uint[NumMaxSelections, NumMaxPriceList, NumMaxPayType];
        public uint[,,] PA707_Sel_Vend_P_Num = new uint[NumMaxSelections, NumMaxPriceList, NumMaxPayType];
        public uint[,,] PA708_Sel_Vend_P_Val = new uint[NumMaxSelections, NumMaxPriceList, NumMaxPayType];
        public uint[] PA801 = new uint[NumMaxSelections];
        public uint[] PA802 = new uint[NumMaxSelections];
        public uint[] PA803 = new uint[NumMaxSelections];
        public uint[] PA804 = new uint[NumMaxSelections];
        /// <summary>
        /// The CA2 and CA3 totals follow the same positional rule as the VA totals: element n goes
        /// to the nth field, and a missing or non-numeric element stores 0.
        /// </summary>
        public uint CA201_TotCash_F_Val;
        public uint CA202_TotCash_F_Num;
        public uint CA203_TotCash_P_Val;
        public uint CA204_TotCash_P_Num;
        public uint CA301_TotCashIn_P;
        public uint CA302_TotCashIn_ToCashbox_P;
        public uint CA303_TotCashIn_ToTubes_P;
        public uint CA304_TotCashIn_Bill_P;
        public uint CA305_TotCashIn_F;
        public uint CA306_TotCashIn_ToCashbox_F;
        public uint CA307_TotCashIn_ToTubes_F;
        public uint CA308_TotCashIn_Bill_F;
        /// <summary>
        /// CA309 and CA310 are read from CA3 elements 9 and 10. When either value comes out 0, it
        /// is replaced by CA304 or CA308 respectively, so these two fields can hold a copy of the
        /// earlier bill values.
        /// </summary>
        public uint CA309_TotCashIn_Bill_P;
        public uint CA310_TotCashIn_Bill_F;
        public uint CA1501_TotTubes_Val;
        public uint DA201_TotCashless_F_Val;
        public uint DA202_TotCashless_F_Num;
        public uint DA203_TotCashless_P_Val;
        public uint DA204_TotCashless_P_Num;
        public uint DA401_TotCashlessCharged_F_Val;
        public uint DA402_TotCashlessCharged_P_Val;
        public uint DB201_TotCashless_F_Val;
        public uint DB202_TotCashless_F_Num;
        public uint DB203_TotCashless_P_Val;
        public uint DB204_TotCashless_P_Num;
        public uint DB401_TotCashlessCharged_F_Val;
        public uint DB402_TotCashlessCharged_P_Val;
        public uint TA201_TotTA_F_Val;
        public uint TA202_TotTA_F_Num;
        public uint TA203_TotTA_P_Val;
        public uint TA204_TotTA_P_Num;
        public uint CA401_TotCashOut_P;
        public uint CA402_TotCashOutMan_P;
        public uint CA403_TotCashOut_F;
        public uint CA404_TotCashOutMan_F;
        /// <summary>
        /// The event arrays share the EA1 slot index. Slot k always holds the fields of the (k+1)th
        /// EA1 line.
        /// </summary>
        public string[] EA101_EventID = new string[NumMaxEvents];
        public DateTime[] EA102_EventDateTime = new DateTime[NumMaxEvents];
        public uint[] EA104_EventDurationMinute = new uint[NumMaxEvents];
        public uint[] EA105_EventDurationMillisec = new uint[NumMaxEvents];
        public string[] EA106_EventUserData = new string[NumMaxEvents];
        public uint EA301_NumReadoutWithReset;
        public DateTime EA302_ThisReadoutDateTime;
        public string EA304_ThisReadoutTerminalID = "";
        public DateTime EA305_PrevReadoutDateDateTime;
        public string EA307_PrevReadoutTerminalID = "";
        public string EA308_UserDefinedData = "";
        /// <summary>
        /// EA309 and EA310 are filled from the 9th and 10th elements of the EA3 line, counting the
        /// two date/time pairs as separate elements.
        /// </summary>
        public uint EA309;
        public uint EA310;
        public DateTime EA401_VMCinitDateTime;
        public string EA403_VMCinitTerminalID = "";
        public uint EA701_NumPowerOutage_P;
        public uint EA702_NumPowerOutage_F;
        /// <summary>
        /// Built from the first four characters of the G85 element, read as two hexadecimal bytes,
        /// high byte first.
        /// </summary>
        public ushort G85;

        #endregion
        /// <summary>
        ///  values " *EvaDtsFile_ParseRes*" 
        /// </summary>
        public byte EvaDtsFileParseRes;

        /// <summary>
        /// The constructor assigns only OK, set before reading, and KO, set on any exception. The
        /// third constant is never assigned within this class.
        /// </summary>
        public const byte EvaDtsFileParseRes_OK = 0;
        public const byte EvaDtsFileParseRes_KO = 1;
        public const byte EvaDtsFileParseRes_notCalvivel = 99;

        #region literals of EVA-DTS file

        /// <summary>
        /// These tags are compared against the text before the first '*' of each line. ST has no
        /// case in the parsing switch, so ST lines are skipped like any other unknown tag.
        /// </summary>
        private const string EVADTS_Tag_ApplicationHeader = "DXS";
        private const string EVADTS_Tag_TransactionHeader = "ST";
        private const string EVADTS_Tag_RecordIntegrityCheck = "G85";
        private const string EVADTS_Tag_TransactionTrailer = "SE";
        private const string EVADTS_Tag_ApplicationTrailer = "DXE";

        #endregion


        /// <summary>
        /// All parsing happens here. The constructor first resets the arrays, then reads the file
        /// line by line and dispatches on each line's tag to fill the public fields. Parsed values
        /// are consumed through the public fields and EvaDtsFileParseRes; no separate load call is
        /// needed.
        /// </summary>
        public EvaDtsFile(string pFileEvaPath)
        {
            #region init

            FileEvaPath = pFileEvaPath;
            int indx;
            // The string arrays are set to "" so that slots no line fills read as empty text
            // instead of null. The numeric arrays are already zero when created.
            for (indx = 0; indx < PA101_SelNum.Length; indx++)
            {
                PA101_SelNum[indx] = "";
            }
            for (indx = 0; indx < PA102_SelPrice.Length; indx++)
            {
                PA102_SelPrice[indx] = 0;
            }
            for (indx = 0; indx < PA103_SelName.Length; indx++)
            {
                PA103_SelName[indx] = "";
            }
            for (indx = 0; indx < PA104_SelMaxCapacity.Length; indx++)
            {
                PA104_SelMaxCapacity[indx] = 0;
            }
            for (indx = 0; indx < PA201_Sel_Vend_F_Num.Length; indx++)
            {
                PA201_Sel_Vend_F_Num[indx] = 0;
            }
            for (indx = 0; indx < PA202_Sel_Vend_F_Val.Length; indx++)
            {
                PA202_Sel_Vend_F_Val[indx] = 0;
            }
            for (indx = 0; indx < PA203_Sel_Vend_P_Num.Length; indx++)
            {
                PA203_Sel_Vend_P_Num[indx] = 0;
            }
            for (indx = 0; indx < PA204_Sel_Vend_P_Val.Length; indx++)
            {
                PA204_Sel_Vend_P_Val[indx] = 0;
            }
            for (indx = 0; indx < PA301_Sel_Test_F_Num.Length; indx++)
            {
                PA301_Sel_Test_F_Num[indx] = 0;
            }
            for (indx = 0; indx < PA302_Sel_Test_F_Val.Length; indx++)
            {
                PA302_Sel_Test_F_Val[indx] = 0;
            }
            for (indx = 0; indx < PA303_Sel_Test_P_Num.Length; indx++)
            {
                PA303_Sel_Test_P_Num[indx] = 0;
            }
            for (indx = 0; indx < PA304_Sel_Test_P_Val.Length; indx++)
            {
                PA304_Sel_Test_P_Val[indx] = 0;
            }
            for (indx = 0; indx < PA401_Sel_Free_F_Num.Length; indx++)
            {
                PA401_Sel_Free_F_Num[indx] = 0;
            }
            for (indx = 0; indx < PA402_Sel_Free_F_Val.Length; indx++)
            {
                PA402_Sel_Free_F_Val[indx] = 0;
            }
            for (indx = 0; indx < PA403_Sel_Free_P_Num.Length; indx++)
            {
                PA403_Sel_Free_P_Num[indx] = 0;
            }
            for (indx = 0; indx < PA404_Sel_Free_P_Val.Length; indx++)
            {
                PA404_Sel_Free_P_Val[indx] = 0;
            }
            int indx1;
            int indx2;
            // The nested loops visit every [selection, price list, pay means] cell of the five PA7
            // arrays.
            for (indx = 0; indx < NumMaxSelections; indx++)
            {
                for (indx1 = 0; indx1 < NumMaxPriceList; indx1++)
                {
                    for (indx2 = 0; indx2 < NumMaxPayType; indx2++)
                    {
                        PA704_Sel_PriceApplied[indx, indx1, indx2] = 0;
                        PA705_Sel_Vend_F_Num[indx, indx1, indx2] = 0;
                        PA706_Sel_Vend_F_Val[indx, indx1, indx2] = 0;
                        PA707_Sel_Vend_P_Num[indx, indx1, indx2] = 0;
                        PA708_Sel_Vend_P_Val[indx, indx1, indx2] = 0;
                    }
                }
            }
            for (indx = 0; indx < PA801.Length; indx++)
            {
                PA801[indx] = 0;
            }
            for (indx = 0; indx < PA802.Length; indx++)
            {
                PA802[indx] = 0;
            }
            for (indx = 0; indx < PA803.Length; indx++)
            {
                PA803[indx] = 0;
            }
            for (indx = 0; indx < PA804.Length; indx++)
            {
                PA804[indx] = 0;
            }
            // Event IDs and user data get "" for the same reason as the selection strings.
            // EA102_EventDateTime keeps default(DateTime) in slots that no EA1 line fills.
            for (indx = 0; indx < EA101_EventID.Length; indx++)
            {
                EA101_EventID[indx] = "";
            }
            for (indx = 0; indx < EA104_EventDurationMinute.Length; indx++)
            {
                EA104_EventDurationMinute[indx] = 0;
            }
            for (indx = 0; indx < EA105_EventDurationMillisec.Length; indx++)
            {
                EA105_EventDurationMillisec[indx] = 0;
            }
            for (indx = 0; indx < EA106_EventUserData.Length; indx++)
            {
                EA106_EventUserData[indx] = "";
            }

            #endregion
            // lineS and indx_tmp are declared outside the try block so the catch block can report
            // the failing line and how many tagged lines were processed.
            string lineS = "";
            ushort indx_tmp = 0;
            try
            {
                string LineTag;
                string lineS_partial;
                uint value_tmp = 0;
                // Both slot indices start at -1 so that the first PA1 or EA1 line moves them to
                // slot 0. Their final values give NumSelections and NumEvents.
                short indx_Sel = -1;
                short indx_Event = -1;
                // The result is marked OK before reading so that a run with no exception ends as
                // OK.
                EvaDtsFileParseRes = EvaDtsFileParseRes_OK;
                // A missing or unreadable file throws here. The catch block then reports it, and
                // the object keeps only the values the reset loops set.
                System.IO.StreamReader f_in = new System.IO.StreamReader(FileEvaPath);
                while ((lineS = f_in.ReadLine()) != null)
                {
                    // Lines without any '*' are skipped entirely and are not counted in indx_tmp.
                    if (lineS.IndexOf("*") >= 0)
                    {
                        // The tag is the text before the first '*'. For example,
                        // "PA1*12*150*Coffee" gives the tag "PA1".
                        LineTag = lineS.Substring(0, lineS.IndexOf("*"));
                        // The rest after that '*' is handed to the element readers, which consume
                        // it from the front. For "PA1*12*150*Coffee" this is "12*150*Coffee".
                        lineS_partial = lineS.Substring(LineTag.Length + 1, lineS.Length - LineTag.Length - 1);
                        // Tags that match no case, including ST, fall through without effect. The
                        // line is still counted by indx_tmp.
                        switch (LineTag)
                        {
                            ///
                            /// DSX LINE
                            /// 
                            case EVADTS_Tag_ApplicationHeader:
                                // Each call removes one element from lineS_partial, so the five
                                // calls must run in this order to map elements 1 to 5 onto DSX_01
                                // to DSX_05.
                                GetNextElementValueStr(ref lineS_partial, ref DSX_01);
                                GetNextElementValueStr(ref lineS_partial, ref DSX_02);
                                GetNextElementValueStr(ref lineS_partial, ref DSX_03);
                                GetNextElementValueStr(ref lineS_partial, ref DSX_04);
                                GetNextElementValueStr(ref lineS_partial, ref DSX_05);
                                break;
                            ///
                            /// id1
                            ///
                            case "ID1":
                                GetNextElementValueStr(ref lineS_partial, ref ID101_MachineSerialNumber);
                                GetNextElementValueStr(ref lineS_partial, ref ID102_MachineModelNumber);
                                // A non-numeric third element yields 3 here. An empty or missing
                                // element yields 0, because the integer reader returns early
                                // before applying the default.
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp, 3); //ID103 default =3;
                                ID103_MachineBuildStandard = (ushort)value_tmp;
                                GetNextElementValueStr(ref lineS_partial, ref ID104_MachineLocation);
                                GetNextElementValueStr(ref lineS_partial, ref ID105_UserDefined);
                                GetNextElementValueStr(ref lineS_partial, ref ID106_MachineAssetNumber);
                                break;
                            case "ID4":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                // The same value_tmp is reused for every integer read, so each
                                // read must be copied into its field before the next one.
                                ID401_DecimalPointPosition = (byte)value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                ID402_NumericCurrencyCode = (ushort)value_tmp;
                                // Reading by ref lets the helper leave the initial "€" in place
                                // when the element is empty or absent.
                                GetNextElementValueStr(ref lineS_partial, ref ID403_AlphanumericCurrencyCode);
                                break;
                            case "ID5":
                                string strEvaDate_tmp = "";
                                string strEvaTime_tmp = "";
                                GetNextElementValueStr(ref lineS_partial, ref strEvaDate_tmp);
                                GetNextElementValueStr(ref lineS_partial, ref strEvaTime_tmp);
                                // A date or time that cannot be parsed falls back to the defaults
                                // inside ConvertToDate. A day that does not exist in its month
                                // makes the DateTime constructor throw, which ends parsing with
                                // KO.
                                ConvertToDate(strEvaDate_tmp, strEvaTime_tmp, ref ID501_SystemDateTime);
                                break;
                            ///
                            /// VA LINES : sum of sold item
                            /// 
                            case "VA1":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                VA101_Tot_Vend_F_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                VA102_Tot_Vend_F_Num = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                VA103_Tot_Vend_P_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                VA104_Tot_Vend_P_Num = value_tmp;
                                break;
                            case "VA2":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                VA201_Tot_Test_F_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                VA202_Tot_Test_F_Num = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                VA203_Tot_Test_P_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                VA204_Tot_Test_P_Num = value_tmp;
                                break;
                            case "VA3":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                VA301_Tot_Free_F_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                VA302_Tot_Free_F_Num = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                VA303_Tot_Free_P_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                VA304_Tot_Free_P_Num = value_tmp;
                                break;
                            ///
                            /// PA LINES : information on prices and items
                            /// 
                            case "PA1":
                                // Each PA1 line opens a new selection slot. All following PA2,
                                // PA3, PA4 and PA7 lines attach to it until the next PA1 line.
                                indx_Sel++;
                                // Passing the array element by ref lets the helper write directly
                                // into the slot. An empty element leaves the "" set by the reset
                                // loop.
                                GetNextElementValueStr(ref lineS_partial, ref PA101_SelNum[indx_Sel]);
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA102_SelPrice[indx_Sel] = value_tmp;
                                GetNextElementValueStr(ref lineS_partial, ref PA103_SelName[indx_Sel]);
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA104_SelMaxCapacity[indx_Sel] = (ushort)value_tmp;
                                break;
                            case "PA2":
                                // indx_Sel is the slot of the latest PA1 line. At that point the
                                // PA2 counts belong to that selection.
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA201_Sel_Vend_F_Num[indx_Sel] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA202_Sel_Vend_F_Val[indx_Sel] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA203_Sel_Vend_P_Num[indx_Sel] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA204_Sel_Vend_P_Val[indx_Sel] = value_tmp;
                                break;
                            case "PA3":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA301_Sel_Test_F_Num[indx_Sel] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA302_Sel_Test_F_Val[indx_Sel] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA303_Sel_Test_P_Num[indx_Sel] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA304_Sel_Test_P_Val[indx_Sel] = value_tmp;
                                break;
                            case "PA4":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA401_Sel_Free_F_Num[indx_Sel] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA402_Sel_Free_F_Val[indx_Sel] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA403_Sel_Free_P_Num[indx_Sel] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA404_Sel_Free_P_Val[indx_Sel] = value_tmp;
                                break;
                            case "PA7":
                                // The first PA7 element is read only to move past it. value_tmp is
                                // overwritten before it is stored anywhere.
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                string payMean_tmp = "";
                                byte payMean_index_tmp = 0;

                                GetNextElementValueStr(ref lineS_partial, ref payMean_tmp);
                                // Pay means text other than the four listed keeps index 0, so such
                                // lines write into the same cells as CA.
                                switch (payMean_tmp)
                                {
                                    case "CA": payMean_index_tmp = 0; break;
                                    case "DA": payMean_index_tmp = 1; break;
                                    case "DB": payMean_index_tmp = 2; break;
                                    case "TA": payMean_index_tmp = 3; break;
                                }
                                uint priceIndex_tmp = 0;
                                // The price list index is read into its own variable because it is
                                // adjusted before use as an array index.
                                GetNextElementValueInt(ref lineS_partial, ref priceIndex_tmp);
                                // Only the first PA7 line can switch on zero-based mode. For
                                // example, if the first PA7 line has index 0, later indices 0 to 3
                                // are used directly. If it has index 1, every index is reduced by
                                // one.
                                if (isPA7present == false && priceIndex_tmp == 0) { isPA7priceListZeroIndex = true; }
                                isPA7present = true;

                                // In one-based mode, index 1 becomes 0. An index of 0 wraps the
                                // uint to its maximum value, which the next check clamps to 3.
                                if (isPA7priceListZeroIndex == false) { priceIndex_tmp--; }
                                // Clamps out-of-range price lists to the last column. For example,
                                // index 6 in one-based mode becomes 5 and is then stored at 3.
                                if (priceIndex_tmp >= 4) { priceIndex_tmp = 3; }
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                // The five PA7 values go into the same [slot, list, pay] cell of
                                // five parallel arrays, so a repeated combination overwrites the
                                // earlier one.
                                PA704_Sel_PriceApplied[indx_Sel, priceIndex_tmp, payMean_index_tmp] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA705_Sel_Vend_F_Num[indx_Sel, priceIndex_tmp, payMean_index_tmp] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA706_Sel_Vend_F_Val[indx_Sel, priceIndex_tmp, payMean_index_tmp] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA707_Sel_Vend_P_Num[indx_Sel, priceIndex_tmp, payMean_index_tmp] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                PA708_Sel_Vend_P_Val[indx_Sel, priceIndex_tmp, payMean_index_tmp] = value_tmp;
                                break;
                            ///
                            /// CA LINES : cash information
                            /// 
                            case "CA1":
                                GetNextElementValueStr(ref lineS_partial, ref CA101_CoinMechSerialNumber);
                                // Trim removes the surrounding blanks that fixed-width fields can
                                // carry, so comparisons with these strings do not depend on
                                // padding.
                                CA101_CoinMechSerialNumber = CA101_CoinMechSerialNumber.Trim(); // eliminazione spazi in eccesso
                                GetNextElementValueStr(ref lineS_partial, ref CA102_CoinMechModelNumber);
                                CA102_CoinMechModelNumber = CA102_CoinMechModelNumber.Trim(); // eliminazione spazi in eccesso
                                GetNextElementValueStr(ref lineS_partial, ref CA103_CoinMechSoftwareRevision);
                                CA103_CoinMechSoftwareRevision = CA103_CoinMechSoftwareRevision.Trim(); // eliminazione spazi in eccesso
                                break;
                            case "CA2":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA201_TotCash_F_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA202_TotCash_F_Num = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA203_TotCash_P_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA204_TotCash_P_Num = value_tmp;
                                break;
                            case "CA3":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA301_TotCashIn_P = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA302_TotCashIn_ToCashbox_P = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA303_TotCashIn_ToTubes_P = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA304_TotCashIn_Bill_P = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA305_TotCashIn_F = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA306_TotCashIn_ToCashbox_F = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA307_TotCashIn_ToTubes_F = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA308_TotCashIn_Bill_F = value_tmp;
                                //
                                // insert also bill in tube
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA309_TotCashIn_Bill_P = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA310_TotCashIn_Bill_F = value_tmp;
                                // When element 9 is absent, empty, non-numeric or zero, CA309
                                // takes the CA304 value, and CA310 takes CA308 in the same way on
                                // the next line. These copies rely on CA304 and CA308 having been
                                // read above.
                                if (CA309_TotCashIn_Bill_P == 0) { CA309_TotCashIn_Bill_P = CA304_TotCashIn_Bill_P; }
                                if (CA310_TotCashIn_Bill_F == 0) { CA310_TotCashIn_Bill_F = CA308_TotCashIn_Bill_F; }
                                break;
                            // Only the first CA15 element is read, and any further elements on the
                            // line are ignored.
                            case "CA15":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA1501_TotTubes_Val = value_tmp;
                                break;
                            ///
                            /// DA LINES : cashless key information
                            /// 
                            case "DA2":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                DA201_TotCashless_F_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                DA202_TotCashless_F_Num = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                DA203_TotCashless_P_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                DA204_TotCashless_P_Num = value_tmp;
                                break;
                            case "DA4":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                DA401_TotCashlessCharged_F_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                DA402_TotCashlessCharged_P_Val = value_tmp;
                                break;
                            ///
                            /// DB LINES : card reader information
                            /// 
                            case "DB2":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                DB201_TotCashless_F_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                DB202_TotCashless_F_Num = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                DB203_TotCashless_P_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                DB204_TotCashless_P_Num = value_tmp;
                                break;
                            case "DB4":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                DB401_TotCashlessCharged_F_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                DB402_TotCashlessCharged_P_Val = value_tmp;
                                break;
                            ///
                            /// TA LINES : timers information
                            /// 
                            case "TA2":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                TA201_TotTA_F_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                TA202_TotTA_F_Num = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                TA203_TotTA_P_Val = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                TA204_TotTA_P_Num = value_tmp;
                                break;
                            ///
                            /// CA4 LINE : cover behaviour information
                            /// 
                            case "CA4":
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA401_TotCashOut_P = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA402_TotCashOutMan_P = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA403_TotCashOut_F = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                CA404_TotCashOutMan_F = value_tmp;
                                break;
                            ///
                            /// EA LINE : events information
                            /// 
                            case "EA1":
                                // Each EA1 line takes the next event slot. The date and time are
                                // read as two separate elements before conversion.
                                indx_Event++;
                                string strEventDate_tmp = "";
                                string strEventTime_tmp = "";
                                GetNextElementValueStr(ref lineS_partial, ref EA101_EventID[indx_Event]);
                                GetNextElementValueStr(ref lineS_partial, ref strEventDate_tmp);
                                GetNextElementValueStr(ref lineS_partial, ref strEventTime_tmp);
                                // Passing the array element by ref lets ConvertToDate store the
                                // result directly in this event's slot.
                                ConvertToDate(strEventDate_tmp, strEventTime_tmp, ref EA102_EventDateTime[indx_Event]);
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                EA104_EventDurationMinute[indx_Event] = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                EA105_EventDurationMillisec[indx_Event] = value_tmp;
                                GetNextElementValueStr(ref lineS_partial, ref EA106_EventUserData[indx_Event]);
                                break;
                            ///
                            /// EA3 LINE : readout information
                            /// 
                            case "EA3":
                                string strEvaDate_tmp1 = "";
                                string strEvaTime_tmp1 = "";
                                string strEvaDate_tmp2 = "";
                                string strEvaTime_tmp2 = "";
                                // The EA3 elements are consumed strictly in order: the count, this
                                // readout's date, time and terminal, the previous readout's date,
                                // time and terminal, the user data, and then two more integers.
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                EA301_NumReadoutWithReset = value_tmp;
                                GetNextElementValueStr(ref lineS_partial, ref strEvaDate_tmp1);
                                GetNextElementValueStr(ref lineS_partial, ref strEvaTime_tmp1);
                                ConvertToDate(strEvaDate_tmp1, strEvaTime_tmp1, ref EA302_ThisReadoutDateTime);
                                GetNextElementValueStr(ref lineS_partial, ref EA304_ThisReadoutTerminalID);
                                GetNextElementValueStr(ref lineS_partial, ref strEvaDate_tmp2);
                                GetNextElementValueStr(ref lineS_partial, ref strEvaTime_tmp2);
                                ConvertToDate(strEvaDate_tmp2, strEvaTime_tmp2, ref EA305_PrevReadoutDateDateTime);
                                GetNextElementValueStr(ref lineS_partial, ref EA307_PrevReadoutTerminalID);
                                GetNextElementValueStr(ref lineS_partial, ref EA308_UserDefinedData);
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                EA309 = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                EA310 = value_tmp;
                                break;
                            ///
                            /// EA4 LINE : 
                            /// 
                            case "EA4":
                                string strEvaDate_tmp3 = "";
                                string strEvaTime_tmp3 = "";

                                // EA4 reads a date and a time followed by a terminal ID. Any
                                // elements after these are left unread.
                                GetNextElementValueStr(ref lineS_partial, ref strEvaDate_tmp3);
                                GetNextElementValueStr(ref lineS_partial, ref strEvaTime_tmp3);
                                ConvertToDate(strEvaDate_tmp3, strEvaTime_tmp3, ref EA401_VMCinitDateTime);
                                GetNextElementValueStr(ref lineS_partial, ref EA403_VMCinitTerminalID);
                                break;
                            ///
                            /// EA7 LINE : 
                            /// 
                            case "EA7":
                                // EA7 stores its first two integers. Missing or non-numeric
                                // elements store 0.
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                EA701_NumPowerOutage_P = value_tmp;
                                GetNextElementValueInt(ref lineS_partial, ref value_tmp);
                                EA702_NumPowerOutage_F = value_tmp;
                                break;
                            ///
                            /// RECORD INTEGRITY CHECK
                            /// 
                            case EVADTS_Tag_RecordIntegrityCheck:
                                // "0000" is kept when the element is empty or missing. Worked
                                // example: "1A2B" gives 0x1A × 256 = 6656 plus 0x2B = 43, so G85
                                // becomes 6699.
                                string G85_str = "0000";
                                GetNextElementValueStr(ref lineS_partial, ref G85_str);
                                // A string shorter than four characters, or with non-hex
                                // characters in these positions, throws. The constructor then ends
                                // with KO.
                                G85 = (ushort)(256 * Int16.Parse((G85_str.Substring(0, 2)),
                                                  System.Globalization.NumberStyles.HexNumber));
                                G85 +=
                                    (ushort)
                                    Int16.Parse((G85_str.Substring(2, 2)), System.Globalization.NumberStyles.HexNumber);
                                break;
                            ///
                            /// GESTIONE "SE" e "DXE"
                            ///
                            case EVADTS_Tag_TransactionTrailer:
                                break;
                            case EVADTS_Tag_ApplicationTrailer: break;
                        } ///fine switch istruzioni per "PH"
                        // Counts tagged lines that completed without an exception. After a failure
                        // it is therefore the number of tagged lines before the failing one, not a
                        // line number in the file.
                        indx_tmp++; //solo di debug
                    } //fine giro for per ogni PH
                }
                // Converts the last used slot index into a count. For example, -1 becomes 0.
                NumSelections = (short)(indx_Sel + 1);
                NumEvents = (short)(indx_Event + 1);
                f_in.Close();
            }
            catch (Exception exc)
            {
                // Fields parsed before the exception keep their values. NumSelections and
                // NumEvents stay 0 because the assignments above are skipped.
                EvaDtsFileParseRes = EvaDtsFileParseRes_KO;
                // The message combines the exception text, the path, the tagged-line count and the
                // raw text of the line being processed.
                System.Windows.Forms.MessageBox.Show(exc.Message + "\nPath: " + FileEvaPath +
                                                     " line n.: " + indx_tmp.ToString() + " " + lineS);
            }
        }
        /// <summary>
        /// Return codes of the element readers. The callers in the constructor ignore them, and
        /// GetNextElementValueInt acts on them itself.
        /// </summary>
        const byte GetNextElementValueStr_res_ok=0;
	    const byte GetNextElementValueStr_res_warning=1;
        const byte GetNextElementValueStr_res_error=2;

        /// <summary>
        /// Removes the next '*'-delimited element from the front of lineS_partial. A leading '*'
        /// means an empty element: the star is dropped, valueS is untouched and the result is a
        /// warning. An empty remainder gives an error. Otherwise, for example, "12*150*Coffee" puts
        /// "12" into valueS and leaves "150*Coffee".
        /// </summary>
        private byte GetNextElementValueStr(ref string lineS_partial, ref string valueS)
        {
            if (lineS_partial.StartsWith("*"))
            {
                // Dropping only the star keeps the remainder aligned. For "*Coffee", the next call
                // reads "Coffee".
                lineS_partial = lineS_partial.Substring(1, lineS_partial.Length - 1);
                return GetNextElementValueStr_res_warning;
            }
            else
            {
                if (lineS_partial.Length == 0)
                {
                    return GetNextElementValueStr_res_error;
                }
                else
                {
                    int indx = lineS_partial.IndexOf("*");
                    if (indx < 0)
                    {
                        // With no further '*', the element runs to the end of the line. For
                        // example, "Coffee" yields "Coffee".
                        indx = lineS_partial.Length;
                    }
                    valueS = lineS_partial.Substring(0, indx);
                    if (indx == lineS_partial.Length)
                    {
                        // After the last element the remainder becomes "", so any further read
                        // returns the error code and leaves its target unchanged.
                        lineS_partial = "";
                    }
                    else
                    {
                        lineS_partial = lineS_partial.Substring(indx + 1, lineS_partial.Length - indx - 1);
                    }
                    return GetNextElementValueStr_res_ok;
                }
            }
        }
        /// <summary>
        /// Reads the next element as an unsigned integer. An empty or missing element sets valueInt
        /// to 0 and returns the reader's code. Text that Convert.ToUInt32 rejects, such as "abc" or
        /// "-5", sets valueInt to the given default and still returns OK.
        /// </summary>
        private byte GetNextElementValueInt(ref string lineS_partial, ref uint valueInt, uint value)
        {
            string valueS = "";
            byte res = GetNextElementValueStr(ref lineS_partial, ref valueS);
            if(res!=GetNextElementValueStr_res_ok)
            {
                valueInt = 0;
                return res;
            }
            try
            {
                valueInt = Convert.ToUInt32(valueS);
            }
            catch
            {
                valueInt = value;
            }
            return GetNextElementValueStr_res_ok;
        }
        /// <summary>
        /// The overload with a default of 0 is used by every integer read except ID103.
        /// </summary>
        private byte GetNextElementValueInt(ref string lineS_partial, ref uint valueInt)
        {
            return GetNextElementValueInt(ref lineS_partial, ref valueInt, 0);
        }
        /// <summary>
        /// Builds a DateTime from a date element and a time element. Dates of up to six characters
        /// are read as YYMMDD with 2000 added to the year, and longer ones as YYYYMMDD. The time is
        /// read as HHMM with optional SS. The initial values below are kept for any part that fails
        /// to parse.
        /// </summary>
        private byte ConvertToDate(string strDate, string strTime, ref DateTime myDate)
        {
            int myYear = 2010;      //0 -1-2000/2099  YY-MM-DD
            int myMonth = 1;        //1- 1-12
            int myDay = 1;          //2- 1-31         YYYY-MM-DD
            int myHour = 0;
            int myMinute = 0;
            int mySecond = 0;

            try
            {
                // A date shorter than six characters makes Substring throw. The catch then keeps
                // the initial values for all parts that had not been parsed yet.
                if (strDate.Length <= 6)
                {
                    myYear = 2000 + Convert.ToInt16(strDate.Substring(0, 2));
                    myMonth = Convert.ToInt16(strDate.Substring(2, 2));
                    myDay = Convert.ToInt16(strDate.Substring(4, 2));
                }
                else
                {
                    myYear = Convert.ToInt16(strDate.Substring(0, 4));
                    myMonth = Convert.ToInt16(strDate.Substring(4, 2));
                    myDay = Convert.ToInt16(strDate.Substring(6, 2));
                }
                // Out-of-range day and month values are reset to 1. Only the 1 to 31 range is
                // checked, not the length of the actual month.
                if ((myDay < 1) || (myDay > 31)) { myDay = 1; }
                if ((myMonth < 1) || (myMonth > 12)) { myMonth = 1; }

                myHour = Convert.ToInt16(strTime.Substring(0, 2));
                myMinute = Convert.ToInt16(strTime.Substring(2, 2));
                // Seconds are read only when the time text is longer than four characters.
                // Otherwise they stay 0.
                if (strTime.Length > 4) { mySecond = Convert.ToInt16(strTime.Substring(4, 2)); }
            }
            catch
            {}
            // The DateTime is created outside the try block. An invalid combination, such as day
            // 31 in a 30-day month or an hour above 23, therefore throws to the constructor, which
            // ends with KO.
            myDate = new DateTime(myYear, myMonth, myDay, myHour, myMinute, mySecond);
            // Always returns 0, and the callers ignore it. The result is passed back only through
            // myDate.
            return 0;
        }
    }
}
