using Valmebex.Logger.Text;

namespace Valmebex.Logger.XiLog
{
	#region Delegates

	/// <summary>
	/// Response handlers for XiLog-only commands; name and notes share the string args type.
	/// </summary>
	public delegate void _10BitReportMessageResponseReceivedHandler(object sender, _10BitReportMessageResponseEventArgs e);
	public delegate void _11BitReportMessageResponseReceivedHandler(object sender, _11BitReportMessageResponseEventArgs e);
	public delegate void MessageReceiveTimeResponseReceivedHandler(object sender, MessageReceiveTimeResponseEventArgs e);
	/// <summary>
	/// Echo on or off comes back as a boolean response.
	/// </summary>
	public delegate void ModemEchoResponseReceivedHandler(object sender, BooleanResponseEventArgs e);
	public delegate void NameResponseReceivedHandler(object sender, StringResponseEventArgs e);
	public delegate void NotesResponseReceivedHandler(object sender, StringResponseEventArgs e);
	/// <summary>
	/// The RAM size comes back as an integer response.
	/// </summary>
	public delegate void RAMSizeResponseReceivedHandler(object sender, IntegerResponseEventArgs e);

	#endregion
}
