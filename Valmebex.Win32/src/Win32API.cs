using System.Windows.Forms;

namespace Valmebex.Win32
{
	/// <summary>The system metrics Win32API.GetSystemMetrics gives.</summary>
	public enum SystemMetrics
	{
		SM_CXVSCROLL = 2
	}

	/// <summary>
	/// The Windows API calls the programs use. Here they are answered from Windows Forms'
	/// SystemInformation, which Mono provides as well, rather than from user32.
	/// </summary>
	public class Win32API
	{
		/// <summary>The size the system gives a screen element, in pixels.</summary>
		public static int GetSystemMetrics(SystemMetrics metric)
		{
			switch (metric)
			{
				case SystemMetrics.SM_CXVSCROLL:
					return SystemInformation.VerticalScrollBarWidth;
			}
			return 0;
		}
	}
}
