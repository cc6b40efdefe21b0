/*
 * Turns a set of logging functions into display objects for the UI, sorted by their localised
 * text. For each function an EnumUIObject is made. When units are requested, its Tag receives a
 * sorted list of the units that its default unit can be converted to. IsDesignTime reports whether
 * the current process is the one named devenv.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Valmebex.Logger.DeltaSeries.UI;
using Valmebex.UILibrary;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.UI
{
	/// <summary>
	/// Extension to the Data Logger application.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// Resource-name prefixes passed to EnumUIObject, together with the enum value and
		/// EnumLocalisation.ResourceManager, to look up display text.
		/// </summary>
		private static string DATATYPE_ENUM_PREFIX = "String_Enum_LoggingFunctionEnum_";
		private static string DATAUNITS_ENUM_PREFIX = "String_Enum_DataUnitsEnum_";

        /// <summary>
        /// Determines whether the code is running inside the Visual Studio designer.
        /// </summary>
        /// <returns></returns>
        public static bool IsDesignTime()
        {
            string CurrentProcessName = Process.GetCurrentProcess().ProcessName;
            // The comparison is exact and case-sensitive, so any other process name gives false.
            if (CurrentProcessName == "devenv")
                return true;
            else
                return false;
        }
	    /// <summary>
		/// Gets the ui data units.
		/// </summary>
		/// <param name="dataTypes">The data types.</param>
		/// <returns></returns>
		public static List<EnumUIObject> GetUIDataUnits(this IEnumerable<LoggingFunctionEnum> dataTypes, bool returnUnits)
		{
			// Caches one EnumUIObject per unit for the whole call, so a unit shared by several
			// functions is the same object in each function's Tag list.
			Dictionary<DataUnitsEnum, EnumUIObject> UnitDictionary = new Dictionary<DataUnitsEnum, EnumUIObject>();
			List<EnumUIObject> DataTypes = new List<EnumUIObject>();
			
            foreach(LoggingFunctionEnum mode in dataTypes)
			{
				EnumUIObject DataType = new EnumUIObject(mode, EnumLocalisation.ResourceManager, DATATYPE_ENUM_PREFIX);
				if (returnUnits)
				{
                    LoggingFunctionType loggingFunction = new LoggingFunctionType(mode);
                    // The convertible units come from the function's default unit, so two
                    // functions with the same default unit get lists with the same entries.
                    DataUnitsType defaultUnits = new DataUnitsType(loggingFunction.GetDefaultUnits());
					DataUnitsType[] convertableUnits = defaultUnits.GetConvertableUnits();
					List<EnumUIObject> Units = new List<EnumUIObject>();
					foreach (DataUnitsType DataUnit in convertableUnits)
					{
						DataUnitsEnum Key = (DataUnitsEnum)DataUnit;
						if (UnitDictionary.ContainsKey(Key))
						{
							Units.Add(UnitDictionary[Key]);
						}
						else
						{
							EnumUIObject UnitType = new EnumUIObject(Key, EnumLocalisation.ResourceManager, DATAUNITS_ENUM_PREFIX);
							Units.Add(UnitType);
							UnitDictionary.Add(Key, UnitType);
						}
					}
					// String.CompareTo compares DisplayString in a culture-sensitive way, so the
					// order follows the current culture's rules for the localised text.
					Units.Sort(new Comparison<EnumUIObject>(CompareEnumUIObjectsByString));
					DataType.Tag = Units;
				}
				DataTypes.Add(DataType);
			}
			DataTypes.Sort(new Comparison<EnumUIObject>(CompareEnumUIObjectsByString));
			return DataTypes;
		}

		private static int CompareEnumUIObjectsByString(EnumUIObject a, EnumUIObject b)
		{
			return a.DisplayString.CompareTo(b.DisplayString);
		}

	}
}
