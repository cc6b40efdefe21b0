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
        /// <summary>
        /// No link: nothing is transmitted.
        /// </summary>
        NONE = 4,
        /// <summary>
        /// Names other parts use for the links above; they share those links' numbers.
        /// </summary>
        Direct = Serial,
        ptCommunicationCable = Serial,
        GSM = SMS,
        GPRS = InternetSMS,
        Internet = InternetSMS,
    }
}
