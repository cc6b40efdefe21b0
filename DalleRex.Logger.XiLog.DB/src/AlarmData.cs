/*
 * Turns one incoming alarm text message into a dated event for a site, and can store that event in
 * a database. The constructor runs the parsing steps in a fixed order. It first pulls out the
 * quoted site name and the space-separated fields after it. It then reads the date, time and body
 * from those fields, and finally puts the alarm or alarm-cleared label in front of the body. Get
 * wraps the result as event data, and Save hands that data to the database.
 */
using System;
using System.Collections;
using DalleRex.DataBaseLibrary;
using DalleRex.CommonData;
using Valmebex.Logger.XiLog.HW;

namespace DalleRex.Logger.XiLog.DB
{
    public class AlarmData
    {
        /// <summary>
        /// Both labels come from the resource table; Process compares the message's leading state
        /// against them, and the matching label becomes the prefix of the body.
        /// </summary>
        private readonly String m_strAlarm = XiLogRes.GetResourceString("srAlarm");
        private readonly String m_strAlarmCleared = XiLogRes.GetResourceString("srAlarmCleared");
        private DataBase m_objDatabase = null;
        private String m_strAlarmMsg = null;
        private String m_strAlarmMsgBody = null;
        private String m_strSiteName = null;
        /// <summary>
        /// Holds the words after the site name's closing quote, split on single spaces. It stays
        /// null when the message has no quoted name, so GetDateTime falls back to the current time
        /// and GetMessageBody leaves the body null.
        /// </summary>
        private String[] m_strParameters = null;
        private DateTime m_dtDateTime = new DateTime();

        public String SiteName
        {
            get { return m_strSiteName; }
            set { m_strSiteName = value; }
        }

        /// <summary>
        /// a_strPhoneNumber is used only as the site name when the message yields none. Any parse
        /// exception thrown by GetDateTime escapes from this constructor.
        /// </summary>
        public AlarmData(String a_strPhoneNumber, String a_strAlarmMsg, DataBase a_objDatabase)
        {
            m_strAlarmMsg = a_strAlarmMsg;
            m_objDatabase = a_objDatabase;

            // GetSiteName must run first because it fills m_strParameters, which the next two
            // calls read; Process must run last because it prefixes the body they build.
            GetSiteName();
            GetDateTime();
            GetMessageBody();

            if (String.IsNullOrEmpty(m_strSiteName))
            {
                m_strSiteName = a_strPhoneNumber;
            }

            Process();
        }

        private void Process()
        {
            // The text before the first colon holds the state; exclamation marks are stripped from
            // it and the comparisons ignore case.
            String[] strParts = m_strAlarmMsg.Split(new char[] { ':' });
            if (strParts.Length > 0)
            {
                String strAlarmState = strParts[0].Replace("!", "");
                // The cleared label is tested first, so a state that passes this test never
                // reaches the plain alarm test; if neither test passes, the body keeps no prefix.
                if (String.Compare(strAlarmState, m_strAlarmCleared, true) != -1)
                {
                    ProcessAlarmCleared();
                }
                else if (String.Compare(strAlarmState, m_strAlarm, true) != -1)
                {
                    ProcessAlarm();
                }
            }
        }

        private void ProcessAlarm()
        {
            // With an empty or null body this yields only the label followed by a colon and a
            // space, since String.Format writes null as empty.
            m_strAlarmMsgBody = String.Format("{0}: {1}", m_strAlarm, m_strAlarmMsgBody);
        }

        private void ProcessAlarmCleared()
        {
            m_strAlarmMsgBody = String.Format("{0}: {1}", m_strAlarmCleared, m_strAlarmMsgBody);
        }

        /// <summary>
        /// The entry is always marked SystemEventState.Alarm, whichever label was prefixed, and the
        /// event list holds exactly one entry.
        /// </summary>
        public EventData Get()
        {
            ArrayList objList = new ArrayList();
            SystemEventEntry objEvent = new SystemEventEntry(m_dtDateTime, SystemEventState.Alarm,
                    m_strAlarmMsgBody);
            objList.Add(objEvent);
            EventData objEventData = new EventData(objList);
            objEventData.SiteName = m_strSiteName;
            return objEventData;
        }

        /// <summary>
        /// Does nothing when no database was passed in; Get still returns the event in that case.
        /// </summary>
        public void Save()
        {
            if (m_objDatabase != null)
            {
                EventData objEventData = Get();
                m_objDatabase.AddEventData(objEventData);
            }
        }

        private void GetSiteName()
        {
            // For the message X "Site A" ch1 05/03/24 14:30 Pressure high, the name is "Site A"
            // and the parameters are "", "ch1", "05/03/24", "14:30", "Pressure" and "high". The
            // empty first entry comes from the space after the closing quote.
            int nStart = m_strAlarmMsg.IndexOf("\"");
            int nEnd = m_strAlarmMsg.IndexOf("\"", nStart + 1);
            // A quote at index 0 gives nStart 0 and fails this test, as does a missing closing
            // quote (nEnd is -1); in both cases the site name stays null.
            if (nStart > 0 && nEnd > 0)
            {
                m_strSiteName = m_strAlarmMsg.Substring(nStart + 1, nEnd - nStart - 1);
                m_strParameters = m_strAlarmMsg.Substring(nEnd + 1).Split(' ');
            }
        }

        private void GetDateTime()
        {
            // Index 4 holds the first body word, so at least five parameters are required before
            // indexes 2 and 3 are read as date and time.
            if (m_strParameters == null || m_strParameters.Length < 5)
            {
                m_dtDateTime = DateTime.Now;
                return;
            }

            // Date is read day/month/year and time hour:minute; seconds are always zero. For
            // "05/03/24" and "14:30" the fields are day 5, month 3 and year 2024.
            string[] strDates = m_strParameters[2].Split('/');
            string[] strTimes = m_strParameters[3].Split(':');
            // Int32.Parse throws on non-numeric parts, and a date with fewer than three parts or a
            // time without a colon throws IndexOutOfRangeException; neither exception is caught
            // here.
            int nYear = Int32.Parse(strDates[2]);
            // Two-digit years are taken as 2000s: "24" gives 2024.
            if (nYear < 2000) nYear += 2000;

            m_dtDateTime = new DateTime(nYear, Int32.Parse(strDates[1]),
                   Int32.Parse(strDates[0]), Int32.Parse(strTimes[0]),
                   Int32.Parse(strTimes[1]), 0, 0);
        }

        private void GetMessageBody()
        {
            if (m_strParameters == null)
            {
                return;
            }

            m_strAlarmMsgBody = "";
            // Starts at index 4, after the date and time. Each word is followed by one space, so
            // the example above gives "Pressure high " with a trailing space.
            for (int i = 4; i < m_strParameters.Length; i++)
            {
                m_strAlarmMsgBody += m_strParameters[i];
                m_strAlarmMsgBody += " ";
            }
        }
    }
}
