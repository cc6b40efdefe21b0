using System;
using System.IO;
using System.Xml;

namespace Valmebex.Utilities
{
	/// <summary>
	/// The user's settings: an XML file whose child elements are sections and whose attributes
	/// are the keys of a section. Each Set writes the file at once.
	/// </summary>
	public class ConfigFile
	{
		private const string DEFAULT_FILE = "Settings.xml";
		private string m_FileName;
		private XmlDocument m_Document = new XmlDocument();

		public ConfigFile() : this(Path.Combine(RoamingUserApplicationData, DEFAULT_FILE))
		{
		}

		public ConfigFile(string fileName)
		{
			m_FileName = fileName;
			if (File.Exists(m_FileName))
				m_Document.Load(m_FileName);
			else
				m_Document.AppendChild(m_Document.CreateElement("Settings"));
		}

		/// <summary>The per-user settings folder of the program, created when first asked for.</summary>
		public static string RoamingUserApplicationData
		{
			get
			{
				string folder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Valmebex"), "DalleRex");
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		public string GetString(string section, string key, string defaultValue)
		{
			XmlElement element = Section(section, false);
			string name = XmlConvert.EncodeLocalName(key);
			return element != null && element.HasAttribute(name) ? element.GetAttribute(name) : defaultValue;
		}

		public void SetString(string section, string key, string value)
		{
			Section(section, true).SetAttribute(XmlConvert.EncodeLocalName(key), value);
			m_Document.Save(m_FileName);
		}

		public bool GetBoolean(string section, string key, bool defaultValue)
		{
			bool value;
			return bool.TryParse(GetString(section, key, null), out value) ? value : defaultValue;
		}

		public void SetBoolean(string section, string key, bool value)
		{
			SetString(section, key, value.ToString());
		}

		public int GetInteger(string section, string key, int defaultValue)
		{
			int value;
			return int.TryParse(GetString(section, key, null), out value) ? value : defaultValue;
		}

		public void SetInteger(string section, string key, int value)
		{
			SetString(section, key, value.ToString());
		}

		public byte GetByte(string section, string key, byte defaultValue)
		{
			byte value;
			return byte.TryParse(GetString(section, key, null), out value) ? value : defaultValue;
		}

		public void SetByte(string section, string key, byte value)
		{
			SetString(section, key, value.ToString());
		}

		/// <summary>True when the section holds the key.</summary>
		public bool AttributeExists(string section, string key)
		{
			XmlElement element = Section(section, false);
			return element != null && element.HasAttribute(XmlConvert.EncodeLocalName(key));
		}

		/// <summary>A new element of this file's document, to be filled and given to SetXMLElement.</summary>
		public XmlNode CreateElement(string name)
		{
			return m_Document.CreateElement(XmlConvert.EncodeLocalName(name));
		}

		public XmlAttribute CreateAttribute(string name)
		{
			return m_Document.CreateAttribute(XmlConvert.EncodeLocalName(name));
		}

		/// <summary>The child elements of the section; null when there is no such section.</summary>
		public XmlNodeList GetXMLChildNodes(string section)
		{
			XmlElement element = Section(section, false);
			return element == null ? null : element.ChildNodes;
		}

		/// <summary>Puts the element in place of the section of its name (or adds it) and saves the file.</summary>
		public void SetXMLElement(XmlElement element)
		{
			XmlElement old = m_Document.DocumentElement[element.Name];
			if (old != null)
				m_Document.DocumentElement.ReplaceChild(element, old);
			else
				m_Document.DocumentElement.AppendChild(element);
			m_Document.Save(m_FileName);
		}

		private XmlElement Section(string section, bool create)
		{
			string name = XmlConvert.EncodeLocalName(section);
			XmlElement element = m_Document.DocumentElement[name];
			if (element == null && create)
				element = (XmlElement)m_Document.DocumentElement.AppendChild(m_Document.CreateElement(name));
			return element;
		}
	}
}
