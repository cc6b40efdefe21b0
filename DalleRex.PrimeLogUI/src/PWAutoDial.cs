/*
 * Reads a list of remote sites over a modem on a repeating schedule and keeps the schedule in
 * Settings.xml. The host sets Host and calls Init, which takes the database, creates the threading
 * timer and subscribes to database events. A database build runs LoadSettings, which fills the
 * site list and calls ActivateAutoDial to arm the timer for the next StartTime. Each timer
 * callback runs RunAutoDial, which passes every site to AutoDialObject until the shared
 * CompletedAutoDials counter reaches the list size, then moves StartTime on, saves and rearms.
 * Logger events from each read switch the tray icon and drive a 400 ms blinking timer.
 */
using System;
using System.Windows.Forms;

using System.Threading;
using System.Collections;
using System.Reflection;
using System.Resources;
using System.Xml;
using System.Drawing;
using System.Globalization;

using DalleRex.CommonData;
using Valmebex.Utilities;
using DalleRex.CommonLib;
using DalleRex.PlugIn;
using DalleRex.DataBaseLibrary;
using DalleRex.PrimeLogControl;
using Valmebex.SerialComms;
using Valmebex.ModemComms;
using DalleRex.PrimeLogApplications;

using System.Diagnostics;
namespace DalleRex.PrimeLogUI
{
	/// <summary>
	/// Host must be set before Init, because Init and Term reach the database only through it.
	/// </summary>
	public class PWAutoDial : IPlugBI
	{
		#region substructures
		/// <summary>
		/// Values go to the host as ints and come back through CreateForm and the form properties:
		/// 0 is the schedule form and 1 is the activity log.
		/// </summary>
		private enum FormID : int
		{
			AutoDial = 0,
			ActivityLog = 1,
		}

		#endregion

		#region constants

        /// <summary>
        /// LoadSettings and SaveSettings switch the thread culture to this while they write or
        /// parse the start time and interval, so Settings.xml reads back the same whatever the
        /// machine's regional settings are.
        /// </summary>
        public const string DEFAULT_CULTURE= "en-GB";		
		#endregion

		#region MESSAGE_LOG

		/// <summary>
		/// Holds the AutoDialObject sites. LoadSettings fills it, it is sorted before each round
		/// and each save, and RunAutoDial, the database event handlers and the Objects property all
		/// share it.
		/// </summary>
		private System.Collections.ArrayList m_objObjects = new System.Collections.ArrayList();

		
		/// <summary>
		/// Init sets a 400 ms interval. Each tick alternates between two icons, which makes the
		/// tray icon blink.
		/// </summary>
		private System.Windows.Forms.Timer m_objStatusIconTimer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Flips on every tick to choose which of the two blink frames is shown next.
		/// </summary>
		private bool m_blnOriginalIcon = true;
		/// <summary>
		/// Icon that the next tick shows. The Dialling and SendReceive handlers set it, and the
		/// tick handler swaps it with the current icon.
		/// </summary>
		private Icon m_TempIcon;
		/// <summary>
		/// When true, the second blink frame is the Receive icon; when false it is the Connected
		/// icon.
		/// </summary>
		private bool m_blnSendReceive;
        /// <summary>
        /// RunAutoDialObject dials a site only while its Retries is below this. For example, a site
        /// starting at 0 that fails three times reaches 3 and is not dialled again this round.
        /// </summary>
        public static int MaxRetries = 3;
		/// <summary>
		/// Set by the setcommssettings command. Remote lets ActivateAutoDial arm the timer even
		/// when the modem and serial ports are the same, and it is passed to AutoDialForm.
		/// </summary>
		private enCommsSettings m_enCommsSetting = enCommsSettings.Remote;
		const int DaysInWeek = 7;
		#endregion

		#region fields
		/// <summary>
		/// Static, created in Init and disposed in Term. Every status handler writes to its
		/// StatusIcon, so none of them may run before Init.
		/// </summary>
		private static AutoDialStatus objNotificationStatus = null;
		private static ResourceManager resourceManager = 
					new ResourceManager("PrimeLogUI.Language", 
					Assembly.GetExecutingAssembly());

		private ActivityFile m_Activity = ActivityFile.Instance;
		/// <summary>
		/// When true, RunAutoDial ends the current pass and leaves the timer stopped after saving
		/// the schedule. It is reset at the end of every round.
		/// </summary>
		private bool m_blnCancelAutoDial = false;
		/// <summary>
		/// Number of sites finished this round. AutoDialObject increments it, RunAutoDial loops
		/// until it equals the list count, and the end of each round sets it back to zero.
		/// </summary>
		private int CompletedAutoDials = 0;
        
        /// <summary>
        /// Created in Init. RunAutoDial and ActivateAutoDial rearm it with an infinite period, so
        /// after either has run it fires once per scheduled start.
        /// </summary>
        private System.Threading.Timer m_thrdTimer = null;
		/// <summary>
		/// Backs StartTime. It holds the current time until LoadSettings reads a saved start.
		/// </summary>
		private System.DateTime m_objDateTime = System.DateTime.Now;
		/// <summary>
		/// Backs Interval, which defaults to one day.
		/// </summary>
		private System.TimeSpan m_objTimeSpan = new System.TimeSpan(1,0,0,0);
		private System.TimeSpan m_objAutoDialTimeOutPeriod = new System.TimeSpan(0, 1, 0);



		private bool m_blnDaily = false;
		private bool m_blnDialToday = false;
		private bool m_blnDialling = false;
		/// <summary>
		/// Backs UpdateClock. It is passed to every ReadBack and is saved in and loaded from
		/// Settings.xml.
		/// </summary>
		private bool m_blnUpdateClock = false;

		/// <summary>
		/// Replaced each time MenuItems is read.
		/// </summary>
		private PWMenuItem  m_objAutoDial = null;
		private DataBase m_objDataBase = null;
		
		/// <summary>
		/// Set by Exec. ActivateAutoDial compares the Port values of these two settings, and the
		/// modem settings build each Logger.
		/// </summary>
		private ModemPortSettings m_objModemPortSettings = null;
		private SerialPortSettings m_objSerialPortSettings = null;

