using System;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using Valmebex.Logger.PrimeMag.UI;
using Valmebex.Measure;

namespace Valmebex.Logger.PrimeProbe2.UI.Basic
{
	/// <summary>Second page of the basic wizard: the pipe's inside diameter (mm), where the probe sits, energy saving.</summary>
	public class PipeSettings : UserControl
	{
		internal static ResourceManager resMan = new ResourceManager("Valmebex.Logger.PrimeProbe2.UI.Language", typeof(PipeSettings).Assembly);

		public delegate void UpdateMaxFlowHandler(string strpipe);
		/// <summary>Raised with the diameter text whenever it changes, so the maximum flow can follow.</summary>
		public event UpdateMaxFlowHandler UpdateMaxFlow;

		private TextBox txtPipeDiameter = new TextBox();
		private ComboBox cmbSensorInsertion = new ComboBox();
		private CheckBox chkEnergySaving = new CheckBox();
		private ErrorProvider errorProvider = new ErrorProvider();

		public PipeSettings()
		{
			Dock = DockStyle.Fill;
			// Its own binding context fills the lists before the page is first shown, so a readback can select in them.
			BindingContext = new BindingContext();
			AddRow(this, 0, resMan.GetString("srPipeDiameter"), txtPipeDiameter);
			AddRow(this, 1, resMan.GetString("srSensorInsertion"), cmbSensorInsertion);
			cmbSensorInsertion.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbSensorInsertion.DataSource = SensorInsertion.GetPositions();
			cmbSensorInsertion.DisplayMember = "Name";
			cmbSensorInsertion.ValueMember = "Value";
			AddRow(this, 2, resMan.GetString("srEnergySaving"), chkEnergySaving);
			chkEnergySaving.Visible = false;
			txtPipeDiameter.TextChanged += delegate { if (UpdateMaxFlow != null) UpdateMaxFlow(txtPipeDiameter.Text); };
		}

		/// <summary>The row a_intRow of the page, under AdvPage's layout.</summary>
		internal static void AddRow(Control a_Page, int a_intRow, string a_strLabel, Control a_Control)
		{
			AdvPage.AddRow(a_Page, 13 + a_intRow * 32, a_strLabel, a_Control, 180);
		}

		public TextBox PipeDiameterBox { get { return txtPipeDiameter; } }
		public ComboBox SensorInsertionCombo { get { return cmbSensorInsertion; } }
		public CheckBox EnergySavingCheck { get { return chkEnergySaving; } }

		public void ClearErrors()
		{
			errorProvider.SetError(txtPipeDiameter, string.Empty);
		}

		/// <summary>The diameter must be a whole number of millimetres within the sensor's limits.</summary>
		public bool ValidatePipeDiameter()
		{
			bool blnInLimits = true;
			int diameter;
			if (!int.TryParse(txtPipeDiameter.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out diameter))
				diameter = -1;
			errorProvider.SetError(txtPipeDiameter, new PP2Properties().limitPipeDiameter.CheckLimit(diameter, ref blnInLimits));
			return blnInLimits;
		}
	}

	/// <summary>
	/// Last page of the basic wizard: the greatest velocity expected, the flow units, and the maximum
	/// flow, worked out from velocity and pipe (automatic) or typed in; the logger the pulses feed.
	/// </summary>
	public class FlowSettings : UserControl
	{
		public delegate void UpdateMaxFlowHandler(string strmaxVelocity);
		public delegate bool IsReadingBackHandler();
		/// <summary>Raised with the velocity text when the velocity or the units change.</summary>
		public event UpdateMaxFlowHandler UpdateMaxFlow;
		/// <summary>Asked before following a unit change: while the fields are filled from the sensor they are left as read.</summary>
		public event IsReadingBackHandler IsReadingBack;

		private TextBox txtMaxVelocity = new TextBox();
		private ComboBox cmbUnits = new ComboBox();
		private CheckBox chkAutomatic = new CheckBox();
		private TextBox txtMaxFlow = new TextBox();
		private ComboBox cmbLoggerType = new ComboBox();
		private ErrorProvider errorProvider = new ErrorProvider();

