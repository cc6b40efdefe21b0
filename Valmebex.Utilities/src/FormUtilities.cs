using System;
using System.Reflection;
using System.Windows.Forms;

namespace Valmebex.Utilities
{
	/// <summary>Helpers for forms and their controls.</summary>
	public class FormUtilities
	{
		/// <summary>Adds the handler to the named event of the control and of every control below it.</summary>
		public static void RecursiveEventAssign(Control control, string eventName, Delegate handler)
		{
			EventInfo info = control.GetType().GetEvent(eventName);
			if (info != null)
				info.AddEventHandler(control, handler);
			foreach (Control child in control.Controls)
				RecursiveEventAssign(child, eventName, handler);
		}

		/// <summary>Puts the first 'count' texts into the combo box in place of its items.</summary>
		public void setComboItems(int count, string[] items, ComboBox comboBox)
		{
			comboBox.BeginUpdate();
			comboBox.Items.Clear();
			for (int i = 0; i < count && i < items.Length; i++)
				comboBox.Items.Add(items[i]);
			comboBox.EndUpdate();
		}
	}
}
