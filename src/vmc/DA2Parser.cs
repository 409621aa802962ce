using System;
using System.Collections.Generic;      // x elenchi
using System.IO;                       // per i file
using System.Windows.Forms;            // per usare msgbox
using System.Globalization;            // x parse number with dot as decimal separator.
using System.Xml;
using System.Security.AccessControl;


namespace galneTra {
    /// <summary>
    /// Reads and writes a settings XML whose root element is quaradexVMCSettings. Element text
    /// holds entries like name=value;. Parse and merge methods return "" on success and accumulated
    /// error text otherwise.
    /// </summary>
    class DA2Parser {
        // = = = = = = = = = =
        internal class Voce {
            /// <summary>
            /// One named entry. The value is always kept as text. Repeated values are joined with
            /// ARRAY_SEP, so "1" then "2" gives "1§2".
            /// </summary>
            private string      name;
            private bool        bIsArray;   // true se la voce è un array, ovvero i '§'
            private string      value;      // il valore è sempre memorizzato come stringa.

            // = = = = = = = = = =
            public Voce(string nameIN, string valueIN) {
                name = nameIN.Trim();
                value = "";
                // Going through replaceValue means a value that already contains ARRAY_SEP, such
                // as one copied from another section, keeps its array status.
                replaceValue(valueIN);
            }
            // = = = = = = = = = =
            public string   getName() { return name; }
            public string   getValueAsString() { return value; }
            // ---------------------
            public void addValueAndTransformToArray(string s) {
                // An empty current value is overwritten rather than joined, so "" followed by "5"
                // gives a plain "5", not an array.
                if (value == "") {
                    value = s;
                    return;
                }

                bIsArray = true;
                value += ARRAY_SEP;
                value += s;
            }
            // ---------------------
            public void replaceValue(string s) {
                // Array status is recomputed from the new text, so replacing an array with a
                // single value clears it.
                bIsArray = false;
                value = s;
                if (value.IndexOf(ARRAY_SEP) >= 0) bIsArray = true;
            }
            // ---------------------
            public bool isArray() { return bIsArray; }
            public bool isANumber() { return DA2Parser.isANumber(value); }
            // ---------------------
            public bool isAQuestion() {
                // Only an exact "?" counts as a question.
                if (value == "?") return true;
                return false;
            }

        }
        // = = = = = = = = = = 



        // = = = = = = = = = =
        internal class Section {
            /// <summary>
            /// One node of the tree. Among siblings, a subsection is identified by its name
            /// together with its arrayIndex.
            /// </summary>
            private bool bAllSectionIsAQuestion;    // se TRUE significa che la sezione (e le sue sottosezioni) sono tutte "?" e non ci si deve interessare.
                                                    // viene valorizzato da priv_doParseText(), da parte del parser XML (e della priv_doParseText)
            private string          name;           // nome della sezione
            public int              arrayIndex;    // 2008.09.23 - per gestire array di sezioni.
            private List<Voce>      vociList;       // le voci che compongono la sezione
            private List<Section>   subsectionList; // le sottosezioni della sezione



