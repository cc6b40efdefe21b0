namespace Valmebex.Logger
{
    public enum CommsType
    {
        /// <summary>
        /// Values are fixed numbers, so stored or saved settings keep their meaning.
        /// </summary>
        Serial = 0,
        SMS = 1,
        InternetSMS = 2,
        SMSPWNet = 3,
    }
}
