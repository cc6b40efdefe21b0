using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Valmebex.Logger.PrimeProbe2;

namespace Valmebex.Logger.PrimeMag.UI
{
	/// <summary>
	/// A page of the advanced settings: a column of labelled fields, each tied to one sensor setting
	/// (its command, how it is shown from PP2Properties and how it is written back). Update fills the
	/// fields from a readback (on the UI thread); CheckLimits checks each field against its limit and
	/// writes it to the logger's properties for programming; ShowInfo marks the fields that read back
	/// other than programmed.
	/// </summary>
	public class AdvPage : UserControl, AdvInterface
	{
		protected static ResourceManager resourceManager = new ResourceManager("Valmebex.Logger.PrimeMag.UI.Language", Assembly.GetExecutingAssembly());

		private class Field
		{
			public PrimeProbe2Commands.Commands Command;
			public Control Control;
			public Func<PP2Properties, object> Get;
			public Action<PP2Properties, object> Set;
			public Func<PP2Properties, Limit> Limit;
		}

		protected PrimeProbe2Logger m_PP2Logger;
		private ErrorProvider errorProvider = new ErrorProvider();
		private ErrorProvider infoProvider = new ErrorProvider();
		private List<Field> m_Fields = new List<Field>();
		private List<CheckBox> m_Resets = new List<CheckBox>();
		protected int m_intTop = 8;

		public AdvPage(PrimeProbe2Logger a_PP2Logger, string a_strTitleKey)
		{
			m_PP2Logger = a_PP2Logger;
			Text = resourceManager.GetString(a_strTitleKey);
			Size = new Size(440, 360);
			infoProvider.Icon = SystemIcons.Information;
		}

		/// <summary>Puts a_Control, labelled on its left, in the row at a_intTop of a_Page (also the basic wizard's pages).</summary>
		public static void AddRow(Control a_Page, int a_intTop, string a_strLabel, Control a_Control, int a_intWidth)
		{
			Label label = new Label();
			label.Text = a_strLabel;
			label.SetBounds(8, a_intTop + 3, 170, 20);
			a_Control.SetBounds(184, a_intTop, a_intWidth, 22);
			a_Page.Controls.Add(label);
			a_Page.Controls.Add(a_Control);
		}

		private T Add<T>(string a_strLabel, T a_Control, int a_intWidth) where T : Control
		{
			AddRow(this, m_intTop, a_strLabel, a_Control, a_intWidth);
			m_intTop += 28;
			return a_Control;
		}

		private void AddField(PrimeProbe2Commands.Commands a_Command, Control a_Control, Func<PP2Properties, object> a_Get, Action<PP2Properties, object> a_Set, Func<PP2Properties, Limit> a_Limit)
		{
			Field field = new Field();
			field.Command = a_Command;
			field.Control = a_Control;
			field.Get = a_Get;
			field.Set = a_Set;
			field.Limit = a_Limit;
			m_Fields.Add(field);
		}

		/// <summary>A number, shown with a_strFormat and checked against a_Limit (none when null).</summary>
		protected TextBox AddNumber(string a_strLabel, PrimeProbe2Commands.Commands a_Command, string a_strFormat, Func<PP2Properties, double> a_Get, Action<PP2Properties, double> a_Set, Func<PP2Properties, Limit> a_Limit)
		{
			TextBox box = Add(a_strLabel, new TextBox(), 120);
			AddField(a_Command, box, p => a_Get(p).ToString(a_strFormat), (p, v) => a_Set(p, (double)v), a_Limit);
			return box;
		}

		protected ComboBox AddChoice(string a_strLabel, PrimeProbe2Commands.Commands a_Command, object[] a_Items, Func<PP2Properties, object> a_Get, Action<PP2Properties, object> a_Set)
		{
			ComboBox combo = Add(a_strLabel, new ComboBox(), 200);
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.Items.AddRange(a_Items);
			AddField(a_Command, combo, a_Get, a_Set, null);
			return combo;
		}

		protected CheckBox AddCheck(string a_strLabel, PrimeProbe2Commands.Commands a_Command, Func<PP2Properties, bool> a_Get, Action<PP2Properties, bool> a_Set)
		{
			CheckBox check = Add(a_strLabel, new CheckBox(), 200);
			AddField(a_Command, check, p => a_Get(p), (p, v) => a_Set(p, (bool)v), null);
			return check;
		}

		/// <summary>A one-off action for the next programming (cleared by ClearResets).</summary>
		protected CheckBox AddReset(string a_strLabel, Action<PP2Properties, bool> a_Set)
		{
			CheckBox check = AddCheck(a_strLabel, PrimeProbe2Commands.Commands.ResetTotalisers, p => false, a_Set);
			m_Resets.Add(check);
			return check;
		}

		private delegate void UpdateDelegate(PrimeProbe2Logger a_PP2Logger);

		public void Update(PrimeProbe2Logger a_PP2Logger)
		{
			if (InvokeRequired)
			{
				Invoke(new UpdateDelegate(Update), a_PP2Logger);
				return;
			}
			foreach (Field field in m_Fields)
			{
				object value = field.Get(a_PP2Logger.Properties);
				if (field.Control is CheckBox)
					((CheckBox)field.Control).Checked = (bool)value;
				else if (field.Control is ComboBox)
					((ComboBox)field.Control).SelectedItem = value;
				else
					field.Control.Text = (string)value;
			}
			OnUpdated();
		}

		/// <summary>Called after the fields show a readback.</summary>
		protected virtual void OnUpdated()
		{
		}

		public bool CheckLimits()
		{
			bool blnAllInLimits = true;
			PP2Properties properties = m_PP2Logger.Properties;
			foreach (Field field in m_Fields)
			{
				if (field.Control is CheckBox)
					field.Set(properties, ((CheckBox)field.Control).Checked);
				else if (field.Control is ComboBox)
				{
					bool chosen = ((ComboBox)field.Control).SelectedItem != null;
					errorProvider.SetError(field.Control, chosen ? string.Empty : resourceManager.GetString("srNoValue"));
					if (chosen)
						field.Set(properties, ((ComboBox)field.Control).SelectedItem);
					blnAllInLimits &= chosen;
				}
				else
				{
					bool blnInLimits = true;
					double value;
					if (!double.TryParse(field.Control.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
						value = double.NaN;
					Limit limit = field.Limit == null ? new Limit(double.MinValue, double.MaxValue) : field.Limit(properties);
					errorProvider.SetError(field.Control, limit.CheckLimit(value, ref blnInLimits));
					if (blnInLimits)
						field.Set(properties, value);
					blnAllInLimits &= blnInLimits;
				}
			}
			return blnAllInLimits;
		}

		public void ClearLimits()
		{
			foreach (Field field in m_Fields)
				errorProvider.SetError(field.Control, string.Empty);
		}

		public void ClearInfo()
		{
			foreach (Field field in m_Fields)
				infoProvider.SetError(field.Control, string.Empty);
		}

		public void ClearResets()
		{
			foreach (CheckBox reset in m_Resets)
				reset.Checked = false;
			m_PP2Logger.Properties.ResetTotalisers = false;
		}

		public bool ShowInfo(List<ChangeInfo> changeList)
		{
			bool blnShown = false;
			foreach (ChangeInfo change in changeList)
			{
				Field field = m_Fields.Find(f => f.Command == change.Command && !m_Resets.Contains(f.Control as CheckBox));
				if (field != null)
				{
					infoProvider.SetError(field.Control, change.Message);
					blnShown = true;
				}
			}
			return blnShown;
		}
	}
}
