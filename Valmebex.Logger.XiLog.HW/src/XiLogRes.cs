using Valmebex.Utilities;

namespace Valmebex.Logger.XiLog.HW
{
	/// <summary>The XiLog parts' texts (XiLogRes.resx), and the titles of their message boxes.</summary>
	public static class XiLogRes
	{
		private static ResourceManagerEx m_ResourceManager = new ResourceManagerEx("Valmebex.Logger.XiLog.HW.XiLogRes", typeof(XiLogRes).Assembly);

		/// <summary>The text of the key; the key itself when there is no such text.</summary>
		public static string GetResourceString(string key)
		{
			return m_ResourceManager.GetString(key) ?? key;
		}

		public static string GetTitle()
		{
			return GetResourceString("srXiLogLogger");
		}

		public static string GetErrorTitle()
		{
			return GetResourceString("srError");
		}
	}
}
