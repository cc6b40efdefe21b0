/*
 * Edits a WmrProperties object through two child controls: a serial comms setup control for the
 * port and an alarm text control for three alarm messages. The constructor stores the objects,
 * builds both children and then clears m_blnInitialising. Every change handler checks that flag
 * and, once it is clear, copies one value from its control back into the stored WmrProperties. The
 * object is edited in place, so there is no separate save step.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Valmebex.SerialComms;
using DalleRex.CommonLib;


namespace Valmebex.Logger.XiLog.Wmr.UI
{
	/// <summary>
	/// Summary description for WmrPropertiesControl.
	/// </summary>
	public class WmrPropertiesControl : System.Windows.Forms.UserControl
	{
		#region Variables

		private System.ComponentModel.Container components = null;
		private WmrProperties m_objWmrProperties;
		private SMSProperties m_objSMSProperties;
		private AlarmTextControl alarmTextControl1;
		private System.Windows.Forms.GroupBox grbAlarmText;
		/// <summary>
		/// True only while the constructor runs, so change events raised while the children are
		/// being filled are not written back into the properties.
		/// </summary>
		private bool m_blnInitialising;
		private CommsSetupControl m_SerialPortSettingsCtrl;
		private bool m_blnDetectPorts = true;

		#endregion

		#region Init

		public WmrPropertiesControl(ref SMSProperties a_objSMSProperties, WmrProperties a_objWmrProperties, SerialPortSettings a_objSerialPortSettings)
		{
			m_blnInitialising = true;
			// InitializeComponent must come before AddAlarmTexts because it creates
			// alarmTextControl1, and m_objWmrProperties must be set before either Add call reads
			// from it.
			InitializeComponent();
			m_objWmrProperties = a_objWmrProperties;
			m_objSMSProperties = a_objSMSProperties;
			AddComms(a_objSerialPortSettings);
			AddAlarmTexts();
			m_blnInitialising = false;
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

		#endregion

		#region Comms

		private void AddComms(SerialPortSettings a_objSerialPortSettings)
		{
			// The comms control is added straight to this control's Controls, not to the alarm
			// group box, so its placement comes from its own layout settings.
			m_SerialPortSettingsCtrl = new CommsSetupControl(a_objSerialPortSettings, ControlFlags.None, ControlFlags.None);
			m_SerialPortSettingsCtrl.Name = "commsSetupControl";
			m_SerialPortSettingsCtrl.OnSettingsChanged += new CommsSetupControl.SettingsChanged(m_SerialPortSettingsCtrl_OnSettingsChanged);
			this.Controls.Add(m_SerialPortSettingsCtrl);
		}

		private void m_SerialPortSettingsCtrl_OnSettingsChanged()
		{
			// Only the port is copied back; other settings the comms control changes are not
			// stored in WmrProperties.
			if(!m_blnInitialising)
			{
				m_objWmrProperties.Commport = m_SerialPortSettingsCtrl.Port;
			}
		}

		#endregion

		#region Alarm Texts

		/// <summary>
		/// The three texts are copied into the control before the handlers are attached, so these
		/// assignments cannot trigger a write-back.
		/// </summary>
		private void AddAlarmTexts()
		{
			alarmTextControl1.CableCutAlarmText = m_objWmrProperties.CableCutAlarmText;
			alarmTextControl1.DoorAlarmText = m_objWmrProperties.DoorAlarmText;
			alarmTextControl1.CommisionModeAlarmText = m_objWmrProperties.CommisionModeAlarmText;
			alarmTextControl1.OnCableCutAlarmTextChanged += new AlarmTextControl.SettingsChanged(alarmTextControl1_OnCableCutAlarmTextChanged);
			alarmTextControl1.OnDoorAlarmTextChanged += new AlarmTextControl.SettingsChanged(alarmTextControl1_OnDoorAlarmTextChanged);
			alarmTextControl1.OnCommisModeAlarmTextChanged += new AlarmTextControl.SettingsChanged(alarmTextControl1_OnCommisModeAlarmTextChanged);
		}

		private void alarmTextControl1_OnCableCutAlarmTextChanged()
		{
			if(!m_blnInitialising)
			{
				m_objWmrProperties.CableCutAlarmText = alarmTextControl1.CableCutAlarmText;
			}
		}

		private void alarmTextControl1_OnDoorAlarmTextChanged()
		{
			if(!m_blnInitialising)
			{
				m_objWmrProperties.DoorAlarmText = alarmTextControl1.DoorAlarmText;
			}
		}

		private void alarmTextControl1_OnCommisModeAlarmTextChanged()
		{
			if(!m_blnInitialising)
			{
				m_objWmrProperties.CommisionModeAlarmText = alarmTextControl1.CommisionModeAlarmText;
			}
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WmrPropertiesControl));
            this.grbAlarmText = new System.Windows.Forms.GroupBox();
            this.alarmTextControl1 = new AlarmTextControl();
            this.grbAlarmText.SuspendLayout();
            this.SuspendLayout();
            // 
            // grbAlarmText
            // 
            this.grbAlarmText.Controls.Add(this.alarmTextControl1);
            resources.ApplyResources(this.grbAlarmText, "grbAlarmText");
            this.grbAlarmText.Name = "grbAlarmText";
            this.grbAlarmText.TabStop = false;
            // 
            // alarmTextControl1
            // 
            resources.ApplyResources(this.alarmTextControl1, "alarmTextControl1");
            this.alarmTextControl1.Name = "alarmTextControl1";
            // 
            // WmrPropertiesControl
            // 
            this.Controls.Add(this.grbAlarmText);
            this.Name = "WmrPropertiesControl";
            resources.ApplyResources(this, "$this");
            this.grbAlarmText.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
