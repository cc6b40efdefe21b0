using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>Key press checks for text boxes; each returns true when the key is to be refused (e.Handled).</summary>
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
	}
}
