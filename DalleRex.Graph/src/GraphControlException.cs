using System;

namespace DalleRex.Graph
{
    /// <summary>
    /// GraphControl의 Exception Class이다
    /// </summary>
    public class GraphControlException : ApplicationException
    {
        /// <summary>
        /// GraphControlException을 초기화하는 생성자
        /// </summary>
        /// <param name="strMessage">메세지</param>
        public GraphControlException(string strMessage)
            : base(strMessage)
        {
        }

        /// <summary>
        /// GraphControlException을 초기화하는 생성자
        /// </summary>
        /// <param name="strMessage">메세지</param>
        /// <param name="innerException">Exception</param>
        public GraphControlException(string strMessage, Exception innerException)
            : base(strMessage, innerException)
        {
        }
    }
}
