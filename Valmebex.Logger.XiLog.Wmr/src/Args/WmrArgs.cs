using System;
using System.Collections;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.Wmr.DB;

namespace Valmebex.Logger.XiLog.Wmr
{
	/// <summary>The site names, numbers and credit of a meter reader: !BOP="site A","site B",host,"meter A","meter B",mobile,credit.</summary>
	public class BasicOperatingParametersResponseEventArgs : XiLogArgs
	{
		public string SiteNameA, SiteNameB, HostNumber, MeterNumberA, MeterNumberB, MobileNumber;
		public int Credit;

		public BasicOperatingParametersResponseEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 7; } }

		protected override void Parse(string[] p)
		{
			SiteNameA = p[0];
			SiteNameB = p[1];
			HostNumber = p[2];
			MeterNumberA = p[3];
			MeterNumberB = p[4];
			MobileNumber = p[5];
			Credit = int.Parse(p[6]);
		}
	}

	/// <summary>
	/// The meter channels' settings: !CCW=sensor type,report type,SMS report flag,minimum flow
	/// window (HH:mm),flow rate units,flow total units, then flash fire,PIR,FRM of A and of B.
	/// </summary>
	public class ChannelConfigurationDigitalResponseEventArgs : XiLogArgs
	{
		public int SensorType, ReportType, SMSReportFlag, FlowRateUnits, FlowTotalUnits, FlashFire_A, FlashFire_B;
		public string MinFlowRateWindow;
		public double PIR_A, PIR_B;
		public float FRM_A, FRM_B;

		public ChannelConfigurationDigitalResponseEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 12; } }

		protected override void Parse(string[] p)
		{
			SensorType = int.Parse(p[0]);
			ReportType = int.Parse(p[1]);
			SMSReportFlag = int.Parse(p[2]);
			MinFlowRateWindow = p[3];
			FlowRateUnits = int.Parse(p[4]);
			FlowTotalUnits = int.Parse(p[5]);
			FlashFire_A = int.Parse(p[6]);
			PIR_A = ToDouble(p[7]);
			FRM_A = (float)ToDouble(p[8]);
			FlashFire_B = int.Parse(p[9]);
			PIR_B = ToDouble(p[10]);
			FRM_B = (float)ToDouble(p[11]);
		}
	}

	/// <summary>The high and low flow alarms of A and B: !ETD=high A,on,low A,on,high B,on,low B,on.</summary>
	public class EventTriggerDigitalResponseEventArgs : XiLogArgs
	{
		public float HighA, LowA, HighB, LowB;
		public bool EnableHighA, EnableLowA, EnableHighB, EnableLowB;

		public EventTriggerDigitalResponseEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 8; } }

		protected override void Parse(string[] p)
		{
			HighA = (float)ToDouble(p[0]);
			EnableHighA = ToBool(p[1]);
			LowA = (float)ToDouble(p[2]);
			EnableLowA = ToBool(p[3]);
			HighB = (float)ToDouble(p[4]);
			EnableHighB = ToBool(p[5]);
			LowB = (float)ToDouble(p[6]);
			EnableLowB = ToBool(p[7]);
		}
	}

	/// <summary>When the reports are sent: !MTT=HH:mm,period (days),day of the month to start.</summary>
	public class MessageTransmitTimeResponseEventArgs : XiLogArgs
	{
		public string Time, Period, Day;

		public MessageTransmitTimeResponseEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 3; } }

		protected override void Parse(string[] p)
		{
			Time = p[0];
			Period = p[1];
			Day = p[2];
		}
	}

	/// <summary>A channel's meter flow index: !FI=A|B,volume; Channel is 0 for A, 1 for B.</summary>
	public class FlowIndexResponseEventArgs : XiLogArgs
	{
		public int Channel;
		public long TotalVolume;

		public FlowIndexResponseEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 2; } }

		protected override void Parse(string[] p)
		{
			Channel = WmrLogger.ChannelIndex(p[0]);
			TotalVolume = long.Parse(p[1]);
		}
	}

	/// <summary>The network setup: !NET=sync to GSM time,GMT offset (hours),XMS,network.</summary>
	public class NetworkSetupResponseEventArgs : XiLogArgs
	{
		public bool SyncGSM, XMS;
		public int GMTOffset;
		public string Network;

		public NetworkSetupResponseEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 4; } }

		protected override void Parse(string[] p)
		{
			SyncGSM = ToBool(p[0]);
			GMTOffset = int.Parse(p[1]);
			XMS = ToBool(p[2]);
			Network = p[3];
		}
	}

	/// <summary>The alarm details: !ALT=cable cut trigger (1 high, 0 low),"cable cut text","door text","commissioning mode text".</summary>
	public class AlarmDetailsResponseEventArgs : XiLogArgs
	{
		public byte CableCutAlarmTrigger;
		public string CableCutAlarmText, DoorAlarmText, CommisionModeAlarmText;

		public AlarmDetailsResponseEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 4; } }

		protected override void Parse(string[] p)
		{
			CableCutAlarmTrigger = byte.Parse(p[0]);
			CableCutAlarmText = p[1];
			DoorAlarmText = p[2];
			CommisionModeAlarmText = p[3];
		}
	}

	/// <summary>
	/// A channel's data of a day, read over the cable: !WDR=A|B,dd/MM/yy,end time,meter index,
	/// daily flow total,minimum flow in the night window,absolute minimum, then the day's average
	/// flows (96, one per 15 minutes).
	/// </summary>
	public class DailyDataResponseEventArgs : XiLogArgs
	{
		public int Channel;
		public WMR_DataBlock DataBlock = new WMR_DataBlock();

		public DailyDataResponseEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 7; } }

		protected override void Parse(string[] p)
		{
			Channel = WmrLogger.ChannelIndex(p[0]);
			DataBlock.EndDate = ToDate(p[1]);
			DataBlock.EndTime = p[2];
			DataBlock.MeterIndex = p[3];
			DataBlock.DailyFlowTotal = p[4];
			DataBlock.MinimumFlow = p[5];
			DataBlock.AbsoluteMinimum = p[6];
			DataBlock.AverageFlows = new ArrayList(p.Length - 7);
			for (int i = 7; i < p.Length; i++)
				DataBlock.AverageFlows.Add(p[i]);
		}
	}

	/// <summary>
	/// An alarm the meter reader sends by SMS: !ALARM="alarm",dd/MM/yy,HH:mm,value,limit[,"what
	/// cleared"], the alarm named by its text (WmrAlarmType); a flow alarm cleared names its
	/// channel in the last text.
	/// </summary>
	public class AlarmResponseEventArgs : XiLogArgs
	{
		public WmrAlarmType.WmrAlarmEnum AlarmType;
		public DateTime AlarmDateTime;
		public double Value, Limit;
		public string AlarmClearedDescription = "";

		public AlarmResponseEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 5; } }

		protected override void Parse(string[] p)
		{
			AlarmType = WmrAlarmType.Parse(p[0]);
			AlarmDateTime = ToDate(p[1]).Add(ToTime(p[2]).TimeOfDay);
			Value = ToDouble(p[3]);
			Limit = ToDouble(p[4]);
			if (p.Length > 5)
				AlarmClearedDescription = p[5];
		}
	}
}