            // = = = = = = = = = =
            public Section(string nameIN, int arrayIndex) {
                name = nameIN;
                this.arrayIndex = arrayIndex;
                vociList = new List<Voce>(32);
                subsectionList = new List<Section>(16);
                bAllSectionIsAQuestion = false;
            }
            // = = = = = = = = = =
            public string   getName() { return name; }
            public int      getArrayIndex() { return arrayIndex; }
            // = = = = = = = = = =
            public Section addSubsection(string sectionName, int arrayIndex) {
                // Always appends, even if a subsection with the same name and index exists.
                // Callers that want reuse call findSubsectionByName first.
                int idxNewSubsection = subsectionList.Count;
                Section newSection = new Section(sectionName, arrayIndex);
                subsectionList.Add(newSection);
                return subsectionList[idxNewSubsection];
            }
            // ---------------------
            public int getNumSubsection() {
                return subsectionList.Count;
            }
            // ---------------------
            public Section getSubsectionByIndex(int i) {
                return subsectionList[i];
            }
            // ---------------------
            public Section findSubsectionByName(string sectionName, int arrayIndex) {
                // Both the index and the name must match, and the name comparison is exact and
                // case-sensitive.
                for (int i=0, n = subsectionList.Count; i < n; i++) if (subsectionList[i].arrayIndex == arrayIndex && subsectionList[i].getName() == sectionName) return subsectionList[i];
                return null;
            }
            // ---------------------
            public int countSubsectionByName(string sectionName) {
                int cnt = 0;
                // Case-insensitive count. parseXML uses it as the next array index, so the third
                // sibling with the same name gets index 2.
                for (int i = 0, n = subsectionList.Count; i < n; i++) if (string.Compare(subsectionList[i].getName(), sectionName,true) == 0) cnt++;
                return cnt;
}
            // = = = = = = = = = =
            public void addVoce(string nomeVoce, string value) {
                int idxVoce = priv_getVoceIndexByName(nomeVoce);
                if (idxVoce == -1) {
                    Voce newVoce = new Voce(nomeVoce, value);
                    vociList.Add(newVoce);
                    return;
                }

                // se sono qui significa che la voce esisteva già
                // occorre quindi trasformarla in un array accodando il nuovo valore
                vociList[idxVoce].addValueAndTransformToArray(value);
            }
            // ---------------------
            public int getNumVoci() {
                return (vociList == null) ? 0 : vociList.Count;
            }
            // ---------------------
            public int countVociByName(string name) {
                int cnt = 0;
                for (int i = 0, n = vociList.Count; i < n; i++) if (string.Compare(vociList[i].getName(), name, true) == 0) cnt++;
                return cnt;
            }
            // ---------------------
            public Voce getVoceByName(string nomeVoce) {
                int idxVoce = priv_getVoceIndexByName(nomeVoce);
                if (idxVoce == -1) return null;
                return vociList[idxVoce];
            }
            // ---------------------
            public Voce getVoceByIndex(int i) {
                if (i < 0 || i >= vociList.Count) return null;
                return vociList[i];
            }
            // = = = = = = = = = =
            private int priv_getVoceIndexByName(string nomeVoce) {
                for (int i = 0, n = vociList.Count; i < n; i++) {
                    // Exact, case-sensitive match. The first hit wins.
                    if (vociList[i].getName() == nomeVoce) return i;
                }

                return -1;
            }
            // = = = = = = = = = =
            public void setAllSectionIsAQuestion() { bAllSectionIsAQuestion = true; }
            public bool isAllSectionAQuestion() { return bAllSectionIsAQuestion; }
            // ---------------------
            public bool hasAnyQuestionMark() {
                // A section flagged whole-"?" counts as having a question even if it has no
                // entries.
                if (isAllSectionAQuestion()) return true;
                
                for (int i = 0, n = vociList.Count; i < n; i++) if (vociList[i].isAQuestion()) return true;

                for (int i = 0; i < subsectionList.Count; i++) if (subsectionList[i].hasAnyQuestionMark()) return true;

                return false;
            }
            // ---------------------
            public bool hasAnyValorizedField() {
                // A section flagged whole-"?" reports nothing valorized, even if entries were
                // copied into it later.
                if (isAllSectionAQuestion()) return false;

                for (int i = 0, n = vociList.Count; i < n; i++) if (!vociList[i].isAQuestion()) return true;

                for (int i = 0; i < subsectionList.Count; i++) if (subsectionList[i].hasAnyValorizedField()) return true;

                return false;
            }
            // = = = = = = = = = =



