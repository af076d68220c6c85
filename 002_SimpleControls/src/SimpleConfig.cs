using System;
using System.IO;
using System.Xml;

namespace SimpleControls
{
	/// <summary>
	/// Layout: &lt;configuration&gt;&lt;section name="s"&gt;&lt;key
	/// name="k"&gt;value&lt;/key&gt;&lt;/section&gt;&lt;/configuration&gt;. Changes stay in memory
	/// until Save, or until each SetValue when AutoSave is on.
	/// </summary>
	public class SimpleConfig
	{
    public class Consts
    {
      public const string XmlConfiguration = "configuration";
      public const string XmlSection = "section";
      public const string XmlKey = "key";
      public const string XmlAttributeName = "name";

      public const string XmlDefaultSection = "default";

      public static string XmlEmptyDocument
      {
        get
        {
          return
            String.Format("<?xml version=\"1.0\" encoding=\"utf-8\" ?><{0}></{0}>",
            XmlConfiguration);
        }
      }
    }

    protected string _configFile;

    protected XmlDocument _xmlDoc;
    protected XmlElement _xmlRoot;

    /// <summary>
    /// Holds the message of the last caught exception. It is never cleared by a later success.
    /// </summary>
    protected string _lastError = null;

    public string LastError
    {
      get
      {
        return _lastError;
      }
    }

    /// <summary>
    /// Determines whether or not to Save() after every SetValue().
    /// </summary>
    protected bool _autoSave = false;
    public bool AutoSave
    {
      get
      {
        return _autoSave;
      }
      set
      {
        _autoSave = value;
      }
    }

    /// <summary>
    /// Until Load is called, IsValid is false: GetValue returns null and SetValue returns false.
    /// </summary>
    public SimpleConfig()
    {
    }

    /// <summary>
    /// Initializes this instance using the specified config file. 
    /// An empty configuration is used if the file is not found.
    /// </summary>
    /// <param name="configFile">Path of the config file.</param>
    public SimpleConfig(string configFile)
    {
      Load(configFile);
    }

    /// <summary>
    /// Opens the specified file, and loads a config file [XML].
    /// </summary>
    /// <param name="configFile">Path of the config file.</param>
    public void Load(string configFile)
    {
      _configFile	= configFile;
      _xmlDoc	= new XmlDocument();
      // External DTDs and entities are not fetched while loading.
      _xmlDoc.XmlResolver = null;
      
      // A missing file starts as an empty configuration. The file is only created by Save.
      if(File.Exists(configFile))
      {
        _xmlDoc.Load(_configFile);
      }
      else
      {
        _xmlDoc.LoadXml(Consts.XmlEmptyDocument);
      }
      _xmlRoot	= _xmlDoc.DocumentElement;
    }

    /// <summary>
    /// Saves the config file.
    /// </summary>
    public void Save()
    {
      _xmlDoc.Save(_configFile);
    }

    /// <summary>
    /// Determines if this config file instance is valid for operations.
    /// </summary>
    public bool IsValid
    {
      get { return _xmlRoot != null; }
    }

    /// <summary>
    /// Finds the node of a section, or of a key within a section
    /// when a key name is given.
    /// </summary>
    /// <param name="section">The section name.</param>
    /// <param name="key">The key name, or null for the section itself.</param>
    XmlNode FindNode(string section, string key)
    {
      if(!IsValid)
      {
        return null;
      }
      try
      {
        XmlNode node;
        // A null key selects the section element itself.
        if(key == null)
        {
          node = 
            _xmlRoot.SelectSingleNode(GetSectionPath(section));
        }
        else
        {
          node =
            _xmlRoot.SelectSingleNode(
            GetSectionPath(section) + "/" + GetKeyPath(key));
        }
        // SelectSingleNode returns only the first match if names are duplicated.
        return node;
      }
      catch (Exception e)
      {
        _lastError = e.Message;
        return null;
      }
    }


    /// <summary>
    /// Gets a value from the default section of the config file.
    /// </summary>
    public string GetValue(string key)
    {
      return GetValue(Consts.XmlDefaultSection, key);
    }

