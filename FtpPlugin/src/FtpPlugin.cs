/*
 * Runs an FTP manager inside a plugin host. The constructor builds the settings, the manager, a
 * log and a one-button toolbar. Init then wires the manager's file and error events, plus its
 * message-log event in -DEV runs, and the host's "postinitall" command starts the clients when the
 * settings enable them. Each received file is classified by substrings of its path, wrapped in an
 * FTPMessage and handed to the host as a "newftpfile" command, while uploads arrive through
 * "sendmessages". Term shuts the manager down and detaches the handlers Init attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Net;

using DalleRex.PlugIn;
using DalleRex.CommonData;

using Valmebex.Communications.FTP;
using Valmebex.Communications.FTP.Storage;
using Valmebex.Utilities;

namespace FtpPlugin {
	/// <summary />
	public class FtpPlugin : IPlugBI {
		/// <summary>
		/// Form ID that a toolbar click passes to the host's CreatePlugInForm, and the only ID for
		/// which CreateForm returns a form.
		/// </summary>
		private const int CheckMessagesFormID = 1;

		private IHostBI m_host;
		/// <summary>
		/// Returned by both PlugID and Name.
		/// </summary>
		private string m_strPlugID = "FTP Manager";
		private FtpManager m_FtpManager;
		private FtpLog m_FtpLog;
		private FtpSettings m_FtpSettings;
		/// <summary>
		/// Holds the single image added in the constructor, which the button's ImageIndex 0 refers
		/// to.
		/// </summary>
		private ImageList m_ImageList = new ImageList();
		private PWToolBar m_Toolbar;
		/// <summary>
		/// Array handed out by ToolBars, holding just the one toolbar.
		/// </summary>
		private PWToolBar[] m_ToolbarContainer;
		private ToolStripButton btnCheckMessages;
		/// <summary>
		/// Set only by Init when the "-DEV" argument is present; Term also uses it to decide
		/// whether to detach the MessageLog handler.
		/// </summary>
		private bool m_IsDevMode = false;

		/// <summary>
		/// Filled from the host on "postinitall"; it is an empty array when Host is null.
		/// </summary>
		public string[] LoggerNames;

		/// <summary />
		public FtpLog Log {
			get	{	return m_FtpLog;	}
		}

		/// <summary>
		/// Attached only in dev mode; copies each manager log entry into m_FtpLog, which the Log
		/// property exposes.
		/// </summary>
		private void m_FtpManager_MessageLog(Valmebex.Communications.FTP.ValmebexFtp.MessageLogSession session, Valmebex.Communications.FTP.FtpClientSettings settings, Valmebex.Communications.FTP.FtpClient.MessageState state, DateTime dt, string message) {
			m_FtpLog.Add(settings, session, state, dt, message);
		}

		private void m_FtpManager_FileReceived(object sender, Valmebex.Communications.FTP.ValmebexFtpStorage file) {
			// A file with an error and no cached bytes is only reported as a warning; a file with
			// an error but a non-empty cache is still forwarded.
			if (file.Cache.Length == 0 && file.Error != null) {
				Host.WarningMessage(file.FullPath + " " + Language.srReceived + " " + file.Error.Message);
				return;
			}

			Host.Message(file.FullPath + " " + Language.srReceived);

			string strLocal = "";
			// Only Alarm and AlarmClear get a local tag, while other types keep an empty string.
			// For example, a path containing "ALMECO" maps to Alarm and gets the tag "ALARM".
			FTPMessage.FtpDataType transfer = GetFileDataType(file.FullPath);
            if (transfer == FTPMessage.FtpDataType.Alarm)
            {
                strLocal = "ALARM";
            }
            else if (transfer == FTPMessage.FtpDataType.AlarmClear)
            {
                strLocal = "ALMCLR";
            }

            FTPMessage message = new FTPMessage(file.SerialNumberFolder, file.GetData(), file.LoggerTypeFolder, transfer, file.FullPath, file.DestinationFullPath, strLocal);
            message.Details = file.Details;
			// The message travels as the command's argument, and the host decides what handles
			// "newftpfile".
			PlugCmd plugCmd = new PlugCmd(this, "", "newftpfile", (object) message);
			m_host.Execute(plugCmd);
		}

		private void m_FtpManager_ErrorOccurred(object sender, FtpMessage error) {
			// Error entries show the server name, message, exception message and stack trace,
			// while Warning and Message show only the message text; any other type is ignored.
			switch (error.ErrorType) {
				case FtpMessage.FtpErrorType.Error:
					Host.ErrorMessage(string.Format("{0}\r\n{1}\r\n{2}\r\n\r\n{3}", 
						error.FtpClientInfo.ServerName, error.Message, error.Exception.Message, error.Exception.StackTrace));
					break;
				case FtpMessage.FtpErrorType.Warning:
					Host.WarningMessage(error.Message);
					break;
				case FtpMessage.FtpErrorType.Message:
					Host.Message(error.Message);
					break;
			}
		}

        /// <summary />
        public bool IsDevMode
        {
            get { return m_IsDevMode; }
        }

		/// <summary />
		public FtpPlugin() {
			// Covers the whole AppDomain, so any unhandled exception ends up in a dialog showing
			// its message and stack trace.
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

			m_FtpSettings = new FtpSettings();
			// The manager starts with the interval and clients of the settings as constructed;
			// ApplyProperties later swaps them in through Restart.
			m_FtpManager = new FtpManager(m_FtpSettings.Interval, m_FtpSettings.ClientSettings);
			m_FtpLog = new FtpLog();

			m_ImageList.Images.Add(Images.Folder7);

			CreateToolbar();
		}

		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
			ListMsgBox msgBox = new ListMsgBox(new string[] { ((Exception)e.ExceptionObject).Message, ((Exception)e.ExceptionObject).StackTrace }, "Unhandled Exception");
			msgBox.ShowDialog();
		}

		/// <summary>
		/// Matching is case-insensitive and ordered, so the first hit wins. A path containing both
		/// "logdata" and "alarm" is LogData, and "/x/cmd_alarm.txt" is Alarm because "CMD" is
		/// checked last.
		/// </summary>
		private FTPMessage.FtpDataType GetFileDataType(string fullPath) {
			if (fullPath.ToLower().Contains("logdata".ToLower())) {
                return FTPMessage.FtpDataType.LogData;
			} else if (fullPath.ToLower().Contains("ALARM".ToLower()) || fullPath.ToLower().Contains("ALMECO".ToLower())) {
                return FTPMessage.FtpDataType.Alarm;
			} else if (fullPath.ToLower().Contains("ALMCLR".ToLower())) {
                return FTPMessage.FtpDataType.AlarmClear;
			} else if (fullPath.ToLower().Contains("CMD".ToLower())) {
                return FTPMessage.FtpDataType.Command;
			} else {
                return FTPMessage.FtpDataType.None;
			}
		}

		/// <summary>
		/// When settings are disabled nothing is started here.
		/// </summary>
		private void PostInitAll() {
			if (m_FtpSettings.IsEnabled) {
				m_FtpManager.StartAll();
			}
		}

		private void CreateToolbar() {
			// The guard lets both the constructor and the ToolBars getter call this while building
			// the toolbar only once.
			if (m_Toolbar == null) {
				btnCheckMessages = new ToolStripButton();
				btnCheckMessages.ImageIndex = 0;
				btnCheckMessages.ToolTipText = Language.srFtpDownloadTooltip;

				m_Toolbar = new PWToolBar();
				m_Toolbar.Width = 100;
				m_Toolbar.Name = "FtpDownloadBar";
				m_Toolbar.Items.Add(btnCheckMessages);
				m_Toolbar.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
				m_Toolbar.ItemClicked += new ToolStripItemClickedEventHandler(m_Toolbar_ItemClicked);
				m_Toolbar.ImageList = m_ImageList;

				m_ToolbarContainer = new PWToolBar[] { m_Toolbar };
			}
		}

		private void m_Toolbar_ItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			// The host is expected to call back into CreateForm with this ID; the toolbar is
			// passed along as the form data.
			m_host.CreatePlugInForm(this, CheckMessagesFormID, sender);
		}

		private void ftpUpload_ErrorOccurred(object sender, FtpMessage error) {
			m_FtpManager_ErrorOccurred(sender, error);
		}

		/// <summary>
		/// Asks the host with a "getftpnames" command; each returned command whose ArgOut is a
		/// string adds one name, and other results are skipped.
		/// </summary>
		private string[] GetFTPLoggerNames() {
			List<string> result = new List<string>();

			if (Host != null) {
				PlugCmd plugCmd = new PlugCmd(this, string.Empty, "getftpnames", null);
				ArrayList returns = new ArrayList();

				Host.ExecuteReturn(plugCmd, out returns);

				foreach (PlugCmd nextCmd in returns) {
					if (nextCmd.ArgOut is string) {
						result.Add((string)nextCmd.ArgOut);
					}
				}
			}

			return result.ToArray();
		}

		#region IPlugBI Members

		/// <summary />
		public string PlugID {
			get	{	return m_strPlugID;	}
		}

		/// <summary />
		public string Name {
			get	{	return m_strPlugID;	}
		}

		/// <summary />
		public string Version {
			get	{	return Assembly.GetExecutingAssembly().GetName().Version.ToString();	}
		}

		/// <summary />
		public IHostBI Host {
			get	{	return m_host;	}
			set	{	m_host = value;	}
		}

		/// <summary />
		public void Init() {
			// Matching "-dev" in any case enables dev mode, and the break keeps the handler
			// attached once even if the flag repeats.
			foreach (string nextArgument in Environment.GetCommandLineArgs()) {
				if (nextArgument.ToUpper() == "-DEV") {
					m_IsDevMode = true;
					m_FtpManager.MessageLog += new ValmebexFtp.MessageLog(m_FtpManager_MessageLog);
					break;
				}
			}

			m_FtpManager.NewFileReceived += new ValmebexFtp.FileReceivedEventHandler(m_FtpManager_FileReceived);
			m_FtpManager.ErrorOccurred += new ValmebexFtp.ErrorOccurredEventHandler(m_FtpManager_ErrorOccurred);
		}

		/// <summary />
		public void Term() {
			m_FtpManager.Shutdown();
			// Removing via a new delegate instance works because removal matches on target and
			// method, not instance.
			m_FtpManager.NewFileReceived -= new ValmebexFtp.FileReceivedEventHandler(m_FtpManager_FileReceived);
			m_FtpManager.ErrorOccurred -= new ValmebexFtp.ErrorOccurredEventHandler(m_FtpManager_ErrorOccurred);
			if (m_IsDevMode) {
				m_FtpManager.MessageLog -= new ValmebexFtp.MessageLog(m_FtpManager_MessageLog);
			}
		}

		/// <summary />
		public bool Support(string Action) {
			return false;
		}

		/// <summary />
		public bool Exec(PlugCmd Cmd) {
			bool result = false;

			// Command names are compared in lowercase, and unknown commands return false.
			switch (Cmd.Cmd.ToLower()) {
				case "postinitall":
					PostInitAll();
					result = true;

					// Names are fetched after the manager has been started.
					LoggerNames = GetFTPLoggerNames();
					break;
				case "sendmessages":
					// ArgIn must be an object[] holding the server Uri, credential, post URI
					// string and list of FTPMessage, in that order; any other ArgIn leaves the
					// result false.
					if (Cmd.ArgIn is object[]) {
						object[] ArgIn = (object[])Cmd.ArgIn;
						Uri serverUri = (Uri)ArgIn[0];
						NetworkCredential credential = (NetworkCredential)ArgIn[1];
						string postURI = ((string)ArgIn[2]);
						List<FTPMessage> ftpMessages = (List<FTPMessage>)ArgIn[3];

						// Looks up the configured client matching the URI and credential, which is
						// then cast to FtpClientSettings for the upload.
						Valmebex.Communications.FTP.ConnectionSettings ftpSettings = FtpManager.FindServer(serverUri, credential, m_FtpSettings.ClientSettings);

						result = m_FtpManager.Upload((FtpClientSettings)ftpSettings, ftpMessages, postURI);
					}
					break;
			}

			return result;
		}

		/// <summary />
		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)	{
			// Takes the edited settings from the property page control, which must be an
			// FtpProperties.
			FtpSettings newSettings = ((e.PWTabPageControl.PropertyPageControl as FtpProperties)).CurrentFtpSettings;
			m_FtpSettings = newSettings;
			m_FtpSettings.Save();
			// The manager restarts with the saved settings, and the toolbar is shown only while
			// they are enabled.
			m_FtpManager.Restart(m_FtpSettings);
			m_Toolbar.Visible = m_FtpSettings.IsEnabled;
		}

		/// <summary />
		public IPlugInForm CreateForm(int iPlugInFormID, object objData) {
			if (iPlugInFormID == CheckMessagesFormID) {
				// Receives the current settings object, so forms opened after ApplyProperties see
				// the replaced settings.
				return new FtpDownloadFrm(m_FtpSettings, m_FtpManager, this, m_IsDevMode);
			}

			return null;
		}

		/// <summary />
		public PWTabPage[] PropertyPages {
			get {
				// Settings are reloaded on each request, before a new FtpProperties page is built
				// around them.
				m_FtpSettings.Load();
				PWTabPage p1 = new PWTabPage(Language.srFtpSetup, this, new FtpProperties(m_FtpSettings, m_FtpManager, this));
				return new PWTabPage[] { p1 };
			}
		}

		/// <summary />
		public PWStatusBarPanel[] StatusBarPanels {
			get {
				return null;
			}
		}

		/// <summary />
		public PWToolBar[] ToolBars {
			get {
				// Recreates the toolbar if needed, then keeps its visibility in step with
				// IsEnabled on each call.
				if (m_Toolbar == null) {
					CreateToolbar();
				}

				if (m_FtpSettings != null) {
					m_Toolbar.Visible = m_FtpSettings.IsEnabled;
				}

				return m_ToolbarContainer;
			}
		}

		/// <summary />
		public PWMenuItem[] MenuItems {
			get {
				return null;
			}
		}

		/// <summary />
		public PWContextMenuItem[] ContextMenuItems(string a_strLoggerFamily, PWObject objPWObject) {
			return null;
		}

		#endregion
	}
}
