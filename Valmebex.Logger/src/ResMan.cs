using System.Resources;

namespace Valmebex.Logger
{
	/// <summary>The library's text resources (Valmebex.Logger.Language).</summary>
	internal static class ResMan
	{
		private static ResourceManager m_ResourceManager = new ResourceManager("Valmebex.Logger.Language", typeof(ResMan).Assembly);

		public static string GetString(string key)
		{
			return m_ResourceManager.GetString(key);
		}
	}
}
