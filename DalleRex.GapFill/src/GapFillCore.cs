/*
 * Finds missing readings in logged data and asks for them to be sent again. CheckGaps reads each
 * logging function's readings from the database, turns empty or late readings into gap periods,
 * and stores them per site in a GapFillConfig that SaveConfig writes back. FillGapsRequest first
 * refreshes those gaps, then FillGaps cuts them down to a time scope, raises SendGapRequest, and
 * records the returned message count in the config's daily statistics. AutoGapSettings holds each
 * object's schedule; an entry with zero Frequency takes its values from the nearest ancestor
 * listed in SettingsList. The thread-callback overload advances the schedule after sending and
 * then sets the caller's ManualResetEvent.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;

namespace DalleRex.GapFill
{
	public class GapFillCore
	{
		/// <summary>
		/// Used for two things: loading logged readings with GetLoggedData, and loading and saving
		/// each site's GapFillConfig.
		/// </summary>
		private DataBase m_LocalDatabase;
		/// <summary>
		/// The list that the callback overload searches for inherited schedules and passes down as
		/// the set of objects that have their own settings.
		/// </summary>
		private List<AutoGapSettings> m_SettingsList;
		/// <summary>
		/// Filled only by UpdateLoggerList, which appends without clearing or removing duplicates.
		/// </summary>
		private List<string> m_AllowedLoggerFamilies;
		
		/// <summary>
		/// Raised only from FillGaps. Whatever count the handler leaves in messagesSent is what
		/// gets recorded and returned.
		/// </summary>
		public event GapsEventHandler SendGapRequest;
		
		public List<AutoGapSettings> SettingsList
		{
			get
			{
				return m_SettingsList;
			}
			set
			{
				m_SettingsList = value;
			}
		}
		
		public DataBase LocalDatabase
		{
			get
			{
				return m_LocalDatabase;
			}
			set
			{
				m_LocalDatabase = value;
			}
		}

        public List<string> AllowedLoggerFamilies
        {
            get
            {
                return m_AllowedLoggerFamilies;
            }
        }

		public GapFillCore(DataBase m_objDatabase)
		{
			m_LocalDatabase = m_objDatabase;
            m_SettingsList = new List<AutoGapSettings>();
            m_AllowedLoggerFamilies = new List<string>();
        }
		
        #region Gaps
		
		/// <summary>
		/// Walks the readings from DataStart to DataFinish. A NO_VALUE reading becomes a
		/// one-interval gap at its own timestamp. A valid reading that comes more than one interval
		/// after the previous timestamp opens a gap from one interval past that timestamp up to
		/// itself. For example, with a 15 min interval, readings at 10:00 and 10:45 give a gap from
		/// 10:15 to 10:45.
		/// </summary>
		private void CheckGaps(LoggingFunction lfSelected, GapFillConfig a_GapInfo)
		{
			if (ValidLoggingFunctionInterval(lfSelected))
			{
				Gaps objGap = new Gaps(lfSelected);
				double currentValue;
				DateTime currentDate;
				DateTime lastDate;
				
				bool moreReadings = lfSelected.GetFirstReading(out currentValue, out currentDate, lfSelected.DataStart);
				// Starting from the first reading's own date makes the first comparison a zero
				// difference. If there is no first reading, the loop is skipped and an empty Gaps
				// is passed on, which clears any stored entry for this function.
				lastDate = currentDate;

                while (moreReadings)
				{
					if (currentValue == LoggingFunction.NO_VALUE) 
					{
						objGap.AddGap(currentDate, lfSelected.DataInterval);
					} 
					else 
					{
						if (currentDate - lastDate > lfSelected.DataInterval) objGap.AddGap(lastDate + lfSelected.DataInterval, currentDate);
					}
					// Advanced for NO_VALUE readings too, so a late timestamp is only measured
					// when the reading that arrives late is valid.
					lastDate = currentDate;
					moreReadings = lfSelected.GetNextReading(out currentValue, out currentDate, lfSelected.DataFinish);
				}

                // Replaces this function's stored gaps. The config is saved only when
                // UpdateGapList reports a change.
                if (a_GapInfo.UpdateGapList(objGap)) SaveConfig(a_GapInfo);
			}
		}

		/// <summary>
		/// Accepts intervals from 1 to 15 minutes inclusive, and rejects null. For example, 30 s
		/// fails, 15 min passes and 16 min fails.
		/// </summary>
		private static bool ValidLoggingFunctionInterval(LoggingFunction lfSelected)
		{
			if (lfSelected != null)
			{
				if (lfSelected.DataInterval.TotalMinutes < 1) return false ; //No point in looking for gaps if it is so often.
                if (lfSelected.DataInterval.TotalMinutes > 15) return false; //No point in looking for gaps if it is so rarely.
			    return true;
			}
			return false ;
		}

		/// <summary>
		/// True when any entry in the list targets this exact object (== operator). Callers use it
		/// to skip children that run on their own schedule.
		/// </summary>
		private bool HasOwnSettings(PWObject currentObject, List<AutoGapSettings> a_AutoGapSettingList)
		{
			foreach (AutoGapSettings objSettings in a_AutoGapSettingList)
			{
				if (objSettings.PwSettingsObject == currentObject) return true;
			}
			return false;
		}
		
		/// <summary>
		/// Runs from midnight today minus the scope to now minus 96 intervals. With a 15 min
		/// interval and a 3-day scope, the range starts at midnight three days before today and
		/// ends 24 h (96 × 15 min) before now; with a 1 min interval it ends 96 min before now.
		/// </summary>
		private DateRange GetScopeRange(TimeSpan a_logInterval, TimeSpan a_currentScope)
		{
            // selection of all the data just before the threshold, regardless of the sending time, 
            // aims to act as a check that no message was missed within the considered scope
			long lngTrickTick = - (a_logInterval.Ticks * 96); // the scope extends in the past, to insure if a message was queued for sent -> but its timestamp will be fixed on the sending event
			DateTime dtNowBeginningOfRange = DateTime.Now;
			DateRange objScope = new DateRange(dtNowBeginningOfRange.Date - a_currentScope, DateTime.Now.AddTicks(lngTrickTick));
			return objScope;
		}

		/// <summary>
		/// Returns 0 without sending when no handler is attached, the interval is outside 1–15 min,
		/// or the site config holds no gap entry for this function. The config is loaded from
		/// selectedSite, not from the function.
		/// </summary>
		private int FillGaps(PWObject selectedSite, LoggingFunction lfSelected, TimeSpan a_currentScope)
		{
			if (SendGapRequest != null && ValidLoggingFunctionInterval(lfSelected))
			{
				GapFillConfig objGapFillConfig = AssignConfigData(selectedSite);
				Gaps gapRangeLoaded = objGapFillConfig.SelectGapRange(lfSelected);
				
				if (gapRangeLoaded != null)
				{
				    DateRange scope = GetScopeRange(lfSelected.DataInterval, a_currentScope);

                    //Insure that the current interval is not recorded in the DB yet
				    if (scope.Includes(lfSelected.DataFinish))
				    {
				        // If the last stored reading falls inside the scope and is more than one
				        // interval old, a trailing gap up to now is added. SelectGapRange returns
				        // the object held inside the config, so this gap is also saved below.
				        if (DateTime.Now - lfSelected.DataFinish > lfSelected.DataInterval) 
                            gapRangeLoaded.AddGap(lfSelected.DataFinish, DateTime.Now);
				    }

                    //Assemble the gaps to send's Information
				    Gaps objGapsNeedSending = gapRangeLoaded.GetGapsInScope(scope);
                    // Only the part of the gaps that lies inside the scope is sent, wrapped in a
                    // one-item list for GapsEventArgs.
                    List<Gaps> gapsData = new List<Gaps>();
                    gapsData.Add(objGapsNeedSending);

				    GapsEventArgs args = new GapsEventArgs(selectedSite, gapsData);
				    // The handler runs synchronously, so messagesSent is already final when it is
				    // read on the next lines.
				    SendGapRequest(this, args);
				    // Counts are keyed by today's date; AddStatistics ignores zero.
				    objGapFillConfig.AddStatistics(DateTime.Today, args.messagesSent);
				    // Saved even when nothing was sent, which keeps the trailing gap added above.
				    SaveConfig(objGapFillConfig);
				    return args.messagesSent;
				}
			}

		    return 0;
		}

		/// <summary>
		/// Configs whose FileName ends in ".virtual.setup.xml" use the SetConfigData overload with
		/// true. Errors are logged and not rethrown, so the caller carries on without knowing the
		/// save failed.
		/// </summary>
		private void SaveConfig(GapFillConfig gapConfig)
		{
			try
			{
                if (gapConfig.FileName.EndsWith(".virtual.setup.xml"))
                {
                    m_LocalDatabase.SetConfigData(gapConfig, true);
                }
                else
                {
                    m_LocalDatabase.SetConfigData(gapConfig);
                }
            }
			catch (Exception objError)
			{
				ApplicationLog.Instance.Error(objError);
			}
		}

        /// <summary>
        /// Climbs the parent chain, testing each object against SettingsList with Equals. A match
        /// with zero Frequency counts as "inherit", so the search keeps climbing. It returns null
        /// once it passes the root. For example, a logging function whose entry has zero Frequency
        /// under a site with a 1-day entry resolves to the site's entry.
        /// </summary>
        private AutoGapSettings FindParentInTheList(PWObject currentPWObject)
        {
            if (currentPWObject == null) return null;
            if (m_SettingsList == null) return null;
            foreach (AutoGapSettings objSettings in m_SettingsList)
            {
                if (objSettings == null) continue;
                if (currentPWObject.Equals(objSettings.PwSettingsObject))
                {
                    if (objSettings.Frequency == TimeSpan.Zero)
                        return FindParentInTheList((PWObject)((BasePWObject)currentPWObject).Parent);
                    return objSettings;
                }
            }
            return FindParentInTheList((PWObject)((BasePWObject)currentPWObject).Parent);
        }
        #endregion Gaps

        /// <summary>
        /// Sites that are not derived load their config once and check every child logging function
        /// against it, so several checks can update and save the same config object. A logging
        /// function uses its parent's config. Any other object that is not a derived site recurses
        /// into its children, and derived sites are left alone.
        /// </summary>
        public void CheckGaps(PWObject a_PWObject)
	    {
			if (a_PWObject.IsSite() && !a_PWObject.IsDerivedSite)
			{
				// Check for gaps in each child LoggingFunction
				GapFillConfig objGapFillConfig = AssignConfigData(a_PWObject);
				foreach (PWObject objChild in ((BasePWObject)a_PWObject).Children)
				{
					if (objChild.IsLoggingFunction())
					{
						// A null result is rejected by ValidLoggingFunctionInterval, so that child
						// is skipped.
						LoggingFunction lfSelected = m_LocalDatabase.GetLoggedData(objChild);
						CheckGaps(lfSelected, objGapFillConfig);
					}
				}
			}
			else if (a_PWObject.IsLoggingFunction())
			{
				GapFillConfig objGapFillConfig = AssignConfigData(((BasePWObject)a_PWObject).Parent as PWObject);
				LoggingFunction lfSelected = m_LocalDatabase.GetLoggedData(a_PWObject);
				CheckGaps(lfSelected, objGapFillConfig);
			}
			else if (!a_PWObject.IsDerivedSite)
			{
				if (((BasePWObject)a_PWObject).Children.Count>0) foreach (PWObject objChild in ((BasePWObject)a_PWObject).Children) CheckGaps(objChild);
			}
	    }

        /// <summary>
        /// For a logging function, the gaps are recomputed first so that FillGaps works on fresh
        /// data. Sending happens only when the parent has a non-empty PhoneNumber; otherwise the
        /// result is 0. For any other object, the method recurses into children that have no entry
        /// of their own and sums their counts. The object passed in is always processed, even if it
        /// has its own entry.
        /// </summary>
        public int FillGapsRequest(PWObject a_PWObject, List<AutoGapSettings> a_AutoGapSettingList, TimeSpan a_currentScope)
        {
            int messageSentCount = 0;
            if (a_PWObject == null) return messageSentCount;
            if (a_PWObject.IsLoggingFunction())
            {
                CheckGaps(a_PWObject);
                if (!string.IsNullOrEmpty(((BasePWObject)a_PWObject).Parent.PhoneNumber))
                {
                    LoggingFunction lfSelected = m_LocalDatabase.GetLoggedData(a_PWObject);

                    return FillGaps(((BasePWObject)a_PWObject).Parent as PWObject, lfSelected, a_currentScope);
                }
            }
            else
            {
                if (((BasePWObject)a_PWObject).Children.Count > 0)
                {
                    // Iterating a snapshot array keeps the loop stable if the children collection
                    // changes during the recursive calls.
                    PWObject[] objChildren = ((BasePWObject)a_PWObject).Children.ToArray();
                    foreach (PWObject objChild in objChildren)
                    {
                        if (!HasOwnSettings(objChild, a_AutoGapSettingList))
                            messageSentCount += FillGapsRequest(objChild, a_AutoGapSettingList, a_currentScope);
                    }
                }
            }
            return messageSentCount;
        }

        /// <summary>
        /// Runs the recursive overload once per entry, each with its own Scope. Because
        /// HasOwnSettings skips listed children, an object that has its own entry is processed
        /// through that entry rather than under its ancestor. Entries with a null object add 0.
        /// </summary>
        public int FillGapsRequest(List<AutoGapSettings> a_AutoGapSettingList)
        {
            int messageSentCount = 0;
            a_AutoGapSettingList.ForEach(p =>
            {
                messageSentCount += FillGapsRequest(p.PwSettingsObject, a_AutoGapSettingList, p.Scope);
            });
            return messageSentCount;
        }

		/// <summary>
		/// Callback that takes a GapFillCallback as its state. It sends the gaps for the assigned
		/// entry, using SettingsList to decide which children to skip. It then moves that entry's
		/// StartingTime forward and copies the new time to the ancestor when the schedule is
		/// inherited. SendingCompleted is set even when the entry has no object.
		/// </summary>
		public void FillGapsRequest(object state)
	    {
            GapFillCallback objCallback = state as GapFillCallback;
            if (objCallback.AssignedAutoGapSetting.PwSettingsObject != null)
            {
                // Only an unnamed thread is named; a thread that already has a name keeps it.
                if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "Sending Gap Messages for " + objCallback.AssignedAutoGapSetting.PwSettingsObject.Name;
                FillGapsRequest(objCallback.AssignedAutoGapSetting.PwSettingsObject, m_SettingsList, objCallback.AssignedAutoGapSetting.Scope);
                //Update the last date where a gap has been sent for it
                objCallback.AssignedAutoGapSetting.SetLastAutoGapDate(true);
                SetParentLastAutoGapDate(objCallback.AssignedAutoGapSetting);
            }

            objCallback.SendingCompleted.Set();
	    }
        
        /// <summary>
        /// Loads the object's stored config. If there is none, it returns a new, empty one named
        /// after the object; nothing is saved here, and SaveConfig persists it later.
        /// </summary>
        public GapFillConfig AssignConfigData(PWObject a_PWObject)
		{
			GapFillConfig objLoaded = m_LocalDatabase.GetConfigData(a_PWObject, typeof(GapFillConfig)) as GapFillConfig;
			if (objLoaded == null)
			{
                objLoaded = new GapFillConfig(((BasePWObject)a_PWObject).Name);
			}
			return objLoaded;
		}
	    
	    /// <summary>
	    /// An entry with a non-zero Frequency is already configured and is left as it is. Otherwise
	    /// Frequency, StartingTime and Scope are copied from the nearest configured ancestor. If no
	    /// ancestor is found, it returns false and the entry keeps zero Frequency. StartingTime
	    /// goes through its setter, so seconds are dropped.
	    /// </summary>
	    public bool GetParentSettings(AutoGapSettings objSettings)
	    {
            if (objSettings.Frequency != TimeSpan.Zero) return true; //object configured

            AutoGapSettings parentSettings = null;
            if (objSettings.PwSettingsObject != null)
                parentSettings = FindParentInTheList((PWObject)((BasePWObject)objSettings.PwSettingsObject).Parent);
            if (parentSettings != null)
            {
                objSettings.Frequency = parentSettings.Frequency;
                objSettings.StartingTime = parentSettings.StartingTime;
                objSettings.Scope = parentSettings.Scope;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only entries flagged ParentSettings push their advanced StartingTime up to the ancestor
        /// entry, so the shared schedule moves forward too. Unflagged entries return true at once.
        /// </summary>
        public bool SetParentLastAutoGapDate(AutoGapSettings objSettings)
        {
            if (!objSettings.ParentSettings) return true; //object not configured
            AutoGapSettings parentSettings = FindParentInTheList((PWObject)((BasePWObject)objSettings.PwSettingsObject).Parent);
            if (parentSettings != null)
            {
                parentSettings.StartingTime = objSettings.StartingTime;
                return true;
            }
            return false;
        }

        public void UpdateLoggerList(IEnumerable<string> iEnumerable)
        {
            AllowedLoggerFamilies.AddRange(iEnumerable);
        }

        /// <summary>
        /// Not a logging function gives false; otherwise the same 1–15 minute interval rule is
        /// applied to the data loaded from the database.
        /// </summary>
        public bool ValidLoggingFunction(PWObject pwobjLoggingFunction)
        {
            if (!pwobjLoggingFunction.IsLoggingFunction()) return false;
            return ValidLoggingFunctionInterval(LocalDatabase.GetLoggedData(pwobjLoggingFunction));
        }
    }

	/// <summary>
	/// Per-site saved record of the gap periods for each logging function, plus daily counts of gap
	/// messages sent, written into the "GapInfo" section through LoggerConfig's XML hooks.
	/// </summary>
	public class GapFillConfig : LoggerConfig
	{
        private const string GAP_INFO_SECTION_NAME = "GapInfo";
		private const string GAPS_ELEMENT_NAME = "Gaps";
		private const string LF_ATTRIBUTE_NAME = "LoggingFunction";
		private const string INTERVAL_ATTRIBUTE_NAME = "LoggingInterval";
		private const string LF_TYPE_ATTRIBUTE_NAME = "LoggingType";
		private const string GAP_ELEMENT_NAME = "Gap";
		private const string START_ATTRIBUTE_NAME = "GapStart";
		private const string END_ATTRIBUTE_NAME = "GapEnd";
		private const string GAP_STATISTICS_ELEMENT_NAME = "GapStatistics";
		private const string GAP_RECORD_ELEMENT_NAME = "Record";
		private const string GAP_SENTDATE_ATTRIBUTE_NAME = "SentDate";
	    private const string GAP_MESSAGES_COUNT_ATTRIBUTE_NAME = "MessagesSent";

		/// <summary>
		/// Holds one Gaps object per logging function; UpdateGapList keeps it that way.
		/// </summary>
		private List<Gaps> m_GapList = new List<Gaps>();
		/// <summary>
		/// Kept sorted by date, so the saved Record elements come out in date order.
		/// </summary>
		private SortedList<DateTime, int> m_GapStatistics = new SortedList<DateTime, int>();

		public List<Gaps> GapList
		{
			get
			{
				return m_GapList;
			}
		    set
		    {
		        m_GapList = value;
		    }
		}
		
		public SortedList<DateTime, int> GapStatistics
		{
			get
			{
				return m_GapStatistics;
			}
		    set
		    {
		        m_GapStatistics = value;
		    }
		}
	
		public GapFillConfig() : this("")
		{
		}
		
	    public GapFillConfig(string strSiteName) : base(strSiteName)
		{
		}
		
		public override string  GetCustomSectionName()
		{
            return GAP_INFO_SECTION_NAME;
        }
		
		/// <summary>
		/// Each Gaps entry becomes an element with its function name, interval and type, holding
		/// one Gap child for each period. Dates use invariant formatting so that
		/// LoadXMLLoggerConfigSection can parse them on any machine culture. The statistics element
		/// is written only when there are counts.
		/// </summary>
		protected override void SaveXMLLoggerConfigSection(System.Xml.XmlElement objGapFillXMLElement)
		{
            if (m_GapList.Count>0)
            {
                foreach (Gaps objGap in m_GapList)
                {
                    System.Xml.XmlElement objLF = objGapFillXMLElement.AppendChild(XMLDocument.CreateElement(GAPS_ELEMENT_NAME)) as System.Xml.XmlElement;
                    objLF.SetAttribute(LF_ATTRIBUTE_NAME, objGap.LoggingFunctionName);
                    objLF.SetAttribute(INTERVAL_ATTRIBUTE_NAME, objGap.LoggingInterval.ToString());
                    objLF.SetAttribute(LF_TYPE_ATTRIBUTE_NAME, objGap.Type.ToString(true));
                    foreach (DateRange gapPeriod in objGap.GapPeriods)
					{
						System.Xml.XmlElement objGapXML = objLF.AppendChild(XMLDocument.CreateElement(GAP_ELEMENT_NAME)) as System.Xml.XmlElement;
						objGapXML.SetAttribute(START_ATTRIBUTE_NAME, gapPeriod.m_Start.ToString(System.Globalization.DateTimeFormatInfo.InvariantInfo));
						objGapXML.SetAttribute(END_ATTRIBUTE_NAME, gapPeriod.m_End.ToString(System.Globalization.DateTimeFormatInfo.InvariantInfo));
					}
				}
			}
			
			if (m_GapStatistics.Count>0) 
			{
				System.Xml.XmlElement objGapStatisticsXMLElement = objGapFillXMLElement.AppendChild(XMLDocument.CreateElement(GAP_STATISTICS_ELEMENT_NAME)) as System.Xml.XmlElement;
				foreach (KeyValuePair<DateTime, int> iGapSent in m_GapStatistics) 
				{
					System.Xml.XmlElement objGapSentElement = objGapStatisticsXMLElement.AppendChild(XMLDocument.CreateElement(GAP_RECORD_ELEMENT_NAME)) as System.Xml.XmlElement;
					// The "d" format keeps only the date, which matches keys that come from
					// DateTime.Today.
					objGapSentElement.SetAttribute(GAP_SENTDATE_ATTRIBUTE_NAME, iGapSent.Key.ToString("d", System.Globalization.DateTimeFormatInfo.InvariantInfo));
					objGapSentElement.SetAttribute(GAP_MESSAGES_COUNT_ATTRIBUTE_NAME, iGapSent.Value.ToString());
				}
			}
		}
		
		/// <summary>
		/// Clears both collections first, so loading twice does not duplicate entries. A missing
		/// attribute reads as "", which the Parse calls reject with an exception.
		/// GetElementsByTagName matches nested descendants, and Gap elements are searched inside
		/// each Gaps element.
		/// </summary>
		protected override void LoadXMLLoggerConfigSection(System.Xml.XmlElement objGapFillXMLElement)
		{
			m_GapList.Clear();
			m_GapStatistics.Clear();

            System.Xml.XmlNodeList objGap = objGapFillXMLElement.GetElementsByTagName(GAPS_ELEMENT_NAME);

            foreach (System.Xml.XmlElement objGapXMLElement in objGap)
			{
				string strInterval = GetXMLAttributeString(objGapXMLElement, INTERVAL_ATTRIBUTE_NAME,"");
				TimeSpan objLoggingInterval = TimeSpan.Parse(strInterval);
                string strLFType = GetXMLAttributeString(objGapXMLElement, LF_TYPE_ATTRIBUTE_NAME, "");
                LoggingFunctionType objLFType = (LoggingFunctionType)LoggingFunctionType.Parse(strLFType);

               Gaps objThisGap = new Gaps(GetXMLAttributeString(objGapXMLElement, LF_ATTRIBUTE_NAME, ""), objLoggingInterval, objLFType);
                foreach (System.Xml.XmlElement objPeriodXMLElement in objGapXMLElement.GetElementsByTagName(GAP_ELEMENT_NAME))
                {
					objThisGap.AddGap(System.DateTime.Parse(GetXMLAttributeString(objPeriodXMLElement, START_ATTRIBUTE_NAME,""), System.Globalization.DateTimeFormatInfo.InvariantInfo), System.DateTime.Parse(GetXMLAttributeString(objPeriodXMLElement, END_ATTRIBUTE_NAME, ""), System.Globalization.DateTimeFormatInfo.InvariantInfo));
                }
                   m_GapList.Add(objThisGap);
			}
		    
				System.Xml.XmlNodeList objStats = objGapFillXMLElement.GetElementsByTagName(GAP_STATISTICS_ELEMENT_NAME);
				foreach (System.Xml.XmlElement objStatsXMLElement in objStats) 
				{
					foreach (System.Xml.XmlElement objStatRecord in objStatsXMLElement.GetElementsByTagName(GAP_RECORD_ELEMENT_NAME))
					{
						DateTime datDate = System.DateTime.Parse(GetXMLAttributeString(objStatRecord, GAP_SENTDATE_ATTRIBUTE_NAME, ""), System.Globalization.DateTimeFormatInfo.InvariantInfo);
						int intCount = int.Parse(GetXMLAttributeString(objStatRecord, GAP_MESSAGES_COUNT_ATTRIBUTE_NAME, ""));
						AddStatistics(datDate, intCount);
					}
				}
			}

		/// <summary>
		/// Returns the first stored entry whose function matches the given function's
		/// FullDescription, or null if none does; FillGaps then sends nothing.
		/// </summary>
		public Gaps SelectGapRange(LoggingFunction selectedLogFun)
		{
			foreach (Gaps objGapItem in m_GapList)
			{
				if (objGapItem.LogFunctionEquals(selectedLogFun.FullDescription)) return objGapItem;
			}
			return null;
		}

		/// <summary>
		/// Removes every stored entry for the same function, then adds the new one only if it has
		/// periods. It returns whether the list changed: an old entry removed with an empty new one
		/// gives true, no old entry with an empty new one gives false, and any non-empty new one
		/// gives true even if it is identical.
		/// </summary>
		public bool UpdateGapList(Gaps newGap)
		{
            int nDeleted = m_GapList.RemoveAll(p => p.LogFunctionEquals(newGap));
		    
		     if (newGap.GapPeriods.Count == 0) return (nDeleted > 0);
		     m_GapList.Add(newGap);
		     return true;
		}

        /// <summary>
        /// Zero or negative counts are ignored. A repeated date accumulates: sending 3 and then 2
        /// on the same day stores 5.
        /// </summary>
        public void AddStatistics(DateTime currentDate, int currentNumber)
        {
            if (currentNumber <= 0) return;
            if (m_GapStatistics.ContainsKey(currentDate))
            {
                m_GapStatistics[currentDate] = m_GapStatistics[currentDate] + currentNumber;
            }
            else
                 m_GapStatistics.Add(currentDate, currentNumber);
        }
	}

    #region AutoGap Class
    /// <summary>
    /// Sending schedule for one object: how often to send (Frequency), the time the schedule is
    /// pinned to (StartingTime), and how far back to look (Scope). ParentSettings marks an entry
    /// whose schedule is inherited.
    /// </summary>
    public class AutoGapSettings
    {
        TimeSpan m_Frequency;
        DateTime m_StartingTime;
        TimeSpan m_Scope;
        PWObject m_pwSettingsObject;
        bool m_ParentSettings;
        bool? m_Selected;


        public DateTime StartingTime
        {
            get
            {
                return m_StartingTime;
            }
            set
            {
                // Strips whole seconds but keeps milliseconds: 10:15:42.300 becomes 10:15:00.300.
                m_StartingTime = value.AddSeconds(-value.Second);
            }
        }

        public TimeSpan Frequency
        {
            get
            {
                return m_Frequency;
            }
            set
            {
                m_Frequency = value;
            }
        }

        public TimeSpan Scope
        {
            get
            {
                return m_Scope;
            }
            set
            {
                m_Scope = value;
            }
        }

        public PWObject PwSettingsObject
        {
            get
            {
                return m_pwSettingsObject;
            }
            set
            {
                m_pwSettingsObject = value;
            }
        }

        public bool ParentSettings
        {
            get
            {
                return m_ParentSettings;
            }
            set
            {
                m_ParentSettings = value;
            }
        }

        public bool? Selected
        {
            get
            {
                return m_Selected;
            }
            set
            {
                m_Selected = value;
            }
        }

        /// <summary>
        /// defines the limit between two types of time-operation behavior
        /// </summary>
        public bool IsHoursFrequency
        {
            // For example, 6 h gives true and exactly 1 day gives false.
            get { return Frequency < TimeSpan.FromDays(1); }
        }

        /// <summary>
        /// Defaults to daily sending, starting now, with a 3-day scope, no object and
        /// ParentSettings set.
        /// </summary>
        public AutoGapSettings()
            : this(TimeSpan.FromDays(1), DateTime.Now, TimeSpan.FromDays(3), null, true)
        {
        }

        public AutoGapSettings( TimeSpan a_Frequency, DateTime a_StartingTime, TimeSpan a_Scope, PWObject a_pwSettingsObject, bool a_ParentSettings )
        {
            m_Frequency = a_Frequency;
            // Assigns the field directly, so the seconds of a_StartingTime are kept, unlike the
            // property setter.
            m_StartingTime = a_StartingTime;
            m_Scope = a_Scope;
            m_pwSettingsObject = a_pwSettingsObject;
            m_ParentSettings = a_ParentSettings;
            m_Selected = false;
        }

        public void AssignTimeOnly(DateTime a_dtTime)
        {
            // Keeps the current date, takes the hour and minute from a_dtTime, and sets seconds to
            // zero.
            m_StartingTime = new DateTime(StartingTime.Year, StartingTime.Month, StartingTime.Day, a_dtTime.Hour, a_dtTime.Minute, 0);
        }

        public static bool IsHours(TimeSpan a_Frequency)
        {
            return a_Frequency < TimeSpan.FromDays(1);

        }

        /// <summary>
        /// The copy has no object and Selected false; StartingTime passes through the setter, so
        /// its seconds are dropped.
        /// </summary>
        public AutoGapSettings Clone(bool a_ParentSettings)
        {
            return new AutoGapSettings
            {
                StartingTime = StartingTime,
                Scope = Scope,
                Frequency = Frequency,
                ParentSettings = a_ParentSettings
            };
        }


        /// <summary>
        /// Copies schedule, Selected and ParentSettings from the first entry whose object Equals
        /// this entry's object; the object itself is not changed.
        /// </summary>
        public bool FindAndCopy(List<AutoGapSettings> list)
		{
			foreach(AutoGapSettings objIterator in list)
			{
				if (PwSettingsObject.Equals(objIterator.PwSettingsObject))
                {
                    Copy (objIterator);
                    return true;
                }
			}
			return false;
		}

        public void Copy(AutoGapSettings settingItem)
        {
            m_Frequency = settingItem.Frequency;
            // Field assignment keeps StartingTime exactly, seconds included.
            m_StartingTime = settingItem.StartingTime;
            m_Scope = settingItem.Scope;
            m_Selected = settingItem.m_Selected;
            m_ParentSettings = settingItem.m_ParentSettings;
        }

        public bool Find(List<AutoGapSettings> a_SettingsList)
        {
            foreach (AutoGapSettings objSettings in a_SettingsList)
            {
                if (PwSettingsObject.Equals(objSettings.PwSettingsObject))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Compares only Frequency, StartingTime and Scope; the object, Selected and ParentSettings
        /// are ignored.
        /// </summary>
        public bool EqualsBaseSettings(AutoGapSettings autoGapSettings)
        {
            return ( (m_Frequency == autoGapSettings.Frequency) &&
                     (m_StartingTime == autoGapSettings.StartingTime) && 
                     (m_Scope == autoGapSettings.Scope) );
        }

        /// <summary>
        /// Pins StartingTime to today's date while keeping its clock time. If checkCurrent is set
        /// and that time has not yet come today, it is pinned to the date one Frequency earlier
        /// instead. With a daily Frequency and a 02:00 start, running at 01:30 gives yesterday
        /// 02:00, and running at 03:00 gives today 02:00.
        /// </summary>
        public void SetLastAutoGapDate(bool checkCurrent)
        {
            /// if the object is configured, update the automatic gap sending date/time attribute
            /// the date is updated end date it's time is allowed
            /// if the time is not allowed, we set the date to yesterday, so the configured time, without its date part, comes before, 
            /// and the trigger thread (that works whith date(day) and time (sec)), will catch it in it future tick
            /// if the configured time has been passed, then it is configured to be the next day at it's time.
            DateTime currentDateTime = (DateTime.Now.TimeOfDay < StartingTime.TimeOfDay && checkCurrent) ? DateTime.Now.AddTicks(-Frequency.Ticks) : DateTime.Now;
            StartingTime = new DateTime(currentDateTime.Date.Year, currentDateTime.Date.Month, currentDateTime.Date.Day, 
                                        StartingTime.Hour, StartingTime.Minute, StartingTime.Second);

            //Special case for the hourly default scope
            if (IsHoursFrequency)
            {
                // For sub-day frequencies, a start one step in the past moves forward by exactly
                // one Frequency. With 6 h at 08:00 and now 15:00, 14:00 has passed, so the start
                // becomes 14:00. With 1 h at 08:00 and now 15:00, it becomes only 09:00.
                DateTime gapStarted = StartingTime.AddTicks(Frequency.Ticks);
                if (gapStarted < DateTime.Now) //Just send the missing sensitivity (to avoid that the last send will time out)
                {
                    currentDateTime = new DateTime(currentDateTime.Date.Year, currentDateTime.Date.Month, currentDateTime.Date.Day, 
                                        StartingTime.Hour, StartingTime.Minute, StartingTime.Second);
                    currentDateTime = currentDateTime.AddTicks(Frequency.Ticks);
                    StartingTime = new DateTime(StartingTime.Date.Year, StartingTime.Date.Month, StartingTime.Date.Day, 
                                            currentDateTime.Hour, currentDateTime.Minute, currentDateTime.Second);
                }
            }
        }

        /// <summary>
        /// Moves StartingTime to the next day at the same hour, minute and second, for example from
        /// 02:00 on one day to 02:00 the next. Building a new DateTime drops any sub-second part.
        /// </summary>
        public void SetLastAutoGapDate()
        {
            /// the date is updated end date it's time is allowed
            DateTime tempDateTime = m_StartingTime.AddDays(1);
            m_StartingTime = new DateTime(tempDateTime.Date.Year, tempDateTime.Date.Month, tempDateTime.Date.Day, 
                                        m_StartingTime.Hour, m_StartingTime.Minute, m_StartingTime.Second);
        }
    }
    #endregion AutoGap Class

}
