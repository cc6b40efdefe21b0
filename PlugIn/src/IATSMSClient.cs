using System;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// A handler of SMS messages that the SMS service plug-in hands incoming messages to, and that
	/// asks it to send messages through its SendMessage event.
	/// </summary>
	public interface IATSMSClient
	{
		/// <summary>The logger type the handler's messages are filed under.</summary>
		string GetSMSType();
		bool CanProcessSMSMessage(string message);
		bool ProcessSMSMessage(string id, string phoneNumber, byte[] bytesMessage, DateTime dt);
		bool IsSendMessage(string message);
		bool IsBinary(byte[] message);
		bool ConnectedToServer { get; }
		event EventHandler<SendMessageEventArgs> SendMessage;
	}
}
