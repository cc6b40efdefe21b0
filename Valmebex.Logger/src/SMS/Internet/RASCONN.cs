using System;
using System.Runtime.InteropServices;

namespace Valmebex.Logger.SMS.Internet
{
	/// <summary>
	/// Field order and fixed string sizes set the unmanaged layout, so neither can change.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
	internal struct RASCONN
	{
		/// <summary>
		/// Set to the size of this struct before passing it to native code.
		/// </summary>
		public int dwSize;
		public IntPtr hrasconn;
		/// <summary>
		/// The string length includes the terminating null.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
		public string szEntryName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
		public string szDeviceType;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public string szDeviceName;
		/// <summary>
		/// 260 characters, the Windows MAX_PATH.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst =260)]
		public string szPhonebook;
		public int dwSubEntry;
		public Guid guidEntry;
	}
}
