using System;
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
	/// <summary>INF: the logger's identity: serial number, model, firmware, modem and the number of its digital and analogue channels and control outputs (read only).</summary>
	public class LoggerInformation : DeltaCommand
	{
		public LoggerInformation() : this("#", "d") { }

		public LoggerInformation(string transmitPrefix, string receivePrefix)
			: base("INF", transmitPrefix, receivePrefix)
		{
			SerialNumber = Add(new Field<string>("SerialNumber", string.Empty));
			LoggerType = Add(new Field<string>("LoggerType", string.Empty));
			ApplicationVersion = Add(new Field<string>("ApplicationVersion", "0.0"));
			HasModem = Add(new Field<bool?>("HasModem", false));
			DigitalChannels = Add(new Field<byte>("DigitalChannels"));
			AnalogueChannels = Add(new Field<byte>("AnalogueChannels"));
			ControlOutputs = Add(new Field<byte>("ControlOutputs"));
		}

		public Field<string> SerialNumber { get; private set; }
		public Field<string> LoggerType { get; private set; }
		public Field<string> ApplicationVersion { get; private set; }
		public Field<bool?> HasModem { get; private set; }
		public Field<byte> DigitalChannels { get; private set; }
		public Field<byte> AnalogueChannels { get; private set; }
		public Field<byte> ControlOutputs { get; private set; }
	}

	/// <summary>NAM: the site name the logger holds (and sends in its messages).</summary>
	public class Name : DeltaCommand
	{
		public Name() : this("#", "d") { }

		public Name(string transmitPrefix, string receivePrefix)
			: base("NAM", transmitPrefix, receivePrefix)
		{
			SiteName = Add(new Field<string>("SiteName", string.Empty));
		}

		public Field<string> SiteName { get; private set; }
	}

	/// <summary>HST: what the logger keeps for its host: its own phone number, notes and when it was last read.</summary>
	public class HostBlock : DeltaCommand
	{
		public HostBlock() : this("#", "d") { }

		public HostBlock(string transmitPrefix, string receivePrefix)
			: base("HST", transmitPrefix, receivePrefix)
		{
			PhoneNumber = Add(new Field<string>("PhoneNumber", string.Empty));
			Notes = Add(new Field<string>("Notes", string.Empty));
			LastRead = Add(new Field<DateTime>("LastRead", DateTime.Today, "yyyy-MM-dd HH:mm:ss"));
		}

		public Field<string> PhoneNumber { get; private set; }
		public Field<string> Notes { get; private set; }
		public Field<DateTime> LastRead { get; private set; }
	}

	/// <summary>
	/// FRD: the details file the logger keeps on the FTP server (config\details.txt): the site
	/// name and site ID, one a line.
	/// </summary>
	public class FTPFileDetails : DeltaCommand
	{
		public FTPFileDetails() : this("#", "d") { }

		public FTPFileDetails(string transmitPrefix, string receivePrefix)
			: base("FRD", transmitPrefix, receivePrefix)
		{
			FileName = Add(new Field<string>("FileName", "config\\details.txt"));
			SiteName = Add(new Field<string>("SiteName", string.Empty));
			SiteID = Add(new Field<string>("SiteID", string.Empty));
		}

		public Field<string> FileName { get; private set; }
		public Field<string> SiteName { get; private set; }
		public Field<string> SiteID { get; private set; }
	}

	/// <summary>FTP: the FTP server the logger sends its files to.</summary>
	public class FTPConfiguration : DeltaCommand
	{
		public FTPConfiguration() : this("#", "d") { }

		public FTPConfiguration(string transmitPrefix, string receivePrefix)
			: base("FTP", transmitPrefix, receivePrefix)
		{
			FTPServerUrl = Add(new Field<string>("FTPServerUrl", string.Empty));
			Username = Add(new Field<string>("Username", string.Empty));
			Password = Add(new Field<string>("Password", string.Empty));
		}

		public Field<string> FTPServerUrl { get; private set; }
		public Field<string> Username { get; private set; }
		public Field<string> Password { get; private set; }
	}

	/// <summary>
	/// MPS: when the modem is powered: a transmit window (sending data at the interval), a receive
	/// window (listening at the interval) and a standby window, each on chosen days.
	/// </summary>
	public class ModemPowerSchedule : DeltaCommand
	{
		private const string TIME = "HH:mm";
		private static readonly string[] Days = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };

		public ModemPowerSchedule() : this("#", "d") { }

		public ModemPowerSchedule(string transmitPrefix, string receivePrefix)
			: base("MPS", transmitPrefix, receivePrefix)
		{
			IsFTPEnabled = Add(new Field<bool?>("IsFTPEnabled", false));
			OldestDataFirst = Add(new Field<bool?>("OldestDataFirst", false));
			TransmitInterval = Add(new Field<TimeInterval>("TransmitInterval", TimeInterval.Every15Minutes));
			TransmitWindowStart = Add(new Field<DateTime>("TransmitWindowStart", DateTime.Today, TIME));
			TransmitWindowEnd = Add(new Field<DateTime>("TransmitWindowEnd", DateTime.Today, TIME));
			TransmitWindowDayFlags = Add(new FieldMultiFlag("TransmitWindowDayFlags", Days));
			RecieveInterval = Add(new Field<TimeInterval>("RecieveInterval", TimeInterval.Every15Minutes));
			RecieveWindowStart = Add(new Field<DateTime>("RecieveWindowStart", DateTime.Today, TIME));
			RecieveWindowEnd = Add(new Field<DateTime>("RecieveWindowEnd", DateTime.Today, TIME));
			RecieveWindowDayFlags = Add(new FieldMultiFlag("RecieveWindowDayFlags", Days));
			StandbyWindowStart = Add(new Field<DateTime>("StandbyWindowStart", DateTime.Today, TIME));
			StandbyWindowEnd = Add(new Field<DateTime>("StandbyWindowEnd", DateTime.Today, TIME));
			StandbyWindowDayFlags = Add(new FieldMultiFlag("StandbyWindowDayFlags", Days));
		}

		public Field<bool?> IsFTPEnabled { get; private set; }
		public Field<bool?> OldestDataFirst { get; private set; }
		public Field<TimeInterval> TransmitInterval { get; private set; }
		public Field<DateTime> TransmitWindowStart { get; private set; }
		public Field<DateTime> TransmitWindowEnd { get; private set; }
		public FieldMultiFlag TransmitWindowDayFlags { get; private set; }
		public Field<TimeInterval> RecieveInterval { get; private set; }
		public Field<DateTime> RecieveWindowStart { get; private set; }
		public Field<DateTime> RecieveWindowEnd { get; private set; }
		public FieldMultiFlag RecieveWindowDayFlags { get; private set; }
		public Field<DateTime> StandbyWindowStart { get; private set; }
		public Field<DateTime> StandbyWindowEnd { get; private set; }
		public FieldMultiFlag StandbyWindowDayFlags { get; private set; }
	}

	/// <summary>SMS: the numbers the logger sends its data (hosts) and alarms to.</summary>
	public class SMSConfiguration : DeltaCommand
	{
		public SMSConfiguration() : this("#", "d") { }

		public SMSConfiguration(string transmitPrefix, string receivePrefix)
			: base("SMS", transmitPrefix, receivePrefix)
		{
			HostNumber1 = Add(new Field<string>("HostNumber1", string.Empty));
			HostNumber2 = Add(new Field<string>("HostNumber2", string.Empty));
			HostNumber3 = Add(new Field<string>("HostNumber3", string.Empty));
			AlarmNumber1 = Add(new Field<string>("AlarmNumber1", string.Empty));
			AlarmNumber2 = Add(new Field<string>("AlarmNumber2", string.Empty));
		}

		public Field<string> HostNumber1 { get; private set; }
		public Field<string> HostNumber2 { get; private set; }
		public Field<string> HostNumber3 { get; private set; }
		public Field<string> AlarmNumber1 { get; private set; }
		public Field<string> AlarmNumber2 { get; private set; }
	}

	/// <summary>GPS: the web script the logger sets its clock from over GPRS.</summary>
	public class GPRSSyncDetails : DeltaCommand
	{
		public GPRSSyncDetails() : this("#", "d") { }

		public GPRSSyncDetails(string transmitPrefix, string receivePrefix)
			: base("GPS", transmitPrefix, receivePrefix)
		{
			URL = Add(new Field<string>("URL", string.Empty));
			Port = Add(new Field<int>("Port", 80));
		}

		public Field<string> URL { get; private set; }
		public Field<int> Port { get; private set; }
	}

	/// <summary>TSY: whether the logger corrects its clock and ignores daylight saving.</summary>
	public class TimeSync : DeltaCommand
	{
		public TimeSync() : this("#", "d") { }

		public TimeSync(string transmitPrefix, string receivePrefix)
			: base("TSY", transmitPrefix, receivePrefix)
		{
			DoSync = Add(new Field<bool?>("DoSync", false));
			IgnoreDST = Add(new Field<bool?>("IgnoreDST", false));
		}

		public Field<bool?> DoSync { get; private set; }
		public Field<bool?> IgnoreDST { get; private set; }
	}

	/// <summary>LOG: when the logger starts and stops logging.</summary>
	public class LoggingControl : DeltaCommand
	{
		/// <summary>The latest date the logger can hold: "log for ever".</summary>
		public static readonly DateTime MAX_DATE = new DateTime(2099, 12, 31, 23, 59, 59);

		public LoggingControl() : this("#", "d") { }

		public LoggingControl(string transmitPrefix, string receivePrefix)
			: base("LOG", transmitPrefix, receivePrefix)
		{
			StartDate = Add(new Field<DateTime>("StartDate", DateTime.Today, "dd/MM/yyyy"));
			StartTime = Add(new Field<DateTime>("StartTime", DateTime.Today, "HH:mm:ss"));
			EndDate = Add(new Field<DateTime>("EndDate", MAX_DATE.Date, "dd/MM/yyyy"));
			EndTime = Add(new Field<DateTime>("EndTime", MAX_DATE, "HH:mm:ss"));
		}

		public Field<DateTime> StartDate { get; private set; }
		public Field<DateTime> StartTime { get; private set; }
		public Field<DateTime> EndDate { get; private set; }
		public Field<DateTime> EndTime { get; private set; }
	}

	/// <summary>CMM: commissioning mode (the logger sends its readings often while it is installed).</summary>
	public class CommisioningMode : DeltaCommand
	{
		public CommisioningMode() : this("#", "d") { }

		public CommisioningMode(string transmitPrefix, string receivePrefix)
			: base("CMM", transmitPrefix, receivePrefix)
		{
			CommisioningModeFlag = Add(new Field<bool?>("CommisioningModeFlag", false));
		}

		public Field<bool?> CommisioningModeFlag { get; private set; }
	}

	/// <summary>ABT: how long (ms) the logger powers an analogue sensor before reading it; one value for all channels.</summary>
	public class AnalogueBoostTime : DeltaCommand
	{
		private Field<ushort> m_BoostTime;

		public AnalogueBoostTime() : this("#", "d") { }

		public AnalogueBoostTime(string transmitPrefix, string receivePrefix)
			: base("ABT", transmitPrefix, receivePrefix)
		{
			m_BoostTime = Add(new Field<ushort>("BoostTime", 50));
		}

		public ushort BoostTime
		{
			get { return m_BoostTime.Value; }
			set { m_BoostTime.Value = value; }
		}
	}

	/// <summary>PRT: the pump running time the logger counts on each digital input, in hours and minutes.</summary>
	public class PumpRunningTime : DeltaCommand
	{
		public PumpRunningTime() : this("#", "d") { }

		public PumpRunningTime(string transmitPrefix, string receivePrefix)
			: base("PRT", transmitPrefix, receivePrefix)
		{
			D1a_Hours = Add(new Field<uint>("D1a_Hours"));
			D1a_Minutes = Add(new Field<byte>("D1a_Minutes"));
			D1b_Hours = Add(new Field<uint>("D1b_Hours"));
			D1b_Minutes = Add(new Field<byte>("D1b_Minutes"));
			D2a_Hours = Add(new Field<uint>("D2a_Hours"));
			D2a_Minutes = Add(new Field<byte>("D2a_Minutes"));
			D2b_Hours = Add(new Field<uint>("D2b_Hours"));
			D2b_Minutes = Add(new Field<byte>("D2b_Minutes"));
		}

		public Field<uint> D1a_Hours { get; private set; }
		public Field<byte> D1a_Minutes { get; private set; }
		public Field<uint> D1b_Hours { get; private set; }
		public Field<byte> D1b_Minutes { get; private set; }
		public Field<uint> D2a_Hours { get; private set; }
		public Field<byte> D2a_Minutes { get; private set; }
		public Field<uint> D2b_Hours { get; private set; }
		public Field<byte> D2b_Minutes { get; private set; }

		/// <summary>The running time of a digital channel's input; zero for other channels.</summary>
		public TimeSpan GetValue(int channelNumber, SubChannel subChannel)
		{
			int index = (channelNumber - 1) * 4 + (subChannel == SubChannel.B ? 2 : 0);
			if (channelNumber < 1 || channelNumber > 2 || subChannel == SubChannel.NA)
				return TimeSpan.Zero;
			return new TimeSpan((int)((Field<uint>)Fields[index]).Value, ((Field<byte>)Fields[index + 1]).Value, 0);
		}
	}

	/// <summary>ADI: what the logger keeps for the PC: the units the digital channels' calibrations were entered in.</summary>
	public class AdditionalInformation : DeltaCommand
	{
		public AdditionalInformation() : this("#", "d") { }

		public AdditionalInformation(string transmitPrefix, string receivePrefix)
			: base("ADI", transmitPrefix, receivePrefix)
		{
			Digital1FCALUnits = Add(new Field<DataUnitsEnum>("Digital1FCALUnits", DataUnitsEnum.L));
			Digital2FCALUnits = Add(new Field<DataUnitsEnum>("Digital2FCALUnits", DataUnitsEnum.L));
		}

		public Field<DataUnitsEnum> Digital1FCALUnits { get; private set; }
		public Field<DataUnitsEnum> Digital2FCALUnits { get; private set; }
	}

	/// <summary>
	/// PFR: the flow of each combination of pumps running (inputs D1a, D1b, D2a, D2b), for loggers
	/// that log flow from pump run times.
	/// </summary>
	public class PumpFlowRates : DeltaCommand
	{
		public PumpFlowRates() : this("#", "d") { }

		public PumpFlowRates(string transmitPrefix, string receivePrefix)
			: base("PFR", transmitPrefix, receivePrefix)
		{
			D1A = Add(new Field<float>("D1A"));
			D1B = Add(new Field<float>("D1B"));
			D1A_D1B = Add(new Field<float>("D1A_D1B"));
			D2A = Add(new Field<float>("D2A"));
			D1A_D2A = Add(new Field<float>("D1A_D2A"));
			D1B_D2A = Add(new Field<float>("D1B_D2A"));
			D1A_D1B_D2A = Add(new Field<float>("D1A_D1B_D2A"));
			D2B = Add(new Field<float>("D2B"));
			D2B_D1A = Add(new Field<float>("D2B_D1A"));
			D2B_D1B = Add(new Field<float>("D2B_D1B"));
			D2B_D1B_D1A = Add(new Field<float>("D2B_D1B_D1A"));
			D2B_D2A = Add(new Field<float>("D2B_D2A"));
			D2B_D2A_D1A = Add(new Field<float>("D2B_D2A_D1A"));
			D2B_D2A_D1B = Add(new Field<float>("D2B_D2A_D1B"));
			D2B_D2A_D1B_D1A = Add(new Field<float>("D2B_D2A_D1B_D1A"));
		}

		public Field<float> D1A { get; private set; }
		public Field<float> D1B { get; private set; }
		public Field<float> D1A_D1B { get; private set; }
		public Field<float> D2A { get; private set; }
		public Field<float> D1A_D2A { get; private set; }
		public Field<float> D1B_D2A { get; private set; }
		public Field<float> D1A_D1B_D2A { get; private set; }
		public Field<float> D2B { get; private set; }
		public Field<float> D2B_D1A { get; private set; }
		public Field<float> D2B_D1B { get; private set; }
		public Field<float> D2B_D1B_D1A { get; private set; }
		public Field<float> D2B_D2A { get; private set; }
		public Field<float> D2B_D2A_D1A { get; private set; }
		public Field<float> D2B_D2A_D1B { get; private set; }
		public Field<float> D2B_D2A_D1B_D1A { get; private set; }
	}
}
