/*
 * Builds derived output series from logged input readings, driven by the static setup dataset.
 * Calculate loads the window, interval and output type from the output row, fetches each setup
 * row's input through GetLoggedData and calibrates it: depth-to-volume conversion from the plant
 * reservoir tables, interval change, gain, offset and unit conversion. It then sums the series
 * into one flow, writes a head-loss CSV, or passes each series through output gain and offset
 * before handing it to SaveLoggedData. The dataset fields are static and shared, while the
 * interval, window and type fields are instance state. SetPrimeCalcParameters fills them at the
 * start of Calculate and resets them in its finally block, and the private helpers depend on those
 * values being set.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Collections;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.CommonLib;

using DalleRex.PrimePlant;

namespace DalleRex.PrimeCalc
{
    /// <summary>
    /// Calculation module for PrimeCalc
    /// </summary>
    public class PrimeCalcModule
    {
        #region Declarations

        #region Variables

        /// <summary>
        /// Called with a setup row's Site and Data strings to fetch the input series. A null result
        /// makes CalibrateInputData return null, which Calculate records as a failed calibration.
        /// HeadLossAnalysis uses the result without a null check, so a null there ends in its catch
        /// and no file is written.
        /// </summary>
        private delegateGetLoggedData GetLoggedData;
        /// <summary>
        /// SaveOutput passes each finished output series to this delegate. Any exception it raises
        /// is rethrown to Calculate, which shows it and saves none of the remaining series.
        /// </summary>
        private delegateSaveLoggedData SaveLoggedData;

        /// <summary>
        /// Filter for the head-loss save dialog: the text shown to the user, then '|', then the
        /// file pattern.
        /// </summary>
        private string CSVFILE = "CSV (comma delimeted)(*.csv)|*.csv";

        //PrimeCalc parameters
        private TimeSpan m_tsInterval = TimeSpan.MinValue;
        /// <summary>
        /// SetPrimeCalcParameters fills the window from the output row with key 0 and restores
        /// MinValue / MaxValue on reset. Within Calculate, only the head-loss branch passes these
        /// fields on.
        /// </summary>
        private DateTime m_objPrimeCalcDataStart = DateTime.MinValue;
        private DateTime m_objPrimeCalcDataEnd = DateTime.MaxValue;
        /// <summary>
        /// String forms of the output row's ReadingsType and Type. Calculate compares m_strType
        /// with LoggingFunctionType.ToString() values to choose its branch, and AddFlowData and
        /// SaveOutput parse both strings back into types. Both are empty outside Calculate.
        /// </summary>
        private string m_strReadingsType = "";
        private string m_strType = "";

        //Database
        private static PrimeCalcDataSet m_objPrimeCalcDataSet = new PrimeCalcDataSet();

        /// <summary>
        /// Stays null until assigned through the property. ConvertDepth and SetPlantAndTankIds read
        /// its Plant, ReservoirTank and ReservoirLevel tables. If it is unset when a depth input is
        /// converted, the lookup throws and ConvertDepth's catch shows the reservoir error message.
        /// </summary>
        private static PrimePlantDataSet m_objPrimePlantDataSet = null;

        /// <summary>
        /// Read by SaveOutput. When true, the saved series is named by the output type alone. When
        /// false, the name is prefixed with the srDerived resource string.
        /// </summary>
        private static bool m_blnOverwrite = false;
        /// <summary>
        /// When true, Calculate saves the setup dataset after the output series have been handled.
        /// </summary>
        private static bool m_blnSaveSetup = false;

        #endregion

        #region Properties

        /// <summary>
        /// Gets / sets whether the previously saved message will be overwritten
        /// (versus adding a new logging function)
        /// </summary>
        public static bool Overwrite
        {
            get
            {
                return PrimeCalcModule.m_blnOverwrite;
            }
            set
            {
                PrimeCalcModule.m_blnOverwrite = value;
            }
        }

        /// <summary>
        /// Save setup to database
        /// </summary>
        public static bool SaveSetup
        {
            get
            {
                return PrimeCalcModule.m_blnSaveSetup;
            }
            set
            {
                PrimeCalcModule.m_blnSaveSetup = value;
            }
        }

        /// <summary>
        /// Gets / sets the PrimeCalc database
        /// Note: In order to be able to pass PrimeCalcModule data (setup) into other modules (e.g. PrimeLogger) this
        /// data is set as a static, not as INSTANCE class object.
        /// </summary>
        public static PrimeCalcDataSet PrimeCalcDataSet
        {
            get
            {
                // The value is shared by every instance and by any other module using this
                // property. Calculate reads its OutputRow, OutputDataTable and SetupDataTable, so
                // they must be populated before it runs.
                return PrimeCalcModule.m_objPrimeCalcDataSet;
            }
            set
            {
                PrimeCalcModule.m_objPrimeCalcDataSet = value;
            }
        }

        /// <summary> 
        /// Note: In order to be able to pass PrimeCalcModule data (setup) into other modules (e.g. PrimeLogger) this data is set as a static, not as INSTANCE class object.
        /// </summary>
        public static PrimePlantDataSet PrimePlantDataSet
        {
            get
            {
                // Returns null until a caller assigns the plant data. Depth conversion needs it.
                return PrimeCalcModule.m_objPrimePlantDataSet;
            }
            set
            {
                PrimeCalcModule.m_objPrimePlantDataSet = value;
            }
        }
        #endregion

        // Create a resource manager to retrieve messages from the Language.resx file.  Note that Language.resx file was changed to PrimeCalc.Language.resx
        private static ResourceManager resourceManager = new ResourceManager("PrimeCalc.Language", Assembly.GetExecutingAssembly());

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a new instance of PrimeCalcModule
        /// </summary>
        /// <param name="getLoggedData">GetLoggedData delegate</param>
        /// <param name="saveLoggedData">SaveLoggedData delegate</param>
        public PrimeCalcModule(delegateGetLoggedData getLoggedData, delegateSaveLoggedData saveLoggedData)
        {
            // Both delegates are stored as given. A null delegate only fails when it is first
            // invoked, inside Calculate's try block.
            this.GetLoggedData = getLoggedData;
            this.SaveLoggedData = saveLoggedData;
        }

        /// <summary>
        /// Performs the PrimeCalc calculation
        /// </summary>
        public void Calculate()
        {
            // Stays true only while every setup row produces calibrated data. A single null result
            // from CalibrateInputData clears it, and that series is then missing from the list.
            bool blnCalibrate = true;

            try
            {
                // Commits any pending edits to the output rows before the calculation reads them,
                // so from here on they count as unchanged rows.
                PrimeCalcDataSet.OutputDataTable.AcceptChanges();

                // Must run before calibration: ConvertDepth, ApplyOutputOffset and AddFlowData
                // step by m_tsInterval, and m_tsInterval is TimeSpan.MinValue until this call.
                SetPrimeCalcParameters(false);

                //Calibrate Data
                ArrayList arlCalibratedData = new ArrayList();
                // Setup rows are fetched and calibrated in table order. Rows that fail are
                // skipped, so the list can be shorter than the setup table.
                foreach (DataRow objRow in PrimeCalcDataSet.SetupDataTable.Rows)
                {
                    LoggingFunction objCalibratedData = null;
                    if ((objCalibratedData = CalibrateInputData(GetLoggedData(objRow["Site"].ToString(), objRow["Data"].ToString()), objRow)) != null)
                    {
                        arlCalibratedData.Add(objCalibratedData);
                    }
                    else
                    {
                        blnCalibrate = false;
                    }
                }

                // Continues when an output type is set or when any row failed to calibrate. With
                // an empty type and every row calibrated, nothing is saved and no message appears.
                if (m_strType != "" || !blnCalibrate)
                {
                    LoggingFunction objLoggingFunction = null;
                    // For derived flow, output gain is applied to each calibrated series first.
                    // Series for which the gain step returns null are left out of the sum.
                    if (m_strType == new LoggingFunctionType(LoggingFunctionEnum.DerivedFlow).ToString())
                    {
                        ArrayList arlFlowsList = new ArrayList();
                        foreach (object oLogger in arlCalibratedData)
                        {
                            LoggingFunction objFlow = null;
                            if ((objFlow = ApplyOutputGain(oLogger as LoggingFunction)) != null)
                            {
                                arlFlowsList.Add(objFlow);
                            }
                        }
                        // The sum covers only the time window common to all series. The offset is
                        // then added once to the total, not once per series: two series reading 3
                        // and 4 with offset 1 give 8.
                        objLoggingFunction = AddFlowData(arlFlowsList);
                        objLoggingFunction = ApplyOutputOffset(objLoggingFunction);
                        SaveOutput(objLoggingFunction);
                    }
                    else if (m_strType == new LoggingFunctionType(LoggingFunctionEnum.HeadLoss).ToString() && (bool)PrimeCalcDataSet.OutputRow["Select"])
                    {
                        HeadLossAnalysis(m_objPrimeCalcDataStart, m_objPrimeCalcDataEnd, m_tsInterval.TotalSeconds);
                    }
                    else
                    {
                        // Each calibrated series is saved separately. Gain is applied before
                        // offset, so reading 10 with gain 2 and offset 1 becomes 21.
                        foreach (object oLogger in arlCalibratedData)
                        {
                            objLoggingFunction = ApplyOutputGain(oLogger as LoggingFunction);
                            objLoggingFunction = ApplyOutputOffset(objLoggingFunction);

                            SaveOutput(objLoggingFunction);
                        }
                    }

                    // save setup to the database
                    if (SaveSetup)
                    {
                        // Runs only after every output series has been saved, so a failed save
                        // leaves the setup unsaved.
                        PrimeCalcDataSet.Save();
                    }

                    // Shown after any branch completes, including head loss, whose own errors and
                    // a cancelled dialog are absorbed inside HeadLossAnalysis.
                    ModelessMessageBox.Show(resourceManager.GetString("srSaved"), resourceManager.GetString("srCalculationSaved"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                // Reports the first exception from any step above, including failures rethrown by
                // SaveOutput. Series after the failing one are not saved.
                ModelessMessageBox.Show(ex.Message, resourceManager.GetString("srPrimeCalc"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on success and failure alike. It returns the interval to TimeSpan.MinValue
                // and clears the type strings.
                SetPrimeCalcParameters(true);
            }
        }

        #endregion

        #region Private Methods

        #region Pressure

        /// <summary>
        /// This method converts depth readings to volume / flow readings using the reservoir depth table.
        /// return converted data
        /// </summary>
        /// <param name="a_objLoggingFunction">LoggingFunction</param>
        /// <returns></returns>
        private LoggingFunction ConvertDepth(LoggingFunction a_objLoggingFunction)
        {
            LoggingFunction objReturn = null;
            try
            {
                double dblGainMltipler = 1;
                ArrayList arlReturnValueList = new ArrayList();
                ArrayList arlTankIdsList = new ArrayList();

                DateTime objDateTimeStart = a_objLoggingFunction.DataStart;
                DateTime objDateTimeEnd = a_objLoggingFunction.DataFinish;
                DateTime objDateTimeTemp = objDateTimeStart.Add(m_tsInterval);


                // The output type decides the conversion. DerivedFlow turns depth change per
                // interval into flow per second. DerivedReservoirFlow turns each depth into the
                // stored volume.
                LoggingFunctionType objLoggingFunctionType = new LoggingFunctionType(LoggingFunctionType.Parse(PrimeCalcDataSet.OutputRow["Type"].ToString()));
                if (objLoggingFunctionType.ToString() == new LoggingFunctionType(LoggingFunctionEnum.DerivedReservoirFlow).ToString() && PrimeCalcDataSet.OutputRow["DataUnits"].ToString() == new DataUnitsType(DataUnitsEnum.Litres).ToString())
                {
                    dblGainMltipler = 0.001;
                }

                // Collects the in-service tank IDs of the output site's plant. On failure the
                // error message has already been shown, and the null returned here is passed on by
                // CalibrateInputData.
                if (!SetPlantAndTankIds(ref arlTankIdsList))
                {
                    return null;
                }

                //reservoir flows have a slightly different start time to derived flows.
                //reservoir times are shifted by one measurement interval
                if (objLoggingFunctionType.LoggingFunctionEnum == LoggingFunctionEnum.DerivedFlow)
                {
                    // For example, with start 00:00 and a 15-minute interval, derived-flow slots
                    // begin at 00:15 and reservoir slots at 00:00.
                    objDateTimeTemp = objDateTimeStart.Add(m_tsInterval);
                }
                else
                {
                    objDateTimeTemp = objDateTimeStart;
                }

                // Pre-sizes the result with one zero slot per reading from that time up to the
                // last reading (DataFinish is the time of the last reading).
                while (objDateTimeTemp <= objDateTimeEnd)
                {
                    // Worked count: start 00:00, last reading 01:00, interval 15 minutes. Derived
                    // flow starts the walk at 00:15 and gets 4 slots; reservoir flow starts at
                    // 00:00 and gets 5.
                    objDateTimeTemp = objDateTimeTemp.AddSeconds(m_tsInterval.TotalSeconds);
                    arlReturnValueList.Add((double)0);
                }

                // Every tank adds into the same slots, so the result is the plant total across
                // tanks.
                for (int intTankCount = 0; intTankCount < arlTankIdsList.Count; intTankCount++)
                {
                    ArrayList arlLevelIds = new ArrayList();
                    ArrayList arlDepths = new ArrayList();
                    ArrayList arlAreas = new ArrayList();
                    int intLevelId = -1;

                    // Keeps only this tank's levels whose net area (surface area minus subtract
                    // area) is above zero. A level with zero or negative net area is dropped from
                    // the table altogether.
                    foreach (DataRow objReservoirLevelRow in m_objPrimePlantDataSet.ReservoirLevel.Rows)
                    {
                        double dblArea = 0;
                        if ((int)objReservoirLevelRow["TankID"] == (int)arlTankIdsList[intTankCount])
                        {
                            dblArea = (double)objReservoirLevelRow["SurfaceArea"];
                            dblArea -= (double)objReservoirLevelRow["SubtractArea"];
                            if (dblArea > 0)
                            {
                                intLevelId = (int)objReservoirLevelRow["LevelID"];
                                arlDepths.Add((double)objReservoirLevelRow["Depth"]);
                                arlLevelIds.Add(intLevelId);
                                arlAreas.Add(dblArea);

                            }
                        }
                    }

                    // GetIndexToArrayList and the band sums assume the depths are ascending, with
                    // each area still paired to its own depth.
                    SortDepths(arlDepths, arlAreas);
                    // For derived flow, objDateTimeTemp then tracks the time of the previous
                    // reading, one interval behind the reading being converted.
                    objDateTimeTemp = objDateTimeStart;
                    DateTime objDateTimeTemp2 = objDateTimeStart;
                    DateTime objDateTimeFirst;

                    if (objLoggingFunctionType.LoggingFunctionEnum == LoggingFunctionEnum.DerivedFlow)
                    {
                        objDateTimeTemp2 = objDateTimeStart.Add(m_tsInterval);
                    }

                    int intReturnValueListCount = 0;
                    double dblReading = 0;
                    // If no first reading is found from objDateTimeTemp2, this tank adds nothing,
                    // and its slots keep whatever the other tanks gave.
                    if ( a_objLoggingFunction.GetFirstReading(out dblReading, out objDateTimeFirst, objDateTimeTemp2) )
                    {
                        // The conversion below runs only while first is true. GetNextReading can
                        // change it through its ref parameter, and a reading taken while it is
                        // false goes into the slot unconverted.
                        bool first = true;
                        do
                        {
                            if (dblReading != LoggingFunction.NO_VALUE)
                            {
                                if (first)
                                {
                                    //Depth to volume per second for derived flows
                                    if (objLoggingFunctionType.LoggingFunctionEnum == LoggingFunctionEnum.DerivedFlow)
                                    {
                                        double dblReading2 = 0;

                                        // Uses the previous depth and the change since it.
                                        // Example: depths [1,3] with areas [10,20], previous depth
                                        // 2, current 2.5. The blended area at depth 2 is 15, so
                                        // the volume is 0.5*15 = 7.5, which over 900 seconds gives
                                        // about 0.0083 per second.
                                        if ((dblReading2 = a_objLoggingFunction.GetReading(ref objDateTimeTemp)) != LoggingFunction.NO_VALUE)
                                        {
                                            double dblDepth1 = dblReading2;
                                            double dblDepth2 = (dblReading - dblReading2) * dblGainMltipler;

                                            if ((dblReading = GetIntervalVolume(arlDepths, arlAreas, dblDepth1, dblDepth2)) != LoggingFunction.NO_VALUE)
                                            {
                                                dblReading /= m_tsInterval.TotalSeconds;
                                            }
                                        }
                                        else
                                        {
                                            dblReading = LoggingFunction.NO_VALUE;
                                        }

                                        // Moves the previous-reading time forward one interval, so
                                        // it stays one step behind the next reading.
                                        objDateTimeTemp = objDateTimeTemp.AddSeconds(m_tsInterval.TotalSeconds);
                                    }
                                    else if (objLoggingFunctionType.LoggingFunctionEnum == LoggingFunctionEnum.DerivedReservoirFlow)
                                    {
                                        // Gives the volume stored below the current depth, summed
                                        // over the depth table's bands, with no division by time.
                                        dblReading = GetTotalVolume(arlDepths, arlAreas, dblReading);
                                    }
                                }
                            }
                            // Volumes or flows from every in-service tank are summed slot by slot; a
                            // gap in any tank marks the slot NO_VALUE. If a tank gives more readings
                            // than there are slots, this throws into the catch.
                            arlReturnValueList[intReturnValueListCount] = LoggingFunction.IsNoValueReading(dblReading) || LoggingFunction.IsNoValueReading((double)arlReturnValueList[intReturnValueListCount]) ? LoggingFunction.NO_VALUE : (double)arlReturnValueList[intReturnValueListCount] + dblReading;
                            // The slot index advances for every reading, including gaps, so slot n
                            // always stays n intervals after the first slot.
                            intReturnValueListCount++;
                        } while (a_objLoggingFunction.GetNextReading(out dblReading, out objDateTimeTemp2, objDateTimeEnd, ref first));
                    }
                }

                //create new logging function
                objReturn = new LoggingFunction();
                // Name, readings type and site come from the input series, but the type becomes
                // the output type. The result therefore no longer counts as depth data in later
                // steps.
                objReturn.DataInterval = m_tsInterval;
                objReturn.Name = a_objLoggingFunction.Name;
                objReturn.ReadingsType = a_objLoggingFunction.ReadingsType;
                objReturn.SiteName = a_objLoggingFunction.SiteName;
                objReturn.Type = objLoggingFunctionType;
                if (objReturn.Type.LoggingFunctionEnum == LoggingFunctionEnum.DerivedFlow)
                {
                    objReturn.DataUnits = new DataUnitsType(DataUnitsEnum.LitresPerSecond);
                    // Derived flow values are stored in litres per second from one interval after
                    // the start. Reservoir flow values are stored in cubic metres per day from the
                    // start. Any other type gets no data block and no units.
                    objReturn.AddLoggedDataBlock(objDateTimeStart.Add(m_tsInterval), arlReturnValueList, objReturn.DataUnits.DataUnitsEnum);
                }
                else if (objReturn.Type.LoggingFunctionEnum == LoggingFunctionEnum.DerivedReservoirFlow)
                {
                    objReturn.DataUnits = new DataUnitsType(DataUnitsEnum.CubicMetresPerDay);
                    objReturn.AddLoggedDataBlock(objDateTimeStart, arlReturnValueList, objReturn.DataUnits.DataUnitsEnum);
                }
            }
            catch
            {
                // Any exception during conversion shows the reservoir error message. The method
                // then returns null, unless the failure came after the result object was created.
                PrimePlantErrorMessage();
            }

            return objReturn;
        }

        /// <summary>
        /// Sets the PlantId and TankId for a output setup row
        /// </summary>
        /// <returns>true if a tankId is retrieved, false if not</returns>
        private bool SetPlantAndTankIds(ref ArrayList a_arlTankList)
        {
            int intTankId = -1;
            int intPlantId = -1;
            bool blnSuccess = true;

            // If several plant rows match the output site, the last one found supplies the plant
            // ID.
            foreach (DataRow dataRow in m_objPrimePlantDataSet.Plant.Rows)
            {
                if (dataRow["Site"].ToString() == PrimeCalcDataSet.OutputRow["Site"].ToString())
                {
                    intPlantId = (int)dataRow["PlantID"];
                }
            }

            if (intPlantId != -1)
            {
                // Appends to the caller's list without clearing it. Only tanks of this plant
                // marked in service are added.
                foreach (DataRow dataRow in m_objPrimePlantDataSet.ReservoirTank.Rows)
                {
                    if ((int)dataRow["PlantID"] == intPlantId && (bool)dataRow["InService"])
                    {
                        intTankId = (int)dataRow["TankID"];
                        a_arlTankList.Add(intTankId);
                    }
                }
            }

            // Fails when no plant matches the site or the plant has no in-service tank. The
            // message is shown here, so the caller returns without showing another.
            if (intPlantId == -1 || intTankId == -1)
            {
                PrimePlantErrorMessage();
                blnSuccess = false;
            }

            return blnSuccess;
        }

        /// <summary>
        /// Sorts depth list along with corresponding area list
        /// </summary>
        /// <param name="a_arlDepthList">Depth list</param>
        /// <param name="a_arlAreaList">Area list</param>
        private void SortDepths(ArrayList a_arlDepthList, ArrayList a_arlAreaList)
        {
            int intCount = 0;
            // Typed arrays let Array.Sort reorder the areas by their depth keys. Entries with
            // equal depths come out in no guaranteed order. The area list must be at least as long
            // as the depth list.
            double[] dblDepthArray = new double[a_arlDepthList.Count];
            double[] dblAreaArray = new double[a_arlAreaList.Count];

            for (intCount = 0; intCount < a_arlDepthList.Count; intCount++)
            {
                dblDepthArray[intCount] = Convert.ToDouble(a_arlDepthList[intCount]);
                dblAreaArray[intCount] = Convert.ToDouble(a_arlAreaList[intCount]);
            }
            Array.Sort(dblDepthArray, dblAreaArray, 0, a_arlDepthList.Count);
            for (intCount = 0; intCount < a_arlDepthList.Count; intCount++)
            {
                a_arlDepthList[intCount] = dblDepthArray[intCount];
                a_arlAreaList[intCount] = dblAreaArray[intCount];
            }
        }

        /// <summary>
        /// Returns the total volume based on the depth table
        /// </summary>
        /// <param name="a_arlDepthList">Depth list of cooresponding table values</param>
        /// <param name="a_arlAreaList">Area list of cooresponding table values</param>
        /// <param name="a_dblDepth">Depth value for which to interrogate table</param>
        /// <returns>Total Volume value based on depth table</returns>
        private double GetTotalVolume(ArrayList a_arlDepthList, ArrayList a_arlAreaList, double a_dblDepth)
        {
            double dblReturn = 0;
            try
            {
                int intCount = a_arlDepthList.Count;
                // The index is the highest level strictly below the depth. Example: depths
                // [0,2,4], areas [10,20,30], depth 3 gives index 1.
                int intIndex = GetIndexToArrayList(intCount, a_dblDepth, a_arlDepthList);
                // Each full band below that index adds its height times the area at its lower
                // level. In the example this is (2-0)*10 = 20.
                for (int intCount2 = 0; intCount2 < intIndex; intCount2++)
                {
                    dblReturn += ((double)a_arlDepthList[intCount2 + 1] - (double)a_arlDepthList[intCount2]) * (double)a_arlAreaList[intCount2];
                }
                // The part-filled band is the height above that level times its area. In the
                // example above this adds (3-2)*20 = 20, for a total of 40.
                dblReturn += (a_dblDepth - (double)a_arlDepthList[intIndex]) * (double)a_arlAreaList[intIndex];
            }
            catch
            {
            }
            // Returns 0 when the depth is at or below the lowest level, or when the table is
            // empty: index -1 throws before anything is added and the catch keeps the 0.
            return dblReturn;
        }

        /// <summary>
        /// Returns the total volume based on the depth table
        /// </summary>
        /// <param name="a_arlDepthList">Depth list of cooresponding table values</param>
        /// <param name="a_arlAreaList">Area list of cooresponding table values</param>
        /// <param name="a_dblDepth">Depth value for start depth</param>
        /// <param name="a_dblDifference">Value for calculated depth</param>
        /// <returns>Total Volume value based on depth table</returns>
        private double GetIntervalVolume(ArrayList a_arlDepthList, ArrayList a_arlAreaList, double a_dblDepth, double a_dblDifference)
        {
            // Starting at NO_VALUE means a failed lookup returns NO_VALUE. ConvertDepth checks for
            // it before dividing by the interval.
            double dblReturn = LoggingFunction.NO_VALUE;
            try
            {
                int intCount = a_arlDepthList.Count;
                int intIndex = GetIndexToArrayList(intCount, a_dblDepth, a_arlDepthList);
                // At or above the top level the change in depth is scaled by that level's area.
                // Below it, it is scaled by the area CalculateAreaRatio gives between the levels
                // bounding the depth. An index of -1 throws here, and NO_VALUE is returned.
                if (intIndex == intCount - 1)
                {
                    // Example: depths [1,3], areas [10,20], depth 4 and a change of 0.5 give
                    // 0.5*20 = 10.
                    dblReturn = a_dblDifference * (double)a_arlAreaList[intIndex];
                }
                else
                {
                    dblReturn = a_dblDifference * CalculateAreaRatio(a_dblDepth, Convert.ToDouble(a_arlDepthList[intIndex]), Convert.ToDouble(a_arlDepthList[intIndex + 1]), (double)a_arlAreaList[intIndex], (double)a_arlAreaList[intIndex + 1]);
                }
            }
            catch
            {
            }
            return dblReturn;
        }

        /// <summary>
        /// Message box with information about PrimePlant reservoir data retrieval error
        /// </summary>
        private void PrimePlantErrorMessage()
        {
            // The title and both message parts come from the language resources, with the output
            // site's name placed between the message parts.
            string strTitle = resourceManager.GetString("srNoReservoirData");
            string strMessage = string.Format("{0} {1} {2}", resourceManager.GetString("srNoValidReservoirData"), PrimeCalcDataSet.OutputRow["Site"].ToString(), resourceManager.GetString("srInTheDataBase"));
            ModelessMessageBox.Show(null, strMessage, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }


        #endregion

        #region Calibration

        /// <summary>
        /// Calibrates input data or converts depth data to volume / flow data if required.
        /// </summary>
        /// <param name="a_objLoggedData">LoggingFunction</param>
        /// <param name="a_objRow">Row to retrieve datum and gain from</param>
        /// <returns>calibrated LoggingFunction</returns>
        private LoggingFunction CalibrateInputData(LoggingFunction a_objLoggedData, DataRow a_objRow)
        {
            LoggingFunction objReturn = null;

            // A null input returns null, which Calculate counts as a failed calibration.
            if (a_objLoggedData != null)
            {
                //Convert depth input data to volume / flow
                if (a_objLoggedData.Type.ToString() == new LoggingFunctionType(LoggingFunctionEnum.Depth).ToString())
                {
                    if (PrimeCalcDataSet.OutputRow["Type"].ToString() == new LoggingFunctionType(LoggingFunctionEnum.DerivedFlow).ToString()
                        || PrimeCalcDataSet.OutputRow["Type"].ToString() == new LoggingFunctionType(LoggingFunctionEnum.DerivedReservoirFlow).ToString())
                    {
                        a_objLoggedData = ConvertDepth(a_objLoggedData);
                        if (a_objLoggedData == null)
                        {
                            return a_objLoggedData;
                        }
                    }
                }

                // The read window comes from the output row with key 0. Later steps adjust it for
                // resampling and cumulative output.
                DateTime objStart = (DateTime)PrimeCalcDataSet.OutputDataTable.Rows.Find(0)["DataStart"];
                DateTime objEnd = (DateTime)PrimeCalcDataSet.OutputDataTable.Rows.Find(0)["DataFinish"];
                // ChangeInterval's result begins one new interval after the window start, so
                // reading starts there too. Example: start 00:00 with a 15-minute interval reads
                // from 00:15.
                if ((a_objLoggedData.DataInterval != (TimeSpan)PrimeCalcDataSet.OutputRow["DataInterval"]))
                {
                    objStart = objStart.AddSeconds(m_tsInterval.TotalSeconds);
                    a_objLoggedData = ChangeInterval(a_objLoggedData);
                    if (a_objLoggedData == null)
                    {
                        return a_objLoggedData;
                    }
                }

                // Cumulative output works in whole days. A start of 06:00 moves to the next
                // midnight and then one day further; an end of 18:00 moves back to midnight of its
                // own day. A start exactly at midnight skips the first move and only gains the
                // extra day.
                if (PrimeCalcDataSet.OutputRow["ReadingsType"].ToString() == new ReadingsType(ReadingsTypeEnum.CumulativeFlow).ToString())
                {
                    SnapToMidnight(ref objStart, 1);
                    SnapToMidnight(ref objEnd, 0);
                    objStart = objStart.AddDays(1);
                }

                ArrayList arlReturnData = new ArrayList();
                double dblGain = 1;
                double dblOffset = 0;

                try
                {
                    // Defaults are gain 1 and offset 0. A "-" Function negates the gain, so this
                    // input is subtracted. If a cast fails, the catch keeps whatever was read
                    // before the failure.
                    if (a_objRow["Gain"] != null && a_objRow["Gain"] != System.DBNull.Value)
                    {
                        dblGain = (double)a_objRow["Gain"];
                    }
                    if (a_objRow["Function"].ToString() == "-")
                    {
                        dblGain = -dblGain;
                    }
                    if (a_objRow["Offset"] != null && a_objRow["Offset"] != System.DBNull.Value)
                    {
                        dblOffset = (double)a_objRow["Offset"];
                    }
                }
                catch
                {
                    //do nothing
                }

                DateTime objDateTime;
                double dblReading = 0;
                double dblConvertedReading = 0;
                // Decided once per series: convert only when the input units differ from the plain
                // output units and can be converted to them.
                bool blnUnitsConvert = ConvertableUnits(a_objLoggedData);

                if (a_objLoggedData.GetFirstReading(out dblReading, out objDateTime, objStart))
                {
                    bool first = true;
                    do
                    {
                        dblConvertedReading = dblReading;

                        if (dblReading != LoggingFunction.NO_VALUE)
                        {
                            // Gain and offset are applied only while first is true. Readings taken
                            // after GetNextReading clears it are stored as NO_VALUE.
                            if (first)
                            {
                                // An average flow input of a cumulative flow output is summed.
                                if (a_objLoggedData.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.AverageFlow && PrimeCalcDataSet.OutputRow["ReadingsType"].ToString() == new ReadingsType(ReadingsTypeEnum.CumulativeFlow).ToString())
                                {
                                    // Builds a running total from the last stored value. Readings
                                    // 5 and 7 with gain 2 and offset 0 give 10, then 24. Once a
                                    // NO_VALUE is stored, every later total is NO_VALUE.
                                    double dblLastTotal = 0;
                                    if (arlReturnData.Count > 0)
                                    {
                                        dblLastTotal = (double)arlReturnData[arlReturnData.Count - 1];
                                    }

                                    if (dblLastTotal != LoggingFunction.NO_VALUE)
                                    {
                                        dblConvertedReading = dblLastTotal + (dblReading * dblGain) + dblOffset;
                                    }
                                    else
                                    {
                                        dblConvertedReading = LoggingFunction.NO_VALUE;
                                    }
                                }
                                else
                                {
                                    // Scaling and offset are each skipped at their neutral value.
                                    // Reading 4 with gain 2 and offset 1 gives 9.
                                    if (dblGain != 1)
                                    {
                                        dblConvertedReading = dblReading * dblGain;
                                    }
                                    if (dblOffset != 0)
                                    {
                                        dblConvertedReading = dblConvertedReading + dblOffset;
                                    }
                                }
                            }
                            else
                            {
                                dblConvertedReading = LoggingFunction.NO_VALUE;
                            }
                        }
                        else
                        {
                            dblConvertedReading = LoggingFunction.NO_VALUE;
                        }
                        // NO_VALUE passes through ApplyConversion unchanged, so gaps survive the
                        // unit conversion.
                        arlReturnData.Add(blnUnitsConvert ? ApplyConversion(dblConvertedReading, a_objLoggedData.DataUnits.DataUnitsEnum, DataUnitsType.Parse(PrimeCalcDataSet.OutputRow["DataUnits"].ToString())) : dblConvertedReading);
                        
                    } while (a_objLoggedData.GetNextReading(out dblReading, out objDateTime, objEnd, ref first));
                }
                // The new series takes its start time, interval, units and names from the input
                // series (see the CreateNewLoggingFunction overloads), not from objStart.
                objReturn = CreateNewLoggingFunction(a_objLoggedData, arlReturnData);
            }
            return objReturn;
        }
        #endregion

        #region Gain/Offset

        /// <summary>
        /// Applies gain to logging function readings
        /// </summary>
        /// <param name="a_objLoggingFunction">LoggingFunction</param>
        /// <returns>The updated LoggingFunction</returns>
        private LoggingFunction ApplyOutputGain(LoggingFunction a_objLoggingFunction)
        {
            //set variables
            double dblGain = 1;
            ArrayList arlValues = new ArrayList();
            DateTime objStart = a_objLoggingFunction.DataStart;
            DateTime objEnd = a_objLoggingFunction.DataFinish;
            // Units that contain "prop" or "km" invert the gain below and are replaced by plain
            // units for the result.
            string strUnits = PrimeCalcDataSet.OutputRow["DataUnits"].ToString();


            // Runs before the output gain is read, so any gain set here is replaced if the row has
            // a gain.
            AverageFlowToCumulitiveConversion(ref a_objLoggingFunction, ref dblGain);

            try
            {
                if (PrimeCalcDataSet.OutputRow["Gain"] != null && PrimeCalcDataSet.OutputRow["Gain"] != System.DBNull.Value)
                {
                    dblGain = (double)PrimeCalcDataSet.OutputRow["Gain"];
                }
                if (PrimeCalcDataSet.OutputRow["Function"] != null && PrimeCalcDataSet.OutputRow["Function"] != System.DBNull.Value)
                {
                    if (PrimeCalcDataSet.OutputRow["Function"].ToString() == "-")
                    {
                        dblGain = -dblGain;
                    }
                }
            }
            catch
            {
                //do nothing
            }

            // For these units the gain acts as a divisor: a gain of 250 turns 500 into 2. A gain
            // of 0 gives an infinite multiplier without raising an exception.
            if (strUnits.IndexOf("prop") >= 0 || strUnits.IndexOf("km") >= 0)
            {
                dblGain = 1 / dblGain;
                SetOutputUnits(ref strUnits);
            }

            //apply the gain
            double dblReading = 0;
            DateTime objTemp = objStart;
            // Walks from the series' first to its last reading time, stepping by the output row's
            // interval. NO_VALUE readings are passed through ApplyOutPutGain unchanged.
            while (objTemp <= objEnd)
            {
                dblReading = a_objLoggingFunction.GetReading(ref objTemp);
                arlValues.Add(ApplyOutPutGain(dblReading, dblGain));
                objTemp = objTemp.AddSeconds(((TimeSpan)PrimeCalcDataSet.OutputRow["DataInterval"]).TotalSeconds);
            }

            // The result carries the plain units. Per-property and per-km units never reach the
            // output series.
            return CreateNewLoggingFunction(a_objLoggingFunction, arlValues, new DataUnitsType(DataUnitsType.Parse(strUnits)));
        }
        /// <summary>
        /// Applies offset to logging function readings
        /// </summary>
        /// <param name="a_objLoggingFunction">LoggingFunction</param>
        /// <returns>The offset LoggingFunction</returns>
        private LoggingFunction ApplyOutputOffset(LoggingFunction a_objLoggingFunction)
        {
            //set variables
            DateTime objStart = a_objLoggingFunction.DataStart;
            DateTime objEnd = a_objLoggingFunction.DataFinish;


            DateTime objTemp = objStart;
            double dblReading = 0, dblOffset = 0;
            ArrayList arlLoggedData = new ArrayList();

            //retrieve the offset
            try
            {
                if (PrimeCalcDataSet.OutputRow["Offset"] != null && PrimeCalcDataSet.OutputRow["Offset"] != System.DBNull.Value)
                {
                    // A missing or DBNull offset leaves 0. A value that fails the cast is reset to
                    // 0 by the catch.
                    dblOffset += (double)PrimeCalcDataSet.OutputRow["Offset"];
                }
            }
            catch
            {
                dblOffset = 0;
                //no offset retrieved
            }

            //apply output offset
            while (objTemp <= objEnd)
            {
                // Steps by m_tsInterval, which during Calculate holds the same output-row interval
                // that ApplyOutputGain reads directly.
                dblReading = a_objLoggingFunction.GetReading(ref objTemp);
                arlLoggedData.Add(ApplyOutPutOffset(dblReading, dblOffset));

                objTemp = objTemp.AddSeconds(m_tsInterval.TotalSeconds);
            }

            // Keeps the series' start time and units. Only the values change.
            return CreateNewLoggingFunction(a_objLoggingFunction, arlLoggedData);
        }
        #endregion

        #region HeadLoss

        /// <summary>
        /// Calculates head loss and outputs the results to a csv file.
        /// </summary>
        /// <param name="a_objDataStart">Start date / time</param>
        /// <param name="a_objDataEnd">End date / time</param>
        /// <param name="a_dblIntervalSeconds">Interval between readings (seconds)</param>
        private void HeadLossAnalysis(DateTime a_objDataStart, DateTime a_objDataEnd, double a_dblIntervalSeconds)
        {
            StreamWriter objStreamWriter = null;

            try
            {
                // The dataset holds the site table plus one data table per time step. Each data
                // table is named by its time formatted as dd/MM/yyyy HH:mm:ss.
                DataSet dsHeadLoss = new DataSet();

                HeadLossSiteTable esHeadLossSiteTable = new HeadLossSiteTable();

                esHeadLossSiteTable.TableName = "HeadLossSiteTable";

                dsHeadLoss.Tables.Add(esHeadLossSiteTable);

                // The site table is filled from the setup rows. WriteHeadLossFile later looks
                // sites up in it by SiteID.
                esHeadLossSiteTable.PopulateWithRowData(PrimeCalcDataSet.SetupDataTable);

                HeadLossDataTable objHeadLossData;
                DateTime objTemp = a_objDataStart;

                // Creates one table per time step, from start to end inclusive. Example: 00:00 to
                // 01:00 at 900 seconds makes five tables.
                while (objTemp <= a_objDataEnd)
                {
                    objHeadLossData = new HeadLossDataTable();
                    objHeadLossData.TableName = objTemp.ToString("dd/MM/yyyy HH:mm:ss");

                    dsHeadLoss.Tables.Add(objHeadLossData);

                    objTemp = objTemp.AddSeconds(a_dblIntervalSeconds);
                }

                int intSiteID = 0;
                double dblReading;
                LoggingFunction objLoggedData;
                HeadLossDataTable objHeadLossDataTable;
                DataRow objDataRow;
                foreach (DataRow r in PrimeCalcDataSet.SetupDataTable.Rows)
                {
                    dblReading = 0.9;
                    objTemp = a_objDataStart;

                    // Each setup row's data is fetched again here, raw, without the calibration
                    // applied in Calculate.
                    objLoggedData = GetLoggedData(r["Site"].ToString(), r["Data"].ToString());

                    // Stored readings are the raw logged values: no gain, offset or unit
                    // conversion is applied in this path.
                    if (objLoggedData.GetFirstReading(out dblReading, out objTemp, a_objDataStart))
                    {
                        do
                        {
                            // "yyy" writes a four-digit year as "yyyy" does, so each reading from
                            // the start to the end finds its table above. A reading off those
                            // times finds none, and the catch below writes no file.
                            objHeadLossDataTable = (HeadLossDataTable)dsHeadLoss.Tables[objTemp.ToString("dd/MM/yyy HH:mm:ss")];
                            // Each reading becomes one row in its time's table, holding the site
                            // index and the reading.
                            objDataRow = objHeadLossDataTable.NewRow();
                            objDataRow["SiteID"] = intSiteID;
                            objDataRow["Data"] = dblReading;
                            objHeadLossDataTable.Rows.Add(objDataRow);
                        } while (objLoggedData.GetNextReading(out dblReading, out objTemp, a_objDataEnd));
                    }
                    // The head loss site table numbers the sites in the setup rows' order.
                    intSiteID++;
                }

                // The dialog blocks until closed. HeadLossComboDescription then names the chosen
                // time, which is also the name of the table to export.
                frmHeadLossAnalysisTimeSelection objDataTimeSelectionForm = new frmHeadLossAnalysisTimeSelection(dsHeadLoss);
                objDataTimeSelectionForm.ShowDialog();

                SaveFileDialog objSaveFileDialog = new SaveFileDialog();
                objSaveFileDialog.Filter = CSVFILE;
                // The default name joins the site and the chosen time, with slashes, spaces and
                // colons removed, so the time part becomes digits only.
                objSaveFileDialog.FileName = RemoveFileNameCharacters("HeadLoss_" + PrimeCalcDataSet.OutputRow["Site"].ToString() + "_" + objDataTimeSelectionForm.HeadLossComboDescription + ".csv");
                // A file is written only when the user confirms, the name is not empty and a table
                // with the chosen time's name exists.
                if (objSaveFileDialog.ShowDialog() == DialogResult.OK && objSaveFileDialog.FileName != "")
                {
                    HeadLossDataTable objTable = (HeadLossDataTable)dsHeadLoss.Tables[objDataTimeSelectionForm.HeadLossComboDescription];
                    if (objTable != null)
                    {
                        objStreamWriter = new StreamWriter(objSaveFileDialog.FileName);
                        WriteHeadLossFile(objStreamWriter, objDataTimeSelectionForm.HeadLossComboDescription, objTable, esHeadLossSiteTable);
                    }
                }
            }
            catch
            {
                // do nothing
            }
            finally
            {
                // The writer is closed here on every path. WriteHeadLossFile absorbs its own
                // errors, so a file can be left holding only the rows written before a failure.
                if (objStreamWriter != null)
                {
                    objStreamWriter.Close();
                }
            }
        }

        /// <summary> 
        /// Writes a csv file formatted for comma delimited database file used in headloss analysis
        /// </summary>
        /// <param name="a_objStreamWriter">StreamWriter</param>
        /// <param name="a_strTime">Time string</param>
        /// <param name="a_objHeadLossDataTable">Head Loss Data Table</param>
        /// <param name="a_objHeadLossSiteTable">Head Loss Site Table</param>
        private void WriteHeadLossFile(StreamWriter a_objStreamWriter, string a_strTime, HeadLossDataTable a_objHeadLossDataTable, HeadLossSiteTable a_objHeadLossSiteTable)
        {
            try
            {
                // The output row's units label the head columns. The distance and ground-level
                // units are worked out from them below.
                string strUnits = PrimeCalcDataSet.OutputRow["DataUnits"].ToString();
                string strDistUnits = strUnits;

                // Distances are in the pressure units when those are a length, else in "m".
                if (strDistUnits != "m" && strDistUnits != "mm")
                {
                    strDistUnits = "m";
                }

                // Header records: title, site, an empty note, the pressure channel with its units,
                // the chosen time, then the column headings.
                a_objStreamWriter.WriteLine("'text','Title: PrimeCalc HeadLoss Analysis'");
                a_objStreamWriter.WriteLine("'text','Site: " + PrimeCalcDataSet.OutputRow["Site"].ToString() + "'");
                a_objStreamWriter.WriteLine("'text','Note:'");
                a_objStreamWriter.WriteLine("'ch',0,'Pressure','" + strUnits + "'");
                a_objStreamWriter.WriteLine("'time','" + a_strTime + "'");
                a_objStreamWriter.WriteLine("'Site','Distance (" + strDistUnits + ")','Ground Level (" + strDistUnits + ")','Head (" + strUnits + ")','Total Head (" + strUnits + ")'");

                double dblData;
                string strData;
                foreach (DataRow r in a_objHeadLossDataTable.Rows)
                {
                    // The integer site index given in HeadLossAnalysis must match the site table's
                    // key. A row with no match leaves rSite null, the access throws, and the
                    // remaining rows are not written.
                    DataRow rSite = a_objHeadLossSiteTable.Rows.Find(Convert.ToInt32(r["SiteID"]));

                    // Total head is head plus ground level: 12.5 plus 30 gives 42.5.
                    dblData = (double)r["Data"] + (double)rSite["GroundLevel"];

                    // Writes one CSV record per reading: quoted site name, distance, ground level,
                    // head, total head.
                    strData = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}", "",
                                                                             "'" + rSite["Site"].ToString() + "'", ",",
                                                                             rSite["Distance"].ToString(), ",",
                                                                             rSite["GroundLevel"].ToString(), ",",
                                                                             r["Data"].ToString(), ",",
                                                                             dblData.ToString());

                    a_objStreamWriter.WriteLine(strData);
                }
            }
            catch
            {
                //do nothing
            }
        }
        #endregion

        #region General

        /// <summary>
        /// Changes time interval of logging function reading (note that resulting reading will be better over the interval, not necessarily be better just on a point basis)
        /// </summary>
        /// <param name="a_objLoggingFunction">inputed reading</param>
        /// <returns>LoggingFunction with changed interval</returns>
        private LoggingFunction ChangeInterval(LoggingFunction a_objLoggingFunction)
        {
            bool blnEmptyReading = false;
            ArrayList arlValues = new ArrayList();

            // Both intervals are truncated to whole seconds before any arithmetic.
            double dblOldInterval = (int)a_objLoggingFunction.DataInterval.TotalSeconds;
            double dblNewInterval = (int)TimeSpan.Parse(PrimeCalcDataSet.OutputRow["DataInterval"].ToString()).TotalSeconds;
            int intCount = 0;
            int intCount2 = 0;
            int intCount3 = 1;
            // This window comes from OutputRow, while CalibrateInputData reads the row found with
            // key 0.
            DateTime objDataStart = (DateTime)PrimeCalcDataSet.OutputRow["DataStart"];
            DateTime objDataEnd = (DateTime)PrimeCalcDataSet.OutputRow["DataFinish"];



            // Same midnight snapping as in CalibrateInputData, but without the extra day added to
            // the start.
            if (PrimeCalcDataSet.OutputRow["ReadingsType"].ToString() == new ReadingsType(ReadingsTypeEnum.CumulativeFlow).ToString())
            {
                SnapToMidnight(ref objDataStart, 1);
                SnapToMidnight(ref objDataEnd, 0);
            }

            TimeSpan objTimeSpan = objDataEnd - objDataStart;

            //int second for loop count
            int intTemp = (int)objTimeSpan.TotalSeconds;

            // The first source reading is taken one old interval after the window start.
            DateTime objTemp = objDataStart.AddSeconds(dblOldInterval);
            double dblReading = a_objLoggingFunction.GetReading(ref objTemp, true);
            double dblReturn = 0;

            // Each second adds the current reading divided by the new interval, so a finished slot
            // holds the time-weighted mean. Example: old interval 300 seconds, new 900, readings
            // 6, 9 and 12 give 300*(6+9+12)/900 = 9. A part-filled slot at the end is not emitted.
            while (intCount3 < intTemp)
            {
                intCount++;
                intCount2++;
                intCount3++;
                if (!LoggingFunction.IsNoValueReading(dblReading))
                {
                    dblReturn += dblReading / dblNewInterval;
                }
                else
                {
                    blnEmptyReading = true;
                    dblReturn = LoggingFunction.NO_VALUE;
                }
                if (intCount == (int)dblOldInterval)
                {
                    // After each old interval, the next source reading is fetched at the window
                    // start plus the elapsed seconds plus one old interval.
                    objTemp = objDataStart.AddSeconds(intCount3 + dblOldInterval);
                    dblReading = a_objLoggingFunction.GetReading(ref objTemp, true);
                    
                    //make the whole interval invalid if any reading is invalid
                    if (LoggingFunction.IsNoValueReading(dblReading))
                    {
                        blnEmptyReading = true;
                    }
                    
                    intCount = 0;
                }

                // A slot is emitted once a full new interval has been counted. Any gap inside it
                // makes the whole slot NO_VALUE. The sum and the gap flag then reset.
                if (intCount2 == (int)dblNewInterval) //interval changed
                {
                    if (blnEmptyReading)
                    {
                        arlValues.Add(LoggingFunction.NO_VALUE);
                    }
                    else
                    {
                        arlValues.Add(dblReturn);
                    }
                    blnEmptyReading = false;
                    dblReturn = 0;
                    intCount2 = 0;
                }
            }
            // The result starts one new interval after the window start, uses the output row's
            // interval and keeps the input units.
            return CreateNewLoggingFunction(a_objLoggingFunction, arlValues, a_objLoggingFunction.DataUnits, TimeSpan.Parse(PrimeCalcDataSet.OutputRow["DataInterval"].ToString()), objDataStart.AddSeconds(dblNewInterval));
        }

        /// <summary>
        /// Adds the readings of the logging functions
        /// </summary>
        /// <param name="a_objLoggingFunctionList">logging functions to add</param>
        /// <returns>LoggingFunction with the summed readings</returns>
        private LoggingFunction AddFlowData(ArrayList a_objLoggingFunctionList)
        {
            ArrayList arlData = new ArrayList();
            // The window narrows to the latest start and earliest finish over the output row and
            // all series. Example: row 00:00–12:00, series A 00:15–12:00 and B 00:00–11:45 give
            // 00:15–11:45.
            DateTime objCalculationStart = (DateTime)PrimeCalcDataSet.OutputRow["DataStart"];
            DateTime objCalculationFinish = (DateTime)PrimeCalcDataSet.OutputRow["DataFinish"];

            foreach (LoggingFunction objLogger in a_objLoggingFunctionList)
            {
                if (objLogger.DataStart > objCalculationStart)
                {
                    objCalculationStart = objLogger.DataStart;
                }
                if (objLogger.DataFinish < objCalculationFinish)
                {
                    objCalculationFinish = objLogger.DataFinish;
                }
            }

            // One zero slot per interval in the window. With an empty list the window stays the
            // output row's, and every slot stays 0.
            for (DateTime objTemp = objCalculationStart; objTemp <= objCalculationFinish; objTemp = objTemp.AddSeconds(m_tsInterval.TotalSeconds))
            {
                arlData.Add((double)0);
            }

            foreach (LoggingFunction objLogger in a_objLoggingFunctionList)
            {
                DateTime objTemp = objCalculationStart;
                int intCount = 0;
                while (objTemp <= objCalculationFinish)
                {
                    try
                    {
                        // A slot becomes NO_VALUE if this series or any earlier one has no value
                        // there, and it never recovers afterwards. Any exception while reading
                        // also marks the slot NO_VALUE.
                        if (LoggingFunction.IsNoValueReading(objLogger.GetReading(ref objTemp)) || LoggingFunction.IsNoValueReading((double)arlData[intCount]))
                        {
                            arlData[intCount] = LoggingFunction.NO_VALUE;
                        }
                        else
                        {
                            arlData[intCount] = (double)arlData[intCount] + objLogger.GetReading(ref objTemp);
                        }
                    }
                    catch
                    {
                        arlData[intCount] = LoggingFunction.NO_VALUE;
                    }
                    objTemp = objTemp.AddSeconds(m_tsInterval.TotalSeconds);
                    intCount++;
                }
            }

            LoggingFunction objReturn = new LoggingFunction();
            // Type and readings type come from the cached output strings, and the units are the
            // plain form of the output units. The site comes from the output row with key 0, and
            // the block starts at the narrowed start.
            objReturn.Type = new LoggingFunctionType(LoggingFunctionType.Parse(m_strType));
            objReturn.ReadingsType = new ReadingsType(ReadingsType.Parse(m_strReadingsType));
            objReturn.DataInterval = m_tsInterval;
            objReturn.DataUnits = new DataUnitsType(DataUnitsType.Parse(ReturnOutputUnits(PrimeCalcDataSet.OutputRow["DataUnits"].ToString())));
            objReturn.SiteName = PrimeCalcDataSet.OutputDataTable.Rows.Find(0)["Site"].ToString();
            
            
            objReturn.AddLoggedDataBlock(objCalculationStart, arlData, objReturn.DataUnits.DataUnitsEnum);
            return objReturn;
        }
        /// <summary>
        /// Populates the database save parameters and saves it
        /// </summary>
        /// <param name="a_objLoggingFunction">the logging function to save</param>
        private void SaveOutput(LoggingFunction a_objLoggingFunction)
        {
            try
            {
                string strUnits = PrimeCalcDataSet.OutputRow["DataUnits"].ToString();

                //populate name
                if (!Overwrite)
                {
                    // Without Overwrite the name is the srDerived resource text, an underscore,
                    // then the type. With Overwrite it is the type alone.
                    a_objLoggingFunction.Name = string.Format("{0}_{1}", resourceManager.GetString("srDerived"), m_strType);
                }
                else
                {
                    a_objLoggingFunction.Name = m_strType;
                }

                string strGain = PrimeCalcDataSet.OutputRow["Gain"].ToString();

                // The two checks are independent: a units string containing both "prop" and "km"
                // gets both suffixes. Type X with per-property units and gain 250 becomes "X Per
                // Property (250)".
                if (strUnits.IndexOf("prop") >= 0)
                {
                    a_objLoggingFunction.Name += " Per Property";
                    if (strGain != "")
                    {
                        a_objLoggingFunction.Name = a_objLoggingFunction.Name + " (" + strGain + ")";
                    }
                }
                if (strUnits.IndexOf("km") >= 0)
                {
                    a_objLoggingFunction.Name += " Per km Length";
                    if (strGain != "")
                    {
                        a_objLoggingFunction.Name = a_objLoggingFunction.Name + " (" + strGain + ")";
                    }
                }
                // The suffix is added to the name, while the stored units are reduced to plain
                // units.
                SetOutputUnits(ref strUnits);

                // Type, readings type, interval, units and site are overwritten from the output
                // settings, whatever the series carried before.
                a_objLoggingFunction.Type = new LoggingFunctionType(LoggingFunctionType.Parse(m_strType));
                a_objLoggingFunction.ReadingsType = new ReadingsType(ReadingsType.Parse(m_strReadingsType));
                a_objLoggingFunction.DataInterval = TimeSpan.Parse(PrimeCalcDataSet.OutputRow["DataInterval"].ToString());
                a_objLoggingFunction.DataUnits = new DataUnitsType(DataUnitsType.Parse(strUnits));
                a_objLoggingFunction.SiteName = PrimeCalcDataSet.OutputDataTable.Rows.Find(0)["Site"].ToString();

                //save to database
                SaveLoggedData(a_objLoggingFunction);
            }
            catch
            {
                // Calculate shows the failure instead of its saved message.
                throw;
            }
        }

        /// <summary>
        /// Replaces per property and per km output units by the corresponding plain units
        /// </summary>
        /// <param name="a_strOutputUnits"></param>
        private void SetOutputUnits(ref string a_strOutputUnits)
        {
            a_strOutputUnits = ReturnOutputUnits(a_strOutputUnits);
        }

        /// <summary>
        /// Exact "l/prop/h" and "l/km/h" map to litres per hour. Any other string containing
        /// "prop", then any containing "km", maps to cubic metres per hour. Everything else is
        /// returned unchanged. Matching is by substring, so any unit name containing "km" anywhere
        /// is remapped.
        /// </summary>
        private string ReturnOutputUnits(string a_strOutputUnits)
        {
            string strReturn = a_strOutputUnits;
            if (a_strOutputUnits == "l/prop/h")
            {
                strReturn = new DataUnitsType(DataUnitsEnum.LitresPerHour).ToString();
            }
            else if (a_strOutputUnits.IndexOf("prop") >= 0)
            {
                strReturn = new DataUnitsType(DataUnitsEnum.CubicMetresPerHour).ToString();
            }
            else if (a_strOutputUnits == "l/km/h")
            {
                strReturn = new DataUnitsType(DataUnitsEnum.LitresPerHour).ToString();
            }
            else if (a_strOutputUnits.IndexOf("km") >= 0)
            {
                strReturn = new DataUnitsType(DataUnitsEnum.CubicMetresPerHour).ToString();
            }
            return strReturn;
        }

        /// <summary>
        /// Sets the instance parameters (mainly for convenience sake)
        /// </summary>
        /// <param name="a_blnReset">Whether to get the values or to reset them to default.</param>
        private void SetPrimeCalcParameters(bool a_blnReset)
        {
            // Start and finish come from the row found by key 0; interval, type and readings type
            // come from OutputRow. The interval cast needs the column to hold a TimeSpan, and a
            // failed cast is caught in Calculate.
            m_objPrimeCalcDataStart = a_blnReset ? DateTime.MinValue : (DateTime)PrimeCalcDataSet.OutputDataTable.Rows.Find(0)["DataStart"];
            m_objPrimeCalcDataEnd = a_blnReset ? DateTime.MaxValue : (DateTime)PrimeCalcDataSet.OutputDataTable.Rows.Find(0)["DataFinish"];
            m_tsInterval = a_blnReset ? TimeSpan.MinValue : (TimeSpan)PrimeCalcDataSet.OutputRow["DataInterval"];
            m_strType = a_blnReset ? "" : PrimeCalcDataSet.OutputRow["Type"].ToString();
            m_strReadingsType = a_blnReset ? "" : PrimeCalcDataSet.OutputRow["ReadingsType"].ToString();
        }

        private void SnapToMidnight(ref DateTime a_objDateTime, int a_intDays)
        {
            // Only hours, minutes and seconds are tested, so a time at midnight with milliseconds
            // left over is kept as it is. Otherwise it is truncated to midnight and moved by
            // a_intDays: 06:30 with 1 becomes the next midnight, with 0 the same day's midnight.
            if (a_objDateTime.Hour != 0 || a_objDateTime.Minute != 0 || a_objDateTime.Second != 0)
            {
                a_objDateTime = new DateTime(a_objDateTime.Year, a_objDateTime.Month, a_objDateTime.Day, 0, 0, 0);
                a_objDateTime = a_objDateTime.AddDays(a_intDays);
            }
        }

        private LoggingFunction CreateNewLoggingFunction(LoggingFunction a_objLoggingFunction, ArrayList a_arlReadings)
        {
            // Fills the missing arguments from the source series: its units here, then its
            // interval and start in the next overload.
            return CreateNewLoggingFunction(a_objLoggingFunction, a_arlReadings, a_objLoggingFunction.DataUnits);
        }

        private LoggingFunction CreateNewLoggingFunction(LoggingFunction a_objLoggingFunction, ArrayList a_arlReadings, DataUnitsType a_enDataUnitsType)
        {
            return CreateNewLoggingFunction(a_objLoggingFunction, a_arlReadings, a_enDataUnitsType, a_objLoggingFunction.DataInterval, a_objLoggingFunction.DataStart);
        }
        private LoggingFunction CreateNewLoggingFunction(LoggingFunction a_objLoggingFunction, ArrayList a_arlReadings, DataUnitsType a_enDataUnitsType, TimeSpan a_objTimeSpan, DateTime a_objStartTime)
        {
            LoggingFunction objLoggingFunction = null;
            // Returns null only for a null source. The readings list is passed to
            // AddLoggedDataBlock as it is.
            if (a_objLoggingFunction != null)
            {
                objLoggingFunction = new LoggingFunction();
                objLoggingFunction.DataInterval = a_objTimeSpan;
                objLoggingFunction.DataUnits = a_enDataUnitsType;
                objLoggingFunction.Name = a_objLoggingFunction.Name;
                objLoggingFunction.ReadingsType = a_objLoggingFunction.ReadingsType;
                objLoggingFunction.Type = a_objLoggingFunction.Type;
                objLoggingFunction.SiteName = a_objLoggingFunction.SiteName;
                objLoggingFunction.AddLoggedDataBlock(a_objStartTime, a_arlReadings, objLoggingFunction.DataUnits.DataUnitsEnum);
            }
            return objLoggingFunction;
        }

        /// <summary>
        /// if cumulitive is measured, ignore gain unless it is the last calculation...
        /// if average flow is measured, they are quickly converted to a cumulitive reading.
        /// </summary>
        /// <param name="a_objLoggingFunction"></param>
        /// <param name="a_dblGain"></param>
        private void AverageFlowToCumulitiveConversion(ref LoggingFunction a_objLoggingFunction, ref double a_dblGain)
        {
            // Applies only to average-flow input feeding a cumulative output. Each factor turns a
            // rate into a daily volume: l/s times 86.4 gives m3/day (86400 seconds / 1000), l/h
            // times 0.024 gives m3/day, and m3/h times 24000 gives l/day. For any other unit pair
            // the gain is left alone, but the series is still relabelled cumulative.
            if (a_objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.AverageFlow && PrimeCalcDataSet.OutputRow["ReadingsType"].ToString() == new ReadingsType(ReadingsTypeEnum.CumulativeFlow).ToString())
            {
                if (PrimeCalcDataSet.OutputRow["DataUnits"].ToString() == new DataUnitsType(DataUnitsEnum.CubicMetresPerDay).ToString())
                {
                    if (a_objLoggingFunction.DataUnits.DataUnitsEnum == DataUnitsEnum.LitresPerSecond)
                    {
                        a_dblGain = 86.4;
                    }
                    else if (a_objLoggingFunction.DataUnits.DataUnitsEnum == DataUnitsEnum.LitresPerHour)
                    {
                        a_dblGain = 0.024;
                    }
                    else if (a_objLoggingFunction.DataUnits.DataUnitsEnum == DataUnitsEnum.CubicMetresPerHour)
                    {
                        a_dblGain = 24;
                    }
                }
                else if (PrimeCalcDataSet.OutputRow["DataUnits"].ToString() == new DataUnitsType(DataUnitsEnum.LitresPerDay).ToString())
                {
                    if (a_objLoggingFunction.DataUnits.DataUnitsEnum == DataUnitsEnum.LitresPerSecond)
                    {
                        a_dblGain = 24 * 60 * 60;
                    }
                    else if (a_objLoggingFunction.DataUnits.DataUnitsEnum == DataUnitsEnum.LitresPerHour)
                    {
                        a_dblGain = 24;
                    }
                    else if (a_objLoggingFunction.DataUnits.DataUnitsEnum == DataUnitsEnum.CubicMetresPerHour)
                    {
                        a_dblGain = 24000;
                    }
                }
                a_objLoggingFunction.ReadingsType = new ReadingsType(ReadingsTypeEnum.CumulativeFlow);
            }
        }

        /// <summary>
        /// Applies gain to a double
        /// </summary>
        /// <param name="a_dblValue">A doubl value</param>
        /// <param name="a_dblGain">The gain from the setup row for the corresponding LoggingFunction</param>
        /// <returns>double with gain applied</returns>
        private double ApplyOutPutGain(double a_dblValue, double a_dblGain)
        {
            double dblReturn = a_dblValue;
            // Gaps and a gain of 1 return the value unchanged. The NO_VALUE test is an exact
            // comparison.
            if (a_dblValue != LoggingFunction.NO_VALUE && a_dblGain != 1)
            {
                dblReturn = a_dblValue * a_dblGain;
            }
            return dblReturn;
        }

        /// <summary>
        /// Applies offset to a double
        /// </summary>
        /// <param name="a_dblValue">A double value</param>
        /// <param name="a_dblOffset">The offset from the setup row for the corresponding LoggingFunction</param>
        /// <returns>The double with the offset applied</returns>
        private double ApplyOutPutOffset(double a_dblValue, double a_dblOffset)
        {
            double dblReturn = a_dblValue;
            // Gaps and a zero offset return the value unchanged, the same way as ApplyOutPutGain.
            if (a_dblValue != LoggingFunction.NO_VALUE && a_dblOffset != 0)
            {
                dblReturn = a_dblValue + a_dblOffset;
            }
            return dblReturn;
        }

        private bool ConvertableUnits(LoggingFunction a_objLoggingFunction)
        {
            bool blnReturn = false;
            // Per-property and per-km output units are reduced to plain units before comparing.
            // Matching units return false, so no conversion is applied.
            string strOutputUnits = PrimeCalcDataSet.OutputRow["DataUnits"].ToString();
            if (strOutputUnits.IndexOf("prop") >= 0 || strOutputUnits.IndexOf("km") >= 0)
            {
                SetOutputUnits(ref strOutputUnits);
            }
            // Returns true only when the units differ and the plain output units appear in the
            // input's convertible list for its logging-function type.
            if (strOutputUnits != a_objLoggingFunction.DataUnits.ToString())
            {
                foreach (DataUnitsType objDataUnit in a_objLoggingFunction.DataUnits.GetConvertableUnits(a_objLoggingFunction.Type.LoggingFunctionEnum))
                {
                    if (objDataUnit.ToString() == strOutputUnits)
                    {
                        blnReturn = true;
                    }
                }
            }
            return blnReturn;
        }
        private double ApplyConversion(double a_dblValue, DataUnitsEnum a_enInputUnits, DataUnitsEnum a_enOutputUnits)
        {
            double dblReturn = a_dblValue;
            // NO_VALUE passes through unconverted, so gaps are not turned into numbers.
            if (a_dblValue != LoggingFunction.NO_VALUE)
            {
                dblReturn = DataUnitsType.ConvertUnits(a_dblValue, a_enInputUnits, a_enOutputUnits);
            }
            return dblReturn;
        }

        /// <summary> 
        /// Removes desired characters from the file name.
        /// </summary>
        /// <param name="a_strFileName">File name</param>
        /// <returns>Name of the file with removed characters</returns>
        private string RemoveFileNameCharacters(string a_strFileName)
        {
            // Only slashes, spaces and colons are removed. All other characters are kept.
            string strReturn = a_strFileName;
            strReturn = strReturn.Replace("/", "");
            strReturn = strReturn.Replace(" ", "");
            strReturn = strReturn.Replace(":", "");
            return strReturn;
        }

        /// <summary> 
        /// Calculates ratio of area occupied between two depths;
        /// </summary>
        /// <param name="a_dblDepth">Depth</param>
        /// <param name="a_dblDepth1">Depth 1</param>
        /// <param name="a_dblDepth2">Depth 2</param>
        /// <param name="a_dblArea1">Area at depth 1</param>
        /// <param name="a_dblArea2">Area at depth 2</param>
        /// <returns>The ratio of area occupied between two depths</returns>
        private double CalculateAreaRatio(double a_dblDepth, double a_dblDepth1, double a_dblDepth2, double a_dblArea1, double a_dblArea2)
        {

            double dblReturn = 0;
            // Distances from the lower level, to the upper level, and between the two levels. A
            // depth outside the pair extrapolates: depth 5 between 2 (area 20) and 4 (area 30)
            // gives -0.5*20 + 1.5*30 = 35.
            double dblDepthDifference1 = a_dblDepth - a_dblDepth1;
            double dblDepthDifference2 = a_dblDepth2 - a_dblDepth;
            double dblDepthDifference0 = a_dblDepth2 - a_dblDepth1;

            // Returns the depth-weighted blend of the two bounding areas. Example: depth 3
            // between 2 (area 20) and 4 (area 30) gives (1/2)*20 + (1/2)*30 = 25. If depth1
            // equals depth2 the divisor is zero and the result is infinite or NaN, with no
            // exception raised.
            dblReturn = (dblDepthDifference2 / dblDepthDifference0 * a_dblArea1);
            dblReturn += (dblDepthDifference1 / dblDepthDifference0 * a_dblArea2);
            return dblReturn;
        }

        /// <summary> 
        /// Get index to array list from a depth value.
        /// </summary>
        /// <param name="a_intCount">Total number of items</param>
        /// <param name="a_dblDepth">Depth at for which to fetch index</param>
        /// <param name="a_arlDepthList">Depth list to fetch an index from</param>
        /// <returns></returns>
        private int GetIndexToArrayList(int a_intCount, double a_dblDepth, ArrayList a_arlDepthList)
        {
            // Searches downward from the top level for the first depth strictly below the value,
            // and returns -1 if there is none. A depth equal to a level falls into the band below:
            // depths [0,2,4] with depth 2 gives index 0. a_intCount must not exceed the list
            // length.
            int intIndex = a_intCount - 1;
            for (; intIndex >= 0; intIndex--)
            {
                if (a_dblDepth > Convert.ToDouble(a_arlDepthList[intIndex]))
                    break;
            }

            return intIndex;
        }

        /// <summary> 
        /// Gets database directory
        /// </summary>
        /// <returns>Database directory</returns>
        public static string GetDatabaseDirectory()
        {
            // Reads the string value "Location" from a chain of nested keys under the current
            // user's Software key. OpenSubKey returns null for a missing key, so a missing key
            // makes the next call throw NullReferenceException. A missing value returns null.
            string strReturn = "";
            Microsoft.Win32.RegistryKey objRegkey = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey objSoftware = objRegkey.OpenSubKey("Software");
            Microsoft.Win32.RegistryKey objValmebex = objSoftware.OpenSubKey("Valmebex");
            Microsoft.Win32.RegistryKey objPrimeWork = objValmebex.OpenSubKey("DalleRex");
            Microsoft.Win32.RegistryKey objDatabase = objPrimeWork.OpenSubKey("Database");
            strReturn = (string)objDatabase.GetValue("Location");
            return strReturn;
        }

        #endregion
        #endregion
    }
}
