using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DalleRex.PlugIn;
using DalleRex.PrimeLogControl;
using Valmebex.SerialComms;

namespace DalleRex.PrimeLogUI
{
	/// <summary>
	/// Pressure auto-calibration over the serial port: with the transducer open to the air, the
	/// logger's reading of the chosen analogue input is taken as its zero and programmed as the
	/// transducer's offset.
	/// </summary>
	public class AutoCalForm : Form, IPlugInForm
	{
		private static ResourceManager resourceManager = new ResourceManager("PrimeLogUI.Language", Assembly.GetExecutingAssembly());

		private IPlugBI m_objSourcePlugIn;
		private SerialPortSettings m_objSerialPortSettings;
		private enCommsSettings m_enCommsSettings;
		private Label lblInstructions = new Label();
		private Label lblInput = new Label();
		private ComboBox comboInput = new ComboBox();
		private Button btnCalibrate = new Button();
		private Button btnClose = new Button();
		private Label lblResult = new Label();

		public AutoCalForm(IPlugBI a_objSourcePlugIn, ref SerialPortSettings a_objSerialPortSettings, enCommsSettings a_enCommsSettings)
		{
			m_objSourcePlugIn = a_objSourcePlugIn;
			m_objSerialPortSettings = a_objSerialPortSettings;
			m_enCommsSettings = a_enCommsSettings;
			Text = resourceManager.GetString("srPresAutocal");
			ClientSize = new Size(380, 180);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			lblInstructions.Text = resourceManager.GetString("srAutoCalInstructions");
			lblInstructions.SetBounds(10, 10, 360, 48);
			lblInput.Text = resourceManager.GetString("srAnalogueInput");
			lblInput.SetBounds(10, 66, 120, 20);
			comboInput.SetBounds(140, 64, 150, 22);
			comboInput.DropDownStyle = ComboBoxStyle.DropDownList;
			comboInput.Items.AddRange(new object[] { PLUtility.Instance.ChannelName[2], PLUtility.Instance.ChannelName[5] });
			comboInput.SelectedIndex = 0;
			lblResult.SetBounds(10, 100, 360, 36);
			btnCalibrate.Text = resourceManager.GetString("srCalibrate");
			btnCalibrate.SetBounds(214, 144, 75, 26);
			btnCalibrate.Click += new EventHandler(btnCalibrate_Click);
			btnClose.Text = resourceManager.GetString("srClose");
			btnClose.SetBounds(295, 144, 75, 26);
			btnClose.Click += delegate { Close(); };
			Controls.AddRange(new Control[] { lblInstructions, lblInput, comboInput, lblResult, btnCalibrate, btnClose });
		}

		private void btnCalibrate_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(this, resourceManager.GetString("srPleaseconnectlogger"), Text, MessageBoxButtons.OKCancel) != DialogResult.OK)
				return;
			Cursor = Cursors.WaitCursor;
			try
			{
				Logger logger = new Logger(m_objSerialPortSettings);
				float offset;
				enComms result = logger.AutoCalibrate(comboInput.SelectedIndex, out offset);
				lblResult.Text = result == enComms.Comms_OK
					? string.Format(resourceManager.GetString("srAutoCalDone"), offset.ToString("F1"), logger.SerialNumber)
					: resourceManager.GetString("srAutoCalFailed");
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
			CLPrimeLog.m_objProgram.Enabled = true;
			CLPrimeLog.m_objReadback.Enabled = true;
			base.OnFormClosed(e);
		}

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
