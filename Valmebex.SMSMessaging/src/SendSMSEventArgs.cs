/*
 * Carries one SMSMessage in a public field as standard EventArgs.
 */
using System;

namespace Valmebex.SMSMessaging {
    public class SendSMSEventArgs : EventArgs {
        public SMSMessage SMS;

        public SendSMSEventArgs(SMSMessage sms) {
            this.SMS = sms;
        }
    }
}
