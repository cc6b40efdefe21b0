/*
 * Lets the user edit one digital logger channel, with every change written at once into the
 * DigitalChannelProperties object given to the constructor. When the control loads, it detaches
 * all change handlers and fills the combo boxes and check boxes from the stored properties. It
 * then reattaches the handlers and clears the dirty flags, so the setup values do not count as
 * user edits. After that, choosing a sensor drives a chain: FCAL lists and defaults, sensor type,
 * logging function and data units each update the matching combo, and their own handlers write
 * back into the properties.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DalleRex.CommonData;
using Valmebex.Logger.XiLog.HW;
using DalleRex.Logger.XiLog.UI.Program;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.XiLog.HW.Sensors;
using Valmebex.Logger.XiLog.HW.Utilities;

namespace DalleRex.Logger.XiLog.UI.Program
{
	/// <summary>
	/// Summary description for DigitalChannelCfg.
	/// </summary>
	public class DigitalChannelCfg : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Channel settings that every handler reads and writes; null when the parameterless
		/// constructor is used.
		/// </summary>
		private Valmebex.Logger.XiLog.HW.Properties.DigitalChannelProperties m_objChannelProperties;
		private XiLogLoggerSiteProgram m_objParent ;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox m_cmbSensor;
		/// <summary>
		/// Added straight to the user control rather than to m_pnlControls, so it stays usable
		/// while the panel is disabled for an unchecked channel.
		/// </summary>
		public System.Windows.Forms.CheckBox	m_cbEnabled;
		/// <summary>
		/// Holds every setting except the enable box; its Enabled state follows the channel's
		/// Enabled flag.
		/// </summary>
		private System.Windows.Forms.Panel		m_pnlControls;
		private System.Windows.Forms.CheckBox	m_cbDailyReports;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox	m_cmbDescription;
		private System.Windows.Forms.GroupBox m_grpSensor;
		private System.Windows.Forms.ComboBox m_cmbSensorType;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox m_cbExternalPower;
		private System.Windows.Forms.CheckBox m_cbVoltageDoubler;
		private System.Windows.Forms.ComboBox m_cmbFcalA;
		private System.Windows.Forms.ComboBox m_cmbFcalB;
		private DalleRex.Logger.XiLog.UI.Custom.NumberCtrl m_udFlowTotal;
		private Label label6;
		private ComboBox m_cmbUnits;
		private Label label7;
		private Label label8;
		private Label label9;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Properties

        /// <summary>
        /// Returns the parent program's logger, or null when no parent was supplied.
        /// </summary>
        public XiLogLogger Logger
        {
            get
            {
                if (m_objParent != null)
                {
                    return m_objParent.Logger;
                }

                return null;
            }
        }

		/// <summary>
		/// Property channel
		/// </summary>
		public Valmebex.Logger.XiLog.HW.Properties.DigitalChannelProperties ChannelProperties
		{
			get
			{
				return m_objChannelProperties;
			}
		}

		//------------------------------------------
		public DigitalSensor Sensor
		{
			// The 'as' cast yields null when the channel's sensor is not a DigitalSensor.
			get
			{
				return ChannelProperties.Sensor as DigitalSensor;
			}
		}
		#endregion

		/// <summary>
		/// Leaves ChannelProperties and the parent unset, so Logger returns null.
		/// </summary>
		public DigitalChannelCfg()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
		//-----------------------------------------------------------
		public DigitalChannelCfg(  XiLogLoggerSiteProgram		a_objXiLogLoggerSiteProgram
				, Valmebex.Logger.XiLog.HW.Properties.DigitalChannelProperties	 a_objDigitalChannelProperties)
		{
			// This call is required by the Windows.Forms Designer.
			m_objChannelProperties = a_objDigitalChannelProperties;
			// Both references are stored before the designer setup; the control's Text comes from
			// the resource string srConfig.
			m_objParent = a_objXiLogLoggerSiteProgram;
			InitializeComponent();
			Text = XiLogRes.GetResourceString("srConfig");
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DigitalChannelCfg));
            label2 = new System.Windows.Forms.Label();
            m_cmbSensor = new System.Windows.Forms.ComboBox();
            m_cbEnabled = new System.Windows.Forms.CheckBox();
            m_pnlControls = new System.Windows.Forms.Panel();
            m_cmbUnits = new System.Windows.Forms.ComboBox();
            label7 = new System.Windows.Forms.Label();
            m_cmbDescription = new System.Windows.Forms.ComboBox();
            m_cbDailyReports = new System.Windows.Forms.CheckBox();
            label1 = new System.Windows.Forms.Label();
            m_grpSensor = new System.Windows.Forms.GroupBox();
            label9 = new System.Windows.Forms.Label();
            label8 = new System.Windows.Forms.Label();
            m_cmbFcalA = new System.Windows.Forms.ComboBox();
            label5 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            m_cmbSensorType = new System.Windows.Forms.ComboBox();
            label3 = new System.Windows.Forms.Label();
            m_cmbFcalB = new System.Windows.Forms.ComboBox();
            m_cbVoltageDoubler = new System.Windows.Forms.CheckBox();
            m_cbExternalPower = new System.Windows.Forms.CheckBox();
            m_udFlowTotal = new DalleRex.Logger.XiLog.UI.Custom.NumberCtrl();
            label6 = new System.Windows.Forms.Label();
            m_pnlControls.SuspendLayout();
            m_grpSensor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(m_udFlowTotal)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // m_cmbSensor
            // 
            resources.ApplyResources(m_cmbSensor, "m_cmbSensor");
            m_cmbSensor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_cmbSensor.Name = "m_cmbSensor";
            // 
            // m_cbEnabled
            // 
            resources.ApplyResources(m_cbEnabled, "m_cbEnabled");
            m_cbEnabled.Name = "m_cbEnabled";
            // 
            // m_pnlControls
            // 
            resources.ApplyResources(m_pnlControls, "m_pnlControls");
            m_pnlControls.Controls.Add(m_grpSensor);
            m_pnlControls.Controls.Add(m_cmbUnits);
            m_pnlControls.Controls.Add(label7);
            m_pnlControls.Controls.Add(m_cmbDescription);
            m_pnlControls.Controls.Add(m_cbDailyReports);
            m_pnlControls.Controls.Add(label1);
            m_pnlControls.Controls.Add(m_cbVoltageDoubler);
            m_pnlControls.Controls.Add(m_cbExternalPower);
            m_pnlControls.Controls.Add(m_udFlowTotal);
            m_pnlControls.Controls.Add(label6);
            m_pnlControls.Name = "m_pnlControls";
            // 
            // m_cmbUnits
            // 
            resources.ApplyResources(m_cmbUnits, "m_cmbUnits");
            m_cmbUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_cmbUnits.Name = "m_cmbUnits";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // m_cmbDescription
            // 
            resources.ApplyResources(m_cmbDescription, "m_cmbDescription");
            m_cmbDescription.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_cmbDescription.Name = "m_cmbDescription";
            // 
            // m_cbDailyReports
            // 
            resources.ApplyResources(m_cbDailyReports, "m_cbDailyReports");
            m_cbDailyReports.Name = "m_cbDailyReports";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // m_grpSensor
            // 
            resources.ApplyResources(m_grpSensor, "m_grpSensor");
            m_grpSensor.Controls.Add(label9);
            m_grpSensor.Controls.Add(label8);
            m_grpSensor.Controls.Add(m_cmbFcalA);
            m_grpSensor.Controls.Add(label5);
            m_grpSensor.Controls.Add(label4);
            m_grpSensor.Controls.Add(m_cmbSensorType);
            m_grpSensor.Controls.Add(label3);
            m_grpSensor.Controls.Add(m_cmbSensor);
            m_grpSensor.Controls.Add(label2);
            m_grpSensor.Controls.Add(m_cmbFcalB);
            m_grpSensor.Name = "m_grpSensor";
            m_grpSensor.TabStop = false;
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // m_cmbFcalA
            // 
            resources.ApplyResources(m_cmbFcalA, "m_cmbFcalA");
            m_cmbFcalA.Name = "m_cmbFcalA";
            m_cmbFcalA.Sorted = true;
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // m_cmbSensorType
            // 
            resources.ApplyResources(m_cmbSensorType, "m_cmbSensorType");
            m_cmbSensorType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_cmbSensorType.Name = "m_cmbSensorType";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // m_cmbFcalB
            // 
            resources.ApplyResources(m_cmbFcalB, "m_cmbFcalB");
            m_cmbFcalB.Name = "m_cmbFcalB";
            m_cmbFcalB.Sorted = true;
            // 
            // m_cbVoltageDoubler
            // 
            resources.ApplyResources(m_cbVoltageDoubler, "m_cbVoltageDoubler");
            m_cbVoltageDoubler.Name = "m_cbVoltageDoubler";
            // 
            // m_cbExternalPower
            // 
            resources.ApplyResources(m_cbExternalPower, "m_cbExternalPower");
            m_cbExternalPower.Name = "m_cbExternalPower";
            // 
            // m_udFlowTotal
            // 
            resources.ApplyResources(m_udFlowTotal, "m_udFlowTotal");
            m_udFlowTotal.Maximum = new decimal(new int[] {
            9999999,
            0,
            0,
            0});
            m_udFlowTotal.Name = "m_udFlowTotal";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // DigitalChannelCfg
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(m_cbEnabled);
            this.Controls.Add(m_pnlControls);
            this.Name = "DigitalChannelCfg";
            this.Load += new System.EventHandler(this.DigitalChannelCfg_Load);
            m_pnlControls.ResumeLayout(false);
            m_grpSensor.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(m_udFlowTotal)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
		//-------------------------------------------------------------------
		private void DigitalChannelCfg_Load(object sender, System.EventArgs e)
		{
			// The designer sets a maximum of 9999999 but not this minimum, and it must be in place
			// before InitialiseControls assigns FlowTotal so that negative totals down to -999999
			// are accepted.
			m_udFlowTotal.Minimum = -999999m ;
			// Removing a handler that is not attached does nothing, so this block is harmless on
			// first load. It keeps the programmatic changes during setup from firing handlers that
			// would write into ChannelProperties.
			m_cmbSensor.SelectedIndexChanged -= new System.EventHandler(this.m_cmbSensor_SelectedIndexChanged);
			m_cbEnabled.CheckedChanged -= new System.EventHandler(this.m_cbEnabled_CheckedChanged);
			m_cmbUnits.SelectedIndexChanged -= new System.EventHandler(this.m_cmbUnits_SelectedIndexChanged);
			m_cmbDescription.SelectedIndexChanged -= new System.EventHandler(this.m_cmbDescription_SelectedIndexChanged);
			m_cmbFcalA.TextChanged -= new System.EventHandler(this.m_cmbFcalA_TextChanged);
			m_cmbSensorType.SelectedIndexChanged -= new System.EventHandler(this.m_cmbSensorType_SelectedIndexChanged);
			m_cmbFcalB.TextChanged -= new System.EventHandler(this.m_cmbFcalB_TextChanged);
			m_cbDailyReports.CheckedChanged -= new System.EventHandler(this.m_cbDailyReports_CheckedChanged);
			m_cbExternalPower.CheckedChanged -= new System.EventHandler(this.m_cbExternalPower_CheckedChanged);
			m_cbVoltageDoubler.CheckedChanged -= new System.EventHandler(this.m_cbVoltageDoubler_CheckedChanged);
			InitialiseControls();
			// An unchecked channel greys out all its settings.
			m_pnlControls.Enabled = ChannelProperties.Enabled;
			//If the BaseUnit version is less than 3.2, then don't allow them to change the 
			//channel description
			if(ChannelProperties.XiLog.SoftwareVersion <= 3.1)
			{
				m_cmbDescription.Enabled = false;
			}
			// The units list is never user-editable here; it changes only through SetDataUnits,
			// and after load its handler copies that selection into ChannelProperties.Units.
			m_cmbUnits.Enabled = false;

			// SensorChanged sets the power boxes from the sensor's defaults, so the channel's own
			// AuxPower and VoltageDoubler values are reapplied afterwards to keep the stored
			// settings.
			SensorChanged();
			// SetFcals ran with setDefault false during initialisation, filling the lists but not
			// the text, so the stored values are shown here.
			m_cmbFcalA.Text = ChannelProperties.FCAL_A.ToString() ;
			m_cmbFcalB.Text = ChannelProperties.FCAL_B.ToString() ;

			// WinForms rejects a second binding to the same property, so the binding is only added
			// if the control has none.
			if(m_udFlowTotal.DataBindings.Count == 0)
				m_udFlowTotal.DataBindings.Add("Value", ChannelProperties, "FlowTotal");

			m_cbExternalPower.Checked = ChannelProperties.AuxPower;
			m_cbVoltageDoubler.Checked = ChannelProperties.VoltageDoubler;
			// Handlers are reattached only after every control holds its stored value.
			m_cmbSensor.SelectedIndexChanged += new System.EventHandler(this.m_cmbSensor_SelectedIndexChanged);
			m_cbEnabled.CheckedChanged += new System.EventHandler(this.m_cbEnabled_CheckedChanged);
			m_cmbUnits.SelectedIndexChanged += new System.EventHandler(this.m_cmbUnits_SelectedIndexChanged);
			m_cmbDescription.SelectedIndexChanged += new System.EventHandler(this.m_cmbDescription_SelectedIndexChanged);
			m_cmbFcalA.TextChanged += new System.EventHandler(this.m_cmbFcalA_TextChanged);
			m_cmbSensorType.SelectedIndexChanged += new System.EventHandler(this.m_cmbSensorType_SelectedIndexChanged);
			m_cmbFcalB.TextChanged += new System.EventHandler(this.m_cmbFcalB_TextChanged);
			m_cbDailyReports.CheckedChanged += new System.EventHandler(this.m_cbDailyReports_CheckedChanged);
			m_cbExternalPower.CheckedChanged += new System.EventHandler(this.m_cbExternalPower_CheckedChanged);
			m_cbVoltageDoubler.CheckedChanged += new System.EventHandler(this.m_cbVoltageDoubler_CheckedChanged);
			// Discards any dirty state raised while loading, so only later user edits mark the
			// channel as changed.
			ChannelProperties.ClearDirtyFlags();
		}

		//-------------------------------------------
		private void InitialiseControls()
		{
			// Any exception is logged, and the remaining steps are skipped, leaving later lists
			// unfilled or unselected.
			try
			{
				//Enable checkbox
				m_cbEnabled.Checked = ChannelProperties.Enabled;
				m_cbDailyReports.Checked = ChannelProperties.DailyReports;
				m_cbExternalPower.Checked = ChannelProperties.AuxPower ;
				m_cbVoltageDoubler.Checked = ChannelProperties.VoltageDoubler ;
				m_udFlowTotal.Value = (decimal) ChannelProperties.FlowTotal ;

				// The description list offers only the logging functions allowed for the current
				// sensor's type, with the first selected as a fallback.
				LoggingFunctionType[] lftDigitalChanList = ChannelProperties.GetLoggingFunctions(Sensor.SensorType);
				m_cmbDescription.Items.Clear();
				foreach(LoggingFunctionType lftDigitalChan in lftDigitalChanList)
					m_cmbDescription.Items.Add(lftDigitalChan);
				//Now set the selected index
				m_cmbDescription.SelectedIndex = 0;

				//Load up the existing Sensors into
				m_cmbSensor.Items.Clear();
				foreach(DigitalSensor objSensor in DigitalSensors.Instance)
					m_cmbSensor.Items.Add(objSensor);

				// Selecting index 0 throws if the list is empty, which lands in the catch below.
				m_cmbSensor.SelectedIndex = 0;

				DigitalSensorTypes objTempDigitalSensorTypes = new DigitalSensorTypes();
				m_cmbSensorType.Items.Clear();
				foreach(DigitalSensorType objDigitalSensorType in objTempDigitalSensorTypes)
					m_cmbSensorType.Items.Add(objDigitalSensorType);

				m_cmbSensorType.SelectedIndex = 0;

				//Set the correct Data units and
				SetDataUnits();

				// Sensors are matched by Index rather than by reference. FCALs are loaded without
				// defaults so the stored FCAL values are not overwritten.
				foreach(Sensor objSensor in m_cmbSensor.Items)
				{
					if(objSensor.Index == ChannelProperties.Sensor.Index)
					{
						m_cmbSensor.SelectedItem = objSensor;
						SetFcals(objSensor as DigitalSensor, false);
						break;
					}
				}
				// Logging functions are matched by their string form; if none matches, the first
				// item from above stays selected.
				foreach(object objLogFuncType in m_cmbDescription.Items)
				{
					if(ChannelProperties.LoggingFunction.ToString() == objLogFuncType.ToString())
					{
						m_cmbDescription.SelectedItem = objLogFuncType;
						break;
					}
				}
				// Units are refreshed again because the description selection may have changed
				// since the first call.
				SetDataUnits();

				// Sensor types are matched on Value(); with no match, index 0 stays selected.
				foreach(DigitalSensorType digitalSensorType in m_cmbSensorType.Items)
				{
					if(ChannelProperties.SensorType.Value() == digitalSensorType.Value())
					{
						m_cmbSensorType.SelectedItem = digitalSensorType;
						break;
					}
				}
			}
			catch( Exception a_objException )
			{
				XiLogLoggerPlugIn.LogError( this, a_objException );
			}

		}

		//-----------------------------------------
		private void SensorChanged()
		{
			try
			{
				// A second FCAL is only editable for combination meters and custom sensors.
				if (Sensor.IsCombinationMeter || Sensor.IsCustom )
				{
					m_cmbFcalB.Enabled = true;
				}
				else
					m_cmbFcalB.Enabled = false;

				DigitalChannelProperties.CheckSensorTypeList(Sensor, m_cmbSensorType);

				m_cbExternalPower.Checked = Sensor.AuxPower;
				m_cbVoltageDoubler.Checked = Sensor.VoltageDoubler;
				// Only custom sensors let the user pick the type and power options; other sensors
				// keep their fixed settings.
				m_cmbSensorType.Enabled = Sensor.IsCustom;
				m_cbExternalPower.Enabled = Sensor.IsCustom;
				m_cbVoltageDoubler.Enabled = Sensor.IsCustom;
			}
			catch( Exception ex  )
			{
				XiLogLoggerPlugIn.LogError( this, ex );
			}
		}

		//--------------------------------------------
		public void SetFcals(Valmebex.Logger.XiLog.HW.Sensors.DigitalSensor a_objDigitalSensor, bool setDefault)
		{
			// With a null sensor the lists and text are left unchanged. Otherwise both lists
			// receive the same FCAL values.
			if(a_objDigitalSensor != null)
			{
				m_cmbFcalA.Items.Clear();
				m_cmbFcalB.Items.Clear();
				float iFcal;
				foreach(float iFcalInner in a_objDigitalSensor.FCals)
				{
					iFcal = (float)iFcalInner;
					m_cmbFcalA.Items.Add(iFcal);
					m_cmbFcalB.Items.Add(iFcal);
				}

				// Setting Text raises TextChanged, so when the handlers are attached this also
				// writes DefaultFCal into FCAL_A and FCAL_B.
				if(setDefault)
				{
					m_cmbFcalA.Text = a_objDigitalSensor.DefaultFCal.ToString();
					m_cmbFcalB.Text = a_objDigitalSensor.DefaultFCal.ToString();
				}
			}
		}

		//--------------------------------------------------------------
		private void m_cmbSensorType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(m_cmbSensorType.SelectedItem != null)
			{
				DigitalSensorType objDigitalSensorType = m_cmbSensorType.SelectedItem as DigitalSensorType;
				if(objDigitalSensorType != null)
				{
					// FCAL B is editable only for SPDT sensor types; this can override the enabled
					// state that SensorChanged set.
					ChannelProperties.SensorType.Copy(objDigitalSensorType);
					if(objDigitalSensorType.SensorType == DigitalSensorType.DigitalType.SPDT)
						m_cmbFcalB.Enabled = true;
					else
						m_cmbFcalB.Enabled = false;
				}
			}
		}

		//--------------------------------------------------------
		private void m_cmbSensor_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnableSensor();
		}

		/// <summary>
		/// Applies the selected sensor. It resets both FCALs to the sensor's default, stores the
		/// sensor, updates the dependent controls, and then selects the type and logging function
		/// that follow from it. Each selection fires its own handler.
		/// </summary>
		private void EnableSensor()
		{
			if(m_cmbSensor.SelectedItem != null)
			{
				DigitalSensor objDigSensor = m_cmbSensor.SelectedItem as DigitalSensor;
				SetFcals(objDigSensor, true);
				ChannelProperties.SetSensor(objDigSensor);
				SensorChanged();

				// Selecting a type fires the type handler, which copies it back into
				// ChannelProperties.SensorType and sets FCAL B's enabled state.
				foreach(DigitalSensorType digitalSensorType in m_cmbSensorType.Items)
				{
					if(ChannelProperties.SensorType.Value() == digitalSensorType.Value())
					{
						m_cmbSensorType.SelectedItem = digitalSensorType;
						break;
					}
				}

				//This came from the the Sensor
				foreach(LoggingFunctionType objLoggingFunction in m_cmbDescription.Items)
				{
					// Picks the sensor's default logging function, whose handler then sets
					// ChannelDescription and refreshes the units.
					if((objLoggingFunction.LoggingFunctionEnum == objDigSensor.DefLoggingFunction))
					{
						m_cmbDescription.SelectedItem = objLoggingFunction;
						break;
					}
				}


				// Combination meters need an SPDT type, so one is forced if the selected type is
				// anything else.
				if(objDigSensor.IsCombinationMeter && ((DigitalSensorType)m_cmbSensorType.SelectedItem).SensorType != DigitalSensorType.DigitalType.SPDT)
				{
				foreach(DigitalSensorType digitalSensorType in m_cmbSensorType.Items)
				{
						if(digitalSensorType.SensorType == DigitalSensorType.DigitalType.SPDT)
						{
						m_cmbSensorType.SelectedItem = digitalSensorType;
						break;
					}
				}
			}
		}
		}

		//--------------------------------------------
		private void m_cmbDescription_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//Check that this is a valid channel description
			if(m_cmbDescription.Enabled)
			{
			// Nothing is written while the description box is disabled, which it is for base unit
			// software 3.1 or earlier.
			LoggingFunctionType objLogFunc = m_cmbDescription.SelectedItem as LoggingFunctionType;
				if(objLogFunc != null)
				{
					ChannelProperties.ChannelDescription = objLogFunc.ToString();
					SetDataUnits();
				}
			}
		}

		//-----------------------------------------------------
		private void m_cmbUnits_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Non-DataUnit selections are ignored.
			DataUnit objDataUnit = m_cmbUnits.SelectedItem as DataUnit;
			if(objDataUnit != null)
				ChannelProperties.Units = objDataUnit ;
		}

		//---------------------------------------------
		private void m_cbEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			// Unchecking only disables the panel and clears the flag; daily reports keep their
			// last value.
			m_pnlControls.Enabled = m_cbEnabled.Checked ;
			ChannelProperties.Enabled =  m_cbEnabled.Checked;
			if(m_cbEnabled.Checked)
			{
				// Turning a channel on switches daily reports on and marks the channel dirty.
				// EnableSensor then reapplies the selected sensor, which resets the FCALs to its
				// default.
				m_cbDailyReports.Checked = true ;
				ChannelProperties.DailyReports = true ;
				ChannelProperties.SetDirty();

				EnableSensor();
			}
		}

		//-------------------------------------
		private void m_cmbFcalA_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Empty text is ignored so that clearing the box mid-edit does not try to parse.
				if(m_cmbFcalA.Text.Length == 0)
					return;

				// Zero is refused by putting the stored value back; that assignment re-enters this
				// handler with the stored text.
				if(m_cmbFcalA.Text == "0")
					m_cmbFcalA.Text = ChannelProperties.FCAL_A.ToString();
				else
				{
					// For example, "12.5" becomes 12.5f using the current culture. Unparsable text
					// throws and is logged, leaving FCAL_A unchanged.
					ChannelProperties.FCAL_A = Convert.ToSingle(m_cmbFcalA.Text);
					//Only need to do this for PPS's with 2x meter
					if(m_cmbFcalB.Enabled == false && Sensor.IsCombinationMeter == false && m_cmbFcalA.Text.Length > 0)
						m_cmbFcalB.Text = m_cmbFcalA.Text;
				}
			}
			catch( Exception a_objException )
			{
				XiLogLoggerPlugIn.LogError( this, a_objException );
			}
		}

		//--------------------------------------------
		private void m_cmbFcalB_TextChanged(object sender, System.EventArgs e)
		{
			// Same rules as FCAL A: empty is ignored and zero is reverted to the stored value.
			if(m_cmbFcalB.Text.Length == 0)
				return;

			if(m_cmbFcalB.Text == "0")
				m_cmbFcalB.Text = ChannelProperties.FCAL_B.ToString();
			else
			{
				try
				{
					ChannelProperties.FCAL_B = Convert.ToSingle(m_cmbFcalB.Text);
				}
				catch( Exception a_objException )
				{
					XiLogLoggerPlugIn.LogError( this, a_objException );
				}
			}
		}

		//-------------------------------------------------
		private void m_cbDailyReports_CheckedChanged(object sender, System.EventArgs e)
		{
			ChannelProperties.DailyReports = m_cbDailyReports.Checked ;
		}

		//-----------------------------------------------
		private void m_cbExternalPower_CheckedChanged(object sender, System.EventArgs e)
		{
			// External power and the voltage doubler exclude each other. Checking one unchecks the
			// other, whose handler then writes false into its own property.
			ChannelProperties.AuxPower = m_cbExternalPower.Checked ;
			if(m_cbExternalPower.Checked && m_cbVoltageDoubler.Checked)
				m_cbVoltageDoubler.Checked = false ;
		}

		//--------------------------------------------
		private void m_cbVoltageDoubler_CheckedChanged(object sender, System.EventArgs e)
		{
			ChannelProperties.VoltageDoubler = m_cbVoltageDoubler.Checked ;
			if(m_cbExternalPower.Checked && m_cbVoltageDoubler.Checked)
				m_cbExternalPower.Checked = false ;
		}

		private void SetDataUnits()
		{
			// With a logging function selected, units come from that function; with no description
			// selected, they come from the sensor.
			DataUnit[] objDataUnits = null;
			if(m_cmbDescription.SelectedItem != null)
			{
				LoggingFunctionType objLogFunc = m_cmbDescription.SelectedItem as LoggingFunctionType;
				if(objLogFunc != null)
				{
					objDataUnits = ChannelProperties.GetDataUnits(objLogFunc.LoggingFunctionEnum);
				}
			}
			else
			{
				objDataUnits = Sensor.GetDataUnits();
			}
			SetDataUnits(objDataUnits);
		}

		private void SetDataUnits(DataUnit[] units)
		{
			// An empty unit array leaves the current list and selection as they are.
			if(units.Length > 0)
			{
			m_cmbUnits.Items.Clear();
				foreach(object units1 in units)
				{
					m_cmbUnits.Items.Add(units1);
				}

			m_cmbUnits.ValueMember = "FullName";

			bool found = false;
			//Need to check that we haven't already added this unit
			foreach(DataUnit objDataUnit in m_cmbUnits.Items)
			{
				// Keeps the channel's current unit if its Index is in the new list.
				if(objDataUnit.Index == ChannelProperties.Units.Index)
				{
					m_cmbUnits.SelectedItem = objDataUnit;
						found = true;
					break;
				}
			}
				// Otherwise falls back to the first unit; once handlers are attached, that becomes
				// ChannelProperties.Units through the units handler.
				if(!found)
				{
					m_cmbUnits.SelectedIndex = 0;
				}
			}
		}
	}
}
