using System;

namespace Valmebex.Logger.XiLog.HW
{
	/// <summary>A transfer with the logger failed (null when it was cancelled).</summary>
	public delegate void FailEvent(Exception ex);
	/// <summary>A step of a transfer is done; the text tells which.</summary>
	public delegate void MessageEvent(string message);
	/// <summary>A transfer is complete.</summary>
	public delegate void UploadEvent();
	/// <summary>A setting changed; InternalChange when the logger's reply changed it rather than the user.</summary>
	public delegate void PropertyChanged(bool InternalChange);
	/// <summary>A step of a transfer for one day is done.</summary>
	public delegate void UploadDate(string message, DateTime date);
}