            // = = = = = = = = = =
            public string parseXML(XmlReader xmlReader) {
                string result = "";

                try {

                    // 2008.09.23 - dopo un ragionamento e mettendomi nei panni del programmatore C, aggiungere un array di sezioni è molto semplice:
                    // più semplice che in C soprattutto. Non c'è più bisogno di contare le sezioni prima di instanziarla, nè di fare dimensionamenti o
                    // di trattare le sezioni a parte rispetto ad altri dati. La tecnica che mi è parsa più adatta è quella di registrare un indice
                    // in ciascuna Section per indicare chi fosse. In questo modo ogni sezione (il suo costruttore) può pensarsela nel modo più logico
                    // possibile, senza alcun collegamento con le altre sezioni o con il parser.
                    //
                    // Quindi ho ridefinito la addSubSection con un parametro ulteriore per l'indice di array e, in base al valore delle occorrenze
                    // per la sottosezione corrente, abbiamo l'indice del succ.
                    //
                    // I problemi erano dovuti al fatto che la sezione deve, ad un certo punto, andare sia in parseTextSection per parsare la sottosezione
                    // stessa, sia nuovamente nella parseXML, per l'EndElement!
                    while (xmlReader.Read()) {
                        switch (xmlReader.NodeType) {
                            case XmlNodeType.Element:
                                string sectionName = xmlReader.Name.Trim();
                                // The count is taken before adding, so the first occurrence gets
                                // index 0.
                                int idxToAssign= countSubsectionByName(sectionName);
                                // 2009.01.09 - per le VMCSel avrò sempre l'attributo S, per cui lo aggiungo
                                if (string.Compare(sectionName, "VMCSel", true) == 0 && xmlReader.HasAttributes) {
                                    int selNum = 0;
                                    // If S is missing, GetAttribute gives null and int.Parse
                                    // throws. selNum then stays 0 and the occurrence count is
                                    // used. S="3" gives index 2, and values outside 1..64 are
                                    // ignored.
                                    try { selNum = int.Parse(xmlReader.GetAttribute("S")); }
                                    catch {}
                                    if (selNum > 0 && selNum <= 64) idxToAssign = selNum-1;
                                }

                                Section newSubSection = addSubsection(sectionName, idxToAssign);
                                // The recursive call consumes the reader up to the child's own end
                                // element, so this loop resumes after it.
                                result += newSubSection.parseXML(xmlReader);
                                break;

                            case XmlNodeType.EndElement:
                                // End tags with other names are ignored. Only this section's own
                                // closing tag, compared case-insensitively, returns.
                                if (string.Compare(xmlReader.Name.Trim(), getName(), true) == 0) return result;
                                break;

                            case XmlNodeType.Text:
                                string sXML = xmlReader.Value.Trim();
                                // A text node that is exactly "?" flags the whole section, and no
                                // entries are parsed from it.
                                if (sXML == "?") 
                                    setAllSectionIsAQuestion();
                                else
                                    result += priv_doParseText(sXML);
                                break;
                        }
                    }
                }
                catch (Exception ex) {
                    if (xmlReader != null) xmlReader.Close();
                    // The exception is reported as a string, not rethrown.
                    return "Exception " + ex.Message;
                }

                return result;
            }
            // = = = = = = = = = =




