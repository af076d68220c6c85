/*
 * Reads and writes key/value settings held as "add" elements under the appSettings section of an
 * XML configuration file. Load parses the file, or an empty configuration skeleton when the file
 * does not exist, and stores the document, the section node and a namespace manager; every lookup
 * and write then goes through those fields, so Load must succeed first. FindNode is the single
 * lookup used by the string getters, by SetValue and by RemoveKey. The typed getters fall back to
 * defaults when a value is missing or does not parse. SetValue and RemoveKey catch exceptions into
 * LastError and save after each change when AutoSave is on.
 */
using System;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Web;
using System.Collections;

namespace SimpleControls
{
    public class SimpleAppSettings
    {
        /// <summary>
        /// Selects how Load(ConfigTypes) builds the path: the application's .exe.config or the
        /// site's web.config.
        /// </summary>
        public enum ConfigTypes
        {
            AppConfig,
            WebConfig
        }
        public class Consts
        {
            public const string XmlConfiguration = "configuration";
            public const string XmlSection = "appSettings";
            /// <summary>
            /// Used by Load when the file is missing, so the instance starts with an empty
            /// appSettings section and the first Save creates the file.
            /// </summary>
            public static string XmlEmptyDocument
            {
                get
                {
                    return string.Format(
                        "<?xml version=\"1.0\" encoding=\"utf-8\" ?><{0}><{1}></{1}></{0}>",
                        XmlConfiguration, XmlSection);
                }
            }
        }


        protected string _fileName = string.Empty;
        protected bool _autoSave;


        /// <summary>
        /// _xmlRoot is the appSettings element that all add elements are read from and appended to;
        /// _nsmgr is only set when the root element has a namespace, and null means unprefixed
        /// XPath is used.
        /// </summary>
        protected XmlDocument _xmlDoc;
        protected XmlNode _xmlRoot;
        protected XmlNamespaceManager _nsmgr;
        protected string _lastError;

        /// <summary>
        /// Leaves the document and section unset; call Load before any getter, setter or Save,
        /// since those use the fields Load fills.
        /// </summary>
        public SimpleAppSettings()
        {
        }

        public SimpleAppSettings(string fileName)
        {
            Load(fileName);
        }

        public SimpleAppSettings(ConfigTypes configType)
        {
            Load(configType);
        }
        public string FileName { get { return _fileName; } }
        public bool AutoSave { get { return _autoSave; } set { _autoSave = value; } }

        public string LastError { get { return _lastError; } }
        /// <summary>
        /// True once Load has located the appSettings section.
        /// </summary>
        public bool IsValid { get { return _xmlRoot != null; } }

