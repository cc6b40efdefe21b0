using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl;
using DalleRex.PrimeLogUI.Config;
using Valmebex.ModemComms;
using Valmebex.SerialComms;
using MeterControl = DalleRex.PrimeLogApplications.FlowMeter;

namespace DalleRex.PrimeLogUI
{
	/// <summary>
	/// Programs a PrimeLog logger: the site details, the model, each input's sensor and use (a
	/// flow meter with the FlowMeter control), its logging functions, the dial-out numbers and
	/// outputs. The configuration comes from a site of the database (LoadConfig), from the
	/// logger (Read configuration) or from the readback form's logger; Program writes it to the
	/// logger and keeps it as the site's configuration (SaveConfig).
	/// </summary>
	public class ProgramForm : Form, IPlugInForm
	{
		private static ResourceManager resourceManager = new ResourceManager("PrimeLogUI.Language", Assembly.GetExecutingAssembly());

		private IPlugBI m_objSourcePlugIn;
		private IHostBI m_objHost;
		private DataBase m_objDataBase;
		private SerialPortSettings m_objSerialPortSettings;
		private ModemPortSettings m_objModemPortSettings;
		private enCommsSettings m_enCommsSettings;
		private Logger m_objLogger;
		private bool m_blnLoading;
		private int m_intChannel = -1;

		private TextBox txtSiteName = new TextBox();
		private ComboBox comboLoggerType = new ComboBox();
		private TextBox txtSerialNumber = new TextBox();
		private TextBox txtPhoneNumber = new TextBox();
		private TextBox txtNotes = new TextBox();
		private TabControl tabPages = new TabControl();
		private ListBox listChannels = new ListBox();
		private CheckBox chkInUse = new CheckBox();
		private ComboBox comboUse = new ComboBox();
		private ComboBox comboSensor = new ComboBox();
		private ComboBox comboSensorType = new ComboBox();
		private Label lblSensor = new Label();
		private Label lblSensorType = new Label();
		private MeterControl ctlFlowMeter = new MeterControl();
		private PropertyGrid gridSensor = new PropertyGrid();
		private PropertyGrid gridUse = new PropertyGrid();
		private ComboBox[] comboMode = new ComboBox[Channel.LOGGING_FUNCTIONS];
		private ComboBox[] comboInterval = new ComboBox[Channel.LOGGING_FUNCTIONS];
		private ComboBox[] comboUnits = new ComboBox[Channel.LOGGING_FUNCTIONS];
		private TextBox txtTestName = new TextBox();
		private TextBox txtNode = new TextBox();
		private TextBox txtDMA = new TextBox();
		private TextBox txtGridRefEast = new TextBox();
		private TextBox txtGridRefNorth = new TextBox();
		private TextBox[] txtDialOut = new TextBox[Logger.PHONE_NUMBERS];
		private CheckBox[] chkActiveHigh = new CheckBox[Logger.OUTPUTS];
		private NumericUpDown[] numVolume = new NumericUpDown[Logger.OUTPUTS];
		private Button btnReadConfig = new Button();
		private Button btnProgram = new Button();
		private Button btnClose = new Button();

		public ProgramForm(IPlugBI a_objSourcePlugIn, ref SerialPortSettings a_objSerialPortSettings, ref ModemPortSettings a_objModemPortSettings, enCommsSettings a_enCommsSettings)
		{
			m_objSourcePlugIn = a_objSourcePlugIn;
			m_objSerialPortSettings = a_objSerialPortSettings;
			m_objModemPortSettings = a_objModemPortSettings;
			m_enCommsSettings = a_enCommsSettings;
			InitializeComponent();
			m_objLogger = NewLogger();
			m_objLogger.SetLoggerType(enLoggerType.PressureFlowloggerPL2OCM);
			Populate();
		}

		public void Initialise(IPlugBI a_objThis, IHostBI a_objHost)
		{
			m_objSourcePlugIn = a_objThis;
			m_objHost = a_objHost;
			m_objDataBase = a_objHost.GetAppInfo().Database as DataBase;
		}

		/// <summary>The logger being programmed.</summary>
		public Logger PrimeLog { get { return m_objLogger; } }

		private Logger NewLogger()
		{
			return new Logger(m_enCommsSettings, m_objSerialPortSettings, m_objModemPortSettings);
		}

