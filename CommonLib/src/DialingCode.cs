namespace DalleRex.CommonLib
{
	/// <summary>A country's international dialling code and its national dialling prefix (NDD).</summary>
	public class DialingCode
	{
		/// <summary>The countries offered; the names are kept in the settings.</summary>
		public enum CountryName
		{
			United_Kingdom,
			Ireland,
			France,
			Germany,
			Netherlands,
			Belgium,
			Spain,
			Italy,
			United_States,
			Canada,
			Australia,
			New_Zealand,
			South_Africa,
		}

		private CountryName m_Country;
		private string m_CountryCode;
		private string m_NDD;

		public DialingCode(CountryName country, string countryCode, string ndd)
		{
			m_Country = country;
			m_CountryCode = countryCode;
			m_NDD = ndd;
		}

		public CountryName Country { get { return m_Country; } }
		public string CountryCode { get { return m_CountryCode; } }
		public string NDD { get { return m_NDD; } }

		public override string ToString()
		{
			return m_Country.ToString().Replace('_', ' ');
		}
	}
}
