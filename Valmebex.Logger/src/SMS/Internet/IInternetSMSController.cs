using System;

namespace Valmebex.Logger.SMS.Internet
{
    public interface IInternetSMSController
    {
        void Error(string msg);
        void Message(string msg);
        /// <summary>
        /// Called with the send time, number and text of each outgoing message.
        /// </summary>
        void SentMessage(DateTime time, string number, string message);
        void ReceivedMessage(DateTime time, string number, string message);
    }
}
