using System;
using System.Text;
using Microsoft.Win32;
using System.Resources;

namespace Valmebex.Logger.Text
{
    /// <summary>
    /// The logger response event argument for integer data.
    /// </summary>
    public class IntegerResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        /// <summary>
        /// A interger data.
        /// </summary>
        public int Value = 0;

        /// <summary>
        /// The logger response event argument for integer data.
        /// </summary>
        public IntegerResponseEventArgs()
        {
            ;
        }

        /// <summary>
        /// The logger response event argument for integer data.
        /// </summary>
        public IntegerResponseEventArgs(TextLoggerResponseEventArgs objLoggerResponseEventArgs)
            : base(objLoggerResponseEventArgs)
        { ; }

        #region Interface Method

        /// <summary>
        /// Parse the response text to get data.
        /// </summary>
        /// <param name="objLoggerResponseEventArgs">The object to parse.</param>
        /// <returns>True if success; false if fail.</returns>
        /// <exception cref="TextLoggerException">
        /// If any error occurs while parse.
        /// </exception>
        bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger)
        {
            bool blnResult = false;
            TextLoggerResponseEventArgs textLogger;

            textLogger = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;

            // Unlike the boolean parser there is no null check here, so a missing parameter list
            // is not turned into a format error.
            if (textLogger.Parameters.Length > 0)
            {
                try
                {
                    // Only the first parameter is parsed; text such as "12.5" or a value beyond
                    // the int range makes the parse throw.
                    this.Value = int.Parse(textLogger.Parameters[0]);
                    blnResult = true;
                }
                catch (Exception objException)
                {
                    // Any parse failure is wrapped with the site and the reply text, keeping the
                    // cause as the inner exception.
                    throw new TextLoggerException(textLogger.SiteDesc,
                            Logger.ResourceManager.GetString("srIncorrectCommandFormat"),
                            textLogger.TextResponse,
                            objException);
                }
            }
            else
            {
                throw new TextLoggerException(textLogger.SiteDesc,
                    Logger.ResourceManager.GetString("srIncorrectCommandFormat"),
                    textLogger.TextResponse);
            }

            // The result stays false only on paths that throw, so a returned value is always true.
            return blnResult;
        }

        /// <summary>
        /// Clear the data.
        /// </summary>
        void ILoggerResponseEventArgs.Clear()
        {
            // Resets to the initial field value of zero.
            this.Value = 0;
        }

        #endregion
    }
}
