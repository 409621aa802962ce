/*
 * Gives localized text for several message enum families through the shared Translator singleton,
 * and keeps a fixed table of display names for the selections. The constructor asks the translator
 * for the data file's language. If the translator ends up on a different code, that code is
 * written into the data file returned by Globals.getVMCDataFile(). It then sets the currency
 * symbol and fills the selection table. Each selection name comes from the data file's display
 * name, then its friendly name, then a numbered generic selection message. getOFFDescription maps
 * OFF code strings to their translated descriptions.
 */
using System;

namespace galneTra
{
    public class VMClocale
    {
        /// <summary>
        /// Selection names by zero-based index, with 64 slots; slot i holds the name of selection i
        /// + 1.
        /// </summary>
        private MessageList msgSelList;

        public VMClocale(VMCdataFile vmcDataFile)
        {
            // Selections beyond index 63 are never stored, and reading them returns "".
            msgSelList = new MessageList(64);
            eLangCode selItemLanguageID = vmcDataFile.VMCAdv.langCode;
            Translator.Instance.SetLanguage((int)selItemLanguageID);
            // The translator may not switch to the requested code. In that case the stored setting
            // is overwritten with the code actually in effect, so both agree.
            if (Translator.Instance.GetCurrentLanguageCode() != (int)selItemLanguageID)
            {
                Globals.getVMCDataFile().VMCAdv.langCode = (eLangCode)Translator.Instance.GetCurrentLanguageCode();
            }

            // The currency symbol comes from the payment section of the same data file passed in.
            Translator.Instance.SetCurrency(vmcDataFile.VMCPay.CurrencySymbol);  //Must be sync with Product Currency    11/12/2019

            InitSelMsg(vmcDataFile);
        }
        /// <summary>
        /// Only slots that are still "" are filled, so names set earlier through SetMsgSel or an
        /// earlier call are kept. When the data file reports a non-zero last load error, its names
        /// are skipped and only the generic fallback is tried.
        /// </summary>
        public void InitSelMsg(VMCdataFile vmcDataFile)
        {
            for (int i = 0; i < vmcDataFile.VMCGen.NumSelections; i++)
            {
                if (msgSelList.get(i) == "")
                {
                    if (vmcDataFile.getLastLoadErrorCode() == 0)
                    {
                        if (vmcDataFile.VMCSelections[i].SelDisplayName != "")
                            msgSelList.set(i, vmcDataFile.VMCSelections[i].SelDisplayName);
                        else
                            msgSelList.set(i, vmcDataFile.VMCSelections[i].SelFriendlyName);
                    }
                    // Reached with an empty slot either after a load error or when the display and
                    // friendly names are both empty. For index 2 this formats 3 into the
                    // translated Selection template.
                    if (msgSelList.get(i) == "")
                    {
                        // Any exception from translating or formatting is swallowed, and the slot
                        // then stays "".
                        try
                        {
                            msgSelList.set(i, msg(eMsgUsr.Selection, i + 1));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Translate a message (Programming Error message like Begin, receiving, error, ...)
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public string msg(eMsgProg i)
        {
            // The translated text is returned as is, with no formatting, so literal braces in it
            // pass through unchanged.
            return Translator.Instance.Translate<eMsgProg>(i);
        }
        public string msg(eMsgProg i, object p1)
        {
            // The translated text is used as a composite format string with p1 as {0}. A template
            // that refers to {1} or higher throws FormatException here, since only one argument is
            // given.
            return String.Format(Translator.Instance.Translate<eMsgProg>(i), p1);
        }
        public string msg(eMsgProg i, object p1, object p2)
        {
            return String.Format(Translator.Instance.Translate<eMsgProg>(i), p1, p2);
        }
        public string msg(eMsgProg i, object p1, object p2, object p3)
        {
            return String.Format(Translator.Instance.Translate<eMsgProg>(i), p1, p2, p3);
        }
        public string msg(eMsgProg i, object p1, object p2, object p3, object p4)
        {
            return String.Format(Translator.Instance.Translate<eMsgProg>(i), p1, p2, p3, p4);
        }
        public string msg(eMsgProg i, object p1, object p2, object p3, object p4, object p5)
        {
            return String.Format(Translator.Instance.Translate<eMsgProg>(i), p1, p2, p3, p4, p5);
        }
        /// <summary>
        /// Translate for a User Message (Begin->Inizio, ...)
        /// </summary>
        public string msg(eMsgUsr i)
        {
            // User-facing messages follow the same pattern as eMsgProg but offer only the zero-
            // and one-argument forms.
            return Translator.Instance.Translate<eMsgUsr>(i);
        }
        public string msg(eMsgUsr i, object p1)
        {
            return String.Format(Translator.Instance.Translate<eMsgUsr>(i), p1);
        }
        public string msg(eMsgSta i)
        {
            return Translator.Instance.Translate<eMsgSta>(i);
        }
        public string msg(eMsgSta i, object p1)
        {
            return String.Format(Translator.Instance.Translate<eMsgSta>(i), p1);
        }
        /// <summary>
        /// Used by getOFFDescription to turn each OFF code into its translated text.
        /// </summary>
        public string msg( eMsgOFF i)
        {
            return Translator.Instance.Translate<eMsgOFF>(i);
        }
        /// <summary>
        /// Messages used by Extortion management
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public string msg(eMsgExt i)
        {
            // Extortion messages are returned without formatting arguments.
            return Translator.Instance.Translate<eMsgExt >(i);
        }
        public string msg(eMsgAudit i)
        {
            return Translator.Instance.Translate<eMsgAudit>(i);
        }

        /// <summary>
        /// An index outside 0..63 returns "" instead of throwing.
        /// </summary>
        public string GetMsgSel(int index)
        {
            return msgSelList.get(index);
        }
        /// <summary>
        /// Writes at an index outside 0..63 are silently dropped.
        /// </summary>
        public void SetMsgSel(int index, string message)
        {
            msgSelList.set(index, message);
        }
        // ************************** class MessageList ***********************************
        private class MessageList
        {
            /// <summary>
            /// Every slot is set to "" by the constructor through clearAllItems, so slots hold null
            /// only if set is given null.
            /// </summary>
            private String[] elenco;	// lista dei display
            private int nMaxElem;		// numero massimo di messaggi

            public MessageList(int nMaxElemIN)
            {
                nMaxElem = nMaxElemIN;
                elenco = new String[nMaxElem];
                clearAllItems();
            }
            /// <summary>
            /// An out-of-range index leaves the array untouched, with no error.
            /// </summary>
            public void set(int iMessage, string m)
            {
                if ((iMessage >= 0) && (iMessage < nMaxElem))
                    elenco[iMessage] = m;
            }
            public int getNumMaxElem()
            {
                return nMaxElem;
            }

            /// <summary>
            /// An out-of-range index returns "", so callers cannot tell a missing slot from an
            /// empty one.
            /// </summary>
            public string get(int iMessage)
            {
                if ((iMessage >= 0) && (iMessage < nMaxElem))
                    return elenco[iMessage];
                else
                {
                    return ("");
                }
            }
            /// <summary>
            /// The stored text is formatted only when it contains "{0}"; otherwise it is returned
            /// unchanged. For example, "Sel {0}" with p1 = 5 gives "Sel 5", while "Coffee" with p1
            /// = 5 gives "Coffee".
            /// </summary>
            public string get(int iMessage, object p1)
            {
                string msgOrigin = get(iMessage);
                if (msgOrigin.IndexOf("{0}") == -1)
                {
                    // not found, return as if we have no parameter
                    return get(iMessage);
                }
                else
                {
                    string msgNew;
                    if (msgOrigin != "")
                    {
                        try
                        {
                            // A template that also refers to {1} or higher makes Format throw, and
                            // the result becomes "".
                            msgNew = String.Format(msgOrigin, p1);
                        }
                        catch (Exception)
                        {
                            msgNew = "";
                        }
                    }
                    else
                        return "";
                    return (msgNew);
                }
            }
            /// <summary>
            /// Unlike the one-argument form, there is no placeholder check here. Text without
            /// placeholders formats to itself, and a template asking for {2} or higher yields "".
            /// </summary>
            public string get(int iMessage, object p1, object p2)
            {
                string msgOrigin = get(iMessage);
                string msgNew;
                if (msgOrigin != "")
                {
                    try
                    {
                        msgNew = String.Format(msgOrigin, p1, p2);
                    }
                    catch (Exception)
                    {
                        msgNew = "";
                    }
                }
                else
                    return "";
                return (msgNew);
            }
            public string get(int iMessage, object p1, object p2, object p3)
            {
                // Same scheme as the two-argument form; a template asking for {3} or higher yields
                // "".
                string msgOrigin = get(iMessage);
                string msgNew;
                if (msgOrigin != "")
                {
                    try
                    {
                        msgNew = String.Format(msgOrigin, p1, p2, p3);
                    }
                    catch (Exception)
                    {
                        msgNew = "";
                    }
                }
                else
                    return "";
                return (msgNew);
            }
            /// <summary>
            /// Replaces every occurrence of whatToFind in the stored text and writes the result
            /// back. An out-of-range index reads "", so the final set does nothing.
            /// </summary>
            public void replace(int iMessage, string whatToFind, string replaceWith)
            {
                string msgOrigin = get(iMessage);
                set(iMessage, msgOrigin.Replace(whatToFind, replaceWith));
            }
            public void clearAllItems()
            {
                // Resetting every slot to "" makes a later InitSelMsg refill all of them.
                for (int i = 0; i < nMaxElem; i++)
                {
                    elenco[i] = "";
                }
            }
        }
        /// <summary>
        /// The match is exact and case-sensitive, so a code such as "1a" or any unlisted code such
        /// as "11" returns "".
        /// </summary>
        public String getOFFDescription(string ErrorCodeString)
        {
            switch (ErrorCodeString)
            {
                case "1": return msg(eMsgOFF.OFF1 );
                case "1A": return msg(eMsgOFF.OFF1A);
                case "1B": return msg(eMsgOFF.OFF1B);
                case "2": return msg(eMsgOFF.OFF2);
                case "2E": return msg(eMsgOFF.OFF2E);
                case "2M": return msg(eMsgOFF.OFF2M);
                case "3": return msg(eMsgOFF.OFF3);
                case "4": return msg(eMsgOFF.OFF4);
                case "5": return msg(eMsgOFF.OFF5);
                case "5A": return msg(eMsgOFF.OFF5A);
                case "5B": return msg(eMsgOFF.OFF5B);
                case "6A": return msg(eMsgOFF.OFF6A);
                case "6B": return msg(eMsgOFF.OFF6B);
                case "6C": return msg(eMsgOFF.OFF6C);
                case "6D": return msg(eMsgOFF.OFF6D);
                case "7": return msg(eMsgOFF.OFF7);
                case "8": return msg(eMsgOFF.OFF8);
                case "8A": return msg(eMsgOFF.OFF8A);
                case "8B": return msg(eMsgOFF.OFF8B);
                case "9": return msg(eMsgOFF.OFF9);
                case "9A": return msg(eMsgOFF.OFF9A);
                case "9B": return msg(eMsgOFF.OFF9B);
                case "9C": return msg(eMsgOFF.OFF9C);
                case "10": return msg(eMsgOFF.OFF10);
                case "14A": return msg(eMsgOFF.OFF14A);
                case "14B": return msg(eMsgOFF.OFF14B);
                case "15": return msg(eMsgOFF.OFF15);
                case "15A": return msg(eMsgOFF.OFF15A);
                case "15B": return msg(eMsgOFF.OFF15B);
                case "16": return msg(eMsgOFF.OFF16);
                case "17A": return msg(eMsgOFF.OFF17A);
                case "17B": return msg(eMsgOFF.OFF17B);
                case "24A": return msg(eMsgOFF.OFF24A);
                case "24B": return msg(eMsgOFF.OFF24B);
                case "25A": return msg(eMsgOFF.OFF25A);
                case "25B": return msg(eMsgOFF.OFF25B);
                case "25C": return msg(eMsgOFF.OFF25C);
                case "31": return msg(eMsgOFF.OFF31);
                case "32": return msg(eMsgOFF.OFF32);
                case "33": return msg(eMsgOFF.OFF33);
                case "34": return msg(eMsgOFF.OFF34);
                case "35": return msg(eMsgOFF.OFF35);
                case "50": return msg(eMsgOFF.OFF50);
                case "51": return msg(eMsgOFF.OFF51);
                case "52": return msg(eMsgOFF.OFF52);
                case "53": return msg(eMsgOFF.OFF53);
            }
            return "";
        }

        /// <summary>
        /// Descaling messages are translated like the others, with no formatting arguments.
        /// </summary>
        public string msg(eMsgDescaling i)
        {
            return Translator.Instance.Translate<eMsgDescaling>(i);
        }
        public string msg(eMsgDescalingBtn i)
        {
            // Button captions for descaling use their own enum and are translated without
            // arguments.
            return Translator.Instance.Translate<eMsgDescalingBtn >(i);
        }
   }
}
