/*
 * Builds the text commands sent to a logger. Each query method returns a bare mnemonic code, and
 * each set method appends an equals sign and comma-separated arguments to that code. Typed
 * overloads format their arguments through TextLoggerParameter. String overloads insert caller
 * text unchanged, so the caller must already have it in the logger's format. No state is kept
 * here: the logger only goes to the base constructor, and every method is virtual so a subclass
 * can change a command's wording.
 */
using Valmebex.Logger.SMS.Internet;

using System;

namespace Valmebex.Logger.XiLog
{
    public class XiLogBaseLoggerCommandBuilder : InternetSMSLoggerCommandBuilder
    {
        /// <summary>
        /// Mnemonic codes: a query sends the code alone, and a set sends code=arguments.
        /// </summary>
        public const string  LC_BATTERY_FAIL_VOLTS        = "BFV";
        public const string  LC_DIGITAL_EVENT_TRIGGER     = "ETD";
        public const string  LC_MODEM_ECHO_RESPONSES      = "ECHO";
        public const string  LC_MESSAGE_RECEIVE_TIME      = "MRT";
        public const string  LC_MESSAGE_TRANSMIT_TIME     = "MTT";
        public const string  LC_NAME                      = "NAME";
        public const string  LC_NOTES                     = "NOTES";
        public const string  LC_QUERY_RAM_SIZE            = "QRS";
        public const string  LC_CREDIT_REQUEST            = "CRQ";

        public XiLogBaseLoggerCommandBuilder(XiLogBaseLogger objLogger) : base(objLogger)
        {
        }

        public virtual string QueryDigitalEventTriggerCommand()
        {
            return LC_DIGITAL_EVENT_TRIGGER;
        }

        public virtual string QueryModemEchoResponsesCommand()
        {
            return LC_MODEM_ECHO_RESPONSES;
        }

        public virtual string QueryMessageReceiveTimeCommand()
        {
            return LC_MESSAGE_RECEIVE_TIME;
        }

        public virtual string QueryMessageTransmitTimeCommand()
        {
            return LC_MESSAGE_TRANSMIT_TIME;
        }

        public virtual string QueryNameCommand()
        {
            return LC_NAME;
        }

        public virtual string QueryNotesCommand()
        {
            return LC_NOTES;
        }

        public virtual string QueryRAMSizeCommand()
        {
            return LC_QUERY_RAM_SIZE;
        }

        /// <summary>
        /// Emits eight arguments as threshold and enabled-flag pairs, in the order high, low, high
        /// B, low B.
        /// </summary>
        public virtual string SetDigitalEventTriggerCommand(double dHighThreshold, bool bHighThresholdEnabled, double dLowThreshold, bool bLowThresholdEnabled, double dHighThresholdB, bool bHighThresholdBEnabled, double dLowThresholdB, bool bLowThresholdBEnabled)
        {
            return string.Format("{0}={1},{2},{3},{4},{5},{6},{7},{8}", LC_DIGITAL_EVENT_TRIGGER, TextLoggerParameter(dHighThreshold), TextLoggerParameter(bHighThresholdEnabled),TextLoggerParameter(dLowThreshold), TextLoggerParameter(bLowThresholdEnabled), TextLoggerParameter(dHighThresholdB), TextLoggerParameter(bHighThresholdBEnabled),TextLoggerParameter(dLowThresholdB), TextLoggerParameter(bLowThresholdBEnabled));
        }

        public virtual string SetModemEchoResponsesCommand(bool bActive)
        {
            // The flag is written as 1 or 0, so passing true gives ECHO=1.
            return string.Format("{0}={1}", LC_MODEM_ECHO_RESPONSES, (bActive) ? "1" : "0");
        }

        public virtual string SetMessageReceiveTimeCommand(TimeSpan tsReceiveTime, bool bEnabled)
        {
            // The time goes through TextLoggerParameter with an HH:mm format string, and the flag
            // also goes through TextLoggerParameter.
            return string.Format("{0}={1},{2}", LC_MESSAGE_RECEIVE_TIME, TextLoggerParameter(tsReceiveTime, "HH:mm"), TextLoggerParameter(bEnabled));
        }

        public virtual string SetMessageReceiveTimeCommand(string a_strReceiveTime, string a_strEnabled)
        {
            // Both values are inserted verbatim, so ("08:30", "1") gives MRT=08:30,1.
            return string.Format("{0}={1},{2}", LC_MESSAGE_RECEIVE_TIME, a_strReceiveTime, a_strEnabled);
        }

        public virtual string SetMessageTransmitTimeCommand(TimeSpan tsTransmissionTime, bool bEnabled)
        {
            // The enabled flag is written inline as 1 or 0 after the formatted time.
            return string.Format("{0}={1},{2}", LC_MESSAGE_TRANSMIT_TIME, TextLoggerParameter(tsTransmissionTime,"HH:mm"), (bEnabled) ? "1" : "0");
        }

        public virtual string SetMessageTransmitTimeCommand(TimeSpan tsTransmissionTime, TransmitPeriod.MessageTransmitTimePeriod ePeriod, int iDayOfMonth)
        {
            // The period enum is sent as its integer value, followed by the day of the month.
            return string.Format("{0}={1},{2},{3}", LC_MESSAGE_TRANSMIT_TIME, TextLoggerParameter(tsTransmissionTime, "HH:mm"), TextLoggerParameter((int)ePeriod), TextLoggerParameter(iDayOfMonth));
        }

        public virtual string SetMessageTransmitTimeCommand(string a_strTransmitTime, string a_strTransmitPeriod, string a_strTransmitDay)
        {
            // Values are inserted verbatim, so ("12:00", "2", "15") gives MTT=12:00,2,15.
            return string.Format("{0}={1},{2},{3}", LC_MESSAGE_TRANSMIT_TIME, a_strTransmitTime, a_strTransmitPeriod, a_strTransmitDay);
        }

        public virtual string SetNameCommand(string strName)
        {
            // The name is wrapped in double quotes, so Site 1 gives NAME="Site 1".
            return string.Format("{0}=\"{1}\"", LC_NAME, strName);
        }

        public virtual string SetNotesCommand(string strNotes)
        {
            return string.Format("{0}=\"{1}\"", LC_NOTES, strNotes);
        }
    }
}