            // = = = = = = = = = =
            // = = = = = = = = = =
            private string priv_doParseText(string sXML) {
                // Parses a sequence of name=value; entries. A value is a quoted string, a bare ?,
                // or a run of number characters.
                string result = "";

                int i = 0;                  // indice corrente su sXML
                int n = sXML.Length;

                while (i < n) {
                    // Only the space character is skipped. A tab or line break between entries
                    // reaches the letter check and produces an error.
                    if (!skipSpazi(ref sXML, ref i, n)) break;

                    // i inizio dovrà essere una lettera altrimenti puoi saltarlo
                    int idx = i;
                    char ch = sXML[i];
                    if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z')) {
                        i++;

                        // continua su tutti i caratteri validi
                        for (; i < n; i++) {
                            ch = sXML[i];
                            // The name runs up to the first space or '='. Any other character,
                            // including ';', becomes part of the name.
                            if (ch == ' ' || ch == '=') break;
                        }

                        string nomeVoce = sXML.Substring(idx, i - idx);

                        // Running out of input at any of these points ends the loop with no error.
                        // An incomplete final entry such as "a=1" without ';' is therefore not
                        // added.
                        if (!skipSpazi(ref sXML, ref i, n)) break;
                        ch = sXML[i];
                        // Errors return at once, and entries parsed before the error stay in the
                        // section. The position refers to the trimmed text.
                        if (ch != '=') return "error parsing section " + getName() + " @" + i.ToString() + ": expected [=], found [" + ch.ToString() + "]\n";

                        i++;
                        if (!skipSpazi(ref sXML, ref i, n)) break;
                        ch = sXML[i];

                        string out_value = "";
                        if (ch == '"') {
                            if (!extractString(ref sXML, ref i, n, ref out_value))
                                return "error parsing section " + getName() + " @" + i.ToString() + ": expected a string\n";
                        }
                        else if (ch == '?') {
                            out_value = "?";
                            i++;
                        }
                        else {
                            if (!extractNumber(ref sXML, ref i, n, ref out_value))
                                return "error parsing section " + getName() + " @" + i.ToString() + ": expected a number\n";
                        }

                        if (!skipSpazi(ref sXML, ref i, n)) break;
                        ch = sXML[i];
                        if (ch != ';') return "error parsing section " + getName() + " @" + i.ToString() + ": expected [;], found [" + ch.ToString() + "]\n";
                        i++;

                        // A name repeated within the same text is appended, so "a=1;a=2;" gives
                        // "1§2".
                        Voce oldVoce = getVoceByName(nomeVoce);
                        if (oldVoce == null)
                            addVoce(nomeVoce, out_value);
                        else
                            oldVoce.addValueAndTransformToArray(out_value);
                    }
                    else return "error parsing section " + getName() + " @" + i.ToString() + ": expected a letter, found [" + ch.ToString() + "]\n";
                }

                return result;
            }


            // = = = = = = = = = =
            public string updateMeWithThisOne(Section theOtherSec) {
                // Copies the other section into this one. Entries are replaced by name, and
                // missing entries and subsections are created.
                string result = "";

                int n = theOtherSec.getNumVoci();
                for (int i = 0; i < n; i++) {
                    Voce vOtherSec = theOtherSec.getVoceByIndex(i);

                    // non faccio nessun update per le voci che sono delle domande, per ovvi motivi
                    if (!vOtherSec.isAQuestion()) {
                        // Only non-"?" entries reach this point. An existing entry is replaced as
                        // a whole, not appended to.
                        Voce vMysec = getVoceByName(vOtherSec.getName());
                        if (vMysec == null)
                            addVoce(vOtherSec.getName(), vOtherSec.getValueAsString());
                        else
                            vMysec.replaceValue(vOtherSec.getValueAsString());
                    }
                }

                n = theOtherSec.getNumSubsection();
                for (int i = 0; i < n; i++) {
                    Section subSecFromOther = theOtherSec.getSubsectionByIndex(i);

                    // Subsections of the other section that hold only "?" are skipped, so they
                    // never create empty counterparts here.
                    if (subSecFromOther.hasAnyValorizedField()) {
                        // Matched by name and array index, the same key used when parsing.
                        Section theSubSec = findSubsectionByName(subSecFromOther.getName(), subSecFromOther.getArrayIndex());
                        if (theSubSec == null) theSubSec = addSubsection(subSecFromOther.getName(), subSecFromOther.getArrayIndex());
                        result += theSubSec.updateMeWithThisOne(subSecFromOther);
                    }
                }

                return result;
            }


