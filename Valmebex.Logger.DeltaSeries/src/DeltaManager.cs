using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valmebex.Communications.USB;
using Valmebex.Logger.DeltaSeries.Commands;

namespace Valmebex.Logger.DeltaSeries
{
	/// <summary>How starting the manager went.</summary>
	public enum DeltaManagerStartResult
	{
		Success,
		/// <summary>Started, but some USB devices could not be used (their driver settings are wrong).</summary>
		PartialFail
	}

	/// <summary>Settings of a plug-in that are loaded when it starts and saved when it stops, by whoever handles the events.</summary>
	public class PluginProperties
	{
		public delegate void PluginPropertiesDelegate(PluginProperties sender);

		public event PluginPropertiesDelegate RequiresLoading;
		public event PluginPropertiesDelegate RequiresSaving;

		public void Load()
		{
			PluginPropertiesDelegate handler = RequiresLoading;
			if (handler != null)
				handler(this);
		}

		public void Save()
		{
			PluginPropertiesDelegate handler = RequiresSaving;
			if (handler != null)
				handler(this);
		}
	}

	/// <summary>The Delta plug-in's settings kept by its host.</summary>
	public class DeltaProperties : PluginProperties
	{
	}

	/// <summary>
	/// Looks after the Delta loggers: those plugged into the USB ports (watched while it runs: a
	/// logger plugged in is read and reported, one pulled out is reported) and the remote ones
	/// the plug-in has met (a cache by serial and phone number). It passes on what the loggers
	/// need from the host: saving their configuration, sending commands by SMS or FTP, their data.
	/// </summary>
	public class DeltaManager
	{
		private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(2);

		private readonly object m_Lock = new object();
		private DeltaProperties m_Properties;
		private bool m_DevMode;
		private List<DeltaLogger> m_Attached = new List<DeltaLogger>();
		private List<DeltaLogger> m_Cache = new List<DeltaLogger>();
		private HashSet<DeltaLogger> m_Hooked = new HashSet<DeltaLogger>();
		private Timer m_Watcher;

		public DeltaManager(DeltaProperties properties, bool devMode)
		{
			m_Properties = properties;
			m_DevMode = devMode;
		}

		public PluginProperties Properties
		{
			get { return m_Properties; }
		}

		/// <summary>The loggers on the USB cable now.</summary>
		public List<DeltaLogger> AttachedLoggers
		{
			get { lock (m_Lock) { return m_Attached.ToList(); } }
		}

		#region Events

		public event EventHandler<ConfigEventArgs> SaveConfig;
		public event SendCommandsDelegate SendRemoteRequest;
		public event EventReportDelegate LoggerErrorsOccurred;
		public event EventReportDelegate FailedToPopulateLogger;
		public event LoggerConnectedDelegate LocalLoggerDetected;
		public event LoggerStateChangedDelegate LocalLoggerDisconnected;
		public event LoggedDataRecievedDelegate LoggedDataRecieved;
		public event SignalStrengthResultsReceivedDelegate SignalStrengthResultsReceived;
		public event EventHandler<CheckConflictsEventArgs> CheckLoggerConflicts;

		#endregion

		/// <summary>
		/// Loads the settings and starts watching the USB devices listed in the [USB] Devices
		/// setting. PartialFail when a listed device's link is not host:port.
		/// </summary>
		public DeltaManagerStartResult Start()
		{
			m_Properties.Load();
			string[] addresses = USBDevice.GetDeviceAddresses();
			bool allValid = addresses.All(a => a.LastIndexOf(':') > 0 && a.Substring(a.LastIndexOf(':') + 1).All(char.IsDigit));
			m_Watcher = new Timer(Watch, null, TimeSpan.Zero, PollInterval);
			return allValid ? DeltaManagerStartResult.Success : DeltaManagerStartResult.PartialFail;
		}

		/// <summary>Stops watching, closes the USB links and saves the settings.</summary>
		public void Stop()
		{
			if (m_Watcher != null)
				m_Watcher.Dispose();
			m_Watcher = null;
			foreach (DeltaLogger logger in AttachedLoggers)
				logger.CommsDevice.Close();
			m_Properties.Save();
		}

		private int m_Watching;

		/// <summary>Opens each listed device that has no logger yet; a device that answers is read as a new logger.</summary>
		private void Watch(object state)
		{
			if (Interlocked.Exchange(ref m_Watching, 1) == 1)
				return;
			try
			{
				foreach (string address in USBDevice.GetDeviceAddresses())
				{
					if (m_Watcher == null)
						break;
					if (AttachedLoggers.Any(l => l.CommsDevice.Address == address))
						continue;
					USBDevice device = new USBDevice(address);
					if (device.Open())
						OnDeviceAttached(device);
				}
			}
			finally
			{
				m_Watching = 0;
			}
		}