        /// <summary>
        /// Scans only the direct "add" children of the section and returns the first whose key
        /// attribute matches exactly, so with duplicate keys the first wins; a null key matches
        /// key="". Returns null when nothing matches.
        /// </summary>
        protected XmlElement FindNode(string key)
        {
            string searchKey = key ?? string.Empty;
            XmlNodeList nodes;
            // In a namespaced file a bare "add" would not match the namespaced elements, so the
            // "x" prefix bound in Load is used.
            if (_nsmgr == null)
                nodes = _xmlRoot.SelectNodes("add");
            else
                nodes = _xmlRoot.SelectNodes("x:add", _nsmgr);

            foreach (XmlNode node in nodes)
            {
                XmlElement xe = node as XmlElement;
                if (xe != null && xe.HasAttribute("key") && xe.GetAttribute("key") == searchKey)
                    return xe;
            }

            return null;
        }
        /// <summary>
        /// A null value removes the key instead of storing it; otherwise the existing element is
        /// updated or a new one is appended at the end of the section.
        /// </summary>
        public bool SetValue(string key, string value)
        {
            try
            {
                if (value == null)
                    return RemoveKey(key);

                XmlElement elmt = FindNode(key);
                if (elmt != null)
                {
                    elmt.SetAttribute("value", value);
                }
                else
                {
                    XmlElement newElmt;
                    if (_nsmgr == null)
                        newElmt = _xmlDoc.CreateElement("add");
                    else
                        newElmt = _xmlDoc.CreateElement("add", _xmlDoc.DocumentElement.NamespaceURI);
                    newElmt.SetAttribute("key", key);
                    newElmt.SetAttribute("value", value);
                    _xmlRoot.AppendChild(newElmt);
                }

                if (_autoSave)
                    Save();

                return true;
            }
            catch (Exception ex)
            {
                _lastError = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Returns null only when the key is missing; an add element without a value attribute
        /// yields an empty string.
        /// </summary>
        public string GetValue(string key)
        {
            XmlElement elmt = FindNode(key);
            string value = null;
            if (elmt != null)
                value = elmt.GetAttribute("value");

            return value;
        }

        /// <summary>
        /// Reads numbered keys starting at 1 until the first gap: for key "Srv" with Srv1 and Srv2
        /// present and Srv3 missing, it returns two values and ignores Srv4. Returns an empty
        /// array, not null, when Srv1 is missing.
        /// </summary>
        public string[] GetValues(string key)
        {
            string[] value = null;
            ArrayList list = new ArrayList();
            int i = 1; 
            while(true)
            {
                string val = GetValue(string.Format("{0}{1}", key, i));
                if (val == null)
                    break;
                else
                    list.Add(val);
                
                i++;
            }

            value = new string[list.Count];
            for(int j = 0; j < value.Length; j++)
                value[j] = list[j] as string;
            
            return value;
        }

        public string[] GetStringList(string key)
        {
            return GetValues(key);
        }

        public string GetString(string key)
        {
            return GetValue(key);
        }

        /// <summary>
        /// Metoda zwraca wielkości będące rozdzielone wartością: ';'.
        /// Puste elementy są pomijane.
        /// </summary>
        public string[] GetStrings(string key)
        {
            return GetStrings(key, ';');
        }

        /// <summary>
        /// Metoda zwraca wielkości będące rozdzielone podanym znakiem.
        /// Puste elementy są pomijane.
        /// </summary>
        public string[] GetStrings(string key, char sepChar)
        {
            // Returns null when the key is missing.
            string value = GetValue(key);
            if (value == null)
                return null;
            
            string[] values = value.Split(sepChar);
            if (values == null)
                return null;

            // Items that are empty or only whitespace are dropped, but kept items are not trimmed:
            // "a; ;b;;" gives {"a","b"} and "a; b" gives {"a"," b"}.
            ArrayList list = new ArrayList();
            foreach (string itm in values)
                if (!string.IsNullOrEmpty(itm) && !string.IsNullOrEmpty(itm.Trim()))
                    list.Add(itm);
                    
            string[] strs = null;
            // When every item is blank the result stays null rather than an empty array.
            if(list.Count > 0)
                strs = new string[list.Count];

            if (strs != null)
                for (int j = 0; j < strs.Length; j++)
                    strs[j] = list[j] as string;

            
            return strs;
        }

        public bool GetBool(string key)
        {
            return GetBool(key, false);
        }
        /// <summary>
        /// bool.TryParse accepts "true"/"false" in any letter case; a missing key (null) or any
        /// other text returns defaultValue.
        /// </summary>
        public bool GetBool(string key, bool defaultValue)
        {
            string value = GetValue(key);
            bool retValue;
            if (bool.TryParse(value, out retValue))
                return retValue;
            else
                return defaultValue;
        }

        public int GetInt(string key)
        {
            return GetInt(key, 0);
        }
        /// <summary>
        /// A missing key or text that is not a whole number, such as "12a", returns defaultValue.
        /// </summary>
        public int GetInt(string key, int defaultValue)
        {
            string value = GetValue(key);
            int retValue;
            if (int.TryParse(value, out retValue))
                return retValue;
            else
                return defaultValue;
        }

        public double GetDouble(string key)
        {
            return GetDouble(key, 0.0);
        }
        /// <summary>
        /// double.TryParse uses the current culture, so the decimal separator the stored text needs
        /// depends on the running thread's culture.
        /// </summary>
        public double GetDouble(string key, double defaultValue)
        {
            string value = GetValue(key);
            double retValue;
            if (double.TryParse(value, out retValue))
                return retValue;
            else
                return defaultValue;
        }
       

        /// <summary>
        /// Writes the whole document to the path recorded by Load; unlike SetValue, exceptions
        /// propagate to the caller.
        /// </summary>
        public void Save()
        {
            _xmlDoc.Save(_fileName);
        }
        /// <summary>
        /// A missing key counts as success and triggers no save.
        /// </summary>
        public bool RemoveKey(string key)
        {
            try
            {
                XmlElement elmt = FindNode(key);
                
                if (elmt == null)
                    return true;

                _xmlRoot.RemoveChild(elmt);

                if (_autoSave)
                    Save();

                return true;
            }
            catch (Exception ex)
            {
                _lastError = ex.Message;
                return false;
            }
        }

        public void Load(ConfigTypes configType)
        {
            string fn = string.Empty;
            // Builds BaseDirectory plus "<entry assembly name>.exe.config", e.g. "Tool.exe.config"
            // for an entry assembly named Tool.
            if (configType == ConfigTypes.AppConfig)
                fn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, 
                    string.Format("{0}.exe.config", Assembly.GetEntryAssembly().GetName().Name));
            else
                fn = System.Web.HttpContext.Current.Server.MapPath("web.config");

            Load(fn);
        }
        public void Load(string fileName)
        {
            // The name is recorded before loading so Save writes to it even when the file does not
            // exist yet.
            _fileName = fileName;

            _xmlDoc = new XmlDocument();
            // With no resolver, external resources referenced by the document are not fetched
            // while loading.
            _xmlDoc.XmlResolver = null;

            if (File.Exists(_fileName))
                _xmlDoc.Load(_fileName);
            else
                _xmlDoc.LoadXml(Consts.XmlEmptyDocument);

            // Only a namespaced root gets a manager, binding its namespace to the "x" prefix used
            // by every XPath query here.
            if (!string.IsNullOrEmpty(_xmlDoc.DocumentElement.NamespaceURI))
            {
                _nsmgr = new XmlNamespaceManager(_xmlDoc.NameTable);
                _nsmgr.AddNamespace("x", _xmlDoc.DocumentElement.NamespaceURI);
            }

            // "//" takes the first appSettings element at any depth in the document.
            if (_nsmgr == null)
                _xmlRoot = _xmlDoc.SelectSingleNode(string.Format("//{0}", Consts.XmlSection));
            else
                _xmlRoot = _xmlDoc.SelectSingleNode(string.Format("//x:{0}", Consts.XmlSection), _nsmgr);

            // A file that parses but has no appSettings section cannot be used, so Load fails here
            // rather than later in FindNode.
            if (_xmlRoot == null)
                throw new InvalidOperationException("appSettings section not found");
        }
    }    
}
