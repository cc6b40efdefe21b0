/*
 * Parses a text logger response whose first parameter is an hours:minutes receive time and whose
 * optional second parameter is an enabled flag, and Clear resets both values.
 */
using System;

namespace Valmebex.Logger.XiLog
{
    public class MessageReceiveTimeResponseEventArgs : Valmebex.Logger.Text.TextLoggerResponseEventArgs, ILoggerResponseEventArgs
    {
        public bool Enabled;
        public TimeSpan ReceiveTime = TimeSpan.FromSeconds(0);

        public MessageReceiveTimeResponseEventArgs(Text.TextLoggerResponseEventArgs objLoggerResponseEventArgs) : base(objLoggerResponseEventArgs)
        {
        }

        bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger)
        {
            bool blnResult = true;

            Valmebex.Logger.Text.TextLoggerResponseEventArgs objResponseEventArgs = objLoggerResponseEventArgs as Valmebex.Logger.Text.TextLoggerResponseEventArgs;
            if (objResponseEventArgs.Parameters.Length > 0)
            {
                string[] parts = objResponseEventArgs.Parameters[0].Split(':');
                // For "12:30", the split gives 12 and 30, so ReceiveTime becomes 12 hours 30
                // minutes; the seconds are always zero.
                ReceiveTime = new TimeSpan(int.Parse(parts[0]), int.Parse(parts[1]), 0);

                if (objResponseEventArgs.Parameters.Length > 1)
                {
                    // Any nonzero integer sets Enabled to true, while "0" sets it to false; if no
                    // second parameter is sent, Enabled keeps its earlier value.
                    Enabled = int.Parse(objResponseEventArgs.Parameters[1]) != 0;
                }
            }
            else
            {
                // A response with no parameters is rejected by throwing.
                throw new Valmebex.Logger.Text.TextLoggerException(objResponseEventArgs.SiteDesc, ResMan.GetString("srIncorrectCommandFormat"), objResponseEventArgs.TextResponse);
            }

            return blnResult;
        }

        void ILoggerResponseEventArgs.Clear()
        {
            // Clear restores the same defaults that the field initializers set.
            ReceiveTime = TimeSpan.FromSeconds(0);
            Enabled = false;
        }
    }
}
