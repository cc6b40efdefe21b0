using System;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// A logger plug-in's SMS handler, handed to the SMS service plug-in in answer to
	/// "atsmsserviceplugin": it claims and processes incoming messages and raises SendMessage for
	/// outgoing ones.
	/// </summary>
	public interface IATSMSClient
	{
		string GetSMSType();
		bool CanProcessSMSMessage(string message);
		bool ProcessSMSMessage(string id, string phoneNumber, byte[] message, DateTime time);
		event EventHandler<SendMessageEventArgs> SendMessage;
	}
}