		/// <summary>
		/// When true, AutoDialObject waits for the modem's call state to reach DCONN before reading
		/// a site.
		/// </summary>
		private bool m_blnAlarmReceive = false;
		private bool m_blnAutoDialEnabled = false;

		/// <summary>
		/// Static. It is set for the length of each site read and passed to ReadConfig and
		/// ReadBack. RunAutoDial skips the dialling loop while it is true.
		/// </summary>
		private static bool m_blnAutoDialInProgress = false;
		private Thread objThread;
        
		/// <summary>
		/// When true, sites that sort before m_strResumeSite (compared without case) are marked
		/// completed without dialling for one round.
		/// </summary>
		private bool m_blnResumeAutoDial = false;
		private string m_strResumeSite = "";
		/// <summary>
		/// Set by the remotedatabase command and passed to AutoDialForm.
		/// </summary>
		private bool m_blnHasRemoteDatabase = false;
        #endregion

		#region PlugBI members
        /// <summary>
        /// CheckAndSaveSettings compares Interval with these two values. Only these exact intervals
        /// get the past-date correction there.
        /// </summary>
        public System.TimeSpan OneDay = new System.TimeSpan(1,0,0,0);
        public System.TimeSpan SevenDays = new System.TimeSpan(7,0,0,0);
		string IPlugBI.PlugID		{ get { return "PWAutoDial"; } }
		string IPlugBI.Name			{ get { return "AutoDial";  } }
		string IPlugBI.Version		{ get { return "1.0.0.0";   } }


		private IHostBI m_objHost = null;
		IHostBI IPlugBI.Host
		{
			get { return m_objHost; }
			set { m_objHost = value; }
		}

		/// <summary>
		/// Returns false for every action.
		/// </summary>
		bool IPlugBI.Support(string strAction)
		{
			return false;
		}


		/// <summary>
		/// The order matters: the database reference must exist before the timer can fire. The
		/// status object must exist before ActivateAutoDial, which the build event reaches through
		/// LoadSettings.
		/// </summary>
		void IPlugBI.Init()
		{
			HostAppInfo pwh = m_objHost.GetAppInfo();
			m_objDataBase = (DataBase)pwh.Database; 
			
			m_thrdTimer = new System.Threading.Timer(new TimerCallback(RunAutoDial), null, 60000, 60000);   // Timer start in 1 min and recursively execute again after 1 min;

			objNotificationStatus = new AutoDialStatus();

			m_objStatusIconTimer.Interval = 400;
			m_objStatusIconTimer.Tick +=new EventHandler(m_objStatusIconTimer_Tick);
			
			DataBase objDataBase = m_objHost.GetAppInfo().Database as DataBase;
			objDataBase.OnBuildDatabaseFinishEventHandler += new BuildDatabaseFinishEventHandler(objDatabase_OnBuildDatabaseFinishEventHandler);
			objDataBase.OnRenamePWObjectEventHandler += new RenamePWObjectEventHandler(objDatabase_OnRenamePWObjectEventHandler);
			objDataBase.OnRemovePWObjectEventHandler +=new RemovePWObjectEventHandler(objDatabase_OnRemovePWObjectEventHandler);
			
		}

		/// <summary>
		/// Each new delegate built on the same target and method compares equal to the one added in
		/// Init, so these removals detach the Init subscriptions.
		/// </summary>
		void IPlugBI.Term()
		{
			if(objNotificationStatus != null)
				objNotificationStatus.Dispose();

			DataBase objDataBase = m_objHost.GetAppInfo().Database as DataBase;
			if(objDataBase != null)
			{
				objDataBase.OnBuildDatabaseFinishEventHandler -= new BuildDatabaseFinishEventHandler(objDatabase_OnBuildDatabaseFinishEventHandler);
				objDataBase.OnRenamePWObjectEventHandler -= new RenamePWObjectEventHandler(objDatabase_OnRenamePWObjectEventHandler);
				objDataBase.OnRemovePWObjectEventHandler -= new RemovePWObjectEventHandler(objDatabase_OnRemovePWObjectEventHandler);

			}
			if(m_objStatusIconTimer!= null)
				m_objStatusIconTimer.Tick -= new EventHandler(m_objStatusIconTimer_Tick);

		}

		/// <summary>
		/// Any ID other than the two FormID values gives null.
		/// </summary>
		IPlugInForm IPlugBI.CreateForm(int iPlugInFormID, object objData)
		{
			IPlugInForm objForm = null;
			switch ((FormID)iPlugInFormID)
			{
				case FormID.AutoDial:
					objForm = new AutoDialForm(this, m_enCommsSetting == enCommsSettings.Remote, m_blnHasRemoteDatabase);
					break;
				case FormID.ActivityLog:
					objForm = new ActivityLogForm(this);
					break;
				default:
					objForm = null;
					break;
			}
			return objForm;
		}
	
		/// <summary>
		/// Returns true for the settings and initialise commands. The remotedatabase command and
		/// any unknown command return false. A non-bool or non-enum ArgIn makes the casts throw,
		/// while a wrong type for the port settings leaves the field null through as.
		/// </summary>
		bool IPlugBI.Exec(PlugCmd a_objPlugCommand)
		{
			bool blnRetVal = false;
			switch(a_objPlugCommand.Cmd)
			{
				case "setmodemportsettings":
					this.m_objModemPortSettings = a_objPlugCommand.ArgIn as ModemPortSettings;
					blnRetVal = true;
					break;
				case "setserialportsettings":
					this.m_objSerialPortSettings = a_objPlugCommand.ArgIn as SerialPortSettings;
					blnRetVal = true;
					break;
				case "setalarmreceive":
					this.m_blnAlarmReceive = (bool)a_objPlugCommand.ArgIn;
					blnRetVal = true;
					break;
				case "setcommssettings":
					this.m_enCommsSetting = (enCommsSettings)a_objPlugCommand.ArgIn;
					blnRetVal = true;
					break;
				case "initialiseautodial":
					// Uses the enabled flag that LoadSettings last set. When that flag is true,
					// both port settings must already be set, because ActivateAutoDial then reads
					// both Port values.
					ActivateAutoDial(m_blnAutoDialEnabled);
					blnRetVal = true;
					break;
				case "remotedatabase":
					m_blnHasRemoteDatabase = true;
					break;
			}
			
			return blnRetVal;
		}


