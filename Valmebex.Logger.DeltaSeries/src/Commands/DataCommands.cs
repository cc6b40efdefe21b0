using System;
using System.Globalization;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
	/// <summary>SST: starts a signal strength test: after a delay (s), a number of samples at an interval (s).</summary>
	public class SignalStrengthTest : DeltaCommand
	{
		public SignalStrengthTest(string transmitPrefix, string receivePrefix)
			: base("SST", transmitPrefix, receivePrefix)
		{
			DelayBeforeStart = Add(new Field<ushort>("DelayBeforeStart"));
			SampleCount = Add(new Field<int>("SampleCount", 10));
			SampleInterval = Add(new Field<int>("SampleInterval", 5));
		}

		public Field<ushort> DelayBeforeStart { get; private set; }
		public Field<int> SampleCount { get; private set; }
		public Field<int> SampleInterval { get; private set; }
	}

	/// <summary>
	/// SSR: the result of the logger's signal strength test (also sent on its own by SMS or FTP):
	/// when it started, the state, the samples taken, the average signal (0-31 CSQ) and the
	/// network.
	/// </summary>
	public class SignalStrengthResults : DeltaCommand
	{
		public SignalStrengthResults() : this("#", "d") { }

		public SignalStrengthResults(string transmitPrefix, string receivePrefix)
			: base("SSR", transmitPrefix, receivePrefix)
		{
			StartDate = Add(new Field<DateTime>("StartDate", DateTime.Today, "dd/MM/yyyy"));
			StartTime = Add(new Field<DateTime>("StartTime", DateTime.Today, "HH:mm:ss"));
			Status = Add(new Field<SignalStatus>("Status", SignalStatus.Idle));
			Samples = Add(new Field<int>("Samples"));
			Average = Add(new Field<double>("AverageSignalStrength"));
			Network = Add(new Field<string>("NetworkName", string.Empty));
		}

		public Field<DateTime> StartDate { get; private set; }
		public Field<DateTime> StartTime { get; private set; }
		public Field<SignalStatus> Status { get; private set; }
		public Field<int> Samples { get; private set; }
		public Field<double> Average { get; private set; }
		public Field<string> Network { get; private set; }

		/// <summary>The average signal on the modem's 0-31 scale.</summary>
		public double AverageSignalStrength
		{
			get { return Average.Value; }
		}

		/// <summary>The average as a percentage of the best signal.</summary>
		public int Percentage
		{
			get { return (int)Math.Round(Average.Value * 100 / 31); }
		}

		public DateTime SampleDateTime
		{
			get { return StartDate.Value.Date.Add(StartTime.Value.TimeOfDay); }
		}

		public string NetworkName
		{
			get { return Network.Value; }
		}

		/// <summary>What the signal is good for: above 25 good, above 20 borderline, otherwise too weak.</summary>
		public string GetSignalStrengthMessage()
		{
			if (Samples.Value == 0)
				return Resources.SignalNoResults;
			if (Average.Value > 25)
				return Resources.SignalSuitable;
			return Average.Value > 20 ? Resources.SignalBorderline : Resources.SignalFail;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{0:g} {1} {2}% {3}", SampleDateTime, NetworkName, Percentage, GetSignalStrengthMessage());
		}
	}

	/// <summary>
	/// RLD: reads the logged data from a date and time to another, of the channels listed (their
	/// names separated by ';', none for all); the reply's last field is the log file, in hex.
	/// </summary>
	public class ReadLogData : DeltaCommand
	{
		public ReadLogData(string transmitPrefix, string receivePrefix)
			: base("RLD", transmitPrefix, receivePrefix)
		{
			Start = Add(new Field<DateTime>("Start", DateTime.Today, "yyyyMMddHHmmss"));
			End = Add(new Field<DateTime>("End", DateTime.Today, "yyyyMMddHHmmss"));
			Channels = Add(new Field<string>("Channels", string.Empty));
			Data = Add(new Field<string>("Data", string.Empty));
		}

		public Field<DateTime> Start { get; private set; }
		public Field<DateTime> End { get; private set; }
		public Field<string> Channels { get; private set; }
		public Field<string> Data { get; private set; }
	}

	/// <summary>RCOn: reads control output n's switching from a date and time to another; the reply's last field is the file, in hex.</summary>
	public class ReadControlOutputData : DeltaCommand
	{
		public ReadControlOutputData(int outputNumber)
			: base("RCO" + outputNumber.ToString(CultureInfo.InvariantCulture), "#", "d")
		{
			Start = Add(new Field<DateTime>("Start", DateTime.Today, "yyyyMMddHHmmss"));
			End = Add(new Field<DateTime>("End", DateTime.Today, "yyyyMMddHHmmss"));
			Data = Add(new Field<string>("Data", string.Empty));
		}

		public Field<DateTime> Start { get; private set; }
		public Field<DateTime> End { get; private set; }
		public Field<string> Data { get; private set; }
	}
}
