/*
 * Holds one timestamped message with a MessageType.MessageEnum type, and can turn it into a
 * three-column ListViewItem or a plain string.
 */
using System;

namespace QuateNex
{
	/// <summary>
	/// A message
	/// </summary>
	public class PWMessage
	{
		#region Construction

		/// <summary>
		/// Public constructor.
		/// </summary>
		/// <param name="a_Message">Message</param>
		/// <param name="a_Type">Type of message</param>
		public PWMessage(string a_Message, MessageType.MessageEnum a_Type)
		{
			m_Message = a_Message;
			m_Date = DateTime.Now;
			m_Type = a_Type;
		}

		public PWMessage(DateTime a_TimeStamp, string a_Message, MessageType.MessageEnum a_Type)
		{
			m_Message = a_Message;
			m_Date = a_TimeStamp;
			m_Type = a_Type;
		}

		/// <summary>
		/// message plu date pick from global system
		/// </summary>
		public PWMessage(string a_Message)
		{
			m_Message = a_Message;
			m_Date = DateTime.Now;
			// The type comes from matching the whole text, ignoring case, against each type's
			// localized description; text that matches none becomes Debug.
			m_Type = MessageType.Parse(a_Message);
		}

		#endregion

		#region Data

		public string Message
		{
			get {return m_Message;}
		}

		private string m_Message = "";
		private DateTime m_Date;
		private MessageType.MessageEnum m_Type;

		public DateTime Date
		{
			get { return m_Date;}
		}

		public MessageType.MessageEnum Type
		{
			get { return m_Type;}
		}

		#endregion

		#region Get list view item

		public System.Windows.Forms.ListViewItem GetListViewItem()
		{
			System.Windows.Forms.ListViewItem listItem;
			// The columns are the short date and time, then the type description, then the text.
			listItem = new System.Windows.Forms.ListViewItem(
				new string[] { 
                    this.Date.ToShortDateString() + " " + this.Date.ToShortTimeString(),
					MessageType.GetDescription(this.Type),this.Message });
			// Tag keeps this message, so code that holds only the row can get the message back.
			listItem.Tag = this;
			return listItem;
		}

		#endregion

		#region ToString

		public override string ToString()
		{
			// Description, text and long date are joined with no separators and no time of day.
			return MessageType.GetDescription(this.Type) + m_Message + m_Date.ToLongDateString();
		}

		#endregion
	}
}
