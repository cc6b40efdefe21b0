using System;
using System.Collections;
using System.Xml;
using Microsoft.Win32;

using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;

using Valmebex.Logger.XiLog;
using Valmebex.Logger.XiLog.HW;

using Valmebex.Logger.XiLog.HW.Properties;

namespace DalleRex.Logger.XiLog.DB
{
    /// <summary>
    /// This class holds the configuration data of the XiLog logger. When data is
    /// read from the XML document into this object, these settings should be
    /// stored into the database. When data is written to the xml document 
    /// these settings should come from the database.
    /// </summary>
    public class XiLogConfig: LoggerConfig
	{
		public XiLogConfig()
		{
		}
		/// <summary>
		/// Constructor which loads the config data The following call will
		/// work properly: 
		/// 
		///		XiLogConfig data = new XiLogConfig(db, pw) as XiLogConfig;
		/// 
		/// </summary>
		/// <param name="db">Database on which to open the file</param>
		/// <param name="pwPWObject">The PWObject to retrieve</param>
		public XiLogConfig(DataBase db, PWObject pwPWObject)
		{
			// Loads through the database, which fills this object's settings and so runs the
			// overridden XML and description hooks before this constructor returns.
			db.GetConfigData(pwPWObject, this);
		}

		public XiLogConfig(DataBase db)
		{
			m_Database = db;
		}
        public XiLogConfig(DataBase db, XiLogProperties props) : base(props.Name)
        {
            m_Database = db;
            m_LoggerProps = props;
        }

        #region Fields
        DataBase m_Database;
        XiLogProperties m_LoggerProps;
		string m_Filename ="";
		PWObject m_pw;
		bool	 m_Saving;
		bool	 m_DBSpecific;  // Database Specific Load/Save
		#endregion

        #region Properties

        public DataBase Database
		{
			get { return m_Database; }
		}
		public XiLogProperties LoggerProps
		{
			get 
			{
				if (m_LoggerProps == null)
				{
					m_LoggerProps = new XiLogProperties();
				}
				return m_LoggerProps; 
			}
		}
		#endregion

		#region Methods
        public XmlDocument CreateXmlDoc(XiLogProperties props)
        {
            // The properties must be assigned before Save, because Save and the XML section writer
            // both do nothing while m_LoggerProps is null.
            m_LoggerProps = props;
            Save();
            return base.CreateXmlDoc();
        }

		public bool IsDBSpecific
		{
			get { return m_DBSpecific; }
		}

		public bool IsSaving
		{
			get { return m_Saving; }
		}
		/// <summary>
		/// This static method, if given a logger name and database,
		/// will return true if the named logger exists in the database, false otherwise
		/// </summary>
		public static bool Exists(string loggerName, DataBase db)
		{
			object pw = db.Manager.FindObject(loggerName, 
				ObjectType.Logger, (PWObject)null, false);
			return (pw != null);
		}

        /// <summary>
        /// Converts the XML Document into XiLog Logger Properties
        /// </summary>
        /// <param name="doc">The XML Document to convert</param>
        /// <returns>The Logger Properties</returns>
        public static XiLogProperties Load(XmlDocument doc)
        {
            XiLogConfig cfg = new XiLogConfig();
            cfg.m_LoggerProps = new XiLogProperties();
            cfg.LoadXMLData(doc);
            cfg.LoadEx();
            return cfg.m_LoggerProps;
        }

        public static XiLogProperties Load(DataBase db, string fileName)
        {
            XiLogProperties ret = new XiLogProperties();
            Load(ret, db, fileName);
            return ret;
        }

		/// <summary>
		/// This method loads the site information into the XiLogProperties object
		/// if the sitename is available in the database.
		/// </summary>
		/// <param name="logger">XiLogProperties object to be loaded</param>
		/// <param name="db">Database to search for site definition</param>
		public static bool Load(XiLogProperties logger, DataBase db, string fileName)
		{
			XiLogConfig cfg = new XiLogConfig(db, logger);
			cfg.m_Filename = fileName;
			return cfg.Load();
		}

