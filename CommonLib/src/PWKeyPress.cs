using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Key press checks for text boxes; each returns true when the key is to be refused (e.Handled),
	/// except ValidateFileName, which returns true when the key may go into a file name.
	/// </summary>
	public static class PWKeyPress
	{
		/// <summary>Phone numbers take digits, '+', spaces and editing keys only.</summary>
		public static bool ValidatePhoneNumber(char c)
		{
			return !(char.IsDigit(c) || c == '+' || c == ' ' || char.IsControl(c));
		}

		/// <summary>
		/// Does the clipboard keys (Ctrl+C, Ctrl+X, Ctrl+V, Ctrl+A) on the text box; true when the
		/// key was one of them, so the character it makes can be refused.
		/// </summary>
		public static bool CopyPasteTextBox(object sender, KeyEventArgs e)
		{
			TextBox box = sender as TextBox;
			if (box == null || !e.Control)
				return false;
			switch (e.KeyCode)
			{
				case Keys.C: box.Copy(); break;
				case Keys.X: box.Cut(); break;
				case Keys.V: box.Paste(); break;
				case Keys.A: box.SelectAll(); break;
				default: return false;
			}
			e.Handled = true;
			return true;
		}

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
