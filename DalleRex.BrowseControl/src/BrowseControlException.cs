/*
 * Exception for errors in the browse control, carrying a message and optionally the exception that
 * caused it.
 */
using System;

namespace DalleRex.BrowseControl
{
	public class BrowseControlException : System.ApplicationException
	{
		public BrowseControlException(string strMessage)
			: base(strMessage)
		{
		}
		
		public BrowseControlException(string strMessage, System.Exception innerException) 
			: base (strMessage, innerException) 
		{
		}
	}
}
