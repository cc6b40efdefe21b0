using DalleRex;

namespace Valmebex.Logger
{
	/// <summary>
	/// Summary description for LoggerResponseArgs.
	/// </summary>
	public delegate bool LoggerResponseArgs(Logger logger, LoggerResponseEventArgs responseArgs);
}
