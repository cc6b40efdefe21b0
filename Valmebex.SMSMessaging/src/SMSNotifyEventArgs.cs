/*
 * Carries one SMSMessage in a public field for notification handlers.
 */
namespace Valmebex.SMSMessaging {
    public class SMSNotifyEventArgs {
        public SMSMessage SMS;

        public SMSNotifyEventArgs(SMSMessage sms) {
            this.SMS = sms;
        }
    }
}