		#region Layout

		private static T Place<T>(Control parent, T control, int x, int y, int width, int height) where T : Control
		{
			control.SetBounds(x, y, width, height);
			parent.Controls.Add(control);
			return control;
		}

		private static void Caption(Control parent, string key, int x, int y, int width)
		{
			Place(parent, new Label(), x, y + 3, width, 20).Text = resourceManager.GetString(key);
		}

		private void InitializeComponent()
		{
			Text = resourceManager.GetString("srProgram") + " - " + resourceManager.GetString("srPrimeLog");
			ClientSize = new Size(660, 560);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;

			Caption(this, "srSiteName", 10, 10, 100);
			Place(this, txtSiteName, 115, 10, 200, 22).MaxLength = 29;
			Caption(this, "srLoggerType", 330, 10, 100);
			Place(this, comboLoggerType, 435, 10, 215, 22).DropDownStyle = ComboBoxStyle.DropDownList;
			comboLoggerType.Items.AddRange(PLUtility.Instance.LoggerNames);
			Caption(this, "srSerialNumber", 10, 38, 100);
			Place(this, txtSerialNumber, 115, 38, 200, 22).ReadOnly = true;
			Caption(this, "srPhoneNumber", 330, 38, 100);
			Place(this, txtPhoneNumber, 435, 38, 215, 22).MaxLength = 19;
			Caption(this, "srNotes", 10, 66, 100);
			Place(this, txtNotes, 115, 66, 535, 22).MaxLength = 59;

			Place(this, tabPages, 10, 98, 640, 415);
			TabPage inputs = new TabPage(resourceManager.GetString("srInputs"));
			TabPage site = new TabPage(resourceManager.GetString("srSite"));
			TabPage dialOut = new TabPage(resourceManager.GetString("srDialOut"));
			tabPages.TabPages.AddRange(new TabPage[] { inputs, site, dialOut });

			Place(inputs, listChannels, 6, 6, 130, 150);
			Place(inputs, chkInUse, 6, 160, 130, 22).Text = resourceManager.GetString("srInUse");
			Caption(inputs, "srUse", 146, 6, 80);
			Place(inputs, comboUse, 230, 6, 180, 22).DropDownStyle = ComboBoxStyle.DropDownList;
			Place(inputs, lblSensor, 146, 34, 80, 20).Text = resourceManager.GetString("srSensor");
			Place(inputs, comboSensor, 230, 34, 180, 22).DropDownStyle = ComboBoxStyle.DropDownList;
			comboSensor.Items.AddRange(PLUtility.Instance.SensorDescriptions);
			Place(inputs, lblSensorType, 420, 34, 80, 20).Text = resourceManager.GetString("srSensorType");
			Place(inputs, comboSensorType, 500, 34, 125, 22).DropDownStyle = ComboBoxStyle.DropDownList;
			comboSensorType.Items.AddRange(new object[] { enAnaSensType.SENSTYPE_TRANSDUCER, enAnaSensType.SENSTYPE_CURRENT, enAnaSensType.SENSTYPE_VOLTAGE });
			Place(inputs, gridSensor, 146, 62, 236, 150).ToolbarVisible = false;
			Place(inputs, gridUse, 388, 62, 237, 150).ToolbarVisible = false;
			gridSensor.HelpVisible = gridUse.HelpVisible = false;
			Place(inputs, ctlFlowMeter, 146, 34, 480, 180);

			Caption(inputs, "srLoggingFunction", 6, 222, 130);
			Caption(inputs, "srLoggingMethod", 146, 222, 150);
			Caption(inputs, "srInterval", 306, 222, 150);
			Caption(inputs, "srUnits", 466, 222, 150);
			string[] functions = { "srAverage", "srAve", "srMaximum", "srFlowTotal" };
			for (int slot = 0; slot < Channel.LOGGING_FUNCTIONS; slot++)
			{
				int y = 246 + slot * 30;
				Caption(inputs, functions[slot], 6, y, 130);
				comboMode[slot] = Place(inputs, new ComboBox(), 146, y, 150, 22);
				comboMode[slot].DropDownStyle = ComboBoxStyle.DropDownList;
				comboMode[slot].FormattingEnabled = true;
				comboMode[slot].Format += new ListControlConvertEventHandler(EnumItem_Format);
				foreach (enLogFuncMode mode in Enum.GetValues(typeof(enLogFuncMode)))
					comboMode[slot].Items.Add(mode);
				comboInterval[slot] = Place(inputs, new ComboBox(), 306, y, 150, 22);
				comboInterval[slot].DropDownStyle = ComboBoxStyle.DropDownList;
				for (int index = 1; index < PLUtility.Instance.MeasureIntervalCount; index++)
					comboInterval[slot].Items.Add(TimeSpan.FromSeconds(PLUtility.Instance.IndexToMeasInt(index)));
				comboUnits[slot] = Place(inputs, new ComboBox(), 466, y, 150, 22);
				comboUnits[slot].DropDownStyle = ComboBoxStyle.DropDownList;
				comboMode[slot].SelectedIndexChanged += new EventHandler(Function_Changed);
				comboInterval[slot].SelectedIndexChanged += new EventHandler(Function_Changed);
				comboUnits[slot].SelectedIndexChanged += new EventHandler(Function_Changed);
			}

			string[] details = { "srTestName", "srNode", "srDMA", "srGridRefEast", "srGridRefNorth" };
			TextBox[] boxes = { txtTestName, txtNode, txtDMA, txtGridRefEast, txtGridRefNorth };
			int[] lengths = { 29, 29, 35, 11, 11 };
			for (int i = 0; i < boxes.Length; i++)
			{
				Caption(site, details[i], 10, 10 + i * 30, 140);
				Place(site, boxes[i], 160, 10 + i * 30, 250, 22).MaxLength = lengths[i];
				boxes[i].TextChanged += new EventHandler(Details_Changed);
			}

			for (int i = 0; i < Logger.PHONE_NUMBERS; i++)
			{
				Caption(dialOut, "srPhoneNumberToDial", 10, 10 + i * 30, 140);
				dialOut.Controls[dialOut.Controls.Count - 1].Text += " " + (i + 1);
				txtDialOut[i] = Place(dialOut, new TextBox(), 160, 10 + i * 30, 200, 22);
				txtDialOut[i].MaxLength = CmdPhoneNumbers.MAX_LENGTH;
				txtDialOut[i].TextChanged += new EventHandler(Details_Changed);
			}
			for (int i = 0; i < Logger.OUTPUTS; i++)
			{
				int y = 140 + i * 30;
				Caption(dialOut, "srOutput", 10, y, 140);
				dialOut.Controls[dialOut.Controls.Count - 1].Text += " " + (i + 1);
				chkActiveHigh[i] = Place(dialOut, new CheckBox(), 160, y, 120, 22);
				chkActiveHigh[i].Text = resourceManager.GetString("srActiveHigh");
				chkActiveHigh[i].CheckedChanged += new EventHandler(Details_Changed);
				Caption(dialOut, "srVolumeThreshold", 290, y, 130);
				numVolume[i] = Place(dialOut, new NumericUpDown(), 425, y, 120, 22);
				numVolume[i].Maximum = uint.MaxValue;
				numVolume[i].ValueChanged += new EventHandler(Details_Changed);
			}

			Place(this, btnReadConfig, 10, 524, 150, 28).Text = resourceManager.GetString("srReadConfiguration");
			Place(this, btnProgram, 470, 524, 85, 28).Text = resourceManager.GetString("srProgram");
			Place(this, btnClose, 565, 524, 85, 28).Text = resourceManager.GetString("srClose");
			btnReadConfig.Click += new EventHandler(btnReadConfig_Click);
			btnProgram.Click += new EventHandler(btnProgram_Click);
			btnClose.Click += delegate { Close(); };

			txtSiteName.TextChanged += new EventHandler(Details_Changed);
			txtPhoneNumber.TextChanged += new EventHandler(Details_Changed);
			txtNotes.TextChanged += new EventHandler(Details_Changed);
			comboLoggerType.SelectedIndexChanged += new EventHandler(comboLoggerType_SelectedIndexChanged);
			listChannels.SelectedIndexChanged += new EventHandler(listChannels_SelectedIndexChanged);
			chkInUse.CheckedChanged += new EventHandler(Channel_Changed);
			comboUse.SelectedIndexChanged += new EventHandler(comboUse_SelectedIndexChanged);
			comboUse.FormattingEnabled = comboSensorType.FormattingEnabled = true;
			comboUse.Format += new ListControlConvertEventHandler(EnumItem_Format);
			comboSensorType.Format += new ListControlConvertEventHandler(EnumItem_Format);
			comboSensor.SelectedIndexChanged += new EventHandler(Channel_Changed);
			comboSensorType.SelectedIndexChanged += new EventHandler(comboSensorType_SelectedIndexChanged);
			gridUse.PropertyValueChanged += delegate { Channel_Changed(this, EventArgs.Empty); };
		}

