using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries
{
	/// <summary>The kinds of the logger's binary data SMS (the message's first byte).</summary>
	public enum MessageTypeCode
	{
		None = 0,
		/// <summary>A channel's readings.</summary>
		Data = 241,
		/// <summary>A channel's minimum and maximum.</summary>
		MinMax = 242,
		/// <summary>A channel's readings with its meter reading.</summary>
		DataWithTotaliser = 243
	}

	/// <summary>
	/// The SMS a Delta logger sends: alarms as text ("ALARM dd/MM/yy HH:mm:ss text", "ALMCLR ..."),
	/// answers to commands as text ("dCODE=values"), and data as binary messages of 10-bit
	/// readings: code (241 readings, 243 readings and meter reading), channel byte, function,
	/// units, interval, start time (6 bytes), count, base and step (float), the readings packed
	/// 10 bits each (reading = base + raw x step; 1023 is no reading), and for 243 the meter
	/// reading (long) and its units. One SMS may carry several messages.
	/// </summary>
	public static class DeltaSMS
	{
		/// <summary>The alarm kinds an alarm SMS starts with: an alarm raised, an alarm cleared.</summary>
		public static readonly string[] AlarmTypes = { "ALARM", "ALMCLR" };

		/// <summary>The raw value that marks a missing reading.</summary>
		public const int NoReading = 1023;

		private const int HeaderLength = 20;

		/// <summary>One decoded binary data message.</summary>
		public class _10BitMessage
		{
			public MessageTypeCode MessageCode { get; internal set; }
			public ChannelIndex ChannelNumber { get; internal set; }
			public LoggingFunctionEnum ChannelType { get; internal set; }
			public DataUnitsEnum ChannelUnits { get; internal set; }
			public TimeInterval Interval { get; internal set; }
			public DateTime TimeStamp { get; internal set; }
			public double[] DataValues { get; internal set; }
			public bool HasTotaliser { get; internal set; }
			public long TotaliserValue { get; internal set; }
			public DataUnitsEnum TotaliserUnits { get; internal set; }
		}

		/// <summary>True for an alarm SMS; alarmType is its kind (ALARM or ALMCLR).</summary>
		public static bool IsAlarmResponse(string message, out string alarmType)
		{
			alarmType = AlarmTypes.FirstOrDefault(t => (message ?? string.Empty).StartsWith(t + " ", StringComparison.Ordinal));
			return alarmType != null;
		}

		public static bool IsAlarmResponse(string message)
		{
			string alarmType;
			return IsAlarmResponse(message, out alarmType);
		}

		/// <summary>True for the logger's answer to a command of the logger's configuration (or its signal strength results).</summary>
		public static bool IsCommandResponse(string message, DeltaLogger logger)
		{
			return IsCommandResponse(message, logger, false);
		}

		/// <summary>
		/// True for the logger's answer to a command: "d", a code and "=". With anyCommand the code
		/// need only be one a Delta logger has; otherwise the logger's configuration must have it.
		/// </summary>
		public static bool IsCommandResponse(string message, DeltaLogger logger, bool anyCommand)
		{
			message = (message ?? string.Empty).Trim();
			int equals = message.IndexOf('=');
			if (!message.StartsWith("d", StringComparison.Ordinal) || equals < 2)
				return false;
			string code = message.Substring(1, equals - 1);
			if (code == new SignalStrengthResults().CommandPrefix)
				return true;
			if (logger.Config.FindCommand(code) != null)
				return true;
			return anyCommand && code.All(c => char.IsLetterOrDigit(c));
		}

		/// <summary>True for a binary data SMS.</summary>
		public static bool IsBinaryResponse(byte[] message)
		{
			return message != null && message.Length >= HeaderLength && Enum.IsDefined(typeof(MessageTypeCode), (int)message[0]) && message[0] != 0;
		}

		/// <summary>True for a binary data SMS written as hex.</summary>
		public static bool IsBinaryResponse(string message)
		{
			message = message ?? string.Empty;
			if (message.Length % 2 != 0 || !message.All(Uri.IsHexDigit))
				return false;
			return IsBinaryResponse(DeltaFile.FromHex(message).ToArray());
		}

		public static string ConvertBytesToHexString(byte[] bytes)
		{
			return DeltaFile.ToHex(bytes);
		}

		/// <summary>The data messages of a binary SMS; a message cut short ends the list.</summary>
		public static List<_10BitMessage> DecodeSMS(byte[] message)
		{
			List<_10BitMessage> messages = new List<_10BitMessage>();
			if (message == null)
				return messages;
			DeltaFile file = new DeltaFile(message.ToList(), message.Length);
			while (file.Remaining >= HeaderLength)
			{
				_10BitMessage decoded = new _10BitMessage();
				decoded.MessageCode = (MessageTypeCode)file.ReadByte();
				if (!Enum.IsDefined(typeof(MessageTypeCode), decoded.MessageCode) || decoded.MessageCode == MessageTypeCode.None)
					break;
				decoded.ChannelNumber = ChannelIndex.FromByte(file.ReadByte());
				decoded.ChannelType = (LoggingFunctionEnum)file.ReadByte();
				decoded.ChannelUnits = (DataUnitsEnum)file.ReadByte();
				decoded.Interval = (TimeInterval)file.ReadByte();
				decoded.TimeStamp = file.ReadTime();
				int count = file.ReadByte();
				float start = file.ReadSingle();
				float step = file.ReadSingle();
				int packed = (count * 10 + 7) / 8;
				if (file.Remaining < packed)
					break;
				byte[] bits = new byte[packed];
				for (int i = 0; i < packed; i++)
					bits[i] = file.ReadByte();
				decoded.DataValues = new double[count];
				for (int i = 0; i < count; i++)
				{
					int raw = 0;
					for (int b = 0; b < 10; b++)
					{
						int bit = i * 10 + b;
						raw = raw << 1 | (bits[bit / 8] >> (7 - bit % 8) & 1);
					}
					decoded.DataValues[i] = raw == NoReading ? LoggingFunction.NO_VALUE : start + raw * (double)step;
				}
				if (decoded.MessageCode == MessageTypeCode.DataWithTotaliser)
				{
					if (file.Remaining < 9)
						break;
					decoded.HasTotaliser = true;
					decoded.TotaliserValue = file.ReadInt64();
					decoded.TotaliserUnits = (DataUnitsEnum)file.ReadByte();
				}
				messages.Add(decoded);
			}
			return messages;
		}
	}

	/// <summary>
	/// An alarm line of the logger (an SMS, or a line of an alarm file on the FTP server):
	/// "[type ]dd/MM/yy HH:mm:ss text".
	/// </summary>
	public class AlarmMessage
	{
		public AlarmMessage(string alarmType)
		{
			AlarmType = alarmType ?? string.Empty;
		}

		/// <summary>ALARM or ALMCLR: whether the alarm was raised or cleared.</summary>
		public string AlarmType { get; private set; }

		public DateTime AlarmDateTime { get; private set; }

		/// <summary>The alarm's text, with "Alarm cleared:" in front of a clearing.</summary>
		public string AlarmString { get; private set; }

		/// <summary>Reads the line; false when it is not an alarm line.</summary>
		public bool Parse(string line)
		{
			line = (line ?? string.Empty).Trim();
			string type;
			if (DeltaSMS.IsAlarmResponse(line, out type))
			{
				AlarmType = type;
				line = line.Substring(type.Length + 1);
			}
			DateTime time;
			if (line.Length < 17 || !DateTime.TryParseExact(line.Substring(0, 17), "dd/MM/yy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
				return false;
			AlarmDateTime = time;
			string text = line.Substring(17).Trim();
			AlarmString = AlarmType == DeltaSMS.AlarmTypes[1] ? Resources.AlarmCleared + " " + text : text;
			return true;
		}
	}

	/// <summary>A control output's switching report: "COUT dd/MM/yy HH:mm:ss text".</summary>
	public class ControlOutputAlarm
	{
		public const string Prefix = "COUT";

		public ControlOutputAlarm()
		{
			Description = new Field<string>("Description", string.Empty);
		}

		public DateTime Timestamp { get; private set; }
		public Field<string> Description { get; private set; }

		/// <summary>Reads the line; false when it is not a control output report.</summary>
		public bool Parse(string line)
		{
			line = (line ?? string.Empty).Trim();
			DateTime time;
			if (!line.StartsWith(Prefix + " ", StringComparison.Ordinal) || line.Length < Prefix.Length + 18
				|| !DateTime.TryParseExact(line.Substring(Prefix.Length + 1, 17), "dd/MM/yy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
				return false;
			Timestamp = time;
			Description.Value = line.Substring(Prefix.Length + 18).Trim();
			return true;
		}
	}
}
