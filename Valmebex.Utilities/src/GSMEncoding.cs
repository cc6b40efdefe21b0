using System.Collections.Generic;

namespace Valmebex.Utilities
{
	/// <summary>
	/// The GSM 03.38 7-bit alphabet SMS text is sent in: its default table and the characters of
	/// its extension table (sent as two septets).
	/// </summary>
	public static class GSMEncoding
	{
		private const string DefaultTable = "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
		private const string ExtensionTable = "\f^{}\\[~]|€";

		private static readonly HashSet<char> s_Characters = new HashSet<char>(DefaultTable + ExtensionTable);

		/// <summary>True when the character can be sent in a 7-bit SMS.</summary>
		public static bool IsCharacterValid(char c)
		{
			return s_Characters.Contains(c);
		}
	}
}
