namespace DalleRex.CommonLib
{
	/// <summary>
	/// A phone number as given, with its international ("+44...") and local ("0...") forms worked
	/// out from the selected country's dialling code (the United Kingdom unless set).
	/// </summary>
	public class PhoneNumber
	{
		private static DialingCodes m_DialingCodes = new DialingCodes();
		private string m_OriginalNumber;
		private DialingCode m_SelectedDialingCode = m_DialingCodes.GetDialingCode("United_Kingdom");

		public PhoneNumber(string number)
		{
			m_OriginalNumber = number;
		}

		public static DialingCodes DialingCodesList { get { return m_DialingCodes; } }

		public DialingCode SelectedDialingCode
		{
			get { return m_SelectedDialingCode; }
			set { m_SelectedDialingCode = value; }
		}

		public string OriginalNumber { get { return m_OriginalNumber; } }
		public string CountryCode { get { return m_SelectedDialingCode.CountryCode; } }

		/// <summary>
		/// "+" and the digits: "00" becomes "+", a leading national prefix becomes the country
		/// code, and a number without either is taken as already international when it starts with
		/// the country code, else as local.
		/// </summary>
		public string InternationalNumber
		{
			get
			{
				string number = m_OriginalNumber.Replace(" ", "").Replace("-", "").Replace("(", "").Replace(")", "");
				if (number.StartsWith("+"))
					return number;
				if (number.StartsWith("00"))
					return "+" + number.Substring(2);
				if (m_SelectedDialingCode.NDD.Length > 0 && number.StartsWith(m_SelectedDialingCode.NDD))
					return "+" + CountryCode + number.Substring(m_SelectedDialingCode.NDD.Length);
				return "+" + (number.StartsWith(CountryCode) ? "" : CountryCode) + number;
			}
		}

		/// <summary>The number as dialled inside the selected country; a foreign number stays international.</summary>
		public string LocalNumber
		{
			get
			{
				string number = InternationalNumber;
				return number.StartsWith("+" + CountryCode) ? m_SelectedDialingCode.NDD + number.Substring(CountryCode.Length + 1) : number;
			}
		}

		public override string ToString()
		{
			return m_OriginalNumber;
		}
	}
}