		void IPlugBI.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}

		PWStatusBarPanel[] IPlugBI.StatusBarPanels
		{
			get{
				return null;
			}
		}

		PWToolBar[] IPlugBI.ToolBars
		{
			get { return null; }
		}

		/// <summary>
		/// Each read builds new items and replaces m_objAutoDial. Both items sit under the
		/// srPrimeLog menu and open their forms through the host.
		/// </summary>
		PWMenuItem[] IPlugBI.MenuItems
		{
			get
			{
				m_objAutoDial = new PWMenuItem(resourceManager.GetString("srAutoDial") + "...", resourceManager.GetString("srPrimeLog"), this);
				m_objAutoDial.Click += new EventHandler(mnuPrimeLogAutoDial);

				PWMenuItem itmEventLog = new PWMenuItem(resourceManager.GetString("srModemLog") + "...", resourceManager.GetString("srPrimeLog"), this);
				itmEventLog.Click += new EventHandler(objActivityLog_Click);

				PWMenuItem[] objMenuItemArray = new PWMenuItem[2];
				objMenuItemArray[0] = m_objAutoDial;
				objMenuItemArray[1] = itmEventLog;
				
				return objMenuItemArray;
			}
		}

		PWContextMenuItem[] IPlugBI.ContextMenuItems(string a_strLoggerName, PWObject objPWObject)
		{
			return null;
		}

		PWTabPage[] IPlugBI.PropertyPages
		{
			get{ return null;}
		}


		#endregion
		#region PlugBI Main Menu Event Handlers
		/// <summary>
		/// Does nothing when sender is null. Otherwise the host creates or shows the schedule form.
		/// </summary>
		private void mnuPrimeLogAutoDial(Object sender, EventArgs e)
		{
			if (sender != null)
			{
				IPlugInForm plgInFrm = m_objHost.CreatePlugInForm(this, (int)FormID.AutoDial, null, PlugInFormFlags.None);
			}
		}
		#endregion
		#region FormEventHandlers
		
		private void objActivityLog_Click(object sender, EventArgs e)
		{
			if (sender != null)
			{
				IPlugInForm plgInFrm = m_objHost.CreatePlugInForm(this, (int)FormID.ActivityLog, null, PlugInFormFlags.None);
			}
		}

		#endregion
		#region fields

		public bool Daily
		{
			get { return m_blnDaily; }
			set { m_blnDaily = value; }
		}

		public bool DialToday
		{
			get { return m_blnDialToday; }
			set { m_blnDialToday = value; }
		}

		public bool Dialling
		{
			get { return m_blnDialling; }
			set { m_blnDialling = value; }
		}

		public bool UpdateClock
		{
			get { return m_blnUpdateClock; }
			set { m_blnUpdateClock = value; }
		}

		/// <summary>
		/// Exposed so forms can stop or rearm the schedule directly.
		/// </summary>
		public System.Threading.Timer AutoDialTimer
		{
			get {return m_thrdTimer;}
		}

		public ArrayList Objects
		{
			get{return m_objObjects;}
			set {m_objObjects = value;}
		}
		#endregion
		#region autodial
		/// <summary>
		/// Looks up the site in the database by its string form and type. If the object is found,
		/// the site is read through AutoDialObject. If it is missing, blnDeleteObject is set and
		/// RunAutoDial removes the site from the list.
		/// </summary>
		private int RunAutoDialObject(AutoDialObject objAutoDialObject, int intIndex, ref bool blnDeleteObject)
		{
			// Sites that already succeeded, or have used up their retries, are passed over, so
			// later passes of the while loop only redial sites that are still pending.
			if(objAutoDialObject.Retries < PWAutoDial.MaxRetries && objAutoDialObject.Completed == false)
			{
				objAutoDialObject.StartedCommunications = true;
                
                          
				PWObject objPWObject = m_objDataBase.FindObject(objAutoDialObject.ToString(), objAutoDialObject.m_objObjectType,  null, false);


				if(objPWObject != null)
				{
					AutoDialObject(objPWObject, objAutoDialObject);
				}
				else
				{
					blnDeleteObject = true;
				}
			}
			return intIndex++;
		}
		
