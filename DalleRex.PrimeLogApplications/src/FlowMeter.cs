/*
 * A WinForms user control that edits one flow meter's settings: sensor type, calibration factor
 * (FCAL), flow total index and the low-flow flag. PopulateControl has to run before any edit,
 * because the handlers read the meter object it stores. It fills the meter-type and FCAL lists
 * from PLUtility and selects the current values; edits are then written back into that meter from
 * control events. FCAL and the total index are stored in pulse units and converted only for
 * display. Meter-type changes raise MeterChangeEventHandler, and low-flow changes raise
 * LowFlowEventHandler.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using DalleRex.CommonData;
using DalleRex.PrimeLogControl;
using DalleRex.PrimeLogControl.Sensors;
using Valmebex.Utilities;

namespace DalleRex.PrimeLogApplications
{
	public class FlowMeter : System.Windows.Forms.UserControl
	{
        public event MeterChangeEventHandler MeterChangeEventHandler;
        public event LowFlowEventHandler LowFlowEventHandler;
		/// <summary>
		/// Meter being edited, assigned by PopulateControl; the event handlers write their edits
		/// into it and pass it out in MeterChangeEventArgs.
		/// </summary>
		internal DalleRex.PrimeLogControl.FlowMeter m_flowMeter;
      private System.Windows.Forms.Label labelMeterType;
      internal System.Windows.Forms.ComboBox comboMeterType;
      private System.Windows.Forms.Label labelFCal;
      private System.Windows.Forms.ComboBox comboFCal;
		/// <summary>
		/// Re-entry guard for MeterType_SelectedIndexChanged: while true, that handler skips
		/// raising MeterChangeEventHandler once and then clears it.
		/// </summary>
		internal bool m_bolFromEvent;
		private FormUtilities m_CSUtil = new FormUtilities();
      private System.Windows.Forms.TextBox textFlowTotalIndex;
      private System.Windows.Forms.Label labelFlowTotalIndex;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.Label labelFCALUnits;
      private System.Windows.Forms.CheckBox chkLowFlows;
      private Label lblInformation;
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;

      public bool ShowEvents;
      private System.Windows.Forms.ComboBox comboFCALUnits;

		public FlowMeter()
		{
		  // Runs before InitializeComponent so the resources it loads use the same culture as
		  // number formatting.
		  System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;

		  //This call is required by the Windows.Forms Designer.
		  InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlowMeter));
         this.labelMeterType = new System.Windows.Forms.Label();
         this.comboMeterType = new System.Windows.Forms.ComboBox();
         this.labelFCal = new System.Windows.Forms.Label();
         this.comboFCal = new System.Windows.Forms.ComboBox();
         this.textFlowTotalIndex = new System.Windows.Forms.TextBox();
         this.labelFlowTotalIndex = new System.Windows.Forms.Label();
         this.label1 = new System.Windows.Forms.Label();
         this.labelFCALUnits = new System.Windows.Forms.Label();
         this.chkLowFlows = new System.Windows.Forms.CheckBox();
         this.lblInformation = new System.Windows.Forms.Label();
         this.comboFCALUnits = new System.Windows.Forms.ComboBox();
         this.SuspendLayout();
         // 
         // labelMeterType
         // 
         resources.ApplyResources(this.labelMeterType, "labelMeterType");
         this.labelMeterType.Name = "labelMeterType";
         // 
         // comboMeterType
         // 
         this.comboMeterType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         resources.ApplyResources(this.comboMeterType, "comboMeterType");
         this.comboMeterType.Name = "comboMeterType";
         this.comboMeterType.SelectedIndexChanged += new System.EventHandler(this.MeterType_SelectedIndexChanged);
         // 
         // labelFCal
         // 
         resources.ApplyResources(this.labelFCal, "labelFCal");
         this.labelFCal.Name = "labelFCal";
         // 
         // comboFCal
         // 
         resources.ApplyResources(this.comboFCal, "comboFCal");
         this.comboFCal.Name = "comboFCal";
         this.comboFCal.Validating += new System.ComponentModel.CancelEventHandler(this.comboFCal_Update);
         this.comboFCal.SelectedIndexChanged += new System.EventHandler(this.comboFCal_SelectedIndexChanged);
         this.comboFCal.Leave += new System.EventHandler(this.comboFCal_Leave);
         this.comboFCal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.keyComboFPValidate);
         this.comboFCal.TextChanged += new System.EventHandler(this.comboFCal_TextChanged);
         // 
         // textFlowTotalIndex
         // 
         resources.ApplyResources(this.textFlowTotalIndex, "textFlowTotalIndex");
         this.textFlowTotalIndex.Name = "textFlowTotalIndex";
         this.textFlowTotalIndex.Validated += new System.EventHandler(this.textFlowTotalIndex_TextChanged);
         this.textFlowTotalIndex.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.keyTextIntValidate);
         // 
         // labelFlowTotalIndex
         // 
         resources.ApplyResources(this.labelFlowTotalIndex, "labelFlowTotalIndex");
         this.labelFlowTotalIndex.Name = "labelFlowTotalIndex";
         // 
         // label1
         // 
         resources.ApplyResources(this.label1, "label1");
         this.label1.Name = "label1";
         this.label1.TextChanged += new System.EventHandler(this.label1_TextChanged);
         // 
         // labelFCALUnits
         // 
         resources.ApplyResources(this.labelFCALUnits, "labelFCALUnits");
         this.labelFCALUnits.Name = "labelFCALUnits";
         // 
         // chkLowFlows
         // 
         resources.ApplyResources(this.chkLowFlows, "chkLowFlows");
         this.chkLowFlows.Name = "chkLowFlows";
         this.chkLowFlows.CheckedChanged += new System.EventHandler(this.chkLowFlows_CheckedChanged);
         // 
         // lblInformation
         // 
         resources.ApplyResources(this.lblInformation, "lblInformation");
         this.lblInformation.Name = "lblInformation";
         // 
         // comboFCALUnits
         // 
         this.comboFCALUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         resources.ApplyResources(this.comboFCALUnits, "comboFCALUnits");
         this.comboFCALUnits.FormattingEnabled = true;
         this.comboFCALUnits.Items.AddRange(new object[] {
            resources.GetString("comboFCALUnits.Items"),
            resources.GetString("comboFCALUnits.Items1")});
         this.comboFCALUnits.Name = "comboFCALUnits";
         this.comboFCALUnits.SelectedIndexChanged += new System.EventHandler(this.comboFCALUnits_SelectedIndexChanged);
         // 
         // FlowMeter
         // 
         this.Controls.Add(this.comboFCALUnits);
         this.Controls.Add(this.lblInformation);
         this.Controls.Add(this.chkLowFlows);
         this.Controls.Add(this.labelFCALUnits);
         this.Controls.Add(this.label1);
         this.Controls.Add(this.labelFlowTotalIndex);
         this.Controls.Add(this.textFlowTotalIndex);
         this.Controls.Add(this.comboFCal);
         this.Controls.Add(this.labelFCal);
         this.Controls.Add(this.comboMeterType);
         this.Controls.Add(this.labelMeterType);
         resources.ApplyResources(this, "$this");
         this.Name = "FlowMeter";
         this.ResumeLayout(false);
         this.PerformLayout();

		}
		#endregion

        /// <summary>
        /// Replaces the helper that fills the combo boxes; call it before PopulateControl for the
        /// lists to use it.
        /// </summary>
        public void SetFormUtilities(FormUtilities a_objFormUtilities)
		{
			m_CSUtil = a_objFormUtilities;
		}
      
		public void PopulateControl(DalleRex.PrimeLogControl.FlowMeter a_FlowMeter, bool a_bolChannelB)
		{
			string strSensorType = "";
			
			// The description shown in comboMeterType comes from the sensor record, or from
			// FlowMeterName when no record matches the sensor number.
			DalleRex.PrimeLogControl.Sensors.sFlowMeter objFlowMeter = PLUtility.Instance.FlowMeterUsingSensorNumber(a_FlowMeter.SensorNumber);

			if(objFlowMeter != null)
				strSensorType = objFlowMeter.SensorDescription;				
			else
				strSensorType = PLUtility.Instance.FlowMeterName(a_FlowMeter.SensorNumber);

			m_flowMeter = a_FlowMeter;

            // A zero FCAL is shown and stored as 0.1, the same value comboFCal_Leave puts in place
            // of a typed zero.
            if(m_flowMeter.FCAL == 0)
                m_flowMeter.FCAL = .1F;
            //Module Begin CSSTP-5428
            PopulateFlowMeterBox(a_bolChannelB);
            PopulateFCalBox();
            // FindString gives -1 when the description is not listed, which leaves no meter
            // selected. A changed SelectedIndex runs MeterType_SelectedIndexChanged, which can
            // raise MeterChangeEventHandler during population.
            int intMeterIndex = comboMeterType.FindString(strSensorType);
            comboMeterType.SelectedIndex = intMeterIndex;
            //Module End CSSTP-5428

            chkLowFlows.Checked = m_flowMeter.LowFlows;

			// Matches only if the "F2" text equals a list entry. PopulateFCalBox uses two decimals
			// only for values from 10 to below 100, so 25 matches "25.00" but 5.5 ("5.50") does
			// not match "5.500".
			comboFCal.SelectedItem = m_flowMeter.FCAL.ToString("F2");

			// Outside that version the units box is never set, so its SelectedIndex stays -1 and
			// the FCAL text is not converted.
			if (ADSUtilities.IsADSVersion())
			{
				comboFCALUnits.Visible = comboFCALUnits.Enabled = true;
				
				// do not check, just set
                comboFCALUnits.SelectedIndex = m_flowMeter.SelectedFCALUnits;
                // Called directly because setting SelectedIndex to its current value raises no
                // SelectedIndexChanged, which would otherwise be the only call to UpdateFCALText.
                UpdateFCALText();
			}
		}
        public void UpdateFlowTotalIndexUnits(DataUnitsType a_FlowTotalUnits)
        {
            m_flowMeter.FlowTotalIndexUnits = a_FlowTotalUnits;
            // A changed label text runs label1_TextChanged, which redraws the total index in the
            // new units.
            label1.Text = m_flowMeter.FlowTotalIndexUnits.ShortDescription;
        }

      /// <summary>
      /// For channel B, a meter is listed only when IndexToMeterType is 1 and
      /// SocamMeineckeOPTOSensor rejects its description; otherwise every meter is listed. strTemp
      /// is sized for all meters, and meterCount is passed as the number of filled entries.
      /// </summary>
      private void PopulateFlowMeterBox(bool a_bolChannelB)
      {
          int i;
            int meterCount = 0;
          int nMax = PLUtility.Instance.FlowMeter.Length;
            string[] strTemp = new string[nMax];
            for (i = 0; i < nMax; i++)
            {
                if (!a_bolChannelB || PLUtility.Instance.IndexToMeterType(i) == 1)
                {
                    if (!a_bolChannelB || !PLUtility.Instance.SocamMeineckeOPTOSensor(PLUtility.Instance.FlowMeter[i].SensorDescription))
                    {
                        strTemp[meterCount++] = PLUtility.Instance.FlowMeter[i].SensorDescription;
                    }
                }
            }

            m_CSUtil.setComboItems(meterCount, strTemp, comboMeterType);
		}

        private void PopulateFCalBox()
        {
            int i;
            int nMax = PLUtility.Instance.LoggerMeterFCal.Length;
            string[] strTemp = new string[nMax];

            for (i = 0; i < nMax; i++)
            {
                // Decimals depend on size: 2.5 gives "2.500", 25 gives "25.00" and 250 gives
                // "250.0".
                int decimalPlaces = 1;
                if (PLUtility.Instance.LoggerMeterFCal[i] < 10)
                    decimalPlaces = 3;
                else if (PLUtility.Instance.LoggerMeterFCal[i] < 100)
                    decimalPlaces = 2;

                strTemp[i] = PLUtility.Instance.LoggerMeterFCal[i].ToString("F" + decimalPlaces);
            }
            // After the loop, i equals nMax, so all entries are passed.
            m_CSUtil.setComboItems(i, strTemp, comboFCal);
        }

      private void MeterType_SelectedIndexChanged(object sender, System.EventArgs e)
      {
         string sEntry = comboMeterType.Text;
         int oldSensorNumber = m_flowMeter.SensorNumber;
         float newFCAL = 0;
         // A new sensor loads its DefaultFCAL, or 0 if no record is found; an unchanged sensor
         // keeps its FCAL. The value goes only into the box text; comboFCal_Update stores it when
         // the box validates. Setting that text runs comboFCal_TextChanged, which can toggle
         // chkLowFlows and raise LowFlowEventHandler.
         m_flowMeter.SensorNumber = PLUtility.Instance.FlowMeterNameToSensorNumber(sEntry);

         if (oldSensorNumber != m_flowMeter.SensorNumber)
         {
             DalleRex.PrimeLogControl.Sensors.sFlowMeter objFlowMeter = PLUtility.Instance.FlowMeterUsingSensorNumber(m_flowMeter.SensorNumber);
                if( objFlowMeter != null)
                    newFCAL = objFlowMeter.DefaultFCAL;
            }
         else
         {
             newFCAL = m_flowMeter.FCAL;
         }

         comboFCal.Text = (comboFCALUnits.SelectedIndex == 1
             ? DataUnitsType.ConvertUnits(newFCAL, DataUnitsEnum.Pulses, DataUnitsEnum.Pitot_PSI_ft)
             : newFCAL).ToString("F2");

		  // The total index is held in pulses and shown in its own units, rounded to a whole
		  // number.
		  double actualTotalValue = m_flowMeter.FlowTotalIndex;
		  label1.Text = m_flowMeter.FlowTotalIndexUnits.ShortDescription;
		  actualTotalValue = DataUnitsType.ConvertUnits(actualTotalValue, DataUnitsEnum.Pulses, m_flowMeter.FlowTotalIndexUnits);
		  textFlowTotalIndex.Text = actualTotalValue.ToString("F0");

        if (m_bolFromEvent == false)  //Always called when loading a template.  If this was called by MeterDataForm we want to prevent a second call to it.
        {
            // Set before raising the event so that if a subscriber changes comboMeterType, the
            // nested call does not raise it again. The flag is cleared on both paths.
            m_bolFromEvent = true;
            if (this.MeterChangeEventHandler != null)
                this.MeterChangeEventHandler(this, new MeterChangeEventArgs(m_flowMeter));
        }
        m_bolFromEvent = false;
      }
      /// <summary>
      /// Runs on Validating and never cancels it. Text that does not parse leaves FCAL unchanged,
      /// and a value typed in pitot units is converted back to pulses before it is stored.
      /// </summary>
      private void comboFCal_Update(object sender, CancelEventArgs e)
      {
        double val;
        if (!double.TryParse(comboFCal.Text, out val))
            return;
        // cal conversion check must be here. Save function and manuals both are not appropriate.
        if (comboFCALUnits.SelectedIndex.Equals(1))
        {
            val = DataUnitsType.ConvertUnits(val, DataUnitsEnum.Pitot_PSI_ft, DataUnitsEnum.Pulses);
        }
        m_flowMeter.FCAL = System.Convert.ToSingle(val);
      }
      private void keyComboFPValidate(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Setting Handled to true drops the key press.
			e.Handled = DalleRex.CommonLib.PWKeyPress.Validate((System.Windows.Forms.ComboBox)sender, e.KeyChar);
		}
		/// <summary>
		/// Wired to Validated, not TextChanged. The typed value is converted from the display units
		/// to pulses and rounded to whole pulses; text that does not parse leaves the stored index
		/// unchanged.
		/// </summary>
		private void textFlowTotalIndex_TextChanged(object sender, System.EventArgs e)
		{
			double tempTotalValue;
			if (!double.TryParse(textFlowTotalIndex.Text, out tempTotalValue))
				return;
			m_flowMeter.FlowTotalIndex = Math.Round(DataUnitsType.ConvertUnits(tempTotalValue, m_flowMeter.FlowTotalIndexUnits, DataUnitsEnum.Pulses));
		}
		private void keyTextFPValidate(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.Handled = DalleRex.CommonLib.PWKeyPress.Validate((System.Windows.Forms.TextBox)sender, e.KeyChar);
		}
      
		private void chkLowFlows_CheckedChanged(object sender, System.EventArgs e)
		{
			// Also runs when comboFCal_TextChanged changes Checked, so the event follows FCAL
			// edits as well as clicks.
			m_flowMeter.LowFlows = chkLowFlows.Checked;

            if (this.LowFlowEventHandler != null)
                this.LowFlowEventHandler(this, new LowFlowEventArgs(m_flowMeter.LowFlows));
		}

      private void keyTextIntValidate(object sender, KeyPressEventArgs e)
      {
         e.Handled = DalleRex.CommonLib.PWKeyPress.Validate(((System.Windows.Forms.TextBox)sender).Text, e.KeyChar, false);
      }

      private void comboFCal_SelectedIndexChanged(object sender, EventArgs e)
      {
      }

      private void comboFCal_Leave(object sender, EventArgs e)
      {
         // Only typed text that is not a list item is checked, and a typed zero becomes 0.1. Leave
         // comes before Validating, so comboFCal_Update stores the replacement.
         if (comboFCal.SelectedItem == null)
         {
            double number;
            bool isNumber = double.TryParse(comboFCal.Text, out number);
            if ((isNumber == true) && (number == 0))
            {
               comboFCal.Text = "0.1";
            }
         }
      }

      private void comboFCal_TextChanged(object sender, EventArgs e)
      {
          double number;
          if (double.TryParse(comboFCal.Text, out number))
          {
              // Low flows are checked when FCAL is at least 100 pulses; in pitot units the typed
              // value is compared with 100 pulses converted. With no unit selected (-1), the
              // checkbox is left alone.
              switch (comboFCALUnits.SelectedIndex)
              {
                  default:
                      break;
                  case 0: // pulses/L
                      this.chkLowFlows.Checked = number >= 100;
                      break;
                  case 1: // pitot
                      this.chkLowFlows.Checked = number >= DataUnitsType.ConvertUnits(100,
                          DataUnitsEnum.Pulses,
                          DataUnitsEnum.Pitot_PSI_ft);
                      break;
              }
          }
      }

      private void comboFCALUnits_SelectedIndexChanged(object sender, EventArgs e)
      {
          UpdateFCALText();
      }

      private void UpdateFCALText()
      {
          // The unit index is stored in the meter even when it is -1, in which case the text is
          // not rewritten.
          m_flowMeter.SelectedFCALUnits = comboFCALUnits.SelectedIndex;
          switch (comboFCALUnits.SelectedIndex)
          {
              default:
                  break;
              case 0: // pulses/L
                  comboFCal.Text = m_flowMeter.FCAL.ToString("F2");
                  break;
              case 1: // pitot
                  
                     comboFCal.Text = DataUnitsType.ConvertUnits(
                          m_flowMeter.FCAL,
                          DataUnitsEnum.Pulses,
                          DataUnitsEnum.Pitot_PSI_ft).ToString("F2");
                  break;
          }
      }

      private void label1_TextChanged(object sender, EventArgs e)
      {
          // Recomputed from the stored pulses each time the unit label changes, so the box always
          // shows the current units.
          textFlowTotalIndex.Text = Math.Round(DataUnitsType.ConvertUnits(
              m_flowMeter.FlowTotalIndex, 
              DataUnitsEnum.Pulses,
              m_flowMeter.FlowTotalIndexUnits)).ToString("F0");
      }

      
   }

   /// <summary>
   /// Summary description for MeterChangeEventArgs.
   /// </summary>
   public class MeterChangeEventArgs : System.EventArgs
   {
      private DalleRex.PrimeLogControl.FlowMeter m_objMeter;

      /// <summary>
      /// Carries the edited meter object to MeterChangeEventHandler subscribers.
      /// </summary>
      public MeterChangeEventArgs(DalleRex.PrimeLogControl.FlowMeter meter)
      {
         m_objMeter = meter;
      }

      public DalleRex.PrimeLogControl.FlowMeter Meter
      {
         get
         {
            return m_objMeter;
         }
      }
   }
   public class LowFlowEventArgs : System.EventArgs
   {
       private bool m_blnLowFlow;
       /// <summary>
       /// Carries the LowFlows value just stored in the meter.
       /// </summary>
       public LowFlowEventArgs(bool a_blnLowFlow)
      {
          m_blnLowFlow = a_blnLowFlow;
      }

      public bool LowFlow
      {
         get
         {
             return m_blnLowFlow;
         }
      }
   }
}
