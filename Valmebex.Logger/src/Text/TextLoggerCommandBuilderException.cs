using System;

namespace Valmebex.Logger.Text
{
	/// <summary>
	/// This exception is thrown by the TextLoggerCommandBuilder class
	/// </summary>
	public class TextLoggerCommandBuilderException : TextLoggerException
	{
		/// <summary>
		/// Initialises a new instance of the <see cref="TextLoggerCommandBuilderException"/> class.
		/// </summary>
		/// <param name="Message">The message.</param>
	    public TextLoggerCommandBuilderException(string Message) : base (Message) {}
        /// <summary>
        /// Initialises a new instance of the <see cref="TextLoggerCommandBuilderException"/> class.
        /// </summary>
        /// <param name="strMessage">The message.</param>
        /// <param name="innerException">The inner exception.</param>
	    public TextLoggerCommandBuilderException(string strMessage, System.Exception innerException) : 
		    base(strMessage, innerException) {}
	}
}
