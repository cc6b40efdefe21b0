using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Valmebex.Utilities;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Settings whose public value-type and string properties can be taken as a baseline, told
	/// apart from it and put back to it (a logger configuration and its channels).
	/// </summary>
	public abstract class TrackedSettings
	{
		private Dictionary<PropertyInfo, object> m_Accepted;

		/// <summary>Takes the settings as they are now as the baseline for GetModifiedProperties and RejectChanges.</summary>
		public void AcceptChanges()
		{
			m_Accepted = new Dictionary<PropertyInfo, object>();
			foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.CanRead && property.GetIndexParameters().Length == 0 && (property.PropertyType.IsValueType || property.PropertyType == typeof(string)))
					m_Accepted.Add(property, property.GetValue(this, null));
			}
		}

		/// <summary>Puts back the settings changed since AcceptChanges.</summary>
		public void RejectChanges()
		{
			foreach (PropertyInfo property in Modified())
			{
				if (property.CanWrite)
					property.SetValue(this, m_Accepted[property], null);
			}
		}

		/// <summary>The names of the settings changed since AcceptChanges.</summary>
		public string[] GetModifiedProperties()
		{
			return Modified().ConvertAll(delegate(PropertyInfo property) { return property.Name; }).ToArray();
		}

		private List<PropertyInfo> Modified()
		{
			List<PropertyInfo> modified = new List<PropertyInfo>();
			if (m_Accepted != null)
			{
				foreach (KeyValuePair<PropertyInfo, object> value in m_Accepted)
				{
					if (!object.Equals(value.Key.GetValue(this, null), value.Value))
						modified.Add(value.Key);
				}
			}
			return modified;
		}
	}

	/// <summary>
	/// The configuration of a site's logger, kept by the database as an XML document: the site's
	/// common details, one element per channel (with its logging functions and their events),
	/// and a section of the logger family's own. The logger parts subclass it and its channel,
	/// logging function and event classes, adding to the XML through the Load/Save overrides.
	/// </summary>
	public abstract class LoggerConfig : TrackedSettings
	{
		/// <summary>The version written with each configuration; loaders compare ConfigVersion with older ones.</summary>
		public const double CURRENT_CONFIG_VERSION = 1.05;

		private const string ROOT = "SiteConfig";
		private const string COMMON = "Common";
		private const string CHANNELS = "Channels";

		private string m_SiteName = "";
		private string m_ID = "";
		private string m_Notes = "";
		private string m_SerialNumber = "";
		private string m_PhoneNumber = "";
		private string m_LoggerDescription = "";
		private string m_LoggerFamily = "";
		/// <summary>
		/// Loaded with no family or channel kind of its own (the gap list beside a logger's
		/// configuration): writes back only its section, leaving the logger's details and channels.
		/// </summary>
		private bool m_SectionOnly;
		private string m_SiteID = "";
		private string m_VirtualSiteName = "";
		private string m_SoftwareVersion = "";
		private string m_HardwareVersion = "";
		private bool m_HasVirtualSite;
		private string m_FileName = "";
		private double m_ConfigVersion = CURRENT_CONFIG_VERSION;
		private ArrayList m_Channels = new ArrayList();
		private XmlDocument m_XMLDocument = new XmlDocument();

		protected LoggerConfig()
		{
		}

		protected LoggerConfig(string siteName)
		{
			m_SiteName = siteName ?? "";
		}

		#region Properties

		public string SiteName { get { return m_SiteName; } set { m_SiteName = value ?? ""; } }
		public string ID { get { return m_ID; } set { m_ID = value ?? ""; } }
		public string Notes { get { return m_Notes; } set { m_Notes = value ?? ""; } }
		public string SerialNumber { get { return m_SerialNumber; } set { m_SerialNumber = value ?? ""; } }
		public string PhoneNumber { get { return m_PhoneNumber; } set { m_PhoneNumber = value ?? ""; } }
		public string LoggerFamily { get { return m_LoggerFamily; } set { m_LoggerFamily = value ?? ""; } }
		public string SiteID { get { return m_SiteID; } set { m_SiteID = value ?? ""; } }
		public string SoftwareVersion { get { return m_SoftwareVersion; } set { m_SoftwareVersion = value ?? ""; } }
		public string HardwareVersion { get { return m_HardwareVersion; } set { m_HardwareVersion = value ?? ""; } }

		/// <summary>The logger type; setting it goes through SetLoggerDescription.</summary>
		public string LoggerDescription { get { return m_LoggerDescription; } set { SetLoggerDescription(value ?? ""); } }

		/// <summary>The second site the logger reports to (its channel B), or "".</summary>
		public string VirtualSiteName { get { return m_VirtualSiteName; } set { m_VirtualSiteName = value ?? ""; } }
		public bool HasVirtualSite { get { return m_HasVirtualSite; } set { m_HasVirtualSite = value; } }

		/// <summary>The ChannelConfig objects of the logger.</summary>
		public ArrayList Channels { get { return m_Channels; } }

		/// <summary>The file the database read this configuration from or wrote it to.</summary>
		public string FileName { get { return m_FileName; } set { m_FileName = value ?? ""; } }

		/// <summary>The version of the XML this configuration was loaded from.</summary>
		public double ConfigVersion { get { return m_ConfigVersion; } }

		/// <summary>The XML document being loaded or written; channel and section overrides create their elements from it.</summary>
		public XmlDocument XMLDocument { get { return m_XMLDocument; } }

		#endregion

		#region Overridables

		protected virtual void SetLoggerDescription(string description)
		{
			m_LoggerDescription = description;
		}

		/// <summary>The name of the logger family's own section: the family, or "Logger".</summary>
		public virtual string GetCustomSectionName()
		{
			return m_LoggerFamily.Length > 0 ? XmlConvert.EncodeLocalName(m_LoggerFamily) : "Logger";
		}

		public virtual Type GetChannelConfigType()
		{
			return typeof(ChannelConfig);
		}

		/// <summary>The arguments given to Init of the channel loaded from the element.</summary>
		public virtual object[] GetChannelArgs(XmlElement channelElement)
		{
			return new object[] { this };
		}

		protected virtual void SaveXMLLoggerConfigSection(XmlElement sectionElement)
		{
		}

		protected virtual void LoadXMLLoggerConfigSection(XmlElement sectionElement)
		{
		}

		/// <summary>Called with the section element once the whole document is written.</summary>
		protected virtual void SaveXMLLoggerConfigFinished(XmlElement sectionElement)
		{
		}

		/// <summary>Adds the logger's details asked for by the message (e.g. for reports); true if handled.</summary>
		public virtual bool GetCustomLoggerInfo(string message, ref ArrayList data)
		{
			return false;
		}

		#endregion

		#region XML

		/// <summary>
		/// Writes the configuration to a new XMLDocument and returns it. A configuration of a
		/// logger family writes the common details and channels; every one writes its section.
		/// </summary>
		public XmlDocument CreateXmlDoc()
		{
			m_XMLDocument = new XmlDocument();
			XmlElement root = (XmlElement)m_XMLDocument.AppendChild(m_XMLDocument.CreateElement(ROOT));
			root.SetAttribute("Version", CURRENT_CONFIG_VERSION.ToString(CultureInfo.InvariantCulture));
			if (m_LoggerFamily.Length > 0 && !m_SectionOnly)
			{
				XmlElement common = (XmlElement)root.AppendChild(m_XMLDocument.CreateElement(COMMON));
				common.SetAttribute("SiteName", m_SiteName);
				common.SetAttribute("ID", m_ID);
				common.SetAttribute("Notes", m_Notes);
				common.SetAttribute("SerialNumber", m_SerialNumber);
				common.SetAttribute("PhoneNumber", m_PhoneNumber);
				common.SetAttribute("LoggerDescription", m_LoggerDescription);
				common.SetAttribute("LoggerFamily", m_LoggerFamily);
				common.SetAttribute("SiteID", m_SiteID);
				common.SetAttribute("VirtualSiteName", m_VirtualSiteName);
				common.SetAttribute("HasVirtualSite", m_HasVirtualSite.ToString());
				common.SetAttribute("SoftwareVersion", m_SoftwareVersion);
				common.SetAttribute("HardwareVersion", m_HardwareVersion);
			}
			XmlElement section = (XmlElement)root.AppendChild(m_XMLDocument.CreateElement(GetCustomSectionName()));
			SaveXMLLoggerConfigSection(section);
			if (m_LoggerFamily.Length > 0 && !m_SectionOnly)
			{
				XmlElement channels = (XmlElement)root.AppendChild(m_XMLDocument.CreateElement(CHANNELS));
				foreach (ChannelConfig channel in m_Channels)
				{
					XmlElement element = (XmlElement)channels.AppendChild(m_XMLDocument.CreateElement("Channel"));
					if (!channel.SaveChannelXML(element))
						channels.RemoveChild(element);
					else
						channel.SaveLoggingFunctions(element);
				}
			}
			SaveXMLLoggerConfigFinished(section);
			return m_XMLDocument;
		}


		/// <summary>
		/// Loads the configuration from a document CreateXmlDoc wrote. False when the document
		/// has no section of this configuration's kind.
		/// </summary>
		public bool LoadXMLData(XmlDocument document)
		{
			m_XMLDocument = document;
			m_SectionOnly = m_LoggerFamily.Length == 0 && GetChannelConfigType() == typeof(ChannelConfig);
			XmlElement root = document.DocumentElement;
			if (root == null)
				return false;
			double version;
			m_ConfigVersion = double.TryParse(root.GetAttribute("Version"), NumberStyles.Float, CultureInfo.InvariantCulture, out version) ? version : CURRENT_CONFIG_VERSION;
			XmlElement common = root[COMMON];
			if (common != null)
			{
				m_SiteName = common.GetAttribute("SiteName");
				m_ID = common.GetAttribute("ID");
				m_Notes = common.GetAttribute("Notes");
				m_SerialNumber = common.GetAttribute("SerialNumber");
				m_PhoneNumber = common.GetAttribute("PhoneNumber");
				m_LoggerFamily = common.GetAttribute("LoggerFamily");
				m_SiteID = common.GetAttribute("SiteID");
				m_VirtualSiteName = common.GetAttribute("VirtualSiteName");
				m_HasVirtualSite = common.GetAttribute("HasVirtualSite") == bool.TrueString;
				m_SoftwareVersion = common.GetAttribute("SoftwareVersion");
				m_HardwareVersion = common.GetAttribute("HardwareVersion");
				SetLoggerDescription(common.GetAttribute("LoggerDescription"));
			}
			XmlElement section = root[GetCustomSectionName()];
			if (section == null)
				return false;
			LoadXMLLoggerConfigSection(section);
			m_Channels.Clear();
			if (root[CHANNELS] != null)
			{
				foreach (XmlElement element in root[CHANNELS].SelectNodes("Channel"))
				{
					ChannelConfig channel = (ChannelConfig)Activator.CreateInstance(GetChannelConfigType());
					channel.Init(GetChannelArgs(element));
					if (channel.LoadChannelXML(element))
					{
						channel.LoadLoggingFunctions(element);
						m_Channels.Add(channel);
					}
				}
			}
			return true;
		}

		/// <summary>True when the settings ask for sites to be saved to the remote database server.</summary>
		public static bool SaveRemote()
		{
			return new ConfigFile().GetBoolean("RemoteDatabase", "SaveRemote", false);
		}

		#endregion

		#region XML attribute helpers

		/// <summary>The attribute's text, or the default when the node has no such attribute.</summary>
		public static string GetXMLAttributeString(XmlNode node, string attribute, string defaultValue)
		{
			XmlAttribute found = node == null || node.Attributes == null ? null : node.Attributes[attribute];
			return found != null ? found.Value : defaultValue;
		}

		private static double GetNumber(XmlNode node, string attribute, string defaultValue)
		{
			string text = GetXMLAttributeString(node, attribute, defaultValue);
			double value;
			if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value) || double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out value))
				return value;
			return 0;
		}

		public static int GetXMLAttributeInt(XmlNode node, string attribute, string defaultValue)
		{
			return (int)GetNumber(node, attribute, defaultValue);
		}

		public static uint GetXMLAttributeUInt(XmlNode node, string attribute, string defaultValue)
		{
			return (uint)GetNumber(node, attribute, defaultValue);
		}

		public static ushort GetXMLAttributeUShort(XmlNode node, string attribute, string defaultValue)
		{
			return (ushort)GetNumber(node, attribute, defaultValue);
		}

		public static byte GetXMLAttributeByte(XmlNode node, string attribute, string defaultValue)
		{
			return (byte)GetNumber(node, attribute, defaultValue);
		}

		public static float GetXMLAttributeFloat(XmlNode node, string attribute, string defaultValue)
		{
			return (float)GetNumber(node, attribute, defaultValue);
		}

		public static float GetXMLAttributeSingle(XmlNode node, string attribute, string defaultValue)
		{
			return GetXMLAttributeFloat(node, attribute, defaultValue);
		}

		public static double GetXMLAttributeDouble(XmlNode node, string attribute, string defaultValue)
		{
			return GetNumber(node, attribute, defaultValue);
		}

		/// <summary>True for "true" (any case) or a non-zero number.</summary>
		public static bool GetXMLAttributeBoolean(XmlNode node, string attribute, string defaultValue)
		{
			string text = GetXMLAttributeString(node, attribute, defaultValue);
			bool value;
			return bool.TryParse(text, out value) ? value : GetNumber(node, attribute, defaultValue) != 0;
		}

		public static bool GetXMLAttributeBool(XmlNode node, string attribute, bool defaultValue)
		{
			return GetXMLAttributeBoolean(node, attribute, defaultValue.ToString());
		}

		#endregion
	}

	/// <summary>One channel of a logger configuration, with its logging functions.</summary>
	public class ChannelConfig : TrackedSettings
	{
		private LoggerConfig m_LoggerConfig;
		private string m_ID = "";
		private string m_Description = "";
		private string m_SensorName = "";
		private LoggingFunctionEnum m_LoggingFunction;
		private ArrayList m_LoggingFunctions = new ArrayList();

		public ChannelConfig()
		{
		}

		public ChannelConfig(LoggerConfig loggerConfig)
		{
			m_LoggerConfig = loggerConfig;
		}

		public LoggerConfig LoggerConfig { get { return m_LoggerConfig; } }
		public XmlDocument XMLDocument { get { return m_LoggerConfig.XMLDocument; } }
		public string ID { get { return m_ID; } set { m_ID = value ?? ""; } }
		public string Description { get { return m_Description; } set { m_Description = value ?? ""; } }
		public string SensorName { get { return m_SensorName; } set { m_SensorName = value ?? ""; } }
		public LoggingFunctionEnum LoggingFunction { get { return m_LoggingFunction; } set { m_LoggingFunction = value; } }

		/// <summary>The LoggingFunctionConfig objects of the channel.</summary>
		public ArrayList LoggingFunctions { get { return m_LoggingFunctions; } }

		/// <summary>Takes the channel's configuration from the arguments LoggerConfig.GetChannelArgs gave (the first is the configuration).</summary>
		public virtual void Init(object[] args)
		{
			if (args != null && args.Length > 0 && args[0] is LoggerConfig)
				m_LoggerConfig = (LoggerConfig)args[0];
		}

		public virtual Type GetLoggingFunctionConfigType()
		{
			return typeof(LoggingFunctionConfig);
		}


		public string GetFullDescription()
		{
			return string.Format("{0} {1}", m_ID, m_Description).Trim();
		}

		/// <summary>Adds the channel's details asked for by the message; true if handled.</summary>
		public virtual bool GetCustomChannelInfo(string message, ref ArrayList data)
		{
			return false;
		}

		/// <summary>Writes the channel's attributes; false leaves the channel out.</summary>
		protected internal virtual bool SaveChannelXML(XmlElement channelElement)
		{
			channelElement.SetAttribute("ID", m_ID);
			channelElement.SetAttribute("Description", m_Description);
			channelElement.SetAttribute("SensorName", m_SensorName);
			channelElement.SetAttribute("LoggingFunction", EnumText.Name(m_LoggingFunction));
			return true;
		}

		/// <summary>Reads the channel's attributes; false leaves the channel out.</summary>
		protected internal virtual bool LoadChannelXML(XmlElement channelElement)
		{
			m_ID = channelElement.GetAttribute("ID");
			m_Description = channelElement.GetAttribute("Description");
			m_SensorName = channelElement.GetAttribute("SensorName");
			m_LoggingFunction = LoggingFunctionType.Parse(channelElement.GetAttribute("LoggingFunction"));
			return true;
		}

		internal void SaveLoggingFunctions(XmlElement channelElement)
		{
			foreach (LoggingFunctionConfig function in m_LoggingFunctions)
			{
				XmlElement element = (XmlElement)channelElement.AppendChild(XMLDocument.CreateElement("LoggingFunction"));
				if (!function.SaveLoggingFunctionXML(element))
					channelElement.RemoveChild(element);
			}
		}

		internal void LoadLoggingFunctions(XmlElement channelElement)
		{
			m_LoggingFunctions.Clear();
			foreach (XmlElement element in channelElement.SelectNodes("LoggingFunction"))
			{
				LoggingFunctionConfig function = (LoggingFunctionConfig)Activator.CreateInstance(GetLoggingFunctionConfigType(), this);
				if (function.LoadLoggingFunctionXML(element))
					m_LoggingFunctions.Add(function);
			}
		}

		/// <summary>The channel ID at an index: D1a, D1b, A1, D2a, D2b, A2 ...</summary>
		public static string IndexToID(int index)
		{
			if (index < 0)
				return "";
			int channel = index / 3 + 1;
			switch (index % 3)
			{
				case 0:
					return "D" + channel + "a";
				case 1:
					return "D" + channel + "b";
				default:
					return "A" + channel;
			}
		}

		/// <summary>The index of a channel ID (IndexToID's inverse; IDs without the D/A prefix are read too); -1 if invalid.</summary>
		public static int idToIndex(string id)
		{
			if (string.IsNullOrEmpty(id))
				return -1;
			if (id[0] == 'D' || id[0] == 'A')
				id = id.Substring(1);
			return OldStyleIDToIndex(id);
		}

		/// <summary>The index of an old-style channel ID: 1a, 1b, 1, 2a ...; -1 if invalid.</summary>
		public static int OldStyleIDToIndex(string id)
		{
			if (string.IsNullOrEmpty(id))
				return -1;
			char last = id[id.Length - 1];
			int offset = last == 'a' ? 0 : last == 'b' ? 1 : 2;
			int channel;
			if (!int.TryParse(offset == 2 ? id : id.Substring(0, id.Length - 1), NumberStyles.None, CultureInfo.InvariantCulture, out channel) || channel < 1)
				return -1;
			return (channel - 1) * 3 + offset;
		}
	}

	/// <summary>A logging function of a channel configuration, with its events.</summary>
	public class LoggingFunctionConfig
	{
		private ChannelConfig m_ChannelConfig;
		private TimeSpan m_DataInterval;
		private DataUnitsType m_DataUnits = new DataUnitsType(DataUnitsEnum.None);
		private ReadingsTypeEnum m_ReadingsType;
		private ArrayList m_Events = new ArrayList();
		private bool m_AllowZeroInterval;

		public LoggingFunctionConfig(ChannelConfig channelConfig)
		{
			m_ChannelConfig = channelConfig;
		}

		public ChannelConfig ChannelConfig { get { return m_ChannelConfig; } }
		public XmlDocument XMLDocument { get { return m_ChannelConfig.XMLDocument; } }
		public TimeSpan DataInterval { get { return m_DataInterval; } set { m_DataInterval = value; } }
		public DataUnitsType DataUnits { get { return m_DataUnits; } set { m_DataUnits = value ?? new DataUnitsType(DataUnitsEnum.None); } }
		public ReadingsTypeEnum ReadingsType { get { return m_ReadingsType; } set { m_ReadingsType = value; } }

		/// <summary>The EventConfig objects of the logging function.</summary>
		public ArrayList Events { get { return m_Events; } }

		/// <summary>Whether a zero DataInterval is valid; without it such a function is not saved.</summary>
		public bool AllowZeroInterval { get { return m_AllowZeroInterval; } set { m_AllowZeroInterval = value; } }

		public virtual Type GetEventConfigType()
		{
			return typeof(EventConfig);
		}

		public virtual bool GetCustomLoggingFunctionInfo(string message, ref ArrayList data)
		{
			return false;
		}

		/// <summary>Writes the function's attributes and its events; false leaves it out.</summary>
		protected internal virtual bool SaveLoggingFunctionXML(XmlElement element)
		{
			if (m_DataInterval == TimeSpan.Zero && !m_AllowZeroInterval)
				return false;
			element.SetAttribute("ReadingsType", EnumText.Name(m_ReadingsType));
			element.SetAttribute("DataUnits", EnumText.Name(m_DataUnits.DataUnitsEnum));
			element.SetAttribute("DataInterval", m_DataInterval.ToString());
			foreach (EventConfig eventConfig in m_Events)
			{
				XmlElement eventElement = (XmlElement)element.AppendChild(XMLDocument.CreateElement("Event"));
				if (!eventConfig.SaveEventXML(eventElement))
					element.RemoveChild(eventElement);
			}
			return true;
		}

		/// <summary>Reads the function's attributes and its events; false leaves it out.</summary>
		protected internal virtual bool LoadLoggingFunctionXML(XmlElement element)
		{
			m_ReadingsType = CommonData.ReadingsType.Parse(element.GetAttribute("ReadingsType"));
			m_DataUnits = DataUnitsType.Parse(element.GetAttribute("DataUnits"));
			TimeSpan.TryParse(element.GetAttribute("DataInterval"), out m_DataInterval);
			m_Events.Clear();
			foreach (XmlElement eventElement in element.SelectNodes("Event"))
			{
				EventConfig eventConfig = (EventConfig)Activator.CreateInstance(GetEventConfigType(), this);
				if (eventConfig.LoadEventXML(eventElement))
					m_Events.Add(eventConfig);
			}
			return m_DataInterval != TimeSpan.Zero || m_AllowZeroInterval;
		}
	}

	/// <summary>An event a logging function is set up to raise: its kind, thresholds and alarm.</summary>
	public class EventConfig
	{
		private LoggingFunctionConfig m_LoggingFunctionConfig;

		public EventConfig(LoggingFunctionConfig loggingFunctionConfig)
		{
			m_LoggingFunctionConfig = loggingFunctionConfig;
		}

		public LoggingFunctionConfig LoggingFunctionConfig { get { return m_LoggingFunctionConfig; } }
		public EventType EventType { get; set; }
		public double HighThreshold { get; set; }
		public double LowThreshold { get; set; }
		public double Deadband { get; set; }
		public double Threshold { get; set; }
		public bool Alarm { get; set; }

		public virtual bool GetCustomEventInfo(string message, ref ArrayList data)
		{
			return false;
		}

		protected internal virtual bool SaveEventXML(XmlElement element)
		{
			element.SetAttribute("EventType", EventType.ToString());
			element.SetAttribute("HighThreshold", HighThreshold.ToString("R", CultureInfo.InvariantCulture));
			element.SetAttribute("LowThreshold", LowThreshold.ToString("R", CultureInfo.InvariantCulture));
			element.SetAttribute("Deadband", Deadband.ToString("R", CultureInfo.InvariantCulture));
			element.SetAttribute("Threshold", Threshold.ToString("R", CultureInfo.InvariantCulture));
			element.SetAttribute("Alarm", Alarm.ToString());
			return true;
		}

		protected internal virtual bool LoadEventXML(XmlElement element)
		{
			EventType type;
			EventType = EnumText.TryParse(element.GetAttribute("EventType"), out type) ? type : EventType.None;
			HighThreshold = LoggerConfig.GetXMLAttributeDouble(element, "HighThreshold", "0");
			LowThreshold = LoggerConfig.GetXMLAttributeDouble(element, "LowThreshold", "0");
			Deadband = LoggerConfig.GetXMLAttributeDouble(element, "Deadband", "0");
			Threshold = LoggerConfig.GetXMLAttributeDouble(element, "Threshold", "0");
			Alarm = LoggerConfig.GetXMLAttributeBoolean(element, "Alarm", "false");
			return true;
		}
	}
}
