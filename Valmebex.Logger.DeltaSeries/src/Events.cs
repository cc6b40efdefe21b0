using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries
{
	/// <summary>The logger whose connection changed.</summary>
	public class ConnectionChangedEventArgs : EventArgs
	{
		public ConnectionChangedEventArgs(DeltaLogger changedLogger)
		{
			ChangedLogger = changedLogger;
		}

		public DeltaLogger ChangedLogger { get; private set; }
	}

	/// <summary>A logger that was plugged in and read.</summary>
	public class LoggerConnectedEventArgs : ConnectionChangedEventArgs
	{
		public LoggerConnectedEventArgs(DeltaLogger changedLogger)
			: base(changedLogger)
		{
		}
	}

	public delegate void ConnectionChangedDelegate(ConnectionChangedEventArgs e);
	public delegate void LoggerConnectedDelegate(object sender, LoggerConnectedEventArgs e);
	public delegate void LoggerStateChangedDelegate(object sender, ConnectionChangedEventArgs e);
	public delegate void EventReportDelegate(object sender, ErrorEventArgs e);
	public delegate void LoggedDataRecievedDelegate(object sender, LoggedDataReceivedEventArgs e);
	public delegate void SignalStrengthResultsReceivedDelegate(object sender, SignalStrengthResultsEventArgs e);
	public delegate void SendCommandsDelegate(object sender, SendCommandsRemoteEventArgs e);
	public delegate void ConfigPopulatedDelegate(object sender);

	/// <summary>How serious a report is.</summary>
	public enum EventReportType
	{
		Information,
		Warning,
		Error
	}

	/// <summary>Something that happened while talking to a logger: what, how serious and when.</summary>
	public class EventReport
	{
		public EventReport(EventReportType reportType, string reportText)
		{
			ReportType = reportType;
			ReportText = reportText;
			TimeStamp = DateTime.Now;
		}

		public EventReportType ReportType { get; private set; }
		public string ReportText { get; private set; }
		public DateTime TimeStamp { get; private set; }

		/// <summary>The report's kind as text.</summary>
		public string ErrorCategory
		{
			get { return ReportType.ToString(); }
		}

		public override string ToString()
		{
			return ReportText;
		}
	}

	/// <summary>The reports of a logger's failed work.</summary>
	public class ErrorEventArgs : EventArgs
	{
		public ErrorEventArgs(DeltaLogger logger, List<EventReport> errors)
		{
			Logger = logger;
			Errors = errors;
		}

		public DeltaLogger Logger { get; private set; }
		public List<EventReport> Errors { get; private set; }
	}

	/// <summary>Programming a logger finished; the error reports are empty when it succeeded.</summary>
	public class ProgramCompletedEventArgs : EventArgs
	{
		public ProgramCompletedEventArgs(DeltaLogger logger, List<EventReport> errorReports)
		{
			Logger = logger;
			ErrorReports = errorReports;
		}

		public DeltaLogger Logger { get; private set; }
		public List<EventReport> ErrorReports { get; private set; }
	}

	/// <summary>The data a readback brought: the logged data and the control outputs' switching.</summary>
	public class LoggedDataReceivedEventArgs : EventArgs
	{
		public LoggedDataReceivedEventArgs(DeltaLogger logger, ReadLogDataFile dataFile, ControlOutputDataFile controlOutputData)
		{
			Logger = logger;
			DataFile = dataFile;
			ControlOutputData = controlOutputData;
		}

		public DeltaLogger Logger { get; private set; }
		public ReadLogDataFile DataFile { get; private set; }
		public ControlOutputDataFile ControlOutputData { get; private set; }
	}

	/// <summary>Signal strength results a logger sent.</summary>
	public class SignalStrengthResultsEventArgs : EventArgs
	{
		public SignalStrengthResultsEventArgs(DeltaLogger logger, Commands.SignalStrengthResults results)
		{
			Logger = logger;
			Results = results;
		}

		public DeltaLogger Logger { get; private set; }
		public Commands.SignalStrengthResults Results { get; private set; }
	}

	/// <summary>
	/// Commands for a logger that is not on the cable: the host sends them by SMS or FTP and says
	/// whether it could.
	/// </summary>
	public class SendCommandsRemoteEventArgs : EventArgs
	{
		public SendCommandsRemoteEventArgs(DeltaLogger logger, List<string> commands, CommunicationMethod commsMethod, Uri ftpAddress, NetworkCredential ftpCredentials)
		{
			Logger = logger;
			Commands = commands;
			CommsMethod = commsMethod;
			FTPAddress = ftpAddress;
			FTPCredentials = ftpCredentials;
		}

		public DeltaLogger Logger { get; private set; }
		public List<string> Commands { get; private set; }
		public CommunicationMethod CommsMethod { get; private set; }

		/// <summary>The FTP server to use instead of the logger's own; null for the logger's.</summary>
		public Uri FTPAddress { get; private set; }
		public NetworkCredential FTPCredentials { get; private set; }
		public bool Success { get; set; }
	}

	/// <summary>A configuration to be saved to the database.</summary>
	public class ConfigEventArgs : EventArgs
	{
		public ConfigEventArgs(DeltaConfig config)
		{
			Config = config;
		}

		public DeltaConfig Config { get; private set; }
	}

	/// <summary>What a new site would clash with in the database.</summary>
	public enum DeltaSaveResponse
	{
		None,
		SiteNameExists,
		SerialNumberExists,
		PhoneNumberExists
	}

	/// <summary>What a new site clashes with, and the name of the site it clashes with.</summary>
	public class DeltaSaveResponseArgs : EventArgs
	{
		public DeltaSaveResponseArgs(DeltaSaveResponse status, string conflictingSiteName)
		{
			Status = status;
			ConflictingSiteName = conflictingSiteName;
		}

		public DeltaSaveResponse Status { get; private set; }
		public string ConflictingSiteName { get; private set; }
	}

	/// <summary>A new logger's details to check against the database; the host answers in Response.</summary>
	public class CheckConflictsEventArgs : EventArgs
	{
		public CheckConflictsEventArgs(NewLoggerArguments newLoggerArguments)
		{
			NewLoggerArguments = newLoggerArguments;
		}

		public NewLoggerArguments NewLoggerArguments { get; private set; }
		public DeltaSaveResponseArgs Response { get; set; }
	}

	/// <summary>The Delta models.</summary>
	public enum XiLogTypes
	{
		Lite,
		RemoteOne,
		RemoteTwo,
		PrimeLogPlus
	}

	/// <summary>A Delta model: its name, whether it has a modem and how many channels and control outputs it has.</summary>
	public class LoggerType
	{
		public LoggerType()
			: this(string.Empty, false, 0, 0, 0)
		{
		}

		public LoggerType(string name, bool hasModem, byte digitalChannels, byte analogueChannels, byte controlOutputs)
		{
			Name = name;
			HasModem = hasModem;
			DigitalChannels = digitalChannels;
			AnalogueChannels = analogueChannels;
			ControlOutputs = controlOutputs;
		}

		public string Name { get; private set; }
		public bool HasModem { get; private set; }
		public byte DigitalChannels { get; private set; }
		public byte AnalogueChannels { get; private set; }
		public byte ControlOutputs { get; private set; }

		/// <summary>The models, in XiLogTypes order.</summary>
		public static readonly LoggerType[] XiLogTypes =
		{
			new LoggerType("XiLog+ Lite", false, 1, 1, 0),
			new LoggerType("XiLog+ Remote 1", true, 1, 2, 0),
			new LoggerType("XiLog+ Remote 2", true, 2, 2, 1),
			new LoggerType("PrimeLog+", true, 2, 4, 2)
		};

		/// <summary>The models a site can be created for.</summary>
		public static IEnumerable<LoggerType> AllTypes
		{
			get { return XiLogTypes; }
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>A new site's details: its name, the logger's serial number and phone number, and its model.</summary>
	public class NewLoggerArguments
	{
		public NewLoggerArguments()
			: this(string.Empty, string.Empty, string.Empty, new LoggerType())
		{
		}

		public NewLoggerArguments(string siteName, string serialNumber, string phoneNumber, LoggerType loggerType)
		{
			SiteName = siteName;
			SerialNumber = serialNumber;
			PhoneNumber = phoneNumber;
			LoggerType = loggerType;
		}

		public string SiteName { get; set; }
		public string SerialNumber { get; set; }
		public string PhoneNumber { get; set; }
		public LoggerType LoggerType { get; set; }
	}

	/// <summary>How a logger is programmed: all its commands or only the changed ones, whether its logged data is cleared and its clock set.</summary>
	public class ProgramArgs
	{
		public ProgramArgs(bool allCommands, bool clearLoggedData, bool setClock)
		{
			AllCommands = allCommands;
			ClearLoggedData = clearLoggedData;
			SetClock = setClock;
		}

		public bool AllCommands { get; private set; }
		public bool ClearLoggedData { get; private set; }
		public bool SetClock { get; private set; }
	}
}
