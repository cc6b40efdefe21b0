using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using Valmebex.Logger.Text;
using DalleRex.PlugIn;
using Valmebex.Logger.SMS.Internet;

using DalleRex.CommonLib;
using DalleRex.CommonData;

namespace Valmebex.Logger.SMS
{
#region SMSLogger

    [Serializable()]
    public abstract class SMSLogger : TextLogger, IATSMSClient
    {
		//---------------------------------------------------------------------------------------------------
		//	Constructors
		//
		#region Constructors 
        public SMSLogger(CommsType eCommsType)
            : this(eCommsType, true)
        {
			//** empty ** (if present initialize data variables here)
        }

        public string LoggerPhoneNumber = "";

        public SMSLogger(CommsType eCommsType, bool a_blnConnect)
            : base(eCommsType)
        {
            try
            {
                // Reading CommsType here lets any exception it throws show as a modeless message
                // box instead of failing construction.
                CommsType eComms = CommsType;	// Force exception

            }
            catch (Exception ex)
            {
                ModelessMessageBox.Show(ex.Message);
            };
        }
		#endregion

        [Flags]
        public enum SMSLoggerCommandFlags : ulong
        {
            //** enum for logger specific commands here (start numbers at 256 i.e. after the last bit of base class flags) 
            InheritedCommandsStart = 256,
        }

		//---------------------------------------------------------------------------------------------------
		//	Destructor
		//
		#region Destructor
        ~SMSLogger()
        {
            if (!m_bDisposed)
            {
                Dispose(true);
            }
        }
		#endregion
		//---------------------------------------------------------------------------------------------------
		//  Public Methods
		//
        #region Public Methods


        //
        // Virtual function to verify that the message is correct for the logger protocol
        //
        protected virtual bool IsBinaryMessage(byte[] arMessage)
        {
            // By default nothing counts as binary, so VerifyMessage accepts only command responses
            // unless a subclass overrides this.
            return false;
        }

        protected virtual bool VerifyMessage(byte[] arMessage)
        {
            return ((ILoggerComms)this).IsCommandResponse(arMessage) || IsBinaryMessage(arMessage);
        }


        protected virtual string GetReglularExpressionFromLogger()
        {
            return "";
        }

        public delegate void SendSMSMessage(string msg, string phoneNumber);

        public event SendSMSMessage OnSendSMS;


        //
        // Process the command de-facto when it is translated into a byte array
        //
        public override bool ProcessCommand(string strSiteDesc, PhoneNumber a_objPhoneNumber, byte[] arCommand, DateTime dtReceived)
        {
            bool blnHandled = false;
            // VerifyMessage gets a copy, so an override that changes the buffer cannot alter the
            // bytes base.ProcessCommand receives.
            if (VerifyMessage((byte[])arCommand.Clone()))
            {
                blnHandled = base.ProcessCommand(strSiteDesc, a_objPhoneNumber, arCommand, dtReceived);
            }
            return blnHandled;
        }

        //
        // Overridden SendCommand function to ensure that we have a phone number to send to
        //
        public override bool SendCommand(byte[] arCommand, string strDescription, LoggerCommandFlags eCommandToWaitFor, bool a_blnKnownResponseSize)
        {
            // Only a message needs a number: with CommsType.NONE nothing is transmitted, and over
            // the cable the logger is at the other end of it.
            if (CommsType != CommsType.NONE && CommsType != CommsType.Serial && LoggerPhoneNumber.Length == 0)
                throw new SMSLoggerException("No logger phone number specified");

            return base.SendCommand(arCommand, strDescription, eCommandToWaitFor, a_blnKnownResponseSize);
        }

        private SMSLoggerCommandBuilder GetLoggerCommandBuilder()
        {
            return m_objLoggerCommandBuilder as SMSLoggerCommandBuilder;
        }

