using System;
using System.Globalization;
using System.Windows.Forms;

namespace Valmebex.Logger.XiLog.Wmr.UI
{
	/// <summary>
	/// A page of the WMR program form: a column of labelled settings, added top to bottom, and
	/// the checks of what the user typed.
	/// </summary>
	public class WmrPage : UserControl
	{
		private int m_intNextTop = 8;

		public WmrPage()
		{
			Width = 420;
		}

		/// <summary>Adds the setting under the last one, with its label on the left.</summary>
		protected T Add<T>(string a_strLabel, T a_objControl) where T : Control
		{
			Label label = new Label();
			label.Text = a_strLabel;
			label.SetBounds(8, m_intNextTop + 3, 170, 20);
			a_objControl.SetBounds(180, m_intNextTop, a_objControl is CheckBox ? 20 : 220, 21);
			Controls.Add(label);
			Controls.Add(a_objControl);
			m_intNextTop += 26;
			Height = m_intNextTop + 8;
			return a_objControl;
		}

		protected static DateTimePicker TimePicker()
		{
			DateTimePicker picker = new DateTimePicker();
			picker.Format = DateTimePickerFormat.Custom;
			picker.CustomFormat = "HH:mm";
			picker.ShowUpDown = true;
			return picker;
		}

		protected static NumericUpDown Number(int a_intMinimum, int a_intMaximum)
		{
			NumericUpDown number = new NumericUpDown();
			number.Minimum = a_intMinimum;
			number.Maximum = a_intMaximum;
			return number;
		}

		/// <summary>True when the text is a number (with a point or a comma); the box is marked red when not.</summary>
		protected bool IsNumber(TextBox a_objBox)
		{
			double value;
			bool ok = double.TryParse(a_objBox.Text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			a_objBox.BackColor = ok ? System.Drawing.SystemColors.Window : System.Drawing.Color.MistyRose;
			return ok;
		}

		/// <summary>True when the text is empty or a phone number (digits, an optional leading '+'); the box is marked red when not.</summary>
		protected bool IsPhoneNumber(TextBox a_objBox)
		{
			string text = a_objBox.Text.Trim().TrimStart('+');
			bool ok = true;
			foreach (char c in text)
				ok &= char.IsDigit(c);
			a_objBox.BackColor = ok ? System.Drawing.SystemColors.Window : System.Drawing.Color.MistyRose;
			return ok;
		}

		protected static double ToNumber(TextBox a_objBox)
		{
			return DalleRex.CommonLib.LanguageConversion.NumberSeparatorDouble(a_objBox.Text);
		}

		protected static string ToText(double a_dblValue)
		{
			return a_dblValue.ToString(CultureInfo.InvariantCulture);
		}
	}
}
