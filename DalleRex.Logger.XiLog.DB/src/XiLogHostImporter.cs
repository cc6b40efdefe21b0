/*
 * Reads a logger configuration text file, made of bracketed group headings followed by name=value
 * lines, and turns it into an XiLogProperties object. Import first parses every line into Group
 * objects. ProcessConfigItems then creates the properties from the [General] group and fills them
 * from the optional schedule, standby, event, alarm and user groups, plus one group per digital
 * and analogue channel. Finally, a file name made only of digits and '+' is taken as the phone
 * number. Callers read the result through Properties after Import returns true.
 */
using System;
using System.IO;
using System.Collections;
using Valmebex.Logger.XiLog;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.XiLog.HW.Sensors;
using Valmebex.Logger.XiLog.HW.Utilities;
using DalleRex.CommonData;
using DalleRex.CommonLib;

namespace DalleRex.Logger.XiLog.DB
{
    public class XiLogHostImporter
    {
        /// <summary>
        /// Holds the groups in file order. The list is never cleared, so a second Import adds to
        /// the groups of earlier files, and GetGroup keeps returning the first match.
        /// </summary>
        private ArrayList m_Groups = new ArrayList();
        /// <summary>
        /// The group that the following name=value lines belong to; it is null until the first
        /// heading is seen.
        /// </summary>
        private Group m_CurrentGroup;
        /// <summary>
        /// Null until ProcessConfigItems creates it, and reset to null when that step throws.
        /// </summary>
        private XiLogProperties m_Properties;

        public XiLogHostImporter()
        {
        }

        public XiLogProperties Properties
        {
            get { return m_Properties; }
        }

