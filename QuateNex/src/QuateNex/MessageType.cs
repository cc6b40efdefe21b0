using System;

// Message Type to display in MessageCtrl

namespace QuateNex
{
	/// <summary>
	/// Wraps one MessageEnum so its localized description can be obtained through ToString.
	/// </summary>
	public class MessageType
	{
		#region Constructors

		public MessageType(MessageEnum a_enMessage)
		{
			m_enMessage = a_enMessage;
		}

		#endregion

		#region Type

		/// <summary>
		/// This enumeration is used to set the type of message.
		/// Number 0 is a debug message
		/// 1 is a error
		/// 2 is a internetMessage
		/// 3 a regular message
		/// 4 is a warning
		/// </summary>
		public enum MessageEnum
		{
			/// <summary>
			/// The declared order fixes the numeric values listed above; reordering changes any
			/// stored numbers.
			/// </summary>
			Debug,
			Error,
			InternetMessage,
			Message,
			Warning
		}

		#endregion
		
		#region Data

		private MessageEnum m_enMessage = MessageEnum.Message;

		#endregion

		/// <summary>
		/// Returns the localized name of a message type; a value outside the enum gives an empty
		/// string.
		/// </summary>
		public static string GetDescription(MessageEnum a_enMessage)
		{
			string strDescription = "";
			switch (a_enMessage)
			{
				case MessageEnum.Message:
					strDescription = frmTop.resourceManager.GetString("srMessage");
					break;
				case MessageEnum.InternetMessage:
					strDescription = frmTop.resourceManager.GetString("srInternetMessage");
					break;
				case MessageEnum.Warning:
					strDescription = frmTop.resourceManager.GetString("srWarning");
					break;
				case MessageEnum.Error:
					strDescription = frmTop.resourceManager.GetString("srError");
					break;
				case MessageEnum.Debug:
					strDescription = frmTop.resourceManager.GetString("srDebug");
					break;
			}

			return strDescription;
		}

		#region ToString

		public override string ToString()
		{
			return GetDescription(m_enMessage);
		}

		#endregion

		#region Parse

		/// <summary>
		/// Return MessageType from string
		/// </summary>
		public static MessageEnum Parse(string a_strValue)
		{
			MessageEnum[] lstMessageType;
			lstMessageType = (MessageEnum[]) System.Enum.GetValues(typeof(MessageEnum));
			foreach (MessageEnum enMessageTypeTemp in lstMessageType)
			{
				MessageType messageType = new MessageType(enMessageTypeTemp);
				// Throws NullReferenceException when a_strValue is null.
				if (messageType.ToString().ToUpper() == a_strValue.ToUpper())
				{
					return enMessageTypeTemp;
				}
			}
			return MessageEnum.Debug;
		}

		#endregion
	}
}
