/*
 * Adds a public channel number and a digital-channel flag, true by default, to LoggingFunction.
 */
using DalleRex.CommonData;
using DalleRex.CommonLib;
using Valmebex.Logger.XiLog.HW.Utilities;

namespace DalleRex.Logger.XiLog.DB
{
    public class XilogLoggingFunction : LoggingFunction
    {
        public int m_Channel;
        public bool m_IsDigitalChannel = true;

        public XilogLoggingFunction()
        {
        }
    }
}
