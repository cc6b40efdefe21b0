/*
 * Maps one channel's logging function between the XML configuration and a LoggerData object that
 * holds the device-side settings. On save, it creates LoggerData if none exists, turns its
 * interval index into seconds and its first three event slots into Events, and lets the base class
 * write. It then adds mode, start/stop, unit and phantom attributes and stamps this channel onto
 * the document's matching Output elements. On load, the base class reads first, a new LoggerData
 * is built and filled from attributes, and events from configs older than version 1.03 are
 * converted. Each event config is then copied into an event slot chosen from its output index.
 */
using System;
using System.Collections;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.PrimeLogControl;

namespace DalleRex.PrimeLogUI.Config {
    public class PrimeLoggingFunctionConfig :LoggingFunctionConfig  {
        /// <summary>
        /// Null until a save or load creates it. Save reuses an existing instance, while load
        /// always replaces it with a new one.
        /// </summary>
        public LoggerData LoggerDataObject;

        /// <summary>
        /// The channel config is handed to the base as a ChannelConfig. GetApplicationInt later
        /// casts it back to PrimeLogChannelConfig to reach the sensors.
        /// </summary>
        public PrimeLoggingFunctionConfig(PrimeLogChannelConfig a_objPrimLogChannelConfig)
            : base((ChannelConfig)a_objPrimLogChannelConfig) {
            AllowZeroInterval = true;
        }
        /// <summary>
        /// Events of this function hold PrimeLogEventConfig items, and the foreach in
        /// LoadLoggingFunctionXML casts each entry to that type.
        /// </summary>
        public override Type GetEventConfigType() {
            return typeof(PrimeLogEventConfig);
        }
        /// <summary>
        /// Copies an event config into a LoggerData event slot. OutputIndex is one-based, so 3
        /// becomes Output 2, while -1 stays -1. An OutputIndex of 0 is also decremented, giving -1.
        /// Alarm becomes the byte 1 or 0, and the thresholds are narrowed to float and uint.
        /// </summary>
        private void PopulateOldEvent(PrimeLogEventConfig objEventConfig, Event objEvent) {
            objEvent.EventType = (enEventType)objEventConfig.EventType;
            objEvent.Output = objEventConfig.OutputIndex;
            if (objEvent.Output != -1)
                objEvent.Output--;
            objEvent.HighThreshold = (float)objEventConfig.HighThreshold;
            objEvent.LowThreshold = (float)objEventConfig.LowThreshold;
            objEvent.DeadBand = (float)objEventConfig.Deadband;
            objEvent.VolumeThreshold = (uint)objEventConfig.Threshold;
            objEvent.Alarm = (byte)(objEventConfig.Alarm ? 1 : 0);
        }
        /// <summary>
        /// Any readings type not named in the switch falls through to Usage, the initial value.
        /// OnBoardDigOut maps to Usage explicitly, and both pulse inputs share Pulse.
        /// </summary>
        public static enLogFuncType ReadingsTypeToLogFuncType(ReadingsType a_enReadingsType) {
            enLogFuncType enFuncType = enLogFuncType.Usage;

            switch ((ReadingsTypeEnum)a_enReadingsType) {
                case ReadingsTypeEnum.Average: enFuncType = enLogFuncType.Avg; break;
                case ReadingsTypeEnum.Ave: enFuncType = enLogFuncType.Ave; break;
                case ReadingsTypeEnum.Max: enFuncType = enLogFuncType.Max; break;
                case ReadingsTypeEnum.FlowTotal: enFuncType = enLogFuncType.FlwT; break;
                case ReadingsTypeEnum.Clock:
                    enFuncType = enLogFuncType.UnitTime;
                    break;
                case ReadingsTypeEnum.DigitalIn1:
                    enFuncType = enLogFuncType.Input1;
                    break;
                case ReadingsTypeEnum.DigitalIn2:
                    enFuncType = enLogFuncType.Input2;
                    break;
                case ReadingsTypeEnum.OnBoardDigOut:
                    enFuncType = enLogFuncType.Usage;
                    break;
                case ReadingsTypeEnum.PulseIn1:
                case ReadingsTypeEnum.PulseIn2:
                    enFuncType = enLogFuncType.Pulse;
                    break;
            }
            return enFuncType;
        }
        /// <summary>
        /// Events and DataInterval are refreshed from LoggerDataObject before the base call, so the
        /// base class writes current values.
        /// </summary>
        protected override bool SaveLoggingFunctionXML(System.Xml.XmlElement objLoggingFunctionConfigElement) {
            int iApplication;

            // With nothing loaded yet, LoggerData is built from the readings type, the channel
            // index derived from the channel ID, and the sensor application value.
            if (LoggerDataObject == null) {
                iApplication = GetApplicationInt();
                LoggerDataObject = new LoggerData(ReadingsTypeToLogFuncType(ReadingsType), (enChanNum)ChannelConfig.idToIndex(ChannelConfig.ID), iApplication);
            }

            Event evt;
            // LoggerData holds the interval as an index, and the utility converts it to seconds
            // for the base class to write. TimeSpan(0, 0, 0, n) treats n as seconds, so a result
            // of 90 gives 00:01:30.
            DataInterval = new TimeSpan(0, 0, 0, (int)PLUtility.Instance.IndexToMeasInt(LoggerDataObject.MeasurementInterval));
            // Only the first three mEvent slots are copied, and NONE slots produce no event
            // config. Events is made anew from them on each save.
            Events.Clear();
            for(enEventNum enSetNum=0; (int)enSetNum < 3;enSetNum++) {
                evt = LoggerDataObject.mEvent[(int)enSetNum];
                if(evt.EventType != enEventType.NONE) {
                    // Events.Add returns the new item's index, which is used at once to fetch the
                    // item back as a PrimeLogEventConfig.
                    PrimeLogEventConfig objEventConfig = Events[Events.Add(new PrimeLogEventConfig(this))] as PrimeLogEventConfig;
                    objEventConfig.EventType = (EventType)evt.EventType;
                    objEventConfig.HighThreshold = evt.HighThreshold;
                    objEventConfig.LowThreshold = evt.LowThreshold;
                    objEventConfig.Deadband = evt.DeadBand;
                    objEventConfig.Alarm = evt.Alarm != 0;
                    // A negative Output leaves OutputIndex and ActiveHigh at their defaults.
                    // Otherwise ActiveHigh is read from the logger's digital output at the
                    // zero-based Output, so Output 1 reads DigOutput[1].
                    if (evt.Output >= 0) {
                        objEventConfig.OutputIndex = evt.Output + 1;
                        objEventConfig.ActiveHigh = (this.ChannelConfig.LoggerConfig as PrimeLogConfig).LoggerObject.DigOutput[objEventConfig.OutputIndex - 1].ActiveHigh;
                    }
                }
            }

            // The base result is what this method returns; the attributes below are added whatever
            // it returned.
            bool bRetVal = base.SaveLoggingFunctionXML(objLoggingFunctionConfigElement);

            if (LoggerDataObject != null) {
                objLoggingFunctionConfigElement.SetAttribute("LoggingMode", LoggerDataObject.LoggingMode.ToString());
                if (LoggerDataObject.LoggingMode == PrimeLogControl.enLogFuncMode.LMODE_DEFINED) {
                    JulianConversion jc = new JulianConversion();
                    CommonLib.LanguageConversion languageConversion = new CommonLib.LanguageConversion();
                    // Start and End are held as Julian values. They are written as text in the
                    // language format, which load parses back with the same format object.
                    objLoggingFunctionConfigElement.SetAttribute("StartTime", jc.JulianToDateTime((long)LoggerDataObject.Start).ToString(languageConversion.DateTimeFormat));
                    objLoggingFunctionConfigElement.SetAttribute("StopTime", jc.JulianToDateTime((long)LoggerDataObject.End).ToString(languageConversion.DateTimeFormat));
                }
                // Units are stored as an index relative to the measurement type. Load passes both
                // back to FindPrimeLogDataUnit.
                objLoggingFunctionConfigElement.SetAttribute("MeasUnitsIndex", LoggerDataObject.MeasurementUnits.GetPrimeLogdataUnitIndex(LoggerDataObject.MeasurementType).ToString());
                objLoggingFunctionConfigElement.SetAttribute("PhantomLoggingMode", LoggerDataObject.PhantomLoggingMode.ToString());
                objLoggingFunctionConfigElement.SetAttribute("PhantomMeasInterval", LoggerDataObject.PhantomMeasurementInterval.ToString());


                // Find the output channel that this logging function is sent to and update it with this logging functions' channel number.
                // This is required for events, but will also show in the outputs window - regardless, it's the correct thing to do.

                for (int i = 0; i < LoggerDataObject.mEvent.Length; i++) {
                    // Unlike the event copy above, this scans every mEvent entry. It only acts on
                    // events that have both an output and a type other than NONE.
                    if (LoggerDataObject.mEvent[i].Output != -1 && LoggerDataObject.mEvent[i].EventType != enEventType.NONE) {
                        // The search covers the whole document, not just this element. Output
                        // elements carry a one-based Index, so event Output 0 matches Index 1.
                        System.Xml.XmlNodeList eventNodeList = XMLDocument.DocumentElement.GetElementsByTagName("Output");
                        foreach (System.Xml.XmlElement eventElement in eventNodeList) {
                            int iOutputIndex = LoggerConfig.GetXMLAttributeInt(eventElement, "Index", "");
                            if (iOutputIndex == LoggerDataObject.mEvent[i].Output + 1) {
                                eventElement.SetAttribute("Channel", ChannelConfig.ID);
                                eventElement.SetAttribute("LoggingFunction", ReadingsType.ToString());
                            }
                        }
                    }
                }
            }
            return bRetVal;
        }
        /// <summary>
        /// The base call runs first, so ReadingsType, DataInterval and Events are already filled
        /// when the code below uses them.
        /// </summary>
        protected override bool LoadLoggingFunctionXML(System.Xml.XmlElement objLoggingFunctionConfigNode) {
            try {
                bool bRetVal = base.LoadLoggingFunctionXML(objLoggingFunctionConfigNode);

                int iApplication = GetApplicationInt();


                LoggerDataObject = new LoggerData(ReadingsTypeToLogFuncType(ReadingsType), (enChanNum)ChannelConfig.idToIndex(ChannelConfig.ID), iApplication);

                // Parsing ignores case. If the attribute yields an empty or unknown name,
                // Enum.Parse throws, the catch logs it, and the method returns false.
                LoggerDataObject.LoggingMode = (enLogFuncMode)Enum.Parse(typeof(enLogFuncMode), LoggerConfig.GetXMLAttributeString(objLoggingFunctionConfigNode, "LoggingMode", ""), true);

                if (LoggerDataObject.LoggingMode == enLogFuncMode.LMODE_DEFINED) {
                    JulianConversion jc = new JulianConversion();
                    LanguageConversion languageConversion = new LanguageConversion();

                    // Both times are parsed with the language format used on save and stored back
                    // as Julian seconds. They are read only in LMODE_DEFINED.
                    DateTime dtTime = DateTime.Parse(LoggerConfig.GetXMLAttributeString(objLoggingFunctionConfigNode, "StartTime", ""), languageConversion.DateTimeFormat);
                    LoggerDataObject.Start = (uint)jc.DateTimeToJulSecs(dtTime);
                    dtTime = DateTime.Parse(LoggerConfig.GetXMLAttributeString(objLoggingFunctionConfigNode, "StopTime", ""), languageConversion.DateTimeFormat);
                    LoggerDataObject.End = (uint)jc.DateTimeToJulSecs(dtTime);
                }

                LoggerDataObject.PhantomLoggingMode = (enLogFuncMode)Enum.Parse(typeof(enLogFuncMode), LoggerConfig.GetXMLAttributeString(objLoggingFunctionConfigNode, "PhantomLoggingMode", ""), true);


                // Reverses the save step, turning the base class's interval in seconds back into
                // LoggerData's index.
                LoggerDataObject.MeasurementInterval = PLUtility.Instance.MeasIntToIndex((long)DataInterval.TotalSeconds);
                LoggerDataObject.PhantomMeasurementInterval = LoggerConfig.GetXMLAttributeInt(objLoggingFunctionConfigNode, "PhantomMeasInterval", "");

                // we need to handle old-style events here (versions before Raptor 1.03) by converting them to the new style.
                if (ChannelConfig.LoggerConfig.ConfigVersion < 1.03) {
                    System.Xml.XmlNodeList eventNodeList = objLoggingFunctionConfigNode.GetElementsByTagName("Event");
                    // Subtracting 2 until the value is at most 1 folds even outputs to 0 and odd
                    // ones to 1, and set = 1 + that. So Output 4 gives 4 → 2 → 0, set 1, and
                    // Output 5 gives 5 → 3 → 1, set 2. A negative Output keeps set 0.
                    for (int i = 0; i < eventNodeList.Count; i++) {
                        enEventNum enSetNum = 0;
                        int iParamVal = LoggerConfig.GetXMLAttributeInt(eventNodeList[i], "Output", "");
                        // find out which is the correct set
                        while (iParamVal > 1)
                            iParamVal -= 2;

                        if (iParamVal >= 0)
                            enSetNum = (enEventNum)(1 + iParamVal);

                        PrimeLogEventConfig objNewEventConfig = new PrimeLogEventConfig(this);

                        // The attribute is parsed as enEventType and then cast to EventType,
                        // so both enums must keep matching values.
                        objNewEventConfig.EventType = (EventType)Enum.Parse(typeof(enEventType), LoggerConfig.GetXMLAttributeString(eventNodeList[i], "EventType", ""), true);
                        // The zero-based legacy Output is stored as the one-based OutputIndex,
                        // which the loop below reduces to pick the same event slot.
                        objNewEventConfig.OutputIndex = LoggerConfig.GetXMLAttributeInt(eventNodeList[i], "Output", "") + 1;
                        objNewEventConfig.HighThreshold = LoggerConfig.GetXMLAttributeFloat(eventNodeList[i], "HiThres", "");
                        objNewEventConfig.LowThreshold = LoggerConfig.GetXMLAttributeFloat(eventNodeList[i], "LoThres", "");
                        objNewEventConfig.Deadband = LoggerConfig.GetXMLAttributeFloat(eventNodeList[i], "Deadband", "");
                        objNewEventConfig.Alarm = LoggerConfig.GetXMLAttributeByte(eventNodeList[i], "Alarm", "") != 0;

                        // The config joins Events only when that slot of the newly built
                        // LoggerData already has a type other than NONE.
                        if (LoggerDataObject.mEvent[(int)enSetNum].EventType != enEventType.NONE)
                            Events.Add(objNewEventConfig);

                        // CVR and VolThres go straight into the slot rather than through the event
                        // config.
                        LoggerDataObject.mEvent[(int)enSetNum].cvr = LoggerConfig.GetXMLAttributeByte(eventNodeList[i], "CVR", "");
                        LoggerDataObject.mEvent[(int)enSetNum].VolumeThreshold = LoggerConfig.GetXMLAttributeUInt(eventNodeList[i], "VolThres", "");
                    }
                }
                foreach (PrimeLogEventConfig objEventConfig in Events) {
                    // find out which is the correct set
                    enEventNum enSetNum = 0;
                    // The same folding is applied to the zero-based output. OutputIndex 4 gives 3
                    // → 1, set 2, while OutputIndex 0 or -1 gives a negative value and set 0.
                    int iParamVal = objEventConfig.OutputIndex - 1;
                    while (iParamVal > 1)
                        iParamVal -= 2;

                    if (iParamVal >= 0)
                        enSetNum = (enEventNum)(1 + iParamVal);

                    int iEventIndex = (int)enSetNum;
                    // When two configs fold to the same slot, the later one overwrites the
                    // earlier.
                    PopulateOldEvent(objEventConfig, LoggerDataObject.mEvent[iEventIndex]);
                }

                // Without this attribute, MeasurementUnits keeps whatever the LoggerData
                // constructor set.
                if (objLoggingFunctionConfigNode.HasAttribute("MeasUnitsIndex"))
                    LoggerDataObject.MeasurementUnits = DataUnitsType.FindPrimeLogDataUnit(LoggerDataObject.MeasurementType, LoggerConfig.GetXMLAttributeInt(objLoggingFunctionConfigNode, "MeasUnitsIndex", ""));

                return bRetVal;

            } catch (Exception exc) {
                // Any failure is logged and the method returns false. LoggerDataObject may then be
                // left partly filled.
                CLPrimeLog.LogError(this, exc);
            }
            return false;
        }
        /// <summary>
        /// The analogue sensor takes precedence, and the digital sensor is used only when there is
        /// no analogue one. The result is 0 when neither exists or the channel config is not a
        /// PrimeLogChannelConfig.
        /// </summary>
        private int GetApplicationInt() {
            int iApplication = 0;
            PrimeLogChannelConfig objPrimeLogChannelConfig = ChannelConfig as PrimeLogChannelConfig;
            if (objPrimeLogChannelConfig != null) {
                if (objPrimeLogChannelConfig.objAnalogueSensor == null) {
                    if (objPrimeLogChannelConfig.objDigitalSensor != null) {
                        iApplication = (int)objPrimeLogChannelConfig.objDigitalSensor.ApplicationInt;                        
                    }
                }
                else {
                    iApplication = (int)objPrimeLogChannelConfig.objAnalogueSensor.ApplicationInt;
                }
            }
            return iApplication;

        }
        #region Custom Logging function information
        /// <summary>
        /// This method is used when the XML configuration needs information from another control
        /// in order to fufill a request.  The message is just a string flag - specifying the type of information requested.
        /// </summary>
        /// <param name="strMessage">The information requested from this control.</param>
        /// <param name="arData">An array of string containing the information required</param>
        /// <returns>True if the information is available.</returns>
        public override bool GetCustomLoggingFunctionInfo(string strMessage, ref System.Collections.ArrayList arData) {
            // The message is matched case-insensitively. For "getreportcontrols", label and value
            // strings are appended in pairs: logging method and mode, start and finish when
            // defined, then units. True is returned regardless of the base result, and any other
            // message returns the base result.
            try {
                bool bReturn = base.GetCustomLoggingFunctionInfo(strMessage, ref arData);
                switch (strMessage.ToLower()) {
                    case "getreportcontrols":
                        arData.Add(PrimeLogUI.Config.PrimeLogConfig.resourceManager.GetString("srLoggingMethod"));
                        // The pairs depend on a fixed ordering. The start and finish entries are
                        // appended only in LMODE_DEFINED, so the list length varies by mode.
                        if (this.LoggerDataObject != null) {
                            arData.Add(LoggerDataObject.LoggingModeDescription);
                            if (LoggerDataObject.LoggingMode == PrimeLogControl.enLogFuncMode.LMODE_DEFINED) {
                                JulianConversion jc = new JulianConversion();
                                LanguageConversion languageConversion = new LanguageConversion();

                                arData.Add(PrimeLogUI.Config.PrimeLogConfig.resourceManager.GetString("srStart"));
                                arData.Add(jc.JulianToDateTime((long)LoggerDataObject.Start).ToString(languageConversion.DateTimeFormat));
                                arData.Add(PrimeLogUI.Config.PrimeLogConfig.resourceManager.GetString("srFinish"));
                                arData.Add(jc.JulianToDateTime((long)LoggerDataObject.End).ToString(languageConversion.DateTimeFormat));
                            }
                        } else {
                            // We still want an empty string so that we don't break the ordering of things.
                            arData.Add("");
                        }
                        arData.Add(PrimeLogUI.Config.PrimeLogConfig.resourceManager.GetString("srUnits"));
                        arData.Add(this.DataUnits.ToString());

                        return true;
                }
                return bReturn;
            } catch (Exception exc) {
                // Exceptions are shown in a modeless message box rather than logged, and false is
                // returned. By then arData may already hold some entries.
                CommonLib.ModelessMessageBox.Show(exc.Message);
            }
            return false;
        }
        #endregion
    }
}
