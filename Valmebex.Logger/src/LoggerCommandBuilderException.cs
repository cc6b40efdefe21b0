/*
 * A LoggerException subtype whose two constructors pass the message, and optionally an inner
 * exception, to the base.
 */
using System;

namespace Valmebex.Logger
{
    public class LoggerCommandBuilderException : LoggerException
    {
        public LoggerCommandBuilderException(string strMessage) : base(strMessage) { }
        public LoggerCommandBuilderException(string strMessage, Exception innerException) : base(strMessage, innerException) { }
    }
}
