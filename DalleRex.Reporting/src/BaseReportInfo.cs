/*
 * Holds a site-name string and an object reference for report info types. SetSiteName fills the
 * name from the database's associated site, or from the child's parent when there is no database.
 */
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;

namespace DalleRex.Reporting
{
	public abstract class BaseReportInfo
	{
		protected BaseReportInfo()
		{
		}

		private string m_SiteName = "";

		public string SiteName
		{
			get { return m_SiteName; }
			set { m_SiteName = value; }
		}	
		#region PWObj
		private BasePWObject m_PWObject;
		public BasePWObject PWObj
		{
			get{return m_PWObject;}
			set{m_PWObject = value;}
		}
		#endregion //PWObj
		public void SetSiteName(BasePWObject pwChild, DataBase db)
		{
			if (db != null)
			{
				BasePWObject site = DataBase.GetAssociatedSite(pwChild as PWObject);
				if (site != null)
				{
					// With a database, names build up across calls: sites "A" then "B" give
					// "A\r\nB". Without one, the name is replaced.
					if (SiteName.Length > 0)
						SiteName += "\r\n";
					SiteName += site.Name;
				}
			}
			else
			{
				if (pwChild.Parent != null)
					SiteName = pwChild.Parent.Name;
			}
		}
	}
}