		/// <summary>
		/// Timer callback, run on a thread-pool thread. It reads every site until all are finished,
		/// reports the sites that failed, resets their flags, then moves StartTime to the next
		/// slot, saves and rearms the timer as a one-shot. An empty list goes straight to
		/// rescheduling.
		/// </summary>
		private void RunAutoDial(object obj)
		{
			// Stopping first keeps the periodic Init timer from starting a second round while this
			// one is still dialling.
			m_thrdTimer.Change(Timeout.Infinite, Timeout.Infinite);
			int intIndex = 0;
			bool blnSendReport = false;
			bool deleteObject = false;
            bool blnStop = false;
            
			if (m_objObjects.Count > 0)
			{
				// Sorting uses the sites' own comparison. The sorted order is both the dial order
				// and the order that decides which sites come before the resume site.
				m_objObjects.Sort();

				if(m_blnAutoDialInProgress == false)
				{
                    m_Activity.SaveLog("", "", ">> Start Auto Dial.", enActivityMessage.AutodialStart);					try
					{
						// Each pass walks the whole list. For example, with 3 sites where one
						// fails once: pass 1 brings the count to 2, pass 2 reads the failed site
						// again and it succeeds, the count reaches 3 and the loop ends.
						while( CompletedAutoDials < m_objObjects.Count )
						{
							// Counts the sites skipped before the resume site in this pass. It is
							// reset on every pass so the stop test below compares like with like.
							int objCompletedInResumedAutodial = 0;
							bool blnResumed = false;
							foreach (AutoDialObject objAutoDialObject in m_objObjects)
							{
								if (m_blnResumeAutoDial)
								{
									// Once the resume site matches, blnResumed stays true, so
									// every site after it in sorted order is dialled as well.
									if ((objAutoDialObject.Name.ToUpper() == m_strResumeSite.ToUpper()) || blnResumed)
									{
										blnResumed = true;
										RunAutoDialObject(objAutoDialObject, intIndex, ref deleteObject);
									}
									else
									{
										// Skipped sites are marked Completed but do not increment
										// CompletedAutoDials. The resume stop test below allows
										// for them instead.
										objAutoDialObject.Completed = true;
										objCompletedInResumedAutodial++;
									}
								}
								else
								{
									RunAutoDialObject(objAutoDialObject, intIndex, ref deleteObject);
								}
							
								// A site flagged for deletion ends the current pass so the list is
								// not changed while it is being enumerated; it is removed below.
								if(deleteObject == true)
								{
									intIndex = m_objObjects.IndexOf(objAutoDialObject);
									break;
								}
								
								if(m_blnCancelAutoDial == true)
								{
									// Setting the counter to the list count ends the while loop
									// once this pass breaks out.
									CompletedAutoDials = m_objObjects.Count;
									break;
								}

							}

							if(deleteObject == true)
							{
								// Removal happens only after the foreach has ended. The next while
								// pass then starts again at the top of the shortened list.
								m_objObjects.RemoveAt(intIndex);
								deleteObject = false;
							}
							
							if (m_blnResumeAutoDial)
							{
								// For example, with 5 sites resumed at the third, every pass skips
								// 2, so the round stops once 3 sites are finished.
								if (CompletedAutoDials == (m_objObjects.Count - objCompletedInResumedAutodial))
								{
									blnStop = true;
									break;
								}
							}
						}
					}
					catch(Exception ex)
					{
						m_Activity.SaveLog("", "", ex.Message, enActivityMessage.Error);
					}
					finally
					{
						m_Activity.SaveLog("", "", "<< Auto Dial Finished. Completed " + CompletedAutoDials + " of " + m_objObjects.Count, enActivityMessage.AutodialFinish);
					}

				}

				// Each unfinished site is appended on its own line, so the later Split('\n') turns
				// the header and every name into separate list entries.
				string strEmailReport = string.Format(
					"{0} :{1}",
					resourceManager.GetString("srAutoDialFaliure"), 
					"\n");
				
				// Runs only after a finished or stopped round. Failed sites are named in the
				// report, completed sites are cleared for the next round, and every retry count
				// goes back to 0.
				if(CompletedAutoDials == m_objObjects.Count || blnStop)
				{
					foreach(AutoDialObject objAutoDialObject in m_objObjects)
					{
						if(objAutoDialObject.Completed == false)
						{
							strEmailReport += "\n";
							strEmailReport += objAutoDialObject.Name;
							blnSendReport = true;
						}
						else
						{
							objAutoDialObject.Completed = false;
						}
						if(objAutoDialObject.Retries > 0)
							objAutoDialObject.Retries = 0;
                        CompletedAutoDials--;
					}
				}
                
				if(deleteObject == true)
				{
					m_objObjects.RemoveAt(intIndex);								 
				}

				if(blnSendReport == true)
				{
					// ShowDialog blocks this timer thread, so the rescheduling below waits until
					// the user closes the report.
					ListMsgBox frm = new ListMsgBox(
						strEmailReport.Split('\n'),
						resourceManager.GetString("srAutoDial"));

					frm.ShowDialog();
				}
			}
			objNotificationStatus.StatusIcon.Text = resourceManager.GetString("srAutoDialActivated");
            // The next run is one Interval after the previous StartTime, not after now. For
            // example, with a start of 02:00 and a daily interval, the next run is 02:00 the
            // following day, so the timer delay is 24 hours less the time the round took. A start
            // that is still past moves on by whole intervals, as ActivateAutoDial does.
            StartTime += Interval;
            while (DateTime.Now > StartTime) StartTime += Interval;
			SaveSettings(AutoDialEnabled);  // To save the current time of Autodial start
			TimeSpan objDiff = this.StartTime - DateTime.Now;
			// Armed as a one-shot: the due time is the milliseconds until the new StartTime, and
			// the period is infinite.
			m_thrdTimer.Change((int)objDiff.TotalMilliseconds, Timeout.Infinite);

			// A cancelled round still saves the new start, but the timer stays off until
			// ActivateAutoDial arms it again.
			if(m_blnCancelAutoDial == true)
			{
				m_thrdTimer.Change(Timeout.Infinite, Timeout.Infinite);
			}
			// Resume applies to one round only. Clearing it here means the next round dials every
			// site from the top.
			m_blnCancelAutoDial = false;
			m_blnResumeAutoDial = false;
			CompletedAutoDials = 0;
		}


