using System.Collections.Generic;

namespace DalleRex.CommonLib
{
	/// <summary>The dialling codes of the countries offered.</summary>
	public class DialingCodes
	{
		private List<DialingCode> m_Codes = new List<DialingCode>();

		public DialingCodes()
		{
			Add(DialingCode.CountryName.United_Kingdom, "44", "0");
			Add(DialingCode.CountryName.Ireland, "353", "0");
			Add(DialingCode.CountryName.France, "33", "0");
			Add(DialingCode.CountryName.Germany, "49", "0");
			Add(DialingCode.CountryName.Netherlands, "31", "0");
			Add(DialingCode.CountryName.Belgium, "32", "0");
			Add(DialingCode.CountryName.Spain, "34", "");
			Add(DialingCode.CountryName.Italy, "39", "");
			Add(DialingCode.CountryName.United_States, "1", "1");
			Add(DialingCode.CountryName.Canada, "1", "1");
			Add(DialingCode.CountryName.Australia, "61", "0");
			Add(DialingCode.CountryName.New_Zealand, "64", "0");
			Add(DialingCode.CountryName.South_Africa, "27", "0");
		}

		private void Add(DialingCode.CountryName country, string code, string ndd)
		{
			m_Codes.Add(new DialingCode(country, code, ndd));
		}

		public List<DialingCode> AvailableCodes { get { return m_Codes; } }

		/// <summary>The code of the country of that name (as kept in the settings); null if none.</summary>
		public DialingCode GetDialingCode(string country)
		{
			return m_Codes.Find(delegate(DialingCode code) { return code.Country.ToString() == country; });
		}
	}
}
