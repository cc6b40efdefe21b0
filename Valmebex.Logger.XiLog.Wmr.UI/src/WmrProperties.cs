using Valmebex.Utilities;

namespace Valmebex.Logger.XiLog.Wmr.UI
{
	/// <summary>
	/// The WMR plug-in's settings, kept in the user's settings under [Wmr]: the serial port (COM
	/// number) of the cable and the default texts of the cable cut, door and commissioning mode
	/// alarms.
	/// </summary>
	public class WmrProperties
	{
		private const string SECTION = "Wmr";

		public byte Commport;
		public string CableCutAlarmText, DoorAlarmText, CommisionModeAlarmText;

		/// <summary>Loads the settings; the port is given the stored port (the one passed in when none is stored).</summary>
		public WmrProperties(ref byte a_Port)
		{
			ConfigFile config = new ConfigFile();
			Commport = (byte)config.GetInteger(SECTION, "Port", a_Port);
			CableCutAlarmText = config.GetString(SECTION, "CableCutAlarmText", "Cable cut");
			DoorAlarmText = config.GetString(SECTION, "DoorAlarmText", "Door open");
			CommisionModeAlarmText = config.GetString(SECTION, "CommisionModeAlarmText", "Commissioning mode");
			a_Port = Commport;
		}

		/// <summary>Stores the settings; the port is given the stored port.</summary>
		public void Save(ref byte a_Port)
		{
			ConfigFile config = new ConfigFile();
			config.SetInteger(SECTION, "Port", Commport);
			config.SetString(SECTION, "CableCutAlarmText", CableCutAlarmText);
			config.SetString(SECTION, "DoorAlarmText", DoorAlarmText);
			config.SetString(SECTION, "CommisionModeAlarmText", CommisionModeAlarmText);
			a_Port = Commport;
		}
	}
}