		/// <summary>
		/// Reads one site. It builds a Logger from the modem settings and hooks its status events.
		/// For a Logger object it takes the phone number from the stored configuration, reads the
		/// configuration and then the data, and saves the event and logged data. It then updates
		/// the site's Retries and Completed flags and CompletedAutoDials.
		/// </summary>
		private PWObject AutoDialObject(PWObject a_objPWObject, object a_objAutoDialObject) 
		{
			m_blnAutoDialInProgress = true;

			PWObject objSelectedLogger = null;
			Logger objLogger =null;

			try
			{
				// Prepared before dialling so that SaveLoggedData has the readings types once data
				// arrives.
				ReadingsTypeEnum[] objReadingsTypeEnum = ReadbackForm.SetUpReadingsEnum();

				objLogger = new Logger(m_objModemPortSettings);
				// Every site gets a new Logger with its own event subscriptions, and the finally
				// block disconnects it.
				objLogger.Idle += new DalleRex.PrimeLogControl.Logger.IdleEventHandler(objProcess_Idle);
				objLogger.Connected += new DalleRex.PrimeLogControl.Logger.ConnectEventHandler(objProcess_Connected);
				objLogger.Dialling += new DalleRex.PrimeLogControl.Logger.DiallingEventHandler(objProcess_Dialling);
				objLogger.Disconnected += new DalleRex.PrimeLogControl.Logger.DisconnectEventHandler(objProcess_Disconnect);
				objLogger.SendReceive += new DalleRex.PrimeLogControl.Logger.SendReceiveEventHandler(objProcess_SendReceive);

				
				AutoDialObject objAutoDialObject = a_objAutoDialObject as AutoDialObject;
				objLogger.SiteName = objAutoDialObject.Name;

				// Only database objects of Logger type are read. For other types the site's flags
				// and the counter stay as they were.
				if(a_objPWObject.DataObjectType == ObjectType.Logger)
				{
                    m_Activity.SaveLog(a_objPWObject.Name, a_objPWObject.PhoneNumber," Get Existing Configuration.");
					LoggerConfig objLoggerConfig = null;
					// When no stored configuration is found, the phone-number check is skipped and
					// the read goes ahead with the number the Logger already holds.
					if ((objLoggerConfig = m_objDataBase.GetConfigData(a_objPWObject, false)) != null)
					{
						//The logger configuration is not blank, now check that it has a phone number.
						if (objLoggerConfig.PhoneNumber == "")
						{
							m_Activity.SaveLog(objLoggerConfig.SiteName, objLoggerConfig.PhoneNumber, enActivityMessage.NoPhoneNumber);							
							// The site counts as finished and is not dialled again this round.
							objAutoDialObject.Retries = PWAutoDial.MaxRetries + 1;
							CompletedAutoDials++;
							return objSelectedLogger;
						}
						else
						{
							// Site has Phone number
							objLogger.ThisPhoneNumber = objLoggerConfig.PhoneNumber;
                            m_Activity.SaveLog(objLogger.SiteName, objLogger.ThisPhoneNumber, " Configuration Found!");
						}
					}
                    

					if(m_blnAlarmReceive == true)
					{
						while(Valmebex.ModemComms.ModemPort.TheCall.CallStates != CallState.DCONN)
                            ;  //Busy wait, for trial
					}

					// Set before ReadConfig so the configuration read dials as a pre-configured
					// call.
					objLogger.DialType = enDialType.PreConfigure; 
					enComms eComms = enComms.success;
                    m_Activity.SaveLog(objLogger.SiteName, objLogger.ThisPhoneNumber," Start Reading Configuration.");
					eComms = objLogger.ReadConfig(false, m_blnAutoDialInProgress);

					//if readconfig was successful read data
					if (eComms == enComms.success)
					{
						//Readconfig was successful
						m_Activity.SaveLog(objLogger.SiteName, objLogger.ThisPhoneNumber, "Configuration Read Successfully.");
						// Readback starts from the LastRead value that ReadConfig just obtained,
						// with End set to 0.
						objLogger.Start = objLogger.LastRead;
						objLogger.End = 0;
						m_Activity.SaveLog(objLogger.SiteName, objLogger.ThisPhoneNumber, " Start Reading Data.");
						eComms = objLogger.ReadBack(false, m_blnAutoDialInProgress, this.UpdateClock);

						if (eComms == enComms.success)
						{
							//if readback was successful save the data
							m_Activity.SaveLog(objLogger.SiteName, objLogger.ThisPhoneNumber, "Data Read Successfully.");
                            //Save event data
							ReadbackForm.SaveEventData(objLogger.EventLog, objLogger, this, m_objHost, CLPrimeLog.UsingRemoteDatabase());
							m_Activity.SaveLog(objLogger.SiteName, objLogger.ThisPhoneNumber, "Event Data Saved.");

							// Completed is set between the event-data and logged-data saves, and
							// the catch below depends on that order.
							objAutoDialObject.Completed = true;

							//save logged data
							ReadbackForm.SaveLoggedData(objReadingsTypeEnum, objLogger, this, m_objHost, CLPrimeLog.UsingRemoteDatabase());
						
							m_Activity.SaveLog(objLogger.SiteName, objLogger.ThisPhoneNumber, "Logged Data Saved.");
						
							m_Activity.SaveLog(objLogger.SiteName, objLogger.ThisPhoneNumber, "Logger Readback Successful!", enActivityMessage.TransferComplete);
						}
						else
						{
							//Increment the retry number
							objAutoDialObject.Retries++;
							m_Activity.SaveLog(objLogger.SiteName, objLogger.ThisPhoneNumber, "Reading Data Failed :" + eComms.ToString(), enActivityMessage.Error);
						}
					}
					else if (eComms == enComms.not_pre_configured)
					{
						// We should not attempt to retry reading back.
						objAutoDialObject.Retries = PWAutoDial.MaxRetries;
						m_Activity.SaveLog(objLogger.SiteName, objLogger.ThisPhoneNumber, "Reading Configuration Failed :" + eComms.ToString(), enActivityMessage.Error);
					}
					else
					{
						//Increment the retry number
						objAutoDialObject.Retries++;
						m_Activity.SaveLog(objLogger.SiteName, objLogger.ThisPhoneNumber, "Reading Configuration Failed :" + eComms.ToString(), enActivityMessage.Error);
					}

					// Here the completed counter moves when a site succeeds or reaches exactly
					// MaxRetries. This is the count that the loop in RunAutoDial waits on.
					if (objAutoDialObject.Retries == PWAutoDial.MaxRetries || objAutoDialObject.Completed)
					{
						CompletedAutoDials++;
					}
					// Cleared only on the normal path. An exception leaves StartedCommunications
					// as it was.
					objAutoDialObject.StartedCommunications = false;

				}

				m_blnAutoDialInProgress = false;
			}
			catch(Exception ex)
			{
				// A site already marked completed (its logged data failed to save) still counts
				// as finished, or the round would wait on it for ever.
				if (((AutoDialObject)a_objAutoDialObject).Completed)
					CompletedAutoDials++;
				if(objSelectedLogger != null)
					m_Activity.SaveLog(objSelectedLogger.Name, objSelectedLogger.PhoneNumber, ex.Message, enActivityMessage.Error);
				else
					m_Activity.SaveLog("Unknown", "Unknown", ex.Message, enActivityMessage.Error);
			}
			finally
			{
				m_blnAutoDialInProgress = false;
				// Disconnecting in finally drops the line after success, failure or an exception
				// alike.
				if(objLogger != null) 
					objLogger.Disconnect(false);

			}
			return objSelectedLogger;

		}

