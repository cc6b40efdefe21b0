/*
 * Connects a client process to an SMS server through .NET Remoting and relays messages in both
 * directions. ReconnectToServer drops any current link, then StartRemoting loads the remoting
 * configuration once per process and resolves the SMSRemote proxy by type name. The link counts as
 * live only when exactly one server process is found; the instance then subscribes with AddClient
 * and registers its interface. Outgoing messages pass from SendSMS through SendSMSEvent and
 * OnSendSMSEvent to the remote object, and incoming ones are raised as events. The connection
 * flag, the channel flag and the renewal timer are static, so every instance in the process shares
 * them.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;
using System.Reflection;
using System.Resources;
using Valmebex.Utilities;
using Microsoft.Win32;

using DalleRex.CommonLib;

namespace Valmebex.SMSMessaging.Client
{
	/// <summary>
	/// Interface to SMSRemote, but not the Server. Uses SMSServer to reference the remote application.
	/// </summary>
	[Serializable]
	public class SMSInterface : MarshalByRefObject, IDisposable, ISMSClient, ISMSRemoteObject
	{
		private const string CLIENT_CONFIGURATION_FILENAME = "SMSClient.config.xml";
		private const string REMOTE_SMS_CLASS = "Valmebex.SMSMessaging.SMSRemote";
		private const string SMS_SERVER_NAME = "SMSServer";

		public const string SMSCLIENT_AUTOSTART = "SMSClient_AutoStart";

		public class MessageReceiptEventArgs
		{
			public readonly string Message = "";
			public readonly bool Success;
			public MessageReceiptEventArgs(string strMessage, bool bSuccess)
			{
				Message = strMessage;
				Success = bSuccess;
			}
		}
		public class SMSNotifyServerEventArgs
		{
			public enum ServerEvent
			{
				Unknown = -1,
				ConnectionFailed
			}
			private ServerEvent m_enmEventType = ServerEvent.Unknown;
			public ServerEvent EventType { get { return m_enmEventType; } }

			public SMSNotifyServerEventArgs(ServerEvent e)
			{
				m_enmEventType = e;
			}
		}


		public delegate void SMSNotifyEventHandler(object sender, SMSNotifyEventArgs args);
		public delegate void SendSMSEventHandler(object sender, SendSMSEventArgs args);
		public delegate void MessageReceiptEventHandler(object sender, MessageReceiptEventArgs e);
		public delegate void SMSNotifyServerEventHandler(object sender, SMSNotifyServerEventArgs args);


		
		ISMSInterface m_objSMSInterface;
		SMSRemote m_objSMSRemote;
		/// <summary>
		/// Process-wide, so one instance's StopRemoting or timer expiry marks every instance as
		/// disconnected.
		/// </summary>
		static bool m_bConnectedToServer = false;
		/// <summary>
		/// Remoting configuration is loaded at most once per process, however many instances
		/// reconnect.
		/// </summary>
		static bool m_bChannelRegistered = false;
		private bool m_bDisposed = false;
		/// <summary>
		/// One-shot watchdog shared by all instances; it is created by the first renewal callback.
		/// </summary>
		static System.Threading.Timer m_objClientRenewalTimer = null;
		SMSInterfaceCollection m_objInterfaces = new SMSInterfaceCollection();
		TimerCallback m_objTimerDelegate = new TimerCallback(CheckClientRenewalStatus);

		public SMSInterface(ISMSInterface objSMSInterface) : this(objSMSInterface, true)
		{
		}
		
		static System.Resources.ResourceManager m_objResourceManager ;
		/// <summary>
		/// Loads localized strings from the executing assembly's embedded resources, used for the
		/// not-installed message.
		/// </summary>
		static SMSInterface()
		{
			m_objResourceManager = new ResourceManager("Valmebex.SMSMessaging.Language", Assembly.GetExecutingAssembly()) ;
		}

		/// <summary>
		/// Passing false skips every connection attempt, leaving the instance unconnected until
		/// ReconnectToServer is called.
		/// </summary>
		public SMSInterface(ISMSInterface objSMSInterface, bool a_blnConnectServer) {
			if (a_blnConnectServer) {
				this.ReconnectToServer(objSMSInterface) ;
				if (!ConnectedToServer) {
					string strPath = GetSMSServerPath();
					// GetSMSServerPath returns "" when no candidate exists, and File.Exists("") is
					// false, so the message is shown and no launch is attempted.
					if (!File.Exists(strPath)) {
						ModelessMessageBox.Show(m_objResourceManager.GetString("srSMSServerNotInstalled"));
					}
					if (File.Exists(strPath)) {
						System.IO.FileInfo objFileInfo = new System.IO.FileInfo(strPath);
						Process objProcess = new Process();
						objProcess.StartInfo.FileName = objFileInfo.FullName;
						objProcess.StartInfo.WorkingDirectory = objFileInfo.DirectoryName;
						// Produces arguments such as "SMSClient_AutoStart X" for an interface
						// whose SMSType is X. StartRemoting stored the interface even though the
						// connect failed.
						objProcess.StartInfo.Arguments = SMSCLIENT_AUTOSTART + " " + m_objSMSInterface.SMSType;
						bool bCouldStart = objProcess.Start();
						// Just in case the path wasn't properly set
						if (!bCouldStart) {
							objProcess.StartInfo.FileName = objFileInfo.FullName;
							objProcess.StartInfo.WorkingDirectory = objFileInfo.DirectoryName;
						}
						// May need to retry in a second from here
						int cRetries = 0;
						int iMaxRetries = 3;
						do {
							System.Threading.Thread.Sleep(2000);
							this.ReconnectToServer(objSMSInterface);
							cRetries++;
						} while ((!ConnectedToServer)&&(cRetries < iMaxRetries));
					}
				}
			}
 		}

		/// <summary>
		/// Checks the shared flag, so it unsubscribes whenever any instance left the process
		/// connected; a failure is only logged.
		/// </summary>
		~SMSInterface()
		{
			try{
				if (m_bConnectedToServer) {
					StopListeningForRemoteCalls() ;
					StopRemoting() ;
				}
			}catch{
				ErrorLogger.LogError("Failed to shut down cleanly");
			}
			Dispose(false) ;
		}

		public void Dispose()
		{
			Dispose(true) ;
			GC.SuppressFinalize(this) ;
		}

		/// <summary>
		/// The m_bDisposed guard makes StopRemoting run once; the disposing argument does not
		/// change what is released.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!m_bDisposed) {
				StopRemoting() ;
			}
			m_bDisposed = true ;
		}

		/// <summary>
		/// Contains compares SMSType, so a second interface with an already listed type is not
		/// stored again, though the server is still told.
		/// </summary>
		void ISMSClient.AddInterface(ISMSInterface smsinterface)
		{
			ErrorLogger.LogError("SMSInterface - Adding Interface");
			if (!m_objInterfaces.Contains(smsinterface)) {
				m_objInterfaces.Add(smsinterface);
			}
			// Dropped first, so a reconnect does not subscribe it a second time.
			SendSMSEvent -= new SendSMSEventHandler(OnSendSMSEvent);
			SendSMSEvent += new SendSMSEventHandler(OnSendSMSEvent);

			// A server error, or a null proxy when remoting never started, is swallowed so
			// registration proceeds.
			try {
				m_objSMSRemote.HandleInterfaceAdded(smsinterface) ;
			}catch (Exception) {
			}

			ErrorLogger.LogError("SMSInterface - Adding interface successful");
		}

		/// <summary>
		/// Remove drops every entry with a matching SMSType. Unsubscribing OnSendSMSEvent stops
		/// SendSMS forwarding for this instance as a whole, not just for this interface.
		/// </summary>
		void ISMSClient.RemoveInterface(ISMSInterface smsinterface)
		{
			if (m_objInterfaces.Contains(smsinterface)) {
				m_objInterfaces.Remove(smsinterface);
			}
			this.SendSMSEvent -= new SendSMSEventHandler(this.OnSendSMSEvent);
			try {
				m_objSMSRemote.HandleInterfaceRemoved(smsinterface.SMSType) ;
			}catch (Exception) {
			}

		}

		/// <summary>
		/// Returns the live collection, so callers' changes affect this instance's list.
		/// </summary>
		SMSInterfaceCollection ISMSClient.GetSMSInterfaces()
		{
			try {
				if (m_objInterfaces != null) {
					return m_objInterfaces;
				}
			}catch {
			}
			return null;
		}

		void ISMSClient.MessageReceipt(string Message, bool Success)
		{
			if (MessageReceiptEvent != null) {
				MessageReceiptEvent(this, new MessageReceiptEventArgs(Message, Success));
			}
		}

		void ISMSClient.SendSMSToServer(SMSMessage sms)
		{
			this.m_objSMSRemote.SendSMSToServer(sms);
		}

		/// <summary>
		/// A renewal message (substring match) pushes the watchdog 60 seconds ahead. As long as
		/// renewals keep arriving within each minute, the timer never fires.
		/// </summary>
		public void ReceiveCallback(string message)
		{
			ErrorLogger.LogError(DateTime.Now.ToLongTimeString() + " A callback was received from the remote server - " + message);
			if (message.IndexOf("*** client renewal ***") > -1) {
				if (m_objClientRenewalTimer == null) {
					// The timer's state is this instance; later renewals through other instances
					// only reset the due time and keep that first state.
					m_objClientRenewalTimer = new System.Threading.Timer(m_objTimerDelegate, this, 60000, Timeout.Infinite);
				}else{
					m_objClientRenewalTimer.Change(60000, Timeout.Infinite);
				}
					
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread when no renewal arrived for 60 seconds. It clears the
		/// shared flag, reports ConnectionFailed, and rearms itself, so the event repeats every
		/// minute until renewals resume.
		/// </summary>
		static void CheckClientRenewalStatus(object state)
		{
			m_bConnectedToServer = false;
			if (((SMSInterface)state).SMSNotifyServerEvent != null) {
				ErrorLogger.LogError(DateTime.Now.ToLongTimeString() + " Server link lost");
				((SMSInterface)state).SMSNotifyServerEvent(state, new SMSNotifyServerEventArgs(SMSNotifyServerEventArgs.ServerEvent.ConnectionFailed));
			}
			
			m_objClientRenewalTimer.Change(60000, Timeout.Infinite);
		}

		private void OnSendSMSEvent(object sender, SendSMSEventArgs args)
		{
			((ISMSClient)this).SendSMSToServer(args.SMS);
		}

		public bool ConnectedToServer
		{
			get {
				return (m_bConnectedToServer); 
			}
		}

		/// <summary>
		/// Preconditions end with m_objSMSRemote set and m_bConnectedToServer true only on success.
		/// Any exception is logged and leaves the flag false, because StopRemoting cleared it
		/// first.
		/// </summary>
		void StartRemoting(ISMSInterface objSMSInterface)
		{
			StopRemoting();
			try {
				ErrorLogger.LogError(Assembly.GetExecutingAssembly().Location.ToString());
				// A process started by no exe (a test runner, an unmanaged host) has no entry assembly.
				ErrorLogger.LogError((System.Reflection.Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location.ToString());
				ErrorLogger.LogError(string.Format("Attempting to configure SMS remote using {0}...", CLIENT_CONFIGURATION_FILENAME));

				m_objSMSInterface = objSMSInterface;

				// Configure remoting
			
				if (!m_bChannelRegistered) {
					RemotingConfiguration.Configure(CLIENT_CONFIGURATION_FILENAME);
					m_bChannelRegistered = true;
				}

				// Obtain a reference to the remote object
				WellKnownClientTypeEntry[] ClientTypeEntries = RemotingConfiguration.GetRegisteredWellKnownClientTypes();
				if (ClientTypeEntries != null) {
					foreach (WellKnownClientTypeEntry ClientTypeEntry in ClientTypeEntries) {
						// Exact, case-sensitive match on the configured type name; the first
						// matching entry wins.
						if (ClientTypeEntry.TypeName == REMOTE_SMS_CLASS)
						{
							// Activator.GetObject only builds a proxy and does not contact the
							// server, so a non-null proxy proves nothing about reachability.
							m_objSMSRemote = (SMSRemote) Activator.GetObject(typeof(SMSRemote), ClientTypeEntry.ObjectUrl);
							break;
						}
					}

					ErrorLogger.LogError(string.Format("SMSRemote successfully configured using SMSClient.config {0}.", CLIENT_CONFIGURATION_FILENAME));
					
					
					Process[] aobjProcesses = GetSMSServerProcesses() ;
					// Reachability is judged by process presence. Zero or two matching server
					// processes both leave the client disconnected.
					m_bConnectedToServer = (aobjProcesses.Length == 1 && m_objSMSRemote != null) ;
					if (ConnectedToServer) {
						ErrorLogger.LogError(string.Format("{0} process is active.", SMS_SERVER_NAME));
					}else{
						ErrorLogger.LogError(string.Format("{0} process is not active. SMS messages will not be received.", SMS_SERVER_NAME));
					}
				}
			}catch(Exception objE){
				ErrorLogger.LogError(objE.ToString());
			}
		}

		/// <summary>
		/// Tells the server to drop the current interface and then each listed one. The first
		/// server error ends those notifications, but the list, current interface and flag are
		/// reset regardless.
		/// </summary>
		void StopRemoting()
		{
			if (m_objSMSInterface != null)
			{
				try {
					if (m_objSMSRemote != null) {
						m_objSMSRemote.HandleInterfaceRemoved(m_objSMSInterface.SMSType) ;
					}
					if (m_objInterfaces.Count > 0) {
						foreach(ISMSInterface objSMSInterface in m_objInterfaces) {
							m_objSMSRemote.HandleInterfaceRemoved(objSMSInterface.SMSType) ;
						}
					}
				}catch(Exception objE) {
					ErrorLogger.LogError("Failed to remove interface. The Remote connection may have been destroyed like the Death Star.");
					ErrorLogger.LogError(objE.ToString());
				}
			}
			m_objInterfaces.Clear();

			m_objSMSInterface = null ;
			// Must run before the flag is cleared, because StopListeningForRemoteCalls does
			// nothing once ConnectedToServer is false.
			StopListeningForRemoteCalls() ;
			m_bConnectedToServer = false ;
		}

		/// <summary>
		/// The running SMS servers. Under Mono a server runs as a "mono" (or "mono-sgen") process
		/// that has SMSServer.exe among its modules.
		/// </summary>
		static Process[] GetSMSServerProcesses()
		{
			List<Process> aobjProcesses = new List<Process>(Process.GetProcessesByName(SMS_SERVER_NAME));
			foreach (Process objProcess in Process.GetProcesses()) {
				// Reading another process's modules can throw, for example when it has exited or
				// access is refused. Such processes are skipped.
				try {
					if (objProcess.ProcessName.StartsWith("mono")) {
						foreach (ProcessModule objModule in objProcess.Modules) {
							if (objModule.ModuleName == SMS_SERVER_NAME + ".exe") {
								aobjProcesses.Add(objProcess);
							}
						}
					}
				}catch (Exception) {
				}
			}
			return aobjProcesses.ToArray();
		}

		/// <summary>
		/// Returns the resulting connection state. An exception is shown in a message box rather
		/// than thrown.
		/// </summary>
		public bool ReconnectToServer(ISMSInterface objSMSInterface) {
			try {
				// StopRemoting clears the connected flag, so the connection is rebuilt from
				// scratch on each call.
				this.StopRemoting();
				ErrorLogger.LogError("SMSInterface - attempting to connect to server..");
				if (!m_bConnectedToServer) {
					ErrorLogger.LogError ("SMSInterface - success!");
					this.StartRemoting(objSMSInterface) ;
					ErrorLogger.LogError("SMSInterface - Remoting Started!");

					if (ConnectedToServer) {
						this.StartListeningForRemoteCalls() ;
					}
				}else{
					ErrorLogger.LogError("SMSInterface - no need!");
				}
				if (ConnectedToServer) {
					((ISMSClient)this).AddInterface(objSMSInterface) ;
				}
			}catch(Exception ex) {
				ModelessMessageBox.Show(ex.ToString());
			}
			return ConnectedToServer;
		}

		/// <summary>
		/// Passes this MarshalByRefObject to the server with AddClient. A failure is only logged,
		/// so ConnectedToServer stays true even without a subscription.
		/// </summary>
		void StartListeningForRemoteCalls()
		{
			if (ConnectedToServer) {
				ErrorLogger.LogError ("SMSRemoteClient::Subscribing to remote...");
			
				try {
					this.m_objSMSRemote.AddClient(this);
					ErrorLogger.LogError("Success.");
				}catch(System.Net.WebException objException) {
					ErrorLogger.LogError("Failed to connect to server.\n" + objException.Message.ToString());
				}catch(Exception objException) {
					ErrorLogger.LogError ("Failed.\n" + objException.Message.ToString());
				}
			}else{
				ErrorLogger.LogError("SMSClient::StartListeningForRemoteCalls() - Client is not connected to the server.");
			}
		}

		void StopListeningForRemoteCalls()
		{
			if (ConnectedToServer) {
				ErrorLogger.LogError("SMSRemoteClient::Unsubscribing from SMS remote...");
				if (m_objSMSRemote != null) {
					try {
						this.m_objSMSRemote.RemoveClient(this);
						ErrorLogger.LogError("Success.");
					}catch(System.Net.WebException objException) {
						ErrorLogger.LogError("Failed to connect to server.\n" + objException.Message.ToString());
					}catch(Exception objException) {
						ErrorLogger.LogError("Failed.\n" + objException.Message.ToString());
					}
				}else{
					ErrorLogger.LogError("SMSClient::StopListeningForRemoteCalls() - Client is not connected to the server.");
				}
			}
		}

		/// <summary>
		/// Requires a prior StartRemoting; m_objSMSRemote and m_objSMSInterface are null before it
		/// and after StopRemoting.
		/// </summary>
		public void GetNewMessages()
		{
			m_objSMSRemote.GetNewMessagesFromServer(m_objSMSInterface);
		}

		public void GetWaitingMessages()
		{
			m_objSMSRemote.GetWaitingMessagesFromServer(m_objSMSInterface);
		}

		/// <summary>
		/// Tries the registry value, then the parent of the working directory, then a rooted path
		/// on the current drive. Returns "" if none exists; a missing or non-string registry value
		/// yields null, which File.Exists rejects.
		/// </summary>
		public static string GetSMSServerPath() {
			string strPath = "";
			RegistryKey objRegistryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Valmebex\\SMS Server");
			if (objRegistryKey != null) {
				strPath = objRegistryKey.GetValue("EXELocation") as string;
			}

			if (!File.Exists(strPath)) {
				strPath = "..\\SMSServer.exe";
			}
			if (!File.Exists(strPath)) {
				strPath = "\\Program Files\\Valmebex\\SMS Server\\SMSServer.exe";
			}
			if (!File.Exists(strPath)) {
				strPath = "";
			}
			return (strPath);
		}

		public event SMSNotifyEventHandler SMSNotifyEvent;

		public event SendSMSEventHandler SendSMSEvent;

		public event MessageReceiptEventHandler MessageReceiptEvent;

		public event SMSNotifyServerEventHandler SMSNotifyServerEvent;

		/// <summary>
		/// With no subscribers the message is dropped.
		/// </summary>
		public void ReceiveSMS(SMSMessage objSMSMessage)
		{
			if (SMSNotifyEvent!=null) {
				SMSNotifyEvent(this, new SMSNotifyEventArgs(objSMSMessage));
			}
		}

		/// <summary>
		/// A type of "undefined" in any case, or empty, is replaced by the current interface's
		/// type. The message is sent only if SendSMSEvent has a handler, which AddInterface
		/// attaches, so before that it is silently dropped.
		/// </summary>
		public void SendSMS(SMSMessage objSMSMessage)
		{
			if (objSMSMessage.SMSType.ToUpper() == "UNDEFINED" || objSMSMessage.SMSType == "") {
				objSMSMessage.SMSType = m_objSMSInterface.SMSType;
			}
			if (SendSMSEvent!=null) {
				SendSMSEvent(this, new SendSMSEventArgs(objSMSMessage));
			}

		}
		/// <summary>
		/// Sends each message in collection order through the single-message overload.
		/// </summary>
		public void SendSMS(SMSMessageCollection objSMSCollection) 
		{
			foreach (SMSMessage i in objSMSCollection)
			{
				SendSMS(i);
			}
		}
	}
}