            // = = = = = = = = = =
            public string resolveQuestionMarkUsingThisOne (Section theOtherSec) {
                // Fills this section's "?" values from the other section. The other section is
                // only read.
                string result = "";

                // Questa funziona è un pò complicata nella gestione teorica dei vari casi.
                if (isAllSectionAQuestion()) {
                    // caso 1: io sono una "?", l'altra no -> => io prendo tutto quello dell'altra.
                    int n = theOtherSec.getNumVoci();
                    for (int i = 0; i < n; i++) {
                        Voce vOtherSec = theOtherSec.getVoceByIndex(i);

                        // non faccio nessun update per le voci che sono delle domande, per ovvi motivi
                        if (!vOtherSec.isAQuestion()) {
                            addVoce(vOtherSec.getName(), vOtherSec.getValueAsString());
                        }
                    }

                    n = theOtherSec.getNumSubsection();
                    for (int i = 0; i < n; i++) {
                        Section subSecFromOther = theOtherSec.getSubsectionByIndex(i);
                        Section myNewSubSec = addSubsection(subSecFromOther.getName(), subSecFromOther.getArrayIndex());
                        // The new subsection is flagged whole-"?", so the recursive call takes the
                        // first branch and copies the other subtree completely.
                        myNewSubSec.setAllSectionIsAQuestion();
                        result += myNewSubSec.resolveQuestionMarkUsingThisOne(subSecFromOther);
                    }
                    // This section stays flagged whole-"?" after the copy, so hasAnyValorizedField
                    // still reports false for it.
                    return result;
                }

                // caso 2: io ho qualche "?", l'altra no e ha anche altro -> riempo i buchi.
                int numVociMie = getNumVoci();
                for (int i = 0; i < numVociMie; i++) {
                    Voce v = getVoceByIndex(i);

                    // se la voce è un ? devo cercare se nell'altra c'è e se questa non è un ?
                    if (v.isAQuestion()) {
                        Voce otherVoce = theOtherSec.getVoceByName(v.getName());
                        if (otherVoce == null) {
                            // A "?" with no counterpart becomes "0". A counterpart that is also
                            // "?" leaves it as "?".
                            v.replaceValue("0");
                        }
                        else if (!otherVoce.isAQuestion()) {
                            v.replaceValue(otherVoce.getValueAsString());
                        }
                    }
                }

                int numSezMie = getNumSubsection();
                for (int i = 0; i < numSezMie; i++) {
                    Section subSecFromOther = getSubsectionByIndex(i);
                    // Own subsections with no counterpart of the same name and index keep their
                    // "?" values.
                    Section theSubSec = theOtherSec.findSubsectionByName(subSecFromOther.getName(), subSecFromOther.getArrayIndex());
                    if (theSubSec != null)
                        result += subSecFromOther.resolveQuestionMarkUsingThisOne(theSubSec);
                }

                return result;
            }

