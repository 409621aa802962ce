namespace galneTra
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Singleton class that contains all methods used by galneTra
    /// to handle multi-language functionality
    /// </summary>
    public sealed class Translator
    {
        #region Private fields

        // language index file name
        private const string LANG_INDEX_FILE_NAME = "lang_indexes.txt";
        // currencies file name
        private const string CURRENCIES_FILE_NAME = "Currencies.json";
        // language token name
        private const string LANG_TOKEN = "Language";
        // default language code
        private const int DEFAULT_LANG = 0;
        // wrong int value
        private const int WRONG_INT = -999;
        // default currency label
        private const string DEFAULT_CURRENCY = "€";
        // default currency label code
        private const string DEFAULT_CURRENCY_CODE = "978"; // €
        // currency key
        private const string CURRENCY_KEY = "Usr.Currency";
        // reset code
        private const string RESET_CODE = "999";

        // fields found in flat language json files
        private const string LANG_CODE_KEY = "lang_code";
        /// <summary>
        /// each language dictionary carries these keys besides its messages; WriteAllJson and
        /// OverwriteExistingJson read them with the indexer, so a missing one throws
        /// </summary>
        private const string LANG_NAME_KEY = "lang_name";
        private const string LANG_NAME_EXT_KEY = "lang_name_ext";
        private const string IS_DEFAULT_KEY = "is_default";
        #endregion

        #region Private members

        // default language container
        private Dictionary<string, string> _defaultMessages;
        // current language container
        private Dictionary<string, string> _currentMessages;
        // custom messages container
        private Dictionary<string, string> _customMessages;
        // current language code
        private int _currentLangCode = -1;

        // destination json path
        private string _destinationJsonPath = string.Empty;

        private static readonly Translator instance;
        #endregion

        #region Instance constructors

        // private constructor
        private Translator() { }

        // static constructor
        static Translator()
        {
            // the only instance, created when the type is first used; every caller shares its
            // dictionaries
            instance = new Translator();
        }

        #endregion

        #region Singleton

        /// <summary>
        /// returns the singleton instance
        /// </summary>
        public static Translator Instance
        {
            get { return instance; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// initializes the translator object using unzipped files
        /// </summary>
        /// <param name="originJsonFile">the full origin json file path</param>
        /// <param name="originCurrenciesFile">the full origin currencies file path</param>
        /// <param name="destinationJsonPath">destination path to store the json files</param>
        /// <param name="deleteOriginFiles">true if to delete origin files</param>
        /// <returns>True if success</returns>
        public bool Init(string originJsonFile, string originCurrenciesFile, string destinationJsonPath, bool deleteOriginFiles)
        {
            // false on any exception; steps already done (directory created, files written or
            // deleted) are not undone
            bool retVal = false;

            try
            {
                _destinationJsonPath = destinationJsonPath;

                if (!Directory.Exists(_destinationJsonPath))
                {
                    Directory.CreateDirectory(_destinationJsonPath);
                }

                if (!string.IsNullOrEmpty(originJsonFile))
                {
                    // null when the file is missing or is not a JSON list of string dictionaries
                    var allMessages = LoadAllLangJson(originJsonFile);

                    if (deleteOriginFiles)
                    {
                        // the origin is deleted after reading but before writing; with a null list
                        // the next call throws and Init returns false with the origin already gone
                        File.Delete(originJsonFile);
                    }

                    HandleJsonInit(allMessages);

                    // the default language comes from the list in memory; if no entry has code 0,
                    // the old default dictionary is kept
                    LoadDefaultLanguage(allMessages);
                }

                if (!string.IsNullOrEmpty(originCurrenciesFile))
                {
                    if (File.Exists(originCurrenciesFile))
                    {
                        var destCurrenciesFile = Path.Combine(_destinationJsonPath, CURRENCIES_FILE_NAME);
                        // true overwrites a Currencies.json from an earlier Init
                        File.Copy(originCurrenciesFile, destCurrenciesFile, true);

                        if (deleteOriginFiles)
                        {
                            File.Delete(originCurrenciesFile);
                        }
                    }
                }

                retVal = true;
            }
            catch
            {
                // do nothing 
            }

            return retVal;
        }

        /// <summary>
        /// initializes the translator object using normal unzipped files
        /// </summary>
        /// <param name="destinationJsonPath">destination path to store the json files</param>
        /// <returns>True if success</returns>
        public bool Init(string destinationJsonPath)
        {
            bool retVal = false;
            _destinationJsonPath = destinationJsonPath;

            try{
                // LoadSingleJsonFile returns null instead of throwing, so this Init returns true
                // even without Language_00.json, leaving _defaultMessages null
                LoadDefaultLanguageFromFile();

                retVal = true;
            }
            catch
            {
                // do nothing 
            }

            return retVal;
        }

        /// <summary>
        /// inits the custom messages
        /// </summary>
        /// <param name="messages">messages in {"eMsgProg.1" : "value"} format</param>
        public void InitCustomMessages(Dictionary<string, string> messages)
        {
            try
            {
                // null keeps the custom messages already set; any other value replaces them all
                if (messages != null)
                {
                    // init dictionary
                    _customMessages = new Dictionary<string, string>();

                    //handle new ext keys
                    foreach (var message in messages)
                    {
                        string codeKey = string.Empty;
                        string value = string.Empty;

                        // split
                        string[] cset = message.Key.Split('.');

                        // typeof eMsg
                        string enumName = cset[0];

                        // eMsg value
                        string eMsg = cset[1];

                        // prefixes must match GetMessageKey, or Translate never finds these keys
                        if (enumName == "eMsgProg")
                        {
                            codeKey = "Prog." + eMsg;
                        }
                        else if (enumName == "eMsgUsr")
                        {
                            codeKey = "Usr." + eMsg;
                        }
                        else if (enumName == "eMsgSta")
                        {
                            codeKey = "Sta." + eMsg;
                        }
                        else if (enumName == "eMsgOFF")
                        {
                            codeKey = "OFF." + eMsg;
                        }
                        else if (enumName == "eMsgLAVSAN")
                        {
                            codeKey = "LAVSAN." + eMsg;
                        }
                        else if (enumName == "eMsgDescaling")
                        {
                            codeKey = "Descaling." + eMsg;
                        }
                        else if (enumName == "eMsgDescalingBtn")
                        {
                            codeKey = "DescalingBtn." + eMsg;
                        }
                        else if (enumName == "eMsgExt")
                        {
                            codeKey = "Ext." + eMsg;
                        }
                        else if (enumName == "eMsgAudit")
                        {
                            codeKey = "Audit." + eMsg;
                        }

                        // ignore these keys
                        if ((codeKey != "Usr.Credit") && (codeKey != "Usr.Price") && (codeKey != CURRENCY_KEY))
                        {
                            value = message.Value;

                            // add translation to list
                            if (_customMessages != null)
                            {
                                // indexer instead of Add: a repeated key keeps its last value
                                _customMessages[codeKey] = value;                                
                            }
                        }
                    }
                }
            }
            catch
            {
                // do nothing 
            }
        }

        /// <summary>
        /// updates an existing json file or overwrites it according to its existence
        /// </summary>
        /// <param name="jsonFile">the new json file</param>
        /// <returns>True if success</returns>
        public bool UpdateJson(string jsonFile)
        {
            bool isSuccess = false;

            // the file kind is found by content: an object with key "978" is the currencies file,
            // an object with lang_code is one language; anything not read as an object is tried as
            // a list of languages
            var messages = LoadSingleJsonFile(jsonFile);

            // is currencies file
            if (messages != null)
            {
                if (messages.ContainsKey(DEFAULT_CURRENCY_CODE))
                {
                    // empty first argument skips the language part, so only the currencies file is
                    // copied
                    isSuccess = Init(string.Empty, jsonFile, _destinationJsonPath, false);
                }
                // is single json language file
                else if (messages.ContainsKey(LANG_CODE_KEY))
                {
                    var langCode = messages[LANG_CODE_KEY];
                    var newMessages = new List<Dictionary<string, string>>();
                    newMessages.Add(messages);

                    if (OverwriteExistingJson(newMessages))
                    {
                        isSuccess = true;

                        // reload the current language messages
                        if (Convert.ToInt16(langCode) == _currentLangCode)
                        {
                            var file = Path.Combine(_destinationJsonPath, GetLangFileName(langCode));
                            _currentMessages = LoadSingleJsonFile(file);

                            isSuccess = (_currentMessages != null);
                        }
                    }
                }

                return isSuccess;
            }

            var allMessages = LoadAllLangJson(jsonFile);

            if (allMessages != null)
            {
                // only the first entry of the list is checked, so the list must hold at least one
                var messageArray = allMessages[0];

                if (messageArray.ContainsKey(LANG_CODE_KEY))
                {
                    // Init writes or merges the files and may replace _defaultMessages; with no
                    // language set yet (_currentLangCode -1) the file asked is
                    // "Language_0-1.json", not found, and the result is false
                    if (Init(jsonFile, string.Empty, _destinationJsonPath, false))
                    {
                        var file = Path.Combine(_destinationJsonPath, GetLangFileName(_currentLangCode.ToString()));
                        _currentMessages = LoadSingleJsonFile(file);

                        if (_currentMessages != null)
                        {
                            isSuccess = true;
                        }
                    }

                    return isSuccess;
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// deletes custom messages and reverts back to normal translations
        /// </summary>
        public void DeleteCustomMessages()
        {
            if ((_customMessages != null) && (_customMessages.Count > 0))
            {
                // afterwards Translate reads current, then default messages
                _customMessages.Clear();
            }
        }

        /// <summary>
        /// returns the value of the passed message
        /// </summary>
        /// <typeparam name="T">the eMsg name</typeparam>
        /// <param name="message">the message enum</param>
        /// <returns>the translated string</returns>
        public string Translate<T>(T message)
        {
            // build key
            var key = GetMessageKey(message);

            // lookup order custom, current, default; a key found nowhere is returned as is, e.g.
            // "Usr.Credit"
            string value = key;

            // try to get translation from custom
            if ((_customMessages != null) && _customMessages.ContainsKey(key))
            {
                value = _customMessages[key];
            }
            // try to get translation from current
            else if ((_currentMessages != null) && _currentMessages.ContainsKey(key))
            {
                value = _currentMessages[key];
            }
            // try to get translation from default
            else if ((_defaultMessages != null) && _defaultMessages.ContainsKey(key))
            {
                value = _defaultMessages[key];
            }

            return value;
        }

        /// <summary>
        /// a convenience method to set the current language
        /// </summary>
        /// <param name="targetLangCode">the language code e.g. 17</param>
        /// <returns>whether the language was switched sucessfully</returns>
        public bool SetLanguage(int targetLangCode)
        {
            bool retVal = false;

            try
            {
                // asking for the current code again loads nothing; the result only reports whether
                // current messages are non-empty
                if (targetLangCode != _currentLangCode)
                {
                    // if _defaultMessages haven't been loaded yet, do so
                    if (_defaultMessages == null)
                    {
                        // defaults are needed below as fallback for language 0 and for a missing
                        // language file
                        LoadDefaultLanguageFromFile();
                    }

                    // if targetLangCode is default language set it
                    if (targetLangCode == DEFAULT_LANG)
                    {
                        _currentMessages = new Dictionary<string, string>();
                        // for language 0 current and default are the same dictionary object, so a
                        // change through one (as SetCurrency makes) shows in both
                        _currentMessages = _defaultMessages;

                        _currentLangCode = DEFAULT_LANG;
                    }
                    else
                    {
                        var langFile = Path.Combine(_destinationJsonPath, GetLangFileName(targetLangCode.ToString()));
                        _currentMessages = LoadSingleJsonFile(langFile);

                        if (_currentMessages != null)
                        {
                            _currentLangCode = targetLangCode;
                        }
                        else
                        {
                            // a missing or unreadable file falls back to language 0, and
                            // GetCurrentLanguageCode then returns 0, not the code asked
                            _currentMessages = new Dictionary<string, string>();
                            _currentMessages = _defaultMessages;

                            _currentLangCode = DEFAULT_LANG;
                        }
                    }
                }

                // also false when the fallback defaults are null or empty
                if ((_currentMessages != null) && (_currentMessages.Count > 0))
                {
                    retVal = true;
                }

                return retVal;
            }
            catch
            {
                // do nothing 
            }

            return retVal;
        }

        /// <summary>
        /// a convenience method to return available languages
        /// </summary>
        /// <returns>a list of available languages</returns>
        public List<ComboItem> GetAvailableLanguages()
        {
            try
            {
                List<ComboItem> retVal = new List<ComboItem>();
                // throws when lang_indexes.txt is missing; the catch then returns null, not an
                // empty list
                var reading = ReadIndexFile();

                foreach (var item in reading)
                {
                    // pattern: 00|eng|english
                    var file = item.Split('|');

                    ComboItem languageItem = new ComboItem();

                    // "00|eng|english" gives Value 0 and Text "eng/english"; a line with fewer
                    // than three fields makes the whole method return null
                    languageItem.Value = Convert.ToInt16(file[0]);
                    languageItem.Text = string.Format("{0}/{1}", file[1], file[2]);

                    retVal.Add(languageItem);
                }

                return retVal;
            }
            catch
            {
                // do nothing 
            }

            return null;
        }

        /// <summary>
        /// a convenience method to set the current currency labels
        /// </summary>
        /// <param name="currencyCode">the new currency label code</param>
        /// <returns>whether the currency, plus its references on other messages, was switched successfully</returns>
        public bool SetCurrency(ushort currencyCode)
        {
            bool retVal = false;

            string oldCurrency = string.Empty;
            string newCurrency = string.Empty;

            try
            {
                // read old currency
                if (_currentMessages.ContainsKey(CURRENCY_KEY))
                {
                    oldCurrency = _currentMessages[CURRENCY_KEY];
                }
                else
                {
                    oldCurrency = _defaultMessages[CURRENCY_KEY];
                }

                // read new currency either from lang file or from currencies file
                if (currencyCode == 0)
                {
                    newCurrency = GetCurrencyLabelFromLanguage();
                }
                else
                {
                    newCurrency = GetCurrencyLabel(currencyCode);
                }

                // check if currency needs update
                if (newCurrency != oldCurrency)
                {
                    // loop on current messages
                    var messageKeys = new List<string>(_currentMessages.Keys);

                    for (int i = 0; i < messageKeys.Count; i++)
                    {
                        var key = messageKeys[i];
                        var message = _currentMessages[key];

                        // check if message contains old currency
                        if (message.Contains(oldCurrency))
                        {
                            // replace the message; watch out for currencies like "CHF " (note the space)
                            message = message.Replace(oldCurrency, newCurrency);

                            // update message
                            _currentMessages[key] = message;
                        }
                    }

                    // loop on default messages
                    var defaultMessagesKeys = new List<string>(_defaultMessages.Keys);

                    for (int i = 0; i < defaultMessagesKeys.Count; i++)
                    {
                        var key = defaultMessagesKeys[i];
                        var message = _defaultMessages[key];

                        // check if message contains old currency
                        if (message.Contains(oldCurrency))
                        {
                            // replace the message; watch out for currencies like "CHF " (note the space)
                            message = message.Replace(oldCurrency, newCurrency);

                            // update message
                            _defaultMessages[key] = message;
                        }
                    }
                }

                // true also when the currency was already the one asked
                retVal = true;
            }
            catch
            {
                // do nothing 
            }

            return retVal;
        }

        /// <summary>
        /// a convenience method to return available currencies
        /// </summary>
        /// <param name="defaultLabel">the string of the default currency item</param>
        /// <returns>a list of available currencies</returns>
        public List<ComboItem> GetAvailableCurrencies(string defaultLabel)
        {
            List<ComboItem> retValue = new List<ComboItem>();

            // add default all currency
            ComboItem defaultItem = new ComboItem();

            // Value 0 is what SetCurrency takes as the currency of the current language
            defaultItem.Value = 0;
            defaultItem.Text = defaultLabel;

            retValue.Add(defaultItem);

            try
            {
                var file = Path.Combine(_destinationJsonPath, CURRENCIES_FILE_NAME);
                var currencies = LoadSingleJsonFile(file);

                if (currencies != null)
                {
                    foreach (var currency in currencies)
                    {
                        // keys outside the Int16 range or not numeric give WRONG_INT and are
                        // skipped
                        var value = ParseInt(currency.Key);

                        if (value != WRONG_INT)
                        {
                            // "tab|name", e.g. key "978" with "EUR|€" gives Value 978 and Text
                            // "EUR (€)"; a value without "|" throws, and the catch keeps only the
                            // items added before it
                            var dataSet = currency.Value.Split('|');
                            string tab = dataSet[0];
                            string currencyName = dataSet[1];

                            if (currencyName != string.Empty)
                            {
                                tab += " (" + currencyName + ")";
                            }

                            ComboItem currencyItem = new ComboItem();

                            currencyItem.Value = value;
                            currencyItem.Text = tab;

                            retValue.Add(currencyItem);
                        }
                    }
                }
            }
            catch
            {
                // do nothing 
            }

            return retValue;
        }

        /// <summary>
        /// returns the current language code
        /// </summary>
        /// <returns>the current language code</returns>
        public int GetCurrentLanguageCode()
        {
            return _currentLangCode;
        }

        /// <summary>
        /// translates the text of the control (and of its children) when it is the name of a T message
        /// </summary>
        /// <typeparam name="T">the eMsg type</typeparam>
        /// <param name="control">the control to translate</param>
        public void TranslateThis<T>(System.Windows.Forms.Control control) where T : struct
        {
            T message;
            // Enum.TryParse also accepts numeric text, so a control showing "5" is replaced by the
            // message with value 5; children are visited at any depth
            if (Enum.TryParse<T>(control.Text, out message))
            {
                control.Text = Translate<T>(message);
            }

            foreach (System.Windows.Forms.Control child in control.Controls)
            {
                TranslateThis<T>(child);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// inits the normal translator module
        /// </summary>
        private void LoadDefaultLanguageFromFile()
        {
            // language 0 is read from "Language_00.json"
            string file = Path.Combine(_destinationJsonPath, GetLangFileName(DEFAULT_LANG.ToString()));
            _defaultMessages = LoadSingleJsonFile(file);
        }
        
        /// <summary>
        /// loads all languages json into a concatenated collection of all languages
        /// </summary>
        /// <param name="jsonFile">the json file to load</param>
        /// <returns>the collection of dictionaries of type [key, keyvalue]</returns>
        private List<Dictionary<string, string>> LoadAllLangJson(string jsonFile)
        {
            List<Dictionary<string, string>> allMessages = null;

            try
            {
                if (File.Exists(jsonFile))
                {
                    using (StreamReader r = new StreamReader(jsonFile))
                    {
                        string json = r.ReadToEnd();

                        // replaced by the deserialized list; a JSON null leaves allMessages null
                        allMessages = new List<Dictionary<string, string>>();

                        // read as is and convert to outer collection
                        allMessages = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(json);
                    }
                }
            }
            catch
            {
                // do nothing 
            }

            return allMessages;
        }

        /// <summary>
        /// inits the json files; deletes old files and writes new ones or inserts according to context
        /// </summary>
        private void HandleJsonInit(List<Dictionary<string, string>> allMessages)
        {
            // existing language files decide between merging into them and writing everything
            // anew, index file included
            var files = Directory.GetFiles(_destinationJsonPath, "Language*.json");

            // overwrite
            if (files.Length > 0)
            {
                OverwriteExistingJson(allMessages);
            }
            // write for 1st time
            else
            {
                WriteAllJson(allMessages);
            }            
        }
        
        /// <summary>
        /// loads the default translator
        /// </summary>
        /// <param name="allMessages">collection of all languages</param>
        /// <returns>True if success</returns>
        private bool LoadDefaultLanguage(List<Dictionary<string, string>> allMessages)
        {
            bool retVal = false;

            foreach (var messageList in allMessages)
            {
                // default lang code = 0
                if (Convert.ToInt16(messageList[LANG_CODE_KEY]) == DEFAULT_LANG)
                {
                    _defaultMessages = new Dictionary<string, string>();
                    _defaultMessages = messageList;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// builds the json key from supplied message object
        /// </summary>
        /// <typeparam name="T">the type name</typeparam>
        /// <param name="message">the base message</param>
        /// <returns>the json file key</returns>
        private string GetMessageKey<T>(T message)
        {
            string key = string.Empty;

            // compares only the simple type name, so an enum with one of these names in any
            // namespace matches; an unlisted type gives an empty key
            if (typeof(T).Name == "eMsgProg")
            {
                key = "Prog." + message.ToString();
            }
            else if (typeof(T).Name == "eMsgUsr")
            {
                key = "Usr." + message.ToString();
            }
            else if (typeof(T).Name == "eMsgSta")
            {
                key = "Sta." + message.ToString();
            }
            else if (typeof(T).Name == "eMsgOFF")
            {
                key = "OFF." + message.ToString();
            }
            else if (typeof(T).Name == "eMsgLAVSAN")
            {
                key = "LAVSAN." + message.ToString();
            }
            else if (typeof(T).Name == "eMsgDescaling")
            {
                key = "Descaling." + message.ToString();
            }
            else if (typeof(T).Name == "eMsgDescalingBtn")
            {
                key = "DescalingBtn." + message.ToString();
            }
            else if (typeof(T).Name == "eMsgExt")
            {
                key = "Ext." + message.ToString();
            }
            else if (typeof(T).Name == "eMsgAudit")
            {
                key = "Audit." + message.ToString();
            }

            return key;
        }

        /// <summary>
        /// returns the language file name according to lang code
        /// </summary>
        /// <param name="langCode">the language code</param>
        /// <returns>the file name for passed code</returns>
        private string GetLangFileName(string langCode)
        {
            string code = string.Empty;

            // codes below 10 get one "0" before the text given, e.g. "7" gives "Language_07.json"
            // but "07" gives "Language_007.json"; "-1" gives "Language_0-1.json"
            if (Convert.ToInt16(langCode) < 10)
            {
                code = string.Format("{0}{1}", 0, langCode);
            }
            else
            {
                code = langCode;
            }

            return string.Format("{0}_{1}.json", LANG_TOKEN, code);
        }

        /// <summary>
        /// writes all json files
        /// </summary>
        /// <param name="allMessages">collection of all languages</param>
        /// <returns>True if success</returns>
        private bool WriteAllJson(List<Dictionary<string, string>> allMessages)
        {
            List<string> indexContent = new List<string>();

            // loop
            foreach (var messageList in allMessages)
            {
                string langCode = messageList[LANG_CODE_KEY];
                string langName = messageList[LANG_NAME_KEY];
                string langNameExt = messageList[LANG_NAME_EXT_KEY];

                // reset command
                if (langCode == RESET_CODE)
                {
                    ResetLanguages();
                }
                // normal operating
                else
                {
                    var file = Path.Combine(_destinationJsonPath, GetLangFileName(langCode));
                    WriteSingleJsonFile(file, messageList);

                    // write index file content
                    string item = string.Format("{0}|{1}|{2}", langCode, langName, langNameExt);
                    // one index line per language written, in list order; the index is rewritten
                    // from this list only
                    indexContent.Add(item);
                }
            }

            // write the index content file
            WriteIndexFile(indexContent);

            return true;
        }

        /// <summary>
        /// overwrites existing json files if language files exist
        /// </summary>
        /// <param name="newMessages">collection of all languages</param>
        /// <returns>True if success</returns>
        private bool OverwriteExistingJson(List<Dictionary<string, string>> newMessages)
        {
            bool retVal = false;

            // read indexes file
            List<string> indexContent = ReadIndexFile();
            int initialCount = indexContent.Count;

            // loop
            foreach (var messageList in newMessages)
            {
                string langCode = messageList[LANG_CODE_KEY];
                string langName = messageList[LANG_NAME_KEY];
                string langNameExt = messageList[LANG_NAME_EXT_KEY];

                // reset command
                if (langCode == RESET_CODE)
                {
                    ResetLanguages();
                    indexContent.Clear();
                    // the index file was deleted by ResetLanguages, so the list restarts empty and
                    // any language added afterwards makes it be written again
                    initialCount = 0;
                }

                // normal operating
                else
                {
                    var file = Path.Combine(_destinationJsonPath, GetLangFileName(langCode));

                    // language file exist already, overwrite existing keys
                    if (File.Exists(file))
                    {
                        // load current lang json
                        var currentLoad = LoadSingleJsonFile(file);

                        // overwrite values for existing keys
                        foreach (var item in messageList)
                        {
                            // merge: keys from the new file are added or overwrite; keys only in
                            // the old file keep their value
                            currentLoad[item.Key] = item.Value;
                        }

                        // rewrite message list
                        WriteSingleJsonFile(file, currentLoad);

                        retVal = true;
                    }
                    // language file doesn't exist, create it
                    else
                    {
                        WriteSingleJsonFile(file, messageList);
                        retVal = true;
                    }

                    // check if index file contains this language already; if not add it                                            
                    var langIndex = string.Format("{0}|{1}|{2}", langCode, langName, langNameExt);                    

                    // the whole line is compared, so the same code with a different name adds a
                    // second line for that code
                    if (!indexContent.Contains(langIndex))
                    {
                        indexContent.Add(langIndex);
                    }
                }
            }

            // write the index file only if its count changed
            if (indexContent.Count != initialCount)
            {
                WriteIndexFile(indexContent);
            }

            // true if at least one language file was written; a list holding only the reset entry
            // returns false
            return retVal;
        }

        /// <summary>
        /// loads a single json file
        /// </summary>
        /// <param name="jsonFile">the json file to load</param>        
        /// <returns>the messages</returns>
        private Dictionary<string, string> LoadSingleJsonFile(string jsonFile)
        {
            Dictionary<string,string> messages = null;

            try
            {
                // null for a missing file, invalid JSON, a JSON null or values that are not
                // strings
                using (StreamReader r = new StreamReader(jsonFile))
                {
                    string json = r.ReadToEnd();
                    messages = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                }
            }
            catch
            {
                // do nothing 
            }

            return messages;
        }

        /// <summary>
        /// writes a single json file
        /// </summary>
        /// <param name="jsonFile">the json file to load</param>
        /// <param name="messages">the messages</param>        
        private void WriteSingleJsonFile(string jsonFile, Dictionary<string, string> messages)
        {
            string outputText = JsonConvert.SerializeObject(messages, Formatting.Indented);

            // File.CreateText truncates an existing file, so the dictionary replaces the whole
            // content
            using (StreamWriter writer = File.CreateText(jsonFile))
            {
                writer.Write(outputText);
            }
        }

        /// <summary>
        /// writes the file that contains lang codes with language names
        /// </summary>
        /// <param name="content">the content to write in the file</param>
        private void WriteIndexFile(List<string> content)
        {
            //pattern: 00|eng|english
            var file = Path.Combine(_destinationJsonPath, LANG_INDEX_FILE_NAME);

            using (StreamWriter writer = File.CreateText(file))
            {
                // write it
                foreach (var item in content)
                {
                    writer.WriteLine(item);
                }
            }
        }

        /// <summary>
        /// reads the file content that contains lang codes with language names
        /// </summary>      
        /// <returns>A list with read content from the file</returns>
        private List<string> ReadIndexFile()
        {
            var file = Path.Combine(_destinationJsonPath, LANG_INDEX_FILE_NAME);
            List<string> retList = new List<string>();

            //pattern: 00|eng|english
            using (FileStream fs = File.OpenRead(file))
            using (StreamReader sr = new StreamReader(fs, Encoding.UTF8, true, 128))
            {
                string fileContent;

                // while not at the end of the file, keep reading lines
                while ((fileContent = sr.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(fileContent))
                    {
                        retList.Add(fileContent);
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// a helper method that returns the currency label from the currencies file
        /// </summary>
        /// <param name="currencyCode">the currency code</param>
        /// <returns>the associated currency label</returns>
        private string GetCurrencyLabel(ushort currencyCode)
        {
            // "€" when Currencies.json is missing, empty or lacks the code
            string retVal = DEFAULT_CURRENCY;
            var file = Path.Combine(_destinationJsonPath, CURRENCIES_FILE_NAME);
            var currencies = LoadSingleJsonFile(file);

            if ((currencies != null) && (currencies.Count > 0))
            {
                if (currencies.ContainsKey(currencyCode.ToString()))
                {
                    // tab|label; use label unless it's empty
                    var label = currencies[currencyCode.ToString()].Split('|');

                    if (!string.IsNullOrEmpty(label[1]))
                    {
                        retVal = label[1];
                    }
                    else
                    {
                        retVal = label[0];
                    }
                }
            }

            return retVal;
        }


        /// <summary>
        /// a helper method that returns the currency label from the current language file
        /// </summary>
        /// <returns>the associated currency label</returns>
        private string GetCurrencyLabelFromLanguage()
        {
            string retVal = DEFAULT_CURRENCY;
            // read from disk, not from _currentMessages, because the dictionary in memory already
            // holds the replaced currency; a missing file makes ContainsKey throw
            var currentLangFile = Path.Combine(_destinationJsonPath, GetLangFileName(_currentLangCode.ToString()));

            Dictionary<string, string> currentLang = LoadSingleJsonFile(currentLangFile);

            if (currentLang.ContainsKey(CURRENCY_KEY))
            {
                retVal = currentLang[CURRENCY_KEY];
            }

            return retVal;
        }

        /// <summary>
        /// reset method that deletes all json and index files in the destination json path
        /// </summary>
        private void ResetLanguages()
        {
            // every .json and .txt in the folder is deleted, not only language files
            var files = Directory.GetFiles(_destinationJsonPath, "*.json");

            if (files != null)
            {
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }

            var indexFiles = Directory.GetFiles(_destinationJsonPath, "*.txt");

            if (indexFiles != null)
            {
                foreach (var file in indexFiles)
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// a helper method to parse string into int safely
        /// </summary>
        /// <param name="value">the string value to parse</param>
        /// <returns>the translated int if success, WRONG_INT otherwise</returns>
        private int ParseInt(string value)
        {
            int retVal = WRONG_INT;

            try
            {
                // Int16 range only, e.g. "40000" gives WRONG_INT
                retVal = Convert.ToInt16(value);
            }
            catch
            {
                // do nothing 
            }

            return retVal;
        }

        #endregion
    }
}
