/*
 * Acts as a single relay object, exposed through .NET Remoting, between one server and any number
 * of registered clients. Clients and the server register through AddClient and AddServer and each
 * gets a confirmation callback. After that the relay fans messages out: an incoming SMS goes to
 * every client listener interface that verifies it, and receipts go to all clients. Listener
 * events and client-sent SMS are forwarded to the server. The registered clients and the current
 * server are the shared state, and server-bound calls do nothing until AddServer has run. The
 * lease is unlimited, so registrations last as long as the hosting process keeps the object.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using Valmebex.Utilities;

namespace Valmebex.SMSMessaging
{
	public class SMSRemote : MarshalByRefObject
	{
		/// <summary>
		/// Every client passed to AddClient; a client whose callbacks fail stays here, since only
		/// RemoveClient takes clients out.
		/// </summary>
		private RegisteredClientsCollection objRegisteredClients = new RegisteredClientsCollection();
		/// <summary>
		/// The one attached server; null before AddServer and after RemoveServer, and every
		/// server-bound call checks it first.
		/// </summary>
		private ISMSServer server;

		public SMSRemote()
		{
			ErrorLogger.LogError("SMSRemote object created at " + DateTime.Now.ToShortTimeString());
        }

		~SMSRemote()
		{
			ErrorLogger.LogError("SMSRemote object disposed at " + DateTime.Now.ToShortTimeString());
		}

		public override object InitializeLifetimeService()
		{
			// A null lease gives the object an infinite lifetime.
			return null;
		}

		/// <summary>
		/// The client is added before the confirmation callback, so if that callback throws, the
		/// client stays registered and the server is not told.
		/// </summary>
		public void AddClient(ISMSClient objClient)
		{
			ErrorLogger.LogError("Remote::AddClient() called from " + objClient.ToString());
            objRegisteredClients.Add(objClient);
            objClient.ReceiveCallback("Client has been registered with the remote server.");
            if (server != null)
                server.ReceiveCallback("Client Added");
        }

		public void RemoveClient(ISMSClient objClient)
		{
			// Logging is wrapped so a failing ToString on the client reference cannot stop the
			// removal below.
			try{
				ErrorLogger.LogError("Remote::RemoveClient() called from " + objClient.ToString());
			}
			catch{}
			if(objRegisteredClients!=null)
				objRegisteredClients.Remove(objClient);
			if (server != null)
				server.ReceiveCallback("Client Removed");

		}

        public void AddServer(ISMSServer objServer)
        {
            ErrorLogger.LogError("Remote::AddServer() called from " + objServer.ToString());
            // A second AddServer replaces the previous server without notifying it.
            server = objServer;
            objServer.ReceiveCallback("Server has been registered with the remote server.");
        }

		public void RemoveServer(ISMSServer objServer)
		{
			ErrorLogger.LogError("Remote::RemoveServer() called from " + objServer.ToString());
			// Reference comparison, so a server that was already replaced cannot detach the
			// current one.
			if (server == objServer)
			{
				server = null;
			}
		}

        /// <summary>
        /// Calls the server first, then each client in turn, so every party gets a renewal
        /// callback.
        /// </summary>
        public void Ping()
        {
            if(server!=null)
                server.ReceiveCallback("*** client renewal ***");
            foreach (ISMSClient client in objRegisteredClients)
            {
                DateTime timetemp = DateTime.Now;
                try
                {
                    client.ReceiveCallback("*** client renewal ***");
                }
                catch
                {
                    // A client whose callback throws is not removed; the server is asked to
                    // recheck all listeners instead, once for each failing client.
                    if (server != null)
                        server.HandleListenerRemoved("***Recheck All Listeners***");
                }

            }
        }

        /// <summary>
        /// Errors from one client are logged and skipped, so the remaining clients still get the
        /// receipt.
        /// </summary>
        public void SendMessageReceipt(string Message, bool Success)
        {
            foreach (ISMSClient client in objRegisteredClients)
            {
                try
                {
                    client.MessageReceipt(Message, Success);
                }
                catch (Exception e)
                {
                    ErrorLogger.LogError(e.ToString());
                }
            }

        }

		/// <summary>
		/// Returns the number of listener interfaces that accepted the message, not the number of
		/// clients. Each listener is called synchronously through DynamicInvoke, so a slow listener
		/// delays the rest. For example, suppose the first client exposes three interfaces and two
		/// of them verify, and the second client throws from GetSMSInterfaces. The result is 2.
		/// </summary>
		public int SubmitSMSToClientListeners(SMSMessage message)
		{
			ErrorLogger.LogError("***************************************************************************");
			ErrorLogger.LogError("SMSRemote attempting to deliver message to clients... ");
			ErrorLogger.LogError(message.ToString());

			int messagecnt = 0;

			ErrorLogger.LogError("Number of registered clients: " + objRegisteredClients.Count);
			foreach (ISMSClient sender in objRegisteredClients)
			{
				try{
					// An exception from Verify or ReceiveSMS abandons this client's remaining
					// interfaces, but listeners already counted stay counted.
					foreach (ISMSInterface receiver in sender.GetSMSInterfaces())
					{
						ErrorLogger.LogError("Listener found: " + receiver.SMSType + ", " + receiver.GetDllPath());
						ErrorLogger.LogError("Verifying...");
						if(receiver.Verify(message))
						{
							ReceiveSMSAsyncDelegate dlgt = new ReceiveSMSAsyncDelegate(receiver.ReceiveSMS);
							dlgt.DynamicInvoke(new object[]{message});
							messagecnt++;
						}
					}
				}
				catch(Exception e)
				{
					ErrorLogger.LogError("*** ERROR IN REMOTE OBJECT : " + e);
				}
			}
			
			ErrorLogger.LogError("SMSRemote delivered message to " + messagecnt.ToString() + " client listeners.");
			ErrorLogger.LogError("***************************************************************************");
			return messagecnt;

		}

		/// <summary>
		/// Merges the interfaces of all clients and skips any the collection already contains.
		/// Returns null rather than an empty collection when none are found, so callers need a null
		/// check.
		/// </summary>
		public SMSInterfaceCollection GetSMSInterfaces()
		{
			SMSInterfaceCollection colAllSMSInterfaces = new SMSInterfaceCollection();
			//loop through all registered clients
			foreach(ISMSClient objClient in objRegisteredClients)
			{
				//loop through all sms interfaces on all registered clients
				try
				{
					foreach(ISMSInterface objSMSInterface in objClient.GetSMSInterfaces())
					{
						if(! colAllSMSInterfaces.Contains(objSMSInterface))
						{
							colAllSMSInterfaces.Add(objSMSInterface);
						}
					}
				}
				catch (Exception e)
				{
					ErrorLogger.LogError(e.ToString());
				}
			}
			
			//if the collection contains SMSInterfaces, return an instance of the class, else null
			if(colAllSMSInterfaces.Count > 0)
			{
				return colAllSMSInterfaces;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Without a server the message is dropped silently.
		/// </summary>
		public void SendSMSToServer(SMSMessage sms)
		{
            if (server != null)
			    server.ReceiveSMS(sms);
		}

		public void HandleInterfaceAdded(ISMSInterface smsinterface)
		{
            try
            {
                if (server != null)
                    server.HandleListenerAdded(smsinterface);
            }
            catch (Exception e)
            {
                ErrorLogger.LogError(e.ToString());
            }
		}

		public void HandleInterfaceRemoved(string listener)
		{
            if (server != null)
                server.HandleListenerRemoved(listener);
		}

		/// <summary>
		/// This method and the next only pass the listener to the server, which does the sending;
		/// with no server nothing happens.
		/// </summary>
		public void GetNewMessagesFromServer(ISMSInterface listener)
		{
            if (server != null)
                server.SendNewMessagesToClients(listener);
		}

		public void GetWaitingMessagesFromServer(ISMSInterface listener)
		{
            if (server != null)
                server.SendWaitingMessagesToClients(listener);
		}
	}
}