		/// <summary>Shows an enum item by the name declared first for its value (the enums also carry older spellings).</summary>
		private static void EnumItem_Format(object sender, ListControlConvertEventArgs e)
		{
			Enum value = e.ListItem as Enum;
			if (value == null)
				return;
			foreach (System.Reflection.FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				if (field.GetValue(null).Equals(value))
				{
					e.Value = field.Name.Replace('_', ' ');
					return;
				}
			}
		}

		#endregion

		#region Showing the logger

		/// <summary>Shows the logger's configuration in the controls.</summary>
		private void Populate()
		{
			m_blnLoading = true;
			txtSiteName.Text = m_objLogger.SiteName;
			comboLoggerType.SelectedIndex = (int)m_objLogger.LoggerType;
			txtSerialNumber.Text = m_objLogger.SerialNumber == 0 ? "" : m_objLogger.SerialNumber.ToString();
			txtPhoneNumber.Text = m_objLogger.ThisPhoneNumber;
			txtNotes.Text = m_objLogger.Notes;
			txtTestName.Text = m_objLogger.TestName;
			txtNode.Text = m_objLogger.Node;
			txtDMA.Text = m_objLogger.DMA;
			txtGridRefEast.Text = m_objLogger.GridRefEast;
			txtGridRefNorth.Text = m_objLogger.GridRefNorth;
			for (int i = 0; i < Logger.PHONE_NUMBERS; i++)
				txtDialOut[i].Text = m_objLogger.PhoneNumbersToDial[i];
			for (int i = 0; i < Logger.OUTPUTS; i++)
			{
				chkActiveHigh[i].Checked = m_objLogger.DigOutput[i].ActiveHigh;
				numVolume[i].Value = m_objLogger.DigOutput[i].VolumeThreshold;
			}
			m_blnLoading = false;
			FillChannels();
		}

