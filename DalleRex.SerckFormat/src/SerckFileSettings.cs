/*
 * Holds the export's one option, whether times are written in UTC, and keeps it as a "UTC"
 * attribute on an XML element.
 */
namespace DalleRex.SerckFormat
{
    using System.Xml;

    /// <summary>
    /// Summary description for SerckFileSettings.
    /// </summary>
    public class SerckFileSettings
    {
        #region Constructor
        private bool m_blnUTC;

        public bool UTC
        {
            get {return m_blnUTC;}
            set {m_blnUTC = value;}
        }
        public SerckFileSettings()
        {
        }
        #endregion

        #region xml settings
        public void LoadSettings(XmlElement a_elXmlElement)
        {
            if (a_elXmlElement.HasAttribute("UTC"))
            {
                // A missing attribute leaves the current value; bool.Parse reads the
                // "True"/"False" text that SaveSettings writes.
                m_blnUTC = bool.Parse(a_elXmlElement.Attributes["UTC"].Value);
            }
        }


        public void SaveSettings(XmlElement a_elXmlElement)
        {
            a_elXmlElement.SetAttribute("UTC", m_blnUTC.ToString());
        }

        #endregion
    }
}
