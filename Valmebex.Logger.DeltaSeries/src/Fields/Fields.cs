using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Valmebex.Logger.DeltaSeries.Fields
{
	/// <summary>The field of a command that changed.</summary>
	public class FieldValueChangedEventArgs : EventArgs
	{
		public FieldValueChangedEventArgs(FieldBase changedField)
		{
			ChangedField = changedField;
		}

		public FieldBase ChangedField { get; private set; }
	}

	/// <summary>The fields of a command, in wire order; FieldValueChanged tells of a change to any of them.</summary>
	public class FieldCollection : List<FieldBase>
	{
		public event EventHandler<FieldValueChangedEventArgs> FieldValueChanged;

		/// <summary>Adds a field and listens to its changes.</summary>
		public new void Add(FieldBase field)
		{
			base.Add(field);
			field.ValueChanged += delegate(object sender, ValueChangedEventsArgs<object> e)
			{
				EventHandler<FieldValueChangedEventArgs> handler = FieldValueChanged;
				if (handler != null)
					handler(this, new FieldValueChangedEventArgs((FieldBase)sender));
			};
		}
	}

	/// <summary>One bit of a flag byte: on, off or not known.</summary>
	public class FieldFlag : Field<bool?>
	{
		public FieldFlag(string name)
			: base(name, false)
		{
		}
	}

	/// <summary>
	/// A byte of flags (days of a week, alarm masks); on the wire the byte's number, bit 0 first flag.
	/// </summary>
	public class FieldMultiFlag : FieldBase
	{
		private List<FieldFlag> m_Flags = new List<FieldFlag>();
		private int m_OriginalMask;

		public FieldMultiFlag(string name, params string[] flagNames)
			: base(name)
		{
			foreach (string flagName in flagNames)
			{
				FieldFlag flag = new FieldFlag(flagName);
				flag.ValueChanged += delegate(object sender, ValueChangedEventsArgs<bool?> e) { OnValueChanged(null, Mask); };
				m_Flags.Add(flag);
			}
		}

		/// <summary>A byte of eight flags named Bit0..Bit7.</summary>
		public FieldMultiFlag(string name)
			: this(name, Enumerable.Range(0, 8).Select(i => "Bit" + i).ToArray())
		{
		}

		public List<FieldFlag> Flags
		{
			get { return m_Flags; }
		}

		public FieldFlag this[int index]
		{
			get { return m_Flags[index]; }
		}

		/// <summary>The flags in order; setting takes the elements that are not null and leaves the others.</summary>
		public new bool?[] Value
		{
			get { return m_Flags.Select(f => f.Value).ToArray(); }
			set
			{
				for (int i = 0; i < m_Flags.Count && i < value.Length; i++)
					if (value[i] != null)
						m_Flags[i].Value = value[i];
			}
		}

		/// <summary>The flags as a number, first flag the lowest bit.</summary>
		public int Mask
		{
			get
			{
				int mask = 0;
				for (int i = 0; i < m_Flags.Count; i++)
					if (m_Flags[i].Value == true)
						mask |= 1 << i;
				return mask;
			}
			set
			{
				for (int i = 0; i < m_Flags.Count; i++)
					m_Flags[i].Value = (value & (1 << i)) != 0;
			}
		}

		public override string Text
		{
			get { return Mask.ToString(CultureInfo.InvariantCulture); }
		}

		public override void Parse(string text)
		{
			if (!string.IsNullOrEmpty(text))
				Mask = int.Parse(text, CultureInfo.InvariantCulture);
		}

		public override void AcceptChanges()
		{
			m_OriginalMask = Mask;
			m_Flags.ForEach(f => f.AcceptChanges());
		}

		public override void RejectChanges()
		{
			Mask = m_OriginalMask;
		}

		protected override object GetBoxedValue()
		{
			return Mask;
		}

		protected override void SetBoxedValue(object value)
		{
			Mask = Convert.ToInt32(value);
		}

		protected override object GetBoxedOriginalValue()
		{
			return m_OriginalMask;
		}
	}

	/// <summary>
	/// The logger's 21-bit floating point value (alarm levels and profiles); NaN marks a level that
	/// is switched off.
	/// </summary>
	public struct Float21 : IEquatable<Float21>
	{
		private readonly float m_Value;

		private Float21(float value)
		{
			m_Value = value;
		}

		public static readonly Float21 NaN = new Float21(float.NaN);

		public static Float21 FromFloat(float value)
		{
			return new Float21(value);
		}

		public bool IsNaN
		{
			get { return float.IsNaN(m_Value); }
		}

		public static explicit operator float(Float21 value)
		{
			return value.m_Value;
		}

		public static explicit operator double(Float21 value)
		{
			return value.m_Value;
		}

		public static bool operator ==(Float21 a, Float21 b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Float21 a, Float21 b)
		{
			return !a.Equals(b);
		}

		/// <summary>Two NaNs are equal: NaN is a marker, not a number.</summary>
		public bool Equals(Float21 other)
		{
			return IsNaN ? other.IsNaN : m_Value == other.m_Value;
		}

		public override bool Equals(object obj)
		{
			return obj is Float21 && Equals((Float21)obj);
		}

		public override int GetHashCode()
		{
			return IsNaN ? 0 : m_Value.GetHashCode();
		}

		public override string ToString()
		{
			return IsNaN ? "NaN" : m_Value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static Float21 Parse(string text)
		{
			return text == "NaN" ? NaN : new Float21(float.Parse(text, CultureInfo.InvariantCulture));
		}
	}

	/// <summary>A Float21 field that may hold no value.</summary>
	public class FieldNullableFloat21 : Field<Float21?>
	{
		public FieldNullableFloat21()
			: this("Value")
		{
		}

		public FieldNullableFloat21(string name)
			: base(name, Float21.NaN)
		{
		}

		protected override string Format(Float21? value)
		{
			return value.Value.ToString();
		}

		protected override Float21? ParseText(string text)
		{
			return Float21.Parse(text);
		}
	}

	/// <summary>
	/// An enum the logger keeps as a byte: Value is the enum, OriginalValue the byte last read.
	/// </summary>
	public class FieldEnum<TEnum> : Field<byte> where TEnum : struct, Enum
	{
		public FieldEnum(string name, TEnum value)
			: base(name, Convert.ToByte(value, CultureInfo.InvariantCulture))
		{
		}

		public new TEnum Value
		{
			get { return (TEnum)Enum.ToObject(typeof(TEnum), base.Value); }
			set { base.Value = Convert.ToByte(value, CultureInfo.InvariantCulture); }
		}
	}
}
