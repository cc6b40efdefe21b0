using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries
{
	/// <summary>
	/// The bytes of a file the logger wrote (log data, control output switching), read from the
	/// front. Numbers are little-endian; a time is six bytes: year since 2000, month, day, hour,
	/// minute, second. A header the reader cannot make sense of is told through AddErrorMessage.
	/// </summary>
	public class DeltaFile
	{
		public delegate void HeaderErrorEventHandler(object sender, EventArgs e);

		/// <summary>Raised with the error's text as sender when a block header is not valid.</summary>
		public static event HeaderErrorEventHandler AddErrorMessage;

		private List<byte> m_Bytes;
		private int m_Size;

		public DeltaFile(List<byte> bytes, int size)
		{
			m_Bytes = bytes;
			m_Size = Math.Min(size, bytes.Count);
		}

		/// <summary>Where the reader is.</summary>
		public int Position { get; set; }

		public bool AtEnd
		{
			get { return Position >= m_Size; }
		}

		public int Remaining
		{
			get { return m_Size - Position; }
		}

		public byte ReadByte()
		{
			return m_Bytes[Position++];
		}

		public ushort ReadUInt16()
		{
			return (ushort)(ReadByte() | ReadByte() << 8);
		}

		public uint ReadUInt32()
		{
			return (uint)(ReadUInt16() | ReadUInt16() << 16);
		}

		public long ReadInt64()
		{
			return (long)ReadUInt32() | (long)ReadUInt32() << 32;
		}

		public float ReadSingle()
		{
			return BitConverter.ToSingle(BitConverter.GetBytes(ReadUInt32()), 0);
		}

		public DateTime ReadTime()
		{
			int year = 2000 + ReadByte(), month = ReadByte(), day = ReadByte(), hour = ReadByte(), minute = ReadByte(), second = ReadByte();
			return new DateTime(year, month, day, hour, minute, second);
		}

		/// <summary>Tells of a header the reader cannot read.</summary>
		internal static void ReportError(string message)
		{
			HeaderErrorEventHandler handler = AddErrorMessage;
			if (handler != null)
				handler(message, EventArgs.Empty);
		}

		/// <summary>The bytes as text, one character each.</summary>
		public static string BytesToString(List<byte> bytes)
		{
			return new string(bytes.Select(b => (char)b).ToArray());
		}

		/// <summary>
		/// The text from position i up to (not including) the first of the terminators; i is left on
		/// the last terminator character that follows it, so the caller's next step passes it.
		/// </summary>
		public static string BytesToString(List<byte> bytes, ref int i, char[] terminators)
		{
			StringBuilder text = new StringBuilder();
			while (i < bytes.Count && !terminators.Contains((char)bytes[i]))
				text.Append((char)bytes[i++]);
			while (i + 1 < bytes.Count && terminators.Contains((char)bytes[i + 1]))
				i++;
			return text.ToString();
		}

		/// <summary>The bytes of a hex text ("0A1B...").</summary>
		public static List<byte> FromHex(string hex)
		{
			List<byte> bytes = new List<byte>();
			hex = hex ?? string.Empty;
			for (int i = 0; i + 1 < hex.Length; i += 2)
				bytes.Add(byte.Parse(hex.Substring(i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
			return bytes;
		}

		/// <summary>The hex text of bytes.</summary>
		public static string ToHex(IEnumerable<byte> bytes)
		{
			return string.Concat(bytes.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)).ToArray());
		}
	}

	/// <summary>The header of a data block: what the channel logs, in what units, and how often.</summary>
	public class DeltaDataBlockHeader
	{
		public DeltaDataBlockHeader(LoggingFunctionEnum description, DataUnitsEnum units, TimeInterval interval)
		{
			ChannelDescriptionEnum = new FieldEnum<LoggingFunctionEnum>("ChannelDescriptionEnum", description);
			UnitsEnumerator = new FieldEnum<DataUnitsEnum>("UnitsEnumerator", units);
			Interval = interval;
		}

		public FieldEnum<LoggingFunctionEnum> ChannelDescriptionEnum { get; private set; }
		public FieldEnum<DataUnitsEnum> UnitsEnumerator { get; private set; }
		public TimeInterval Interval { get; private set; }
	}

	/// <summary>The footer of a data block: the day's minimum and maximum, and the meter reading with its units.</summary>
	public class DeltaDataBlockFooter
	{
		public DeltaDataBlockFooter(float minValue, float maxValue, long totaliser, DataUnitsEnum totalUnits)
		{
			MinValue = minValue;
			MaxValue = maxValue;
			Totaliser = totaliser;
			TotalUnits = totalUnits;
		}

		public float MinValue { get; private set; }
		public float MaxValue { get; private set; }
		public long Totaliser { get; private set; }
		public DataUnitsEnum TotalUnits { get; private set; }
	}

	/// <summary>
	/// A block of one channel's readings at its interval from a start time: 'D', the channel byte,
	/// function, units, interval, start time, count and the readings (float; NaN when there is
	/// none), then 1 and the footer, or 0.
	/// </summary>
	public class DeltaDataBlock
	{
		public const byte Marker = (byte)'D';

		public DeltaDataBlock(ChannelIndex channel, DeltaDataBlockHeader header, DateTime startTime, List<float> values, DeltaDataBlockFooter footer)
		{
			Channel = channel;
			Header = header;
			StartTime = startTime;
			Values = values;
			Footer = footer;
		}

		public ChannelIndex Channel { get; private set; }
		public DeltaDataBlockHeader Header { get; private set; }
		public DateTime StartTime { get; private set; }
		public List<float> Values { get; private set; }
		public DeltaDataBlockFooter Footer { get; private set; }

		public bool HasFooter
		{
			get { return Footer != null; }
		}

		/// <summary>The readings as the database keeps them: a missing reading is LoggingFunction.NO_VALUE.</summary>
		public double[] ConvertToDoubles()
		{
			return Values.Select(v => float.IsNaN(v) ? LoggingFunction.NO_VALUE : (double)v).ToArray();
		}

		internal static DeltaDataBlock Read(DeltaFile file)
		{
			ChannelIndex channel = ChannelIndex.FromByte(file.ReadByte());
			LoggingFunctionEnum description = (LoggingFunctionEnum)file.ReadByte();
			DataUnitsEnum units = (DataUnitsEnum)file.ReadByte();
			TimeInterval interval = (TimeInterval)file.ReadByte();
			if (!Enum.IsDefined(typeof(TimeInterval), interval) || TimeIntervalClass.ToTimeSpan(interval) == TimeSpan.Zero)
				throw new FormatException(string.Format(CultureInfo.CurrentCulture, Resources.BadInterval, channel));
			DateTime start = file.ReadTime();
			int count = file.ReadUInt16();
			List<float> values = new List<float>(count);
			for (int i = 0; i < count; i++)
				values.Add(file.ReadSingle());
			DeltaDataBlockFooter footer = null;
			if (file.ReadByte() == 1)
				footer = new DeltaDataBlockFooter(file.ReadSingle(), file.ReadSingle(), file.ReadInt64(), (DataUnitsEnum)file.ReadByte());
			return new DeltaDataBlock(channel, new DeltaDataBlockHeader(description, units, interval), start, values, footer);
		}
	}

	/// <summary>The header of an event block: what the events are, the value of one event and whether the input is active high.</summary>
	public class DeltaEventBlockHeader
	{
		public DeltaEventBlockHeader(EventDataBlockTypes eventType, float eventValue, bool activeHigh)
		{
			EventType = new Field<EventDataBlockTypes>("EventType", eventType);
			EventValue = eventValue;
			ActiveHigh = new Field<bool?>("ActiveHigh", activeHigh);
		}

		public Field<EventDataBlockTypes> EventType { get; private set; }
		public float EventValue { get; private set; }
		public Field<bool?> ActiveHigh { get; private set; }
	}

	/// <summary>One event: its time after the block's start and the input's new state.</summary>
	public class EventStamp
	{
		public EventStamp(TimeSpan time, byte eventState)
		{
			Time = time;
			EventState = eventState;
		}

		public TimeSpan Time { get; private set; }

		/// <summary>The change of state, as ChangeOfStateEventState numbers it.</summary>
		public byte EventState { get; private set; }
	}

	/// <summary>
	/// A block of one input's events from a start time: 'E', the channel byte, event type, value
	/// per event, active high, start time, count and per event its seconds after the start
	/// (uint) and state (byte).
	/// </summary>
	public class DeltaEventBlock
	{
		public const byte Marker = (byte)'E';

		public DeltaEventBlock(ChannelIndex channel, DeltaEventBlockHeader header, DateTime startTime, List<EventStamp> eventStamps)
		{
			Channel = channel;
			Header = header;
			StartTime = startTime;
			EventStamps = eventStamps;
		}

		public ChannelIndex Channel { get; private set; }
		public DeltaEventBlockHeader Header { get; private set; }
		public DateTime StartTime { get; private set; }
		public List<EventStamp> EventStamps { get; private set; }

		internal static DeltaEventBlock Read(DeltaFile file)
		{
			ChannelIndex channel = ChannelIndex.FromByte(file.ReadByte());
			EventDataBlockTypes type = (EventDataBlockTypes)file.ReadByte();
			float value = file.ReadSingle();
			bool activeHigh = file.ReadByte() != 0;
			DateTime start = file.ReadTime();
			int count = file.ReadUInt16();
			List<EventStamp> stamps = new List<EventStamp>(count);
			for (int i = 0; i < count; i++)
				stamps.Add(new EventStamp(TimeSpan.FromSeconds(file.ReadUInt32()), file.ReadByte()));
			return new DeltaEventBlock(channel, new DeltaEventBlockHeader(type, value, activeHigh), start, stamps);
		}
	}

	/// <summary>A log data file of a logger: its data blocks and event blocks.</summary>
	public class ReadLogDataFile
	{
		private List<DeltaDataBlock> m_DataBlocks = new List<DeltaDataBlock>();
		private List<DeltaEventBlock> m_EventBlocks = new List<DeltaEventBlock>();

		/// <summary>A log file kept at (or read for) the path given.</summary>
		public ReadLogDataFile(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }

		public List<DeltaDataBlock> Datablocks
		{
			get { return m_DataBlocks; }
		}

		public List<DeltaEventBlock> Eventblocks
		{
			get { return m_EventBlocks; }
		}

		/// <summary>
		/// Reads the blocks of the file. An unknown block marker or a block that does not read
		/// ends the reading, told through DeltaFile.AddErrorMessage; the blocks before it are kept.
		/// </summary>
		public void SetDataBlocks(DeltaFile file)
		{
			while (!file.AtEnd)
			{
				int start = file.Position;
				try
				{
					byte marker = file.ReadByte();
					if (marker == DeltaDataBlock.Marker)
						m_DataBlocks.Add(DeltaDataBlock.Read(file));
					else if (marker == DeltaEventBlock.Marker)
						m_EventBlocks.Add(DeltaEventBlock.Read(file));
					else
						throw new FormatException(string.Format(CultureInfo.CurrentCulture, Resources.BadBlock, marker, start));
				}
				catch (Exception e)
				{
					if (e is FormatException || e is ArgumentException)
						DeltaFile.ReportError(e.Message);
					else
						DeltaFile.ReportError(string.Format(CultureInfo.CurrentCulture, Resources.ShortBlock, start));
					return;
				}
			}
		}
	}

	/// <summary>One switching of a control output.</summary>
	public class ControlOutputEvent
	{
		public ControlOutputEvent(DateTime timestamp, string description)
		{
			Timestamp = timestamp;
			Description = description;
		}

		public DateTime Timestamp { get; private set; }
		public string Description { get; private set; }
	}

	/// <summary>The switching files of the control outputs read back (Index: the first): per switch its time and the new state (1 on, 0 off).</summary>
	public class ControlOutputDataFile
	{
		private List<ControlOutputEvent> m_Data = new List<ControlOutputEvent>();

		public ControlOutputDataFile(int index, List<byte> bytes)
		{
			Index = index;
			Add(index, bytes);
		}

		/// <summary>Takes in the switching of a further output; each event names its output.</summary>
		public void Add(int index, List<byte> bytes)
		{
			DeltaFile file = new DeltaFile(bytes, bytes.Count);
			while (file.Remaining >= 7)
			{
				DateTime time = file.ReadTime();
				string state = file.ReadByte() != 0 ? Resources.OutputOn : Resources.OutputOff;
				m_Data.Add(new ControlOutputEvent(time, string.Format(CultureInfo.CurrentCulture, Resources.OutputSwitched, index, state)));
			}
		}

		public int Index { get; private set; }

		public IEnumerable<ControlOutputEvent> Data
		{
			get { return m_Data; }
		}
	}
}
