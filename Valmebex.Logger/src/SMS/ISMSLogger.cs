namespace Valmebex.Logger.SMS
{
    public interface ISMSLogger
    {
        /// <summary>
        /// Text shown for the SMS listener.
        /// </summary>
        string SMSListenerDescription { get; }
    }
}
