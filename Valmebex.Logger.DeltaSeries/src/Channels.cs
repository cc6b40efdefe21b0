using System;
using System.Collections.Generic;
using System.Globalization;
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries.Commands;

namespace Valmebex.Logger.DeltaSeries
{
	/// <summary>A channel that logs data: where it is and how often it samples.</summary>
	public abstract class DataChannelBase
	{
		protected DataChannelBase(ChannelIndex index)
		{
			Index = index;
		}

		public ChannelIndex Index { get; private set; }

		/// <summary>How often the channel samples its input.</summary>
		public abstract TimeInterval SampleInterval { get; }

		/// <summary>Whether the channel logs.</summary>
		public abstract bool Enabled { get; }

		/// <summary>Raised when the channel's settings change.</summary>
		public event EventHandler Updated;

		protected void OnUpdated()
		{
			EventHandler handler = Updated;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		public override string ToString()
		{
			return Index.ToString();
		}
	}

	/// <summary>A channel's alarm: when it is raised and the texts its SMS carries.</summary>
	public class Alarm
	{
		public Alarm(ChannelIndex index)
		{
			AlarmFunction = new AlarmFunction(index);
			AlarmDescriptions = new AlarmDescriptions(index);
		}

		public AlarmFunction AlarmFunction { get; private set; }
		public AlarmDescriptions AlarmDescriptions { get; private set; }

		public IEnumerable<DeltaCommand> Commands
		{
			get { return new DeltaCommand[] { AlarmFunction, AlarmDescriptions }; }
		}
	}

	/// <summary>
	/// A logging channel of a Delta logger: its configuration command, its alarm, a name the user
	/// gives it, and (on loggers that have one) its shadow channel, the channel's fast-logging
	/// partner.
	/// </summary>
	public abstract class Channel : DataChannelBase
	{
		protected Channel(ChannelIndex index)
			: base(index)
		{
			Alarm = new Alarm(index);
			CustomName = string.Empty;
		}

		public abstract ChannelConfiguration Configuration { get; }

		public Alarm Alarm { get; private set; }

		/// <summary>The user's name for the channel (exported with its data).</summary>
		public string CustomName { get; set; }

		public Channel ShadowChannel { get; set; }

		public bool HasShadowChannel
		{
			get { return ShadowChannel != null; }
		}

		public bool IsShadowChannel
		{
			get { return Index.IsShadow; }
		}

		public override TimeInterval SampleInterval
		{
			get { return Configuration.SampleInterval.Value; }
		}

		public override bool Enabled
		{
			get { return Configuration.Enabled.Value == true; }
		}

		/// <summary>Raises Updated whenever a field of the channel's configuration changes.</summary>
		protected void WatchConfiguration()
		{
			Configuration.Fields.FieldValueChanged += delegate { OnUpdated(); };
		}

		/// <summary>The channel's commands, in the order the logger is programmed with them.</summary>
		public virtual IEnumerable<DeltaCommand> GetCommands()
		{
			yield return Configuration;
			foreach (DeltaCommand command in Alarm.Commands)
				yield return command;
		}
	}

	/// <summary>A pulse channel: two inputs (A and B), their meter readings, events and alarms.</summary>
	public class DigitalChannel : Channel
	{
		private DigitalChannelConfiguration m_Command;

		public DigitalChannel(int channelNumber)
			: this(new ChannelIndex(channelNumber, ChannelType.Digital, SubChannel.A))
		{
		}

		public DigitalChannel(ChannelIndex index)
			: base(index)
		{
			m_Command = new DigitalChannelConfiguration(Code(index));
			Totaliser = new Totaliser(Code(index));
			SubAlarm = new Alarm(new ChannelIndex(index.ChannelNumber, ChannelType.Digital, SubChannel.B, index.IsShadow));
			EventConfigSubChannelA = new EventConfiguration(new ChannelIndex(index.ChannelNumber, ChannelType.Digital, SubChannel.A, index.IsShadow));
			EventConfigSubChannelB = new EventConfiguration(new ChannelIndex(index.ChannelNumber, ChannelType.Digital, SubChannel.B, index.IsShadow));
			ExtendedEventConfigurationA = new ConfigureEventChannel(new ChannelIndex(index.ChannelNumber, ChannelType.Digital, SubChannel.A, index.IsShadow));
			ExtendedEventConfigurationB = new ConfigureEventChannel(new ChannelIndex(index.ChannelNumber, ChannelType.Digital, SubChannel.B, index.IsShadow));
			WatchConfiguration();
		}

		/// <summary>The number in the channel's command codes: the channel's, plus 10 for a shadow channel.</summary>
		internal static int Code(ChannelIndex index)
		{
			return index.IsShadow ? index.ChannelNumber + 10 : index.ChannelNumber;
		}

