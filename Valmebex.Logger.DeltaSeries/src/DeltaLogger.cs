using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using Valmebex.Communications.USB;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.Commands;

namespace Valmebex.Logger.DeltaSeries
{
	/// <summary>
	/// A Delta logger: its configuration, and the link to it. A logger on the USB cable is talked
	/// to directly (each command answered by the logger); to a remote one the commands are sent by
	/// SMS or FTP through the host (RemoteRequest), and its answers come back as incoming SMS and
	/// FTP files (ProcessIncomingCommand).
	/// </summary>
	public class DeltaLogger
	{
		/// <summary>How long the logger has to answer a command on the cable.</summary>
		private static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(10);

		public delegate void SignalStrengthResultsHandler(DeltaLogger logger, SignalStrengthResults results);
		public delegate void ImmediateValuesDelegate(object sender, ImmediateValuesArgs args);

		/// <summary>The live readings of the logger, with its derived values, pump running times and meter readings.</summary>
		public class ImmediateValuesArgs : EventArgs
		{
			public ImmediateValuesArgs(ImmediateValues immediateValues, DerivedValues derivedValues, PumpRunningTime pumpRunningTime, IEnumerable<Totaliser> totalisers)
			{
				ImmediateValuesCommand = immediateValues;
				DerivedValuesCommand = derivedValues;
				PumpRunningTime = pumpRunningTime;
				Totalisers = totalisers;
			}

			public ImmediateValues ImmediateValuesCommand { get; private set; }
			public DerivedValues DerivedValuesCommand { get; private set; }
			public PumpRunningTime PumpRunningTime { get; private set; }
			public IEnumerable<Totaliser> Totalisers { get; private set; }
		}

		private readonly object m_SendLock = new object();
		private bool m_IsImmediateValuesRunning;

		public DeltaLogger()
		{
			Config = new DeltaConfig();
			Process = new ProcessWorker();
			SignalTest = new SignalTester(this);
			ImmediateValuesCommand = new ImmediateValues("#", "d");
		}

		/// <summary>A logger on the USB cable.</summary>
		public DeltaLogger(USBDevice device)
			: this()
		{
			Attach(device);
		}

		/// <summary>Takes the USB link the logger is on now (it was plugged in again).</summary>
		internal void Attach(USBDevice device)
		{
			CommsDevice = device;
			device.Disconnected += delegate { OnConnectionChanged(Disconnected); };
		}

		public DeltaConfig Config { get; private set; }

		/// <summary>The USB link of a logger on the cable; null for a remote one.</summary>
		public USBDevice CommsDevice { get; private set; }

		public bool IsConnected
		{
			get { return CommsDevice != null && CommsDevice.IsOpen; }
		}

		public ProcessWorker Process { get; private set; }
		public SignalTester SignalTest { get; private set; }

		/// <summary>The last live readings read.</summary>
		public ImmediateValues ImmediateValuesCommand { get; private set; }

