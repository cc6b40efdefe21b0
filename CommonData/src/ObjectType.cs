using System;

namespace DalleRex.CommonData
{
	/// <summary>
	/// The kind of a node of the database tree. Each kind has a bit of its own, so masks can be
	/// formed, and the kinds of the tree are ordered from the database down to its leaves, so
	/// ranges such as "Group or below" can be tested. Other spellings used by the parts are given
	/// as equal members of the kind they stand for.
	/// </summary>
	[Flags]
	public enum ObjectType
	{
		None = 0,
		Database = 0x1,
		Group = 0x2,
		SubGroup = 0x4,
		Site = 0x8,
		LoggingFunction = 0x10,
		EventConfiguration = 0x20,
		Setup = 0x40,
		ViewRoot = 0x80,
		View = 0x100,
		PWCustomSite = 0x200,
		Project = 0x400,
		ProjectContainer = 0x800,
		CompanyContainer = 0x1000,
		SubGroupContainer = 0x2000,
		Observation = 0x4000,
		Report = 0x8000,
		Range = 0x10000,
		OutOfRange = 0x20000,
		ObjSerialNet = 0x40000,
		ObjDevice = 0x80000,
		DataTypeSubAPartFolder = 0x100000,
		DataSeries = 0x200000,

		System = Database,
		ObjSystem = Database,
		LoggerPWObject = Database,
		Company = Group,
		StationGroup = Group,
		SiteGroup = Group,
		ObjNetwork = Group,
		DataTypeDivision = Group,
		PWProject = Group,
		ObjSubnet = SubGroup,
		DataTypePartFolder = SubGroup,
		PWObject = Group | SubGroup,
		Logger = Site,
		LoggerRoot = Site,
		LoggerConfiguration = Site,
		PWSite = Site,
		PWsite = Site,
		GraphPWObject = Site,
		Station = Site,
		ObjStation = Site,
		DataTypeSite = Site,
		Component = Site,
		LOGGING_FUNCTION = LoggingFunction,
		MonitoringWell = LoggingFunction,
		LoggingFunctions = LoggingFunction,
		ObjLoggingFn = LoggingFunction,
		MemberPWObject = LoggingFunction,
		Channel = LoggingFunction,
		DataTypeLogging = LoggingFunction,
		/// <summary>What a graph trace can be drawn from: a site, a logging function or events.</summary>
		Trace = Site | LoggingFunction | EventConfiguration,
		Event = EventConfiguration,
		EventDataBlock = EventConfiguration,
		EventLog = EventConfiguration,
		EventObjectType = EventConfiguration,
		StagePWObject = EventConfiguration,
		Reference = EventConfiguration,
		DataTypeAlarm = EventConfiguration,
		PWConfiguration = Setup
	}
}
