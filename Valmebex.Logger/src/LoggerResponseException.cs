using System;

namespace Valmebex.Logger
{
    /// <summary>
    /// This exception gets thrown when logger returns an invalid response
    /// </summary>
    public class LoggerResponseException : LoggerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoggerResponseException"/> class.
        /// </summary>
        /// <param name="strLoggerName">Name of the logger.</param>
        /// <param name="strMessage">The message.</param>
        public LoggerResponseException(string strLoggerName, string strMessage) : 
            this(string.Format(Logger.ResourceManager.GetString("srLoggerErrorFormat"),strLoggerName, strMessage))
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="LoggerResponseException"/> class.
        /// </summary>
        /// <param name="strLoggerName">Name of the logger.</param>
        /// <param name="strMessage">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public LoggerResponseException(string strLoggerName, string strMessage, Exception innerException) :
            this(string.Format(Logger.ResourceManager.GetString("srLoggerErrorFormat"), strLoggerName, strMessage), innerException)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="LoggerResponseException"/> class.
        /// </summary>
        /// <param name="strMessage">The message.</param>
        public LoggerResponseException(string strMessage) : base(strMessage)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="LoggerResponseException"/> class.
        /// </summary>
        /// <param name="strMessage">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public LoggerResponseException(string strMessage, Exception innerException) : base(strMessage, innerException)
        {
        }
    }
}
