using System;

namespace Valmebex.ModemComms
{
	/// <summary>The state of the modem's call.</summary>
	public enum CallState
	{
		/// <summary>Disconnected: no call on the line.</summary>
		DCONN,
		DIALLING,
		CONNECTED
	}

	/// <summary>A telephone line a modem offers.</summary>
	public class Line
	{
		private string m_Name;
		private bool m_Valid;

		public Line(string name, bool valid)
		{
			m_Name = name;
			m_Valid = valid;
		}

		public string LineName { get { return m_Name; } }
		public bool LineValid { get { return m_Valid; } }

		public override string ToString()
		{
			return m_Name;
		}
	}

	/// <summary>The call on the modem line and its state.</summary>
	public class Call
	{
		private CallState m_State = CallState.DCONN;

		public CallState CallStates { get { return m_State; } set { m_State = value; } }
	}

	/// <summary>The modem to use: its device (line) name, the line found for it and its COM port (0 for a telephony line).</summary>
	public class ModemPortSettings
	{
		private string m_DeviceName = "";
		private Line m_CurrentLine;
		private byte m_Port;

		public string DeviceName { get { return m_DeviceName; } set { m_DeviceName = value ?? ""; } }
		public Line CurrentLine { get { return m_CurrentLine; } set { m_CurrentLine = value; } }
		public byte Port { get { return m_Port; } set { m_Port = value; } }
	}

	/// <summary>The site and number of a call, for the dial-up status events.</summary>
	public class ModemStatusEventArgs : EventArgs
	{
		private string m_SiteName;
		private string m_PhoneNumber;

		public ModemStatusEventArgs(string siteName, string phoneNumber)
		{
			m_SiteName = siteName;
			m_PhoneNumber = phoneNumber;
		}

		public string SiteName { get { return m_SiteName; } }
		public string PhoneNumber { get { return m_PhoneNumber; } }
	}

	/// <summary>
	/// The modems of the computer and their lines, and the call made on one: Dial connects to the
	/// number and gives the connection to talk to the device at the other end.
	/// </summary>
	public partial class ModemPort
	{
		private static Call m_Call = new Call();

		public static Call TheCall { get { return m_Call; } }

		/// <summary>Counts the modem devices and fills Lines; returns the count.</summary>
		public static int NumberOfDevices()
		{
			m_Lines = FindLines();
			return m_Lines.Length;
		}

		private static Line[] m_Lines = new Line[0];

		public static Line[] Lines { get { return m_Lines; } }

		/// <summary>The line of the device name given, or null.</summary>
		public static Line FindLine(string deviceName)
		{
			foreach (Line line in m_Lines)
			{
				if (line.LineValid && line.LineName == deviceName)
					return line;
			}
			return null;
		}

		/// <summary>Dials the number on the settings' line; null when the call cannot be made.</summary>
		public static ModemConnection Dial(ModemPortSettings settings, string phoneNumber)
		{
			m_Call.CallStates = CallState.DIALLING;
			ModemConnection connection = PlaceCall(settings, phoneNumber);
			m_Call.CallStates = connection == null ? CallState.DCONN : CallState.CONNECTED;
			return connection;
		}

		/// <summary>Ends the call.</summary>
		public static void HangUp(ModemConnection connection)
		{
			if (connection != null)
				connection.Close();
			m_Call.CallStates = CallState.DCONN;
		}
	}
}
