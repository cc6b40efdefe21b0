/*
 * Holds the settings of one WMR logger and moves them between fields, XML and report rows.
 * SaveXMLLoggerConfigSection writes a few attributes on the logger element plus five child
 * elements (MessageTimes, NetworkSetup, EventThresholds, ChannelDetails, AlarmDetails).
 * LoadXMLLoggerConfigSection reads them back only when the element name equals LoggerFamily, and
 * skips any child group that is absent, so those fields keep their defaults. Times are stored as
 * short time strings and read back through ParseTime. GetCustomLoggerInfo turns the same fields
 * into label/value pairs for the "getreportsitedetails" message.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using DalleRex.CommonData;
using System.Resources;
using System.Reflection;
using System.Globalization;

namespace Valmebex.Logger.XiLog.Wmr.DB
{
	/// <summary>
	/// WMR Logger Configuration.
	/// </summary>
	public class XiLogWMRLoggerConfig : LoggerConfig
	{
		#region Private Member Variables
        private ResourceManager m_objResourceManager = new ResourceManager("WmrLoggerDB.Language", Assembly.GetExecutingAssembly());
		private string m_strHostNumber = "";
		private string m_strAlarmNumber = "";
		private string m_strMeterNumberA = "";
		private string m_strMeterNumberB = "";
		private int m_intCredit;
		/// <summary>
		/// Defaults to today's date at 10:00. Only the time of day is saved (ToShortTimeString) and
		/// reported ("HH:mm"), so the date part is lost on a save/load round trip.
		/// </summary>
		private DateTime m_strMessageReceiveTime = new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,10,0,0,0);
		/// <summary>
		/// Defaults to today at 07:00; handled like the receive time.
		/// </summary>
		private DateTime m_strMessageTransmitTime = new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,7,0,0,0);
		/// <summary>
		/// Period and Day are reported as the SMS transmit period and transmit start, and are saved
		/// as plain integers.
		/// </summary>
		private int m_intPeriod = 1;
		private int m_intDay = 5;
		/// <summary>
		/// Stored as an int and cast to WmrSensorType.SensorEnum when reporting; the default 0 is
		/// NoLogging.
		/// </summary>
		private int m_intSensorType;
		private int m_intSMSReportFlag = 1;
		/// <summary>
		/// Both unit fields are cast to DataUnitsEnum for report text. The channel config also
		/// reads FlowRateUnits when it formats its pulse value.
		/// </summary>
		private int m_intFlowTotalUnits;
		private int m_intFlowRateUnits;
		/// <summary>
		/// Cast to MessageFormat.MessageFormatEnum when the report shows the message format.
		/// </summary>
		private int m_intReportType = 1;
		/// <summary>
		/// Defaults to 02:00 today; saved as a short time string and reported as the minimum night
		/// flow window.
		/// </summary>
		private DateTime m_strMinFlowRateWindow = new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,2,0,0,0);
		private bool m_blnSMSReceipt = true;
		/// <summary>
		/// Kept as text and saved verbatim in the Network attribute.
		/// </summary>
		private string m_strNetwork = "0";
		private bool m_blnSyncGSM = false;
		/// <summary>
		/// It is saved and loaded with ToString and GetXMLAttributeInt.
		/// </summary>
		private int m_intGMTOffset = 0; 
		private bool m_blnXMS = false;
		
		/// <summary>
		/// The A fields belong to the first channel and the B fields to the second. The enable
		/// flags only decide whether a threshold appears in the report; all four thresholds are
		/// saved regardless.
		/// </summary>
		private bool m_blnEnableHighAlarmA = false;
		private bool m_blnEnableLowAlarmA = false;
		private bool m_blnEnableHighAlarmB = false;
		private bool m_blnEnableLowAlarmB = false;
		private float m_fHighAlarmA;
		private float m_fLowAlarmA;
		private float m_fHighAlarmB;
		private float m_fLowAlarmB;

		private bool m_ChangeAlarmValue = false;
		/// <summary>
		/// Saved with ToString and loaded with GetXMLAttributeByte, so it stays in the 0–255 range.
		/// </summary>
		private byte m_CableCutAlarmTrigger;
		private string m_CableCutAlarmText = "";
		private string m_DoorAlarmText = "";
		private string m_CommisionModeAlarmText = "";
		/// <summary>
		/// Persisted under the attribute name "CMON", not under the field or property name.
		/// </summary>
		private bool m_blnCMOM = false;

        
        #endregion

		#region Public Member Variables
		#endregion

		#region Constructors
		/// <summary>
		/// Contructor.
		/// </summary>
		public XiLogWMRLoggerConfig()
		{
		}
		#endregion


		#region Private Methods
		/// <summary>
		/// Tries the invariant culture first and falls back to DateTime.Parse with the current
		/// culture. If both fail, for example on an empty attribute, DateTime.Parse throws
		/// FormatException and the load stops at that field.
		/// </summary>
		private static DateTime ParseTime(string strTime)
		{
			DateTime dtTime;
			if (DateTime.TryParse(strTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtTime))
			{
				return dtTime;
			}
			return DateTime.Parse(strTime);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Pairs this logger with XiLogWMRChannelConfig. That class casts its LoggerConfig back to
		/// this type to read FlowRateUnits.
		/// </summary>
		public override Type GetChannelConfigType()
		{
			return typeof(XiLogWMRChannelConfig);
		}



		/// <summary>
		/// Serialise.
		/// </summary>
		/// <param name="objLoggerConfigElement"></param>
		protected override void SaveXMLLoggerConfigSection(System.Xml.XmlElement objLoggerConfigElement)
		{
			// The base attributes go first; the WMR attributes below are added to the same
			// element.
			base.SaveXMLLoggerConfigSection(objLoggerConfigElement);

			objLoggerConfigElement.SetAttribute("HostNumber",HostNumber.ToString());
			objLoggerConfigElement.SetAttribute("AlarmNumber",AlarmNumber.ToString());
			objLoggerConfigElement.SetAttribute("MeterNumberA",MeterNumberA.ToString());
			objLoggerConfigElement.SetAttribute("MeterNumberB",MeterNumberB.ToString());
			objLoggerConfigElement.SetAttribute("Credit",Credit.ToString());
			// Written as "True"/"False"; the load reads it back with a default of false when the
			// attribute is missing.
			objLoggerConfigElement.SetAttribute("CMON",CommissioningModeOn.ToString());

			// The child element names here must match the names LoadXMLLoggerConfigSection looks
			// up, or that group is skipped on load.
			XmlElement objMessageTimesElement = objLoggerConfigElement.AppendChild(base.XMLDocument.CreateElement("MessageTimes")) as XmlElement;
			// ToShortTimeString follows the current culture. Load reads the value back with the
			// invariant culture first and then the current culture, so "2:00 PM" and "14:00"
			// both load under either.
			objMessageTimesElement.SetAttribute("MessageReceiveTime",MessageReceiveTime.ToShortTimeString());
			objMessageTimesElement.SetAttribute("EnableSMSReceipt",EnableSMSReceipt.ToString());
			objMessageTimesElement.SetAttribute("MessageTransmitTime",MessageTransmitTime.ToShortTimeString());
			objMessageTimesElement.SetAttribute("Period",Period.ToString());
			objMessageTimesElement.SetAttribute("Day",Day.ToString());
			
            XmlElement objNetworkSetupElement = objLoggerConfigElement.AppendChild(base.XMLDocument.CreateElement("NetworkSetup")) as XmlElement;
			objNetworkSetupElement.SetAttribute("SyncGSM",SyncGSM.ToString());
			objNetworkSetupElement.SetAttribute("GMTOffset",GMTOffset.ToString());
			// The property useXMS is stored under the shorter attribute name "XMS".
			objNetworkSetupElement.SetAttribute("XMS",useXMS.ToString());
			objNetworkSetupElement.SetAttribute("Network",Network);
			
			XmlElement objEventThresholdsElement = objLoggerConfigElement.AppendChild(base.XMLDocument.CreateElement("EventThresholds")) as XmlElement;
			// F2 fixes two decimals, so a threshold of 3.5 is written as "3.50".
			objEventThresholdsElement.SetAttribute("HighA",HighAlarmA.ToString("F2"));
			objEventThresholdsElement.SetAttribute("EnableHighA",EnableHighAlarmA.ToString());
			objEventThresholdsElement.SetAttribute("LowA",LowAlarmA.ToString("F2"));
			objEventThresholdsElement.SetAttribute("EnableLowA",EnableLowAlarmA.ToString());
			objEventThresholdsElement.SetAttribute("HighB",HighAlarmB.ToString("F2"));
			objEventThresholdsElement.SetAttribute("EnableHighB",EnableHighAlarmB.ToString());
			objEventThresholdsElement.SetAttribute("LowB",LowAlarmB.ToString("F2"));
			objEventThresholdsElement.SetAttribute("EnableLowB",EnableLowAlarmB.ToString());

            XmlElement objChannelDetailsElement = objLoggerConfigElement.AppendChild(base.XMLDocument.CreateElement("ChannelDetails")) as XmlElement;
			// Integer codes are written as numbers, e.g. the Independant sensor type is saved as
			// "12".
			objChannelDetailsElement.SetAttribute("SensorType",SensorType.ToString());
			objChannelDetailsElement.SetAttribute("SMSReportFlag",SMSReportFlag.ToString());
			objChannelDetailsElement.SetAttribute("FlowTotalUnits",FlowTotalUnits.ToString());
			objChannelDetailsElement.SetAttribute("FlowRateUnits",FlowRateUnits.ToString());
			objChannelDetailsElement.SetAttribute("ReportType",ReportType.ToString());
			// Uses the same culture-dependent short time format as the message times, so it also
			// goes through ParseTime on load.
			objChannelDetailsElement.SetAttribute("MinFlowRateWindow",MinFlowRateWindow.ToShortTimeString());
			
			XmlElement objAlarmDetailsElement = objLoggerConfigElement.AppendChild(base.XMLDocument.CreateElement("AlarmDetails")) as XmlElement;
			objAlarmDetailsElement.SetAttribute("CableCutAlarmTrigger", CableCutAlarmTrigger.ToString());
			objAlarmDetailsElement.SetAttribute("CableCutAlarmText", CableCutAlarmText);
			objAlarmDetailsElement.SetAttribute("DoorAlarmText", DoorAlarmText);
			objAlarmDetailsElement.SetAttribute("CommisionModeAlarmText", CommisionModeAlarmText);

		}

		/// <summary>
		/// Deserialise data from XML.
		/// </summary>
		/// <param name="objLoggerConfigNode"></param>
		protected override void LoadXMLLoggerConfigSection(XmlElement objLoggerConfigNode)
		{
			// An element for any other logger family is ignored completely, including the base
			// section, so every field keeps its current value.
			if (objLoggerConfigNode.Name == this.LoggerFamily)
			{
				base.LoadXMLLoggerConfigSection(objLoggerConfigNode);
				HostNumber = GetXMLAttributeString(objLoggerConfigNode,"HostNumber","");
                AlarmNumber = GetXMLAttributeString(objLoggerConfigNode, "AlarmNumber", "");
                MeterNumberA = GetXMLAttributeString(objLoggerConfigNode, "MeterNumberA", "");
                MeterNumberB = GetXMLAttributeString(objLoggerConfigNode, "MeterNumberB", "");
                // A missing CMON attribute yields false.
                CommissioningModeOn = GetXMLAttributeBool(objLoggerConfigNode, "CMON", false);
				
				// The Credit setter drops values of 0 or less, so a stored "0" leaves the current
				// credit unchanged.
				Credit = GetXMLAttributeInt(objLoggerConfigNode, "Credit", "");
				
				// GetElementsByTagName searches all descendants; only the first match of each
				// group is read.
				XmlNodeList objMessageTimesNodeList = objLoggerConfigNode.GetElementsByTagName("MessageTimes");
				string mr;
				if (objMessageTimesNodeList.Count>0)
				{
					mr = GetXMLAttributeString(objMessageTimesNodeList[0], "MessageReceiveTime", "");
					// ParseTime can throw here, before any of the later groups are read.
					MessageReceiveTime = ParseTime(mr);
                    
					 EnableSMSReceipt = GetXMLAttributeBoolean(objMessageTimesNodeList[0], "EnableSMSReceipt", "");

					string mt = GetXMLAttributeString(objMessageTimesNodeList[0], "MessageTransmitTime", "");
					MessageTransmitTime = ParseTime(mt);

					Period = GetXMLAttributeInt(objMessageTimesNodeList[0], "Period", "");

					Day = GetXMLAttributeInt(objMessageTimesNodeList[0], "Day", "");
				}
				
				XmlNodeList objNetworkSetupNodeList = objLoggerConfigNode.GetElementsByTagName("NetworkSetup");
				string net;
				if (objNetworkSetupNodeList.Count>0)
				{
					SyncGSM=GetXMLAttributeBoolean(objNetworkSetupNodeList[0], "SyncGSM","");
					GMTOffset=GetXMLAttributeInt(objNetworkSetupNodeList[0], "GMTOffset","");
					useXMS=GetXMLAttributeBoolean(objNetworkSetupNodeList[0], "XMS","");
					net=GetXMLAttributeString(objNetworkSetupNodeList[0], "Network","");
                    // Assigned through the property, so Network holds exactly the stored text.
                    Network = net;
				}
				
				XmlNodeList objEventThresholdsNodeList = objLoggerConfigNode.GetElementsByTagName("EventThresholds");
				if (objEventThresholdsNodeList.Count > 0)
				{
					HighAlarmA=GetXMLAttributeFloat(objEventThresholdsNodeList[0], "HighA", "");
					EnableHighAlarmA=GetXMLAttributeBoolean(objEventThresholdsNodeList[0], "EnableHighA", "");
					LowAlarmA=GetXMLAttributeFloat(objEventThresholdsNodeList[0], "LowA", "");
					EnableLowAlarmA=GetXMLAttributeBoolean(objEventThresholdsNodeList[0], "EnableLowA", "");
					HighAlarmB=GetXMLAttributeFloat(objEventThresholdsNodeList[0], "HighB", "");
					EnableHighAlarmB=GetXMLAttributeBoolean(objEventThresholdsNodeList[0], "EnableHighB", "");
					LowAlarmB=GetXMLAttributeFloat(objEventThresholdsNodeList[0], "LowB", "");
					EnableLowAlarmB=GetXMLAttributeBoolean(objEventThresholdsNodeList[0], "EnableLowB", "");
				}
				
				XmlNodeList objChannelDetailsNodeList = objLoggerConfigNode.GetElementsByTagName("ChannelDetails");
				string mrfw;
				if (objChannelDetailsNodeList.Count > 0)
				{
					// Raw integer codes are restored as they are; they are only checked against
					// the enums when the report casts them.
					SensorType = GetXMLAttributeInt(objChannelDetailsNodeList[0], "SensorType", "");
					SMSReportFlag = GetXMLAttributeInt(objChannelDetailsNodeList[0], "SMSReportFlag", "");
					FlowTotalUnits = GetXMLAttributeInt(objChannelDetailsNodeList[0], "FlowTotalUnits", "");
					FlowRateUnits = GetXMLAttributeInt(objChannelDetailsNodeList[0], "FlowRateUnits", "");
					ReportType = GetXMLAttributeInt(objChannelDetailsNodeList[0], "ReportType", "");
					mrfw = GetXMLAttributeString(objChannelDetailsNodeList[0], "MinFlowRateWindow", "");
					MinFlowRateWindow = ParseTime(mrfw);
				}
				
			    XmlNodeList objAlarmDetailsNodeList = objLoggerConfigNode.GetElementsByTagName("AlarmDetails");
				if (objAlarmDetailsNodeList.Count > 0)
				{
					// Alarm texts are restored verbatim, with no NUL stripping as in HostNumber
					// and AlarmNumber.
					this.CableCutAlarmTrigger = GetXMLAttributeByte(objAlarmDetailsNodeList[0], "CableCutAlarmTrigger", "");
					this.CableCutAlarmText = GetXMLAttributeString(objAlarmDetailsNodeList[0], "CableCutAlarmText", "");
					this.DoorAlarmText = GetXMLAttributeString(objAlarmDetailsNodeList[0], "DoorAlarmText", "");
					this.CommisionModeAlarmText = GetXMLAttributeString(objAlarmDetailsNodeList[0], "CommisionModeAlarmText", "");
				}

			}

        }

		/// <summary>
		/// Gets Logger Info from passed message.
		/// </summary>
		/// <param name="strMessage"></param>
		/// <param name="arData"></param>
		/// <returns></returns>
		public override bool GetCustomLoggerInfo(string strMessage, ref ArrayList arData)
		{
			// The base call runs first; the method returns true if either the base or this switch
			// handled the message.
			bool blnHandled = base.GetCustomLoggerInfo(strMessage, ref arData);
			// Lower-casing makes the match case-insensitive, so "GetReportSiteDetails" also
			// matches.
			string lower = strMessage.ToLower();
			switch(lower)
			{
				case "getreportsitedetails":
					// Rows are added in pairs, a resource label followed by its value; the reader
					// depends on this order.
					arData.Add(m_objResourceManager.GetString("srHostNumber"));
					arData.Add(m_strHostNumber);

					arData.Add(m_objResourceManager.GetString("srAlarmNumber"));
					arData.Add(m_strAlarmNumber);
                    
					arData.Add(m_objResourceManager.GetString("srSyncGSM"));
					arData.Add(m_blnSyncGSM.ToString());

					// A code outside the enum, such as 3, still casts, but GetDescription has no
					// matching case and returns an empty string.
					WmrSensorType objSensortType = new WmrSensorType((WmrSensorType.SensorEnum)m_intSensorType);
					arData.Add(m_objResourceManager.GetString("srSensorType"));
					arData.Add(objSensortType.ToString());
					arData.Add(m_objResourceManager.GetString("srFlowRateUnits"));
					arData.Add(DataUnitsType.GetDescription((DataUnitsEnum)m_intFlowRateUnits,true));
					arData.Add(m_objResourceManager.GetString("srFlowTotalUnits"));
					arData.Add(DataUnitsType.GetDescription((DataUnitsEnum)m_intFlowTotalUnits,true));
					// An empty pair separates the site block from the channel blocks.
					arData.Add("");
					arData.Add("");

					//Chanel 1
					arData.Add(this.SiteName);
					arData.Add("");
					arData.Add(m_objResourceManager.GetString("srMeterNumber"));
					arData.Add(m_strMeterNumberA);
					// Each threshold row is added only when its enable flag is set, so a block
					// holds between one and three pairs.
					if (this.m_blnEnableHighAlarmA)
					{
						arData.Add(m_objResourceManager.GetString("srHighAlarm"));
						arData.Add(m_fHighAlarmA.ToString("F2"));
					}
					if (this.m_blnEnableLowAlarmA)
					{
						arData.Add(m_objResourceManager.GetString("srLowAlarm"));
						arData.Add(m_fLowAlarmA.ToString("F2"));
					}
					arData.Add("");
					arData.Add("");

					// The second channel block, built from the B fields and VirtualSiteName,
					// appears only for the Independant sensor type (12).
					if (objSensortType.enSensor == WmrSensorType.SensorEnum.Independant)
					{
						//Chanel 2
						arData.Add(this.VirtualSiteName);
						arData.Add("");
						arData.Add(m_objResourceManager.GetString("srMeterNumber"));
						arData.Add(m_strMeterNumberB);
						if (this.m_blnEnableHighAlarmB)
						{
							arData.Add(m_objResourceManager.GetString("srHighAlarm"));
							arData.Add(m_fHighAlarmB.ToString("F2"));
						}
						if (this.m_blnEnableLowAlarmB)
						{
							arData.Add(m_objResourceManager.GetString("srLowAlarm"));
							arData.Add(m_fLowAlarmB.ToString("F2"));
						}
						arData.Add("");
						arData.Add("");
					}
					arData.Add(m_objResourceManager.GetString("srMessageFormat"));
					arData.Add(MessageFormat.GetDescription((MessageFormat.MessageFormatEnum)m_intReportType,false));
					// The receipt time pair is left out entirely when SMS receipt is disabled.
					if (this.m_blnSMSReceipt)
					{
						arData.Add(m_objResourceManager.GetString("srSMSReceiptTime"));
						// "HH:mm" gives a 24-hour time, e.g. 14:05, whatever the current culture.
						arData.Add(m_strMessageReceiveTime.ToString("HH:mm"));
					}
					arData.Add(m_objResourceManager.GetString("srSMSTransmitTime"));
					arData.Add(m_strMessageTransmitTime.ToString("HH:mm"));
					arData.Add(m_objResourceManager.GetString("srSMSTransmitStart"));
					arData.Add(m_intDay.ToString());
					arData.Add(m_objResourceManager.GetString("srSMSTransmitPeriod"));
					arData.Add(m_intPeriod.ToString());
					arData.Add(m_objResourceManager.GetString("srMinNightFlowWindow"));
					arData.Add(this.m_strMinFlowRateWindow.ToString("HH:mm"));
					// Marks the message as handled even if the base did not handle it.
					blnHandled = true;
					break;
			}
			return blnHandled;
		}

        #endregion

        #region Properties
        public bool SyncGSM
        {
            get { return m_blnSyncGSM; }
            set { m_blnSyncGSM = value; }
        }
        public int GMTOffset
        {
            get { return m_intGMTOffset; }
            set { m_intGMTOffset = value; }
        }
        public bool useXMS
        {
            get { return m_blnXMS; }
            set { m_blnXMS = value; }
        }
		public string Network
		{
			get { return m_strNetwork; }
			set {m_strNetwork = value;}
        }

		public string HostNumber
		{
			get {return m_strHostNumber;}
            // Strips NUL characters, e.g. "0123\0\0" becomes "0123". A null value throws
            // NullReferenceException here.
            set { m_strHostNumber = value.Replace("\0", ""); }
		}
		public string AlarmNumber
		{
			get {return m_strAlarmNumber;}
            set { m_strAlarmNumber = value.Replace("\0", ""); }
		}
		public string MeterNumberA
		{
			get {return m_strMeterNumberA;}
			set {m_strMeterNumberA=value;}
		}
		public string MeterNumberB
		{
			get {return m_strMeterNumberB;}
			set {m_strMeterNumberB=value;}
		}
		public int Credit
		{
			get {return m_intCredit;}
			set
            {
                // Zero and negative credits are silently ignored, so the field can only hold its
                // initial 0 or a positive value.
                if (value > 0)
                {
                    m_intCredit = value;
                }
            }
		}
		public DateTime MessageReceiveTime
		{
			get {return m_strMessageReceiveTime;}
			set {m_strMessageReceiveTime=value;}
		}
		public bool EnableSMSReceipt
		{
			get {return m_blnSMSReceipt;}
			set {m_blnSMSReceipt=value;}
		}
		public DateTime MessageTransmitTime
		{
			get {return m_strMessageTransmitTime;}
			set {m_strMessageTransmitTime=value;}
		}
		public int Period
		{
			get {return m_intPeriod;}
			set {m_intPeriod=value;}
		}
		public int Day
		{
			get {return m_intDay;}
			set {m_intDay=value;}
		}
		public int SensorType
		{
			get {return m_intSensorType;}
			set {m_intSensorType=value;}
		}
		public int SMSReportFlag
		{
			get {return m_intSMSReportFlag;}
			set {m_intSMSReportFlag=value;}
		}
		public int FlowTotalUnits
		{
			get {return m_intFlowTotalUnits;}
			set {m_intFlowTotalUnits=value;}
		}
		public int FlowRateUnits
		{
			get {return m_intFlowRateUnits;}
			set {m_intFlowRateUnits=value;}
		}
		public int ReportType
		{
			get {return m_intReportType;}
			set {m_intReportType=value;}
		}
		public DateTime MinFlowRateWindow
		{
			get {return m_strMinFlowRateWindow;}
			set {m_strMinFlowRateWindow=value;}
		}
		public bool EnableHighAlarmA
		{
			get {return m_blnEnableHighAlarmA;}
			set {m_blnEnableHighAlarmA=value;}
		}
		public bool EnableLowAlarmA
		{
			get {return m_blnEnableLowAlarmA;}
			set {m_blnEnableLowAlarmA=value;}
		}
		public bool EnableHighAlarmB
		{
			get {return m_blnEnableHighAlarmB;}
			set {m_blnEnableHighAlarmB=value;}
		}
		public bool EnableLowAlarmB
		{
			get {return m_blnEnableLowAlarmB;}
			set {m_blnEnableLowAlarmB=value;}
		}
		public float HighAlarmA
		{
			get {return m_fHighAlarmA;}
			set {m_fHighAlarmA=value;}
		}
		public float LowAlarmA
		{
			get {return m_fLowAlarmA;}
			set {m_fLowAlarmA=value;}
		}
		public float HighAlarmB
		{
			get {return m_fHighAlarmB;}
			set {m_fHighAlarmB=value;}
		}
		public float LowAlarmB
		{
			get {return m_fLowAlarmB;}
			set {m_fLowAlarmB=value;}
		}
		public bool ChangeAlarmValue
		{
			get { return m_ChangeAlarmValue; }
			set { m_ChangeAlarmValue = value; }
		}

		public byte CableCutAlarmTrigger
		{
			get { return m_CableCutAlarmTrigger; }
			set { m_CableCutAlarmTrigger = value; }
		}

		public string CableCutAlarmText
		{
			get { return m_CableCutAlarmText; }
			set { m_CableCutAlarmText = value; }
		}
		public string DoorAlarmText
		{
			get { return m_DoorAlarmText; }
			set { m_DoorAlarmText = value; }
		}
		public string CommisionModeAlarmText
		{
			get { return m_CommisionModeAlarmText; }
			set { m_CommisionModeAlarmText = value; }
		}
		public bool CommissioningModeOn { get => m_blnCMOM; set => m_blnCMOM = value; }

		public bool IsVersion2_11orGreater()
        {
			// Returns false for a null or empty version. Otherwise it compares the version as a
			// decimal number, so "2.2" counts as greater than "2.11", and text that is not a
			// number throws FormatException.
			return !string.IsNullOrEmpty(this.SoftwareVersion) && Convert.ToSingle(this.SoftwareVersion) >= 2.11f;
		}
		#endregion

    }
}
