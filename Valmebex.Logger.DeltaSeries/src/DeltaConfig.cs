using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries
{
	/// <summary>
	/// The whole configuration of a Delta logger as its commands, kept by the database in the
	/// "DeltaSeries" section of the site's setup file: one element per command with the values
	/// in the logger's reply form, and the users' names for the channels. The site's name, ID,
	/// phone number and notes are also commands of the logger, kept in step when they are set. The channels follow the
	/// counts in LoggerInformation: digital channels D1.., external analogue channels A1.. and the
	/// internal battery channel after them; loggers with a modem have a shadow (fast-logging)
	/// partner for each digital channel.
	/// </summary>
	public class DeltaConfig : LoggerConfig
	{
		/// <summary>The logger family the Delta plug-in's sites belong to.</summary>
		public const string FAMILY = "DeltaSeries";

		private List<Channel> m_Channels = new List<Channel>();
		private List<ControlOutputConfig> m_ControlOutputs = new List<ControlOutputConfig>();

		public DeltaConfig()
		{
			LoggerFamily = FAMILY;
			LoggerInformation = new LoggerInformation();
			Name = new Name();
			HostBlock = new HostBlock();
			HostBlock.PhoneNumber.ValueChanged += delegate(object sender, ValueChangedEventsArgs<string> e) { base.PhoneNumber = e.NewValue; };
			FTPFileDetails = new FTPFileDetails();
			FTPConfiguration = new FTPConfiguration();
			ModemPowerSchedule = new ModemPowerSchedule();
			SMSConfiguration = new SMSConfiguration();
			GPRSSyncDetails = new GPRSSyncDetails();
			TimeSync = new TimeSync();
			LoggingControl = new LoggingControl();
			CommisioningMode = new CommisioningMode();
			AnalogueBoostTime = new AnalogueBoostTime();
			PumpFlowRates = new PumpFlowRates();
			PumpRunningTime = new PumpRunningTime();
			AdditionalInformation = new AdditionalInformation();
		}

		#region Site details

		/// <summary>The site's name, which is also the name the logger holds (Name).</summary>
		public new string SiteName
		{
			get { return base.SiteName; }
			set { base.SiteName = value; Name.SiteName.Value = base.SiteName; }
		}

		/// <summary>The site's ID, which is also the one the logger puts in its FTP details (FTPFileDetails).</summary>
		public new string SiteID
		{
			get { return base.SiteID; }
			set { base.SiteID = value; FTPFileDetails.SiteID.Value = base.SiteID; }
		}

		/// <summary>The logger's phone number, one value with the one it holds itself (HostBlock): setting either sets both.</summary>
		public new string PhoneNumber
		{
			get { return base.PhoneNumber; }
			set { base.PhoneNumber = value; HostBlock.PhoneNumber.Value = base.PhoneNumber; }
		}

		/// <summary>The site's notes, which the logger also holds (HostBlock).</summary>
		public new string Notes
		{
			get { return base.Notes; }
			set { base.Notes = value; HostBlock.Notes.Value = base.Notes; }
		}

		#endregion

		#region Commands

		public LoggerInformation LoggerInformation { get; private set; }
		public Name Name { get; private set; }
		public HostBlock HostBlock { get; private set; }
		public FTPFileDetails FTPFileDetails { get; private set; }
		public FTPConfiguration FTPConfiguration { get; private set; }
		public ModemPowerSchedule ModemPowerSchedule { get; private set; }
		public SMSConfiguration SMSConfiguration { get; private set; }
		public GPRSSyncDetails GPRSSyncDetails { get; private set; }
		public TimeSync TimeSync { get; private set; }
		public LoggingControl LoggingControl { get; private set; }
		public CommisioningMode CommisioningMode { get; private set; }
		public AnalogueBoostTime AnalogueBoostTime { get; private set; }
		public PumpFlowRates PumpFlowRates { get; private set; }
		public PumpRunningTime PumpRunningTime { get; private set; }
		public AdditionalInformation AdditionalInformation { get; private set; }

		/// <summary>The logging channels (shadow channels hang off their channel).</summary>
		public new Channel[] Channels
		{
			get { return m_Channels.ToArray(); }
		}

		public IEnumerable<DigitalChannel> DigitalChannels
		{
			get { return m_Channels.OfType<DigitalChannel>(); }
		}

		public IEnumerable<AnalogueChannel> AnalogueChannels
		{
			get { return m_Channels.OfType<AnalogueChannel>(); }
		}

		public List<ControlOutputConfig> ControlOutputs
		{
			get { return m_ControlOutputs; }
		}

		/// <summary>The commands of the logger as a whole, in programming order.</summary>
		private IEnumerable<DeltaCommand> GetLoggerCommands()
		{
			return new DeltaCommand[] { LoggerInformation, Name, HostBlock, FTPFileDetails, FTPConfiguration, ModemPowerSchedule, SMSConfiguration, GPRSSyncDetails, TimeSync, LoggingControl, CommisioningMode, AnalogueBoostTime, PumpFlowRates, PumpRunningTime, AdditionalInformation };
		}

		/// <summary>Every command of the configuration: the logger's, each channel's (with its shadow channel's) and each control output's.</summary>
		public IEnumerable<DeltaCommand> GetAllCommands()
		{
			List<DeltaCommand> commands = new List<DeltaCommand>(GetLoggerCommands());
			foreach (Channel channel in m_Channels)
			{
				commands.AddRange(channel.GetCommands());
				if (channel.HasShadowChannel)
					commands.AddRange(channel.ShadowChannel.GetCommands());
			}
			foreach (ControlOutputConfig output in m_ControlOutputs)
				commands.AddRange(output.GetCommands());
			return commands;
		}

		/// <summary>The command of a code (e.g. "DAT", "DC1"); null when the configuration has none.</summary>
		public DeltaCommand FindCommand(string code)
		{
			return GetAllCommands().FirstOrDefault(c => c.CommandPrefix == code);
		}

		/// <summary>The channels a control output can watch: every logging channel but the shadow ones.</summary>
		public IEnumerable<DataChannelBase> GetDataChannels()
		{
			return m_Channels.Cast<DataChannelBase>();
		}

		/// <summary>The channel of an index: a digital channel for either of its inputs, a shadow channel for a shadow index; null when there is none.</summary>
		public Channel FindChannel(ChannelIndex index)
		{
			foreach (Channel channel in m_Channels)
			{
				Channel candidate = index.IsShadow ? channel.ShadowChannel : channel;
				if (candidate != null && candidate.Index.ChannelNumber == index.ChannelNumber && candidate.Index.ChannelType == index.ChannelType)
					return candidate;
			}
			return null;
		}

		#endregion

		#region Layout

		/// <summary>
		/// Builds the channels and control outputs for the counts in LoggerInformation, keeping
		/// those that stay (with their settings), and takes the logger's model as its description.
		/// </summary>
		public void RefreshChannelLayout()
		{
			bool modem = LoggerInformation.HasModem.Value == true;
			List<Channel> channels = new List<Channel>();
			for (int i = 1; i <= LoggerInformation.DigitalChannels.Value; i++)
			{
				ChannelIndex index = new ChannelIndex(i, ChannelType.Digital, SubChannel.A);
				Channel channel = FindChannel(index) ?? new DigitalChannel(index);
				channel.ShadowChannel = modem ? channel.ShadowChannel ?? new DigitalChannel(new ChannelIndex(i, ChannelType.Digital, SubChannel.A, true)) : null;
				channels.Add(channel);
			}
			int analogue = LoggerInformation.AnalogueChannels.Value;
			for (int i = 1; i <= analogue + 1; i++)
			{
				ChannelIndex index = new ChannelIndex(i, ChannelType.Analogue, SubChannel.A);
				Channel channel = FindChannel(index);
				bool isInternal = i > analogue;
				if (channel == null || ((AnalogueChannel)channel).AnalogueType.IsInternal != isInternal)
					channel = new AnalogueChannel(index, isInternal ? new AnalogueChannelType(true, false, true, false) : new AnalogueChannelType(false, true, true, true));
				channels.Add(channel);
			}
			m_Channels = channels;
			List<ControlOutputConfig> outputs = new List<ControlOutputConfig>();
			for (int i = 1; i <= LoggerInformation.ControlOutputs.Value; i++)
				outputs.Add(m_ControlOutputs.FirstOrDefault(o => o.Index == i) ?? new ControlOutputConfig(i));
			m_ControlOutputs = outputs;
			if (!string.IsNullOrEmpty(LoggerInformation.LoggerType.Value))
				LoggerDescription = LoggerInformation.LoggerType.Value;
		}

		/// <summary>
		/// Brings a configuration read from an older file or an older logger up to its logger's
		/// layout: the channels the logger's information calls for but the file lacks are added.
		/// </summary>
		public void ApplyChannelCommandVersionInfo()
		{
			int digital = DigitalChannels.Count();
			int analogue = AnalogueChannels.Count(c => !c.AnalogueType.IsInternal);
			if (digital != LoggerInformation.DigitalChannels.Value || analogue != LoggerInformation.AnalogueChannels.Value || m_ControlOutputs.Count != LoggerInformation.ControlOutputs.Value)
				RefreshChannelLayout();
		}

		/// <summary>
		/// Takes another logger's settings (multi-programming): every command but those that
		/// belong to the logger itself (identity, name, host block, FTP details, meter readings).
		/// False when the two loggers' layouts differ.
		/// </summary>
		public bool CopyFrom(DeltaConfig source)
		{
			if (source.LoggerInformation.DigitalChannels.Value != LoggerInformation.DigitalChannels.Value
				|| source.LoggerInformation.AnalogueChannels.Value != LoggerInformation.AnalogueChannels.Value
				|| source.LoggerInformation.ControlOutputs.Value != LoggerInformation.ControlOutputs.Value
				|| source.LoggerInformation.HasModem.Value != LoggerInformation.HasModem.Value)
				return false;
			Dictionary<string, DeltaCommand> mine = GetAllCommands().ToDictionary(c => c.CommandPrefix);
			foreach (DeltaCommand command in source.GetAllCommands())
			{
				DeltaCommand target;
				if (IsOwnCommand(command) || !mine.TryGetValue(command.CommandPrefix, out target))
					continue;
				for (int i = 0; i < command.Fields.Count; i++)
					target.Fields[i].Value = command.Fields[i].Value;
			}
			foreach (Channel channel in source.m_Channels)
			{
				Channel target = FindChannel(channel.Index);
				if (target != null)
					target.CustomName = channel.CustomName;
			}
			return true;
		}

		private static bool IsOwnCommand(DeltaCommand command)
		{
			return command is LoggerInformation || command is Name || command is HostBlock || command is FTPFileDetails || command is Totaliser;
		}

		#endregion

		#region XML

		protected override void SaveXMLLoggerConfigSection(XmlElement sectionElement)
		{
			foreach (DeltaCommand command in GetAllCommands())
			{
				XmlElement element = (XmlElement)sectionElement.AppendChild(XMLDocument.CreateElement("Command"));
				element.SetAttribute("Code", command.CommandPrefix);
				element.SetAttribute("Reply", command.ToReplyString());
			}
			foreach (Channel channel in m_Channels.Concat(m_Channels.Where(c => c.HasShadowChannel).Select(c => c.ShadowChannel)))
			{
				if (channel.CustomName.Length > 0)
				{
					XmlElement element = (XmlElement)sectionElement.AppendChild(XMLDocument.CreateElement("ChannelName"));
					element.SetAttribute("Channel", channel.Index.ToString());
					element.SetAttribute("Name", channel.CustomName);
				}
			}
		}

		protected override void LoadXMLLoggerConfigSection(XmlElement sectionElement)
		{
			XmlElement information = (XmlElement)sectionElement.SelectSingleNode("Command[@Code='" + LoggerInformation.CommandPrefix + "']");
			if (information != null)
				LoggerInformation.Parse(information.GetAttribute("Reply"));
			RefreshChannelLayout();
			Dictionary<string, DeltaCommand> commands = GetAllCommands().ToDictionary(c => c.CommandPrefix);
			foreach (XmlElement element in sectionElement.SelectNodes("Command"))
			{
				DeltaCommand command;
				if (commands.TryGetValue(element.GetAttribute("Code"), out command))
					command.Parse(element.GetAttribute("Reply"));
			}
			foreach (XmlElement element in sectionElement.SelectNodes("ChannelName"))
			{
				Channel channel = FindChannel(ChannelIndex.FromString(element.GetAttribute("Channel")));
				if (channel != null)
					channel.CustomName = element.GetAttribute("Name");
			}
		}

		#endregion
	}
}
