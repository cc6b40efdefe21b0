/*
 * Wraps a MessageTransmitTimePeriod value so it can be listed and displayed under a localised name
 * taken from the "Valmebex.Logger.Language" resources. GetUnits builds one wrapper each for Daily,
 * Weekly and Monthly. Description and ToString both go through GetDescription, which maps each
 * value to its resource key.
 */
using System.Resources;
using System.Reflection;

namespace Valmebex.Logger.XiLog
{
	public class TransmitPeriod
	{
		/// <summary>
		/// Defaults to Daily, but the only constructor always overwrites it.
		/// </summary>
		private MessageTransmitTimePeriod m_enMessageTransmitPeriod = MessageTransmitTimePeriod.Daily;
		public TransmitPeriod(MessageTransmitTimePeriod a_enMessageTransmitPeriod)
		{
			m_enMessageTransmitPeriod = a_enMessageTransmitPeriod;
		}

		public MessageTransmitTimePeriod TransmitPeriodEnum
		{
			get{ return m_enMessageTransmitPeriod; }
		}
		public string Description
		{
			get{ return ToString(); }
		}

		public static TransmitPeriod[] GetUnits()
		{
			TransmitPeriod[] arrTimePeriods = new TransmitPeriod[]
				{	new TransmitPeriod(MessageTransmitTimePeriod.Daily),
					new TransmitPeriod(MessageTransmitTimePeriod.Weekly),
					new TransmitPeriod(MessageTransmitTimePeriod.Monthly)
				};
			return arrTimePeriods;
		}
		public static string GetDescription(MessageTransmitTimePeriod a_enMessageTransmitPeriod)
		{
			// A value outside the three cases, such as a cast 0, returns this empty string; a key
			// missing from the resources makes GetString return null instead.
			string strVal = "";
			switch (a_enMessageTransmitPeriod)
			{
				case MessageTransmitTimePeriod.Daily:
					strVal = resourceManager.GetString("srDaily"); break;
				case MessageTransmitTimePeriod.Weekly:
					strVal = resourceManager.GetString("srWeekly"); break;
				case MessageTransmitTimePeriod.Monthly:
					strVal = resourceManager.GetString("srMonthly"); break;
			}
			return strVal;
		}
		public override string ToString()
		{
			return GetDescription(m_enMessageTransmitPeriod);
		}

		// An instance of the resource manager to retrieve specified resource files
		private static ResourceManager resourceManager = new ResourceManager("Valmebex.Logger.Language", Assembly.GetExecutingAssembly());

		/// <summary>
		/// Numbering starts at 1, so the enum's default value 0 matches no case and gets an empty
		/// description.
		/// </summary>
		public enum MessageTransmitTimePeriod
		{
			Daily = 1,
			Weekly = 2,
			Monthly = 3,
        }
	}
}
