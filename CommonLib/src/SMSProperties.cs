using System;
using Valmebex.Utilities;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// The SMS settings: whether SMS is on, how messages travel (GSM modem service or an Internet
	/// SMS gateway) and the gateway's account, addresses and proxy. Read from the user's settings
	/// ([InternetSMS], the country under [DialingCode]) when made; Save writes them back.
	/// </summary>
	public class SMSProperties
	{
		public enum ConnectionType { GSM, Internet, FileSystem, SMTP }

		private const string SECTION = "InternetSMS";

		public bool EnableSMS;
		public ConnectionType Connection;
		public bool DBLoggersOnly;
		public string UserName;
		public string Password;
		public string TargetURL;
		public string ReceiveURI;
		public string SendURI;
		public bool SRR;
		public string HostName;
		public string ProxyUserName;
		public string ProxyPassword;
		public bool BypassProxy;
		public bool ClosedProxy;
		public bool UseAuthentication;
		public bool DialUp;
		public bool LAN;
		public string SelectedDialingCode;

		public SMSProperties()
		{
			ConfigFile file = new ConfigFile();
			EnableSMS = file.GetBoolean(SECTION, "EnableSMS", false);
			Connection = (ConnectionType)Enum.Parse(typeof(ConnectionType), file.GetString(SECTION, "Connection", ConnectionType.GSM.ToString()));
			DBLoggersOnly = file.GetBoolean(SECTION, "DBLoggersOnly", false);
			UserName = file.GetString(SECTION, "UserName", "");
			Password = file.GetString(SECTION, "Password", "");
			TargetURL = file.GetString(SECTION, "TargetURL", "");
			ReceiveURI = file.GetString(SECTION, "ReceiveURI", "receive");
			SendURI = file.GetString(SECTION, "SendURI", "send");
			SRR = file.GetBoolean(SECTION, "SRR", true);
			HostName = file.GetString(SECTION, "HostName", "");
			ProxyUserName = file.GetString(SECTION, "ProxyUserName", "");
			ProxyPassword = file.GetString(SECTION, "ProxyPassword", "");
			BypassProxy = file.GetBoolean(SECTION, "BypassProxy", false);
			ClosedProxy = file.GetBoolean(SECTION, "ClosedProxy", false);
			UseAuthentication = file.GetBoolean(SECTION, "UseAuthentication", false);
			DialUp = file.GetBoolean(SECTION, "DialUp", false);
			LAN = file.GetBoolean(SECTION, "LAN", true);
			SelectedDialingCode = file.GetString("DialingCode", "Country", "United_Kingdom");
		}

		/// <summary>The SMS link the settings choose.</summary>
		public static ConnectionType GetCommsType()
		{
			return new SMSProperties().Connection;
		}

		public bool GSM { get { return Connection == ConnectionType.GSM; } }
		public bool Internet { get { return Connection == ConnectionType.Internet; } }
		public bool UseDialupConnection { get { return DialUp; } }
		public bool UseStatusReportRequests { get { return SRR; } }

		public void Save()
		{
			ConfigFile file = new ConfigFile();
			file.SetBoolean(SECTION, "EnableSMS", EnableSMS);
			file.SetString(SECTION, "Connection", Connection.ToString());
			file.SetBoolean(SECTION, "DBLoggersOnly", DBLoggersOnly);
			file.SetString(SECTION, "UserName", UserName);
			file.SetString(SECTION, "Password", Password);
			file.SetString(SECTION, "TargetURL", TargetURL);
			file.SetString(SECTION, "ReceiveURI", ReceiveURI);
			file.SetString(SECTION, "SendURI", SendURI);
			file.SetBoolean(SECTION, "SRR", SRR);
			file.SetString(SECTION, "HostName", HostName);
			file.SetString(SECTION, "ProxyUserName", ProxyUserName);
			file.SetString(SECTION, "ProxyPassword", ProxyPassword);
			file.SetBoolean(SECTION, "BypassProxy", BypassProxy);
			file.SetBoolean(SECTION, "ClosedProxy", ClosedProxy);
			file.SetBoolean(SECTION, "UseAuthentication", UseAuthentication);
			file.SetBoolean(SECTION, "DialUp", DialUp);
			file.SetBoolean(SECTION, "LAN", LAN);
			file.SetString("DialingCode", "Country", SelectedDialingCode);
		}
	}
}