        /// <summary>
        /// Throws when the file is missing or when reading a value fails. Returns false when the
        /// file has no group headings, no [General] group or an empty LoggerType.
        /// </summary>
        public bool Import(string strFilePath)
        {

            // ***
            // *** Load the file
            // ***________________

            if (!File.Exists(strFilePath))
            {
                string msg = String.Format(XiLogRes.GetResourceString("srFileDoesNotExist"), strFilePath);
                throw new Exception(msg);
            }

            using (StreamReader reader = new StreamReader(strFilePath))
            {
                // Trailing spaces are trimmed before parsing but leading spaces are kept, so an
                // indented heading is not recognised as a heading.
                while (reader.Peek() >= 0)
                {
                    string strTemp = reader.ReadLine();
                    if (strTemp == null)
                        break;

                    strTemp = strTemp.TrimEnd(' ');
                    Process(strTemp);
                }
            }

            // ***
            // *** Process the file
            // ***___________________

            if (m_Groups.Count == 0)
            {
                return false;
            }

            if (!ProcessConfigItems())
            {
                return false;
            }

            // ***
            // *** Extract the telephone number
            // ***_______________________________

            if (m_Properties != null)
            {
                int nSeparator = -1;
                int nFileExt = -1;
                // Scans backwards from the last character. Each dot overwrites nFileExt, and the
                // first path separator met ends the scan, so the number runs from after the
                // separator up to the leftmost dot in the file name. For "dir\1.2.ini", the dots
                // at 7 and 5 are seen, the separator at 3 sets nSeparator to 4, and the number is
                // "1".
                for (int i = strFilePath.Length - 1; i > 0; i--)
                {
                    switch (strFilePath[i])
                    {
                        case '.':

                            nFileExt = i;
                            break;

                        case '/':
                        case '\\':

                            nSeparator = i + 1;
                            i = 0;
                            break;
                    }
                }

                // Both a separator and a dot are needed. Index 0 is never examined, so a bare file
                // name, or one without an extension, leaves PhoneNumber unchanged.
                if (nSeparator != -1 && nFileExt != -1)
                {
                    string strNumber = strFilePath.Substring(nSeparator, nFileExt - nSeparator);
                    try
                    {
                        // reject file names that are not numeric
                        bool bInvalid = false;
                        foreach (char c in strNumber)
                        {
                            // Only digits and '+' are accepted, in any position, as in "+12345".
                            // An empty name between the separator and the dot passes this check
                            // and sets an empty number.
                            if (!Char.IsDigit(c) && (c != '+'))
                            {
                                bInvalid = true;
                                break;
                            }
                        }
                        
                        if (!bInvalid)
                        {
                            m_Properties.PhoneNumber = strNumber;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return true;
        }

        private void Process(string strLine)
        {
            if (strLine == null)
            {
                return;
            }

            if (strLine.Length == 0)
            {
                return;
            }

            // ***
            // *** Is it a group heading?
            // ***_________________________

            if (strLine[0] == '[')
            {
                // The whole line, brackets included, becomes the heading, upper-cased by Group; a
                // repeated heading creates a second group that GetGroup never reaches.
                m_CurrentGroup = new Group(strLine);
                m_Groups.Add(m_CurrentGroup);
                return;
            }

            // ***
            // *** Is it a line item?
            // ***_____________________

            // ignore if no group
            if (m_CurrentGroup == null)
            {
                return;
            }

            int nEquals = strLine.IndexOf('=');

            // ignore if not name=value
            if (nEquals == -1)
            {
                return;
            }

            // Splitting on every '=' means a value that itself contains '=' gives more than two
            // parts and is stored as empty: "A=b=c" stores A with "". Names are not trimmed, so "A
            // = 1" stores "A ", which a lookup for "A" misses.
            string[] strParts = strLine.Split('=');
            if (strParts.Length == 2)
            {
                m_CurrentGroup.Add(strParts[0], strParts[1]);
            }
            else
            {
                m_CurrentGroup.Add(strParts[0], "");
            }
        }

        private bool ProcessConfigItems()
        {
            try
            {
                // [General] is the only required group. The groups below are read only when
                // present; otherwise the new properties keep their defaults.
                Group grp = GetGroup("[General]");
                if (grp == null)
                {
                    return false;
                }


                // ***
                // *** Logger
                // ***________

                // extract logger type from file

                string strType = grp.GetItemString("LoggerType");
                if (strType.Length == 0)
                {
                    return false;
                }

                // Created only once LoggerType is non-empty; the channel steps below read their
                // channel lists from this object.
                m_Properties = new XiLogProperties(strType);

                // extract other properties of interest
                m_Properties.Name = MakeValidName(grp.GetItemString("SiteName"));
                m_Properties.Notes = grp.GetItemString("SiteNotes");
                m_Properties.Commissioning = grp.GetItemBool("CommissioningModeEnabled");
                m_Properties.PressureRating = grp.GetItemDouble("PressureRating");

                // ***
                // *** Schedule Settings
                // ***____________________

                grp = GetGroup("[Schedule]");
                if (grp != null)
                {
                    m_Properties.FlagMTT = grp.GetItemBool("DailyMessageTransmissionEnabled");
                    m_Properties.TimeMTT = grp.GetItemTime("DailyMessageTransmissionTime");
                    m_Properties.FlagMRT = grp.GetItemBool("DailyMessageReceptionEnabled");
                    m_Properties.TimeMRT = grp.GetItemTime("DailyMessageReceptionTime");
                }

                // ***
                // *** Stand-by Mode
                // ***________________

                grp = GetGroup("[Standby]");
                if (grp != null)
                {
                    m_Properties.Standby.Start = grp.GetItemTime("StandbyModeOnTime");
                    m_Properties.Standby.End = grp.GetItemTime("StandbyModeOffTime");
                    m_Properties.Standby.Days.Mask = grp.GetItemString("StandbyModeDays");
                }

                grp = GetGroup("[Events]");
                if (grp != null)
                {
                    m_Properties.EventWindow.Start = grp.GetItemTime("DiurnalEventsOnTime");
                    m_Properties.EventWindow.End = grp.GetItemTime("DiurnalEventsOffTime");
                    m_Properties.EventWindow.Days.Mask = grp.GetItemString("DiurnalEventsDays");
                }

                grp = GetGroup("[Alarms]");
                if (grp != null)
                {
                    m_Properties.AlarmNumber1 = grp.GetItemString("AlarmPhoneNumber1");
                    m_Properties.AlarmNumber2 = grp.GetItemString("AlarmPhoneNumber2");
                    m_Properties.AlarmStandby = grp.GetItemInt("AlarmStandbyModeDuration");
                }

                grp = GetGroup("[Users]");
                if (grp != null)
                {
                    m_Properties.HostNumber1 = grp.GetItemString("HostPhoneNumber1");
                }

                // ***
                // *** Digital Channels
                // ***___________________

                if (!ProcessDigitalChannels())
                {
                    return false;
                }

                // ***
                // *** Analogue Channels
                // ***____________________

                if (!ProcessAnalogueChannels())
                {
                    return false;
                }
            }
            catch
            {
                // Any exception while reading values, such as an unparseable time, discards the
                // partly filled properties before being rethrown to the caller of Import.
                m_Properties = null;
                throw;
            }

            return true;
        }

        /// <summary>
        /// Characters are replaced rather than removed, so the length stays the same; for example,
        /// "North/Well:2" becomes "North Well 2".
        /// </summary>
        static private string MakeValidName(string srcName)
        {
            string strTemp = srcName;
            char[] invalidChars = new char[]{'\\','/',':','*','?','"','<','>','|',','};

            foreach (char c in invalidChars)
                strTemp = strTemp.Replace (c, ' ');

            return strTemp;

            
        }

        /// <summary>
        /// Matches the full heading, brackets included, ignoring case; returns the first group with
        /// that heading, or null.
        /// </summary>
        private Group GetGroup(string heading)
        {
            foreach (Group group in m_Groups)
            {
                if (string.Compare(group.Heading, heading, true) == 0)
                {
                    return group;
                }
            }

            return null;
        }

        private bool ProcessDigitalChannels()
        {
            if (m_Properties == null)
            {
                return false;
            }

            // ***
            // *** For each channel
            // ***_______________________


            int nChannel = 1;

            // Groups are matched by position: the first channel in DigitalChannels reads
            // [ChannelD1], the second reads [ChannelD2], and so on. The counter advances even when
            // a group is missing, so that channel keeps its current settings.
            foreach (DigitalChannelProperties props in m_Properties.DigitalChannels)
            {
                Group grp = GetGroup(string.Format("[ChannelD{0}]", nChannel));

                if (grp != null)
                {
                    ProcessCommon(props, grp);

                    int sensorId = grp.GetItemInt("SensorIndex");
                    // A missing SensorIndex reads as 0 and so still looks up sensor 0; only a
                    // negative index leaves the sensor unchanged.
                    if (sensorId >= 0)
                    {
                        props.Sensor = DigitalSensors.Instance.LookUp(sensorId);
                    }

                    // The double values are narrowed to float; missing or unparseable values
                    // become 0.
                    props.FCAL_A = (float)grp.GetItemDouble("SensorFCAL1Value");
                    props.FCAL_B = (float)grp.GetItemDouble("SensorFCAL2Value");
                }

                nChannel++;
            }
            return true;
        }

        private bool ProcessAnalogueChannels()
        {
            if (m_Properties == null)
            {
                return false;
            }

            // ***
            // *** For each channel
            // ***_______________________


            int nChannel = 1;

            // Uses the same positional matching as the digital channels, with [ChannelA1],
            // [ChannelA2] and so on.
            foreach (AnalogueChannelProperties props in m_Properties.AnalogueChannels)
            {
                Group grp = GetGroup(string.Format("[ChannelA{0}]", nChannel));

                if (grp != null)
                {
                    ProcessCommon(props, grp);
                    int sensorId = grp.GetItemInt("SensorIndex");
                    if (sensorId >= 0)
                    {
                        props.Sensor = AnalogueSensors.Instance.LookUp(sensorId);
                    }

                    props.BaseValue = (float)grp.GetItemDouble("SensorGroundLevelValue");
                    props.ZeroOffset = (float)grp.GetItemDouble("SensorZeroOffsetValue");
                    props.Sensitivity = (float)grp.GetItemDouble("SensorSensitivityValue");
                    props.Span = (float)grp.GetItemDouble("SensorSpanValue");
                }

                nChannel++;
            }
            return true;
        }

        /// <summary>
        /// Reads the settings shared by both channel kinds: the logging flag, function description,
        /// units, daily reports and two sets of event thresholds.
        /// </summary>
        private void ProcessCommon(ChannelProperties props, Group grp)
        {
            props.Enabled = grp.GetItemBool("LoggingEnabled");

            props.LoggingFunction = props.LookupDescription(grp.GetItemString("ChannelDescription"));


            DataUnit unit = grp.GetDataUnit("UnitsDescription");
            // Units are replaced only when the description matches a known unit, so an unknown or
            // missing description keeps the channel's existing units.
            if (unit != null)
            {
                props.Units = unit;
            }

            props.DailyReports = grp.GetItemBool("DailyReportsEnabled");

            // ***
            // *** Daily Windows
            // ***_________________

            props.Events.DailyEvents.HighEnabled = grp.GetItemBool("DailyEventsHighThresholdEnabled");
            props.Events.DailyEvents.LowEnabled = grp.GetItemBool("DailyEventsLowThresholdEnabled");
            props.Events.DailyEvents.HighThreshold = (float)grp.GetItemDouble("DailyEventsHighThreshold");
            props.Events.DailyEvents.LowThreshold = (float)grp.GetItemDouble("DailyEventsLowThreshold");
            props.Events.DailyEvents.SendAlarmHigh = grp.GetItemBool("DailyEventsHighThresholdAlarmEnabled");
            props.Events.DailyEvents.SendAlarmLow = grp.GetItemBool("DailyEventsLowThresholdAlarmEnabled");
            props.Events.DailyEvents.Deadband = (float)grp.GetItemDouble("DailyEventsThresholdDeadband");
            // The value is truncated to int by GetItemInt and then narrowed to short.
            props.Events.DailyEvents.Debounce = (short)grp.GetItemInt("DailyEventsAlarmDebounceTime");
            props.Events.DailyEvents.SendAlarmClearHigh = grp.GetItemBool("DailySendAlarmClearWhenHighAlarmEnds");
            props.Events.DailyEvents.SendAlarmClearLow = grp.GetItemBool("DailySendAlarmClearWhenLowAlarmEnds");

            // ***
            // *** Windowed Events
            // ***______________________

            props.Events.WindowedEvents.HighEnabled = grp.GetItemBool("DiurnalEventsHighThresholdEnabled");
            // Windowed event settings come from the Diurnal-prefixed names in the same channel
            // group, mirroring the daily set above.
            props.Events.WindowedEvents.LowEnabled = grp.GetItemBool("DiurnalEventsLowThresholdEnabled");
            props.Events.WindowedEvents.HighThreshold = (float)grp.GetItemDouble("DiurnalEventsHighThreshold");
            props.Events.WindowedEvents.LowThreshold = (float)grp.GetItemDouble("DiurnalEventsLowThreshold");
            props.Events.WindowedEvents.SendAlarmHigh = grp.GetItemBool("DiurnalEventsHighThresholdAlarmEnabled");
            props.Events.WindowedEvents.SendAlarmLow = grp.GetItemBool("DiurnalEventsLowThresholdAlarmEnabled");
            props.Events.WindowedEvents.Deadband = (float)grp.GetItemDouble("DiurnalEventsThresholdDeadband");
            props.Events.WindowedEvents.Debounce = (short)grp.GetItemInt("DiurnalEventsAlarmDebounceTime");
            props.Events.WindowedEvents.SendAlarmClearHigh = grp.GetItemBool("DiurnalSendAlarmClearWhenHighAlarmEnds");
            props.Events.WindowedEvents.SendAlarmClearLow = grp.GetItemBool("DiurnalSendAlarmClearWhenLowAlarmEnds");
        }

        /// <summary>
        /// Represents one bracketed section of the file. Names are upper-cased both when stored and
        /// when looked up, so item names match regardless of case.
        /// </summary>
        private class Group
        {
            public string Heading;
            private Hashtable m_Items = new Hashtable();

            public Group(string heading)
            {
                Heading = heading.ToUpper();
            }

            /// <summary>
            /// A repeated name in the same group replaces the earlier value.
            /// </summary>
            public void Add(string id, string itemText)
            {
                m_Items[id.ToUpper()] = itemText;
            }

            public string GetItemString(string id)
            {
                // A missing name gives an empty string rather than null, which the typed getters
                // below rely on.
                string text = m_Items[id.ToUpper()] as string;

                if (text == null)
                {
                    return "";
                }
                return text;
            }

            public bool GetItemBool(string id)
            {
                string text = GetItemString(id);

                if (text.Length == 0)
                {
                    return false;
                }

                // Only the first character counts: "1" and "10" read as true, while "0", "true"
                // and an empty value read as false.
                if (text[0] == '1')
                {
                    return true;
                }
                return false;
            }

            public double GetItemDouble(string id)
            {
                string text = GetItemString(id);

                if (text.Length == 0)
                {
                    return 0;
                }

                // Parsed with the number format supplied by LanguageConversion. Any parse failure
                // is swallowed and reads as 0, the same as a missing value.
                try
                {
                    LanguageConversion convert = new LanguageConversion();
                    return	double.Parse(text,convert.NumberFormat);
                }
                catch
                {
                }

                return 0;
            }

            public int GetItemInt(string id)
            {
                double dValue = this.GetItemDouble(id);
                // The cast truncates toward zero: "2.9" gives 2 and "-1.5" gives -1.
                return (int)dValue;
            }

            public DataUnit GetDataUnit(string id)
            {
                string text = GetItemString(id);
                // Returns whatever DataUnits.LookUp gives for the text, including when the item is
                // missing and the text is empty.
                DataUnit unit = DataUnits.LookUp(text);
                return unit;
            }

            public DateTime GetItemTime(string id)
            {
                string text = GetItemString(id);

                // A missing time yields the current date and time, rather than a time on the fixed
                // date used below.
                if (text.Length == 0)
                {
                    return DateTime.Now;
                }


                int hour = 0;
                int minute = 0;
                int second = 0;
                int millisecond = 0;

                // Up to four colon-separated parts are read as hour, minute, second and
                // millisecond. Extra parts are ignored, absent ones stay 0, and int.Parse throws
                // on non-numeric parts.
                string[] parts = text.Split(':');
                for (int i = 0; i < parts.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            hour = int.Parse(parts[0]);
                            break;
                        case 1:
                            minute = int.Parse(parts[1]);
                            break;
                        case 2:
                            second = int.Parse(parts[2]);
                            break;
                        case 3:
                            millisecond = int.Parse(parts[3]);
                            break;
                    }
                }


                // Only the time of day is meaningful, since the date is fixed at 1 January of the
                // current year; "14:30" gives 14:30:00 on that day. Out-of-range parts such as
                // hour 25 make the DateTime constructor throw.
                return new DateTime(DateTime.Now.Year, 1, 1,
                    hour, minute, second, millisecond);

            }
        }
    }
}