            // = = = = = = = = = =
            public string getDA2AsXMLString(bool bWriteExplicitSelNumberAttribute, string aCapo, int livello) {
                // Emits this section and its subtree. Entries become name=value; text, and
                // subsections become nested elements.
                string result = "";
                string psXMLContent = "";

                // il mio contenuto inizia con il mettere prima tutte le voci di questa section
                for (int i = 0; i < vociList.Count; i++) {
                    Voce voce = vociList[i];

                    // "?" entries are left out of the output entirely.
                    if (!voce.isAQuestion()) {
                        // devo inserirlo solo se non è un punto di domanda. In caso contrario non esiste proprio !!!

                        if (voce.isArray()) {
                            // per le voci che sono array, visto che nell'elenco possono comparire anche le voci
                            // non advertise, posso comunque dover scrivere comunque N volte, se di esso sono
                            // advertise anche solo 1 volta. Infatti tutti i ? vengono trattati diversamente e, 
                            // del resto, non appartenendo essi ai dati da prelevare in maniera implicita ma bensì
                            // a quelli da richiedere, ciò non influenza il resto delle valorizzazioni.

                            string[] items = voce.getValueAsString().Split(ARRAY_SEP);

                            // cerco in tutti gli elementi se c'è almeno uno diverso da "0" o da "".
                            // il tipo di codifica (se come stringhe o come numeri) è opzionale
                            bool bUseAsStrings = false;
                            // Blank items do not decide the encoding. A single non-numeric,
                            // non-blank item switches every item to strings. "x§?" gives
                            // a="x";a=""; and "1§?§3" gives a=1;a=0;a=3;.
                            for (int j = 0; j < items.Length; j++) {
                                string subTrim = items[j].Trim();
                                if (subTrim == "") continue;

                                if (!isANumber(subTrim)) {
                                    bUseAsStrings = true;
                                    break;
                                }
                            }

                            for (int j = 0; j < items.Length; j++) {
                                string subTrim = items[j].Trim();

                                // se voglio utilizzare una codifica di stringhe
                                if (bUseAsStrings) {
                                    // 2009.02.09 - questa toppa per salvare tutti i '?' dell'array come ""
                                    // mi serve per risolvere i bug sul UserMessage degli errori dei lettori di chiavi (premendo OK l'mdb si inceppava perchè 
                                    // i campi in NOT NULL ricevevano dei ? che venivano interpetati come dei caratteri '?')
                                    // e la differenza è TUTTO ... grr.
                                    if (subTrim == "?") subTrim = "";

                                    // An array is written as the name repeated once per item.
                                    // Reading it back joins the items again through the
                                    // duplicate-name path in priv_doParseText.
                                    psXMLContent += voce.getName() + "=\"" + System.Security.SecurityElement.Escape(subTrim) + "\";";
                                    continue;
                                }

                                // invece se preferisco le codifiche numeriche, scrivo prima per gli spazi o ? 
                                if (subTrim == "" || subTrim == "?") subTrim = "0";

                                psXMLContent += voce.getName() + "=" + subTrim + ";";
                            }

                        // fine dell'if
                        }
                        else if (voce.isANumber()) {
                            // scrivo i valori numerici così come sono
                            psXMLContent += voce.getName() + "=" + voce.getValueAsString() + ";";
                        }
                        else {
                            // altrimenti converto le stringhe
                            psXMLContent += voce.getName() + "=\"" + System.Security.SecurityElement.Escape(voce.getValueAsString()) + "\";";
                        }
                    }
                }

                // finite le voci della section corrente devo aggiungere l'XML con le sue sottosezioni
                for (int i = 0; i < getNumSubsection(); i++) {
                    string ssXMLContent = subsectionList[i].getDA2AsXMLString(bWriteExplicitSelNumberAttribute, aCapo, livello + 1);
                    // Subsections with nothing to write return "" and are dropped.
                    if (ssXMLContent != "") psXMLContent += ssXMLContent;
                }

                string putSectionName = getName();              // per scrivere su file
                string nonSectionName = putSectionName;         // per scrivere su file

                bool bWeHaveSomethingToPut = false;     // true se ho qualcosa che devo scrivere
                if (psXMLContent != "") bWeHaveSomethingToPut = true;

                // This comparison is case-sensitive, whereas parsing compares VMCSel
                // case-insensitively.
                if (string.Compare(putSectionName, "VMCSel") == 0) {
                    // 2008.09.23 - caso delle sezioni multiple: si scrive <VMCSel S="n"> con n = indice di array + 1
                    if (bWriteExplicitSelNumberAttribute && psXMLContent != "") {
                        // Writes S as index + 1, so index 2 becomes S="3". Only the opening tag
                        // carries the attribute, and the closing tag uses the plain name.
                        int theArrayIndexToWrite = getArrayIndex() + 1;
                        putSectionName = "VMCSel S=\"" + theArrayIndexToWrite.ToString() + "\"";
                    }
                }

                // A section with no entries and no non-empty subsections writes nothing at all.
                if (bWeHaveSomethingToPut) {
                    // Layout: level 0 gets aCapo after its opening tag. Level 1 is indented two
                    // spaces and followed by aCapo. Deeper levels stay inline.
                    if (livello == 1) result += "  ";
                    result += "<" + putSectionName + ">";
                    if (livello < 1) result += aCapo;
                    result += psXMLContent + "</" + nonSectionName + ">";
                    if (livello > 0 && livello < 2) result += aCapo;
                }

                return result;
            }
            // = = = = = = = = = =
        }
        // = = = = = = = = = = 







