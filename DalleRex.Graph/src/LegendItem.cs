namespace DalleRex.Graph
{
	using System;
	using System.Drawing;

	using DalleRex.CommonData;
	using Valmebex.Utilities;
	
	/// <summary>
	/// A legend entry for a single graph trace.
	/// </summary>
	public class LegendItem
	{
		#region Private Static Data Members

		/// <summary>
		/// Resource strings are looked up in the assembly that holds LoggingFunction and are shared
		/// by every legend item.
		/// </summary>
		private static ResourceManagerEx objCommonDataResourceManager = new ResourceManagerEx("DalleRex.CommonData.Language", System.Reflection.Assembly.GetAssembly(typeof(DalleRex.CommonData.LoggingFunction)));

		#endregion

		#region Private Data Members

		private GraphTrace m_Trace;

		#endregion

		#region Public Properties
        /// <summary>
        /// The name of the trace.
        /// </summary>
        public string Name
        {
            get
            {
                return m_Trace.TraceDescription;
            }
        }

        /// <summary>
        /// The units for the trace.
        /// </summary>
        public string Units
        {
            get
            {
                return m_Trace.DataUnitType.ShortDescription;
            }
        }

        /// <summary>
        /// The trace data min.
        /// </summary>
        public string Min
        {
            get
            {
                // The column numbers 2 to 5 passed by these properties must match the cases in
                // GetLegendColumnText.
                return GetLegendColumnText(2, m_Trace, false);
            }
        }

        /// <summary>
        /// The trace data max.
        /// </summary>
        public string Max
        {
            get
            {
                return GetLegendColumnText(3, m_Trace, false);
            }
        }

        /// <summary>
        /// The trace data average.
        /// </summary>
        public string Average
        {
            get
            {
                return GetLegendColumnText(4, m_Trace, false);
            }
        }

        /// <summary>
        /// The trace data total.
        /// </summary>
        public string Total
        {
            get
            {
                return GetLegendColumnText(5, m_Trace, false);
            }
        }

        /// <summary>
        /// The trace object.
        /// </summary>
        public GraphTrace Trace
        {
			get
			{
				return m_Trace;
			}
		}
		#endregion

		#region Constructors and Finalizers

        /// <summary>
        /// Construct the LegendItem.
        /// </summary>
        /// <param name="a_gtTrace">The trace to use in the legend.</param>
        public LegendItem(GraphTrace a_gtTrace)
        {
            m_Trace = a_gtTrace;
        }

		#endregion

		#region Public Methods

        /// <summary>
        /// Get the current trace color.
        /// </summary>
        /// <returns>Returns the current trace color.</returns>
        public Color GetTraceColor()
        {
            return this.m_Trace.TracePen.Color;
        }

        /// <summary>
        /// Get the legend column text by column item.
        /// </summary>
        /// <param name="iColumn">The column number.</param>
        /// <param name="objTrace">The trace object.</param>
        /// <returns>Return the text for the column item desired.</returns>
        public static string GetLegendColumnText(int iColumn, GraphTrace objTrace)
        {
            // This overload always prefixes the value with its caption.
            return LegendItem.GetLegendColumnText(iColumn, objTrace, true);
        }

        /// <summary>
        /// Get the legend column text by column item.
        /// </summary>
        /// <param name="iColumn">The column number.</param>
        /// <param name="objTrace">The trace object.</param>
        /// <param name="a_blnShowColumnText">Is the column text to be shown with the value.</param>
        /// <returns>Return the text for the column item desired.</returns>
        public static string GetLegendColumnText(int iColumn, GraphTrace objTrace, bool a_blnShowColumnText)
        {
            // With 2 decimals the built format is "0.00", e.g. 3.14159 shows as "3.14".
            int intDecimals = 2;
            string m_strFormatSpecifier = "0";
            if (intDecimals > 0)
            {
                m_strFormatSpecifier += ".";
            }
            for (int i = 0; i < intDecimals; i++)
            {
                m_strFormatSpecifier += "0";
            }

            // This text stands in for any value equal to LoggingFunction.NO_VALUE.
            string startupWarningsValue = objCommonDataResourceManager.GetString("srNoValue");
            string strText = "";
            bool blnHasEnergyValue;
            double dblTotalDataUnits, dblTotalValueInSeconds, dblTotalEnergyValue;


            switch (iColumn)
            {
                case 0:
                    // With captions on, column 0 is empty; the name appears in column 1 as "Name:
                    // (units)".
                    if (a_blnShowColumnText)
                    {
                        strText = "";
                    }
                    else
                    {
                        strText = objTrace.TraceDescription;
                    }
                    break;
                case 1:
                    // Legend "Units"
                    if (a_blnShowColumnText)
                    {
                        strText = String.Format("{0}: ({1})", objTrace.TraceDescription, objTrace.DataUnitType.ToString(true, false));
                    }
                    else
                    {
                        strText = objTrace.DataUnitType.ToString(true, false);
                    }
                    break;
                case 2:
                    // Legend "Selected Range Min" text
                    if (a_blnShowColumnText)
                    {
                        strText = String.Format("{0}: {1}", objCommonDataResourceManager.GetString("srMinimumAbr"),
                            (objTrace.SelectedRangeMin != LoggingFunction.NO_VALUE ? objTrace.SelectedRangeMin.ToString(m_strFormatSpecifier) : startupWarningsValue));
                    }
                    else
                    {
                        strText = (objTrace.SelectedRangeMin != LoggingFunction.NO_VALUE ? objTrace.SelectedRangeMin.ToString(m_strFormatSpecifier) : startupWarningsValue);
                    }
                    break;
                case 3:
                    // Legend "Selected Range Max" text
                    if (a_blnShowColumnText)
                    {
                        strText = String.Format("{0}: {1}", objCommonDataResourceManager.GetString("srMaximumAbr"),
                            (objTrace.SelectedRangeMax != LoggingFunction.NO_VALUE ? objTrace.LoggingFunction.Type == LoggingFunctionEnum.Compound ? objTrace.SelectedRangeMax.ToString(m_strFormatSpecifier) : objTrace.SelectedRangeMax.ToString(m_strFormatSpecifier) : startupWarningsValue));
                    }
                    else
                    {
                        strText = (objTrace.SelectedRangeMax != LoggingFunction.NO_VALUE ? objTrace.LoggingFunction.Type == LoggingFunctionEnum.Compound ? objTrace.SelectedRangeMax.ToString(m_strFormatSpecifier) : objTrace.SelectedRangeMax.ToString(m_strFormatSpecifier) : startupWarningsValue);
                    }
                    break;
                case 4:
                    // Legend "Selected Range Average" text
                    if (objTrace.LoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.RawData)
                    {
                        // Raw data traces never show an average.
                        strText = "";
                        break;
                    }


                    if (a_blnShowColumnText)
                    {
                        strText = String.Format("{0}: {1}", objCommonDataResourceManager.GetString("srAverage"),
                            (objTrace.SelectedRangeAverage != LoggingFunction.NO_VALUE ? objTrace.SelectedRangeAverage.ToString(m_strFormatSpecifier) : startupWarningsValue));
                    }
                    else
                    {
                        strText = (objTrace.SelectedRangeAverage != LoggingFunction.NO_VALUE ? objTrace.SelectedRangeAverage.ToString(m_strFormatSpecifier) : startupWarningsValue);
                    }
                    break;
                case 5:
                    // Legend "Selected Range Total" text
                    // Only show the total if it is a compound graph
                    if ((LoggingFunctionEnum)objTrace.LoggingFunction.Type == LoggingFunctionEnum.Compound)
                    {
                        if ((ReadingsTypeEnum)objTrace.LoggingFunction.ReadingsType == ReadingsTypeEnum.Average ||
                            (ReadingsTypeEnum)objTrace.LoggingFunction.ReadingsType == ReadingsTypeEnum.Sum)
                        {
                            // True when the average has a value, and only then is the energy
                            // computed.
                            blnHasEnergyValue = !LoggingFunction.IsNoValueReading(objTrace.SelectedRangeAverage);
                            dblTotalDataUnits = DataUnitsType.ConvertUnits(objTrace.SelectedRangeTotal, (DataUnitsEnum)objTrace.DataUnitType, (DataUnitsEnum)DataUnitsEnum.Watts);
                            // The total in watts times the interval in seconds gives watt-seconds,
                            // e.g. 500 W over a 60 s interval gives 30000 Ws, which converts to
                            // about 0.0083 kWh.
                            dblTotalValueInSeconds = dblTotalDataUnits * objTrace.LoggingFunction.DataInterval.TotalSeconds;
                            // Convert to kilowatt/hours from watt/seconds
                            dblTotalEnergyValue = (blnHasEnergyValue)
                                ? DataUnitsType.ConvertUnits(dblTotalValueInSeconds, DataUnitsEnum.WattSeconds, DataUnitsEnum.KilowattHours)
                                : LoggingFunction.NO_VALUE;
							
                            // Create the total energy label
                            if (a_blnShowColumnText)
                            {
                                strText = String.Format("{0}: ", objCommonDataResourceManager.GetString("srTotal"));
                            }
                            // When the average had no value, the energy is NO_VALUE and only the
                            // no-value text follows the caption.
                            if (!LoggingFunction.IsNoValueReading(dblTotalEnergyValue))
                            {
                                strText += String.Format("{0} ({1})", dblTotalEnergyValue.ToString(m_strFormatSpecifier), new DataUnitsType(DataUnitsEnum.KilowattHours).ToString());
                            }
                            else
                            {
                                strText += objCommonDataResourceManager.GetString("srNoValue");
                            }
                        }
                    }
                    break;
            }//End of switch
            // Column numbers outside 0 to 5 return an empty string.
            return strText;
        }
        #endregion
	}
}
