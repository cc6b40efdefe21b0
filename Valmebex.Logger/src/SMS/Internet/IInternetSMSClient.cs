using DalleRex.CommonData;

namespace Valmebex.Logger.SMS.Internet
{
    interface IInternetSMSClient
    {
        void MessageReceived(InternetMessage msg);
        /// <summary>
        /// Reports whether the message bytes are binary rather than text.
        /// </summary>
        bool IsMessageBinary(byte[] msg);

        bool IsCommandResponse(byte[] msg);

        bool IsOwnNumber(string phoneNumber);
    }
}
