using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
	/// <summary>DAT: the logger's clock.</summary>
	public class DateAndTime : DeltaCommand
	{
		public DateAndTime(string transmitPrefix, string receivePrefix)
			: base("DAT", transmitPrefix, receivePrefix)
		{
			LoggerDate = Add(new Field<DateTime>("LoggerDate", DateTime.Today, "dd/MM/yyyy"));
			LoggerTime = Add(new Field<DateTime>("LoggerTime", DateTime.Today, "HH:mm:ss"));
		}

		public Field<DateTime> LoggerDate { get; private set; }
		public Field<DateTime> LoggerTime { get; private set; }
	}

	/// <summary>NTT: starts the logger's GSM network test after a delay (seconds).</summary>
	public class NetworkTest : DeltaCommand
	{
		public NetworkTest(string transmitPrefix, string receivePrefix)
			: base("NTT", transmitPrefix, receivePrefix)
		{
			Delay = Add(new Field<short>("Delay"));
		}

		public Field<short> Delay { get; private set; }
	}

	/// <summary>One network the logger's GSM network test found.</summary>
	public class NetworkResult
	{
		public NetworkResult(string networkName, int signalStrength, bool isRegistered)
		{
			NetworkName = networkName;
			SignalStrength = signalStrength;
			IsRegistered = isRegistered;
		}

		public string NetworkName { get; private set; }

		/// <summary>The signal strength in percent.</summary>
		public int SignalStrength { get; private set; }

		/// <summary>True for the network the logger's SIM is registered on.</summary>
		public bool IsRegistered { get; private set; }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1}%", NetworkName, SignalStrength);
		}
	}

	/// <summary>
	/// NTR: the result of the GSM network test: its state, when it ran, and after those fields
	/// one group of name, signal strength and registered flag for each network found.
	/// </summary>
	public class NetworkResults : DeltaCommand
	{
		private List<NetworkResult> m_Results = new List<NetworkResult>();

		public NetworkResults(string transmitPrefix, string receivePrefix)
			: base("NTR", transmitPrefix, receivePrefix)
		{
			TestStatus = Add(new Field<SignalStatus>("TestStatus", SignalStatus.Idle));
			StartDate = Add(new Field<DateTime>("StartDate", DateTime.Today, "dd/MM/yyyy"));
			StartTime = Add(new Field<DateTime>("StartTime", DateTime.Today, "HH:mm:ss"));
		}

		public Field<SignalStatus> TestStatus { get; private set; }
		public Field<DateTime> StartDate { get; private set; }
		public Field<DateTime> StartTime { get; private set; }

		public IEnumerable<NetworkResult> Results
		{
			get { return m_Results; }
		}

		public override bool Parse(string line)
		{
			if (!base.Parse(line))
				return false;
			m_Results.Clear();
			string[] values = line.Substring(line.IndexOf('=') + 1).Split(',');
			for (int i = Fields.Count; i + 2 < values.Length; i += 3)
				m_Results.Add(new NetworkResult(values[i], int.Parse(values[i + 1], CultureInfo.InvariantCulture), values[i + 2] == "1"));
			return true;
		}
	}

	/// <summary>ABO: stops the test the logger is running.</summary>
	public class Abort : DeltaCommand
	{
		public Abort(string transmitPrefix, string receivePrefix)
			: base("ABO", transmitPrefix, receivePrefix)
		{
		}
	}

	/// <summary>AZn: the logger takes analogue channel n's present reading as its zero.</summary>
	public class AutoCal : DeltaCommand
	{
		public AutoCal(int channelNumber)
			: base("AZ" + channelNumber.ToString(CultureInfo.InvariantCulture), "#", "d")
		{
		}
	}

	/// <summary>TCOn: switches control output n now (ImmediateFlag) rather than at its next scheduled time.</summary>
	public class TriggerControlOutput : DeltaCommand
	{
		public TriggerControlOutput(int outputNumber)
			: base("TCO" + outputNumber.ToString(CultureInfo.InvariantCulture), "#", "d")
		{
			ImmediateFlag = Add(new Field<bool?>("ImmediateFlag", false));
		}

		public Field<bool?> ImmediateFlag { get; private set; }
	}

	/// <summary>TXS: asks the logger to send its configuration to the host, by SMS (modem) or FTP.</summary>
	public class TransmitSetUp : DeltaCommand
	{
		private Field<CommunicationMethod> m_TransmitType;

		public TransmitSetUp() : this("#", "d") { }

		public TransmitSetUp(string transmitPrefix, string receivePrefix)
			: base("TXS", transmitPrefix, receivePrefix)
		{
			m_TransmitType = Add(new Field<CommunicationMethod>("TransmitType", CommunicationMethod.ModemCall));
		}

		public CommunicationMethod TransmitType
		{
			get { return m_TransmitType.Value; }
			set { m_TransmitType.Value = value; }
		}
	}

	/// <summary>RSD + channel: asks the logger to send a channel's data from a date and time again by SMS (gap fill).</summary>
	public class RetrieveSMSData : DeltaCommand
	{
		public RetrieveSMSData(ChannelIndex channel, string transmitPrefix, string receivePrefix)
			: base("RSD" + channel, transmitPrefix, receivePrefix)
		{
			Date = Add(new Field<DateTime>("Date", DateTime.Today, "dd/MM/yyyy"));
			Time = Add(new Field<DateTime>("Time", DateTime.Today, "HH:mm"));
		}

		public Field<DateTime> Date { get; private set; }
		public Field<DateTime> Time { get; private set; }
	}

	/// <summary>A live reading of one channel.</summary>
	public class ChannelValueBase
	{
		public ChannelValueBase(int channelIndex, double value, DataUnitsType units)
		{
			ChannelIndex = channelIndex;
			Value = value;
			Units = units;
		}

		/// <summary>The channel's number.</summary>
		public int ChannelIndex { get; private set; }
		public double Value { get; private set; }
		public DataUnitsType Units { get; private set; }
	}

	/// <summary>A live reading of a digital channel: input A, and input B when the channel uses it.</summary>
	public class DigitalChannelValue : ChannelValueBase
	{
		public DigitalChannelValue(int channelIndex, bool valueExists, double value, DataUnitsType units, bool hasSubChannel, double subChannelValue, DataUnitsType subChannelUnits)
			: base(channelIndex, value, units)
		{
			ValueExists = valueExists;
			HasSubChannel = hasSubChannel;
			SubChannelValue = subChannelValue;
			SubChannelUnits = subChannelUnits;
		}

		/// <summary>False when the logger has no reading for the channel.</summary>
		public bool ValueExists { get; private set; }
		public bool HasSubChannel { get; private set; }
		public double SubChannelValue { get; private set; }
		public DataUnitsType SubChannelUnits { get; private set; }
	}

	/// <summary>
	/// IMV (and DRV for the values derived from events): the logger's live readings: battery
	/// and external supply volts, signal strength, then a group per channel: "D" number, exists,
	/// value, units, has input B, B's value, B's units; or "A" number, value, units.
	/// </summary>
	public class ImmediateValues : DeltaCommand
	{
		private List<DigitalChannelValue> m_Digital = new List<DigitalChannelValue>();
		private List<ChannelValueBase> m_Analogue = new List<ChannelValueBase>();

		public ImmediateValues(string transmitPrefix, string receivePrefix)
			: this("IMV", transmitPrefix, receivePrefix)
		{
		}

		protected ImmediateValues(string code, string transmitPrefix, string receivePrefix)
			: base(code, transmitPrefix, receivePrefix)
		{
			LoggerBatteryVolts = Add(new Field<double>("LoggerBatteryVolts"));
			ExternalBatteryVolts = Add(new Field<double>("ExternalBatteryVolts"));
			SignalStrength = Add(new Field<double>("SignalStrength"));
		}

		public Field<double> LoggerBatteryVolts { get; private set; }
		public Field<double> ExternalBatteryVolts { get; private set; }
		public Field<double> SignalStrength { get; private set; }

		public IEnumerable<DigitalChannelValue> DigitalValues
		{
			get { return m_Digital; }
		}

		public IEnumerable<ChannelValueBase> AnalogueValues
		{
			get { return m_Analogue; }
		}

		public override bool Parse(string line)
		{
			if (!base.Parse(line))
				return false;
			m_Digital.Clear();
			m_Analogue.Clear();
			string[] values = line.Substring(line.IndexOf('=') + 1).Split(',');
			int i = Fields.Count;
			while (i < values.Length)
			{
				if (values[i].StartsWith("D", StringComparison.Ordinal) && i + 6 < values.Length)
				{
					m_Digital.Add(new DigitalChannelValue(Number(values[i].Substring(1)), values[i + 1] == "1", Real(values[i + 2]), Units(values[i + 3]), values[i + 4] == "1", Real(values[i + 5]), Units(values[i + 6])));
					i += 7;
				}
				else if (values[i].StartsWith("A", StringComparison.Ordinal) && i + 2 < values.Length)
				{
					m_Analogue.Add(new ChannelValueBase(Number(values[i].Substring(1)), Real(values[i + 1]), Units(values[i + 2])));
					i += 3;
				}
				else
					break;
			}
			return true;
		}

		private static int Number(string text)
		{
			return int.Parse(text, CultureInfo.InvariantCulture);
		}

		private static double Real(string text)
		{
			return double.Parse(text, CultureInfo.InvariantCulture);
		}

		private static DataUnitsType Units(string text)
		{
			return new DataUnitsType((DataUnitsEnum)Number(text));
		}
	}

	/// <summary>DRV: the live values the logger derives from events (rain, pump flow), in the form of ImmediateValues.</summary>
	public class DerivedValues : ImmediateValues
	{
		public DerivedValues(string transmitPrefix, string receivePrefix)
			: base("DRV", transmitPrefix, receivePrefix)
		{
		}
	}
}
