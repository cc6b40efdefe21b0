using System;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
	/// <summary>
	/// The units of logged readings. Other spellings of a unit used by the parts are equal members
	/// of it; the first declared name is the one shown.
	/// </summary>
	public enum DataUnitsEnum
	{
		None = 0,
		Unknown = 1,
		l = 2,
		kLitres = 3,
		m3 = 4,
		usGal = 5,
		usMgal = 6,
		ft3 = 7,
		kMilliLitres = 8,
		lPerSecond = 9,
		lPerMinute = 10,
		lPerHour = 11,
		LitresPerDay = 12,
		mlPerDay = 13,
		ccPerMinute = 14,
		cm3PerMinute = 15,
		m3PerSecond = 16,
		m3PerMinute = 17,
		m3PerHour = 18,
		m3PerDay = 19,
		ThousandCubicMetresPerHour = 20,
		KilolitresPerSecond = 21,
		usGalPerSecond = 22,
		usGalPerMinute = 23,
		usGalPerHour = 24,
		usGalPerDay = 25,
		usMgalPerDay = 26,
		ft3PerSecond = 27,
		ft3PerMinute = 28,
		ft3PerHour = 29,
		ft3PerDay = 30,
		metres = 31,
		mm = 32,
		inches = 33,
		mmph = 34,
		mmperday = 35,
		kPa = 36,
		Millibar = 37,
		DegreesCelsius = 38,
		DegreesFahrenheit = 39,
		m_s = 40,
		mm_s = 41,
		ft_s = 42,
		in_s = 43,
		Volts = 44,
		Volts_Neg = 45,
		mVDC = 46,
		mADC = 47,
		Watts = 48,
		WattSeconds = 49,
		KilowattHours = 50,
		Pulses = 51,
		Enumerated = 52,
		Pitot_PSI_ft = 53,
		Summation_m = 54,
		NG = 55,
		SECOND = 56,

		NotApplicable = None,
		Unspecified = None,
		Undefined = Unknown,
		Litres = l,
		litres = l,
		L = l,
		CubicMetres = m3,
		CubicMeters = m3,
		METRESCUBED = m3,
		Volume = m3,
		LitresPerSecond = lPerSecond,
		LitresPerSec = lPerSecond,
		LITRESPERSECOND = lPerSecond,
		LPS = lPerSecond,
		LS = lPerSecond,
		litresPerMinute = lPerMinute,
		LitresPerHour = lPerHour,
		CubicMetresPerSec = m3PerSecond,
		CubicMetresPerHour = m3PerHour,
		// The pump report's names for the m3/h its readings are in and the l/s it shows them in.
		kCubicMetresPerHour = m3PerHour,
		kLitresPerSecond = lPerSecond,
		CubicMetresPerDay = m3PerDay,
		KLPS = KilolitresPerSecond,
		METER = metres,
		in_ = inches,
		KPA = kPa,
		Deg_C = DegreesCelsius,
		Milliamps = mADC
	}

	/// <summary>
	/// A DataUnitsEnum value with its descriptions, and the conversions between units of the same
	/// kind (volume, flow, length, rain rate, pressure, temperature, velocity, energy) and between
	/// pressure and metres of water head.
	/// </summary>
	public class DataUnitsType
	{
		private enum Kind { None, Volume, Flow, Length, RainRate, Pressure, Temperature, Velocity, Energy }

		/// <summary>The kilopascals of one metre of water head.</summary>
		private const double KPA_PER_METRE_OF_HEAD = 9.80665;

		/// <summary>A unit's kind, its size in the kind's base unit, and its short and long text.</summary>
		private class Unit
		{
			public Kind Kind;
			public double Factor;
			public string Short;
			public string Long;
		}

		private static Dictionary<DataUnitsEnum, Unit> m_Units = new Dictionary<DataUnitsEnum, Unit>();
		private DataUnitsEnum m_Value;

		static DataUnitsType()
		{
			Add(DataUnitsEnum.l, Kind.Volume, 1, "l", "Litres");
			Add(DataUnitsEnum.kLitres, Kind.Volume, 1000, "kl", "Kilolitres");
			Add(DataUnitsEnum.m3, Kind.Volume, 1000, "m3", "Cubic metres");
			Add(DataUnitsEnum.usGal, Kind.Volume, 3.785411784, "US gal", "US gallons");
			Add(DataUnitsEnum.usMgal, Kind.Volume, 3785411.784, "US Mgal", "US million gallons");
			Add(DataUnitsEnum.ft3, Kind.Volume, 28.316846592, "ft3", "Cubic feet");
			Add(DataUnitsEnum.kMilliLitres, Kind.Volume, 1, "kml", "Kilomillilitres");
			Add(DataUnitsEnum.lPerSecond, Kind.Flow, 1, "l/s", "Litres per second");
			Add(DataUnitsEnum.lPerMinute, Kind.Flow, 1.0 / 60, "l/min", "Litres per minute");
			Add(DataUnitsEnum.lPerHour, Kind.Flow, 1.0 / 3600, "l/h", "Litres per hour");
			Add(DataUnitsEnum.LitresPerDay, Kind.Flow, 1.0 / 86400, "l/d", "Litres per day");
			Add(DataUnitsEnum.mlPerDay, Kind.Flow, 0.001 / 86400, "ml/d", "Millilitres per day");
			Add(DataUnitsEnum.ccPerMinute, Kind.Flow, 0.001 / 60, "cc/min", "Cubic centimetres per minute");
			Add(DataUnitsEnum.cm3PerMinute, Kind.Flow, 0.001 / 60, "cm3/min", "Cubic centimetres per minute");
			Add(DataUnitsEnum.m3PerSecond, Kind.Flow, 1000, "m3/s", "Cubic metres per second");
			Add(DataUnitsEnum.m3PerMinute, Kind.Flow, 1000.0 / 60, "m3/min", "Cubic metres per minute");
			Add(DataUnitsEnum.m3PerHour, Kind.Flow, 1000.0 / 3600, "m3/h", "Cubic metres per hour");
			Add(DataUnitsEnum.m3PerDay, Kind.Flow, 1000.0 / 86400, "m3/d", "Cubic metres per day");
			Add(DataUnitsEnum.ThousandCubicMetresPerHour, Kind.Flow, 1000000.0 / 3600, "km3/h", "Thousand cubic metres per hour");
			Add(DataUnitsEnum.KilolitresPerSecond, Kind.Flow, 1000, "kl/s", "Kilolitres per second");
			Add(DataUnitsEnum.usGalPerSecond, Kind.Flow, 3.785411784, "US gal/s", "US gallons per second");
			Add(DataUnitsEnum.usGalPerMinute, Kind.Flow, 3.785411784 / 60, "US gal/min", "US gallons per minute");
			Add(DataUnitsEnum.usGalPerHour, Kind.Flow, 3.785411784 / 3600, "US gal/h", "US gallons per hour");
			Add(DataUnitsEnum.usGalPerDay, Kind.Flow, 3.785411784 / 86400, "US gal/d", "US gallons per day");
			Add(DataUnitsEnum.usMgalPerDay, Kind.Flow, 3785411.784 / 86400, "US Mgal/d", "US million gallons per day");
			Add(DataUnitsEnum.ft3PerSecond, Kind.Flow, 28.316846592, "ft3/s", "Cubic feet per second");
			Add(DataUnitsEnum.ft3PerMinute, Kind.Flow, 28.316846592 / 60, "ft3/min", "Cubic feet per minute");
			Add(DataUnitsEnum.ft3PerHour, Kind.Flow, 28.316846592 / 3600, "ft3/h", "Cubic feet per hour");
			Add(DataUnitsEnum.ft3PerDay, Kind.Flow, 28.316846592 / 86400, "ft3/d", "Cubic feet per day");
			Add(DataUnitsEnum.metres, Kind.Length, 1, "m", "Metres");
			Add(DataUnitsEnum.mm, Kind.Length, 0.001, "mm", "Millimetres");
			Add(DataUnitsEnum.inches, Kind.Length, 0.0254, "in", "Inches");
			Add(DataUnitsEnum.mmph, Kind.RainRate, 1, "mm/h", "Millimetres per hour");
			Add(DataUnitsEnum.mmperday, Kind.RainRate, 1.0 / 24, "mm/d", "Millimetres per day");
			Add(DataUnitsEnum.kPa, Kind.Pressure, 1, "kPa", "Kilopascals");
			Add(DataUnitsEnum.Millibar, Kind.Pressure, 0.1, "mbar", "Millibar");
			Add(DataUnitsEnum.DegreesCelsius, Kind.Temperature, 1, "°C", "Degrees Celsius");
			Add(DataUnitsEnum.DegreesFahrenheit, Kind.Temperature, 1, "°F", "Degrees Fahrenheit");
			Add(DataUnitsEnum.m_s, Kind.Velocity, 1, "m/s", "Metres per second");
			Add(DataUnitsEnum.mm_s, Kind.Velocity, 0.001, "mm/s", "Millimetres per second");
			Add(DataUnitsEnum.ft_s, Kind.Velocity, 0.3048, "ft/s", "Feet per second");
			Add(DataUnitsEnum.in_s, Kind.Velocity, 0.0254, "in/s", "Inches per second");
			Add(DataUnitsEnum.WattSeconds, Kind.Energy, 1, "Ws", "Watt seconds");
			Add(DataUnitsEnum.KilowattHours, Kind.Energy, 3600000, "kWh", "Kilowatt hours");
			Add(DataUnitsEnum.Volts, Kind.None, 1, "V", "Volts");
			Add(DataUnitsEnum.Volts_Neg, Kind.None, 1, "-V", "Negative volts");
			Add(DataUnitsEnum.mVDC, Kind.None, 1, "mV", "Millivolts DC");
			Add(DataUnitsEnum.mADC, Kind.None, 1, "mA", "Milliamps DC");
			Add(DataUnitsEnum.Watts, Kind.None, 1, "W", "Watts");
			Add(DataUnitsEnum.None, Kind.None, 1, "", "None");
		}

		private static void Add(DataUnitsEnum value, Kind kind, double factor, string shortText, string longText)
		{
			Unit unit = new Unit();
			unit.Kind = kind;
			unit.Factor = factor;
			unit.Short = shortText;
			unit.Long = longText;
			m_Units[value] = unit;
		}

		/// <summary>The unit's entry; units without one are described from their name.</summary>
		private static Unit Find(DataUnitsEnum value)
		{
			Unit unit;
			if (!m_Units.TryGetValue(value, out unit))
			{
				unit = new Unit();
				unit.Kind = Kind.None;
				unit.Factor = 1;
				unit.Short = EnumText.Name(value);
				unit.Long = EnumText.Describe(value);
			}
			return unit;
		}

		public DataUnitsType(DataUnitsEnum value)
		{
			m_Value = value;
		}

		public DataUnitsEnum DataUnitsEnum { get { return m_Value; } }

		/// <summary>Two DataUnitsType of the same units are equal, so a list finds the units read from a device.</summary>
		public override bool Equals(object obj)
		{
			return obj is DataUnitsType && ((DataUnitsType)obj).m_Value == m_Value;
		}

		public override int GetHashCode()
		{
			return m_Value.GetHashCode();
		}
		public string ShortDescription { get { return Find(m_Value).Short; } }
		public string Description { get { return Find(m_Value).Long; } }

		public override string ToString()
		{
			return ShortDescription;
		}

		/// <summary>The short or the long text, or with a_blnBoth the long text followed by the short one.</summary>
		public string ToString(bool a_blnShort, bool a_blnBoth)
		{
			if (a_blnBoth)
				return string.Format("{0} ({1})", Description, ShortDescription);
			return a_blnShort ? ShortDescription : Description;
		}

		public static string GetDescription(DataUnitsEnum value, bool a_blnShort)
		{
			return new DataUnitsType(value).ToString(a_blnShort, false);
		}

		/// <summary>True when both units are of one kind, or are metres and a pressure, and so can be converted.</summary>
		public static bool CanConvert(DataUnitsEnum from, DataUnitsEnum to)
		{
			return from == to || IsHead(from, to) || (Find(from).Kind != Kind.None && Find(from).Kind == Find(to).Kind);
		}

		/// <summary>True for metres (of water head) and a pressure unit, either way round.</summary>
		private static bool IsHead(DataUnitsEnum from, DataUnitsEnum to)
		{
			return (from == DataUnitsEnum.metres && Find(to).Kind == Kind.Pressure) || (to == DataUnitsEnum.metres && Find(from).Kind == Kind.Pressure);
		}

		/// <summary>
		/// The value in units 'to'. NO_VALUE readings and values between units of different kinds
		/// are returned unchanged.
		/// </summary>
		public static double ConvertUnits(double value, DataUnitsEnum from, DataUnitsEnum to)
		{
			if (LoggingFunction.IsNoValueReading(value) || !CanConvert(from, to) || from == to)
				return value;
			if (Find(from).Kind == Kind.Temperature)
				return from == DataUnitsEnum.DegreesCelsius ? value * 9 / 5 + 32 : (value - 32) * 5 / 9;
			if (IsHead(from, to))
				return from == DataUnitsEnum.metres ? value * KPA_PER_METRE_OF_HEAD / Find(to).Factor : value * Find(from).Factor / KPA_PER_METRE_OF_HEAD;
			return value * Find(from).Factor / Find(to).Factor;
		}

		public static double ConvertUnits(int value, DataUnitsEnum from, DataUnitsEnum to)
		{
			return ConvertUnits((double)value, from, to);
		}

		public static decimal ConvertUnits(decimal value, DataUnitsEnum from, DataUnitsEnum to)
		{
			return (decimal)ConvertUnits((double)value, from, to);
		}

		/// <summary>Converts when the units are of one kind; false leaves the result 0.</summary>
		public static bool TryConvertUnits(decimal value, DataUnitsEnum from, DataUnitsEnum to, out decimal result)
		{
			result = CanConvert(from, to) ? ConvertUnits(value, from, to) : 0;
			return CanConvert(from, to);
		}

		/// <summary>The units a logging function type is shown in unless asked otherwise.</summary>
		public static DataUnitsEnum GetDefaultUnits(LoggingFunctionEnum type)
		{
			switch (type)
			{
				case LoggingFunctionEnum.Flow:
				case LoggingFunctionEnum.FlowRate:
				case LoggingFunctionEnum.HighResFlow:
				case LoggingFunctionEnum.DerivedFlow:
				case LoggingFunctionEnum.DerivedReservoirFlow:
					return DataUnitsEnum.lPerSecond;
				case LoggingFunctionEnum.Pressure:
				case LoggingFunctionEnum.Level:
				case LoggingFunctionEnum.Depth:
				case LoggingFunctionEnum.HeadLoss:
					return DataUnitsEnum.metres;
				case LoggingFunctionEnum.Rainfall:
					return DataUnitsEnum.mm;
				case LoggingFunctionEnum.Rainfall_Hmm:
					return DataUnitsEnum.mmph;
				case LoggingFunctionEnum.Cumulative:
				case LoggingFunctionEnum.VOLUME:
					return DataUnitsEnum.m3;
				case LoggingFunctionEnum.TEMPERATURE:
					return DataUnitsEnum.DegreesCelsius;
				case LoggingFunctionEnum.Volts_Pos:
				case LoggingFunctionEnum.ANALOGUE:
					return DataUnitsEnum.Volts;
				case LoggingFunctionEnum.Volts_Neg:
					return DataUnitsEnum.Volts_Neg;
				case LoggingFunctionEnum.Power:
					return DataUnitsEnum.Watts;
				case LoggingFunctionEnum.EnergyReverseFlow:
					return DataUnitsEnum.KilowattHours;
				case LoggingFunctionEnum.DigitalInput:
				case LoggingFunctionEnum.pulse:
					return DataUnitsEnum.Pulses;
			}
			return DataUnitsEnum.None;
		}

		/// <summary>The preferred units when they suit the type, else the type's default units.</summary>
		public static DataUnitsEnum GetDefaultUnits(LoggingFunctionEnum type, DataUnitsEnum preferred)
		{
			DataUnitsEnum defaultUnits = GetDefaultUnits(type);
			return defaultUnits == DataUnitsEnum.None || CanConvert(preferred, defaultUnits) ? preferred : defaultUnits;
		}

		/// <summary>The units the function's readings are shown in: its own units if they suit its type.</summary>
		public static DataUnitsEnum GetDefaultUnits(LoggingFunction function)
		{
			return GetDefaultUnits(function.Type, function.DataUnits);
		}

		/// <summary>Every unit the given units convert to.</summary>
		public static DataUnitsType[] GetConvertableUnits(LoggingFunctionEnum type, DataUnitsEnum units)
		{
			List<DataUnitsType> list = new List<DataUnitsType>();
			foreach (DataUnitsEnum candidate in m_Units.Keys)
			{
				if (candidate == units || (Find(units).Kind != Kind.None && CanConvert(units, candidate)))
					list.Add(new DataUnitsType(candidate));
			}
			return list.ToArray();
		}

		public DataUnitsType[] GetConvertableUnits(LoggingFunctionEnum type)
		{
			return GetConvertableUnits(type, m_Value);
		}

		public DataUnitsType[] GetConvertableUnits()
		{
			return GetConvertableUnits(LoggingFunctionEnum.None, m_Value);
		}

		public static DataUnitsType[] UnitsFromDataType(LoggingFunctionEnum type)
		{
			return GetConvertableUnits(type, GetDefaultUnits(type));
		}

		/// <summary>The PrimeLog base units of a measurement type: its default units.</summary>
		public static DataUnitsEnum GetPrimeLogBaseUnits(LoggingFunctionEnum type)
		{
			return GetDefaultUnits(type);
		}

		/// <summary>The unit at a PrimeLog units index: its place among the type's convertible units.</summary>
		public static DataUnitsType FindPrimeLogDataUnit(LoggingFunctionEnum type, int index)
		{
			DataUnitsType[] units = UnitsFromDataType(type);
			return index >= 0 && index < units.Length ? units[index] : new DataUnitsType(GetDefaultUnits(type));
		}

		/// <summary>The PrimeLog units index of this unit for the type; FindPrimeLogDataUnit reads it back.</summary>
		public int GetPrimeLogdataUnitIndex(LoggingFunctionEnum type)
		{
			DataUnitsType[] units = UnitsFromDataType(type);
			for (int i = 0; i < units.Length; i++)
			{
				if (units[i].DataUnitsEnum == m_Value)
					return i;
			}
			return 0;
		}

		/// <summary>The unit named or described by the text; None if none matches.</summary>
		public static DataUnitsEnum Parse(string text)
		{
			DataUnitsEnum value;
			if (!EnumText.TryParse(text, out value))
			{
				foreach (KeyValuePair<DataUnitsEnum, Unit> unit in m_Units)
				{
					if (unit.Value.Short == text || unit.Value.Long == text)
						return unit.Key;
				}
			}
			return value;
		}

		public static implicit operator DataUnitsEnum(DataUnitsType type)
		{
			return type == null ? DataUnitsEnum.None : type.m_Value;
		}

		public static implicit operator DataUnitsType(DataUnitsEnum value)
		{
			return new DataUnitsType(value);
		}
	}
}
