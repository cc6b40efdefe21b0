/*
 * Declares an exception type based on ApplicationException whose constructors pass the message,
 * and optionally an inner exception, to the base.
 */
using System;

namespace DalleRex.PrimeCalc
{
    public class PrimeCalcException : ApplicationException
    {
        public PrimeCalcException(string strMessage)
            : base(strMessage)
        {
            
        }

        /// <summary>
        /// The wrapped exception becomes InnerException, so its details stay available to callers.
        /// </summary>
        public PrimeCalcException(string strMessage, Exception innerException)
            : base(strMessage, innerException)
        {
            
        }
    }
}
