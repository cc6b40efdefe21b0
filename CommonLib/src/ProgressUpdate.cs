using System;

namespace DalleRex.CommonLib
{
	public delegate void ProgressUpdateEvent(object sender, ProgressUpdate e);

	/// <summary>
	/// A step of a sensor transfer for the progress dialog (raised by the PrimeProbe 2 library). UpdateType holds the one set of kinds
	/// under each spelling the forms use (Header = SetText = Text = headertext, and so on).
	/// </summary>
	public class ProgressUpdate : EventArgs
	{
		public enum UpdateType
		{
			Clear, Header, Footer, Increment, MaxValue, Value,
			clear = Clear, SetText = Header, Text = Header, headertext = Header, SetFooter = Footer, footertext = Footer,
			increment = Increment, Step = Increment, SetMaxValue = MaxValue, Max = MaxValue, setmax = MaxValue,
			SetValue = Value, setvalue = Value
		}

		public UpdateType Type;
		public string Value;

		public ProgressUpdate(UpdateType a_Type, string a_strValue)
		{
			Type = a_Type;
			Value = a_strValue;
		}

		public static void SetText(ProgressUpdateEvent a_Event, object sender, string a_strText)
		{
			Raise(a_Event, sender, UpdateType.Header, a_strText);
		}

		public static void SetMax(ProgressUpdateEvent a_Event, object sender, int a_intMax)
		{
			Raise(a_Event, sender, UpdateType.MaxValue, a_intMax.ToString());
		}

		public static void SetValue(ProgressUpdateEvent a_Event, object sender, int a_intValue)
		{
			Raise(a_Event, sender, UpdateType.Value, a_intValue.ToString());
		}

		public static void Step(ProgressUpdateEvent a_Event, object sender)
		{
			Raise(a_Event, sender, UpdateType.Increment, string.Empty);
		}

		private static void Raise(ProgressUpdateEvent a_Event, object sender, UpdateType a_Type, string a_strValue)
		{
			if (a_Event != null)
				a_Event(sender, new ProgressUpdate(a_Type, a_strValue));
		}
	}
}
