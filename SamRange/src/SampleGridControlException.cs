using System;

namespace SamRange
{
	/// <summary>
	/// Exception type for control.
	/// </summary>
	public class SampleGridControlException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the SampleGridControlException 
		/// class with a specified error message.
		/// </summary>
		/// <param name="astrMessage">The error message.</param>
		public SampleGridControlException(string astrMessage) : base(astrMessage)
		{}

		/// <summary>
		/// Initializes a new instance of the SampleGridControlException
		/// class with a specified error message and
		/// a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="astrMessage">The error message.</param>
		/// <param name="ainnerException">The inner exception.</param>
		public SampleGridControlException(string astrMessage, Exception ainnerException) : base(astrMessage, ainnerException)
		{}
	}
}