		public static bool Load(XiLogProperties logger, DataBase db, PWObject pw)
		{
			if (db == null)
			{
				throw new Exception(XiLogRes.GetResourceString("srNoDatabase"));
			}
			XiLogConfig cfg = new XiLogConfig(db, logger);
			cfg.m_pw = pw;
			return cfg.Load();
		}
		/// <summary>
		/// Merges Site info into the Props
		/// </summary>
		/// <param name="props"></param>
		public static void LoadDatabaseSpecific(XiLogProperties props, DataBase db)
		{
            // An empty name is never looked up; the properties are then left as they were.
            if (props.Name.Length > 0)
            {
                PWObject pw = db.FindObject(props.Name, ObjectType.Logger,
                                            (PWObject)null, false);

                if (pw != null)
                {
                    XiLogConfig cfg = new XiLogConfig(db, props);
                    // Setting this flag before GetConfigData keeps the XML and description hooks
                    // from overwriting the caller's properties, so only the phone number is merged
                    // in.
                    cfg.m_DBSpecific = true;
                    db.GetConfigData(pw, cfg);
                    // The config was read from the object above, so only the merge step runs here.
                    cfg.LoadEx();
                }
            }
		}

		public static void Save(XiLogProperties logger, DataBase db)
		{
			Save(logger, db, true);
		}

		/// <summary>
		/// This method saves the site definition found in 'logger' into the database
		/// specified by 'db'
		/// </summary>
		/// <param name="logger">Logger to save</param>
		/// <param name="db">Database that will receive the logger</param>
		public static void Save(XiLogProperties logger, 
			DataBase db, bool checkPhoneNumber)
		{
			if (db == null)
			{
				return;
			}
			XiLogConfig cfg = new XiLogConfig(db, logger);
			cfg.Save();
		}

		private void Save()
		{
			if (m_LoggerProps == null)
			{
				return;
			}
			// While this flag is set, SetLoggerDescription does not reload the logger type, and
			// channel configs copy their settings from the channel properties.
			m_Saving = true;
			try
			{
                // save PWObject specific items
				SiteName = LoggerProps.Name;
				SoftwareVersion = LoggerProps.SoftwareVersion.ToString();
				LoggerFamily = XILOG_LOGGER_FAMILY;
				Notes = LoggerProps.Notes;
				SerialNumber = LoggerProps.SerialNumber;
				LoggerDescription = LoggerProps.LoggerTypeName;
				PhoneNumber = LoggerProps.PhoneNumber;
				// Channels are built from the properties on every save, digital channels first and
				// then analogue ones.
				SaveChannels();
				AcceptChanges();
				if (Database != null)
				{
                    // save for the database
					Database.SetConfigData(this);
				}

				m_Saving = false;
			}
			finally
			{
				// The finally block clears the flag even when SetConfigData throws, so a failed
				// save cannot leave later loads acting as if a save were running.
				m_Saving = false;
			}
		}

		private void SaveChannels()
		{
			if (m_LoggerProps == null)
			{
				return;
			}
			XiLogChannelConfig chan;
			foreach (DigitalChannelProperties digital in LoggerProps.DigitalChannels)
			{
				chan = new XiLogChannelConfig(this, digital);
				Channels.Add(chan);
			}
			foreach (AnalogueChannelProperties analogue in LoggerProps.AnalogueChannels)
			{
				chan = new XiLogChannelConfig(this, analogue);
				Channels.Add(chan);
			}
		}

		private bool Load()
		{
			// A given object takes priority over the file name; with neither set, the lookup uses
			// an empty file name.
			if (m_pw != null)
			{
				Database.GetConfigData(m_pw, this);
			}
			else
			{
				Database.GetConfigData(m_Filename, this);
			}
			return LoadEx();
		}