		#endregion
		#region methods
		/// <summary>
		/// Has no effect. The schedule is stopped through StopTimer or ActivateAutoDial(false).
		/// </summary>
		public void StopAutoDial()
		{
			;
		}

		/// <summary>
		/// Moves StartTime to the next given weekday at or after today and keeps its time of day.
		/// For example, on a Wednesday with Monday asked for, the start becomes today plus 7 + (1 -
		/// 3) = 5 days. A StartTime already on that weekday is left as it is.
		/// </summary>
		public void UpdateDateTime(System.DayOfWeek a_objDayOfWeek)
		{
			DateTime tempDate = DateTime.Now;

			if (this.StartTime.DayOfWeek != a_objDayOfWeek)
			{
				if (System.DateTime.Now.DayOfWeek == a_objDayOfWeek)
				{
					this.StartTime = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, this.StartTime.Hour, this.StartTime.Minute, this.StartTime.Second);
				}
				else if ((int)System.DateTime.Now.DayOfWeek < (int)a_objDayOfWeek)
				{
					tempDate = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, this.StartTime.Hour, this.StartTime.Minute, this.StartTime.Second);
					this.StartTime = tempDate.AddDays((int)a_objDayOfWeek - (int)System.DateTime.Now.DayOfWeek);
				}
				else if ((int)System.DateTime.Now.DayOfWeek > (int)a_objDayOfWeek)
				{
					tempDate = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, this.StartTime.Hour, this.StartTime.Minute, this.StartTime.Second);
					this.StartTime = tempDate.AddDays(DaysInWeek + ((int)a_objDayOfWeek - (int)System.DateTime.Now.DayOfWeek));
					if (this.StartTime.Date<System.DateTime.Now.Date) this.StartTime = this.StartTime.AddDays(DaysInWeek);
				}
			}
		}

		/// <summary>
		/// Stops the timer without touching StartTime or the enabled flag.
		/// </summary>
		public void StopTimer()
		{
			m_thrdTimer.Change(Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Rebuilds the site list and schedule from the AutoDial element of Settings.xml and then
		/// arms or disarms the timer. It returns the name of the last site read, or an empty string
		/// when there are none. Errors are logged, and the thread culture is restored on every
		/// path.
		/// </summary>
		public string LoadSettings()
		{
			string strInterval = "";
			string strStart = "";
			string strObject = "";
            CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
		    System.Threading.Thread.CurrentThread.CurrentCulture= new CultureInfo(DEFAULT_CULTURE);
            try {
              // Clearing first makes a reload after a database rebuild replace the list instead of
              // appending to it.
              m_objObjects.Clear();
              int intCount = 0; 
              ConfigFile objConfigFile = new ConfigFile(System.IO.Path.Combine(Database.DataBaseLocation, "Settings.xml"));
              if ((strStart = objConfigFile.GetString("AutoDial", "start", strStart)) != "")
			  {
				  LanguageConversion objLangCon = new LanguageConversion();
				  // Parsed with the same LanguageConversion format that SaveSettings writes.
				  StartTime = DateTime.Parse(strStart , objLangCon.DateTimeFormat);

			  }
              if ((strInterval = objConfigFile.GetString("AutoDial", "interval", strInterval)) != "")
              {
				  // Reads the TimeSpan text that SaveSettings writes, for example "1.00:00:00" for
				  // one day.
				  Interval = System.TimeSpan.Parse(strInterval);
              }
				System.Xml.XmlNodeList nodeList = objConfigFile.GetXMLChildNodes("AutoDial");
				if ((nodeList != null) && (nodeList.Count > 0)) {
					foreach(XmlNode node in nodeList) {
						XmlAttribute objAttrib = node.Attributes["name"];
						string strName = (objAttrib != null) ? objAttrib.Value: "";
						strObject = strName;
						objAttrib = node.Attributes["type"];
                        string strType = (objAttrib != null) ? objAttrib.Value: "";
						// A missing or unknown type attribute makes Enum.Parse throw. The load
						// then ends in the catch with the list partly filled and ActivateAutoDial
						// never called.
						m_objObjects.Add(new AutoDialObject(strName,(ObjectType)Enum.Parse(typeof(ObjectType),strType)));
						intCount ++;
					}
				} 
                  
			  // A missing attribute keeps the current value. ActivateAutoDial runs here, before
			  // UpdateClock and the resume settings are read below.
			  AutoDialEnabled = objConfigFile.GetBoolean("AutoDial","Enabled",AutoDialEnabled);
			  ActivateAutoDial(AutoDialEnabled);
			  m_blnUpdateClock = objConfigFile.GetBoolean("AutoDial", "UpdateClock", m_blnUpdateClock);
			  m_blnResumeAutoDial = objConfigFile.GetBoolean("AutoDial", "ResumeAutoDial", m_blnResumeAutoDial);
			  m_strResumeSite = objConfigFile.GetString("AutoDial", "ResumeSite", m_strResumeSite);

                }
                catch (Exception e)
                {
                    CLPrimeLog.LogError(this, e);
                }
                finally {
                 System.Threading.Thread.CurrentThread.CurrentCulture = oldCulture;
                }
			return strObject;
		}
		
		/// <summary>
		/// Writes a new AutoDial element holding the enabled flag, start, interval, clock and
		/// resume settings, plus one Object child per site, and hands it to SetXMLElement. It also
		/// sets AutoDialEnabled from the argument. It runs after every round, from
		/// CheckAndSaveSettings, and on rename and remove.
		/// </summary>
		public void SaveSettings(bool a_blnAutoDialEnabled)
		{
            CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture= new CultureInfo(DEFAULT_CULTURE);
			    AutoDialEnabled = a_blnAutoDialEnabled;
                ConfigFile objConfigFile = new ConfigFile(System.IO.Path.Combine(Database.DataBaseLocation, "Settings.xml"));
                System.Xml.XmlNode objNode = objConfigFile.CreateElement("AutoDial");
                XmlAttribute objAttrib = objNode.Attributes.Append(objConfigFile.CreateAttribute("Enabled"));
                objAttrib.Value = AutoDialEnabled.ToString();
                objAttrib = objNode.Attributes.Append(objConfigFile.CreateAttribute("start"));
                LanguageConversion objLangCon = new LanguageConversion();
                objAttrib.Value = StartTime.ToString(objLangCon.DateTimeFormat);
                objAttrib = objNode.Attributes.Append(objConfigFile.CreateAttribute("interval"));
                objAttrib.Value = Interval.ToString();
                objAttrib = objNode.Attributes.Append(objConfigFile.CreateAttribute("UpdateClock"));
                objAttrib.Value = m_blnUpdateClock.ToString();
                objAttrib = objNode.Attributes.Append(objConfigFile.CreateAttribute("ResumeAutoDial"));
                objAttrib.Value = m_blnResumeAutoDial.ToString();
                objAttrib = objNode.Attributes.Append(objConfigFile.CreateAttribute("ResumeSite"));
                objAttrib.Value = m_strResumeSite.ToString();
			
                // Sorting before writing makes the file order match the dial order.
                m_objObjects.Sort();
                foreach(AutoDialObject objObject in m_objObjects)
                {
                    XmlNode objChild = objNode.AppendChild(objConfigFile.CreateElement("Object"));
                    objAttrib = objConfigFile.CreateAttribute("name");
                    // The name comes from ToString, the same string RunAutoDialObject uses for the
                    // database lookup.
                    objAttrib.Value = objObject.ToString();
                    objChild.Attributes.Append(objAttrib);
                    objAttrib = objConfigFile.CreateAttribute("type");
                    objAttrib.Value = objObject.m_objObjectType.ToString();
                    objChild.Attributes.Append(objAttrib);
                    objAttrib = objConfigFile.CreateAttribute("type");
                    objAttrib.Value = objObject.m_objObjectType.ToString();
                                objChild.Attributes.Append(objAttrib);
                                objChild.Attributes.Append(objAttrib);
                }
				  objConfigFile.SetXMLElement(objNode as XmlElement);
            }
               catch (Exception e)

            {
                CLPrimeLog.LogError(this, e);
            }

            finally  { System.Threading.Thread.CurrentThread.CurrentCulture = oldCulture; }

		}

		/// <summary>
		/// Moves a start date earlier than today forward by one interval and saves, but only for
		/// daily or weekly intervals. When ActivateAutoDial has armed the timer, StartTime is
		/// already in the future, so in practice only the deactivated path changes anything here.
		/// </summary>
		private void CheckAndSaveSettings()
		{
			// Check if start date is in the past
			if ((StartTime.Date < System.DateTime.Now.Date) && (Interval == OneDay)) 
			{
				StartTime += OneDay;
				SaveSettings(AutoDialEnabled);
			} 
			else if ((StartTime.Date < System.DateTime.Now.Date) && (Interval == SevenDays))
			{
				StartTime += SevenDays;   
				SaveSettings(AutoDialEnabled);
			}
		}

		/// <summary>
		/// Shows or hides the tray icon. The timer is armed only when activation is asked for and
		/// either the modem and serial ports differ or comms are Remote; otherwise it is stopped.
		/// In both cases it finishes with CheckAndSaveSettings.
		/// </summary>
		public void ActivateAutoDial(bool a_blnActivate)
		{
			objNotificationStatus.StatusIcon.Visible = a_blnActivate;

			if(a_blnActivate == true && (m_objModemPortSettings.Port != m_objSerialPortSettings.Port || m_enCommsSetting == enCommsSettings.Remote))
			{
			    while (System.DateTime.Now > this.StartTime) this.StartTime += this.Interval;
				TimeSpan objTimeDiff = StartTime - DateTime.Now;
                m_thrdTimer.Change((int)objTimeDiff.TotalMilliseconds,Timeout.Infinite);
                objNotificationStatus.StatusIcon.Text = resourceManager.GetString("srAutoDialActivated");
			}
			else
			{
				m_thrdTimer.Change(Timeout.Infinite, Timeout.Infinite);
				objNotificationStatus.StatusIcon.Text = resourceManager.GetString("srAutoDialDeactivated");
			}
			CheckAndSaveSettings();
		}

		#endregion
		#region Events
		/// <summary>
		/// A finished database build reloads the sites and schedule, which also rearms the timer.
		/// </summary>
		private void objDatabase_OnBuildDatabaseFinishEventHandler(object sender, DataBaseBuildEventArgs e)
		{
			LoadSettings();
		}

		/// <summary>
		/// Handles only loggers with a non-empty old name. The first site whose name matches
		/// exactly, including case, is renamed. Settings are saved whether or not a site matched.
		/// </summary>
		private void objDatabase_OnRenamePWObjectEventHandler(object sender, RenamePWObjectEventArgs e)
		{
			if(e.OldName != "" && e.PWObject.DataObjectType == ObjectType.Logger)
			{
				lock(this)
				{
					foreach(AutoDialObject objAutoDialObject in this.Objects)
					{
						if(objAutoDialObject.Name == e.OldName)
						{
							objAutoDialObject.Name = e.PWObject.Name;
							break;
						}
					}
					SaveSettings(m_blnAutoDialEnabled);
				}
			}
		}

		/// <summary>
		/// Names are compared without case. Breaking straight after Remove stops the foreach,
		/// because an ArrayList enumerator is invalid once the list changes.
		/// </summary>
		private void objDatabase_OnRemovePWObjectEventHandler(object sender, PWObjectEventArgs e)
		{
			if(e.PWObject.DataObjectType == ObjectType.Logger)
			{
				lock(this)
				{
					foreach(AutoDialObject objAutoDialObject in this.Objects)
					{
						if(objAutoDialObject.Name.ToUpper() == e.PWObject.Name.ToUpper())
						{
							this.Objects.Remove(objAutoDialObject);
							break;
						}
					}

					SaveSettings(m_blnAutoDialEnabled);
				}
			}
		}

		/// <summary>
		/// Stops any blinking and shows the Idle icon with the activated text.
		/// </summary>
		private void objProcess_Idle(object sender)
		{
			this.m_objStatusIconTimer.Stop();
			Icon objIcon = Valmebex.Utilities.ResourceManagerEx.GetIcon("Idle", Assembly.GetAssembly(typeof(PWAutoDial)));
			objNotificationStatus.StatusIcon.Icon = objIcon;
			objNotificationStatus.StatusIcon.Text = resourceManager.GetString("srAutoDialActivated");
		}

		private void objProcess_Connected(object sender, ModemStatusEventArgs e)
		{
			this.m_objStatusIconTimer.Stop();
			Icon objIcon = Valmebex.Utilities.ResourceManagerEx.GetIcon("Connected", Assembly.GetAssembly(typeof(PWAutoDial)));
			objNotificationStatus.StatusIcon.Icon = objIcon;
			objNotificationStatus.StatusIcon.Text = string.Format(
				"{0} :\n{1}",
				resourceManager.GetString("srConnected"), e.SiteName);
		}

		/// <summary>
		/// The Dialling icon becomes the first blink frame, and the timer alternates it with the
		/// Connected icon.
		/// </summary>
		private void objProcess_Dialling(object sender, ModemStatusEventArgs e)
		{

			Icon objIcon = Valmebex.Utilities.ResourceManagerEx.GetIcon("Dialling", Assembly.GetAssembly(typeof(PWAutoDial)));
			objNotificationStatus.StatusIcon.Icon = objIcon;
			objNotificationStatus.StatusIcon.Text = string.Format(
				"{0} : {1}\n{2}",
				resourceManager.GetString("srDialling"), e.PhoneNumber, e.SiteName);
			
			//Stop Icon Animation, then start again.
			m_TempIcon = objIcon;
			m_blnSendReceive = false;
			m_objStatusIconTimer.Start();

		}

		private void objProcess_Disconnect(object sender)
		{
			m_objStatusIconTimer.Stop();
			m_blnSendReceive =false;
			Icon objIcon = Valmebex.Utilities.ResourceManagerEx.GetIcon("Idle", Assembly.GetAssembly(typeof(PWAutoDial)));
			objNotificationStatus.StatusIcon.Icon = objIcon;
			objNotificationStatus.StatusIcon.Text = resourceManager.GetString("srDisconnected");
		}

		/// <summary>
		/// Same as Dialling, but the alternate frame is the Receive icon.
		/// </summary>
		private void objProcess_SendReceive(object sender, ModemStatusEventArgs e)
		{
			Icon objIcon = Valmebex.Utilities.ResourceManagerEx.GetIcon("Send", Assembly.GetAssembly(typeof(PWAutoDial)));
			objNotificationStatus.StatusIcon.Icon = objIcon;
			objNotificationStatus.StatusIcon.Text = string.Format(
				"{0}\n{1}",
				resourceManager.GetString("srReadback"), e.SiteName);
			
			//Stop Icon Animation, then start again.
			m_TempIcon = objIcon;
			m_blnSendReceive = true;
			m_objStatusIconTimer.Start();
		}


		/// <summary>
		/// For example, after SendReceive: tick 1 shows Send, tick 2 saves Send and shows Receive,
		/// tick 3 shows Send again. The phase in m_blnOriginalIcon carries over from one status to
		/// the next.
		/// </summary>
		private void m_objStatusIconTimer_Tick(object sender, EventArgs e)
		{
			lock(objNotificationStatus.StatusIcon.Icon)
			{
				if(m_blnOriginalIcon == true)
				{
					objNotificationStatus.StatusIcon.Icon = m_TempIcon;
					m_blnOriginalIcon =false;
				}
				else
				{
					m_TempIcon = objNotificationStatus.StatusIcon.Icon;
					if(m_blnSendReceive == true)
					{
						objNotificationStatus.StatusIcon.Icon = Valmebex.Utilities.ResourceManagerEx.GetIcon("Receive", Assembly.GetAssembly(typeof(PWAutoDial)));
					}
					else
					{
						objNotificationStatus.StatusIcon.Icon = Valmebex.Utilities.ResourceManagerEx.GetIcon("Connected", Assembly.GetAssembly(typeof(PWAutoDial)));
					}
					m_blnOriginalIcon =true; 
				}
			}
		}
		#endregion


		#region Autodial Properties

		
		/// <summary>
		/// Next scheduled round. RunAutoDial advances it after each round, and ActivateAutoDial
		/// moves it past the present.
		/// </summary>
		public DateTime StartTime
		{
			get {return m_objDateTime;}
			set { m_objDateTime = value;}
		}

		public TimeSpan Interval
		{
			get {return m_objTimeSpan; }
			set {m_objTimeSpan = value;}
		}

		/// <summary>
		/// Gives the open schedule form from the host, or null when it is not open.
		/// </summary>
		public AutoDialForm frmAutoDial
		{
			get 
			{
                return m_objHost.GetPlugInForm(this, 
                           (int)FormID.AutoDial) as AutoDialForm;
			}
		}

		public ActivityLogForm frmActivityLog
		{
			get 
			{
				return m_objHost.GetPlugInForm(this, 
						(int)FormID.ActivityLog) as ActivityLogForm;
			}
		}

		public DataBase Database 
		{
			get {return m_objDataBase;}
		}
		
		public string ResumeSite
		{
			get {return m_strResumeSite;}
			set {m_strResumeSite = value;}
		}
		public bool ResumeAutoDial
		{
			get {return m_blnResumeAutoDial;}
			set {m_blnResumeAutoDial = value;}
		}

		public bool AutoDialEnabled
		{
			get {return m_blnAutoDialEnabled;}
			set {m_blnAutoDialEnabled = value;}
		}
		
		public string NotificationStatusText
		{
			get {return objNotificationStatus.StatusIcon.Text;}
			set{objNotificationStatus.StatusIcon.Text = value;}
		}

		/// <summary>
		/// Static, so every instance shares the one in-progress flag.
		/// </summary>
		public static bool AutoDialInProgress
		{
			get { return m_blnAutoDialInProgress; }
			set { m_blnAutoDialInProgress = value; }
		}
		#endregion

	}
}
