using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using DalleRex.CommonData;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.HW.Sensors;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// A digital (pulse) channel: besides the common settings, its calibration factors (units per
	/// pulse on lines A and B), the contact type, the sensor's power options and the flow total,
	/// which is sent to the logger on its own when changed.
	/// </summary>
	public class DigitalChannelProperties : ChannelProperties
	{
		private float m_FCAL_A = 1, m_FCAL_B = 1;
		private bool m_AuxPower, m_VoltageDoubler;
		private DigitalSensorType m_SensorType = new DigitalSensorType(DigitalSensorType.DigitalType.SPST);
		private double m_FlowTotal;
		private bool m_FlowTotalDirty;

		public DigitalChannelProperties(XiLogProperties xiLog, BoardProperties.BoardType board, int number)
			: base(xiLog, board, number, DigitalSensors.Instance.LookUp(1))
		{
			SetSensor((DigitalSensor)Sensor);
		}

		protected override string Kind { get { return "D"; } }
		internal override string ConfigCommand { get { return XiLogLoggerCommandBuilder.LC_CHANNEL_DIGITAL; } }

		public float FCAL_A { get { return m_FCAL_A; } set { SetConfig(ref m_FCAL_A, value); } }
		public float FCAL_B { get { return m_FCAL_B; } set { SetConfig(ref m_FCAL_B, value); } }
		public bool AuxPower { get { return m_AuxPower; } set { SetConfig(ref m_AuxPower, value); } }
		public bool VoltageDoubler { get { return m_VoltageDoubler; } set { SetConfig(ref m_VoltageDoubler, value); } }
		/// <summary>The contact type; change it with Copy.</summary>
		public DigitalSensorType SensorType { get { return m_SensorType; } }

		public double FlowTotal
		{
			get { return m_FlowTotal; }
			set { if (value != m_FlowTotal) m_FlowTotalDirty = true; m_FlowTotal = value; }
		}

		/// <summary>Takes the sensor and its contact type.</summary>
		public void SetSensor(DigitalSensor sensor)
		{
			Sensor = sensor;
			if (m_SensorType.Value() != sensor.SensorType.Value())
				m_ConfigDirty = true;
			m_SensorType.Copy(sensor.SensorType);
		}

		/// <summary>The logging functions a sensor of the contact type can give.</summary>
		public LoggingFunctionType[] GetLoggingFunctions(DigitalSensorType sensorType)
		{
			return new LoggingFunctionType[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.VOLUME, LoggingFunctionEnum.Rainfall, LoggingFunctionEnum.DigitalInput };
		}

		/// <summary>
		/// Offers the contact types the sensor allows: all for a custom sensor, else only the
		/// sensor's own (a combination meter's is the changeover contact).
		/// </summary>
		public static void CheckSensorTypeList(DigitalSensor sensor, ComboBox list)
		{
			object selected = list.SelectedItem;
			list.Items.Clear();
			foreach (DigitalSensorType type in new DigitalSensorTypes())
			{
				if (sensor.IsCustom || type.Value() == sensor.SensorType.Value())
					list.Items.Add(type);
			}
			foreach (DigitalSensorType type in list.Items)
			{
				if (selected is DigitalSensorType && type.Value() == ((DigitalSensorType)selected).Value())
					list.SelectedItem = type;
			}
			if (list.SelectedItem == null && list.Items.Count > 0)
				list.SelectedIndex = 0;
		}

		/// <summary>Takes the configuration the logger reported.</summary>
		public void Setup(DigitalChannelArgs e)
		{
			Setup(e, DigitalSensors.Instance.LookUp(e.SensorIndex));
			FCAL_A = e.FCAL_A;
			FCAL_B = e.FCAL_B;
			if (m_SensorType.Value() != e.SensorType)
				m_ConfigDirty = true;
			m_SensorType.Copy(new DigitalSensorType((DigitalSensorType.DigitalType)e.SensorType));
			AuxPower = e.AuxPower;
			VoltageDoubler = e.VoltageDoubler;
		}

		internal override string ConfigParameters()
		{
			return base.ConfigParameters() + string.Format(CultureInfo.InvariantCulture, ",{0},{1},{2},{3},{4}", m_FCAL_A, m_FCAL_B, m_SensorType.Value(), m_AuxPower ? 1 : 0, m_VoltageDoubler ? 1 : 0);
		}

		internal override void UploadConfig(XiLogLogger logger)
		{
			DigitalChannelArgs e = logger.GetDigitalChannel(Board);
			if (e != null)
				Setup(e);
		}

		internal override void AddUploadSteps(List<TransferStep> steps, XiLogLogger logger)
		{
			base.AddUploadSteps(steps, logger);
			steps.Add(new TransferStep(Text + ": " + XiLogRes.GetResourceString("srFlowTotal"), delegate { FlowTotal = logger.GetFlowTotal(Board); }));
		}

		internal override void AddDownloadSteps(List<TransferStep> steps, XiLogLogger logger)
		{
			base.AddDownloadSteps(steps, logger);
			if (m_FlowTotalDirty)
				steps.Add(new TransferStep(Text + ": " + XiLogRes.GetResourceString("srFlowTotal"), delegate { logger.SetFlowTotal(Board, m_FlowTotal); }));
		}

		public override void ClearDirtyFlags()
		{
			base.ClearDirtyFlags();
			m_FlowTotalDirty = false;
		}

		public override int DirtyCount
		{
			get { return base.DirtyCount + (m_FlowTotalDirty ? 1 : 0); }
		}

		protected override IEnumerable GetSensors()
		{
			return DigitalSensors.Instance;
		}

		protected override Sensor LookUpSensor(int index)
		{
			return DigitalSensors.Instance.LookUp(index);
		}

		public override void SaveXml(XmlElement e, XmlDocument doc)
		{
			base.SaveXml(e, doc);
			e.SetAttribute("FCAL_A", XmlConvert.ToString(m_FCAL_A));
			e.SetAttribute("FCAL_B", XmlConvert.ToString(m_FCAL_B));
			e.SetAttribute("SensorType", XmlConvert.ToString(m_SensorType.Value()));
			e.SetAttribute("AuxPower", XmlConvert.ToString(m_AuxPower));
			e.SetAttribute("VoltageDoubler", XmlConvert.ToString(m_VoltageDoubler));
			e.SetAttribute("FlowTotal", XmlConvert.ToString(m_FlowTotal));
		}

		public override void LoadXml(XmlElement e, XmlDocument doc)
		{
			base.LoadXml(e, doc);
			m_FCAL_A = Float(e, "FCAL_A");
			m_FCAL_B = Float(e, "FCAL_B");
			if (e.HasAttribute("SensorType"))
				m_SensorType.Copy(new DigitalSensorType((DigitalSensorType.DigitalType)XmlConvert.ToInt32(e.GetAttribute("SensorType"))));
			m_AuxPower = Bool(e, "AuxPower");
			m_VoltageDoubler = Bool(e, "VoltageDoubler");
			m_FlowTotal = e.HasAttribute("FlowTotal") ? XmlConvert.ToDouble(e.GetAttribute("FlowTotal")) : 0;
		}

		public override void GetValues(ArrayList data)
		{
			base.GetValues(data);
			data.Add(XiLogRes.GetResourceString("srFCALA"));
			data.Add(m_FCAL_A.ToString());
			data.Add(XiLogRes.GetResourceString("srFCALB"));
			data.Add(m_FCAL_B.ToString());
			data.Add(XiLogRes.GetResourceString("srSensorType"));
			data.Add(m_SensorType.ToString());
		}
	}
}
