using System;
using System.Collections.Generic;
using System.Text;
using Valmebex.Logger;

namespace Valmebex.Logger.Text
{
    /// <summary>
    /// This exception gets thrown when a TextLogger gets an incorrect response
    /// </summary>
	public class TextLoggerResponseException : LoggerResponseException
	{
        /// <summary>
        /// more detailed information about the error code
        /// </summary>
        public readonly LoggerResponseError LoggerError;
        /// <summary>
        /// Initializes a new instance of the <see cref="TextLoggerResponseException"/> class.
        /// </summary>
        /// <param name="strLoggerName">Name of the STR logger.</param>
        /// <param name="iLoggerError">The i logger error.</param>
		public TextLoggerResponseException(string strLoggerName, int iLoggerError) : this(strLoggerName, (LoggerResponseError) iLoggerError){}
        /// <summary>
        /// Initializes a new instance of the <see cref="TextLoggerResponseException"/> class.
        /// </summary>
        /// <param name="strLoggerName">Name of the STR logger.</param>
        /// <param name="eLoggerError">The e logger error.</param>
		public TextLoggerResponseException(string strLoggerName, LoggerResponseError eLoggerError) : 
			this(string.Format(Logger.ResourceManager.GetString("srLoggerErrorFormat"),strLoggerName, ((int)eLoggerError).ToString() + " " + GetLoggerErrorDescription(eLoggerError)))
		{
			// Set after the chained constructor has built the message. The constructors that take
			// only a message leave LoggerError at the enum's default value. The int overloads cast
			// without a range check, so a device code outside the enum is kept here as its raw
			// number.
			LoggerError = eLoggerError;
		}
        /// <summary>
        /// Initializes a new instance of the <see cref="TextLoggerResponseException"/> class.
        /// </summary>
        /// <param name="strLoggerName">Name of the STR logger.</param>
        /// <param name="iLoggerError">The i logger error.</param>
        /// <param name="innerException">The inner exception.</param>
		public TextLoggerResponseException(string strLoggerName, int iLoggerError, System.Exception innerException) : this(strLoggerName, (LoggerResponseError)iLoggerError, innerException) {}
        /// <summary>
        /// Initializes a new instance of the <see cref="TextLoggerResponseException"/> class.
        /// </summary>
        /// <param name="strLoggerName">Name of the STR logger.</param>
        /// <param name="eLoggerError">The e logger error.</param>
        /// <param name="innerException">The inner exception.</param>
		public TextLoggerResponseException(string strLoggerName, LoggerResponseError eLoggerError, System.Exception innerException) : 
			this(string.Format(Logger.ResourceManager.GetString("srLoggerErrorFormat"), strLoggerName, ((int)eLoggerError).ToString() + " " + GetLoggerErrorDescription(eLoggerError)), innerException)
		{
			// As in the constructor without an inner exception, only the overloads given an error
			// code set this field.
			LoggerError = eLoggerError;
		}
        /// <summary>
        /// Initializes a new instance of the <see cref="TextLoggerResponseException"/> class.
        /// </summary>
        /// <param name="strMessage">The message.</param>
		public TextLoggerResponseException(string strMessage) : base(strMessage){}
        /// <summary>
        /// Initializes a new instance of the <see cref="TextLoggerResponseException"/> class.
        /// </summary>
        /// <param name="strMessage">The message.</param>
        /// <param name="innerException">The inner exception.</param>
		public TextLoggerResponseException(string strMessage, System.Exception innerException) : base(strMessage, innerException){}

        /// <summary>
        /// Gets the description for the logger error.
        /// </summary>
        /// <param name="eLoggerError">The logger error to get the description for.</param>
        /// <returns>A string containing the description of the logger error</returns>
		public static string GetLoggerErrorDescription(LoggerResponseError eLoggerError)
		{
            // Any code with no case below returns this empty string. That includes an int from the
            // device that matches no LoggerResponseError member. The message then still shows the
            // number, but its description part is blank.
            string strDesc = "";
			// These descriptions are fixed English text, while the message format around them
			// comes from the resource manager. A new LoggerResponseError member needs its own case
			// here, or it falls back to the empty string.
			switch (eLoggerError)
			{
                case LoggerResponseError.OK: strDesc = "No Error"; break;
                case LoggerResponseError.CommandNotSupported: strDesc = "Command Not Supported"; break;
                case LoggerResponseError.SlaveLoggerFault: strDesc = "Slave Logger Fault"; break;
                case LoggerResponseError.GarbledParameter: strDesc = "Garbled Parameter"; break;
                case LoggerResponseError.UnableToComply: strDesc = "Unable To Comply"; break;
                case LoggerResponseError.SensorFault: strDesc = "Sensor Fault"; break;
                case LoggerResponseError.AuxSupplyFault: strDesc = "Aux Supply Fault"; break;
                case LoggerResponseError.ChannelNotLogging: strDesc = "Channel Not Logging"; break;
                case LoggerResponseError.NoChannel: strDesc = "No Channel"; break;
                case LoggerResponseError.InvalidTime: strDesc = "Invalid Time"; break;
                case LoggerResponseError.NotImplemented: strDesc = "Not Implemented"; break;
                case LoggerResponseError.InvalidTransmissionTime: strDesc = "Invalid Transmission Time"; break;
                case LoggerResponseError.InvalidHostNumber: strDesc = "Invalid Host Number"; break;
                case LoggerResponseError.DoublerNotAllowedWithAuxillarySupply: strDesc = "Doubler Not Allowed With Auxillary Supply"; break;
                case LoggerResponseError.AnalogueGroundLevel: strDesc = "Analogue Ground Level"; break;
                case LoggerResponseError.AnalogueNonLinearity: strDesc = "Analogue NonLinearity"; break;
                case LoggerResponseError.AnalogueSpan: strDesc = "Analogue Span"; break;
                case LoggerResponseError.AnalogueTransducerSensitivity: strDesc = "Analogue Transducer Sensitivity"; break;
                case LoggerResponseError.AnalogueZeroOffset: strDesc = "Analogue Zero Offset"; break;
                case LoggerResponseError.QueueFull: strDesc = "Queue Full"; break;
                case LoggerResponseError.NoLoggedData: strDesc = "No Logged Data"; break;
                case LoggerResponseError.CreditRequestFailed: strDesc = "Credit Request Failed"; break;			
			}
            return strDesc;
		}
	}
}
