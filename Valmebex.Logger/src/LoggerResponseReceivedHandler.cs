using DalleRex;

namespace Valmebex.Logger
{
	/// <summary>
	/// Summary description for LoggerResponseReceivedHandler.
	/// </summary>
	public delegate bool LoggerResponseReceivedHandler(object sender, LoggerResponseEventArgs e);
}
