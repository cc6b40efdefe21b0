using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace TelbeNo
{
    /// <summary>
    /// A GALNOZO "Data Time Format" CSV file of one site: lines naming the site, the file's time
    /// stamp and its extra information, a line each for the channels' IDs, names, types and
    /// units, then one line per time with the date and time and each channel's value (empty where
    /// a channel has none). Save names the file after the site and the extra information, with
    /// the time stamp when the settings ask for it.
    /// </summary>
    public class GALNOZOFile
    {
        private const string DATE_TIME_FORMAT = "dd.MM.yyyy HH:mm:ss";
        private List<GALNOZOChannel> m_Channels = new List<GALNOZOChannel>();

        public DateTime TimeStamp { get; set; }

        public string SiteName { get; set; }

        public string ExtraInformation { get; set; }

        public List<GALNOZOChannel> Channels { get { return m_Channels; } }

        public string GetFileName(GALNOZOFormatPluginSettings settings)
        {
            string name = string.Format("{0}_{1}", SiteName, ExtraInformation);
            if (settings.IsFilenameTimestamp)
                name += TimeStamp.ToString("_yyyyMMddHHmmss");
            return name + ".CSV";
        }

        /// <summary>Writes the file into the folder, replacing one of the same name.</summary>
        public void Save(DirectoryInfo directory, GALNOZOFormatPluginSettings settings)
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            using (StreamWriter writer = new StreamWriter(Path.Combine(directory.FullName, GetFileName(settings)), false, Encoding.GetEncoding(1252)))
            {
                writer.WriteLine("Site,{0}", SiteName);
                writer.WriteLine("TimeStamp,{0}", TimeStamp.ToString(DATE_TIME_FORMAT, invariant));
                writer.WriteLine("ExtraInformation,{0}", ExtraInformation);
                writer.WriteLine("ID," + string.Join(",", m_Channels.Select(c => c.ID.ToString(invariant))));
                writer.WriteLine("Name," + string.Join(",", m_Channels.Select(c => c.Name)));
                writer.WriteLine("Type," + string.Join(",", m_Channels.Select(c => c.Type)));
                writer.WriteLine("Unit," + string.Join(",", m_Channels.Select(c => (c.Type == "flow" ? settings.FlowUnit : settings.PressureUnit).ShortDescription)));
                foreach (DateTime time in m_Channels.SelectMany(c => c.Values.Keys).Distinct().OrderBy(t => t))
                {
                    double value;
                    writer.WriteLine(time.ToString(DATE_TIME_FORMAT, invariant) + "," + string.Join(",", m_Channels.Select(c => c.Values.TryGetValue(time, out value) ? value.ToString(invariant) : "")));
                }
            }
        }
    }
}
