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

		/// <summary>A number typed by a user, with either a point or a comma as its decimal separator.</summary>
		public static double NumberSeparatorDouble(string text)
		{
			return double.Parse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}