		/// <summary>
		/// A logger plugged in: the one met before with its serial number (so whoever knows it sees
		/// it come back) or a new one; its configuration is read and it is reported.
		/// </summary>
		private void OnDeviceAttached(USBDevice device)
		{
			DeltaLogger logger = new DeltaLogger(device);
			LoggerInformation information = new LoggerInformation();
			DeltaLogger known = logger.SendCommand(information, CommandFormat.Upper) ? FindCachedLogger(information.SerialNumber.Value) : null;
			if (known != null)
			{
				known.Attach(device);
				logger = known;
			}
			Hook(logger);
			device.Disconnected += delegate { OnDeviceDetached(logger); };
			lock (m_Lock)
			{
				m_Attached.Add(logger);
			}
			List<EventReport> reports = new List<EventReport>();
			if (!logger.PopulateFromDevice(reports))
			{
				EventReportDelegate failed = FailedToPopulateLogger;
				if (failed != null)
					failed(logger, new ErrorEventArgs(logger, reports));
				return;
			}
			AddLoggerToCache(logger);
			logger.OnConnected();
			LoggerConnectedDelegate handler = LocalLoggerDetected;
			if (handler != null)
				handler(this, new LoggerConnectedEventArgs(logger));
		}

		private void OnDeviceDetached(DeltaLogger logger)
		{
			lock (m_Lock)
			{
				m_Attached.Remove(logger);
			}
			LoggerStateChangedDelegate handler = LocalLoggerDisconnected;
			if (handler != null)
				handler(this, new ConnectionChangedEventArgs(logger));
		}

		/// <summary>A logger for a stored configuration (a site of the database); not cached.</summary>
		public DeltaLogger CreateNewLogger(DeltaConfig config)
		{
			DeltaLogger logger = new DeltaLogger();
			logger.PopulateFromExistingConfig(config);
			Hook(logger);
			return logger;
		}

		/// <summary>A logger for a new site: a configuration of the model's layout with the site's name, serial and phone number; not cached.</summary>
		public DeltaLogger CreateNewLogger(NewLoggerArguments args)
		{
			DeltaConfig config = new DeltaConfig();
			config.LoggerInformation.LoggerType.Value = args.LoggerType.Name;
			config.LoggerInformation.HasModem.Value = args.LoggerType.HasModem;
			config.LoggerInformation.DigitalChannels.Value = args.LoggerType.DigitalChannels;
			config.LoggerInformation.AnalogueChannels.Value = args.LoggerType.AnalogueChannels;
			config.LoggerInformation.ControlOutputs.Value = args.LoggerType.ControlOutputs;
			config.LoggerInformation.SerialNumber.Value = args.SerialNumber;
			config.RefreshChannelLayout();
			config.SiteName = args.SiteName;
			config.SerialNumber = args.SerialNumber;
			config.PhoneNumber = args.PhoneNumber;
			return CreateNewLogger(config);
		}

		/// <summary>What a new site would clash with in the database, as the host answers CheckLoggerConflicts; None when nobody answers.</summary>
		public DeltaSaveResponseArgs CheckConflicts(NewLoggerArguments args)
		{
			CheckConflictsEventArgs e = new CheckConflictsEventArgs(args);
			EventHandler<CheckConflictsEventArgs> handler = CheckLoggerConflicts;
			if (handler != null)
				handler(this, e);
			return e.Response ?? new DeltaSaveResponseArgs(DeltaSaveResponse.None, string.Empty);
		}

		/// <summary>The logger met before with that serial number or phone number; null when there is none.</summary>
		public DeltaLogger FindCachedLogger(string serialOrPhoneNumber)
		{
			if (string.IsNullOrEmpty(serialOrPhoneNumber))
				return null;
			lock (m_Lock)
			{
				return m_Cache.FirstOrDefault(l => l.Config.SerialNumber == serialOrPhoneNumber || l.Config.LoggerInformation.SerialNumber.Value == serialOrPhoneNumber || l.Config.PhoneNumber == serialOrPhoneNumber);
			}
		}

		/// <summary>Keeps a logger (replacing one with the same serial number) and passes on its requests.</summary>
		public void AddLoggerToCache(DeltaLogger logger)
		{
			Hook(logger);
			lock (m_Lock)
			{
				if (m_Cache.Contains(logger))
					return;
				string serial = logger.Config.SerialNumber;
				if (!string.IsNullOrEmpty(serial))
					m_Cache.RemoveAll(l => l.Config.SerialNumber == serial);
				m_Cache.Add(logger);
			}
		}

		private void Hook(DeltaLogger logger)
		{
			lock (m_Lock)
			{
				if (!m_Hooked.Add(logger))
					return;
			}
			logger.SaveConfigRequested += delegate(object sender, ConfigEventArgs e)
			{
				EventHandler<ConfigEventArgs> handler = SaveConfig;
				if (handler != null)
					handler(this, e);
			};
			logger.RemoteRequest += delegate(object sender, SendCommandsRemoteEventArgs e)
			{
				SendCommandsDelegate handler = SendRemoteRequest;
				if (handler != null)
					handler(this, e);
			};
			logger.LoggedDataReceived += delegate(object sender, LoggedDataReceivedEventArgs e)
			{
				LoggedDataRecievedDelegate handler = LoggedDataRecieved;
				if (handler != null)
					handler(this, e);
			};
			logger.SignalStrengthResults += delegate(DeltaLogger sender, SignalStrengthResults results)
			{
				SignalStrengthResultsReceivedDelegate handler = SignalStrengthResultsReceived;
				if (handler != null)
					handler(this, new SignalStrengthResultsEventArgs(sender, results));
			};
			logger.ProgramCompleted += delegate(object sender, ProgramCompletedEventArgs e)
			{
				EventReportDelegate handler = LoggerErrorsOccurred;
				if (e.ErrorReports.Count > 0 && handler != null)
					handler(this, new ErrorEventArgs(e.Logger, e.ErrorReports));
			};
		}
	}
}
