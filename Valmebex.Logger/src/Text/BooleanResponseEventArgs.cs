using System;
using System.Text;
using Microsoft.Win32;
using System.Resources;

namespace Valmebex.Logger.Text
{
    /// <summary>
    /// The logger response event argument for boolean data.
    /// </summary>
    public class BooleanResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        /// <summary>
        /// A boolean data.
        /// </summary>
        public Boolean Value = false;

        /// <summary>
        /// The logger response event argument for boolean data.
        /// </summary>
        public BooleanResponseEventArgs()
        {
            ;
        }

        /// <summary>
        /// The logger response event argument for boolean data.
        /// </summary>
        /// <param name="objLoggerResponseEventArgs">The <see cref="TextLoggerResponseEventArgs"/>.</param>
        public BooleanResponseEventArgs(TextLoggerResponseEventArgs objLoggerResponseEventArgs)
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
            // Only a false result is ever reported by throwing, so the returned value is always
            // true when this method returns.
            bool blnResult = true;
            TextLoggerResponseEventArgs textLogger;

            textLogger = objLoggerResponseEventArgs as TextLoggerResponseEventArgs;

            if (textLogger.Parameters != null)
            {
                if (textLogger.Parameters.Length > 0)
                {
                    // Only the first parameter is read, and the match is exact and case-sensitive;
                    // "on" or " 1" fall through to the format error.
                    if ((textLogger.Parameters[0] == "1") || (textLogger.Parameters[0] == "ON"))
                    {
                        this.Value = true;
                    }
                    else if ((textLogger.Parameters[0] == "0") || (textLogger.Parameters[0] == "OFF"))
                    {
                        this.Value = false;
                    }
                    else
                    {
                        throw new TextLoggerException(textLogger.SiteDesc,
                            Logger.ResourceManager.GetString("srIncorrectCommandFormat"),
                            textLogger.TextResponse);
                    }
                }
                else
                {
                    // A parameter list that is present but empty is treated as a badly formed
                    // reply rather than falling back to the command ending.
                    throw new TextLoggerException(textLogger.SiteDesc,
                        Logger.ResourceManager.GetString("srIncorrectCommandFormat"),
                        textLogger.TextResponse);
                }
            }
            else
            {
                // With no parameter list the state is read from the end of the command, so "...ON"
                // gives true and "...OFF" gives false.
                if (textLogger.Command.EndsWith("ON"))
                {
                    this.Value = true;
                }
                else if (textLogger.Command.EndsWith("OFF"))
                {
                    this.Value = false;
                }
                else
                {
                    // A command ending in neither "ON" nor "OFF" cannot be read as a state, so the
                    // reply text is reported with the site.
                    throw new TextLoggerException(textLogger.SiteDesc,
                        Logger.ResourceManager.GetString("srIncorrectCommandFormat"),
                        textLogger.TextResponse);
                }
            }

            return blnResult;
        }

        /// <summary>
        /// Clear the data.
        /// </summary>
        void ILoggerResponseEventArgs.Clear()
        {
            // Resets to the same value the field starts with, so a cleared object matches a
            // freshly built one.
            this.Value = false;
        }

        #endregion
    }
}
