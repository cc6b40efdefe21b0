using System.Collections.Generic;
using System.Linq;
using DalleRex.CommonData;
using Valmebex.Utilities;

namespace Valmebex.Logger.DeltaSeries
{
	/// <summary>
	/// The texts the loggers' alarm SMS use for a kind of channel: the alarm's type and its high
	/// and low state (e.g. "Flow", "High", "Low"); the user can change them, they are kept in the
	/// settings (section DeltaSeriesAlarms) and channels take them for their alarm descriptions.
	/// </summary>
	public class AlarmString
	{
		private const string SECTION = "DeltaSeriesAlarms";
		private static List<AlarmString> s_Entries;

		public AlarmString(string id, string alarmType, string highState, string lowState, bool disallowTypeEditing)
		{
			ID = id;
			AlarmTypeText = DefaultAlarmTypeText = alarmType;
			HighStateText = DefaultHighStateText = highState;
			LowStateText = DefaultLowStateText = lowState;
			DisallowTypeEditing = disallowTypeEditing;
		}

		public string ID { get; private set; }
		public string AlarmTypeText { get; set; }
		public string HighStateText { get; set; }
		public string LowStateText { get; set; }
		public string DefaultAlarmTypeText { get; private set; }
		public string DefaultHighStateText { get; private set; }
		public string DefaultLowStateText { get; private set; }

		/// <summary>True when the type's text is fixed (only the states can be changed).</summary>
		public bool DisallowTypeEditing { get; private set; }

		public AlarmString Clone()
		{
			return (AlarmString)MemberwiseClone();
		}

		public override string ToString()
		{
			return DefaultAlarmTypeText;
		}

		/// <summary>The texts of every kind of channel, as last saved.</summary>
		public static IEnumerable<AlarmString> Entries
		{
			get
			{
				if (s_Entries == null)
				{
					ConfigFile settings = new ConfigFile();
					List<AlarmString> entries = new List<AlarmString>
					{
						new AlarmString(LoggingFunctionEnum.Flow.ToString(), Resources.AlarmFlow, Resources.AlarmHigh, Resources.AlarmLow, false),
						new AlarmString(LoggingFunctionEnum.Pressure.ToString(), Resources.AlarmPressure, Resources.AlarmHigh, Resources.AlarmLow, false),
						new AlarmString(LoggingFunctionEnum.Level.ToString(), Resources.AlarmLevel, Resources.AlarmHigh, Resources.AlarmLow, false),
						new AlarmString(EventDataBlockTypes.ChangeOfState.ToString(), Resources.AlarmContact, Resources.AlarmClosed, Resources.AlarmOpen, true)
					};
					foreach (AlarmString entry in entries)
					{
						entry.AlarmTypeText = settings.GetString(SECTION, entry.ID + "Type", entry.DefaultAlarmTypeText);
						entry.HighStateText = settings.GetString(SECTION, entry.ID + "High", entry.DefaultHighStateText);
						entry.LowStateText = settings.GetString(SECTION, entry.ID + "Low", entry.DefaultLowStateText);
					}
					s_Entries = entries;
				}
				return s_Entries;
			}
		}

		/// <summary>The texts for a channel's data type (those of flow when it has none of its own).</summary>
		public static AlarmString For(LoggingFunctionEnum dataType)
		{
			return Entries.FirstOrDefault(e => e.ID == dataType.ToString()) ?? Entries.First();
		}

		/// <summary>Keeps the texts in the settings.</summary>
		public static void Save()
		{
			ConfigFile settings = new ConfigFile();
			foreach (AlarmString entry in Entries)
			{
				settings.SetString(SECTION, entry.ID + "Type", entry.AlarmTypeText);
				settings.SetString(SECTION, entry.ID + "High", entry.HighStateText);
				settings.SetString(SECTION, entry.ID + "Low", entry.LowStateText);
			}
		}
	}
}
