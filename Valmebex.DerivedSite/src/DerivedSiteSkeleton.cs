using System;
using System.Collections.Generic;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;

namespace Valmebex.DerivedSite
{
	/// <summary>
	/// What a derived site is made of, read from its configuration without its data: the
	/// logging functions it adds up. It links the derived site with its source sites: each
	/// source site lists the derived site in m_ForwardDerivedSites, and the derived site lists
	/// its source sites in m_BackwardDerivedSites (the browse tree draws these as shadow nodes).
	/// </summary>
	public class DerivedSiteSkeleton
	{
		protected DataBase m_DataBase;
		protected PWObject m_Site;
		protected List<LoggingFunctionSkeleton> m_Sources = new List<LoggingFunctionSkeleton>();

		/// <summary>The derived site's skeleton; a new site (a_blnCreate) starts with no sources.</summary>
		public DerivedSiteSkeleton(DataBase db, PWObject site, bool a_blnCreate)
		{
			m_DataBase = db;
			m_Site = site;
			if (!a_blnCreate)
			{
				DerivedSiteConfig config = db.GetConfigData(site, typeof(DerivedSiteConfig)) as DerivedSiteConfig;
				if (config != null)
				{
					m_Sources.AddRange(config.Sources);
				}
			}
			foreach (LoggingFunctionSkeleton source in m_Sources)
			{
				source.m_PWObject = db.FindObject(source.m_SiteName, ObjectType.Site, null, false);
			}
		}

		/// <summary>The logging functions the site adds up, found or not.</summary>
		public List<LoggingFunctionSkeleton> Sources { get { return m_Sources; } }

		/// <summary>The sources whose site is in the database.</summary>
		public LoggingFunctionSkeleton[] GetSourceLoggingFunctionSkeletons()
		{
			return m_Sources.FindAll(delegate(LoggingFunctionSkeleton source) { return source.m_PWObject != null; }).ToArray();
		}

		/// <summary>Replaces the links of the derived site to its source sites with those of its sources now.</summary>
		public void AddLinks(PWObject site)
		{
			foreach (PWObject source in site.m_BackwardDerivedSites)
			{
				source.m_ForwardDerivedSites.Remove(site);
			}
			site.m_BackwardDerivedSites.Clear();
			foreach (LoggingFunctionSkeleton source in GetSourceLoggingFunctionSkeletons())
			{
				if (!site.m_BackwardDerivedSites.Contains(source.m_PWObject))
				{
					site.m_BackwardDerivedSites.Add(source.m_PWObject);
				}
				if (!source.m_PWObject.m_ForwardDerivedSites.Contains(site))
				{
					source.m_PWObject.m_ForwardDerivedSites.Add(site);
				}
			}
		}

		/// <summary>
		/// Unlinks a site that leaves the database from the sites it was made from and from the
		/// derived sites made from it. It keeps its own list of derived sites, so that these can
		/// still be worked out again without it.
		/// </summary>
		public static void RemoveLinks(PWObject site)
		{
			foreach (PWObject source in site.m_BackwardDerivedSites)
			{
				source.m_ForwardDerivedSites.Remove(site);
			}
			foreach (PWObject derived in site.m_ForwardDerivedSites)
			{
				derived.m_BackwardDerivedSites.Remove(site);
			}
			site.m_BackwardDerivedSites.Clear();
		}

		/// <summary>A source site was renamed: the derived site's configuration takes the new name.</summary>
		public void OnRename(object sender, RenamePWObjectEventArgs e)
		{
			bool changed = false;
			foreach (LoggingFunctionSkeleton source in m_Sources)
			{
				if (e.PWObject.IsSite() && string.Equals(source.m_SiteName, e.OldName, StringComparison.OrdinalIgnoreCase))
				{
					source.m_SiteName = e.PWObject.Name;
					source.m_PWObject = e.PWObject;
					changed = true;
				}
			}
			if (changed)
			{
				SaveConfig();
			}
		}

		/// <summary>Writes the sources as the site's configuration; the site becomes a derived site.</summary>
		public void SaveConfig()
		{
			DerivedSiteConfig config = new DerivedSiteConfig();
			config.SiteName = m_Site.Name;
			config.Sources.AddRange(m_Sources);
			m_DataBase.SetConfigData(config);
		}
	}
}
