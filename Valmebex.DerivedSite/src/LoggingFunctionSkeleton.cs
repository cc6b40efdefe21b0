using DalleRex.CommonData;

namespace Valmebex.DerivedSite
{
	/// <summary>
	/// One logging function a derived site is made from: the name of its site, its full
	/// description, the factor its readings are added with (1 for an inflow, -1 for an outflow),
	/// and its site's node in the database (null while that site is missing).
	/// </summary>
	public class LoggingFunctionSkeleton
	{
		public string m_SiteName;
		public string m_LoggingFunctionName;
		public double m_Factor;
		public PWObject m_PWObject;

		public LoggingFunctionSkeleton(string siteName, string loggingFunctionName, double factor)
		{
			m_SiteName = siteName;
			m_LoggingFunctionName = loggingFunctionName;
			m_Factor = factor;
		}

		public override string ToString()
		{
			return (m_Factor < 0 ? "- " : "+ ") + m_SiteName + "\\" + m_LoggingFunctionName;
		}
	}
}