        //
        // Overridden so we can check for the comms type being SMS
        //
        protected override bool SendBytes(byte[] arBuffer)
        {
            bool blnSentData = false;

            try
            {
                //** Output should have a request number
                switch (CommsType)
                {
                    case CommsType.SMS:
                        {
                            string strSMSMessage = Logger.ArrayToString(arBuffer);
                            // The message goes out once: through OnSendSMS when it is subscribed,
                            // else to the SMS service through SendMessage.
                            if (OnSendSMS != null)
                            {
                                OnSendSMS(strSMSMessage, LoggerPhoneNumber);
                                blnSentData = true;
                            }
                            else
                                blnSentData = FireMessageForSMSServer(strSMSMessage, LoggerPhoneNumber);
                            break;
                        }
                    default:
                        blnSentData = base.SendBytes(arBuffer);
                        break;
                }

            }
            catch
            {
                blnSentData = false;
            }

            return blnSentData;
        }
        #endregion
        public bool ConnectedToServer
        {
            // True whenever at least one handler is subscribed to SendMessage.
            get { return SendMessage != null; }
        }
        public bool IsBinary(byte[] message)
        {
            try
            {
                // A null message gives false, and exceptions from IsBinaryMessage are logged and
                // also give false.
                if (message != null) return IsBinaryMessage(message);
            }
            catch (Exception ex)
            {
                ApplicationLog.Instance.Error(ex);
            };
            return false;
        }
        public bool IsSendMessage(string message)
        {
            ITextLogger itl = this as ITextLogger;
            // Only a text logger has a transmit prefix to compare against, so other loggers always
            // give false.
            if (itl != null)
                if (message.StartsWith(itl.LoggerTransmitPrefix)) return true;
            return false;
        }
        public bool CanProcessSMSMessage(string message)
        {
            string str = GetReglularExpressionFromLogger();
            // The pattern is rebuilt from the subclass on every call.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(str);
            if (re.IsMatch(message)) return true;
            return false;
        }
        /// <summary>The database whose sites tell a sender's logger family (set by the family's plug-in).</summary>
        [NonSerialized]
        public DalleRex.DataBaseLibrary.DataBase Database;

        /// <summary>
        /// False when the first site with the number is of another logger family: the loggers of
        /// the XiLog family share the text protocol, so its message is left to that family.
        /// </summary>
        public bool IsOwnNumber(string phoneNumber)
        {
            System.Collections.ArrayList sites = Database == null ? null : Database.Manager.LookUpPhoneNumberSites(phoneNumber);
            return sites == null || sites.Count == 0 || ((PWObject)sites[0]).LoggerFamily == ((ILogger)this).LoggerFamilyName;
        }

        public bool ProcessSMSMessage(string id, string phoneNumber, byte[] bytesMessage, DateTime dt)
        {
            if (!IsOwnNumber(phoneNumber))
                return false;
            // The phone number doubles as the site description. ImplementReceiveSMS runs whether
            // or not ProcessCommand handled the message.
            bool retVal = ProcessCommand(phoneNumber, new PhoneNumber(phoneNumber), bytesMessage, dt);
            ImplementReceiveSMS(phoneNumber, Logger.ArrayToString(bytesMessage));
            return retVal;
        }

        public string GetSMSType()
        {
            return this.SMSListenerDescription;
        }

        public virtual void ImplementReceiveSMS(string phoneNumber, string message) { }

        #region IATSMSClient Members

        public virtual string SMSListenerDescription
        {
            get { return "Unknown"; }
        }

        public bool FireMessageForSMSServer(string msg, string phonenumber)
        {
            if (SendMessage != null)
            {
                List<SendMessageEventArgs.MessageDetail> l = new List<SendMessageEventArgs.MessageDetail>();
                // The event carries a single message for one number, labelled with
                // SMSListenerDescription.
                SendMessageEventArgs.MessageDetail md = new SendMessageEventArgs.MessageDetail() { PhoneNumber = phonenumber, Message = msg };
                l.Add(md);
                SendMessageEventArgs args = new SendMessageEventArgs(l, this.SMSListenerDescription);
                SendMessage(this, args);
                // True means a handler was invoked, not that the message was delivered.
                return true;
            }
            else
                return false;
        }

        public event EventHandler<SendMessageEventArgs> SendMessage;

        #endregion
    }

#endregion // SMSLogger 

}



namespace Valmebex.Logger.SMS.Internet
{
	public class InternetSMSLogger : SMSLogger, IInternetSMSClient	
	{
		//---------------------------------------------------------------------------------------------------
		//	Constructors
		//
		public InternetSMSLogger(CommsType eCommsType)
			: this(eCommsType, true)
		{
			//** empty ** (if present initialize data variables here)
		}

