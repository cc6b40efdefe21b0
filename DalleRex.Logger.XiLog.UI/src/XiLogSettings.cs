using DalleRex.CommonLib;
using Valmebex.Logger;
using Valmebex.Utilities;

namespace DalleRex.Logger.XiLog.UI
{
	/// <summary>
	/// The XiLog plug-in's settings, kept in the user's settings under [XiLog]: the serial port of
	/// the cable, the folder PSS files were last imported from, and the WINS and alarm exports.
	/// </summary>
	public class XiLogSettings
	{
		private const string SECTION = "XiLog";

		public byte Port = 1;
		public string ImportPSSDir = "";
		public string WINSExportPath = "";
		public bool WINSExportEnabled;
		public bool ExportAlarms;
		public string AlarmsExportLocation = "";

		public XiLogSettings()
		{
			Load();
		}

		public void Load()
		{
			ConfigFile config = new ConfigFile();
			Port = (byte)config.GetInteger(SECTION, "Port", 1);
			ImportPSSDir = config.GetString(SECTION, "ImportPSSDir", "");
			WINSExportPath = config.GetString(SECTION, "WINSExportPath", "");
			WINSExportEnabled = config.GetBoolean(SECTION, "WINSExportEnabled", false);
			ExportAlarms = config.GetBoolean(SECTION, "ExportAlarms", false);
			AlarmsExportLocation = config.GetString(SECTION, "AlarmsExportLocation", "");
		}

		public void Save()
		{
			ConfigFile config = new ConfigFile();
			config.SetInteger(SECTION, "Port", Port);
			config.SetString(SECTION, "ImportPSSDir", ImportPSSDir);
			config.SetString(SECTION, "WINSExportPath", WINSExportPath);
			config.SetBoolean(SECTION, "WINSExportEnabled", WINSExportEnabled);
			config.SetBoolean(SECTION, "ExportAlarms", ExportAlarms);
			config.SetString(SECTION, "AlarmsExportLocation", AlarmsExportLocation);
		}

		/// <summary>The SMS link the SMS settings choose: Internet SMS, the GSM modem, or none.</summary>
		public CommsType GetGSMOrInternetCommunications()
		{
			SMSProperties sms = new SMSProperties();
			if (sms.Internet)
				return CommsType.Internet;
			if (sms.GSM)
				return CommsType.GSM;
			return CommsType.NONE;
		}
	}
}
