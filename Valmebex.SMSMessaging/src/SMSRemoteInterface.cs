/*
 * Defines the contracts the relay relies on. Every remote party accepts text callbacks. Clients
 * expose their listener interfaces and receive receipts. The server takes SMS and listener events.
 * Listener interfaces check and accept individual messages.
 */
namespace Valmebex.SMSMessaging {
    public interface ISMSRemoteObject {
        void ReceiveCallback(string message);
    }
    public interface ISMSClient : ISMSRemoteObject {
        void AddInterface(ISMSInterface smsinterface);
        void RemoveInterface(ISMSInterface smsinterface);
        SMSInterfaceCollection GetSMSInterfaces();
        void MessageReceipt(string Message, bool Success);
        void SendSMSToServer(SMSMessage sms);
    }
    public interface ISMSServer : ISMSRemoteObject {
        int SubmitSMS(SMSMessage message);
        void ReceiveSMS(SMSMessage sms);
        void HandleListenerAdded(ISMSInterface listener);
        void HandleListenerRemoved(string listener);
        void SendNewMessagesToClients(ISMSInterface listener);
        void SendWaitingMessagesToClients(ISMSInterface listener);
        void SendMessageReceipt(string Message, bool Success);
    }
    /// <summary>
    /// SMSRemote calls ReceiveSMS only after Verify returns true for the same message.
    /// </summary>
    public interface ISMSInterface {
        string SMSType {
            get;
        }
        string GetDllPath();
        string GetExePath();
        bool Verify(SMSMessage message);
        void ReceiveSMS(SMSMessage sms);
        string GetExpressionPattern();
    }
}
