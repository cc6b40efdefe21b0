using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Valmebex.Logger.DeltaSeries.Fields
{
	/// <summary>The old and new value of a field that changed.</summary>
	public class ValueChangedEventsArgs<T> : EventArgs
	{
		public ValueChangedEventsArgs(T oldValue, T newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		public T OldValue { get; private set; }
		public T NewValue { get; private set; }
	}

	/// <summary>
	/// One value of a logger command, with the value it had when last read from or written to the
	/// logger (OriginalValue). On the wire a field is text between commas; an empty text is no
	/// value (null), which the logger reads as "leave as it is".
	/// </summary>
	public abstract class FieldBase : INotifyPropertyChanged
	{
		public delegate void ValueChangedDelegate(object sender, ValueChangedEventsArgs<object> e);

		protected FieldBase(string name)
		{
			Name = name;
		}

		/// <summary>The field's name, as shown in the command overview.</summary>
		public string Name { get; private set; }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Raised with the boxed old and new value whenever the value changes.</summary>
		public event ValueChangedDelegate ValueChanged;

		public object Value
		{
			get { return GetBoxedValue(); }
			set { SetBoxedValue(value); }
		}

		public object OriginalValue
		{
			get { return GetBoxedOriginalValue(); }
		}

		/// <summary>True when the value differs from the one last read from or written to the logger.</summary>
		public bool IsChanged
		{
			get { return !object.Equals(GetBoxedValue(), GetBoxedOriginalValue()); }
		}

		/// <summary>The value as the logger writes it.</summary>
		public abstract string Text { get; }

		/// <summary>Takes the value from the logger's text; an empty text leaves it unset.</summary>
		public abstract void Parse(string text);

		/// <summary>Takes the present value as the logger's.</summary>
		public abstract void AcceptChanges();

		/// <summary>Puts back the logger's value.</summary>
		public abstract void RejectChanges();

		protected abstract object GetBoxedValue();
		protected abstract void SetBoxedValue(object value);
		protected abstract object GetBoxedOriginalValue();

		/// <summary>The wire text, with the name in front when asked ("Name=text").</summary>
		public string ToString(bool includeName)
		{
			return includeName ? Name + "=" + Text : Text;
		}

		public override string ToString()
		{
			return Text;
		}

		protected void OnValueChanged(object oldValue, object newValue)
		{
			ValueChangedDelegate handler = ValueChanged;
			if (handler != null)
				handler(this, new ValueChangedEventsArgs<object>(oldValue, newValue));
			OnPropertyChanged("Value");
		}

		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}
	}

	/// <summary>
	/// A field of one type. Numbers are written with invariant culture, booleans as 1/0, enums as
	/// their number and dates with the field's format.
	/// </summary>
	public class Field<T> : FieldBase
	{
		public new delegate void ValueChangedDelegate(object sender, ValueChangedEventsArgs<T> e);

		private T m_Value;
		private T m_OriginalValue;
		private string m_Format;

		public Field(string name)
			: this(name, default(T))
		{
		}

		public Field(string name, T value)
			: this(name, value, null)
		{
		}

		/// <summary>A field with a text format for dates and times (e.g. "dd/MM/yy").</summary>
		public Field(string name, T value, string format)
			: base(name)
		{
			m_Value = m_OriginalValue = value;
			m_Format = format;
		}

		public new event ValueChangedDelegate ValueChanged;

		public new T Value
		{
			get { return m_Value; }
			set
			{
				T old = m_Value;
				if (EqualityComparer<T>.Default.Equals(old, value))
					return;
				m_Value = value;
				ValueChangedDelegate handler = ValueChanged;
				if (handler != null)
					handler(this, new ValueChangedEventsArgs<T>(old, value));
				OnValueChanged(old, value);
			}
		}

		public new T OriginalValue
		{
			get { return m_OriginalValue; }
		}

		public override string Text
		{
			get { return m_Value == null ? string.Empty : Format(m_Value); }
		}

		public override void Parse(string text)
		{
			if (!string.IsNullOrEmpty(text))
				Value = ParseText(text);
		}

		public override void AcceptChanges()
		{
			m_OriginalValue = m_Value;
			OnPropertyChanged("OriginalValue");
		}

		public override void RejectChanges()
		{
			Value = m_OriginalValue;
		}

		protected override object GetBoxedValue()
		{
			return m_Value;
		}

		protected override void SetBoxedValue(object value)
		{
			Value = (T)value;
		}

		protected override object GetBoxedOriginalValue()
		{
			return m_OriginalValue;
		}

		/// <summary>The wire text of a value.</summary>
		protected virtual string Format(T value)
		{
			return FieldText.Format(value, m_Format);
		}

		/// <summary>The value of a wire text.</summary>
		protected virtual T ParseText(string text)
		{
			return (T)FieldText.Parse(text, typeof(T), m_Format);
		}
	}

	/// <summary>The wire text of field values.</summary>
	public static class FieldText
	{
		public static string Format(object value, string format)
		{
			if (value == null)
				return string.Empty;
			if (value is bool)
				return (bool)value ? "1" : "0";
			if (value is Enum)
				return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
			if (value is float)
				return ((float)value).ToString("R", CultureInfo.InvariantCulture);
			if (value is double)
				return ((double)value).ToString("R", CultureInfo.InvariantCulture);
			if (value is IFormattable)
				return ((IFormattable)value).ToString(format, CultureInfo.InvariantCulture);
			return value.ToString();
		}

		public static object Parse(string text, Type type, string format)
		{
			Type plain = Nullable.GetUnderlyingType(type) ?? type;
			if (plain == typeof(string))
				return text;
			if (plain == typeof(bool))
				return text == "1" || text.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
			if (plain.IsEnum)
				return Enum.ToObject(plain, long.Parse(text, CultureInfo.InvariantCulture));
			if (plain == typeof(DateTime))
				return format == null ? DateTime.Parse(text, CultureInfo.InvariantCulture) : DateTime.ParseExact(text, format, CultureInfo.InvariantCulture);
			if (plain == typeof(TimeSpan))
				return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
			return Convert.ChangeType(text, plain, CultureInfo.InvariantCulture);
		}
	}
}
