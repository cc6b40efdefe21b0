/*
 * Declares delegate signatures for message timeout events and for delivering one SMS.
 */
namespace Valmebex.SMSMessaging
{
	public delegate void dlgSMSMessageTimeout(object sender, SMSMessageEventArgs e);

	public delegate void ReceiveSMSAsyncDelegate(SMSMessage sms);
} //end namespace
