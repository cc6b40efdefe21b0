using DalleRex.CommonData;
using DalleRex;

namespace Valmebex.Logger.Text
{
    public interface ITextLogger
    {
        /// <summary>
        /// Returns the description for one EE memory location.
        /// </summary>
        string GetEEDesc(LoggerEEMemoryLocations eEEMemoryLocation);

        string LoggerTransmitPrefix { get; }
        string LoggerResponsePrefix { get; }
        string LoggerResponseErrorPrefix { get; }
    }
}
