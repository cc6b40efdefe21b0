/*
 * Hosts a serial port setup control built from the given port settings, and copies its selected
 * port into the probe's UserProperties whenever its settings change. A flag set during
 * construction makes the change handler ignore any notifications raised while the child control is
 * being created and added. GetPort reads the port back from UserProperties rather than from the
 * setup control.
 */
namespace Valmebex.Logger.PrimeMag.UI
{
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Valmebex.Logger.PrimeProbe2;


	public class PropertiesCtrl : System.Windows.Forms.UserControl
	{
        #region Class variables
	    Valmebex.SerialComms.CommsSetupControl m_SerialPortSettingsCtrl;
	    UserProperties m_ProbeProperties;
        /// <summary>
        /// True only while the constructor runs; it stops the settings handler from writing to the
        /// properties during setup.
        /// </summary>
        bool m_blnInitialising;
  
		private System.ComponentModel.Container components;
        #endregion

        #region Constructor & Destructor
        public PropertiesCtrl(UserProperties a_ProbeProperties, Valmebex.SerialComms.SerialPortSettings a_objSerialPortSettings)
        {
            m_blnInitialising = true;

			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            m_ProbeProperties = a_ProbeProperties;
            // The properties must be assigned before AddComms, because the change handler writes
            // to them once the flag is cleared.
            this.AddComms(a_objSerialPortSettings);

            m_blnInitialising = false;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
        #endregion

        #region Setup
        private void AddComms(Valmebex.SerialComms.SerialPortSettings a_objSerialPortSettings)
        {
            m_SerialPortSettingsCtrl = new Valmebex.SerialComms.CommsSetupControl(a_objSerialPortSettings,
                Valmebex.SerialComms.ControlFlags.None, Valmebex.SerialComms.ControlFlags.None);
            
            ((System.Windows.Forms.Control) m_SerialPortSettingsCtrl).Name = "Com Port Setup";
            // Once construction has finished, each settings change in the child control updates
            // Comport through this handler.
            m_SerialPortSettingsCtrl.OnSettingsChanged +=new Valmebex.SerialComms.CommsSetupControl.SettingsChanged(m_SerialPortSettingsCtrl_OnSettingsChanged);
            
            this.Controls.Add(m_SerialPortSettingsCtrl);
        }
		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PropertiesCtrl));
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "PropertiesCtrl";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
        }
		#endregion
        #region Events
        private void m_SerialPortSettingsCtrl_OnSettingsChanged()
        {
            // Changes raised during construction are dropped, so Comport keeps the value it had on
            // entry.
            if (!m_blnInitialising)
            {
                this.m_ProbeProperties.Comport = this.m_SerialPortSettingsCtrl.Port; 
            }
        }
		#endregion
        #region Public methods
        public byte GetPort()
        {
            // Returns the last port the handler stored, or the original Comport if no change has
            // occurred since construction.
            return this.m_ProbeProperties.Comport;
        }
		#endregion
	}
}
