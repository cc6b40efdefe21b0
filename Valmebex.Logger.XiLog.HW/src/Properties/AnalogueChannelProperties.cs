using System.Collections;
using System.Globalization;
using System.Xml;
using DalleRex.CommonData;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.HW.Sensors;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// An analogue channel: besides the common settings, its transducer's calibration: the base
	/// (ground level) value, zero offset, sensitivity and span.
	/// </summary>
	public class AnalogueChannelProperties : ChannelProperties
	{
		private float m_BaseValue, m_ZeroOffset, m_Sensitivity = 1, m_Span = 100;

		public AnalogueChannelProperties(XiLogProperties xiLog, BoardProperties.BoardType board, int number)
			: base(xiLog, board, number, AnalogueSensors.Instance.LookUp(1))
		{
		}

		protected override string Kind { get { return "A"; } }
		internal override string ConfigCommand { get { return XiLogLoggerCommandBuilder.LC_CHANNEL_ANALOGUE; } }

		public float BaseValue { get { return m_BaseValue; } set { SetConfig(ref m_BaseValue, value); } }
		public float ZeroOffset { get { return m_ZeroOffset; } set { SetConfig(ref m_ZeroOffset, value); } }
		public float Sensitivity { get { return m_Sensitivity; } set { SetConfig(ref m_Sensitivity, value); } }
		public float Span { get { return m_Span; } set { SetConfig(ref m_Span, value); } }

		/// <summary>The logging functions a sensor of the kind can give.</summary>
		public LoggingFunctionType[] GetLoggingFunctions(AnalogueSensorType sensorType)
		{
			switch (sensorType.SensorType)
			{
				case AnalogueSensorType.AnalogueType.Pressure:
					return new LoggingFunctionType[] { LoggingFunctionEnum.Pressure, LoggingFunctionEnum.Level, LoggingFunctionEnum.Depth };
				case AnalogueSensorType.AnalogueType.Level:
					return new LoggingFunctionType[] { LoggingFunctionEnum.Level, LoggingFunctionEnum.Depth };
				default:
					return new LoggingFunctionType[] { LoggingFunctionEnum.ANALOGUE, LoggingFunctionEnum.Pressure, LoggingFunctionEnum.Level, LoggingFunctionEnum.TEMPERATURE, LoggingFunctionEnum.Flow };
			}
		}

		/// <summary>Takes the configuration the logger reported.</summary>
		public void Setup(AnalogueChannelArgs e)
		{
			Setup(e, AnalogueSensors.Instance.LookUp(e.SensorIndex));
			BaseValue = e.BaseValue;
			ZeroOffset = e.ZeroOffset;
			Sensitivity = e.Sensitivity;
			Span = e.Span;
		}

		internal override string ConfigParameters()
		{
			return base.ConfigParameters() + string.Format(CultureInfo.InvariantCulture, ",{0},{1},{2},{3}", m_BaseValue, m_ZeroOffset, m_Sensitivity, m_Span);
		}

		internal override void UploadConfig(XiLogLogger logger)
		{
			AnalogueChannelArgs e = logger.GetAnalogueChannel(Board);
			if (e != null)
				Setup(e);
		}

		protected override IEnumerable GetSensors()
		{
			return AnalogueSensors.Instance;
		}

		protected override Sensor LookUpSensor(int index)
		{
			return AnalogueSensors.Instance.LookUp(index);
		}

		public override void SaveXml(XmlElement e, XmlDocument doc)
		{
			base.SaveXml(e, doc);
			e.SetAttribute("BaseValue", XmlConvert.ToString(m_BaseValue));
			e.SetAttribute("ZeroOffset", XmlConvert.ToString(m_ZeroOffset));
			e.SetAttribute("Sensitivity", XmlConvert.ToString(m_Sensitivity));
			e.SetAttribute("Span", XmlConvert.ToString(m_Span));
		}

		public override void LoadXml(XmlElement e, XmlDocument doc)
		{
			base.LoadXml(e, doc);
			m_BaseValue = Float(e, "BaseValue");
			m_ZeroOffset = Float(e, "ZeroOffset");
			m_Sensitivity = Float(e, "Sensitivity");
			m_Span = Float(e, "Span");
		}

		public override void GetValues(ArrayList data)
		{
			base.GetValues(data);
			data.Add(XiLogRes.GetResourceString("srBaseValue"));
			data.Add(m_BaseValue.ToString());
			data.Add(XiLogRes.GetResourceString("srZeroOffset"));
			data.Add(m_ZeroOffset.ToString());
			data.Add(XiLogRes.GetResourceString("srSensitivity"));
			data.Add(m_Sensitivity.ToString());
			data.Add(XiLogRes.GetResourceString("srSpan"));
			data.Add(m_Span.ToString());
		}
	}
}
