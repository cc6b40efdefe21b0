/*
 * A plug-in that gives the host the WMR logger family's menus, context menus, property page and
 * forms, and turns messages received from WMR loggers into saved site configuration, logged data
 * and alarm events. It keeps two loggers. The direct logger works over the configured serial port
 * for local forms and commissioning mode. The SMS logger is built in Init and ApplyProperties, and
 * its response events are handled here under a lock on that logger. A menu click sets the comms
 * type, phone number and site name fields and asks the host for a form; the host then calls
 * CreateForm, which reads those fields to choose a logger and build the form. Configuration is
 * saved to a registered remote database server when running as a client, and to the local database
 * otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using Valmebex.CommonStuff;
using Valmebex.Utilities;
using Valmebex.Logger;
using Valmebex.Logger.SMS;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog;
using Valmebex.Logger.XiLog.Wmr.DB;
using Valmebex.Logger.XiLog.Wmr;

namespace Valmebex.Logger.XiLog.Wmr.UI
{
	/// <summary>
	/// Summary description for WmrPlugIn.
	/// </summary>
	public class WmrPlugIn : IPlugBI, IRemoteDatabaseClient
	{
		/// <summary>
		/// Loads localised strings from the "XiLog.Wmr.UI.Languages.Language" resources of this
		/// assembly. Every menu caption and message text in the class is fetched from it by key.
		/// </summary>
		static ResourceManagerEx resourceManager = new ResourceManagerEx("XiLog.Wmr.UI.Languages.Language", Assembly.GetExecutingAssembly());

		/// <summary>
		/// Sites of the WMR family, refreshed by RetrieveWMRLoggers just before the host creates
		/// the EnterPhoneNumber form. CreateForm hands this list to that form.
		/// </summary>
		private ArrayList m_arAvailableWMRLoggers = new ArrayList();
		/// <summary>
		/// Phone number of the logger the next form talks to. CreateForm copies it into the chosen
		/// logger's LoggerPhoneNumber, so it must be set before the form is requested. The local
		/// main-menu entries set it to empty.
		/// </summary>
		private string m_strPhoneNumber = "";
		/// <summary>
		/// Site name passed to the Readback and SignalStrength forms. ExecuteForm falls back to the
		/// phone number when the chosen entry has no site name.
		/// </summary>
		private string m_strSiteName = "";
		/// <summary>
		/// Counts "initialisedatabasefinished" commands. Exec returns true only when the count
		/// reaches 1, so later commands of that kind return false.
		/// </summary>
		private int m_intInitialised;

		/// <summary>
		/// Only the properties and the direct logger exist after construction. The database and the
		/// SMS logger are set up later, in IPlugBI.Init.
		/// </summary>
		public WmrPlugIn()
		{
			// siteNumber is passed by ref, so the value WmrProperties leaves in it becomes the
			// direct logger's serial port. It stays 1 if the constructor does not write to it.
			byte siteNumber = 0x01;
			m_objWmrProperties = new WmrProperties( ref siteNumber );
			m_objWmrLogger = new WmrLogger( CommsType.Direct );
			m_objWmrLogger.SerialPort.Settings.Port = siteNumber;
		}

		#region Local Methods

		/// <summary>
		/// Created on the first call to CreatePropertyPages and reused on every later call.
		/// </summary>
		private WmrPropertiesControl m_objWmrPropertiesControl;
		private WmrProperties m_objWmrProperties;

		/// <summary>
		/// Each call builds a new SMS logger, wires its response and send events to this class, and
		/// gives it the plug-in database. Because the logger is assigned its Database here, the
		/// call has to come after Init sets m_objDataBase. Each call replaces m_objWmrSMSLogger,
		/// which is also the object the response handlers lock on.
		/// </summary>
		private void CreateWmrLogger()
		{
			// GetGSMOrInternetCommunications returns only SMS or GPRS, so the else branch is the
			// GPRS case.
			if ( GetGSMOrInternetCommunications() == CommsType.SMS)
			{
				SMSProperties smsProperties = new SMSProperties();
				// The SMS logger is constructed with the current EnableSMS setting as its second
				// argument.
				bool blnUseLocalNumber = smsProperties.EnableSMS;
				m_objWmrSMSLogger = new WmrLogger(CommsType.SMS, blnUseLocalNumber);
			}
			else
			{
				m_objWmrSMSLogger = new WmrLogger(CommsType.GPRS);
			}
			m_objWmrSMSLogger.AlarmResponseReceived += new AlarmResponseReceivedHandler( m_objWmrSMSLogger_AlarmResponseReceived ); //lint !e1521 Trap Alarm event
			m_objWmrSMSLogger._10BitWMRMessageResponseReceived+=new _10BitWMRMessageResponseReceivedHandler(m_objWmrSMSLogger__10BitWMRMessageResponseReceived); //lint !e1521
			m_objWmrSMSLogger.BasicOperatingParametersResponseReceived+=new BasicOperatingParametersResponseReceivedHandler(m_objWmrSMSLogger_BasicOperatingParametersResponseReceived); //lint !e1521
			m_objWmrSMSLogger.ChannelConfigurationDigitalResponseReceived+=new ChannelConfigurationDigitalResponseReceivedHandler(m_objWmrSMSLogger_ChannelConfigurationDigitalResponseReceived); //lint !e1521
			m_objWmrSMSLogger.FlowIndexResponseReceived+=new FlowIndexResponseReceivedHandler(m_objWmrSMSLogger_FlowIndexResponseReceived); //lint !e1521
			m_objWmrSMSLogger.LoggerDateTimeResponseReceived+=new LoggerDateTimeResponseReceivedHandler(m_objWmrSMSLogger_LoggerDateTimeResponseReceived); //lint !e1521
			m_objWmrSMSLogger.LoggerInformationResponseReceived+=new LoggerInformationResponseReceivedHandler(m_objWmrSMSLogger_LoggerInformationResponseReceived);
			m_objWmrSMSLogger.MessageReceiveTimeResponseReceived+=new MessageReceiveTimeResponseReceivedHandler(m_objWmrSMSLogger_MessageReceiveTimeResponseReceived); //lint !e1521
			m_objWmrSMSLogger.MessageTransmitTimeResponseReceived+=new MessageTransmitTimeResponseReceivedHandler(m_objWmrSMSLogger_MessageTransmitTimeResponseReceived); //lint !e1521
			m_objWmrSMSLogger.NotesResponseReceived+=new NotesResponseReceivedHandler(m_objWmrSMSLogger_NotesResponseReceived); //lint !e1521
			m_objWmrSMSLogger.SignalTestResponseReceived+=new SignalTestResponseReceivedHandler(m_objWmrSMSLogger_SignalTestResponseReceived); //lint !e1521
			m_objWmrSMSLogger.SignalTestResultsResponseReceived+=new SignalTestResultsResponseReceivedHandler(m_objWmrSMSLogger_SignalTestResultsResponseReceived); //lint !e1521

			// Outgoing SMS text from this logger is routed through m_objWmrSMSLogger_OnSendSMS
			// rather than sent directly.
			m_objWmrSMSLogger.OnSendSMS += new SMSLogger.SendSMSMessage( m_objWmrSMSLogger_OnSendSMS );
			m_objWmrSMSLogger.Database = m_objDataBase;
		}

		/// <summary>
		/// SMS go through the remote database server once one has registered through the
		/// "remotedatabase" command, and to the SMS service until then.
		/// </summary>
		void m_objWmrSMSLogger_OnSendSMS(string msg, string phoneNumber)
		{
			// m_RemoteDatabase is static, so once any instance registers a server through
			// "remotedatabase", every instance sends SMS through that server.
			if (m_RemoteDatabase != null)
				m_RemoteDatabase.SendSMS( msg, phoneNumber );
			else
				m_objWmrSMSLogger.FireMessageForSMSServer( msg, phoneNumber );
		}

		/// <summary>
		/// Runs when Exec receives "executephonenumber" with the result of the EnterPhoneNumber
		/// form. With a site object, it stores that site's name and phone number, loads the site's
		/// configuration and opens the form whose ID was passed to RetrieveWMRLoggers. Without a
		/// site object, it only re-enables the menus that the remote menu click had disabled.
		/// </summary>
		private void ExecuteForm(PhoneNumberReturnObject a_objReturn)
		{
			if ( a_objReturn.PWobject != null )
			{
				if (a_objReturn.SiteName != "")
				{
					m_strSiteName = a_objReturn.SiteName;
				}
				else
				{
					m_strSiteName = a_objReturn.PhoneNumber;
				}
				m_strPhoneNumber = a_objReturn.PhoneNumber;
				
				// The result is null when the chosen site has no configuration of this type. The
				// Program and Readback branches test for that case.
				XiLogWMRLoggerConfig objWmrConfig = (XiLogWMRLoggerConfig)m_objDataBase.GetConfigData( a_objReturn.PWobject, typeof( XiLogWMRLoggerConfig ) );
				// ReturnFormID carries the FormID that RetrieveWMRLoggers passed to the
				// EnterPhoneNumber form. EnterPhoneNumber itself has no case here, so it opens
				// nothing.
				FormID enFormID = (FormID)a_objReturn.ReturnFormID;
			
				switch ( enFormID )
				{
					case FormID.SignalStrength:
						DisplaySignalStrength();
						break;
				
					case FormID.Program:
						// A configuration is handed to the Program form only when it has a site
						// name. Otherwise the form opens with no configuration.
						if (objWmrConfig != null && objWmrConfig.SiteName != "")
						{
							DisplayProgramForm(objWmrConfig);
						}
						else
						{
							DisplayProgramForm();
						}
						break;

					case FormID.Readback:
						if (objWmrConfig != null && objWmrConfig.SiteName != "")
						{
							// For a logger with a virtual site, the chosen name decides the
							// channel. For example, with SiteName "North" and VirtualSiteName
							// "North - B", choosing "North - B" opens channel B. If the two names
							// are equal, both requests run (B, then A). If the chosen name matches
							// neither, no form opens.
							if (objWmrConfig.HasVirtualSite)
							{
								if (objWmrConfig.VirtualSiteName == a_objReturn.SiteName)
								{
									DisplayReadbackForm(ReadbackForm.ReadbackChannel.Channel_B);
								}
								if (objWmrConfig.SiteName == a_objReturn.SiteName)
								{
									DisplayReadbackForm(ReadbackForm.ReadbackChannel.Channel_A);
								}
							}
							else
							{
								DisplayReadbackForm(ReadbackForm.ReadbackChannel.Channel_A);
							}
						}
						else
						{
							// When no configuration is stored, the Readback form lets the user
							// pick the channel.
							DisplayReadbackForm(ReadbackForm.ReadbackChannel.Channel_UserSelect);
						}
						break;
				}
			}
			else
			{
				// Only the Program and Readback cases restore menus here. A signal strength
				// request that returns without a site leaves the menus as they were.
				switch ( (FormID)a_objReturn.ReturnFormID )
				{
					case FormID.Program:
						ProgramMenus(true);
						break;

					case FormID.Readback:
						ReadbackMenus(true);
						break;
				}
			}
		}

		#endregion

		#region Communications

		/// <summary>
		/// Set by each menu or context click before a form is requested. CreateForm uses it to
		/// choose between the direct and SMS loggers.
		/// </summary>
		private CommsType m_enCommsType;
		/// <summary>
		/// Shared by the remote forms, the response handlers, the gap-fill requests and the signal
		/// test message boxes. The response handlers and SendFillGapsMessages lock on this object.
		/// </summary>
		private WmrLogger m_objWmrSMSLogger;
		/// <summary>
		/// Direct (serial) logger. Its port comes from the WMR properties in the constructor, Init
		/// and ApplyProperties.
		/// </summary>
		private WmrLogger m_objWmrLogger;

		/// <summary>
		/// The host database assigned in Init. GetDatabase returns it when no remote database is in
		/// use.
		/// </summary>
		public DalleRex.DataBaseLibrary.DataBase PlugInDataBase
		{
			get { return m_objDataBase; }
		}

		private DataBase m_objDataBase;

		/// <summary>
		/// Returns GPRS only when SMS is enabled and Internet is also set; every other case gives
		/// SMS. For example, EnableSMS false with Internet true still gives SMS.
		/// </summary>
		private CommsType GetGSMOrInternetCommunications()
		{
			SMSProperties smsProperties = new SMSProperties();
			if (smsProperties.EnableSMS)
			{
				if (smsProperties.Internet)
				{
					return CommsType.GPRS;
				}
				return CommsType.SMS;
			}
			return CommsType.SMS;
		}

		/// <summary>
		/// Re-reads the SMS settings on every call and pushes the result to the SMS logger. Remote
		/// clicks call it, and so does CreateForm for any SMS or GPRS form.
		/// </summary>
		private void SetGSMOrInternetCommunications()
		{
			m_enCommsType = GetGSMOrInternetCommunications();
			m_objWmrSMSLogger.SetCommsType( m_enCommsType );
		}

		#endregion

		#region Form Management

		/// <summary>
		/// Passing false disables the Program and Signal Strength menus while a readback is being
		/// set up, and passing true re-enables them. CreateMenus must have run first, because these
		/// static items are null until then. Every call also records Readback as the last form
		/// created.
		/// </summary>
		private void ReadbackMenus( bool a_blnEnable )
		{
			m_mniProgram.Enabled = a_blnEnable;
			m_mniSignalStrengthTest.Enabled = a_blnEnable;
			LastFormCreated = FormID.Readback;
		}

		/// <summary>
		/// The Program counterpart of ReadbackMenus: it toggles the Readback and Signal Strength
		/// menus and records Program as the last form created.
		/// </summary>
		private void ProgramMenus( bool a_blnEnable )
		{
			m_mniReadback.Enabled = a_blnEnable;
			m_mniSignalStrengthTest.Enabled = a_blnEnable;
			LastFormCreated = FormID.Program;
		}

		/// <summary>
		/// Each read asks the host for this plug-in's open form with that ID. It returns null when
		/// no such form is open or when the form is of another type.
		/// </summary>
		public ProgramForm frmProgram
		{
			get
			{
				return m_objHost.GetPlugInForm( this, (int) FormID.Program ) as ProgramForm;
			}
		}

		public ReadbackForm frmReadback
		{
			get
			{
				return m_objHost.GetPlugInForm( this, (int) FormID.Readback ) as ReadbackForm;
			}
		}

		public SignalStrengthTestForm frmSignalStrengthTest
		{
			get
			{
				return m_objHost.GetPlugInForm( this, (int) FormID.SignalStrength ) as SignalStrengthTestForm;
			}
		}

		/// <summary>
		/// Lets a response handler have a signal message box built on the main form's thread by
		/// passing this delegate to MainForm.Invoke.
		/// </summary>
		private delegate void ShowSignalMessage ( string strMessage, string strTitle, string strPhone );

		/// <summary>
		/// Opening any one of the Signal Strength, Readback and Program forms closes open forms of
		/// the other two kinds. The new form is requested first and the others are closed
		/// afterwards.
		/// </summary>
		private void DisplaySignalStrength()
		{
			m_objHost.CreatePlugInForm( this, (int) FormID.SignalStrength );
			if(frmReadback != null)
			{
				frmReadback.Close();
			}
			if(frmProgram != null)
			{
				frmProgram.Close();
			}
		}

		/// <summary>
		/// Runs on the main form's thread through Invoke and shows a modeless MDI child. Its Yes
		/// button asks the logger at strPhone for its signal test results.
		/// </summary>
		private void SignalTestReceived( string strMessage, string strTitle, string strPhone )
		{
			SignalMsgBox objMsg = new SignalMsgBox( this, strMessage, strTitle, strPhone );
			objMsg.YesClickedEvent += new SignalMsgBox.YesClicked(TestReceived_YesClickedEvent);
			objMsg.MdiParent = m_objHost.MainForm;
			objMsg.Show();
		}

		/// <summary>
		/// Same as SignalTestReceived, except that Yes turns commissioning mode off on the logger
		/// at strPhone.
		/// </summary>
		private void SignalResultsReceived( string strMessage, string strTitle, string strPhone )
		{
			SignalMsgBox objMsg = new SignalMsgBox( this, strMessage, strTitle, strPhone );
			objMsg.YesClickedEvent += new SignalMsgBox.YesClicked(TestResults_YesClickedEvent);
			objMsg.MdiParent = m_objHost.MainForm;
			objMsg.Show();
		}

		/// <summary>
		/// The channel goes to the host as form data. CreateForm casts it back to
		/// ReadbackForm.ReadbackChannel.
		/// </summary>
		private void DisplayReadbackForm(ReadbackForm.ReadbackChannel a_enReadBackChnl)
		{
			m_objHost.CreatePlugInForm(this, (int) FormID.Readback, a_enReadBackChnl);
			if(frmProgram != null)
			{
				frmProgram.Close();
			}
			if(frmSignalStrengthTest != null)
			{
				frmSignalStrengthTest.Close();
			}
		}

		/// <summary>
		/// Builds a configuration from the XML document and opens the Program form with it. This is
		/// the path taken by the public Program method.
		/// </summary>
		private void ProgramWmr(XmlDocument xmlDoc)
		{
			XiLogWMRLoggerConfig objConfigData = new XiLogWMRLoggerConfig();
			objConfigData.LoadXMLData( xmlDoc );
			DisplayProgramForm(objConfigData);
		}

		private void DisplayProgramForm()
		{
			DisplayProgramForm(null);
		}

		/// <summary>
		/// CreateForm casts this argument to XiLogWMRLoggerConfig, so it must be either that type
		/// or null.
		/// </summary>
		private void DisplayProgramForm(object a_objWMRLoggerConfig)
		{
			m_objHost.CreatePlugInForm( this, (int) FormID.Program, a_objWMRLoggerConfig );

			if(frmReadback != null)
			{
				frmReadback.Close();
			}
			if(frmSignalStrengthTest != null)
			{
				frmSignalStrengthTest.Close();
			}
		}

		/// <summary>
		/// Refreshes the list of WMR-family sites, then asks the host for the EnterPhoneNumber
		/// form. The requested FormID travels with that form and comes back through
		/// "executephonenumber" to ExecuteForm. A failure while creating the form is reported
		/// through the host's ErrorMessage.
		/// </summary>
		private void RetrieveWMRLoggers(FormID a_enReturnFormID)
		{
			m_arAvailableWMRLoggers.Clear();
			m_arAvailableWMRLoggers = m_objDataBase.Manager.LookUpFamilySites(WmrDataManager.WMR_NAME);
			try
			{
				m_objHost.CreatePlugInForm( this, (int) FormID.EnterPhoneNumber, a_enReturnFormID );
			}
			catch(Exception e)
			{
				m_objHost.ErrorMessage( true, e.Message + "RetrieveWMRLoggers" );
			}
		}

		#endregion

		#region Static members

		/// <summary>
		/// Static, so the value is shared by all instances. It is set by ReadbackMenus,
		/// ProgramMenus and the signal strength menu click.
		/// </summary>
		static public WmrPlugIn.FormID LastFormCreated = WmrPlugIn.FormID.Readback;

		#endregion

		#region MenuItems

		//**************************************
		// MenuItem creation and events.
		public static PWMenuItem m_mniCommissioningModeOff = null;
		/// <summary>
		/// These static items are overwritten every time the host reads MenuItems, since each read
		/// calls CreateMenus.
		/// </summary>
		public static PWMenuItem m_mniCommissioningModeOn = null;
		public static PWMenuItem m_mniSignalStrengthTest = null;
		public static PWMenuItem m_mniCommissioningMode = null;
		public static PWMenuItem m_mniReadbackRemote = null;
		public static PWMenuItem m_mniReadbackLocal = null;
		public static PWMenuItem m_mniProgramRemote = null;
		public static PWMenuItem m_mniProgramLocal = null;
		public static PWMenuItem m_mniReadback = null;
		public static PWMenuItem m_mniProgram = null;

		/// <summary>
		/// The second argument of each sub-item matches the caption of the item it is added under,
		/// and the four top-level items use srWmr. Only the leaf items get Click handlers.
		/// </summary>
		private PWMenuItem[] CreateMenus()
		{
			m_mniProgram = new PWMenuItem( resourceManager.GetString("srProgram"), resourceManager.GetString("srWmr"), this );
			m_mniProgramLocal = new PWMenuItem( resourceManager.GetString("srProgramLocal") + "...", resourceManager.GetString("srProgram"), this );
			m_mniProgramLocal.Click += new EventHandler(m_mniProgramLocal_Click);
			m_mniProgramRemote = new PWMenuItem( resourceManager.GetString("srProgramRemote") + "...",  resourceManager.GetString("srProgram"), this );
			m_mniProgramRemote.Click += new EventHandler(m_mniProgramRemote_Click);
			m_mniProgramRemote.Enabled = true;
			m_mniProgram.MenuItems.Add( m_mniProgramLocal );
			m_mniProgram.MenuItems.Add( m_mniProgramRemote );

			m_mniReadback = new PWMenuItem( resourceManager.GetString("srReadback"), resourceManager.GetString("srWmr"), this );
			m_mniReadbackLocal = new PWMenuItem( resourceManager.GetString("srReadbackLocal") + "...", resourceManager.GetString("srReadback"), this );
			m_mniReadbackLocal.Click += new EventHandler(m_mniReadbackLocal_Click);
			m_mniReadbackRemote = new PWMenuItem( resourceManager.GetString("srReadbackRemote") + "...",  resourceManager.GetString("srReadback"), this );
			m_mniReadbackRemote.Click += new EventHandler(m_mniReadbackRemote_Click);
			m_mniReadback.MenuItems.Add( m_mniReadbackLocal );
			m_mniReadback.MenuItems.Add( m_mniReadbackRemote );

			m_mniCommissioningModeOn = new PWMenuItem( resourceManager.GetString("srOn"), resourceManager.GetString("srCommissionMode"), this );
			m_mniCommissioningModeOn.Click += new EventHandler(m_mniCommissioningModeOn_Click);
			m_mniCommissioningModeOff = new PWMenuItem( resourceManager.GetString("srOff"), resourceManager.GetString("srCommissionMode"), this );
			m_mniCommissioningModeOff.Click += new EventHandler(m_mniCommissioningModeOff_Click);
			m_mniCommissioningMode = new PWMenuItem( resourceManager.GetString("srCommissionMode"), resourceManager.GetString("srWmr"), this );
			m_mniCommissioningMode.MenuItems.Add( m_mniCommissioningModeOn );
			m_mniCommissioningMode.MenuItems.Add( m_mniCommissioningModeOff );

			m_mniSignalStrengthTest = new PWMenuItem( resourceManager.GetString("srSignalStrengthTest") + "...", resourceManager.GetString("srWmr"), this );
			m_mniSignalStrengthTest.Click += new EventHandler(m_mniSignalStrengthTest_Click);

			// Only these four top-level items are returned; the sub-items are reached through
			// their MenuItems collections.
			PWMenuItem[] arMenuItems = {m_mniProgram,
										   m_mniReadback,
										   m_mniSignalStrengthTest,
										   m_mniCommissioningMode};
			return arMenuItems;
		}

		// Enum to allow us to remember which form we were creating.
		public enum FormID
		{
			/// <summary>
			/// The implicit values are Program = 0, Readback = 1, SignalStrength = 2 and
			/// EnterPhoneNumber = 3. They are passed to the host as ints and cast back in
			/// CreateForm.
			/// </summary>
			Program,
			Readback,
			SignalStrength,
			EnterPhoneNumber
		}

		/// <summary>
		/// Context-menu entry on a site: it opens the Program form over the direct logger. The
		/// phone number is taken from the site's stored configuration and the site name from the
		/// site object, so the clicked site is expected to have a configuration.
		/// </summary>
		private void m_objProgramLocalContext_Click(object sender, PWContextMenuClickedEventArgs e)
		{
			//Initialise this one.
			ProgramMenus( false );  // Disable possibly a Readback form being opened as well
			m_enCommsType = CommsType.Direct;

			XiLogWMRLoggerConfig objWmrConfig = 
				(XiLogWMRLoggerConfig)m_objDataBase.GetConfigData( e.PWObject, typeof( XiLogWMRLoggerConfig ) ); //lint !e1516 !e27
			
			m_strPhoneNumber = objWmrConfig.PhoneNumber;
			m_strSiteName = e.PWObject.Name;
			
			DisplayProgramForm( (object)objWmrConfig );
		}

		/// <summary>
		/// Same as the local context click, except that the comms type is taken from the current
		/// SMS settings, so the SMS logger is used.
		/// </summary>
		private void m_objProgramRemoteContext_Click(object sender, PWContextMenuClickedEventArgs e)
		{
			ProgramMenus( false );
			SetGSMOrInternetCommunications();

			XiLogWMRLoggerConfig objWmrConfig = 
				(XiLogWMRLoggerConfig)m_objDataBase.GetConfigData( e.PWObject, typeof( XiLogWMRLoggerConfig ) ); //lint !e1516 !e27
				
			m_strPhoneNumber = objWmrConfig.PhoneNumber;
			m_strSiteName = e.PWObject.Name;
			
			DisplayProgramForm( (object)objWmrConfig);
		}

		/// <summary>
		/// Opens a remote readback for the clicked site. The channel is always left for the user to
		/// pick, whatever the site's configuration says.
		/// </summary>
		private void m_objReadbackRemoteContext_Click(object sender, PWContextMenuClickedEventArgs e)
		{
			ReadbackMenus( false );
			SetGSMOrInternetCommunications();
				
			XiLogWMRLoggerConfig objWmrConfig = 
				(XiLogWMRLoggerConfig)m_objDataBase.GetConfigData( e.PWObject, typeof( XiLogWMRLoggerConfig ) ); //lint !e1516 !e27
			m_strPhoneNumber = objWmrConfig.PhoneNumber;
			m_strSiteName = e.PWObject.Name;

			DisplayReadbackForm(ReadbackForm.ReadbackChannel.Channel_UserSelect);
		}

		/// <summary>
		/// Local counterpart of the remote readback context click; it uses the direct logger.
		/// </summary>
		private void m_objReadbackLocalContext_Click(object sender, PWContextMenuClickedEventArgs e)
		{
			ReadbackMenus( false );
			m_enCommsType = CommsType.Direct;

			XiLogWMRLoggerConfig objWmrConfig = 
				(XiLogWMRLoggerConfig)m_objDataBase.GetConfigData( e.PWObject, typeof( XiLogWMRLoggerConfig ) ); //lint !e1516 !e27
			m_strPhoneNumber = objWmrConfig.PhoneNumber;
			m_strSiteName = e.PWObject.Name;

			DisplayReadbackForm(ReadbackForm.ReadbackChannel.Channel_UserSelect);
		}

		/// <summary>
		/// Local readback from the main menu. It clears the phone number and site name so the form
		/// starts without a site, and it acts only when the sender is a PWMenuItem.
		/// </summary>
		private void m_mniReadbackLocal_Click(object sender, EventArgs e)
		{
			ReadbackMenus( false );
			m_enCommsType = CommsType.Direct;
			PWMenuItem mniReadback = sender as PWMenuItem;
			if (mniReadback != null)
			{
				m_strPhoneNumber = "";
				m_strSiteName = "";
				DisplayReadbackForm(ReadbackForm.ReadbackChannel.Channel_UserSelect);
			}
		}

		/// <summary>
		/// The form opens only after the user picks a logger from the EnterPhoneNumber form, which
		/// leads to ExecuteForm with FormID.Readback.
		/// </summary>
		private void m_mniReadbackRemote_Click(object sender, EventArgs e)
		{
			ReadbackMenus( false );
			SetGSMOrInternetCommunications();
			RetrieveWMRLoggers(FormID.Readback);
		}

		/// <summary>
		/// Local program from the main menu. It clears the phone number and site name and opens the
		/// Program form with no configuration.
		/// </summary>
		private void m_mniProgramLocal_Click(object sender, EventArgs e)
		{
			ProgramMenus( false );
			m_enCommsType = CommsType.Direct;
			PWMenuItem mniProgram = sender as PWMenuItem;
			if (mniProgram != null)
			{
				m_strPhoneNumber = "";
				m_strSiteName = "";
				DisplayProgramForm();
			}
		}

		/// <summary>
		/// The Program form opens later, through ExecuteForm, once a logger has been chosen.
		/// </summary>
		private void m_mniProgramRemote_Click(object sender, EventArgs e)
		{
			ProgramMenus( false );
			SetGSMOrInternetCommunications();
			
			RetrieveWMRLoggers(FormID.Program);
		}

		/// <summary>
		/// The Yes/No prompt decides the path. Yes sets SMS and asks the user to pick a logger,
		/// whose form then opens through ExecuteForm; No sets Direct and opens the form at once.
		/// The comms type is set before either request so that CreateForm picks the matching
		/// logger.
		/// </summary>
		private void m_mniSignalStrengthTest_Click(object sender, EventArgs e)
		{
			LastFormCreated = FormID.SignalStrength;
			if (ModelessMessageBox.Show( m_objHost.MainForm, resourceManager.GetString("srSMSSignalTest"), "", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				m_enCommsType = CommsType.SMS;
				RetrieveWMRLoggers(FormID.SignalStrength);
			}
			else
			{
				m_enCommsType = CommsType.Direct;
				DisplaySignalStrength();
			}
		}

		/// <summary>
		/// Temporarily points the shared SMS logger at the phone number from the message box, sends
		/// a commissioning-mode-off request, then restores the previous number.
		/// </summary>
		private void TestResults_YesClickedEvent(string strPhoneNumber)
		{
			string phoneNumber = m_objWmrSMSLogger.LoggerPhoneNumber;
			m_objWmrSMSLogger.LoggerPhoneNumber = strPhoneNumber;
			m_objWmrSMSLogger.SetCommissioningMode(false);
			m_objWmrSMSLogger.LoggerPhoneNumber = phoneNumber;
		}

		/// <summary>
		/// An open Signal Strength form asks for the results itself. Otherwise the request goes
		/// through the shared SMS logger with its phone number swapped in the same way as in
		/// TestResults_YesClickedEvent.
		/// </summary>
		private void TestReceived_YesClickedEvent(string strPhoneNumber)
		{
			if (frmSignalStrengthTest != null)
			{
				frmSignalStrengthTest.RequestSignalStrengthTestResults();
			}
			else
			{
				string phoneNumber = m_objWmrSMSLogger.LoggerPhoneNumber;
				m_objWmrSMSLogger.LoggerPhoneNumber = strPhoneNumber;
				m_objWmrSMSLogger.RequestSignalTestResults();
				m_objWmrSMSLogger.LoggerPhoneNumber = phoneNumber;
			}
		}

		/// <summary>
		/// Always uses the direct logger on its configured port. A failed connect, a false result
		/// or an exception from Connect each show srConnectionFailed. An exception from
		/// SetCommissioningMode shows its own message, and Disconnect still runs after any outcome
		/// of the inner block.
		/// </summary>
		private void m_mniCommissioningModeOff_Click(object sender, EventArgs e)
		{
			try
			{
				if (m_objWmrLogger.Connect( m_objHost.MainForm, m_objWmrLogger.SerialPort.Settings.Port))
				{
					try
					{
						if(m_objWmrLogger.SetCommissioningMode(false))
						{
							ModelessMessageBox.Show(m_objHost.MainForm, string.Format("{0} {1}",resourceManager.GetString("srCommissionMode"), resourceManager.GetString("srOff")), resourceManager.GetString("srCommissionMode"), MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						else
						{
							ModelessMessageBox.Show(m_objHost.MainForm, resourceManager.GetString("srConnectionFailed"), resourceManager.GetString("srCommissionMode"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
					}
					catch (Exception err)
					{	
						ModelessMessageBox.Show(err.Message);
					}
					m_objWmrLogger.Disconnect();
				}
				else
				{
					ModelessMessageBox.Show(m_objHost.MainForm, resourceManager.GetString("srConnectionFailed"), resourceManager.GetString("srCommissionMode"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			catch
			{
				ModelessMessageBox.Show(m_objHost.MainForm, resourceManager.GetString("srConnectionFailed"), resourceManager.GetString("srCommissionMode"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Same sequence as the Off handler, but it sets commissioning mode on.
		/// </summary>
		private void m_mniCommissioningModeOn_Click(object sender, EventArgs e)
		{
			try
			{
				if (m_objWmrLogger.Connect( m_objHost.MainForm, m_objWmrLogger.SerialPort.Settings.Port))
				{
					try
					{
						if(m_objWmrLogger.SetCommissioningMode(true))
						{
							ModelessMessageBox.Show(m_objHost.MainForm, string.Format("{0} {1}",resourceManager.GetString("srCommissionMode"), resourceManager.GetString("srOn")), resourceManager.GetString("srCommissionMode"), MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						else
						{
							ModelessMessageBox.Show(m_objHost.MainForm, resourceManager.GetString("srConnectionFailed"), resourceManager.GetString("srCommissionMode"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
					}
					catch (Exception err)
					{	
						ModelessMessageBox.Show(err.Message);
					}
					m_objWmrLogger.Disconnect();
				}
				else
				{
					ModelessMessageBox.Show(m_objHost.MainForm, resourceManager.GetString("srConnectionFailed"), resourceManager.GetString("srCommissionMode"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			catch
			{
				ModelessMessageBox.Show(m_objHost.MainForm, resourceManager.GetString("srConnectionFailed"), resourceManager.GetString("srCommissionMode"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		#endregion // MenuItems

		#region Receive Response Events

		/// <summary>
		/// Finds or creates the configuration for the sender's number. If the reported main site
		/// name differs, it first saves the configuration as it stands with an empty phone number,
		/// then restores the number in memory. It then copies the reported fields and records the
		/// site name as the "MainSite" custom value. For example, stored "Pump A" and reported
		/// "Pump B" set MainSite on the site found by the name "Pump B".
		/// </summary>
		private void m_objWmrSMSLogger_BasicOperatingParametersResponseReceived(object sender, BasicOperatingParametersResponseEventArgs e)
		{
			lock (m_objWmrSMSLogger)
			{
				try
				{
					bool blnMainSiteChanged = false;
					PWObject objPW = null;
					XiLogWMRLoggerConfig objWmrConfig = FindLoggerByPhoneNumber( e.PhoneNumber, true, ref objPW );

					if (objWmrConfig.SiteName != e.SiteNameA)
					{
						string oldNumber = objWmrConfig.PhoneNumber;
						objWmrConfig.PhoneNumber = "";
						SaveConfig(objWmrConfig);
						objWmrConfig.PhoneNumber = oldNumber;
						blnMainSiteChanged = true;
					}

					objWmrConfig.SiteName = e.SiteNameA;
					objWmrConfig.HostNumber = e.HostNumber;
					objWmrConfig.VirtualSiteName = e.SiteNameB;
					objWmrConfig.MeterNumberA = e.MeterNumberA;
					objWmrConfig.MeterNumberB = e.MeterNumberB;
					objWmrConfig.AlarmNumber = e.MobileNumber;

					//Set up the site grouping already, so when the user goes to add a new site, it is nicely ready for him.
					if (objPW == null || blnMainSiteChanged == true)
					{
						// Used when the phone lookup found no site object or the main site name
						// changed. The site is looked up by the new SiteName.
						PWObject parentSite = m_objDataBase.FindObject( objWmrConfig.SiteName, ObjectType.Site, m_objDataBase.RootPWObject, true );
						if (parentSite.CustomValues.ContainsKey("MainSite"))
						{
							parentSite.CustomValues["MainSite"] = objWmrConfig.SiteName;
						}
						else
						{
							parentSite.CustomValues.Add("MainSite", objWmrConfig.SiteName);
						}
					}
					else
					{
						if (objPW.CustomValues.ContainsKey("MainSite"))
						{
							objPW.CustomValues["MainSite"] = objWmrConfig.SiteName;
						}
						else
						{
							objPW.CustomValues.Add("MainSite", objWmrConfig.SiteName);
						}
					}

					// The success text is shown on the SMS or Internet message channel to match
					// the SMS logger's comms type, but only when the save succeeds.
					string msg = string.Format("{0} {1}", objWmrConfig.SiteName, resourceManager.GetString("srLoggerSetupSaved"));
					if ( SaveConfig(objWmrConfig) )
					{
						if (m_objWmrSMSLogger.CommsType == CommsType.SMS)
						{
							m_objHost.Message( msg );
						}
						else
						{
							m_objHost.InternetMessage( msg );
						}
					}
				}
				catch (Exception ex)
				{
					string strMsg = string.Format("{0} : {1} {2}", e.PhoneNumber.LocalNumber, resourceManager.GetString("srSaveFailed"), ex.Message);
					m_objHost.ErrorMessage(true, strMsg);
				}
			}
		}

		/// <summary>
		/// siteName always ends up as the main site name. msg is the site the data is saved to: the
		/// virtual site name for channel 1 when SensorType is 12 (the same test that sets
		/// HasVirtualSite in the channel configuration handler), and the main site name otherwise.
		/// If no configuration is known, both stay as the sender's local number.
		/// </summary>
		private void m_objWmrSMSLogger__10BitWMRMessageResponseReceived(object sender, _10BitWMRMessageResponseEventArgs e)
		{
			lock (m_objWmrSMSLogger)
			{
				try
				{
					string msg = e.PhoneNumber.LocalNumber;
					string siteName = msg;

					XiLogWMRLoggerConfig objWmrConfig = FindLoggerByPhoneNumber( e.PhoneNumber, true );
					if (objWmrConfig != null)
					{
						siteName = objWmrConfig.SiteName;
						if (objWmrConfig.SensorType == 12) //Has virtual sites, so use the appropriate site name to save the data to.
						{
							if (e.Channel == 1)
							{
								msg = objWmrConfig.VirtualSiteName;
							}
							else
							{
								msg = objWmrConfig.SiteName;
							}
						}
						else //No virtual sites, so use the main sitename.
						{
							msg = objWmrConfig.SiteName;
						}
					}
					else
					{
						WmrDataManager.CreatWMRLoggerConfig(ref objWmrConfig);
						objWmrConfig.PhoneNumber = msg;
						objWmrConfig.SiteName = msg;
					}

					// The configuration is saved on every data message before the data itself is
					// stored.
					SaveConfig(objWmrConfig);

					// The channel, the target site, the main site and the readings go to
					// WmrDataManager. Only a successful save produces the status message, which
					// shows the message type description and the end date as day/month/year.
					if ( WmrDataManager.SaveSMSLoggedData( e.Channel, 
						msg,
						siteName, 
						e.StartDateTime,
						e.Units,
						e.FlowTotalUnits,
						e.enMessageType,
						e.DataValues,
						this,
						m_objHost, e.MeterNumber ))
					{
                        string strMessage = string.Format("{0} {1} : {2} : {3}", msg, resourceManager.GetString("srReportMessageReceived"), MessageFormat.GetDescription(e.enMessageType, false), e.EndDateTime.ToString("dd/MM/yyyy"));
						if (m_objWmrSMSLogger.CommsType == CommsType.SMS)
						{
							m_objHost.Message( strMessage );
						}
						else
						{
							m_objHost.InternetMessage(strMessage);
						}
					}
				}
				catch (Exception ex)
				{
					string strMsg = string.Format("{0} : {1} {2}", e.PhoneNumber.LocalNumber, resourceManager.GetString("srSaveFailed"), ex.Message);
					m_objHost.ErrorMessage(true, strMsg);
				}
			}
		}

		/// <summary>
		/// Saves to the remote database server as XML when running as a client with a registered
		/// server, and to the local database otherwise. The handlers post their "saved" messages
		/// only when this returns true.
		/// </summary>
		private bool SaveConfig(XiLogWMRLoggerConfig objWmrConfig)
		{
			if (UsingRemoteDatabase())
			{
				// convert to XML
				XmlDocument doc = objWmrConfig.CreateXmlDoc();

				// call remote database to save
				return RemoteDatabase.SaveSite(doc);
			}
			else
			{
				return m_objDataBase.SetConfigData( objWmrConfig, true );
			}
		}

		/// <summary>
		/// Expects at least two channels, with index 0 as channel A and index 1 as channel B. Both
		/// channels get the same sensor name. MinFlowRateWindow is parsed with DateTime.Parse, so
		/// unparsable text lands in the catch and is reported as a failed save.
		/// </summary>
		private void m_objWmrSMSLogger_ChannelConfigurationDigitalResponseReceived(object sender, ChannelConfigurationDigitalResponseEventArgs e)
		{
			lock (m_objWmrSMSLogger)
			{
				try
				{
					XiLogWMRLoggerConfig objWmrConfig = FindLoggerByPhoneNumber( e.PhoneNumber, true );
					XiLogWMRChannelConfig objChannelA = (XiLogWMRChannelConfig)objWmrConfig.Channels[0];
					XiLogWMRChannelConfig objChannelB = (XiLogWMRChannelConfig)objWmrConfig.Channels[1];

					objChannelA.FlashFire = e.FlashFire_A;
					objChannelB.FlashFire = e.FlashFire_B;
					objChannelA.FRM = e.FRM_A;
					objChannelA.PIR = e.PIR_A;
					objChannelA.SensorName = ((WmrSensorType.SensorEnum)e.SensorType).ToString();
					objChannelB.SensorName = ((WmrSensorType.SensorEnum)e.SensorType).ToString();
					objChannelB.PIR = e.PIR_B;
					objChannelB.FRM = e.FRM_B;

					objWmrConfig.SensorType = e.SensorType;
					objWmrConfig.ReportType = e.ReportType;
					objWmrConfig.SMSReportFlag = e.SMSReportFlag;
					objWmrConfig.MinFlowRateWindow = DateTime.Parse( e.MinFlowRateWindow );
					objWmrConfig.HasVirtualSite = (objWmrConfig.SensorType == 12);
					if (objWmrConfig.HasVirtualSite)
					{
						if (objWmrConfig.VirtualSiteName == "")
						{
							// The default virtual site name adds " - B" to the main one; for
							// example "North" becomes "North - B". An existing virtual name is
							// kept.
							objWmrConfig.VirtualSiteName = string.Format("{0} - {1}", objWmrConfig.SiteName, "B");
						}
					}

					if (SaveConfig( objWmrConfig) )
					{
						string msg = string.Format("{0} {1}", objWmrConfig.SiteName, resourceManager.GetString("srLoggerChannelsSaved"));
						if (m_objWmrSMSLogger.CommsType == CommsType.SMS)
						{
							m_objHost.Message( msg );
						}
						else
						{
							m_objHost.InternetMessage( msg );
						}
					}

					if (objWmrConfig.HasVirtualSite)
					{
						//Check now in case we're logging.
						PWObject objPW = m_objDataBase.FindObject( objWmrConfig.SiteName, ObjectType.Site, m_objDataBase.RootPWObject, false );
						if (objPW != null)
						{
							// The checked file is "<associated site>.virtual.setup.xml" inside the
							// site's folder.
							string path = Path.Combine(m_objDataBase.GetSitePath(objPW), DataBase.GetAssociatedSite(objPW) + ".virtual.setup.xml");
							m_objDataBase.CheckForVirtualConfig(objPW, path);
						}
					}
				}
				catch (Exception ex)
				{
					string strMsg = string.Format("{0} : {1} {2}", e.PhoneNumber.LocalNumber, resourceManager.GetString("srSaveFailed"), ex.Message);
					m_objHost.ErrorMessage(true, strMsg);
				}
			}
		}

		private void m_objWmrSMSLogger_FlowIndexResponseReceived(object sender, FlowIndexResponseEventArgs e)
		{
			lock (m_objWmrSMSLogger)
			{
				try
				{
					XiLogWMRLoggerConfig objWmrConfig = FindLoggerByPhoneNumber( e.PhoneNumber, true );
						
					((XiLogWMRChannelConfig)objWmrConfig.Channels[e.Channel]).MeterFlowIndex = e.TotalVolume;

					if (SaveConfig(objWmrConfig) )
					{
						string msg = string.Format("{0} {1}: {2}", objWmrConfig.SiteName, resourceManager.GetString("srFlowIndexReceived"), e.TotalVolume);
						if (m_objWmrSMSLogger.CommsType == CommsType.SMS)
						{
							m_objHost.Message( msg );
						}
						else
						{
							m_objHost.InternetMessage( msg );
						}
					}
				}
				catch (Exception ex)
				{
					string strMsg = string.Format("{0} : {1} {2}", e.PhoneNumber.LocalNumber, resourceManager.GetString("srSaveFailed"), ex.Message);
					m_objHost.ErrorMessage(true, strMsg);
				}
			}
		}

		/// <summary>
		/// Saves nothing; it only reports the logger's clock. Any exception is still reported with
		/// the srSaveFailed text.
		/// </summary>
		private void m_objWmrSMSLogger_LoggerDateTimeResponseReceived(object sender, LoggerDateTimeResponseEventArgs e)
		{
			lock (m_objWmrSMSLogger)
			{
				try
				{
					string msg = string.Format("{0} {1}:{2} {3}", e.PhoneNumber.LocalNumber, resourceManager.GetString("srDateTimeRecieved"), e.LoggerDateTime.ToShortTimeString(), e.LoggerDateTime.ToShortDateString());
					if (m_objWmrSMSLogger.CommsType == CommsType.SMS)
					{
						m_objHost.Message( msg );
					}
					else
					{
						m_objHost.InternetMessage( msg );
					}
				}
				catch (Exception ex)
				{
					string strMsg = string.Format("{0} : {1} {2}", e.PhoneNumber.LocalNumber, resourceManager.GetString("srSaveFailed"), ex.Message);
					m_objHost.ErrorMessage(true, strMsg);
				}
			}
		}

		private void m_objWmrSMSLogger_LoggerInformationResponseReceived(object sender, LoggerInformationResponseEventArgs e)
		{
			lock (m_objWmrSMSLogger)
			{
				try
				{
					string msg = e.PhoneNumber.LocalNumber;
					XiLogWMRLoggerConfig objWmrConfig = FindLoggerByPhoneNumber( e.PhoneNumber, true );

					// The "F2" format gives two decimal places; for example, 2 becomes "2.00".
					objWmrConfig.HardwareVersion = e.HardwareVersion.ToString("F2");
					objWmrConfig.LoggerDescription = e.LoggerDescription;
					objWmrConfig.SerialNumber = e.SerialNumber;
					objWmrConfig.SoftwareVersion = e.SoftwareVersion.ToString("F2");

					if ( SaveConfig(objWmrConfig) )
					{
						msg = string.Format("{0} {1}", objWmrConfig.SiteName, resourceManager.GetString("srLoggerInfoSaved"));
						if (m_objWmrSMSLogger.CommsType == CommsType.SMS)
						{
							m_objHost.Message( msg );
						}
						else
						{
							m_objHost.InternetMessage( msg );
						}
					}
				}
				catch (Exception ex)
				{
					string strMsg = string.Format("{0} : {1} {2}", e.PhoneNumber.LocalNumber, resourceManager.GetString("srSaveFailed"), ex.Message);
					m_objHost.ErrorMessage(true, strMsg);
				}
			}
		}

		private void m_objWmrSMSLogger_MessageReceiveTimeResponseReceived(object sender, MessageReceiveTimeResponseEventArgs e)
		{
			lock (m_objWmrSMSLogger)
			{
				try
				{
					XiLogWMRLoggerConfig objWmrConfig = FindLoggerByPhoneNumber( e.PhoneNumber, true );

					// Only the time of day is kept. The TimeSpan is added to 1 January of year 1,
					// so a receive time of 6:30 is stored as that day at 06:30.
					objWmrConfig.MessageReceiveTime = new DateTime(1, 1, 1);
					objWmrConfig.MessageReceiveTime = objWmrConfig.MessageReceiveTime.Add(e.ReceiveTime);

					if ( SaveConfig(objWmrConfig) )
					{
						string msg = string.Format("{0} {1}", objWmrConfig.SiteName, resourceManager.GetString("srMRTInfoSaved"));
						if (m_objWmrSMSLogger.CommsType == CommsType.SMS)
						{
							m_objHost.Message( msg );
						}
						else
						{
							m_objHost.InternetMessage( msg );
						}
					}
				}
				catch (Exception ex)
				{
					string strMsg = string.Format("{0} : {1} {2}", e.PhoneNumber.LocalNumber, resourceManager.GetString("srSaveFailed"), ex.Message);
					m_objHost.ErrorMessage(true, strMsg);
				}
			}
		}

		private void m_objWmrSMSLogger_MessageTransmitTimeResponseReceived(object sender, MessageTransmitTimeResponseEventArgs e)
		{
			lock (m_objWmrSMSLogger)
			{
				try
				{
					XiLogWMRLoggerConfig objWmrConfig = FindLoggerByPhoneNumber( e.PhoneNumber, true );

					// The time is parsed from text, and Period and Day are converted to int. Any
					// parse failure is caught and reported as a failed save.
					objWmrConfig.MessageTransmitTime = DateTime.Parse( e.Time );
					objWmrConfig.Period = Convert.ToInt32(e.Period);
					objWmrConfig.Day = Convert.ToInt32(e.Day);

					if ( SaveConfig(objWmrConfig) )
					{
						string msg = string.Format("{0} {1}", objWmrConfig.SiteName, resourceManager.GetString("srMTTInfoSaved"));
						if (m_objWmrSMSLogger.CommsType == CommsType.SMS)
						{
							m_objHost.Message( msg );
						}
						else
						{
							m_objHost.InternetMessage( msg );
						}
					}
				}
				catch (Exception ex)
				{
					string strMsg = string.Format("{0} : {1} {2}", e.PhoneNumber.LocalNumber, resourceManager.GetString("srSaveFailed"), ex.Message);
					m_objHost.ErrorMessage(true, strMsg);
				}
			}
		}

		private void m_objWmrSMSLogger_NotesResponseReceived(object sender, StringResponseEventArgs e)
		{
			lock (m_objWmrSMSLogger)
			{
				try
				{
					XiLogWMRLoggerConfig objWmrConfig = FindLoggerByPhoneNumber( e.PhoneNumber, true );

					objWmrConfig.Notes = e.Value;

					if ( SaveConfig(objWmrConfig) )
					{
						string msg = string.Format("{0} {1}", objWmrConfig.SiteName, resourceManager.GetString("srNotesSaved"));
						if (m_objWmrSMSLogger.CommsType == CommsType.SMS)
						{
							m_objHost.Message( msg );
						}
						else
						{
							m_objHost.InternetMessage( msg );
						}
					}
				}
				catch (Exception ex)
				{
					string strMsg = string.Format("{0} : {1} {2}", e.PhoneNumber.LocalNumber, resourceManager.GetString("srSaveFailed"), ex.Message);
					m_objHost.ErrorMessage(true, strMsg);
				}
			}
		}

		/// <summary>
		/// Unlike the other handlers, this one takes no lock. The message includes the site name
		/// and number when a configuration is found. MainForm.Invoke runs SignalTestReceived on the
		/// UI thread and waits for it before the status message is posted.
		/// </summary>
		private void m_objWmrSMSLogger_SignalTestResponseReceived(object sender, SignalTestResponseEventArgs e)
		{
			try
			{
				string strMessage = "";
				XiLogWMRLoggerConfig objWmrConfig = FindLoggerByPhoneNumber( e.PhoneNumber, true );
				if (objWmrConfig != null)
				{
					strMessage = string.Format("{0}\r\n{1}: {2}\r\n{3}: {4}\r\n{5}", 
						resourceManager.GetString("srSigTstComplete"), 
						resourceManager.GetString("srSitename"),
						objWmrConfig.SiteName,
						resourceManager.GetString("srPhoneNumber"),
						objWmrConfig.PhoneNumber,
						resourceManager.GetString("srReceiveNow"));
				}
				else
				{
					strMessage = string.Format("{0}\r\n{1}: {2}\r\n{3}", 
						resourceManager.GetString("srSigTstComplete"), 
						resourceManager.GetString("srPhoneNumber"),
						e.PhoneNumber.LocalNumber,
						resourceManager.GetString("srReceiveNow"));
				}
				ShowSignalMessage mes = new ShowSignalMessage( this.SignalTestReceived );
				m_objHost.MainForm.Invoke( mes, new object[] { strMessage, resourceManager.GetString("srWMRSignalTest"), e.PhoneNumber.LocalNumber} );
				strMessage = string.Format("{0} {1}", resourceManager.GetString("srSigTstComplete"), e.PhoneNumber.LocalNumber);
				if (m_objWmrSMSLogger.CommsType == CommsType.SMS)
				{
					m_objHost.Message( strMessage );
				}
				else
				{
					m_objHost.InternetMessage( strMessage );
				}
			}
			catch (Exception ex)
			{
				string strMsg = string.Format("{0} : {1} ", e.PhoneNumber.LocalNumber, ex.Message);
				m_objHost.ErrorMessage(true, strMsg);
			}
		}

		/// <summary>
		/// A failure while updating an open Signal Strength form is ignored so that the message box
		/// and status text still appear. For example, an average of 65 is shown as "65%" together
		/// with the level text from GetSignalStrengthMessage.
		/// </summary>
		private void m_objWmrSMSLogger_SignalTestResultsResponseReceived(object sender, SignalTestResultsResponseEventArgs e)
		{
			string msg;
			string strMessage;

			try
			{
				try
				{
					if (frmSignalStrengthTest != null )
					{
						frmSignalStrengthTest.SetSignalStrength(e.RegisteredAverage);
					}
				}
				catch{;}

				msg = SignalStrengthTestControl.GetSignalStrengthMessage(e.RegisteredAverage);
				strMessage = string.Format("{0}: {1}%\r\n{2}\r\n{3}", 
					resourceManager.GetString("srSignalStrength"), 
					e.RegisteredAverage,
					msg,
					resourceManager.GetString("srCommissioningModeOffMsg"));
				ShowSignalMessage mes = new ShowSignalMessage( this.SignalResultsReceived );
				m_objHost.MainForm.Invoke( mes, new object[] { strMessage, resourceManager.GetString("srWMRSignalTest"), e.PhoneNumber.LocalNumber} );

				msg = string.Format("{0} {1} = {2}%", e.PhoneNumber.LocalNumber, resourceManager.GetString("srSignalStrength"), e.RegisteredAverage.ToString());
				if (m_objWmrSMSLogger.CommsType == CommsType.SMS)
				{
					m_objHost.Message( msg );
				}
				else
				{
					m_objHost.InternetMessage( msg );
				}
			}
			catch (Exception ex)
			{
				string strMsg = string.Format("{0} : {1}", e.PhoneNumber.LocalNumber, ex.Message);
				m_objHost.ErrorMessage(true, strMsg);
			}
		}

		/// <summary>
		/// Each alarm type maps to one event entry. First-channel flow alarms use channel index 0,
		/// and the "_2" alarms use index 1. The entry is stamped with the site name of the sender's
		/// configuration and saved through the host's "saveeventdata" command, and then a warning
		/// is shown.
		/// </summary>
		private void m_objWmrSMSLogger_AlarmResponseReceived(object sender, AlarmResponseEventArgs e)
		{
 			lock (m_objWmrSMSLogger) //lint !e1729
			{
				try
				{
					EventData eventdata = null;
                    EventEntry evententry = null;
					XiLogWMRLoggerConfig objWmrConfig = null;
					ArrayList array = new ArrayList();

					// Alarm types without a case of their own are saved as alarms named by their text.
					switch(e.AlarmType)
					{
						case WmrAlarmType.WmrAlarmEnum.ClearMeterFault:
							evententry = new SystemEventEntry( e.AlarmDateTime, SystemEventState.EventClearedMF);
							break;
						case WmrAlarmType.WmrAlarmEnum.MeterFault:
							evententry = new SystemEventEntry(e.AlarmDateTime, SystemEventState.EventOccuredMF);
							break;
						case WmrAlarmType.WmrAlarmEnum.Tamper5V:
							evententry = new SystemEventEntry(e.AlarmDateTime, SystemEventState.EventOccuredT5);
							break;
						case WmrAlarmType.WmrAlarmEnum.RadioFault:
							evententry = new SystemEventEntry(e.AlarmDateTime, SystemEventState.EventOccuredRV);
							break;
						case WmrAlarmType.WmrAlarmEnum.TamperPort:
							evententry = new SystemEventEntry(e.AlarmDateTime, SystemEventState.EventOccuredTP);
							break;
						case WmrAlarmType.WmrAlarmEnum.TamperMagnetic:
							evententry = new SystemEventEntry(e.AlarmDateTime, SystemEventState.EventOccuredTMV);
							break;
						case WmrAlarmType.WmrAlarmEnum.LowFlow:
							evententry = new ThresholdEventEntry(e.AlarmDateTime, ThresholdEventState.FlowBelowMinimum, XiLog.Wmr.DB.XiLogWMRChannelConfig.IndexToID( 0 ), e.Value, e.Limit, true);
							break;
						case WmrAlarmType.WmrAlarmEnum._2LowFlow:
							evententry = new ThresholdEventEntry(e.AlarmDateTime, ThresholdEventState.FlowBelowMinimum, XiLog.Wmr.DB.XiLogWMRChannelConfig.IndexToID( 1 ), e.Value, e.Limit, true);
							break;
						case WmrAlarmType.WmrAlarmEnum.HiFlow:
							evententry = new ThresholdEventEntry(e.AlarmDateTime, ThresholdEventState.FlowAboveMaximum, XiLog.Wmr.DB.XiLogWMRChannelConfig.IndexToID( 0 ), e.Value, e.Limit, true);
							break;
						case WmrAlarmType.WmrAlarmEnum._2HiFlow:
							evententry = new ThresholdEventEntry(e.AlarmDateTime, ThresholdEventState.FlowAboveMaximum, XiLog.Wmr.DB.XiLogWMRChannelConfig.IndexToID( 1 ), e.Value, e.Limit, true);
							break;
						case WmrAlarmType.WmrAlarmEnum.NowFlow:
							string channel = "";
							// NowFlow picks channel A when the cleared description contains the
							// localised srChA text, compared in lower case; any other text gives
							// channel B. The reported value is passed as both value and limit.
							if (e.AlarmClearedDescription.ToLower().IndexOf( resourceManager.GetString("srChA").ToLower() )>= 0 )
							{
								channel = XiLog.Wmr.DB.XiLogWMRChannelConfig.IndexToID( 0 );
							}
							else
							{
								channel = XiLog.Wmr.DB.XiLogWMRChannelConfig.IndexToID( 1 );
							}
							evententry = new ThresholdEventEntry(e.AlarmDateTime, ThresholdEventState.FlowAboveMaximumCleared, channel, e.Value, e.Value, true);
							break;
						default:
							evententry = new SystemEventEntry(e.AlarmDateTime, SystemEventState.Alarm, WmrAlarmType.GetDescription(e.AlarmType));
							break;
					}
					array.Add(evententry);
					eventdata = new EventData(array);

					objWmrConfig = FindLoggerByPhoneNumber( e.PhoneNumber, true );
					if (objWmrConfig == null)
					{
						WmrDataManager.CreatWMRLoggerConfig(ref objWmrConfig);
						objWmrConfig.PhoneNumber = e.PhoneNumber.LocalNumber;
						objWmrConfig.SiteName = e.PhoneNumber.LocalNumber;
						SaveConfig(objWmrConfig);
					}

					eventdata.SiteName = objWmrConfig.SiteName;

					PlugCmd m_objPlugCommand = new PlugCmd( this,
						"",
						"saveeventdata",
						eventdata);
					m_objHost.Execute(m_objPlugCommand);

					string strMessage = string.Format("{0} {1}: {2}", eventdata.SiteName, resourceManager.GetString("srALARM"), WmrAlarmType.GetDescription(e.AlarmType));
					m_objHost.WarningMessage( strMessage );
				}
				catch (Exception ex)
				{
					string strMsg = string.Format("{0} : {1} {2}", e.PhoneNumber.LocalNumber, resourceManager.GetString("srSaveFailed"), ex.Message);
					m_objHost.ErrorMessage(true, strMsg);
				}
			}
		}

		#endregion

		/// <summary>
		/// Public overload for callers that do not need the matched site object.
		/// </summary>
		public XiLogWMRLoggerConfig FindLoggerByPhoneNumber( PhoneNumber a_PhoneNumber, bool a_blnCreateIfDoesntExist)
		{
			PWObject objPW = null;
			return FindLoggerByPhoneNumber(a_PhoneNumber, a_blnCreateIfDoesntExist, ref objPW);
		}

		/// <summary>
		/// The first site registered for the phone number is used. With a_blnCreateIfDoesntExist
		/// set and no stored configuration, a default one is created, named and numbered after that
		/// site (or after the local number when there is no site), and saved. The result is null
		/// only when creation is not requested and nothing is stored.
		/// </summary>
		private XiLogWMRLoggerConfig FindLoggerByPhoneNumber( PhoneNumber a_PhoneNumber, bool a_blnCreateIfDoesntExist, ref PWObject objPW )
		{
			XiLogWMRLoggerConfig objWmrConfig = null;

			//Use lookup by mobile number. We need to identify if the reply has come from the alarm number, or the site SIM.
			ArrayList arSites = m_objDataBase.Manager.LookUpPhoneNumberSites( a_PhoneNumber);
			
			if (arSites.Count > 0)
			{
				objPW = (PWObject)(arSites[0]);
			}

			if (objPW != null)
			{
				objWmrConfig = (XiLogWMRLoggerConfig)m_objDataBase.GetConfigData( objPW, typeof( XiLogWMRLoggerConfig ) );             
			}
			if (a_blnCreateIfDoesntExist && objWmrConfig == null )
			{
				WmrDataManager.CreatWMRLoggerConfig(ref objWmrConfig);
				if (objPW != null)
				{
					objWmrConfig.SiteName = objPW.Name;
					objWmrConfig.PhoneNumber = objPW.PhoneNumber;
				}
				else
				{
					objWmrConfig.SiteName = a_PhoneNumber.LocalNumber;
					objWmrConfig.PhoneNumber = a_PhoneNumber.LocalNumber;
				}
				SaveConfig(objWmrConfig);
			}
			return objWmrConfig;
		}

		#region IPlugIn members

		// Used by the DataManager to cross reference Loggers
		string IPlugBI.PlugID
		{
			get
			{
				return WmrDataManager.WMR_ID;
			}
		}

		// Dislayed in the status bar. Also used to cross reference Loggers.
		string IPlugBI.Name
		{
			get
			{
                return WmrDataManager.WMR_NAME;
			}
		}

		// Version of the Data Manager.
		string IPlugBI.Version
		{
			get
			{
				return "1.0.0.0";
			}
		}

		// Host of the Plug-In
		private IHostBI m_objHost;
		IHostBI IPlugBI.Host
		{
			get
			{
				return m_objHost;
			}
			set
			{
				m_objHost = value;
			}
		}

		// Support actions
		bool IPlugBI.Support( string a_strAction )
		{
			// Reports every action as unsupported.
			return false;
		}

		/// <summary>
		/// Order matters here: m_objDataBase must be set before CreateWmrLogger, which hands the
		/// database to the new SMS logger. The properties are then read again and the direct
		/// logger's port is refreshed.
		/// </summary>
		void IPlugBI.Init()
		{
			m_objDataBase = (DataBase)m_objHost.GetAppInfo().Database;
			CreateWmrLogger();

			byte siteNumber = 1;
			m_objWmrProperties = new WmrProperties( ref siteNumber );
			m_objWmrLogger.SerialPort.Settings.Port = siteNumber;
		}

		void IPlugBI.Term()
		{
		}

		// Creates Forms
		IPlugInForm IPlugBI.CreateForm( int iPlugInFormID, object objData )
		{
			WmrLogger logger = null;
			IPlugInForm objResult = null;
			switch(m_enCommsType)
			{
				case CommsType.Direct:
					logger = m_objWmrLogger;
					break;
				case CommsType.SMS:
				case CommsType.GPRS:
					SetGSMOrInternetCommunications();
					logger = m_objWmrSMSLogger;
					break;
			}

			try
			{
                ((SMSLogger)logger).LoggerPhoneNumber = m_strPhoneNumber;

				// The kind of objData depends on the form: a configuration or null for Program, a
				// ReadbackChannel for Readback, and the return FormID for EnterPhoneNumber.
				switch ( (FormID) iPlugInFormID )
				{

					case FormID.Program:
						objResult = new ProgramForm( this, m_objHost, logger, (XiLogWMRLoggerConfig)objData );
						break;

					case FormID.Readback:
						objResult = new ReadbackForm( this, m_objHost, logger, m_strSiteName, (ReadbackForm.ReadbackChannel)objData );
						break;

					case FormID.SignalStrength:
						// This notice appears only while the comms type is still SMS after the
						// settings have been re-read above.
						if(m_enCommsType == CommsType.SMS)
						{
							MessageBox.Show( m_objHost.MainForm, resourceManager.GetString("srCommissionModeOn"), resourceManager.GetString("srSignalStrength"), MessageBoxButtons.OK, MessageBoxIcon.Information );
						}
						objResult = new SignalStrengthTestForm( this, (SMSLogger)logger, m_strSiteName);
						break;

					case FormID.EnterPhoneNumber:
						objResult = new EnterPhoneNumberForm( this, m_arAvailableWMRLoggers, (int)objData );
						break;
				}
			}
			catch(Exception e)
			{
				ModelessMessageBox.Show( e.Message + " WmrPlugin CreatForm" );
			}

			return objResult;
		}

		// Execute Actions
		bool IPlugBI.Exec( PlugCmd a_objPlugCommand )
		{
			bool result = false;

			//enum commands
			switch(a_objPlugCommand.Cmd)
			{
				case "atsmsserviceplugin":
					a_objPlugCommand.ArgOut = this.m_objWmrSMSLogger;
					return true;

				// For a site whose associated site belongs to the WMR family, it answers with a
				// null ArgOut and true. Other families fall through and return false.
				case "getstandbytimes":
					PWObject objPW = a_objPlugCommand.ArgIn as PWObject;
					PWObject objAssociatedSite = (PWObject)objPW.GetAssociatedSite();
					if (objAssociatedSite.LoggerFamily == WmrDataManager.WMR_NAME)
					{
						a_objPlugCommand.ArgOut = null;
						return true;
					}
					break;

				// The first such command returns true and every later one returns false; for
				// example, the second call brings the count to 2.
				case "initialisedatabasefinished":
					try
					{
						m_intInitialised += 1;
						if (m_intInitialised == 1)
						{
							result = true;
						}
					}
					catch (Exception e)
					{
						ApplicationLog.Instance.Error( e.Message );
						result = false;
					}

					break;

				case "getloggerconfig":
					string logger = a_objPlugCommand.ArgIn as string;
					if (logger != null && logger == WmrDataManager.WMR_NAME)
					{
						a_objPlugCommand.ArgOut = new XiLogWMRLoggerConfig();
						result = true;
					}
					break;
				
				case "executephonenumber":
					if (a_objPlugCommand.ArgIn != null)
					{
						ExecuteForm(a_objPlugCommand.ArgIn as PhoneNumberReturnObject);
						result = true;
					}
					break;

				// The server is stored in a static field and this plug-in registers with it. From
				// then on SaveConfig, the SMS send path and GetDatabase can use it.
				case "remotedatabase":
					IRemoteDatabaseServer pwc = a_objPlugCommand.ArgIn as IRemoteDatabaseServer;
					if (pwc != null)
					{
						m_RemoteDatabase = pwc;
						m_RemoteDatabase.Register( this );
						return true;
					}
					break;

				case "gapfillallowed":
					a_objPlugCommand.ArgOut = WmrDataManager.WMR_NAME;
					return true;

				// Only the first element of the list is read. When its site belongs to the WMR
				// family, the sent flag and count are written into it and the same list is
				// returned as ArgOut.
				case "fillgaps":
					ArrayList retVals = a_objPlugCommand.ArgIn as ArrayList;
					if (retVals != null)
					{
                        GapsEventArgs objGaps = retVals[0] as GapsEventArgs;
                        if (objGaps.sitePWObject != null && objGaps.sitePWObject.LoggerFamily.Equals(WmrDataManager.WMR_NAME))
						{
							int messagesSent = 0;
							objGaps.allMessagesSent = SendFillGapsMessages(objGaps.sitePWObject, objGaps.gapList, out messagesSent);
							objGaps.messagesSent = messagesSent;
							a_objPlugCommand.ArgOut = retVals;
							return true;
						}
					}
					break;

				case "newsiteavailable":
					a_objPlugCommand.ArgOut = WmrDataManager.WMR_NAME;
					return true;

				// The Program form opens without a configuration, and result stays false even when
				// the form is requested.
				case "createnewsite":
					ArrayList vals = a_objPlugCommand.ArgIn as ArrayList;
					if (vals != null)
					{
						string loggerFamily = vals[0].ToString();
						if (loggerFamily.Equals(WmrDataManager.WMR_NAME))
						{
							m_objHost.CreatePlugInForm( this, (int) FormID.Program );
						}
					}
					break;
			}

			return result;
		}

		/// <summary>
		/// Each gap date becomes one immediate-transmission request for the gap's channel, with the
		/// date written as two-digit day, month and year in the format from LanguageConversion.
		/// iMessagesSent counts only the requests that returned true.
		/// </summary>
		private bool SendFillGapsMessages(PWObject selectedSite, List<Gaps> selectedGaps, out int iMessagesSent)
		{
			bool blnAllMessagesSent = false;
			iMessagesSent = 0;
			if (m_objWmrSMSLogger.CommsType == CommsType.SMS || m_objWmrSMSLogger.CommsType == CommsType.GPRS)
			{
				string storedSIMNumber;
				// The shared logger's phone number is swapped for the whole batch under the same
				// lock the response handlers take, then restored. A request that returns false or
				// throws clears the all-sent flag but the remaining dates are still tried; when
				// comms are neither SMS nor Internet SMS nothing is sent and false is returned.
				lock (m_objWmrSMSLogger)
				{
					storedSIMNumber = m_objWmrSMSLogger.LoggerPhoneNumber;
					m_objWmrSMSLogger.LoggerPhoneNumber = selectedSite.PhoneNumber;
					LanguageConversion languageFormat = new LanguageConversion();
					blnAllMessagesSent = true;
					foreach(Gaps gap in selectedGaps)
					{
						// Only the last character of the channel ID is sent, in upper case; for
						// example, "chb" gives "B".
						string channel = gap.Channel.Substring(gap.Channel.Length - 1).ToUpper();
						foreach(DateTime gapDate in gap.GapDates)
						{
							try
							{
								if (m_objWmrSMSLogger.RequestImmediateTransmission(channel, gapDate.ToString("dd/MM/yy", languageFormat.DateTimeFormat)))
								{
									iMessagesSent++;
								}
								else
								{
									blnAllMessagesSent = false;
								}
							}
							catch
							{
								blnAllMessagesSent = false;
							}
						}
					}
					m_objWmrSMSLogger.LoggerPhoneNumber = storedSIMNumber;
				}
			}
			return blnAllMessagesSent;
		}

		/// <summary>
		/// Saves the properties and takes the serial port from the saved value. It then rebuilds
		/// the SMS logger, so that logger and its lock object are replaced.
		/// </summary>
		void IPlugBI.ApplyProperties( object sender, PlugInPropertiesEventArgs e )
		{
			byte siteNumber = 1;
			m_objWmrProperties.Save( ref siteNumber );
			m_objWmrLogger.SerialPort.Settings.Port = siteNumber;
			CreateWmrLogger();
		}

		// Status bar panels
		PWStatusBarPanel[] IPlugBI.StatusBarPanels
		{
			// No status bar panels are provided.
			get
			{
				return null;
			}
		}

		// Toolbar definitions
		PWToolBar[] IPlugBI.ToolBars
		{
			// No toolbars are provided.
			get
			{
				return null;
			}
		}

		// Menu definitions
		PWMenuItem[] IPlugBI.MenuItems
		{
			// Each read builds new menu items and overwrites the static item fields.
			get
			{
				return CreateMenus();
			}
		}

		PWContextMenuItem[] IPlugBI.ContextMenuItems( string a_strLoggerFamily, PWObject a_PWObject )
		{
			return CreateContextMenu( a_strLoggerFamily );
		}

		/// <summary>
		/// Returns menus only for the WMR family and null for every other family. The Local entries
		/// are always present, while the Remote entries appear only when SMS is enabled at the time
		/// the menu is built.
		/// </summary>
		private PWContextMenuItem[] CreateContextMenu( string a_strLoggerFamily )
		{
			if ( a_strLoggerFamily == WmrDataManager.WMR_NAME )
			{
				SMSProperties smsProperties = new SMSProperties();
				
				PWContextMenuItem mniProgram = new PWContextMenuItem( resourceManager.GetString("srProgram"),
					ObjectType.Site,
					this );

				PWContextMenuItem mniProgramLocal = new PWContextMenuItem( resourceManager.GetString("srLocal"),
					ObjectType.Site,
					this,
					new PWContextMenuClickedEventHandler( this.m_objProgramLocalContext_Click ) );
				mniProgram.MenuItems.Add( mniProgramLocal );

				if(smsProperties.EnableSMS)
				{
					PWContextMenuItem mniProgramRemote = new PWContextMenuItem( resourceManager.GetString("srRemote"),
						ObjectType.Site,
						this,
						new PWContextMenuClickedEventHandler( this.m_objProgramRemoteContext_Click ) );
					mniProgram.MenuItems.Add( mniProgramRemote );
				}

				PWContextMenuItem mniReadback = new PWContextMenuItem( resourceManager.GetString("srReadback"),
					ObjectType.Site,
					this);

				PWContextMenuItem mniReadbackLocal = new PWContextMenuItem( resourceManager.GetString("srLocal"),
					ObjectType.Site,
					this,
					new PWContextMenuClickedEventHandler( this.m_objReadbackLocalContext_Click) );
				mniReadback.MenuItems.Add( mniReadbackLocal );

				if(smsProperties.EnableSMS)
				{
					PWContextMenuItem mniReadbackRemote = new PWContextMenuItem( resourceManager.GetString("srRemote"),
						ObjectType.Site,
						this,
						new PWContextMenuClickedEventHandler( this.m_objReadbackRemoteContext_Click) );
					mniReadback.MenuItems.Add( mniReadbackRemote );
				}

				PWContextMenuItem[] arContextMenu= {mniProgram,
													  mniReadback};
				return arContextMenu;
			}

			return null;
		}
		// Property pages
		PWTabPage[] IPlugBI.PropertyPages
		{
			get
			{
				return CreatePropertyPages();
			}
		}

		/// <summary>
		/// Returns a single page. The control is created on the first call, with a fresh
		/// SMSProperties, and later calls reuse it with the settings it captured then.
		/// </summary>
		private PWTabPage[] CreatePropertyPages()
		{
			SMSProperties smsProperties = new SMSProperties();
			PWTabPage[] arPages = new PWTabPage[1];

            if (m_objWmrPropertiesControl == null)
			{
				m_objWmrPropertiesControl = new WmrPropertiesControl( ref smsProperties, m_objWmrProperties, m_objWmrLogger.SerialPort.Settings);
			}
			arPages[0] = new PWTabPage( resourceManager.GetString("srWaterMeterReader"), this, m_objWmrPropertiesControl );

			return arPages;
		}

		#endregion

		#region IPlugBI Members

		/// <summary>
		/// Opens the Program form from the XML configuration and always returns true; programLocal
		/// is not read.
		/// </summary>
		public bool Program( XmlDocument doc, bool programLocal )
		{
			ProgramWmr( doc );
			return true;
		}

		/// <summary>
		/// Shows a message and always returns false.
		/// </summary>
		public bool Readback( XmlDocument doc, bool programLocal )
		{
			ModelessMessageBox.Show( "Not implemented" );
			return false;
		}

		#endregion

        #region IRemoteDatabaseClient Members

		public string LoggerFamily
		{
			// Returns the WMR ID, not the family name that IPlugBI.Name returns.
			get { return WmrDataManager.WMR_ID; }
		}

		private static IRemoteDatabaseServer m_RemoteDatabase;

		public static IRemoteDatabaseServer RemoteDatabase
		{
			get { return WmrPlugIn.m_RemoteDatabase; }
		}

		/// <summary>
		/// True only in the client application type, and only after a server has registered through
		/// "remotedatabase".
		/// </summary>
		public static bool UsingRemoteDatabase()
		{
			return SystemSettings.Instance.Application == SystemSettings.AppType.Client &&
				WmrPlugIn.RemoteDatabase != null;
		}

		/// <summary>
		/// Returns the remote server when saveRemote is true and a remote database is in use.
		/// Otherwise it returns the local database of a WmrPlugIn, and null for any other plug-in;
		/// for example, saveRemote false with a WmrPlugIn gives its local database.
		/// </summary>
		public static object GetDatabase(DalleRex.PlugIn.IPlugBI plugIn, bool saveRemote)
		{
			if (saveRemote && WmrPlugIn.UsingRemoteDatabase())
			{
				return WmrPlugIn.RemoteDatabase;
			}
			else
			{
				if (plugIn is WmrPlugIn)
				{
					return ((WmrPlugIn)plugIn).PlugInDataBase;
				}
			}
			return null;
		}

		#endregion
	} //lint !e1762 
}