		/// <summary>Lists the model's inputs and shows the first.</summary>
		private void FillChannels()
		{
			bool[] model = Logger.ModelChannels(m_objLogger.LoggerType);
			listChannels.Items.Clear();
			for (int i = 0; i < Logger.CHANNELS; i++)
			{
				if (model[i])
					listChannels.Items.Add(new ChannelItem(i));
			}
			m_intChannel = -1;
			if (listChannels.Items.Count > 0)
				listChannels.SelectedIndex = 0;
		}

		/// <summary>An input in the list: its index in the logger's channel order.</summary>
		private class ChannelItem
		{
			public int Index;

			public ChannelItem(int index)
			{
				Index = index;
			}

			public override string ToString()
			{
				return PLUtility.Instance.ChannelName[Index];
			}
		}

		private void ShowChannel()
		{
			Channel channel = m_objLogger.LoggChannel[m_intChannel];
			m_blnLoading = true;
			chkInUse.Checked = channel.ChannelAvailable;
			comboUse.Items.Clear();
			bool digital = channel.DigSensor != null;
			if (digital)
			{
				foreach (CmdHostDigitalInfo.enDigApp use in new CmdHostDigitalInfo.enDigApp[] { CmdHostDigitalInfo.enDigApp.FlowMeter, CmdHostDigitalInfo.enDigApp.RainGauge, CmdHostDigitalInfo.enDigApp.Pump, CmdHostDigitalInfo.enDigApp.OverflowSensor, CmdHostDigitalInfo.enDigApp.Depth, CmdHostDigitalInfo.enDigApp.On })
					comboUse.Items.Add(use);
				comboUse.SelectedItem = channel.DigSensor.ApplicationInt;
			}
			else
			{
				foreach (enAnaApp use in Enum.GetValues(typeof(enAnaApp)))
				{
					if (!comboUse.Items.Contains(use))
						comboUse.Items.Add(use);
				}
				comboUse.SelectedItem = channel.AnaSensor.ApplicationInt;
				comboSensor.SelectedIndex = Math.Min(channel.AnaSensor.SensorIndex, comboSensor.Items.Count - 1);
				comboSensorType.SelectedItem = channel.AnaSensor.Sensor.enType;
			}
			bool meter = digital && channel.DigSensor.Application is DalleRex.PrimeLogControl.FlowMeter;
			ctlFlowMeter.Visible = meter;
			lblSensor.Visible = comboSensor.Visible = lblSensorType.Visible = comboSensorType.Visible = gridSensor.Visible = !digital;
			gridUse.Visible = !meter;
			gridSensor.SelectedObject = digital ? null : channel.AnaSensor.Sensor;
			gridUse.SelectedObject = digital ? (object)channel.DigSensor.Application : channel.AnaSensor.Application;
			if (meter)
			{
				ctlFlowMeter.PopulateControl((DalleRex.PrimeLogControl.FlowMeter)channel.DigSensor.Application, m_intChannel == 1 || m_intChannel == 4);
				ctlFlowMeter.UpdateFlowTotalIndexUnits(channel.m_objLoggerData[(int)enLogFuncType.FlwT].MeasurementUnits);
			}
			for (int slot = 0; slot < Channel.LOGGING_FUNCTIONS; slot++)
			{
				LoggerData data = channel.m_objLoggerData[slot];
				comboMode[slot].SelectedItem = data.LoggingMode;
				comboInterval[slot].SelectedIndex = Math.Max(0, data.MeasurementInterval - 1);
				comboUnits[slot].Items.Clear();
				foreach (DataUnitsType units in DataUnitsType.UnitsFromDataType(data.MeasurementType))
					comboUnits[slot].Items.Add(units);
				if (comboUnits[slot].Items.Count > 0)
					comboUnits[slot].SelectedIndex = Math.Min(data.MeasurementUnits.GetPrimeLogdataUnitIndex(data.MeasurementType), comboUnits[slot].Items.Count - 1);
				comboMode[slot].Enabled = comboInterval[slot].Enabled = comboUnits[slot].Enabled = channel.ChannelAvailable;
			}
			m_blnLoading = false;
		}

