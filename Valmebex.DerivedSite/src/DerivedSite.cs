namespace Valmebex.DerivedSite
{
	/// <summary>A site derived from other sites' data.</summary>
	public class DerivedSite
	{
		/// <summary>The plug-ins the host loaded, set by PlugList.Load.</summary>
		public static object[] M_PlugIns;
	}
}
