using System;
using System.Xml.Serialization;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;

namespace Valmebex.SMSMessaging.Server
{
	/// <summary>
	/// The main class which represents an SMS server
	/// To create an SMS server, your application should
	/// create an instance of this class and specify
	/// an interface or abstract class which handles the
	/// callback from the server.
	/// It is handed to SMSRemote by reference: under Mono a serialized copy cannot be read back,
	/// as its SMSRemote proxy fails to deserialize.
	/// </summary>
	[Serializable]
	public class SMSServer : MarshalByRefObject, ISMSServer, ISMSRemoteObject
	{
		#region private variables
		private const string SERVER_CONFIGURATION_FILENAME = "SMSServer.config.xml";
		private const string REMOTE_SMS_CLASS = "Valmebex.SMSMessaging.SMSRemote";
		private SMSRemote		objSMSRemote;

		private ISMSServerCallback host;
		private bool bRemoteActive;
		public bool IsRemoteActive { get { return bRemoteActive; } }

		#endregion
		// Timer used to submit a keep alive to keep the remote object active
		private System.Timers.Timer keepalive = new System.Timers.Timer();

		/// <summary>
		/// We make the Server creator specify the callback
		/// so that we can always call the callback to
		/// notify the creator of events
		/// </summary>
		/// <param name="creator">The object that controls this server</param>
		public SMSServer(ISMSServerCallback creator)
		{
			host = creator;
			StartRemoteServer();
			keepalive.Enabled = true;		// Setup the timer
			keepalive.Interval = 30000;
			keepalive.Elapsed += new System.Timers.ElapsedEventHandler(keepalive_Tick);
		}

		/// <summary>
		/// Destructor!
		/// </summary>
		~SMSServer()
		{
			StopRemoteServer();
		}

		/// <summary>
		/// Configures remoting from the configuration file and
		/// registers this server with the remote SMS object.
		/// </summary>
		private void StartRemoteServer()
		{
			try
			{
				// Read the Channels information and create a Channel 
				// for each URI. 
				Valmebex.Utilities.ErrorLogger.LogError(string.Format("Attempting to configure SMSRemote Server using {0}...", SERVER_CONFIGURATION_FILENAME));
				RemotingConfiguration.Configure(SERVER_CONFIGURATION_FILENAME);

				// Get a reference to the registered remote object
				WellKnownServiceTypeEntry[] registeredQueueTypes = 
					RemotingConfiguration.GetRegisteredWellKnownServiceTypes();

				IChannel channel = ChannelServices.GetChannel("tcp");
				if (channel == null)
				{
					channel = ChannelServices.GetChannel("http");
				}

				String[] urls = null;

				// Register the SMSRemote object with some helper methods.
				if (registeredQueueTypes != null) 
				{
					foreach(WellKnownServiceTypeEntry entry in registeredQueueTypes) 
					{
						if(entry.TypeName == REMOTE_SMS_CLASS)
						{
							if(channel is IChannelReceiver) 
							{
								urls = ((IChannelReceiver)channel).GetUrlsForUri(entry.ObjectUri);
							}
							else 
							{
								// Something wrong!
								throw new Exception("Failed to create Server");
							}

							objSMSRemote = (SMSRemote)Activator.GetObject(typeof(SMSRemote), urls[0]);
							break;
						}
					}
				}
				objSMSRemote.AddServer(this);
				bRemoteActive = true;
				Valmebex.Utilities.ErrorLogger.LogError(string.Format("SMSRemote Server successfully configured using {0}.", SERVER_CONFIGURATION_FILENAME));
			}
			catch(RemotingException e)
			{
				bRemoteActive = false;
				string error = "Failed to create SMSRemote Server. Could not find config file.";
				Valmebex.Utilities.ErrorLogger.LogError(error);
				throw new RemotingException(error, e);
			}
			catch(Exception e)
			{
				bRemoteActive = false;
				string error = "Failed to create Remote Server - " + e.Message;
				Valmebex.Utilities.ErrorLogger.LogError(error);
				throw new Exception(error, e);
			}
		}

		/// <summary>
		/// Unregisters this server from the remote SMS object
		/// so no messages get sent to the clients
		/// </summary>
		private void StopRemoteServer()
		{
			try
			{
				objSMSRemote.RemoveServer(this);
			}
			catch {}
		}

		/// <summary>
		/// Fires from the timer 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void keepalive_Tick(object sender, System.Timers.ElapsedEventArgs e)
		{
			objSMSRemote.Ping();
		}

		#region ISMSServer has an event ReceiveCallback that is passed a string

		public void ReceiveCallback(string message)
		{
			Valmebex.Utilities.ErrorLogger.LogError(message);
		}

		#endregion

		#region ISMSRemoteObject interface members

		public int SubmitSMS(SMSMessage message)
		{
			Valmebex.Utilities.ErrorLogger.LogError("SMSServer::SubmitSMS(" + message.ToString() + ")");
			return objSMSRemote.SubmitSMSToClientListeners(message);
		}

		public void ReceiveSMS(SMSMessage sms)
		{

			Valmebex.Utilities.ErrorLogger.LogError("Message received from client: " + sms.SMSType + ", " + sms.PhoneNumber + ", " + sms.Message);
			host.HandleSMSFromClient(sms);		// This passes the Message to the client
		}
		
		public void HandleListenerAdded(ISMSInterface listener)
		{
			host.HandleListenerAdded(listener);
		}

		public void HandleListenerRemoved(string listener)
		{
			host.HandleListenerRemoved(listener);
		}

		public void SendNewMessagesToClients(ISMSInterface listener)
		{
			host.SendNewMessagesToClients(listener);
		}

		public void SendWaitingMessagesToClients(ISMSInterface listener)
		{
			host.SendWaitingMessagesToClients(listener);
		}

		public void SendMessageReceipt(string Message, bool Success)
		{
			objSMSRemote.SendMessageReceipt(Message, Success);
		}

		public SMSInterfaceCollection GetSMSInterfaces()
		{
			try
			{
				objSMSRemote.GetSMSInterfaces();
				return objSMSRemote.GetSMSInterfaces();
			}
			catch
			{ 
				return null;
			}
		}

		#endregion
	}
}
