/*
 * An SMS logger for mobile phones that fills the logger interface with fixed placeholder values
 * and otherwise acts as a relay. Incoming texts are passed to subscribers of OnSMSMsgReceived.
 * Outgoing alerts are handed to the base SMSLogger through FireMessageForSMSServer. The "?"
 * transmit prefix also decides, through the regular expression built from it, which incoming
 * queries this logger claims. The event is its only state.
 */
namespace Valmebex.Logger.SMS.SMSMobile
{
    internal class SMSMobileLogger : SMSLogger, ILogger, Valmebex.Logger.Text.ITextLogger
    {

		/// <summary>
		/// Registers with the base class as an SMS communications channel.
		/// </summary>
		public SMSMobileLogger() : base(CommsType.SMS)
		{
		}
		#region Logger Interface
        public string LoggerDescription
        {
            get { return "SMS Mobile"; }
        }

        public string LoggerFamilyName
        {
            get { return "SMSMobile"; }
        }

        /// <summary>
        /// No response table is supplied: callers get null, not an empty array.
        /// </summary>
        public LoggerResponse[] LoggerResponses
        {
            get { return null; }
        }

        public string SiteDesc
        {
            get { return ""; }
        }

        public LoggerCommandBuilder CreateCommandBuilder()
        {
            return null;
        }

        /// <summary>
        /// The same "?" is used for the transmit, response and error prefixes; changing this one
        /// also changes which messages the regular expression below matches.
        /// </summary>
        public string LoggerTransmitPrefix
        {
            get { return "?"; }
        }

        public string LoggerResponsePrefix
        {
            get { return "?"; }
        }

        public string LoggerResponseErrorPrefix
        {
            get { return "?"; }
        }

        public string GetEEDesc(Valmebex.Logger.Text.LoggerEEMemoryLocations eEEMemoryLocation)
        {
            return "";
        }

        #endregion

        #region Specific Implementation
        public override string SMSListenerDescription
        {
            get { return "SMS Mobile"; }
        }

        /// <summary>
        /// Only queries, which start with the transmit prefix, are this logger's.
        /// </summary>
        protected override string GetReglularExpressionFromLogger()
        {
            // Escape turns "?" into the literal pattern "^\?", so only messages starting with a
            // question mark match; left unescaped, "?" would be read as a quantifier.
            return "^" + System.Text.RegularExpressions.Regex.Escape(LoggerTransmitPrefix);
        }

        public delegate void SMSMMsgReceived(string phoneNumber, string message);

        public event SMSMMsgReceived OnSMSMsgReceived;

        public override void ImplementReceiveSMS(string phoneNumber, string message)
        {
            // The event is invoked only when it has subscribers; with none, the incoming message
            // is dropped without notice.
            if (OnSMSMsgReceived != null)
                OnSMSMsgReceived(phoneNumber, message);
        }

        #endregion
        /// <summary>
        /// For sending SMS alerts
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <param name="msg"></param>
        public void SendSMS(string phoneNumber, string msg)
        {
            // The base call takes the message first and the number second, the reverse of this
            // method's parameter order.
            FireMessageForSMSServer(msg, phoneNumber); 
        }
    }
}
