using Valmebex.SerialComms;

namespace Valmebex.Logger
{
    /// <summary>
    /// Summary description for ILoggerComms.
    /// </summary>
    public interface ILoggerComms
    {
        bool SendLoggerWakeUp();
        /// <summary>
        /// The timeout flag is passed by reference so the caller can see whether the wait ran out.
        /// </summary>
        byte[] GetNextResponse(ref TimeoutFlag objTimeoutFlag, bool a_blnKnownResponseSize);
        byte[] GetNextResponse(TimeoutFlag objTimeoutFlag);
        bool IsCommandResponse(byte[] arResponse);
        /// <summary>
        /// Returns false when the sent command cannot be removed from the response bytes.
        /// </summary>
        bool RemoveSendCommand(ref byte[] arResponse);
    }
}
