using System;
using System.Collections.Generic;
using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.HW.Utilities
{
	/// <summary>Finds the units a XiLog channel logs in: by name, by number, or those of a logging function.</summary>
	public static class DataUnits
	{
		/// <summary>The unit whose short or full name is the text (any case); null for none.</summary>
		public static DataUnit LookUp(string text)
		{
			text = (text ?? "").Trim();
			foreach (DataUnitsEnum unit in Enum.GetValues(typeof(DataUnitsEnum)))
			{
				DataUnitsType type = new DataUnitsType(unit);
				if (text.Length > 0 && (string.Equals(type.ShortDescription, text, StringComparison.OrdinalIgnoreCase) || string.Equals(type.Description, text, StringComparison.OrdinalIgnoreCase)))
					return new DataUnit(unit);
			}
			return null;
		}

		public static DataUnit LookUp(int index)
		{
			return new DataUnit((DataUnitsEnum)index);
		}

		/// <summary>The units a channel logging the function can use, its default first.</summary>
		public static DataUnit[] ForFunction(LoggingFunctionEnum function)
		{
			List<DataUnit> units = new List<DataUnit>();
			DataUnitsEnum preferred = DataUnitsType.GetDefaultUnits(function);
			units.Add(new DataUnit(preferred));
			foreach (DataUnitsType type in DataUnitsType.UnitsFromDataType(function))
			{
				if (type.DataUnitsEnum != preferred)
					units.Add(new DataUnit(type.DataUnitsEnum));
			}
			return units.ToArray();
		}
	}
}