    /// <summary>
    /// Gets a value from the config file.
    /// </summary>
    public string GetValue(string section, string key)
    {
      if(!IsValid)
      {
        return null;
      }
      try
      {
        XmlNode node = FindNode(section, key);
        if(node == null)
        {
          return null;
        }
        else
        {
          return node.InnerText;
        }
      }
      catch (Exception e)
      {
        _lastError = e.Message;
        return null;
      }
      
    }

    /// <summary>
    /// Sets a value in the default section of the config file. Creates the value if not found.
    /// </summary>
    public bool SetValue(string key, string val)
    {
      return SetValue(Consts.XmlDefaultSection, key, val);
    }

    /// <summary>
    /// Sets a value in the config file. Creates the value if not found,
    /// removes it if the value is null.
    /// </summary>
    public bool SetValue(string section, string key, string val)
    {
      if(!IsValid)
      {
        return false;
      }

      try
      {
        // Removal returns before the AutoSave step, so it is written only by an explicit Save. It
        // returns false when the key does not exist.
        if(val == null)
        {
          return RemoveNode(section, key);
        }

        XmlNode node = FindNode(section, key);
        if(node == null)
        {
          if(!CreateNode(section, key, val))
          {
            return false;
          }
        }
        else
        {
          node.InnerText = val;
        }

        if(_autoSave)
        {
          Save();
        }
        return true;
      }
      catch (Exception e)
      {
        _lastError = e.Message;
        return false;
      }
    }

    string GetSectionPath(string section)
    {
      return 
        String.Format("{0}[@{1}={2}]",
        Consts.XmlSection, Consts.XmlAttributeName, XPathLiteral(section));
    }

    string GetKeyPath(string key)
    {
      return 
        String.Format("{0}[@{1}={2}]",
        Consts.XmlKey, Consts.XmlAttributeName, XPathLiteral(key));
    }

    /// <summary>
    /// XPath 1.0 string literals have no escape character. Double quotes are used unless the value
    /// contains one, then single quotes. If it contains both, concat is used, e.g. a"b'c gives
    /// concat("a", '"', "b'c").
    /// </summary>
    string XPathLiteral(string value)
    {
      if(value == null)
      {
        // A null name matches only elements whose name attribute is empty.
        return "\"\"";
      }
      if(value.IndexOf('"') < 0)
      {
        return "\"" + value + "\"";
      }
      if(value.IndexOf('\'') < 0)
      {
        return "'" + value + "'";
      }
      return "concat(\"" + value.Replace("\"", "\", '\"', \"") + "\")";
    }

    /// <summary>
    /// Creates an XML node.
    /// </summary>
    bool CreateNode(string section, string key, string val)
    {
      // Never creates a duplicate key. It returns false when the key already exists.
      XmlNode n = FindNode(section, key);
      if(n != null)
      {
        return false;
      }

      // A missing section is created when its first key is added, and appended after existing
      // sections.
      n = FindNode(section, null);
      if(n == null)
      {
        // create section
        n = _xmlDoc.CreateNode(XmlNodeType.Element, Consts.XmlSection, null);

        XmlAttribute nameAttrib = _xmlDoc.CreateAttribute(Consts.XmlAttributeName);
        nameAttrib.Value = section;
        n.Attributes.Append(nameAttrib);
        
        _xmlRoot.AppendChild(n);
      }
      
      // add key
      XmlNode keyNode = _xmlDoc.CreateNode(XmlNodeType.Element, Consts.XmlKey, null);

      XmlAttribute keyAttrib = _xmlDoc.CreateAttribute(Consts.XmlAttributeName);
      keyAttrib.Value = key;
      keyNode.Attributes.Append(keyAttrib);

      keyNode.InnerText = val;

      n.AppendChild(keyNode);

      return true;
    }

    /// <summary>
    /// Removes an XML node.
    /// </summary>
    bool RemoveNode(string section, string key)
    {
      XmlNode node = FindNode(section, key);
      if(node == null)
      {
        return false;
      }

      // Clears the node's attributes and children before detaching it.
      node.RemoveAll();
      if(node.ParentNode != null)
      {
        node.ParentNode.RemoveChild(node);
      }
      return true;
    }


  }
}
