using DalleRex;

namespace Valmebex.Logger
{
    public interface ILoggerResponseEventArgs
    {
        /// <summary>
        /// Resets parsed values before the args are reused.
        /// </summary>
        void Clear();
        /// <summary>
        /// Returns whether the response could be parsed for this logger.
        /// </summary>
        bool ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger);
    }
}