        // = = = = = = = = = =
        // = = = = = = = = = =


        // ---------------------
        public static bool skipSpazi(ref string sXML, ref int i, int n) {
            while (i < n && sXML.Substring(i, 1) == " ") i++;
            // Returns false when the end is reached, with i equal to n. Callers must then not
            // index sXML[i].
            if (i >= n) return false;
            return true;
        }
        // ---------------------
        public static bool extractNumber(ref string sXML, ref int i, int n, ref string out_value) {
            out_value = "";
            while (i < n) {
                char ch = sXML[i];
                // Collects digits, signs and dots in any order without checking their form.
                if ((ch < '0' || ch > '9') && ch != '-' && ch != '+' && ch != '.') break;
                out_value += ch.ToString();
                i++;
            }
            if (out_value == "") return false;
            return true;
        }
        // ---------------------
        public static bool extractString(ref string sXML, ref int i, int n, ref string out_value) {
            out_value = "";
            char ch = sXML[i];
            if (ch != '"') return false;
            i++;
            while (i < n) {
                ch = sXML[i];
                if (ch == '"') {
                    int j = i + 1;
                    // A quote closes the string only when it is followed by optional spaces and
                    // then ';' or the end of input. Otherwise the quote is kept, so "x"y"; gives
                    // x"y. On success, i is left just past the closing quote.
                    if (!skipSpazi(ref sXML, ref j, n) || sXML[j] == ';') {
                        i++;
                        return true;
                    }
                    out_value += ch.ToString();
                }
                else {
                    out_value += ch.ToString();
                }
                i++;
            }
            // Reaching the end without a closing quote fails.
            return false;
        }
        // ---------------------
        public static bool isANumber(string value) {
            if (value == "") return false;
            // InvariantCulture makes '.' the decimal separator regardless of the machine locale.
            try { float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); }
            catch { return false; }
            return true;
        }
        // = = = = = = = = = =
        // = = = = = = = = = =


        // = = = = = = = = = =
        private Section root;
        /// <summary>
        /// Separates the items of an array value inside a single string.
        /// </summary>
        internal const char ARRAY_SEP = '§';


        // = = = = = = = = = =
        public DA2Parser() {
            reset();
        }
        public void reset() {
            // After a reset, hasAnyQuestionMark, hasAnyValorizedField, the merge methods and
            // getDA2AsXMLString dereference root. A parse or getRoot must come first.
            root = null;
        }
        // ---------------------
        public Section getRoot() {
            // Created lazily, so callers can build a tree without parsing.
            if (root == null) root = new Section("quaradexVMCSettings", 0);
            return root;
        }

        // ---------------------
        public string parseXMLFromFile(string filename) {
            if (!File.Exists(filename)) return "File not found " + filename;

            // ok, l'aprsing inizia
            string result = "";

            try {
                XmlDocument doc = new XmlDocument();
                // A null resolver keeps the document from fetching external DTDs or entities.
                doc.XmlResolver = null;
                doc.Load(filename);

                // This first load only checks well-formedness and the root name, case-sensitively.
                // The file is then read a second time by the streaming reader that builds the
                // tree.
                if (doc.DocumentElement.Name != "quaradexVMCSettings") {
                    return "tag not found <quaradexVMCSettings>";
                }

                using (XmlTextReader xmlReader = new XmlTextReader(filename)) {
                    xmlReader.XmlResolver = null;
                    result = priv_doParseXML(xmlReader);
                    xmlReader.Close();
                }
            }
            catch (Exception exp) {
                return "Exception " + exp.Message;
            }

            return result;
        }
        // ---------------------
        public string parseXMLFromString(string xml) {
            string result = "";

            // 2008.10.06 - test x problema delle stampanti
            if (xml.IndexOf("<quaradexVMCSettings>") < 0) {
                // Only an opening root tag is inserted after the declaration, so "<?xml
                // ...?><A>..." becomes "<?xml ...?><quaradexVMCSettings><A>...". If the result is
                // not well-formed, LoadXml throws and the message comes back as "Exception ...".
                int endTag = xml.IndexOf("?>");
                if (endTag < 0) return "unable to find <?...?> tag";
                endTag += 2;

                int tagStart = xml.IndexOf("<", endTag);
                if (tagStart < 0) return "no valid tag found after <?...?>";
                xml = xml.Substring( 0, endTag) + "<quaradexVMCSettings>" + xml.Substring(tagStart);
            }
            Globals.DEBUGMSG("DA2Parser::parseXMLFromString() => " + xml);

            // ok, l'aprsing inizia
            using (StringReader sr = new StringReader(xml)) {
                try {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(xml);

                    if (doc.DocumentElement.Name != "quaradexVMCSettings") {
                        return "tag not found <quaradexVMCSettings>";
                    }
                
                    // LoadXml parsed the xml string, not sr, so this reader starts at the
                    // beginning.
                    using (XmlReader xmlReader = XmlReader.Create(sr)) {
                        result = priv_doParseXML(xmlReader);
                        xmlReader.Close();
                    }
                }
                catch (Exception exp) {
                    return "Exception " + exp.Message;
                }
            }

            return result;
        }
        // ---------------------
        protected string priv_doParseXML(XmlReader xmlReader) {
            try {
                while (xmlReader.Read()) {
                    if (xmlReader.NodeType == XmlNodeType.Element && string.Compare(xmlReader.Name.Trim(), "quaradexVMCSettings",true) == 0) {
                        // A fresh root replaces any previous tree. If the tag is never found, the
                        // old root is kept.
                        root = new Section("quaradexVMCSettings",0);
                        return root.parseXML(xmlReader);
                    }
                }
            }
            catch (Exception exp) {
                if (xmlReader != null) xmlReader.Close();
                return "Exception " + exp.Message;
            }

            return "TAG <quaradexVMCSettings> not found";
}
        // = = = = = = = = = =



        // = = = = = = = = = =
        public bool hasAnyQuestionMark() {
            return root.hasAnyQuestionMark();
        }
        // ---------------------
        public bool hasAnyValorizedField() {
            return root.hasAnyValorizedField();
        }
        // = = = = = = = = = =
        // = = = = = = = = = =



        // = = = = = = = = = =
        public string updateMeWithThisOne(DA2Parser theOtherDA2) {
            // Both parsers must already have a root.
            return root.updateMeWithThisOne(theOtherDA2.root);
        }
        // ---------------------
        public string resolveQuestionMarkUsingThisOne(DA2Parser theOtherDA2) {
            return root.resolveQuestionMarkUsingThisOne(theOtherDA2.root);
        }




        // = = = = = = = = = =
        public string getDA2AsXMLString(bool bWriteExplicitSelNumberAttribute, string aCapo) {
            string result = root.getDA2AsXMLString(bWriteExplicitSelNumberAttribute, aCapo, 0);
            if (result != "") {
                // The declaration is added only when there is content, so an empty tree yields "".
                result = "<?xml version=\"1.0\" encoding=\"utf-16\"?>" + aCapo + result;
            }

            return result;
        }
    }
}
