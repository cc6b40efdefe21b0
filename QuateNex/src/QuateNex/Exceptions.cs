using System;

namespace QuateNex
{
	public class PlugListException : ApplicationException
	{
		public PlugListException(string message) : base(message) { }
		public PlugListException(string message, Exception inner) : base(message, inner) { }
	}

	public class PlugHostException : ApplicationException
	{
		public PlugHostException(string message) : base(message) { }
		public PlugHostException(string message, Exception inner) : base(message, inner) { }
	}

	public class AssemException : ApplicationException
	{
		public AssemException(string message, Exception inner) : base(message, inner) { }
	}
}
