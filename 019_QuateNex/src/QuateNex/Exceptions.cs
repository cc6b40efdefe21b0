using System;

namespace QuateNex
{
	public class PlugListException : Exception
	{
		public PlugListException(string message) : base(message) { }
		public PlugListException(string message, Exception inner) : base(message, inner) { }
	}

	public class PlugHostException : Exception
	{
		public PlugHostException(string message) : base(message) { }
		public PlugHostException(string message, Exception inner) : base(message, inner) { }
	}

	public class AssemException : Exception
	{
		public AssemException(string message, Exception inner) : base(message, inner) { }
	}
}
