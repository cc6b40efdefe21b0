using System.Globalization;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// The fixed formats used for files and logger text, the same whatever the user's culture.
	/// </summary>
	public class LanguageConversion
	{
		public DateTimeFormatInfo DateTimeFormat
		{
			get { return CultureInfo.InvariantCulture.DateTimeFormat; }
		}

		public NumberFormatInfo NumberFormat
		{
			get { return CultureInfo.InvariantCulture.NumberFormat; }
		}
	}
}