		public bool IsImmediateValuesRunning
		{
			get { return m_IsImmediateValuesRunning; }
			private set
			{
				m_IsImmediateValuesRunning = value;
				EventHandler handler = IsImmediateValuesRunningChanged;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
		}

		/// <summary>The logging intervals the digital channels offer; null until BuildLogIntervals.</summary>
		public IEnumerable<TimeInterval> DigitalLogIntervals { get; private set; }

		/// <summary>The logging intervals the analogue channels offer; null until BuildLogIntervals.</summary>
		public IEnumerable<TimeInterval> AnalogueLogIntervals { get; private set; }

		private Version ApplicationVersion
		{
			get
			{
				Version version;
				return Version.TryParse(Config.LoggerInformation.ApplicationVersion.Value, out version) ? version : new Version(0, 0);
			}
		}

		/// <summary>Firmware 3.10 on logs waste water: volume logging and event debounce on digital channels.</summary>
		public bool SupportsWasteWater
		{
			get { return ApplicationVersion >= new Version(3, 10); }
		}

		/// <summary>Fast flow models (name ending "FF") log and send data more often than every 15 minutes.</summary>
		public bool IsFastFlow
		{
			get { return (Config.LoggerInformation.LoggerType.Value ?? string.Empty).EndsWith("FF", StringComparison.OrdinalIgnoreCase); }
		}

		#region Events

		public event ConnectionChangedDelegate Connected;
		public event ConnectionChangedDelegate Disconnected;

		/// <summary>Raised when the configuration has been read from the logger.</summary>
		public event ConfigPopulatedDelegate ConfigPopulationSuccessful;

		public event EventHandler<ProgramCompletedEventArgs> ProgramCompleted;

		/// <summary>Raised for signal strength results that arrive from the logger.</summary>
		public event SignalStrengthResultsHandler SignalStrengthResults;

		public event EventHandler IsImmediateValuesRunningChanged;

		/// <summary>Raised when the configuration should be saved to the database.</summary>
		public event EventHandler<ConfigEventArgs> SaveConfigRequested;

		/// <summary>Raised with commands for a remote logger, for the host to send by SMS or FTP.</summary>
		public event SendCommandsDelegate RemoteRequest;

		/// <summary>Raised with the data a readback brought.</summary>
		public event LoggedDataRecievedDelegate LoggedDataReceived;

		internal void OnConnectionChanged(ConnectionChangedDelegate handler)
		{
			if (handler != null)
				handler(new ConnectionChangedEventArgs(this));
		}

		internal void OnConnected()
		{
			OnConnectionChanged(Connected);
		}

		#endregion

		#region Commands

		public bool SendCommand(DeltaCommand command)
		{
			return SendCommand(command, CommandFormat.CommandAndValues, null);
		}

		public bool SendCommand(DeltaCommand command, CommandFormat format)
		{
			return SendCommand(command, format, null);
		}

		public bool SendCommand(DeltaCommand command, List<EventReport> reports)
		{
			return SendCommand(command, CommandFormat.CommandAndValues, reports);
		}

		/// <summary>
		/// Sends a command over the cable and takes the logger's answer into it; false (with a
		/// report) when the logger is not on the cable, does not answer or refuses the command.
		/// </summary>
		public bool SendCommand(DeltaCommand command, CommandFormat format, List<EventReport> reports)
		{
			string error;
			lock (m_SendLock)
			{
				if (!IsConnected)
					error = string.Format(CultureInfo.CurrentCulture, Resources.NotConnected, command.CommandPrefix);
				else
				{
					string reply = CommsDevice.SendAndReceive(command.ToString(format), command.IsReply, ReplyTimeout);
					if (reply == null)
						error = string.Format(CultureInfo.CurrentCulture, Resources.NoReply, command.CommandPrefix);
					else if (command.IsErrorReply(reply) || !command.Parse(reply))
						error = string.Format(CultureInfo.CurrentCulture, Resources.Refused, command.CommandPrefix);
					else
						return true;
				}
			}
			if (reports != null)
				reports.Add(new EventReport(EventReportType.Error, error));
			return false;
		}

		/// <summary>
		/// Sends commands: over the cable one by one, or to a remote logger as one SMS or FTP
		/// message through the host (the FTP server given, or the logger's own). False when any
		/// could not be sent.
		/// </summary>
		public bool SendCommands(IEnumerable<DeltaCommand> commands, List<EventReport> reports, string description, CommandFormat format, CommunicationMethod method, ProcessWorker worker, Uri ftpAddress, NetworkCredential ftpCredentials)
		{
			List<DeltaCommand> list = commands.ToList();
			if (DetermineCommsMode(method) == CommunicationMethod.Local)
			{
				bool ok = true;
				for (int i = 0; i < list.Count; i++)
				{
					if (worker != null)
					{
						if (worker.IsCancelled)
							return false;
						worker.MaxProgress = list.Count;
						worker.Update(i, description);
					}
					ok &= SendCommand(list[i], format, reports);
				}
				return ok;
			}
			SendCommandsRemoteEventArgs args = new SendCommandsRemoteEventArgs(this, list.Select(c => c.ToString(format)).ToList(), method, ftpAddress, ftpCredentials);
			SendCommandsDelegate handler = RemoteRequest;
			if (handler != null)
				handler(this, args);
			if (!args.Success && reports != null)
				reports.Add(new EventReport(EventReportType.Error, string.Format(CultureInfo.CurrentCulture, Resources.RemoteFailed, method)));
			return args.Success;
		}

		/// <summary>How the logger is reached: over the cable when it is on it, otherwise the way asked (FTP or modem), or its own way (FTP when its FTP is on).</summary>
		public CommunicationMethod DetermineCommsMode(CommunicationMethod requested)
		{
			if (IsConnected)
				return CommunicationMethod.Local;
			if (requested != CommunicationMethod.Local)
				return requested;
			return Config.ModemPowerSchedule.IsFTPEnabled.Value == true ? CommunicationMethod.FtpCall : CommunicationMethod.ModemCall;
		}

		/// <summary>
		/// Takes a line the logger sent by SMS, FTP or the cable into the configuration command of its
		/// code; signal strength results are passed on through SignalStrengthResults.
		/// </summary>
		public void ProcessIncomingCommand(string line)
		{
			DeltaCommand command = null;
			ProcessIncomingCommand(line, false, ref command, true);
		}

		/// <summary>
		/// Takes a line the logger sent into the configuration command of its code and gives that
		/// command back; false when no command has that code. A line of a remote setup (the logger's
		/// configuration sent by FTP) is taken as the logger's own values. Signal strength results
		/// are raised when asked.
		/// </summary>
		public bool ProcessIncomingCommand(string line, bool isRemoteSetup, ref DeltaCommand command, bool raiseEvents)
		{
			line = (line ?? string.Empty).Trim();
			SignalStrengthResults results = new SignalStrengthResults("#", "d");
			if (results.Parse(line))
			{
				command = results;
				SignalStrengthResultsHandler handler = SignalStrengthResults;
				if (raiseEvents && handler != null)
					handler(this, results);
				return true;
			}
			int equals = line.IndexOf('=');
			if (line.Length < 2 || equals < 0)
				return false;
			DeltaCommand target = Config.FindCommand(line.Substring(1, equals - 1));
			if (target == null || !target.Parse(line))
				return false;
			command = target;
			if (target is LoggerInformation)
				Config.ApplyChannelCommandVersionInfo();
			return true;
		}

		/// <summary>Asks for the configuration to be saved to the database.</summary>
		public void RequestSaveConfig()
		{
			EventHandler<ConfigEventArgs> handler = SaveConfigRequested;
			if (handler != null)
				handler(this, new ConfigEventArgs(Config));
		}

		/// <summary>Takes a stored configuration (a site from the database) as this logger's.</summary>
		public void PopulateFromExistingConfig(DeltaConfig config)
		{
			if (config == null)
				return;
			config.ApplyChannelCommandVersionInfo();
			Config = config;
		}

		/// <summary>
		/// Reads the whole configuration from the logger on the cable: its identity first (which
		/// sets the channel layout), then every command. False with the reports when a command fails.
		/// </summary>
		public bool PopulateFromDevice(List<EventReport> reports)
		{
			DeltaConfig config = new DeltaConfig();
			if (!SendCommand(config.LoggerInformation, CommandFormat.Upper, reports))
				return false;
			config.RefreshChannelLayout();
			bool ok = true;
			foreach (DeltaCommand command in config.GetAllCommands().Where(c => !(c is LoggerInformation)))
				ok &= SendCommand(command, CommandFormat.Upper, reports);
			config.SiteName = string.IsNullOrEmpty(config.Name.SiteName.Value) ? config.LoggerInformation.SerialNumber.Value : config.Name.SiteName.Value;
			config.SerialNumber = config.LoggerInformation.SerialNumber.Value;
			config.PhoneNumber = config.HostBlock.PhoneNumber.Value;
			config.Notes = config.HostBlock.Notes.Value;
			config.SiteID = config.FTPFileDetails.SiteID.Value;
			config.SoftwareVersion = config.LoggerInformation.ApplicationVersion.Value;
			Config = config;
			if (ok)
			{
				ConfigPopulatedDelegate handler = ConfigPopulationSuccessful;
				if (handler != null)
					handler(this);
			}
			return ok;
		}

		#endregion

		#region Jobs

		/// <summary>
		/// Programs the logger on the process worker: every command, or only those changed, the
		/// clock when asked, and (when asked) restarts its logging from now. Then saves the
		/// configuration and raises ProgramCompleted with the errors.
		/// </summary>
		public void Program(ProgramArgs args)
		{
			Process.StartProcess(args, Resources.Programming, Config.SiteName, null, delegate(ProcessWorker worker, object state, ProcessWorkerOutputArgs output)
			{
				List<EventReport> reports = new List<EventReport>();
				Config.FTPFileDetails.SiteName.Value = Config.SiteName;
				List<DeltaCommand> commands = Config.GetAllCommands().Where(c => !(c is LoggerInformation) && (args.AllCommands || c.HasChanges)).ToList();
				if (args.ClearLoggedData)
				{
					Config.LoggingControl.StartDate.Value = DateTime.Today;
					Config.LoggingControl.StartTime.Value = DateTime.Now;
				}
				if (args.SetClock)
				{
					DateAndTime clock = new DateAndTime("#", "d");
					clock.LoggerDate.Value = DateTime.Today;
					clock.LoggerTime.Value = DateTime.Now;
					commands.Insert(0, clock);
				}
				worker.IsIndeterminate = false;
				worker.IsCancellable = true;
				SendCommands(commands, reports, Resources.Programming, args.AllCommands ? CommandFormat.CommandAndValues : CommandFormat.Middle, CommunicationMethod.Local, worker, null, null);
				if (reports.Count == 0)
					RequestSaveConfig();
				EventHandler<ProgramCompletedEventArgs> handler = ProgramCompleted;
				if (handler != null)
					handler(this, new ProgramCompletedEventArgs(this, reports));
			});
		}

		/// <summary>
		/// Reads the logged data back. Over the cable the data and the control outputs' switching
		/// come back at once (LoggedDataReceived); a remote logger is asked to send them by SMS or
		/// FTP, and with SendSMSDataToHost also to send each channel's data from the start to its
		/// host by data SMS (RetrieveSMSData). False (with reports) when the request failed.
		/// </summary>
		public bool ReadBack(ReadbackOptions options, List<EventReport> reports)
		{
			ReadLogData read = new ReadLogData("#", "d");
			read.Start.Value = options.Start;
			read.End.Value = options.Type == ReadbackOptions.ReadbackType.UserSpecified ? options.End : DateTime.Now;
			read.Channels.Value = string.Join(";", options.SelectedChannels.Select(c => c.Index.ToString()).ToArray());
			if (DetermineCommsMode(options.CommunicationMode) != CommunicationMethod.Local)
			{
				List<DeltaCommand> commands = new List<DeltaCommand> { read };
				if (options.SendSMSDataToHost)
				{
					foreach (Channel channel in options.SelectedChannels.Length > 0 ? options.SelectedChannels : Config.Channels)
					{
						RetrieveSMSData sms = new RetrieveSMSData(channel.Index, "#", "d");
						sms.Date.Value = sms.Time.Value = options.Start;
						commands.Add(sms);
					}
				}
				return SendCommands(commands, reports, Resources.Readback, CommandFormat.CommandAndValues, options.CommunicationMode, null, options.FTPUri, options.FTPCredentials);
			}
			if (!SendCommand(read, reports))
				return false;
			ReadLogDataFile dataFile = new ReadLogDataFile(Config.SiteName);
			List<byte> bytes = DeltaFile.FromHex(read.Data.Value);
			dataFile.SetDataBlocks(new DeltaFile(bytes, bytes.Count));
			ControlOutputDataFile outputs = null;
			foreach (ControlOutputConfig output in Config.ControlOutputs)
			{
				ReadControlOutputData readOutput = new ReadControlOutputData(output.Index);
				readOutput.Start.Value = read.Start.Value;
				readOutput.End.Value = read.End.Value;
				if (SendCommand(readOutput, reports))
				{
					if (outputs == null)
						outputs = new ControlOutputDataFile(output.Index, DeltaFile.FromHex(readOutput.Data.Value));
					else
						outputs.Add(output.Index, DeltaFile.FromHex(readOutput.Data.Value));
				}
			}
			Config.HostBlock.LastRead.Value = DateTime.Now;
			SendCommand(Config.HostBlock, CommandFormat.Middle, reports);
			LoggedDataRecievedDelegate handler = LoggedDataReceived;
			if (handler != null)
				handler(this, new LoggedDataReceivedEventArgs(this, dataFile, outputs));
			return true;
		}

		/// <summary>Reads the live values every two seconds, handing each reading to the callback, until RequestImmediateValuesStop.</summary>
		public void RequestImmediateValuesAsync(ImmediateValuesDelegate callback)
		{
			IsImmediateValuesRunning = true;
			Thread thread = new Thread(delegate()
			{
				while (m_IsImmediateValuesRunning && IsConnected)
				{
					DerivedValues derived = new DerivedValues("#", "d");
					if (SendCommand(ImmediateValuesCommand, CommandFormat.Upper) && SendCommand(derived, CommandFormat.Upper) && SendCommand(Config.PumpRunningTime, CommandFormat.Upper))
					{
						List<Totaliser> totalisers = new List<Totaliser>();
						foreach (DigitalChannel channel in Config.DigitalChannels)
							if (SendCommand(channel.Totaliser, CommandFormat.Upper))
								totalisers.Add(channel.Totaliser);
						callback(this, new ImmediateValuesArgs(ImmediateValuesCommand, derived, Config.PumpRunningTime, totalisers));
					}
					Thread.Sleep(2000);
				}
				IsImmediateValuesRunning = false;
			});
			thread.IsBackground = true;
			thread.Name = "Immediate values";
			thread.Start();
		}

		public void RequestImmediateValuesStop()
		{
			m_IsImmediateValuesRunning = false;
		}

		/// <summary>
		/// Works out the logging intervals the channels offer: digital channels from a minute
		/// (from 15 seconds on fast flow models) to 12 hours, analogue ones from a second to 12 hours.
		/// </summary>
		public void BuildLogIntervals()
		{
			TimeSpan digitalFrom = IsFastFlow ? TimeSpan.FromSeconds(15) : TimeSpan.FromMinutes(1);
			IEnumerable<TimeInterval> intervals = Enum.GetValues(typeof(TimeInterval)).Cast<TimeInterval>().Distinct()
				.Where(i => TimeIntervalClass.ToTimeSpan(i) > TimeSpan.Zero && TimeIntervalClass.ToTimeSpan(i) <= TimeSpan.FromHours(12))
				.OrderBy(i => TimeIntervalClass.ToTimeSpan(i)).ToList();
			DigitalLogIntervals = intervals.Where(i => TimeIntervalClass.ToTimeSpan(i) >= digitalFrom).ToList();
			AnalogueLogIntervals = intervals.Where(i => TimeIntervalClass.ToTimeSpan(i) >= TimeSpan.FromSeconds(1)).ToList();
		}

		#endregion

		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{0} {1}", Config.SiteName, Config.SerialNumber);
		}
	}
}
