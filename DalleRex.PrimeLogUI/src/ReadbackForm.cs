using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Resources;
using System.Reflection;
using System.Globalization;

using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using DalleRex.PrimeLogControl;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogUI.Config;
using Valmebex.SerialComms;
using Valmebex.ModemComms;
using Valmebex.Utilities;

namespace DalleRex.PrimeLogUI
{
	public class ReadbackForm : Form, IPlugInForm
	{
		private const int intHalfWindowHeight = 230;										// allows for logo space and text box
		private const int intFullWindowHeight = 425;

		private SerialPortSettings		m_objSerialPortSettings;							// Serial port settings
		private ModemPortSettings		m_objModemPortSettings;								// Modem port settings

		IContainer 						components;
		internal IPlugBI 				m_objThis;											// Plugin class
		private Button 					buttonReadback;

		private RadioButton 			radioReadBetween;
		private RadioButton 			radioReadSince;
		private RadioButton 			radioReadAll;
		private TextBox 				SiteName;
		private Label 					SiteNameLabel;
		private Label 					SerNoLabel;
		private TextBox 				SerialNumber;
		internal IHostBI 				m_objHost;											// Host information

		private DateTimePicker			dtpStart;											// Start of date range
		private DateTimePicker			dtpEnd;												// End of date range
		private Label 					lblAnd;												// 'and'

		private Label 					labelAnalogue2;
		private Label 					labelAnalogue1;
		private TextBox 				textAnalogue2;
		private TextBox 				textAnalogue1;
		private CheckBox 				checkCurrentValues;
		private Label 					labelDig2aTotal;
		private Label 					labelDigital2a;
		private Label 					labelDig1aTotal;
		private Label 					labelDigital1a;
		private Label 					labelDig2bTotal;
		private Label 					labelDigital2b;
		private Label 					labelDig1bTotal;
		private Label 					labelDigital1b;
		private TextBox 				textDig2bTotal;
		private TextBox 				textDigital2b;
		private TextBox 				textDig1bTotal;
		private TextBox 				textDigital1b;
		private TextBox 				textDig2aTotal;
		private TextBox 				textDigital2a;
		private TextBox 				textDig1aTotal;
		private TextBox 				textDigital1a;
		private System.Windows.Forms.Timer 					timer1;
		private Label 					labelAnalogue1Units;
		private Label 					labelAnalogue2Units;
		private Label 					labelDig1aUnits;
		private Label 					labelDig1aTotalUnits;
		private Label 					labelDig1bTotalUnits;
		private Label 					labelDig1bUnits;
		private Label 					labelDig2aTotalUnits;
		private Label 					labelDig2aUnits;
		private Label 					labelDig2bTotalUnits;
		private Label 					labelDig2bUnits;
		private enCommsSettings			m_enCommsSettings;									// RS232 or Modem Comms
		private DataBase 				m_objDataBase;										// Database object
		private TextBox txtPhoneNumber;
		private Label lblPhoneNumber;
		bool							m_blnCurrentValuesTest;								// current values dialog
		private TextBox textAnalogue3;
		private Label labelAnalogue3Units;
		private TextBox textAnalogue4;
		private Label lblFlow1;
		private Label lblFlow2;
		private Label labelAnalogue4Units;
		private DalleRex.PrimeLogControl.Logger primeLog;								// the logger object
		private ProgressForm 			m_ProgressFrm;					// Progress dialog

		private bool m_SaveRemote = false;
		private IPlugBI m_objSourcePlugIn;

		/// <summary>
		/// Setting the phone number updates both the logger and the read-only box.
		/// </summary>
		public string PhoneNumber {
			get{ return primeLog.ThisPhoneNumber;}
			set{ primeLog.ThisPhoneNumber = value; txtPhoneNumber.Text = value; }
		}

		public string NameOfSite {
			get{ return primeLog.SiteName; }
			set{ primeLog.SiteName = value; SiteName.Text = value; }
		}

        /// <summary>
        /// The instance behind this can change after every readback, so callers should not keep it.
        /// </summary>
        public DalleRex.PrimeLogControl.Logger PrimeLog
        {
            get { return primeLog; }
        }

		// Constructor
		public ReadbackForm( IPlugBI objSourcePlugIn, ref SerialPortSettings a_objSerialPortSettings, 
						ref ModemPortSettings a_objModemPortSettings, enCommsSettings a_enCommsSettings)
		{
			// The remote save flag is read only when a remote database is in use. Otherwise saving
			// stays local.
			if (CLPrimeLog.UsingRemoteDatabase())
			{
				m_SaveRemote = LoggerConfig.SaveRemote();
			}

			// This must run before InitializeComponent, whose ApplyResources calls pick localised
			// text and layout from this culture.
			System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
			m_objSourcePlugIn = objSourcePlugIn;
			// This database is used for DataRead rows. Initialise may replace it later.
			m_objDataBase = (DataBase) objSourcePlugIn.Host.GetAppInfo().Database;

			InitializeComponent();
			// The form starts collapsed to the readback button row. The live value fields below
			// are reached only through the current values checkbox.
			this.SetClientSizeCore(this.ClientSize.Width, buttonReadback.Bottom + 10);

			m_objSerialPortSettings = a_objSerialPortSettings;
			m_enCommsSettings = a_enCommsSettings;
			m_objModemPortSettings = a_objModemPortSettings;
			
			// CreateLogger reads the port settings and comms mode from the fields, not from its
			// arguments, so the three assignments above must come first.
			primeLog = CreateLogger(m_objSerialPortSettings, m_objModemPortSettings, m_enCommsSettings);           //our logger object
			
			PopulateControl();
			SetUpProgramStructure();
		}

		//------------------------------------------------------------------------------------
		// Function to create a logger
		//------------------------------------------------------------------------------------
		private DalleRex.PrimeLogControl.Logger CreateLogger( SerialPortSettings a_objSerialPortSettings, 
						ModemPortSettings a_objModemPortSettings, enCommsSettings a_enCommsSettings)
		{
			DalleRex.PrimeLogControl.Logger log = null;			// Our logger object;

			log = new DalleRex.PrimeLogControl.Logger(m_enCommsSettings, m_objSerialPortSettings, m_objModemPortSettings);
			// Each logging function the logger reads is added straight to the local database.
			log.DataRead += new DalleRex.PrimeLogControl.Logger.LoggingFunctionReadHandler(primeLog_DataRead);	
			log.ProgressBarUpdate += new DalleRex.PrimeLogControl.Logger.ProgressBarUpdateEventHandler(HandleProgress);
			return log;
		}

       /// <summary>
        /// Initialises the plug-in.
        /// </summary>
        public void Initialise(IPlugBI a_objThis, IHostBI a_objHost, DataBase a_objDataBase)
		{

			m_objThis = a_objThis;
			m_objHost = a_objHost;
			m_objDataBase = a_objDataBase;
		}

		//------------------------------------------------------------------------------------
		// Dispose function
		//------------------------------------------------------------------------------------
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
    void IPlugInForm.ApplyProperties(object sender, DalleRex.PlugIn.PlugInPropertiesEventArgs e)
    {

    }

    DalleRex.PlugIn.IPlugBI IPlugInForm.SourcePlugIn
    {
      get { return m_objSourcePlugIn; }
    }

    bool IPlugInForm.CloseAfterCreate
    {
      get { return false; }
    }

    PWStatusBarPanel[] IPlugInForm.StatusBarPanels
    {
      get { return null; }
    }

    PWToolBar[] IPlugInForm.ToolBars
    {
      get { return null; }
    }

    PWTabPage[] IPlugInForm.PropertyPages
    {
      get { return null; }
    }

