/*
 * Abstract base for command builders, holding a reference to the logger that each derived builder
 * passes in through its constructor.
 */
using DalleRex.CommonData;

namespace Valmebex
{
    namespace Logger
    {
        public abstract class LoggerCommandBuilder
        {
            #region Properties

            /// <summary>
            /// Parent logger
            /// </summary>
            public readonly Logger Logger;
            #endregion Properties



            public LoggerCommandBuilder(Logger objLogger)
            {
                // The field is readonly, so it can only be set here.
                this.Logger = objLogger;
            }



        }
    }
}
