/*
 * Sets up a WMR logger through a plug-in form whose property pages hold site, general and, for
 * configurations of version 2.11 or later, alarm settings. m_objWmrLoggerConfig is the state every
 * path shares: the constructor, Load and Read replace it, the page controls write into it, and
 * Program and Save use it. Programming a logger and reading a serial logger's configuration run on
 * a background thread while a modal ProgressForm is shown. The worker's finally block closes that
 * form, which lets the ShowDialog call return, and WmrDataManager progress events are passed to
 * the UI thread with BeginInvoke.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

using DalleRex.PlugIn;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using DalleRex.CommonData;

using Valmebex.Utilities;
using Valmebex.Logger.XiLog.Wmr.DB;
using Valmebex.Logger;
using Valmebex.Logger.SMS.Internet;
using Valmebex.Logger.SMS;


namespace Valmebex.Logger.XiLog.Wmr.UI
{
	public class ProgramForm : Form, IPlugInForm
	{
		#region Delegates

		/// <summary>
		/// Signatures used with BeginInvoke so that progress updates raised on the worker thread
		/// run on the form's UI thread.
		/// </summary>
		private delegate void Progress_SetText(string a_strMessage);
		private delegate void Progress_SetValue(int a_intValue);
		private delegate void Progress_SetMax(int a_intMaxValue);
		private delegate void Progress_Clear();
		private delegate void Progress_Close();
		private delegate void Progress_Increment();
		private delegate void OnProgramResultDelegate(WMRProcessResponse a_ProcessResponse);
		#endregion

		#region Constants

		/// <summary>
		/// UI culture set on the current thread while a logger is programmed, read or saved.
		/// </summary>
		public const string DEFAULT_CULTURE = "en-GB";

		#endregion

		#region Private Variables

		/// <summary>
		/// Source of every localized caption and message string used by this form.
		/// </summary>
		private static ResourceManager resourceManager = new ResourceManager("XiLog.Wmr.UI.Languages.Language", Assembly.GetExecutingAssembly());

		/// <summary>
		/// Holds the most recently started worker, whether it is programming or reading; each start
		/// replaces it.
		/// </summary>
		private Thread objThread;

		private System.ComponentModel.Container components;

		private WmrLogger m_objWmrLogger;

		private SiteDetailsControl m_objSiteDetailsControl;

		private AlarmDetailsControl m_objAlarmDetailsControl;

		private GeneralControl m_objGeneralControl = new GeneralControl();

		/// <summary>
		/// Shared configuration; it is null when the form opens without one and is created in the
		/// Program click handler if still null.
		/// </summary>
		private XiLogWMRLoggerConfig m_objWmrLoggerConfig;

		private string m_strDataBaseDirectory = "";

		private IPlugBI m_objSourcePlugIn;

		#endregion

		#region Public Variables

		internal IPlugBI m_objThis;

		internal IHostBI m_objHost;

		#endregion

		#region Interface Implementations

		void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}

		IPlugBI IPlugInForm.SourcePlugIn
		{
			get{return m_objSourcePlugIn;}
		}

		bool IPlugInForm.CloseAfterCreate
		{
			get{return false;}
		}

		PWStatusBarPanel[] IPlugInForm.StatusBarPanels
		{
			get
			{
				// A new panel and progress bar are built on every read of this property, and the
				// progress bar field used by ProgramWMR is assigned only here.
				m_objProgressStatusBarPanel = new PWStatusBarPanel();

				StatusBar objSB = new StatusBar();

				// Sizes the panel to fit the measured caption text plus 4 pixels of padding, using
				// a temporary StatusBar only for its Graphics and Font.
				m_objProgressStatusBarPanel.Width = (int)objSB.CreateGraphics().MeasureString("Programming Logging Function", objSB.Font).Width + 4;

				// The properties structure is passed by ref, so the progress bar works on this
				// form's own field rather than on a copy.
				m_objStatusBarProgressBar = new PWStatusBarProgressBar(m_objProgressStatusBarPanel, ref m_objPWStatusBarProgressBarProperties);

				return new PWStatusBarPanel[] {m_objProgressStatusBarPanel};
			}
		}
		PWToolBar[] IPlugInForm.ToolBars{get{return null;}}

		PWTabPage[] IPlugInForm.PropertyPages{get{return null;}}

		#endregion

		#region Interface Controls

		#region Private
		private Button m_btnProgram;
		private PWStatusBarPanel m_objProgressStatusBarPanel;
		private PWStatusBarProgressBar m_objStatusBarProgressBar;
		private PWStatusBarProgressBar.PWStatusBarProgressBarProperties m_objPWStatusBarProgressBarProperties;
		private DalleRexHeader dalleRexHeader1;
		private PropertiesControl m_objPropertiesControl;
		private Button btnSaveConfig;
		private Button btnLoadConfig;
		private DataBase m_objDataBase;
		private Button btnReadConfig;
		private WmrDataManager m_objWmrDataManager;
		#endregion

		private ProgressForm m_frmProgress;

		#endregion

		//*******************************************************************
		// CTORS
		//*******************************************************************

		#region CTOR

		public ProgramForm(IPlugBI a_objSourcePlugIn, IHostBI a_objHost, WmrLogger a_objWmrLogger) :
			this(a_objSourcePlugIn, a_objHost, a_objWmrLogger, null)
		{}

        /// <summary>
        /// When a configuration is supplied, the pages are filled from it; otherwise the general
        /// page takes only the phone number from the logger object.
        /// </summary>
        public ProgramForm(IPlugBI a_objSourcePlugIn, IHostBI a_objHost, WmrLogger a_objWmrLogger, XiLogWMRLoggerConfig a_objWMRLoggerConfig)
		{
			m_objWmrLoggerConfig = a_objWMRLoggerConfig;

			if(m_objWmrLoggerConfig != null)
			{
				// Each channel is accepted along with the logger config itself, and the end of the
				// constructor rejects both in the same way, so the pair brackets the page setup.
				foreach(XiLogWMRChannelConfig objChannel in m_objWmrLoggerConfig.Channels)
					objChannel.AcceptChanges();

				m_objWmrLoggerConfig.AcceptChanges();

				m_objGeneralControl.PopulateVisual(m_objWmrLoggerConfig);
			}
			else
			{
				m_objGeneralControl.LoggerPhoneNumber = a_objWmrLogger.LoggerPhoneNumber;
			}

			m_objSiteDetailsControl	= new SiteDetailsControl(m_objWmrLoggerConfig);

			m_objAlarmDetailsControl = new AlarmDetailsControl();

			m_objSourcePlugIn = a_objSourcePlugIn;

			// The remote database object, which may be null when none is in use, is handed to the
			// data manager, while the local DataBase comes from the host's application info.
			object objRemoteDataBase = WmrPlugIn.GetDatabase(m_objSourcePlugIn, false);

			m_objWmrDataManager = new WmrDataManager(m_objSourcePlugIn, a_objHost, objRemoteDataBase);

			HostAppInfo objInfo = m_objSourcePlugIn.Host.GetAppInfo();

			m_objDataBase = (DataBase)objInfo.Database;

			m_strDataBaseDirectory = m_objDataBase.DataBaseLocation;

			InitializeComponent();

			this.dalleRexHeader1.LabelText = resourceManager.GetString("srProgram");

            SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);

			TreeNode objNode = m_objPropertiesControl.AddCategory(resourceManager.GetString("srSiteDetails"));

			m_objPropertiesControl.AddPage(objNode, m_objSiteDetailsControl);
			m_objPropertiesControl.AddPage(objNode, m_objGeneralControl);

			// The alarm page exists only for version 2.11 or later; btnReadConfig_Click adds it
			// later if a newer configuration is read.
			if((m_objWmrLoggerConfig != null) && (m_objWmrLoggerConfig.IsVersion2_11orGreater()))
			{
				m_objPropertiesControl.AddPage(objNode, m_objAlarmDetailsControl);
				m_objAlarmDetailsControl.PopulateVisual(m_objWmrLoggerConfig);
			}

			this.m_objPropertiesControl.SelectedPage = this.m_objSiteDetailsControl;

			// Stores the plug-in, host and logger before the progress event is hooked, and sets
			// the comms-dependent visibility of the controls.
			PopulateControl(a_objSourcePlugIn, a_objHost, a_objWmrLogger);

			this.m_objWmrDataManager.ProgressBarUpdate += new WmrDataManager.ProgressBarUpdateEventHandler(m_objWmrDataManager_ProgressBarUpdate);

            if(m_objWmrLoggerConfig != null)
            {
                m_objWmrLoggerConfig.RejectChanges();

                foreach(XiLogWMRChannelConfig objChannel in m_objWmrLoggerConfig.Channels)
                    objChannel.RejectChanges();
            }
		}

		

		#endregion

		//*******************************************************************
		// METHODS
		//*******************************************************************

		#region Protected

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		#endregion

		#region Helper Methods

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ProgramForm));
			m_btnProgram = new Button();
			dalleRexHeader1 = new DalleRexHeader();
			m_objPropertiesControl = new PropertiesControl();
			btnSaveConfig = new Button();
			btnLoadConfig = new Button();
			btnReadConfig = new Button();
			SuspendLayout();
			// 
			// m_btnProgram
			// 
			resources.ApplyResources(m_btnProgram, "m_btnProgram");
			m_btnProgram.Name = "m_btnProgram";
			m_btnProgram.Click += new EventHandler(this.m_btnProgram_Click);
			// 
			// dalleRexHeader1
			// 
			resources.ApplyResources(dalleRexHeader1, "dalleRexHeader1");
			dalleRexHeader1.LabelText = "Program";
			dalleRexHeader1.Name = "dalleRexHeader1";
			dalleRexHeader1.TextAlign = ContentAlignment.MiddleRight;
			// 
			// m_objPropertiesControl
			// 
			resources.ApplyResources(m_objPropertiesControl, "m_objPropertiesControl");
			m_objPropertiesControl.DockFillPages = false;
			m_objPropertiesControl.Name = "m_objPropertiesControl";
			m_objPropertiesControl.SelectedPage = null;
			m_objPropertiesControl.TreeWidth = 120;
			// 
			// btnSaveConfig
			// 
			resources.ApplyResources(btnSaveConfig, "btnSaveConfig");
			btnSaveConfig.Name = "btnSaveConfig";
			btnSaveConfig.Click += new EventHandler(this.btnSaveConfig_Click);
			// 
			// btnLoadConfig
			// 
			resources.ApplyResources(btnLoadConfig, "btnLoadConfig");
			btnLoadConfig.Name = "btnLoadConfig";
			btnLoadConfig.Click += new EventHandler(this.btnLoadConfig_Click);
			// 
			// btnReadConfig
			// 
			resources.ApplyResources(btnReadConfig, "btnReadConfig");
			btnReadConfig.Name = "btnReadConfig";
			btnReadConfig.Click += new EventHandler(this.btnReadConfig_Click);
			// 
			// ProgramForm
			// 
			resources.ApplyResources(this, "$this");
			BackColor = SystemColors.Control;
			Controls.Add(btnReadConfig);
			Controls.Add(btnLoadConfig);
			Controls.Add(btnSaveConfig);
			Controls.Add(m_objPropertiesControl);
			Controls.Add(dalleRexHeader1);
			Controls.Add(m_btnProgram);
			Name = "ProgramForm";
			Opacity = 0;
			Load += new EventHandler(this.ProgramForm_Load);
			Closing += new CancelEventHandler(this.ProgramForm_Closing);
			ResumeLayout(false);

		}

		/// <summary>
		/// Only a Failed response produces a message; any other response is ignored.
		/// </summary>
		private void OnProgramResult(WMRProcessResponse a_ProcessResponse)
		{
			switch(a_ProcessResponse)
			{
				case WMRProcessResponse.Failed:
					MessageBox.Show(resourceManager.GetString("srConnectionFailed"), resourceManager.GetString("srProgram"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					break;
			}
		}

		/// <summary>
		/// Builds a new progress dialog for each operation; close is blocked but cancel is allowed,
		/// and the cancel event closes the form.
		/// </summary>
		private void SetupProgressForm(string a_strTitle)
		{
			m_frmProgress					= new ProgressForm();
			m_frmProgress.SubTitleOnOff			= false;
			m_frmProgress.AllowClose			= false;
			m_frmProgress.AllowCancel			= true;
			m_frmProgress.evtCancel				+= new ProgressForm.Cancel(m_frmProgress_evtCancel);
			m_frmProgress.Title					= a_strTitle;
		}

		/// <summary>
		/// Runs ProgramWMR on a background thread so that the caller can block in ShowDialog on the
		/// progress form; IsBackground keeps the thread from holding the process open on exit.
		/// </summary>
		private void ProgramLogger(bool bUseSeparateThread)
		{
			if(bUseSeparateThread)
			{
				objThread		= new Thread(new ThreadStart(ProgramWMR));
				objThread.IsBackground = true;
				objThread.Name = "Program Logger";
				objThread.Start();
			}
			else
				ProgramWMR();
		}

		private void ProgramWMR()
		{
			bool bContinue = true;

			// The phone number typed on the general page is what the logger object uses for this
			// session.
			this.m_objWmrLogger.LoggerPhoneNumber = m_objGeneralControl.LoggerPhoneNumber;

			string strTitle				= resourceManager.GetString("srSave");
			string strConfigSaved		= resourceManager.GetString("srConfigSaved");
			string strConfigNotSaved	= resourceManager.GetString("srConfigNotSaved");			

			CultureInfo objCulture		= Thread.CurrentThread.CurrentCulture;
            

			try
			{
				if(bContinue)
				{
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(DEFAULT_CULTURE);			

					// The config is passed by ref, so the data manager may replace it. Only a
					// successful serial session saves the resulting config to the database, and
					// the save result is reported.
					if(m_objWmrDataManager.ProgramWmr(this, m_objWmrLogger, ref m_objWmrLoggerConfig, this.m_objGeneralControl.GMToffset))
					{
						if(m_objWmrLogger.CommsType == CommsType.Serial)
						{
							if(SaveWMRConfig(m_objWmrLoggerConfig))
								MessageBox.Show(strConfigSaved, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							else
								MessageBox.Show(strConfigNotSaved, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
					}
				}
			}
			catch(Exception e)
			{

				ModelessMessageBox.Show(e.Message.ToString(), resourceManager.GetString("srProgram"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			finally
			{
				// The serial connection is closed on every outcome, success or exception.
				if(m_objWmrLogger.CommsType == CommsType.Serial)
				{
					m_objWmrLogger.Disconnect();
				}

				m_objStatusBarProgressBar.Value = 0;

				m_objStatusBarProgressBar.Text = "";

				// Closing the progress form ends the modal ShowDialog in m_btnProgram_Click, so
				// this must run even after an exception.
				if(m_frmProgress != null)
					m_frmProgress.CloseEx();
				
				Thread.CurrentThread.CurrentUICulture = objCulture;

				Application.DoEvents();
			}
		}

		/// <summary>
		/// Same threading pattern as ProgramLogger, running ReadWMRConfig instead.
		/// </summary>
		private void ReadLoggerConfig(bool bUseSeparateThread)
		{
			if(bUseSeparateThread)
			{
				objThread		= new Thread(new ThreadStart(ReadWMRConfig));
				objThread.IsBackground = true;
				objThread.Name = "Read Logger Config";
				objThread.Start();
			}
			else
				ReadWMRConfig();
		}

		private void ReadWMRConfig()
		{
			CultureInfo objCulture = Thread.CurrentThread.CurrentUICulture;
				
			try
			{
				Thread.CurrentThread.CurrentUICulture									= new CultureInfo(DEFAULT_CULTURE);

				// A null result leaves the current configuration and the pages unchanged.
				XiLogWMRLoggerConfig objWMRLoggerConfig = m_objWmrDataManager.ReadWMRConfig(this, m_objWmrLogger, true);

				if(objWMRLoggerConfig != null)
				{
					// need to override previous phone number
					PWObject objWmrLoggerConfigObject = m_objDataBase.FindObject(objWMRLoggerConfig.SiteName, ObjectType.LoggerConfiguration, null, false);
					// The stored copy is looked up by the site name read from the logger; if there
					// is no stored copy, the phone number that was read is kept.
					if(objWmrLoggerConfigObject != null)
					{
						XiLogWMRLoggerConfig objOriginalLoggerConfig = (XiLogWMRLoggerConfig)m_objDataBase.GetConfigData(objWmrLoggerConfigObject, typeof(XiLogWMRLoggerConfig));
						if(objOriginalLoggerConfig != null)
							objWMRLoggerConfig.PhoneNumber = objOriginalLoggerConfig.PhoneNumber;
					}

					Thread.CurrentThread.CurrentUICulture								= objCulture;

					// Replacing the shared config here is what btnReadConfig_Click relies on when
					// it refreshes the pages after ShowDialog returns.
					m_objWmrLoggerConfig = objWMRLoggerConfig;

					foreach(XiLogWMRChannelConfig objChannel in m_objWmrLoggerConfig.Channels)
						objChannel.AcceptChanges();

					m_objWmrLoggerConfig.AcceptChanges();
				}
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message, resourceManager.GetString("srReadConfig"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			finally
			{
				// Closes the progress dialog so that the ShowDialog call in btnReadConfig_Click
				// returns, whether or not the read succeeded.
				if(m_frmProgress != null)
					m_frmProgress.CloseEx();

				Thread.CurrentThread.CurrentUICulture									= objCulture;
			}
		}

		private void PopulateControl(IPlugBI a_objSourcePlugIn, IHostBI a_objHost, WmrLogger a_objWmrLogger)
		{
			// Sets both plug-in fields to the same source plug-in.
			m_objThis				= m_objSourcePlugIn	= a_objSourcePlugIn;
			m_objHost				= a_objHost;
			m_objWmrLogger			= a_objWmrLogger;

			// A supplied configuration's phone number overrides the one on the logger object and
			// is also shown on the general page.
			if(m_objWmrLoggerConfig != null)
			{
				this.m_objWmrLogger.LoggerPhoneNumber	= m_objWmrLoggerConfig.PhoneNumber;
				this.m_objGeneralControl.LoggerPhoneNumber	= m_objWmrLoggerConfig.PhoneNumber;
			}
			
			// Reading the configuration back and setting the time are offered only over a serial
			// connection.
			this.btnReadConfig.Visible = (m_objWmrLogger.CommsType == CommsType.Serial);
			
			m_objGeneralControl.EnableTimeSetup = (m_objWmrLogger.CommsType == CommsType.Serial);

			SMSProperties.GetCommsType();

			m_objGeneralControl.UseNetworkSelection(true);
		}
			
		/// <summary>
		/// Copies the serial number, versions, description and family from the current config into
		/// the given one, because none of these come from the pages. With no current config, the
		/// argument is returned unchanged.
		/// </summary>
		private XiLogWMRLoggerConfig GetLoggerInformation(XiLogWMRLoggerConfig a_objWMRLoggerConfig)
		{
			if(m_objWmrLoggerConfig != null)
			{
				a_objWMRLoggerConfig.SerialNumber		= m_objWmrLoggerConfig.SerialNumber;
				a_objWMRLoggerConfig.SoftwareVersion	= m_objWmrLoggerConfig.SoftwareVersion;
				a_objWMRLoggerConfig.HardwareVersion	= m_objWmrLoggerConfig.HardwareVersion;
				a_objWMRLoggerConfig.LoggerDescription	= m_objWmrLoggerConfig.LoggerDescription;
				a_objWMRLoggerConfig.LoggerFamily		= m_objWmrLoggerConfig.LoggerFamily;
			}

			return a_objWMRLoggerConfig;
		}

		/// <summary>
		/// Builds a fresh configuration from what is on the pages, keeping only the identity fields
		/// from the current config.
		/// </summary>
		private XiLogWMRLoggerConfig PopulateWMRConfig()
		{
			XiLogWMRLoggerConfig objWMRLoggerConfig = null;

			WmrDataManager.CreatWMRLoggerConfig(ref objWMRLoggerConfig);

			objWMRLoggerConfig = GetLoggerInformation(objWMRLoggerConfig);

			m_objGeneralControl.PopulateLoggerConfig(ref objWMRLoggerConfig);

			m_objSiteDetailsControl.PopulateLoggerConfig(ref objWMRLoggerConfig);

			if(m_objAlarmDetailsControl != null)
				m_objAlarmDetailsControl.PopulateLoggerConfig(ref objWMRLoggerConfig);
			else
				objWMRLoggerConfig.ChangeAlarmValue = false;

			return objWMRLoggerConfig;
		}

		/// <summary>
		/// Saves to the remote database when one is in use and LoggerConfig.SaveRemote() agrees,
		/// and otherwise to the plug-in's local database. A null argument means the configuration
		/// is built from the pages.
		/// </summary>
		private bool SaveWMRConfig(XiLogWMRLoggerConfig a_objWMRConfig)
		{
			CultureInfo objCulture = Thread.CurrentThread.CurrentUICulture;

			try
			{
				bool bRemoteDataBase = false;

				if(WmrPlugIn.UsingRemoteDatabase())
					bRemoteDataBase = LoggerConfig.SaveRemote();

				if(a_objWMRConfig == null)
					a_objWMRConfig = PopulateWMRConfig();
			
				Thread.CurrentThread.CurrentUICulture										= new CultureInfo(DEFAULT_CULTURE);		

				//Populate the Logging Function Configurations
				XiLogWMRLoggingFunctionConfig[] aobjLoggingFunctionConfigurationOne			= new XiLogWMRLoggingFunctionConfig[3];
				m_objWmrDataManager.PopulateLoggingFunctionConfiguration(aobjLoggingFunctionConfigurationOne, (XiLogWMRChannelConfig)a_objWMRConfig.Channels[0], a_objWMRConfig);

				//Populate the Logging Function Configurations
				XiLogWMRLoggingFunctionConfig[] aobjLoggingFunctionConfigurationTwo			= new XiLogWMRLoggingFunctionConfig[3];
				m_objWmrDataManager.PopulateLoggingFunctionConfiguration(aobjLoggingFunctionConfigurationTwo, (XiLogWMRChannelConfig)a_objWMRConfig.Channels[1], a_objWMRConfig);

				if(!bRemoteDataBase)
				{
					// The local path casts the source plug-in to WmrPlugIn without checking its
					// type.
					return ((WmrPlugIn)m_objSourcePlugIn).PlugInDataBase.SetConfigData(a_objWMRConfig, true);
				}
				else
				{
					// The remote path returns false when the plug-in is not a WmrPlugIn or when no
					// remote database object exists.
					if(m_objSourcePlugIn is WmrPlugIn)
					{
						XmlDocument objDoc		= a_objWMRConfig.CreateXmlDoc();

						if(WmrPlugIn.RemoteDatabase != null)
                            return WmrPlugIn.RemoteDatabase.SaveSite(objDoc);
					}

					return false;
				}
			}
			catch(Exception e)
			{
				// Exceptions go back to the caller; btnSaveConfig_Click and ProgramWMR show them
				// as messages.
				throw e;
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture										= objCulture;		
			}
		}

		#endregion

		#region Progress Dialog Related Delegate Methods

		/// <summary>
		/// Each method below runs on the UI thread through BeginInvoke and assumes m_frmProgress
		/// has been created.
		/// </summary>
		private void SetTextDelegate(string a_strMessage)
		{
			m_frmProgress.Message			= a_strMessage;
		}

		private void SetValueDelegate(int a_intValue)
		{
			m_frmProgress.NoOfItems			= a_intValue;
		}

		private void SetMaxValueDelegate(int a_intMaxValue)
		{
			m_frmProgress.ProgressBarMaximum = a_intMaxValue;
		}

		private void ClearDelegate()
		{
			m_frmProgress.NoOfItems			= 0;
		}

		private void IncrementDelegate()
		{
			m_frmProgress.Increment();
		}

		private void ProgressCloseDelegate()
		{
			m_frmProgress.CloseEx();
		}

		#endregion

		//*******************************************************************
		// EVENTS HANDLERS
		//*******************************************************************

		#region Event Handlers

		private void m_btnProgram_Click(object sender, EventArgs e)
		{
			// Both pages are always verified, so both can mark their errors in one pass.
			bool siteDetailsOK = m_objSiteDetailsControl.VerifyInputControls();
			bool generalDetailsOK = m_objGeneralControl.VerifyInputControls();

			if(siteDetailsOK && generalDetailsOK)
			{
				bool bTransmitTimeChanged	= true;

				bool bContinue				= true;

				SetupProgressForm(resourceManager.GetString("srProgram"));

				// The pages then write their values into the shared config, creating it first if
				// none was loaded, read or supplied.
				if(m_objWmrLoggerConfig == null)
					WmrDataManager.CreatWMRLoggerConfig(ref m_objWmrLoggerConfig);

				m_objSiteDetailsControl.PopulateLoggerConfig(ref m_objWmrLoggerConfig);

				m_objGeneralControl.PopulateLoggerConfig(ref m_objWmrLoggerConfig);

				if(m_objAlarmDetailsControl != null)
					m_objAlarmDetailsControl.PopulateLoggerConfig(ref m_objWmrLoggerConfig);
				else
					m_objWmrLoggerConfig.ChangeAlarmValue = false;
					
				// For non-serial comms, the changed properties decide whether the transmit time
				// checks below run, and the number of queued remote messages decides whether to go
				// on. Zero messages stops the operation after telling the user.
				if(m_objWmrLogger.CommsType != CommsType.Serial)
				{
					bTransmitTimeChanged	= XiLogWmrPropertyChecker.SendMessageTransmitTime(this.m_objWmrLoggerConfig.GetModifiedProperties());

					int intMessageCount		= m_objWmrDataManager.CheckRemoteMessagesToSend(m_objWmrLoggerConfig);
				
					if(intMessageCount > 0)
					{
						if(ModelessMessageBox.Show(this, string.Format("{0} {1}", intMessageCount, resourceManager.GetString("srMessagesSent")), resourceManager.GetString("srProgram"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
							bContinue							= false;
					}
					else
					{
						ModelessMessageBox.Show(this, resourceManager.GetString("srNoMessages"), resourceManager.GetString("srProgram"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
						bContinue								= false;
					}
				}

				if(bTransmitTimeChanged)
				{
				
					if(bContinue)
					{
						// With Period 1 the transmit day is compared with tomorrow's day of the
						// month. For example, on 31 March tomorrow gives 1, so a configured Day of
						// 5 asks for confirmation.
						if(m_objWmrLoggerConfig.Period == 1)
						{
							DateTime objCurrentDate = DateTime.Now;
							int intTomorrow			= objCurrentDate.AddDays(1).Day;

							if(m_objWmrLoggerConfig.Day != intTomorrow)
							{
								if(ModelessMessageBox.Show(this, string.Format("{0} {1}\n {2}", resourceManager.GetString("srTransmitSet"), m_objWmrLoggerConfig.Day, resourceManager.GetString("srContinue")), "", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.No)
									bContinue					= false;
							}
						}
					
						// A serial logger must be connected before programming, and cancelling
						// this prompt stops the operation.
						if(m_objWmrLogger.CommsType == CommsType.Serial)
						{
							if(System.Windows.Forms.MessageBox.Show(this,resourceManager.GetString("srProgramConnectMsg"), resourceManager.GetString("srConnect"), MessageBoxButtons.OKCancel) == DialogResult.Cancel)
								bContinue				= false;
						}
					}
				}

				if(bContinue)
				{
					// The worker must be started before ShowDialog, which blocks here until the
					// worker's finally block or a cancel closes the progress form.
					this.ProgramLogger(true);

					m_frmProgress.ShowDialog(this);
				}
			}
			else
			{
				// If both pages fail, the general page is the one left selected because it is
				// assigned last.
				if(!siteDetailsOK)
					this.m_objPropertiesControl.SelectedPage	= this.m_objSiteDetailsControl;

				if(!generalDetailsOK)
					this.m_objPropertiesControl.SelectedPage	= this.m_objGeneralControl;

				MessageBox.Show(resourceManager.GetString("srInvalidEntries"));
			}
		}

		void ProgramForm_Closing(object sender, CancelEventArgs e)
		{
            // Re-enables the plug-in's Readback and Signal Strength Test menu items when the form
            // closes.
            WmrPlugIn.m_mniReadback.Enabled = true;
            WmrPlugIn.m_mniSignalStrengthTest.Enabled = true;
		}

		private void btnLoadConfig_Click(object sender, EventArgs e)
		{
			try
			{
				LoadSiteFrm objSiteFrm									= new LoadSiteFrm(WmrDataManager.WMR_NAME);				

				string strSiteName										= "";							

				if(objSiteFrm.GetSite(ref strSiteName, m_objDataBase.DataBaseLocation))
				{
					// The as cast yields null for a site whose stored data is not a WMR logger
					// configuration, and that case is reported instead of loaded.
					XiLogWMRLoggerConfig objWMRSite						= m_objDataBase.GetConfigData(strSiteName, typeof(XiLogWMRLoggerConfig), null) as XiLogWMRLoggerConfig;

					if(objWMRSite == null)
						MessageBox.Show(resourceManager.GetString("srNotWMRConfig"));
					else
					{		
						m_objWmrLoggerConfig								=	objWMRSite;

						foreach(XiLogWMRChannelConfig objChannel in m_objWmrLoggerConfig.Channels)
							objChannel.AcceptChanges();

						m_objWmrLoggerConfig.AcceptChanges();

						// All three pages are refreshed from the loaded configuration, including
						// the alarm page even if it was never added to the tree.
						m_objGeneralControl.PopulateVisual(m_objWmrLoggerConfig);
						m_objSiteDetailsControl.PopulateVisual(m_objWmrLoggerConfig);
						m_objAlarmDetailsControl.PopulateVisual(m_objWmrLoggerConfig);
					}
				}
			}
			catch(Exception e1)
			{
				MessageBox.Show(e1.Message.ToString(), resourceManager.GetString("srProgram"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}
		}

		private void btnSaveConfig_Click(object sender, EventArgs e)
		{
			try
			{
				// Passing null saves a configuration built from the current page contents, not the
				// shared config field.
				if(SaveWMRConfig(null))
					MessageBox.Show(this, resourceManager.GetString("srConfigSaved"), resourceManager.GetString("srSave"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				else
					m_objHost.ErrorMessage(true, resourceManager.GetString("srConfigNotSaved"));
			}
			catch(Exception err)
			{
				MessageBox.Show(this, err.Message);
			}
		}

		private void btnReadConfig_Click(object sender, EventArgs e)
		{

			try
			{
				if(MessageBox.Show(resourceManager.GetString("srConnectMsg"), resourceManager.GetString("srConnect"), MessageBoxButtons.OKCancel) == DialogResult.OK)
				{	
					SetupProgressForm(resourceManager.GetString("srReadConfig"));
					ReadLoggerConfig(true);

					// ShowDialog returns once ReadWMRConfig closes the form, so the pages below
					// show whatever config the read left in the shared field.
					m_frmProgress.ShowDialog(this);

					m_objSiteDetailsControl.PopulateVisual(m_objWmrLoggerConfig);
					m_objGeneralControl.PopulateVisual(m_objWmrLoggerConfig);

					if((m_objWmrLoggerConfig != null) && (m_objWmrLoggerConfig.IsVersion2_11orGreater()))
					{
						// Adds the alarm page only if it is not already in the tree, for example
						// when the form opened with no config or with a version older than 2.11.
						if(m_objPropertiesControl.GetPageNode(m_objAlarmDetailsControl.Text) == null)
						{
							TreeNode objNode = m_objPropertiesControl.GetCategoryNode(resourceManager.GetString("srSiteDetails"));
							m_objPropertiesControl.AddPage(objNode, m_objAlarmDetailsControl);
						}

						m_objAlarmDetailsControl.PopulateVisual(m_objWmrLoggerConfig);
					}
				}
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message.ToString(), resourceManager.GetString("srProgram"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}
		}

		private void ProgramForm_Load(object sender, EventArgs e)
		{
			// Pages are sized after the form has loaded, once their layout is known.
			this.m_objPropertiesControl.FitPages();
		}
		#endregion

		#region Event notifications

		/// <summary>
		/// Raised by the data manager during programming or reading, on the worker thread. Updates
		/// are dropped when no progress form exists, and Value and Max payloads are converted to
		/// int before being posted.
		/// </summary>
		private void m_objWmrDataManager_ProgressBarUpdate(object sender, ProgressBarUpdateEventArgs e)
		{
			if(m_frmProgress != null)
			{
				switch(e.ProgressType)
				{
					case enProgressType.Text:
						Progress_SetText objSetText = new Progress_SetText(this.SetTextDelegate);
						this.BeginInvoke(objSetText, new object[] {e.ProgressValue});
						break;
					case enProgressType.Value:
						Progress_SetValue objSetValue = new Progress_SetValue(SetValueDelegate);
						this.BeginInvoke(objSetValue, new object[] {Convert.ToInt32(e.ProgressValue)});
						break;
					case enProgressType.Max:
						Progress_SetMax objSetMax = new Progress_SetMax(SetMaxValueDelegate);
						this.BeginInvoke(objSetMax, new object[] {Convert.ToInt32(e.ProgressValue)});
						break;
					case enProgressType.Increment:
						Progress_Increment objInc = new Progress_Increment(IncrementDelegate);
						this.BeginInvoke(objInc);
						break;
					case enProgressType.Clear:
						Progress_Clear objClear = new Progress_Clear(ClearDelegate);
						this.BeginInvoke(objClear);
						break;
					default:
						break;
				}
			}

		}
		/// <summary>
		/// Unsubscribes before closing so the handler is not triggered again for this form; closing
		/// it returns the pending ShowDialog call.
		/// </summary>
		private void m_frmProgress_evtCancel()
		{
			if(m_frmProgress != null)
			{
				m_frmProgress.evtCancel -= new ProgressForm.Cancel(m_frmProgress_evtCancel);
				m_frmProgress.CloseEx();
			}
		}

		#endregion
	}
}