		#endregion

		#region Editing

		private void Details_Changed(object sender, EventArgs e)
		{
			if (m_blnLoading)
				return;
			m_objLogger.SiteName = txtSiteName.Text;
			m_objLogger.ThisPhoneNumber = txtPhoneNumber.Text;
			m_objLogger.Notes = txtNotes.Text;
			m_objLogger.TestName = txtTestName.Text;
			m_objLogger.Node = txtNode.Text;
			m_objLogger.DMA = txtDMA.Text;
			m_objLogger.GridRefEast = txtGridRefEast.Text;
			m_objLogger.GridRefNorth = txtGridRefNorth.Text;
			for (int i = 0; i < Logger.PHONE_NUMBERS; i++)
				m_objLogger.PhoneNumbersToDial[i] = txtDialOut[i].Text;
			for (int i = 0; i < Logger.OUTPUTS; i++)
			{
				m_objLogger.DigOutput[i].ActiveHigh = chkActiveHigh[i].Checked;
				m_objLogger.DigOutput[i].VolumeThreshold = (uint)numVolume[i].Value;
			}
		}

		private void comboLoggerType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_blnLoading || comboLoggerType.SelectedIndex == (int)m_objLogger.LoggerType)
				return;
			m_objLogger.SetLoggerType((enLoggerType)comboLoggerType.SelectedIndex);
			FillChannels();
		}

		private void listChannels_SelectedIndexChanged(object sender, EventArgs e)
		{
			ChannelItem item = listChannels.SelectedItem as ChannelItem;
			if (item == null)
				return;
			m_intChannel = item.Index;
			ShowChannel();
		}

		private void Channel_Changed(object sender, EventArgs e)
		{
			if (m_blnLoading || m_intChannel < 0)
				return;
			Channel channel = m_objLogger.LoggChannel[m_intChannel];
			channel.ChannelAvailable = chkInUse.Checked;
			if (channel.AnaSensor != null && comboSensor.SelectedIndex >= 0)
				channel.AnaSensor.SensorIndex = comboSensor.SelectedIndex;
			channel.UpdateMeasurement();
			ShowChannel();
		}

		private void comboUse_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_blnLoading || m_intChannel < 0 || comboUse.SelectedItem == null)
				return;
			Channel channel = m_objLogger.LoggChannel[m_intChannel];
			if (channel.DigSensor != null)
			{
				channel.DigSensor.ApplicationInt = (CmdHostDigitalInfo.enDigApp)comboUse.SelectedItem;
				channel.DigSensor.Application = Logger.NewDigitalApplication(channel.DigSensor.ApplicationInt);
			}
			else
			{
				channel.AnaSensor.ApplicationInt = (enAnaApp)comboUse.SelectedItem;
				channel.AnaSensor.Application = Logger.NewAnalogueApplication(channel.AnaSensor.ApplicationInt);
			}
			Channel_Changed(sender, e);
		}

		private void comboSensorType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_blnLoading || m_intChannel < 0 || comboSensorType.SelectedItem == null)
				return;
			m_objLogger.LoggChannel[m_intChannel].AnaSensor.SetSensor((enAnaSensType)comboSensorType.SelectedItem);
			Channel_Changed(sender, e);
		}

		private void Function_Changed(object sender, EventArgs e)
		{
			if (m_blnLoading || m_intChannel < 0)
				return;
			Channel channel = m_objLogger.LoggChannel[m_intChannel];
			for (int slot = 0; slot < Channel.LOGGING_FUNCTIONS; slot++)
			{
				LoggerData data = channel.m_objLoggerData[slot];
				data.LoggingMode = (enLogFuncMode)comboMode[slot].SelectedItem;
				data.MeasurementInterval = comboInterval[slot].SelectedIndex + 1;
				if (comboUnits[slot].SelectedItem != null)
					data.MeasurementUnits = (DataUnitsType)comboUnits[slot].SelectedItem;
				if (data.LoggingMode == enLogFuncMode.LMODE_DEFINED && data.Start == 0)
				{
					JulianConversion julian = new JulianConversion();
					data.Start = julian.DateTimeToJulSecs(DateTime.Now.Date.AddDays(1));
					data.End = julian.DateTimeToJulSecs(DateTime.Now.Date.AddDays(8));
				}
			}
			if (sender == comboUnits[(int)enLogFuncType.FlwT] && ctlFlowMeter.Visible)
				ctlFlowMeter.UpdateFlowTotalIndexUnits(channel.m_objLoggerData[(int)enLogFuncType.FlwT].MeasurementUnits);
		}

		#endregion

		#region Loading and saving

		/// <summary>Shows a configuration (of a site of the database, or sent by the remote database).</summary>
		public void LoadConfig(PrimeLogConfig a_objConfig)
		{
			Logger logger = NewLogger();
			logger.SetLoggerType(a_objConfig.LoggerObject.LoggerType);
			if (a_objConfig.GetSettings(ref logger))
			{
				m_objLogger = logger;
				Populate();
			}
		}

		/// <summary>Shows the configuration of the site (or of the node's site); a site without one keeps its name only.</summary>
		public void LoadConfig(PWObject a_objPWObject)
		{
			PrimeLogConfig config = m_objDataBase == null ? null : m_objDataBase.GetConfigData(a_objPWObject, false) as PrimeLogConfig;
			if (config != null)
			{
				LoadConfig(config);
			}
			else
			{
				PWObject site = DataBase.GetAssociatedSite(a_objPWObject);
				txtSiteName.Text = site != null ? site.Name : a_objPWObject.Name;
			}
		}

		/// <summary>Takes over the logger of the readback form, once it knows which logger it is.</summary>
		internal void SetLogger(ReadbackForm a_objReadbackForm)
		{
			if (a_objReadbackForm.PrimeLog.SerialNumber != 0)
			{
				m_objLogger = a_objReadbackForm.PrimeLog;
				Populate();
			}
		}

		public void UpdateCommsSettings(SerialPortSettings a_objSerialPortSettings, ModemPortSettings a_objModemPortSettings)
		{
			m_objSerialPortSettings.Port = a_objSerialPortSettings.Port;
			m_objModemPortSettings = a_objModemPortSettings;
		}

		/// <summary>
		/// Keeps the logger's configuration as its site's: in the database, or with saveRemote on
		/// the remote database server. With a_blnShowMessage the user is told it was saved.
		/// </summary>
		public static bool SaveConfig(Form a_objOwner, Logger a_objLogger, ResourceManager a_objResourceManager, DataBase a_objDataBase, bool a_blnShowMessage, bool saveRemote)
		{
			PrimeLogConfig config = new PrimeLogConfig();
			if (!config.SetSettings(a_objLogger))
				return false;
			bool saved = saveRemote ? CLPrimeLog.RemoteDatabase.SaveSite(config.CreateXmlDoc()) : a_objDataBase.SetConfigData(config);
			if (saved && a_blnShowMessage)
				MessageBox.Show(a_objOwner, string.Format(a_objResourceManager.GetString("srConfigurationSaved"), config.SiteName), a_objResourceManager.GetString("srPrimeLog"));
			return saved;
		}

		private bool ConfirmConnected(string captionKey)
		{
			return m_enCommsSettings != enCommsSettings.Serial
				|| MessageBox.Show(this, resourceManager.GetString("srPleaseconnectlogger"), resourceManager.GetString(captionKey), MessageBoxButtons.OKCancel) == DialogResult.OK;
		}

		private void btnReadConfig_Click(object sender, EventArgs e)
		{
			if (!ConfirmConnected("srReadConfiguration"))
				return;
			Cursor = Cursors.WaitCursor;
			try
			{
				Logger logger = NewLogger();
				logger.ThisPhoneNumber = m_objLogger.ThisPhoneNumber;
				logger.DialType = enDialType.Static;
				if (logger.ReadConfig(true, false) == enComms.Comms_OK)
				{
					m_objLogger = logger;
					Populate();
				}
				else
				{
					MessageBox.Show(this, resourceManager.GetString("srCable"), resourceManager.GetString("srReadConfiguration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch (Exception ex)
			{
				CLPrimeLog.LogError(this, ex);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void btnProgram_Click(object sender, EventArgs e)
		{
			if (txtSiteName.Text.Trim().Length == 0)
			{
				MessageBox.Show(this, resourceManager.GetString("srEnterSiteName"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			if (!ConfirmConnected("srProgram"))
				return;
			Cursor = Cursors.WaitCursor;
			try
			{
				m_objLogger.SetComms(m_enCommsSettings, m_objSerialPortSettings, m_objModemPortSettings);
				enComms result = m_objLogger.Program();
				if (result == enComms.Comms_ConfigChanged
					&& MessageBox.Show(this, string.Format(resourceManager.GetString("srDifferentLogger"), m_objLogger.SerialNumber), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					m_objLogger.SerialNumber = 0;
					result = m_objLogger.Program();
				}
				txtSerialNumber.Text = m_objLogger.SerialNumber == 0 ? "" : m_objLogger.SerialNumber.ToString();
				if (result == enComms.Comms_OK)
					SaveConfig(this, m_objLogger, resourceManager, m_objDataBase, true, CLPrimeLog.UsingRemoteDatabase() && LoggerConfig.SaveRemote());
				else if (result != enComms.Comms_ConfigChanged)
					MessageBox.Show(this, resourceManager.GetString("srProgramFailed") + "\r\n" + resourceManager.GetString("srCable"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch (Exception ex)
			{
				CLPrimeLog.LogError(this, ex);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			CLPrimeLog.m_objReadback.Enabled = true;
			if (m_enCommsSettings == enCommsSettings.Serial)
				CLPrimeLog.m_objAutoCal.Enabled = true;
			base.OnFormClosed(e);
		}

		#endregion

		IPlugBI IPlugInForm.SourcePlugIn { get { return m_objSourcePlugIn; } }
		bool IPlugInForm.CloseAfterCreate { get { return false; } }
		PWStatusBarPanel[] IPlugInForm.StatusBarPanels { get { return null; } }
		PWToolBar[] IPlugInForm.ToolBars { get { return null; } }
		PWTabPage[] IPlugInForm.PropertyPages { get { return null; } }

		void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}
	}
}
