using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Key press checks for edit boxes: the Validate methods return true when the key is to be
	/// refused (so callers set e.Handled from them); ValidateFileName returns true when the key may
	/// go into a file name.
	/// </summary>
	public static class PWKeyPress
	{
		public static bool Validate(TextBox box, char key)
		{
			return Validate(box.Text, key, true);
		}

		public static bool Validate(ComboBox box, char key)
		{
			return Validate(box.Text, key, true);
		}

		/// <summary>
		/// Accepts control keys, digits, a leading minus sign and, when decimals are allowed, one
		/// decimal separator of the current culture.
		/// </summary>
		public static bool Validate(string text, char key, bool allowDecimal)
		{
			string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			if (char.IsControl(key) || char.IsDigit(key))
				return false;
			if (key == '-')
				return text.Contains("-");
			if (allowDecimal && separator.IndexOf(key) >= 0)
				return text.Contains(separator);
			return true;
		}

		public static bool ValidateFileName(char key)
		{
			return char.IsControl(key) || (System.Array.IndexOf(Path.GetInvalidFileNameChars(), key) < 0 && key != '\\' && key != '/');
		}
	}
}
