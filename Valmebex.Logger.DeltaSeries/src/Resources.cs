using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Valmebex.Logger.DeltaSeries
{
	/// <summary>The texts and images of the Delta library (Resources.resx).</summary>
	public class Resources
	{
		private static ResourceManager s_ResourceManager;

		public static ResourceManager ResourceManager
		{
			get
			{
				if (s_ResourceManager == null)
					s_ResourceManager = new ResourceManager("Valmebex.Logger.DeltaSeries.Resources", typeof(Resources).Assembly);
				return s_ResourceManager;
			}
		}

		public static CultureInfo Culture { get; set; }

		private static string Get(string name)
		{
			return ResourceManager.GetString(name, Culture);
		}

		/// <summary>The toolbar image of the Delta panel.</summary>
		public static Bitmap PlusIconSmall { get { return (Bitmap)ResourceManager.GetObject("PlusIconSmall", Culture); } }

		public static string AlarmCleared { get { return Get("AlarmCleared"); } }
		public static string AlarmClosed { get { return Get("AlarmClosed"); } }
		public static string AlarmContact { get { return Get("AlarmContact"); } }
		public static string AlarmFlow { get { return Get("AlarmFlow"); } }
		public static string AlarmHigh { get { return Get("AlarmHigh"); } }
		public static string AlarmLevel { get { return Get("AlarmLevel"); } }
		public static string AlarmLow { get { return Get("AlarmLow"); } }
		public static string AlarmOpen { get { return Get("AlarmOpen"); } }
		public static string AlarmPressure { get { return Get("AlarmPressure"); } }
		public static string BadBlock { get { return Get("BadBlock"); } }
		public static string BadInterval { get { return Get("BadInterval"); } }
		public static string NoReply { get { return Get("NoReply"); } }
		public static string NotConnected { get { return Get("NotConnected"); } }
		public static string OutputOff { get { return Get("OutputOff"); } }
		public static string OutputOn { get { return Get("OutputOn"); } }
		public static string OutputSwitched { get { return Get("OutputSwitched"); } }
		public static string Programming { get { return Get("Programming"); } }
		public static string Readback { get { return Get("Readback"); } }
		public static string Refused { get { return Get("Refused"); } }
		public static string RemoteFailed { get { return Get("RemoteFailed"); } }
		public static string ShortBlock { get { return Get("ShortBlock"); } }
		public static string SignalBorderline { get { return Get("SignalBorderline"); } }
		public static string SignalFail { get { return Get("SignalFail"); } }
		public static string SignalNoResults { get { return Get("SignalNoResults"); } }
		public static string SignalSuitable { get { return Get("SignalSuitable"); } }
		public static string SignalTest { get { return Get("SignalTest"); } }
	}
}