		/// <summary>
		/// Every InternetSMSLogger shares the one InternetSMSInterface instance.
		/// </summary>
		private InternetSMSInterface m_Internet=InternetSMSInterface.Instance;

        public InternetSMSLogger(CommsType eCommsType, bool a_blnConnect)
            : base(eCommsType, a_blnConnect)
        {
			if (eCommsType == CommsType.InternetSMS)
                m_Internet.Register(this);
		}

		//---------------------------------------------------------------------------------------------------
		//	Destructor
		//
		~InternetSMSLogger()
		{
			Dispose(false);
		}

		protected override void Dispose(bool disposing)
		{
			// This runs for every instance, including those never registered because their comms
			// type was not InternetSMS.
			m_Internet.Unregister(this);

			base.Dispose (disposing);
		}

		#region Public Methods

		/// <summary>
		/// Moves a remote logger to another SMS link (GSM modem or Internet SMS); on the Internet
		/// link it is registered to get its messages.
		/// </summary>
		public void SetCommsType(CommsType eCommsType)
		{
			if (eCommsType == CommsType)
				return;
			m_Internet.Unregister(this);
			CommsType = eCommsType;
			if (eCommsType == CommsType.InternetSMS)
				m_Internet.Register(this);
		}

		[Flags]
		public enum InternetSMSLoggerCommandFlags : ulong
		{ 
			//** enum for logger specific commands here (start numbers at 256 i.e. after the last bit of base class flags) 
			InheritedCommandsStart = 256,
		}

		//
		//	Overridden SendCommand functions using TextLoggerCommandFlags.
		//
		protected bool SendCommand(string strCommand, string strDescription, InternetSMSLoggerCommandFlags eCommandToWaitFor)
		{
			// The flag values share the base bit layout, as the enum starts at 256, so the cast
			// keeps their meaning.
			return base.SendCommand (strCommand, strDescription, (TextLoggerCommandFlags)eCommandToWaitFor);
        }

		protected bool SendCommand(string strCommand, string strDescription, InternetSMSLoggerCommandFlags eCommandToWaitFor, bool a_blnKnownResponseSize)
		{
            // The base call goes to SMSLogger.SendCommand, so the empty phone number check applies
            // to this overload too.
            return base.SendCommand(Logger.StringToArray(strCommand), strDescription, (LoggerCommandFlags)eCommandToWaitFor, a_blnKnownResponseSize);
		}

		//
		// Overridden so we can check for the comms type being Text and Binary
		//
		protected override bool SendBytes  (byte[] arBuffer)
		{
			bool	blnSentData = false;
	
			//** Output should have a request number
			switch (CommsType)
			{
				case CommsType.InternetSMS :
					{
                        string strSMSMessage = Logger.ArrayToString(arBuffer);
                        blnSentData = m_Internet.SendMessage(LoggerPhoneNumber, strSMSMessage);
                        break;
					}
				default :
					// Other comms types, plain SMS included, go through SMSLogger.SendBytes.
					blnSentData = base.SendBytes(arBuffer);
					break;
			}
	
			return blnSentData;
		}


        #endregion

        public void MessageReceived(InternetMessage msg)
        {
            // ProcessCommand verifies the message again, each check on its own copy, so a message
            // must pass VerifyMessage twice to be handled.
            if (VerifyMessage((byte[])msg.ReceiveRawMessage.Clone()))
                ProcessCommand(msg.PhoneNumber.InternationalNumber, msg.PhoneNumber, msg.ReceiveRawMessage, msg.Time);
        }

        public bool IsCommandResponse(byte[] msg)
        {
            ILoggerComms ilc = this as ILoggerComms;
            return ilc.IsCommandResponse(msg);
        }

        public bool IsMessageBinary(byte[] msg)
        {
            ILoggerComms ilc = this as ILoggerComms;
            // A command response is never reported as binary, even if IsBinaryMessage would accept
            // it.
            if (ilc != null && ilc.IsCommandResponse(msg)) return false;
            return IsBinaryMessage(msg);
        }
    }
}