		public override ChannelConfiguration Configuration
		{
			get { return m_Command; }
		}

		public DigitalChannelConfiguration DigitalCommand
		{
			get { return m_Command; }
		}

		public Totaliser Totaliser { get; private set; }

		/// <summary>The alarm of input B.</summary>
		public Alarm SubAlarm { get; private set; }

		public EventConfiguration EventConfigSubChannelA { get; private set; }
		public EventConfiguration EventConfigSubChannelB { get; private set; }
		public ConfigureEventChannel ExtendedEventConfigurationA { get; private set; }
		public ConfigureEventChannel ExtendedEventConfigurationB { get; private set; }

		/// <summary>
		/// Sets an input's alarm texts from the channel (its name, or the user's name for it, and the
		/// alarm type of its data type) and the alarm texts of that type for the high and low state.
		/// </summary>
		public void SetAlarmDescriptions(SubChannel subChannel)
		{
			AlarmDescriptions descriptions = (subChannel == SubChannel.B ? SubAlarm : Alarm).AlarmDescriptions;
			AlarmString texts = AlarmString.For(m_Command.ChannelDescriptionEnum.Value);
			string name = new ChannelIndex(Index.ChannelNumber, Index.ChannelType, subChannel == SubChannel.B ? SubChannel.B : SubChannel.A).ToString();
			descriptions.ChannelDescription = (string.IsNullOrEmpty(CustomName) ? name : CustomName) + " " + texts.AlarmTypeText;
			descriptions.HighStateDescription = texts.HighStateText;
			descriptions.LowStateDescription = texts.LowStateText;
		}

		public override IEnumerable<DeltaCommand> GetCommands()
		{
			foreach (DeltaCommand command in base.GetCommands())
				yield return command;
			yield return Totaliser;
			foreach (DeltaCommand command in SubAlarm.Commands)
				yield return command;
			yield return EventConfigSubChannelA;
			yield return EventConfigSubChannelB;
			yield return ExtendedEventConfigurationA;
			yield return ExtendedEventConfigurationB;
		}
	}

	/// <summary>The hardware behind an analogue channel: what its input can measure.</summary>
	public class AnalogueChannelType
	{
		public AnalogueChannelType(bool isInternal, bool hasCurrent, bool hasMilliVolt, bool hasVoltage)
		{
			IsInternal = isInternal;
			HasCurrent = hasCurrent;
			HasMilliVolt = hasMilliVolt;
			HasVoltage = hasVoltage;
		}

		/// <summary>The logger's own battery input.</summary>
		public bool IsInternal { get; private set; }
		public bool HasCurrent { get; private set; }
		public bool HasMilliVolt { get; private set; }
		public bool HasVoltage { get; private set; }

		/// <summary>True when the input can measure more than one kind (its sensor can be changed).</summary>
		public bool IsGeneric
		{
			get { return (HasCurrent ? 1 : 0) + (HasMilliVolt ? 1 : 0) + (HasVoltage ? 1 : 0) > 1; }
		}
	}

	/// <summary>An analogue channel: a sensor read as a current or voltage and scaled to a physical range.</summary>
	public class AnalogueChannel : Channel
	{
		private AnalogueChannelConfiguration m_Command;

		public AnalogueChannel(int channelNumber, AnalogueChannelType type)
			: this(new ChannelIndex(channelNumber, ChannelType.Analogue, SubChannel.A), type)
		{
		}

		public AnalogueChannel(ChannelIndex index, AnalogueChannelType type)
			: base(index)
		{
			m_Command = new AnalogueChannelConfiguration(DigitalChannel.Code(index));
			AnalogueType = type;
			WatchConfiguration();
		}

		public override ChannelConfiguration Configuration
		{
			get { return m_Command; }
		}

		public AnalogueChannelConfiguration AnalogueCommand
		{
			get { return m_Command; }
		}

		public AnalogueChannelType AnalogueType { get; private set; }

		/// <summary>
		/// Zeroes the channel on the connected logger: the logger takes its present reading as
		/// zero (AutoCal) and the offset it then holds is read back into the configuration.
		/// </summary>
		public bool AutoZero(DeltaLogger logger)
		{
			if (!logger.SendCommand(new AutoCal(Index.ChannelNumber)))
				return false;
			AnalogueChannelConfiguration read = new AnalogueChannelConfiguration(Index.ChannelNumber);
			if (!logger.SendCommand(read, CommandFormat.Upper))
				return false;
			m_Command.UserOffset.Value = read.UserOffset.Value;
			m_Command.UserOffset.AcceptChanges();
			return true;
		}
	}
}
