using System.Text;
using Valmebex.Utilities;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// A phone number as typed, and the same number in international (+CC...) and local (NDD...)
	/// form for the dialling code in the settings.
	/// </summary>
	public class PhoneNumber
	{
		private static DialingCodes m_DialingCodesList = new DialingCodes();
		private string m_OriginalNumber;
		private DialingCode m_SelectedDialingCode;

		public PhoneNumber(string number)
		{
			m_OriginalNumber = number ?? "";
			m_SelectedDialingCode = m_DialingCodesList.GetDialingCode(new ConfigFile().GetString("DialingCode", "Country", "United_Kingdom"))
				?? m_DialingCodesList.AvailableCodes[0];
		}

		public static DialingCodes DialingCodesList { get { return m_DialingCodesList; } }

		public DialingCode SelectedDialingCode
		{
			get { return m_SelectedDialingCode; }
			set { m_SelectedDialingCode = value; }
		}

		public string OriginalNumber { get { return m_OriginalNumber; } }
		public string CountryCode { get { return m_SelectedDialingCode.CountryCode; } }

		/// <summary>"+" and the digits with the country code: "07700 900123" gives "+447700900123".</summary>
		public string InternationalNumber
		{
			get
			{
				string digits = Digits(m_OriginalNumber);
				if (m_OriginalNumber.TrimStart().StartsWith("+"))
					return "+" + digits;
				if (digits.StartsWith("00"))
					return "+" + digits.Substring(2);
				string ndd = m_SelectedDialingCode.NDD;
				if (ndd.Length > 0 && digits.StartsWith(ndd))
					digits = digits.Substring(ndd.Length);
				return "+" + m_SelectedDialingCode.CountryCode + digits;
			}
		}

		/// <summary>The number as dialled inside the country ("07700900123"); a foreign number stays international.</summary>
		public string LocalNumber
		{
			get
			{
				string international = InternationalNumber;
				string prefix = "+" + m_SelectedDialingCode.CountryCode;
				return international.StartsWith(prefix) ? m_SelectedDialingCode.NDD + international.Substring(prefix.Length) : international;
			}
		}

		public override string ToString()
		{
			return m_OriginalNumber;
		}

		private static string Digits(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in text)
				if (char.IsDigit(c))
					sb.Append(c);
			return sb.ToString();
		}
	}
}
