using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DalleRex.CommonData;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.HW.Sensors;
using Valmebex.Logger.XiLog.HW.Utilities;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// One channel of a XiLog logger: the board it is on, whether it logs and sends daily reports,
	/// its sensor, what it measures and in which units, and its alarm triggers. Changes are
	/// tracked in three parts, each sent to the logger by one command: the configuration, the
	/// all-day triggers and the event-window triggers.
	/// </summary>
	public abstract class ChannelProperties
	{
		private XiLogProperties m_XiLog;
		private BoardProperties.BoardType m_Board;
		private int m_Number;
		private bool m_Enabled;
		private bool m_DailyReports;
		private Sensor m_Sensor;
		private LoggingFunctionEnum m_LoggingFunction;
		private DataUnit m_Units;
		private ChannelEventsProperties m_Events;
		protected bool m_ConfigDirty;

		protected ChannelProperties(XiLogProperties xiLog, BoardProperties.BoardType board, int number, Sensor sensor)
		{
			m_XiLog = xiLog;
			m_Board = board;
			m_Number = number;
			m_Sensor = sensor;
			m_LoggingFunction = sensor.DefLoggingFunction;
			m_Units = GetDataUnits(m_LoggingFunction)[0];
			m_Events = new ChannelEventsProperties(this);
		}

		/// <summary>"D" for a digital channel, "A" for an analogue one.</summary>
		protected abstract string Kind { get; }
		/// <summary>The command that reads or writes the channel's configuration.</summary>
		internal abstract string ConfigCommand { get; }

		/// <summary>The channel's ID in the site configuration: D1, D2, A1, A2.</summary>
		public string ID { get { return Kind + m_Number; } }
		public string Text { get { return XiLogRes.GetResourceString(Kind == "D" ? "srDigital" : "srAnalogue") + " " + m_Number; } }
		public XiLogProperties XiLog { get { return m_XiLog; } }
		public BoardProperties.BoardType Board { get { return m_Board; } }
		public ChannelEventsProperties Events { get { return m_Events; } }

		public bool Enabled { get { return m_Enabled; } set { SetConfig(ref m_Enabled, value); } }
		public bool DailyReports { get { return m_DailyReports; } set { SetConfig(ref m_DailyReports, value); } }

		public Sensor Sensor
		{
			get { return m_Sensor; }
			set { if (value != m_Sensor) m_ConfigDirty = true; m_Sensor = value; }
		}

		public string SensorName { get { return m_Sensor.Name; } }

		public LoggingFunctionEnum LoggingFunction { get { return m_LoggingFunction; } set { SetConfig(ref m_LoggingFunction, value); } }

		/// <summary>What the channel measures, as its description reads (such as "Flow").</summary>
		public string ChannelDescription
		{
			get { return new LoggingFunctionType(m_LoggingFunction).Description; }
			set { LoggingFunction = LookupDescription(value); }
		}

		public DataUnit Units
		{
			get { return m_Units; }
			set { if (value.Index != m_Units.Index) m_ConfigDirty = true; m_Units = value; }
		}

		/// <summary>The logging function a description (or name) stands for; None for one not known.</summary>
		public LoggingFunctionEnum LookupDescription(string description)
		{
			return LoggingFunctionType.Parse(description);
		}

		/// <summary>The units the channel can log a function in, its default first.</summary>
		public DataUnit[] GetDataUnits(LoggingFunctionEnum function)
		{
			return DataUnits.ForFunction(function);
		}

		/// <summary>Takes the sensor of that name from the channel's sensor list; a name not known keeps the sensor.</summary>
		public void SetSensor(string name)
		{
			foreach (Sensor sensor in GetSensors())
			{
				if (sensor.Name == name)
					Sensor = sensor;
			}
		}

		protected abstract IEnumerable GetSensors();

		/// <summary>Marks the whole channel to be sent to the logger.</summary>
		public void SetDirty()
		{
			m_ConfigDirty = true;
			m_Events.DailyEvents.IsDirty = true;
			m_Events.WindowedEvents.IsDirty = true;
		}

		public virtual void ClearDirtyFlags()
		{
			m_ConfigDirty = false;
			m_Events.DailyEvents.IsDirty = false;
			m_Events.WindowedEvents.IsDirty = false;
		}

		/// <summary>How many commands sending the changes takes.</summary>
		public virtual int DirtyCount
		{
			get { return (m_ConfigDirty ? 1 : 0) + (m_Events.DailyEvents.IsDirty ? 1 : 0) + (m_Events.WindowedEvents.IsDirty ? 1 : 0); }
		}

		protected void SetConfig<T>(ref T field, T value)
		{
			if (!field.Equals(value))
			{
				field = value;
				m_ConfigDirty = true;
			}
		}

		/// <summary>Takes the configuration the logger reported.</summary>
		protected void Setup(ChannelArgs e, Sensor sensor)
		{
			Enabled = e.Enabled;
			DailyReports = e.DailyReports;
			Sensor = sensor;
			LoggingFunction = e.LoggingFunction;
			Units = DataUnits.LookUp((int)e.Units);
		}

		/// <summary>The configuration as the logger's command takes it: board,enabled,daily reports,sensor,function,units.</summary>
		internal virtual string ConfigParameters()
		{
			return string.Format("{0},{1},{2},{3},{4},{5}", (int)m_Board, m_Enabled ? 1 : 0, m_DailyReports ? 1 : 0, m_Sensor.Index, (int)m_LoggingFunction, m_Units.Index);
		}

		/// <summary>Reads the channel's configuration from the logger.</summary>
		internal abstract void UploadConfig(XiLogLogger logger);

		/// <summary>The steps that read the channel from the logger.</summary>
		internal virtual void AddUploadSteps(List<TransferStep> steps, XiLogLogger logger)
		{
			steps.Add(new TransferStep(Text + ": " + XiLogRes.GetResourceString("srConfig"), delegate { UploadConfig(logger); }));
			steps.Add(new TransferStep(Text + ": " + XiLogRes.GetResourceString("srDailyEvents"), delegate { m_Events.DailyEvents.Copy(logger.GetEventTriggers(m_Board, Kind == "A", false).Triggers); }));
			steps.Add(new TransferStep(Text + ": " + XiLogRes.GetResourceString("srWindowedEvents"), delegate { m_Events.WindowedEvents.Copy(logger.GetEventTriggers(m_Board, Kind == "A", true).Triggers); }));
		}

		/// <summary>The steps that send the changed parts of the channel to the logger.</summary>
		internal virtual void AddDownloadSteps(List<TransferStep> steps, XiLogLogger logger)
		{
			if (m_ConfigDirty)
				steps.Add(new TransferStep(Text + ": " + XiLogRes.GetResourceString("srConfig"), delegate { logger.SetChannelConfig(ConfigCommand, ConfigParameters()); }));
			if (m_Events.DailyEvents.IsDirty)
				steps.Add(new TransferStep(Text + ": " + XiLogRes.GetResourceString("srDailyEvents"), delegate { logger.SetEventTriggers(m_Board, Kind == "A", false, m_Events.DailyEvents); }));
			if (m_Events.WindowedEvents.IsDirty)
				steps.Add(new TransferStep(Text + ": " + XiLogRes.GetResourceString("srWindowedEvents"), delegate { logger.SetEventTriggers(m_Board, Kind == "A", true, m_Events.WindowedEvents); }));
		}

		/// <summary>Writes the channel as attributes of its element, with its triggers as children.</summary>
		public virtual void SaveXml(XmlElement e, XmlDocument doc)
		{
			e.SetAttribute("id", ID);
			e.SetAttribute("Enabled", XmlConvert.ToString(m_Enabled));
			e.SetAttribute("DailyReports", XmlConvert.ToString(m_DailyReports));
			e.SetAttribute("Sensor", XmlConvert.ToString(m_Sensor.Index));
			e.SetAttribute("Function", new LoggingFunctionType(m_LoggingFunction).ToString(true));
			e.SetAttribute("Units", XmlConvert.ToString(m_Units.Index));
			SaveTriggers((XmlElement)e.AppendChild(doc.CreateElement("DailyEvents")), m_Events.DailyEvents);
			SaveTriggers((XmlElement)e.AppendChild(doc.CreateElement("WindowedEvents")), m_Events.WindowedEvents);
		}

		public virtual void LoadXml(XmlElement e, XmlDocument doc)
		{
			m_Enabled = Bool(e, "Enabled");
			m_DailyReports = Bool(e, "DailyReports");
			m_Sensor = LookUpSensor(e.HasAttribute("Sensor") ? XmlConvert.ToInt32(e.GetAttribute("Sensor")) : 0);
			m_LoggingFunction = LoggingFunctionType.Parse(e.GetAttribute("Function"));
			m_Units = DataUnits.LookUp(e.HasAttribute("Units") ? XmlConvert.ToInt32(e.GetAttribute("Units")) : 0);
			LoadTriggers(e["DailyEvents"], m_Events.DailyEvents);
			LoadTriggers(e["WindowedEvents"], m_Events.WindowedEvents);
		}

		protected abstract Sensor LookUpSensor(int index);

		private static void SaveTriggers(XmlElement e, EventTriggers t)
		{
			e.SetAttribute("HighEnabled", XmlConvert.ToString(t.HighEnabled));
			e.SetAttribute("HighThreshold", XmlConvert.ToString(t.HighThreshold));
			e.SetAttribute("LowEnabled", XmlConvert.ToString(t.LowEnabled));
			e.SetAttribute("LowThreshold", XmlConvert.ToString(t.LowThreshold));
			e.SetAttribute("SendAlarmHigh", XmlConvert.ToString(t.SendAlarmHigh));
			e.SetAttribute("SendAlarmLow", XmlConvert.ToString(t.SendAlarmLow));
			e.SetAttribute("SendAlarmClearHigh", XmlConvert.ToString(t.SendAlarmClearHigh));
			e.SetAttribute("SendAlarmClearLow", XmlConvert.ToString(t.SendAlarmClearLow));
			e.SetAttribute("Deadband", XmlConvert.ToString(t.Deadband));
			e.SetAttribute("Debounce", XmlConvert.ToString(t.Debounce));
		}

		private static void LoadTriggers(XmlElement e, EventTriggers t)
		{
			if (e == null)
				return;
			t.HighEnabled = Bool(e, "HighEnabled");
			t.HighThreshold = Float(e, "HighThreshold");
			t.LowEnabled = Bool(e, "LowEnabled");
			t.LowThreshold = Float(e, "LowThreshold");
			t.SendAlarmHigh = Bool(e, "SendAlarmHigh");
			t.SendAlarmLow = Bool(e, "SendAlarmLow");
			t.SendAlarmClearHigh = Bool(e, "SendAlarmClearHigh");
			t.SendAlarmClearLow = Bool(e, "SendAlarmClearLow");
			t.Deadband = Float(e, "Deadband");
			t.Debounce = e.HasAttribute("Debounce") ? XmlConvert.ToInt16(e.GetAttribute("Debounce")) : (short)0;
		}

		protected static bool Bool(XmlElement e, string name)
		{
			return e.GetAttribute(name) == "true";
		}

		protected static float Float(XmlElement e, string name)
		{
			return e.HasAttribute(name) ? XmlConvert.ToSingle(e.GetAttribute(name)) : 0;
		}

		/// <summary>The channel's details for reports, as label and value pairs.</summary>
		public virtual void GetValues(ArrayList data)
		{
			data.Add(XiLogRes.GetResourceString("srChannel"));
			data.Add(Text);
			data.Add(XiLogRes.GetResourceString("srEnabled"));
			data.Add(m_Enabled.ToString());
			data.Add(XiLogRes.GetResourceString("srSensor"));
			data.Add(SensorName);
			data.Add(XiLogRes.GetResourceString("srDescription"));
			data.Add(ChannelDescription);
			data.Add(XiLogRes.GetResourceString("srUnits"));
			data.Add(m_Units.FullName);
			data.Add(XiLogRes.GetResourceString("srDailyReports"));
			data.Add(m_DailyReports.ToString());
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
