/*
 * Maps each meter alarm value to a localised label read from the WmrLoggerDB.Language resources,
 * and maps a label back to its value. An instance holds one alarm value, and its Description and
 * ToString come from the static GetDescription. Parse reverses the mapping by walking every enum
 * value and comparing that value's label with the given text. GetAllAlarms exposes the full value
 * list. Labels follow the current UI culture, so text passed to Parse must be in the same language
 * as the labels.
 */
using System;
using System.Reflection;
using System.Resources;
using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.Wmr.DB
{
	/// <summary>
	/// Wmr AlarmType.
	/// </summary>
	public class WmrAlarmType
	{
		#region Properties
		/// <summary>
		/// The only constructor overwrites this field, so callers never see the Battery_Alarm
		/// initial value.
		/// </summary>
		private WmrAlarmEnum m_enWmrAlarm = WmrAlarmEnum.Battery_Alarm;

		public WmrAlarmEnum WmrAlarm
		{
			get
			{
				return m_enWmrAlarm;
			} 
		}


		public string Description 
		{
			get
			{
				return ToString();
			}
		}

		#endregion Properties

		#region Constructor
		public WmrAlarmType(WmrAlarmEnum a_enWmrAlarm)
		{
			m_enWmrAlarm = a_enWmrAlarm;
		}

		#endregion Constructor
	
		#region Private Static Fields
		private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("WmrLoggerDB.Language", System.Reflection.Assembly.GetExecutingAssembly());
		#endregion Private Static Fields

		#region Static Methods
		/// <summary>
		/// Each alarm value has its own resource key. The channel B flow alarms, whose enum names
		/// start with "_2", use keys ending in B, and the plain flow alarms use keys ending in A. A
		/// value outside the enum falls through and gives the empty string.
		/// </summary>
		public static string GetDescription(WmrAlarmEnum a_enWmrAlarm) 
		{
			string strReturn = "";

			switch(a_enWmrAlarm)
			{
				case WmrAlarmEnum.Battery_Alarm:
					 strReturn = resourceManager.GetString("srBatteryAlarm");
					break;
				case WmrAlarmEnum.Cable_Cut_Alarm:
					 strReturn = resourceManager.GetString("srCableCut");
					break;
				case WmrAlarmEnum.Commissioning_Alarm:
					 strReturn = resourceManager.GetString("srCommissioningAlarm");
					break;
				case WmrAlarmEnum.Credit_Alarm:
					 strReturn = resourceManager.GetString("srCreditAlarm");
					break;
				case WmrAlarmEnum.Door_Alarm:
					 strReturn = resourceManager.GetString("srDoorAlarm");
					break;
				case WmrAlarmEnum.Ext_Power_Alarm:
					 strReturn = resourceManager.GetString("srExtPowerAlarm");
					break;
				case WmrAlarmEnum.High_Alarm_A:
					 strReturn = resourceManager.GetString("srHighAlarmA");
					break;
				case WmrAlarmEnum.High_Alarm_B:
					 strReturn = resourceManager.GetString("srHighAlarmB");
					break;
				case WmrAlarmEnum.Low_Alarm_A:
					 strReturn = resourceManager.GetString("srLowAlarmA");
					break;
				case WmrAlarmEnum.Low_Alarm_B:
					 strReturn = resourceManager.GetString("srLowAlarmB");
					break;
				case WmrAlarmEnum.Alarm_Cleared:
					 strReturn = resourceManager.GetString("srAlarmCleared");
					break;
				case WmrAlarmEnum.ClearMeterFault:
					 strReturn = resourceManager.GetString("srMeterFaultCleared");
					break;
				case WmrAlarmEnum.MeterFault:
					 strReturn = resourceManager.GetString("srMeterFault");
					break;
				case WmrAlarmEnum.Tamper5V:
					 strReturn = resourceManager.GetString("srTamper5V");
					break;
				case WmrAlarmEnum.RadioFault:
					 strReturn = resourceManager.GetString("srRadioFault");
					break;
				case WmrAlarmEnum.TamperPort:
					 strReturn = resourceManager.GetString("srTamperPort");
					break;
				case WmrAlarmEnum.TamperMagnetic:
					 strReturn = resourceManager.GetString("srTamperMagnetic");
					break;
				case WmrAlarmEnum.LowFlow:
					 strReturn = resourceManager.GetString("srLowFlowA");
					break;
				case WmrAlarmEnum._2LowFlow:
					 strReturn = resourceManager.GetString("srLowFlowB");
					break;
				case WmrAlarmEnum.HiFlow:
					 strReturn = resourceManager.GetString("srHighFlowA");
					break;
				case WmrAlarmEnum._2HiFlow:
					 strReturn = resourceManager.GetString("srHighFlowB");
					break;
				case WmrAlarmEnum.NowFlow:
					 strReturn = resourceManager.GetString("srFlowNormal");
					break;
			}
			return strReturn;
		}

		public static WmrAlarmEnum Parse(string a_strAlarmType)
		{
			// Enum.GetValues yields values in ascending numeric order, so if two labels were
			// equal, the alarm declared first would win.
			WmrAlarmEnum[] arData = (WmrAlarmEnum[]) Enum.GetValues(typeof(WmrAlarmEnum));
			foreach(WmrAlarmEnum enAlarm in arData)
			{
				string strDescription = GetDescription(enAlarm);
				// Both sides are upper-cased, so a label that differs only in letter case still
				// matches. The argument must not be null, because ToUpper is called on it.
				if(strDescription.ToUpper() == a_strAlarmType.ToUpper())
					return enAlarm;
			}
			
			// When no label matches, Battery_Alarm is returned rather than an error. Callers
			// therefore cannot tell unknown text apart from a real battery alarm.
			return WmrAlarmEnum.Battery_Alarm;
		}
		
		public static WmrAlarmEnum[] GetAllAlarms()
    {
      return (WmrAlarmEnum[]) System.Enum.GetValues(typeof(WmrAlarmEnum));
    }


		public override string ToString() 
		{
			return GetDescription(this.m_enWmrAlarm);
		}

		#endregion Static Methods

		#region Enumeration
		/// <summary>
		/// Values are numbered implicitly from 0 in declaration order, so High_Alarm_A is 0 and
		/// Battery_Alarm is 4. Inserting a member shifts the number of every later member.
		/// </summary>
		public enum WmrAlarmEnum
		{
			High_Alarm_A,
			Low_Alarm_A,
			High_Alarm_B,
			Low_Alarm_B,
			Battery_Alarm,
			Cable_Cut_Alarm,
			Door_Alarm,
			Credit_Alarm,
			Ext_Power_Alarm,
			Commissioning_Alarm,
			Alarm_Cleared,
			/// <summary>
			/// The meter's own faults and tamper alarms, and the flow alarms of channel A (no prefix)
			/// and B ("_2"); NowFlow is a flow alarm cleared.
			/// </summary>
			ClearMeterFault,
			MeterFault,
			Tamper5V,
			RadioFault,
			TamperPort,
			TamperMagnetic,
			LowFlow,
			_2LowFlow,
			HiFlow,
			_2HiFlow,
			NowFlow
		}
		#endregion Enumeration

	}
}