		public FlowSettings()
		{
			Dock = DockStyle.Fill;
			BindingContext = new BindingContext();
			ResourceManager resMan = PipeSettings.resMan;
			PipeSettings.AddRow(this, 0, resMan.GetString("srMaxVelocity"), txtMaxVelocity);
			txtMaxVelocity.Text = "5.0";
			PipeSettings.AddRow(this, 1, resMan.GetString("srFlowUnits"), cmbUnits);
			cmbUnits.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbUnits.DataSource = FlowUnit.GetUnits();
			cmbUnits.ValueMember = "Name";
			cmbUnits.SelectedValue = FlowUnit.GetUnit(FlowUnit.Units.L_S).Name;
			PipeSettings.AddRow(this, 2, resMan.GetString("srAutomatic"), chkAutomatic);
			chkAutomatic.Checked = true;
			PipeSettings.AddRow(this, 3, resMan.GetString("srMaxFlow"), txtMaxFlow);
			txtMaxFlow.ReadOnly = true;
			PipeSettings.AddRow(this, 4, resMan.GetString("srLoggerType"), cmbLoggerType);
			cmbLoggerType.DropDownStyle = ComboBoxStyle.DropDownList;
			// The user type has no pulse rate to scale the pulse value by; the full setup form takes a typed value.
			cmbLoggerType.Items.AddRange(Array.FindAll(LoggerType.M_arLoggers, info => info.CurrentType != LoggerInfo.eType.LoggerTypeUser));
			cmbLoggerType.SelectedIndex = 0;
			txtMaxVelocity.TextChanged += delegate { RaiseUpdateMaxFlow(); };
			cmbUnits.SelectedIndexChanged += delegate { if (IsReadingBack == null || !IsReadingBack()) RaiseUpdateMaxFlow(); };
			chkAutomatic.CheckedChanged += delegate { txtMaxFlow.ReadOnly = chkAutomatic.Checked; RaiseUpdateMaxFlow(); };
		}

		private void RaiseUpdateMaxFlow()
		{
			if (UpdateMaxFlow != null)
				UpdateMaxFlow(txtMaxVelocity.Text);
		}

		public TextBox MaxFlowBox { get { return txtMaxFlow; } }
		public TextBox MaxVelocityBox { get { return txtMaxVelocity; } }
		public ComboBox UnitsCombo { get { return cmbUnits; } }
		public ComboBox LoggerTypeCombo { get { return cmbLoggerType; } }
		public bool IsAutomatic { get { return chkAutomatic.Checked; } }
		public Unit CurrentUnit { get { return (Unit)cmbUnits.SelectedItem; } }

		public void ClearErrors()
		{
			errorProvider.SetError(txtMaxVelocity, string.Empty);
			errorProvider.SetError(txtMaxFlow, string.Empty);
		}

		/// <summary>
		/// The velocity must lie between 0 and the probe's 5 m/s; a typed maximum flow must not exceed
		/// the flow at 5 m/s through a pipe of a_strPipe mm.
		/// </summary>
		public bool ValidateMaxFlow(string a_strPipe, PrimeProbe2Logger a_Logger)
		{
			bool blnVelocity = true;
			bool blnFlow = true;
			double pipe, velocity, flow;
			double.TryParse(a_strPipe, out pipe);
			if (!double.TryParse(txtMaxVelocity.Text, out velocity))
				velocity = double.NaN;
			errorProvider.SetError(txtMaxVelocity, new Limit(0.01, 5.0).CheckLimit(velocity, ref blnVelocity));
			if (!double.TryParse(txtMaxFlow.Text, out flow))
				flow = double.NaN;
			double greatest = FlowUnit.GetUnit(FlowUnit.Units.L_S).ConvertTo(a_Logger.CalculateFlow(pipe, 5.0), CurrentUnit);
			errorProvider.SetError(txtMaxFlow, IsAutomatic ? string.Empty : new Limit(0, greatest).CheckLimit(flow, ref blnFlow));
			return blnVelocity && blnFlow;
		}
	}
}
