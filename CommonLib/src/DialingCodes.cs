using System.Collections.Generic;

namespace DalleRex.CommonLib
{
	/// <summary>A country's international dialling code and its national (trunk) prefix.</summary>
	public class DialingCode
	{
		private string m_Country;
		private string m_CountryCode;
		private string m_NDD;

		public DialingCode(string country, string countryCode, string ndd)
		{
			m_Country = country;
			m_CountryCode = countryCode;
			m_NDD = ndd;
		}

		/// <summary>The country's name as kept in the settings, e.g. "United_Kingdom".</summary>
		public string Country { get { return m_Country; } }
		/// <summary>The international code without "+", e.g. "44".</summary>
		public string CountryCode { get { return m_CountryCode; } }
		/// <summary>The national prefix dialled before local numbers, e.g. "0".</summary>
		public string NDD { get { return m_NDD; } }

		public override string ToString()
		{
			return m_Country;
		}
	}

	/// <summary>The dialling codes the program knows, looked up by country name.</summary>
	public class DialingCodes
	{
		private List<DialingCode> m_Codes = new List<DialingCode>
		{
			new DialingCode("Australia", "61", "0"),
			new DialingCode("Belgium", "32", "0"),
			new DialingCode("Canada", "1", "1"),
			new DialingCode("France", "33", "0"),
			new DialingCode("Germany", "49", "0"),
			new DialingCode("Ireland", "353", "0"),
			new DialingCode("Italy", "39", ""),
			new DialingCode("Netherlands", "31", "0"),
			new DialingCode("New_Zealand", "64", "0"),
			new DialingCode("South_Africa", "27", "0"),
			new DialingCode("Spain", "34", ""),
			new DialingCode("United_Kingdom", "44", "0"),
			new DialingCode("United_States", "1", "1"),
		};

		public List<DialingCode> AvailableCodes { get { return m_Codes; } }

		/// <summary>The code of the named country, or null when it is not known.</summary>
		public DialingCode GetDialingCode(string country)
		{
			return m_Codes.Find(delegate(DialingCode code) { return code.Country == country; });
		}
	}
}
