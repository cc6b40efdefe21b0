using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using DalleRex.CommonData;

namespace Valmebex.DerivedSite
{
	/// <summary>
	/// The setup of a derived site, kept by the database as the site's configuration (family
	/// "DerivedSite"): the logging functions it adds up, each with its factor.
	/// </summary>
	public class DerivedSiteConfig : LoggerConfig
	{
		private List<LoggingFunctionSkeleton> m_Sources = new List<LoggingFunctionSkeleton>();

		public DerivedSiteConfig()
		{
			LoggerFamily = PWObject.DERIVED_SITE_FAMILY;
		}

		public List<LoggingFunctionSkeleton> Sources { get { return m_Sources; } }

		protected override void SaveXMLLoggerConfigSection(XmlElement sectionElement)
		{
			foreach (LoggingFunctionSkeleton source in m_Sources)
			{
				XmlElement element = (XmlElement)sectionElement.AppendChild(sectionElement.OwnerDocument.CreateElement("Source"));
				element.SetAttribute("Site", source.m_SiteName);
				element.SetAttribute("LoggingFunction", source.m_LoggingFunctionName);
				element.SetAttribute("Factor", source.m_Factor.ToString(CultureInfo.InvariantCulture));
			}
		}

		protected override void LoadXMLLoggerConfigSection(XmlElement sectionElement)
		{
			m_Sources.Clear();
			foreach (XmlElement element in sectionElement.SelectNodes("Source"))
			{
				m_Sources.Add(new LoggingFunctionSkeleton(element.GetAttribute("Site"), element.GetAttribute("LoggingFunction"),
					GetXMLAttributeDouble(element, "Factor", "1")));
			}
		}
	}
}
