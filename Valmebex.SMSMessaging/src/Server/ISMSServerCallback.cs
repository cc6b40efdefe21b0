/*
 * Declares the handlers a server-side object implements for SMS from clients, listener additions
 * and removals, and requests for new or waiting messages.
 */
namespace Valmebex.SMSMessaging.Server {
    public interface ISMSServerCallback {
        void HandleSMSFromClient(SMSMessage sms);
        void HandleListenerAdded(SMSMessaging.ISMSInterface listener);
        void HandleListenerRemoved(string listener);
        void SendNewMessagesToClients(SMSMessaging.ISMSInterface listener);
        void SendWaitingMessagesToClients(SMSMessaging.ISMSInterface listener);
    }
}
