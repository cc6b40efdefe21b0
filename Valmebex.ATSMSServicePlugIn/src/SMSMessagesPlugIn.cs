/*
 * Connects the host application to a remote SMS service and passes SMS traffic between that
 * service and SMS handler objects supplied by the host. Start disconnects any current client and
 * runs Connect on a new thread. Connect asks the host for handlers, builds a logger-type query
 * from their types, creates an SMSClient, subscribes to its events and queues a fetch of pending
 * messages. Incoming messages go to the first handler that accepts them, and the resulting status
 * is written back to the service. Client events cache the latest modem values so that a messages
 * form opened later starts with them. Work that runs off the UI thread reaches the UI through
 * BeginInvoke, Invoke or the host's synchronization context.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Drawing;
using DalleRex.PlugIn;
using DalleRex.CommonLib;
using DalleRex.CommonData;
using Valmebex.ATSMS.Remote;
using Valmebex.ATSMS.Remote.Client;
using Valmebex.ATSMS.Remote.Common;
using Valmebex.ATSMS.Remote.SMS;
using Valmebex.ATSMS.Remote.ServerProperties;
using Valmebex.Utilities;

namespace Valmebex.ATSMSServicePlugIn {
	public class SMSMessagesPlugIn : IPlugBI {
		/// <summary>
		/// Lets SetToolBarButtonImage re-post itself onto the main form's thread.
		/// </summary>
		private delegate void SetToolBarButtonDel(Icon image, string tooltip);
		private delegate void ShowMessageDelegate(string message);
		
		private IHostBI m_Host;
		private SMSClient m_Client;
		private PWToolBar m_pwToolBar;
		private bool m_ShutDown;
		/// <summary>
		/// Holds the handlers returned by the host, in reply order, which decides which handler is
		/// offered a message first. Connect, CheckValidLoggerType and SaveMessage lock this list
		/// itself.
		/// </summary>
		private List<IATSMSClient> m_SMSLoggerClients = new List<IATSMSClient>();
		private object m_Lock = new object();
		private SMSMessagesFrm m_MessagesFrm;
		/// <summary>
		/// Page descriptors loaded from the client in Connect; CreateForm passes them to a new form
		/// and requests messages for each one.
		/// </summary>
		private List<PageInfo> pageInformation = new List<PageInfo>();
		/// <summary>
		/// The m_Last* fields and m_blnIsRegistered keep the last value each client event reported,
		/// so CreateForm can seed a form that opens after the event fired.
		/// </summary>
		private float m_LastSignalStrength;
		private const string m_XPathLoggerType = "LoggerType =";
		private const string m_XPathOR = "or";
		/// <summary>
		/// Rebuilt in Connect from the handlers' types; it stays empty when the host returns no
		/// handler.
		/// </summary>
		private string m_XPathLoggerQuery = string.Empty;
		private string m_LastModemState = "";
		private string m_LastNetworkOperator = "";
		private string m_LastRegistrationState = "";
		private bool m_blnIsRegistered = false;


		#region IPlugBI Members

		/// <summary>
		/// Constructor
		/// </summary>
        public SMSMessagesPlugIn()
        { }

		/// <summary>
		/// PropertyPages
		/// </summary>
		public PWTabPage[] PropertyPages {
			get { 
				return null;
			}
		}

		/// <summary>
		/// PlugID
		/// </summary>
		public string PlugID {
			get {
				return "SMSMessagingService";
			}
		}

		/// <summary>
		/// Version
		/// </summary>
		public string Version {
			get { return "1.0"; }
		}

		public IHostBI Host {
			get { return m_Host; }
			set { m_Host = value; }
		}

		public void Init() {
		}

		/// <summary>
		/// Disconnect runs first, so the client's events are released before the handler list is
		/// emptied.
		/// </summary>
		public void Term() {
			Disconnect();

            // Remove the event handlers that pass back messages.  OTherwise, the will still attempt to send messages after the plugin is removed from memory
            foreach (IATSMSClient smsLoggerClient in m_SMSLoggerClients) {
                smsLoggerClient.SendMessage -= new EventHandler<SendMessageEventArgs>(newSMSLoggerClient_SendMessage);
            }

            m_SMSLoggerClients.Clear();
		}


		public bool Support(string Action) {
			return false;
		}

        /// <summary>
        /// Both "applyproperties" and "postinitall" restart the connection; an unrecognised command
        /// returns false.
        /// </summary>
        public bool Exec(PlugCmd Cmd)
        {
            switch (Cmd.Cmd)
            {
                case "applyproperties":
                    Start();
                    return true;
                case "postinitall":
                    Start();
                    return true;

                case "atmodemsmssettings": {
                    return true;
                }

				case "sendmessage":
					throw new NotImplementedException("No SMS Message.");
				
				case "isconnected":
					// Reports false when no client exists, rather than failing.
					Cmd.ArgOut = (m_Client != null) ? m_Client.Connected : false;
					return true;
			}
			return false;
		}

		/// <summary>
		/// Only one messages form exists at a time; while it is open, later calls return it without
		/// checking the connection.
		/// </summary>
		public IPlugInForm CreateForm(int iPlugInFormID, object objData)
		{			
			if (m_MessagesFrm == null) {
				if (m_Client != null) {
					if (m_Client.Connected) {
						m_MessagesFrm = new SMSMessagesFrm(this, pageInformation);
						m_MessagesFrm.MessageViewer.ReSortMessages += new SMSMessagesCtrl.ReSortMessagesHandler(MessageViewer_ReSortMessages);
						m_MessagesFrm.MessageViewer.StatusChanged += new SMSMessagesQueCtrl.StatusChangedHandler(MessageViewer_StatusChanged);
                        m_MessagesFrm.FormClosed += new FormClosedEventHandler(m_MessagesFrm_FormClosed);
                        m_MessagesFrm.SettingsRequested += new EventHandler(m_MessagesFrm_SettingsRequested);
                        m_MessagesFrm.StopModem += new EventHandler(m_MessagesFrm_StopModem);
                        m_MessagesFrm.StartModem += new EventHandler(m_MessagesFrm_StartModem);

                        // Set the signal strength, modem state, network operator, and Registration status on the new form
                        m_MessagesFrm.SetSignalStrength(m_LastSignalStrength);
                        m_MessagesFrm.SetModemState(m_LastModemState);
                        m_MessagesFrm.SetOperatorName(m_LastNetworkOperator);
                        m_MessagesFrm.SetRegistrationStatus(m_LastRegistrationState, m_blnIsRegistered);

						// Replies come back through the SMSMessages event, which fills the form.
						GetLoggerMessages(pageInformation);
					} else {
						ShowServiceNotFoundDialog();
					}
				} else {
					ShowServiceNotFoundDialog();
				}
			}
			
			// Null when there is no client or it is not connected; the warning dialog is posted in
			// that case.
			return m_MessagesFrm;
		}

		public PWMenuItem[] MenuItems {
			get { return null; }
		}

		public PWStatusBarPanel[] StatusBarPanels {
			get { return null; }
		}

		public PWContextMenuItem[] ContextMenuItems(string a_strLoggerFamily, PWObject objPWObject) {
			return null;
		}

		public string Name {
			get { return "atsmsserviceplugin"; }
		}

		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e) {
			Start();
		}

		/// <summary>
		/// The toolbar is built once and reused. Image 0 and item 0 belong to the messages button,
		/// because SetToolBarButtonImage overwrites slot 0 and Items[0]. Item names are what
		/// ItemClicked dispatches on.
		/// </summary>
		public PWToolBar[] ToolBars {
			get {
				PWToolBar[] toolbars = null;

				if (m_pwToolBar == null) {
					m_pwToolBar = new PWToolBar();
					m_pwToolBar.ImageList = new ImageList();
					m_pwToolBar.ImageList.Images.Add(Images.Message);
					m_pwToolBar.ImageList.Images.Add(Images.Settings);

					ToolStripButton btn = (ToolStripButton)new ToolStripButton("");
					ToolStripButton btnSettings = (ToolStripButton)new ToolStripButton("");
					btn.Overflow = ToolStripItemOverflow.Never;
                    btn.Name = "MessagesForm";
					btnSettings.Name = "Settings";

					btn.ImageIndex = 0;
					btn.ToolTipText = Language.srValmebexDataManager;

					btnSettings.ImageIndex = 1;
					btnSettings.ToolTipText = Language.srSettings;

					m_pwToolBar.Visible = CanShowToolBar();
					m_pwToolBar.Items.Add(btn);
					m_pwToolBar.Items.Add(btnSettings);
					m_pwToolBar.ItemClicked += new ToolStripItemClickedEventHandler(m_pwToolBar_ItemClicked);						

					m_pwToolBar.Dock = DockStyle.Fill;
					m_pwToolBar.Name = "InternetSMSBar";
					m_pwToolBar.TabIndex = 99;
				}
				
				toolbars = new PWToolBar[] { m_pwToolBar };

				return toolbars;
			}
		}

		/// <summary>
		/// Matches on the Name values given to the buttons in ToolBars.
		/// </summary>
		private void m_pwToolBar_ItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            if (e.ClickedItem.Name == "Settings") {
                ShowSettings(m_Host.MainForm);
            } else if (e.ClickedItem.Name == "MessagesForm") {
                m_Host.CreatePlugInForm(this, 0, null, 0);
			}
		}

        /// <summary>
        /// Reads the modem properties, switches Enabled on and saves them back; nothing happens
        /// when there is no client or no properties are returned. StopModem does the same with
        /// Enabled off.
        /// </summary>
        void m_MessagesFrm_StartModem(object sender, EventArgs e) {
            if (m_Client != null) {
                ModemProperties properties = (ModemProperties)m_Client.GetProperties(typeof(ModemProperties));

                if (properties != null) {
                    properties.Enabled = true;
                    m_Client.SaveProperties(properties);
                }
            }
        }

        void m_MessagesFrm_StopModem(object sender, EventArgs e) {
            if (m_Client != null) {
                ModemProperties properties = (ModemProperties)m_Client.GetProperties(typeof(ModemProperties));

                if (properties != null) {
                    properties.Enabled = false;
                    m_Client.SaveProperties(properties);
                }
            }
        }

        void m_MessagesFrm_SettingsRequested(object sender, EventArgs e) {
            ShowSettings(m_MessagesFrm);
        }

        /// <summary>
        /// Clearing m_MessagesFrm makes the next CreateForm build a fresh form.
        /// </summary>
        void m_MessagesFrm_FormClosed(object sender, FormClosedEventArgs e) {
            m_MessagesFrm.MessageViewer.ReSortMessages -= new SMSMessagesCtrl.ReSortMessagesHandler(MessageViewer_ReSortMessages);
            m_MessagesFrm.MessageViewer.StatusChanged -= new SMSMessagesQueCtrl.StatusChangedHandler(MessageViewer_StatusChanged);
            m_MessagesFrm.FormClosed -= new FormClosedEventHandler(m_MessagesFrm_FormClosed);
            m_MessagesFrm = null;
        }


		/// <summary>
		/// Caches the value first, then forwards it to an open form; errors are logged through
		/// Error rather than thrown back into the client. The next three handlers follow the same
		/// pattern.
		/// </summary>
		private void m_Client_RegistrationStatusChanged(string status, bool isRegistered) {
			try {
                m_LastRegistrationState = status;
                m_blnIsRegistered = isRegistered;

				if (m_MessagesFrm != null) {
					m_MessagesFrm.SetRegistrationStatus(status, isRegistered);
				}
			}
			catch (Exception ex) {
				Error(ex);
			}
		}

		private void m_Client_NetworkOperatorChanged(string operatorName) {
			try {
                m_LastNetworkOperator = operatorName;

				if (m_MessagesFrm != null) {
					m_MessagesFrm.SetOperatorName(operatorName);
				}
			}
			catch (Exception ex) {
				Error(ex);
			}
		}

		private void m_Client_ModemStatusChanged(string status) {
			try {
                m_LastModemState = status;

				if (m_MessagesFrm != null) {					
					m_MessagesFrm.SetModemState(status);
				}
			}
			catch (Exception ex) {
				Error(ex);
			}
		}		

		private void m_Client_SignalStrength(float strength) {
			try	{
                m_LastSignalStrength = strength;

				if (m_MessagesFrm != null) {
					m_MessagesFrm.SetSignalStrength(strength);
				}
			} catch (Exception ex) {
				Error(ex);
			}
		}

		/// <summary>
		/// Only received messages are handled; IsArchive true makes SaveMessage write the status
		/// into the named archive file instead of the live store.
		/// </summary>
		private void m_Client_ArchivedSMSMessage(string filename, ATSMSMessage.MessageType type, ATSMSMessage msg)	{
			if (type == ATSMSMessage.MessageType.Received) {
				SaveMessage(msg, true, filename);
			}
		}

		/// <summary>
		/// A received message is shown only when a handler accepted it. Other types are shown only
		/// when their LoggerType matches a registered handler.
		/// </summary>
		private void m_Client_SMSMessage(ATSMSMessage.MessageType type, ATSMSMessage msg) {
			if (type == ATSMSMessage.MessageType.Received) {
				if (SaveMessage(msg, false, string.Empty)) {
					if (m_MessagesFrm != null) {
						m_MessagesFrm.MessageViewer.ProcessIndividual(type, msg);
					}
				}
			} else {
				if (m_MessagesFrm != null && CheckValidLoggerType(msg.LoggerType)) {
					m_MessagesFrm.MessageViewer.ProcessIndividual(type, msg);
				}
			}
		}

		/// <summary>
		/// Forwards a whole page unfiltered; the query given to GetMessages already restricted it.
		/// </summary>
		private void m_Client_SMSMessages(ATSMSMessage.MessageType type, List<ATSMSMessage> msgs, int intTotalMessages) {
			if (m_MessagesFrm != null) {
				m_MessagesFrm.MessageViewer.ProcessAll(type, msgs, intTotalMessages);
			}
		}
		/// <summary>
		/// Raised by the client; switches the button to the disconnected icon and posts an
		/// information box.
		/// </summary>
		private void m_Client_Disconnected() {
			SetToolBarButtonImage(Images.MessageDisconnected, string.Format("{0}\r\n{1}", "Valmebex Data Manager", Language.srDisconnected) );
			ShowMessage(Language.srServiceDisconnected);
		}

		/// <summary>
		/// Drops messages whose logger type matches no registered handler; the filtering happens
		/// even when no form is open.
		/// </summary>
		private void m_Client_SMSStatusChanged(ATSMSMessage.MessageType type,List<ATSMSMessage> msgs, ATSMSMessage.MessageStatus newStatus)
		{
			List<ATSMSMessage> msgs2 = new List<ATSMSMessage>();
			foreach (ATSMSMessage msg in msgs)
			{
				if (CheckValidLoggerType(msg.LoggerType))
				{
					msgs2.Add(msg);
				}
			}
			if (m_MessagesFrm != null)
			{
				m_MessagesFrm.MessageViewer.UpdateStatus(type, msgs2, newStatus);
			}
		}

		/// <summary>
		/// Pushes status changes made in the form back to the service through the current client.
		/// </summary>
		private void MessageViewer_StatusChanged(List<ATSMSMessage> messages, ATSMSMessage.MessageType type, ATSMSMessage.MessageStatus newStatus) {
			m_Client.UpdateSMSMessageStatus(messages, type, newStatus);
		}

		/// <summary>
		/// Re-requests just the re-sorted page; the result arrives through SMSMessages.
		/// </summary>
		private void MessageViewer_ReSortMessages(PageInfo sortItem) {
			GetLoggerMessages(new List<PageInfo>() { sortItem });
		}

		/// <summary>
		/// Each detail's number is converted to international form using the configured country and
		/// written back into the detail before sending. The per-detail Connected check stops
		/// sending if the link drops during the loop.
		/// </summary>
		private void newSMSLoggerClient_SendMessage(object sender, SendMessageEventArgs args) {
			if (m_Client != null && m_Client.Connected) {
				ConfigFile cfg;
				string country;
				PhoneNumber phone;
				DialingCode code;

				foreach (SendMessageEventArgs.MessageDetail detail in args.Messages) {
					cfg = new ConfigFile();
					country = cfg.GetString("DialingCode", "Country", "United_Kingdom");
					phone = new PhoneNumber(detail.PhoneNumber);
					code = PhoneNumber.DialingCodesList.GetDialingCode(country);
					phone.SelectedDialingCode = code;
					detail.PhoneNumber = phone.InternationalNumber;

					if (m_Client != null && m_Client.Connected) {
					    m_Client.SendSMS(phone.CountryCode, detail.Message, detail.PhoneNumber, args.LoggerType);
					}
				}
				// Set once after the loop, whatever happened to individual sends.
				args.Success = true;
			} else {
                ShowServiceNotFoundDialog();
			}
		}

		/// <summary>
		/// Disconnect runs on the caller's thread; Connect's remote calls run on a new thread so
		/// the caller is not held up.
		/// </summary>
		internal void Start() {
			Disconnect();

			Thread thd = new Thread(new ThreadStart(Connect));
			thd.Start();
		}

		/// <summary>
		/// Steps run in a fixed order: hide the toolbar, collect handlers, drop any old client,
		/// check config, show the toolbar, build the client, load pages, attach events, create
		/// remote objects, seed the cached values, then queue the fetch of pending messages.
		/// </summary>
		private void Connect() {
			try {
			    // Start by making the toolbar button invisible.  It should be visible only when properly connected
				if (m_pwToolBar != null) {
					ShowToolBar(false);
				}

				if (m_Host != null) {
					// Each reply whose ArgOut is set is cast to IATSMSClient; a reply of another
					// type throws, and the outer catch logs it.
					PlugCmd cmd = new PlugCmd(this, "", "atsmsserviceplugin", null);
					ArrayList ret = new ArrayList();

					m_Host.ExecuteReturn(cmd, out ret);
					// The query and the handler list are rebuilt from the host's replies on each
					// connect, so the handlers of an earlier start are dropped first.
					m_XPathLoggerQuery = "";
					lock (m_SMSLoggerClients) {
						foreach (IATSMSClient oldSMSLoggerClient in m_SMSLoggerClients) {
							oldSMSLoggerClient.SendMessage -= new System.EventHandler<SendMessageEventArgs>(newSMSLoggerClient_SendMessage);
						}
						m_SMSLoggerClients.Clear();
					}

					foreach (PlugCmd c in ret) {
						if (c.ArgOut != null) {
							IATSMSClient newSMSLoggerClient = (IATSMSClient)c.ArgOut;

							// With two handlers of types A and B the query becomes: LoggerType =
							// "A" or LoggerType = "B". The OR goes before every handler's item but
							// the first.
							if (m_XPathLoggerQuery.Length > 0) {
								m_XPathLoggerQuery += string.Format(" {0} ", m_XPathOR);
							}
							m_XPathLoggerQuery += string.Format("{0} \"{1}\"", m_XPathLoggerType, newSMSLoggerClient.GetSMSType());
							
							newSMSLoggerClient.SendMessage += new System.EventHandler<SendMessageEventArgs>(newSMSLoggerClient_SendMessage);
							m_SMSLoggerClients.Add(newSMSLoggerClient);
						}
					}
				}

				// Any client left from before is torn down before a new one is created.
				if (m_Client != null) {
					try	{
						Disconnect();
					}
					catch {}

					m_Client = null;
				}

				// Unless SMS is enabled over a GSM connection, Connect stops here with the toolbar
				// hidden and no client.
				if (!CanShowToolBar()) {
					return;
				}

				if (m_pwToolBar != null) {
					ShowToolBar(true);
				}

				ConfigFile cfg = new ConfigFile();
				
				string server = cfg.GetString("InternetSMS", "SMSServiceServer", "LocalHost");
				int port = cfg.GetInteger("InternetSMS", "SMSServicePort", 8082);
				// Appending a new GUID gives each connection its own client name.
				m_Client = new SMSClient(server, port, Application.ProductName + " " + Guid.NewGuid().ToString());

				// Pages are loaded before any event handler is attached.
				pageInformation = m_Client.LoadPageInfo(Application.ProductName, false);
				m_Client.SignalStrengthChanged += new SignalStrengthChangedHandler(m_Client_SignalStrength);
				m_Client.SMSMessage += new SMSMessageHandler(m_Client_SMSMessage);
				m_Client.SMSMessages += new SMSClient.SMSMessagesHandler(m_Client_SMSMessages);
				m_Client.Disconnected += new SMSClient.DisconnectedHandler(m_Client_Disconnected);
				m_Client.SMSStatusChanged += new SMSStatusChangedHandler(m_Client_SMSStatusChanged);
				m_Client.ModemStatusChanged += new ModemStatusChangedHandler(m_Client_ModemStatusChanged);
				m_Client.NetworkOperatorChanged += new NetworOperatorChangedHandler(m_Client_NetworkOperatorChanged);
				m_Client.RegistrationStatusChanged += new RegistrationStatusChangedHandler(m_Client_RegistrationStatusChanged);
				m_Client.ArchivedSMSMessage += new ArchiveSMSMessageHandler(m_Client_ArchivedSMSMessage);

				try	{
					if (m_Client != null) {
						// If creating the remote objects or reading the initial values throws, the
						// error is logged and Disconnect drops the client, so no half-connected
						// client remains.
						m_Client.CreateRemoteObjects();
						// set initial values 
						m_Client_SignalStrength(m_Client.SignalStrength);
						m_Client_NetworkOperatorChanged(m_Client.NetworkOperator);
						m_Client_RegistrationStatusChanged(m_Client.RegistrationStatus, m_Client.IsRegistered);
						m_Client_ModemStatusChanged(m_Client.ModemStatus);
						SetToolBarButtonImage(Images.Message, string.Format("{0}\r\n{1}", "Valmebex Data Manager", Language.srConnected));
						// Pending messages are fetched on a pool thread so Connect can return.
						ThreadPool.QueueUserWorkItem(GetMessages);
					}
				} catch (Exception ex) {
					Error(ex);

					Disconnect();
				}
			}
			catch (Exception ex) {
				Error(ex);
			}
		}

		/// <summary>
		/// Off the UI thread, the call is queued with BeginInvoke and returns at once. On the UI
		/// thread it replaces image slot 0 and the first button's image and tooltip.
		/// </summary>
		private void SetToolBarButtonImage(Icon image, string tooltip) {
			if (m_Host.MainForm.InvokeRequired) {
				SetToolBarButtonDel del = SetToolBarButtonImage;
				m_Host.MainForm.BeginInvoke(del, new object[] {image, tooltip});
				return;
			}

			m_pwToolBar.ImageList.Images[0] = image.ToBitmap();
			m_pwToolBar.Items[0].ToolTipText = tooltip;
			m_pwToolBar.Items[0].Image = image.ToBitmap();
            m_pwToolBar.Invalidate();
		}

		/// <summary>
		/// Remote objects are released before the events are detached and the client disposed.
		/// m_Client is set to null outside the try, so it is cleared even when a step throws.
		/// </summary>
		private void Disconnect()	{
			try	{
				if (m_Client != null) {
					m_Client.ReleaseRemoteObjects();
					m_Client.SignalStrengthChanged -= new SignalStrengthChangedHandler(m_Client_SignalStrength);
					m_Client.SMSMessage -= new SMSMessageHandler(m_Client_SMSMessage);
					m_Client.SMSMessages -= new SMSClient.SMSMessagesHandler(m_Client_SMSMessages);
					m_Client.Disconnected -= new SMSClient.DisconnectedHandler(m_Client_Disconnected);
					m_Client.SMSStatusChanged -= new SMSStatusChangedHandler(m_Client_SMSStatusChanged);
					m_Client.ModemStatusChanged -= new ModemStatusChangedHandler(m_Client_ModemStatusChanged);
					m_Client.NetworkOperatorChanged -=	new NetworOperatorChangedHandler(m_Client_NetworkOperatorChanged);
					m_Client.RegistrationStatusChanged -= new RegistrationStatusChangedHandler(m_Client_RegistrationStatusChanged);
					m_Client.ArchivedSMSMessage -= new ArchiveSMSMessageHandler(m_Client_ArchivedSMSMessage);
					m_Client.Dispose();
				}

				SetToolBarButtonImage(Images.MessageDisconnected, string.Format("{0}\r\n{1}", "Valmebex Data Manager", Language.srDisconnected) );
			}
			catch (Exception ex) {
				Error(ex);
			}

			m_Client = null;
		}

		/// <summary>
		/// Sends one request per page, filtered by the handler query; results arrive asynchronously
		/// through SMSMessages.
		/// </summary>
		private void GetLoggerMessages(List<PageInfo> pages) {
			foreach (PageInfo p in pages) {
				if (m_Client != null) {
					m_Client.GetMessages(p, m_XPathLoggerQuery);		
				}
			}
		}

		private void GetMessages(object state) {
			// This runs on the thread pool: a client that disconnects meanwhile is reported, not
			// left to end the program.
			try {
				PageInfo unsentPage = new PageInfo(ATSMSMessage.MessageType.Received, 1, int.MaxValue, PageInfo.SortBy.DateTime, true);
				// The query ORs every registered handler's type (if any) with two more LoggerType
				// values, then restricts to Status "Received", so messages left unprocessed while
				// disconnected are picked up. The page size of int.MaxValue fetches them all in one call.
				List<ATSMSMessage> msgs = m_Client.GetMessagesSync(unsentPage, "(" + m_XPathLoggerQuery + 
                    string.Format("{0}{1}\"{2}\"", m_XPathLoggerQuery.Length > 0 ? " or " : "", m_XPathLoggerType, "\r\n    ") + 
                    string.Format(" or {0}\"{1}\") and Status = \"{2}\"", m_XPathLoggerType, "", "Received"));
				int msgCount = 0;

                // Messages are saved only if the client is still connected after the fetch;
                // otherwise the warning dialog is posted.
                if (m_Client.Connected) {
                    msgs.ForEach(delegate(ATSMSMessage msg) {
                        if (SaveMessage(msg, false, string.Empty)) {
                            msgCount++;
                        }
                    });
                } else {
                    ShowServiceNotFoundDialog();
                }
			} catch (Exception ex) {
				Error(ex);
			}
		}

		/// <summary>
		/// Exact string comparison against each handler's GetSMSType; returns false when there are
		/// no handlers.
		/// </summary>
		private bool CheckValidLoggerType(string msgLoggerType) {
			bool doSave = false;

			lock (m_SMSLoggerClients) {
				foreach (IATSMSClient smsClient in m_SMSLoggerClients) {
					if (smsClient.GetSMSType() == msgLoggerType) {
						doSave = true;
						break;
					}
				}
			}

			return doSave;
		}

		/// <summary>
		/// Returns true if any handler's CanProcessSMSMessage accepted the message, even if
		/// processing then declined or threw. With handlers A and B both accepting, A declining
		/// writes Archived and the loop goes on; B succeeding writes Processed and stops. The
		/// status is then updated twice.
		/// </summary>
		private bool SaveMessage(ATSMSMessage msg, bool IsArchive, string archivefilename) {
			bool doSave = false;

			// A message goes to the first handler whose CanProcessSMSMessage accepts it and whose
			// ProcessSMSMessage takes it; a declined message (another family's, or a reply the
			// handler does not know) moves on to a later handler. A throw ends the search.
			lock (m_SMSLoggerClients) {
				foreach (IATSMSClient smsClient in m_SMSLoggerClients) {
					if (smsClient.CanProcessSMSMessage(msg.Message)) {
						// LoggerType is overwritten with the accepting handler's type before
						// processing, so later filters by logger type match this handler.
						msg.LoggerType = smsClient.GetSMSType();

						byte[] msgBytes;

						// Binary messages are passed as raw bytes. Text goes through
						// Encoding.ASCII, which turns characters outside ASCII into '?'.
						if (msg.IsBinary) {
							msgBytes = msg.GetBinaryMessage();
						} else {
							msgBytes = Encoding.ASCII.GetBytes(msg.Message);
						}

						doSave = true;

						// When ProcessSMSMessage throws, the finally block reports the message as
						// still Received, so it is offered again on the next start.
						ATSMSMessage.MessageStatus msgStatus = ATSMSMessage.MessageStatus.Received;
						
						try {
							if (smsClient.ProcessSMSMessage(msg.ID, msg.PhoneNumber, msgBytes, msg.DateTime)) {
								msgStatus = ATSMSMessage.MessageStatus.Processed;
								break;
							} else
								msgStatus = ATSMSMessage.MessageStatus.Archived;
						} 
						catch (Exception ex) {
							// The error names the phone number; the status written in finally
							// remains Received.
							m_Host.ErrorMessage(msg.PhoneNumber + " : " + ex.Message);
							break;
						} 
						finally {
							// Archived messages update their archive file; all others update the
							// live message store.
							if (IsArchive) {
							    m_Client.UpdateArchiveSMSMessageStatus(archivefilename, new List<ATSMSMessage>() { msg }, ATSMSMessage.MessageType.Received, msgStatus);
							} else {
								m_Client.UpdateSMSMessageStatus(new List<ATSMSMessage>() { msg }, ATSMSMessage.MessageType.Received, msgStatus);
							}
						}
					}
				}
			}

			return doSave;
		}

		#endregion

		/// <summary>
		/// Requires both EnableSMS true and Connection equal to "GSM"; the same check decides
		/// whether Connect creates a client.
		/// </summary>
		private bool CanShowToolBar() {
			ConfigFile cfg = new ConfigFile();

            if (cfg.GetBoolean("InternetSMS", "EnableSMS", false))
                if (cfg.GetString("InternetSMS", "Connection", "") == "GSM")
                    return true;

            return false;
		}

		/// <summary>
		/// Does nothing until the toolbar has a parent with a created handle. Invoke is
		/// synchronous, so Connect waits for the UI thread here.
		/// </summary>
		private void ShowToolBar(bool show) {
			if (m_pwToolBar != null && m_pwToolBar.Parent != null) {
				delShowToolbar del = ShowToolBarEx;
				if (m_pwToolBar.Parent.IsHandleCreated)
				    m_pwToolBar.Parent.Invoke(del, new object[] { show });
			}
		}

		private delegate void delShowToolbar(bool show);

		/// <summary>
		/// Hiding the toolbar also closes an open messages form, whose FormClosed handler then
		/// clears m_MessagesFrm.
		/// </summary>
		private void ShowToolBarEx(bool show) {
			m_pwToolBar.Visible = show;
			if (!m_pwToolBar.Visible && m_MessagesFrm != null) {
				m_MessagesFrm.Close();
			}
		}

		/// <summary>
		/// Posted to the host's synchronization context so it can be called from any thread; the
		/// call returns before the box is shown.
		/// </summary>
		private void ShowMessage(string strMessage) {
			Host.GetSynchronizationContext().Post(
			  new SendOrPostCallback(
			   delegate(object state) {
				   MessageBox.Show(Host.MainForm, strMessage, Language.srSMSServivePlugin, MessageBoxButtons.OK, MessageBoxIcon.Information);
					Host.Message(strMessage);
				}
			  ), null);
		}

		private void ShowServiceNotFoundDialog() {
			Host.GetSynchronizationContext().Post(
			  new SendOrPostCallback(
				delegate(object state) {
					MessageBox.Show(Host.MainForm, Language.srOneOrMoreMessagesNotSentCaption, Language.srSMSServivePlugin, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					Host.WarningMessage(Language.srOneOrMoreMessagesNotSentCaption);
				}
			  ), null);
		}

		/// <summary>
		/// Joins the message and stack trace into one string for the string overload.
		/// </summary>
		public void Error(Exception ex) {
			Error(ex.Message + ex.StackTrace);
		}

		/// <summary>
		/// Writes to the application log and then to the host. Any failure is swallowed so that
		/// reporting an error never throws into an event handler.
		/// </summary>
		public void Error(string msg) {
			try {
				DalleRex.CommonLib.ApplicationLog.Instance.Error(msg);
				m_Host.ErrorMessage(true, msg);
			}
			catch	{
			}
		}

		/// <summary>
		/// Uses the same configured country as the send path, but returns the local form of the
		/// number.
		/// </summary>
		private string ConvertToLocalPhoneNumber(string phoneNumber) {
			ConfigFile cfg = new ConfigFile();
			string country = cfg.GetString("DialingCode", "Country", "United_Kingdom");
			PhoneNumber ph = new PhoneNumber(phoneNumber);
			DialingCode code = PhoneNumber.DialingCodesList.GetDialingCode(country);
			ph.SelectedDialingCode = code;
			phoneNumber = ph.LocalNumber;

			return phoneNumber;
		}

		/// <summary>
		/// When connected and modem properties are available, the dialog shows the service address
		/// and modem port. OK stores the address in config and saves the modem port only if it
		/// changed, without restarting the connection. In every other case the local dialog is
		/// shown.
		/// </summary>
		public void ShowSettings(Control parent) {
			ConfigFile cfg = new ConfigFile();
			string server;
			string smsPort;
			string comPort;

			if (m_Client != null) {
				if (m_Client.Connected) {
					ModemProperties properties = (ModemProperties)m_Client.GetProperties(typeof(ModemProperties));

					if (properties != null) {
						server = cfg.GetString("InternetSMS", "SMSServiceServer", "LocalHost");
						// Read as a string for the dialog, while Connect reads the same key as an
						// integer.
						smsPort = cfg.GetString("InternetSMS", "SMSServicePort", "8082");
						comPort = properties.Port;

						ServiceSettingsFrm frmSettings = new ServiceSettingsFrm(m_Client.Connected, server, smsPort, comPort, properties.GetPortNames());
						
						if (frmSettings.ShowDialog(parent) == DialogResult.OK) {
							cfg.SetString("InternetSMS", "SMSServiceServer", frmSettings.Server);
							cfg.SetString("InternetSMS", "SMSServicePort", frmSettings.Port);

							if (properties.Port != frmSettings.ModemPort) {
								properties.Port = frmSettings.ModemPort;
								m_Client.SaveProperties(properties);
							}
						}

						frmSettings = null;
					}
				} else {
					ShowLocalSettings(parent, cfg);
				}
			}	else {
				ShowLocalSettings(parent, cfg);
			}
		}

		/// <summary>
		/// No modem details are available here. OK saves the service address and calls Start, so
		/// the new address is tried at once.
		/// </summary>
		private void ShowLocalSettings(Control parent, ConfigFile cfg)	{
			string smsServer = cfg.GetString("InternetSMS", "SMSServiceServer", "LocalHost");
			string smsPort = cfg.GetString("InternetSMS", "SMSServicePort", "8082");
            ServiceSettingsFrm frmSettings = new ServiceSettingsFrm(false, smsServer, smsPort, string.Empty, null);
			if (frmSettings.ShowDialog(parent) == DialogResult.OK) {
				cfg.SetString("InternetSMS", "SMSServiceServer", frmSettings.Server);
				cfg.SetString("InternetSMS", "SMSServicePort", frmSettings.Port);

				Start();
			}

			frmSettings = null;
		}

		/// <summary>
		/// Null when no client exists.
		/// </summary>
		public ServerPortal GetServerController() {
			if (m_Client != null)
				return m_Client.Server;
			else
				return null;			
		}

		/// <summary>
		/// Returns null when there is no client, when the returned properties are not
		/// ModemProperties, or after logging an error.
		/// </summary>
		public ModemProperties GetModem()
		{
			try{
				if (m_Client != null)
					return m_Client.GetProperties(typeof(ModemProperties)) as ModemProperties;
			}catch(Exception ex){
				Error(ex);
			}
			return null;
		}
	}
}