		private bool LoadEx()
		{
			// The phone number is copied even for a database-specific load; when the load came
			// from an object, the object's own number replaces it below.
			LoggerProps.PhoneNumber = PhoneNumber;
			if (!m_DBSpecific)
			{
				LoggerProps.LoggerTypeName = LoggerDescription;
				if (m_pw != null)
				{
					LoggerProps.Name = m_pw.Name;
					LoggerProps.PhoneNumber = m_pw.PhoneNumber;
				}
				else
				{
					LoggerProps.Name = SiteName;
				}
				if (!string.IsNullOrEmpty(SoftwareVersion))
				{
					// The stored version is parsed with a fixed number format, so a decimal
					// separator written under one regional setting still reads back under another.
					LoggerProps.SoftwareVersion.Version = Double.Parse(SoftwareVersion, new LanguageConversion().NumberFormat);
				}
				LoggerProps.Notes = Notes;
				LoggerProps.SerialNumber = SerialNumber;
			}
			LoggerProps.ClearDirtyFlags();
			return true;
		}
		protected override void SetLoggerDescription(string description)
		{
			base.SetLoggerDescription (description);
			// Loading a type while saving or merging would replace the properties that are being
			// written or kept.
			if (!m_DBSpecific && !m_Saving)
			{
				LoggerProps.LoadType(description, false);
			}
		}
		#endregion
		#region XML
		protected override void SaveXMLLoggerConfigSection(XmlElement e)
		{
			if (m_LoggerProps == null)
			{
				return;
			}

			try
			{
				LoggerProps.SaveXml(e, XMLDocument);
			}
			catch (Exception ex)
			{
				throw new Exception (XiLogRes.GetResourceString("srDatabaseError")+ex.Message);
			}
		}
		protected override void LoadXMLLoggerConfigSection(XmlElement e)
		{
			try
			{
				base.LoadXMLLoggerConfigSection(e);
				// In database-specific mode the base section is still read, but the logger
				// properties keep their current values.
				if (!m_DBSpecific)
				{
					LoggerProps.LoadXml(e, XMLDocument);
				}
			}
			catch (Exception ex)
			{
				throw new Exception (XiLogRes.GetResourceString("srDatabaseError")+ex.Message);
			}
		}
		#endregion
		public override string GetCustomSectionName()
		{
			return "Properties";
		}
		public override Type GetChannelConfigType()
		{
			return typeof(XiLogChannelConfig);
		}
		public override object[] GetChannelArgs(XmlElement e)
		{
			ChannelProperties channel = null;
			// A channel element with no child nodes, or with no id matching a known channel, gets
			// only the logger config as argument, so its channel properties stay null.
			if (e.ChildNodes.Count > 0)
			{
				XmlNode id = e.GetAttributeNode("id");
				if (id != null)
				{
					string strID = id.Value;
					foreach (ChannelProperties chan in LoggerProps.Channels)
					{
						if (strID == chan.ID)
						{
							channel = chan;
							break;
						}
					}
				}
			}
			if (channel != null)
			{
				return new object[] {this, channel};
			}
			else
			{
				return new object[] {this};
			}
		}
		public override bool GetCustomLoggerInfo (string strMessage, ref ArrayList arData)
		{
			base.GetCustomLoggerInfo (strMessage, ref arData);
			switch (strMessage.ToLower())
			{
				case "getreportsitedetails":
					LoggerProps.GetValues(arData);
					break;
			}
			return true;
		}
		public static void SaveRegistyItem(string subKey, string itemName, 
			string item)
		{
			string itemKey = "SOFTWARE\\Valmebex\\XiLog Logger";
			if (subKey != null)
			{
				itemKey = itemKey + "\\" + subKey;
			}
			// The key is opened writable and created when it is missing; the opened key is not
			// closed afterwards.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(itemKey,true);
			if (key == null)
			{
				key = Registry.CurrentUser.CreateSubKey(itemKey);
			}
			if (key != null)
			{
				key.SetValue(itemName, item);
			}
		}
		public static string GetRegistyItem(string subKey, string itemName)
		{
			string item = null;
			try
			{
				string itemKey = "SOFTWARE\\Valmebex\\XiLog Logger";
				if (subKey != null)
				{
					itemKey = itemKey + "\\" + subKey;
				}
				RegistryKey key = Registry.CurrentUser.OpenSubKey(itemKey);
				if (key != null)
				{
					// Null is returned when the key or value is missing, when the value is not a
					// string, or when reading the registry throws.
					object value = key.GetValue(itemName, item);
					if (value != null)
					{
						item = value as string;
					}
				}
			}
			catch
			{
			}
			return item;
		}
		public static string XILOG_LOGGER_FAMILY = "XiLog";
	}
}
