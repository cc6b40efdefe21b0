/*
 * Wraps one of five message format values and turns it into a short or long localised label read
 * from the WmrLoggerDB.Language resources. GetUnits builds one instance per value for callers that
 * need the full list. Description, LongDescription and both ToString overloads all pass the stored
 * value to the static GetDescription, with a flag that picks the long or short label. The resource
 * manager is static and shared by every instance, and GetString picks the label for the current UI
 * culture.
 */
using System.Resources;

namespace Valmebex.Logger.XiLog.Wmr.DB
{
	/// <summary>
	/// Summary description for MessageFormat.
	/// </summary>
	public class MessageFormat
	{
		#region Public Properties
		public MessageFormatEnum enMessageFormat
		{
			get
			{
				return m_enMessageFormatEnum;
			}
		}

		public string Description 
		{
			get
			{
				return ToString();
			}
		}


		public string LongDescription 
		{
			get
			{
				return ToString(true);
			}
		}
		#endregion Public Properties

		#region Private Fields
		/// <summary>
		/// The TypeOne initialiser is always replaced, because the only constructor assigns this
		/// field.
		/// </summary>
		private MessageFormatEnum m_enMessageFormatEnum = MessageFormatEnum.TypeOne;
		#endregion Private Fields

		#region Constructor
		public MessageFormat(MessageFormatEnum a_enMessageFormatEnum)
		{
			m_enMessageFormatEnum = a_enMessageFormatEnum;
		}
		#endregion Constructor

		#region Private Static Fields
		private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("WmrLoggerDB.Language", System.Reflection.Assembly.GetExecutingAssembly());
		#endregion Private Static Fields

		#region Static Methods
		/// <summary>
		/// Builds a new array on each call, in enum order from TypeOne to TypeFive. A value added
		/// to the enum is not listed until a matching line is added here.
		/// </summary>
		public static MessageFormat[] GetUnits()
		{
			MessageFormat[] arReturn = null;

			MessageFormat[] arList = new MessageFormat[5];

			arList[0] = new MessageFormat(MessageFormatEnum.TypeOne);
			arList[1] = new MessageFormat(MessageFormatEnum.TypeTwo);
			arList[2] = new MessageFormat(MessageFormatEnum.TypeThree);
			arList[3] = new MessageFormat(MessageFormatEnum.TypeFour);
			arList[4] = new MessageFormat(MessageFormatEnum.TypeFive);
			
			arReturn = arList;

			return arReturn;
		}

		/// <summary>
		/// Each value maps to its own resource key, with "Long" appended to the key when the long
		/// flag is set. A value outside the five named ones falls through and yields the empty
		/// string. An example is 0, which is the enum's default because numbering starts at 1.
		/// </summary>
		public static string GetDescription(MessageFormatEnum a_enDataUnits, bool a_blnLongDescription) 
		{
			string strReturn = "";

			switch(a_enDataUnits)
			{
				case MessageFormatEnum.TypeOne:
					strReturn = (a_blnLongDescription) ? resourceManager.GetString("srTypeOneLong") : resourceManager.GetString("srTypeOne");
					break;
				case MessageFormatEnum.TypeTwo:
					strReturn = (a_blnLongDescription) ? resourceManager.GetString("srTypeTwoLong") : resourceManager.GetString("srTypeTwo");
					break;
				case MessageFormatEnum.TypeThree:
					strReturn =(a_blnLongDescription) ? resourceManager.GetString("srTypeThreeLong") : resourceManager.GetString("srTypeThree");
					break;
				case MessageFormatEnum.TypeFour:
					strReturn = (a_blnLongDescription) ? resourceManager.GetString("srTypeFourLong") : resourceManager.GetString("srTypeFour");
					break;
				case MessageFormatEnum.TypeFive:
					strReturn =(a_blnLongDescription) ? resourceManager.GetString("srTypeFiveLong") : resourceManager.GetString("srTypeFive");
					break;
			}
			return strReturn;
		}

		public override string ToString() 
		{
			return ToString(false);
		}
		
		public string ToString(bool a_blnLongDescription) 
		{
			return GetDescription(this.m_enMessageFormatEnum, a_blnLongDescription);
		}
		#endregion Static Methods

		#region Enumeration
		public enum MessageFormatEnum
		{
			TypeOne =1,
			TypeTwo = 2,
			TypeThree = 3,
			TypeFour = 4,
			TypeFive = 5
		}
		#endregion Enumeration
	}
}