    #region Windows Form Designer generated code
		//------------------------------------------------------------------------------------
		// Initialise the Readback form controls
		//------------------------------------------------------------------------------------
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReadbackForm));
			this.buttonReadback = new System.Windows.Forms.Button();
			this.radioReadBetween = new System.Windows.Forms.RadioButton();
			this.radioReadSince = new System.Windows.Forms.RadioButton();
			this.radioReadAll = new System.Windows.Forms.RadioButton();
			this.SiteName = new System.Windows.Forms.TextBox();
			this.SiteNameLabel = new System.Windows.Forms.Label();
			this.SerNoLabel = new System.Windows.Forms.Label();
			this.SerialNumber = new System.Windows.Forms.TextBox();
			this.dtpStart = new System.Windows.Forms.DateTimePicker();
			this.dtpEnd = new System.Windows.Forms.DateTimePicker();
			this.lblAnd = new System.Windows.Forms.Label();
			this.labelDig2aTotal = new System.Windows.Forms.Label();
			this.labelDigital2a = new System.Windows.Forms.Label();
			this.labelAnalogue2 = new System.Windows.Forms.Label();
			this.labelDig1aTotal = new System.Windows.Forms.Label();
			this.labelDigital1a = new System.Windows.Forms.Label();
			this.labelAnalogue1 = new System.Windows.Forms.Label();
			this.textDig2aTotal = new System.Windows.Forms.TextBox();
			this.textDigital2a = new System.Windows.Forms.TextBox();
			this.textAnalogue2 = new System.Windows.Forms.TextBox();
			this.textDig1aTotal = new System.Windows.Forms.TextBox();
			this.textDigital1a = new System.Windows.Forms.TextBox();
			this.textAnalogue1 = new System.Windows.Forms.TextBox();
			this.checkCurrentValues = new System.Windows.Forms.CheckBox();
			this.labelDig2bTotal = new System.Windows.Forms.Label();
			this.labelDigital2b = new System.Windows.Forms.Label();
			this.labelDig1bTotal = new System.Windows.Forms.Label();
			this.labelDigital1b = new System.Windows.Forms.Label();
			this.textDig2bTotal = new System.Windows.Forms.TextBox();
			this.textDigital2b = new System.Windows.Forms.TextBox();
			this.textDig1bTotal = new System.Windows.Forms.TextBox();
			this.textDigital1b = new System.Windows.Forms.TextBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.labelAnalogue1Units = new System.Windows.Forms.Label();
			this.labelAnalogue2Units = new System.Windows.Forms.Label();
			this.labelDig1aUnits = new System.Windows.Forms.Label();
			this.labelDig1aTotalUnits = new System.Windows.Forms.Label();
			this.labelDig1bTotalUnits = new System.Windows.Forms.Label();
			this.labelDig1bUnits = new System.Windows.Forms.Label();
			this.labelDig2aTotalUnits = new System.Windows.Forms.Label();
			this.labelDig2aUnits = new System.Windows.Forms.Label();
			this.labelDig2bTotalUnits = new System.Windows.Forms.Label();
			this.labelDig2bUnits = new System.Windows.Forms.Label();
			this.lblPhoneNumber = new System.Windows.Forms.Label();
			this.txtPhoneNumber = new System.Windows.Forms.TextBox();
			this.textAnalogue3 = new System.Windows.Forms.TextBox();
			this.labelAnalogue3Units = new System.Windows.Forms.Label();
			this.textAnalogue4 = new System.Windows.Forms.TextBox();
			this.lblFlow1 = new System.Windows.Forms.Label();
			this.lblFlow2 = new System.Windows.Forms.Label();
			this.labelAnalogue4Units = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonReadback
			// 
			resources.ApplyResources(this.buttonReadback, "buttonReadback");
			this.buttonReadback.Name = "buttonReadback";
			this.buttonReadback.Click += new System.EventHandler(this.buttonReadback_Click);
			// 
			// radioReadBetween
			// 
			resources.ApplyResources(this.radioReadBetween, "radioReadBetween");
			this.radioReadBetween.Name = "radioReadBetween";
			this.radioReadBetween.CheckedChanged += new System.EventHandler(this.radioReadBetween_CheckedChanged);
			// 
			// radioReadSince
			// 
			resources.ApplyResources(this.radioReadSince, "radioReadSince");
			this.radioReadSince.Name = "radioReadSince";
			this.radioReadSince.CheckedChanged += new System.EventHandler(this.radioReadSince_CheckedChanged);
			// 
			// radioReadAll
			// 
			resources.ApplyResources(this.radioReadAll, "radioReadAll");
			this.radioReadAll.Name = "radioReadAll";
			this.radioReadAll.CheckedChanged += new System.EventHandler(this.radioReadAll_CheckedChanged);
			// 
			// SiteName
			// 
			resources.ApplyResources(this.SiteName, "SiteName");
			this.SiteName.Name = "SiteName";
			this.SiteName.ReadOnly = true;
			// 
			// SiteNameLabel
			// 
			resources.ApplyResources(this.SiteNameLabel, "SiteNameLabel");
			this.SiteNameLabel.Name = "SiteNameLabel";
			// 
			// SerNoLabel
			// 
			resources.ApplyResources(this.SerNoLabel, "SerNoLabel");
			this.SerNoLabel.Name = "SerNoLabel";
			// 
			// SerialNumber
			// 
			resources.ApplyResources(this.SerialNumber, "SerialNumber");
			this.SerialNumber.Name = "SerialNumber";
			this.SerialNumber.ReadOnly = true;
			// 
			// dtpStart
			// 
			resources.ApplyResources(this.dtpStart, "dtpStart");
			this.dtpStart.Format = DateTimePickerFormat.Custom;
			this.dtpStart.Name = "dtpStart";
			// 
			// dtpEnd
			// 
			resources.ApplyResources(this.dtpEnd, "dtpEnd");
			this.dtpEnd.Format = DateTimePickerFormat.Custom;
			this.dtpEnd.Name = "dtpEnd";
			// 
			// lblAnd
			// 
			resources.ApplyResources(this.lblAnd, "lblAnd");
			this.lblAnd.Name = "lblAnd";
			// 
			// labelDig2aTotal
			// 
			resources.ApplyResources(this.labelDig2aTotal, "labelDig2aTotal");
			this.labelDig2aTotal.Name = "labelDig2aTotal";
			// 
			// labelDigital2a
			// 
			resources.ApplyResources(this.labelDigital2a, "labelDigital2a");
			this.labelDigital2a.Name = "labelDigital2a";
			// 
			// labelAnalogue2
			// 
			resources.ApplyResources(this.labelAnalogue2, "labelAnalogue2");
			this.labelAnalogue2.Name = "labelAnalogue2";
			// 
			// labelDig1aTotal
			// 
			resources.ApplyResources(this.labelDig1aTotal, "labelDig1aTotal");
			this.labelDig1aTotal.Name = "labelDig1aTotal";
			// 
			// labelDigital1a
			// 
			resources.ApplyResources(this.labelDigital1a, "labelDigital1a");
			this.labelDigital1a.Name = "labelDigital1a";
			// 
			// labelAnalogue1
			// 
			resources.ApplyResources(this.labelAnalogue1, "labelAnalogue1");
			this.labelAnalogue1.Name = "labelAnalogue1";
			// 
			// textDig2aTotal
			// 
			resources.ApplyResources(this.textDig2aTotal, "textDig2aTotal");
			this.textDig2aTotal.Name = "textDig2aTotal";
			this.textDig2aTotal.ReadOnly = true;
			// 
			// textDigital2a
			// 
			resources.ApplyResources(this.textDigital2a, "textDigital2a");
			this.textDigital2a.Name = "textDigital2a";
			this.textDigital2a.ReadOnly = true;
			// 
			// textAnalogue2
			// 
			resources.ApplyResources(this.textAnalogue2, "textAnalogue2");
			this.textAnalogue2.Name = "textAnalogue2";
			this.textAnalogue2.ReadOnly = true;
			// 
			// textDig1aTotal
			// 
			resources.ApplyResources(this.textDig1aTotal, "textDig1aTotal");
			this.textDig1aTotal.Name = "textDig1aTotal";
			this.textDig1aTotal.ReadOnly = true;
			// 
			// textDigital1a
			// 
			resources.ApplyResources(this.textDigital1a, "textDigital1a");
			this.textDigital1a.Name = "textDigital1a";
			this.textDigital1a.ReadOnly = true;
			// 
			// textAnalogue1
			// 
			resources.ApplyResources(this.textAnalogue1, "textAnalogue1");
			this.textAnalogue1.Name = "textAnalogue1";
			this.textAnalogue1.ReadOnly = true;
			// 
			// checkCurrentValues
			// 
			resources.ApplyResources(this.checkCurrentValues, "checkCurrentValues");
			this.checkCurrentValues.Name = "checkCurrentValues";
			this.checkCurrentValues.CheckedChanged += new System.EventHandler(this.checkCurrentValues_Click);
			// 
			// labelDig2bTotal
			// 
			resources.ApplyResources(this.labelDig2bTotal, "labelDig2bTotal");
			this.labelDig2bTotal.Name = "labelDig2bTotal";
			// 
			// labelDigital2b
			// 
			resources.ApplyResources(this.labelDigital2b, "labelDigital2b");
			this.labelDigital2b.Name = "labelDigital2b";
			// 
			// labelDig1bTotal
			// 
			resources.ApplyResources(this.labelDig1bTotal, "labelDig1bTotal");
			this.labelDig1bTotal.Name = "labelDig1bTotal";
			// 
			// labelDigital1b
			// 
			resources.ApplyResources(this.labelDigital1b, "labelDigital1b");
			this.labelDigital1b.Name = "labelDigital1b";
			// 
			// textDig2bTotal
			// 
			resources.ApplyResources(this.textDig2bTotal, "textDig2bTotal");
			this.textDig2bTotal.Name = "textDig2bTotal";
			this.textDig2bTotal.ReadOnly = true;
			// 
			// textDigital2b
			// 
			resources.ApplyResources(this.textDigital2b, "textDigital2b");
			this.textDigital2b.Name = "textDigital2b";
			this.textDigital2b.ReadOnly = true;
			// 
			// textDig1bTotal
			// 
			resources.ApplyResources(this.textDig1bTotal, "textDig1bTotal");
			this.textDig1bTotal.Name = "textDig1bTotal";
			this.textDig1bTotal.ReadOnly = true;
			// 
			// textDigital1b
			// 
			resources.ApplyResources(this.textDigital1b, "textDigital1b");
			this.textDigital1b.Name = "textDigital1b";
			this.textDigital1b.ReadOnly = true;
			// 
			// timer1
			// 
			this.timer1.Interval = 5000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// labelAnalogue1Units
			// 
			resources.ApplyResources(this.labelAnalogue1Units, "labelAnalogue1Units");
			this.labelAnalogue1Units.Name = "labelAnalogue1Units";
			// 
			// labelAnalogue2Units
			// 
			resources.ApplyResources(this.labelAnalogue2Units, "labelAnalogue2Units");
			this.labelAnalogue2Units.Name = "labelAnalogue2Units";
			// 
			// labelDig1aUnits
			// 
			resources.ApplyResources(this.labelDig1aUnits, "labelDig1aUnits");
			this.labelDig1aUnits.Name = "labelDig1aUnits";
			// 
			// labelDig1aTotalUnits
			// 
			resources.ApplyResources(this.labelDig1aTotalUnits, "labelDig1aTotalUnits");
			this.labelDig1aTotalUnits.Name = "labelDig1aTotalUnits";
			// 
			// labelDig1bTotalUnits
			// 
			resources.ApplyResources(this.labelDig1bTotalUnits, "labelDig1bTotalUnits");
			this.labelDig1bTotalUnits.Name = "labelDig1bTotalUnits";
			// 
			// labelDig1bUnits
			// 
			resources.ApplyResources(this.labelDig1bUnits, "labelDig1bUnits");
			this.labelDig1bUnits.Name = "labelDig1bUnits";
			// 
			// labelDig2aTotalUnits
			// 
			resources.ApplyResources(this.labelDig2aTotalUnits, "labelDig2aTotalUnits");
			this.labelDig2aTotalUnits.Name = "labelDig2aTotalUnits";
			// 
			// labelDig2aUnits
			// 
			resources.ApplyResources(this.labelDig2aUnits, "labelDig2aUnits");
			this.labelDig2aUnits.Name = "labelDig2aUnits";
			// 
			// labelDig2bTotalUnits
			// 
			resources.ApplyResources(this.labelDig2bTotalUnits, "labelDig2bTotalUnits");
			this.labelDig2bTotalUnits.Name = "labelDig2bTotalUnits";
			// 
			// labelDig2bUnits
			// 
			resources.ApplyResources(this.labelDig2bUnits, "labelDig2bUnits");
			this.labelDig2bUnits.Name = "labelDig2bUnits";
			// 
			// lblPhoneNumber
			// 
			resources.ApplyResources(this.lblPhoneNumber, "lblPhoneNumber");
			this.lblPhoneNumber.Name = "lblPhoneNumber";
			// 
			// txtPhoneNumber
			// 
			resources.ApplyResources(this.txtPhoneNumber, "txtPhoneNumber");
			this.txtPhoneNumber.Name = "txtPhoneNumber";
			this.txtPhoneNumber.ReadOnly = true;
			// 
			// textAnalogue3
			// 
			resources.ApplyResources(this.textAnalogue3, "textAnalogue3");
			this.textAnalogue3.Name = "textAnalogue3";
			this.textAnalogue3.ReadOnly = true;
			// 
			// labelAnalogue3Units
			// 
			resources.ApplyResources(this.labelAnalogue3Units, "labelAnalogue3Units");
			this.labelAnalogue3Units.Name = "labelAnalogue3Units";
			// 
			// textAnalogue4
			// 
			resources.ApplyResources(this.textAnalogue4, "textAnalogue4");
			this.textAnalogue4.Name = "textAnalogue4";
			this.textAnalogue4.ReadOnly = true;
			// 
			// lblFlow1
			// 
			resources.ApplyResources(this.lblFlow1, "lblFlow1");
			this.lblFlow1.Name = "lblFlow1";
			// 
			// lblFlow2
			// 
			resources.ApplyResources(this.lblFlow2, "lblFlow2");
			this.lblFlow2.Name = "lblFlow2";
			// 
			// labelAnalogue4Units
			// 
			resources.ApplyResources(this.labelAnalogue4Units, "labelAnalogue4Units");
			this.labelAnalogue4Units.Name = "labelAnalogue4Units";
			// 
			// ReadbackForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.labelAnalogue4Units);
			this.Controls.Add(this.lblFlow2);
			this.Controls.Add(this.lblFlow1);
			this.Controls.Add(this.textAnalogue4);
			this.Controls.Add(this.labelAnalogue3Units);
			this.Controls.Add(this.textAnalogue3);
			this.Controls.Add(this.txtPhoneNumber);
			this.Controls.Add(this.lblPhoneNumber);
			this.Controls.Add(this.labelDig2bTotalUnits);
			this.Controls.Add(this.labelDig2bUnits);
			this.Controls.Add(this.labelDig2aTotalUnits);
			this.Controls.Add(this.labelDig2aUnits);
			this.Controls.Add(this.labelDig1bTotalUnits);
			this.Controls.Add(this.labelDig1bUnits);
			this.Controls.Add(this.labelDig1aTotalUnits);
			this.Controls.Add(this.labelDig1aUnits);
			this.Controls.Add(this.labelAnalogue2Units);
			this.Controls.Add(this.labelAnalogue1Units);
			this.Controls.Add(this.labelDig2bTotal);
			this.Controls.Add(this.labelDigital2b);
			this.Controls.Add(this.labelDig1bTotal);
			this.Controls.Add(this.labelDigital1b);
			this.Controls.Add(this.textDig2bTotal);
			this.Controls.Add(this.textDigital2b);
			this.Controls.Add(this.textDig1bTotal);
			this.Controls.Add(this.textDigital1b);
			this.Controls.Add(this.textDig2aTotal);
			this.Controls.Add(this.textDigital2a);
			this.Controls.Add(this.textAnalogue2);
			this.Controls.Add(this.textDig1aTotal);
			this.Controls.Add(this.textDigital1a);
			this.Controls.Add(this.textAnalogue1);
			this.Controls.Add(this.SiteName);
			this.Controls.Add(this.SerialNumber);
			this.Controls.Add(this.checkCurrentValues);
			this.Controls.Add(this.labelDig2aTotal);
			this.Controls.Add(this.labelDigital2a);
			this.Controls.Add(this.labelAnalogue2);
			this.Controls.Add(this.labelDig1aTotal);
			this.Controls.Add(this.labelDigital1a);
			this.Controls.Add(this.labelAnalogue1);
			this.Controls.Add(this.dtpEnd);
			this.Controls.Add(this.dtpStart);
			this.Controls.Add(this.radioReadBetween);
			this.Controls.Add(this.radioReadSince);
			this.Controls.Add(this.radioReadAll);
			this.Controls.Add(this.SiteNameLabel);
			this.Controls.Add(this.SerNoLabel);
			this.Controls.Add(this.buttonReadback);
			this.Controls.Add(this.lblAnd);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "ReadbackForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ReadbackClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		
		//------------------------------------------------------------------------------------
		// This method is run when the Read Configuration button is clicked.
		//------------------------------------------------------------------------------------
		private void buttonReadConfig_Click(object sender, System.EventArgs e)
		{
			DialogResult res = DialogResult.OK;

			if (m_enCommsSettings == enCommsSettings.Serial)
			{			
				res = MessageBox.Show(this, resourceManager.GetString("srPleaseconnectlogger"), 
					resourceManager.GetString("srReadConfiguration"), MessageBoxButtons.OKCancel);
			}

			if (res == DialogResult.OK) 
				ReadConfig(true, true);		
		}


		private enComms ReadConfig(bool hideProgress, bool disconnect)
		{	
			enComms ret = enComms.Comms_Failed;

			try
			{
				// A modem read passes whether auto-dial is already running. Comms_Failed is
				// returned if anything throws.
				ret = primeLog.ReadConfig(disconnect, PWAutoDial.AutoDialInProgress);

				if (hideProgress)
					CloseProgressDialog();

				if (ret == enComms.Comms_OK) 
				{
					PopulateFields();

					// A successfully read configuration is also saved, locally or remotely
					// according to m_SaveRemote.
					ProgramForm.SaveConfig(this, primeLog, resourceManager, m_objDataBase, false, m_SaveRemote);
				}
			}
			catch (Exception e)
			{
				CLPrimeLog.LogError(this, e);
			}

			return ret;
		}

        // Call this function to populate the controls on the form after connecting to a logger.
        internal void PopulateFields()
		{ 
			//Some always NA for readback so just skip this bit!
			primeLog.SerialNumber = primeLog.SerialNumber;
			// The value above is assigned to itself before it is read here.
			UInt32 serialNo = primeLog.SerialNumber;

			// Zero means no logger has been identified. Readback and the date mode choices are
			// disabled. SetUpControls(true) re-enables the radio buttons but does not touch
			// buttonReadback.Enabled.
			if (serialNo == 0)
			{
				SerialNumber.Text = "";
				buttonReadback.Enabled = false;
				radioReadAll.Enabled = false;
				radioReadSince.Enabled = false;
				radioReadBetween.Enabled = false;
			}
			else
			{
				SerialNumber.Text = serialNo.ToString();
			}
			
			SiteName.Text	= primeLog.SiteName;
			txtPhoneNumber.Text = primeLog.ThisPhoneNumber;
		}

		//------------------------------------------------------------------------------------
		// This method will read logger history after valid values are input on the page.
		// Updated version for multilogger	
		//------------------------------------------------------------------------------------
		private void buttonReadback_Click(object sender, System.EventArgs e)
		{
			// We do not want to dial the modem even though it may be turned on from the plugin.
			// This dialin type allows time for us to display the number and also allows us to 
			// manually dial the number.
			primeLog.DialType = enDialType.Static;
			JulianConversion iJul = new JulianConversion();

			ReadingsTypeEnum[] ReadingsType = SetUpReadingsEnum();

			//Set shape of cursor to hour glass to indicate message handling is in progress.
			Cursor cursor = this.Cursor;

			// Check connection 
			try
			{
				// Put checkbox back to origional state if needed
				if (checkCurrentValues.Checked)
				{
					// Unchecking raises CheckedChanged, which runs checkCurrentValues_Click. That
					// stops the poll timer, shrinks the form, closes any progress dialog and
					// disconnects before readback begins.
					checkCurrentValues.Checked = false;
				}
				DialogResult res = DialogResult.OK;

				// Let user know what to do
				if (m_enCommsSettings == enCommsSettings.Serial)
				{			
					res = MessageBox.Show(this, resourceManager.GetString("srPleaseconnectlogger"), 
						resourceManager.GetString("srReadbackData"), MessageBoxButtons.OKCancel);
				}

				if (res == DialogResult.OK) 
				{
					// Show this so the user knows they can abort
					ShowProgressDialog();

					this.Cursor = Cursors.WaitCursor;

					SetUpControls(false);

					// If config not valid then cannot do readback
					if((!primeLog.ConfigValid)||(!primeLog.CheckSerialNumber(primeLog.SerialNumber)))
						if (ReadConfig(false, false) != enComms.Comms_OK)
						{
							// The return below still passes through finally, which closes the
							// dialog, restores the controls and cursor a second time and replaces
							// the logger.
							this.SetUpControls(true);
							this.Cursor	= cursor;
							this.CloseProgressDialog();
							return;
						}
					
					// Cancelling is allowed only once the configuration is in place.
					if(m_ProgressFrm != null)
						m_ProgressFrm.AllowCancel = true;
					
					//The SiteName is not null or blank
					if (primeLog.SiteName == "") primeLog.SiteName = primeLog.SerialNumber.ToString();

					SerialNumber.Text = primeLog.SerialNumber.ToString();

					// Check there is a space at the end of a named site
					// this was causing the site name not to be identified.
					if (primeLog.SiteName.EndsWith(" "))
						primeLog.SiteName = primeLog.SiteName.Remove(primeLog.SiteName.Length - 1,1);
					
					// Earlier lines replace an empty site name with the serial number and strip
					// just one trailing space. A name ending in two spaces keeps one.
					SiteName.Text = primeLog.SiteName;

					CheckRadioButtons();

					// This becomes true if any available channel has any logging data in External
					// mode. The break leaves only the innermost loop, so later channels are still
					// scanned, but the result cannot go back to false.
					bool dataInEEPROM = false;

					//Check if there is data in the external memory to save us going through 
					//and reading the top 100 (in slow time) pages 
					foreach (Channel c in primeLog.LoggChannel)
						if (c.ChannelAvailable)
							foreach (LoggerData ld in c.m_objLoggerData)
								if (ld.LoggingMode == enLogFuncMode.External)
								{
									dataInEEPROM = true;
									break;
								}

					// Allow for aborts
					enComms comms = primeLog.ReadBack(dataInEEPROM, PWAutoDial.AutoDialInProgress, true);

					// The readback is retried once after a fresh configuration read. If that read
					// fails, comms stays Comms_ConfigChanged and is reported as a failed readback.
					if (comms == enComms.Comms_ConfigChanged)
					{
						if (ReadConfig(false, false) == enComms.Comms_OK)
						{
							comms = primeLog.ReadBack(dataInEEPROM, PWAutoDial.AutoDialInProgress, true);
						}
					}

					// The link is closed before anything is saved, on success and on failure
					// alike.
					primeLog.Disconnect();

					bool evR = false;

					// Events are saved whatever the readback result. Logged data below is saved
					// only on Comms_OK.
					evR	= SaveEventData(primeLog.EventLog, primeLog, m_objThis, m_objHost, m_SaveRemote);

					if (comms == enComms.Comms_OK)
					{
						bool ret = false;

						ret = SaveLoggedData(ReadingsType, primeLog, m_objThis, m_objHost, m_SaveRemote); 

						//Indicate what the data just read is.
						string sLogged = ret ? resourceManager.GetString("srReadbackCompleted") : resourceManager.GetString("srNodataread");
						string sEvent  = evR ? resourceManager.GetString("srReadbackCompleted") : resourceManager.GetString("srNodataread");
						
						// Either kind of data being saved counts as a completed readback. "No
						// data" is shown only when neither was saved.
						if ((ret) || (evR))
						{
							MessageBox.Show(this, string.Format("{0} : {1} \r\n {2} : {3}", 
								resourceManager.GetString("srLoggedData"), sLogged,
								resourceManager.GetString("srEventData"), sEvent),
								resourceManager.GetString("srReadbackData"));
						}
						else 
						{
							MessageBox.Show(this, resourceManager.GetString("srNodataread"), resourceManager.GetString("srReadbackData"), MessageBoxButtons.OK);
						}
					}
					else
					{	
						MessageBox.Show(this, string.Format("{0}\r\n{1}",resourceManager.GetString("srFailedReadback"), resourceManager.GetString("srCable")), 
							resourceManager.GetString("srReadbackData"), MessageBoxButtons.OK, MessageBoxIcon.Warning );
					}

					// Make sure phone number is saved for use next time in case user does not change
					if (primeLog.ThisPhoneNumber == "")
						primeLog.ThisPhoneNumber = txtPhoneNumber.Text;
				}
			}
			catch (Exception ex)
			{
				CLPrimeLog.LogError(this, ex);
			}
			finally		// reset up readback form
			{
				// For some reason the logger object ends up with a reference
				// to the FLPrimelog object so we create a new one every time
				// so just get the logger we need and then start all over again.
				string phone	= primeLog.ThisPhoneNumber;
				// These three values are snapshotted before the logger is replaced below.
				uint serialNo	= primeLog.SerialNumber;
				string siteName	= primeLog.SiteName;

				// A new logger replaces the old one after every readback, whether it succeeded,
				// failed or threw. Only the serial number, phone number and site name are carried
				// across. Anything else the old instance held is gone, including the configuration
				// it read. CreateLogger attaches this form's DataRead and progress handlers to the
				// new instance.
				this.primeLog = CreateLogger(m_objSerialPortSettings, m_objModemPortSettings, m_enCommsSettings);
				
				primeLog.SerialNumber = serialNo;
				primeLog.ThisPhoneNumber	= phone;
				primeLog.SiteName	= siteName;

				SetUpControls(true);
				this.Cursor			= cursor;
				CloseProgressDialog();
			}
		}

		private void primeLog_DataRead(object sender , LoggingFunction e)
		{
			m_objDataBase.AddLoggingFunction(e);
		}

		private void radioReadAll_CheckedChanged(object sender, System.EventArgs e)
		{
			dtpStart.Enabled = dtpEnd.Enabled = false;
		}

		private void radioReadSince_CheckedChanged(object sender, System.EventArgs e)
		{
			dtpStart.Enabled = dtpEnd.Enabled = false;
		}

		private void radioReadBetween_CheckedChanged(object sender, System.EventArgs e)
		{
			dtpStart.Enabled = dtpEnd.Enabled = true;
		}


		/// <summary>
		/// UI Confiuration Change the value of the progress bar.
		/// </summary>
		/// <param name="sender">the sender object.</param>
		/// <param name="e">extra info on the change.</param>
		//------------------------------------------------------------------------------------
		// Handle progress event caught by the logger and forwarded to the form controls
		//------------------------------------------------------------------------------------
		public void HandleProgress(object sender, ProgressBarUpdateEventArgs e) 
		{
			if(m_ProgressFrm == null)
				return;

			switch (e.ProgressType) 
			{
				case enProgressType.Progress:
					m_ProgressFrm.Message = e.ProgressValue;
					break;
				case enProgressType.NumberOfItems:
					m_ProgressFrm.NoOfItems	= Convert.ToInt32(e.ProgressValue);
					break;
				case enProgressType.MaximumItems:
					m_ProgressFrm.MaxItems	= Convert.ToInt32(e.ProgressValue);
					break;
				case enProgressType.Increment:
					m_ProgressFrm.Increment();
					break;
			}
			// Pumping messages here lets the progress dialog repaint and its Cancel click get
			// through while the read runs on the UI thread. Other queued events, timer ticks
			// included, can also run inside this call.
			Application.DoEvents();
		}

		//Show the progress dialog box
		private void ShowProgressDialog()
		{
			// Only one progress dialog exists at a time, and any earlier one is closed first.
			if(m_ProgressFrm != null)
				m_ProgressFrm.CloseEx();

			m_ProgressFrm			= new ProgressForm();

			m_ProgressFrm.SubTitleOnOff = false;
			m_ProgressFrm.Title		= resourceManager.GetString("srReadback"); 
			m_ProgressFrm.Show(this);
			m_ProgressFrm.evtCancel += new ProgressForm.Cancel(m_ProgressFrm_evtCancel);
		
			// A cancel left over from an earlier run must not abort this one.
			if (primeLog != null)
				primeLog.AbortClicked = false;
		}

		//Close the progress dialog box
		private void CloseProgressDialog()
		{
			if(m_ProgressFrm != null)
					m_ProgressFrm.CloseEx();

			// Dropping the reference makes HandleProgress ignore progress events until the next
			// dialog is shown.
			m_ProgressFrm	= null;
		}

		//Register the click of the cancel button on the progress dialog box
		private void progressControl1_AbortEventHandler(object sender, System.EventArgs e)
		{
			if (primeLog != null)
				primeLog.AbortClicked = true;
		}

		//Hi code the logger object if another form has created it
		internal void SetLogger(ProgramForm a_objProgramForm)
		{
			// Another form's logger is taken over only once it knows a serial number. The next
			// readback replaces it again with a fresh instance.
			if(a_objProgramForm.PrimeLog.SerialNumber	!= 0)
			{
				this.primeLog = a_objProgramForm.PrimeLog;
		
				PopulateFields();
			}
		}
		
		//Close down form.
		private void ReadbackClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The form returns to its collapsed height. The program form is re-enabled, and
			// auto-calibration only in serial mode.
			this.SetClientSizeCore(this.ClientSize.Width, buttonReadback.Bottom);
			timer1.Enabled = false;
			CLPrimeLog.m_objProgram.Enabled = true;
			if (m_enCommsSettings == enCommsSettings.Serial)
				CLPrimeLog.m_objAutoCal.Enabled = true;

			// Disconnect logger to stop updates
			// Will throw error if not connected but we don't mind.
			try
			{
				// This runs even when nothing is connected. The resulting error is logged and the
				// close carries on.
				primeLog.Disconnect();
			}
			catch (Exception ex)
			{
				CLPrimeLog.LogError(this, ex);
			}
			
			// If youre in the middle of doing the value check
			if (m_blnCurrentValuesTest)
			{
				if(this.primeLog != null)
					primeLog.AbortClicked = true;
			}
			CloseProgressDialog();
		}

		private void checkCurrentValues_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (checkCurrentValues.Checked == true)
				{
					m_blnCurrentValuesTest = true;
					// The form grows to show the live value fields, down to the last row.
					this.SetClientSizeCore(this.ClientSize.Width, textDig2bTotal.Bottom + 10);
					DialogResult res = DialogResult.OK;

					// Inform user to connect logger if second port comms
					if (m_enCommsSettings == enCommsSettings.Serial)
					{		
						res = MessageBox.Show(this, resourceManager.GetString("srPleaseconnectlogger"), 
							resourceManager.GetString("srReadbackData"), MessageBoxButtons.OKCancel);
					}

					if (res == DialogResult.OK) 
					{		
						// Show this so the user knows they can abort
						ShowProgressDialog();
						buttonReadback.Visible = false;

						//Read the config to establish the serial number
						if (ReadConfig(false, false) != enComms.Comms_OK)
						{
							try
							{
								CloseProgressDialog();			// Hide progress frm when done
								// Unchecking re-enters this handler through the else branch below.
								// Errors from that are swallowed so the return still happens.
								checkCurrentValues.Checked = false;
								buttonReadback.Visible = true;
							}
							catch {}
							return;
						}
						SerialNumber.Text = primeLog.SerialNumber.ToString();
                        SiteName.Text = primeLog.SiteName; 
						
						// Get and display the current values
						UpdateValues();

						// Restart the timer
						timer1.Enabled = true;
					}
					// otherwise uncheck the checkbox
					else
					{
						// This runs the else branch, which disconnects even though nothing was
						// connected. Any error goes to the catch.
						checkCurrentValues.Checked = false;
						return;
					}
				}
				else
				{
					timer1.Enabled = false;
					m_blnCurrentValuesTest = false;
					this.SetClientSizeCore(this.ClientSize.Width, buttonReadback.Bottom + 10);
					buttonReadback.Visible = true;
					CloseProgressDialog();			// Hide progress frm when done
					// This closes the link held open since the configuration read above.
					primeLog.Disconnect();
				}
			}
			catch(Exception ex)
			{
				CLPrimeLog.LogError(this, ex);
			}
	
		}

		//------------------------------------------------------------------------------------
		// Update the fields with the current values
		//------------------------------------------------------------------------------------
		private void UpdateValues()
		{
			lock (this.primeLog)	// lock this code so that the timer event doesn't interfere
			{
				enLoggerType loggerType;
				enComms comms;

				// The logger type is read before the timer is disabled and drives which fields
				// ShowFields shows.
				loggerType = primeLog.LoggerType;
           			
				// The timer is a Windows Forms timer, so Tick runs on the UI thread. It is
				// switched off here so no tick fires during the read, and the readback button
				// stays hidden while polling.
				timer1.Enabled = buttonReadback.Visible = false;

				// Get the values
				comms = primeLog.ReadCurrentValues();

				if (comms == enComms.Comms_OK)
				{
					ShowFields (loggerType);

					// Channel index to display mapping: 2 is analogue 1 (its flow box is
					// textAnalogue3), 5 is analogue 2 (textAnalogue2, flow box textAnalogue4), 0 and
					// 1 are digital 1a and 1b, 3 and 4 are digital 2a and 2b.
					this.UpdateAnalogueChannel(primeLog, primeLog.LoggChannel[2], textAnalogue1, labelAnalogue1Units, textAnalogue3, labelAnalogue3Units);
					this.UpdateAnalogueChannel(primeLog, primeLog.LoggChannel[5], textAnalogue2, labelAnalogue2Units, textAnalogue4, labelAnalogue4Units);
					this.UpdateDigitalChannel(	primeLog.LoggChannel[0], textDigital1a,
												textDig1aTotal, labelDig1aUnits, labelDig1aTotalUnits);

					this.UpdateDigitalChannel(	primeLog.LoggChannel[1], textDigital1b,
												textDig1bTotal, labelDig1bUnits, labelDig1bTotalUnits);

					this.UpdateDigitalChannel(	primeLog.LoggChannel[3], textDigital2a,
												textDig2aTotal, labelDig2aUnits, labelDig2aTotalUnits);

					this.UpdateDigitalChannel(	primeLog.LoggChannel[4], textDigital2b,
												textDig2bTotal, labelDig2bUnits, labelDig2bTotalUnits);
				}

				// turn the timer back on after it has been turned off
				timer1.Enabled = comms == enComms.Comms_OK;
			}
		}
		
		//------------------------------------------------------------------------------------
		// Update function for analogue channels
		// analogue value, transducer value and their associated units and text boxes are passed in
		// so this updates them.
		//------------------------------------------------------------------------------------
		private void UpdateAnalogueChannel(DalleRex.PrimeLogControl.Logger primeLog, 
											Channel objChannel, 
											TextBox valueTextBox, Label	unitsLabel,
											TextBox flowTextBox, Label flowUnitsLabel)
		{
			// An unavailable analogue channel leaves its boxes untouched. Digital channels are
			// cleared instead.
			if (objChannel.ChannelAvailable)
			{	
				double dblValue;

				dblValue	= objChannel.CurrentValue;
			
				sAppGroup.enAppGroup appGroup;

				appGroup = PLUtility.Instance.SensorIndexToAppGroup(objChannel.AnaSensor.SensorIndex);

				//Deal with the case of no data returned from logger
				if(dblValue != Logger.FLOAT_NO_VALUE)
				{
					//Depending on the application group do the conversion to user units
					switch(appGroup)
					{
						//Level
						case sAppGroup.enAppGroup.Level:
							//Metres
							if (objChannel.AnaSensor.ApplicationInt == enAnaApp.Surcharging)
							{
								unitsLabel.Text = objChannel.m_objLoggerData[0].MeasurementUnits.ShortDescription;
								dblValue = DataUnitsType.ConvertUnits(	dblValue, 		// Value
									(DataUnitsEnum) DataUnitsType.GetPrimeLogBaseUnits(objChannel.MeasType),	// From
									(DataUnitsEnum) objChannel.m_objLoggerData[0].MeasurementUnits);			// To
							}
							else
							{
								unitsLabel.Text = resourceManager.GetString("srmm");
							}
							break;
						//Flow
						case sAppGroup.enAppGroup.Flow:
						{
							if (objChannel.AnaSensor.ApplicationInt != enAnaApp.Direct)
							{
								// Each analogue channel calls this, and channel 5 is processed
								// after channel 2. A later call can therefore hide the transducer
								// fields an earlier one showed.
								ShowTransducerFields(primeLog.LoggerType, true);
								flowUnitsLabel.Text = objChannel.m_objLoggerData[0].MeasurementUnits.ShortDescription;
								// The transducer value comes from the raw A/D count. The main
								// value box then shows dblValue unconverted, labelled in metres.
								flowTextBox.Text = primeLog.CalibrateValue(objChannel,
									objChannel.GetLoggingFuncCVR(Convert.ToInt32(enLogFuncType.TransducerValue)),
									Convert.ToUInt32(primeLog.AtoDCount)).ToString("F2");	// show two decimal places only as probably a very small number
								unitsLabel.Text = resourceManager.GetString("srmetres");
							}
							else
							{
								ShowTransducerFields(primeLog.LoggerType, false);
								unitsLabel.Text = objChannel.m_objLoggerData[0].MeasurementUnits.ShortDescription;
								dblValue = DataUnitsType.ConvertUnits(	dblValue, 		// Value
									(DataUnitsEnum) DataUnitsType.GetPrimeLogBaseUnits(objChannel.MeasType),	// From
									(DataUnitsEnum) objChannel.m_objLoggerData[0].MeasurementUnits);			// To
							}
						}
							break;
						//Velocity
						default:
							unitsLabel.Text = objChannel.m_objLoggerData[0].MeasurementUnits.ShortDescription;
							dblValue = DataUnitsType.ConvertUnits(	dblValue, 		// Value
								(DataUnitsEnum) DataUnitsType.GetPrimeLogBaseUnits(objChannel.MeasType),	// From
								(DataUnitsEnum) objChannel.m_objLoggerData[0].MeasurementUnits);			// To
							break;

					}
				
					//Show the converted value in the dialog box
					valueTextBox.Text = dblValue.ToString("F2");
				}
				else
				{
					valueTextBox.Text = resourceManager.GetString("srNoData");
				}
			}
		}

		//------------------------------------------------------------------------------------
		// Update function for digital channels
		// The digital value, total value and their associated units and text boxes are passed in
		// so this function updates them
		//------------------------------------------------------------------------------------
		private void UpdateDigitalChannel(Channel objChannel, TextBox valueTextBox, 
												TextBox totalTextBox,
												Label unitsLabel, Label totalUnits)
		{
			if (objChannel.ChannelAvailable)
			{	
				double dblValue;

				dblValue	= objChannel.CurrentValue;
			
				//Depending on the application group of this digital channel
				switch((int)objChannel.DigSensor.ApplicationInt)
				{
					//Digital total
					case (int) CmdHostDigitalInfo.enDigApp.Total:
					{
						//Deal with the case of no data returned from logger
						if (dblValue != Logger.FLOAT_NO_VALUE )
						{
							DataUnitsType dataUnits = objChannel.m_objLoggerData[0].MeasurementUnits;
							unitsLabel.Text = dataUnits.ShortDescription;					
							// The logger reports the rate in litres per second. It is converted
							// into the units of logging data 0, and the total uses logging data 3.
							// For example, 1.5 L/s shown in cubic metres per hour reads 5.40.
							dblValue = DataUnitsType.ConvertUnits(	dblValue, 		// Value
																	DataUnitsEnum.LitresPerSecond,	// From
																	(DataUnitsEnum) dataUnits);								// To
							valueTextBox.Text = dblValue.ToString("F2");
						}
						else
						{
							valueTextBox.Text = resourceManager.GetString("srNoData");
						}
			
						// The total is converted from cubic metres into its own configured units,
						// independent of the rate above.
						dblValue		= objChannel.CurrentTotal;

						//Deal with the case of no data returned from logger
						if (dblValue != Logger.FLOAT_NO_VALUE )
						{
							DataUnitsType dataUnits = objChannel.m_objLoggerData[3].MeasurementUnits;
							totalUnits.Text = dataUnits.ShortDescription;
							dblValue = DataUnitsType.ConvertUnits(	dblValue, 		// Value
																	DataUnitsEnum.CubicMetres,	// From
																	(DataUnitsEnum) dataUnits);								// To
							totalTextBox.Text = dblValue.ToString("F2");
						}
						else
						{
							totalTextBox.Text = resourceManager.GetString("srNoData");
						}
							
						break;
					}
					// Digital Depth
					case (int) CmdHostDigitalInfo.enDigApp.Depth:
					{
						// The int cast truncates, so only values from 1.0 up to below 2.0 read as
						// submerged. Anything else reads as exposed, and the no-value marker also
						// ends up as exposed.
						valueTextBox.Text = ( ((int)dblValue) == 1) ? resourceManager.GetString("srSubmerged") : resourceManager.GetString("srExposed");
						totalTextBox.Text = "";
						break;
					}
					// Digital Pump
					case (int) CmdHostDigitalInfo.enDigApp.Pump:
					{
						// if pump is active high display accordingly
						if(((Pump)objChannel.DigSensor.Application).ActiveHigh)
						{
							valueTextBox.Text = ( ((int)dblValue) == 1) ? resourceManager.GetString("srOn") : resourceManager.GetString("srOff");
						}
						else
						{
							valueTextBox.Text = ( ((int)dblValue) == 1) ? resourceManager.GetString("srOff") : resourceManager.GetString("srOn");
						}
						totalTextBox.Text = "";
						break;
					}
					// Digital On
					case (int) CmdHostDigitalInfo.enDigApp.On:
						// Here and in default the previous text is left in place, so values from
						// an earlier poll can remain on screen.
						break;
					// Leaves the fields unchanged for contact, undefined etc.
					default:
					{
						break;
					}
				}
			}
			else
			{
				// The units labels are not cleared with the values.
				valueTextBox.Text = totalTextBox.Text = "";
			}
		}

		/// <summary>
		/// After we have connected to a logger we can then show the fields relavent for the 
		/// type of logger.  This function does that.
		/// </summary>
		/// <param name="a_enLoggerType">The logger type.</param>
		private void ShowFields(enLoggerType a_enLoggerType)
		{
			// Display fields as logger type indicates.
			switch(a_enLoggerType)
			{
				// A logger type not listed here leaves field visibility as it was.
				case enLoggerType.Flowlogger2aOCM:
				case enLoggerType.Flowlogger2bOCM:
					// Do not show A1 fields
					this.labelAnalogue1.Hide();
					this.textAnalogue1.Hide();
					this.labelAnalogue1Units.Hide();
					// show A2a, A2b
					this.labelDigital1a.Show();
					this.textDigital1a.Show();
					this.labelDig1aUnits.Show();
					this.labelDig1aTotal.Show();
					this.textDig1aTotal.Show();
					this.labelDig1aTotalUnits.Show();
					this.labelDigital1b.Show();
					this.textDigital1b.Show();
					this.labelDig1bUnits.Show();
					this.labelDig1bTotal.Show();
					this.textDig1bTotal.Show();
					this.labelDig1bTotalUnits.Show();
					// Do   not show any of the A2-A3, A2-A4 fields
					this.labelAnalogue2.Hide();
					this.textAnalogue2.Hide();
					this.labelAnalogue2Units.Hide();
					// Do   not show any of the A3-4 fields
					this.labelDigital2a.Hide();
					this.textDigital2a.Hide();
					this.labelDig2aUnits.Hide();
					this.labelDig2aTotal.Hide();
					this.textDig2aTotal.Hide();
					this.labelDig2aTotalUnits.Hide();
					this.labelDigital2b.Hide();
					this.textDigital2b.Hide();
					this.labelDig2bUnits.Hide();
					this.labelDig2bTotal.Hide();
					this.textDig2bTotal.Hide();
					this.labelDig2bTotalUnits.Hide();
					break;
				case enLoggerType.FlowloggerOCM:
				case enLoggerType.FlowloggerPL2OCM:
				case enLoggerType.Levellogger:
					// Show just the normal one
					this.labelAnalogue1.Show();
					this.textAnalogue1.Show();
					this.labelAnalogue1Units.Show();
					// Do not show A2a, A2b
					this.labelDigital1a.Hide();
					this.textDigital1a.Hide();
					this.labelDig1aUnits.Hide();
					this.labelDig1aTotal.Hide();
					this.textDig1aTotal.Hide();
					this.labelDig1aTotalUnits.Hide();
										this.labelDig1bUnits.Hide();
					this.labelDigital1b.Hide();
					this.textDigital1b.Hide();
					this.labelDig1bUnits.Hide();
					this.labelDig1bTotal.Hide();
					this.textDig1bTotal.Hide();
					this.labelDig1bTotalUnits.Hide();
					// Do not show any A2- fields
					this.labelAnalogue2.Hide();
					this.textAnalogue2.Hide();
					this.labelAnalogue2Units.Hide();
					// do not show A3-4 fields
					this.labelDigital2a.Hide();
					this.textDigital2a.Hide();
					this.labelDig2aUnits.Hide();
					this.labelDig2aTotal.Hide();
					this.textDig2aTotal.Hide();
					this.labelDig2aTotalUnits.Hide();
					this.labelDigital2b.Hide();
					this.textDigital2b.Hide();
					this.labelDig2bUnits.Hide();
					this.labelDig2bTotal.Hide();
					this.textDig2bTotal.Hide();
					this.labelDig2bTotalUnits.Hide();
					break;
				case enLoggerType.RainloggerOCM:
				case enLoggerType.RainloggerPLOCM:
				case enLoggerType.SinglePumploggerOCM:
				case enLoggerType.DualPumploggerOCM:
					// Show just the one group of A2
					this.labelAnalogue1.Show();
					this.textAnalogue1.Show();
					this.labelAnalogue1Units.Show();
					this.labelDigital1a.Show();
					this.textDigital1a.Show();
					this.labelDig1aUnits.Show();
					this.labelDig1aTotal.Show();
					this.textDig1aTotal.Show();
					this.labelDig1aTotalUnits.Show();
					this.labelDigital1b.Show();
					this.textDigital1b.Show();
					this.labelDig1bUnits.Show();
					this.labelDig1bTotal.Show();
					this.textDig1bTotal.Show();
					this.labelDig1bTotalUnits.Show();
					// Do not show the first lot of A3's
					this.labelAnalogue2.Hide();
					this.textAnalogue2.Hide();
					this.labelAnalogue2Units.Hide();
					// Do not show the first lot of A4's
					this.labelDigital2a.Hide();
					this.textDigital2a.Hide();
					this.labelDig2aUnits.Hide();
					this.labelDig2aTotal.Hide();
					this.textDig2aTotal.Hide();
					this.labelDig2aTotalUnits.Hide();
					this.labelDigital2b.Hide();
					this.textDigital2b.Hide();
					this.labelDig2bUnits.Hide();
					this.labelDig2bTotal.Hide();
					this.textDig2bTotal.Hide();
					this.labelDig2bTotalUnits.Hide();
					break;
				case enLoggerType.PressureFlowloggerOCM:
				case enLoggerType.PressureFlowloggerPL2OCM:
				case enLoggerType.WaterLeveloggerPL2OCM:
					// Show just the one group of A2
					this.labelAnalogue1.Show();
					this.textAnalogue1.Show();
					this.labelAnalogue1Units.Show();
					// Do not show the first lot of A4's
					this.labelDigital1a.Show();
					this.textDigital1a.Show();
					this.labelDig1aUnits.Show();
					this.labelDig1aTotal.Show();
					this.textDig1aTotal.Show();
					this.labelDig1aTotalUnits.Show();
					this.labelDigital1b.Show();
					this.textDigital1b.Show();
					this.labelDig1bUnits.Show();
					this.labelDig1bTotal.Show();
					this.textDig1bTotal.Show();
					this.labelDig1bTotalUnits.Show();
					// Do show the second lot of A3s
					this.labelAnalogue2.Show();
					this.textAnalogue2.Show();
					this.labelAnalogue2Units.Show();
					// show the second lot of A4's
					this.labelDigital2a.Show();
					this.textDigital2a.Show();
					this.labelDig2aUnits.Show();
					this.labelDig2aTotal.Show();
					this.textDig2aTotal.Show();
					this.labelDig2aTotalUnits.Show();
					this.labelDigital2b.Show();
					this.textDigital2b.Show();
					this.labelDig2bUnits.Show();
					this.labelDig2bTotal.Show();
					this.textDig2bTotal.Show();
					this.labelDig2bTotalUnits.Show();
					break;
			}
		}

		/// <summary>
		/// Dynamically set the transducer value fields for each logger type as required
		/// </summary>
		/// <param name="a_enLoggerType"></param>
		private void ShowTransducerFields(enLoggerType a_enLoggerType, bool a_blnShow)
		{
			if(a_blnShow)
			{
				switch(a_enLoggerType)
				{
					// 1- Channel
					case enLoggerType.Flowlogger2aOCM:
					case enLoggerType.Flowlogger2bOCM:
					case enLoggerType.FlowloggerOCM:
					case enLoggerType.FlowloggerPL2OCM:
					case enLoggerType.Levellogger:
					{
						// Show A1 flow measurements
						this.lblFlow1.Show();
						this.lblFlow2.Hide();
						this.textAnalogue3.Show();
						this.textAnalogue4.Hide();
						this.labelAnalogue3Units.Show();
						this.labelAnalogue4Units.Hide();
						break;
					}
					// 2- Channel
					case enLoggerType.RainloggerOCM:
					case enLoggerType.RainloggerPLOCM:
					case enLoggerType.SinglePumploggerOCM:
					case enLoggerType.DualPumploggerOCM:
					case enLoggerType.PressureFlowloggerOCM:
					case enLoggerType.PressureFlowloggerPL2OCM:
					case enLoggerType.WaterLeveloggerPL2OCM:
					{
						// Show A2 flow measurements
						this.lblFlow1.Show();
						this.lblFlow2.Show();
						this.textAnalogue3.Show();
						this.textAnalogue4.Show();
						this.labelAnalogue3Units.Show();
						this.labelAnalogue4Units.Show();
						break;
					}
				}
			}
			else
			{
				this.lblFlow1.Hide();
				this.lblFlow2.Hide();
				this.textAnalogue3.Hide();
				this.textAnalogue4.Hide();
				this.labelAnalogue3Units.Hide();
				this.labelAnalogue4Units.Hide();
			}
		}
		/// <summary>
		/// If timer is turned on check the current Values
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// A tick that arrives after the box is cleared is ignored.
			if (checkCurrentValues.Checked == true)
				UpdateValues();
		}

		//Update the Serial port configurations.
		//Called when user updates the port and port settings in the serial port dialog
		public void UpdateCommsSettings(SerialPortSettings a_objSerialPortSettings, ModemPortSettings a_objModemPortSettings)
		{
			// Only the port is copied into the existing serial settings, while the modem settings
			// are replaced whole. Loggers made later by CreateLogger use these fields.
			m_objSerialPortSettings.Port			= a_objSerialPortSettings.Port;

			m_objModemPortSettings = a_objModemPortSettings;
		}

		// Set up the controls which depend on the connection mode to a logger
		private void SetUpControls(bool a_blnValue)
		{
			// false hides the checkbox and readback button and locks the date mode choice during
			// comms.
			checkCurrentValues.Visible	= a_blnValue;

			buttonReadback.Visible		= a_blnValue;

			radioReadAll.Enabled		= a_blnValue;
			radioReadSince.Enabled		= a_blnValue;
			radioReadBetween.Enabled	= a_blnValue;
		}

		//------------------------------------------------------------------------------------
		// Saves the logged data read from the logger
		//------------------------------------------------------------------------------------
		public static bool SaveLoggedData(ReadingsTypeEnum[] a_objReadingsType, 
			Logger logger, IPlugBI a_objIPlugBI, IHostBI a_objIHostBI, bool saveRemote)
		{
			//Deal with multiple log channels and Update the Database
			try
			{
				// Each function is saved one at a time. true means at least one function was read,
				// and an empty list gives false, shown as no data.
				ArrayList functions = logger.GetLogData(a_objReadingsType, resourceManager.GetString("srAnalogue"));
			
				foreach (LoggingFunction function in functions)
				{
					if (saveRemote)
						CLPrimeLog.RemoteDatabase.SaveLogData(logger.SiteName, function);
					else
					{
						// Get log data
						PlugCmd objSaveData = new PlugCmd(a_objIPlugBI, "", "saveloggeddata", function);
						a_objIHostBI.Execute(objSaveData);
					}
				}
				
				return functions.Count > 0;

			}
			catch (Exception e)
			{
				// Errors are logged and reported as nothing saved.
				CLPrimeLog.LogError(null, e);
				return false;
			}
		}

		//------------------------------------------------------------------------------------
		// Sets the date range used if doing a historical read.
		//------------------------------------------------------------------------------------
		private void CheckRadioButtons()
		{
			JulianConversion iJul = new JulianConversion();

			if (radioReadAll.Checked)
			{
				// Both zero is what this form sends for Read all. Since uses the last read time
				// with End 0, and Between sends both picker values as Julian seconds.
				primeLog.Start = primeLog.End = 0;
			}

			if (radioReadSince.Checked)
			{
				primeLog.Start = primeLog.LastRead;
				primeLog.End = 0;
			}
			
			if (radioReadBetween.Checked)
			{
				primeLog.Start = iJul.DateTimeToJulSecs(dtpStart.Value);
				primeLog.End   = iJul.DateTimeToJulSecs(dtpEnd.Value);
			}
		}

		//------------------------------------------------------------------------------------
		// Sets up the types of readings to be read back
		//------------------------------------------------------------------------------------
		public static ReadingsTypeEnum[] SetUpReadingsEnum()
		{
			// Only these four reading types are requested, in this order.
			ReadingsTypeEnum[] ReadingsType = new ReadingsTypeEnum[4];
			ReadingsType[0] = ReadingsTypeEnum.Depth_Level;
			ReadingsType[1] = ReadingsTypeEnum.Velocity;
			ReadingsType[2] = ReadingsTypeEnum.Flow;
			ReadingsType[3] = ReadingsTypeEnum.Surcharging;
			return ReadingsType;
		}

		//------------------------------------------------------------------------------------
		// Saves the event data read from the logger
		//------------------------------------------------------------------------------------
		public static bool SaveEventData(EventLog											a_objEventLog,
										 DalleRex.PrimeLogControl.Logger a_objLogger, 
										 IPlugBI											a_objIPlugBI,
										 IHostBI											a_objIHostBI, 
										 bool saveRemote)
		{
			try
			{
				ArrayList objEventData	= PrimeLogEventConfig.GetEventData(a_objEventLog,						
																		      a_objLogger);
				bool ret = false;

				DataBase objDataBase = (DataBase)a_objIPlugBI.Host.GetAppInfo().Database;

				//  Allow for multiple 
				if (objEventData.Count > 0)
				{
					foreach (EventData e in objEventData)
					{
						if (saveRemote)
							ret = CLPrimeLog.RemoteDatabase.SaveEventData(a_objLogger.SiteName, e);											 
						else
						{
							objDataBase.AddEventData(e, false);
							ret = true;
						}
					}
				}
				return ret;
			}
			catch (Exception e)
			{
				CLPrimeLog.LogError(null, e);
				return false;
			}
		}

		//------------------------------------------------------------------------------------	
		// Sets up start up parameters for autozeroing etc.
		//------------------------------------------------------------------------------------
		private void SetUpProgramStructure()
		{
			// Level logger is only a starting type until a configuration read sets the real one.
			primeLog.SetLoggerType(enLoggerType.Levellogger);
			primeLog.m_enUpdateClock	= enSync.None;
			primeLog.m_bolAutoZero1		= false; // Will only Autozero tansducer if user selects. not initially.
			primeLog.m_bolAutoZero2		= false; // Will only Autozero tansducer if user selects. not initially.
			// Zero turns off periodic updates, so values are read on demand only.
			primeLog.m_intTimeBandSecs	= 0;  // // Would default to 60 but currently only do on demand updates. not periodic
		}
		#region Populate controls
		//------------------------------------------------------------------------------------	
		// Populate the fields
		//------------------------------------------------------------------------------------
		private void PopulateControl()
		{

			// Checking this raises CheckedChanged, which disables both date pickers.
			radioReadAll.Checked	= true;

			dtpEnd.Value	= DateTime.Now;
			// The default Between range is the last 24 hours.
			dtpStart.Value	= dtpEnd.Value.AddDays(-1);
		}

		// Event handler when user types a cancel instruction
		// If form is open, update the logger object to tell logger it has been cancelled
		private void m_ProgressFrm_evtCancel()
		{
			// This method caused the exception problem when closing down the plugin
			// it was fired after the program frm was closed so I added the following 
			// so it only does it if the object still exists, otherwise it just removes the event handler
			if(this.primeLog != null)
			{
				// The handler unhooks itself after the first cancel. Each new ProgressForm gets
				// its own subscription in ShowProgressDialog. With no logger, the handler stays
				// attached and nothing happens.
				m_ProgressFrm.evtCancel -= new ProgressForm.Cancel(m_ProgressFrm_evtCancel);
				primeLog.AbortClicked = true;
			}
		}

		/// <summary>
		/// This is static because the static save methods also need localised strings.
		/// </summary>
		private static ResourceManager resourceManager 
			= new ResourceManager("PrimeLogUI.Language", Assembly.GetExecutingAssembly());
		#endregion


	}
}
